/*
 * Acts as a shared data component for scenario playback, holding playback flags, text-layout
 * values and defaults, audio sources, and many dictionaries that cache loaded assets and the
 * objects currently placed on screen, keyed by integer ids, strings or LoadType. Every field is
 * public with no accessor, so any code holding this component reads and writes them directly, and
 * nothing here changes them except OnDestroy. OnDestroy stops and destroys the current and next
 * BGM sources, unbinds every id in BindId, and disposes every non-null binder in MovieBinder, so
 * entries added to those two collections are released when this component goes away.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Adventure
{
    /// <summary>
    /// As a MonoBehaviour it lives on a GameObject, and Unity calls OnDestroy when the component or
    /// that GameObject is destroyed.
    /// </summary>
    public class AdventureData : MonoBehaviour
    {
        /// <summary>
        /// These playback flags all start false, and this class never sets them again.
        /// </summary>
        public bool isScenarioEnd = false;
        public bool isReading = false;
        public bool isConversation = false;
        public bool isCut = false;
        public bool isWait = false;
        public bool isNextLine = false;
        public bool isStWindow = false;
        public bool isTap = false;
        public bool isStWindowOnly = false;
        public bool isSkipCheck = false;
        public bool isSkip = false;
        public bool isFastForward = false;
        public bool isConWait = false;
        public bool isOneFrame = false;
        /// <summary>
        /// ScenarioText and ScenarioPath have no initializer, so they start as null rather than as
        /// an empty string.
        /// </summary>
        public string ScenarioText;
        public string ScenarioPath;
        public int ScenarioConut = 0;
        public int FontSize = 0;
        public int PrevFontSize = 0;
        public int FastForwardChara;
        public int FastForwardCharaCount;
        public float ScenrioSpeed = 0.0f;
        public float SinarioFastForwardSpeed = 0.0f;
        public int CurrentMaxFontSize = 0;
        public int LastMaxFontSize = 0;
        public int PrevMaxFontSize = 0;
        public int AllFontSize = 0;
        public float CursolPosX = 0;
        public float CursolPosY = 0;
        /// <summary>
        /// The array has exactly three slots, each null until assigned, so any index above 2 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public GameObject[] NewBgList = new GameObject[3];

        public float currentPosX = 0;
        public float currentPosY = 0;
        /// <summary>
        /// A Color32 left at its default has every channel at 0, which is transparent black, until
        /// something assigns it.
        /// </summary>
        public Color32 currentFontColor;
        public int currentDir;

        /// <summary>
        /// The default layout and speed values have no initializer, so they read as 0 (and isMoveBg
        /// as false) until set in code or, because they are public, in the Unity Inspector.
        /// </summary>
        public int defaultFontSize;
        public float defaultSpd;
        public float defaultPosX;
        public float defaultPosY;
        public float defaultWindowX;
        public float defaultWindowY;
        public float defaultNameX;
        public float defaultNameY;
        public float defaultMoveBgRate;
        public float MaxWidthSize;
        public float MaxHeightSize;
        public int MaxRow;
        public float BgWidth;
        public bool isStopBg = false;
        public bool isStopMini = false;
        public bool isStopEnemy = false;
        public bool isRuby = false;
        public float RubyVarPos;
        public bool isMoveBg;

        public float AllLoadProgress = 0.0f;
        public CriAtomSource CurrentCriAtom = null;            // 現在再生しているセルシート
        public CriAtomSource CurrentCriAtomEnemy = null;
        public UnitVoiceType VoiceType;                             // 再生するセルシートのキャラタイプ
        public int VoiceUnitId = 0;                                 // 再生するセルシートのユニットID
        public string CueName;                                      // 再生するセルシートのID
        /// <summary>
        /// CurrentBgm and NextBgm are the only audio sources this class stops and destroys itself;
        /// CurrentCriAtom and CurrentCriAtomEnemy are left as they are in OnDestroy.
        /// </summary>
        public CriAtomSource CurrentBgm = null;
        public CriAtomSource NextBgm = null;

        /// <summary>
        /// The loading and tutorial flags also start false.
        /// </summary>
        public bool isPreparationLoad = false;
        public bool isBattleLoad = false;
        public bool isTutoWait = false;
        public bool isTutoBattle = false;
        public bool isNotActiveLoader = false;
        public bool isNotAdventure = false;
        public bool isTutoEnd = false;
        public bool isTutoAdvSkip = false;

        // チュートリアル用
        public System.Action PlayAction = null;
        /// <summary>
        /// PopupId is explicitly 0, and PopupType, having no initializer, is 0 as well.
        /// </summary>
        public int PopupId = 0;
        public int PopupType;

        /// <summary>
        /// アニメ名
        /// </summary>
        public enum AnimState
        {
            /// <summary>
            /// Members take implicit values from 0 in declaration order, so Idle is 0 and Backstep
            /// is 18; inserting a member shifts the value of every later one.
            /// </summary>
            Idle,
            Walk,
            Run,
            GroundDamageIn,
            GroundDamageOut,
            AirDamageIn,
            AirDamageJoint,
            AirDamageOut,
            Kirimomi,
            Daisharin,
            Float,
            Landing,
            GroundPassive,
            AirPassive,
            Bound,
            Down,
            Fall,
            Step,
            Backstep
        }

        /// <summary>
        /// エフェクトの種類
        /// </summary>
        public enum EffectType
        {
            /// <summary>
            /// Implicit values run from MINICHARA_ATK = 0 to CAST = 11.
            /// </summary>
            MINICHARA_ATK,
            ENEMY_ATK,
            BUFF_IN,
            BUFF_LOOP,
            HIT,
            OTHER,
            BATTLE,
            CHARA_JOB,
            ENEMY_UNIQ,
            DEBUFF_IN,
            DEBUFF_LOOP,
            CAST
        }

        /// <summary>
        /// アセットバンドルのパスを設定する
        /// </summary>
        public enum LoadType
        {
            /// <summary>
            /// Implicit values run from BG = 0 to BGM = 25. These members serve as the outer keys
            /// of SetEmotion and UnitShadowDic, so reordering them changes the numeric value behind
            /// each key.
            /// </summary>
            BG,
            CHARA,
            CHARA_ALPHA,
            CHARA_MAT,
            CHARA_EMOTION,
            CHARA_EMOTION_ALPHA,
            MINI_CHARA,
            ENEMY_CHARA,
            EFFECT,
            SKILL,
            ENEMY_SKILL,
            ANIMATION,
            ENEMY_ANIMATION,
            JOB,
            STORY_ANIMATION,
            FEELING_EFFECT,
            VOICE,
            ENEMY_VOICE,
            SE,
            MOVIE,
            CAST_IN_ANIMATION,
            CAST_LOOP_ANIMATION,
            WEAPON,
            BRANCH_ANIMATION,
            TRAP_EFFECT,
            BGM
        }

        /// <summary>
        /// キャラクター、敵を分別する用
        /// </summary>
        public enum UnitType
        {
            /// <summary>
            /// PLAYER is 0, so a UnitType field left at its default reads as PLAYER, as
            /// MiniCharaData.type does.
            /// </summary>
            PLAYER,
            ENEMY
        }

        /// <summary>
        /// These are two-level caches: the outer int key selects a group and the inner string key
        /// names each entry. AllLoadObjDic stores plain Unity objects and AllLoadUnitDic stores
        /// UnitBundle values, while CpkLoadProgress keeps one float per string key.
        /// </summary>
        public Dictionary<int, Dictionary<string, UnityEngine.Object>> AllLoadObjDic = new Dictionary<int, Dictionary<string, UnityEngine.Object>>();
        public Dictionary<int, Dictionary<string, UnitBundle>> AllLoadUnitDic = new Dictionary<int, Dictionary<string, UnitBundle>>();
        public Dictionary<string, float> CpkLoadProgress = new Dictionary<string, float>();

        /// <summary>
        /// These have the same two-level shape but use int keys at both levels.
        /// </summary>
        public Dictionary<int, Dictionary<int, UnitBundle>> UnitBundleDic = new Dictionary<int, Dictionary<int, UnitBundle>>();
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> UnitTexDic = new Dictionary<int, Dictionary<int, UnityEngine.Object>>();
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> UnitTexAlphaDic = new Dictionary<int, Dictionary<int, UnityEngine.Object>>();
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> UnitTexMatDic = new Dictionary<int, Dictionary<int, UnityEngine.Object>>();

        /// <summary>
        /// それぞれのDictionaryサイズと順番が一致しているリスト
        /// </summary>
        public List<UnityEngine.Object> LiberaObject = new List<UnityEngine.Object>();

        // それぞれのロードオブジェクトセーブ用ディクショナリ
        public Dictionary<int, CharaData> SaveChara = new Dictionary<int, CharaData>() { };                     // キャラクター、敵
        public Dictionary<int, MiniCharaData> SaveMiniChara = new Dictionary<int, MiniCharaData>() { };         // ミニキャラクター
        public Dictionary<int, MiniCharaData> SaveEnemy = new Dictionary<int, MiniCharaData>() { };             // 敵キャラクター

        /// <summary>
        /// These have three nested int keys, so a lookup has to check each level with TryGetValue
        /// or ContainsKey, because the indexer throws KeyNotFoundException at whichever level is
        /// missing.
        /// </summary>
        public Dictionary<int, Dictionary<int, Dictionary<int, UnityEngine.Object>>> SaveEmotion = new Dictionary<int, Dictionary<int, Dictionary<int, UnityEngine.Object>>>() { };               // 表情用キャラクター
        public Dictionary<int, Dictionary<int, Dictionary<int, UnityEngine.Object>>> SaveEmotionAlpha = new Dictionary<int, Dictionary<int, Dictionary<int, UnityEngine.Object>>>() { };          // 表情用キャラクター(アルファ)
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> SaveEffect = new Dictionary<int, Dictionary<int, UnityEngine.Object>>() { };                // エフェクト
        public Dictionary<int, Dictionary<int, Dictionary<int, UnityEngine.Object>>> SaveUniqEffect = new Dictionary<int, Dictionary<int, Dictionary<int, UnityEngine.Object>>>() { };    // ユニークエフェクト
        public Dictionary<int, GameObject> SaveScreen = new Dictionary<int, GameObject>() { };                  // 汎用スクリーン
        public Dictionary<int, GameObject> SaveFeelingEffect = new Dictionary<int, GameObject>() { };           // キャラ台詞エフェクト

        /// <summary>
        /// These use string keys with the default comparer, so lookups are case-sensitive and
        /// ordinal.
        /// </summary>
        public Dictionary<string, AudioClip> SetBgm = new Dictionary<string, AudioClip>() { };            // BGM
        public Dictionary<string, AudioClip> SetSe = new Dictionary<string, AudioClip>() { };               // SE
        public Dictionary<string, CriAtomSource> SetVoice = new Dictionary<string, CriAtomSource>() { };    // ボイス

        // それぞれの設定されているオブジェクト、テクスチャ用ディクショナリ
        public Dictionary<int, GameObject> SetChara = new Dictionary<int, GameObject>() { };                // キャラクター、敵
        public Dictionary<int, GameObject> SetMiniChara = new Dictionary<int, GameObject>() { };            // ミニキャラクター
        public Dictionary<int, GameObject> SetEnemy = new Dictionary<int, GameObject>() { };                // 敵キャラクター
        public Dictionary<int, GameObject> SetEffect = new Dictionary<int, GameObject>() { };               // エフェクト
        /// <summary>
        /// The outer key is a LoadType and the inner key an int, so the same int can map to
        /// different textures under different load types.
        /// </summary>
        public Dictionary<LoadType, Dictionary<int, Texture2D>> SetEmotion = new Dictionary<LoadType, Dictionary<int, Texture2D>>() { };    // 表情用キャラクター
        public Dictionary<int, GameObject> SetFeelingEffect = new Dictionary<int, GameObject>() { };        // キャラ台詞エフェクト
        /// <summary>
        /// Each of these animation and effect maps nests int keys two deep, with UnityEngine.Object
        /// values that the reading code has to cast.
        /// </summary>
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> SetMiniEmotionAnim = new Dictionary<int, Dictionary<int, UnityEngine.Object>>() { };              // ミニキャラ喜怒哀楽エフェクト用
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> SetMiniEmoEffectAnim = new Dictionary<int, Dictionary<int, UnityEngine.Object>>() { };             // ミニキャラ感情エフェクト用
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> SetEnemyAtkAnim = new Dictionary<int, Dictionary<int, UnityEngine.Object>>() { };                 // 敵野郎攻撃時エフェ
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> SetEnemyEffect = new Dictionary<int, Dictionary<int, UnityEngine.Object>>() { };                  // 敵エフェクト
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> SetBranchAnim = new Dictionary<int, Dictionary<int, UnityEngine.Object>>() { };                  // 分岐アニメーション
        public Dictionary<int, Dictionary<int, UnityEngine.Object>> SetJobAnim = new Dictionary<int, Dictionary<int, UnityEngine.Object>>() { };                     // 職業固有アニメーション
        public Dictionary<int, ParticleSystem> NowBgParticle = new Dictionary<int, ParticleSystem>() { };
        public Dictionary<int, GameObject> ST_Dic = new Dictionary<int, GameObject>() { };                      // ステータスウィンドウ
        public Dictionary<int, GameObject> CoverBgDic = new Dictionary<int, GameObject>() { };                  // カバーBG用
        /// <summary>
        /// Like SetEmotion, this is keyed first by LoadType, then by int.
        /// </summary>
        public Dictionary<LoadType, Dictionary<int, GameObject>> UnitShadowDic = new Dictionary<LoadType, Dictionary<int, GameObject>>() { };    // あしあと用

        /// <summary>
        /// MultipleCurrentCriAtom and MultipleVoiceData are separate int-keyed maps, and nothing
        /// here keeps their keys in step.
        /// </summary>
        public Dictionary<int, CriAtomSource> MultipleCurrentCriAtom = new Dictionary<int, CriAtomSource>() { };
        public Dictionary<int, VoiceData> MultipleVoiceData = new Dictionary<int, VoiceData>() { };

        public Dictionary<int, GameObject> SeDic = new Dictionary<int, GameObject>() { };

        /// <summary>
        /// MovieBinder and BindId are emptied in OnDestroy: each binder is disposed and each id
        /// unbound, so whatever is added here is released together with this component.
        /// </summary>
        public Dictionary<int, CriFsBinder> MovieBinder = new Dictionary<int, CriFsBinder>() { };
        public List<uint> BindId = new List<uint>() { };

        // 保存用キャラクターデータ
        public class CharaData
        {
            /// <summary>
            /// In a new CharaData, isActive starts true while every Texture2D and Material
            /// reference starts null until assigned.
            /// </summary>
            public int id = 0;              // ディクショナリ用キー
            public int charaId = 0;         // ファイル名用
            public Texture2D tex = null;         // 描画用テクスチャ
            public Texture2D alpha_tex = null;   // αチャネル合成テクスチャ
            public string name = string.Empty;
            public int dir = 0;             // 画像の方向
            public bool isActive = true;    // 無効フラグ
            public Material mat = null;
            public int skin_id = 0;         // スキンID
        }

        // 保存用ミニキャラクターテクスチャ
        public class MiniCharaData
        {
            /// <summary>
            /// The type field is initialized to 0, which is UnitType.PLAYER, so an enemy entry has
            /// to set it explicitly.
            /// </summary>
            public int id = 0;                      // カスタムロードで指定する用のID
            public int miniCharaId = 0;             // パスに使用するID
            public int enemyId = 0;                 // パスに使用するID(敵専用)
            public UnitBundle unit = null;          // ユニットバンドル
            public int dir = 0;
            public UnitType type = 0;
            public int skin_id = 0;                 // スキンID
        }

        // シナリオボイスのデータクラス
        public class VoiceData
        {
            /// <summary>
            /// The parameterless constructor sets nothing, so the ints and floats start at 0,
            /// is_end at false, and cue_name and source at null.
            /// </summary>
            public int voice_id = 0;                // ボイス番号
            public UnitVoiceType voice_type;        // ボイスタイプ PLAYER, ENEMY, SE
            public string cue_name;                 // ボイスID
            public float start_time;                // 発声開始時間
            public float end_time;                  // 終了時間
            public float fade_time;                 // フェード時間
            public CriAtomSource source;            // ソース
            public UnitType unit_type;              // ユニットタイプ
            public bool is_end;                     // 終了判定

            public VoiceData() { }
        }

        /// <summary>
        /// The list starts empty, and OnDestroy does not touch it.
        /// </summary>
        public List<GameObject> AnimEffectList = new List<GameObject>();

        void OnDestroy()
        {
            if (CurrentBgm != null)
            {
                // Each source is stopped before it is destroyed. Destroy here removes only the
                // CriAtomSource component, not its GameObject, and nulling the field keeps it from
                // pointing at a destroyed component.
                CurrentBgm.StopSound();
                MonoBehaviour.Destroy(CurrentBgm);
                CurrentBgm = null;
            }
            if (NextBgm != null)
            {
                NextBgm.StopSound();
                MonoBehaviour.Destroy(NextBgm);
                NextBgm = null;
            }

            // Each stored id is passed to CriFsBinder.Unbind and the list is then cleared; the
            // Count check only skips that work when the list is empty.
            if (BindId.Count > 0)
            {
                for (int i = 0; i < BindId.Count; i++)
                {
                    CriFsBinder.Unbind(BindId[i]);
                }
                BindId.Clear();
            }

            if (MovieBinder.Count > 0)
            {
                foreach (KeyValuePair<int, CriFsBinder> pair in MovieBinder)
                {
                    // Null values are skipped, every other binder is disposed, and the map is
                    // cleared afterward.
                    if (pair.Value != null) pair.Value.Dispose();
                }
                MovieBinder.Clear();
            }
        }
    }
}
