/*
 * Builds and runs the detail panel for one multiplayer quest. Init fills every label, icon and
 * drop slot from the cached master tables, handing event quests to SetDefaultEvent or
 * SetRaidEvent, and then wires the panel's buttons. Hosting starts at RoomCreateBtn, whose
 * unit-selection callback calls Connect; OnJoinedLobby then builds the room options, CreateRoom
 * sends them, and OnCreatedRoom or OnPhotonCreateRoomFailed finishes the attempt. Solo play passes
 * a closure to MypageManager, and that closure runs SoloMultiBattle. Room name, passward and rank
 * limit live in the shared RoomSetting, and the Photon callbacks do nothing until Init has set
 * IsInit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Unity component on the quest detail prefab. Its public fields are serialized references, and
/// Init and the Set* methods dereference nearly all of them with no null checks, so each one must
/// be assigned on the prefab before Init runs.
/// </summary>
public class MypageMultiQuestDetailController : MonoBehaviour
{
    /// <summary>
    /// SoloMultiBattle picks one of these three endpoint paths. The first is used for MULTIQUEST,
    /// the raid path only for the Raid event type, and the third for every other event type,
    /// including the default case.
    /// </summary>
    private const string startMultiHostUrl = "api/quest/multi/host/start";
    private const string startRaidEventHostUrl = "api/quest/event/raid/host/start";
    private const string startEventHostUrl = "api/quest/event/multi/host/start";

    /// <summary>
    /// Several of these references belong to the room-settings page that MultiBtn slides in. Others
    /// are plain labels that Init writes once and never reads back.
    /// </summary>
    public Button OrderBtn = null;
    public Button CancelBtn = null;
    public Button roomSettingBtn = null;
    public Text questNameText = null;
    public Text staminaText = null;
    public Text waveText = null;
    public RawImage AchievementIcon = null;
    public GameObject AchievementObj = null;
    public OnEventWaitAnimator closeAnim = null;
    /// <summary>
    /// Created in Awake. OnJoinedLobby uses it to turn player-property enum values into keys for
    /// PhotonNetwork.player.customProperties and to read the leader unit, skin and awakening
    /// values.
    /// </summary>
    LobbyString lobbyStr;
    /// <summary>
    /// Working copy of the host's room choices. Init seeds the name and rank, ChangeRoomSetting
    /// loads it into the UI and writes back the switch state, the MultiBtn back event and the
    /// unit-selection callbacks copy the UI into it, and OnJoinedLobby reads it to build the room
    /// properties.
    /// </summary>
    RoomSetting roomSetting = new RoomSetting();
    /// <summary>
    /// Exactly one of the three is left active. Index 0 is used for non-event quests, index 1 for
    /// event types other than SmallRaid, and index 2 for Raid and SmallRaid. The array therefore
    /// needs at least three entries.
    /// </summary>
    public GameObject[] QuestTypeIcon = null;

    //about event
    bool IsEvent = false;
    /// <summary>
    /// QuestId and DifficultyID hold Init's arguments for the button closures, OnJoinedLobby and
    /// CreateBBS. The normal multi master is indexed [difficulty][quest], while the raid and event
    /// masters are indexed [quest][difficulty], so the two ids swap places depending on the table.
    /// </summary>
    int QuestId;
    int DifficultyID;

    public Text LocationNameText = null;
    public Text LimitTimeText = null;

    /// <summary>
    /// MultiBtn sets the Animator bool "SkipPageFlag" to true to show the room-settings page. The
    /// back-button event registered there sets it back to false.
    /// </summary>
    public Animator PageChangeAnim = null;
    public Button RoomCreateBtn = null;
    public LobbyRoomSettingController roomSettingController;
    public Button CallBBSBtn = null;
    /// <summary>
    /// SetRaidEvent fills this slider with the remainder of the raid boss HP divided into
    /// 100000-point bars, as a fraction between 0 and 1.
    /// </summary>
    public Slider HpValue = null;

    public GameObject MissionObj;
    public GameObject RaidObj;

    public Text HaveValuePointText = null;
    public GameObject EmptyTargetTextObj;
    public GameObject MissionInObj;
    public GameObject EmptyMissionObj;
    public Text RequiredLvText = null;
    /// <summary>
    /// Shows the whole-bar quotient computed in SetRaidEvent, formatted with thousands separators.
    /// </summary>
    public Text GCCount = null;
    public Text ContinueLimitValueText = null;
    public Text FirstClearBonusMRExpValueText = null;
    public GameObject FirstClearBonusMRExpObj = null;
    public GameObject FirstClearIconObj = null;

    /// <summary>
    /// Copied from Init's eventType. OnJoinedLobby passes it to InitPlayer and to the room hash,
    /// and the BBS button passes it to CreateBBS.
    /// </summary>
    private GameDataManager.EventType EventType = GameDataManager.EventType.None;

    /// <summary>
    /// Placeholder colour of the room-name field, captured in Init. RoomCreateBtn turns the
    /// placeholder red when the name is empty, and the name field's end-edit handler restores this
    /// colour.
    /// </summary>
    private Color DefColor;

    public GameObject GetRaidMiniEventObj;
    public Text GetRaidMiniEventPointText;
    /// <summary>
    /// Every entry gets the same close handler in Init. Entry 0 is then hidden, so the array must
    /// hold at least one button.
    /// </summary>
    public Button[] CancelButton = null;

    /// <summary>
    /// Stays false until Init runs. OnCreatedRoom, OnPhotonCreateRoomFailed and OnJoinedLobby
    /// return immediately while it is false, so a panel that was never initialised ignores Photon
    /// callbacks.
    /// </summary>
    private bool IsInit = false;

    public Text MRText = null;

    public Button SoloBtn = null;
    public Button MultiBtn = null;

    public GameObject PossibleAutoObj;
    public GameObject ImPossibleAutoObj;
    /// <summary>
    /// Looked up lazily in Init with ??. Only SoloBtn uses it; the RoomCreateBtn paths fetch the
    /// MypageManager component again each time.
    /// </summary>
    MypageManager mypageManger = null;

    public Text boss01TargetText;
    public RawImage boss01BossIcon;
    public GameObject boss01TargetObj;
    public GameObject boss02TargetObj;

    /// <summary>
    /// Unit chosen in the SetUnitSelect callback. OnJoinedLobby passes it to InitPlayer, where 0
    /// skips setting the player's custom properties.
    /// </summary>
    long select_unit_id = 0;

    /// <summary>
    /// One prefab copy is created per gimmick row and parented to GimmickObj in enumeration order,
    /// so GimmickObj needs as many slots as the quest has gimmick rows.
    /// </summary>
    public GameObject GimmickIconPre;
    public GameObject[] GimmickObj;

    /// <summary>
    /// A slot is switched on only when CheckRareDrop returns true for that slot index (0 to 2).
    /// Nothing here switches one off again.
    /// </summary>
    public GameObject[] DropRareIcon = new GameObject[3];

    //ギミックの表示.
    public Text LightLvText;
    public Text SynthesisAddDmgText;
    public Text SynthesisMinusDmgText;

    public GameObject EmptyLightLvObj;

    public Text MissionRewardValueText;

    //01の敵に情報を追加する場合.--↓
    public Image[] boss01EnemyTypeInfoElementIconTarget1 = new Image[2];
    /// <summary>
    /// For the single-target layout, index 0 and index 1 hold the first and second icon of each
    /// kind (own element, own debuff, weak element, weak debuff). Only index 0 of the element array
    /// is set unconditionally; every other slot is activated only when its value is positive.
    /// </summary>
    public RawImage[] boss01EnemyTypeInfoDebuffIconTarget1 = new RawImage[2];
    public Image[] boss01EnemyWeekTypeElementInfoIconTarget1 = new Image[2];
    public RawImage[] boss01EnemyWeekTypeDebuffInfoIconTarget1 = new RawImage[2];
    // ---

    //02の敵に情報を追加する場合.--↓
    public Text[] boss02TargetText = new Text[2];
    /// <summary>
    /// Target1 arrays show the boss01 monster and Target2 arrays show the boss02 monster. Their
    /// slot indexes follow the same rule as the single-target arrays.
    /// </summary>
    public RawImage[] boss02BossIcon = new RawImage[2];
    public Image[] boss02EnemyTypeInfoElementIconTarget1 = new Image[2];
    public RawImage[] boss02EnemyTypeInfoDebuffIconTarget1 = new RawImage[2];
    public Image[] boss02EnemyTypeInfoElementIconTarget2 = new Image[2];
    public RawImage[] boss02EnemyTypeInfoDebuffIconTarget2 = new RawImage[2];
    public Image[] boss02EnemyWeekTypeElementInfoIconTarget1 = new Image[2];
    public RawImage[] boss02EnemyWeekTypeDebuffInfoIconTarget1 = new RawImage[2];
    public Image[] boss02EnemyWeekTypeElementInfoIconTarget2 = new Image[2];
    public RawImage[] boss02EnemyWeekTypeDebuffInfoIconTarget2 = new RawImage[2];
    // ---

    public GameObject[] MissionCheck = new GameObject[3];
    /// <summary>
    /// MissionCheck, missionNameText and DropItemImage are indexed by position 0 to 2. The mission
    /// list and mission master entries for a quest must therefore not go past three.
    /// </summary>
    public Text[] missionNameText = new Text[3];
    public RawImage[] DropItemImage = new RawImage[3];

    /// <summary>
    /// Index 0 shows bonus_element_id1 and index 1 shows bonus_element_id2. Each is hidden when its
    /// id is -1.
    /// </summary>
    public Image[] ElementBonusIcon = new Image[2];

    /// <summary>
    /// Runs before Init on an active object. lobbyStr is assigned only here, so OnJoinedLobby
    /// depends on Awake having run, and roomSetting is replaced with a fresh instance.
    /// </summary>
    void Awake()
    {
        lobbyStr = new LobbyString();
        roomSetting = new RoomSetting();
    }

    enum OrbKind : int
    {
        Large = 0,
        Middle,
        Small
    }

    /// <summary>
    /// Entry point called by the owner of the panel with the quest id, difficulty id and event
    /// flag. For event quests, eventType chooses between SetRaidEvent and SetDefaultEvent. The
    /// order is fixed: fill the display, restore the rank limit, start ChangeRoomSetting, then
    /// register the MultiBtn, SoloBtn, RoomCreateBtn, back and BBS handlers.
    /// </summary>
    public void Init(int questID, int difficultyID, bool isEvent, GameDataManager.EventType eventType = GameDataManager.EventType.None)
    {
        // The MypageManager is fetched from the MypageObject singleton's GameObject only the first
        // time. A second Init call keeps the cached component.
        mypageManger = mypageManger ?? SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>();

        // Set before anything else so the Photon callbacks act for this panel from here on.
        IsInit = true;

        // Each cancel handler closes the panel. It turns the UI back button off, clears the
        // back-button list, calls CheckEndApplication, destroys this panel and any selected quest
        // object, and resets isDown. Unity's Destroy is deferred, so the statements after it still
        // run.
        foreach (var btn in CancelButton)
        {
            btn.gameObject.SetActive(true);
            Singleton<MypageMultiButtonManager>.Instance.SetButton(this, btn, () =>
            {
                Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                Singleton<MypageMultiDataManager>.Instance.CheckEndApplication();
                Destroy(this.gameObject);

                if (Singleton<MypageMultiObject>.Instance.SelectQuestObj != null)
                {
                    Destroy(Singleton<MypageMultiObject>.Instance.SelectQuestObj);
                }

                Singleton<MypageMultiButtonManager>.Instance.isDown = false;
            });
        }
        // Runs after the loop, which activated every cancel button, so entry 0 ends up hidden
        // while its handler stays registered.
        CancelButton[0].gameObject.SetActive(false);
        // 名前入力欄初期化
        roomSetting.roomName = Singleton<UserDataController>.Instance.UserName + "の部屋";

        // These fields outlive Init; the closures below and the Photon callbacks read them instead
        // of the parameters.
        this.IsEvent = isEvent;
        QuestId = questID;
        this.DifficultyID = difficultyID;
        EventType = eventType;

        // Read from roomSettingController here, so that controller must be assigned before Init.
        DefColor = roomSettingController.roomNameInputField_Fix.placeholder.color;

        // Defaults used when neither branch overrides them. Non-event quests replace limitRank
        // with required_lv. Raid replaces both limitRank and maxLimit from required_minrank and
        // required_maxrank. Other events replace only limitRank. ChangeRoomSetting receives both
        // values.
        int limitRank = 1;
        int maxLimit = 999;

        // Non-event path. Every lookup indexes CacheManager.MultiQuestMasterData by difficulty
        // first and quest second. A missing key throws KeyNotFoundException and stops Init
        // partway.
        if (!isEvent)
        {
            // The mission achievement icon comes from mission_bonus_type and mission_bonus_id of
            // the quest row, loaded into the RawImage by IconLoader.
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(AchievementIcon, CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_type, CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_id, false);
            // Non-event quests always show type icon 0.
            QuestTypeIcon[0].SetActive(true);
            QuestTypeIcon[1].SetActive(false);
            QuestTypeIcon[2].SetActive(false);

            questNameText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].name;
            staminaText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina.ToString();


            // Gimmick icons appear only when the gimmick table has an entry for this quest id.
            // Otherwise the GimmickObj slots stay empty.
            if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(questID.ToString()))
            {
                int CreateIconCount = 0;

                //ギミックがあるクエストのみ表示.
                foreach (KeyValuePair<string, MultiQuestGimmickDataModel> mqg in CacheManager.MultiQuestGimmickMasterData[questID.ToString()])
                {

                    // Each gimmick row creates a prefab copy under the next GimmickObj slot. The
                    // copy's GimmickIconController gets the level and id before its Init is
                    // called. Dictionary enumeration order decides which slot each gimmick lands
                    // in.
                    var gimmickIconObj = Instantiate(GimmickIconPre);
                    gimmickIconObj.transform.SetParent(GimmickObj[CreateIconCount].transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIconObj, Vector3.one);

                    GimmickIconController gimmickIc = gimmickIconObj.GetComponent<GimmickIconController>();
                    gimmickIc.GimmickLv = mqg.Value.gimmick_lv;
                    gimmickIc.GimmickId = mqg.Value.gimmick_id;

                    gimmickIc.Init();

                    CreateIconCount++;
                }
            }

            // -1 means no bonus element. With -1 the icon object is hidden; otherwise the element
            // icon is set and the object's existing active state is kept.
            if (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1 != -1)
            {
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[0], CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1);
            }
            else
            {
                ElementBonusIcon[0].gameObject.SetActive(false);
            }

            if (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2 != -1)
            {
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[1], CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2);
            }
            else
            {
                ElementBonusIcon[1].gameObject.SetActive(false);
            }

            string lightLvStr;
          

            // A required_light of 0 is shown as "-". Any other value is shown as its number, so 15
            // shows "15".
            lightLvStr = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light == 0
                    ? "-" : CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light.ToString();


            LightLvText.text = lightLvStr;

            // GetBuff returns a two-element array read as the added-damage value at index 0 and
            // the reduced-damage value at index 1. Each is passed through ToRoundDownF(1) before
            // display.
            float[] syntesisBuff = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light.GetBuff(CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()]);

            float synthesisAdd = syntesisBuff[0].ToRoundDownF(1);
            float synthesisMinus = syntesisBuff[1].ToRoundDownF(1);

            // Sign decides the format. 12.5 becomes "+12.5%", -3 becomes "-3%" because ToString
            // already carries the minus sign, and exactly 0 becomes "-%".
            if (synthesisAdd > 0)
            {
                SynthesisAddDmgText.text = "+" + synthesisAdd.ToString() + "%";
            }
            else if (synthesisAdd < 0)
            {
                SynthesisAddDmgText.text = synthesisAdd.ToString() + "%";
            }
            else
            {
                SynthesisAddDmgText.text = "-%";
            }


            // Same three-way formatting as the added-damage value, applied to the reduced-damage
            // value at index 1.
            if (synthesisMinus > 0)
            {
                SynthesisMinusDmgText.text = "+" + synthesisMinus.ToString() + "%";
            }
            else if (synthesisMinus < 0)
            {
                SynthesisMinusDmgText.text = synthesisMinus.ToString() + "%";
            }
            else
            {
                SynthesisMinusDmgText.text = "-%";
            }
            //------------------------------------------
            //ギミックの表示.


            //輪の数値.
            int continueNum = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit;//Number of orb
            // continue_limit of 0 shows "不可", -1 shows "無制限", and any other value shows its
            // number, so 3 shows "3".
            switch (continueNum)
            {
                case 0:
                    ContinueLimitValueText.text = "不可";
                    break;

                case -1:
                    ContinueLimitValueText.text = "無制限";
                    break;

                default:
                    ContinueLimitValueText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit.ToString();
                    break;
            }


            // ボス欄初期化
            boss01TargetText.text = string.Empty;

            // オート許可チェック
            if (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].auto_disable == 1)
            {
                // オート許可無し
                PossibleAutoObj.SetActive(false);
                // Only auto_disable equal to 1 shows the not-allowed marker. Every other value,
                // including 0, shows the allowed marker. The two objects are always set to
                // opposite states.
                ImPossibleAutoObj.SetActive(true);
            }
            else
            {
                // オート許可有り
                PossibleAutoObj.SetActive(true);
                ImPossibleAutoObj.SetActive(false);
            }

            // 初回クリアボーナスMR経験値獲得量
            FirstClearBonusMRExpValueText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].first_clear_bonus.ToString();

            // 初回クリアフラグをチェックしてアイコンを表示する
            if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(questID.ToString()))
            {
                // The first-clear icon is shown only when the user's record for this quest exists
                // and its status is 1 or more. With no record, the icon keeps its prefab state.
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[questID.ToString()].status >= 1)
                {
                    FirstClearIconObj.SetActive(true);
                }
            }

            //ボスがいるかいないかのチェック
            if (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id != 0)
            {
                // When boss02_id is set, the two-target layout is used: its first slot shows boss01
                // and its second slot boss02.
                if (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id == 0)
                {
                    // Single-boss layout: only the boss01 column is active. Name text is appended
                    // to boss01TargetText, which was cleared just above, so repeated calls do not
                    // pile up names.
                    boss01TargetObj.SetActive(true);
                    boss02TargetObj.SetActive(false);
                    // ターゲットのNPC名表示
                    boss01TargetText.text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;

                    // The first own-element icon is set from use_element1 even when it is 0. The
                    // second is shown only when both use_element1 and use_element2 are positive.
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyTypeInfoElementIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1);

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0)
                    {
                        boss01EnemyTypeInfoElementIconTarget1[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyTypeInfoElementIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2);
                    }

                    // デバフ
                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                    {
                        // Each debuff slot is activated and loaded independently when its value is
                        // positive, so use_debuff2 can appear with no use_debuff1.
                        boss01EnemyTypeInfoDebuffIconTarget1[0].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyTypeInfoDebuffIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                    {
                        boss01EnemyTypeInfoDebuffIconTarget1[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyTypeInfoDebuffIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2);
                    }
                    // デバフここまで

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                    {
                        // Weakness icons follow the same independent rule. weak_element1 and
                        // weak_element2 each need a value above 0 to appear.
                        boss01EnemyWeekTypeElementInfoIconTarget1[0].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyWeekTypeElementInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                    {
                        boss01EnemyWeekTypeElementInfoIconTarget1[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyWeekTypeElementInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2);
                    }

                    // デバフ
                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                    {
                        // Weakness debuff slots are checked one by one. A positive weak_debuff1
                        // fills slot 0, and a positive weak_debuff2 fills slot 1.
                        boss01EnemyWeekTypeDebuffInfoIconTarget1[0].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyWeekTypeDebuffInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                    {
                        boss01EnemyWeekTypeDebuffInfoIconTarget1[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyWeekTypeDebuffInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2);
                    }
                }
                else
                {
                    // Two-boss layout: boss02TargetObj replaces boss01TargetObj. Both name texts
                    // and both face icons are switched on explicitly before they are filled.
                    boss01TargetObj.SetActive(false);
                    boss02TargetObj.SetActive(true);
                    boss02TargetText[0].gameObject.SetActive(true);
                    boss02BossIcon[0].gameObject.SetActive(true);
                    // ターゲットのNPC名表示
                    boss02TargetText[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;

                    //ボスの顔アイコン
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", boss02BossIcon[0]));

                    // Same element, debuff and weakness rules as the single-target block, written
                    // into the Target1 arrays of the two-target layout.
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyTypeInfoElementIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1);

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0)
                    {
                        boss02EnemyTypeInfoElementIconTarget1[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyTypeInfoElementIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2);
                    }

                    // デバフ
                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                    {
                        boss02EnemyTypeInfoDebuffIconTarget1[0].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyTypeInfoDebuffIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                    {
                        boss02EnemyTypeInfoDebuffIconTarget1[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyTypeInfoDebuffIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2);
                    }
                    // デバフここまで

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                    {
                        boss02EnemyWeekTypeElementInfoIconTarget1[0].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyWeekTypeElementInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                    {
                        boss02EnemyWeekTypeElementInfoIconTarget1[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyWeekTypeElementInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2);
                    }

                    // デバフ
                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                    {
                        boss02EnemyWeekTypeDebuffInfoIconTarget1[0].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyWeekTypeDebuffInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                    {
                        boss02EnemyWeekTypeDebuffInfoIconTarget1[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyWeekTypeDebuffInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2);
                    }

                    // Second slot of the two-target layout. Every value from here to the end of
                    // the branch is looked up through boss02_id instead of boss01_id.
                    boss02TargetText[1].gameObject.SetActive(true);
                    boss02BossIcon[1].gameObject.SetActive(true);
                    // ターゲットのNPC名表示
                    boss02TargetText[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].name;

                    //ボスの顔アイコン
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", boss02BossIcon[1]));

                    // The boss02 monster row drives the Target2 arrays with the same
                    // positive-value checks as the first target.
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyTypeInfoElementIconTarget2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1);

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2 > 0)
                    {
                        boss02EnemyTypeInfoElementIconTarget2[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyTypeInfoElementIconTarget2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2);
                    }

                    // デバフ
                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1 > 0)
                    {
                        boss02EnemyTypeInfoDebuffIconTarget2[0].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyTypeInfoDebuffIconTarget2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2 > 0)
                    {
                        boss02EnemyTypeInfoDebuffIconTarget2[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyTypeInfoDebuffIconTarget2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2);
                    }
                    // デバフここまで

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1 > 0)
                    {
                        boss02EnemyWeekTypeElementInfoIconTarget2[0].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyWeekTypeElementInfoIconTarget2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2 > 0)
                    {
                        boss02EnemyWeekTypeElementInfoIconTarget2[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyWeekTypeElementInfoIconTarget2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2);
                    }

                    // デバフ
                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1 > 0)
                    {
                        boss02EnemyWeekTypeDebuffInfoIconTarget2[0].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyWeekTypeDebuffInfoIconTarget2[0], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2 > 0)
                    {
                        boss02EnemyWeekTypeDebuffInfoIconTarget2[1].gameObject.SetActive(true);

                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyWeekTypeDebuffInfoIconTarget2[1], CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2);
                    }
                }
            }
            else
            {
                // With boss01_id equal to 0 there is no target. Both boss layouts are hidden and
                // the empty-target text is shown, whatever boss02_id holds.
                EmptyTargetTextObj.SetActive(true);
                boss01TargetObj.SetActive(false);
                boss02TargetObj.SetActive(false);
            }


            //Quest Drop Sample

            int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.MULTIQUEST);
            // GetRecommendDropItemID returns a pair: index 0 is passed to DownLoadRawImage as the
            // type and index 1 as the id. Slot 0 here, slots 1 and 2 below.
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[0], dropArray1[0], dropArray1[1], false);
            // Only drop types 3, 4 and 9 get a click handler. Type 3 opens the rune popup with the
            // drop id, type 4 opens the accessory popup with the drop id, and type 9 opens the
            // event item popup. Any other type disables the Button component.
            if (dropArray1[0] == 3 || dropArray1[0] == 4 || dropArray1[0] == 9)
            {
                // Clicks are ignored while two or more touches are down or Escape is held.
                // AddTo(this) ends the subscription when this panel is destroyed.
                DropItemImage[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    if (dropArray1[0] == 3)
                    {
                        Singleton<MypageMultiObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, (int)dropArray1[1]);
                    }
                    else if (dropArray1[0] == 4)
                    {
                        Singleton<MypageMultiObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, (int)dropArray1[1]);
                    }
                    else if (dropArray1[0] == 9)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                    }
                }).AddTo(this);
            }
            else
            {
                // Disabling the Button leaves the image visible but stops it reacting to clicks.
                DropItemImage[0].GetComponent<Button>().enabled = false;
            }


            // Second drop slot, built exactly like slot 0 but with index 1 of
            // GetRecommendDropItemID.
            int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.MULTIQUEST);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[1], dropArray2[0], dropArray2[1], false);
            if (dropArray2[0] == 3 || dropArray2[0] == 4 || dropArray2[0] == 9)
            {
                DropItemImage[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    if (dropArray2[0] == 3)
                    {
                        Singleton<MypageMultiObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, (int)dropArray2[1]);
                    }
                    else if (dropArray2[0] == 4)
                    {
                        Singleton<MypageMultiObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, (int)dropArray2[1]);
                    }
                    else if (dropArray2[0] == 9)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                    }
                }).AddTo(this);
            }
            else
            {
                DropItemImage[1].GetComponent<Button>().enabled = false;
            }


            // Third drop slot, index 2. DropItemImage needs at least three entries, each with a
            // Button component.
            int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.MULTIQUEST);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[2], dropArray3[0], dropArray3[1], false);
            if (dropArray3[0] == 3 || dropArray3[0] == 4 || dropArray3[0] == 9)
            {
                DropItemImage[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    if (dropArray3[0] == 3)
                    {
                        Singleton<MypageMultiObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, (int)dropArray3[1]);
                    }
                    else if (dropArray3[0] == 4)
                    {
                        Singleton<MypageMultiObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, (int)dropArray3[1]);
                    }
                    else if (dropArray3[0] == 9)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                    }
                }).AddTo(this);
            }
            else
            {
                DropItemImage[2].GetComponent<Button>().enabled = false;
            }

            // CheckRareDrop is asked per slot index with the same quest id and type as the drop
            // lookups, and only true turns the matching rare marker on.
            if (QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.MULTIQUEST))
            {
                DropRareIcon[0].SetActive(true);
            }

            if (QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.MULTIQUEST))
            {
                DropRareIcon[1].SetActive(true);
            }

            if (QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.MULTIQUEST))
            {
                DropRareIcon[2].SetActive(true);
            }

            // 推奨Lv
            RequiredLvText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv.ToString();

            // 制限時間
            LimitTimeText.text = (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].timelimit).GetDigitalTime();

            // 出現地点
            LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bg_id.ToString()].name;

            // The MR label shows the quest's multi_exp value.
            MRText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].multi_exp.ToString();

            // The wave label is the number of entries in the wave table for this quest id, so a
            // quest with three wave rows shows "3".
            waveText.text = CacheManager.MultiQuestWaveMasterData[questID.ToString()].Count.ToString();

            // required_lv becomes the starting rank limit for the room, unless a saved value
            // exists and overrides it below.
            limitRank = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv;
            roomSetting.limitRank = limitRank;

            // Prefixed with "×", so a mission_bonus_value of 5 shows "×5".
            MissionRewardValueText.text = "×" + CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_value.ToString();


            int missionClearCount = 0;

            // GetData returns one entry per mission, where 1 means cleared. A null list leaves
            // every check mark and the achievement marker in their prefab state.
            List<int> missionLsit = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(questID);
            if (missionLsit != null)
            {
                // The list index is used directly as the MissionCheck index. Cleared entries are
                // counted toward the all-clear test.
                for (int i = 0; i < missionLsit.Count; i++)
                {
                    //クリアしていたら
                    if (missionLsit[i] == 1)
                    {
                        MissionCheck[i].SetActive(true);

                        missionClearCount++;
                    }
                }

                //全部クリアしている場合
                if (missionClearCount >= 3)
                {
                    // Three cleared missions, or more if the list were longer, turn on the
                    // achievement marker.
                    AchievementObj.SetActive(true);
                }
            }

            // cnt advances once per mission row, placing each summary into the next
            // missionNameText slot in enumeration order.
            int cnt = 0;
            //mission情報.
            if (CacheManager.MultiQuestMissionMasterData.ContainsKey(questID.ToString()))
            {
                foreach (KeyValuePair<string, MultiQuestMissionDataModel> mqg in CacheManager.MultiQuestMissionMasterData[questID.ToString()])
                {
                    missionNameText[cnt].text = mqg.Value.summery;
                    cnt++;   
                }
            }
            else
            {
                // With no mission rows for this quest, the mission list is hidden and the
                // empty-mission object is shown.
                MissionInObj.SetActive(false);
                EmptyMissionObj.SetActive(true);
            }
        }
        else
        {
            // Event path. The first-clear bonus row is hidden for every event type, then the event
            // type selects the filler.
            FirstClearBonusMRExpObj.SetActive(false);

            switch (eventType)
            {
                // Raid quests are filled by SetRaidEvent. Their rank bounds come from
                // RaidQuestMasterData, indexed quest first and difficulty second.
                case GameDataManager.EventType.Raid:
                    SetRaidEvent(questID, difficultyID);
                    limitRank = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank;
                    roomSetting.limitRank = limitRank;
                    // maxLimit is the raid's required_maxrank and is passed on to
                    // ChangeRoomSetting; other event types keep the default of 999.
                    maxLimit = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank;
                    break;

                // Every non-Raid event type, including GuildRaid and unlisted values through
                // default, uses SetDefaultEvent and the event table's required_lv.
                case GameDataManager.EventType.Normal:
                case GameDataManager.EventType.CollectionChange:
                case GameDataManager.EventType.CollectionAchievement:
                case GameDataManager.EventType.Challenge:
                case GameDataManager.EventType.SmallRaid:
                default:
                    SetDefaultEvent(questID, difficultyID, eventType);
                    limitRank = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_lv;
                    roomSetting.limitRank = limitRank;
                    break;
            }
        }

        // A rank limit saved per login id under the key suffix "LimitRankDef" wins over the
        // quest's own limit. It is stored as a three-digit string such as "045", which ToInt32
        // reads back as 45.
        if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef"))
        {
            roomSetting.limitRank = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef").ToInt32();
        }

        // The room-settings UI is filled two frames later by this coroutine, which reads
        // PlayerPrefs and minLv again for the digit display.
        StartCoroutine(ChangeRoomSetting(limitRank, maxLimit));

        // MultiBtn slides in the room-settings page and registers a back event. When the back
        // button is pressed, the three digits, room name and passward are copied into roomSetting
        // and the page slides back.
        Singleton<MypageMultiButtonManager>.Instance.SetButton(this, MultiBtn, () =>
         {
             PageChangeAnim.SetBool("SkipPageFlag", true);
             Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
             {
                 Singleton<MypageMultiButtonManager>.Instance.isDown = true;
                 Singleton<BackButtonManager>.Instance.SetEneble(false);

                 string getValue = string.Empty;

                 // The rank limit is edited as three digits, ColNum[0] to ColNum[2]. Concatenating
                 // them gives a string such as "0","4","5" becoming "045".
                 for (int i = 0; i < 3; i++)
                 {
                     getValue += roomSettingController.ColNum[i].Value.ToString();
                 }
                 // Convert.ToInt32 drops the leading zero, so "045" becomes 45.
                 roomSetting.limitRank = Convert.ToInt32(getValue);

                 roomSetting.roomName = roomSettingController.roomNameInputField_Fix.text;
                 roomSetting.passward = roomSettingController.passwardInputField_Fix.text;

                 PageChangeAnim.SetBool("SkipPageFlag", false);

                 Singleton<BackButtonManager>.Instance.SetEneble(true);

                 Singleton<MypageMultiButtonManager>.Instance.isDown = false;
             }, () => { });
             // Reset right after registering the back event, so the lock on other buttons lasts
             // only while this handler runs.
             Singleton<MypageMultiButtonManager>.Instance.isDown = false;
         });

        // Solo play stores the quest selection in MypageData and prepares a closure that starts
        // SoloMultiBattle with the matching master row. MypageManager.MakePreparationQuest
        // receives the closure and decides when it runs.
        Singleton<MypageMultiButtonManager>.Instance.SetButton(this, SoloBtn, () =>
         {
             // ソロ設定をSingletonに保存.
             SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestId = QuestId;
             // Event quests are marked EVENTMULTIQUEST and others MULTIQUEST. OnJoinedLobby and
             // SoloMultiBattle branch on the same distinction.
             SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType = IsEvent ? GameDataManager.QuestType.EVENTMULTIQUEST : GameDataManager.QuestType.MULTIQUEST;
             SingletonMonoBehaviour<MypageData>.Instance.soloMultiEventType = eventType;
             // This panel's GameObject is recorded in MypageData while solo preparation is in
             // progress.
             SingletonMonoBehaviour<MypageData>.Instance.LobbyQuestDetail = gameObject;

             // Stays null for event types not listed in the switch below, such as GuildRaid, so
             // MakePreparationQuest then receives a null action.
             Action eventDataSet = null;

             if (SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType == GameDataManager.QuestType.MULTIQUEST)
             {
                 // Non-event solo: the event id is 0 and only the multi model is passed.
                 // SoloMultiBattle reads multi_model.name, timelimit and bg_id from it.
                 eventDataSet = () =>
                    SoloMultiAction(SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType, eventType, QuestId, 0, DifficultyID, CacheManager.MultiQuestMasterData[DifficultyID.ToString()][QuestId.ToString()], null, null);
             }
             else if (SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType == GameDataManager.QuestType.EVENTMULTIQUEST)
             {
                 switch (eventType)
                 {
                     case GameDataManager.EventType.Raid:

                         // Raid solo passes the raid row's event_id and the raid model, with the
                         // multi and event models left null.
                         eventDataSet = () =>
                        SoloMultiAction(
                        SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType, eventType, QuestId,
                         CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyID.ToString()].event_id, DifficultyID, null, null, CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyID.ToString()]);

                         break;
                     case GameDataManager.EventType.Normal:
                     case GameDataManager.EventType.CollectionChange:
                     case GameDataManager.EventType.CollectionAchievement:
                     case GameDataManager.EventType.Challenge:
                     case GameDataManager.EventType.SmallRaid:

                         // Other event types pass the event row's event_id and the event model.
                         // SoloMultiBattle later replaces q_id with this event id for these types.
                         eventDataSet = () =>
                        SoloMultiAction(SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType, eventType, QuestId,
                        CacheManager.EventMultiQuestMasterData[QuestId.ToString()][DifficultyID.ToString()].event_id, DifficultyID, null, CacheManager.EventMultiQuestMasterData[QuestId.ToString()][DifficultyID.ToString()], null);

                         break;

                     default:
                         break;
                 }
             }

             // The quest ids, type, event type and closure are handed over. The closure itself
             // touches CacheManager only when invoked, so a missing row fails then, not here.
             mypageManger.MakePreparationQuest(QuestId, DifficultyID, SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType, eventType, eventDataSet);
             Singleton<MypageMultiButtonManager>.Instance.isDown = false;
         });

        // Hosting a room first validates the name, then for event quests checks the event time
        // window, then asks MypageManager to run unit selection. The callback given to
        // SetUnitSelect stores the unit, saves the settings and calls Connect.
        Singleton<MypageMultiButtonManager>.Instance.SetButton(this, RoomCreateBtn, () =>
        {
            //------変更点
            roomSettingController.roomNameInputField_Fix.text = roomSettingController.roomNameInputField_Fix.text.Trim();
            // The name is trimmed first, so a name made only of spaces counts as empty. An empty
            // name turns the placeholder red and cancels the request with isDown reset.
            if (roomSettingController.roomNameInputField_Fix.text == string.Empty)
            {
                roomSettingController.roomNameInputField_Fix.placeholder.color = roomSettingController.roomNameInputField_Fix.text == string.Empty ? Color.red : DefColor;

                Singleton<MypageMultiButtonManager>.Instance.isDown = false;

                return;
            }

            // Non-event hosting goes straight to unit selection. Event hosting goes through the
            // time checks in the switch below.
            if (!isEvent)
            {
                // Runs once a unit id is chosen. It plays the transition sound, blocks the back
                // button, shows a loading window, saves the rank limit and room settings, then
                // calls Connect. Room creation continues in the Photon callbacks.
                Action<long> soloMultiActionMethod = id =>
                {
                    select_unit_id = id;

                    // The static IsRoomCreate flag is raised here. MakeFieldCreateRoom lowers it
                    // again when creating the room fails.
                    RoomSetingStatus.IsRoomCreate = true;
                    Singleton<MypageMultiObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
                    Singleton<BackButtonManager>.Instance.SetEneble(false);

                    Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                    var setLimitRank = string.Empty;

                    // Same three-digit concatenation as the MultiBtn back event. Digits 1, 2, 0
                    // give "120" and a limit of 120.
                    for (int j = 0; j < 3; j++)
                    {
                        setLimitRank += roomSettingController.ColNum[j].Value.ToString();

                    }
                    roomSetting.limitRank = Convert.ToInt32(setLimitRank);
                    // Saved back as a zero-padded three-digit string, so 7 is stored as "007",
                    // which Init and ChangeRoomSetting read on the next open.
                    PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef", string.Format("{0:D3}", roomSetting.limitRank));

                    roomSetting.roomName = roomSettingController.roomNameInputField_Fix.text;
                    roomSetting.passward = roomSettingController.passwardInputField_Fix.text;

                    // No room is created here; roomSetting and select_unit_id must be fully set
                    // before this call because OnJoinedLobby reads them.
                    PhotonSingleton<PhotonManager>.Instance.Connect();
                };
                // The MypageManager is told which quest, difficulty, quest type and event type the
                // unit selection belongs to before SetUnitSelect starts.
                SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQestID = QuestId;
                SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowDifficultyID = DifficultyID;
                SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQuestType = SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType;
                SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowEventType = eventType;
                // SetUnitSelect runs as a coroutine on this component, so destroying the panel
                // stops it.
                StartCoroutine(SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().SetUnitSelect(soloMultiActionMethod));
            }
            else
            {
                // Each event type checks its time window before offering unit selection. On
                // failure a popup is shown instead, and the unit callback is never built.
                switch (eventType)
                {
                    case GameDataManager.EventType.Raid:

                        // Raid hosting needs two checks. When CheckRaidEventTime fails, the
                        // event-ended popup appears; when it passes but CheckEventTime fails, the
                        // "no raid boss" popup appears. Either popup destroys the panel when
                        // closed.
                        if (!EventTimeManager.CheckRaidEventTime(QuestId, eventType))
                        {
                            MakeEventEndPopup(() =>
                            {
                                Destroy(gameObject);
                            });
                        }
                        else if (!EventTimeManager.CheckEventTime(QuestId, eventType))
                        {
                            MakeRaidEventEndPopup(() =>
                            {
                                Destroy(gameObject);
                            });
                        }
                        else
                        {
                            // Same unit callback as the non-event path. select_unit_id, the three
                            // rank digits, PlayerPrefs, name and passward are all written before
                            // Connect.
                            Action<long> soloMultiActionMethod = id =>
                            {
                                select_unit_id = id;

                                RoomSetingStatus.IsRoomCreate = true;
                                Singleton<MypageMultiObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);

                                Singleton<BackButtonManager>.Instance.SetEneble(false);

                                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                                var setLimitRank = string.Empty;

                                for (int j = 0; j < 3; j++)
                                {
                                    setLimitRank += roomSettingController.ColNum[j].Value.ToString();

                                }
                                roomSetting.limitRank = Convert.ToInt32(setLimitRank);
                                PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef", string.Format("{0:D3}", roomSetting.limitRank));

                                roomSetting.roomName = roomSettingController.roomNameInputField_Fix.text;
                                roomSetting.passward = roomSettingController.passwardInputField_Fix.text;

                                PhotonSingleton<PhotonManager>.Instance.Connect();
                            }; 

                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQestID = QuestId;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowDifficultyID = DifficultyID;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQuestType = SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowEventType = eventType;
                            StartCoroutine(SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().SetUnitSelect(soloMultiActionMethod));
                        }
                        break;
                    // SmallRaid repeats the Raid sequence exactly: the two time checks by QuestId,
                    // the same two popups, and the same unit callback.
                    case GameDataManager.EventType.SmallRaid:

                        if (!EventTimeManager.CheckRaidEventTime(QuestId, eventType))
                        {
                            MakeEventEndPopup(() =>
                            {
                                Destroy(gameObject);
                            });
                        }
                        else if (!EventTimeManager.CheckEventTime(QuestId, eventType))
                        {
                            MakeRaidEventEndPopup(() =>
                            {
                                Destroy(gameObject);
                            });
                        }
                        else
                        {
                            Action<long> soloMultiActionMethod = id =>
                            {
                                select_unit_id = id;

                                RoomSetingStatus.IsRoomCreate = true;
                                Singleton<MypageMultiObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);

                                Singleton<BackButtonManager>.Instance.SetEneble(false);

                                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                                var setLimitRank = string.Empty;

                                for (int j = 0; j < 3; j++)
                                {
                                    setLimitRank += roomSettingController.ColNum[j].Value.ToString();

                                }
                                roomSetting.limitRank = Convert.ToInt32(setLimitRank);
                                PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef", string.Format("{0:D3}", roomSetting.limitRank));

                                roomSetting.roomName = roomSettingController.roomNameInputField_Fix.text;
                                roomSetting.passward = roomSettingController.passwardInputField_Fix.text;
								
                                PhotonSingleton<PhotonManager>.Instance.Connect();
                            }; 

                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQestID = QuestId;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowDifficultyID = DifficultyID;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQuestType = SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowEventType = eventType;
                            StartCoroutine(SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().SetUnitSelect(soloMultiActionMethod));
                        }
                        break;

                    // GuildRaid checks both time windows with DifficultyID instead of QuestId.
                    // When either check fails, it uses LobbyManager's own event-end popup with a
                    // null action, leaving this panel open.
                    case GameDataManager.EventType.GuildRaid:

                        if (!EventTimeManager.CheckRaidEventTime(DifficultyID, eventType))
                        {
                            Singleton<LobbyManager>.Instance.InstanceEventEndPopup(null);
                        }
                        else if (!EventTimeManager.CheckEventTime(DifficultyID, eventType))
                        {
                            Singleton<LobbyManager>.Instance.InstanceEventEndPopup(null);
                        }
                        else
                        {
                            // The GuildRaid unit callback is the same as the others. InitPlayer
                            // later picks the dimension player hash for this event type.
                            Action<long> soloMultiActionMethod = id =>
                            {
                                select_unit_id = id;

                                RoomSetingStatus.IsRoomCreate = true;
                                Singleton<MypageMultiObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);

                                Singleton<BackButtonManager>.Instance.SetEneble(false);

                                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                                var setLimitRank = string.Empty;

                                for (int j = 0; j < 3; j++)
                                {
                                    setLimitRank += roomSettingController.ColNum[j].Value.ToString();

                                }
                                roomSetting.limitRank = Convert.ToInt32(setLimitRank);
                                PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef", string.Format("{0:D3}", roomSetting.limitRank));

                                roomSetting.roomName = roomSettingController.roomNameInputField_Fix.text;
                                roomSetting.passward = roomSettingController.passwardInputField_Fix.text;

                                PhotonSingleton<PhotonManager>.Instance.Connect();
                            };
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQestID = QuestId;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowDifficultyID = DifficultyID;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQuestType = SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowEventType = eventType;
                            StartCoroutine(SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().SetUnitSelect(soloMultiActionMethod));
                        }
                        break;

                    // Every other event type, including unlisted ones through default, checks only
                    // CheckEventTime by QuestId before unit selection.
                    case GameDataManager.EventType.Normal:
                    case GameDataManager.EventType.CollectionChange:
                    case GameDataManager.EventType.CollectionAchievement:
                    case GameDataManager.EventType.Challenge:
                    default:
                        if (!EventTimeManager.CheckEventTime(QuestId, eventType))
                        {
                            MakeEventEndPopup(() =>
                            {
                                Destroy(gameObject);
                            });
                        }
                        else
                        {
                            Action<long> soloMultiActionMethod = id =>
                            {
                                select_unit_id = id;

                                RoomSetingStatus.IsRoomCreate = true;
                                Singleton<MypageMultiObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);

                                Singleton<BackButtonManager>.Instance.SetEneble(false);

                                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                                var setLimitRank = string.Empty;

                                for (int j = 0; j < 3; j++)
                                {
                                    setLimitRank += roomSettingController.ColNum[j].Value.ToString();

                                }
                                roomSetting.limitRank = Convert.ToInt32(setLimitRank);
                                PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef", string.Format("{0:D3}", roomSetting.limitRank));

                                roomSetting.roomName = roomSettingController.roomNameInputField_Fix.text;
                                roomSetting.passward = roomSettingController.passwardInputField_Fix.text;

                                PhotonSingleton<PhotonManager>.Instance.Connect();
                            };
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQestID = QuestId;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowDifficultyID = DifficultyID;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowQuestType = SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType;
                            SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().nowEventType = eventType;
                            StartCoroutine(SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>().SetUnitSelect(soloMultiActionMethod));
                        }
                        break;
                }
            }

            // Runs right after the time checks or after StartCoroutine returns from the
            // coroutine's first step, before a unit is chosen.
            Singleton<MypageMultiButtonManager>.Instance.isDown = false;
        });

        // Back-button event for the detail panel itself: it briefly locks isDown and the back
        // button, unlocks both, then destroys the panel.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            Singleton<BackButtonManager>.Instance.SetEneble(true);

            Singleton<MypageMultiButtonManager>.Instance.isDown = false;

            Destroy(this.gameObject);
        }, () => { });

        // First() completes after one click and Repeat() resubscribes, so each click calls
        // CreateBBS once with the quest type derived from IsEvent and the stored event type.
        CallBBSBtn.OnClickAsObservable().First().Do(_ => CreateBBS(QuestId, IsEvent ? GameDataManager.QuestType.EVENTMULTIQUEST : GameDataManager.QuestType.MULTIQUEST, DifficultyID, EventType)).Repeat().Subscribe();
    }

    /// <summary>
    /// Fills the panel for every non-Raid event type from EventMultiQuestMasterData indexed
    /// [questID][difficultyID]. The gimmick, wave and mission tables, and the drop lookups, are
    /// keyed by difficultyID instead, with questID and eventType passed as extra drop arguments.
    /// </summary>
    private void SetDefaultEvent(int questID, int difficultyID, GameDataManager.EventType eventType)
    {

        // The achievement icon uses the event row's mission_bonus_type and mission_bonus_id, as
        // the non-event path does with its own table.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(AchievementIcon, CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].mission_bonus_type, CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].mission_bonus_id, false);

        // SmallRaid shares the raid type icon at index 2. The other event types show index 1.
        if (eventType == GameDataManager.EventType.SmallRaid)
        {
            QuestTypeIcon[0].SetActive(false);
            QuestTypeIcon[1].SetActive(false);
            QuestTypeIcon[2].SetActive(true);
        }
        else
        {
            QuestTypeIcon[0].SetActive(false);
            QuestTypeIcon[1].SetActive(true);
            QuestTypeIcon[2].SetActive(false);
        }


        // Event quests show the mission section and hide the raid section, the reverse of
        // SetRaidEvent.
        MissionObj.SetActive(true);
        RaidObj.SetActive(false);

        // Only SmallRaid shows the raid-point block, with the row's raid_point value.
        if (eventType == GameDataManager.EventType.SmallRaid)
        {
            GetRaidMiniEventObj.SetActive(true);
            GetRaidMiniEventPointText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].raid_point.ToString();
        }
        //ギミックがあるクエストのみ表示.

        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyID.ToString()))
        {
            // Gimmick rows are looked up by difficultyID here, and one icon is created per row
            // under the GimmickObj slots in order.
            int CreateIconCount = 0;

            //ギミックがあるクエストのみ表示.
            foreach (KeyValuePair<string, EventQuestGimmickDataModel> mqg in CacheManager.EventQuestGimmickMasterData[difficultyID.ToString()])
            {
                var gimmickIconObj = Instantiate(GimmickIconPre);
                gimmickIconObj.transform.SetParent(GimmickObj[CreateIconCount].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIconObj, Vector3.one);

                GimmickIconController gimmickIc = gimmickIconObj.GetComponent<GimmickIconController>();
                gimmickIc.GimmickLv = mqg.Value.gimmick_lv;
                gimmickIc.GimmickId = mqg.Value.gimmick_id;

                gimmickIc.Init();

                CreateIconCount++;
            }
        }

        // -1 hides the bonus element icon, as in the non-event path.
        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bonus_element_id1 != -1)
        {
            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[0], CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bonus_element_id1);
        }
        else
        {
            ElementBonusIcon[0].gameObject.SetActive(false);
        }

        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bonus_element_id2 != -1)
        {
            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[1], CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bonus_element_id2);
        }
        else
        {
            ElementBonusIcon[1].gameObject.SetActive(false);
        }


        string lightLvStr;

        // 0 shows "-"; otherwise the event row's required_light is printed.
        lightLvStr = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_light == 0
                ? "-" : CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_light.ToString();


        LightLvText.text = lightLvStr;

        // GetBuff is called on the event row's required_light with the event row itself. Index 0
        // and index 1 are then rounded with ToRoundDownF(1).
        float[] syntesisBuff = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_light.GetBuff(CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()]);

        float synthesisAdd = syntesisBuff[0].ToRoundDownF(1);
        float synthesisMinus = syntesisBuff[1].ToRoundDownF(1);

        // Positive gets a "+" prefix, negative keeps its own minus, and zero shows "-%". For
        // example 4.2 shows "+4.2%".
        if (synthesisAdd > 0)
        {
            SynthesisAddDmgText.text = "+" + synthesisAdd.ToString() + "%";
        }
        else if (synthesisAdd < 0)
        {
            SynthesisAddDmgText.text = synthesisAdd.ToString() + "%";
        }
        else
        {
            SynthesisAddDmgText.text = "-%";
        }


        if (synthesisMinus > 0)
        {
            SynthesisMinusDmgText.text = "+" + synthesisMinus.ToString() + "%";
        }
        else if (synthesisMinus < 0)
        {
            SynthesisMinusDmgText.text = synthesisMinus.ToString() + "%";
        }
        else
        {
            SynthesisMinusDmgText.text = "-%";
        }


        //輪の数値.
        int continueNum = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].continue_limit;//Number of orb
        // Same mapping as the non-event path: 0 shows "不可", -1 shows "無制限", and any other count is
        // printed as is.
        switch (continueNum)
        {
            case 0:
                ContinueLimitValueText.text = "不可";
                break;

            case -1:
                ContinueLimitValueText.text = "無制限";
                break;

            default:
                ContinueLimitValueText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].continue_limit.ToString();
                break;
        }

        // オート許可チェック
        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].auto_disable == 1)
        {
            // オート許可無し
            PossibleAutoObj.SetActive(false);
            // auto_disable of 1 shows the not-allowed marker. Any other value shows the allowed
            // marker.
            ImPossibleAutoObj.SetActive(true);
        }
        else
        {
            // オート許可有り
            PossibleAutoObj.SetActive(true);
            ImPossibleAutoObj.SetActive(false);
        }

        //STEP3. Drop Items


        int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType);
        // Drop lookups here pass difficultyID as the id argument, then questID and eventType. The
        // non-event path passes only the quest id.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[0], dropArray1[0], dropArray1[1], false);
        // As in Init, only drop types 3, 4 and 9 open a popup on click, and every other type
        // disables the slot's Button.
        if (dropArray1[0] == 3 || dropArray1[0] == 4 || dropArray1[0] == 9)
        {
            DropItemImage[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                if (dropArray1[0] == 3)
                {
                    Singleton<MypageMultiObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                }
                else if (dropArray1[0] == 4)
                {
                    Singleton<MypageMultiObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                }
                else if (dropArray1[0] == 9)
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                }

            }).AddTo(this);

        }
        else
        {
            // The slot image is still downloaded above; only the click is turned off.
            DropItemImage[0].GetComponent<Button>().enabled = false;
        }


        int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[1], dropArray2[0], dropArray2[1], false);
        if (dropArray2[0] == 3 || dropArray2[0] == 4 || dropArray2[0] == 9)
        {
            DropItemImage[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                if (dropArray2[0] == 3)
                {
                    Singleton<MypageMultiObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                }
                else if (dropArray2[0] == 4)
                {
                    Singleton<MypageMultiObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                }
                else if (dropArray2[0] == 9)
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                }

            }).AddTo(this);
        }
        else
        {
            DropItemImage[1].GetComponent<Button>().enabled = false;
        }


        int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[2], dropArray3[0], dropArray3[1], false);
        if (dropArray3[0] == 3 || dropArray3[0] == 4 || dropArray3[0] == 9)
        {
            DropItemImage[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                if (dropArray3[0] == 3)
                {
                    Singleton<MypageMultiObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                }
                else if (dropArray3[0] == 4)
                {
                    Singleton<MypageMultiObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                }
                else if (dropArray3[0] == 9)
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                }

            }).AddTo(this);
        }
        else
        {
            DropItemImage[2].GetComponent<Button>().enabled = false;
        }

        // Rare markers use the same argument order as the drop lookups and are only ever switched
        // on.
        if (QuestRecommendDropController.CheckRareDrop(0, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType))
        {
            DropRareIcon[0].SetActive(true);
        }

        if (QuestRecommendDropController.CheckRareDrop(1, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType))
        {
            DropRareIcon[1].SetActive(true);
        }

        if (QuestRecommendDropController.CheckRareDrop(2, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType))
        {
            DropRareIcon[2].SetActive(true);
        }

        //-------
        //表示する内容.
        MRText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].multi_exp.ToString();

        //クエストネーム
        questNameText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].name;

        //クエストのステミナ
        staminaText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].stamina.ToString();

        // ボス欄初期化
        boss01TargetText.text = string.Empty;


        //クエスト推奨ランク.
        RequiredLvText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_lv.ToString();

        //出現場所
        LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bg_id.ToString()].name;

        //クエストの制限時間.
        LimitTimeText.text = (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].time_limit).GetDigitalTime();

        // The mission reward value is prefixed with "×".
        MissionRewardValueText.text = "×" + CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].mission_bonus_value.ToString();

        //ボスの情報.
        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id != 0)
        {
            // The boss layout rule matches the non-event path: boss01_id of 0 means no target, and
            // a non-zero boss02_id switches to the two-target layout.
            if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id == 0)
            {
                boss01TargetObj.SetActive(true);
                boss02TargetObj.SetActive(false);
                // ターゲットのNPC名表示
                boss01TargetText.text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].base_id.ToString()].name;

                //ボスの顔アイコン
                StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", boss01BossIcon));

                // This single-boss path also loads the boss face into boss01BossIcon through a
                // LobbyAssetBundleController coroutine started just above.
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyTypeInfoElementIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element1);

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element2 > 0)
                {
                    boss01EnemyTypeInfoElementIconTarget1[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyTypeInfoElementIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element2);
                }

                // デバフ
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                {
                    boss01EnemyTypeInfoDebuffIconTarget1[0].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyTypeInfoDebuffIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff1);
                }

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                {
                    boss01EnemyTypeInfoDebuffIconTarget1[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyTypeInfoDebuffIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff2);
                }
                // デバフここまで

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                {
                    boss01EnemyWeekTypeElementInfoIconTarget1[0].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyWeekTypeElementInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element1);
                }

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                {
                    boss01EnemyWeekTypeElementInfoIconTarget1[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyWeekTypeElementInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element2);
                }

                // デバフ
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                {
                    boss01EnemyWeekTypeDebuffInfoIconTarget1[0].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyWeekTypeDebuffInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff1);
                }

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                {
                    boss01EnemyWeekTypeDebuffInfoIconTarget1[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyWeekTypeDebuffInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff2);
                }
            }
            else
            {
                // In this branch the names are appended with += to boss02TargetText, so whatever
                // text the prefab holds stays in front of the name.
                boss01TargetObj.SetActive(false);
                boss02TargetObj.SetActive(true);
                boss02TargetText[0].gameObject.SetActive(true);
                boss02BossIcon[0].gameObject.SetActive(true);
                // ターゲットのNPC名表示
                boss02TargetText[0].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].base_id.ToString()].name;

                //ボスの顔アイコン
                StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", boss02BossIcon[0]));

                // boss01's row fills the Target1 arrays of the two-target layout, with the same
                // positive-value checks as before.
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyTypeInfoElementIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element1);

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element2 > 0)
                {
                    boss02EnemyTypeInfoElementIconTarget1[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyTypeInfoElementIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element2);
                }

                // デバフ
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                {
                    boss02EnemyTypeInfoDebuffIconTarget1[0].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyTypeInfoDebuffIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff1);
                }

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                {
                    boss02EnemyTypeInfoDebuffIconTarget1[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyTypeInfoDebuffIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff2);
                }
                // デバフここまで

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                {
                    boss02EnemyWeekTypeElementInfoIconTarget1[0].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyWeekTypeElementInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element1);
                }

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                {
                    boss02EnemyWeekTypeElementInfoIconTarget1[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyWeekTypeElementInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element2);
                }

                // デバフ
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                {
                    boss02EnemyWeekTypeDebuffInfoIconTarget1[0].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyWeekTypeDebuffInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff1);
                }

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                {
                    boss02EnemyWeekTypeDebuffInfoIconTarget1[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyWeekTypeDebuffInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff2);
                }

                // boss02's name and face fill slot 1, and its row drives the Target2 arrays below.
                boss02TargetText[1].gameObject.SetActive(true);
                boss02BossIcon[1].gameObject.SetActive(true);
                // ターゲットのNPC名表示
                boss02TargetText[1].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].base_id.ToString()].name;

                //ボスの顔アイコン
                StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", boss02BossIcon[1]));

                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyTypeInfoElementIconTarget2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_element1);

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_element2 > 0)
                {
                    boss02EnemyTypeInfoElementIconTarget2[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyTypeInfoElementIconTarget2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_element2);
                }

                // デバフ
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_debuff1 > 0)
                {
                    boss02EnemyTypeInfoDebuffIconTarget2[0].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyTypeInfoDebuffIconTarget2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_debuff1);
                }

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_debuff2 > 0)
                {
                    boss02EnemyTypeInfoDebuffIconTarget2[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyTypeInfoDebuffIconTarget2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_debuff2);
                }
                // デバフここまで

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_element1 > 0)
                {
                    boss02EnemyWeekTypeElementInfoIconTarget2[0].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyWeekTypeElementInfoIconTarget2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_element1);
                }

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_element2 > 0)
                {
                    boss02EnemyWeekTypeElementInfoIconTarget2[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss02EnemyWeekTypeElementInfoIconTarget2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_element2);
                }

                // デバフ
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_debuff1 > 0)
                {
                    boss02EnemyWeekTypeDebuffInfoIconTarget2[0].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyWeekTypeDebuffInfoIconTarget2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_debuff1);
                }

                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_debuff2 > 0)
                {
                    boss02EnemyWeekTypeDebuffInfoIconTarget2[1].gameObject.SetActive(true);

                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss02EnemyWeekTypeDebuffInfoIconTarget2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_debuff2);
                }
            }
        }
        else
        {
            // No boss01_id means both boss layouts are hidden and the empty-target text is shown.
            EmptyTargetTextObj.SetActive(true);
            boss01TargetObj.SetActive(false);
            boss02TargetObj.SetActive(false);
        }

        // The wave count is the number of rows in the event wave table for difficultyID.
        waveText.text = CacheManager.EventQuestWaveMasterData[difficultyID.ToString()].Count.ToString();


        // Cleared missions are counted from the user's event mission list, keyed by difficultyID.
        // Three or more clears turn on the achievement marker.
        int missionClearCount = 0;
        //Mission情報.
        List<int> missionLsit = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(difficultyID);
        // A null list leaves the check marks untouched.
        if (missionLsit != null)
        {
            for (int i = 0; i < missionLsit.Count; i++)
            {
                //クリアしていたら
                if (missionLsit[i] == 1)
                {
                    // The list index is used as the MissionCheck index, so a fourth entry would
                    // need a fourth check object.
                    MissionCheck[i].SetActive(true);

                    missionClearCount++;
                }
            }

            //全部クリアしている場合
            if (missionClearCount >= 3)
            {
                AchievementObj.SetActive(true);
            }
        }

        int cnt = 0;
        // Mission summaries come from the event mission table for difficultyID. When no entry
        // exists, the mission section is swapped for the empty marker.
        if (CacheManager.EventQuestMissionMasterData.ContainsKey(difficultyID.ToString()))
        {
            foreach (KeyValuePair<string, EventQuestMissionDataModel> mqg in CacheManager.EventQuestMissionMasterData[difficultyID.ToString()])
            {
                // missionNameText has three slots, filled in enumeration order.
                missionNameText[cnt].text = mqg.Value.summery;
                cnt++;
            }
        }
        else
        {
            MissionInObj.SetActive(false);
            EmptyMissionObj.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the panel for Raid quests from RaidQuestMasterData indexed [questID][difficultyID].
    /// Raid quests replace the mission area with the raid HP display, points and a rank range. The
    /// light level is shown as empty, and element bonuses are always hidden.
    /// </summary>
    private void SetRaidEvent(int questID, int difficultyID)
    {
        // Raid uses type icon 2, shared with SmallRaid.
        QuestTypeIcon[0].SetActive(false);
        QuestTypeIcon[1].SetActive(false);
        QuestTypeIcon[2].SetActive(true);

        // The mission area is hidden and the raid area shown.
        MissionObj.SetActive(false);
        RaidObj.SetActive(true);

        // The empty-light object is shown and both bonus element icons are hidden unconditionally;
        // the raid row's light and element values are not read here.
        EmptyLightLvObj.SetActive(true);
        ElementBonusIcon[0].gameObject.SetActive(false);
        ElementBonusIcon[1].gameObject.SetActive(false);


        //輪の数値.
        int continueNum = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].continue_limit;//Number of orb
        // Same continue-limit mapping as the other paths: 0 shows "不可", -1 shows "無制限", and
        // anything else is printed.
        switch (continueNum)
        {
            case 0:
                ContinueLimitValueText.text = "不可";
                break;

            case -1:
                ContinueLimitValueText.text = "無制限";
                break;

            default:
                ContinueLimitValueText.text = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].continue_limit.ToString();
                break;
        }


        // オート許可チェック
        if (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].auto_disable == 1)
        {
            // オート許可無し
            PossibleAutoObj.SetActive(false);
            // Only auto_disable equal to 1 shows the not-allowed marker.
            ImPossibleAutoObj.SetActive(true);
        }
        else
        {
            // オート許可有り
            PossibleAutoObj.SetActive(true);
            ImPossibleAutoObj.SetActive(false);
        }

        // Raid drop lookups pass difficultyID, the EVENTMULTIQUEST type, questID and
        // EventType.Raid explicitly.
        int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[0], dropArray1[0], dropArray1[1], false);
        // Types 3, 4 and 9 get click popups; other types disable the Button.
        if (dropArray1[0] == 3 || dropArray1[0] == 4 || dropArray1[0] == 9)
        {
            DropItemImage[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                if (dropArray1[0] == 3)
                {
                    Singleton<MypageMultiObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                }
                else if (dropArray1[0] == 4)
                {
                    Singleton<MypageMultiObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                }
                else if (dropArray1[0] == 9)
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                }
            }).AddTo(this);
        }
        else
        {
            DropItemImage[0].GetComponent<Button>().enabled = false;
        }


        int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[1], dropArray2[0], dropArray2[1], false);
        if (dropArray2[0] == 3 || dropArray2[0] == 4 || dropArray2[0] == 9)
        {
            DropItemImage[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                if (dropArray2[0] == 3)
                {
                    Singleton<MypageMultiObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                }
                else if (dropArray2[0] == 4)
                {
                    Singleton<MypageMultiObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                }
                else if (dropArray2[0] == 9)
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                }
            }).AddTo(this);
        }
        else
        {
            DropItemImage[1].GetComponent<Button>().enabled = false;
        }


        int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[2], dropArray3[0], dropArray3[1], false);
        if (dropArray3[0] == 3 || dropArray3[0] == 4 || dropArray3[0] == 9)
        {
            DropItemImage[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                if (dropArray3[0] == 3)
                {
                    Singleton<MypageMultiObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                }
                else if (dropArray3[0] == 4)
                {
                    Singleton<MypageMultiObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                }
                else if (dropArray3[0] == 9)
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                }
            }).AddTo(this);
        }
        else
        {
            DropItemImage[2].GetComponent<Button>().enabled = false;
        }

        // Rare markers for the raid drops use the same arguments as the drop lookups above.
        if (QuestRecommendDropController.CheckRareDrop(0, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid))
        {
            DropRareIcon[0].SetActive(true);
        }

        if (QuestRecommendDropController.CheckRareDrop(1, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid))
        {
            DropRareIcon[1].SetActive(true);
        }

        if (QuestRecommendDropController.CheckRareDrop(2, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid))
        {
            DropRareIcon[2].SetActive(true);
        }


        //表示する内容.
        //クエストのMR経験値
        MRText.text = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].multi_exp.ToString();

        //クエストネーム
        questNameText.text = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].name;


        //クエストのステミナ
        staminaText.text = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].stamina.ToString();

        // ボス欄初期化
        boss01TargetText.text = string.Empty;


        //クエスト推奨ランク.
        var limitString = string.Empty;

        // The rank text depends on which bounds are set. Both 0 shows "0", only a max shows the
        // max, only a min shows the min, and both give a range.
        if (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank == 0)
        {
            limitString = "0";
        }
        else if (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank == 0)
        {
            limitString = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank.ToString();
        }
        else if (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank == 0)
        {
            limitString = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank.ToString();
        }
        else
        {
            // For example, minrank 10 and maxrank 50 give "10～50".
            limitString = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank.ToString() + "～"
            + CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank.ToString();
        }

        // Raid always uses the single-boss layout, whatever the row holds; a raidboss_id of 0
        // hides it again below.
        boss01TargetObj.SetActive(true);
        boss02TargetObj.SetActive(false);
        RequiredLvText.text = limitString;

        //出現場所
        LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].bg_id.ToString()].name;

        //クエストの制限時間.
        LimitTimeText.text = (Singleton<GameDataManager>.Instance.eventData.raidEventData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].event_id].time_limit).GetDigitalTime();


        //ボスの情報.
        if (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id != 0)
        {
            // ターゲットのNPC名表示
            boss01TargetText.text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].base_id.ToString()].name;

            //ボスの顔アイコン
            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].base_id.ToString()].id) + "_tex", boss01BossIcon));

            // The raid boss row follows the same rule as the other boss blocks. The first
            // own-element icon is set unconditionally and the rest only for positive values.
            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyTypeInfoElementIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_element1);

            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_element2 > 0)
            {
                boss01EnemyTypeInfoElementIconTarget1[1].gameObject.SetActive(true);

                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyTypeInfoElementIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_element2);
            }

            // デバフ
            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_debuff1 > 0)
            {
                boss01EnemyTypeInfoDebuffIconTarget1[0].gameObject.SetActive(true);

                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyTypeInfoDebuffIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_debuff1);
            }

            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_debuff2 > 0)
            {
                boss01EnemyTypeInfoDebuffIconTarget1[1].gameObject.SetActive(true);

                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyTypeInfoDebuffIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_debuff2);
            }
            // デバフここまで

            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_element1 > 0)
            {
                boss01EnemyWeekTypeElementInfoIconTarget1[0].gameObject.SetActive(true);

                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyWeekTypeElementInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_element1);
            }

            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_element2 > 0)
            {
                boss01EnemyWeekTypeElementInfoIconTarget1[1].gameObject.SetActive(true);

                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(boss01EnemyWeekTypeElementInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_element2);
            }

            // デバフ
            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_debuff1 > 0)
            {
                boss01EnemyWeekTypeDebuffInfoIconTarget1[0].gameObject.SetActive(true);

                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyWeekTypeDebuffInfoIconTarget1[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_debuff1);
            }

            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_debuff2 > 0)
            {
                boss01EnemyWeekTypeDebuffInfoIconTarget1[1].gameObject.SetActive(true);

                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(boss01EnemyWeekTypeDebuffInfoIconTarget1[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_debuff2);
            }
        }
        else
        {
            // With no raidboss_id, both boss layouts and the boss face are hidden and the
            // empty-target text is shown.
            EmptyTargetTextObj.SetActive(true);
            boss01TargetObj.SetActive(false);
            boss02TargetObj.SetActive(false);
        }
        // The user's point total is shown when the raid event data has an entry for questID;
        // otherwise "0".
        if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(questID.ToString()))
        {
            // "#,#" adds thousands separators and a trailing line break, so 12345 becomes "12,345"
            // followed by CR LF.
            HaveValuePointText.text = string.Format("{0:#,#}\r\n", Singleton<GameDataManager>.Instance.userRaidEventData.Data[questID.ToString()].point);
        }
        else
        {
            HaveValuePointText.text = "0";
        }

        //レイドボスのHPの処理.
        // 残存HP%の処理を追加
        long hpCount = 0;
        // Remaining HP is hp minus damage of part "1" in the raid instance, read only when a
        // "parts" key exists; otherwise hpCount stays 0. This lookup indexes raidEventData by
        // questID.
        if (Singleton<GameDataManager>.Instance.eventData.raidEventData[questID].raid_instance.KeyExists("parts"))
            hpCount = Singleton<GameDataManager>.Instance.eventData.raidEventData[questID].raid_instance["parts"]["1"]["hp"].ToInt64() -
                      Singleton<GameDataManager>.Instance.eventData.raidEventData[questID].raid_instance["parts"]["1"]["damage"].ToInt64();

        // HP is split into 100000-point bars: ind is the count of whole bars and hpCount the
        // remainder. For example 250000 gives ind 2 and remainder 50000.
        long ind = hpCount / 100000;
        hpCount = hpCount % 100000;
        // An exact multiple would show an empty bar, so one whole bar is moved back into the
        // slider. 200000 becomes ind 1 with a full bar of 100000; 0 stays 0 and 0.
        if (hpCount == 0 && ind != 0)
        {
            hpCount = 100000;
            ind--;
        }

        // The remainder as a fraction of one bar: 50000 gives 0.5 and 100000 gives 1.0.
        HpValue.value = (float)hpCount / (float)100000;
        // "#,0" always prints at least one digit, so 0 shows "0" and 1234 shows "1,234".
        GCCount.text = string.Format("{0:#,0}", ind);


        // Raid quests always show a wave count of 1.
        waveText.text = "1";


        // The mission reward value is cleared and the achievement icon hidden, since raids have no
        // mission rewards on this panel.
        MissionRewardValueText.text = string.Empty;

        AchievementIcon.gameObject.SetActive(false);
        //スペースを開けるため.
        for (int i = 0; i < 3; i++)
        {
            // All three mission labels are emptied to leave the space blank.
            missionNameText[i].text = string.Empty;       
        }
    }

    /// <summary>
    /// Copies roomSetting into the room-settings controls and subscribes their handlers: name
    /// trimming, the three rank digits with their up and down buttons, the rank switch and passward
    /// validation. minLv seeds the digits when no saved limit exists.
    /// </summary>
    private IEnumerator ChangeRoomSetting(int minLv, int maxLv)
    {
        // Yields two frames before touching roomSettingController, so these writes and
        // subscriptions happen after Init has returned.
        yield return 0;
        yield return 0;

        #region 名前
        // Name and passward fields start from roomSetting. The name is the "<UserName>の部屋" default
        // from Init, and the passward is empty unless changed earlier.
        roomSettingController.roomNameInputField_Fix.text = roomSetting.roomName;

        roomSettingController.passwardInputField_Fix.text = roomSetting.passward;

        // On end of editing, the name is trimmed and the placeholder colour restored to DefColor,
        // undoing the red set by an empty-name attempt.
        roomSettingController.roomNameInputField_Fix.onEndEdit.AsObservable().TakeUntilDestroy(this).Subscribe(_ =>
         {
             roomSettingController.roomNameInputField_Fix.text = roomSettingController.roomNameInputField_Fix.text.Trim();
             roomSettingController.roomNameInputField_Fix.placeholder.color = DefColor;



         }).AddTo(this);
        #endregion

        #region ランクリミット
        // The switch starts from roomSetting.limitRankSwitch, which is false for a new
        // RoomSetting.
        roomSettingController.LimitRankSwitch.isOn = roomSetting.limitRankSwitch;

        string getStr = string.Empty;

        // The saved "LimitRankDef" string is used as is. Without one, minLv is padded to three
        // digits, so 12 becomes "012".
        if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef"))
        {
            getStr = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef");
        }
        else
        {
            getStr = string.Format("{0:D3}", minLv);
        }

        // roomSetting.limitRank is overwritten with the parsed string, replacing the value Init
        // set.
        roomSetting.limitRank = Convert.ToInt32(getStr);

        // limitNum gets the numeric limit, and the digit loop below drives each ColNum from one
        // character of getStr.
        roomSettingController.limitNum.Value = roomSetting.limitRank;
        // Loops once per character, so a three-character string fills ColNum[0] to ColNum[2]. For
        // "045" these are 0, 4 and 5.
        for (int i = 0; i < getStr.ToString().Length; i++)
        {
            var getNumStr = getStr.ToString()[i];

            // SubscribeToText binds each ColNum to its text label before its value is set, so the
            // label shows the new digit immediately and follows every later change.
            roomSettingController.ColNum[i].SubscribeToText(roomSettingController.ColNumText[i]).AddTo(this);
            roomSettingController.ColNum[i].Value = getNumStr.ToInt32();
        }

        // Each up button adds one to its digit and wraps 9 back to 0, so 9 becomes 0.
        roomSettingController.ColNumUpBtn[0].OnClickAsObservable().Subscribe(_ =>
         {
             roomSettingController.ColNum[0].Value++;

             if (roomSettingController.ColNum[0].Value > 9)
             {
                 roomSettingController.ColNum[0].Value = 0;
             }

             // The limit is never allowed to read 000. If all three digits become 0, the last
             // digit is forced to 1. For example 900 with the first digit raised becomes 000, then
             // 001.
             if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0)
             {
                 roomSettingController.ColNum[2].Value = 1;
             }

         }).AddTo(this);

        roomSettingController.ColNumUpBtn[1].OnClickAsObservable().Subscribe(_ =>
         {
             roomSettingController.ColNum[1].Value++;

             if (roomSettingController.ColNum[1].Value > 9)
             {
                 roomSettingController.ColNum[1].Value = 0;
             }

             if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0)
             {
                 roomSettingController.ColNum[2].Value = 1;
             }
         }).AddTo(this);

        roomSettingController.ColNumUpBtn[2].OnClickAsObservable().Subscribe(_ =>
         {
             roomSettingController.ColNum[2].Value++;

             if (roomSettingController.ColNum[2].Value > 9)
             {
                 roomSettingController.ColNum[2].Value = 0;
             }

             if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0)
             {
                 roomSettingController.ColNum[2].Value = 1;
             }

         }).AddTo(this);

        // Each down button subtracts one from its digit and wraps 0 to 9. The same all-zero rule
        // then applies, so 001 with the last digit lowered stays at 001.
        roomSettingController.ColNumDownBtn[0].OnClickAsObservable().Subscribe(_ =>
         {
             roomSettingController.ColNum[0].Value--;

             if (roomSettingController.ColNum[0].Value < 0)
             {
                 roomSettingController.ColNum[0].Value = 9;
             }

             if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0)
             {
                 roomSettingController.ColNum[2].Value = 1;
             }

         }).AddTo(this);

        roomSettingController.ColNumDownBtn[1].OnClickAsObservable().Subscribe(_ =>
         {
             roomSettingController.ColNum[1].Value--;

             if (roomSettingController.ColNum[1].Value < 0)
             {
                 roomSettingController.ColNum[1].Value = 9;
             }

             if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0)
             {
                 roomSettingController.ColNum[2].Value = 1;
             }

         }).AddTo(this);

        roomSettingController.ColNumDownBtn[2].OnClickAsObservable().Subscribe(_ =>
         {
             roomSettingController.ColNum[2].Value--;

             if (roomSettingController.ColNum[2].Value < 0)
             {
                 roomSettingController.ColNum[2].Value = 9;
             }

             if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0)
             {
                 roomSettingController.ColNum[2].Value = 1;
             }

         }).AddTo(this);

        // Toggling the switch stores the new state in roomSetting and drives the "SwitchFlag"
        // animator bool.
        roomSettingController.LimitRankSwitch.OnValueChangedAsObservable().Subscribe(value =>
         {
             roomSetting.limitRankSwitch = value;

             roomSettingController.SwitchAnim.SetBool("SwitchFlag", value);
         }).AddTo(this);
        #endregion

        #region パスワード
        // The passward is validated when editing ends. An empty entry is cleared silently. Input
        // with fewer than four characters or a non-digit character gets one retry after
        // ConvertToHankaku; if it still fails, an error popup opens and the field is cleared.
        roomSettingController.passwardInputField_Fix.onEndEdit.AsObservable().TakeUntilDestroy(roomSettingController).Subscribe(pass =>
         {
             int num;

             bool isInt = true;

             // Each character is tested on its own with int.TryParse, so "12a4" fails at 'a' and
             // the loop stops there.
             for (int i = 0; i < pass.Length; i++)
             {
                 if (!int.TryParse(pass[i].ToString(), out num))
                 {
                     isInt = false;
                     break;
                 }
             }

             // The accepted form is at least four characters, all digits. Longer digit strings
             // such as "123456" also pass.
             if (pass.Length < 4 || !isInt)
             {
                 if (pass.Length < 1)
                 {
                     roomSettingController.passwardInputField_Fix.text = string.Empty;
                 }
                 else
                 {
                     // Runs only for non-empty input that failed the first test. The converted
                     // string is tested with the same length and digit rules.
                     string hankaku = pass.ConvertToHankaku();

                     isInt = true;

                     for (int i = 0; i < hankaku.Length; i++)
                     {
                         if (!int.TryParse(hankaku[i].ToString(), out num))
                         {
                             isInt = false;
                             break;
                         }
                     }

                     if (hankaku.Length < 4 || !isInt)
                     {
                         MakePasswardErrorPopup();

                         roomSettingController.passwardInputField_Fix.text = string.Empty;
                     }
                     else
                     {
                         // A converted string that passes replaces the field text, so the stored
                         // passward is the converted form.
                         roomSettingController.passwardInputField_Fix.text = hankaku.ToString();
                     }
                 }
             }
             else
             {
                 // Input that passes the first test is written back unchanged.
                 roomSettingController.passwardInputField_Fix.text = pass.ToString();

             }
         }).AddTo(this);
        #endregion
    }

    /// <summary>
    /// Shows a loading window and asks Photon to create the room in the default lobby. The result
    /// arrives through OnCreatedRoom or OnPhotonCreateRoomFailed.
    /// </summary>
    public void CreateRoom(string roomName, RoomOptions roomOptions)
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

        PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
    }

    /// <summary>
    /// Photon callback after this client created a room. It switches to the BattleLobby scene,
    /// records Mypage as the scene to return to, and destroys the panel.
    /// </summary>
    void OnCreatedRoom()
    {
        if (!IsInit)
        {
            return;
        }

        // Returns without acting when the battle join came from chat, leaving that flow to handle
        // the room.
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }
        // Stops the transition sound started in the unit-selection callback.
        Singleton<MypageMultiObject>.Instance.Playback.Stop();

        // Stops dispatching incoming Photon messages before the scene change.
        PhotonNetwork.isMessageQueueRunning = false;

        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        // Must be set before ChangeScene so that the lobby can return to the Mypage scene.
        Singleton<GameDataManager>.Instance.lobby_prev_scene_name = SCENE_NAME.Mypage;
        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
        // Destroy is deferred, so the loading window is still removed on the next line.
        Destroy(this.gameObject);

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }


    /// <summary>
    /// Photon callback when room creation fails. It stops the sound, clears the lock and loading
    /// window, shows the failure popup and re-enables the back button. The same IsInit and chat
    /// guards as OnCreatedRoom apply.
    /// </summary>
    void OnPhotonCreateRoomFailed()
    {
        if (!IsInit)
        {
            return;
        }

        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        // Playback was assigned in the unit-selection callback, which must have run for this stop
        // to have something to act on.
        Singleton<MypageMultiObject>.Instance.Playback.Stop();

        Singleton<MypageMultiButtonManager>.Instance.isDown = false;

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        // The failure popup also lowers RoomSetingStatus.IsRoomCreate.
        MakeFieldCreateRoom();


        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Builds the room-creation failure popup on the UI canvas and returns it. It closes either
    /// from its OK button or from the back-button event it registers, in both cases after the
    /// "PopupFlag" close animation.
    /// </summary>
    public GameObject MakeFieldCreateRoom()
    {
        // Clears the flag raised by the unit-selection callback, since no room exists now.
        RoomSetingStatus.IsRoomCreate = false;

        GameObject pop = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);

        // The popup is stretched over its parent: zero local position, unit scale and zero
        // sizeDelta.
        RectTransform tra = pop.GetComponent<RectTransform>();
        tra.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        tra.localPosition = Vector3.zero;
        tra.localScale = Vector3.one;
        tra.sizeDelta = Vector2.zero;
        PopupObjects ob = pop.GetComponent<PopupObjects>();
        ob.titleText.text = "確認";
        ob.detailText.text = "ルームを作成することができませんでした。\n通信状況の良い場所で再度作成してください。";
        // Clicks are ignored while isDown is true, and First() lets the button fire once. The
        // click locks input, then unlocks and destroys the popup once the close animation ends.
        ob.positiveBtn.OnClickAsObservable().Where(x => !Singleton<MypageMultiButtonManager>.Instance.isDown).
            First().Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                // Removes the most recently registered back-button event; if nothing was
                // registered after this popup, that is the popup's own event.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<MypageMultiButtonManager>.Instance.isDown = true;

                ob.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);

                    Singleton<MypageMultiButtonManager>.Instance.isDown = false;

                    Destroy(pop);
                });
            });

        // The back button closes the popup the same way as the OK button, with the OK_SMALL sound.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
       {
           Singleton<BackButtonManager>.Instance.SetEneble(false);

           Singleton<MypageMultiButtonManager>.Instance.isDown = true;



           ob.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
           {
               Singleton<BackButtonManager>.Instance.SetEneble(true);

               Singleton<MypageMultiButtonManager>.Instance.isDown = false;

               Destroy(pop);
           });




       }, SE_NAME.OK_SMALL);

        return pop;
    }

    // 部屋作成、検索における初期化処理
    public void InitPlayer(long id, GameDataManager.EventType eventType)
    {
        // Sets the Photon player name, then publishes the chosen unit as player custom properties
        // and removes the loading window. An id of 0 returns after setting only the name, leaving
        // the loading window open.
        PhotonNetwork.playerName = Singleton<UserDataController>.Instance.UserName;

        if (id == 0) return;

        // GuildRaid publishes the dimension player hash; every other event type publishes the
        // leader-unit hash. Both read userUnitData.Data[id], which must contain the unit.
        if (eventType == GameDataManager.EventType.GuildRaid)
        {
            PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetDimensionPlayerHash(Singleton<GameDataManager>.Instance.userUnitData.Data[id]));
        }
        else
        {
            PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetSelectLeaderUnitPlayerHash(Singleton<GameDataManager>.Instance.userUnitData.Data[id]));
        }
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// Photon callback on entering the lobby. It resumes message handling, publishes the chosen
    /// unit, reads the player's job, id and unit values back from customProperties, and creates a
    /// hidden, closed room for four players.
    /// </summary>
    void OnJoinedLobby() // when Logged
    {
        if (!IsInit)
        {
            return;
        }

        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }
        // Turns message handling back on; OnCreatedRoom turns it off again before changing scene.
        PhotonNetwork.isMessageQueueRunning = true;
        // Player-created objects stay in the room when their owner leaves, and clients do not
        // follow the master client's scene loads.
        PhotonNetwork.autoCleanUpPlayerObjects = false;
        PhotonNetwork.automaticallySyncScene = false;

        // Must run before the reads below, because they take job, id, leader, skin and awakening
        // from the custom properties InitPlayer sets.
        InitPlayer(select_unit_id, EventType);

        // The passward, rank limit and name come from roomSetting as saved by the unit-selection
        // callback.
        var roompassward = roomSetting.passward;
        var roomLimitRank = roomSetting.limitRank;
        var roomJob = Convert.ToInt32(PhotonNetwork.player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.JOB)]);
        var roomJobName = (PhotonNetwork.player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.JOB)]).ToString();
        var roomName = roomSetting.roomName;
        var userName = Singleton<UserDataController>.Instance.UserName;
        var userId = (PhotonNetwork.player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)]).ToString();
        var userIcon = Singleton<UserDataController>.Instance.IconId.ToString();
        // questType mirrors IsEvent the same way as the solo path: EVENTMULTIQUEST for events,
        // MULTIQUEST otherwise.
        var questType = IsEvent == false ? GameDataManager.QuestType.MULTIQUEST : GameDataManager.QuestType.EVENTMULTIQUEST;

        var leader = (int)lobbyStr.GetPlayerLeaderUnit(PhotonNetwork.player.customProperties);
        var skillNum = lobbyStr.GetPlayerUnitSkinID(PhotonNetwork.player.customProperties);
        var awakening = lobbyStr.GetPlayerUnitAwakening(PhotonNetwork.player.customProperties);

        // The room starts hidden from lobby listings and closed to joins, for up to four players.
        // Its properties carry the quest, difficulty, rank rules, host profile, event type and
        // fever-time count.
        RoomOptions roomOptions = new RoomOptions()
        {
            isVisible = false,
            isOpen = false,
            maxPlayers = 4,
            customRoomProperties = Singleton<MultiPropertyManager>.Instance.SetRoomHash(roompassward, QuestId, DifficultyID, roomLimitRank, roomSetting.limitRankSwitch, leader, roomJob, roomJobName, roomName, userName, questType, EventType, Singleton<GameDataManager>.Instance.userMultiFeverTimeNum,userId,userIcon,skillNum,awakening),
            customRoomPropertiesForLobby = Singleton<MultiPropertyManager>.Instance.SetRoomString()
        };

        // The room name joins the user id and the current Unix time as strings, so id 42 at time
        // 1000 gives "421000".
        var time = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();

        CreateRoom(Singleton<UserDataController>.Instance.Id.ToString() + time.ToString(), roomOptions);
    }

    /// <summary>
    /// BBSの部屋を作成するメソッド
    /// </summary>
    public void CreateBBS(int quest_id, GameDataManager.QuestType quest_type,int difficultyID, GameDataManager.EventType event_type)
    {
        Singleton<BBSInstance>.Instance.CreateBBSMain(quest_id, quest_type, difficultyID, event_type);
    }

    /// <summary>
    /// Shows the event-ended popup and runs action after it closes. The OK button and the back
    /// button both play the close animation, restore input, run action if it is not null, and
    /// destroy the popup.
    /// </summary>
    public void MakeEventEndPopup(Action action)
    {
        GameObject pop = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);

        RectTransform tra = pop.GetComponent<RectTransform>();
        tra.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        tra.localScale = Vector3.one;
        tra.localPosition = Vector3.zero;
        tra.sizeDelta = Vector2.zero;
        PopupObjects ob = pop.GetComponent<PopupObjects>();
        ob.titleText.text = "確認";

        ob.detailText.text = "イベントが終了しました。";

        // First() accepts one click, TakeUntilDestroy(this) drops the subscription if the panel
        // goes away, and AddTo(pop) drops it when the popup is destroyed.
        ob.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;

            // Removes the last back-button event, normally the one this popup registers below, so
            // the back button does not close it a second time.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            Singleton<BackButtonManager>.Instance.SetEneble(false);

            // action runs before Destroy(pop); the hosting callers pass Destroy(gameObject), which
            // also removes this panel.
            ob.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);

                Singleton<MypageMultiButtonManager>.Instance.isDown = false;

                if (action != null)
                {
                    action();
                }

                Destroy(pop);

            });
        }).AddTo(pop);

        // The back-button path mirrors the OK path but leaves the event list as is, using the
        // OK_SMALL sound.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);

            ob.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);

                Singleton<MypageMultiButtonManager>.Instance.isDown = false;

                if (action != null)
                {
                    action();
                }

                Destroy(pop);

            });

        }, SE_NAME.OK_SMALL);
    }

    /// <summary>
    /// Same structure as MakeEventEndPopup, with only the detail text changed. Raid and SmallRaid
    /// hosting use it when the raid window passes but the event window fails.
    /// </summary>
    public void MakeRaidEventEndPopup(Action action)
    {
        GameObject pop = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);

        RectTransform tra = pop.GetComponent<RectTransform>();
        tra.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        tra.localScale = Vector3.one;
        tra.localPosition = Vector3.zero;
        tra.sizeDelta = Vector2.zero;
        PopupObjects ob = pop.GetComponent<PopupObjects>();
        ob.titleText.text = "確認";

        ob.detailText.text = "現在レイドボスは出現しておりません。";

        ob.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;

            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            Singleton<BackButtonManager>.Instance.SetEneble(false);

            ob.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);

                Singleton<MypageMultiButtonManager>.Instance.isDown = false;

                if (action != null)
                {
                    action();
                }

                Destroy(pop);

            });
        }).AddTo(pop);

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);

            ob.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);

                Singleton<MypageMultiButtonManager>.Instance.isDown = false;

                if (action != null)
                {
                    action();
                }

                Destroy(pop);

            });

        }, SE_NAME.OK_SMALL);
    }

    /// <summary>
    /// Passward error popup with the same open and close handling as the event popups but no
    /// callback. It returns the popup object.
    /// </summary>
    public GameObject MakePasswardErrorPopup()
    {
        GameObject pop = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);

        RectTransform tra = pop.GetComponent<RectTransform>();
        tra.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        tra.localScale = Vector3.one;
        tra.localPosition = Vector3.zero;
        tra.sizeDelta = Vector2.zero;
        PopupObjects ob = pop.GetComponent<PopupObjects>();
        ob.titleText.text = "確認";

        ob.detailText.text = "４桁の数字を入力してください。";

        ob.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;

            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            Singleton<BackButtonManager>.Instance.SetEneble(false);

            ob.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);

                Singleton<MypageMultiButtonManager>.Instance.isDown = false;

                Destroy(pop);

            });
        }).AddTo(pop);

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);

            ob.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);

                Singleton<MypageMultiButtonManager>.Instance.isDown = false;

                Destroy(pop);

            });

        }, SE_NAME.OK_SMALL);

        return pop;
    }

    /// <summary>
    /// Starts SoloMultiBattle as a coroutine on this component, so destroying the panel stops it.
    /// </summary>
    private void SoloMultiAction(GameDataManager.QuestType quest_Type, GameDataManager.EventType event_Type, int qId, int eId, int dId, MultiQuestDataModel multi_model, EventMultiQuestDataModel event_model, RaidQuestDataModel raid_model) 
    {
        StartCoroutine(SoloMultiBattle(quest_Type, event_Type, qId, eId, dId, multi_model, event_model, raid_model));
    }

    /// <summary>
    /// Solo start of a multi quest. It builds the party from the current party data, posts it with
    /// "solo" set to one of the three host-start endpoints, and on success stores the quest data
    /// and switches to the Battle scene. Only the model matching quest_Type and event_Type is read;
    /// the others may be null.
    /// </summary>
    private IEnumerator SoloMultiBattle(GameDataManager.QuestType quest_Type, GameDataManager.EventType event_Type, int qId, int eId, int dId, MultiQuestDataModel multi_model, EventMultiQuestDataModel event_model, RaidQuestDataModel raid_model)
    {
        // All three arrays have one slot per party position, 0 to 3.
        long[] player = new long[4];

        int[] unitID = new int[4];
        long[] unitUniqueID = new long[4];

        // leaderIndex is 1-based, so leaderIndex 2 puts the user id in player[1] and the other
        // positions stay 0.
        player[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex - 1] = Singleton<UserDataController>.Instance.Id;

        // A unit id is read from userUnitData only for a non-zero party slot, so an empty slot
        // keeps unitID 0 while unitUniqueID still records the 0.
        if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id != 0)
        {
            unitID[0] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id].unit_id;
        }
        unitUniqueID[0] = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id;

        if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id != 0)
        {
            unitID[1] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id].unit_id;
        }
        unitUniqueID[1] = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id;

        if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id != 0)
        {
            unitID[2] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id].unit_id;
        }
        unitUniqueID[2] = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id;

        if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id != 0)
        {
            unitID[3] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id].unit_id;
        }
        unitUniqueID[3] = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id;


        // Query values are sent as strings. The endpoint and qid depend on the quest type; the
        // member list, leader, effects and solo flag are added for every type.
        Dictionary<string, string> QueryParams = new Dictionary<string, string>();
        string url = string.Empty;
        switch (quest_Type)
        {
            // Normal multi quests send qid equal to the quest id.
            case GameDataManager.QuestType.MULTIQUEST:
                {
                    url = startMultiHostUrl;
                    QueryParams.Add("qid", qId.ToString());
                    break;
                }
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                {
                    switch (event_Type)
                    {
                        // Raid sends the difficulty id as qid plus eid, using the raid endpoint.
                        case GameDataManager.EventType.Raid:
                            {
                                url = startRaidEventHostUrl;
                                QueryParams.Add("qid", dId.ToString());
                                QueryParams.Add("eid", eId.ToString());
                                break;
                            }
                        case GameDataManager.EventType.Normal:
                        case GameDataManager.EventType.CollectionChange:
                        case GameDataManager.EventType.CollectionAchievement:
                        case GameDataManager.EventType.Challenge:
                        case GameDataManager.EventType.SmallRaid:
                        // Every other event type sends the same qid and eid pair to the event
                        // endpoint.
                        default: //デフォルトは下記.
                            {
                                url = startEventHostUrl;
                                QueryParams.Add("qid", dId.ToString());
                                QueryParams.Add("eid", eId.ToString());
                                break;
                            }
                    }
                    break;
                }
        }

        // Every member slot, empty or not, is sent with its unit unique id (0 when empty) and the
        // current user's id.
        QueryParams.Add("members[0][id]", unitUniqueID[0].ToString());
        QueryParams.Add("members[0][user_id]", Singleton<UserDataController>.Instance.Id.ToString());

        QueryParams.Add("members[1][id]", unitUniqueID[1].ToString());
        QueryParams.Add("members[1][user_id]", Singleton<UserDataController>.Instance.Id.ToString());

        QueryParams.Add("members[2][id]", unitUniqueID[2].ToString());
        QueryParams.Add("members[2][user_id]", Singleton<UserDataController>.Instance.Id.ToString());

        QueryParams.Add("members[3][id]", unitUniqueID[3].ToString());
        QueryParams.Add("members[3][user_id]", Singleton<UserDataController>.Instance.Id.ToString());

        // pidx is the 0-based leader position, the same value used to index player above.
        QueryParams.Add("pidx", (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex - 1).ToString());

        // Assist item ids from QuestAssistItemController are sent as effect1 to effect3.
        QueryParams.Add("effect1", Singleton<QuestAssistItemController>.Instance.AutoBattleItemId.ToString());
        QueryParams.Add("effect2", Singleton<QuestAssistItemController>.Instance.DropItemItemId.ToString());
        QueryParams.Add("effect3", Singleton<QuestAssistItemController>.Instance.SoulDropItemId.ToString());

        // "solo" is always 1 here; the loading window stays up until the success branch removes
        // it.
        QueryParams.Add("solo", "1");
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        //通信
        yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer(url, QueryParams, true, (NetworkManager.NetworkResponse res) =>
        {
            // Only a null Error continues. With an error this callback does nothing further.
            if (res.Error == null)
            {
                int q_id = qId;
                int d_Id = dId;

                int quest_type = (int)quest_Type;

                string q_title = string.Empty;
                // Defaults used when no model value replaces them: 10 for time, 1 for background
                // and 0 for the jingle.
                int r_time = 10;
                int bg_id = 1;
                int jingle_id = 0;
                GameDataManager.EventType e_type = event_Type;

                if (quest_Type == GameDataManager.QuestType.MULTIQUEST)
                {
                    q_title = multi_model.name;
                    r_time = multi_model.timelimit;
                    bg_id = multi_model.bg_id;

                    // The jingle id is 0 when auto play is disabled (auto_disable 1) and 1
                    // otherwise. It is read again from the cache table, not from the passed model.
                    jingle_id = (CacheManager.MultiQuestMasterData[dId.ToString()][qId.ToString()].auto_disable == 1) ? 0 : 1;
                }
                else
                {
                    switch (event_Type)
                    {
                        case GameDataManager.EventType.Raid:
                            q_title = raid_model.name;
                            // Raid time comes from BattleConnectData.TimeLimit rather than from
                            // the raid row.
                            r_time = Singleton<BattleConnectData>.Instance.TimeLimit;
                            bg_id = raid_model.bg_id;

                            jingle_id = (CacheManager.RaidQuestMasterData[qId.ToString()][dId.ToString()].auto_disable == 1) ? 0 : 1;
                            
                            break;

                        case GameDataManager.EventType.Normal:
                        case GameDataManager.EventType.CollectionChange:
                        case GameDataManager.EventType.CollectionAchievement:
                        case GameDataManager.EventType.Challenge:
                        case GameDataManager.EventType.SmallRaid:
                        default:
                            // For non-Raid events the stored quest id becomes the event id, while
                            // d_Id keeps the difficulty id.
                            q_id = eId;
                            q_title = event_model.name;
                            r_time = event_model.time_limit;
                            bg_id = event_model.bg_id;

                            jingle_id = (CacheManager.EventMultiQuestMasterData[qId.ToString()][dId.ToString()].auto_disable == 1) ? 0 : 1;
                            
                            break;
                    }
                }

                // player2 marks the user in every slot that holds a unit and 0 elsewhere. For
                // units in slots 0 and 2 only, it is [id, 0, id, 0].
                long[] player2 = new long[4];

                for (int i = 0; i < player2.Length; i++)
                {
                    if (unitID[i] != 0)
                    {
                        player2[i] = Singleton<GameDataManager>.Instance.userData.Id;
                    }
                    else
                    {
                        player2[i] = 0;
                    }
                }

                // useItem[i] is 1 when userEffectData has an entry keyed "1", "2" or "3" for i
                // equal to 0, 1 or 2.
                int[] useItem = new int[3];
                for (int i = 0; i < 3; i++)
                {
                    if (Singleton<GameDataManager>.Instance.userEffectData.GetData((i + 1).ToString()) != null)
                    {
                        useItem[i] = 1;
                    }
                    else useItem[i] = 0;
                }

                // Stores the battle setup, including room id, shard index and the 1-based
                // leaderIndex, before the scene changes.
                Singleton<GameDataManager>.Instance.SetQuestData(
                    0, q_id, d_Id, quest_type, bg_id, q_title, player, unitID, unitUniqueID, 0, Singleton<BattleConnectData>.Instance.roomId,
                    Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex,
                    player2, r_time, e_type,
                    useItem, string.Empty, 0, Singleton<BattleConnectData>.Instance.Shard_Index, null, jingle_id);


                //ここまで.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                // The solo battle manager is started with true before ChangeScene switches to the
                // Battle scene.
                Singleton<Battle.ReturnSoloBattleManager>.Instance.StartBattle(true);
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Battle);
            }
        }, false));
    }

    /// <summary>
    /// Plain holder for the host's room choices, shared by Init, ChangeRoomSetting, the button
    /// callbacks and OnJoinedLobby.
    /// </summary>
    class RoomSetting
    {
        public string roomName = string.Empty;
        public string passward = string.Empty;
        /// <summary>
        /// Held as an int, while the UI holds it as three digits and PlayerPrefs as a zero-padded
        /// three-character string.
        /// </summary>
        public int limitRank = 0;
        public bool limitRankSwitch = false;
    }
}
