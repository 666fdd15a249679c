/*
 * Fills a quest-detail panel with cached master data for the quest selected in the BBSManager
 * singleton, and wires up the panel's buttons. Init runs only once: it calls SetQuestData, which
 * picks one builder by quest type and event type, then subscribes the copy and close buttons. Each
 * builder reads the quest's master record and writes the location, name, time limit, stamina,
 * required light and wave count. It calls InitTargetInfoObject before writing boss names and
 * icons, then fills the drop slots through SetDropInfo, the mission rows, the raid figures or the
 * tower reward. The raid builder and the non-tower event path end with SetTime, which replaces the
 * countdown component. DropPopObj holds whichever popup is open, so opening a new one replaces it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace BBS
{
    /// <summary>
    /// Reached through Singleton&lt;BBSQuestInfoController&gt;. Every input comes from other
    /// singletons rather than parameters: BBSManager gives the selected quest, GameDataManager
    /// gives user progress and the clock, and CacheManager gives the master tables.
    /// </summary>
    public class BBSQuestInfoController : Singleton<BBSQuestInfoController>
    {
		/// <summary>
		/// Raid boss HP that fills one gauge bar. SetRaidEventData divides the remaining HP by this
		/// value to get the bar count and uses the remainder for the slider. For example, 250000
		/// remaining gives 2 bars with the slider at 0.5.
		/// </summary>
		private const int RaidBossHealthPer1Gauge = 100000;
        /// <summary>
        /// Set to false by the first Init call, and every later call returns at once. The buttons
        /// therefore get one subscription each, and the panel is not rebuilt for a quest chosen
        /// later.
        /// </summary>
        private bool isFirstInit = true;

        [SerializeField]
        private Button CopyButton;
        [SerializeField]
        private Button CloseButton;
        [SerializeField]
        private Image QuestTypeIcon;
        [SerializeField]
        private Text LocationNameText;
        [SerializeField]
        private Text QuestNameText;
        [SerializeField]
        private Text WaveText;
        [SerializeField]
        private Text StaminaText;
        [SerializeField]
        private Text EventTimeLimit;
        [SerializeField]
        private Text LimitTimeText;
        [SerializeField]
        private Text EventTimeMeasureText;
        [SerializeField]
        private Text NeedLightText;
        [SerializeField]
        private GameObject EmptyTargetBase;
        [SerializeField]
        private GameObject OnlyTargetBase;
        [SerializeField]
        private GameObject DoubleTargetBase;
        /// <summary>
        /// Index 0 is the single-target slot. Indexes 1 and 2 hold the first and second boss when
        /// two targets show, so at least three entries are needed. InitTargetInfoObject reactivates
        /// every entry before each fill.
        /// </summary>
        [SerializeField]
        private RawImage[] TargetImages;
        /// <summary>
        /// InitTargetInfoObject empties each of these before the builders write. That is why the
        /// builders' += on these texts ends up holding just one monster name.
        /// </summary>
        [SerializeField]
        private Text[] TargetTexts;
        [SerializeField]
        private GameObject DropBase;
        /// <summary>
        /// Rare markers for the three recommended drop slots. SetDropInfo sets entries 0 to 2 from
        /// CheckRareDrop, matching DropImages by index.
        /// </summary>
        [SerializeField]
        private GameObject[] RareImages;
        /// <summary>
        /// The three recommended drop icons. An icon opens a popup only when its GameObject also
        /// carries a Button; SetDropButtonEvent skips it otherwise.
        /// </summary>
        [SerializeField]
        private RawImage[] DropImages;
        [SerializeField]
        private GameObject MissionBase;
        [SerializeField]
        private GameObject EmptyMissionBase;
        /// <summary>
        /// Paired by index with MissionTexts. The i-th mission of the master table goes to
        /// MissionTexts[i], and the i-th user clear flag turns MissionClearIcons[i] on when it
        /// equals 1. Both arrays need at least as many entries as the quest has missions.
        /// </summary>
        [SerializeField]
        private GameObject[] MissionClearIcons;
        [SerializeField]
        private Text[] MissionTexts;
        [SerializeField]
        private GameObject OrbIconPrefab;
        [SerializeField]
        private GameObject RaidBase;
        [SerializeField]
        private GameObject RaidHpGaugeIconArea;
        public Sprite[] RaidBossHPOrb;
        [SerializeField]
        private Text RaidPointText;
        [SerializeField]
        private Text RaidGaugeCountText;
        [SerializeField]
        private Slider RaidHpSlider;
        [SerializeField]
        private GameObject MinRaidObject;
        [SerializeField]
        private Text MinRaidPointText;
        /// <summary>
        /// Quest type icons chosen by index: 0 or 1 for story quests (by story type), 2 for multi
        /// quests, 3 for normal events and solo quests, 4 for battle steps, 5 for small raids and
        /// raids, 6 for the trial tower and 7 for guild raids. The shown code needs at least eight
        /// entries.
        /// </summary>
        [SerializeField]
        private Sprite[] QuestTypeSprite;

        /// <summary>
        /// Shown only for trial tower events in SetNormalEventData and hidden in SetDimensionData;
        /// the other builders leave it as it is.
        /// </summary>
        public GameObject CantContinueObject;
        /// <summary>
        /// Tower version of the target panel. InitTargetInfoObject turns it on only when the event
        /// type is TrialTower, and in that case leaves the standard target panel hidden.
        /// </summary>
        public GameObject TowerTargetParent;
        public GameObject TowerEmptyTargetBase;
        public GameObject TowerOnlyTargetBase;
        public GameObject TowerDoubleTargetBase;
        public RawImage[] TowerTargetImages;
        public Text[] TowerTargetTexts;
        /// <summary>
        /// Tower first-clear reward row. It is filled and shown only on the trial tower path of
        /// SetNormalEventData, where the got icon appears only when the user's first-clear status
        /// equals 2.
        /// </summary>
        public GameObject TowerRewardObject;
        public GameObject TowerRewardGetIconObject;
        public RawImage TowerRewardIcon;
        public Text TowerRewardText;

        /// <summary>
        /// Shown only by SetDimensionData, where a click opens the guild raid item list built from
        /// GuildRaidItemListPopupPrefab; every other builder hides it.
        /// </summary>
        public Button GuldRaidPopButton;
        public GameObject GuildRaidItemListPopupPrefab;

		/// <summary>
		/// The popup currently open from this panel: either a drop item popup or the guild raid
		/// list. Each new popup destroys the one held here first, so at most one is tracked at a
		/// time.
		/// </summary>
		private GameObject DropPopObj;

        private void Start()
        {
        }

        private enum OrbKind
        {
            Large = 0,
            Middle = 1,
            Small = 2
        }

        ///<summary>
        ///クエスト詳細初期化
        ///</summary>
        public void Init()
        {
            if(!isFirstInit)
            {
                return;
            }
            // Cleared before the build starts. If SetQuestData throws on a missing table key, a
            // later Init still returns early and does not retry.
            isFirstInit = false;
            // Fills all panel content before the buttons are wired. Both button streams below use
            // Where, First and Repeat. First ends the stream after one click that passes the
            // filter, and Repeat subscribes again, so each passing click is handled once. A click
            // made with two or more touches, or with Escape held, is dropped.
            SetQuestData();
            //コピーボタンのイベント設定
            CopyButton.OnClickAsObservable()
            //タッチが2点未満、かつ、非スリープ表示の時のみ反応させる
            .Where(_ => (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape))
            .First()
            //タッチが2点未満、かつ、非スリープ表示の時のみ反応させる(タッチ位置とスリープ表示切替検知にズレがあるので2つ目に検知した場合は受付けない)
            .Repeat()
            .Subscribe(_ =>
            {
                // Builds a share link for the current quest from BBSManager's quest id, quest
                // type, difficulty id, event type and story id; the two trailing arguments are
                // passed as 0.
                BBSLinkCreater.CreateLinkAndCopy(
                    Singleton<BBSManager>.Instance.QuestID,
                    (int)Singleton<BBSManager>.Instance.QuestType,
                    Singleton<BBSManager>.Instance.DifficultyID,
                    (int)Singleton<BBSManager>.Instance.EventType,
                    Singleton<BBSManager>.Instance.StoryID,
                    0, 0
                );
            });
            //閉じるボタンのイベント設定
            CloseButton.OnClickAsObservable()
            //タッチが2点未満、かつ、非スリープ表示の時のみ反応させる
            .Where(_ => (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape))
            .First()
            //タッチが2点未満、かつ、非スリープ表示の時のみ反応させる(タッチ位置とスリープ表示切替検知にズレがあるので2つ目に検知した場合は受付けない)
            .Repeat()
            .Subscribe(_ =>
            {
                // Closing only clears the animator's QuestInfoFlag. The panel content and
                // subscriptions stay in place for the next time it opens.
                Singleton<BBSManager>.Instance.MainAnim.SetBool("QuestInfoFlag", false);
            });
        }

        ///<summary>
        ///クエスト情報取得
        ///</summary>
        private void SetQuestData()
        {
            // A quest type without a case here leaves every field as the scene set it.
            switch (Singleton<BBSManager>.Instance.QuestType)
            {
                case GameDataManager.QuestType.QUEST:
                    SetQestData();
                    break;
                case GameDataManager.QuestType.BATTLESTEP:
                    SetBattleStepData();
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    SetMultiQestData();
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    // Event multi quests split further by event type. Raid and GuildRaid have
                    // their own builders; every other event type, including SmallRaid and
                    // TrialTower, goes to SetNormalEventData.
                    if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.Raid)
                    {
                        SetRaidEventData();
                    }
                    else if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.GuildRaid)
                    {
                        SetDimensionData();
                    }
                    else
                    {
                        SetNormalEventData();
                    }
                    break;
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    SetSoloExperienceData();
                    break;
            }
        }

        ///<summary>
        ///クエスト情報取得
        ///</summary>
        private void SetQestData()
        {
            // Story quests key the quest table by story id then quest id, and the zone table by
            // difficulty id then quest id. The quest record supplies only the name; the zone
            // record supplies the limits, bosses, drops, waves and missions.
            var questData = CacheManager.QuestMasterData[Singleton<BBSManager>.Instance.StoryID.ToString()][Singleton<BBSManager>.Instance.QuestID.ToString()];
            var zoneData = CacheManager.ZoneMasterData[Singleton<BBSManager>.Instance.DifficultyID.ToString()][Singleton<BBSManager>.Instance.QuestID.ToString()];

            // Defaults used when no story group contains the story id. Type 1 selects sprite 0,
            // and facility 1 is looked up for the location name.
            int storyType = 1;
            int facilityID = 1;
            // StoryMasterData is a table of tables. The first inner table that holds the story id
            // supplies the type and facility, and the search stops there.
            foreach (var storyData in CacheManager.StoryMasterData.Values)
            {
                if (storyData.ContainsKey(Singleton<BBSManager>.Instance.StoryID.ToString()))
                {
                    storyType = storyData[Singleton<BBSManager>.Instance.StoryID.ToString()].type;
                    facilityID = storyData[Singleton<BBSManager>.Instance.StoryID.ToString()].facility_id;
                    break;
                }
            }

            // Same search over the facility groups. If no group holds the facility id,
            // LocationNameText keeps its previous text.
            foreach (var facilityData in CacheManager.FacilityMasterData.Values)
            {
                if (facilityData.ContainsKey(facilityID.ToString()))
                {
                    LocationNameText.text = facilityData[facilityID.ToString()].name;
                    break;
                }
            }
            QuestTypeIcon.sprite = storyType == 1 ? QuestTypeSprite[0] : QuestTypeSprite[1];

            // Story quests have no event countdown, so the parent of the countdown text is hidden.
            EventTimeLimit.transform.parent.gameObject.SetActive(false);
            LimitTimeText.text = SetLimitTime(zoneData.timelimit);
            QuestNameText.text = questData.name;
            StaminaText.text = zoneData.stamina.ToString();
            // A required light of zero or less is shown as a dash.
            NeedLightText.text = zoneData.required_light > 0 ? zoneData.required_light.ToString() : "-";

            //表示するターゲットの数を計算する
            int targetCount = 0;
            // Only nonzero boss ids are counted, so targetCount is 0, 1 or 2. The switch below
            // reads boss01 for one target and both ids for two.
            if (zoneData.boss01_id != 0) targetCount++;
            if (zoneData.boss02_id != 0) targetCount++;

            //表示するターゲットの数に応じて、表示内容を切り替える
            InitTargetInfoObject(targetCount);
            // One target fills slot 0, and two targets fill slots 1 and 2, matching the base that
            // InitTargetInfoObject turned on. Each icon path pads the monster base id to four
            // digits, so base id 37 becomes mm0037_tex.
            switch (targetCount)
            {
                case 0:
                    break;
                case 1:
                    TargetTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zoneData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zoneData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
                case 2:
                    TargetTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zoneData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zoneData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    TargetTexts[2].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zoneData.boss02_id.ToString()].base_id.ToString()].name;
                    TargetImages[2].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[zoneData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
            }
            DropBase.SetActive(true);
            // Non-event quests pass the default event id 0 and EventType.None.
            SetDropInfo(
                zoneData.id,
                GameDataManager.QuestType.QUEST
            );
            // The wave count is the number of entries in the zone's wave table.
            WaveText.text = CacheManager.ZoneWaveMasterData[zoneData.id.ToString()].Count.ToString();
            int i = 0;
            // i walks the master missions and the user's clear flags in step. If the user has no
            // record for the zone, every flag counts as 0 and every clear icon is hidden.
            foreach (var missionData in CacheManager.ZoneMissionMasterData[zoneData.id.ToString()])
            {
                MissionTexts[i].text = missionData.Value.summery;
                int clearData = 0;
                if (Singleton<GameDataManager>.Instance.userZoneMissionData.missionData.ContainsKey(zoneData.id.ToString()))
                {
                    clearData = Singleton<GameDataManager>.Instance.userZoneMissionData.missionData[zoneData.id.ToString()][i];
                }
                if(clearData == 1)
                {
                    MissionClearIcons[i].SetActive(true);
                }
                else
                {
                    MissionClearIcons[i].SetActive(false);
                }
                i++;
            }
            // The panel objects are shared across quest types, so the raid-only parts and the
            // guild raid button are hidden here.
            MinRaidObject.SetActive(false);
            RaidBase.SetActive(false);
            GuldRaidPopButton.gameObject.SetActive(false);
        }

        ///<summary>
        ///ベビークエスト情報取得
        ///</summary>
        private void SetBattleStepData()
        {
            // Battle step records sit in one table keyed by difficulty id then quest id, and carry
            // the name, limits and bosses themselves.
            var questData = CacheManager.BattleStepDifficultyMasterData[Singleton<BBSManager>.Instance.DifficultyID.ToString()][Singleton<BBSManager>.Instance.QuestID.ToString()];

            QuestTypeIcon.sprite = QuestTypeSprite[4];
            EventTimeLimit.transform.parent.gameObject.SetActive(false);
            LimitTimeText.text = SetLimitTime(questData.timelimit);
            QuestNameText.text = questData.name;
            StaminaText.text = questData.stamina.ToString();
            NeedLightText.text = questData.required_light > 0 ? questData.required_light.ToString() : "-";

            //表示するターゲットの数を計算する
            int targetCount = 0;
            if (questData.boss01_id != 0) targetCount++;
            if (questData.boss02_id != 0) targetCount++;

            //表示するターゲットの数に応じて、表示内容を切り替える
            InitTargetInfoObject(targetCount);
            switch (targetCount)
            {
                case 0:
                    break;
                case 1:
                    TargetTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
                case 2:
                    TargetTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    TargetTexts[2].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss02_id.ToString()].base_id.ToString()].name;
                    TargetImages[2].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
            }
            DropBase.SetActive(true);
            SetDropInfo(
                questData.id,
                GameDataManager.QuestType.BATTLESTEP
            );
            WaveText.text = CacheManager.BattleStepWaveMasterData[questData.id.ToString()].Count.ToString();
            // Battle steps have no missions: the empty-mission panel is shown and every mission
            // text is hidden.
            MissionBase.SetActive(true);
            EmptyMissionBase.SetActive(true);
            foreach (var text in MissionTexts)
            {
                text.gameObject.SetActive(false);
            }
            MinRaidObject.SetActive(false);
            RaidBase.SetActive(false);
            GuldRaidPopButton.gameObject.SetActive(false);
        }

        ///<summary>
        ///フレンドクエスト情報取得
        ///</summary>
        private void SetMultiQestData()
        {
            // Multi quests are keyed by difficulty id then quest id. The location name comes from
            // the background table through bg_id.
            var questData = CacheManager.MultiQuestMasterData[Singleton<BBSManager>.Instance.DifficultyID.ToString()][Singleton<BBSManager>.Instance.QuestID.ToString()];

            LocationNameText.text = CacheManager.BgLocationMasterData[questData.bg_id.ToString()].name;
            QuestTypeIcon.sprite = QuestTypeSprite[2];
            EventTimeLimit.transform.parent.gameObject.SetActive(false);
            LimitTimeText.text = SetLimitTime(questData.timelimit);
            QuestNameText.text = questData.name;
            StaminaText.text = questData.stamina.ToString();
            NeedLightText.text = questData.required_light > 0 ? questData.required_light.ToString() : "-";

            //表示するターゲットの数を計算する
            int targetCount = 0;
            if (questData.boss01_id != 0) targetCount++;
            if (questData.boss02_id != 0) targetCount++;

            //表示するターゲットの数に応じて、表示内容を切り替える
            InitTargetInfoObject(targetCount);
            switch (targetCount)
            {
                case 0:
                    break;
                case 1:
                    TargetTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
                case 2:
                    TargetTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    TargetTexts[2].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss02_id.ToString()].base_id.ToString()].name;
                    TargetImages[2].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[questData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
            }
            DropBase.SetActive(true);
            SetDropInfo(
                questData.id,
                GameDataManager.QuestType.MULTIQUEST
            );
            //表示ウェーブ数 = 実際に戦闘するウェーブ数
            WaveText.text = CacheManager.MultiQuestWaveMasterData[ Singleton<BBSManager>.Instance.QuestID.ToString()].Count.ToString();
            int i = 0;
            // The master missions, like the waves above, are keyed by the selected QuestID, while
            // the user's clear flags are keyed by the record's own id.
            foreach (var missionData in CacheManager.MultiQuestMissionMasterData[Singleton<BBSManager>.Instance.QuestID.ToString()])
            {
                MissionTexts[i].text = missionData.Value.summery;
                int clearData = 0;
                if (Singleton<GameDataManager>.Instance.userMultiQuestMissionData.missionData.ContainsKey(questData.id.ToString()))
                {
                    clearData = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.missionData[questData.id.ToString()][i];
                }
                if (clearData == 1)
                {
                    MissionClearIcons[i].SetActive(true);
                }
                else
                {
                    MissionClearIcons[i].SetActive(false);
                }
                i++;
            }
            MinRaidObject.SetActive(false);
            RaidBase.SetActive(false);
            GuldRaidPopButton.gameObject.SetActive(false);
        }

        ///<summary>
        ///期間限定クエスト情報取得
        ///</summary>
        private void SetNormalEventData()
        {
            // Event quests are keyed the other way round: quest id first, then difficulty id.
            var multiQuestData = CacheManager.EventMultiQuestMasterData[Singleton<BBSManager>.Instance.QuestID.ToString()][Singleton<BBSManager>.Instance.DifficultyID.ToString()];

            LocationNameText.text = CacheManager.BgLocationMasterData[multiQuestData.bg_id.ToString()].name;
            if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.SmallRaid)
            {
                QuestTypeIcon.sprite = QuestTypeSprite[5];
            }
            else if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.TrialTower)
            {
                QuestTypeIcon.sprite = QuestTypeSprite[6];
            }
            else
            {
                QuestTypeIcon.sprite = QuestTypeSprite[3];
            }
            // The countdown parent shows for every event type except TrialTower, and
            // CantContinueObject shows only for TrialTower.
            EventTimeLimit.transform.parent.gameObject.SetActive(Singleton<BBSManager>.Instance.EventType != GameDataManager.EventType.TrialTower);
            CantContinueObject.SetActive(Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.TrialTower);
            LimitTimeText.text = SetLimitTime(multiQuestData.time_limit);
            QuestNameText.text = multiQuestData.name;
            StaminaText.text = multiQuestData.stamina.ToString();
            NeedLightText.text = multiQuestData.required_light > 0 ? multiQuestData.required_light.ToString() : "-";
            // A trial tower floor with zero stamina hides the stamina row; for every other event
            // type a zero is shown as it is.
            if(multiQuestData.stamina == 0 && Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.TrialTower)
            {
                StaminaText.transform.parent.gameObject.SetActive(false);
            }

            //表示するターゲットの数を計算する
            int targetCount = 0;
            if (multiQuestData.boss01_id != 0) targetCount++;
            if (multiQuestData.boss02_id != 0) targetCount++;
            //表示するターゲットの数に応じて、表示内容を切り替える
            InitTargetInfoObject(targetCount);
            // The trial tower writes to the tower panel, using slot 0 for one target and slots 0
            // and 1 for two. The standard panel uses slot 0, or slots 1 and 2.
            if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.TrialTower)
            {
                switch (targetCount)
                {
                    case 0:
                        break;
                    case 1:
                        TowerTargetTexts[0].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss01_id.ToString()].base_id.ToString()].name;
                        TowerTargetImages[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                        break;
                    case 2:
                        TowerTargetTexts[0].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss01_id.ToString()].base_id.ToString()].name;
                        TowerTargetImages[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                        TowerTargetTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss02_id.ToString()].base_id.ToString()].name;
                        TowerTargetImages[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                        break;
                }
            }
            else
            {
                switch (targetCount)
                {
                    case 0:
                        break;
                    case 1:
                        TargetTexts[0].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss01_id.ToString()].base_id.ToString()].name;
                        TargetImages[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                        break;
                    case 2:
                        TargetTexts[1].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss01_id.ToString()].base_id.ToString()].name;
                        TargetImages[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                        TargetTexts[2].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss02_id.ToString()].base_id.ToString()].name;
                        TargetImages[2].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[multiQuestData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                        break;
                }
            }

            // Event waves and missions are keyed by difficulty id alone.
            WaveText.text = CacheManager.EventQuestWaveMasterData[Singleton<BBSManager>.Instance.DifficultyID.ToString()].Count.ToString();

            // The trial tower shows the first-clear reward instead of drops and missions. The
            // mission area, taken as the parent of the first clear icon, is hidden, and DropBase
            // is not changed on this path.
            if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.TrialTower)
            {
                MissionClearIcons[0].transform.parent.gameObject.SetActive(false);
                TowerRewardObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(TowerRewardIcon, multiQuestData.mission_bonus_type, multiQuestData.mission_bonus_id, false);
                // The reward text is the asset name, a multiplication sign and the amount. An
                // amount of 3 reads as the name followed by ×3.
                TowerRewardText.text = AssetString.GetAssetName((ASSET_TYPE)multiQuestData.mission_bonus_type, multiQuestData.mission_bonus_id) + "×" + multiQuestData.mission_bonus_value.ToString();
                // With no first-clear record for this quest, the got icon is hidden; with a
                // record, it shows only for status 2.
                if (Singleton<GameDataManager>.Instance.userEventFirstClearData.Data.ContainsKey(multiQuestData.id.ToString()))
                {
                    TowerRewardGetIconObject.SetActive(Singleton<GameDataManager>.Instance.userEventFirstClearData.Data[multiQuestData.id.ToString()].status == 2);
                }
                else
                {
                    TowerRewardGetIconObject.SetActive(false);
                }
            }
            else
            {
                DropBase.SetActive(true);
                SetDropInfo(
                multiQuestData.id,
                GameDataManager.QuestType.EVENTMULTIQUEST,
                multiQuestData.event_id,
                Singleton<BBSManager>.Instance.EventType
            );
                // Same index pairing as the other mission loops, with the user flags read from the
                // event multi quest store under the record id.
                int i = 0;
                foreach (var missionData in CacheManager.EventQuestMissionMasterData[Singleton<BBSManager>.Instance.DifficultyID.ToString()])
                {
                    MissionTexts[i].text = missionData.Value.summery;
                    int clearData = 0;
                    if (Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.missionData.ContainsKey(multiQuestData.id.ToString()))
                    {
                        clearData = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.missionData[multiQuestData.id.ToString()][i];
                    }
                    if (clearData == 1)
                    {
                        MissionClearIcons[i].SetActive(true);
                    }
                    else
                    {
                        MissionClearIcons[i].SetActive(false);
                    }
                    i++;
                }
            }


            // Small raids show, through MinRaidObject, the raid points this quest gives; other
            // events hide it.
            if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.SmallRaid)
            {
                MinRaidObject.SetActive(true);
                MinRaidPointText.text = multiQuestData.raid_point.ToString();
            }
            else
            {
                MinRaidObject.SetActive(false);
            }
            RaidBase.SetActive(false);
            GuldRaidPopButton.gameObject.SetActive(false);
            // The trial tower skips SetTime, so its countdown parent stays hidden and no countdown
            // component is added for it here.
            if (Singleton<BBSManager>.Instance.EventType != GameDataManager.EventType.TrialTower)
            {
                SetTime(
                multiQuestData.event_id,
                Singleton<BBSManager>.Instance.EventType
            );
            }
        }

        ///<summary>
        ///合同クエスト情報取得
        ///</summary>
        private void SetDimensionData()
        {
            // Guild raid quests are keyed by difficulty id then quest id, and use icon 7.
            var masterData = CacheManager.DimensionQuestMasterData[Singleton<BBSManager>.Instance.DifficultyID.ToString()][Singleton<BBSManager>.Instance.QuestID.ToString()];

            LocationNameText.text = CacheManager.BgLocationMasterData[masterData.bg_id.ToString()].name;
            QuestTypeIcon.sprite = QuestTypeSprite[7];
            EventTimeLimit.transform.parent.gameObject.SetActive(false);
            CantContinueObject.SetActive(false);
            LimitTimeText.text = SetLimitTime(masterData.time_limit);
            QuestNameText.text = masterData.name;
            StaminaText.text = masterData.stamina.ToString();
            NeedLightText.text = masterData.required_light > 0 ? masterData.required_light.ToString() : "-";

            //表示するターゲットの数を計算する
            int targetCount = 0;
            if (masterData.boss01_id != 0) targetCount++;
            if (masterData.boss02_id != 0) targetCount++;

            //表示するターゲットの数に応じて、表示内容を切り替える
            InitTargetInfoObject(targetCount);
            switch (targetCount)
            {
                case 0:
                    break;
                case 1:
                    TargetTexts[0].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
                case 2:
                    TargetTexts[1].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    TargetTexts[2].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss02_id.ToString()].base_id.ToString()].name;
                    TargetImages[2].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
            }

            WaveText.text = CacheManager.DimensionWaveMasterData[Singleton<BBSManager>.Instance.DifficultyID.ToString()].Count.ToString();
            int i = 0;
            // Guild raids show no recommended drops; their rewards are reached through the guild
            // raid button instead.
            DropBase.SetActive(false);
            // Missions are keyed by QuestID while the waves above are keyed by difficulty id. The
            // user flags come from the guild raid store under the record id.
            foreach (var missionData in CacheManager.DimensionMissionMasterData[Singleton<BBSManager>.Instance.QuestID.ToString()])
            {
                MissionTexts[i].text = missionData.Value.summery;
                int clearData = 0;
                if (Singleton<GameDataManager>.Instance.userGuildRaidMissionData.missionData.ContainsKey(masterData.id.ToString()))
                {
                    clearData = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.missionData[masterData.id.ToString()][i];
                }
                if (clearData == 1)
                {
                    MissionClearIcons[i].SetActive(true);
                }
                else
                {
                    MissionClearIcons[i].SetActive(false);
                }
                i++;
            }

            MinRaidObject.SetActive(false);
            RaidBase.SetActive(false);
            GuldRaidPopButton.gameObject.SetActive(true);
            // A click passing the usual touch and Escape filter destroys any open popup and builds
            // the item list under the UI canvas. It then resets the list's RectTransform with
            // scale one and hands the quest record to the list's controller.
            GuldRaidPopButton.OnClickAsObservable()
                .Where(_=>(Input.touchCount<2)&&(!Input.GetKey(KeyCode.Escape)))
                .First()
                .Repeat()
                .Subscribe(_=>{
                    if(DropPopObj!=null){
                        Destroy(DropPopObj);
                    }
                    DropPopObj=Instantiate(GuildRaidItemListPopupPrefab);
                    DropPopObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(DropPopObj, Vector3.one);
                    DropPopObj.GetComponent<GuildRaidRewardAwakeItemListController>().Init(masterData);
                });
        }

        ///<summary>
        ///レイドクエスト情報取得
        ///</summary>
        public void SetRaidEventData()
        {
            // Raid quests are keyed by quest id then difficulty id, and use icon 5, the same as
            // small raids.
            var raidQuestData = CacheManager.RaidQuestMasterData[Singleton<BBSManager>.Instance.QuestID.ToString()][Singleton<BBSManager>.Instance.DifficultyID.ToString()];

            LocationNameText.text = CacheManager.BgLocationMasterData[raidQuestData.bg_id.ToString()].name;
            QuestTypeIcon.sprite = QuestTypeSprite[5];
            EventTimeLimit.transform.parent.gameObject.SetActive(true);
            // The time limit comes from the event's live raid data in BBSManager rather than from
            // the quest record. With no entry for the event, eventData stays null and the limit
            // shown is 0.
            RaidEventData eventData = null;
            if (Singleton<BBSManager>.Instance.BBSEventData.raidData.ContainsKey(raidQuestData.event_id))
            {
                eventData = Singleton<BBSManager>.Instance.BBSEventData.raidData[raidQuestData.event_id];
            }
            int timeLimit = eventData != null ? eventData.time_limit : 0;
            LimitTimeText.text = SetLimitTime(timeLimit);
            QuestNameText.text = raidQuestData.name;
            StaminaText.text = raidQuestData.stamina.ToString();
            NeedLightText.text = "-";

            //表示するターゲットの数を計算する
            int targetCount = 0;
            // Raids have a single boss field, so targetCount is 0 or 1 and only slot 0 is ever
            // written.
            if (raidQuestData.raidboss_id != 0) targetCount++;
            InitTargetInfoObject(targetCount);

            if (raidQuestData.raidboss_id != 0)
            {
                TargetTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[raidQuestData.raidboss_id.ToString()].base_id.ToString()].name;
                TargetImages[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[raidQuestData.raidboss_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
            }
            DropBase.SetActive(true);
            SetDropInfo(
                raidQuestData.id,
                GameDataManager.QuestType.EVENTMULTIQUEST,
                raidQuestData.event_id,
                GameDataManager.EventType.Raid
            );
            // Raids always show one wave and no missions; both mission panels are hidden.
            WaveText.text = "1";
            MissionBase.SetActive(false);
            EmptyMissionBase.SetActive(false);
            MinRaidObject.SetActive(false);
            RaidBase.SetActive(true);
            if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(raidQuestData.event_id.ToString()))
            {
                RaidPointText.text = Singleton<GameDataManager>.Instance.userRaidEventData.Data[raidQuestData.event_id.ToString()].point.ToString();
            }
            else
            {
                //プレイヤーのレイドポイント初期値 = 0
                RaidPointText.text = "0";
            }

            #region レイドゲージ処理
            // The remaining HP is part 1's hp minus its damage. It is read only when raid_instance
            // is an object; otherwise it stays 0.
            long raidBossHpRemain = 0;
            if ((eventData != null) && (eventData.raid_instance.IsObject))
            {
                raidBossHpRemain = eventData.raid_instance["parts"]["1"]["hp"].ToInt64() -
                    eventData.raid_instance["parts"]["1"]["damage"].ToInt64();
            }
            // The bar count is the whole number of gauges left and the slider shows the remainder.
            // For example, 250000 remaining gives 2 bars and a remainder of 50000, so the slider
            // sits at 0.5.
            long currentGauge = raidBossHpRemain / RaidBossHealthPer1Gauge;//現在のレイドゲージの数
            raidBossHpRemain = raidBossHpRemain % RaidBossHealthPer1Gauge;
            // An exact multiple shows as one bar fewer with a full slider, rather than an empty
            // one. For example, 300000 gives 3 bars and 0, adjusted to 2 bars at 1.0. Zero HP
            // stays at 0 bars and 0.0.
            if ((raidBossHpRemain == 0) && (currentGauge != 0))
            {
                raidBossHpRemain = RaidBossHealthPer1Gauge;
                currentGauge--;
            }

            //ゲージ量増減
            RaidHpSlider.value = (float)raidBossHpRemain / RaidBossHealthPer1Gauge;
            // The bar count is written with group separators and no decimals.
            RaidGaugeCountText.text = string.Format("{0:#,0}", currentGauge);

            #endregion

            SetTime(raidQuestData.event_id, GameDataManager.EventType.Raid);
            GuldRaidPopButton.gameObject.SetActive(false);
        }

        ///<summary>
        ///ソロ限定クエスト情報取得
        ///</summary>
        private void SetSoloExperienceData()
        {
            // Solo quests are keyed by quest id alone, and share icon 3 with normal events.
            var masterData = CacheManager.ExperienceZoneMasterData[Singleton<BBSManager>.Instance.QuestID.ToString()];

            LocationNameText.text = CacheManager.BgLocationMasterData[masterData.bg_id.ToString()].name;
            QuestTypeIcon.sprite = QuestTypeSprite[3];
            EventTimeLimit.transform.parent.gameObject.SetActive(false);
            LimitTimeText.text = SetLimitTime(masterData.timelimit);
            QuestNameText.text = masterData.name;
            StaminaText.text = masterData.stamina.ToString();
            // Solo quests always show a dash for required light.
            NeedLightText.text= "-";

            //表示するターゲットの数を計算する
            int targetCount = 0;
            if (masterData.boss01_id != 0) targetCount++;
            if (masterData.boss02_id != 0) targetCount++;

            //表示するターゲットの数に応じて、表示内容を切り替える
            InitTargetInfoObject(targetCount);
            switch (targetCount)
            {
                case 0:
                    break;
                case 1:
                    TargetTexts[0].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
                case 2:
                    TargetTexts[1].text += CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss01_id.ToString()].base_id.ToString()].name;
                    TargetImages[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    TargetTexts[2].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss02_id.ToString()].base_id.ToString()].name;
                    TargetImages[2].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[masterData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
                    break;
            }
            DropBase.SetActive(true);
            SetDropInfo(
                masterData.id,
                GameDataManager.QuestType.SOLOEXPERIENCEQUEST
            );
            WaveText.text = CacheManager.ExperienceZoneWaveMasterData[ Singleton<BBSManager>.Instance.QuestID.ToString()].Count.ToString();
            int i = 0;
            foreach (var missionData in CacheManager.ExperienceZoneMissionMasterData[Singleton<BBSManager>.Instance.QuestID.ToString()])
            {
                MissionTexts[i].text = missionData.Value.summery;
                int clearData = 0;
                if (Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.missionData.ContainsKey(masterData.id.ToString()))
                {
                    clearData = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.missionData[masterData.id.ToString()][i];
                }
                if (clearData == 1)
                {
                    MissionClearIcons[i].SetActive(true);
                }
                else
                {
                    MissionClearIcons[i].SetActive(false);
                }
                i++;
            }
            // This builder leaves MinRaidObject, RaidBase and CantContinueObject as they were.
            GuldRaidPopButton.gameObject.SetActive(false);
        }

        ///<summary>
        ///クエスト情報詳細ターゲット表示状態変更
        ///</summary>
        private void InitTargetInfoObject(int targetCount)
        {
            // Hides both target panels and all their bases, reactivates every icon and empties
            // every text, so nothing from a previous fill stays visible.
            EmptyTargetBase.transform.parent.gameObject.SetActive(false);
            EmptyTargetBase.SetActive(false);
            OnlyTargetBase.SetActive(false);
            DoubleTargetBase.SetActive(false);
            for (int i = 0; i < TargetImages.Length; i++)
            {
                TargetImages[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < TargetTexts.Length; i++)
            {
                TargetTexts[i].text = string.Empty;
            }

            TowerTargetParent.SetActive(false);
            TowerEmptyTargetBase.SetActive(false);
            TowerOnlyTargetBase.SetActive(false);
            TowerDoubleTargetBase.SetActive(false);
            for (int i = 0; i < TowerTargetImages.Length; i++)
            {
                TowerTargetImages[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < TowerTargetTexts.Length; i++)
            {
                TowerTargetTexts[i].text = string.Empty;
            }


            // Only the panel for the current event type is then shown. For two tower targets, both
            // the single and the double tower bases are switched on, while the standard panel
            // shows only its double base.
            if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.TrialTower)
            {
                TowerTargetParent.SetActive(true);
                if (targetCount == 0)
                {
                    TowerEmptyTargetBase.SetActive(true);
                }
                if (targetCount == 1)
                {
                    TowerOnlyTargetBase.SetActive(true);
                }
                if (targetCount == 2)
                {
                    TowerOnlyTargetBase.SetActive(true);
                    TowerDoubleTargetBase.SetActive(true);
                }
            }
            else
            {
                EmptyTargetBase.transform.parent.gameObject.SetActive(true);
                if (targetCount == 0)
                {
                    EmptyTargetBase.SetActive(true);
                }
                if (targetCount == 1)
                {
                    OnlyTargetBase.SetActive(true);
                }
                if (targetCount == 2)
                {
                    DoubleTargetBase.SetActive(true);
                }
            }

        }

        ///<summary>
        ///期間限定クエスト残り時間セット
        ///</summary>
        public void SetTime(int eventID, GameDataManager.EventType eventType)
        {
            //既にコントローラがあるならば削除
            if (gameObject.GetComponent<BBSEventTimeController>())
            {
                // Unity's Destroy removes the old countdown at the end of the frame. The new
                // component below is used through its own reference, so it does not depend on that
                // timing.
                Destroy(gameObject.GetComponent<BBSEventTimeController>());
            }
            // Each call adds a fresh countdown bound to the event time texts. Paths that return
            // early write 0 seconds into those texts and never call Init on the new component.
            BBSEventTimeController eventTimeController = gameObject.AddComponent<BBSEventTimeController>();
            eventTimeController.timeText = EventTimeLimit;
            eventTimeController.timeMeasureText = EventTimeMeasureText;
            // Both clocks come from GameDataManager: the DateTime feeds the daily schedules and
            // the unix time feeds the fixed end times.
            DateTime currentTime = Singleton<GameDataManager>.Instance.GetCurrentDateTime();
            long currentunixtime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();
            switch (eventType)
            {
                case GameDataManager.EventType.Raid:
                    // A raid missing from BBSManager's event data, or outside its event time,
                    // shows 0 seconds.
                    if (!Singleton<BBSManager>.Instance.BBSEventData.raidData.ContainsKey(eventID))
                    {
                        eventTimeController.timeText.text = "0";
                        eventTimeController.timeMeasureText.text = "秒";
                        return;
                    }
                    if (!EventTimeManager.CheckRaidEventTime(eventID, eventType))
                    {
                        eventTimeController.timeText.text = "0";
                        eventTimeController.timeMeasureText.text = "秒";
                        return;
                    }
                    RaidEventData raidEvent = Singleton<BBSManager>.Instance.BBSEventData.raidData[eventID];
                    switch (raidEvent.schedule_type)
                    {
                        case 1: //固定時間
                            // Fixed schedule: schedule_value02 is read as an end unix time, so
                            // setTime is the number of seconds left until then.
                            eventTimeController.setTime = raidEvent.schedule_value02 - (int)currentunixtime;
                            break;
                        case 2: //毎日
                            int oneDay = 24 * 60 * 60;
                            // Daily schedule: seconds left until midnight of currentTime. At
                            // 21:30:00 this is 86400 − 77400 = 9000.
                            eventTimeController.setTime = oneDay - ((currentTime.Hour * 60 * 60) + (currentTime.Minute * 60) + currentTime.Second);
                            break;
                        case 3: //毎日(時刻指定)
                            // Timed daily schedule: the end time of day in seconds, value02,
                            // minus the seconds elapsed since midnight. The result can be
                            // negative if the end time has already passed today.
                            eventTimeController.setTime = raidEvent.schedule_value02 - ((currentTime.Hour * 60 * 60) + (currentTime.Minute * 60) + currentTime.Second);
                            break;
                    }
                    break;
                case GameDataManager.EventType.SmallRaid:
                    if (!Singleton<BBSManager>.Instance.BBSEventData.collectData.ContainsKey(eventID))
                    {
                        eventTimeController.timeText.text = "0";
                        eventTimeController.timeMeasureText.text = "秒";
                        return;
                    }
                    CollectEventData smollraidEvent = Singleton<BBSManager>.Instance.BBSEventData.collectData[eventID];
                    // Small raids take schedule_value05 as the end unix time, whatever their
                    // schedule type.
                    if (EventTimeManager.CheckRaidEventTime(smollraidEvent.event_id, GameDataManager.EventType.SmallRaid))
                    {
                        eventTimeController.setTime = smollraidEvent.schedule_value05 - (int)currentunixtime;
                    }
                    else
                    {
                        eventTimeController.timeText.text = "0";
                        eventTimeController.timeMeasureText.text = "秒";
                        return;
                    }
                    break;
                case GameDataManager.EventType.GuildRaid:
                    // Guild raids count down to quarter_end in GameDataManager's guildRaidData for
                    // this event. The long difference is narrowed to int with Convert.ToInt32.
                    eventTimeController.setTime = Convert.ToInt32((Singleton<GameDataManager>.Instance.guildRaidData.dimensionData[eventID].quarter_end - currentunixtime)); ;
                    break;
                default:
                    if (!Singleton<BBSManager>.Instance.BBSEventData.collectData.ContainsKey(eventID))
                    {
                        eventTimeController.timeText.text = "0";
                        eventTimeController.timeMeasureText.text = "秒";
                        return;
                    }
                    CollectEventData questEvent = Singleton<BBSManager>.Instance.BBSEventData.collectData[eventID];
                    switch (questEvent.schedule_type)
                    {
                        case 1://固定時間
                            eventTimeController.setTime = questEvent.schedule_value02 - (int)currentunixtime;
                            break;
                        case 2: //毎日
                            int oneDay = 24 * 60 * 60;
                            eventTimeController.setTime = oneDay - ((currentTime.Hour * 60 * 60) + (currentTime.Minute * 60) + currentTime.Second);
                            break;
                        case 3: //毎日(時刻指定)
                            // Timed daily schedule for collect events: the end time of day is read
                            // from GameDataManager's eventData rather than from questEvent, minus
                            // the seconds since midnight. The result is negative once that time
                            // has passed today.
                            eventTimeController.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].schedule_value02 - ((currentTime.Hour * 60 * 60) + (currentTime.Minute * 60) + currentTime.Second);
                            break;
                    }
                    break;
            }

            // Reached only on paths that set setTime, so the countdown starts only with a computed
            // value.
            eventTimeController.Init();

        }

        ///<summary>
        ///クエスト制限時間取得
        ///</summary>
        private string SetLimitTime(int time)
        {
            // The output format is whatever the GetDigitalTime extension produces for the given
            // int.
            return time.GetDigitalTime();
        }

        ///<summary>
        ///クエスト推奨ドロップ情報をセット
        ///</summary>
        private void SetDropInfo(int questID, GameDataManager.QuestType questType, int eventID = 0, GameDataManager.EventType eventType = GameDataManager.EventType.None)
        {
            // Each slot's call returns an int array read as an asset type and an asset id.
            // Elements 0 and 1 go to the icon loader here and to SetDropButtonEvent below.
            var _dropData0 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, questType, eventID, eventType);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropImages[0], _dropData0[0], _dropData0[1], false);
            RareImages[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, questID, questType, eventID, eventType));

            var _dropData1 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, questType, eventID, eventType);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropImages[1], _dropData1[0], _dropData1[1], false);
            RareImages[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, questID, questType, eventID, eventType));

            var _dropData2 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, questType, eventID, eventType);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropImages[2], _dropData2[0], _dropData2[1], false);
            RareImages[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, questID, questType, eventID, eventType));

            // Each button receives its own slot's array, so each click opens the item shown in
            // that slot.
            SetDropButtonEvent(DropImages[0].GetComponent<Button>(), _dropData0);
            SetDropButtonEvent(DropImages[1].GetComponent<Button>(), _dropData1);
            SetDropButtonEvent(DropImages[2].GetComponent<Button>(), _dropData2);
        }

        private void SetDropButtonEvent(Button button, int[] data)
        {
            // No handler is attached when the icon has no Button, or when the slot returned no
            // array or fewer than two values.
            if (button == null || data == null)
            {
                return;
            }

            if (data.Length < 2)
            {
                return;
            }

            // Uses the same Where, First and Repeat filter as Init. A click plays the small OK
            // sound and removes any open popup before opening one that matches the asset type.
            button.OnClickAsObservable()
            .Where(_ => (Input.touchCount < 2) && (!Input.GetKey(KeyCode.Escape)))
            .First()
            .Repeat()
            .Subscribe(_ =>
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);

                // ポップアップ削除
                DestroyDroppop();

                // ポップアップ表示
                if (data[0] == (int)ASSET_TYPE.RUNE)
                {
                    // Rune and accessory popups receive the id in data[1], but the event item
                    // popup takes no id. Any other asset type opens nothing, which leaves
                    // DropPopObj null after the removal above.
                    DropPopObj = RuneExtension.OpenRunePopup(Singleton<BBSManager>.Instance.RunePopPrefab, Singleton<GameUIManager>.Instance.Canvas.transform, data[1]);
                }
                else if (data[0] == (int)ASSET_TYPE.ACCESSORY)
                {
                    DropPopObj = AccessoryExtension.OpenAccePop(Singleton<BBSManager>.Instance.AccessoryPopPrefab, Singleton<GameUIManager>.Instance.Canvas.transform, data[1]);
                }
                else if (data[0] == (int)ASSET_TYPE.EVENT_ITEM)
                {
                    DropPopObj = Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BBSManager>.Instance.EventItemPopPrefab, Singleton<GameUIManager>.Instance.Canvas.transform);
                }

            });
        }

        private void DestroyDroppop()
        {
            // アイコンポップアップが表示されているならば削除
            if (DropPopObj != null)
            {
                // Setting the field to null right after Destroy means later checks see no popup at
                // once, without waiting for Unity to finish the destruction.
                Destroy(DropPopObj);
            }
            DropPopObj = null;
        }

    }
}
