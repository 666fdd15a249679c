/*
 * Central battle presentation singleton. It holds prefab references and lookup tables keyed by
 * effect, status, skill, skin or gimmick ids; those tables are filled elsewhere and emptied by
 * Initialize, and the manager instantiates, places and times out effects, banners, popups and drop
 * particles from them. Fire-and-forget effects end either through DestroyEffect, once their
 * Animation stops, or through a timed Destroy, while methods that return a GameObject leave
 * destruction to the caller. Drops credit the local actor and fly pooled or fresh particle
 * emitters toward battle UI slots, and a fast-forward pass records drop types so
 * OnceAgainParticleEffect can replay them. Effects registered in the alive and setti tables can be
 * paused, parked, resumed or destroyed in bulk around ultimates, and ranger turrets are tracked
 * per view id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UniRx;
using UnityEngine.SceneManagement;

namespace Battle
{
    /// <summary>
    /// エフェクトマネージャ
    /// </summary>
    public class BattleEffectManager : Singleton<BattleEffectManager>
    {
        /// <summary>エフェクトのマスターオブジェクトの名称</summary>
        private const string effectMasterName = "master";
        /// <summary>エフェクトを出す親オブジェクト</summary>
        public RectTransform EffectParent;
        /// <summary>ダメージ表示を出す親オブジェクト</summary>
        public RectTransform DamageLabelParent;
        /// <summary>必殺の位置プレハブ</summary>
        public GameObject UltPositionPrefab;
        /// <summary>キャラクターサークルプレハブ</summary>
        public GameObject UnitCirclePrefab;
        /// <summary>敵キャラクターサークルプレハブ</summary>
        public GameObject EnemyCirclePrefab;
        /// <summary>ボスキャラクターサークルプレハブ</summary>
        public GameObject BossCirclePrefab;
        /// <summary>レアモンスター表示プレハブ</summary>
        public GameObject RareMonsterInfoPrefab;
        /// <summary>到達演出に用いる暗幕のプレハブ</summary>
        public GameObject FinishFocusPre;
        /// <summary>暗転演出に用いる暗幕のプレハブ</summary>
        public GameObject BlackMovePrefab;
        /// <summary>リザルト演出をするプレハブ</summary>
        public GameObject BattleResult;
        /// <summary>魂クリスタル小プレハブ</summary>
        public GameObject SoulCrystal_S;
        /// <summary>魂クリスタル中プレハブ</summary>
        public GameObject SoulCrystal_M;
        /// <summary>魂クリスタル大プレハブ</summary>
        public GameObject SoulCrystal_L;
        /// <summary>魂クリスタル超大プレハブ</summary>
        public GameObject SoulCrystal_XL;
        /// <summary>オーブプレハブ</summary>
        public GameObject Orb;
        /// <summary>緑エングラムプレハブ</summary>
        public GameObject GreenEngram;
        /// <summary>青エングラムプレハブ</summary>
        public GameObject BlueEngram;
        /// <summary>金エングラムプレハブ</summary>
        public GameObject GoldEngram;
        /// <summary>緑数字スプライトの数字</summary>
        public Sprite[] BuffDigits = new Sprite[10];
        /// <summary>緑数字プレハブ</summary>
        public Texture2D BuffDigitsColor;
        /// <summary>緑数字アルファプレハブ</summary>
        public Texture2D BuffDigitsAlpha;
        /// <summary>通常数字スプライトの数字</summary>
        public Sprite[] CE28Digits = new Sprite[10];
        /// <summary>通常数字プレハブ</summary>
        public Texture2D CE28DigitsColor;
        /// <summary>通常数字アルファプレハブ</summary>
        public Texture2D CE28DigitsAlpha;
        /// <summary>必殺カットインのフォント</summary>
        public Font UltFont;
        /// <summary>ヒットエフェクトのテーブル</summary>
        public Dictionary<HitEffectID, UnityEngine.Object> HitEffects = new Dictionary<HitEffectID, UnityEngine.Object>();
        /// <summary>バフ開始エフェクトのテーブル</summary>
        public Dictionary<StatusChanges, UnityEngine.Object> BuffInEffects = new Dictionary<StatusChanges, UnityEngine.Object>();
        /// <summary>バフ継続エフェクトのテーブル</summary>
        public Dictionary<StatusChanges, UnityEngine.Object> BuffLoopEffects = new Dictionary<StatusChanges, UnityEngine.Object>();
        /// <summary>デバフ開始エフェクトのテーブル</summary>
        public Dictionary<StatusAilment, UnityEngine.Object> DebuffInEffects = new Dictionary<StatusAilment, UnityEngine.Object>();
        /// <summary>デバフ継続エフェクトのテーブル</summary>
        public Dictionary<StatusAilment, UnityEngine.Object> DebuffLoopEffects = new Dictionary<StatusAilment, UnityEngine.Object>();
        /// <summary>デバフ終了エフェクトのテーブル</summary>
        public Dictionary<StatusAilment, UnityEngine.Object> DebuffOutEffects = new Dictionary<StatusAilment, UnityEngine.Object>();
        /// <summary>共通エフェクトのテーブル</summary>
        public Dictionary<CommonEffectID, UnityEngine.Object> CommonEffects = new Dictionary<CommonEffectID, UnityEngine.Object>();
        /// <summary>キャストエフェクトのテーブル</summary>
        public Dictionary<int, CastEffect> CastEffects = new Dictionary<int, CastEffect>();
        /// <summary>固有キャストエフェクトのテーブル</summary>
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> UniqueCastEffects = new Dictionary<int, Dictionary<int, UnityEngine.Object>>();
        /// <summary>カラー絵必殺カットインのテーブル</summary>
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> UltCutInColorIllusts = new Dictionary<int, Dictionary<int, UnityEngine.Object>>();
        /// <summary>アルファ絵必殺カットインのテーブル</summary>
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> UltCutInAlphaIllusts = new Dictionary<int, Dictionary<int, UnityEngine.Object>>();
        /// <summary>バフ付与アニメ待ちキュー</summary>
        public WaitBuffAnima BuffInAnimaQueue;
        /// <summary>バフ付与エフェクトキュー</summary>
        public Dictionary<Actor, GameObject> BuffInEffectQueue = new Dictionary<Actor, GameObject>();
        /// <summary>生きているエフェクトが積まれるテーブル</summary>
        private Dictionary<int, GameObject> aliveEffects = new Dictionary<int, GameObject>();
        /// <summary>セッティがすエフェクトが積まれるテーブル</summary>
        private Dictionary<int, GameObject> settiEffects = new Dictionary<int, GameObject>();
        /// <summary>セッティがすエフェクトの再生時間用テーブル</summary>
        private Dictionary<int, float> settiEffectTimeData = new Dictionary<int, float>();
        /// <summary>セッティがすエフェクトの位置情報が積まれるテーブル</summary>
        private Dictionary<int, Vector3> setttiEffectPosData = new Dictionary<int, Vector3>();
        /// <summary>停止中に非アクティブにしたセッティがすエフェクトのコライダー</summary>
        private List<GameObject> settiEffectColliders = new List<GameObject>();
        /// <summary>エミッタのテーブル</summary>
        private List<ParticleEmitController> emiter = new List<ParticleEmitController>();
        /// <summary>オーブのエミッタ</summary>
        private List<ParticleEmitController> orbEmiter = new List<ParticleEmitController>();
        /// <summary>早送りが必要なオーブリスト</summary>
        private List<DropItemType> dropFastforward = new List<DropItemType>();
        /// <summary>リロードバトルポップアップ</summary>
        private GameObject reloadBattlePop;
        /// <summary>バトル途中復帰ポップアップ</summary>
        private GameObject battleInReturnPopup;
        /// <summary>トルネードのエフェクトがダウンロードされたか</summary>
        public bool IsDownloadedTornadoEffect = false;
        /// <summary>トルネード開始エフェクト</summary>
        public UnityEngine.Object TornadoInEffect;
        /// <summary>トルネード終了エフェクト</summary>
        public UnityEngine.Object TornadoOutEffect;
        /// <summary>トルネード恒常エフェクト</summary>
        public UnityEngine.Object TornadoBackEffect;
        /// <summary>シーフのエフェクトがダウンロードされたか</summary>
        public bool IsDownloadedThiefEffect = false;
        /// <summary>回避エフェクト</summary>
        public UnityEngine.Object DodgeEffect;
        /// <summary>ステップ回避エフェクト</summary>
        public UnityEngine.Object StepDodgeEffect;
        /// <summary>後方ステップ回避エフェクト</summary>
        public UnityEngine.Object BackDodgeEffect;
        /// <summary>成功回避エフェクト</summary>
        public UnityEngine.Object SuccessDodgeEffect;
        /// <summary>シールドのエフェクトがダウンロードされたか</summary>
        public bool IsDownloadedShieldEffect = false;
        /// <summary>シールド終了エフェクト</summary>
        public UnityEngine.Object ShieldOutEffect;
        /// <summary>レンジャーの職業のエフェクトのロードフラグ</summary>
        public bool IsDownloadedRangerjobArrowEffect = false;
        /// <summary>レンジャーの職業の弓エフェクト</summary>
        public UnityEngine.Object RangerjobArrowEffect;
        /// <summary>レンジャーの職業の弓</summary>
        public GameObject RangerjobArrow;
        /// <summary>現在出現しているレアモンスターのアイコン</summary>
        public Texture2D RareMonsterIcon;
        /// <summary>ギミックのレベルを表現するテクスチャのテーブル</summary>
        public Dictionary<int, Texture2D> GimmickLevelTextures = new Dictionary<int, Texture2D>();
        /// <summary>ギミックを表すテクスチャのテーブル</summary>
        public Dictionary<MonsterGimmickAbility, Dictionary<int, Texture2D>> GimmickTextures = new Dictionary<MonsterGimmickAbility, Dictionary<int, Texture2D>>();
        /// <summary>ギミックのヒットエフェクトのテーブル</summary>
        public Dictionary<MonsterGimmickAbility, Dictionary<int, UnityEngine.Object>> GimmickEffects = new Dictionary<MonsterGimmickAbility, Dictionary<int, UnityEngine.Object>>();
        /// <summary>ギミックのインフォ画像の座標のテーブル(MonsterAbilityType)</summary>
        public Dictionary<MonsterGimmickAbility, UnityEngine.Object> GimmickInfos = new Dictionary<MonsterGimmickAbility, UnityEngine.Object>();
        /// <summary>クイックチャットアイコンのリスト</summary>
        public List<Texture2D> QuickChatIcons = new List<Texture2D>();
        /// <summary>ウェーブ時の演出のリスト</summary>
        public Dictionary<ProductionType, UnityEngine.Object> ProductionDic = new Dictionary<ProductionType, UnityEngine.Object>();

        /// <summary>ループエフェクトの位置</summary>
        private Vector3 LoopEffectposi = new Vector3(0.0f, 0.0f, -9.0f);

        /// <summary>
        /// エフェクトの初期化
        /// </summary>
        public void Initialize()
        {
            // Every lookup table and queue is emptied so a new battle starts with no leftover
            // prefabs; many methods below index these dictionaries directly (CommonEffects,
            // CastEffects, DebuffInEffects and others), so the tables must be refilled before
            // those methods run or the indexer throws KeyNotFoundException.
            HitEffects.Clear();
            BuffInEffects.Clear();
            BuffLoopEffects.Clear();
            DebuffInEffects.Clear();
            DebuffLoopEffects.Clear();
            DebuffOutEffects.Clear();
            CommonEffects.Clear();
            CastEffects.Clear();
            UniqueCastEffects.Clear();
            UltCutInColorIllusts.Clear();
            UltCutInAlphaIllusts.Clear();
            BuffInEffectQueue.Clear();
            aliveEffects.Clear();
            settiEffects.Clear();
            settiEffectTimeData.Clear();
            setttiEffectPosData.Clear();
            emiter.Clear();
            orbEmiter.Clear();
            dropFastforward.Clear();
            SummonSpawnEffects.Clear();
            // Job-specific prefabs are dropped here; the Play methods that instantiate them
            // directly need them assigned again before use.
            TornadoInEffect = null;
            TornadoOutEffect = null;
            TornadoBackEffect = null;
            ShieldOutEffect = null;
            RangerjobArrow = null;
            DodgeEffect = null;
            StepDodgeEffect = null;
            BackDodgeEffect = null;
            SuccessDodgeEffect = null;
            RangerjobArrowEffect = null;

            // The WaitBuffAnima component is added only when the field is empty, so repeated
            // Initialize calls reuse the same component instead of stacking new ones on this
            // object.
            if (BuffInAnimaQueue == null) BuffInAnimaQueue = gameObject.AddComponent<WaitBuffAnima>();

            // The rare monster icon and gimmick tables are per-battle data; with RareMonsterIcon
            // null, RareMonsterInfo leaves the prefab's own icon image untouched.
            RareMonsterIcon = null;
            GimmickLevelTextures.Clear();
            GimmickTextures.Clear();
            GimmickEffects.Clear();
            GimmickInfos.Clear();
            QuickChatIcons.Clear();
            ProductionDic.Clear();
        }

        /// <summary>
        /// Teardown when the singleton object is destroyed. Coroutines are stopped first so none of
        /// this manager's pending cleanup, revive or cut-in coroutines run after the tables are
        /// cleared; Initialize then empties every table before the inspector references are
        /// released.
        /// </summary>
        protected override void OnDestroy()
        {
            StopAllCoroutines();

            Initialize();

            // Inspector prefab references are released only here and not in Initialize, so a
            // manager that is merely re-initialized between battles keeps its prefabs.
            EffectParent = null;
            DamageLabelParent = null;
            UltPositionPrefab = null;
            UnitCirclePrefab = null;
            EnemyCirclePrefab = null;
            BossCirclePrefab = null;
            RareMonsterInfoPrefab = null;
            FinishFocusPre = null;
            BlackMovePrefab = null;
            BattleResult = null;
            SoulCrystal_S = null;
            SoulCrystal_M = null;
            SoulCrystal_L = null;
            SoulCrystal_XL = null;
            Orb = null;
            GreenEngram = null;
            BlueEngram = null;
            GoldEngram = null;
            BuffDigits = null;
            BuffDigitsColor = null;
            BuffDigitsAlpha = null;
            CE28Digits = null;
            CE28DigitsColor = null;
            CE28DigitsAlpha = null;
            UltFont = null;
            BuffInAnimaQueue = null;
            reloadBattlePop = null;
            battleInReturnPopup = null;

            // Turret invalidation must run before Turret is set to null, because it iterates
            // Turret.Values; swapping these two steps would throw a NullReferenceException.
            TurretAllEventInvalidation();

            Turret = null;

            // The base singleton cleanup runs last, after this manager has released everything it
            // holds.
            base.OnDestroy();
        }

        /// <summary>
        /// ウェーブスタート演出
        /// </summary>
        /// <param name="current">現在のウェーブ数</param>
        /// <param name="end">総ウェーブ数</param>
        public void PlayWaveStart(int current, int end)
        {
            // ProductionDic must already hold WaveStart or the lookup throws. The banner carries
            // two copies of the counter, Number_b and Number_f, and both get the same text:
            // current 2 and end 5 write "2" into each LeftNumber and "5" into each RightNumber.
            GameObject waveStart = (GameObject)Instantiate(ProductionDic[ProductionType.WaveStart]);
            waveStart.transform.FindChild("Root/Number_b/LeftNumber").GetComponent<Text>().text = current.ToString();
            waveStart.transform.FindChild("Root/Number_b/RightNumber").GetComponent<Text>().text = end.ToString();
            waveStart.transform.FindChild("Root/Number_f/LeftNumber").GetComponent<Text>().text = current.ToString();
            waveStart.transform.FindChild("Root/Number_f/RightNumber").GetComponent<Text>().text = end.ToString();
            // The banner is parented under EffectParent and destroyed after 3 seconds; the wave
            // start sound plays in the same frame.
            PlayDisplayEffect(waveStart, 3);
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.WaveStart);
        }

        /// <summary>
        /// トレジャースタート演出
        /// </summary>
        public void TreasureBattleStart()
        {
            // Treasure battles use their own banner but the wave start sound, with the same 3
            // second lifetime.
            GameObject treasureStart = (GameObject)Instantiate(ProductionDic[ProductionType.TreasureStart]);
            PlayDisplayEffect(treasureStart, 3);
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.WaveStart);
        }

        /// <summary>
        /// ウェーブクリア演出
        /// </summary>
        public void PlayWaveClear()
        {
            // None of the banner methods return their object, so the timed Destroy inside
            // PlayDisplayEffect is the only thing that removes it.
            GameObject waveClear = (GameObject)Instantiate(ProductionDic[ProductionType.WaveClear]);
            PlayDisplayEffect(waveClear, 3);
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.WaveClear);
        }

        /// <summary>
        /// ステージクリア演出
        /// </summary>
        public void PlayStageClear()
        {
            // Stage clear keeps its banner for 4 seconds, one second longer than the wave banners,
            // and plays the game clear sound.
            GameObject stageclear = (GameObject)Instantiate(ProductionDic[ProductionType.StageClear]);
            PlayDisplayEffect(stageclear, 4);
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.GameClear);
        }

        /// <summary>
        /// ゲームオーバー演出
        /// </summary>
        public void PlayGameOver()
        {
            GameObject gameover = (GameObject)Instantiate(ProductionDic[ProductionType.QuestFailed]);
            PlayDisplayEffect(gameover, 3);
            // sizeDelta is zeroed only after PlayDisplayEffect has parented the banner under
            // EffectParent; PlayTimeOver and PlayTimeUp follow the same order.
            gameover.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.PartyDefeat);
        }

        /// <summary>
        /// 警告演出
        /// </summary>
        public void PlayWarning()
        {
            GameObject warning = (GameObject)Instantiate(ProductionDic[ProductionType.Warning]);
            PlayDisplayEffect(warning, 3);

            // Two sounds are started back to back, the warning cue and the boss appearance cue.
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.Warning);
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.BossAppear);
        }

        /// <summary>
        /// ボス戦スタート演出
        /// </summary>
        public void PlayBossStart()
        {
            // Boss battle banner, removed after 3 seconds like the wave banner.
            GameObject bossStart = (GameObject)Instantiate(ProductionDic[ProductionType.BossBattleStart]);
            PlayDisplayEffect(bossStart, 3);

            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.BossWaveStart);
        }

        /// <summary>
        /// Shows the rare monster banner for a grade by leaving exactly one of Rare01, Rare02 and
        /// Rare03 under Content/TextObject active. Grade 2 picks Rare02, grade 3 picks Rare03, and
        /// every other value, such as 0, 1 or 4, falls to the default and shows Rare01. The icon
        /// under Content/Icon/IconImage is replaced only when RareMonsterIcon is set; the banner is
        /// then timed out after 3 seconds and the rare appearance sound plays.
        /// </summary>
        public void RareMonsterInfo(int rareGrade)
        {
            GameObject rareObj = Instantiate(RareMonsterInfoPrefab);
            Transform textImgRoot = rareObj.transform.Find("Content/TextObject");

            switch (rareGrade)
            {
                case 2:
                    textImgRoot.Find("Rare01").gameObject.SetActive(false);
                    textImgRoot.Find("Rare02").gameObject.SetActive(true);
                    textImgRoot.Find("Rare03").gameObject.SetActive(false);
                    break;
                case 3:
                    textImgRoot.Find("Rare01").gameObject.SetActive(false);
                    textImgRoot.Find("Rare02").gameObject.SetActive(false);
                    textImgRoot.Find("Rare03").gameObject.SetActive(true);
                    break;
                default:
                    textImgRoot.Find("Rare01").gameObject.SetActive(true);
                    textImgRoot.Find("Rare02").gameObject.SetActive(false);
                    textImgRoot.Find("Rare03").gameObject.SetActive(false);
                    break;
            }

            if (RareMonsterIcon != null)
            {
                RawImage img = rareObj.transform.Find("Content/Icon/IconImage").GetComponent<RawImage>();
                img.texture = RareMonsterIcon;
            }
            PlayDisplayEffect(rareObj, 3);

            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RareAppear);
        }

        /// <summary>
        /// 時間切れ演出
        /// </summary>
        public void PlayTimeOver()
        {
            // Time over uses the TimeOver production and lasts 4 seconds; PlayTimeUp shares its
            // sound but uses the TimeUp production with a 3 second lifetime.
            GameObject timeover = (GameObject)Instantiate(ProductionDic[ProductionType.TimeOver]);
            PlayDisplayEffect(timeover, 4);
            timeover.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.TimeOver);
        }

        /// <summary>
        /// 時間切れ演出
        /// </summary>
        public void PlayTimeUp()
        {
            // Same sequence as PlayTimeOver with the TimeUp production and a shorter lifetime.
            GameObject timeover = (GameObject)Instantiate(ProductionDic[ProductionType.TimeUp]);
            PlayDisplayEffect(timeover, 3);
            timeover.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.TimeOver);
        }
        
        /// <summary>
        /// 到達演出を出す
        /// </summary>
        public GameObject PlayFinishFocus()
        {
            // Unlike the banner methods, the focus overlay is returned and never timed out here,
            // so the caller must destroy it. Local position, rotation and scale are reset after
            // parenting so the prefab sits at EffectParent's origin.
            GameObject fin = Instantiate(FinishFocusPre);
            fin.transform.SetParent(EffectParent);
            fin.transform.localPosition = Vector3.zero;
            fin.transform.localRotation = Quaternion.identity;
            fin.transform.localScale = Vector3.one;
            return fin;
        }

        /// <summary>
        /// 暗転演出を出す
        /// </summary>
        public Animator PlayBlackMove()
        {
            // The Animator of the new overlay is returned so the caller can drive the transition;
            // nothing in this manager destroys the object.
            GameObject move = Instantiate(BlackMovePrefab);
            move.transform.SetParent(EffectParent);
            move.transform.localScale = Vector3.one;
            RectTransform rt = move.GetComponent<RectTransform>();
            rt.localPosition = Vector2.zero;
            rt.sizeDelta = Vector2.zero;
            return move.GetComponent<Animator>();
        }

        /// <summary>
        /// バトルの結果画面のプレハブを返す
        /// </summary>
        public GameObject MakeBattleResult()
        {
            // The result prefab is instantiated with no parent and no setup; placement and
            // lifetime belong to the caller.
            return Instantiate(BattleResult);
        }

        /// <summary>
        /// マイページに強制送還するポップアップを生成
        /// </summary>
        /// <param name="isCommunication">通信を切断するか</param>
        public void MakeForcedBackMypage(bool isCommunication, bool isDeleteSceneObj = true)
        {
            // Always asks for MyPage as the destination, but when isCommunication is true
            // MakeForcedBackPopup retires from the battle instead of changing scene.
            MakeForcedBackPopup(isCommunication, true, isDeleteSceneObj);
        }

        /// <summary>
        /// ロゴに戻るポップアップを作成する
        /// </summary>
        public void MakeForcedBackTitle()
        {
            // The game UI canvas is switched on before the popup is built; passing false for both
            // flags makes the confirm action go back through GoBackLogo.
            Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
            MakeForcedBackPopup(false, false);
        }

        /// <summary>
        /// バトル途中復帰ポップアップの生成
        /// </summary>
        public void MakeBattleInReturnPopup()
        {
            // Only one return popup exists at a time: a second call while one is alive does
            // nothing. DestroyBattleInReturnPopup nulls the field, so a later call builds a new
            // one.
            if (battleInReturnPopup != null) return;
            // Loaded from Resources by name and placed under the retry popup parent with zero
            // local position, unit scale and zero sizeDelta.
            battleInReturnPopup = (GameObject)Instantiate(Resources.Load("BattleInReturnPopup"));
            RectTransform rectTransform = battleInReturnPopup.GetComponent<RectTransform>();
            rectTransform.SetParent(Singleton<BattleUIController>.Instance.GetRetryPopUpParent());
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localScale = Vector3.one;
            rectTransform.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// バトル途中復帰ポップアップの終了処理
        /// </summary>
        public void DestroyBattleInReturnPopup()
        {
            // Calling this with no popup alive does nothing; clearing the field lets
            // MakeBattleInReturnPopup build the next one.
            if (battleInReturnPopup == null) return;
            Destroy(battleInReturnPopup);
            battleInReturnPopup = null;
        }

        /// <summary>
        /// 強制送還ポップアップを作成
        /// </summary>
        /// <param name="isCommunication">通信を切断するかどうか</param>
        /// <param name="isReturnMyPage">マイページに戻るかどうか（falseの場合タイトルに戻る）</param>
        private void MakeForcedBackPopup(bool isCommunication, bool isReturnMyPage, bool isDeleteSceneObj = true)
        {         
            // Builds the one-button popup from Resources under the retry popup parent and writes
            // the fixed title and disconnect message.
            GameObject popupObj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
            RectTransform rectTransform = popupObj.GetComponent<RectTransform>();
            rectTransform.SetParent(Singleton<BattleUIController>.Instance.GetRetryPopUpParent());
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localScale = Vector3.one;
            rectTransform.sizeDelta = Vector2.zero;

            PopupObjects objs = popupObj.GetComponent<PopupObjects>();
            objs.titleText.text = "確認";
            objs.detailText.text = "部屋への接続が切断されました。";
            
            Button positiveButton = objs.positiveBtn;
            
            // The positive button's label follows the destination chosen by isReturnMyPage.
            if (isReturnMyPage)
            {
                positiveButton.transform.FindChild("Text").GetComponent<Text>().text = "ホームへ";
            }
            else
            {
                positiveButton.transform.FindChild("Text").GetComponent<Text>().text = "タイトルへ";
            }

            if (positiveButton != null)
            {
                // First() limits the subscription to a single click. The action waits until the
                // close animation reports PopupFlag false, restores the back button manager, and
                // then picks a destination.
                positiveButton.OnClickAsObservable().First().Subscribe(_ =>
                {
                    objs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
                    {
                        // Scene canvas cleanup is optional; when it is skipped, the popup destroys
                        // itself at the end of this callback instead.
                        if (isDeleteSceneObj) Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<BackButtonManager>.Instance.ButtonListClear();

                        // Branch order matters: with isCommunication true, isReturnMyPage is never
                        // read, so MakeForcedBackMypage(true) retires from the battle rather than
                        // changing scene.
                        if (isCommunication)
                        {
                            PhotonSingleton<BattleManager>.Instance.Retire(true);
                        }
                        else if (isReturnMyPage)
                        {
                            GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Mypage);
                        }
                        else
                        {
                            StartCoroutine(GMSingleton<GameManager>.Instance.GameScene.GoBackLogo());
                        }

                        if (!isDeleteSceneObj) Destroy(popupObj);
                    });
                });

                // 戻るボタン押したとき
                Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                {
                    // The back key path mirrors the positive button, except that the back button
                    // manager is disabled, its list cleared and then enabled again before the
                    // destination is chosen.
                    objs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
                    {
                        if (isDeleteSceneObj) Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        Singleton<BackButtonManager>.Instance.ButtonListClear();
                        Singleton<BackButtonManager>.Instance.SetEneble(true);

                        if (isCommunication)
                        {
                            PhotonSingleton<BattleManager>.Instance.Retire(true);
                        }
                        else if (isReturnMyPage)
                        {
                            GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Mypage);
                        }
                        else
                        {
                            StartCoroutine(GMSingleton<GameManager>.Instance.GameScene.GoBackLogo());
                        }

                        if (!isDeleteSceneObj) Destroy(popupObj);
                    });
                }, () => { });
            }
        }

        /// <summary>
        /// リロード接続ポップアップを出す
        /// </summary>
        public void MakeReloadBattlePopup()
        {
            // Guarded by reloadBattlePop so repeated calls while the popup exists return. The
            // field is never reset to null, but Unity's overloaded equality treats a destroyed
            // object as null, so a new popup can be built once the old one is gone.
            if (reloadBattlePop != null) return;
            GameObject popupObj = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            reloadBattlePop = popupObj;
            RectTransform rectTransform = popupObj.GetComponent<RectTransform>();
            rectTransform.SetParent(Singleton<BattleUIController>.Instance.GetRetryPopUpParent());
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localScale = Vector3.one;
            rectTransform.sizeDelta = Vector2.zero;

            PopupObjects objs = popupObj.GetComponent<PopupObjects>();
            objs.titleText.text = "確認";
            objs.detailText.text = "部屋への接続が切断されました。\nバトルに復帰しますか？\n" +
                                   "キャンセルすると進行中のデータは失われ\n" +
                                   "報酬を受け取ることができません。";
            // One flag captured by the positive, negative and back handlers makes the choice
            // exclusive: whichever fires first sets it, and the others return early.
            bool buttonDown = false;
            // Clicks are ignored while two or more touches are down or Escape is held, and First()
            // limits the handler to one accepted click.
            objs.positiveBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
            {
                if (buttonDown) return;
                buttonDown = true;
                // The back button is disabled at once so it cannot start a second choice while the
                // close animation plays.
                Singleton<BackButtonManager>.Instance.SetEneble(false);

                objs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    // Scene objects are cleared and the back button restored before the reload
                    // coroutine is started on this manager; the popup is destroyed in the same
                    // callback.
                    Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    StartCoroutine(GMSingleton<GameManager>.Instance.GameScene.GoReloadBattle());
                    Destroy(popupObj);
                });
            });
            objs.negativeBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
            {
                if (buttonDown) return;
                buttonDown = true;
                // Cancelling removes the stored solo return data and the multiplayer room name
                // immediately, before the close animation finishes.
                Singleton<ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
                PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
                Singleton<BackButtonManager>.Instance.SetEneble(false);

                objs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
                {
                    Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    // The game UI canvas is reactivated before the switch to MyPage.
                    Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
                    GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Mypage);
                    Destroy(popupObj);
                });
            });

            // 戻るボタン押したとき
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // The back key follows the cancel path and honours the same shared flag, so it
                // does nothing once a button has been chosen.
                if (buttonDown) return;
                buttonDown = true;
                Singleton<ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
                PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
                objs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
                    GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Mypage);
                    Destroy(popupObj);
                });
            }, () => { });
        }

        /// <summary>
        /// Shows a retry popup under the game UI canvas after a communication error, with the
        /// battle UI hidden. Retry rejoins the room using BattleManager's ReturnSoloBattleData,
        /// while the negative button and the back key return to the logo through GameSceneManager.
        /// </summary>
        public void MakeRetryConnectRoomPopup()
        {
            Singleton<GameUIManager>.Instance.Canvas.SetActive(true);
            PhotonSingleton<BattleManager>.Instance.BattleUI.SetActive(false);
            Singleton<GameUIManager>.Instance.Canvas.SetActive(true);

            GameObject retryObj = (GameObject)Instantiate(Resources.Load("Popup02Medium"));

            RectTransform rectTransform = retryObj.GetComponent<RectTransform>();
            rectTransform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localScale = Vector3.one;
            rectTransform.sizeDelta = Vector2.zero;

            PopupObjects objs = retryObj.GetComponent<PopupObjects>();
            objs.titleText.text = "リトライ";
            objs.detailText.text = "通信エラーが発生しました。";

            Button positiveButton = objs.positiveBtn;
            Button negativeButton = objs.negativeBtn;
            positiveButton.transform.FindChild("Text").GetComponent<Text>().text = "リトライ";
           
            if (positiveButton != null)
            {
                // First() together with TakeUntil on the other button makes the two buttons
                // exclusive: a click on one completes its own stream and also ends the other's, so
                // only one outcome runs.
                positiveButton.OnClickAsObservable().First().TakeUntil(negativeButton.OnClickAsObservable()).Subscribe(_ =>
                {
                    // The last back button event is removed before the close animation, then the
                    // room join starts as a coroutine on this manager and the popup is destroyed.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    objs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                        StartCoroutine(Singleton<ReturnSoloBattleManager>.Instance.JoinRoom(PhotonSingleton<BattleManager>.Instance.ReturnSoloBattleData));
                        Destroy(retryObj);
                        retryObj = null;
                    });
                });
            }

            if (negativeButton != null)
            {
                negativeButton.OnClickAsObservable().First().TakeUntil(positiveButton.OnClickAsObservable()).Subscribe(_ =>
                {
                    // The negative path clears the whole back button list and goes to the logo
                    // after the close animation; the popup is not destroyed on this path.
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    
                    objs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                    });
                });
            }

            // 戻るボタン押したとき
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // The back key goes to the logo at once, without waiting for any close animation.
                StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
            }, null);
        }

        /// <summary>
        /// 演出を出す
        /// </summary>
        /// <param name="effect">出すエフェクト</param>
        /// <param name="time">消えるまでの時間</param>
        private void PlayDisplayEffect(GameObject effect, float time)
        {
            // Shared placement for the timed banners: parent under EffectParent, unit scale,
            // origin position, then a delayed Destroy after the given seconds, so every caller's
            // banner removes itself.
            effect.transform.SetParent(EffectParent);
            effect.transform.localScale = Vector3.one;
            RectTransform rectTransform = effect.GetComponent<RectTransform>();
            rectTransform.localPosition = Vector2.zero;
            Destroy(effect, time);
        }

        #region 共通エフェクト
        /// <summary>
        /// ステップ回避エフェクト
        /// </summary>
        public void PlayStepEffect(Vector3 position, bool isFacingLeft)
        {
            // CommonEffects must hold the id before the call. Facing left turns the effect 180
            // degrees about Y and negates the Z scale; facing right leaves rotation at zero and
            // scale at one. DestroyEffect then removes it when its animation ends.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.Step]);
            effect.transform.position = position;
            effect.transform.rotation = Quaternion.Euler(new Vector3(0, isFacingLeft ? 180 : 0, 0));
            effect.transform.localScale = new Vector3(1, 1, isFacingLeft ? -1 : 1);
            DestroyEffect(effect);
        }

        /// <summary>
        /// バックステップ回避エフェクト
        /// </summary>
        public void PlayBackstepEffect(Vector3 position, bool isFacingLeft)
        {
            // Same facing rules and cleanup as PlayStepEffect, using the back-step prefab.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.Backstep]);
            effect.transform.position = position;
            effect.transform.rotation = Quaternion.Euler(new Vector3(0, isFacingLeft ? 180 : 0, 0));
            effect.transform.localScale = new Vector3(1, 1, isFacingLeft ? -1 : 1);
            DestroyEffect(effect);
        }

        /// <summary>
        /// ダウンエフェクト
        /// </summary>
        public void PlayDownEffect(Vector3 position, bool isFacingLeft)
        {
            // Down effect, mirrored by facing and removed after its animation.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.Down]);
            effect.transform.position = position;
            effect.transform.rotation = Quaternion.Euler(new Vector3(0, isFacingLeft ? 180 : 0, 0));
            effect.transform.localScale = new Vector3(1, 1, isFacingLeft ? -1 : 1);
            DestroyEffect(effect);
        }

        /// <summary>
        /// はじき返されるエフェクト
        /// </summary>
        public void PlayBoundEffect(Vector3 position, bool isFacingLeft)
        {
            // Bound effect, mirrored by facing and removed after its animation.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.Bound]);
            effect.transform.position = position;
            effect.transform.rotation = Quaternion.Euler(new Vector3(0, isFacingLeft ? 180 : 0, 0));
            effect.transform.localScale = new Vector3(1, 1, isFacingLeft ? -1 : 1);
            DestroyEffect(effect);
        }

        /// <summary>
        /// 跳躍エフェクト
        /// </summary>
        public GameObject PlayLeapEffect(Transform parent, bool isFacingLeft)
        {
            GameObject effect;
            // Left and right jumps use separate prefabs instead of a mirrored transform. The
            // effect stays attached at the parent's origin and is returned; pass it to
            // DestroyLeapEffect to remove it.
            if (isFacingLeft)
            { effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.LeapLeft]); }
            else
            { effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.LeapRight]); }
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            return effect;
        }

        /// <summary>
        /// 跳躍エフェクト終了処理
        /// </summary>
        public IEnumerator DestroyLeapEffect(GameObject leapEffect)
        {
            // A null input ends at once. Otherwise the first child of the effect must exist, and
            // its ParticleSystem is the one watched.
            if (leapEffect == null) yield break;
            ParticleSystem ps = leapEffect.transform.GetChild(0).GetComponent<ParticleSystem>();
            // Polls after each Waits.Wait until the particle system is no longer alive. If the
            // object is destroyed elsewhere first, Unity's null check ends the loop; with ps null
            // the loop keeps waiting until the object is gone.
            while (leapEffect != null)
            {
                yield return Waits.Wait;
                if (leapEffect != null && ps != null && !ps.IsAlive())
                {
                    break;
                }
            }

            // Destroys only if the object still exists at this point.
            if (leapEffect != null) Destroy(leapEffect);
        }
        #endregion

        #region ヒットエフェクト
        /// <summary>
        /// ヒットエフェクトを出す
        /// </summary>
        public void PlayHitEffect(HitEffectID hitEffectID, Actor actor, int partsID)
        {
            // Honours the player's hit effect setting in the battle preferences; when it is off,
            // neither the effect nor its sound is produced, and an id missing from HitEffects is
            // also skipped.
            if (!Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive)
                return;

            // エフェクトリストにあるかどうか
            if (!HitEffects.ContainsKey(hitEffectID)) return;

            GameObject effect = (GameObject)Instantiate(HitEffects[hitEffectID]);
            Vector2 effectPosition = actor.Effects.GetPartsPosition(partsID);

            // A single-part actor hit on part 1 gets its Y raised by AdditionalHitEffectHeight; on
            // a multi-part actor, or for any other part id, the part position is used unchanged.
            if (partsID == 1 && !actor.Status.ExistsMultipleParts())
            {
                //ブロック→真ん中。かつパーツが複数ない場合のヒットエフェクトの縦位置は
                //キャラクターのサイズとして取れるモノではないので増分ぺったんこを持っているため、それを足す
                effectPosition.y += actor.AdditionalHitEffectHeight;
            }

            effect.transform.position = effectPosition;

            // Block and Heal keep a fixed orientation; every other hit gets a random Z rotation
            // from 0 to 179 degrees, because the integer Random.Range excludes its upper bound.
            int r = 0;

            if (hitEffectID != HitEffectID.Block && hitEffectID != HitEffectID.Heal)
            {
                r = UnityEngine.Random.Range(0, 180);
            }

            // Facing left adds a 180 degree Y turn and negates the Z scale, the same mirroring as
            // the common effects.
            effect.transform.rotation = Quaternion.Euler(new Vector3(0, actor.IsFacingLeft() ? 180 : 0, r));
            effect.transform.localScale = new Vector3(1, 1, actor.IsFacingLeft() ? -1 : 1);

            // SEを鳴らす
            Singleton<CriSoundManager>.Instance.PlayHitEffectSE(effect, hitEffectID);

            DestroyEffect(effect);
        }

        /// <summary>
        /// タレットのヒットエフェクトを出す
        /// </summary>
        public void PlayTurretHitEffect(HitEffectID hitEffectID, GameObject turret)
        {
            if (!Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive)
                return;

            // エフェクトリストにあるかどうか
            if (!HitEffects.ContainsKey(hitEffectID)) return;

            GameObject effect = (GameObject)Instantiate(HitEffects[hitEffectID]);
            // The effect is raised by half the turret's local Y scale: a turret at y 2.0 with
            // scale y 1.5 gets the effect at y 2.75. Turrets have no facing, so only the random Z
            // rotation is applied.
            Vector3 effectPosition = turret.transform.position;
            effectPosition.y += turret.transform.localScale.y / 2;

            effect.transform.position = effectPosition;

            int r = 0;

            if (hitEffectID != HitEffectID.Block && hitEffectID != HitEffectID.Heal)
            {
                r = UnityEngine.Random.Range(0, 180);
            }

            effect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, r));
            effect.transform.localScale = new Vector3(1, 1, 1);

            // SEを鳴らす
            Singleton<CriSoundManager>.Instance.PlayHitEffectSE(effect, hitEffectID);

            DestroyEffect(effect);
        }

        /// <summary>
        /// HitEffectIDを取得
        /// </summary>
        public HitEffectID GetHitEffectID(Actor actor, HitParams hitParams)
        {
            // 弱点
            if (actor.Status.IsWeakpoint(hitParams.PartsID))
            {
                // A weak point hit wins over every other rule, including super armor and healing.
                return HitEffectID.Weakpoint;
            }
            
            // Block is chosen only when the hit is a normal skill or a heal-damage hit and the
            // target is in SuperArmor; other skill types against a super-armored target fall
            // through to the later checks.
            if (hitParams.Detail.SkillType == SkillType.Normal
                || hitParams.IsHitHealDamage)
            {
                // ブロック
                if (actor.Status.Condition == Condition.SuperArmor)
                {
                    return HitEffectID.Block;
                }
            }
            
            // 回復
            if (hitParams.Detail.SkillType == SkillType.Heal
                && !hitParams.IsHitHealDamage)
            {
                // A heal skill shows the heal effect only when the hit is not flagged as heal
                // damage; a flagged heal falls through to the element table.
                return HitEffectID.Heal;
            }

            // それ以外
            switch (hitParams.Detail.AtkElement)
            {
                // The attack type selects the group and the element the variant: Slash with Water
                // returns WaterSlash, while Slash with an element outside the five listed returns
                // NormalSlash.
                case AtkElement.Slash:
                    if (hitParams.Detail.Element == Element.Fire) return HitEffectID.FireSlash;
                    if (hitParams.Detail.Element == Element.Water) return HitEffectID.WaterSlash;
                    if (hitParams.Detail.Element == Element.Earth) return HitEffectID.EarthSlash;
                    if (hitParams.Detail.Element == Element.Light) return HitEffectID.LightSlash;
                    if (hitParams.Detail.Element == Element.Dark) return HitEffectID.DarkSlash;
                    return HitEffectID.NormalSlash;

                case AtkElement.Smash:
                    if (hitParams.Detail.Element == Element.Fire) return HitEffectID.FireSmash;
                    if (hitParams.Detail.Element == Element.Water) return HitEffectID.WaterSmash;
                    if (hitParams.Detail.Element == Element.Earth) return HitEffectID.EarthSmash;
                    if (hitParams.Detail.Element == Element.Light) return HitEffectID.LightSmash;
                    if (hitParams.Detail.Element == Element.Dark) return HitEffectID.DarkSmash;
                    return HitEffectID.NormalSmash;

                case AtkElement.Shot:
                    if (hitParams.Detail.Element == Element.Fire) return HitEffectID.FireShot;
                    if (hitParams.Detail.Element == Element.Water) return HitEffectID.WaterShot;
                    if (hitParams.Detail.Element == Element.Earth) return HitEffectID.EarthShot;
                    if (hitParams.Detail.Element == Element.Light) return HitEffectID.LightShot;
                    if (hitParams.Detail.Element == Element.Dark) return HitEffectID.DarkShot;
                    return HitEffectID.NormalShot;

                case AtkElement.Magic:
                    if (hitParams.Detail.Element == Element.Fire) return HitEffectID.FireMagic;
                    if (hitParams.Detail.Element == Element.Water) return HitEffectID.WaterMagic;
                    if (hitParams.Detail.Element == Element.Earth) return HitEffectID.EarthMagic;
                    if (hitParams.Detail.Element == Element.Light) return HitEffectID.LightMagic;
                    if (hitParams.Detail.Element == Element.Dark) return HitEffectID.DarkMagic;
                    return HitEffectID.NormalMagic;
            }
            // An attack type outside Slash, Smash, Shot and Magic falls back to NormalSlash.
            return HitEffectID.NormalSlash;
        }

        /// <summary>
        /// HitEffectIDを取得
        /// </summary>
        public HitEffectID GetHitEffectID(Actor actor, int partsID, Element el, AtkElement atkEl, BattleUIController.DamageKind kind)
        {
            // 弱点
            if (actor.Status.IsWeakpoint(partsID))
            {
                // Unlike the HitParams overload, this one blocks on SuperArmor whatever the skill
                // type, and healing is decided by the damage kind alone, after the weak point and
                // block checks.
                return HitEffectID.Weakpoint;
            }

            // ブロック
            if (actor.Status.Condition == Condition.SuperArmor)
            {
                return HitEffectID.Block;
            }
            
            // 回復
            if (kind == BattleUIController.DamageKind.HEAL)
            {
                return HitEffectID.Heal;
            }

            // それ以外
            switch (atkEl)
            {
                // Same element table as the other overloads: Smash with Fire gives FireSmash, and
                // Magic with an unlisted element gives NormalMagic.
                case AtkElement.Slash:
                    if (el == Element.Fire) return HitEffectID.FireSlash;
                    if (el == Element.Water) return HitEffectID.WaterSlash;
                    if (el == Element.Earth) return HitEffectID.EarthSlash;
                    if (el == Element.Light) return HitEffectID.LightSlash;
                    if (el == Element.Dark) return HitEffectID.DarkSlash;
                    return HitEffectID.NormalSlash;

                case AtkElement.Smash:
                    if (el == Element.Fire) return HitEffectID.FireSmash;
                    if (el == Element.Water) return HitEffectID.WaterSmash;
                    if (el == Element.Earth) return HitEffectID.EarthSmash;
                    if (el == Element.Light) return HitEffectID.LightSmash;
                    if (el == Element.Dark) return HitEffectID.DarkSmash;
                    return HitEffectID.NormalSmash;

                case AtkElement.Shot:
                    if (el == Element.Fire) return HitEffectID.FireShot;
                    if (el == Element.Water) return HitEffectID.WaterShot;
                    if (el == Element.Earth) return HitEffectID.EarthShot;
                    if (el == Element.Light) return HitEffectID.LightShot;
                    if (el == Element.Dark) return HitEffectID.DarkShot;
                    return HitEffectID.NormalShot;

                case AtkElement.Magic:
                    if (el == Element.Fire) return HitEffectID.FireMagic;
                    if (el == Element.Water) return HitEffectID.WaterMagic;
                    if (el == Element.Earth) return HitEffectID.EarthMagic;
                    if (el == Element.Light) return HitEffectID.LightMagic;
                    if (el == Element.Dark) return HitEffectID.DarkMagic;
                    return HitEffectID.NormalMagic;
            }
            return HitEffectID.NormalSlash;
        }
        
        /// <summary>
        /// タレット用のHitEffectIDを取得
        /// </summary>
        public HitEffectID GetTurretHitEffectID(Element el, AtkElement atkEl)
        {
            // それ以外
            switch (atkEl)
            {
                // Turrets skip the weak point, block and heal checks and use only the element
                // table.
                case AtkElement.Slash:
                    if (el == Element.Fire) return HitEffectID.FireSlash;
                    if (el == Element.Water) return HitEffectID.WaterSlash;
                    if (el == Element.Earth) return HitEffectID.EarthSlash;
                    if (el == Element.Light) return HitEffectID.LightSlash;
                    if (el == Element.Dark) return HitEffectID.DarkSlash;
                    return HitEffectID.NormalSlash;

                case AtkElement.Smash:
                    if (el == Element.Fire) return HitEffectID.FireSmash;
                    if (el == Element.Water) return HitEffectID.WaterSmash;
                    if (el == Element.Earth) return HitEffectID.EarthSmash;
                    if (el == Element.Light) return HitEffectID.LightSmash;
                    if (el == Element.Dark) return HitEffectID.DarkSmash;
                    return HitEffectID.NormalSmash;

                case AtkElement.Shot:
                    if (el == Element.Fire) return HitEffectID.FireShot;
                    if (el == Element.Water) return HitEffectID.WaterShot;
                    if (el == Element.Earth) return HitEffectID.EarthShot;
                    if (el == Element.Light) return HitEffectID.LightShot;
                    if (el == Element.Dark) return HitEffectID.DarkShot;
                    return HitEffectID.NormalShot;

                case AtkElement.Magic:
                    if (el == Element.Fire) return HitEffectID.FireMagic;
                    if (el == Element.Water) return HitEffectID.WaterMagic;
                    if (el == Element.Earth) return HitEffectID.EarthMagic;
                    if (el == Element.Light) return HitEffectID.LightMagic;
                    if (el == Element.Dark) return HitEffectID.DarkMagic;
                    return HitEffectID.NormalMagic;
            }
            return HitEffectID.NormalSlash;
        }

        /// <summary>
        /// Element table lookup straight from a skill detail, with no target state: a Shot detail
        /// with Dark returns DarkShot, and an unknown attack type returns NormalSlash.
        /// </summary>
        public HitEffectID GetHitEffectID(BattleSkillDetail detail)
        {
            switch (detail.AtkElement)
            {
                case AtkElement.Slash:
                    if (detail.Element == Element.Fire) return HitEffectID.FireSlash;
                    if (detail.Element == Element.Water) return HitEffectID.WaterSlash;
                    if (detail.Element == Element.Earth) return HitEffectID.EarthSlash;
                    if (detail.Element == Element.Light) return HitEffectID.LightSlash;
                    if (detail.Element == Element.Dark) return HitEffectID.DarkSlash;
                    return HitEffectID.NormalSlash;

                case AtkElement.Smash:
                    if (detail.Element == Element.Fire) return HitEffectID.FireSmash;
                    if (detail.Element == Element.Water) return HitEffectID.WaterSmash;
                    if (detail.Element == Element.Earth) return HitEffectID.EarthSmash;
                    if (detail.Element == Element.Light) return HitEffectID.LightSmash;
                    if (detail.Element == Element.Dark) return HitEffectID.DarkSmash;
                    return HitEffectID.NormalSmash;

                case AtkElement.Shot:
                    if (detail.Element == Element.Fire) return HitEffectID.FireShot;
                    if (detail.Element == Element.Water) return HitEffectID.WaterShot;
                    if (detail.Element == Element.Earth) return HitEffectID.EarthShot;
                    if (detail.Element == Element.Light) return HitEffectID.LightShot;
                    if (detail.Element == Element.Dark) return HitEffectID.DarkShot;
                    return HitEffectID.NormalShot;

                case AtkElement.Magic:
                    if (detail.Element == Element.Fire) return HitEffectID.FireMagic;
                    if (detail.Element == Element.Water) return HitEffectID.WaterMagic;
                    if (detail.Element == Element.Earth) return HitEffectID.EarthMagic;
                    if (detail.Element == Element.Light) return HitEffectID.LightMagic;
                    if (detail.Element == Element.Dark) return HitEffectID.DarkMagic;
                    return HitEffectID.NormalMagic;
            }
            return HitEffectID.NormalSlash;
        }
        #endregion

        #region ステータスエフェクト
        /// <summary>
        /// バフ開始エフェクトを出す
        /// </summary>
        public GameObject PlayBuffInEffect(StatusChanges effectID, Actor actor)
        {
            // The buff table is checked first, so an unregistered status or a null actor yields
            // null instead of throwing. The effect is attached to the actor at LoopEffectposi with
            // unit scale and returned for the caller to remove.
            if (!BuffInEffects.ContainsKey(effectID) || actor == null) return null;
            GameObject effect = (GameObject)Instantiate(BuffInEffects[effectID]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = LoopEffectposi;
            effect.transform.localScale = Vector3.one;
            return effect;
        }

        /// <summary>
        /// バフ継続エフェクトを出す
        /// </summary>
        public GameObject PlayBuffLoopEffect(StatusChanges effectID, Actor actor)
        {
            // Same guards and placement as PlayBuffInEffect, reading the loop table; the caller
            // owns the returned object.
            if (!BuffLoopEffects.ContainsKey(effectID) || actor == null) return null;
            GameObject effect = (GameObject)Instantiate(BuffLoopEffects[effectID]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = LoopEffectposi;
            effect.transform.localScale = Vector3.one;
            return effect;
        }

        /// <summary>
        /// デバフ開始エフェクトを出す
        /// </summary>
        public GameObject PlayDebuffInEffect(StatusAilment effectID, Actor actor)
        {
            // Only the actor is checked here; the status must be present in DebuffInEffects or the
            // dictionary lookup throws.
            if (actor == null) return null;
            GameObject effect = (GameObject)Instantiate(DebuffInEffects[effectID]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = LoopEffectposi;
            effect.transform.localScale = Vector3.one;
            return effect;
        }

        /// <summary>
        /// デバフ継続エフェクトを出す
        /// </summary>
        public GameObject PlayDebuffLoopEffect(StatusAilment effectID, Actor actor)
        {
            // The loop debuff effect is attached at LoopEffectposi and returned; as with the in
            // effect, the status must be registered.
            if (actor == null) return null;
            GameObject effect = (GameObject)Instantiate(DebuffLoopEffects[effectID]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = LoopEffectposi;
            effect.transform.localScale = Vector3.one;
            return effect;
        }
        /// <summary>
        /// デバフ消滅エフェクトを出す
        /// </summary>
        public void PlayDebuffOutEffect(StatusAilment effectID, Actor actor)
        {
            // The out effect is not returned; its lifetime is handled by the coroutine overload of
            // the same name.
            if (actor == null) return;
            GameObject effect = (GameObject)Instantiate(DebuffOutEffects[effectID]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = LoopEffectposi;
            effect.transform.localScale = Vector3.one;
            StartCoroutine(PlayDebuffOutEffect(effect));
        }

        /// <summary>
        /// Keeps the out effect for up to 30 waits on Waits.Wait, then destroys it. The wait ends
        /// early when BattleManager reports InBattle false or InUlt true, so the effect is removed
        /// at once in those states.
        /// </summary>
        private IEnumerator PlayDebuffOutEffect(GameObject effect)
        {
            int time = 0;
            while (time < 30)
            {
                if (!PhotonSingleton<BattleManager>.Instance.InBattle ||
                    PhotonSingleton<BattleManager>.Instance.InUlt)
                {
                    break;
                }
                yield return Waits.Wait;
                time++;
            }

            Destroy(effect);

        }
        #endregion

        #region 各種エフェクト
        /// <summary>
        /// 等級上げエフェクト
        /// </summary>
        public void PlayGradeUpFeatherEffect(Actor actor)
        {
            // The grade-up feather effect is placed at the actor's world position without a parent
            // and removed when its animation ends.
            if (actor == null) return;
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.GradeUpFeather]);
            effect.transform.position = actor.transform.position;
            effect.transform.localScale = Vector3.one;
            DestroyEffect(effect);
        }

        /// <summary>
        /// 特殊アクションでエフェクトを出す
        /// </summary>
        public void PlaySpecialActionEffect(Transform parent)
        {
            // Special action, job action and weapon skill effects sit at the origin of the given
            // transform, so they follow it until DestroyEffect removes them.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.SpecialAction]);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            DestroyEffect(effect);
        }

        /// <summary>
        /// 職業アクションでエフェクトを出す
        /// </summary>
        public void PlayJobActionEffect(Transform parent)
        {
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.JobAction]);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            DestroyEffect(effect);
        }

        /// <summary>
        /// ウェポンスキルでエフェクトを出す
        /// </summary>
        public void PlayWeaponSkillEffect(Transform parent)
        {
            // Same placement as the special action effect, plus the weapon action sound.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.WeaponSkill]);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            DestroyEffect(effect);

            // SE再生
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.WeaponAction);
        }

        /// <summary>
        /// ブレイクでエフェクトを出す
        /// </summary>
        public void PlayBreakEffect(Vector3 position, bool isFacingLeft)
        {
            // Break effect with the same facing rules as the step effects, followed by the break
            // sound.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.Break]);
            effect.transform.position = position;
            effect.transform.rotation = Quaternion.Euler(new Vector3(0, isFacingLeft ? 180 : 0, 0));
            effect.transform.localScale = new Vector3(1, 1, isFacingLeft ? -1 : 1);
            DestroyEffect(effect);

            // SE再生
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.Break);
        }

        /// <summary>
        /// 部位ブレイクでエフェクトを出す
        /// </summary>
        public void PlayPartsBreakEffect(Vector3 position)
        {
            // Part break has no facing; only its world position is set before the part break sound
            // plays.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.BreakParts]);
            effect.transform.position = position;
            DestroyEffect(effect);

            // SE再生
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.PartsBreak);
        }
        #endregion

        #region チャージエフェクト
        /// <summary>
        /// チャージイン
        /// </summary>
        public GameObject PlayChargeInEffect(Transform parent, short maxChargeTime)
        {
            // The charge-in effect is returned and not destroyed here, so the caller ends it.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.ChargeIn]);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;

            // Animation speed scales inversely with charge length: 30 divided by maxChargeTime, so
            // 30 plays at speed 1, 60 at 0.5 and 15 at 2. The division is done in float, so a
            // maxChargeTime of 0 gives an infinite speed rather than an exception.
            effect.GetComponent<Animation>()[effect.GetComponent<Animation>().clip.name].speed = 30f / maxChargeTime;
            return effect;
        }

        /// <summary>
        /// チャージアウト
        /// </summary>
        public void PlayChargeOutEffect(Transform parent)
        {
            // Charge-out is fire-and-forget, unlike charge-in.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.ChargeOut]);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            DestroyEffect(effect);
        }
        #endregion

        #region キャストエフェクト
        /// <summary>
        /// キャストインエフェクトを出す
        /// </summary>
        public GameObject PlayCastInEffect(int castEffectID, Transform parent)
        {
            // CastEffects must contain castEffectID; In, Loop and Out are each instantiated at the
            // parent's origin and returned, so the caller destroys them.
            GameObject effect = (GameObject)Instantiate(CastEffects[castEffectID].In);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            return effect;
        }

        /// <summary>
        /// キャストループエフェクトを出す
        /// </summary>
        public GameObject PlayCastLoopEffect(int castEffectID, Transform parent)
        {
            GameObject effect = (GameObject)Instantiate(CastEffects[castEffectID].Loop);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            return effect;
        }

        /// <summary>
        /// キャストアウトエフェクトを出す
        /// </summary>
        public GameObject PlayCastOutEffect(int castEffectID, Transform parent)
        {
            GameObject effect = (GameObject)Instantiate(CastEffects[castEffectID].Out);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            return effect;
        }

        /// <summary>
        /// 固有キャストエフェクトを出す
        /// </summary>
        public GameObject PlayUniqueCastEffect(int skillID, Actor caster)
        {
            // Two-level lookup by skill id and then by the caster's SkinID; a miss at either level
            // returns null.
            if (!UniqueCastEffects.ContainsKey(skillID)) return null;
            if (!UniqueCastEffects[skillID].ContainsKey(caster.Status.SkinID)) return null;

            GameObject effect = (GameObject)Instantiate(UniqueCastEffects[skillID][caster.Status.SkinID]);
            // The new effect is placed at 9999 on all three axes, and a CastEffectEventController
            // bound to the caster is attached before the object is returned.
            effect.transform.position = new Vector3(9999f, 9999f, 9999f);

            CastEffectEventController controller = effect.AddComponent<CastEffectEventController>();
            controller.SetCaster(caster);

            return effect;
        }
        #endregion

        #region 職業スキルエフェクト
        /// <summary>
        /// トルネードロックインエフェクトを出す
        /// </summary>
        public GameObject PlayTornadoInEffect(Transform parent, bool isFacingLeft)
        {
            // TornadoInEffect must be assigned; after it is attached at the parent's origin,
            // SetEffectRotation applies the facing.
            GameObject effect = (GameObject)Instantiate(TornadoInEffect);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            SetEffectRotation(effect, isFacingLeft);
            return effect;
        }

        /// <summary>
        /// トルネードロックアウトエフェクトを出す
        /// </summary>
        public GameObject PlayTornadoOutEffect(Transform parent, bool isFacingLeft)
        {
            GameObject effect = (GameObject)Instantiate(TornadoOutEffect);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            SetEffectRotation(effect, isFacingLeft);
            return effect;
        }

        /// <summary>
        /// トルネードバックエフェクトを出す
        /// </summary>
        public GameObject PlayTornadoBackEffect(Transform parent)
        {
            // The back effect takes no facing argument and keeps the prefab's rotation and scale.
            GameObject effect = (GameObject)Instantiate(TornadoBackEffect);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            return effect;
        }

        /// <summary>
        /// シールドアウトエフェクトを出す
        /// </summary>
        public void PlayShieldOutEffect(Transform parent, bool isFacingLeft)
        {
            // Shield-out effect, faced by SetEffectRotation and destroyed after 3 seconds.
            GameObject effect = (GameObject)Instantiate(ShieldOutEffect);
            effect.transform.parent = parent;
            effect.transform.localPosition = Vector3.zero;
            SetEffectRotation(effect, isFacingLeft);
            Destroy(effect, 3);
        }
        /// <summary>
        /// RangerJobの弓のエフェクトを取得
        /// </summary>
        public GameObject GetRangerJobArrow()
        {
            // Returns a new unparented instance of RangerjobArrowEffect; ResetRangerJobArrow
            // attaches it to a turret.
            return (GameObject)Instantiate(RangerjobArrowEffect);
        }

        /// <summary>
        /// 回避エフェクトを再生する
        /// </summary>
        public GameObject PlayDodgeEffect(Actor actor, int type)
        {
            // type 0 selects the plain dodge, 1 the step dodge, 2 the back dodge and 3 the success
            // dodge; any other value returns null without creating anything.
            GameObject effect = null;
            switch(type)
            {
                case 0:
                    effect = (GameObject)Instantiate(DodgeEffect);
                    break;
                case 1:
                    effect = (GameObject)Instantiate(StepDodgeEffect);
                    break;
                case 2:
                    effect = (GameObject)Instantiate(BackDodgeEffect);
                    break;
                case 3:
                    effect = (GameObject)Instantiate(SuccessDodgeEffect);
                    break;
            }
            if (effect == null)
            {
                return null;
            }
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = Vector3.zero;
            SetEffectRotation(effect, actor.IsFacingLeft());
            // Attached to the actor and destroyed after 2 seconds, so the returned reference
            // points at a destroyed object after that.
            Destroy(effect, 2);

            return effect;
        }

        /// <summary>
        /// 回転角度を設定する
        /// </summary>
        private void SetEffectRotation(GameObject effect, bool isFacingLeft)
        {
            // Keeps the X and Z Euler angles of the current world rotation and overrides Y. Facing
            // left sets Y to -180, mirrors the local X and sets scale to (1, 1, -1); facing right
            // sets Y to 0 and scale to one. A local X of 0.4 becomes -0.4, though the callers here
            // zero the position first, so only rotation and scale change.
            Vector3 angles = effect.transform.rotation.eulerAngles;
            Vector3 scale;
            if (isFacingLeft)
            {
                angles.y = -180;
                scale = Vector3.one;
                Vector3 pos = effect.transform.localPosition;
                pos.x *= -1;
                effect.transform.localPosition = pos;
                scale = new Vector3(1, 1, -1);
            }
            else
            {
                angles.y = 0;
                scale = Vector3.one;
            }
            effect.transform.rotation = Quaternion.Euler(angles);
            effect.transform.localScale = scale;
        }
        #endregion

        #region 必殺エフェクト
        /// <summary>
        /// 必殺発動エフェクトを出す
        /// </summary>
        /// <param name="position">プレイヤーキャラクターの位置</param>
        public void PlayUltCastEffect(Vector3 position)
        {
            // Placed at the given world position and destroyed after 2 seconds.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.UltCast]);
            effect.transform.position = position;

            // 必殺タイムスケールの影響を受けないようにする
            effect.AddComponent<RealTimeParticleSystem>();
            Destroy(effect, 2);
        }

        /// <summary>
        /// 必殺カットイン
        /// </summary>
        public GameObject PlayUltCutIn(string name, int unitID, int skinID)
        {
            // ProductionDic must hold UltCutIn, and both illustration tables must hold unitID and
            // then skinID, or the lookups throw. The cut-in is parented under EffectParent at the
            // origin with unit scale.
            GameObject instance = (GameObject)Instantiate(ProductionDic[ProductionType.UltCutIn]);
            instance.transform.SetParent(EffectParent);

            RectTransform rect = instance.GetComponent<RectTransform>();
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;

            // 必殺名の反映
            Text text = instance.GetComponentInChildren<Text>();
            // The first Text found among the children receives UltFont and the ultimate's name.
            text.font = UltFont;
            text.text = name;

            // 立ち絵カラースプライトの反映
            Image img = instance.transform.Find("dummy01_c").GetComponent<Image>();
            Texture2D colorTexture = (Texture2D)UltCutInColorIllusts[unitID][skinID];
            // A sprite covering the whole color texture with a centred pivot is created, and the
            // same texture is set as _MainTex on the image's material.
            img.sprite = Sprite.Create(colorTexture, new Rect(0, 0, colorTexture.width, colorTexture.height), new Vector2(0.5f, 0.5f));
            img.material.SetTexture("_MainTex", colorTexture);

            // 立ち絵アルファスプライトの反映
            Texture2D alphaTexture = (Texture2D)UltCutInAlphaIllusts[unitID][skinID];
            // The alpha illustration goes into the material's _AlphaTex slot.
            img.material.SetTexture("_AlphaTex", alphaTexture);

            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.UltCutIn);
            // The sound plays at once and removal is scheduled on this manager; the instance is
            // still returned to the caller.
            StartCoroutine(DestroyUltCutin(instance));
            return instance;
        }

        /// <summary>
        /// After 3 seconds, if the cut-in still exists, it clears the sprite and texture references
        /// on every Image and RawImage, inactive children included, and destroys each renderer's
        /// materials before destroying the object itself.
        /// </summary>
        private IEnumerator DestroyUltCutin(GameObject obj)
        {
            yield return new WaitForSeconds(3);
            if (obj != null)
            {
                var images = obj.GetComponentsInChildren<UnityEngine.UI.Image>(true);
                var rawImg = obj.GetComponentsInChildren<UnityEngine.UI.RawImage>(true);
                var renderers = obj.GetComponentsInChildren<Renderer>(true);
                if (images != null)
                {
                    for (int i = 0; i < images.Length; i++)
                    {
                        images[i].sprite = null;
                    }
                }

                if (rawImg != null)
                {
                    for (int i = 0; i < rawImg.Length; i++)
                    {
                        rawImg[i].texture = null;
                    }
                }

                if (renderers != null)
                {
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        if (renderers[i] != null && renderers[i].materials != null)
                        {
                            foreach (var m in renderers[i].materials)
                            {
                                // DestroyImmediate frees each material at once instead of at the
                                // end of the frame.
                                DestroyImmediate(m);
                            }
                        }
                    }
                }

                rawImg = null;
                images = null;
                renderers = null;
            }

            Destroy(obj);
        }

        /// <summary>
        /// 必殺で使う位置にマーカーを出す
        /// </summary>
        public GameObject GetUltPositionObj(Actor actor, Skill skill)
        {
            // When the actor faces right, the marker is turned 180 degrees on Y with Z scale -1; a
            // left-facing actor keeps the prefab orientation, the reverse of the hit and step
            // effects.
            GameObject posObj = Instantiate(UltPositionPrefab);
            if (!actor.IsFacingLeft())
            {
                posObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                posObj.transform.localScale = new Vector3(1, 1, -1);
            }
            AnimationClip clip = skill.UltPosAnim;
            // The skill's UltPosAnim clip is added under the name ult and played at once; the
            // marker is returned without a parent or timeout.
            posObj.GetComponent<Animation>().AddClip(clip, "ult");
            posObj.GetComponent<Animation>().Play("ult");
            return posObj;
        }

        /// <summary>
        /// 特定位置に必殺で使う位置にマーカーを出す
        /// </summary>
        public GameObject GetUltPositionObj(Vector3 position)
        {
            GameObject posObj = Instantiate(UltPositionPrefab);
            // Z is forced to 0 before positioning, while X and Y are kept.
            position.z = 0;
            posObj.transform.position = position;
            return posObj;
        }

        /// <summary>
        /// 必殺使用演出の背景を出す
        /// </summary>
        public void PlayUltBackgroundEffect()
        {
            // Each background method leaves exactly one flag true: black here, huge for the
            // whiteout, and default on reset.
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("white", false);
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("huge", false);
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("default", false);
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("black", true);
        }

        /// <summary>
        /// 必殺ホワイトアウトエフェクト
        /// </summary>
        public void PlayHugeAttackBackgroundEffect()
        {
            // Only the huge flag is left true.
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("black", false);
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("white", false);
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("default", false);
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("huge", true);
        }

        /// <summary>
        /// 背景演出をリセットする
        /// </summary>
        public void ResetBackgroundEffect()
        {
            // Only the default flag is left true.
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("black", false);
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("white", false);
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("huge", false);
            PhotonSingleton<BattleManager>.Instance.BackgroundAnimator.SetBool("default", true);
        }
        #endregion

        #region 敵の行動エフェクト
        /// <summary>
        /// 敵の行動開始エフェクトを出す
        /// </summary>
        public void PlayEnemyActionEffect(Vector3 position)
        {
            // The enemy action marker is destroyed after 1 second.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.EnemyAction]);
            effect.transform.position = position;
            Destroy(effect, 1);
        }
        #endregion

        #region ボス登場退場エフェクト
        public void SpawnNatureMinionEffect(Vector3 position)
        {
        }

        public void SpawnHadesMinionEffect(Vector3 position)
        {
        }

        /// <summary>
        /// ボス登場演出
        /// </summary>
        public void SpawnNatureBossEffect(Vector3 position)
        {
            // The boss spawn effect is placed at the given position and removed when its animation
            // ends.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.SpawnNatureBoss]);
            effect.transform.position = position;
            DestroyEffect(effect);
        }

        /// <summary>
        /// ボス登場演出
        /// </summary>
        public void SpawnHadesBossEffect(Vector3 position)
        {
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.SpawnHadesBoss]);
            // Only X is taken from position; Y and Z are fixed to 0.
            effect.transform.position = new Vector3(position.x, 0, 0);
            DestroyEffect(effect);
        }

        /// <summary>
        /// 雑魚敵の召喚エフェクト
        /// </summary>
        public void PlaySummonSpawnEffect(int effectID, Transform parent)
        {
            // Summon effect ids missing from SummonSpawnEffects are ignored.
            if (!SummonSpawnEffects.ContainsKey(effectID)) return;

            var effect = (GameObject)Instantiate(SummonSpawnEffects[effectID]);
            effect.transform.parent = parent; 
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
            // The summon sound is tied to the effect instance and to the summon effect id.
            Singleton<CriSoundManager>.Instance.PlaySummonEnemySE(effect, effectID);
            DestroyEffect(effect);
        }

        /// <summary>
        /// 敵死亡エフェクト
        /// </summary>
        public void PlayDeathEnemyEffect(Actor actor)
        {
            // Regular enemies use a fixed 3 second lifetime, while the boss death effect waits for
            // its animation through DestroyEffect.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.DeathEnemy]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
            Destroy(effect, 3);
        }
        /// <summary>
        /// ボス死亡エフェクト
        /// </summary>
        public void PlayDeathBossEffect(Actor actor)
        {
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.DeathBoss]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
            DestroyEffect(effect);
        }
        /// <summary>
        /// 復活演出
        /// </summary>
        public void PlayReviveEffect(Actor actor)
        {
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.Revive]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = Vector3.zero;

            // Revive and continue-revive share SetReviveEffect, which decides when the effect is
            // destroyed.
            StartCoroutine(SetReviveEffect(effect));
        }

        /// <summary>
        /// 擬似複活時の演出
        /// </summary>
        public void PlayReviveContinueEffect(Actor actor)
        {
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.ReviveContinue]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = Vector3.zero;

            StartCoroutine(SetReviveEffect(effect));
        }

        /// <summary>
        /// 復活演出セット
        /// </summary>
        private IEnumerator SetReviveEffect(GameObject effectObj)
        {
            // The effect must have an Animation with a default clip; the clip name is captured
            // once and used for every speed change.
            Animation anima = effectObj.GetComponent<Animation>();
            Vector3 posi = new Vector3(9999, 9999, 0);
            string name = anima.clip.name;

            // Each pass restores speed 1 and the origin position, then waits. While an ultimate
            // runs, the effect is parked at (9999, 9999, 0) with speed 0, so it stops advancing
            // until the ultimate ends. A lost battle destroys it at once; otherwise it is
            // destroyed when the clip stops playing.
            while (anima != null && anima.IsPlaying(name))
            {
                anima[name].speed = 1;
                effectObj.transform.localPosition = Vector3.zero;
                yield return Waits.Wait;

                while (PhotonSingleton<BattleManager>.Instance.InUlt)
                {
                    // Other code can destroy the effect during the pause; the coroutine then just
                    // ends.
                    if (effectObj == null)
                        yield break;

                    effectObj.transform.localPosition = posi;
                    anima[name].speed = 0;
                    yield return Waits.Wait;
                }

                if (PhotonSingleton<BattleManager>.Instance.InLose)
                {
                    Destroy(effectObj);
                    yield break;
                }
            }

            Destroy(effectObj);
        }
 
        private IEnumerator DestroyReviveEffect(GameObject effect, bool isContinue)
        {
            float time = 0.0f;
            int waitTime = isContinue ? 6 : 18;
            
            if (isContinue)
            {
                yield return new WaitForSeconds(waitTime);
            }
            else
            {
                while (time < waitTime)
                {
                    yield return Waits.Wait;
                    time += Time.deltaTime;
                    if (PhotonSingleton<BattleManager>.Instance.InLose)
                    {
                        if (effect != null)
                        { Destroy(effect); }
                        yield break;
                    }
                }
            }
            if (effect != null)
            { Destroy(effect); }
        }

        /// <summary>
        /// 味方不在時エフェクト
        /// </summary>
        public void PlayDisappearAllyEffect(Vector3 position)
        {
            // Ally, minion and boss disappearance effects are all destroyed after 3 seconds; only
            // the boss variant returns its object.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.DisappearAlly]);
            effect.transform.position = position;
            Destroy(effect, 3);
        }
        /// <summary>
        /// 雑魚敵不在時エフェクト
        /// </summary>
        public void PlayDisappearMinionEffect(Vector3 position)
        {
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.DisappearMinion]);
            effect.transform.position = position;
            Destroy(effect, 3);
        }

        /// <summary>
        /// ボス不在時エフェクト
        /// </summary>
        public GameObject PlayDisappearBossEffect(Vector3 position)
        {
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.DisappearBoss]);
            effect.transform.position = position;
            Destroy(effect, 3);
            return effect;
        }
        #endregion

        #region カウント表示
        /// <summary>
        /// カウント表示エフェクトを出す
        /// </summary>
        public GameObject PlayCountdownEffect(Actor actor)
        {
            // The countdown effect is attached to the actor and returned; it is not destroyed
            // here.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.Countdown]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = Vector3.zero;
            return effect;
        }

        /// <summary>
        /// 耐久カウント表示エフェクトを出す
        /// </summary>
        public GameObject PlayDefenseMonsterCount(Actor actor)
        {
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.DefenseMonsterCount]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
            // A DefenseMonsterCounter bound to the actor is added to the count prefab, and the
            // caller owns the returned object.
            DefenseMonsterCounter counter = effect.AddComponent<DefenseMonsterCounter>();
            counter.SetActor(actor);
            return effect;
        }

        /// <summary>
        /// 一定ダメージ以下軽減付き耐久カウント表示エフェクトを出す
        /// </summary>
        public GameObject PlayLightDefenseMonsterCount(Actor actor)
        {
            // Builds the same prefab and counter as PlayDefenseMonsterCount.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.DefenseMonsterCount]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
            DefenseMonsterCounter counter = effect.AddComponent<DefenseMonsterCounter>();
            counter.SetActor(actor);
            return effect;
        }

        /// <summary>
        /// ヘイト値表示エフェクトを出す
        /// </summary>
        public void DisplayHateValue(Actor actor)
        {
            // Reuses the defense count prefab with a HateValueCounter; the object is not returned
            // and nothing here destroys it.
            GameObject effect = (GameObject)Instantiate(CommonEffects[CommonEffectID.DefenseMonsterCount]);
            effect.transform.parent = actor.transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
            HateValueCounter counter = effect.AddComponent<HateValueCounter>();
            counter.SetActor(actor);
        }

        #endregion

        #region 暗闇エフェクト
        /// <summary>
        /// 暗闇共通エフェクトを表示する
        /// </summary>
        public GameObject PlayBlindCommonEffect()
        {
            // Returns null when the blind prefab is not loaded; otherwise a new unparented
            // instance that the caller positions and destroys.
            if(!CommonEffects.ContainsKey(CommonEffectID.Blind)) return null;

            return (GameObject)Instantiate(CommonEffects[CommonEffectID.Blind]);
        }
        /// <summary>
        /// 等級上げ付き暗闇共通エフェクトを表示する
        /// </summary>
        public GameObject PlayGradUpBlindCommonEffect()
        {
            if (!CommonEffects.ContainsKey(CommonEffectID.GradUpBlind)) return null;

            return (GameObject)Instantiate(CommonEffects[CommonEffectID.GradUpBlind]);
        }

        #endregion

        #region ドロップエフェクト

        /// <summary>
        /// ドロップ演出
        /// </summary>
        public void DropItem(DropItemType dropItemType, Vector3 position, int num = 1)
        {
            // With no local actor, or a count of zero or less, nothing is credited and no
            // particles are emitted.
            if (PhotonSingleton<BattleManager>.Instance.MyActor == null) return;
            if (num <= 0) return;

            switch (dropItemType)
            {
                case DropItemType.SmallSoulCrystal:
                    // Soul crystals are skipped in the first tutorial battle. Otherwise the local
                    // actor, which must be an AllyActor, is credited at once with the size's unit
                    // times num, so 3 small crystals add SmallSoulCrystalUnit * 3; crediting does
                    // not wait for the particles.
                    if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1()) break;
                    ((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).GetSoulCrystal(BattleModulus.SmallSoulCrystalUnit * num);
                    SetSoulCrystalGetEvent(num, position, Instantiate(SoulCrystal_S));
                    break;
                case DropItemType.MediumSoulCrystal:
                    if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1()) break;
                    ((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).GetSoulCrystal(BattleModulus.MediumSoulCrystalUnit * num);
                    SetSoulCrystalGetEvent(num, position, Instantiate(SoulCrystal_M));
                    break;
                case DropItemType.LargeSoulCrystal:
                    if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1()) break;
                    ((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).GetSoulCrystal(BattleModulus.LargeSoulCrystalUnit * num);
                    SetSoulCrystalGetEvent(num, position, Instantiate(SoulCrystal_L));
                    break;
                case DropItemType.ExtraLargeSoulCrystal:
                    if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1()) break;
                    ((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).GetSoulCrystal(BattleModulus.ExtraLargeSoulCrystalUnit * num);
                    SetSoulCrystalGetEvent(num, position, Instantiate(SoulCrystal_XL));
                    break;
                case DropItemType.Orb:
                    // Orbs are skipped in every tutorial battle, and their credit is given later,
                    // inside the emitter callback set up by SetOrbGetEvent.
                    if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle()) break;

                    // Orb emitters are pooled: a parked one at the front of orbEmiter is reused
                    // and removed from the pool, otherwise a new Orb instance is created.
                    if (orbEmiter.Count > 0)
                    {
                        GameObject emitObj = orbEmiter[0].gameObject;
                        SetOrbGetEvent(num, position, emitObj);
                        orbEmiter.RemoveAt(0);
                    }
                    else
                    {
                        SetOrbGetEvent(num, position, Instantiate(Orb));
                        break;
                    }
                    break;
                case DropItemType.GreenEngram:
                    // Engrams are credited inside SetEngramGetEvent, before their particles are
                    // emitted.
                    SetEngramGetEvent(num, position, Instantiate(GreenEngram), DropItemType.GreenEngram);
                    break;
                case DropItemType.BlueEngram:
                    SetEngramGetEvent(num, position, Instantiate(BlueEngram), DropItemType.BlueEngram);
                    break;
                case DropItemType.GoldEngram:
                    SetEngramGetEvent(num, position, Instantiate(GoldEngram), DropItemType.GoldEngram);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Fire-and-forget removal used by most common effects; the coroutine runs on this manager,
        /// so StopAllCoroutines in OnDestroy halts any pending removals.
        /// </summary>
        private void DestroyEffect(GameObject effect)
        {
            StartCoroutine(DestroyEffectCoroutine(effect));
        }

        /// <summary>
        /// Looks for an Animation on the root and then on the child named by effectMasterName. It
        /// yields while that animation plays and then destroys the effect; when no Animation is
        /// found, Destroy is called before the first yield.
        /// </summary>
        private IEnumerator DestroyEffectCoroutine(GameObject effect)
        {
            Animation anim = effect.GetComponent<Animation>();
            if (anim == null && effect.transform.Find(effectMasterName) != null)
            {
                anim = effect.transform.Find(effectMasterName).GetComponent<Animation>();
            }
            while (anim != null && anim.isPlaying)
            {
                yield return 0;
            }
            Destroy(effect);
        }

        /// <summary>
        /// ファイヤーボールのアニメーションを再生
        /// </summary>
        public void PlayFireballAnimation(GameObject effect, SkillAnimationType animType)
        {
            // An effect without an Animation is left untouched.
            Animation anima = effect.GetComponent<Animation>();
            if (anima == null) return;
            AnimationClip clip = null;

            // Scans the clips of the Animation and compares the result of End() on each clip name:
            // In matches A, Loop B, Hit C and Destroy D. The first match becomes the default clip
            // and is played; when nothing matches, the current animation is left alone.
            foreach (AnimationState state in anima)
            {
                string name = state.clip.name.End();
                if (animType == SkillAnimationType.In && name == "A"
                || animType == SkillAnimationType.Loop && name == "B"
                || animType == SkillAnimationType.Hit && name == "C"
                || animType == SkillAnimationType.Destroy && name == "D")
                {
                    clip = state.clip;
                    break;
                }
            }
            if (clip == null) return;

            anima.clip = clip;

            anima.Play(clip.name);
        }

        /// <summary>
        /// オーブのイベントをエミッタへ積む
        /// </summary>
        private void SetOrbGetEvent(int emitNum, Vector3 position, GameObject drop, int controllerNum = 0)
        {
            // The emitter is added to emiter only once, since a pooled orb can come back through
            // this method.
            ParticleEmitController emit = drop.GetComponent<ParticleEmitController>();
            if (!emiter.Contains(emit)) emiter.Add(emit);

            // Targets are cleared first because a reused orb emitter still holds the targets
            // queued for its previous flight.
            emit.TargetClear();
            // Three targets are queued in order: the local actor, then the orb slot of the battle
            // UI with a callback, then the same slot again; the UI targets are passed the UI
            // canvas's world camera.
            emit.SetTargetData(PhotonSingleton<BattleManager>.Instance.MyActor.gameObject, 1f, true);
            emit.SetTargetData(Singleton<BattleUIController>.Instance.GetUIItemInfoPosition2(DropItemType.Orb),
                            0.2f, false,
                            () =>
                            {
                                // The callback credits the orb; the item sound plays only when the
                                // emitter is not fast-forwarding, and a fast-forwarded callback
                                // records Orb for OnceAgainParticleEffect.
                                PhotonSingleton<BattleManager>.Instance.AllyGetOrb();
                                if (!emit.FastforwardFlag) Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemGet);
                                if (emit.FastforwardFlag) SetFastForwardList(DropItemType.Orb);
                            },
                            Singleton<BattleUIController>.Instance.UIControllerObj.GetComponent<Canvas>().worldCamera);
            emit.SetTargetData(Singleton<BattleUIController>.Instance.GetUIItemInfoPosition2(DropItemType.Orb), 
                               1f, false, 
                               null, 
                               Singleton<BattleUIController>.Instance.UIControllerObj.GetComponent<Canvas>().worldCamera);

            // controllerNum 0 starts a fresh emission of emitNum particles at position; any other
            // value calls ParticleEmit with that number at the origin, which
            // OnceAgainParticleEffect does with 2.
            if (controllerNum == 0)
            {
                emit.firstEmit(emitNum, position);
            }
            else
            {
                emit.ParticleEmit(controllerNum, Vector3.zero);
            }

            // The controller object is kept alive, and its end action puts the emitter back into
            // orbEmiter for DropItem to reuse.
            emit.NoDestroyControllerObj = true;
            emit.SetEndAction(() =>
            {
                orbEmiter.Add(emit);
            });
        }

        /// <summary>
        /// 魂クリスタルのイベントをエミッタへ積む
        /// </summary>
        private void SetSoulCrystalGetEvent(int emitNum, Vector3 position, GameObject drop, int controllerNum = 0)
        {
            // Crystal drops are always fresh instances, so no TargetClear is needed before their
            // targets are queued.
            ParticleEmitController emit = drop.GetComponent<ParticleEmitController>();
            if (!emiter.Contains(emit)) emiter.Add(emit);
            emit.SetTargetData(PhotonSingleton<BattleManager>.Instance.MyActor.gameObject, 1f, true);
            // Every crystal size targets the SmallSoulCrystal UI slot, and a fast-forwarded
            // callback records SmallSoulCrystal, so a replay instantiates the small crystal
            // whatever size was dropped.
            emit.SetTargetData(Singleton<BattleUIController>.Instance.GetUIItemInfoPosition2(DropItemType.SmallSoulCrystal),
                            0.2f, false,
                            () =>
                            {
                                if(!emit.FastforwardFlag) Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemGet);
                                Singleton<BattleUIController>.Instance.UpdateGetSoulCrystal();
                                if (emit.FastforwardFlag) SetFastForwardList(DropItemType.SmallSoulCrystal);
                            },
                            Singleton<BattleUIController>.Instance.UIControllerObj.GetComponent<Canvas>().worldCamera);
            emit.SetTargetData(Singleton<BattleUIController>.Instance.GetUIItemInfoPosition2(DropItemType.SmallSoulCrystal),
                            1f, false, 
                            null,
                            Singleton<BattleUIController>.Instance.UIControllerObj.GetComponent<Canvas>().worldCamera);

            if (controllerNum == 0)
            {
                emit.firstEmit(emitNum, position);
            }
            else
            {
                emit.ParticleEmit(controllerNum, Vector3.zero);
            }
        }

        /// <summary>
        /// エングラムのイベントをエミッタに積む
        /// </summary>
        private void SetEngramGetEvent(int emitNum, Vector3 position, GameObject drop, DropItemType type, int controllerNum = 0)
        {
            // MyActor must be an AllyActor. The engram count is added immediately for the given
            // type, and a type other than the three engrams credits nothing.
            AllyActor actor = (AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor;
            switch (type)
            {
                case DropItemType.GreenEngram:
                    actor.GetGreenEngram(emitNum);
                    break;
                case DropItemType.BlueEngram:
                    actor.GetBlueEngram(emitNum);
                    break;
                case DropItemType.GoldEngram:
                    actor.GetGoldEngram(emitNum);
                    break;
            }

            ParticleEmitController emit = drop.GetComponent<ParticleEmitController>();
            // Added without a Contains check, since each engram drop is a new instance.
            emiter.Add(emit);
            emit.SetTargetData(PhotonSingleton<BattleManager>.Instance.MyActor.gameObject, 1f, true);
            emit.SetTargetData(Singleton<BattleUIController>.Instance.GetUIItemInfoPosition2(type),
                            0.2f, false,
                            () =>
                            {
                                // Gold engrams use the rune item sound, green and blue the normal
                                // item sound, and all stay silent while fast-forwarding.
                                switch (type)
                                {
                                    case DropItemType.GreenEngram:
                                        if(!emit.FastforwardFlag) Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemGet);
                                        break;
                                    case DropItemType.BlueEngram:
                                        if (!emit.FastforwardFlag) Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemGet);
                                        break;
                                    case DropItemType.GoldEngram:
                                        if (!emit.FastforwardFlag) Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemGetRune);
                                        break;
                                }
                                Singleton<BattleUIController>.Instance.UpdateGetEngram();
                                if (emit.FastforwardFlag) SetFastForwardList(type);
                            },
                            Singleton<BattleUIController>.Instance.UIControllerObj.GetComponent<Canvas>().worldCamera);
            emit.SetTargetData(Singleton<BattleUIController>.Instance.GetUIItemInfoPosition2(type),
                            1f, false, 
                            null,
                            Singleton<BattleUIController>.Instance.UIControllerObj.GetComponent<Canvas>().worldCamera);

            if (controllerNum == 0)
            {
                emit.firstEmit(emitNum, position);
            }
            else
            {
                emit.ParticleEmit(controllerNum, Vector3.zero);
            }
        }

        /// <summary>
        /// パーティクルを早送り
        /// </summary>
        public void ParticleItemFastforward()
        {
            // Fast-forwards every emitter tracked in emiter and empties the list. Callbacks that
            // then see FastforwardFlag set add their drop type to dropFastforward for
            // OnceAgainParticleEffect.
            foreach (var emit in emiter)
            { 
                emit.Fastforward();
            }
            
            emiter.Clear();
        }

        /// <summary>
        /// 動くエフェクトを飛ばしてから最終ポジションで発生させるように改良
        /// </summary>
        public void OnceAgainParticleEffect()
        {
            // Replays one emission per recorded drop type with a count of 0, using ParticleEmit(2)
            // at the origin. Each type is recorded only once, so three fast-forwarded orbs give a
            // single orb replay; the list is emptied at the end.
            for (int i =0; i<dropFastforward.Count;i++)
            {
                switch (dropFastforward[i])
                {
                    case DropItemType.SmallSoulCrystal:
                        // The replay repeats the tutorial guards, though here orbs are skipped
                        // only in tutorial battles 1 and 2.
                        if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1()) break;
                        SetSoulCrystalGetEvent(0, Vector3.zero, Instantiate(SoulCrystal_S), 2);
                        break;
                    case DropItemType.MediumSoulCrystal:
                        if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1()) break;
                        SetSoulCrystalGetEvent(0, Vector3.zero, Instantiate(SoulCrystal_M), 2);
                        break;
                    case DropItemType.LargeSoulCrystal:
                        if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1()) break;
                        SetSoulCrystalGetEvent(0, Vector3.zero, Instantiate(SoulCrystal_L), 2);
                        break;
                    case DropItemType.ExtraLargeSoulCrystal:
                        if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1()) break;
                        SetSoulCrystalGetEvent(0, Vector3.zero, Instantiate(SoulCrystal_XL), 2);
                        break;
                    case DropItemType.Orb:
                        if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1() || Singleton<BattleTutorialManager>.Instance.IsTutorialBattle2())
                            break;

                        // Orb replays also draw from the orb pool when an emitter is parked there.
                        if (orbEmiter.Count > 0)
                        {
                            GameObject emitObj = orbEmiter[0].gameObject;
                            SetOrbGetEvent(0, Vector3.zero,emitObj, 2);
                            orbEmiter.RemoveAt(0);
                        }
                        else
                        {
                            SetOrbGetEvent(0, Vector3.zero, Instantiate(Orb), 2);
                            break;
                        }
                        break;
                    case DropItemType.GreenEngram:
                        // The replay goes through SetEngramGetEvent with emitNum 0, so the engram
                        // credit call there receives 0.
                        SetEngramGetEvent(0, Vector3.zero, Instantiate(GreenEngram), DropItemType.GreenEngram, 2);
                        break;
                    case DropItemType.BlueEngram:
                        SetEngramGetEvent(0, Vector3.zero, Instantiate(BlueEngram), DropItemType.BlueEngram, 2);
                        break;
                    case DropItemType.GoldEngram:
                        SetEngramGetEvent(0, Vector3.zero, Instantiate(GoldEngram), DropItemType.GoldEngram, 2);
                        break;
                }
            }

            dropFastforward.Clear();
        }

        /// <summary>
        /// 早送りリストに積む
        /// </summary>
        private void SetFastForwardList(DropItemType type)
        {
            // Keeps each drop type at most once in dropFastforward.
            if(!dropFastforward.Contains(type)) dropFastforward.Add(type);
        }

        #region ギミック

        /// <summary>
        /// ギミック画像を取得する
        /// </summary>
        public Texture2D GetGimmickTexture(MonsterAbility ablity)
        {
            // Two-level lookup by ability type and then by Kind; a miss at either level returns
            // null instead of throwing.
            if (!GimmickTextures.ContainsKey(ablity.AbilityType)) return null;
            if (!GimmickTextures[ablity.AbilityType].ContainsKey(ablity.Kind)) return null;
            return GimmickTextures[ablity.AbilityType][ablity.Kind];
        }

        /// <summary>
        /// ギミックエフェクトを取得する
        /// </summary>
        public GameObject GetGimmickEffect(MonsterAbility ablity)
        {
            if (!GimmickEffects.ContainsKey(ablity.AbilityType)) return null;
            if (!GimmickEffects[ablity.AbilityType].ContainsKey(ablity.Kind)) return null;
            // A new instance at the world origin with identity rotation and unit scale; the caller
            // places and destroys it.
            GameObject effect = (GameObject)Instantiate(GimmickEffects[ablity.AbilityType][ablity.Kind], Vector3.zero, Quaternion.identity);
            effect.transform.localScale = Vector3.one;
            return effect;
        }

        /// <summary>
        /// ギミックインフォを取得する
        /// </summary>
        public Transform GetGimmickInfo(MonsterAbility ablity)
        {
            if (!GimmickInfos.ContainsKey(ablity.AbilityType)) return null;
            // Info objects are keyed by ability type only; the Kind is not consulted.
            GameObject info = (GameObject)Instantiate(GimmickInfos[ablity.AbilityType], Vector3.zero, Quaternion.identity);
            return info.transform;
        }
        #endregion

        #region エフェクト情報関連
        /// <summary>
        /// Registers an effect by instance ID so ClearAliveEffectsInUlt can destroy it; registering
        /// the same object twice is ignored.
        /// </summary>
        public void AddAliveEffect(GameObject effect)
        {
            if (!aliveEffects.ContainsKey(effect.GetInstanceID()))
            {
                aliveEffects.Add(effect.GetInstanceID(), effect);
            }
        }

        /// <summary>
        /// A null argument, or an effect that was never registered, leaves the table unchanged.
        /// </summary>
        public void RemoveAliveEffect(GameObject effect = null)
        {
            if (effect != null)
            {
                if (aliveEffects.ContainsKey(effect.GetInstanceID()))
                {
                    aliveEffects.Remove(effect.GetInstanceID());
                }
            }
        }

        /// <summary>
        /// 生きているエフェクトをすべて削除
        /// </summary>
        public void ClearAliveEffects()
        {
            // Full clear: alive effects and current skill effects first, then every setti effect
            // with its saved pause data, and finally the turret lists are emptied; the turret
            // objects are not destroyed here.
            ClearAliveEffectsInUlt();

            foreach (GameObject effect in settiEffects.Values)
            {
                if (effect != null)
                { Destroy(effect); }
            }
            settiEffects.Clear();
            settiEffectTimeData.Clear();
            setttiEffectPosData.Clear();

            Turret.Clear();
        }

        /// <summary>
        ///必殺中に生きているエフェクトを消去
        /// </summary>
        public void ClearAliveEffectsInUlt()
        {
            // Destroys each registered alive effect that still exists, then every enemy's and
            // ally's CurrentSkillEffect from the sync data manager. Setti effects are not touched
            // by this method.
            foreach (GameObject effect in aliveEffects.Values)
            {
                if (effect != null)
                { Destroy(effect); }
            }
            aliveEffects.Clear();
            var emies = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors();
            foreach (Actor enemy in emies)
            {
                if (enemy.Skill.CurrentSkillEffect != null)
                { Destroy(enemy.Skill.CurrentSkillEffect); }
            }
            var allies = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            foreach (Actor ally in allies)
            {
                if (ally.Skill.CurrentSkillEffect != null)
                { Destroy(ally.Skill.CurrentSkillEffect); }
            }
        }

        /// <summary>
        /// Dictionary.Add throws when the same object is registered twice, so each effect is added
        /// once and taken out with RemoveSettiEffect.
        /// </summary>
        public void AddSettiEffect(GameObject effect)
        {
            settiEffects.Add(effect.GetInstanceID(), effect);
        }

        /// <summary>
        /// Pauses every registered effect that has an Animation: the speed to restore is recorded
        /// and the clip set to speed 0, the position saved and moved to (9999, 9999), its
        /// SoundEventController paused, and its child 2D colliders deactivated and remembered.
        /// </summary>
        public void StopSettiEffects()
        {
            if (settiEffects.Count <= 0)
                return;

            foreach (GameObject effect in settiEffects.Values)
            {
                if (effect == null || effect.GetComponent<Animation>() == null)
                    continue;

                // The ContainsKey guards make a second Stop call harmless: an effect already
                // paused keeps its first saved position instead of recording the parked one.
                if (!settiEffectTimeData.ContainsKey(effect.GetInstanceID()))
                {
                    // The saved value comes from GetEffectAnimationSpeed, not from the clip's
                    // current speed; IsStopSettiEffect checks for this entry.
                    settiEffectTimeData.Add(effect.GetInstanceID(), GetEffectAnimationSpeed(effect));
                    effect.GetComponent<Animation>()[effect.GetComponent<Animation>().clip.name].speed = 0;
                }

                if (!setttiEffectPosData.ContainsKey(effect.GetInstanceID()))
                {
                    setttiEffectPosData.Add(effect.GetInstanceID(), effect.transform.position);
                    effect.transform.position = new Vector3(9999, 9999);
                }

                SoundEventController soundEvents = effect.GetComponent<SoundEventController>();
                if (soundEvents != null)
                {
                    soundEvents.Pause(true);
                }

                // The collider lookup skips inactive objects, so colliders disabled by an earlier
                // Stop are not collected twice.
                Collider2D[] colliders = effect.GetComponentsInChildren<Collider2D>();
                foreach (Collider2D c in colliders)
                {
                    c.gameObject.SetActive(false);
                    settiEffectColliders.Add(c.gameObject);
                }
            }
        }

        /// <summary>
        /// Resumes the paused effects: speed is recomputed, saved positions restored and sounds
        /// unpaused, then the saved data and the remembered colliders are cleared.
        /// </summary>
        public void ReplaySettiEffects()
        {
            if (settiEffectTimeData == null)
                return;

            foreach (GameObject effect in settiEffects.Values)
            {
                if (effect == null || effect.GetComponent<Animation>() == null)
                    continue;

                if (settiEffectTimeData.ContainsKey(effect.GetInstanceID()))
                {
                    // Speed is read again through GetEffectAnimationSpeed rather than from the
                    // saved value, so a change in the attacker's animation speed during the pause
                    // is applied.
                    effect.GetComponent<Animation>()[effect.GetComponent<Animation>().clip.name].speed = GetEffectAnimationSpeed(effect);
                }

                if (setttiEffectPosData.ContainsKey(effect.GetInstanceID()))
                {
                    // Only effects paused by StopSettiEffects have a saved position; effects
                    // registered afterwards keep theirs.
                    effect.transform.position = setttiEffectPosData[effect.GetInstanceID()];
                }

                SoundEventController soundEvents = effect.GetComponent<SoundEventController>();
                if (soundEvents != null)
                {
                    soundEvents.Pause(false);
                }
            }
            settiEffectTimeData.Clear();
            setttiEffectPosData.Clear();
            // Colliders deactivated on pause are reactivated here.
            foreach (GameObject c in settiEffectColliders)
            {
                if (c != null)
                { c.SetActive(true); }
            }
            settiEffectColliders.Clear();
        }

        /// <summary>
        /// エフェクト情報を削除する
        /// </summary>
        public void RemoveSettiEffect(GameObject effect = null)
        {
            // Null or unregistered effects are ignored; saved pause data for the effect stays in
            // the time and position tables until the next replay or full clear.
            if (effect != null)
            {
                if (settiEffects.ContainsKey(effect.GetInstanceID()))
                {
                    settiEffects.Remove(effect.GetInstanceID());
                }
            }
        }

        /// <summary>
        /// エフェクトが一時停止中か調べる
        /// </summary>
        public bool IsStopSettiEffect(GameObject effect)
        {
            // An effect counts as stopped only while it is registered and has a saved speed entry,
            // which exists between StopSettiEffects and the next ReplaySettiEffects or
            // ClearAliveEffects.
            return settiEffects.ContainsKey(effect.GetInstanceID()) && settiEffectTimeData.ContainsKey(effect.GetInstanceID());
        }

        /// <summary>
        /// エフェクトのアニメーションスピードの値を返す
        /// </summary>
        private float GetEffectAnimationSpeed(GameObject effect)
        {
            // Defaults to 1; when the effect has SkillParams, the attacker's ActorAnimation speed
            // is used if that component exists, so the attacker reference must be set.
            float animationSpeed = 1;
            SkillParams skillParams = effect.GetComponent<SkillParams>();
            if (skillParams != null)
            {
                ActorAnimation animation = skillParams.Attacker.GetComponent<ActorAnimation>();
                if (animation != null)
                {
                    animationSpeed = animation.GetAnimationSpeed();
                }
            }
            return animationSpeed;
        }
        #endregion

        #region レンジャー専用タレット
        /// <summary>
        /// タレットをセットする
        /// </summary>
        public void SetTurretObj(int viewID, TurretObjController turret)
        {
            // Turrets are grouped per view id in registration order, so the last entry of a list
            // is the newest turret.
            if (Turret.ContainsKey(viewID))
            {
                Turret[viewID].Add(turret);
            }
            else
            {
                List<TurretObjController> newTurret = new List<TurretObjController>();
                newTurret.Add(turret);
                Turret.Add(viewID, newTurret);
            }
        }

        /// <summary>
        /// タレットを削除する
        /// </summary>
        public void RemoveTurretObj(int viewID, TurretObjController turret)
        {
            // Unknown view ids are ignored, and removing a turret not in the list changes nothing.
            if (Turret.ContainsKey(viewID))
            {
                Turret[viewID].Remove(turret);
            }
        }

        /// <summary>
        /// レンジャー専用のアクション
        /// </summary>
        public void RangerJobTurretAction(int viewID)
        {
            // Calls Action on every live turret of the view id, skipping destroyed entries.
            if (Turret.ContainsKey(viewID))
            {
                for (int i = 0; i < Turret[viewID].Count; i++)
                {
                    if (Turret[viewID][i] != null)
                    {
                        Turret[viewID][i].Action();
                    }
                }
            }
        }

        /// <summary>
        /// すべてのタレットを死亡させる
        /// </summary>
        public void TurretAllEventInvalidation()
        {
            // Invalidates events on every live turret of every view id; OnDestroy relies on this
            // running while Turret is still set.
            foreach (List<TurretObjController> list in Turret.Values)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j] != null)
                    {
                        list[j].EventInvalidation();
                    }
                }
            }
        }

        /// <summary>
        /// タレットの有効状態をセットする
        /// </summary>
        public void SetTurretEnabled(bool enable)
        {
            // Enables or disables every live turret across all view ids.
            foreach (List<TurretObjController> list in Turret.Values)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j] != null)
                    {
                        list[j].SetEnable(enable);
                    }
                }
            }
        }

        /// <summary>
        /// 最新のタレットを持ってくる
        /// </summary>
        public TurretObjController GetTurretObj(int viewID)
        {
            // Returns the newest turret for the view id; an empty list, an unknown id or a
            // destroyed last entry gives null, even when older turrets remain.
            if (Turret.ContainsKey(viewID))
            {
                if (Turret[viewID].Count == 0)
                {
                    return null;
                }

                if (Turret[viewID][Turret[viewID].Count - 1] != null)
                {
                    return Turret[viewID][Turret[viewID].Count - 1];
                }
            }
            return null;
        }

        /// <summary>
        /// 弓を消去
        /// </summary>
        public void DestoryRangerJobArrow()
        {
            // The field is not cleared after Destroy; Unity's null check reports it as null once
            // the object is gone.
            if (RangerjobArrow != null)
            {
                Destroy(RangerjobArrow);
            }
        }

        /// <summary>
        /// 弓の位置を再設定
        /// </summary>
        public void ResetRangerJobArrow(int viewID)
        {
            if (GetTurretObj(viewID) != null)
            {
                // The arrow is rebuilt only while the newest turret is in the Idle state; without a
                // turret any existing arrow is removed.
                if (GetTurretObj(viewID).Status == TurretStatus.Idle)
                {
                    if (RangerjobArrow != null)
                    {
                        Destroy(RangerjobArrow);
                    }

                    // A new arrow replaces the previous one, is attached at the turret's origin
                    // with unit scale and identity rotation, and is stored in RangerjobArrow
                    // through the singleton instance.
                    GameObject arrowObj = GetRangerJobArrow();
                    arrowObj.transform.SetParent(GetTurretObj(viewID).gameObject.transform);
                    arrowObj.transform.localPosition = Vector3.zero;
                    arrowObj.transform.localScale = Vector3.one;
                    arrowObj.transform.localRotation = Quaternion.identity;

                    Singleton<BattleEffectManager>.Instance.RangerjobArrow = arrowObj;
                }
            }
            else
            {
                if (RangerjobArrow != null)
                {
                    Destroy(RangerjobArrow);
                }
            }
        }

        /// <summary>
        /// 指定したIDのタレットオブジェクトを取得
        /// </summary>
        public TurretObjController GetTurret(int viewID, int id)
        {
            // Linear search by turret id over the view id's list, skipping destroyed entries; the
            // first match wins and an unknown id returns null.
            if (Turret.ContainsKey(viewID))
            {
                if (Turret[viewID].Count == 0)
                {
                    return null;
                }

                for (int i = 0; i < Turret[viewID].Count; i++)
                {
                    if (Turret[viewID][i] == null)
                    {
                        continue;
                    }
                    if (Turret[viewID][i].GetTurretID() == id)
                    {
                        return Turret[viewID][i];
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Holds the three prefabs of a cast effect, instantiated by PlayCastInEffect,
        /// PlayCastLoopEffect and PlayCastOutEffect respectively.
        /// </summary>
        public class CastEffect
        {
            public UnityEngine.Object In;
            public UnityEngine.Object Loop;
            public UnityEngine.Object Out;
        }

        /// <summary>
        /// Summon spawn prefabs keyed by effect id; PlaySummonSpawnEffect ignores ids missing from
        /// it, and Initialize empties it.
        /// </summary>
        public Dictionary<int, UnityEngine.Object> SummonSpawnEffects = new Dictionary<int, UnityEngine.Object>();

        /// <summary>タレット</summary>
        private Dictionary<int, List<TurretObjController>> Turret = new Dictionary<int, List<TurretObjController>>();
    }
}
