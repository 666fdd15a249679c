/*
 * Drives a Unity screen that previews what a unit gains from its next awakening, checks whether
 * the player owns the required items, sends the awakening request and plays the resulting effects.
 * Init takes the unit from the UnitAwakeController singleton, starts loading the effect prefabs,
 * builds the background and fills the screen through SetData. SetData runs AwakeDataUpdate before
 * AddStatusDataUpdate, so the skill ranks parsed by CreateAwakeCondition exist when the total
 * power preview is computed. Pressing the awake button opens a confirmation popup whose positive
 * choice calls Transmission. After a successful server reply, ProductionCoroutine shows the queued
 * unlock popups, plays the item and awakening effects, updates the stats and then either loads the
 * following awakening or shows the final popup. Shared state such as awakeNum, UnitAwakeData,
 * unlockDataList and PopList is rebuilt on each pass, and GameDataManager.isConnect stops a second
 * request from starting until the sequence ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UniRx;
using UnityEngine.Events;

/// <summary>
/// Several coroutines here are started and stopped by their method name as a string, so renaming
/// one of those methods also means updating the matching strings.
/// </summary>
public class UnitAwakeMainController : MonoBehaviourCustom
{
    /// <summary>
    /// Seconds waited after the background slides in before the entry collider is removed;
    /// WaitCloseAnimator waits half of this on each side of its return step.
    /// </summary>
    [SerializeField]
    private float MoveAnimTime = 0.3f;
    /// <summary>
    /// Length of the item effect unless the player taps it to skip; passed to
    /// AwakeAnimTimeCoroutine as its timer.
    /// </summary>
    [SerializeField]
    private float AwakeItemAnimTime = 3.0f;
    /// <summary>
    /// Length of the normal awakening effect before AwakeEndAction cleans it up.
    /// </summary>
    [SerializeField]
    private float AwakeAnimTime = 2.0f;
    /// <summary>
    /// Delay inside the normal awakening effect between showing the previous awakening count and
    /// triggering LightUpFlag with the new count.
    /// </summary>
    [SerializeField]
    private float IconChangeTime = 0.6f;
    /// <summary>
    /// Length of the super awakening effect before it is cleaned up and the unit model is reloaded.
    /// </summary>
    [SerializeField]
    private float SuperAwakeAnimTime = 4.0f;
    [SerializeField]
    private float StatusChangeTime = 1.0f; // 総合力変化演出時間
    [SerializeField]
    private float SetNextDataTime = 0.5f; // 総合力変化演出後、次の覚醒情報を表示するまでの待機時間
    /// <summary>
    /// Seconds each unlock popup stays on screen in ProductionCoroutine before the next queued one
    /// replaces it.
    /// </summary>
    [SerializeField]
    private float PopAnim = 3.0f;

    public GameObject BackBg;                               // 背景画像
    public GameObject MaskBg;                               // マスク画像

    /// <summary>
    /// Per-instance copies of the shared background materials, created in BgSet so texture changes
    /// affect only this screen; the references are dropped in OnDestroy.
    /// </summary>
    private Material _UnitBgM;                              // 背景用Material
    private Material _UnitAwakeBgM;                          // マスク用Material

    private SpriteRenderer BackSr;                          // 背景コンポーネント
    private SpriteRenderer MaskSr;                          // マスクコンポーネント

    /// <summary>
    /// Icon and number for the current awakening count; both this and SuperAwakeIcon are hidden
    /// while the count is zero.
    /// </summary>
    public GameObject AwakeIcon;                            // 通常覚醒？
    public Text AwakeIconText;                              // 通常覚醒情報
    public GameObject SuperAwakeIcon;                       // 超覚醒？

    public GameObject UnitModel;                            // ユニットモデル
    public GameObject UnitShadowPre;                        // 影
    private Animation UnitAnim;

    /// <summary>
    /// Loader result polled by SetUnitModel; once IsDone is set and there was no timeout, it holds
    /// the instantiated unit model.
    /// </summary>
    private UnitAndWeapon unitBundle;                       // ユニットBundle取得用
    /// <summary>
    /// Upper-body color and alpha textures filled by Download. The Awake pair is loaded only for a
    /// super awakening and feeds the after image of that effect.
    /// </summary>
    private Texture2D MainTex;
    private Texture2D AlphaTex;
    private Texture2D AwakeMainTex;
    private Texture2D AwakeAlphaTex;

    /// <summary>
    /// Screen animator. PhaseFlag is set to 1 before the effects, to 2 during the stat change and
    /// back to 0 afterward; BackGroundFlag slides the background in and out.
    /// </summary>
    public Animator Anim;                                   // 覚醒用Animator
    /// <summary>
    /// Prefabs loaded by the AwakeEffectAssetLoad coroutines. Each stays null if its load times
    /// out, and an instance is created from it only when the matching effect plays.
    /// </summary>
    private UnityEngine.Object AwakeEffectItemObj;          // 覚醒アイテム演出用オブジェクト
    private GameObject AwakeEffectItem;                     // Instance用
    private UnityEngine.Object AwakeEffectObj;              // 覚醒TOP演出用オブジェクト
    private GameObject AwakeEffect;                         // Instance用
    public Font FontObj;                                    // フォントオブジェクト
    private UnityEngine.Object SuperAwakeEffectObj;         // 超覚醒演出用オブジェクト
    private GameObject SuperAwakeEffect;                    // Instance用
    /// <summary>
    /// RawImages found inside the effect instances and their material copies; OnDestroy removes the
    /// images.
    /// </summary>
    private RawImage BeforeUnitImage;
    private Material BeforeUnitMaterial;
    private RawImage UnitImage;                             // ユニット画像
    private Material UnitMaterial;                          // ユニットのMaterial
    /// <summary>
    /// UnitStrength holds at most one instance of this prefab, created by InstanceUnitStrength and
    /// removed by DestroyUnitStrength.
    /// </summary>
    public GameObject UnitStrengthPre;                      // UIで共有する演出
    private GameObject UnitStrength;                        // Instance用

    public GameObject AwakeRiseData;                        // 覚醒後ステータス上昇のObj郡
    public GameObject AwakeRiseBack;                        // 覚醒後ステータス上昇情報の背景
    public GameObject AwakeRiseContentPre;                  // 覚醒後ステータス上昇情報
    /// <summary>
    /// Index into stackImg for the next stack popup, reset to 0 before the popup queue is shown.
    /// </summary>
    private int stackCnt;
    /// <summary>
    /// One more than the highest unlockDataList key that has entries, or 0 when nothing changes.
    /// Loops over the groups run from 0 to unlockNum - 1 and skip missing keys.
    /// </summary>
    private int unlockNum;
    /// <summary>
    /// Changes the next awakening brings, keyed 0 for abilities, 1 for EX skills and 2 for stack
    /// abilities. The values are the same list objects as unlockAbility, unlockSkill and
    /// unlockStack, so clearing those lists also empties the groups.
    /// </summary>
    private Dictionary<int, List<AwakeUnlock>> unlockDataList = new Dictionary<int, List<AwakeUnlock>>();
    private List<AwakeUnlock> unlockAbility = new List<AwakeUnlock>();  // 解放するアビリティ
    /// <summary>
    /// Ability ids per slot as currently shown, starting from the unit data. NextAwakeRiseData
    /// writes each changed slot's new id here and the replaced id into oldAbilityId, which
    /// ChackUnlock reads to name the ability being upgraded.
    /// </summary>
    private int[] abilityId = new int[4];
    private int[] oldAbilityId = new int[4];
    private List<AwakeUnlock> unlockSkill = new List<AwakeUnlock>();    // 解放するEXスキル
    private List<AwakeUnlock> unlockStack = new List<AwakeUnlock>();    // 解放するスタックアビリティ
    /// <summary>
    /// Stack icons from the rise rows in row order, taken one per stack popup through stackCnt.
    /// </summary>
    private List<GameObject> stackImg = new List<GameObject>();

    public Text HpValueText;                                // HPステータス値
    public Text AtkValueText;                               // ATKステータス値
    public Text AgiValueText;                               // AGIステータス値
    public Text LightValueText;                             // LIGHTステータス値（総合力！

    public Text HpAddText;                                  // HPステータス値
    public Text AtkAddText;                                 // ATKステータス値
    public Text AgiAddText;                                 // AGIステータス値
    public Text LightAddText;                               // LIGHTステータス値（総合力！
    public Text HpAddIcon;                                  // HPステータス値増減
    public Text AtkAddIcon;                                 // ATKステータス値増減
    public Text AgiAddIcon;                                 // AGIステータス値増減
    public Text LightAddIcon;                               // LIGHTステータス値（総合力）増減
    /// <summary>
    /// Stat gain of the next awakening: its cumulative master value minus that of the current
    /// awakening, which is held in the before fields.
    /// </summary>
    private int addHp;                                      // HPステータス値増加数
    private int addAtk;                                     // ATKステータス値増加数
    private int addAgi;                                     // AGIステータス値増加数
    private int addLight;                                   // LIGHTステータス値（総合力）増加数
    /// <summary>
    /// Cumulative stat bonus of the current awakening row, or 0 when there is no such row.
    /// </summary>
    private int beforeHpAdd;                                // HPステータス値増加数前回
    private int beforeAtkAdd;                               // ATKステータス値増加数前回
    private int beforeAgiAdd;                               // AGIステータス値増加数前回
    private int beforeLightAdd;                             // LIGHTステータス値（総合力）増加数前回

    public Transform StatusParent;
    private UnityEngine.Object StatusChangeEffectObj;       // 「総合力変化演出」用オブジェクト
    private GameObject StatusChangeEffect;                  // Instance用
    /// <summary>
    /// Total power counting skills only, taken in AwakeDataUpdate before the request and compared
    /// after the effects to decide whether the power-down notice is shown.
    /// </summary>
    private int beforeLightValue;                           // エフェクト開始時総合力

    /// <summary>
    /// Slot arrays with at least four entries each. DrawAwakeItemData fills valid items into the
    /// first slots in order and hides the remaining slots.
    /// </summary>
    public RawImage[] AwakeItemImage;                       // 必要アイテム（画像部）
    public Button[] AwakeItemButton;                        // 必要アイテム
    public GameObject[] EmptyImg;                           // 空
    public Text[] NeedItemText;                             // 必要アイテム（必要数部）
    public Text[] HaveItemText;                             // 必要アイテム（所持数部）
    /// <summary>
    /// Number of valid required items; the item effect animator also receives it as AwakeEffFlag.
    /// </summary>
    private int itemCnt;                                    // 必要アイテム数
    /// <summary>
    /// Snapshot of the paid and free currency balances, taken on each GetHaveItem call. Update
    /// compares it with the live values so the display is refreshed only after they change.
    /// </summary>
    private long purchasePaid;
    private long purchaseFree;

    /// <summary>
    /// Awakening master rows for this unit, keyed by awakening number as a string. UnitAwakeData is
    /// the row for awakeNum, and BeforeAwakeData is the row for awakeNum - 1, or null when that row
    /// does not exist.
    /// </summary>
    private Dictionary<string, UnitAwakeningDataModel> UnitAwakeDataList = new Dictionary<string, UnitAwakeningDataModel>();
    private UnitAwakeningDataModel UnitAwakeData = new UnitAwakeningDataModel();
    private UnitAwakeningDataModel BeforeAwakeData = new UnitAwakeningDataModel();
    /// <summary>
    /// Per-slot lists filled by AwakeAbilityData: 4 abilities, 7 commands and 2 stacks. The now
    /// lists stay empty when there is no previous row, so AwakeRiseDataUpdate reads them only when
    /// told that one exists.
    /// </summary>
    private List<int> awakeAbilityId = new List<int>(); // 次回覚醒のアビリティID
    private List<int> nowAbilityId = new List<int>(); // 現在のアビリティID
    private List<int> awakeSkillId = new List<int>();   // 次回覚醒のスキルID
    private List<int> nowSkillId = new List<int>();    // 現在のスキルID
    private List<int> awakeStackId = new List<int>();   // 次回覚醒のスタックアビリティID
    private List<int> nowStackId = new List<int>();    // 現在のスタックアビリティID
    private List<int> awakeStackValue = new List<int>();   // 次回覚醒のスタックアビリティの値
    private List<int> nowStackValue = new List<int>();    // 現在のスタックアビリティの値
    /// <summary>
    /// Minimum width of the capped owned count. With 8, any owned number above 99999999 is shown as
    /// that value followed by a plus sign, unless the needed count has more digits.
    /// </summary>
    private int minDigits = 8;                          // 所持数部の表示の桁数
    /// <summary>
    /// The four required item columns copied from UnitAwakeData; an entry whose type or id is 0 or
    /// less is treated as an empty slot.
    /// </summary>
    private List<int> awakeItemType = new List<int>();  // アイテムタイプ
    private List<int> awakeItemId = new List<int>();    // アイテムID
    private List<int> awakeItemValue = new List<int>();    // アイテムValue

    public GameObject Child;
    public GameObject Content;
    /// <summary>
    /// Level and summed skill rank of the unit, compared with those the next awakening requires; a
    /// required value of -1 means that condition row is not built.
    /// </summary>
    private int nowLv;                                  // 現在のレベル
    private int needLv;                                 // 必要なレベル
    private int nowTotalSkillRank;                      // 現在のスキルの総数値
    private int needTotalSkillRank;                     // 必要なスキルの総数値
    /// <summary>
    /// Parsed command ranks keyed by command index, then by position in that command's rank string.
    /// NextAwakeStatusData reads position 0 of each changed command.
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> nowSkillRankList = new Dictionary<int, Dictionary<int, int>>(); // 現在のスキルのランク一覧
    private Dictionary<int, Dictionary<int, int>> needSkillRankList = new Dictionary<int, Dictionary<int, int>>(); // 必要なスキルのランク一覧
    /// <summary>
    /// Highest condition index checked by CreateAwakeCondition. With 1, only the level row (0) and
    /// the total rank row (1) are built; the per-skill rows (2) need a value of at least 2.
    /// </summary>
    private int conditionType = 1;                      // 分類数
    /// <summary>
    /// Set to false by CreateAwakeCondition when any condition row reports that it is not met;
    /// ChangeButtonState then locks the awake button.
    /// </summary>
    private bool fulfillCondition = true;               // 条件クリアフラグ

    /// <summary>
    /// Popups created lazily, one of each kind, reused while the queue is shown and destroyed
    /// together by DestroyPop.
    /// </summary>
    public GameObject WeaponPOPPre;                     // 武器解放Pop
    private GameObject WeaponPOP;
    public GameObject AbilltyPOPPre;                   // アビリティ解放/強化Pop
    private GameObject AbilltyPOP;
    public GameObject SkillPOPPre;                      // スキル解放Pop
    private GameObject SkillPOP;
    public GameObject StackPOPPre;                      // スタックアビリティ解放Pop
    private GameObject StackPOP;
    public GameObject AwakeItemUsePopupPre;             // アイテム使用確認Pop
    private GameObject AwakeItemUsePopup;
    public GameObject AwakeItemPopupPre;                // 覚醒アイテムPop
    public GameObject ItemPopupPre;                     // アイテムPop
    public GameObject RunePopupPre;                     // ルーンPop
    public GameObject AcceDetailPopupPre;               // コスチュームPop
    public GameObject UnitDetailCanvasPre;              // ユニットPop
    public GameObject WeaponDetailPre;                  // 武器Pop
    public GameObject EventItemPopupPre;
    public GameObject PlayerIconPopupPre;
    private GameObject ItemPopup;

    public Button AwakeButton;                          // 覚醒ボタン
    /// <summary>
    /// Shown whenever the awake button is locked, either by ChangeButtonState or while the effects
    /// play.
    /// </summary>
    public GameObject UnLockObj; // 解禁

    /// <summary>
    /// True while a notice from InstanceLightDownPopupAfter or InstanceSkillChangePopup is open;
    /// ProductionCoroutine waits until it becomes false.
    /// </summary>
    private bool isPop = false;
    /// <summary>
    /// Queue of unlock popups shown in order by ProductionCoroutine. ChackUnlock appends the
    /// ability and stack entries from popListsub first, then the skill entries gathered in
    /// skillList.
    /// </summary>
    private List<PopupStatus> PopList = new List<PopupStatus>();
    private List<PopupStatus> popListsub = new List<PopupStatus>();
    private List<PopupStatus> skillList = new List<PopupStatus>();

    /// <summary>
    /// Read from the unit master in StatusChange; a super awakening row is loaded as the next step
    /// only when this is true.
    /// </summary>
    private bool canSuperAwake;
    /// <summary>
    /// Set by StatusChange when no further awakening can be previewed; ProductionCoroutine then
    /// clears the preview and shows the final popup.
    /// </summary>
    private bool lastAwake = false; // Trueの場合最終覚醒

    /// <summary>
    /// Number of the awakening being previewed, one more than the unit's current awakening; also
    /// the key into UnitAwakeDataList.
    /// </summary>
    private int awakeNum;                               // 現在の覚醒情報
    private UserUnitData UnitData = new UserUnitData(); // 現在情報群

    /// <summary>
    /// True while Init runs, so Update leaves the owned item counts alone.
    /// </summary>
    private bool isInit = false;
    private int conditionType3Rank;                     // レアリティ３のスキル数値
    private int conditionType4Rank;                     // レアリティ４のスキル数値
    private int conditionType5Rank;                     // レアリティ５のスキル数値

    /// <summary>
    /// Set by AwakeAnimTimeCoroutine or AwakeEndAction; each effect coroutine loops until it is
    /// true.
    /// </summary>
    private bool isAwakeEnd;

    private bool isSkip = false;

    /// <summary>
    /// Popup kinds; ReleaseAndUpGradePOP uses the kind to choose which popup to show.
    /// </summary>
    private enum POPKind{
        AbilityUpGrade = 0,
        SkillRelease = 1,
        StackAbility = 2,
        WeaponRelease = 3,
    }

    /// <summary>
    /// One queued popup. effect holds the ability comment for upgrades and the added stack count
    /// for stack abilities; target holds the replaced ability name or the command label.
    /// </summary>
    private struct PopupStatus
    {
        public POPKind kind;
        public int id;
        public string name;
        public string effect;
        public string target;
        public bool super_awake; 
    }

    private struct Resist
    {
        public int resist_type;
    }

    /// <summary>
    /// Playback handles of unit voices, null until played. The Set...Voice methods check their
    /// status to decide whether a new voice may start, and stop earlier ones.
    /// </summary>
    private Nullable<CriAtomExPlayback> AwakeVoice;
    private Nullable<CriAtomExPlayback> AwakeMaxVoice;
    private Nullable<CriAtomExPlayback> SkillUpGradeReleaseVoice;
    private Nullable<CriAtomExPlayback> AbilityReleaseVoice;
    private Nullable<CriAtomExPlayback> SkillReleaseVoice;
    /// <summary>
    /// Handle of the system sound effect for the current effect step; the skip tap stops it.
    /// </summary>
    private Nullable<CriAtomExPlayback> AwakeSe;

    // 覚醒情報
    public IEnumerator Init()
    {
        // Started as a coroutine, and the order of its steps matters: effect assets start loading,
        // background materials are built, the unit data and awakening table are read, the screen
        // is filled, and only then does the background animation start. isInit stays true for the
        // whole run so that Update skips its refresh.
        isInit = true;

        // The four asset loads run alongside Init and are not awaited here; they have to finish
        // before the first awakening effect instantiates their objects.
        AwakeEffectAssetLoad();
        BgSet();

        Anim.SetInteger("PhaseFlag", 0);
        // The unit comes from UnitAwakeController, and its four ability slots are copied twice so
        // that abilityId and oldAbilityId start out equal.
        UnitData = Singleton<UnitAwakeController>.Instance.UnitData;
        abilityId[0] = UnitData.unitDM.ability01;
        abilityId[1] = UnitData.unitDM.ability02;
        abilityId[2] = UnitData.unitDM.ability03;
        abilityId[3] = UnitData.unitDM.ability04;
        Array.Copy(abilityId, oldAbilityId, abilityId.Length);
        // The previewed awakening is the current one plus 1, and a unit with no awakening row
        // previews awakening 1. For example, a current awakening of 3 gives an awakeNum of 4.
        awakeNum = UnitData.AwakeDM != null ? UnitData.AwakeDM.awakening + 1 : 1;

        // When the unit has no awakening rows, the list stays empty and AwakeDataUpdate returns
        // early, leaving the preview blank.
        if (CacheManager.UnitAwakeningMasterData.ContainsKey(UnitData.unit_id.ToString()))
        {
            UnitAwakeDataList = CacheManager.UnitAwakeningMasterData[UnitData.unit_id.ToString()];
        }

        // Outside the detail view, taps and the back button are blocked while the screen slides
        // in, and unblocked again after MoveAnimTime.
        if (!Singleton<UnitAwakeController>.Instance.isDetail)
        {
            Singleton<UnitAwakeController>.Instance.InstanceCollider();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
        }

        if (Singleton<UnitAwakeController>.Instance.isUnitTop)
        {
            Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
            Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", false);
        }

        // SetData runs before the background load is awaited so the texts and buttons are filled.
        // SetButton registers the back event and the awake button handler once for each Init.
        SetData();
        SetButton();
        yield return StartCoroutine("AssetLoadBg");
        Anim.SetBool("BackGroundFlag", true);

        if (!Singleton<UnitAwakeController>.Instance.isDetail)
        {
            yield return new WaitForSeconds(MoveAnimTime);
            Singleton<UnitAwakeController>.Instance.DestroyCollider();
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }

        // Cameras listed by UnitAwakeController are turned off while this screen is open;
        // WaitCloseAnimator turns them back on.
        foreach (var cam in Singleton<UnitAwakeController>.Instance.CameraList)
        {
            if (cam != null)
            {
                cam.enabled = false;
            }
        }

        isInit = false;
    }

    //背景作成
    private void BgSet()
    {
        // コンポーネント取得
        BackSr = BackBg.GetComponent<SpriteRenderer>();
        // Both renderers get fresh material copies of the MemoryCleanManager materials. The mask
        // starts with no sprite and no main texture but with the shared trimming alpha and cutout
        // textures; AssetLoadBg later gives it its sprite.
        MaskSr = MaskBg.GetComponent<SpriteRenderer>();

        // 各情報設定
        BackSr.sprite = MemoryCleanManager.Instance.UnitBgSP;
        MaskSr.sprite = null;

        // シェーダー取得
        _UnitBgM = new Material(MemoryCleanManager.Instance.UnitBgMat);
        _UnitAwakeBgM = new Material(MemoryCleanManager.Instance.UnitLvUpBgMat);

        BackSr.material = _UnitBgM;
        MaskSr.material = _UnitAwakeBgM;

        BackSr.material.SetTexture("_MainTex", MemoryCleanManager.Instance.UnitBgC);
        BackSr.material.SetTexture("_AlphaTex", MemoryCleanManager.Instance.UnitBgA);

        MaskSr.material.SetTexture("_MainTex", null);
        MaskSr.material.SetTexture("_AlphaTex", MemoryCleanManager.Instance.UnitTrimingAlpha);
        MaskSr.material.SetTexture("_CutoutTex", MemoryCleanManager.Instance.UnitTriming);
    }

    // データのセット
    private void SetData()
    {
        // Starts the model load without waiting for it, writes the current stats, then runs
        // AwakeDataUpdate, AddStatusDataUpdate and ChangeButtonState in that order. The status
        // preview needs the skill ranks that AwakeDataUpdate parses, and the button state needs
        // the item lists and fulfillCondition that it sets.
        StartCoroutine("SetUnitModel");

        //ステータス情報
        HpValueText.text = UnitData.hp.ToString();
        AtkValueText.text = UnitData.atk.ToString();
        AgiValueText.text = UnitData.agi.ToString();
        LightValueText.text = UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.ALL).ToString();

        AwakeDataUpdate();
        AddStatusDataUpdate();
        ChangeButtonState();
    }

    // ユニットモデルのセット
    private IEnumerator SetUnitModel()
    {
        // A loading indicator is placed on the model anchor and moved, with all its children, to
        // layer 27, the same layer the model is given below.
        UIAssetLoadController load = UnitModel.AddComponent<UIAssetLoadController>();
        load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
        GameObject obj = load.MakeAssetLoadingObj(load.LoadUIsize, UnitModel.transform);
        obj.transform.localPosition += new Vector3(0, 1, 5);
        obj.transform.localScale = new Vector3(120, 120, 1);
        Transform[] children = obj.GetComponentsInChildren<Transform>(true);
        foreach (var child in children)
        {
            child.gameObject.layer = 27;
        }

        // Only emotion 1001 is requested. The weapon id is looked up from the user's weapon data,
        // or 0 when no main weapon is set.
        List<int> emotionIds = new List<int> { 1001 };
        
        var unitAsset = new UnitAssetPath(UnitData.unitDM.id, UnitData.skin_id);
        unitBundle = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndEmotionAndWeapon(unitAsset,
                            UnitData.main_weapon_id != 0 ? Singleton<GameDataManager>.Instance.userWeaponData.Data[UnitData.main_weapon_id].weapon_id : 0,
                            null, emotionIds, true, true, this.gameObject);

        // Polls once per frame. On a timeout the coroutine ends and the loading indicator stays in
        // place.
        while (!unitBundle.IsDone)
        {
            yield return 0;
        }

        if (unitBundle.IsTimeout)
        {
            yield break;
        }

        // ユニットモデルをInstanceする
        GameObject unitModel = unitBundle.UnitObj;
        // The model is parented to the anchor, turned 180 degrees around Y and scaled by the
        // master size; for a size of 1.5 the scale becomes 180 by 180.
        float size = ZalviNixExtensions.ToSingle(CacheManager.UnitMasterData[UnitData.unitDM.id.ToString()].size);
        unitModel.transform.SetParent(UnitModel.transform);
        // Kept far out of view at 1000, 1000 until one frame has passed after setup, then moved to
        // its display position below.
        unitModel.transform.localPosition = new Vector3(1000, 1000, 5);
        unitModel.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        unitModel.transform.localScale = new Vector3(120 * size, 120 * size, 1);
        UnitAnim = unitModel.GetComponent<Animation>();

        GameObject shadow = Instantiate(UnitShadowPre);
        shadow.transform.SetParent(unitModel.transform);
        shadow.transform.localPosition = new Vector3(0, 0, -1);
        shadow.transform.localScale = Vector3.one;

        // When the model has an Animator, world-space effects and unique effects are turned off
        // for this screen.
        Animator anim = unitModel.GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetBool("WorldSpaceEffect", false);
            anim.SetBool("UniqueEff_off", true);
        }

        children = unitModel.GetComponentsInChildren<Transform>(true);
        foreach (var child in children)
        {
            child.gameObject.layer = 27;
        }

        // After one frame the model moves to its display position and the loading indicator is
        // removed.
        yield return 0;

        unitModel.transform.localPosition = new Vector3(0, -82, 5);
        load.DestroyAssetLoadParentObj();
    }

    // 現在の覚醒が最終か超覚醒済なら表示
    private void SetVoidData()
    {
        // Used once no further awakening can be previewed. The icon shows the current count,
        // awakeNum - 1, or the super icon when the loaded row has the super flag; the rise data,
        // conditions, item slots and awake button are all turned off.
        if (UnitAwakeData.super_awakening_flag == 0)
        {
            AwakeIcon.SetActive(true);
            SuperAwakeIcon.SetActive(false);
            AwakeIconText.text = (awakeNum - 1).ToString();
        }
        else
        {
            AwakeIcon.SetActive(false);
            SuperAwakeIcon.SetActive(true);
        }

        AwakeRiseData.SetActive(false);
        Content.SetActive(false);
        // Runs over the four entries from AwakeItemDataUpdate, so each slot array needs at least
        // four elements.
        for (int i = 0; i < awakeItemType.Count; i++)
        {
            AwakeItemImage[i].gameObject.SetActive(false);
            EmptyImg[i].SetActive(true);
            NeedItemText[i].text = string.Empty;
            HaveItemText[i].text = string.Empty;
        }
        AwakeButton.interactable = false;
    }

    // 覚醒後情報
    private void AwakeDataUpdate()
    {
        // Without a row for awakeNum nothing is refreshed, and the previous preview stays on
        // screen.
        if (!UnitAwakeDataList.ContainsKey(awakeNum.ToString()))
        {
            return;
        }

        SetIcon();
        UnitAwakeData = UnitAwakeDataList[awakeNum.ToString()];

        // When a previous row exists, the before values are its cumulative bonuses. For awakening
        // 1 there is no previous row, so they are 0 and BeforeAwakeData becomes null, which
        // AwakeAbilityData reads as having no previous awakening.
        if (UnitAwakeDataList.ContainsKey((awakeNum - 1).ToString()))
        {
            BeforeAwakeData = UnitAwakeDataList[(awakeNum - 1).ToString()];

            beforeHpAdd = BeforeAwakeData.hp;
            beforeAtkAdd = BeforeAwakeData.atk;
            beforeAgiAdd = BeforeAwakeData.agi;
            beforeLightAdd = BeforeAwakeData.light_lv;
        }
        else
        {
            BeforeAwakeData =  null;

            beforeHpAdd = 0;
            beforeAtkAdd = 0;
            beforeAgiAdd = 0;
            beforeLightAdd = 0;
        }

        // Taken before any request, so ProductionCoroutine can compare it with the value after the
        // awakening.
        beforeLightValue = UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.SKILL);

        // The order matters: the item lists are filled before they are drawn, the slots are drawn
        // before ItemButtonSet checks which are active, and CreateAwakeCondition fills
        // nowSkillRankList and fulfillCondition for the later steps.
        AwakeItemDataUpdate();
        DrawAwakeItemData();
        ItemButtonSet();
        CreateAwakeCondition();
    }
    // アイコンのセット
    private void SetIcon()
    {
        // At an awakening count of 0 both icons are hidden. Otherwise the normal icon shows
        // awakeNum - 1, or the super icon appears when UnitAwakeData has the super flag set.
        if (awakeNum - 1 == 0)
        {
            AwakeIcon.SetActive(false);
            SuperAwakeIcon.SetActive(false);
        }
        else if (UnitAwakeData.super_awakening_flag == 0)
        {
            AwakeIcon.SetActive(true);
            SuperAwakeIcon.SetActive(false);
            AwakeIconText.text = (awakeNum - 1).ToString();
        }
        else
        {
            AwakeIcon.SetActive(false);
            SuperAwakeIcon.SetActive(true);
        }
    }

    // アイテム用List<>の更新
    private void AwakeItemDataUpdate()
    {
        // Flattens the four numbered item columns into parallel lists, so index i matches column i
        // + 1. Each list is cleared first and therefore always holds exactly four entries.
        awakeItemType.Clear();
        awakeItemType.Add(UnitAwakeData.required_item_type_1);
        awakeItemType.Add(UnitAwakeData.required_item_type_2);
        awakeItemType.Add(UnitAwakeData.required_item_type_3);
        awakeItemType.Add(UnitAwakeData.required_item_type_4);
        awakeItemId.Clear();
        awakeItemId.Add(UnitAwakeData.required_item_id_1);
        awakeItemId.Add(UnitAwakeData.required_item_id_2);
        awakeItemId.Add(UnitAwakeData.required_item_id_3);
        awakeItemId.Add(UnitAwakeData.required_item_id_4);
        awakeItemValue.Clear();
        awakeItemValue.Add(UnitAwakeData.required_item_value_1);
        awakeItemValue.Add(UnitAwakeData.required_item_value_2);
        awakeItemValue.Add(UnitAwakeData.required_item_value_3);
        awakeItemValue.Add(UnitAwakeData.required_item_value_4);
    }

    // ユニット情報と覚醒情報の分別
    private bool AwakeAbilityData()
    {
        // Copies the next row's 4 abilities, 7 commands and 2 stack ids and counts into lists, and
        // copies the same columns of the previous row into the now lists when that row exists.
        // Returns true only in that case, which tells AwakeRiseDataUpdate whether to compare
        // against the previous row or against 0.
        awakeAbilityId.Clear();
        awakeAbilityId.Add(UnitAwakeData.ability01);
        awakeAbilityId.Add(UnitAwakeData.ability02);
        awakeAbilityId.Add(UnitAwakeData.ability03);
        awakeAbilityId.Add(UnitAwakeData.ability04);
        awakeSkillId.Clear();
        awakeSkillId.Add(UnitAwakeData.command01);
        awakeSkillId.Add(UnitAwakeData.command02);
        awakeSkillId.Add(UnitAwakeData.command03);
        awakeSkillId.Add(UnitAwakeData.command04);
        awakeSkillId.Add(UnitAwakeData.command05);
        awakeSkillId.Add(UnitAwakeData.command06);
        awakeSkillId.Add(UnitAwakeData.command07);
        awakeStackId.Clear();
        awakeStackId.Add(UnitAwakeData.stack01_id);
        awakeStackId.Add(UnitAwakeData.stack02_id);
        awakeStackValue.Clear();
        awakeStackValue.Add(UnitAwakeData.stack01_number);
        awakeStackValue.Add(UnitAwakeData.stack02_number);

        nowAbilityId.Clear();
        nowSkillId.Clear();
        nowStackId.Clear();
        nowStackValue.Clear();

        bool before = false;
        if (BeforeAwakeData != null)
        {
            nowAbilityId.Add(BeforeAwakeData.ability01);
            nowAbilityId.Add(BeforeAwakeData.ability02);
            nowAbilityId.Add(BeforeAwakeData.ability03);
            nowAbilityId.Add(BeforeAwakeData.ability04);
            nowSkillId.Add(BeforeAwakeData.command01);
            nowSkillId.Add(BeforeAwakeData.command02);
            nowSkillId.Add(BeforeAwakeData.command03);
            nowSkillId.Add(BeforeAwakeData.command04);
            nowSkillId.Add(BeforeAwakeData.command05);
            nowSkillId.Add(BeforeAwakeData.command06);
            nowSkillId.Add(BeforeAwakeData.command07);
            nowStackId.Add(BeforeAwakeData.stack01_id);
            nowStackId.Add(BeforeAwakeData.stack02_id);
            nowStackValue.Add(BeforeAwakeData.stack01_number);
            nowStackValue.Add(BeforeAwakeData.stack02_number);
            before = true;

        }

        return before;
    }

    // 覚醒後の新規アビリティ／EXskill情報
    private void AwakeRiseDataUpdate(bool awakening)
    {
        // Builds the unlock groups by comparing each slot of the next row with the same slot of
        // the previous row, or with 0 when awakening is false. j is the group key and advances
        // after every group, so the keys stay 0, 1 and 2 even when an earlier group is empty.
        int j = 0;
        unlockNum = 0;
        unlockDataList.Clear();
        unlockAbility.Clear();
        unlockSkill.Clear();
        unlockStack.Clear();

        for (int i = 0; i < awakeAbilityId.Count; i++)
        {
            // A slot counts when its id differs from the comparison value; with no previous row,
            // every nonzero id counts.
            int comp = awakening ? nowAbilityId[i] : 0;
            if (awakeAbilityId[i] != comp)
            {
                AwakeUnlock tmp = new AwakeUnlock();
                tmp.num = i;
                tmp.id = awakeAbilityId[i];
                tmp.value = 0;
                unlockAbility.Add(tmp);
            }
        }
        // unlockNum is raised only for a non-empty group. If only the skills change, the key set
        // is {1} and unlockNum becomes 2.
        if (unlockAbility.Count != 0)
        {
            unlockDataList.Add(j, unlockAbility);
            unlockNum = j + 1;
        }
        j++;

        for (int i = 0; i < awakeSkillId.Count; i++)
        {
            int comp = awakening ? nowSkillId[i] : 0;
            // idの比較
            if (awakeSkillId[i] != comp)
            {
                AwakeUnlock tmp = new AwakeUnlock();
                tmp.num = i;
                tmp.id = awakeSkillId[i];
                tmp.value = 0;
                unlockSkill.Add(tmp);
            }
        }
        if (unlockSkill.Count != 0)
        {
            unlockDataList.Add(j, unlockSkill);
            unlockNum = j + 1;
        }
        j++;

        // Stack slots with id 0 are skipped, and the change is measured on the count instead of
        // the id. For a previous count of 2 and a next count of 5, the entry's value is 3.
        for (int i = 0; i < awakeStackId.Count; i++)
        {
            if (awakeStackId[i] == 0) { continue; }
            int comp = awakening ? nowStackValue[i] : 0;
            // idの比較
            if (awakeStackValue[i] != comp)
            {
                AwakeUnlock tmp = new AwakeUnlock();
                tmp.num = i;
                tmp.id = awakeStackId[i];
                tmp.value = awakeStackValue[i] - comp;
                unlockStack.Add(tmp);
            }
        }
        if (unlockStack.Count != 0)
        {
            unlockDataList.Add(j, unlockStack);
            unlockNum = j + 1;
        }
    }

    // ステータス等情報のセット
    private void AddStatusDataUpdate()
    {
        // Needs UnitAwakeData, BeforeAwakeData and nowSkillRankList from AwakeDataUpdate. The
        // unlock groups built here are then read by the rise rows, by the power preview and later
        // by ChackUnlock.
        bool awakening = AwakeAbilityData();
        AwakeRiseDataUpdate(awakening);

        NextAwakeRiseData();
        NextAwakeStatusData();
        NextAwakeResistData();
    }

    // 増加ステータス情報の表示
    private void NextAwakeStatusData()
    {
        // hp
        addHp = UnitAwakeData.hp - beforeHpAdd;
        // The preview is the current stat plus the difference between the two rows. For a
        // previous-row hp of 100 and a next-row hp of 250, the text shows the unit's hp plus 150,
        // in green with an up arrow; a zero difference shows white text with no arrow, and a
        // negative one shows red with a down arrow.
        HpAddText.text = (UnitData.hp + addHp).ToString();
        if (addHp == 0)
        {
            HpAddText.color = Color.white;
            HpAddIcon.text = string.Empty;
        }
        else
        {
            HpAddText.color = addHp > 0 ? Color.green : Color.red;
            HpAddIcon.gameObject.SetActive(true);
            HpAddIcon.text = addHp > 0 ? "▲" : "▼";
            HpAddIcon.color = addHp > 0 ? Color.green : Color.red;
        }

        // atk
        addAtk = UnitAwakeData.atk - beforeAtkAdd;
        AtkAddText.text = (UnitData.atk + addAtk).ToString();
        AtkAddText.color = addAtk > 0 ? Color.green : Color.white;
        if (addAtk == 0)
        {
            AtkAddText.color = Color.white;
            AtkAddIcon.text = string.Empty;
        }
        else
        {
            AtkAddText.color = addAtk > 0 ? Color.green : Color.red;
            AtkAddIcon.gameObject.SetActive(true);
            AtkAddIcon.text = addAtk > 0 ? "▲" : "▼";
            AtkAddIcon.color = addAtk > 0 ? Color.green : Color.red;
        }

        // agi
        addAgi = UnitAwakeData.agi - beforeAgiAdd;
        AgiAddText.text = (UnitData.agi + addAgi).ToString();
        AgiAddText.color = addAgi > 0 ? Color.green : Color.white;
        if (addAgi == 0)
        {
            AgiAddText.color = Color.white;
            AgiAddIcon.text = string.Empty;
        }
        else
        {
            AgiAddText.color = addAgi > 0 ? Color.green : Color.red;
            AgiAddIcon.gameObject.SetActive(true);
            AgiAddIcon.text = addAgi > 0 ? "▲" : "▼";
            AgiAddIcon.color = addAgi > 0 ? Color.green : Color.red;
        }

        // light
        addLight = UnitAwakeData.light_lv - beforeLightAdd;
        // cnt adds up, over the commands whose skill changes, the light_lv of the upgrade entry
        // matching position 0 of that command's parsed rank, looked up through the command and
        // skill upgrade masters.
        int cnt = 0;
        if (unlockDataList.ContainsKey(1))
        {
            for (int i = 0; i < unlockDataList[1].Count; i++)
            {
                int commandIndex = unlockDataList[1][i].num;
                // Requires nowSkillRankList to contain the command index, so CreateAwakeCondition
                // must already have run for the same unit.
                int skillIndex = nowSkillRankList[commandIndex][0];
                Dictionary<string, UnitCommandDataModel> unitData = CacheManager.UnitCommandMasterData[UnitData.unitDM.id.ToString()];
                cnt += CacheManager.SkillUpgradeMasterData[unitData[commandIndex.ToString()].skill_id.ToString()][skillIndex.ToString()].light_lv;
            }
        }
        // Power preview = current total + light gain of the row difference - cnt. For a total of
        // 5000, a gain of 200 and a cnt of 150, the text reads 5050.
        int value = UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.ALL) + addLight - cnt; // 総合力
        LightAddText.text = value.ToString();
    }

    // 覚醒ごとの増加情報には基本情報とその差分内容が入っています。
    private void NextAwakeRiseData()
    {
        // Old rows are removed, except the child named BlackPanel01, which is kept and reused.
        if (AwakeRiseBack.transform.childCount != 0)
        {
            foreach (Transform t in AwakeRiseBack.transform)
            {
                if (t.name != "BlackPanel01")
                {
                    Destroy(t.gameObject);
                }
            }
        }

        // With no unlock group, the panel is hidden and no rows are built.
        if (unlockNum == 0)
        {
            AwakeRiseBack.SetActive(false);
            return;
        }

        bool instFlag = false;

        List<AwakeRiseContentController> list = new List<AwakeRiseContentController>();
        if (list.Count > 0)
        {
            list.Clear();
        }

        // Group 0 yields one row per ability slot whose shown id still differs from the new id;
        // group 1 yields a single row for all changed skills; group 2 yields one row per stack
        // change.
        for (int i = 0; i < unlockNum; i++)
        {
            if (!unlockDataList.ContainsKey(i))
            {
                continue;
            }

            if (i == 0)
            {
                for (int j = 0; j < unlockDataList[i].Count; j++)
                {
                    // The row is initialized with the id currently shown. Then abilityId takes the
                    // new id and oldAbilityId keeps the replaced one, so a repeated call with the
                    // same data adds no ability row.
                    if (abilityId[unlockDataList[i][j].num] != unlockDataList[i][j].id)
                    {
                        GameObject abilityContentIns = Instantiate(AwakeRiseContentPre) as GameObject;
                        abilityContentIns.transform.SetParent(AwakeRiseBack.transform);
                        abilityContentIns.transform.localPosition = Vector3.zero;
                        abilityContentIns.transform.localScale = Vector3.one;

                        AwakeRiseContentController abilityContentCtrl = abilityContentIns.GetComponent<AwakeRiseContentController>();
                        int apiId = abilityId[unlockDataList[i][j].num];
                        abilityContentCtrl.InitAbility(apiId, UnitAwakeData.super_awakening_flag);
                        abilityId[unlockDataList[i][j].num] = unlockDataList[i][j].id;
                        oldAbilityId[unlockDataList[i][j].num] = apiId;
                    }
                }
            }
            else if (i == 1)
            {
                GameObject skillContentIns = Instantiate(AwakeRiseContentPre) as GameObject;
                skillContentIns.transform.SetParent(AwakeRiseBack.transform);
                skillContentIns.transform.localPosition = Vector3.zero;
                skillContentIns.transform.localScale = Vector3.one;

                AwakeRiseContentController skillContentCtrl = skillContentIns.GetComponent<AwakeRiseContentController>();
                skillContentCtrl.AwCtrl = this;
                skillContentCtrl.InitSkill(unlockDataList[i], UnitAwakeData.super_awakening_flag);
            }
            else if (i == 2)
            {
                // stackImg is rebuilt here in row order, one icon per stack change, for
                // SetStackPopup to use.
                if (stackImg.Count != 0) { stackImg.Clear(); }
                for (int j = 0; j < unlockDataList[i].Count; j++)
                {
                    GameObject stackContentIns = Instantiate(AwakeRiseContentPre) as GameObject;
                    stackContentIns.transform.SetParent(AwakeRiseBack.transform);
                    stackContentIns.transform.localPosition = Vector3.zero;
                    stackContentIns.transform.localScale = Vector3.one;

                    AwakeRiseContentController stackContentCtrl = stackContentIns.GetComponent<AwakeRiseContentController>();
                    stackContentCtrl.InitStack(unlockDataList[i][j]);
                    stackImg.Add(stackContentCtrl.StackIcon);

                    list.Add(stackContentCtrl);
                }
            }

            // instFlag becomes true for any existing group, even when group 0 added no row.
            instFlag = true;
        }

        AwakeRiseBack.SetActive(instFlag);

        // BlackPanel01 is moved to the end of the sibling list, so it comes after the new rows in
        // layout and draw order.
        if (instFlag)
        {
            foreach (Transform t in AwakeRiseBack.transform)
            {
                if (t.name == "BlackPanel01")
                {
                    t.transform.SetAsLastSibling();
                }
            }
        }
    }

    private void NextAwakeResistData()
    {

    }

    // アイテム情報の表示
    private void DrawAwakeItemData()
    {
        // Valid items fill slots from the front, while each empty entry hides one slot from the
        // back. With valid ids and types [3, 0, 7, 0]: entry 0 goes to slot 0, entry 1 hides slot
        // 3, entry 2 goes to slot 1, and entry 3 hides slot 2, leaving itemCnt at 2.
        itemCnt = 4;
        int cnt = 0;
        for (int i = 0; i < awakeItemType.Count; i++)
        {
            if (awakeItemType[i] <= 0 || awakeItemId[i] <= 0)
            {
                itemCnt--;
                AwakeItemImage[itemCnt].transform.parent.gameObject.SetActive(false);
                continue;
            }
            AwakeItemImage[cnt].transform.parent.gameObject.SetActive(true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(AwakeItemImage[cnt], awakeItemType[i], awakeItemId[i]);
            NeedItemText[cnt].text = awakeItemValue[i].ToString(); // 必要数
            // GetHaveItem returns -1 when the owned count cannot be read; that case shows 0 in
            // red.
            long have = GetHaveItem(awakeItemType[i], awakeItemId[i]);
            if (have >= 0)
            {
                // The cap has as many nines as the needed count has digits, but at least minDigits
                // nines. A need of 5 has 1 digit, raised to 8, so the cap is 99999999; a need of 0
                // gives -1, which is also raised to 8.
                int length = awakeItemValue[i] == 0 ? -1 : (int)Mathf.Log10(awakeItemValue[i]) + 1; // 必要数の桁数
                length = length < minDigits ? minDigits : length;
                string top = string.Empty;
                for (int j = 0; j < length; j++)
                {
                    top += "9";
                }
                long max = Convert.ToInt64(top);
                // For type 5 the displayed number is the SoulCristal balance, while the color
                // still compares the need with have.
                long value = awakeItemType[i] != 5 ? have : Singleton<UserDataController>.Instance.SoulCristal; // コアかジュエル
                HaveItemText[cnt].text = value <= max ? value.ToString() : top + "+";
                // Red when the need exceeds what is owned, black otherwise.
                HaveItemText[cnt].color = awakeItemValue[i] > have ? new Color(1, 0, 0) : new Color(0, 0, 0);
            }
            else
            {
                HaveItemText[cnt].text = "0";
                HaveItemText[cnt].color = new Color(1, 0, 0);
            }
            cnt++;
        }
    }

    private long GetHaveItem(int type, int id)
    {
        // Records the currency snapshot that Update compares against, then reads the owned count
        // for the asset type. Returns -1 for types not listed, for missing entries and for
        // negative balances; purchase items add the paid and free balances, so 30 paid and 20 free
        // give 50.
        purchasePaid = Singleton<UserDataController>.Instance.PurchasePaid;
        purchaseFree = Singleton<UserDataController>.Instance.PurchaseFree;
        long value = -1;
        switch ((ASSET_TYPE)type)
        {
            case ASSET_TYPE.PURCHASE_ITEM:
                if (Singleton<UserDataController>.Instance.PurchasePaid >= 0 && Singleton<UserDataController>.Instance.PurchaseFree >= 0)
                {
                    value = Singleton<UserDataController>.Instance.PurchasePaid + Singleton<UserDataController>.Instance.PurchaseFree;
                }
                break;
            case ASSET_TYPE.EXP_ITEM:
                if (Singleton<UserDataController>.Instance.SoulCristal >= 0)
                {
                    value = Singleton<UserDataController>.Instance.SoulCristal;
                }
                break;
            case ASSET_TYPE.RUNE:
                if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(id))
                {
                    value = Singleton<GameDataManager>.Instance.runeData.Data[id].num;
                }
                break;
            case ASSET_TYPE.BREAK_LIMIT_ITEM:
                if (Singleton<UserDataController>.Instance.BreakLimitItem >= 0)
                {
                    value = Singleton<UserDataController>.Instance.BreakLimitItem;
                }
                break;
            case ASSET_TYPE.STAMINA_ITEM:
                // For stamina items and job points, the id is used as a list index and has to be
                // below the list's count.
                if (Singleton<GameDataManager>.Instance.userItemData.Data.ContainsKey(ItemCategory.StaminaItem) && Singleton<GameDataManager>.Instance.userItemData.Data[ItemCategory.StaminaItem].Count > id)
                {
                    value = Singleton<GameDataManager>.Instance.userItemData.Data[ItemCategory.StaminaItem][id].num;
                }
                break;
            case ASSET_TYPE.JOB_POINT:
                if (Singleton<GameDataManager>.Instance.jobCategoryData.Data.Count > id)
                {
                    value = Singleton<GameDataManager>.Instance.jobCategoryData.Data[id].point;
                }
                break;
            case ASSET_TYPE.AWAKE_ITEM:
                if (Singleton<GameDataManager>.Instance.userItemData.AwakeItemData.ContainsKey(id))
                {
                    value = Singleton<GameDataManager>.Instance.userItemData.AwakeItemData[id].num;
                }
                break;
            default: break;
        }
        return value;
    }

    /// <summary>
    /// Subscriptions of the item slot buttons, disposed and rebuilt on each ItemButtonSet call so
    /// that a slot never keeps the handler of an earlier item.
    /// </summary>
    private List<IDisposable> itemButtonList = new List<IDisposable>();
    // ボタン処理
    private void ItemButtonSet()
    {
        if (itemButtonList.Count != 0)
        {
            for (int i = 0; i < itemButtonList.Count; i++)
            {
                itemButtonList[i].Dispose();
            }
            itemButtonList.Clear();
        }

        // cnt walks the master entries in step with the filled slots and skips empty entries, so
        // slot i maps to the same entry that DrawAwakeItemData drew into it.
        int cnt = 0;

        for (int i = 0; i < awakeItemType.Count; i++)
        {
            // A slot whose image object is inactive has its button disabled and gets no handler.
            if (AwakeItemImage[i].gameObject.GetActive() == false)
            {
                AwakeItemButton[i].enabled = false;
                continue;
            }
            while (awakeItemType[cnt] <= 0 || awakeItemId[cnt] <= 0)
            {
                cnt++;
            }

            // Only these asset types enable the button; for other types the handler is still
            // subscribed, but the Button component is disabled.
            if (awakeItemType[cnt] == (int)ASSET_TYPE.STAMINA_ITEM || awakeItemType[cnt] == (int)ASSET_TYPE.RUNE || awakeItemType[cnt] == (int)ASSET_TYPE.ARTIFACT || awakeItemType[cnt] == (int)ASSET_TYPE.UNIT ||
                awakeItemType[cnt] == (int)ASSET_TYPE.JOB_POINT || awakeItemType[cnt] == (int)ASSET_TYPE.SKILL_BOOK || awakeItemType[cnt] == (int)ASSET_TYPE.WEAPON || awakeItemType[cnt] == (int)ASSET_TYPE.GUILD_ICON || awakeItemType[cnt] == (int)ASSET_TYPE.AWAKE_ITEM)
            {
                AwakeItemButton[i].enabled = true;
            }
            else
            {
                AwakeItemButton[i].enabled = false;
            }
            // The entry index is copied so the closure keeps this iteration's value.
            int iNum = cnt;

            // Clicks pass only when GameUIManager allows a button press. First followed by Repeat
            // takes one click and then subscribes again, and AddTo ends the subscription together
            // with this component.
            IDisposable disposable = AwakeItemButton[i].OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
            {
                // Opens the detail popup that matches the entry's asset type; a type with no case
                // does nothing.
                switch ((ASSET_TYPE)awakeItemType[iNum])
                {
                    case ASSET_TYPE.STAMINA_ITEM:
                        ItemPopup = Instantiate(ItemPopupPre) as GameObject;
                        SetIconPop(ItemPopup, (ASSET_TYPE)awakeItemType[iNum], awakeItemId[iNum]);
                        break;
                    case ASSET_TYPE.RUNE:
                        RuneExtension.OpenRunePopup(RunePopupPre, Singleton<GameUIManager>.Instance.Canvas.transform, awakeItemId[iNum]);
                        break;
                    case ASSET_TYPE.ARTIFACT:
                        AccessoryExtension.OpenAccePop(AcceDetailPopupPre, Singleton<GameUIManager>.Instance.Canvas.transform, awakeItemId[iNum]);
                        break;
                    case ASSET_TYPE.UNIT:
                        ItemPopup = Instantiate(UnitDetailCanvasPre) as GameObject;
                        Singleton<UnitDetailControllerV2>.Instance.Init(CacheManager.UnitMasterData[awakeItemId[iNum].ToString()]);
                        ItemPopup.AddComponent<DestroySceneObject>();
                        break;
                    case ASSET_TYPE.JOB_POINT:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(EventItemPopupPre, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    case ASSET_TYPE.SKILL_BOOK:
                        ItemPopup = Instantiate(PlayerIconPopupPre) as GameObject;
                        SetIconPop(ItemPopup, (ASSET_TYPE)awakeItemType[iNum], awakeItemId[iNum]);
                        break;
                    case ASSET_TYPE.WEAPON:
                        ItemPopup = Instantiate(WeaponDetailPre) as GameObject;
                        ItemPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(ItemPopup, Vector3.one);
                        ItemPopup.GetComponent<WeaponDetailPopupController>().InitNoUserWeapon(CacheManager.WeaponMasterData[awakeItemId[iNum].ToString()]);
                        break;
                    case ASSET_TYPE.GUILD_ICON:
                        ItemPopup = Instantiate(PlayerIconPopupPre) as GameObject;
                        SetIconPop(ItemPopup, (ASSET_TYPE)awakeItemType[iNum], awakeItemId[iNum]);
                        break;
                    case ASSET_TYPE.AWAKE_ITEM:
                        ItemPopup = Instantiate(AwakeItemPopupPre) as GameObject;
                        ItemPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(ItemPopup, Vector3.one);
                        ItemPopup.GetComponent<AwakeItemPopup>().SetData(awakeItemId[iNum]);
                        break;
                    default: break;
                }

                return;
            }).AddTo(this);
            itemButtonList.Add(disposable);
            cnt++;
        }
    }

    // 覚醒ボタン状態
    private void ChangeButtonState()
    {
        // Starts from enabled, then locks the button and shows UnLockObj when a condition is unmet
        // or when any drawn item's need exceeds what is owned. The first shortfall ends the check.
        UnLockObj.SetActive(false);
        AwakeButton.interactable = true;

        if (!fulfillCondition)
        {
            AwakeButton.interactable = false;
            UnLockObj.SetActive(true);
            return;
        }

        int cnt = 0;
        for (int i = 0; i < AwakeItemImage.Length; i++)
        {
            if (AwakeItemImage[i].gameObject.GetActive() == false)
            {
                continue;
            }

            // Uses the same slot-to-entry mapping as ItemButtonSet, skipping empty entries.
            while (awakeItemType[cnt] <= 0 || awakeItemId[cnt] <= 0)
            {
                cnt++;
            }

            long have = GetHaveItem(awakeItemType[cnt], awakeItemId[cnt]);
            if (awakeItemValue[cnt] > have)
            {
                AwakeButton.interactable = false;
                UnLockObj.SetActive(true);
                break;
            }
            cnt++;
        }
    }

    // 解放条件
    public void CreateAwakeCondition()
    {
        // Rebuilds the condition rows under Content. It first parses the unit's command ranks,
        // then adds a row for each required value above 0, and each row's Init reports whether
        // that condition is met.
        if (Content.transform.childCount != 0)
        {
            foreach (Transform t in Content.transform)
            {
                Destroy(t.gameObject);
            }
        }

        // 今の状態取得
        nowLv = UnitData.level;
        nowTotalSkillRank = 0;
        if (nowSkillRankList.Count != 0)
        {
            nowSkillRankList.Clear();
        }
        // Each rank string has one character per skill, separated by commas. Every other character
        // is converted with ToInt32 and stored under its position, and one less than that value is
        // added to the total. If a string's characters convert to 2 and 3, positions 0 and 1 get 2
        // and 3, and the total grows by 3.
        for (int i = 0; i < UnitData.commandRanks.Count; i++)
        {
            string str = UnitData.commandRanks[i];
            Dictionary<int, int> skill = new Dictionary<int, int>();
            int index = 0;
            for (int j = 0; j < str.Length; j++)
            {
                if (str[j] != ',')
                {
                    nowTotalSkillRank += str[j].ToInt32() - 1;
                    skill.Add(index, str[j].ToInt32());
                    index++;
                }
            }
            nowSkillRankList.Add(i, skill);
        }

        // 必要状態取得
        needLv = UnitAwakeData.required_lv > 0 ? UnitAwakeData.required_lv : -1;
        needTotalSkillRank = UnitAwakeData.required_skill_upgrade > 0 ? UnitAwakeData.required_skill_upgrade : -1;

        if (needSkillRankList != null || needSkillRankList.Count != 0) { needSkillRankList.Clear(); }

        // Reset before the rows are built, so that any row whose Init fails locks the button.
        fulfillCondition = true;
        for (int i = 0; i < conditionType + 1; i++)
        {
            if (i == 0 && needLv == -1) { continue; }
            if (i == 1 && needTotalSkillRank == -1) { continue; }
            // Per-skill rows are reached only when conditionType is at least 2 and
            // needSkillRankList has entries; commands or skills that the unit lacks are skipped.
            if (i == 2)
            {
                if (needSkillRankList == null || needSkillRankList.Count == 0) { continue; }
                foreach (KeyValuePair<int, Dictionary<int, int>> skillRank in needSkillRankList)
                {
                    // あるかどうか
                    int commandIndex = skillRank.Key;
                    if (!nowSkillRankList.ContainsKey(commandIndex))
                    {
                        continue;
                    }

                    foreach (KeyValuePair<int, int> skill in skillRank.Value)
                    {
                        int skillIndex = skill.Key;
                        int needSkillRank = skill.Value;

                        if (!nowSkillRankList[commandIndex].ContainsKey(skillIndex))
                        {
                            continue;
                        }

                        GameObject conditionIns = Instantiate(Child) as GameObject;
                        conditionIns.transform.SetParent(Content.transform);
                        conditionIns.transform.localPosition = Vector3.zero;
                        conditionIns.transform.localScale = Vector3.one;
                        AwakeConditionController conditionCtrl = conditionIns.GetComponent<AwakeConditionController>();

                        conditionCtrl.type = i;
                        conditionCtrl.skillName = GetSkillName(commandIndex, skillIndex);
                        conditionCtrl.commandIndex = commandIndex;
                        conditionCtrl.skillIndex = skillIndex;
                        conditionCtrl.needSkillRank = needSkillRank;
                        conditionCtrl.nowSkillRank = nowSkillRankList[commandIndex][skillIndex];
                        if (!conditionCtrl.Init())
                        {
                            fulfillCondition = false;
                        }
                    }
                }
            }
            else
            {
                GameObject conditionIns = Instantiate(Child) as GameObject;
                conditionIns.transform.SetParent(Content.transform);
                conditionIns.transform.localPosition = Vector3.zero;
                conditionIns.transform.localScale = Vector3.one;
                AwakeConditionController conditionCtrl = conditionIns.GetComponent<AwakeConditionController>();

                conditionCtrl.type = i;
                // Row 0 compares levels, and row 1 compares the summed skill rank.
                switch (i)
                {
                    case 0:
                        conditionCtrl.needLv = needLv;
                        conditionCtrl.nowLv = nowLv;
                        break;
                    case 1:
                        conditionCtrl.needTotalRank = needTotalSkillRank;
                        conditionCtrl.nowTotalRank = nowTotalSkillRank;
                        break;
                    default: break;
                }
                if (!conditionCtrl.Init())
                {
                    fulfillCondition = false;
                }
            }
        }
    }

    private string GetSkillName(int command_index, int skill_index)
    {
        // Finds the skill at upgrade step skill_index + 1 and returns the name of its base skill.
        // Position 0 takes the skill id from the unit's command master, and other positions ask
        // UnitData.GetSkillId. The upgrade entry gives skill_evolve, the skill master maps that to
        // base_id, and the base master gives the name.
        int skill_evolve = 0;
        if (skill_index == 0)
        {
            Dictionary<string, UnitCommandDataModel> unitData = CacheManager.UnitCommandMasterData[UnitData.unitDM.id.ToString()];
            skill_evolve = CacheManager.SkillUpgradeMasterData[unitData[command_index.ToString()].skill_id.ToString()][(skill_index + 1).ToString()].skill_evolve;
        }
        else
        {
            skill_evolve = CacheManager.SkillUpgradeMasterData[UnitData.GetSkillId(command_index, skill_index, UnitData.unitDM).ToString()][(skill_index + 1).ToString()].skill_evolve;
        }
        int skill_base = CacheManager.SkillMasterData[skill_evolve.ToString()].base_id;
        string skill_name = CacheManager.SkillBaseMasterData[skill_base.ToString()].name;
        return skill_name;
    }

    // ボタン設定
    private void SetButton()
    {
        // The back button closes the screen: back input is blocked, the collider is placed, and
        // WaitCloseAnimator runs.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<UnitAwakeController>.Instance.InstanceCollider();
                StartCoroutine(WaitCloseAnimator());
            });

        // The awake button ignores multi-touch and presses made while Escape is held. First and
        // Repeat handle one click at a time for as long as this component lives.
        AwakeButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
        {
            // In a multi-unit detail view, nothing opens when LobbyString.CheckPlayerReady returns
            // true.
            if (Singleton<UnitAwakeController>.Instance.isDetail && Singleton<UnitDetailDataV2>.Instance.IsMulti)
            {
                LobbyString ls = new LobbyString();
                if (ls.CheckPlayerReady())
                {
                    return;
                }
            }
            CreateAwakePopup();
        }).AddTo(this);
    }

    private void SetIconPop(GameObject Pop, ASSET_TYPE type, int id)
    {
        // Parents the popup to the UI canvas and fills it for stamina items, skill books and guild
        // icons; any other type returns before any text or handler is set.
        Pop.GetComponent<RectTransform>().SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(Pop, Vector3.one);
        string itemName = string.Empty;
        string itemDetail = string.Empty;
        string fileName = string.Empty;
        switch (type)
        {
            case ASSET_TYPE.STAMINA_ITEM:
                itemName = Singleton<GameDataManager>.Instance.itemData.itemData[id].name;
                itemDetail = Singleton<GameDataManager>.Instance.itemData.itemData[id].comment;
                // Icon paths take the id padded to four digits, so an id of 12 becomes 0012 in the
                // file name.
                fileName = "/Image/icon/Item/ci{0:D4}_tex";
                break;
            case ASSET_TYPE.SKILL_BOOK:
                itemName = CacheManager.IconsMasterData[id.ToString()].name;
                itemDetail = CacheManager.IconsMasterData[id.ToString()].comment;
                fileName = "/Image/icon/User2/pe{0:D4}_tex";
                break;
            case ASSET_TYPE.GUILD_ICON:
                itemName = CacheManager.IconsMasterData[id.ToString()].name;
                itemDetail = CacheManager.IconsMasterData[id.ToString()].comment;
                fileName = "/Image/icon/GuildIcon/ig{0:D4}_tex";
                break;
            default: return;
        }
        // Stamina items use IconPopup and the other types use PlayerIconPopup, which is assigned
        // to the same variable and therefore derives from IconPopup.
        IconPopup IcomPop = type == ASSET_TYPE.STAMINA_ITEM ? Pop.GetComponent<IconPopup>() : Pop.GetComponent<PlayerIconPopup>();
        IcomPop.titleText.text = itemName;
        IcomPop.detailText.text = itemDetail;
        IcomPop.iconLoader.Load(string.Format(fileName, id), false, true);

        // The close button calls DeleteLastEvent for the back event registered below before
        // closing; the back path does not call it.
        IcomPop.positiveBtn.OnClickAsObservable().Subscribe(a =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            IcomPop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(Pop);
            });
        }).AddTo(this);

        // Only the non-stamina popups pass SE_NAME.OK_SMALL to the back event.
        if (type == ASSET_TYPE.STAMINA_ITEM)
        {
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                IcomPop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(Pop);
                });
            });
        }
        else
        {
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                IcomPop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(Pop);
                });
            }, SE_NAME.OK_SMALL);
        }
    }

    // 覚醒確認Popupをインスタンスする
    private void CreateAwakePopup()
    {
        // Builds the confirmation popup from the Popup02Medium resource. buttonDown is shared by
        // the yes, no and back handlers, so only the first of them to fire acts.
        GameObject PopUp = (GameObject)Instantiate(Resources.Load("Popup02Medium"));

        RectTransform PopUpRect = PopUp.GetComponent<RectTransform>();
        PopUpRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(PopUp, Vector3.one);

        PopupObjects com = PopUp.GetComponent<PopupObjects>();
        com.titleText.text = "覚醒";

        com.detailText.text = "『" + UnitData.unitDM.nickname + " " + UnitData.unitDM.name + "』\nを覚醒させますか？";

        bool buttonDown = false;
        com.positiveBtn.OnClickAsObservable().First().Subscribe(_ =>
        {
            if (buttonDown) { return; }
            buttonDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            
            // The popup closes through its PopupFlag animation; after that it is destroyed, and
            // Transmission sends the request.
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(PopUp);

                Singleton<BackButtonManager>.Instance.SetEneble(true);

                Transmission(); // 直通信
            });
        });

        com.negativeBtn.OnClickAsObservable().First().Subscribe(_ =>
        {          
            if (buttonDown) { return; }
            buttonDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(PopUp);

                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });

        // The back handler closes the popup without sending a request; the empty second delegate
        // is passed as the extra callback.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            if (buttonDown) { return; }
            buttonDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(PopUp);

                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        },
        () => { return; });
    }

    // 覚醒アイテム使用のポップアップをインスタンスする
    private void CreateAwakeItemUsePopup()
    {
        // Places the item use popup under the header's parent, stretched to fill it with a zero
        // size delta. Its positive choice also ends in Transmission, but it does not re-enable the
        // back button; TransmissionCoroutine keeps that disabled while it runs.
        GameObject resultPopupObject = Instantiate(AwakeItemUsePopupPre) as GameObject;
        resultPopupObject.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
        RectTransform resultPopupObjectRectTransform = resultPopupObject.GetComponent<RectTransform>();
        resultPopupObjectRectTransform.localPosition = Vector3.zero;
        resultPopupObjectRectTransform.localScale = Vector3.one;
        resultPopupObjectRectTransform.sizeDelta = Vector2.zero;

        PopupObjects popupData = resultPopupObject.GetComponent<PopupObjects>();

        bool buttonDown = false;
        popupData.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
        {
            if (buttonDown) { return; }
            buttonDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            popupData.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(resultPopupObject);

                Transmission(); // 直通信
            });
        });

        popupData.negativeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
        {
            if (buttonDown) { return; }
            buttonDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // The negative and back handlers also disable the positive button, so it cannot fire
            // during the closing animation.
            popupData.positiveBtn.interactable = false;
            popupData.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(resultPopupObject);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            if (buttonDown) { return; }
            buttonDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            popupData.positiveBtn.interactable = false;
            popupData.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(resultPopupObject);

                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });

        // The popup receives the item lists and the slot text arrays to build its own summary.
        AwakeItemUsePopupController confirmPopup = resultPopupObject.GetComponent<AwakeItemUsePopupController>();
        confirmPopup.SetData(awakeItemType, awakeItemId, NeedItemText, HaveItemText);
    }

    // 総合力が下がるPopをインスタンスする
    private void InstanceLightDownPopupBefore()
    {
        // Warns that total power drops for a while after the skills change, and names super
        // awakening when the next row has the super flag. Confirming closes this popup and opens
        // the regular confirmation, so the request is sent only after both are accepted.
        GameObject PopUp = (GameObject)Instantiate(Resources.Load("Popup02Medium"));

        RectTransform PopUpRect = PopUp.GetComponent<RectTransform>();
        PopUpRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(PopUp, Vector3.one);

        PopupObjects com = PopUp.GetComponent<PopupObjects>();
        com.titleText.text = "確認";

        string title = UnitAwakeData.super_awakening_flag != 0 ? "超覚醒" : "覚醒";

        com.detailText.text = "" + title + "後、スキルが変化されるため、\n一時的に総合力がDOWNしますが、\n変化後のスキルをアップグレードするか、\nスキルアップグレード画面から、\n変化前のスキルに切り替える事で\n元の総合力へ戻す事ができます。\n" + title + "を行いますか？";

        bool buttonDown = false;
        com.positiveBtn.OnClickAsObservable().First().Subscribe(_ =>
        {
            if (buttonDown) { return; }
            buttonDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(PopUp);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                CreateAwakePopup();
            });
        });

        com.negativeBtn.OnClickAsObservable().First().Subscribe(_ =>
        {
            if (buttonDown) { return; }
            buttonDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(PopUp);

                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            if (buttonDown) { return; }
            buttonDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(PopUp);

                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        },
        () => { return; });
    }

    // 総合力が下がるPopをインスタンスする
    private void InstanceLightDownPopupAfter()
    {
        // isPop holds ProductionCoroutine until this notice is closed, either by its button or by
        // the back button; both set it to false after the close animation.
        isPop = true;
        GameObject PopUp = (GameObject)Instantiate(Resources.Load("Popup01Medium"));

        RectTransform PopUpRect = PopUp.GetComponent<RectTransform>();
        PopUpRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(PopUp, Vector3.one);

        PopupObjects com = PopUp.GetComponent<PopupObjects>();
        com.titleText.text = "確認";

        com.detailText.text = "スキルが変化したことにより、\n一時的に総合力がDOWNしていますが、\n変化後のスキルをアップグレードするか、\nスキルアップグレード画面から\n変化前のスキルに切り替えることで\n元の総合力へ戻す事ができます。";

        bool buttonDown = false;
        com.positiveBtn.OnClickAsObservable().First().Subscribe(_ =>
        {
            if (buttonDown) { return; }
            buttonDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(PopUp);
                isPop = false;
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            if (buttonDown) { return; }
            buttonDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(PopUp);
                isPop = false;

                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        },
        () => { return; });
    }

    // スキルが切り替わるPopをインスタンスする
    private void InstanceSkillChangePopup()
    {
        // Follows the same waiting pattern as the power-down notice: isPop stays true until this
        // popup has closed.
        isPop = true;
        GameObject PopUp = (GameObject)Instantiate(Resources.Load("Popup01Medium"));

        RectTransform PopUpRect = PopUp.GetComponent<RectTransform>();
        PopUpRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(PopUp, Vector3.one);

        PopupObjects com = PopUp.GetComponent<PopupObjects>();
        com.titleText.text = "確認";

        com.detailText.text = "スキルが変更されました。\nスキルアップグレード画面で、\nスキルの切り替えを行うことが出来ます。";

        bool buttonDown = false;
        com.positiveBtn.OnClickAsObservable().First().Subscribe(_ =>
        {
            if (buttonDown) { return; }
            buttonDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(PopUp);
                isPop = false;
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            if (buttonDown) { return; }
            buttonDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(PopUp);
                isPop = false;

                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        },
        () => { return; });
    }

    private void InstanceMaxAwakePopup(bool superAwake)
    {
        // Final notice after the last awakening. It says either that the unit has super awakened
        // or that it cannot awaken further, and where the player will return.
        GameObject PopUp = (GameObject)Instantiate(Resources.Load("Popup01Medium"));

        RectTransform PopUpRect = PopUp.GetComponent<RectTransform>();
        PopUpRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(PopUp, Vector3.one);

        PopupObjects com = PopUp.GetComponent<PopupObjects>();
        com.titleText.text = "覚醒";

        com.detailText.text = (superAwake ? "<color=yellow>超覚醒しました。</color>\n" : "<color=red>これ以上覚醒できません。</color>\n")
            + (Singleton<UnitAwakeController>.Instance.isDetail ? "ユニット詳細へ戻ります。" : "ユニット画面へ戻ります。");

        Button posBtn = com.positiveBtn;

        posBtn.OnClickAsObservable().First().Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                // The button path removes two back events, this popup's and the screen's, then
                // closes the whole screen through WaitCloseAnimator; the back path removes one.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<UnitAwakeController>.Instance.InstanceCollider();
                StartCoroutine(WaitCloseAnimator());

                Destroy(PopUp);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<UnitAwakeController>.Instance.InstanceCollider();
                StartCoroutine(WaitCloseAnimator());

                Destroy(PopUp);
            });
        },
        () => { return; });
    }

    // 通信
    private void Transmission()
    {
        // Clears the tap and button animator flags, then starts the request unless GameDataManager
        // already marks a connection.
        Anim.SetBool("TapFlag", false);
        Anim.SetBool("BtnFlag", false);
        if (Singleton<GameDataManager>.Instance.isConnect)
        {
            return;
        }
        StartCoroutine("TransmissionCoroutine");
    }

    private IEnumerator TransmissionCoroutine()
    {
        // Blocks input, marks the connection, shows a loading window and posts the user unit id to
        // the awakening API.
        Singleton<UnitAwakeController>.Instance.InstanceCollider();
        Singleton<GameDataManager>.Instance.isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<BackButtonManager>.Instance.SetCloneDate();
        var post = new Dictionary<string, string>();
        post.Add("user_unit_id", UnitData.id.ToString());
        Singleton<ChatDataBase>.Instance.isSkipGuildChatSe = true;
        var url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/awakening");
        using (var response = Singleton<NetworkManager>.Instance.Download(url, post)) // awakening アクティベート
        {
            while (!response.IsDone)
            {
                yield return 0;
            }

            // On an error the coroutine stops here. The response is still disposed by the using
            // block, but the steps below, including clearing isSkipGuildChatSe, do not run.
            if (response.Error != null)
            {
                yield break;
            }
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            if (Singleton<UnitAwakeController>.Instance.isDetail && Singleton<UnitDetailDataV2>.Instance.IsMulti)
            {
                Singleton<UnitDetailDataV2>.Instance.MaltiUnitUpdata();
            }

            if (response.Error == null)
            {
                // The refreshed unit replaces UnitData here and in the detail or unit top data, so
                // the following effect and status steps read the post-awakening values.
                Singleton<UnitAwakeController>.Instance.UnitData = Singleton<GameDataManager>.Instance.userUnitData.GetData(UnitData.id);
                UnitData = Singleton<UnitAwakeController>.Instance.UnitData;
                if (Singleton<UnitAwakeController>.Instance.isDetail)
                {
                    Singleton<UnitDetailControllerV2>.Instance.SetUserUnitData();
                    if (Singleton<UnitDetailDataV2>.Instance.ChangeSkinCallback != null)
                    {
                        Singleton<UnitDetailDataV2>.Instance.ChangeSkinCallback(UnitData.id);
                    }
                }
                else if (Singleton<UnitAwakeController>.Instance.isUnitTop)
                {
                    Singleton<UnitMainV2Data>.Instance.UnitData = UnitData;
                }
                EndAwakeAction();
            }
        }
        Singleton<ChatDataBase>.Instance.isSkipGuildChatSe = false;
    }

    // 覚醒内容登録
    private void EndAwakeAction()
    {
        // The popup queue has to be built before ProductionCoroutine starts, because that
        // coroutine drains PopList after the effects.
        ChackUnlock();

        StartCoroutine("ProductionCoroutine");
    }

    // アンロック要素のチェック
    private void ChackUnlock()
    {
        // Turns the unlock groups from the last preview into popup entries and appends them to
        // PopList in this order: ability upgrades, stack abilities from last to first, then EX
        // skills.
        popListsub.Clear();
        skillList.Clear();

        // 順はアビリティ、スキル、スタックアビ
        for (int i = 0; i < unlockNum; i++)
        {
            if (!unlockDataList.ContainsKey(i))
            {
                continue;
            }

            if (i == 0)
            {
                for (int j = 0; j < unlockDataList[i].Count; j++)
                {
                    SetAbilityUpGradePop(unlockDataList[i][j].id, oldAbilityId[unlockDataList[i][j].num]);
                }
            }
            else if (i == 1)
            {
                for (int j = 0; j < unlockDataList[i].Count; j++)
                {
                    SetSkillReleasePop(unlockDataList[i][j].id, unlockDataList[i][j].num);
                }
            }
            else if (i == 2)
            {
                for (int j = unlockDataList[i].Count - 1; j >= 0; j--)
                {
                    SetStackAbilityPop(unlockDataList[i][j].id, unlockDataList[i][j].value);
                }
            }            
        }
        if (skillList.Count != 0)
        {
            popListsub.AddRange(skillList);
        }

        if (popListsub.Count > 0)
        {
            PopList.AddRange(popListsub);
        }
    }

    private void SetAbilityUpGradePop(int abillty_id, int old_abillty_id)
    {
        // An id of 0 adds nothing. The entry gives the replaced ability's name as target and the
        // new ability's name and comment, with line breaks removed from both names.
        if (abillty_id == 0)
        {
            return;
        }

        PopupStatus tmpPop;
        tmpPop = new PopupStatus();
        tmpPop.kind = POPKind.AbilityUpGrade;
        tmpPop.target = CacheManager.AbilityMasterData[old_abillty_id.ToString()].name.Replace("\n", string.Empty);
        tmpPop.name = CacheManager.AbilityMasterData[abillty_id.ToString()].name.Replace("\n", string.Empty);
        tmpPop.effect = CacheManager.AbilityMasterData[abillty_id.ToString()].comment;

        popListsub.Add(tmpPop);
    }
    private void SetSkillReleasePop(int abillty_id, int skill_num)
    {
        // Skill entries go into skillList so they are appended after the other entries; the target
        // label comes from GetSkillStr followed by a full-width colon.
        if (abillty_id == 0)
        {
            return;
        }

        PopupStatus tmpPop;
        tmpPop = new PopupStatus();
        tmpPop.kind = POPKind.SkillRelease;
        tmpPop.target = GetSkillStr(skill_num) + "：";
        tmpPop.name = CacheManager.SkillBaseMasterData[abillty_id.ToString()].name.Replace("\n", string.Empty);
        tmpPop.super_awake = UnitAwakeData.super_awakening_flag != 0;
        skillList.Add(tmpPop);
    }
    private void SetStackAbilityPop(int stack_id, int stack_value)
    {
        // effect carries the added stack count as text.
        if (stack_id == 0)
        {
            return;
        }

        PopupStatus tmpPop;
        tmpPop = new PopupStatus();
        tmpPop.kind = POPKind.StackAbility;
        tmpPop.name = CacheManager.StackMasterData[stack_id.ToString()].stack_name;
        tmpPop.id = stack_id;
        tmpPop.effect = stack_value.ToString();

        popListsub.Add(tmpPop);
    }

    private void SetWeaponReleasePop()
    {
        // Queues a weapon entry with only its kind set.
        PopupStatus tmpPop;
        tmpPop = new PopupStatus();
        tmpPop.kind = POPKind.WeaponRelease;

        popListsub.Add(tmpPop);
    }

    // 演出系
    private IEnumerator ProductionCoroutine()
    {
        // Locks the awake button for the whole effect sequence.
        UnLockObj.SetActive(true);
        AwakeButton.interactable = false;

        // For a super awakening four textures are fetched: the color and alpha of skin 0 into
        // MainTex and AlphaTex, and those of the current skin into the Awake pair. Otherwise only
        // the current skin's color and alpha are fetched, into MainTex and AlphaTex.
        if (UnitData.AwakeDM.super_awakening_flag != 0)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            yield return StartCoroutine(Download(false, UnitData.unitDM.id, 0, false));
            yield return StartCoroutine(Download(true, UnitData.unitDM.id, 0, false));
            yield return StartCoroutine(Download(false, UnitData.unitDM.id, UnitData.skin_id, true));
            yield return StartCoroutine(Download(true, UnitData.unitDM.id, UnitData.skin_id, true));
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }
        else
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            yield return StartCoroutine(Download(false, UnitData.unitDM.id, UnitData.skin_id, false));
            yield return StartCoroutine(Download(true, UnitData.unitDM.id, UnitData.skin_id, false));
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }
        Anim.SetInteger("PhaseFlag", 1);

        // The item effect always plays first, followed by either the super or the normal awakening
        // effect, depending on the new awakening row.
        yield return StartCoroutine("SetAwakeEffectItemCoroutine");

        if (UnitData.AwakeDM.super_awakening_flag != 0)
        {
            yield return StartCoroutine("SetSuperAwakeEffectCoroutine");
        }
        else
        {
            yield return StartCoroutine("SetAwakeEffectCoroutine");
        }

        stackCnt = 0;

        // Each pass shows the head of PopList for PopAnim seconds; if entries remain, all popups
        // are hidden and the head is removed. With a single entry, it is shown and removed and the
        // loop ends; the call after the loop then finds the list empty and destroys every popup.
        while (PopList.Count != 0)
        {
            yield return 0;
            ReleaseAndUpGradePOP();
            yield return new WaitForSeconds(PopAnim);
            if (PopList.Count == 0)
            { }
            else
            {
                if (WeaponPOP != null)
                {
                    WeaponPOP.SetActive(false);
                }
                if (AbilltyPOP != null)
                {
                    AbilltyPOP.SetActive(false);
                }
                if (SkillPOP != null)
                {
                    SkillPOP.SetActive(false);
                }
                if (StackPOP != null)
                {
                    StackPOP.SetActive(false);
                }

                PopupStatus prev = PopList[0];
                PopList.Remove(prev);
                yield return new WaitForFixedUpdate();
            }
        }
        ReleaseAndUpGradePOP();
        yield return 0;

        // The power-down notice appears only when the skill-based total fell below the value taken
        // in AwakeDataUpdate, and the coroutine waits for it to close.
        int nowLightValue = UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.SKILL);
        if (beforeLightValue != nowLightValue && beforeLightValue > nowLightValue)
        {
            // 総合力がDownした場合Popを表示
            InstanceLightDownPopupAfter();
        }

        while (isPop)
        {
            yield return 0;
        }

        // StatusChange loads the next awakening or sets lastAwake; the stat change animation
        // follows half a second later.
        StatusChange();

        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine("ChangeStatusCoroutine");

        // After the last awakening the preview texts are cleared and the final popup is shown.
        // Otherwise the new preview is built, and the button state is checked half a second later.
        if (lastAwake)
        {
            HpAddText.text = string.Empty;
            AtkAddText.text = string.Empty;
            AgiAddText.text = string.Empty;
            LightAddText.text = string.Empty;
            HpAddIcon.text = string.Empty;
            AtkAddIcon.text = string.Empty;
            AgiAddIcon.text = string.Empty;
            LightAddIcon.text = string.Empty;
            InstanceMaxAwakePopup(UnitData.AwakeDM.super_awakening_flag != 0);
        }
        else
        {
            AddStatusDataUpdate();
            yield return new WaitForSeconds(0.5f);
            ChangeButtonState();
        }

        // The back button, collider and connection flag are restored at the end of either branch.
        Singleton<BackButtonManager>.Instance.SetPrevData();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Singleton<UnitAwakeController>.Instance.DestroyCollider();
        Singleton<GameDataManager>.Instance.isConnect = false;
    }

    private void StatusChange()
    {
        // awakeNum moves to the awakening after the one just reached. The next row is loaded when
        // it exists and is either a normal row or a super awakening the unit allows; in every
        // other case lastAwake is set and SetVoidData clears the screen.
        awakeNum = UnitData.AwakeDM.awakening + 1;
        if (CacheManager.UnitMasterData.ContainsKey(UnitData.unit_id.ToString()))
        {
            UnitDataModel unitData = CacheManager.UnitMasterData[UnitData.unit_id.ToString()];
            canSuperAwake = unitData.super_awakening_flag != 0 ? true : false;
        }
        else
        {
            canSuperAwake = false;
        }

        if (UnitAwakeDataList.ContainsKey(awakeNum.ToString()))
        {
            if (UnitAwakeDataList[awakeNum.ToString()].super_awakening_flag == 0)
            {
                AwakeDataUpdate();
                lastAwake = false;
            }
            else if (UnitAwakeDataList[awakeNum.ToString()].super_awakening_flag != 0 && canSuperAwake)
            {
                AwakeDataUpdate();
                lastAwake = false;
            }
            else
            {
                lastAwake = true;
            }
        }
        else
        {
            lastAwake = true;
        }
        
        if (lastAwake)
        {
            SetVoidData();
        }
    }

    // アビリティ、スキル解放の判定に応じてポップアップの製造
    private void ReleaseAndUpGradePOP()
    {
        // An empty queue destroys all popups; otherwise the kind of the head entry picks the popup
        // to show.
        if (PopList.Count == 0)
        {
            DestroyPop();
        }
        else
        {
            switch (PopList[0].kind)
            {
                case POPKind.AbilityUpGrade:
                    SetAbilityPopup(PopList[0]);
                    break;
                case POPKind.SkillRelease:
                    SetSkillPopup(PopList[0]);
                    break;
                case POPKind.WeaponRelease:
                    SetWeaponPopup(PopList[0]);
                    break;
                case POPKind.StackAbility:
                    SetStackPopup(PopList[0]);
                    break;
            }
        }
    }

    private void SetAbilityPopup(PopupStatus status)
    {
        // Creates the ability popup once, hides the other kinds, fills its texts, then plays the
        // new-ability sound and the unit's ability release voice.
        if (AbilltyPOP == null)
        {
            InitAbillityPop();
        }

        if (SkillPOP != null)
        {
            SkillPOP.SetActive(false);
        }
        if (StackPOP != null)
        {
            StackPOP.SetActive(false);
        }
        if (WeaponPOP != null)
        {
            WeaponPOP.SetActive(false);
        }

        AbilltyPOP.GetComponent<UpGradePop>().SetText(status.target + "が強化されました", status.name, status.effect);
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.NewAbility);
        Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(UnitData.unitDM.id, CriSoundModel.EtcVoice.AbilityRelease);
        SetAbilityVoice(CriSoundModel.EtcVoice.AbilityRelease);
        AbilltyPOP.SetActive(true);
    }

    private void InitAbillityPop()
    {
        // Parents the popup under the footer's parent and stretches it at the origin with a zero
        // size delta; the other Init...Pop methods do the same for their own prefabs.
        AbilltyPOP = Instantiate(AbilltyPOPPre) as GameObject;
        AbilltyPOP.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.gameObject.transform.parent);
        RectTransform parentRect = AbilltyPOP.GetComponent<RectTransform>();
        parentRect.sizeDelta = Vector2.zero;
        parentRect.localPosition = Vector3.zero;
        parentRect.localScale = Vector3.one;
    }

    private void SetSkillPopup(PopupStatus status)
    {
        if (SkillPOP == null)
        {
            InitSkillPop();
        }

        if (AbilltyPOP != null)
        {
            AbilltyPOP.SetActive(false);
        }
        if (StackPOP != null)
        {
            StackPOP.SetActive(false);
        }
        if (WeaponPOP != null)
        {
            WeaponPOP.SetActive(false);
        }

        // The title reads super awakening skill release or awakening skill release according to
        // the entry's flag, and the body joins the command label with the skill name.
        UpGradePop PopData = SkillPOP.GetComponent<UpGradePop>();
        PopData.Effect.gameObject.SetActive(true);
        PopData.SetText((status.super_awake ? "超覚醒" : "覚醒") + "スキル解放", status.target + status.name, "※スキルアップグレード画面で、以前のスキルと切り替えられます");
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.NewSkill);
        Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(UnitData.unitDM.id, CriSoundModel.EtcVoice.SkillRelease);
        SetSkillVoice(CriSoundModel.EtcVoice.SkillRelease);
        SkillPOP.SetActive(true);
    }

    private void InitSkillPop()
    {
        SkillPOP = Instantiate(SkillPOPPre) as GameObject;
        SkillPOP.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.gameObject.transform.parent);
        RectTransform parentRect = SkillPOP.GetComponent<RectTransform>();
        parentRect.sizeDelta = Vector2.zero;
        parentRect.localPosition = Vector3.zero;
        parentRect.localScale = Vector3.one;
    }

    private void SetStackPopup(PopupStatus status)
    {
        if (StackPOP == null)
        {
            InitStackPop();
        }

        if (AbilltyPOP != null)
        {
            AbilltyPOP.SetActive(false);
        }
        if (SkillPOP != null)
        {
            SkillPOP.SetActive(false);
        }
        if (WeaponPOP != null)
        {
            WeaponPOP.SetActive(false);
        }

        // Uses the stack icon at stackCnt and then advances it, so the n-th stack popup shown
        // takes the n-th icon collected in NextAwakeRiseData.
        ResultStackPop PopData = StackPOP.GetComponent<ResultStackPop>();
        PopData.SetText(status.name, status.effect, stackImg[stackCnt]);
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.NewAbility);
        Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(UnitData.unitDM.id, CriSoundModel.EtcVoice.AbilityRelease);
        SetAbilityVoice(CriSoundModel.EtcVoice.AbilityRelease);
        StackPOP.SetActive(true);
        stackCnt++;
    }

    private void InitStackPop()
    {
        StackPOP = Instantiate(StackPOPPre) as GameObject;
        StackPOP.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.gameObject.transform.parent);
        RectTransform parentRect = StackPOP.GetComponent<RectTransform>();
        parentRect.sizeDelta = Vector2.zero;
        parentRect.localPosition = Vector3.zero;
        parentRect.localScale = Vector3.one;
    }

    private void SetWeaponPopup(PopupStatus status)
    {
        if (AbilltyPOP != null)
        {
            AbilltyPOP.SetActive(false);
        }
        if (SkillPOP != null)
        {
            SkillPOP.SetActive(false);
        }
        if (StackPOP != null)
        {
            StackPOP.SetActive(false);
        }

        if (WeaponPOP == null)
        {
            InitWeaponPop();
        }

        // Shows the weapon popup without setting any text, and plays the new-skill sound with the
        // ability release voice.
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.NewSkill);
        Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(UnitData.unitDM.id, CriSoundModel.EtcVoice.AbilityRelease);
        SetAbilityVoice(CriSoundModel.EtcVoice.AbilityRelease);
        WeaponPOP.SetActive(true);
    }

    private void InitWeaponPop()
    {
        WeaponPOP = Instantiate(WeaponPOPPre) as GameObject;
        WeaponPOP.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.gameObject.transform.parent);
        RectTransform parentRect = WeaponPOP.GetComponent<RectTransform>();
        parentRect.sizeDelta = Vector2.zero;
        parentRect.localPosition = Vector3.zero;
        parentRect.localScale = Vector3.one;
    }

    private void DestroyPop()
    {
        // Destroys every popup that exists and clears all four references, so the next queue
        // creates fresh instances.
        if (AbilltyPOP != null)
        {
            Destroy(AbilltyPOP);
        }
        if (SkillPOP != null)
        {
            Destroy(SkillPOP);
        }
        if (StackPOP != null)
        {
            Destroy(StackPOP);
        }
        if (WeaponPOP != null)
        {
            Destroy(WeaponPOP);
        }

        AbilltyPOP = null;
        SkillPOP = null;
        StackPOP = null;
        WeaponPOP = null;
    }

    // 背景画像のセット
    private void SetBg()
    {
        // Reuses or adds a UIAssetLoadController on the mask and lets it load the background asset
        // at the given path.
        UIAssetLoadController load = MaskBg.GetComponent<UIAssetLoadController>();
        if (load == null)
        {
            load = MaskBg.AddComponent<UIAssetLoadController>();
        }
        load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L128x128B1136x1136;
        load.Load("/Image/Ui_bg/bu0003_tex", false, true);
    }

    // 背景画像の読み込み
    private IEnumerator AssetLoadBg()
    {
        // Shows a loading indicator on the mask, waits for the asset bundle and builds a sprite
        // from the texture with a centered pivot. When the asset is missing, the coroutine ends
        // and the indicator stays.
        UIAssetLoadController loader = MaskBg.GetComponent<UIAssetLoadController>();
        if (loader == null)
        {
            loader = MaskBg.AddComponent<UIAssetLoadController>();
        }
        loader.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L128x128B1136x1136, MaskBg.transform);

        using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/bu0003_tex", false))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            if (res == null || res.AssetBundle == null)
            {
                yield break;
            }

            SpriteRenderer sr = MaskBg.GetComponent<SpriteRenderer>();
            // The wrapper's AssetBundle property holds the loaded asset here and is cast directly
            // to Texture2D.
            Texture2D texture = (Texture2D)res.AssetBundle;
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Sprite sp = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
            sr.sprite = sp;
            loader.DestroyAssetLoadParentObj();
        }
    }

    private void SetAnimSkip(GameObject obj)
    {
        // Adds a Button to the effect object if it has none; the first single-touch tap stops the
        // sound effect and ends the effect at once through AwakeEndAction.
        Button SkipBut = obj.GetComponent<Button>();
        if (SkipBut == null)
        {
            SkipBut = obj.AddComponent<Button>();
        }
        SkipBut.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(__ =>
        {
            AwakeSe.Value.Stop();
            AwakeEndAction();
        }).AddTo(this);
    }

    // ユニットのアイテム演出
    private IEnumerator SetAwakeEffectItemCoroutine()
    {
        // Darkens the screen, creates the strength overlay and the item effect, and hands the
        // effect to UnitStrengthController before it starts.
        isAwakeEnd = false;
        Anim.SetBool("ObjectBlack", true);

        InstanceUnitStrength();
        AwakeEffectItem = Instantiate(AwakeEffectItemObj) as GameObject;
        Singleton<UnitStrengthController>.Instance.Awake = AwakeEffectItem;
        Singleton<UnitStrengthController>.Instance.Init(UnitStrengthController.StrengthType.AWAKE);
        yield return new WaitForSeconds(0.5f);

        Animator anim = AwakeEffectItem.GetComponent<Animator>();
        // The effect animator receives the number of required items as counted by
        // DrawAwakeItemData.
        anim.SetInteger("AwakeEffFlag", itemCnt);
        AwakeSe = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.Awake);
        // The timer is started by name so that AwakeEndAction can stop it with StopCoroutine under
        // the same name.
        StartCoroutine("AwakeAnimTimeCoroutine", AwakeItemAnimTime);

        SetAnimSkip(AwakeEffectItem);

        // Ends when the timer fires or when the skip tap runs AwakeEndAction. If the effect object
        // still exists afterward, the timer ended the wait, and AwakeEndAction does the cleanup.
        while (!isAwakeEnd)
        {
            yield return 0;
        }

        Anim.SetBool("ObjectBlack", false);

        if (AwakeEffectItem != null)
        {
            AwakeEndAction();
        }
    }

    // ユニットの覚醒演出
    private IEnumerator SetAwakeEffectCoroutine()
    {
        // Builds the normal awakening effect while it is hidden, puts MainTex and AlphaTex on a
        // copy of the unit image material, and sets the count text before showing the effect.
        isAwakeEnd = false;

        InstanceUnitStrength();
        AwakeEffect = Instantiate(AwakeEffectObj) as GameObject;
        Singleton<UnitStrengthController>.Instance.SuperAwake = AwakeEffect;
        Singleton<UnitStrengthController>.Instance.Init(UnitStrengthController.StrengthType.SUPER_AWAKE);
        AwakeEffect.SetActive(false);
        // ユニットのテクスチャー設定
        UnitImage = AwakeEffect.transform.FindChild("UnitPanel/ReleaseCharaImage").GetComponent<RawImage>();
        UnitMaterial = new Material(UnitImage.material);
        UnitMaterial.SetTexture("_MainTex", MainTex);
        UnitMaterial.SetTexture("_AlphaTex", AlphaTex);
        UnitImage.material = UnitMaterial;
        Text text = AwakeEffect.transform.FindChild("Awakening/Content/AwakeningLevelText").GetComponent<Text>();
        // The count first shows the previous awakening, then switches to the new one after
        // IconChangeTime; for awake 4 it goes from 3 to 4.
        text.text = (UnitData.awake - 1).ToString();
        text.font = FontObj;
        Animator awakeAnim = AwakeEffect.GetComponent<Animator>();
        AwakeSe = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.AwakeResult);
        StartCoroutine("AwakeAnimTimeCoroutine", AwakeAnimTime);
        AwakeEffect.SetActive(true);

        // On the first awakening the previous icon is hidden, since awake - 1 would be 0.
        bool boo = UnitData.awake == 1 ? false : true;
        awakeAnim.SetBool("IconActiveFlag", boo);

        yield return new WaitForSeconds(IconChangeTime);

        awakeAnim.SetTrigger("LightUpFlag");
        text.text = (UnitData.awake).ToString();

        while (!isAwakeEnd)
        {
            yield return 0;
        }
        if (AwakeEffect != null)
        {
            AwakeEndAction();
        }
    }

    // ユニットの超覚醒演出
    private IEnumerator SetSuperAwakeEffectCoroutine()
    {
        // The before image uses the skin 0 textures and the after image uses the current skin's
        // textures, each on its own material copy.
        isAwakeEnd = false;

        InstanceUnitStrength();
        SuperAwakeEffect = Instantiate(SuperAwakeEffectObj) as GameObject;
        Singleton<UnitStrengthController>.Instance.SuperAwake = SuperAwakeEffect;
        Singleton<UnitStrengthController>.Instance.Init(UnitStrengthController.StrengthType.SUPER_AWAKE);
        SuperAwakeEffect.SetActive(false);

        BeforeUnitImage = SuperAwakeEffect.transform.FindChild("Root/UnitImage_01").GetComponent<RawImage>();
        BeforeUnitMaterial = new Material(BeforeUnitImage.material);
        BeforeUnitMaterial.SetTexture("_MainTex", MainTex);
        BeforeUnitMaterial.SetTexture("_AlphaTex", AlphaTex);
        BeforeUnitImage.material = BeforeUnitMaterial;

        UnitImage = SuperAwakeEffect.transform.FindChild("Root/UnitImage_02").GetComponent<RawImage>();
        UnitMaterial = new Material(UnitImage.material);
        UnitMaterial.SetTexture("_MainTex", AwakeMainTex);
        UnitMaterial.SetTexture("_AlphaTex", AwakeAlphaTex);
        UnitImage.material = UnitMaterial;

        AwakeSe = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.SuperAwakeResult);
        StartCoroutine("AwakeAnimTimeCoroutine", SuperAwakeAnimTime);

        SuperAwakeEffect.SetActive(true);

        while (!isAwakeEnd)
        {
            yield return 0;
        }
        if (SuperAwakeEffect != null)
        {
            AwakeEndAction();
        }
        // After the effect the old model is destroyed, and SetUnitModel loads it again from the
        // refreshed UnitData.
        if (UnitModel.transform.childCount != 0)
        {
            foreach (Transform t in UnitModel.transform)
            {
                Destroy(t.gameObject);
            }
            yield return StartCoroutine("SetUnitModel");
        }
    }

    // 総合力変化演出
    private IEnumerator ChangeStatusCoroutine()
    {
        // Plays the stat change phase: the new stats appear after StatusChangeTime, and PhaseFlag
        // returns to 0 after a further SetNextDataTime.
        Anim.SetInteger("PhaseFlag", 2);

        AwakeSe = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.AwakeStatusAdd);
        yield return new WaitForSeconds(StatusChangeTime);

        HpValueText.text = UnitData.hp.ToString();
        AtkValueText.text = UnitData.atk.ToString();
        AgiValueText.text = UnitData.agi.ToString();
        LightValueText.text = UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.ALL).ToString();

        yield return new WaitForSeconds(SetNextDataTime);

        Anim.SetInteger("PhaseFlag", 0);
    }

    // 演出時間の管理
    IEnumerator AwakeAnimTimeCoroutine(float animTime)
    {
        // Timer that releases an effect's wait loop after animTime seconds unless StopCoroutine
        // stops it first.
        yield return new WaitForSeconds(animTime);
        isAwakeEnd = true;
    }

    // 演出終了アクション
    private void AwakeEndAction()
    {
        // Can run more than once for the same effect: each object is destroyed only if it still
        // exists, and the timer is stopped by name. Setting isAwakeEnd releases the waiting effect
        // coroutine.
        isAwakeEnd = true;
        StopCoroutine("AwakeAnimTimeCoroutine");
        AwakeSe = null;
        if (AwakeEffectItem != null)
        {
            Destroy(AwakeEffectItem);
            AwakeEffectItem = null;
        }
        if (AwakeEffect != null)
        {
            Destroy(AwakeEffect);
            AwakeEffect = null;
        }
        if (SuperAwakeEffect != null)
        {
            Destroy(SuperAwakeEffect);
            SuperAwakeEffect = null;
        }
        DestroyUnitStrength();
    }

    public void InstanceUnitStrength()
    {
        // Creates the overlay only if none exists, so the three effects share a single instance.
        if (UnitStrength == null)
        {
            UnitStrength = Instantiate(UnitStrengthPre) as GameObject;
        }
    }

    public void DestroyUnitStrength()
    {
        if (UnitStrength == null)
        {
            return;
        }

        Destroy(UnitStrength);
        UnitStrength = null;
    }

    private IEnumerator WaitCloseAnimator()
    {
        // Reverses Init: the cameras are turned back on and the background animation is reversed.
        // Halfway through MoveAnimTime the header name is restored and control returns to the unit
        // detail, the unit top or the caller's EndAction; after the second half the controller
        // object is destroyed.
        foreach (var cam in Singleton<UnitAwakeController>.Instance.CameraList)
        {
            if (cam != null)
            {
                cam.enabled = true;
            }
        }

        if (Singleton<UnitAwakeController>.Instance.isDetail)
        {
            // In the detail view, the detail data receives the possibly updated unit before the
            // detail screen is rebuilt.
            Singleton<UnitDetailDataV2>.Instance.Data = UnitData;
            Anim.SetBool("BackGroundFlag", false);
        }
        else
        {
            Anim.SetBool("BackGroundFlag", false);
        }

        yield return new WaitForSeconds(MoveAnimTime / 2);

        Singleton<GameSceneManager>.Instance.SetHeaderName(Singleton<UnitAwakeController>.Instance.PrevHeaderName);
        if (Singleton<UnitAwakeController>.Instance.isDetail)
        {
            Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailMain();
            Singleton<UnitDetailMainControllerV2>.Instance.Init();
            Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(6);
        }
        else if (Singleton<UnitAwakeController>.Instance.isUnitTop)
        {
            Singleton<UnitMainV2Data>.Instance.UnitData = UnitData;
            Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();
            Singleton<UnitAwakeController>.Instance.EndAction();
        }
        else
        {
            Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();
            Singleton<UnitAwakeController>.Instance.EndAction();
        }
        yield return new WaitForSeconds(MoveAnimTime / 2);

        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Destroy(Singleton<UnitAwakeController>.Instance.gameObject);
        Singleton<UnitAwakeController>.Instance.DestroyCollider();
    }

    private IEnumerator Download(bool Alpha, int unit_id, int skin_id, bool super_awakening)
    {
        // Fetches one upper-body texture of the given skin, the alpha version when Alpha is true,
        // and stores it in one of four fields chosen by Alpha and super_awakening. The result is
        // cast with as, so a result that is not a texture leaves the field null.
        UnitAssetPath unitAsset = new UnitAssetPath(unit_id, skin_id);

        string url = string.Empty;

        if (Alpha)
        {
            url = GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset);
        }
        else
        {
            url = GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset);
        }

        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(url)) // ユニット上半身　通常(image)
        {
            while (!response.IsDone)
            {
                yield return 0;
            }
            if (!Alpha)
            {
                if (!super_awakening)
                {
                    MainTex = response.AssetBundle as Texture2D;
                }
                else
                {
                    AwakeMainTex = response.AssetBundle as Texture2D;
                }
            }
            else
            {
                if (!super_awakening)
                {
                    AlphaTex = response.AssetBundle as Texture2D;
                }
                else
                {
                    AwakeAlphaTex = response.AssetBundle as Texture2D;
                }
            }
        }
    }

    private void AwakeEffectAssetLoad()
    {
        // Starts the four prefab loads at once; they run independently of each other and of Init.
        StartCoroutine("StatusChangeAssetLoad");
        StartCoroutine("AwakeItemAssetLoad");
        StartCoroutine("AwakeAssetLoad");
        StartCoroutine("SuperAwakeAssetLoad");
    }

    private IEnumerator AwakeItemAssetLoad() // 演出用アイテム
    {
        // Waits until the bundle is done or has timed out; on a timeout the prefab field stays
        // null.
        using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Production/UI/pu0012_pre"))
        {
            while (!res.IsDone && !res.isTimeout)
            {
                yield return 0;
            }
            if (res.isTimeout)
            {
                yield break;
            }
            AwakeEffectItemObj = res.AssetBundle;
        }
    }

    private IEnumerator AwakeAssetLoad()
    {
        using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Production/UI/pu0016_pre"))
        {
            while (!res.IsDone && !res.isTimeout)
            {
                yield return 0;
            }
            if (res.isTimeout)
            {
                yield break;
            }
            AwakeEffectObj = res.AssetBundle;
        }
    }

    private IEnumerator SuperAwakeAssetLoad()
    {
        using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Production/UI/pu0013_pre"))
        {
            while (!res.IsDone && !res.isTimeout)
            {
                yield return 0;
            }
            if (res.isTimeout)
            {
                yield break;
            }
            SuperAwakeEffectObj = res.AssetBundle;
        }
    }

    // 覚醒後演出
    private IEnumerator StatusChangeAssetLoad()
    {
        // Unlike the other loads, this one instantiates its prefab immediately under StatusParent
        // at the origin, and puts the instance and all its children on layer 27.
        using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Production/UI/pu0017_pre"))
        {
            while (!res.IsDone && !res.isTimeout)
            {
                yield return 0;
            }
            if (res.isTimeout)
            {
                yield break;
            }
            StatusChangeEffectObj = res.AssetBundle;
        }
        StatusChangeEffect = Instantiate(StatusChangeEffectObj) as GameObject;
        StatusChangeEffect.transform.SetParent(StatusParent);
        StatusChangeEffect.transform.localPosition = Vector3.zero;
        StatusChangeEffect.transform.localScale = Vector3.one;
        StatusChangeEffect.layer = 27;
        Transform[] children = StatusChangeEffect.GetComponentsInChildren<Transform>(true);
        foreach (var child in children)
        {
            child.gameObject.layer = 27;
        }
    }

    private void SetSkillUpGradeVoice(CriSoundModel.EtcVoice type)
    {
        // Plays a skill upgrade voice unless the skill release or ability release voice reports
        // Removed, or the max awakening voice is Removed or still playing. Otherwise it first
        // stops the awakening voice and any earlier upgrade voice.
        if (SkillReleaseVoice != null)
        {
            if (SkillReleaseVoice.Value.GetStatus() == CriAtomExPlayback.Status.Removed)
            {
                return;
            }
        }

        if (AbilityReleaseVoice != null)
        {
            if (AbilityReleaseVoice.Value.GetStatus() == CriAtomExPlayback.Status.Removed)
            {
                return;
            }
        }

        if (AwakeMaxVoice != null)
        {
            if (AwakeMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Removed || AwakeMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing)
            {
                return;
            }
        }

        if (AwakeVoice != null)
        {
            AwakeVoice.Value.Stop();
        }

        if (SkillUpGradeReleaseVoice != null)
        {
            SkillUpGradeReleaseVoice.Value.Stop();
        }

        SkillUpGradeReleaseVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(UnitData.unitDM.id, type);
    }

    private void SetAbilityVoice(CriSoundModel.EtcVoice type)
    {
        // Returns early when the skill release voice is Removed, or exists while the max awakening
        // voice is playing, or when the max awakening voice is Removed. Otherwise it stops the
        // awakening, upgrade and earlier ability voices and keeps the handle of the new voice.
        if (SkillReleaseVoice != null)
        {
            if (SkillReleaseVoice.Value.GetStatus() == CriAtomExPlayback.Status.Removed || (AwakeMaxVoice != null ? AwakeMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing : false))
            {
                return;
            }
        }

        if (AwakeMaxVoice != null)
        {
            if (AwakeMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Removed)
            {
                return;
            }
        }

        if (AwakeVoice != null)
        {
            AwakeVoice.Value.Stop();
        }

        if (SkillUpGradeReleaseVoice != null)
        {
            SkillUpGradeReleaseVoice.Value.Stop();
        }

        if (AbilityReleaseVoice != null)
        {
            AbilityReleaseVoice.Value.Stop();
        }

        AbilityReleaseVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(UnitData.unitDM.id, type);
    }

    private void SetSkillVoice(CriSoundModel.EtcVoice type)
    {
        // Checks only the max awakening voice, then stops the other four voices, including any
        // earlier skill voice, before playing.
        if (AwakeMaxVoice != null)
        {
            if (AwakeMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Removed || AwakeMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing)
            {
                return;
            }
        }

        if (AwakeVoice != null)
        {
            AwakeVoice.Value.Stop();
        }

        if (SkillUpGradeReleaseVoice != null)
        {
            SkillUpGradeReleaseVoice.Value.Stop();
        }

        if (AbilityReleaseVoice != null)
        {
            AbilityReleaseVoice.Value.Stop();
        }

        if (SkillReleaseVoice != null)
        {
            SkillReleaseVoice.Value.Stop();
        }

        SkillReleaseVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(UnitData.unitDM.id, type);
    }

    public string GetSkillStr(int index, bool firstFlag = true)
    {
        // Command indexes below 3 get the 攻撃 label numbered from 1, so index 1 gives 攻撃2. Higher
        // indexes get the 必殺 label numbered index - 3, so index 5 gives 必殺2 and index 3 gives 必殺0.
        // With firstFlag false, only the number is returned.
        string attack = string.Empty;
        string number = string.Empty;
        if (index < 3)
        {
            attack = "攻撃";
            number = (index + 1).ToString();
        }
        else
        {
            attack = "必殺";
            number = (index - 3).ToString();
        }

        string str = firstFlag ? attack + number : number;
        return str;
    }

    private void Update()
    {
        // Each frame after Init, compares the live paid and free balances with the snapshot from
        // the last GetHaveItem call. Only when they differ does it refresh the owned counts of
        // entries whose type is 1 and recheck the button; that refresh calls GetHaveItem, which
        // updates the snapshot, so the following frames return early again.
        if (isInit)
        {
            return;
        }
        if (purchasePaid == Singleton<UserDataController>.Instance.PurchasePaid && purchaseFree == Singleton<UserDataController>.Instance.PurchaseFree)
        {
            return;
        }

        // Applies the same digit cap and the same colors as DrawAwakeItemData.
        for (int i = 0; i < awakeItemType.Count; i++)
        {
            if (awakeItemType[i] != 1)
            {
                continue;
            }

            long have = GetHaveItem(awakeItemType[i], awakeItemId[i]);
            if (have >= 0)
            {
                int length = awakeItemValue[i] == 0 ? -1 : (int)Mathf.Log10(awakeItemValue[i]) + 1; // 必要数の桁数
                length = length < minDigits ? minDigits : length;
                string top = string.Empty;
                for (int j = 0; j < length; j++)
                {
                    top += "9";
                }
                long max = Convert.ToInt64(top);
                long value = awakeItemType[i] != 5 ? have : Singleton<UserDataController>.Instance.SoulCristal; // コアかジュエル
                HaveItemText[i].text = value <= max ? value.ToString() : top + "+";
                HaveItemText[i].color = awakeItemValue[i] > have ? new Color(1, 0, 0) : new Color(0, 0, 0);
            }
            else
            {
                HaveItemText[i].text = "0";
                HaveItemText[i].color = new Color(1, 0, 0);
            }
            ChangeButtonState();
        }
    }

    void OnDestroy()
    {
        // Drops the material references and clears the textures of both background materials,
        // removes the RawImage components taken from the effects, and destroys any effect, status
        // change or overlay instance that still exists.
        _UnitBgM = null;
        _UnitAwakeBgM = null;

        if (BackSr != null)
        {
            BackSr.material.SetTexture("_MainTex", null);
            BackSr.material.SetTexture("_AlphaTex", null);
        }

        if (MaskSr != null)
        {
            MaskSr.material.SetTexture("_MainTex", null);
            MaskSr.material.SetTexture("_AlphaTex", null);
            MaskSr.material.SetTexture("_CutoutTex", null);
        }

        if (UnitImage != null)
        {
            Destroy(UnitImage);
            UnitImage = null;
        }

        if (BeforeUnitImage != null)
        {
            Destroy(BeforeUnitImage);
            BeforeUnitImage = null;
        }

        UnitMaterial = null;
        BeforeUnitMaterial = null;

        if (AwakeEffectItem != null)
        {
            Destroy(AwakeEffectItem);
            AwakeEffectItem = null;
        }
        if (AwakeEffect != null)
        {
            Destroy(AwakeEffect);
            AwakeEffect = null;
        }
        if (SuperAwakeEffect != null)
        {
            Destroy(SuperAwakeEffect);
            SuperAwakeEffect = null;
        }
        if (StatusChangeEffect != null)
        {
            Destroy(StatusChangeEffect);
            StatusChangeEffect = null;
        }
        if (UnitStrength != null)
        {
            Destroy(UnitStrength);
            UnitStrength = null;
        }
    }
}
