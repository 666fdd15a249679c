/*
 * Fills one row of a guild quest room list from the GuildQuestRoomData held in guildQuestRoomData,
 * then decides how the viewer's access to that room is shown. Init is the entry point: it starts
 * loading the host unit's icons, calls AllInit to hide every panel and tag, and then, chosen by
 * questType and for event multi quests by eventType, turns on a single panel and fills it from
 * CacheManager master tables and GameDataManager user records. After the panel is filled,
 * CheckJoinQuestRoom, with CheckReleaseQuest, returns the first reason the viewer cannot enter,
 * and the IsJoin and solo flags pick one of three status layouts. Click handlers for drops, the
 * first-clear reward, the dimension reward list and the detail popup are subscribed during Init.
 * RewardIconLisner, SetDropButtonEvent, SetWeaponDetail and the three icon coroutines do the work
 * behind those handlers.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using Guild;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A MonoBehaviourCustom holding the inspector-wired UI references of one room row. Almost every
/// field is read only by Init and its helpers, while guildQuestRoomData and guildMemberName are
/// assigned from outside before Init runs.
/// </summary>
public class QuestRoomListObjectController : MonoBehaviourCustom
{
    [SerializeField] public RoomInfo roomInfo;
    [SerializeField] public Text userNameText;
    [SerializeField] public Text roomNameText;
    /// <summary>
    /// Receives the host unit's icon, resolved from the room's unit_id and skin_id through
    /// UnitAssetPath at the start of Init.
    /// </summary>
    [SerializeField] public RawImage UnitIcon;
    /// <summary>
    /// Shows the job that UnitMasterData lists for the host unit, whatever jobs the room lists in
    /// jods.
    /// </summary>
    [SerializeField] public RawImage JobIcon;
    /// <summary>
    /// Four job icon slots filled from the comma-separated jods value. Init writes at most indexes
    /// 0 to 3, so the array must keep at least four entries, and the solo layout at the end of Init
    /// hides every slot again.
    /// </summary>
    [SerializeField] public GameObject[] OnIcon = new GameObject[4];
    [SerializeField] public Button thisBtn;
    /// <summary>
    /// One of the five panel roots (multi, event, story, tower, guild raid). AllInit hides all of
    /// them, and each branch of Init turns at most one back on.
    /// </summary>
    [SerializeField] public GameObject MultiQuestObj;
    // マルチクエスト
    [SerializeField] public GameObject EventQuestObj;
    // イベントマルチクエスト
    [SerializeField] public GameObject StoryQuestObj;
    // ストーリー
    [SerializeField] public GameObject TowerQuestObj;

    [SerializeField] public GameObject GuildRaidObj;
    // ギルドレイドクエスト

    // Common
    [SerializeField] public Text multiQuestNameText;
    /// <summary>
    /// The multi* fields are written only by the MULTIQUEST branch of Init, each from the
    /// MultiQuestMasterData row keyed by difficulty id and then quest id.
    /// </summary>
    [SerializeField] public Text multiWaveText;
    [SerializeField] public Text multiRecommendText;
    [SerializeField] public Text multiStaminaText;
    [SerializeField] public Text multiNeedMRText;
    [SerializeField] public GameObject multiBossTargetObj;
    /// <summary>
    /// Index 0 shows the first boss and index 1 the second. Each image path is built from the
    /// monster's base entry, not from the monster id itself.
    /// </summary>
    [SerializeField] public RawImage[] multiBossIcon = new RawImage[2];
    [SerializeField] public RawImage[] multiDropIcon = new RawImage[3];
    [SerializeField] public GameObject multiClearIcon;
    [SerializeField] public GameObject multiCompleteIcon;
    /// <summary>
    /// One check mark per mission flag. Init turns on entry u when the user's mission list holds 1
    /// at position u, so that list must not be longer than this array.
    /// </summary>
    [SerializeField] public GameObject[] multiMissionCheckIcon = new GameObject[3];
    /// <summary>
    /// The event* fields serve the Raid, SmallRaid and default event branches of Init. Those
    /// branches all turn on EventQuestObj.
    /// </summary>
    [SerializeField] public Text eventQuestNameText;
    [SerializeField] public Text eventWaveText;
    [SerializeField] public Text eventRecommendText;
    [SerializeField] public Text eventStaminaText;
    [SerializeField] public Text eventNeedMRText;
    [SerializeField] public GameObject eventBossTargetObj;
    [SerializeField] public RawImage[] eventBossIcon = new RawImage[2];
    [SerializeField] public RawImage[] eventDropIcon = new RawImage[3];
    [SerializeField] public GameObject eventClearIcon;
    [SerializeField] public GameObject eventCompleteIcon;
    [SerializeField] public GameObject[] eventMissionCheckIcon = new GameObject[3];
    /// <summary>
    /// Rare-drop badges for the three drop slots, shared by the story, multi and event panels. The
    /// story-panel branches set each badge to the CheckRareDrop result, while the multi and event
    /// branches only ever turn badges on.
    /// </summary>
    [SerializeField] public GameObject[] DropRareIcon = new GameObject[3];
    /// <summary>
    /// Two exclusive status markers: Init shows index 0 when guildQuestRoomData.IsJoin is true and
    /// index 1 in both other layouts.
    /// </summary>
    [SerializeField] public GameObject[] JoinPossible = new GameObject[2];

    // コラボイベント
    [SerializeField] public GameObject EventMission;
    /// <summary>
    /// Holds the raid boss gauge, HpValue and GCCount. Only the Raid branch turns it on, after
    /// hiding EventMission.
    /// </summary>
    [SerializeField] public GameObject EventRaid;
    /// <summary>
    /// The fraction of the current HP gauge still left, between 0 and 1. The Raid branch computes
    /// it from RaidBossHealthPer1Gauge.
    /// </summary>
    [SerializeField] public Slider HpValue;
    /// <summary>
    /// The number of full HP gauges remaining behind the one drawn in HpValue, written with group
    /// separators.
    /// </summary>
    [SerializeField] public Text GCCount;

    /// <summary>
    /// Quest-kind tags. AllInit hides all of them, and each branch of Init shows the one matching
    /// the room's quest.
    /// </summary>
    [SerializeField] public GameObject EventIcon;
    [SerializeField] public GameObject RaidIcon;
    [SerializeField] public GameObject TowerIcon;
    /// <summary>
    /// AllInit hides FeverIcon and MultiFeverIcon, and Init does not turn either of them on.
    /// </summary>
    [SerializeField] public GameObject FeverIcon;
    [SerializeField] public GameObject MultiFeverIcon;

    /// <summary>
    /// Multi rank experience the quest grants, taken from the master row's multi_exp value.
    /// </summary>
    [SerializeField] public Text MultiMRText;
    [SerializeField] public Text EventMRText;

    /// <summary>
    /// The status line built at the end of Init from guildMemberName and a fixed phrase. When entry
    /// is refused, the red reason from CheckJoinQuestRoom is appended.
    /// </summary>
    [SerializeField] public Text MemberStatusText;

    [SerializeField] public Button DetailBtn;

    /// <summary>
    /// An overlay that only the solo layout turns on. The other two layouts turn it off.
    /// </summary>
    [SerializeField] public GameObject Disabled;

    /// <summary>
    /// Must be assigned before Init runs. Init dereferences it on its first statement, and the
    /// DetailBtn handler reads this field again at click time.
    /// </summary>
    public GuildQuestRoomData guildQuestRoomData;
    /// <summary>
    /// Shown as the host name when master_name is null or empty, and used as the subject of every
    /// MemberStatusText message.
    /// </summary>
    public string guildMemberName = string.Empty;

    /// <summary>
    /// Starts true. CheckJoinQuestRoom sets it false at the first failed condition, and no shown
    /// path sets it back to true.
    /// </summary>
    bool JoinFlag = true;

    // イベントストーリーバトル
    [SerializeField] public Text storyQuestNameText;
    /// <summary>
    /// The story* fields are shared by the QUEST, BATTLESTEP, SOLOEXPERIENCEQUEST and SoloEvent
    /// branches, which all turn on StoryQuestObj and write the same texts from different master
    /// tables.
    /// </summary>
    [SerializeField] public Text storyWaveText;
    [SerializeField] public Text storyRecommendText;
    [SerializeField] public Text storyStaminaText;
    [SerializeField] public Text storyNeedLevelText;
    [SerializeField] public GameObject storyBossTargetObj;
    [SerializeField] public RawImage[] storyBossIcon = new RawImage[2];
    [SerializeField] public RawImage[] storyDropIcon = new RawImage[3];
    [SerializeField] public GameObject storyClearIcon;
    [SerializeField] public GameObject storyCompleteIcon;
    [SerializeField] public GameObject[] storyMissionCheckIcon = new GameObject[3];
    /// <summary>
    /// Hidden by the BATTLESTEP branch. The other story-panel branches leave it in whatever state
    /// the prefab gives it.
    /// </summary>
    [SerializeField] public GameObject StoryMission;
    [SerializeField] public GameObject StoryIcon;
    [SerializeField] public GameObject FreeIcon;
    [SerializeField] public GameObject BattleStepIcon;
    // バトルステップ
    [SerializeField] public GameObject StoryEventIcon;

    [SerializeField] public Text RoomPlayerNameText;

    // イベント用
    [SerializeField] public Text towerQuestNameText;
    /// <summary>
    /// The tower* fields and the characteristic and reward fields below are written only by the
    /// TrialTower branch of the event multi switch.
    /// </summary>
    [SerializeField] public Text towerWaveText;
    [SerializeField] public Text towerNeedLevelText;
    [SerializeField] public GameObject towerBossTargetObj;
    [SerializeField] public RawImage[] towerBossIcon = new RawImage[2];
    [SerializeField] public GameObject towerClearIcon;
    [SerializeField] public GameObject towerCompleteIcon;
    /// <summary>
    /// Each Enable/NonEnable pair is exclusive. When the master advantage value is nonzero, the
    /// Enable image is shown and filled; when it is 0, the NonEnable placeholder is shown instead.
    /// </summary>
    [SerializeField] public RawImage EnableCharacteristicsJob;
    [SerializeField] public GameObject NonEnableCharacteristicsJob;
    [SerializeField] public Image EnableCharacteristicsElement;
    [SerializeField] public GameObject NonEnableCharacteristicsElement;
    [SerializeField] public RawImage EnableCharacteristicsState;
    [SerializeField] public GameObject NonEnableCharacteristicsState;
    /// <summary>
    /// Shows the tower's first-clear bonus. Its material is chosen by the bonus asset type, and its
    /// image is loaded either by IconLoader.DownLoadRawImage or by RewardIconCoroutine.
    /// </summary>
    [SerializeField] public RawImage FirstClearRewardIcon;
    /// <summary>
    /// The bonus amount prefixed with a multiplication sign: a mission_bonus_value of 5 shows as
    /// ×5.
    /// </summary>
    [SerializeField] public Text GetValueText;
    /// <summary>
    /// Enabled only for the bonus types that RewardIconLisner can open a popup for. Its click
    /// handler forwards the quest and difficulty ids to that listener.
    /// </summary>
    [SerializeField] public Button RewardDetailClick;
    /// <summary>
    /// The drop item area. AllInit turns it on, and only the GuildRaid and TrialTower branches turn
    /// it off afterwards.
    /// </summary>
    [SerializeField] public GameObject DropItemObj;

    // ディメンション用
    [SerializeField] public GameObject DimensionIcon;

    /// <summary>
    /// Cloned once per gimmick entry. Every clone must carry a GimmickIconController, because Init
    /// reads that component without a null check.
    /// </summary>
    [SerializeField] public GameObject GimmickIconPre;
    /// <summary>
    /// Parent slots for gimmick icons, filled one per entry in the order the gimmick dictionary
    /// enumerates. Every *GimmickObj array must have at least as many slots as the longest gimmick
    /// list its branch reads.
    /// </summary>
    [SerializeField] public GameObject[] MultiGimmickObj;
    [SerializeField] public Text MultiLightLvText;
    [SerializeField] public GameObject[] EventGimmickObj;
    [SerializeField] public Text EventLightLvText;
    [SerializeField] public GameObject[] GuildRaidGimmickObj;
    [SerializeField] public Text GuildRaidLightLvText;
    [SerializeField] public GameObject[] StoryGimmickObj;
    [SerializeField] public Text StoryLightLvText;
    [SerializeField] public GameObject[] TowerGimmickObj;
    [SerializeField] public Text TowerLightLvText;
    /// <summary>
    /// The GuildRaid* fields are written only by the GuildRaid branch, from the
    /// DimensionQuestMasterData row keyed by difficulty id and then quest id.
    /// </summary>
    [SerializeField] public Text GuildRaidQuestNameText;
    [SerializeField] public Text GuildRaidWaveText;
    [SerializeField] public Text GuildRaidRecommendText;
    [SerializeField] public Text GuildRaidStaminaText;
    [SerializeField] public Text GuildRaidNeedMRText;
    [SerializeField] public GameObject GuildRaidBossTargetObj;
    [SerializeField] public RawImage[] GuildRaidBossIcon = new RawImage[2];
    [SerializeField] public GameObject GuildRaidClearIcon;
    [SerializeField] public GameObject GuildRaidCompleteIcon;
    [SerializeField] public GameObject[] GuildRaidMissionCheckIcon = new GameObject[3];
    /// <summary>
    /// Turned on and subscribed only in the GuildRaid branch, where each click opens a new
    /// DimensionRewardPopup for that dimension quest row.
    /// </summary>
    [SerializeField] public Button DimensionRewardBtn;
    [SerializeField] public GameObject DimensionRewardPopup;
    [SerializeField] public GameObject DropItemBase;

    /// <summary>
    /// 初期化.
    /// </summary>
    public void AllInit()
    {
        // Every reference is null-checked here, so AllInit also works on a row where some of these
        // objects are not wired. Init itself uses most of them without checks.
        if (StoryIcon != null)
        {
            StoryIcon.SetActive(false);
        }
        if (FreeIcon != null)
        {
            FreeIcon.SetActive(false);
        }

        if (BattleStepIcon != null)
        {
            BattleStepIcon.SetActive(false);
        }

        if (StoryEventIcon != null)
        {
            StoryEventIcon.SetActive(false);
        }

        if (EventIcon != null)
        {
            EventIcon.SetActive(false);
        }

        if (RaidIcon != null)
        {
            RaidIcon.SetActive(false);
        }

        if (TowerIcon != null)
        {
            TowerIcon.SetActive(false);
        }

        if (FeverIcon != null)
        {
            FeverIcon.SetActive(false);
        }

        if (MultiFeverIcon != null)
        {
            MultiFeverIcon.SetActive(false);
        }

        // The five panel roots are hidden after the tags, so the branch Init takes next starts
        // from a row with no visible panel.
        if (StoryQuestObj != null)
        {
            StoryQuestObj.SetActive(false);
        }

        if (MultiQuestObj != null)
        {
            MultiQuestObj.SetActive(false);
        }

        if (EventQuestObj != null)
        {
            EventQuestObj.SetActive(false);
        }

        if (TowerQuestObj != null)
        {
            TowerQuestObj.SetActive(false);
        }

        if (GuildRaidObj != null)
        {
            GuildRaidObj.SetActive(false);
        }

        // DropItemObj is the one object set visible here. Most panels use it, and only the
        // GuildRaid and TrialTower branches hide it after this call.
        if (DropItemObj != null)
        {
            DropItemObj.SetActive(true);
        }
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init(QuestRoomSearchController ctrl)
    {
        // unit_id is narrowed to int for UnitAssetPath. The same value, as a string, is the
        // UnitMasterData key used for both job icon lookups below.
        var unitId = (int)guildQuestRoomData.unit_id;
        var skinId = guildQuestRoomData.skin_id;
        var assetPath = new UnitAssetPath(unitId, skinId);
        // GetSpriteAssetBundle runs as a coroutine on this component. The icon appears once the
        // load finishes, and the rest of Init does not wait for it.
        StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle(GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(assetPath), UnitIcon));
        // The job path is the fixed job_mini folder, then the unit's master job_id passed through
        // ConvertID, then the _mini_tex suffix.
        StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/job_mini/jo" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.UnitMasterData[unitId.ToString()].job_id) + "_mini_tex", JobIcon));

        // 最大４つのアイコンを表示する
        var OnIconArr = guildQuestRoomData.jods.ToString().Split(',');


        // i counts the job icons actually shown and is read again below, where 0 means the room
        // listed no usable job.
        var i = 0;
        foreach (var value in OnIconArr)
        {
            // Empty entries are skipped without using a slot, so "12,,5" fills slots 0 and 1 with
            // jobs 12 and 5 and leaves i at 2. Entries after the fourth shown icon are dropped.
            if (value == string.Empty) continue;
            if (i >= 4) break;
            OnIcon[i].SetActive(true);
            // System.Convert.ToInt32 needs each non-empty entry to be an integer string. The
            // target image is the RawImage component on the slot object.
            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/job_mini/jo" + Singleton<GuildManager>.Instance.ConvertID(System.Convert.ToInt32(value)) + "_mini_tex", OnIcon[i].GetComponent<RawImage>()));
            i += 1;
        }

        // ジョブをつけていない場合はユニットのジョブを表示
        if (guildQuestRoomData.questType == GameDataManager.QuestType.MULTIQUEST ||
            guildQuestRoomData.questType == GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            // Only multi and event multi rooms fall back to the host unit's own job in slot 0 when
            // jods produced no icon. The other quest types leave every slot hidden in that case.
            if (i <= 0)
            {
                OnIcon[0].SetActive(true);
                StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/job_mini/jo" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.UnitMasterData[unitId.ToString()].job_id) + "_mini_tex", OnIcon[0].GetComponent<RawImage>()));
            }
        }



        // A null or empty master_name falls back to guildMemberName, so the row always names
        // someone if either value is set.
        userNameText.text = string.IsNullOrEmpty(guildQuestRoomData.master_name) ? guildMemberName : guildQuestRoomData.master_name;
        roomNameText.text = guildQuestRoomData.room_name;
        // The ids are kept as strings because the CacheManager tables below are keyed by strings.
        // raidDiffId comes from questDifficulty_id, a different field from difficultyId, and the
        // story-panel branches use it for user records.
        var questId = guildQuestRoomData.quest_id.ToString();
        var difficultyId = guildQuestRoomData.difficulty_id.ToString();
        var raidDiffId = guildQuestRoomData.questDifficulty_id.ToString();

        // AllInit must run before the switch. It hides all panels and tags and turns DropItemObj
        // back on, so each branch only needs to turn on what it uses.
        AllInit();

        // The outer switch has no default, so a quest type not listed leaves every panel hidden.
        // The join status below is still computed for it.
        switch (guildQuestRoomData.questType)
        {
            case GameDataManager.QuestType.QUEST:

                // ストーリーフリー共通
                StoryQuestObj.SetActive(true);

                // StoryMasterData is keyed by facility and then story. A type of 1 tags the room
                // with StoryIcon; any other type tags it with FreeIcon.
                if (CacheManager.StoryMasterData[guildQuestRoomData.facility_id.ToString()][guildQuestRoomData.story_id.ToString()].type == 1)
                {
                    StoryIcon.SetActive(true);
                }
                else
                {
                    FreeIcon.SetActive(true);
                }

                //　ストーリークエスト
                var sClearData = Singleton<GameDataManager>.Instance.userQuestData.GetData(questId, raidDiffId);
                // The zone row is keyed by questDifficulty_id and then quest id. Its id keys the
                // wave list, drops and missions, while the quest name below comes from
                // QuestMasterData keyed by story_id and then quest id.
                var zoneMasterData = CacheManager.ZoneMasterData[guildQuestRoomData.questDifficulty_id.ToString()][questId];

                // クエスト名
                storyQuestNameText.text = CacheManager.QuestMasterData[guildQuestRoomData.story_id.ToString()][questId].name;

                // ウェーブ数
                storyWaveText.text = CacheManager.ZoneWaveMasterData[zoneMasterData.id.ToString()].Count.ToString();

                // 推奨レベル
                storyRecommendText.text = zoneMasterData.Recom_lv.ToString();

                // 必要スタミナ
                storyStaminaText.text = zoneMasterData.stamina.ToString();
                //必要光集まりLv
                if (zoneMasterData.required_light < 1)
                {
                    // A required light level below 1 is shown as a dash, so 0 shows "-" and 3
                    // shows "3". Every branch that reads required_light applies the same rule.
                    StoryLightLvText.text = "-";
                }
                else
                {
                    StoryLightLvText.text = zoneMasterData.required_light.ToString();
                }

                // ギミック
                if (CacheManager.ZoneGimmickMasterData.ContainsKey(questId))
                {
                    // index walks the gimmick slots in dictionary order. A zone with three
                    // gimmicks needs StoryGimmickObj to hold at least three slots.
                    var index = 0;
                    foreach (var obj in CacheManager.ZoneGimmickMasterData[questId])
                    {
                        // Each gimmick gets a fresh prefab clone parented into its slot. Level and
                        // id are assigned before ActiveGimmickIcon and Init are called on its
                        // controller.
                        var gimmickObj = Instantiate<GameObject>(GimmickIconPre);
                        gimmickObj.transform.SetParent(StoryGimmickObj[index].transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(gimmickObj, Vector3.one);
                        var ctrlGimmick = gimmickObj.GetComponent<GimmickIconController>();
                        ctrlGimmick.GimmickLv = obj.Value.gimmick_lv;
                        ctrlGimmick.GimmickId = obj.Value.gimmick_id;
                        ctrlGimmick.ActiveGimmickIcon();
                        ctrlGimmick.Init();
                        index += 1;
                    }
                }

                // ボスアイコン
                if (zoneMasterData.boss01_id != 0)
                {
                    // The icon path goes from the monster id to MonsterMasterData.base_id, then to
                    // the MonsterBaseMasterData entry's id, then through ConvertID. Two bosses
                    // with the same base_id therefore show the same image.
                    StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zoneMasterData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", storyBossIcon[0]));
                }
                else
                {
                    // With no first boss, the boss target marker and the first icon are both
                    // hidden. The second boss is still handled on its own below.
                    storyBossTargetObj.SetActive(false);
                    storyBossIcon[0].gameObject.SetActive(false);
                }
                if (zoneMasterData.boss02_id != 0)
                {
                    // The second icon is turned on when boss02 exists and off otherwise, so in
                    // this branch its state never depends on the prefab.
                    storyBossIcon[1].gameObject.SetActive(true);
                    StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zoneMasterData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", storyBossIcon[1]));
                }
                else
                {
                    storyBossIcon[1].gameObject.SetActive(false);
                }

                // ドロップ品
                var storyDropId1 = QuestRecommendDropController.GetRecommendDropItemID(0, zoneMasterData.id, GameDataManager.QuestType.QUEST, 0);
                // GetRecommendDropItemID returns a pair whose [0] and [1] go to DownLoadRawImage
                // in the same positions where the first-clear reward passes its bonus type and id.
                // SetDropButtonEvent receives the same array and decides from [0] whether a click
                // opens anything.
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[0], storyDropId1[0], storyDropId1[1], false);
                // Each badge is set directly from CheckRareDrop, so a false result hides a badge
                // rather than leaving it as it was.
                DropRareIcon[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, zoneMasterData.id, GameDataManager.QuestType.QUEST, 0));
                SetDropButtonEvent(storyDropIcon[0].GetComponent<Button>(), storyDropId1);

                var storyDropId2 = QuestRecommendDropController.GetRecommendDropItemID(1, zoneMasterData.id, GameDataManager.QuestType.QUEST, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[1], storyDropId2[0], storyDropId2[1], false);
                DropRareIcon[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, zoneMasterData.id, GameDataManager.QuestType.QUEST, 0));
                SetDropButtonEvent(storyDropIcon[1].GetComponent<Button>(), storyDropId2);

                var storyDropId3 = QuestRecommendDropController.GetRecommendDropItemID(2, zoneMasterData.id, GameDataManager.QuestType.QUEST, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[2], storyDropId3[0], storyDropId3[1], false);
                DropRareIcon[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, zoneMasterData.id, GameDataManager.QuestType.QUEST, 0));
                SetDropButtonEvent(storyDropIcon[2].GetComponent<Button>(), storyDropId3);

                // ミッション
                var zoneMissionData = Singleton<GameDataManager>.Instance.userZoneMissionData.GetData(zoneMasterData.id.ToString());

                // Only entries equal to 1 turn a mark on, and other values leave the mark
                // unchanged. A list of 1, 0, 1 shows the first and third marks. A null record
                // hides all three marks.
                if (zoneMissionData != null)
                {
                    for (var u = 0; u < zoneMissionData.Count; u++)
                    {
                        if (zoneMissionData[u] == 1)
                        {
                            storyMissionCheckIcon[u].SetActive(true);
                        }
                    }
                }
                else
                {
                    for (var u = 0; u < storyMissionCheckIcon.Length; u++)
                    {
                        storyMissionCheckIcon[u].SetActive(false);
                    }
                }

                // Without a clear record for the quest and difficulty, both the clear and the
                // complete marks stay as the prefab has them.
                if (sClearData != null)
                {
                    // Status 1 turns on the clear mark and status 2 the complete mark. Any other
                    // value changes neither.
                    switch (sClearData.status)
                    {
                        // Status 0 shows no clear mark and leaves only this inner switch.
                        case 0:
                            break;
                        case 1:
                            storyClearIcon.SetActive(true);
                            break;
                        case 2:
                            storyCompleteIcon.SetActive(true);
                            break;
                    }
                }
                break;

            // Battle step rooms reuse the story panel, but read names, waves, gimmicks and drops
            // from the BattleStep tables keyed by questDifficulty_id and quest_id.
            case GameDataManager.QuestType.BATTLESTEP:

                // バトルステップ
                BattleStepIcon.SetActive(true);

                // ストーリーフリー共通
                StoryQuestObj.SetActive(true);

                // Clear state for battle steps comes from userQuestMapData rather than
                // userQuestData, with the same quest and difficulty keys.
                var mapData = Singleton<GameDataManager>.Instance.userQuestMapData.GetData(questId, raidDiffId);
                var stepMasterData = CacheManager.BattleStepDifficultyMasterData[guildQuestRoomData.questDifficulty_id.ToString()][guildQuestRoomData.quest_id.ToString()];

                // クエスト名
                storyQuestNameText.text = stepMasterData.name;

                // 必要スタミナ
                storyStaminaText.text = stepMasterData.stamina.ToString();

                // ウェーブ数
                storyWaveText.text = CacheManager.BattleStepWaveMasterData[guildQuestRoomData.quest_id.ToString()].Count.ToString();

                // 推奨レベル
                storyRecommendText.text = stepMasterData.Recom_lv.ToString();

                //必要光集まりLv
                if (stepMasterData.required_light < 1)
                {
                    StoryLightLvText.text = "-";
                }
                else
                {
                    StoryLightLvText.text = stepMasterData.required_light.ToString();
                }

                // ギミック
                if (CacheManager.BattleStepGimmickMasterData.ContainsKey(guildQuestRoomData.quest_id.ToString()))
                {
                    var index = 0;
                    foreach (var obj in CacheManager.BattleStepGimmickMasterData[guildQuestRoomData.quest_id.ToString()])
                    {
                        var gimmickObj = Instantiate<GameObject>(GimmickIconPre);
                        gimmickObj.transform.SetParent(StoryGimmickObj[index].transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(gimmickObj, Vector3.one);
                        var ctrlGimmick = gimmickObj.GetComponent<GimmickIconController>();
                        ctrlGimmick.GimmickLv = obj.Value.gimmick_lv;
                        ctrlGimmick.GimmickId = obj.Value.gimmick_id;
                        ctrlGimmick.ActiveGimmickIcon();
                        ctrlGimmick.Init();
                        index += 1;
                    }
                }

                // ドロップ品
                var stepMaster = CacheManager.BattleStepDropMasterData[stepMasterData.id.ToString()];
                // The drop row is looked up by the step row's id. Its battle_step_difficulty_id,
                // not the step id, is what GetRecommendDropItemID and CheckRareDrop receive for
                // each of the three slots.
                var stepDropId1 = QuestRecommendDropController.GetRecommendDropItemID(0, stepMaster.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[0], stepDropId1[0], stepDropId1[1], false);
                DropRareIcon[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, stepMaster.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0));
                SetDropButtonEvent(storyDropIcon[0].GetComponent<Button>(), stepDropId1);

                var stepDropId2 = QuestRecommendDropController.GetRecommendDropItemID(1, stepMaster.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[1], stepDropId2[0], stepDropId2[1], false);
                DropRareIcon[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, stepMaster.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0));
                SetDropButtonEvent(storyDropIcon[1].GetComponent<Button>(), stepDropId2);

                var stepDropId3 = QuestRecommendDropController.GetRecommendDropItemID(2, stepMaster.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[2], stepDropId3[0], stepDropId3[1], false);
                DropRareIcon[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, stepMaster.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0));
                SetDropButtonEvent(storyDropIcon[2].GetComponent<Button>(), stepDropId3);

                // ミッション
                StoryMission.SetActive(false);

                // StoryMission has just been hidden, so for battle steps only the clear or
                // complete mark reflects the user's progress. The mission check marks are not
                // written.
                if (mapData != null)
                {
                    switch (mapData.status)
                    {
                        // Status 0 shows no clear mark here as well, and the boss icons below are
                        // still set.
                        case 0:
                            break;
                        case 1:
                            storyClearIcon.SetActive(true);
                            break;
                        case 2:
                            storyCompleteIcon.SetActive(true);
                            break;
                    }
                }

                // ボスアイコン
                if (stepMasterData.boss01_id != 0)
                {
                    StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[stepMasterData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", storyBossIcon[0]));
                }
                else
                {
                    storyBossTargetObj.SetActive(false);
                    storyBossIcon[0].gameObject.SetActive(false);
                }

                if (stepMasterData.boss02_id != 0)
                {
                    storyBossIcon[1].gameObject.SetActive(true);
                    StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[stepMasterData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", storyBossIcon[1]));
                }
                else
                {
                    storyBossIcon[1].gameObject.SetActive(false);
                }
                break;

            // Experience zones are keyed by the room's zone_id rather than quest_id for the zone
            // row, the wave list, the clear record and the missions.
            case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                // イベントストーリーバトル発見ロジック
                StoryEventIcon.SetActive(true);

                StoryQuestObj.SetActive(true);

                // zone_id is read once and used both as a string key for the master tables and in
                // its own type for userExperienceQuestDataController.GetData.
                var zoneid = guildQuestRoomData.zone_id;
                var eqmData = CacheManager.ExperienceZoneMasterData[zoneid.ToString()];
                storyRecommendText.text = eqmData.Recom_lv.ToString();
                var zClearData = Singleton<GameDataManager>.Instance.userExperienceQuestDataController.GetData(zoneid);

                // クエスト名
                storyQuestNameText.text = eqmData.name;

                // 必要スタミナ
                storyStaminaText.text = eqmData.stamina.ToString();

                // ウェーブ数
                storyWaveText.text = CacheManager.ExperienceZoneWaveMasterData[zoneid.ToString()].Count.ToString();

                // Experience zones always show a dash for the light level, and this branch creates
                // no gimmick icons.
                StoryLightLvText.text = "-";

                // ボスアイコン
                if (eqmData.boss01_id != 0)
                {
                    StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[eqmData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", storyBossIcon[0]));
                }
                else
                {
                    storyBossTargetObj.SetActive(false);
                    storyBossIcon[0].gameObject.SetActive(false);
                }

                if (eqmData.boss02_id != 0)
                {
                    storyBossIcon[1].gameObject.SetActive(true);
                    StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[eqmData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", storyBossIcon[1]));
                }
                else
                {
                    storyBossIcon[1].gameObject.SetActive(false);
                }

                // ミッション

                var zoneMissionData2 = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.GetData(eqmData.id.ToString());

                // Same mission rule as the QUEST branch: a 1 turns a mark on, and a null record
                // from userExperienceZoneMissionData hides all three marks.
                if (zoneMissionData2 != null)
                {
                    for (var u = 0; u < zoneMissionData2.Count; u++)
                    {
                        if (zoneMissionData2[u] == 1)
                        {
                            storyMissionCheckIcon[u].SetActive(true);
                        }
                    }
                }
                else
                {
                    for (var u = 0; u < storyMissionCheckIcon.Length; u++)
                    {
                        storyMissionCheckIcon[u].SetActive(false);
                    }
                }

                if (zClearData != null)
                {
                    switch (zClearData.status)
                    {
                        // Status 0 shows no clear mark, and the drop icons below are still
                        // filled.
                        case 0:
                            break;
                        case 1:
                            storyClearIcon.SetActive(true);
                            break;
                        case 2:
                            storyCompleteIcon.SetActive(true);
                            break;
                    }
                }

                // ドロップ品
                var expDropId1 = QuestRecommendDropController.GetRecommendDropItemID(0, eqmData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, eqmData.id);
                // For experience zones the zone row's id goes both in the lookup position and in
                // the final argument of GetRecommendDropItemID and CheckRareDrop.
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[0], expDropId1[0], expDropId1[1], false);
                DropRareIcon[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, eqmData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, eqmData.id));
                SetDropButtonEvent(storyDropIcon[0].GetComponent<Button>(), expDropId1);
                var expDropId2 = QuestRecommendDropController.GetRecommendDropItemID(1, eqmData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, eqmData.id);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[1], expDropId2[0], expDropId2[1], false);
                DropRareIcon[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, eqmData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, eqmData.id));
                SetDropButtonEvent(storyDropIcon[1].GetComponent<Button>(), expDropId2);
                // Like the first two slots, the third drop and its rare check pass eqmData.id as
                // the last argument.
                var expDropId3 = QuestRecommendDropController.GetRecommendDropItemID(2, eqmData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, eqmData.id);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[2], expDropId3[0], expDropId3[1], false);
                DropRareIcon[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, eqmData.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, eqmData.id));
                SetDropButtonEvent(storyDropIcon[2].GetComponent<Button>(), expDropId3);

                break;
            // Multi quests read MultiQuestMasterData keyed by difficulty id first and quest id
            // second, the reverse of the event tables in the next case.
            case GameDataManager.QuestType.MULTIQUEST:
                // マルチクエスト
                MultiQuestObj.SetActive(true);

                // クエスト名
                multiQuestNameText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].name;

                // ウェーブ数
                multiWaveText.text = CacheManager.MultiQuestWaveMasterData[questId].Count.ToString();

                // スタミナ
                multiStaminaText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].stamina.ToString();

                // GETMR
                MultiMRText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].multi_exp.ToString();

                // 必要MR
                multiNeedMRText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].required_lv.ToString();

                //必要光集まりLv
                if (CacheManager.MultiQuestMasterData[difficultyId][questId].required_light < 1)
                {
                    MultiLightLvText.text = "-";
                }
                else
                {
                    MultiLightLvText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].required_light.ToString();
                }

                // ギミック
                if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(questId))
                {
                    var index = 0;
                    foreach (var obj in CacheManager.MultiQuestGimmickMasterData[questId])
                    {
                        var gimmickObj = Instantiate<GameObject>(GimmickIconPre);
                        gimmickObj.transform.SetParent(MultiGimmickObj[index].transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(gimmickObj, Vector3.one);
                        var ctrlGimmick = gimmickObj.GetComponent<GimmickIconController>();
                        ctrlGimmick.GimmickLv = obj.Value.gimmick_lv;
                        ctrlGimmick.GimmickId = obj.Value.gimmick_id;
                        ctrlGimmick.ActiveGimmickIcon();
                        ctrlGimmick.Init();
                        index += 1;
                    }
                }

                // ドロップ品
                var multiDropId1 = QuestRecommendDropController.GetRecommendDropItemID(0, ZalviNixExtensions.ToInt32(questId), GameDataManager.QuestType.MULTIQUEST, 0);
                // Drops are looked up by the quest id parsed to an integer, while the rare checks
                // below pass the master row's own id instead.
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[0], multiDropId1[0], multiDropId1[1], false);
                SetDropButtonEvent(multiDropIcon[0].GetComponent<Button>(), multiDropId1);

                var multiDropId2 = QuestRecommendDropController.GetRecommendDropItemID(1, ZalviNixExtensions.ToInt32(questId), GameDataManager.QuestType.MULTIQUEST, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[1], multiDropId2[0], multiDropId2[1], false);
                SetDropButtonEvent(multiDropIcon[1].GetComponent<Button>(), multiDropId2);

                var multiDropId3 = QuestRecommendDropController.GetRecommendDropItemID(2, ZalviNixExtensions.ToInt32(questId), GameDataManager.QuestType.MULTIQUEST, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[2], multiDropId3[0], multiDropId3[1], false);
                SetDropButtonEvent(multiDropIcon[2].GetComponent<Button>(), multiDropId3);

                // レアドロップアイコン
                if (QuestRecommendDropController.CheckRareDrop(0, CacheManager.MultiQuestMasterData[difficultyId][questId].id, GameDataManager.QuestType.MULTIQUEST, 0))
                {
                    // Unlike the story-panel branches, rare badges are only turned on here. A
                    // false check leaves the badge in its existing state.
                    DropRareIcon[0].SetActive(true);
                }
                if (QuestRecommendDropController.CheckRareDrop(1, CacheManager.MultiQuestMasterData[difficultyId][questId].id, GameDataManager.QuestType.MULTIQUEST, 0))
                {
                    DropRareIcon[1].SetActive(true);
                }
                if (QuestRecommendDropController.CheckRareDrop(2, CacheManager.MultiQuestMasterData[difficultyId][questId].id, GameDataManager.QuestType.MULTIQUEST, 0))
                {
                    DropRareIcon[2].SetActive(true);
                }

                // ミッション
                var multiId = System.Convert.ToInt64(questId);
                // Multi missions are keyed by the quest id as a long. A null record leaves the
                // marks untouched, whereas the story-panel branches hide them.
                var missionDataQC3 = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(multiId);

                if (missionDataQC3 != null)
                {
                    for (var u = 0; u < missionDataQC3.Count; u++)
                    {
                        if (missionDataQC3[u] == 1)
                        {
                            multiMissionCheckIcon[u].SetActive(true);
                        }
                    }
                }

                // ボスアイコン
                if (CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss01_id != 0)
                {
                    // Without a first boss only the target marker is hidden, and multiBossIcon[0]
                    // keeps the state the prefab gives it.
                    StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", multiBossIcon[0]));
                }
                else
                {
                    multiBossTargetObj.SetActive(false);
                }

                if (CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss02_id != 0)
                {
                    // A second boss turns its icon on. With no second boss this branch does not
                    // touch the icon.
                    multiBossIcon[1].gameObject.SetActive(true);
                    StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", multiBossIcon[1]));
                }
                break;

            case GameDataManager.QuestType.EVENTMULTIQUEST:

                // イベントマルチ発見ロジック
                switch (guildQuestRoomData.eventType)
                {
                    // Raids read RaidQuestMasterData keyed by quest id and then difficulty id.
                    // They show a fixed wave count of 1 and a dash for light, and replace the
                    // mission area with the boss HP gauge.
                    case GameDataManager.EventType.Raid:
                        // 開催中のレイド・コラボイベント
                        RaidIcon.SetActive(true);

                        EventMission.SetActive(false);

                        EventRaid.SetActive(true);

                        // レイド共通
                        EventQuestObj.SetActive(true);

                        // クエスト名
                        eventQuestNameText.text = CacheManager.RaidQuestMasterData[questId][difficultyId].name;

                        // ウェーブ数
                        eventWaveText.text = "1";

                        // スタミナ
                        eventStaminaText.text = CacheManager.RaidQuestMasterData[questId][difficultyId].stamina.ToString();

                        // GETMR
                        EventMRText.text = CacheManager.RaidQuestMasterData[questId][difficultyId].multi_exp.ToString();

                        EventLightLvText.text = "-";

                        //必要MR
                        var minrank = string.Empty;
                        // A 0 in either bound means no bound. Both 0 shows "0", only a max shows
                        // the max, only a min shows the min, and both set shows a range, so 10 and
                        // 50 give "10～50". CheckReleaseQuest applies the same bounds to the user's
                        // rank.
                        if (CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank == 0 &&
                            CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank == 0)
                        {
                            minrank = "0";
                        }
                        else if (CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank == 0)
                        {
                            minrank = CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank.ToString();
                        }
                        else if (CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank == 0)
                        {
                            minrank = CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank.ToString();
                        }
                        else
                        {
                            minrank = CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank.ToString();
                        }
                        eventNeedMRText.text = minrank;

                        // ドロップ品
                        var raidDropId1 = QuestRecommendDropController.GetRecommendDropItemID(0, ZalviNixExtensions.ToInt32(difficultyId), GameDataManager.QuestType.EVENTMULTIQUEST, ZalviNixExtensions.ToInt32(questId), GameDataManager.EventType.Raid);
                        // Raid drops pass the difficulty and quest ids as integers together with
                        // EventType.Raid. The rare checks below pass the master row's id and
                        // event_id instead.
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(eventDropIcon[0], raidDropId1[0], raidDropId1[1], false);
                        SetDropButtonEvent(eventDropIcon[0].GetComponent<Button>(), raidDropId1);

                        var raidDropId2 = QuestRecommendDropController.GetRecommendDropItemID(1, ZalviNixExtensions.ToInt32(difficultyId), GameDataManager.QuestType.EVENTMULTIQUEST, ZalviNixExtensions.ToInt32(questId), GameDataManager.EventType.Raid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(eventDropIcon[1], raidDropId2[0], raidDropId2[1], false);
                        SetDropButtonEvent(eventDropIcon[1].GetComponent<Button>(), raidDropId2);

                        var raidDropId3 = QuestRecommendDropController.GetRecommendDropItemID(2, ZalviNixExtensions.ToInt32(difficultyId), GameDataManager.QuestType.EVENTMULTIQUEST, ZalviNixExtensions.ToInt32(questId), GameDataManager.EventType.Raid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(eventDropIcon[2], raidDropId3[0], raidDropId3[1], false);
                        SetDropButtonEvent(eventDropIcon[2].GetComponent<Button>(), raidDropId3);

                        // レアドロップアイコン
                        if (QuestRecommendDropController.CheckRareDrop(0, CacheManager.RaidQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.RaidQuestMasterData[questId][difficultyId].event_id, GameDataManager.EventType.Raid))
                        {
                            DropRareIcon[0].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(1, CacheManager.RaidQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.RaidQuestMasterData[questId][difficultyId].event_id, GameDataManager.EventType.Raid))
                        {
                            DropRareIcon[1].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(2, CacheManager.RaidQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.RaidQuestMasterData[questId][difficultyId].event_id, GameDataManager.EventType.Raid))
                        {
                            DropRareIcon[2].SetActive(true);
                        }

                        // ボスゲージ
                        if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(ZalviNixExtensions.ToInt32(questId)) && Singleton<GameDataManager>.Instance.eventData.raidEventData[ZalviNixExtensions.ToInt32(questId)].raid_instance.KeyExists("parts"))
                        {
                            // The boss's remaining HP is the hp of part "1" minus its damage, both
                            // read from raid_instance, which comes from the raid event data keyed
                            // by questId. The containment check above is only on questId and on
                            // the instance having parts. The "1", "hp" and "damage" keys are used
                            // without further checks.
                            var curHp = ZalviNixExtensions.ToInt64(Singleton<GameDataManager>.Instance.eventData.raidEventData[ZalviNixExtensions.ToInt32(questId)].raid_instance["parts"]["1"]["hp"]) - ZalviNixExtensions.ToInt64(Singleton<GameDataManager>.Instance.eventData.raidEventData[ZalviNixExtensions.ToInt32(questId)].raid_instance["parts"]["1"]["damage"]);
                            // The remaining HP is split into whole gauges and a remainder. With
                            // RaidBossHealthPer1Gauge at 1000 and 2500 HP left, currAddGC is 2 and
                            // curHp becomes 500.
                            var currAddGC = curHp / Singleton<GuildManager>.Instance.RaidBossHealthPer1Gauge;
                            curHp = curHp % Singleton<GuildManager>.Instance.RaidBossHealthPer1Gauge;
                            // An exact multiple would draw an empty bar, so one gauge moves into
                            // the bar. 3000 HP gives 3 and 0, corrected to a full bar of 1000 and
                            // a count of 2. At 0 HP both stay 0.
                            if (curHp == 0 && currAddGC != 0)
                            {
                                curHp = Singleton<GuildManager>.Instance.RaidBossHealthPer1Gauge;
                                currAddGC = (currAddGC - 1);
                            }
                            // curHp is cast to float before the division so the fraction is not
                            // cut to 0 by integer division. For example, 500 of 1000 gives 0.5.
                            HpValue.value = ((float)curHp) / Singleton<GuildManager>.Instance.RaidBossHealthPer1Gauge;
                            // "{0:#,0}" prints a whole number with the current culture's group
                            // separators, so 12345 may show as 12,345.
                            GCCount.text = string.Format("{0:#,0}", currAddGC);
                        }
                        else
                        {
                            // Without a live raid instance, or without a parts entry, the gauge
                            // shows an empty bar and a count of 0. RaidBossHealthPer1Gauge is
                            // still divided by here, so it must be nonzero.
                            long curHp = 0;
                            var currAddGC = curHp / Singleton<GuildManager>.Instance.RaidBossHealthPer1Gauge;
                            curHp = curHp % Singleton<GuildManager>.Instance.RaidBossHealthPer1Gauge;
                            HpValue.value = ((float)curHp) / Singleton<GuildManager>.Instance.RaidBossHealthPer1Gauge;
                            GCCount.text = string.Format("{0:#,0}", currAddGC);
                        }

                        // ボスアイコン
                        if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId.ToString()].raidboss_id != 0)
                        {
                            // Raids show a single boss, taken from raidboss_id. When that id is 0,
                            // only the target marker is hidden.
                            eventBossIcon[0].gameObject.SetActive(true);
                            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId.ToString()].raidboss_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[0]));
                        }
                        else
                        {
                            eventBossTargetObj.SetActive(false);
                        }
                        break;

                    // Small raids use the event panel with the raid tag and read
                    // EventMultiQuestMasterData keyed by quest id and then difficulty id. Waves
                    // and gimmicks are keyed by the difficulty id alone.
                    case GameDataManager.EventType.SmallRaid:

                        RaidIcon.SetActive(true);
                        // モンスタークエスト共通
                        EventQuestObj.SetActive(true);

                        // クエスト名
                        eventQuestNameText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].name;

                        // ウェーブ数
                        eventWaveText.text = CacheManager.EventQuestWaveMasterData[difficultyId].Count.ToString();

                        // スタミナ
                        eventStaminaText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].stamina.ToString();

                        // GETMR
                        EventMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].multi_exp.ToString();

                        //必要光集まりLv
                        if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light < 1)
                        {
                            EventLightLvText.text = "-";
                        }
                        else
                        {
                            EventLightLvText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light.ToString();
                        }

                        // ギミック
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyId.ToString()))
                        {
                            var index = 0;
                            foreach (var obj in CacheManager.EventQuestGimmickMasterData[difficultyId.ToString()])
                            {
                                var gimmickObj = Instantiate<GameObject>(GimmickIconPre);
                                gimmickObj.transform.SetParent(EventGimmickObj[index].transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                var ctrlGimmick = gimmickObj.GetComponent<GimmickIconController>();
                                ctrlGimmick.GimmickLv = obj.Value.gimmick_lv;
                                ctrlGimmick.GimmickId = obj.Value.gimmick_id;
                                ctrlGimmick.ActiveGimmickIcon();
                                ctrlGimmick.Init();
                                index += 1;
                            }
                        }

                        //必要MR
                        eventNeedMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_lv.ToString();

                        // ドロップ品
                        var eventDropId1 = QuestRecommendDropController.GetRecommendDropItemID(0, ZalviNixExtensions.ToInt32(difficultyId), GameDataManager.QuestType.EVENTMULTIQUEST, ZalviNixExtensions.ToInt32(questId), guildQuestRoomData.eventType);
                        // These calls forward the room's eventType, which inside this case is
                        // always SmallRaid, after the difficulty and quest ids as integers.
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(eventDropIcon[0], eventDropId1[0], eventDropId1[1], false);
                        SetDropButtonEvent(eventDropIcon[0].GetComponent<Button>(), eventDropId1);

                        var eventDropId2 = QuestRecommendDropController.GetRecommendDropItemID(1, ZalviNixExtensions.ToInt32(difficultyId), GameDataManager.QuestType.EVENTMULTIQUEST, ZalviNixExtensions.ToInt32(questId), guildQuestRoomData.eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(eventDropIcon[1], eventDropId2[0], eventDropId2[1], false);
                        SetDropButtonEvent(eventDropIcon[1].GetComponent<Button>(), eventDropId2);

                        var eventDropId3 = QuestRecommendDropController.GetRecommendDropItemID(2, ZalviNixExtensions.ToInt32(difficultyId), GameDataManager.QuestType.EVENTMULTIQUEST, ZalviNixExtensions.ToInt32(questId), guildQuestRoomData.eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(eventDropIcon[2], eventDropId3[0], eventDropId3[1], false);
                        SetDropButtonEvent(eventDropIcon[2].GetComponent<Button>(), eventDropId3);

                        // レアドロップアイコン
                        if (QuestRecommendDropController.CheckRareDrop(0, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, guildQuestRoomData.eventType))
                        {
                            DropRareIcon[0].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(1, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, guildQuestRoomData.eventType))
                        {
                            DropRareIcon[1].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(2, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, guildQuestRoomData.eventType))
                        {
                            DropRareIcon[2].SetActive(true);
                        }

                        // ミッション
                        var eventId = System.Convert.ToInt64(difficultyId);
                        // Event multi missions are keyed by the difficulty id converted to a long.
                        // A null record leaves the marks untouched.
                        var missionDataQC6 = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(eventId);
                        if (missionDataQC6 != null)
                        {
                            for (var u = 0; u < missionDataQC6.Count; u++)
                            {
                                if (missionDataQC6[u] == 1)
                                {
                                    eventMissionCheckIcon[u].SetActive(true);
                                }
                            }
                        }

                        // ボスアイコン
                        if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id != 0)
                        {
                            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[0]));
                        }
                        else
                        {
                            eventBossTargetObj.SetActive(false);
                        }

                        if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id != 0)
                        {
                            eventBossIcon[1].gameObject.SetActive(true);
                            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[1]));
                        }

                        break;

                    // ギルドレイド
                    case GameDataManager.EventType.GuildRaid:

                        // Guild raids use their own panel and hide the drop list. The dimension
                        // row, keyed by difficulty id and then quest id, is captured by the reward
                        // button handler below.
                        GuildRaidObj.SetActive(true);
                        DropItemObj.SetActive(false);

                        var dMData = CacheManager.DimensionQuestMasterData[difficultyId][questId];

                        GuildRaidQuestNameText.text = dMData.name;

                        // ウェーブ数
                        GuildRaidWaveText.text = CacheManager.DimensionWaveMasterData[questId].Count.ToString();

                        // スタミナ
                        GuildRaidStaminaText.text = dMData.stamina.ToString();
                        //  必要MR
                        GuildRaidNeedMRText.text = dMData.required_lv.ToString();

                        //必要光集まりLv
                        if (dMData.required_light < 1)
                        {
                            GuildRaidLightLvText.text = "-";
                        }
                        else
                        {
                            GuildRaidLightLvText.text = dMData.required_light.ToString();
                        }

                        DimensionRewardBtn.gameObject.SetActive(true);
                        // The Where filter drops clicks while two or more touches are down or
                        // Escape is held, and every click handler in this class uses the same
                        // filter. AddTo(this) ends the subscription when this component's object
                        // is destroyed.
                        DimensionRewardBtn.OnClickAsObservable()
                        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ =>
                        {
                            // Each click creates a new popup under the UI canvas, resets its
                            // RectTransform, and passes the captured dMData to
                            // GuildRaidRewardAwakeItemListController.Init.
                            var rewardPop = Instantiate<GameObject>(DimensionRewardPopup);
                            rewardPop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(rewardPop, UnityEngine.Vector3.one);
                            rewardPop.GetComponent<GuildRaidRewardAwakeItemListController>().Init(dMData);
                            return;
                        }).AddTo(this);

                        if (CacheManager.DimensionGimmickMasterData.ContainsKey(questId.ToString()))
                        {
                            var index = 0;
                            foreach (var obj in CacheManager.DimensionGimmickMasterData[questId.ToString()])
                            {
                                var gimmickObj = Instantiate<GameObject>(GimmickIconPre);
                                gimmickObj.transform.SetParent(GuildRaidGimmickObj[index].transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                var ctrlGimmick = gimmickObj.GetComponent<GimmickIconController>();
                                ctrlGimmick.GimmickLv = obj.Value.gimmick_lv;
                                ctrlGimmick.GimmickId = obj.Value.gimmick_id;
                                ctrlGimmick.ActiveGimmickIcon();
                                ctrlGimmick.Init();
                                index += 1;
                            }
                        }

                        // ミッション
                        var qid = System.Convert.ToInt64(difficultyId);
                        // Guild raid missions are keyed by the difficulty id as a long. As in the
                        // multi branch, a null record leaves the marks untouched.
                        var qcDataQC2 = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(qid);
                        if (qcDataQC2 != null)
                        {
                            for (var u = 0; u < qcDataQC2.Count; u++)
                            {
                                if (qcDataQC2[u] == 1)
                                {
                                    GuildRaidMissionCheckIcon[u].SetActive(true);
                                }
                            }
                        }

                        // ボス
                        if (dMData.boss01_id != 0)
                        {
                            // Guild raid boss icons go through LobbyAssetBundleController instead
                            // of GuildManager, using the same mm path built from the monster's
                            // base entry.
                            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dMData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", GuildRaidBossIcon[0]));
                        }
                        else
                        {
                            GuildRaidBossTargetObj.SetActive(false);
                        }

                        if (dMData.boss02_id != 0)
                        {
                            GuildRaidBossIcon[1].gameObject.SetActive(true);
                            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dMData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", GuildRaidBossIcon[1]));
                        }
                        break;
                    case GameDataManager.EventType.SoloEvent:
                        // Solo events reuse the story panel. The recommended level shown is the
                        // master required_lv, and the clear record comes from
                        // userEventMultiQuestData keyed by the difficulty id as a long.
                        StoryEventIcon.SetActive(true);

                        StoryQuestObj.SetActive(true);

                        var eventMultiData = CacheManager.EventMultiQuestMasterData[questId][difficultyId];
                        var emClearData = Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(System.Convert.ToInt64(difficultyId));

                        // クエスト名
                        storyQuestNameText.text = eventMultiData.name;

                        // 必要スタミナ
                        storyStaminaText.text = eventMultiData.stamina.ToString();

                        // ウェーブ数
                        storyWaveText.text = CacheManager.EventQuestWaveMasterData[difficultyId.ToString()].Count.ToString();

                        // 推奨レベル
                        storyRecommendText.text = eventMultiData.required_lv.ToString();

                        //必要光集まりLv
                        if (eventMultiData.required_light < 1)
                        {
                            StoryLightLvText.text = "-";
                        }
                        else
                        {
                            StoryLightLvText.text = eventMultiData.required_light.ToString();
                        }

                        // ギミック
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyId.ToString()))
                        {
                            var index = 0;
                            foreach (var obj in CacheManager.EventQuestGimmickMasterData[difficultyId.ToString()])
                            {
                                var gimmickObj = Instantiate<GameObject>(GimmickIconPre);
                                gimmickObj.transform.SetParent(StoryGimmickObj[index].transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                var ctrlGimmick = gimmickObj.GetComponent<GimmickIconController>();
                                ctrlGimmick.GimmickLv = obj.Value.gimmick_lv;
                                ctrlGimmick.GimmickId = obj.Value.gimmick_id;
                                ctrlGimmick.ActiveGimmickIcon();
                                ctrlGimmick.Init();
                                index += 1;
                            }
                        }

                        // ボスアイコン
                        if (eventMultiData.boss01_id != 0)
                        {
                            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[eventMultiData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", storyBossIcon[0]));
                        }
                        else
                        {
                            storyBossTargetObj.SetActive(false);
                            storyBossIcon[0].gameObject.SetActive(false);
                        }

                        if (eventMultiData.boss02_id != 0)
                        {
                            storyBossIcon[1].gameObject.SetActive(true);
                            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[eventMultiData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", storyBossIcon[1]));
                        }
                        else
                        {
                            storyBossIcon[1].gameObject.SetActive(false);
                        }

                        // ドロップ品
                        var emDropId1 = QuestRecommendDropController.GetRecommendDropItemID(0, eventMultiData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eventMultiData.event_id, GameDataManager.EventType.SoloEvent);
                        // Unlike the other event branches, solo event drops are looked up by the
                        // master row's id and event_id, with SoloEvent passed explicitly.
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[0], emDropId1[0], emDropId1[1], false);
                        DropRareIcon[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, eventMultiData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eventMultiData.event_id, GameDataManager.EventType.SoloEvent));
                        SetDropButtonEvent(storyDropIcon[0].GetComponent<Button>(), emDropId1);

                        var emDropId2 = QuestRecommendDropController.GetRecommendDropItemID(1, eventMultiData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eventMultiData.event_id, GameDataManager.EventType.SoloEvent);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[1], emDropId2[0], emDropId2[1], false);
                        DropRareIcon[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, eventMultiData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eventMultiData.event_id, GameDataManager.EventType.SoloEvent));
                        SetDropButtonEvent(storyDropIcon[1].GetComponent<Button>(), emDropId2);

                        var emDropId3 = QuestRecommendDropController.GetRecommendDropItemID(2, eventMultiData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eventMultiData.event_id, GameDataManager.EventType.SoloEvent);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(storyDropIcon[2], emDropId3[0], emDropId3[1], false);
                        DropRareIcon[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, eventMultiData.id, GameDataManager.QuestType.EVENTMULTIQUEST, eventMultiData.event_id, GameDataManager.EventType.SoloEvent));
                        SetDropButtonEvent(storyDropIcon[2].GetComponent<Button>(), emDropId3);

                        // Missions here are keyed by the master row's id, whereas the SmallRaid
                        // and default branches key them by the difficulty id. A null record hides
                        // all story marks.
                        var missionDataN = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(eventMultiData.id);
                        if (missionDataN != null)
                        {
                            for (var u = 0; u < missionDataN.Count; u++)
                            {
                                if (missionDataN[u] == 1)
                                {
                                    storyMissionCheckIcon[u].SetActive(true);
                                }
                            }
                        }
                        else
                        {
                            for (var u = 0; u < storyMissionCheckIcon.Length; u++)
                            {
                                storyMissionCheckIcon[u].SetActive(false);
                            }
                        }

                        if (emClearData != null)
                        {
                            switch (emClearData.status)
                            {
                                // Status 0 shows no clear mark and leaves only this inner switch.
                                case 0:
                                    break;
                                case 1:
                                    storyClearIcon.SetActive(true);
                                    break;
                                case 2:
                                    storyCompleteIcon.SetActive(true);
                                    break;
                            }
                        }
                        break;
                    case GameDataManager.EventType.TrialTower:
                        // Trial towers use the tower panel and hide the drop list. They show
                        // advantage characteristics and a first-clear reward instead of drops.
                        TowerIcon.SetActive(true);
                        TowerQuestObj.SetActive(true);

                        DropItemObj.SetActive(false);

                        towerQuestNameText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].name;

                        // ウェーブ数
                        towerWaveText.text = CacheManager.EventQuestWaveMasterData[difficultyId].Count.ToString();

                        // 必要レベル
                        towerNeedLevelText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_lv.ToString();

                        //必要光集まりLv
                        if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light < 1)
                        {
                            TowerLightLvText.text = "-";
                        }
                        else
                        {
                            TowerLightLvText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light.ToString();
                        }

                        // ギミック
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyId.ToString()))
                        {
                            var index = 0;
                            foreach (var obj in CacheManager.EventQuestGimmickMasterData[difficultyId.ToString()])
                            {
                                var gimmickObj = Instantiate<GameObject>(GimmickIconPre);
                                gimmickObj.transform.SetParent(TowerGimmickObj[index].transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                var ctrlGimmick = gimmickObj.GetComponent<GimmickIconController>();
                                ctrlGimmick.GimmickLv = obj.Value.gimmick_lv;
                                ctrlGimmick.GimmickId = obj.Value.gimmick_id;
                                ctrlGimmick.ActiveGimmickIcon();
                                ctrlGimmick.Init();
                                index += 1;
                            }
                        }


                        // A nonzero advantage_job shows the job image and starts JobIconCoroutine
                        // by name with a path built from that value. A value of 0 shows the
                        // placeholder instead.
                        if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].advantage_job != 0)
                        {
                            NonEnableCharacteristicsJob.SetActive(false);
                            EnableCharacteristicsJob.gameObject.SetActive(true);
                            StartCoroutine("JobIconCoroutine", "/Image/icon/job_mini/jo" + ZalviNixExtensions.Complete(CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].advantage_job, 4) + "_mini_tex");
                        }
                        else
                        {
                            EnableCharacteristicsJob.gameObject.SetActive(false);
                            NonEnableCharacteristicsJob.SetActive(true);
                        }
                        // The element icon is set synchronously through IconLoader.SetElementIcon
                        // on an Image, not by a coroutine.
                        if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].advantage_element != 0)
                        {
                            NonEnableCharacteristicsElement.SetActive(false);
                            EnableCharacteristicsElement.gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(EnableCharacteristicsElement, CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].advantage_element);
                        }
                        else
                        {
                            EnableCharacteristicsElement.gameObject.SetActive(false);
                            NonEnableCharacteristicsElement.SetActive(true);
                        }
                        // A nonzero advantage_debuff loads its status icon through
                        // DebuffIconCoroutine by name. A value of 0 shows the placeholder.
                        if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].advantage_debuff != 0)
                        {
                            NonEnableCharacteristicsState.SetActive(false);
                            EnableCharacteristicsState.gameObject.SetActive(true);
                            StartCoroutine("DebuffIconCoroutine", "/Image/icon/Status/id" + ZalviNixExtensions.Complete(CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].advantage_debuff, 4) + "_tex");
                        }
                        else
                        {
                            EnableCharacteristicsState.gameObject.SetActive(false);
                            NonEnableCharacteristicsState.SetActive(true);
                        }

                        // 初回報酬
                        var mission_type = CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].mission_bonus_type;
                        // mission_bonus_type decides how the reward icon is loaded and whether
                        // RewardDetailClick responds. mission_bonus_id picks the reward within
                        // that type.
                        var mission_id = CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].mission_bonus_id;
                        GetValueText.text = "×" + CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].mission_bonus_value.ToString();

                        // The reward image is made fully opaque first. RewardIconCoroutine sets
                        // its alpha to 0 while loading and only restores it when the load ends.
                        var bonusImgAlpha = FirstClearRewardIcon.GetComponent<RawImage>().color;
                        bonusImgAlpha.a = 1.0f;
                        FirstClearRewardIcon.GetComponent<RawImage>().color = bonusImgAlpha;

                        switch ((ASSET_TYPE)mission_type)
                        {
                            case ASSET_TYPE.UNIT:
                                // For units, the alpha texture is read from the shared
                                // UnitIconMaterial and that shared material's _MainTex is cleared.
                                // The icon then gets its own copy, and the alpha texture is set on
                                // the copy, so later texture changes on this icon stay off the
                                // shared material.
                                var alphaTex = Singleton<GameUIManager>.Instance.UnitIconMaterial.GetTexture("_AlphaTex");
                                Singleton<GameUIManager>.Instance.UnitIconMaterial.SetTexture("_MainTex", null);
                                FirstClearRewardIcon.material = Singleton<GameUIManager>.Instance.UnitIconMaterial;
                                FirstClearRewardIcon.material = new Material(FirstClearRewardIcon.material);
                                FirstClearRewardIcon.material.SetTexture("_AlphaTex", alphaTex);
                                StartCoroutine("RewardIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(FirstClearRewardIcon, mission_type, mission_id));
                                break;
                            case ASSET_TYPE.USER_ICON:
                                // User icons draw with no custom material, then load through
                                // RewardIconCoroutine like the default case.
                                FirstClearRewardIcon.material = null;
                                StartCoroutine("RewardIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(FirstClearRewardIcon, mission_type, mission_id));
                                break;
                            // These asset types are drawn directly by IconLoader.DownLoadRawImage,
                            // the same call the drop slots use, without RewardIconCoroutine.
                            case ASSET_TYPE.PURCHASE_ITEM:
                            case ASSET_TYPE.EXP_ITEM:
                            case ASSET_TYPE.BREAK_LIMIT_ITEM:
                            case ASSET_TYPE.JOB_POINT:
                            case ASSET_TYPE.RAID_POINT:
                                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(FirstClearRewardIcon, mission_type, mission_id, false);
                                break;
                            // Any other type loads through the path IconLoader resolves, keeping
                            // whatever material the icon already has.
                            default:
                                StartCoroutine("RewardIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(FirstClearRewardIcon, mission_type, mission_id));
                                break;
                        }

                        // The enabled types match the cases RewardIconLisner opens a popup for.
                        // Any other type disables the Button component, so clicks on the reward do
                        // nothing.
                        if (mission_type == 3 ||
                            mission_type == 4 ||
                            mission_type == 9 ||
                            mission_type == 12 ||
                            mission_type == 10 ||
                            mission_type == 7 ||
                            mission_type == 2)
                            RewardDetailClick.enabled = true;
                        else
                            RewardDetailClick.enabled = false;

                        // The tower clear mark needs a user record for the difficulty id with
                        // status 1 or higher. A missing record or status 0 hides it, and this
                        // branch has no separate complete mark.
                        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(difficultyId.ToString()))
                        {
                            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[difficultyId.ToString()].status >= 1)
                            {
                                towerClearIcon.SetActive(true);
                            }
                            else
                            {
                                towerClearIcon.SetActive(false);
                            }
                        }
                        else
                        {
                            towerClearIcon.SetActive(false);
                        }

                        // The handler captures questId and difficultyId and passes them to
                        // RewardIconLisner, which looks the bonus up again from
                        // EventMultiQuestMasterData at click time.
                        RewardDetailClick.OnClickAsObservable()
                        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                        .Subscribe(_ =>
                        {
                            RewardIconLisner(questId, difficultyId);
                        }).AddTo(this);

                        // ボス
                        if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id != 0)
                        {
                            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", towerBossIcon[0]));
                        }
                        else
                        {
                            towerBossTargetObj.SetActive(false);
                        }

                        if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id != 0)
                        {
                            towerBossIcon[1].gameObject.SetActive(true);
                            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", towerBossIcon[1]));
                        }
                        break;

                    // Any other event type uses the generic event panel with the event tag. It
                    // reads the same tables and keys as SmallRaid.
                    default:
                        // イベント共通
                        EventIcon.SetActive(true);
                        EventQuestObj.SetActive(true);

                        // クエスト名
                        eventQuestNameText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].name;

                        // ウェーブ数
                        eventWaveText.text = CacheManager.EventQuestWaveMasterData[difficultyId].Count.ToString();

                        // スタミナ
                        eventStaminaText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].stamina.ToString();

                        // GETMR
                        EventMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].multi_exp.ToString();

                        //必要光集まりLv
                        if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light < 1)
                        {
                            EventLightLvText.text = "-";
                        }
                        else
                        {
                            EventLightLvText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light.ToString();
                        }

                        // ギミック
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyId.ToString()))
                        {
                            var index = 0;
                            foreach (var obj in CacheManager.EventQuestGimmickMasterData[difficultyId.ToString()])
                            {
                                var gimmickObj = Instantiate<GameObject>(GimmickIconPre);
                                gimmickObj.transform.SetParent(EventGimmickObj[index].transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickObj, Vector3.one);
                                var ctrlGimmick = gimmickObj.GetComponent<GimmickIconController>();
                                ctrlGimmick.GimmickLv = obj.Value.gimmick_lv;
                                ctrlGimmick.GimmickId = obj.Value.gimmick_id;
                                ctrlGimmick.ActiveGimmickIcon();
                                ctrlGimmick.Init();
                                index += 1;
                            }
                        }

                        //必要MR
                        eventNeedMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_lv.ToString();

                        // ドロップ品
                        var dropId1 = QuestRecommendDropController.GetRecommendDropItemID(0, ZalviNixExtensions.ToInt32(difficultyId), GameDataManager.QuestType.EVENTMULTIQUEST, ZalviNixExtensions.ToInt32(questId), guildQuestRoomData.eventType);
                        // This branch forwards guildQuestRoomData.eventType unchanged, so the drop
                        // lookup sees whatever event type the room carries.
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(eventDropIcon[0], dropId1[0], dropId1[1], false);
                        SetDropButtonEvent(eventDropIcon[0].GetComponent<Button>(), dropId1);

                        var dropId2 = QuestRecommendDropController.GetRecommendDropItemID(1, ZalviNixExtensions.ToInt32(difficultyId), GameDataManager.QuestType.EVENTMULTIQUEST, ZalviNixExtensions.ToInt32(questId), guildQuestRoomData.eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(eventDropIcon[1], dropId2[0], dropId2[1], false);
                        SetDropButtonEvent(eventDropIcon[1].GetComponent<Button>(), dropId2);

                        var dropId3 = QuestRecommendDropController.GetRecommendDropItemID(2, ZalviNixExtensions.ToInt32(difficultyId), GameDataManager.QuestType.EVENTMULTIQUEST, ZalviNixExtensions.ToInt32(questId), guildQuestRoomData.eventType);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(eventDropIcon[2], dropId3[0], dropId3[1], false);
                        SetDropButtonEvent(eventDropIcon[2].GetComponent<Button>(), dropId3);

                        // レアドロップアイコン
                        if (QuestRecommendDropController.CheckRareDrop(0, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, guildQuestRoomData.eventType))
                        {
                            DropRareIcon[0].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(1, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, guildQuestRoomData.eventType))
                        {
                            DropRareIcon[1].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(2, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, guildQuestRoomData.eventType))
                        {
                            DropRareIcon[2].SetActive(true);
                        }

                        // ミッション
                        var difficultyId2 = System.Convert.ToInt64(difficultyId);
                        // Missions are keyed by the difficulty id as a long, and a null record
                        // leaves the event marks untouched.
                        var missionDataQC5 = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(difficultyId2);

                        if (missionDataQC5 != null)
                        {
                            for (var u = 0; u < missionDataQC5.Count; u++)
                            {
                                if (missionDataQC5[u] == 1)
                                {
                                    eventMissionCheckIcon[u].SetActive(true);
                                }
                            }
                        }

                        // ボスアイコン
                        if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id != 0)
                        {
                            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[0]));
                        }
                        else
                        {
                            eventBossTargetObj.SetActive(false);
                        }

                        if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id != 0)
                        {
                            eventBossIcon[1].gameObject.SetActive(true);
                            StartCoroutine(Singleton<GuildManager>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<GuildManager>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[1]));
                        }

                        break;
                }

                break;
        }

        // CheckJoinQuestRoom runs for every quest type. It returns an empty string when every
        // condition passes, or the first refusal reason otherwise, and clears JoinFlag on refusal.
        var joinStr = string.Empty;
        joinStr = CheckJoinQuestRoom(guildQuestRoomData);

        // There are three layouts. A joinable room shows JoinPossible[0] with names visible. A
        // solo room shows JoinPossible[1], hides job icons and names, and shows Disabled. Any
        // other room shows JoinPossible[1] with names and the red reason.
        if (guildQuestRoomData.IsJoin)
        {
            JoinPossible[0].SetActive(true);
            JoinPossible[1].SetActive(false);
            MemberStatusText.text = guildMemberName + "が参戦中";
            userNameText.gameObject.SetActive(true);
            roomNameText.gameObject.SetActive(true);
            Disabled.SetActive(false);
        }
        else
        {
            // && binds tighter than ||, so this reads: neither a multi nor an event multi quest,
            // or an event multi SoloEvent, or the room's solo flag set. A MULTIQUEST room with
            // solo true takes the solo layout; with solo false it takes the else layout.
            if ((guildQuestRoomData.questType != GameDataManager.QuestType.MULTIQUEST && guildQuestRoomData.questType != GameDataManager.QuestType.EVENTMULTIQUEST) || (guildQuestRoomData.questType == GameDataManager.QuestType.EVENTMULTIQUEST && guildQuestRoomData.eventType == GameDataManager.EventType.SoloEvent || guildQuestRoomData.solo))
            {
                JoinPossible[0].SetActive(false);
                JoinPossible[1].SetActive(true);
                MemberStatusText.text = guildMemberName + "がひとりで挑戦中! " + ChangeFontColor(joinStr, "red");

                // 最大４つのアイコンを非表示にする
                for (i = 0; i < OnIcon.Length; i++)
                {
                    // i is reused as the loop counter here, because the job icon count it held is
                    // not needed after the fallback check above.
                    OnIcon[i].SetActive(false);
                }
                userNameText.gameObject.SetActive(false);
                roomNameText.gameObject.SetActive(false);

                Disabled.SetActive(true);
            }
            else
            {
                JoinPossible[0].SetActive(false);
                JoinPossible[1].SetActive(true);
                MemberStatusText.text = guildMemberName + "が参戦中　" + ChangeFontColor(joinStr, "red");
                userNameText.gameObject.SetActive(true);
                roomNameText.gameObject.SetActive(true);

                Disabled.SetActive(false);
            }
        }
        // The popup kind is chosen from IsJoin when the button is clicked, because the handler
        // reads the guildQuestRoomData field rather than a copy taken during Init.
        DetailBtn.OnClickAsObservable()
        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
        .Subscribe(_ =>
        {
            // クエスト詳細を開く
            var questRoomJoinPop = Instantiate<GameObject>(Singleton<Guild.GuildObjects>.Instance.QuestRoomJoinPre);
            // The popup is parented to the UI canvas and passed to InitRectTransform before the
            // QuestRoomPopup component is initialised.
            questRoomJoinPop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(questRoomJoinPop, UnityEngine.Vector3.one);

            if (guildQuestRoomData.IsJoin)
            {
                var _ctrl = questRoomJoinPop.GetComponent<QuestRoomPopup>();
                // Joinable rooms get Init with the QuestRoomSearchController that was passed into
                // this Init call. Other rooms get InitSolo with the room data only.
                _ctrl.Init(guildQuestRoomData, ctrl);
            }
            else
            {
                var _ctrl = questRoomJoinPop.GetComponent<QuestRoomPopup>();
                _ctrl.InitSolo(guildQuestRoomData);
            }

        });
    }

    // 初回報酬画像Lisner
    public void RewardIconLisner(string questId, string difficultyId)
    {
        // Plays the small OK sound, then rereads the tower bonus from EventMultiQuestMasterData
        // and opens the popup matching mission_bonus_type. A type without a case does nothing
        // beyond the sound.
        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
        var mission_type = CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].mission_bonus_type;
        var mission_id = CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].mission_bonus_id;
        switch (mission_type)
        {
            // アイテム
            case 2:
                // Item popup: name and comment come from the user's itemData by bonus id, and
                // "{0:D4}" pads the id to four digits, so 12 becomes ci0012_tex.
                GameObject popupPrefab = Instantiate<GameObject>(Singleton<GuildObjects>.Instance.ItemPopup);
                popupPrefab.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(popupPrefab, Vector3.one);
                popupPrefab.GetComponent<IconPopup>().titleText.text = Singleton<GameDataManager>.Instance.itemData.itemData[mission_id].name;
                popupPrefab.GetComponent<IconPopup>().detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData[mission_id].comment;
                popupPrefab.GetComponent<IconPopup>().iconLoader.Load(string.Format("/Image/icon/Item/ci{0:D4}_tex", mission_id));
                // The positive button disables the back button and removes the back event
                // registered below. It then waits for the close animation's PopupFlag to become
                // false, and only then re-enables the back button and destroys the popup.
                popupPrefab.GetComponent<IconPopup>().positiveBtn.OnClickAsObservable().Subscribe((a) =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    popupPrefab.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(popupPrefab);
                    });
                }).AddTo(this);
                // The back key runs the same close sequence without calling DeleteLastEvent.
                Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    popupPrefab.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(popupPrefab);
                    });
                }, null);
                break;
            // ルーン
            case 3:
                // Runes and accessories are opened by their extension helpers under the canvas,
                // each given the bonus id.
                RuneExtension.OpenRunePopup(Singleton<GuildObjects>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, mission_id);
                break;
            // アクセサリ
            case 4:
                AccessoryExtension.OpenAccePop(Singleton<GuildObjects>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, mission_id);
                break;
            // ユニット
            case 7:
                // Unit popup: the prefab is instantiated without a parent, the
                // UnitDetailControllerV2 singleton is initialised with the unit's master row, and
                // DestroySceneObject is added to the new popup.
                var unitPopupPrefab = Instantiate<GameObject>(Singleton<GuildObjects>.Instance.UnitDetailPopup);
                Singleton<UnitDetailControllerV2>.Instance.Init(CacheManager.UnitMasterData[mission_id.ToString()]);
                unitPopupPrefab.AddComponent<DestroySceneObject>();
                break;
            // イベントアイテム
            case 9:
                // The event item popup is opened by the shared popup controller and receives no
                // id.
                Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<GuildObjects>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                break;
            // ユーザーアイコン
            case 10:
                // The user icon popup mirrors the item popup. Name and comment come from
                // IconsMasterData, the id is padded into pe####_tex, and its back event also
                // passes SE_NAME.OK_SMALL.
                GameObject popupPrefab2 = Instantiate<GameObject>(Singleton<GuildObjects>.Instance.UserIconPopup);
                popupPrefab2.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(popupPrefab2, Vector3.one);
                popupPrefab2.GetComponent<PlayerIconPopup>().titleText.text = CacheManager.IconsMasterData[mission_id.ToString()].name;
                popupPrefab2.GetComponent<PlayerIconPopup>().detailText.text = CacheManager.IconsMasterData[mission_id.ToString()].comment;
                popupPrefab2.GetComponent<PlayerIconPopup>().iconLoader.Load(string.Format("/Image/icon/User2/pe{0:D4}_tex", mission_id));
                popupPrefab2.GetComponent<PlayerIconPopup>().positiveBtn.OnClickAsObservable().Subscribe((a) =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    popupPrefab2.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(popupPrefab2);
                    });
                }).AddTo(this);
                Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    popupPrefab2.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(popupPrefab2);
                    });
                }, SE_NAME.OK_SMALL, null);
                break;
            // 武器
            case 12:
                // Weapons open a detail popup built by SetWeaponDetail from the bonus id.
                SetWeaponDetail(mission_id);
                break;
            default:
                break;
        }
    }

    private void SetWeaponDetail(int id)
    {
        // Creates the weapon detail popup under the UIController content layer of the canvas
        // rather than the canvas root, and fills it with InitNoUserWeapon. id must be a
        // WeaponMasterData key once converted to a string.
        GameObject obj = Instantiate<GameObject>(Singleton<GuildObjects>.Instance.WeaponDetail);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        var ctrl = obj.GetComponent<WeaponDetailPopupController>();
        ctrl.InitNoUserWeapon(CacheManager.WeaponMasterData[id.ToString()]);
    }

    private IEnumerator JobIconCoroutine(string path)
    {
        // An empty path ends the coroutine before anything is changed. The TrialTower caller
        // always builds a path from a nonzero advantage value.
        if (path == string.Empty) { yield break; }
        // While loading, a loading indicator is attached and the image is cleared and made
        // transparent, so no earlier texture stays visible.
        EnableCharacteristicsJob.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, EnableCharacteristicsJob.transform, null);
        EnableCharacteristicsJob.texture = null;
        var col = EnableCharacteristicsJob.color;
        col.a = 0.0f;
        EnableCharacteristicsJob.color = col;
        // The loop yields one frame at a time until IsDone. The using block disposes the response
        // once the texture has been taken from it.
        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!response.IsDone) { yield return null; }
            if (response.Error == null)
            {
                // The Unity null check skips the assignment if the image was destroyed while
                // waiting. A bundle that is not a Texture2D assigns null.
                var tex = EnableCharacteristicsJob;
                if (tex != null)
                    tex.texture = response.AssetBundle as Texture2D;
            }
        }
        // Alpha is restored and the indicator removed whether or not the load succeeded, so a
        // failed load leaves a null texture at full opacity.
        col.a = 1.0f;
        EnableCharacteristicsJob.color = col;
        EnableCharacteristicsJob.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    private IEnumerator DebuffIconCoroutine(string path)
    {
        // Same sequence as JobIconCoroutine, applied to EnableCharacteristicsState for the tower's
        // advantage debuff icon.
        if (path == string.Empty) { yield break; }
        EnableCharacteristicsState.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, EnableCharacteristicsState.transform, null);
        EnableCharacteristicsState.texture = null;
        var col = EnableCharacteristicsState.color;
        col.a = 0.0f;
        EnableCharacteristicsState.color = col;
        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!response.IsDone) { yield return null; }
            if (response.Error == null)
            {
                var tex = EnableCharacteristicsState;
                if (tex != null)
                    tex.texture = response.AssetBundle as Texture2D;
            }
        }
        col.a = 1.0f;
        EnableCharacteristicsState.color = col;
        EnableCharacteristicsState.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    private IEnumerator RewardIconCoroutine(string path)
    {
        // Same sequence again, applied to FirstClearRewardIcon. Init set its alpha to 1 just
        // before, and it goes to 0 here until the load ends.
        if (path == string.Empty) { yield break; }
        FirstClearRewardIcon.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, FirstClearRewardIcon.transform, null);
        FirstClearRewardIcon.texture = null;
        var col = FirstClearRewardIcon.color;
        col.a = 0.0f;
        FirstClearRewardIcon.color = col;
        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!response.IsDone) { yield return null; }
            if (response.Error == null)
            {
                var tex = FirstClearRewardIcon;
                if (tex != null)
                    tex.texture = response.AssetBundle as Texture2D;
            }
        }
        col.a = 1.0f;
        FirstClearRewardIcon.color = col;
        FirstClearRewardIcon.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    private void SetDropButtonEvent(Button button, int[] data)
    {
        // A null button, null data or a pair shorter than two returns without touching the button.
        // A slot whose icon has no Button component therefore stays as the prefab made it.
        if (button == null || data == null) return;
        if (data.Length < 2) return;

        // Only the three types with a popup, handled by the cases below, get a click handler. Any
        // other type disables the Button component so the slot ignores clicks.
        if (data[0] == 3 || data[0] == 4 || data[0] == 9)
        {
            button.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Subscribe(_ =>
            {
                // data is captured by the closure. data[1] is the id passed to the rune and
                // accessory popups, and the event item popup needs no id.
                switch (data[0])
                {
                    // ルーン
                    case 3:
                        RuneExtension.OpenRunePopup(Singleton<GuildObjects>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, data[1]);
                        break;
                    // アクセサリ
                    case 4:
                        AccessoryExtension.OpenAccePop(Singleton<GuildObjects>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, data[1]);
                        break;
                    // イベントアイテム
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<GuildObjects>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            button.enabled = false;
        }
    }

    public string ChangeFontColor(string text, string color = "red")
    {
        // Wraps text in a rich-text color tag, so ("出撃中", "red") gives <color=red>出撃中</color>.
        // Empty text gives an empty tag pair.
        return "<color=" + color + ">" + text + "</color>";
    }

    public string CheckJoinQuestRoom(GuildQuestRoomData data)
    {
        // Checks run in a fixed order, and the first failure returns its message and clears
        // JoinFlag. The order is: multi unlocked, room not in battle, no password, rank limit,
        // quest unlocked, then fewer than four players. An empty result means every check passed.
        string joinStr = string.Empty;
        LobbyString lobbyStr = new LobbyString();

        // 多次元開催
        if (!Singleton<Config>.Instance.serverConfig.unlockMultiFlg || !Singleton<UserDataController>.Instance.isMultiOpening)
        {
            // Both the server's unlockMultiFlg and the user's isMultiOpening must be true. If
            // either is false, every room is refused with the same message.
            joinStr = "イベントが解放されておりません。";
            JoinFlag = false;
            return joinStr;
        }

        // 出撃中
        if (data.IsBattle)
        {
            joinStr = "出撃中";
            JoinFlag = false;
            return joinStr;
        }

        // パスワード付き
        if (data.password != string.Empty)
        {
            // Any password other than the empty string refuses the room from the list, before rank
            // or quest conditions are checked.
            joinStr = "パスワードが付いています。";
            JoinFlag = false;
            return joinStr;
        }

        // MR制限
        if (data.limit_rank_switch && joinStr == string.Empty && data.limit_rank > Singleton<UserDataController>.Instance.MultiRankId)
        {
            // The rank limit applies only when limit_rank_switch is on. A limit of 30 refuses a
            // user at rank 25 and admits one at rank 30.
            joinStr = "MR制限 : MR" + data.limit_rank.ToString() + "以上に達していません。";
            JoinFlag = false;
            return joinStr;
        }

        // クエスト参加条件が満たされていない場合
        if (!CheckReleaseQuest(data.questType, data.eventType, data.difficulty_id, data.quest_id))
        {
            // CheckReleaseQuest receives the room's difficulty_id as nId and its quest_id as qId.
            joinStr = "クエスト参加条件を満たしていません。";
            JoinFlag = false;
            return joinStr;
        }

        // 参加上限
        if (data.room_player_num >= 4 && joinStr == string.Empty)
        {
            // A room already holding four or more players is refused.
            joinStr = "ルーム人数上限に達しています。";
            JoinFlag = false;
            return joinStr;
        }
        return joinStr;
    }

    public bool CheckReleaseQuest(GameDataManager.QuestType questType, GameDataManager.EventType eventType, int nId, int qId)
    {
        // クエストガードロジック
        switch (questType)
        {
            // Only event multi and multi quests are gated. Every other quest type falls through to
            // the final return true.
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                switch (eventType)
                {
                    case GameDataManager.EventType.Raid:
                        // Raid rank window, where 0 means no bound. Both 0 always passes; only a
                        // max passes ranks up to it; only a min passes ranks from it. With both
                        // set, min 10 and max 50 fail ranks 9 and 51, while ranks 10 to 50 break
                        // out to the final return true.
                        if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank == 0)
                        {
                            return true;
                        }
                        else if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                return false;
                            }
                            return true;
                        }
                        else if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                return false;
                            }
                            return true;
                        }
                        else if ((CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId) || CacheManager.RaidQuestMasterData[qId.ToString()][nId.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return false;
                        }
                        break;
                    case GameDataManager.EventType.GuildRaid:

                        // ディメンション
                        if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(nId, qId) != string.Empty)
                        {
                            // RequiredConditions returns a message for the dimension quest, and
                            // any non-empty message counts as locked.
                            return false;
                        }
                        break;
                    default:
                        // For other event multi quests, a rank below required_lv fails first.
                        // After that the quest passes with no unlock quest, with a record of this
                        // quest, or with a record of the unlock quest at status 1 or more.
                        // Anything else fails.
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return false;
                        }
                        if (CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id == 0 && CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv <= Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return true;
                        }
                        else if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].id.ToString()))
                        {
                            return true;
                        }
                        else if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id.ToString()) && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].unlock_quest_id.ToString()].status >= 1 && Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[qId.ToString()][nId.ToString()].required_lv)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                }
                // Reached only from the Raid and GuildRaid cases when they did not return false,
                // and it leads to the final return true.
                break;

            case GameDataManager.QuestType.MULTIQUEST:
                // Multi quests with unlock_quest 0 and enough rank pass at once. With unlock_quest
                // -1, the user needs a record of this quest or must sit exactly at the rank cap of
                // the quest's category. Any other value needs a record of this quest, or a record
                // of the unlock quest at status 1 or more plus enough rank.
                if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == 0 && CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv <= Singleton<UserDataController>.Instance.MultiRankId)
                {
                    return true;
                }
                else if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == -1)
                {
                    if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].id.ToString()))
                    {
                        return true;
                    }
                    else if (Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()].limit_lv && Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()].limit_lv.ToString()].point)
                    {
                        // At the rank cap, the user's point total must also equal the point value
                        // of the cap rank in MultiRankMasterData. With limit_lv 20, the user must
                        // be at rank 20 holding exactly rank 20's point value.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // An unlock_quest of 0 with too low a rank also lands in this branch, where
                    // only the two user-record checks can pass it.
                    if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].id.ToString()))
                    {
                        return true;
                    }
                    else if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()))
                    {
                        if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()].status >= 1 && Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            default:
                break;
        }

        // Quest types without a gate, and the Raid and GuildRaid cases that did not fail, count as
        // released.
        return true;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
