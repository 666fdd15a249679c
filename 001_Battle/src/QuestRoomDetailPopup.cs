/*
 * Fills a quest detail popup from cached master tables and the player's saved progress. Init calls
 * AllInit to hide the category badges and room frames. A switch on the quest type, and for event
 * quests on the event type, then fills the popup. Most branches show one badge and one frame and
 * write the name, stamina, waves, time, light level, bosses, gimmick icons, continue limit,
 * missions and up to three recommended drops. CheckReleaseQuest compares the player's multi rank
 * and cleared records with a quest's requirements to decide whether the unlock banner appears.
 * Clicks go through UniRx subscriptions that are disposed with this component, and trial tower
 * icons load in coroutines started by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using UniRx;

/// <summary>
/// Holds every widget the popup can show, wired in the Inspector. AllInit null-checks the objects
/// it resets, but Init dereferences the rest directly, so a missing reference throws as soon as a
/// branch touches it. Several fields are fixed-size arrays of three or two slots that Init indexes
/// by constant, so the prefab must supply at least that many entries.
/// </summary>
public class QuestRoomDetailPopup : MonoBehaviour
{
    #region UI要素
    /// <summary>
    /// Category badges. AllInit hides all eight, and each Init branch turns on at most one: Story
    /// or Free, BattleStep, Event, Multi, Raid or Dimension. Tower is only ever hidden, and the
    /// trial tower branch turns none of them on.
    /// </summary>
    [SerializeField]
    public GameObject Multi;
    [SerializeField]
    public GameObject Event;
    [SerializeField]
    public GameObject Raid;
    [SerializeField]
    public GameObject Story;
    [SerializeField]
    public GameObject Free;
    [SerializeField]
    public GameObject BattleStep;
    [SerializeField]
    public GameObject Tower;
    [SerializeField]
    public GameObject Dimension;

    /// <summary>
    /// Text labels filled by the branches. Not every branch writes every label. NeedMRText and
    /// GetMRExpText are set only by the multi, raid, small raid and default event branches.
    /// ReccomendText is set only by the quest, battle step, experience, guild raid, solo event and
    /// trial tower branches.
    /// </summary>
    [SerializeField]
    public Text QuestNameText;
    [SerializeField]
    public Text NeedMRText;
    [SerializeField]
    public Text GetMRExpText;
    [SerializeField]
    public Text WaveText;
    [SerializeField]
    public Text StaminaText;
    [SerializeField]
    public Text QuestTimeText;
    [SerializeField]
    public Text ReccomendText;

    /// <summary>
    /// Three mission markers. A branch turns marker i on when entry i of the saved mission list
    /// equals 1, so list position maps straight to marker position; flags [1,0,1] light markers 0
    /// and 2.
    /// </summary>
    [SerializeField]
    public GameObject[] MissionObjs = new GameObject[3];
    [SerializeField]
    public GameObject MissionObj;
    /// <summary>
    /// Shows the numeric continue limit. Branches hide it when the limit is 0 or -1 and show
    /// TimeImpossibleObj or TimeLimitLessObj in its place.
    /// </summary>
    [SerializeField]
    public Text LimitContinueText;

    /// <summary>
    /// Room frames. RaidObj is used only by the raid event, MultiObj by multi quests, small raids
    /// and the default event branch, and SoloObj by the quest, battle step, experience, guild raid
    /// and solo event branches.
    /// </summary>
    [SerializeField]
    public GameObject RaidObj;
    [SerializeField]
    public GameObject MultiObj;
    [SerializeField]
    public GameObject SoloObj;
    /// <summary>
    /// The raid boss bar and the count of further full gauges. Both are derived in the raid event
    /// branch from the remaining HP and RaidBossHealthPer1Gauge.
    /// </summary>
    [SerializeField]
    public Slider RaidHpValue;
    [SerializeField]
    public Text RaidGCCount;

    /// <summary>
    /// Unlock banner. It appears when CheckReleaseQuest returns false, or for guild raids when
    /// RequiredConditions returns text. The rank requirement goes in QuestLimitMRText and the
    /// prerequisite quest in QuestLimitNameText.
    /// </summary>
    [SerializeField]
    public GameObject QuestLimit;
    [SerializeField]
    public Text QuestLimitMRText;
    [SerializeField]
    public Text QuestLimitNameText;

    /// <summary>
    /// AllInit shows TargetObj and hides EmptyTargetObj. A branch shows EmptyTargetObj only when
    /// neither boss id is set. Target01Icon and Target01NameText hold the single-boss display.
    /// </summary>
    [SerializeField]
    public GameObject TargetObj;
    [SerializeField]
    public GameObject EmptyTargetObj;
    [SerializeField]
    public RawImage Target01Icon;
    [SerializeField]
    public Text Target01NameText;
    /// <summary>
    /// These stand in for LimitContinueText. TimeLimitLessObj is shown for a continue limit of -1
    /// and always for battle steps; TimeImpossibleObj is shown for a limit of 0.
    /// </summary>
    [SerializeField]
    public GameObject TimeLimitLessObj;
    [SerializeField]
    public GameObject TimeImpossibleObj;

    //２体目のボスが設定された場合、こっちを使う。
    [SerializeField]
    public GameObject[] TargetObjs = new GameObject[2];
    /// <summary>
    /// Used together with TargetObjs[1] when boss02_id is set: index 0 receives the first boss and
    /// index 1 the second.
    /// </summary>
    [SerializeField]
    public RawImage[] Target02Icons = new RawImage[2];
    [SerializeField]
    public Text[] Target02NameTexts = new Text[2];

    /// <summary>
    /// Popup prefabs opened from the drop slots wired in SetDropButtonEvent. The first-clear reward
    /// path in RewardIconLisner takes its prefabs from Guild.GuildObjects instead of these fields.
    /// </summary>
    [SerializeField]
    public GameObject RunePopup;
    [SerializeField]
    public GameObject AccePopup;
    [SerializeField]
    public GameObject EventItemPopup;

    /// <summary>
    /// Each trial tower advantage has an enabled icon and a placeholder object. The branch shows
    /// exactly one of each pair, depending on whether the advantage id is non-zero.
    /// </summary>
    [SerializeField]
    public RawImage EnableCharacteristicsJob;
    [SerializeField]
    public GameObject NonEnableCharacteristicsJob;
    [SerializeField]
    public Image EnableCharacteristicsElement;
    [SerializeField]
    public GameObject NonEnableCharacteristicsElement;
    [SerializeField]
    public RawImage EnableCharacteristicsState;
    [SerializeField]
    public GameObject NonEnableCharacteristicsState;

    /// <summary>
    /// First-clear reward icon and its count label, filled only in the trial tower branch.
    /// Depending on the reward type, the icon is loaded either by RewardIconCoroutine or directly
    /// through the icon loader.
    /// </summary>
    [SerializeField]
    public RawImage FirstClearRewardIcon;
    [SerializeField]
    public Text GetValueText;

    /// <summary>
    /// Tapping RewardDetailClick opens the reward detail through RewardIconLisner. The trial tower
    /// branch leaves the button enabled only for reward type codes 2, 3, 4, 7, 9, 10 and 12.
    /// </summary>
    [SerializeField]
    public Button RewardDetailClick;
    [SerializeField]
    public GameObject EmptyDropObj;
    /// <summary>
    /// Three recommended drop slots and their rare markers. Slot i is filled from
    /// GetRecommendDropItemID(i, ...). Its result is read as a type at index 0 and an id at index
    /// 1, both for the icon download and for SetDropButtonEvent.
    /// </summary>
    [SerializeField]
    public RawImage[] DropItems = new RawImage[3];
    [SerializeField]
    public GameObject[] DropRareIcons = new GameObject[3];
    /// <summary>
    /// Cloned once per gimmick entry, with each clone parented to the next GimmickObj slot in
    /// enumeration order. A quest's gimmick entries must not outnumber GimmickObj.Length, or the
    /// slot index runs past the array.
    /// </summary>
    [SerializeField]
    public GameObject GimmickIconPre;
    [SerializeField]
    public GameObject[] GimmickObj;

    [SerializeField]
    public Text LightLvText;

    /// <summary>
    /// Guild raid reward button and popup prefab. The guild raid branch shows the button and hides
    /// DropItemBase, so guild raids list rewards through this popup instead of the three drop
    /// slots.
    /// </summary>
    [SerializeField]
    public Button DimensionRewardBtn;
    [SerializeField]
    public GameObject DropItemBase;
    [SerializeField]
    public GameObject DimensionRewardPopup;

    /// <summary>
    /// HP held by one full gauge. Remaining raid HP is split into whole gauges and a remainder, so
    /// 250000 gives a count of 2 and a bar at 0.5.
    /// </summary>
    private long RaidBossHealthPer1Gauge = 100000;

    #endregion

    /// <summary>
    /// Mission flags from the most recent Init. Each branch that reads missions overwrites it, and
    /// it is only read within that same call.
    /// </summary>
    private List<int> list = new List<int>();

    /// <summary>
    /// Puts the popup into a neutral state before a branch fills it. It hides badges and room
    /// frames, shows the mission and boss panels and hides the no-boss placeholder. TargetObjs,
    /// MissionObjs, DropRareIcons, QuestLimit, the continue markers and the gimmick clones are not
    /// touched here, so they keep whatever an earlier call set.
    /// </summary>
    public void AllInit()

    {
        if (Multi != null)
        {
            Multi.SetActive(false);
        }
        if (Event != null)
        {
            Event.SetActive(false);
        }
        if (Raid != null)
        {
            Raid.SetActive(false);
        }
        if (Story != null)
        {
            Story.SetActive(false);
        }
        if (Free != null)
        {
            Free.SetActive(false);
        }
        if (BattleStep != null)
        {
            BattleStep.SetActive(false);
        }
        if (Tower != null)
        {
            Tower.SetActive(false);
        }
        if (Dimension != null)
        {
            Dimension.SetActive(false);
        }

        // Room frames are hidden as well; each branch turns on the one it uses.
        if (RaidObj != null)
        {
            RaidObj.SetActive(false);
        }
        if (MultiObj != null)
        {
            MultiObj.SetActive(false);
        }
        if (SoloObj != null)
        {
            SoloObj.SetActive(false);
        }

        // The battle step and raid branches hide MissionObj again right after this turns it on.
        if (MissionObj != null)
        {
            MissionObj.SetActive(true);
        }
        if (TargetObj != null)
        {
            TargetObj.SetActive(true);
        }
        if (EmptyTargetObj != null)
        {
            EmptyTargetObj.SetActive(false);
        }
    }

    /// <summary>
    /// Entry point. questType picks the branch, and for EVENTMULTIQUEST eventType picks a
    /// sub-branch. What nId and qId mean depends on the branch. Multi and guild raid tables are
    /// indexed [nId][qId], while raid and event quest tables are indexed [qId][nId]. The quest,
    /// battle step and experience branches read gQRData, so it must be non-null for them despite
    /// its default.
    /// </summary>
    public void Init(GameDataManager.QuestType questType, GameDataManager.EventType eventType, int nId, int qId, Guild.GuildQuestRoomData gQRData = null)
    {
        AllInit();

        switch (questType)
        {
            #region ストーリー
            //ストーリー
            case GameDataManager.QuestType.QUEST:
                // The story master is keyed by facility id, then story id. A type of 1 shows the
                // Story badge; any other value shows the Free badge.
                if (CacheManager.StoryMasterData[gQRData.facility_id.ToString()][gQRData.story_id.ToString()].type == 1)
                {
                    Story.SetActive(true);
                }
                else
                {
                    Free.SetActive(true);
                }
                SoloObj.SetActive(true);
                UserQuestData userQd = Singleton<GameDataManager>.Instance.userQuestData.GetData(qId.ToString(), gQRData.questDifficulty_id.ToString());
                // A difficulty id of 0 ends Init here. By then the badge and solo frame are shown,
                // but no text, bosses, drops or missions have been filled.
                if (gQRData.questDifficulty_id == 0)
                {
                    return;
                }
                // Zone data is indexed [difficulty][quest id]. questZd.id then keys the wave, drop
                // and mission lookups below.
                var questZd = CacheManager.ZoneMasterData[gQRData.questDifficulty_id.ToString()][qId.ToString()];

                // The quest name comes from a separate table indexed by story id and quest id, not
                // by difficulty.
                QuestNameText.text = CacheManager.QuestMasterData[gQRData.story_id.ToString()][qId.ToString()].name;

                // The wave label is the number of wave rows stored for this zone, so a zone with
                // three rows shows 3.
                WaveText.text = CacheManager.ZoneWaveMasterData[questZd.id.ToString()].Count.ToString();
                StaminaText.text = questZd.stamina.ToString();
                ReccomendText.text = questZd.Recom_lv.ToString();
                QuestTimeText.text = questZd.timelimit.GetDigitalTime();
                // A required light below 1, including 0 and negative values, shows a dash instead
                // of a number.
                if (questZd.required_light < 1)
                {
                    LightLvText.text = "-";
                }
                else
                {
                    LightLvText.text = questZd.required_light.ToString();
                }

                // Gimmick entries are optional. A quest without an entry in this table adds no
                // icons. Each entry gets its own clone under the next GimmickObj slot, starting at
                // slot 0.
                if (CacheManager.ZoneGimmickMasterData.ContainsKey(qId.ToString()))
                {
                    int oneCount = 0;
                    foreach (var gm in CacheManager.ZoneGimmickMasterData[qId.ToString()])
                    {
                        GameObject gimmickObj = Instantiate(GimmickIconPre);
                        gimmickObj.transform.SetParent(GimmickObj[oneCount].transform);
                        GameUIManager.Instance.InitRectTransform(gimmickObj, Vector3.one);
                        GimmickIconController gmIconCtrl = gimmickObj.GetComponent<GimmickIconController>();
                        // GimmickLv and GimmickId are assigned before ActiveGimmickIcon and Init
                        // run, so both calls already see this entry's values.
                        gmIconCtrl.GimmickLv = gm.Value.gimmick_lv;
                        gmIconCtrl.GimmickId = gm.Value.gimmick_id;
                        gmIconCtrl.ActiveGimmickIcon();
                        gmIconCtrl.Init();
                        oneCount++;
                    }
                }
                //2体設定の場合
                if (questZd.boss02_id != 0)
                {
                    // With a second boss, the single-boss layout TargetObjs[0] is swapped for the
                    // two-boss layout TargetObjs[1], and both names and icons go into the Target02
                    // arrays. Each boss id resolves through MonsterMasterData to a base id. That
                    // base row supplies the name and the icon path, built from mm, the base id
                    // through Complete(4), and _tex.
                    TargetObjs[0].SetActive(false);
                    TargetObjs[1].SetActive(true);
                    Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questZd.boss01_id.ToString()].base_id.ToString()].name;
                    Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questZd.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0]);
                    Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questZd.boss02_id.ToString()].base_id.ToString()].name;
                    Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questZd.boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1]);

                }
                else if (questZd.boss02_id == 0)
                {
                    //ボスが設定されていないケース
                    if (questZd.boss01_id == 0)
                    {
                        // Neither boss is set, so both layouts are hidden and the placeholder is
                        // shown.
                        TargetObjs[0].SetActive(false);
                        TargetObjs[1].SetActive(false);
                        EmptyTargetObj.SetActive(true);
                    }
                    //第一ボスのみ
                    else
                    {
                        // Only the first boss is set. TargetObjs visibility is left as it was, and
                        // the name and icon go into the single-boss widgets.
                        Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questZd.boss01_id.ToString()].base_id.ToString()].name;
                        Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questZd.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);
                    }
                }

                // Continue limits 0 and -1 hide the number and show a marker object. Any other
                // value is printed as is, so a limit of 3 shows "3".
                switch (questZd.continue_limit)
                {
                    case 0:
                        LimitContinueText.gameObject.SetActive(false);
                        TimeImpossibleObj.SetActive(true);
                        break;
                    case -1:
                        LimitContinueText.gameObject.SetActive(false);
                        TimeLimitLessObj.SetActive(true);
                        break;
                    default:
                        LimitContinueText.text = questZd.continue_limit.ToString();
                        break;
                }
                // Each slot makes its own call with slot index 0 to 2, the zone id and the quest
                // type. The returned pair drives the icon download and, through
                // SetDropButtonEvent, whether the slot reacts to taps.
                var recommendIds = QuestRecommendDropController.GetRecommendDropItemID(0, questZd.id, GameDataManager.QuestType.QUEST);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], recommendIds[0], recommendIds[1]);
                // Here SetActive takes the check result, so the rare marker is both shown and
                // hidden. The multi and event branches only ever turn it on.
                DropRareIcons[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, questZd.id, GameDataManager.QuestType.QUEST));
                SetDropButtonEvent(DropItems[0].GetComponent<Button>(), recommendIds);
                recommendIds = QuestRecommendDropController.GetRecommendDropItemID(1, questZd.id, GameDataManager.QuestType.QUEST);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], recommendIds[0], recommendIds[1]);
                DropRareIcons[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, questZd.id, GameDataManager.QuestType.QUEST));
                SetDropButtonEvent(DropItems[1].GetComponent<Button>(), recommendIds);
                recommendIds = QuestRecommendDropController.GetRecommendDropItemID(2, questZd.id, GameDataManager.QuestType.QUEST);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], recommendIds[0], recommendIds[1]);
                DropRareIcons[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, questZd.id, GameDataManager.QuestType.QUEST));
                SetDropButtonEvent(DropItems[2].GetComponent<Button>(), recommendIds);

                //達成率の処理
                list = Singleton<GameDataManager>.Instance.userZoneMissionData.GetData(questZd.id.ToString());
                if (list != null)
                {

                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == 1)
                        {
                            MissionObjs[i].SetActive(true);
                        }
                    }
                }
                //格納されていなかったら
                else
                {
                    for (int i = 0; i < MissionObjs.Length; i++)
                    {
                        MissionObjs[i].SetActive(false);
                    }
                }
                break;
            #endregion

            #region バトルステップ
            //バトルステップ
            case GameDataManager.QuestType.BATTLESTEP:
                // Battle steps have no mission panel, so MissionObj is hidden right after AllInit
                // showed it.
                BattleStep.SetActive(true);
                SoloObj.SetActive(true);
                MissionObj.SetActive(false);

                // As in the quest branch, difficulty 0 returns early with only the badge and solo
                // frame shown.
                if (gQRData.questDifficulty_id == 0)
                {
                    return;
                }
                // Battle step difficulty data is indexed [difficulty][qId]. This one row supplies
                // name, stamina, level, time, light and both boss ids.
                var bsDSM = CacheManager.BattleStepDifficultyMasterData[gQRData.questDifficulty_id.ToString()][qId.ToString()];
                QuestNameText.text = bsDSM.name;
                StaminaText.text = bsDSM.stamina.ToString();
                // The wave table is keyed by gQRData.quest_id rather than by qId.
                WaveText.text = CacheManager.BattleStepWaveMasterData[gQRData.quest_id.ToString()].Count.ToString();
                ReccomendText.text = bsDSM.Recom_lv.ToString();
                QuestTimeText.text = bsDSM.timelimit.GetDigitalTime();
                if (bsDSM.required_light < 1)
                {
                    LightLvText.text = "-";
                }
                else
                {
                    LightLvText.text = bsDSM.required_light.ToString();
                }

                // Battle step gimmicks come from their own table keyed by qId, laid out per entry
                // the same way as in the quest branch.
                if (CacheManager.BattleStepGimmickMasterData.ContainsKey(qId.ToString()))
                {
                    int oneCount = 0;
                    foreach (var gm in CacheManager.BattleStepGimmickMasterData[qId.ToString()])
                    {
                        GameObject gimmickObj = Instantiate(GimmickIconPre);
                        gimmickObj.transform.SetParent(GimmickObj[oneCount].transform);
                        GameUIManager.Instance.InitRectTransform(gimmickObj, Vector3.one);
                        GimmickIconController gmIconCtrl = gimmickObj.GetComponent<GimmickIconController>();
                        gmIconCtrl.GimmickLv = gm.Value.gimmick_lv;
                        gmIconCtrl.GimmickId = gm.Value.gimmick_id;
                        gmIconCtrl.ActiveGimmickIcon();
                        gmIconCtrl.Init();
                        oneCount++;
                    }
                }
                // Drops go through the battle step drop row for bsDSM.id. Its
                // battle_step_difficulty_id is the key passed to both the recommendation call and
                // the rare check.
                var bsDrop = CacheManager.BattleStepDropMasterData[bsDSM.id.ToString()];
                var bsRecommendIds = QuestRecommendDropController.GetRecommendDropItemID(0, bsDrop.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], bsRecommendIds[0], bsRecommendIds[1]);
                DropRareIcons[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, bsDrop.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP));
                SetDropButtonEvent(DropItems[0].GetComponent<Button>(), bsRecommendIds);
                bsRecommendIds = QuestRecommendDropController.GetRecommendDropItemID(1, bsDrop.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], bsRecommendIds[0], bsRecommendIds[1]);
                DropRareIcons[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, bsDrop.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP));
                SetDropButtonEvent(DropItems[1].GetComponent<Button>(), bsRecommendIds);
                bsRecommendIds = QuestRecommendDropController.GetRecommendDropItemID(2, bsDrop.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], bsRecommendIds[0], bsRecommendIds[1]);
                DropRareIcons[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, bsDrop.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP));
                SetDropButtonEvent(DropItems[2].GetComponent<Button>(), bsRecommendIds);

                // Battle steps do not read a continue limit. The count is always hidden and
                // TimeLimitLessObj shown, which is the same display a limit of -1 gives in other
                // branches.
                LimitContinueText.gameObject.SetActive(false);
                TimeImpossibleObj.SetActive(false);
                TimeLimitLessObj.SetActive(true);

                //2体設定の場合
                if (bsDSM.boss02_id != 0)
                {
                    // Two-boss layout for a battle step. Names are written before icons here,
                    // which gives the same result, since each call writes its own widget.
                    TargetObjs[0].SetActive(false);
                    TargetObjs[1].SetActive(true);
                    Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[bsDSM.boss01_id.ToString()].base_id.ToString()].name;
                    Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[bsDSM.boss02_id.ToString()].base_id.ToString()].name;
                    Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[bsDSM.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0]);
                    Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[bsDSM.boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1]);

                }
                else if (bsDSM.boss02_id == 0)
                {
                    //ボスが設定されていないケース
                    if (bsDSM.boss01_id == 0)
                    {
                        // No boss ids in the battle step row, so only the placeholder is visible.
                        TargetObjs[0].SetActive(false);
                        TargetObjs[1].SetActive(false);
                        EmptyTargetObj.SetActive(true);
                    }
                    //第一ボスのみ
                    else
                    {
                        // Single-boss battle step, written into the Target01 widgets.
                        Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[bsDSM.boss01_id.ToString()].base_id.ToString()].name;
                        Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[bsDSM.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);
                    }
                }
                break;
            #endregion
            #region 経験値
            //ソロ経験値クエスト
            case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                // Experience quests show the Event badge with the solo frame. They are keyed only
                // by gQRData.zone_id; nId and qId are not read in this branch.
                Event.SetActive(true);
                SoloObj.SetActive(true);

                int zone_id = gQRData.zone_id;
                var expzd = CacheManager.ExperienceZoneMasterData[zone_id.ToString()];
                var userExpQd = Singleton<GameDataManager>.Instance.userExperienceQuestDataController.GetData(zone_id);

                QuestNameText.text = expzd.name;
                ReccomendText.text = expzd.Recom_lv.ToString();
                StaminaText.text = expzd.stamina.ToString();
                WaveText.text = CacheManager.ExperienceZoneWaveMasterData[zone_id.ToString()].Count.ToString();
                QuestTimeText.text = expzd.timelimit.GetDigitalTime();
                // The light level is always a dash for experience quests, and this branch adds no
                // gimmick icons.
                LightLvText.text = "-";

                //2体設定の場合
                if (expzd.boss02_id != 0)
                {
                    // Two-boss layout, with both ids taken from the experience zone row.
                    TargetObjs[0].SetActive(false);
                    TargetObjs[1].SetActive(true);
                    Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[expzd.boss01_id.ToString()].base_id.ToString()].name;
                    Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[expzd.boss02_id.ToString()].base_id.ToString()].name;
                    Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[expzd.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0]);
                    Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[expzd.boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1]);
                }
                else if (expzd.boss02_id == 0)
                {
                    //ボスが設定されていないケース
                    if (expzd.boss01_id == 0)
                    {
                        // No boss ids on the experience zone row, so the placeholder is shown.
                        TargetObjs[0].SetActive(false);
                        TargetObjs[1].SetActive(false);
                        EmptyTargetObj.SetActive(true);
                    }
                    //第一ボスのみ
                    else
                    {
                        // Only the first boss from the experience zone row is shown.
                        Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[expzd.boss01_id.ToString()].base_id.ToString()].name;
                        Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[expzd.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);
                    }
                }

                // Same continue-limit display as the quest branch, read from the experience zone
                // row.
                switch (expzd.continue_limit)
                {
                    case 0:
                        LimitContinueText.gameObject.SetActive(false);
                        TimeImpossibleObj.SetActive(true);
                        break;
                    case -1:
                        LimitContinueText.gameObject.SetActive(false);
                        TimeLimitLessObj.SetActive(true);
                        break;
                    default:
                        LimitContinueText.text = expzd.continue_limit.ToString();
                        break;
                }
                // For this quest type the zone id is passed both as the id and as the trailing
                // argument of the recommendation and rare checks.
                var recommendIdss = QuestRecommendDropController.GetRecommendDropItemID(0, expzd.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expzd.id);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], recommendIdss[0], recommendIdss[1]);
                DropRareIcons[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, expzd.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expzd.id));
                SetDropButtonEvent(DropItems[0].GetComponent<Button>(), recommendIdss);
                recommendIdss = QuestRecommendDropController.GetRecommendDropItemID(1, expzd.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expzd.id);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], recommendIdss[0], recommendIdss[1]);
                DropRareIcons[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, expzd.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expzd.id));
                SetDropButtonEvent(DropItems[1].GetComponent<Button>(), recommendIdss);
                recommendIdss = QuestRecommendDropController.GetRecommendDropItemID(2, expzd.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expzd.id);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], recommendIdss[0], recommendIdss[1]);
                DropRareIcons[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, expzd.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, expzd.id));
                SetDropButtonEvent(DropItems[2].GetComponent<Button>(), recommendIdss);

                //進捗の処理
                list = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.GetData(expzd.id.ToString());
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == 1)
                        {
                            MissionObjs[i].SetActive(true);
                        }
                    }
                }
                //格納されていなかったら
                else
                {
                    for (int i = 0; i < MissionObjs.Length; i++)
                    {
                        MissionObjs[i].SetActive(false);
                    }
                }
                break;
            #endregion
            #region マルチID（1桁）
            //マルチ
            case GameDataManager.QuestType.MULTIQUEST:
                // Multi quests are indexed [nId][qId]. The unlock code below indexes the same
                // outer level with mrcate_id, so nId here is a category id of the kind mrcate_id
                // holds.
                Multi.SetActive(true);
                MultiObj.SetActive(true);

                // The banner is built only when CheckReleaseQuest reports the quest as locked. Its
                // content then depends on unlock_quest.
                if (!CheckReleaseQuest(questType, eventType, nId, qId))
                {
                    // unlock_quest 0 shows only the rank line, so required_lv 15 gives "MR15以上".
                    // QuestLimitNameText is not written in this case.
                    if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == 0)
                    {
                        QuestLimit.SetActive(true);
                        QuestLimitMRText.text = "MR" + CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
                    }
                    //MRランク
                    else if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == -1)
                    {
                        // unlock_quest -1 shows the rank line and empties the quest-name line.
                        QuestLimit.SetActive(true);
                        QuestLimitMRText.text = "MR" + CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
                        QuestLimitNameText.text = string.Empty;
                    }
                    //前回ストーリー
                    else
                    {
                        // Any other value names a prerequisite quest. Its name is looked up first
                        // in the quest's own category, then in the category one lower, such as
                        // mrcate_id 4 and then 3. If neither holds it, the name line is emptied.
                        QuestLimit.SetActive(true);
                        QuestLimitMRText.text = "MR" + CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
                        if (CacheManager.MultiQuestMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()].ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()))
                        {
                            QuestLimitNameText.text = CacheManager.MultiQuestMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()][CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()].name.ToString() + "をクリア";
                        }
                        else if (CacheManager.MultiQuestMasterData.ContainsKey((CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id - 1).ToString()) && CacheManager.MultiQuestMasterData[(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id - 1).ToString()].ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()))
                        {
                            QuestLimitNameText.text = CacheManager.MultiQuestMasterData[(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id - 1).ToString()][CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()].name.ToString() + "をクリア";
                        }
                        else
                        {
                            QuestLimitNameText.text = string.Empty;
                        }
                    }
                }

                QuestNameText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].name;

                // The required rank and the multi exp gained are shown as bare numbers, without
                // the MR prefix used in the banner.
                NeedMRText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString();
                GetMRExpText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].multi_exp.ToString();

                // Multi wave rows are keyed by qId alone, not by category.
                WaveText.text = CacheManager.MultiQuestWaveMasterData[qId.ToString()].Count.ToString();
                StaminaText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].stamina.ToString();

                QuestTimeText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].timelimit.GetDigitalTime().ToString();
                if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_light < 1)
                {
                    LightLvText.text = "-";
                }
                else
                {
                    LightLvText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_light.ToString();
                }

                // Multi gimmicks are keyed by qId and fill the GimmickObj slots in order.
                if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(qId.ToString()))
                {
                    int oneCount = 0;
                    foreach (var gm in CacheManager.MultiQuestGimmickMasterData[qId.ToString()])
                    {
                        GameObject gimmickObj = Instantiate(GimmickIconPre);
                        gimmickObj.transform.SetParent(GimmickObj[oneCount].transform);
                        GameUIManager.Instance.InitRectTransform(gimmickObj, Vector3.one);
                        GimmickIconController gmIconCtrl = gimmickObj.GetComponent<GimmickIconController>();
                        gmIconCtrl.GimmickLv = gm.Value.gimmick_lv;
                        gmIconCtrl.GimmickId = gm.Value.gimmick_id;
                        gmIconCtrl.ActiveGimmickIcon();
                        gmIconCtrl.Init();
                        oneCount++;
                    }
                }

                //2体設定の場合
                if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id != 0)
                {
                    // Multi boss ids come from the same [nId][qId] row that supplies the rest of
                    // this branch.
                    TargetObjs[0].SetActive(false);
                    TargetObjs[1].SetActive(true);
                    Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                    Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0]);
                    Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id.ToString()].base_id.ToString()].name;
                    Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1]);

                }
                else if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id == 0)
                {
                    //ボスが設定されていないケース
                    if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id == 0)
                    {
                        // No boss ids on the multi row, so only the placeholder shows.
                        TargetObjs[0].SetActive(false);
                        TargetObjs[1].SetActive(false);
                        EmptyTargetObj.SetActive(true);
                    }
                    //第一ボスのみ
                    else
                    {
                        // Only the first multi boss is shown, in the Target01 widgets.
                        Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].name;

                        Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);

                    }
                }

                // Continue limit from the multi row, with the same 0 and -1 handling as the other
                // branches.
                switch (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].continue_limit)
                {
                    case 0:
                        LimitContinueText.gameObject.SetActive(false);
                        TimeImpossibleObj.SetActive(true);
                        break;
                    case -1:
                        LimitContinueText.gameObject.SetActive(false);
                        TimeLimitLessObj.SetActive(true);
                        break;
                    default:
                        LimitContinueText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].continue_limit.ToString();
                        break;
                }

                // Multi missions are keyed by qId. A null list leaves the markers untouched,
                // unlike the quest and experience branches, which hide them all.
                list = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(qId);
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == 1)
                        {
                            MissionObjs[i].SetActive(true);
                        }
                    }
                }

                // Multi drop recommendations are keyed by qId alone. Rare markers are checked only
                // after all three slots are filled, and are only ever turned on.
                var mulRecomItems = QuestRecommendDropController.GetRecommendDropItemID(0, qId, GameDataManager.QuestType.MULTIQUEST);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], mulRecomItems[0], mulRecomItems[1]);
                SetDropButtonEvent(DropItems[0].GetComponent<Button>(), mulRecomItems);
                mulRecomItems = QuestRecommendDropController.GetRecommendDropItemID(1, qId, GameDataManager.QuestType.MULTIQUEST);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], mulRecomItems[0], mulRecomItems[1]);
                SetDropButtonEvent(DropItems[1].GetComponent<Button>(), mulRecomItems);
                mulRecomItems = QuestRecommendDropController.GetRecommendDropItemID(2, qId, GameDataManager.QuestType.MULTIQUEST);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], mulRecomItems[0], mulRecomItems[1]);
                SetDropButtonEvent(DropItems[2].GetComponent<Button>(), mulRecomItems);
                if (QuestRecommendDropController.CheckRareDrop(0, qId, GameDataManager.QuestType.MULTIQUEST))
                {
                    DropRareIcons[0].SetActive(true);
                }
                if (QuestRecommendDropController.CheckRareDrop(1, qId, GameDataManager.QuestType.MULTIQUEST))
                {
                    DropRareIcons[1].SetActive(true);
                }
                if (QuestRecommendDropController.CheckRareDrop(2, qId, GameDataManager.QuestType.MULTIQUEST))
                {
                    DropRareIcons[2].SetActive(true);
                }

                break;
            #endregion
            #region イベントID（2桁）
            //イベント
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                switch (eventType)
                {
                    #region イベント：レイド
                    // Raid rooms show the Raid badge with the raid frame and no mission panel. The
                    // raid table is indexed [qId][nId].
                    case GameDataManager.EventType.Raid:
                        Raid.SetActive(true);
                        RaidObj.SetActive(true);
                        MissionObj.SetActive(false);

                        // For a locked raid, the banner shows the allowed rank window. Min and max
                        // both 0 give "MR0"; only max 30 gives "MR30以下"; only min 10 gives
                        // "MR10以上"; min 10 and max 30 give "MR10～30".
                        if (!CheckReleaseQuest(questType, eventType, nId, qId))
                        {
                            QuestLimit.SetActive(true);
                            string reqRank = string.Empty;
                            if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank == 0)
                            {
                                reqRank = "0";
                            }
                            else if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank == 0)
                            {
                                reqRank = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank.ToString() + "以下";
                            }
                            else if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank == 0)
                            {

                                reqRank = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank.ToString() + "以上";
                            }
                            else
                            {
                                reqRank = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank.ToString();
                            }
                            QuestLimitMRText.text = "MR" + reqRank.ToString();
                            QuestLimitNameText.text = string.Empty;
                        }


                        QuestNameText.text = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].name;
                        // NeedMRText uses the same four cases without the 以上 and 以下 suffixes, so a
                        // lone minimum of 10 shows "10".
                        string reqRanks = string.Empty;
                        if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank == 0)
                        {
                            reqRanks = "0";
                        }
                        else if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank == 0)
                        {
                            reqRanks = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank.ToString();
                        }
                        else if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank == 0)
                        {
                            reqRanks = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank.ToString();
                        }
                        else
                        {
                            reqRanks = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank.ToString();
                        }
                        NeedMRText.text = reqRanks;

                        GetMRExpText.text = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].multi_exp.ToString();
                        // Raids always show one wave.
                        WaveText.text = "1";
                        StaminaText.text = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].stamina.ToString();
                        // The time limit comes from the live raid event data for the row's
                        // event_id. With no such event loaded, the label falls back to "0:00".
                        if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].event_id))
                        {
                            QuestTimeText.text = Singleton<GameDataManager>.Instance.eventData.raidEventData[CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].event_id].time_limit.GetDigitalTime();
                        }
                        else
                        {
                            QuestTimeText.text = "0:00";
                        }
                        // The light level is always a dash for raids.
                        LightLvText.text = "-";
                        // The raid boss always goes into the single-boss widgets, so the two-boss
                        // layout is never used in this branch.
                        Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].raidboss_id.ToString()].base_id.ToString()].name;
                        Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].raidboss_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);


                        // Continue limit from the raid row, with the same 0 and -1 handling.
                        switch (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].continue_limit)
                        {
                            case 0:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeImpossibleObj.SetActive(true);
                                break;
                            case -1:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeLimitLessObj.SetActive(true);
                                break;
                            default:
                                LimitContinueText.text = CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].continue_limit.ToString();
                                break;
                        }

                        // Raid drop lookups pass nId as the second argument and qId with the event
                        // type as the trailing arguments.
                        var ids = QuestRecommendDropController.GetRecommendDropItemID(0, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], ids[0], ids[1]);
                        SetDropButtonEvent(DropItems[0].GetComponent<Button>(), ids);
                        ids = QuestRecommendDropController.GetRecommendDropItemID(1, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], ids[0], ids[1]);
                        SetDropButtonEvent(DropItems[1].GetComponent<Button>(), ids);
                        ids = QuestRecommendDropController.GetRecommendDropItemID(2, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], ids[0], ids[1]);
                        SetDropButtonEvent(DropItems[2].GetComponent<Button>(), ids);
                        if (QuestRecommendDropController.CheckRareDrop(0, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[0].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(1, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[1].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(2, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[2].SetActive(true);
                        }
                        //レイドイベントであれば下記の処理を行う。
                        long hp = 0;
                        // The instance lookup is keyed by qId here, but the time limit above is
                        // keyed by the quest's event_id. When the event is absent or its instance
                        // has no parts, HP falls back to 0, which shows an empty bar and a count of 0.
                        if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(qId) && Singleton<GameDataManager>.Instance.eventData.raidEventData[qId].raid_instance.KeyExists("parts"))
                        {
                            // Remaining HP is the hp field minus the damage field of part "1" in
                            // the raid instance, both read as 64-bit integers.
                            hp = Singleton<GameDataManager>.Instance.eventData.raidEventData[qId].raid_instance["parts"]["1"]["hp"].ToInt64() - Singleton<GameDataManager>.Instance.eventData.raidEventData[qId].raid_instance["parts"]["1"]["damage"].ToInt64();
                        }
                        else
                        {
                            hp = 0;
                        }
                        // This splits the remaining HP into whole gauges and a partial bar. 250000
                        // gives 2 gauges and a remainder of 50000, shown as a bar at 0.5.
                        long raidCouts = hp / RaidBossHealthPer1Gauge;
                        hp = hp % RaidBossHealthPer1Gauge;
                        // Without this step an exact multiple would show an empty bar. 300000
                        // gives 3 and a remainder of 0, which this turns into a full bar and a
                        // count of 2. With 0 HP the count stays 0 and the bar stays empty.
                        if (hp == 0 && raidCouts != 0)
                        {
                            hp = RaidBossHealthPer1Gauge;
                            raidCouts -= 1;
                        }
                        RaidHpValue.value = (float)hp / (float)RaidBossHealthPer1Gauge;
                        // The #,0 format prints at least one digit with group separators, so 1234
                        // shows as 1,234 under a culture that groups with commas.
                        RaidGCCount.text = string.Format("{0:#,0}", raidCouts);
                        break;
                    #endregion
                    #region イベント：スモールレイド
                    // Small raids reuse the Raid badge with the multi frame, and they read the
                    // event quest table [qId][nId] rather than the raid table. No HP gauge is
                    // filled.
                    case GameDataManager.EventType.SmallRaid:
                        Raid.SetActive(true);
                        MultiObj.SetActive(true);

                        // The banner depends on unlock_quest_id. 0 shows only the rank line, and
                        // -1 shows nothing, leaving QuestLimit hidden. Any other value also names
                        // the prerequisite, found in the event quest table under the row's
                        // event_id. That lookup puts event_id at the outer level, so qId plays
                        // that role in these tables.
                        if (!CheckReleaseQuest(questType, eventType, nId, qId))
                        {
                            if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id == 0)
                            {
                                QuestLimit.SetActive(true);
                                QuestLimitMRText.text = "MR" + CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv.ToString( ) + "以上";
                            }
                            //MRランク
                            else if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id == -1)
                            {
                            }
                            //前回ストーリー
                            else
                            {
                                QuestLimit.SetActive(true);
                                QuestLimitMRText.text = "MR" + CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv.ToString() + "以上";
                                QuestLimitNameText.text = CacheManager.EventMultiQuestMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].event_id.ToString()][CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id.ToString()].name.ToString() + "をクリア";
                            }
                        }

                        // Required level and multi exp are shown as bare numbers, as in the multi
                        // branch.
                        QuestNameText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].name;
                        NeedMRText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv.ToString();
                        GetMRExpText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].multi_exp.ToString();
                        // Event wave rows are keyed by nId alone.
                        WaveText.text = CacheManager.EventQuestWaveMasterData[nId.ToString()].Count.ToString();
                        StaminaText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].stamina.ToString();

                        QuestTimeText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].time_limit.GetDigitalTime().ToString();
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_light < 1)
                        {
                            LightLvText.text = "-";
                        }
                        else
                        {
                            LightLvText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_light.ToString();
                        }

                        // Event gimmicks are keyed by nId and fill the GimmickObj slots in order.
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(nId.ToString()))
                        {
                            int oneCount = 0;
                            foreach (var gm in CacheManager.EventQuestGimmickMasterData[nId.ToString()])
                            {
                                GameObject gimmickObj = Instantiate(GimmickIconPre);
                                gimmickObj.transform.SetParent(GimmickObj[oneCount].transform);
                                GameUIManager.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                GimmickIconController gmIconCtrl = gimmickObj.GetComponent<GimmickIconController>();
                                gmIconCtrl.GimmickLv = gm.Value.gimmick_lv;
                                gmIconCtrl.GimmickId = gm.Value.gimmick_id;
                                gmIconCtrl.ActiveGimmickIcon();
                                gmIconCtrl.Init();
                                oneCount++;
                            }
                        }

                        //2体設定の場合
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id != 0)
                        {
                            // Two-boss layout from the event quest row [qId][nId].
                            TargetObjs[0].SetActive(false);
                            TargetObjs[1].SetActive(true);
                            Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                            Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0]);
                            Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id.ToString()].base_id.ToString()].name;
                            Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1]);

                        }
                        else if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id == 0)
                        {
                            //ボスが設定されていないケース
                            if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id == 0)
                            {
                                // No boss ids on the event row, so the placeholder is shown.
                                TargetObjs[0].SetActive(false);
                                TargetObjs[1].SetActive(false);
                                EmptyTargetObj.SetActive(true);
                            }
                            //第一ボスのみ
                            else
                            {
                                // Only the first event boss is shown.
                                Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                                Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);
                            }
                        }

                        // Continue limit from the event row.
                        switch (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].continue_limit)
                        {
                            case 0:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeImpossibleObj.SetActive(true);
                                break;
                            case -1:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeLimitLessObj.SetActive(true);
                                break;
                            default:
                                LimitContinueText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].continue_limit.ToString();
                                break;
                        }

                        // Event missions are keyed by nId. A null list leaves the markers as they
                        // were.
                        list = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(nId);
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionObjs[i].SetActive(true);
                                }
                            }
                        }

                        // Separate variables per slot; the call arguments match the raid branch,
                        // with nId second and qId plus the event type trailing.
                        var ids1 = QuestRecommendDropController.GetRecommendDropItemID(0, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], ids1[0], ids1[1]);
                        SetDropButtonEvent(DropItems[0].GetComponent<Button>(), ids1);
                        var ids2 = QuestRecommendDropController.GetRecommendDropItemID(1, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], ids2[0], ids2[1]);
                        SetDropButtonEvent(DropItems[1].GetComponent<Button>(), ids2);
                        var ids3 = QuestRecommendDropController.GetRecommendDropItemID(2, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], ids3[0], ids3[1]);
                        SetDropButtonEvent(DropItems[2].GetComponent<Button>(), ids3);
                        // As in the multi branch, rare markers are only turned on, never off.
                        if (QuestRecommendDropController.CheckRareDrop(0, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[0].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(1, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[1].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(2, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[2].SetActive(true);
                        }
                        break;
                    #endregion
                    #region イベント：ギルドレイド
                    // Guild raids show the Dimension badge with the solo frame. The reward button
                    // replaces the drop row, which is hidden through DropItemBase. The dimension
                    // table is indexed [nId][qId].
                    case GameDataManager.EventType.GuildRaid:
                        Dimension.SetActive(true);
                        MultiObj.SetActive(false);
                        SoloObj.SetActive(true);
                        DimensionRewardBtn.gameObject.SetActive(true);
                        DropItemBase.SetActive(false);
                        var dMData = CacheManager.DimensionQuestMasterData[nId.ToString()][qId.ToString()];
                        QuestNameText.text = dMData.name;
                        // The recommended level here comes from required_lv, not from a separate
                        // recommendation field.
                        ReccomendText.text = dMData.required_lv.ToString();
                        // Guild raid wave rows are keyed by qId.
                        WaveText.text = CacheManager.DimensionWaveMasterData[qId.ToString()].Count.ToString();
                        StaminaText.text = dMData.stamina.ToString();
                        QuestTimeText.text = dMData.time_limit.GetDigitalTime().ToString();
                        if (dMData.required_light < 1)
                        {
                            LightLvText.text = "-";
                        }
                        else
                        {
                            LightLvText.text = dMData.required_light.ToString();
                        }

                        //報酬ボタン
                        DimensionRewardBtn.OnClickAsObservable()
                            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                            .Subscribe(a =>
                                {
                                    // Each click clones the reward popup, puts it under the canvas
                                    // and passes the dMData row captured when Init ran. The Where
                                    // filter drops clicks while two or more touches are down or
                                    // Escape is held. AddTo(this) disposes the subscription when
                                    // this component is destroyed.
                                    GameObject gDPopup = Instantiate(DimensionRewardPopup);
                                    gDPopup.transform.SetParent(GameUIManager.Instance.Canvas.transform);
                                    GameUIManager.Instance.InitRectTransform(gDPopup, Vector3.one);
                                    gDPopup.GetComponent<GuildRaidRewardAwakeItemListController>().Init(dMData);
                                }).AddTo(this);

                        // Guild raid gimmicks come from the dimension gimmick table keyed by qId.
                        if (CacheManager.DimensionGimmickMasterData.ContainsKey(qId.ToString()))
                        {
                            int oneCount = 0;
                            foreach (var gm in CacheManager.DimensionGimmickMasterData[qId.ToString()])
                            {
                                GameObject gimmickObj = Instantiate(GimmickIconPre);
                                gimmickObj.transform.SetParent(GimmickObj[oneCount].transform);
                                GameUIManager.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                GimmickIconController gmIconCtrl = gimmickObj.GetComponent<GimmickIconController>();
                                gmIconCtrl.GimmickLv = gm.Value.gimmick_lv;
                                gmIconCtrl.GimmickId = gm.Value.gimmick_id;
                                gmIconCtrl.ActiveGimmickIcon();
                                gmIconCtrl.Init();
                                oneCount++;
                            }
                        }

                        //2体設定の場合
                        if (dMData.boss02_id != 0)
                        {
                            // Two-boss layout from the dimension row.
                            TargetObjs[0].SetActive(false);
                            TargetObjs[1].SetActive(true);
                            Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dMData.boss01_id.ToString()].base_id.ToString()].name;
                            Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dMData.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0]);
                            Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dMData.boss02_id.ToString()].base_id.ToString()].name;
                            Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dMData.boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1]);

                        }
                        else if (CacheManager.DimensionQuestMasterData[nId.ToString()][qId.ToString()].boss02_id == 0)
                        {
                            //ボスが設定されていないケース
                            if (dMData.boss01_id == 0)
                            {
                                // No boss ids on the dimension row, so only the placeholder shows.
                                TargetObjs[0].SetActive(false);
                                TargetObjs[1].SetActive(false);
                                EmptyTargetObj.SetActive(true);
                            }
                            //第一ボスのみ
                            else
                            {
                                // Only the first guild raid boss is shown.
                                Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dMData.boss01_id.ToString()].base_id.ToString()].name;
                                Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dMData.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);
                            }
                        }

                        // Continue limit from the dimension row.
                        switch (dMData.continue_limit)
                        {
                            case 0:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeImpossibleObj.SetActive(true);
                                break;
                            case -1:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeLimitLessObj.SetActive(true);
                                break;
                            default:
                                LimitContinueText.text = dMData.continue_limit.ToString();
                                break;
                        }

                        //発見してまだクリアしていない場合
                        string releaseString = Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(nId, qId);
                        // Guild raids skip CheckReleaseQuest and call RequiredConditions directly.
                        // Any non-empty text shows the banner with the rank line hidden and the
                        // text in white. An empty string leaves the banner hidden.
                        if (releaseString != string.Empty)
                        {
                            QuestLimit.SetActive(true);
                            QuestLimitMRText.gameObject.SetActive(false);
                            QuestLimitNameText.color = Color.white;
                            QuestLimitNameText.text = releaseString;
                        }

                        // Guild raid missions are keyed by nId; a null list leaves the markers
                        // unchanged.
                        list = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(nId);
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionObjs[i].SetActive(true);
                                }
                            }
                        }
                        break;
                    #endregion
                    #region イベント：ソロイベント
                    // Solo events read the event quest table like the other event branches, but
                    // show the solo frame and no unlock banner. required_lv appears as the
                    // recommended level rather than in NeedMRText.
                    case GameDataManager.EventType.SoloEvent:
                        Event.SetActive(true);
                        SoloObj.SetActive(true);
                        QuestNameText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].name;
                        WaveText.text = CacheManager.EventQuestWaveMasterData[nId.ToString()].Count.ToString();
                        ReccomendText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv.ToString();
                        StaminaText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].stamina.ToString();
                        QuestTimeText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].time_limit.GetDigitalTime().ToString();
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_light < 1)
                        {
                            LightLvText.text = "-";
                        }
                        else
                        {
                            LightLvText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_light.ToString();
                        }

                        // Solo event gimmicks are keyed by nId, as in the other event branches.
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(nId.ToString()))
                        {
                            int oneCount = 0;
                            foreach (var gm in CacheManager.EventQuestGimmickMasterData[nId.ToString()])
                            {
                                GameObject gimmickObj = Instantiate(GimmickIconPre);
                                gimmickObj.transform.SetParent(GimmickObj[oneCount].transform);
                                GameUIManager.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                GimmickIconController gmIconCtrl = gimmickObj.GetComponent<GimmickIconController>();
                                gmIconCtrl.GimmickLv = gm.Value.gimmick_lv;
                                gmIconCtrl.GimmickId = gm.Value.gimmick_id;
                                gmIconCtrl.ActiveGimmickIcon();
                                gmIconCtrl.Init();
                                oneCount++;
                            }
                        }

                        //2体設定の場合
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id != 0)
                        {
                            // Two-boss layout for a solo event.
                            TargetObjs[0].SetActive(false);
                            TargetObjs[1].SetActive(true);
                            Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                            Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0]);
                            Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id.ToString()].base_id.ToString()].name;
                            Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1]);

                        }
                        else if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id == 0)
                        {
                            //ボスが設定されていないケース
                            if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id == 0)
                            {
                                // No boss ids on the solo event row, so the placeholder is shown.
                                TargetObjs[0].SetActive(false);
                                TargetObjs[1].SetActive(false);
                                EmptyTargetObj.SetActive(true);
                            }
                            //第一ボスのみ
                            else
                            {
                                // Only the first solo event boss is shown.
                                Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                                Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);
                            }
                        }

                        // Continue limit from the solo event row.
                        switch (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].continue_limit)
                        {
                            case 0:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeImpossibleObj.SetActive(true);
                                break;
                            case -1:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeLimitLessObj.SetActive(true);
                                break;
                            default:
                                LimitContinueText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].continue_limit.ToString();
                                break;
                        }

                        // Solo event missions share the event mission data keyed by nId.
                        list = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(nId);
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionObjs[i].SetActive(true);
                                }
                            }
                        }

                        // Drops for solo events use the same arguments as the other event
                        // branches.
                        var ids11 = QuestRecommendDropController.GetRecommendDropItemID(0, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], ids11[0], ids11[1]);
                        SetDropButtonEvent(DropItems[0].GetComponent<Button>(), ids11);
                        var ids12 = QuestRecommendDropController.GetRecommendDropItemID(1, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], ids12[0], ids12[1]);
                        SetDropButtonEvent(DropItems[1].GetComponent<Button>(), ids12);
                        var ids13 = QuestRecommendDropController.GetRecommendDropItemID(2, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], ids13[0], ids13[1]);
                        SetDropButtonEvent(DropItems[2].GetComponent<Button>(), ids13);
                        if (QuestRecommendDropController.CheckRareDrop(0, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[0].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(1, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[1].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(2, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[2].SetActive(true);
                        }
                        break;
                    #endregion
                    #region イベント：試練の塔
                    // The trial tower branch turns on no badge and no room frame, so all stay as
                    // AllInit left them. It writes no stamina, missions or drop slots. It fills
                    // the advantage icons and the first-clear reward instead.
                    case GameDataManager.EventType.TrialTower:

                        QuestNameText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].name;
                        WaveText.text = CacheManager.EventQuestWaveMasterData[nId.ToString()].Count.ToString();
                        ReccomendText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv.ToString();
                        QuestTimeText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].time_limit.GetDigitalTime().ToString();
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_light < 1)
                        {
                            LightLvText.text = "-";
                        }
                        else
                        {
                            LightLvText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_light.ToString();
                        }

                        // Trial tower gimmicks are keyed by nId in the event gimmick table.
                        if( CacheManager.EventQuestGimmickMasterData.ContainsKey(nId.ToString()) )
		                {
			                int oneCount = 0;
			                foreach(var gm in CacheManager.EventQuestGimmickMasterData[nId.ToString()])
			                {
                                GameObject gimmickObj     = Instantiate(GimmickIconPre);
                                gimmickObj.transform.SetParent(GimmickObj[oneCount].transform);
                                GameUIManager.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                GimmickIconController gmIconCtrl = gimmickObj.GetComponent<GimmickIconController>();
                                gmIconCtrl.GimmickLv = gm.Value.gimmick_lv;
                                gmIconCtrl.GimmickId = gm.Value.gimmick_id;
                                gmIconCtrl.ActiveGimmickIcon();
                                gmIconCtrl.Init();
                                oneCount++;
                            }
                        }

                        // ボーナス
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].advantage_job != 0)
                        {
                            // A job advantage id of 0 shows the placeholder. A non-zero id builds
                            // a job_mini path for JobIconCoroutine. StartCoroutine with a method
                            // name finds the private coroutine at run time, so renaming it breaks
                            // this without a compile error.
                            NonEnableCharacteristicsJob.SetActive(false);
                            EnableCharacteristicsJob.gameObject.SetActive(true);
                            StartCoroutine("JobIconCoroutine", "/Image/icon/job_mini/jo" + CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].advantage_job.Complete(4) + "_mini_tex");
                        }
                        else
                        {
                            EnableCharacteristicsJob.gameObject.SetActive(false);
                            NonEnableCharacteristicsJob.SetActive(true);
                        }
                        // The element advantage is set at once through SetElementIcon with the
                        // element id; no coroutine is involved.
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].advantage_element != 0)
                        {
                            NonEnableCharacteristicsElement.SetActive(false);
                            EnableCharacteristicsElement.gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(EnableCharacteristicsElement, CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].advantage_element);
                        }
                        else
                        {
                            EnableCharacteristicsElement.gameObject.SetActive(false);
                            NonEnableCharacteristicsElement.SetActive(true);
                        }
                        // A non-zero debuff id builds a Status icon path and loads it through
                        // DebuffIconCoroutine, again started by name.
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].advantage_debuff != 0)
                        {
                            NonEnableCharacteristicsState.SetActive(false);
                            EnableCharacteristicsState.gameObject.SetActive(true);
                            StartCoroutine("DebuffIconCoroutine", "/Image/icon/Status/id" + CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].advantage_debuff.Complete(4) + "_tex");
                        }
                        else
                        {
                            EnableCharacteristicsState.gameObject.SetActive(false);
                            NonEnableCharacteristicsState.SetActive(true);
                        }
                        {
                            // 初回クリア報酬 icon
                            int missionBonusType = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].mission_bonus_type;
                            // The first-clear reward is described by type, id and value from the
                            // event quest row. The value is shown with a × prefix, so 5 gives
                            // "×5".
                            int missionBonusId = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].mission_bonus_id;
                            GetValueText.text = "×" + CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].mission_bonus_value.ToString();

                            //初回クリア報酬
                            Color col = FirstClearRewardIcon.GetComponent<RawImage>().color;
                            col.a = 1;
                            FirstClearRewardIcon.GetComponent<RawImage>().color = col;

                            // The reward type picks how the icon loads. The five item and point
                            // types are downloaded directly. Units need a dedicated material, user
                            // icons clear the material, and every other type goes through the
                            // coroutine.
                            switch ((ASSET_TYPE)missionBonusType)
                            {
                                //ユニット
                                case ASSET_TYPE.UNIT:
                                    // The alpha texture is read from the shared UnitIconMaterial,
                                    // and its _MainTex is cleared on the shared material itself.
                                    // The icon then gets its own copy, so the _AlphaTex set
                                    // afterwards affects only this icon.
                                    Texture alphaTexture = Singleton<GameUIManager>.Instance.UnitIconMaterial.GetTexture("_AlphaTex");
                                    Singleton<GameUIManager>.Instance.UnitIconMaterial.SetTexture("_MainTex", null);
                                    //　変更したMaterialをマウントする
                                    FirstClearRewardIcon.material = Singleton<GameUIManager>.Instance.UnitIconMaterial;
                                    //　共有化されるのを防ぐ
                                    FirstClearRewardIcon.material = new Material(FirstClearRewardIcon.material);
                                    FirstClearRewardIcon.material.SetTexture("_AlphaTex", alphaTexture);
                                    StartCoroutine("RewardIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(FirstClearRewardIcon, missionBonusType, missionBonusId));
                                    break;

                                //プレイヤーアイコン
                                case ASSET_TYPE.USER_ICON:
                                    // Clearing the material drops any unit material left from an
                                    // earlier unit reward.
                                    FirstClearRewardIcon.material = null;
                                    StartCoroutine("RewardIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(FirstClearRewardIcon, missionBonusType, missionBonusId));
                                    break;

                                //アイテム
                                case ASSET_TYPE.PURCHASE_ITEM:
                                case ASSET_TYPE.EXP_ITEM:
                                case ASSET_TYPE.BREAK_LIMIT_ITEM:
                                case ASSET_TYPE.JOB_POINT:
                                case ASSET_TYPE.RAID_POINT:
                                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(FirstClearRewardIcon, missionBonusType, missionBonusId);
                                    break;
                                //それ以外
                                default:
                                    StartCoroutine("RewardIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(FirstClearRewardIcon, missionBonusType, missionBonusId));
                                    break;
                            }

                            // The click passes qId and nId in the order Init uses.
                            // RewardIconLisner therefore reads
                            // EventMultiQuestMasterData[qId][nId], the same row as this branch.
                            RewardDetailClick.OnClickAsObservable()
                                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                .Subscribe(_ =>
                                {
                                    RewardIconLisner(qId, nId);
                                })
                                .AddTo(this);

                            //確認押してもバグらないように設定
                            if (missionBonusType == 3 ||
                                missionBonusType == 4 ||
                                missionBonusType == 9 ||
                                missionBonusType == 12 ||
                                missionBonusType == 10 ||
                                missionBonusType == 7 ||
                                missionBonusType == 2)
                            {
                                // Only these reward type codes keep the button enabled. With
                                // enabled set to false the Button component stops reacting, so
                                // other types never reach RewardIconLisner.
                                RewardDetailClick.enabled = true;
                            }
                            else
                            {
                                RewardDetailClick.enabled = false;
                            }
                        }

                        // Continue limit from the trial tower row.
                        switch (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].continue_limit)
                        {
                            case 0:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeImpossibleObj.SetActive(true);
                                break;
                            case -1:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeLimitLessObj.SetActive(true);
                                break;
                            default:
                                LimitContinueText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].continue_limit.ToString();
                                break;
                        }

                        //2体設定の場合
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id != 0)
                        {
                            // In this branch the boss display runs after the continue limit, but
                            // the two touch different widgets, so the order does not change the
                            // result.
                            TargetObjs[0].SetActive(false);
                            TargetObjs[1].SetActive(true);
                            Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                            Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0]);
                            Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id.ToString()].base_id.ToString()].name;
                            Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1]);
                        }
                        else if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id == 0)
                        {
                            //ボスが設定されていないケース
                            if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id == 0)
                            {
                                // No boss ids on the trial tower row, so the placeholder is shown.
                                TargetObjs[0].SetActive(false);
                                TargetObjs[1].SetActive(false);
                                EmptyTargetObj.SetActive(true);
                            }
                            //第一ボスのみ
                            else
                            {
                                // Only the first trial tower boss is shown.
                                Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                                Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);
                            }
                        }
                        break;
                    #endregion
                    #region 通常
                    // 通常とその他
                    case GameDataManager.EventType.Normal:
                    // Normal, the collection and challenge types and any event type not listed
                    // above share this branch. It shows the Event badge with the multi frame and
                    // the same unlock banner rules as small raids. Missions, drops and rare
                    // markers are keyed the same way.
                    case GameDataManager.EventType.CollectionChange:
                    case GameDataManager.EventType.CollectionAchievement:
                    case GameDataManager.EventType.Challenge:
                    default:
                        Event.SetActive(true);
                        MultiObj.SetActive(true);

                        // As for small raids, unlock_quest_id -1 leaves the banner hidden even
                        // when CheckReleaseQuest returns false.
                        if (!CheckReleaseQuest(questType, eventType, nId, qId))
                        {
                            if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id == 0)
                            {
                                QuestLimit.SetActive(true);
                                QuestLimitMRText.text = "MR" + CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv.ToString( ) + "以上";
                            }
                            //MRランク
                            else if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id == -1)
                            {
                            }
                            //前回ストーリー
                            else
                            {
                                QuestLimit.SetActive(true);
                                QuestLimitMRText.text = "MR" + CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv.ToString() + "以上";
                                QuestLimitNameText.text = CacheManager.EventMultiQuestMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].event_id.ToString()][CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id.ToString()].name.ToString() + "をクリア";
                            }
                        }

                        // Name, required level, multi exp, waves and stamina all come from the
                        // event row, except the wave count, which is keyed by nId.
                        QuestNameText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].name;
                        NeedMRText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv.ToString();
                        GetMRExpText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].multi_exp.ToString();
                        WaveText.text = CacheManager.EventQuestWaveMasterData[nId.ToString()].Count.ToString();
                        StaminaText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].stamina.ToString();

                        QuestTimeText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].time_limit.GetDigitalTime().ToString();
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_light < 1)
                        {
                            LightLvText.text = "-";
                        }
                        else
                        {
                            LightLvText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_light.ToString();
                        }

                        // Event gimmicks keyed by nId.
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(nId.ToString()))
                        {
                            int oneCount = 0;
                            foreach (var gm in CacheManager.EventQuestGimmickMasterData[nId.ToString()])
                            {
                                GameObject gimmickObj = Instantiate(GimmickIconPre);
                                gimmickObj.transform.SetParent(GimmickObj[oneCount].transform);
                                GameUIManager.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                GimmickIconController gmIconCtrl = gimmickObj.GetComponent<GimmickIconController>();
                                gmIconCtrl.GimmickLv = gm.Value.gimmick_lv;
                                gmIconCtrl.GimmickId = gm.Value.gimmick_id;
                                gmIconCtrl.ActiveGimmickIcon();
                                gmIconCtrl.Init();
                                oneCount++;
                            }
                        }

                        //2体設定の場合
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id != 0)
                        {
                            // Two-boss layout from the event row.
                            TargetObjs[0].SetActive(false);
                            TargetObjs[1].SetActive(true);
                            Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                            Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0]);
                            Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id.ToString()].base_id.ToString()].name;
                            Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1]);

                        }
                        else if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss02_id == 0)
                        {
                            //ボスが設定されていないケース
                            if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id == 0)
                            {
                                // No boss ids on the event row, so the placeholder is shown.
                                TargetObjs[0].SetActive(false);
                                TargetObjs[1].SetActive(false);
                                EmptyTargetObj.SetActive(true);
                            }
                            //第一ボスのみ
                            else
                            {
                                // Only the first event boss is shown.
                                Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                                Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon);
                            }
                        }

                        // Continue limit from the event row.
                        switch (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].continue_limit)
                        {
                            case 0:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeImpossibleObj.SetActive(true);
                                break;
                            case -1:
                                LimitContinueText.gameObject.SetActive(false);
                                TimeLimitLessObj.SetActive(true);
                                break;
                            default:
                                LimitContinueText.text = CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].continue_limit.ToString();
                                break;
                        }

                        // Event missions keyed by nId; a null list leaves markers unchanged.
                        list = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(nId);
                        if (list != null)
                        {

                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionObjs[i].SetActive(true);
                                }
                            }
                        }

                        // One variable is reused for all three slots. Each SetDropButtonEvent call
                        // captures the array passed to it, so reassigning rids does not affect
                        // earlier slots.
                        var rids = QuestRecommendDropController.GetRecommendDropItemID(0, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], rids[0], rids[1]);
                        SetDropButtonEvent(DropItems[0].GetComponent<Button>(), rids);
                        rids = QuestRecommendDropController.GetRecommendDropItemID(1, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], rids[0], rids[1]);
                        SetDropButtonEvent(DropItems[1].GetComponent<Button>(), rids);
                        rids = QuestRecommendDropController.GetRecommendDropItemID(2, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], rids[0], rids[1]);
                        SetDropButtonEvent(DropItems[2].GetComponent<Button>(), rids);
                        if (QuestRecommendDropController.CheckRareDrop(0, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[0].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(1, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[1].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(2, nId, GameDataManager.QuestType.EVENTMULTIQUEST, qId, eventType))
                        {
                            DropRareIcons[2].SetActive(true);
                        }
                        break;
                        #endregion
                }
                // This ends the event case. Quest types with no case of their own fall to default
                // and leave the popup as AllInit left it.
                break;
            default:
                break;
                #endregion
        }
    }



    /// <summary>
    /// Opens the detail view for a trial tower first-clear reward. questId and difficultyId index
    /// EventMultiQuestMasterData in that order, matching Init's [qId][nId]. A tap sound plays
    /// first. The reward type then selects a popup, and types not listed do nothing beyond the
    /// sound.
    /// </summary>
    public void RewardIconLisner(int questId, int difficultyId)
    {
        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);

        // 報酬
        int missionBonusType = CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].mission_bonus_type;
        int missionBonusId = CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].mission_bonus_id;

        switch ((ASSET_TYPE)missionBonusType)
        {
            // item
            case ASSET_TYPE.PURCHASE_ITEM:
                // The item popup is cloned from the guild object prefab, parented to the canvas
                // and filled from the player's item data by id. The icon path pads the id to four
                // digits, so 12 gives ci0012_tex and 12345 stays ci12345_tex.
                GameObject iPop = Instantiate(Guild.GuildObjects.Instance.ItemPopup);
                iPop.GetComponent<RectTransform>().SetParent(GameUIManager.Instance.Canvas.transform);
                GameUIManager.Instance.InitRectTransform(iPop, Vector3.one);
                iPop.GetComponent<IconPopup>().titleText.text = Singleton<GameDataManager>.Instance.itemData.itemData[missionBonusId].name;
                iPop.GetComponent<IconPopup>().detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData[missionBonusId].comment;
                iPop.GetComponent<IconPopup>().iconLoader.Load(string.Format("/Image/icon/Item/ci{0:D4}_tex", missionBonusId));
                // OK disables back handling and removes the last back event. Once the close
                // animation's PopupFlag turns false, it re-enables back handling and destroys the
                // popup. The subscription is tied to this component, not to the popup.
                iPop.GetComponent<IconPopup>().positiveBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    iPop.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(iPop);
                    });
                }).AddTo(this);
                // The back button runs the same close sequence, but without the DeleteLastEvent
                // call made by the OK path.
                Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    iPop.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(iPop);
                    });
                });
                break;
            // Rune
            case ASSET_TYPE.RUNE:
                // Rune and accessory details use the prefabs on Guild.GuildObjects, while
                // SetDropButtonEvent uses this component's own prefab fields.
                RuneExtension.OpenRunePopup(Guild.GuildObjects.Instance.RunePopup, GameUIManager.Instance.Canvas.transform, missionBonusId);
                break;
            // accessory
            case ASSET_TYPE.ACCESSORIES_STOCK:
                AccessoryExtension.OpenAccePop(Guild.GuildObjects.Instance.AccePopup, GameUIManager.Instance.Canvas.transform, missionBonusId);
                break;
            // unit
            case ASSET_TYPE.UNIT:
                // The unit popup is cloned but not parented here. The singleton controller is
                // initialised with the unit's master row and no second argument, and
                // DestroySceneObject is added to the clone.
                GameObject unitPop = Instantiate(Guild.GuildObjects.Instance.UnitDetailPopup);
                Singleton<UnitDetailControllerV2>.Instance.Init(CacheManager.UnitMasterData[missionBonusId.ToString()], null);
                unitPop.AddComponent<DestroySceneObject>();
                break;
            // event item
            case ASSET_TYPE.ITEM:
                // The event item popup opens without the reward id.
                GameUIManager.Instance.ctrlPopup.OpenEventItemPop(Guild.GuildObjects.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                break;
            // icon
            case ASSET_TYPE.USER_ICON:
                // The user icon popup follows the item popup's pattern, reading name and comment
                // from IconsMasterData; id 7 gives pe0007_tex. Its back event is registered with
                // the small OK sound.
                GameObject uPop = Instantiate(Guild.GuildObjects.Instance.UserIconPopup);
                uPop.GetComponent<RectTransform>().SetParent(GameUIManager.Instance.Canvas.transform);
                GameUIManager.Instance.InitRectTransform(uPop, Vector3.one);
                uPop.GetComponent<PlayerIconPopup>().titleText.text = CacheManager.IconsMasterData[missionBonusId.ToString()].name;
                uPop.GetComponent<PlayerIconPopup>().detailText.text = CacheManager.IconsMasterData[missionBonusId.ToString()].comment;
                uPop.GetComponent<PlayerIconPopup>().iconLoader.Load(string.Format("/Image/icon/User2/pe{0:D4}_tex", missionBonusId));
                uPop.GetComponent<PlayerIconPopup>().positiveBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    uPop.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(uPop);
                    });
                }).AddTo(this);
                Singleton<BackButtonManager>.Instance.SetEvent(
                    this,
                    () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        uPop.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Destroy(uPop);
                        });
                    },
                    SE_NAME.OK_SMALL);
                break;
            // weapon
            case ASSET_TYPE.WEAPON_STOCK:
                // Weapons are shown from master data through SetWeaponDetail.
                SetWeaponDetail(missionBonusId);
                break;
            default:
                break;
        }
    }

    //武器の詳細表示
    private void SetWeaponDetail(int id)
    {
        // Shows a weapon from its master row alone. Unlike the other popups, it is placed in the
        // canvas UIController's contentLayer rather than directly under the canvas, and
        // InitNoUserWeapon receives the master row for id.
        GameObject debugInfo = Instantiate(Guild.GuildObjects.Instance.WeaponDetail);
        debugInfo.transform.SetParent(GameUIManager.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        GameUIManager.Instance.InitRectTransform(debugInfo, Vector3.one);
        WeaponDetailPopupController weaponRankUpCtrl = debugInfo.GetComponent<WeaponDetailPopupController>();
        weaponRankUpCtrl.InitNoUserWeapon(CacheManager.WeaponMasterData[id.ToString()]);
    }

    /// <summary>
    /// Loads the job advantage icon. An empty path ends the coroutine at once. Otherwise it
    /// attaches a loading indicator, clears the old texture and hides the image. It then polls the
    /// asset bundle once per frame, sets the texture if no error occurred, makes the image opaque
    /// and removes the indicator.
    /// </summary>
    private IEnumerator JobIconCoroutine(string path)
    {
        if (path == string.Empty)
        {
            yield break;
        }
        EnableCharacteristicsJob.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, EnableCharacteristicsJob.transform);
        EnableCharacteristicsJob.texture = null;
        Color col = EnableCharacteristicsJob.color;
        col.a = 0;
        EnableCharacteristicsJob.color = col;

        // The using block disposes the response after the texture is taken. A result that is not a
        // Texture2D becomes null through the as cast.
        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!response.IsDone)
                yield return null;
            if (response.Error == null)
            {
                var tex = EnableCharacteristicsJob;
                if (tex != null)
                {
                    tex.texture = response.AssetBundle as Texture2D;
                }
            }
        }
        // The alpha returns to 1 whether or not the load succeeded; after an error the texture
        // stays null.
        col.a = 1;
        EnableCharacteristicsJob.color = col;
        EnableCharacteristicsJob.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();

    }
    /// <summary>
    /// Same load sequence as JobIconCoroutine, applied to the debuff icon.
    /// </summary>
    private IEnumerator DebuffIconCoroutine(string path)
    {
        if (path == string.Empty)
        {
            yield break;
        }
        EnableCharacteristicsState.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, EnableCharacteristicsState.transform);
        EnableCharacteristicsState.texture = null;
        Color col = EnableCharacteristicsState.color;
        col.a = 0;
        EnableCharacteristicsState.color = col;

        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!response.IsDone)
                yield return null;
            if (response.Error == null)
            {
                var tex = EnableCharacteristicsState;
                if (tex != null)
                {
                    tex.texture = response.AssetBundle as Texture2D;
                }
            }
        }
        col.a = 1;
        EnableCharacteristicsState.color = col;
        EnableCharacteristicsState.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    /// <summary>
    /// Same load sequence for the first-clear reward icon; Init computes the path through
    /// GetLoadRawImagePath for the reward type and id.
    /// </summary>
    private IEnumerator RewardIconCoroutine(string path)
    {
        if (path == string.Empty)
        {
            yield break;
        }

        FirstClearRewardIcon.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, FirstClearRewardIcon.transform);
        FirstClearRewardIcon.texture = null;
        Color col = FirstClearRewardIcon.color;
        col.a = 0;
        FirstClearRewardIcon.color = col;

        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!response.IsDone)
                yield return null;
            if (response.Error == null)
            {
                var tex = FirstClearRewardIcon;
                if (tex != null)
                {
                    tex.texture = response.AssetBundle as Texture2D;
                }

            }
        }

        //ここで透明度を戻す
        col.a = 1f;
        FirstClearRewardIcon.color = col;
        FirstClearRewardIcon.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    /// <summary>
    /// Makes a drop slot clickable for type codes 3, 4 and 9 and disables it otherwise. A null
    /// button, a null array or an array shorter than two returns without touching the button, which
    /// keeps its previous enabled state.
    /// </summary>
    private void SetDropButtonEvent(Button button, int[] data)
    {
        if (button == null || data == null)
        {
            return;
        }
        if (data.Length < 2)
        {
            return;
        }
        //確認押してもバグらないように設定
        if (data[0] == 3 ||
            data[0] == 4 ||
            data[0] == 9)
        {
            // The lambda captures data, so each slot keeps the pair it was given even when the
            // caller reuses its variable. data[1] is the id passed to the rune and accessory
            // popups.
            button.OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    switch (data[0])
                    {
                        // Rune
                        case 3:
                            RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, data[1]);
                            break;
                        // Accessory
                        case 4:
                            AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, data[1]);
                            break;
                        // Event Item
                        case 9:
                            GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
                        default:
                            break;
                    }
                })
                .AddTo(this);
        }
        else
        {
            // With enabled set to false the Button component stops handling clicks, while the drop
            // icon itself stays visible.
            button.enabled = false;
        }
    }

    /// <summary>
    /// クエストが解放されているかチェック
    /// </summary>
    public bool CheckReleaseQuest(GameDataManager.QuestType questType, GameDataManager.EventType eventType, int nId, int qId)
    {
        // Returns true when the player may enter the quest. EVENTMULTIQUEST is checked by event
        // type against the raid, guild raid or event quest tables, indexed [qId][nId]. Every other
        // quest type uses the multi table, indexed [nId][qId]. A path that does not return true
        // ends with false.
        if (questType == GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            switch (eventType)
            {
                #region レイドイベント
                //レイドイベント
                case GameDataManager.EventType.Raid:
                    //制限ランク0は全開放
                    if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank == 0)
                    {
                        return true;
                    }

                    //上限ランク指定
                    if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank == 0)
                    {
                        // Only a maximum is set, so higher ranks fail: with max 30, rank 31
                        // returns false and rank 30 returns true.
                        if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return false;
                        }
                        return true;
                    }
                    //下限ランク指定
                    if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank == 0)
                    {
                        // Only a minimum is set, so lower ranks fail: with min 10, rank 9 returns
                        // false.
                        if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return false;
                        }
                        return true;
                    }

                    //特定レンジでの表示
                    if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                    {
                        // Both bounds are inclusive: min 10 and max 30 accept ranks 10 through 30.
                        return false;
                    }
                    return true;
                #endregion
                #region ギルドレイド
                //ギルドイベント
                case GameDataManager.EventType.GuildRaid:
                    // A guild raid is released exactly when RequiredConditions returns an empty
                    // string.
                    if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(nId, qId) != string.Empty)
                    {
                        return false;
                    }
                    return true;
                #endregion

                #region その他のイベント
                //その他のイベント
                case GameDataManager.EventType.Normal:
                // SmallRaid and all remaining event types share the event quest rules, tested in
                // order.
                case GameDataManager.EventType.CollectionChange:
                case GameDataManager.EventType.CollectionAchievement:
                case GameDataManager.EventType.Challenge:
                case GameDataManager.EventType.SmallRaid:
                default:
                    //マルチランクが足りていない場合
                    if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                    {
                        // A rank below required_lv always fails, even for a quest the player
                        // already cleared.
                        return false;
                    }
                    //ストーリー無しの場合
                    if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id == 0 && CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv <= Singleton<UserDataController>.Instance.MultiRankId)
                    {
                        // The rank test has already passed by this point, so only unlock_quest_id
                        // decides this condition.
                        return true;
                    }
                    //クリアしていたらいつでも表示
                    if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].id.ToString()))
                    {
                        // A record under this quest's own id releases it.
                        return true;
                    }
                    if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id.ToString()))
                    {
                        // Otherwise the prerequisite's record must have status 1 or more; the rank
                        // comparison repeats one already passed. With no matching record, control
                        // breaks out of the switch and returns false.
                        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id.ToString()].status >= 1 &&
                        Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv)
                        {
                            return true;
                        }
                    }
                    break;
                    #endregion
            }
        }
        else
        {
            // unlock_quest 0 with enough rank passes at once. If unlock_quest is 0 but the rank is
            // too low, control skips the -1 test and reaches the last branch. There it returns
            // true only if the quest itself has a record, since the prerequisite test repeats the
            // failed rank condition.
            if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == 0 && CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv <= Singleton<UserDataController>.Instance.MultiRankId)
            {
                return true;
            }
            //MRランク
            else if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == -1)
            {
                //クリアしていたらいつでも表示
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].id.ToString()))
                {
                    // For unlock_quest -1, a record of the quest itself releases it.
                    return true;

                }
                //最終MRクエストクリア
                if (Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()].limit_lv)
                {
                    // This is reached only when the rank equals the category's limit_lv. The rank
                    // points must also equal the point value that MultiRankMasterData lists for
                    // that level; any other total falls through to false.
                    if (Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()].limit_lv.ToString()].point)
                    {
                        return true;
                    }
                }
                return false;
            }
            //前回ストーリー
            else
            {
                // For a prerequisite quest, a record of the quest itself releases it. Otherwise
                // the prerequisite's record needs status 1 or more and the rank must reach
                // required_lv.
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].id.ToString()))
                {
                    return true;
                }
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()))
                {
                    if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()].status >= 1 &&
                        Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv)
                    {
                        return true;
                    }
                }

            }
        }
        // Every path that did not return true ends here, including event and multi quests whose
        // prerequisite is missing or not yet cleared.
        return false;
    }
}
