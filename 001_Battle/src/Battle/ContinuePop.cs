/*
 * Builds and drives the popup shown when a battle can be continued or abandoned. Awake fills in
 * the quest name, wave, location, mission list, engram and soul crystal counts, purchase total and
 * remaining quest time from the BattleManager, GameDataManager and CacheManager singletons. In
 * multiplayer it also prepares a 30-second countdown without starting it. SetUserisMasterClient
 * must then be called to pick the owner or waiting layout, start that countdown and show the
 * continue limit. OK leads to Continue, which either opens a shop prompt or calls
 * BattleManager.Continue. Cancel and countdown expiry both end in GameOver and
 * BattleManager.NoContinue, with the shared limitTimeIE enumerator stopped or restarted along
 * these paths.
 */
#pragma warning disable 108
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{

    public class ContinuePop : MonoBehaviour
{
        public Button OKButton;
        public Button CancelButton;
        [SerializeField]
        private Text LocationNameText;
        [SerializeField]
        private Text QuestNameText;
        [SerializeField]
        private Text WaveValueText;
        [SerializeField]
        private Text WaveMaxText;
        public Text GreenEngramNum;
        public Text BlueEngramNum;
        public Text GoldEngramNum;
        [SerializeField]
        private Text SoulCrystalValueText;
        public Text MisstionLimitTime;
        public Text PurchaseText;
        public GameObject ChargePoint;
        public GameObject RoomMenberText;
        public Text InfoText01;
        public Text InfoText02;
        public Text TimeText;
        public GameObject ContinueLimit;
        public GameObject Timelimit;
        public GameObject[] ContinueLimitText;
        public GameObject MissionEmptyText;
        public GameObject MissionBaseObj;
        /// <summary>
        /// White, applied to every mission text by UpdateMissionCheck.
        /// </summary>
        private Color missionClearColor = new Color(1f, 1f, 1f);
        [SerializeField]
        private GameObject[] MissionCheckIcons;
        [SerializeField]
        private Text[] MissionTexts;
        public Image MissionIcon;
        /// <summary>
        /// SetMissionData indexes this array directly with values from 0 to 7, so it needs eight
        /// sprites to cover every index used there.
        /// </summary>
        public Sprite[] MissionIconImage;

        /// <summary>
        /// Prefab that Continue instantiates as the shop prompt when the purchase total is too low.
        /// </summary>
        public GameObject BtPopup02Small;
        /// <summary>
        /// Three messages picked by case: index 0 for the owner of a solo battle, 1 for the owner
        /// in multiplayer, and 2 for other room members. Info02Text uses the same indexing.
        /// </summary>
        private readonly string[] Info01Text =
        { "パーティーメンバーが全滅しました。",
          "ライフが0になりました。",
          "コンティニュー確認中。"
        };

        private readonly string[] Info02Text =
        { "コンティニューするとパーティーメンバーを\n全員回復することができます\nコンティニューしない場合はクエスト失敗となり\n入手したEXPとアイテムは失われます",
          "コンティニューするとパーティーメンバーを\n全員回復し、ライフもリセットすることができます\nコンティニューしない場合はクエスト失敗となり、\n入手したEXPとアイテムは失われます。",
          "ルームマスターがコンティニューしない場合は\nクエスト失敗となり、\n入手したEXPとアイテムは失われます。"
        };

        /// <summary>
        /// Seconds the multiplayer countdown in Count runs before it forces GameOver.
        /// </summary>
        private const float timeOver = 30.0f;

        /// <summary>
        /// Created once in Awake and only for non-solo battles, so null means solo. Because this
        /// one iterator object is reused, StopCoroutine followed by StartCoroutine resumes the
        /// countdown where it paused rather than from 30.
        /// </summary>
        private IEnumerator limitTimeIE;

        private void Awake()
        {
            SetQuestData();
            SetMissionData();
            SetItem();
            SetRapis();
            // Hidden here. Count turns it back on when its body first runs, which happens only
            // once the coroutine is started, because iterator methods run lazily.
            Timelimit.SetActive(false);

            if (!PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
            {
                // Calling Count only creates the enumerator. Nothing runs or shows until
                // SetUserisMasterClient passes it to StartCoroutine.
                limitTimeIE = Count();
            }
            SetMainButtonEvent();
            SetLimitTime();
        }

        private void Start()
        {
        }

        private void SetItem()
        {
            // The cast throws if MyActor is not an AllyActor. A null actor casts to null and the
            // method returns, leaving the counters as they are in the prefab.
            AllyActor Owner = (AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor;
            if (Owner == null)
            {
                return;
            }
            GreenEngramNum.text = Owner.GreenEngramNum.ToString();
            BlueEngramNum.text = Owner.BlueEngramNum.ToString();
            GoldEngramNum.text = Owner.GoldEngramNum.ToString();

            SoulCrystalValueText.text = Owner.GetSoulCrystalNum.ToString();
        }

        private void SetRapis()
        {
            // Shows the paid plus free total read from UserDataController. The checks in
            // SetMainButtonEvent and Continue read the same two fields from
            // GameDataManager.userData instead.
            PurchaseText.text = (Singleton<UserDataController>.Instance.PurchasePaid + Singleton<UserDataController>.Instance.PurchaseFree).ToString();
        }

        /// <summary>
        /// オーナーかどうか.
        /// </summary>
        /// <param name="MasterClient"></param>
        public void SetUserisMasterClient(bool MasterClient)
        {
            // Owner branch: picks the solo or multiplayer texts, shows the purchase total and the
            // continue limit, and leaves the OK and Cancel buttons visible.
            if (MasterClient == true)
            {
                if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
                {
                    InfoText01.text = Info01Text[0];
                    InfoText02.text = Info02Text[0];
                }
                else
                {
                    InfoText01.text = Info01Text[1];
                    InfoText02.text = Info02Text[1];
                }

                ChargePoint.SetActive(true);
                RoomMenberText.SetActive(false);
                // limitTimeIE is null in solo battles, so the timer only starts in multiplayer.
                if (limitTimeIE != null && !PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
                {
                    StartCoroutine(limitTimeIE);
                }

                GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();
                // Stays 0 for a quest type not listed below, and GetType maps 0 to Unavailable.
                int ContinueLimitCount = 0;
                switch(questData.questType)
                {
                    case 1:
                        ContinueLimitCount = CacheManager.ZoneMasterData[questData.difficulty.ToString()][questData.questId.ToString()].continue_limit;
                        break;
                    case 2:
                        // Forced to -1, so this quest type always shows the Infinite label.
                        ContinueLimitCount = -1;
                        break;
                    case 3:
                        ContinueLimitCount = CacheManager.MultiQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()].continue_limit;
                        break;
                    case 4:
                        if (questData.eventType == (int)GameDataManager.EventMultiQuestType.DIMENSION)
                        {
                            ContinueLimitCount = CacheManager.DimensionQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()].continue_limit;
                        }
                        else if (questData.eventType == (int)GameDataManager.EventMultiQuestType.RAID)
                        {
                            // The raid and event multiquest tables are keyed by quest id first and
                            // difficulty second, the reverse of the zone, multiquest and dimension
                            // tables.
                            ContinueLimitCount = CacheManager.RaidQuestMasterData[questData.questId.ToString()][questData.difficulty.ToString()].continue_limit;
                        }
                        else
                        {
                            ContinueLimitCount = CacheManager.EventMultiQuestMasterData[questData.questId.ToString()][questData.difficulty.ToString()].continue_limit;
                        }                     
                        break;
                    case 5:
                        ContinueLimitCount = CacheManager.ExperienceZoneMasterData[questData.questId.ToString()].continue_limit;
                        break;
                }

                // Only the label for the chosen type is activated here; the other labels keep
                // their prefab state.
                ContinueLimitType type = GetType(ContinueLimitCount);
                ContinueLimitText[(int)type].gameObject.SetActive(true);
                if (type == ContinueLimitType.Count)
                {
                    Text text = ContinueLimitText[(int)type].GetComponent<Text>();
                    // Remaining continues: for example, a limit of 3 with TotalContinueCount 1
                    // shows 2.
                    int Count = (ContinueLimitCount - PhotonSingleton<BattleManager>.Instance.TotalContinueCount);
                    text.text = Count.ToString();
                }
            }
            else
            {
                // Non-owner branch: shows the waiting message and hides both buttons and the limit
                // display. It still runs the countdown, so this client reaches GameOver when the
                // countdown expires.
                InfoText01.text = Info01Text[2];
                InfoText02.text = Info02Text[2];
                ChargePoint.SetActive(false);
                RoomMenberText.SetActive(true);
                OKButton.gameObject.SetActive(false);
                CancelButton.gameObject.SetActive(false);
                if (limitTimeIE != null && !PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
                {
                    StartCoroutine(limitTimeIE);
                }
                ContinueLimit.SetActive(false);
            }
        }

        /// <summary>
        /// Values double as indices into ContinueLimitText, so that array must follow this order.
        /// </summary>
        private enum ContinueLimitType
        {
            Count = 0,
            Infinite,
            Unavailable
        }

        /// <summary>
        /// -1 means no limit and 0 means continuing is not allowed. Any other value, including
        /// other negatives, is treated as a count of allowed continues.
        /// </summary>
        private ContinueLimitType GetType(int num)
        {
            if(num == -1)
            {
                return ContinueLimitType.Infinite;
            }
            else if(num == 0)
            {
                return ContinueLimitType.Unavailable;
            }
            else
            {
                return ContinueLimitType.Count;
            }
        }

        /// <summary>
        /// Counts frame time up to timeOver and shows the whole seconds left, truncated. It reads
        /// 30 on the first frame and 29 once 0.4 s have passed, because 30 - 0.4 = 29.6 truncates
        /// to 29.
        /// </summary>
        private IEnumerator Count()
        {
            float deltaTime = 0;
            Timelimit.SetActive(true);
            while (deltaTime < timeOver)
            {
                int time = (int)(timeOver - deltaTime);
                TimeText.text = time.ToString();

                yield return Waits.Wait;
                // Time is added after the yield, so the label shown before each wait reflects only
                // the time already spent.
                deltaTime += Time.deltaTime;
            }

            TimeText.text = "0";
            // Both buttons are disabled before GameOver so neither can be pressed after expiry.
            // GameOver disables them again and stops this same coroutine.
            OKButton.interactable = false;
            CancelButton.interactable = false;
            GameOver();
        }

        /// <summary>
        /// ボタンイベント登録.
        /// </summary>
        private void SetMainButtonEvent()
        {
            //Continue
            OKButton.OnClickAsObservable().Subscribe(_ =>
            {
                Continue();
            });

            //Cancel
            CancelButton.OnClickAsObservable().Subscribe(_ =>
            {
                GameOver();
            });

            // When the combined purchase total is below 10, OK is disabled up front for quest
            // types 3 and 4. Types 1 and 2 keep it enabled so Continue can offer the shop instead.
            GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();

            if (Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree < 10 )
            {
                if (questData.questType == 3 || questData.questType == 4)
                {
                    OKButton.interactable = false;
                }
            }
        }

        /// <summary>
        /// コンティニュー.
        /// </summary>
        private void Continue()
        {
            GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();
            // Below 10 on quest types 1 or 2, a shop prompt is shown and nothing continues. At 10
            // or more, any quest type continues. Other types below 10 do nothing.
            if (Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree < 10)
            {
                if (questData.questType == 1 || questData.questType == 2)
                {
                    // The prompt is parented under the retry popup parent and its RectTransform is
                    // reset. A zero sizeDelta makes its size equal the area between its anchors.
                    GameObject obj = Object.Instantiate(BtPopup02Small);
                    RectTransform rectTransform = obj.GetComponent<RectTransform>();
                    rectTransform.SetParent(Singleton<BattleUIController>.Instance.GetRetryPopUpParent());
                    rectTransform.sizeDelta = Vector2.zero;
                    rectTransform.localPosition = Vector2.zero;
                    rectTransform.localScale = Vector3.one;
                    rectTransform.localRotation = Quaternion.identity;

                    obj.GetComponent<PopupObjects>()
                        .Set(PopupModel.Full("ジェム不足", "ジェムが足りません。\nジェムを購入しますか？",
                             "はい", "いいえ",
                             () =>
                             {
                                 // Yes waits for the prompt's close animation to set PopupFlag
                                 // false. It then opens the shop, pauses the countdown while the
                                 // shop is open and destroys the prompt. The shop's callback
                                 // restarts the same countdown and refreshes the purchase total
                                 // shown.
                                 obj.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                                 {
                                     Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(() =>
                                     {
                                         if (limitTimeIE != null)
                                         {
                                             StartCoroutine(limitTimeIE);
                                         }
                                         SetRapis();
                                     },
                                     Singleton<BattleUIController>.Instance.GetRetryPopUpParent().gameObject);
                                     if (limitTimeIE != null)
                                     {
                                         StopCoroutine(limitTimeIE);
                                     }
                                     Destroy(obj);
                                     return;
                                 });
                             },
                             () =>
                             {
                                 // No only destroys the prompt once its close animation ends, and
                                 // the countdown keeps running.
                                 obj.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                                 {
                                     Destroy(obj);
                                     return;
                                 });
                             }
                        ));
                    // Returning here keeps the continue request from being sent while the player
                    // may still be buying.
                    return;
                }
            }


            if (Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree >= 10)
            {
                // The buttons are disabled and the countdown stopped before BattleManager is asked
                // to continue. A second click or a countdown expiry therefore cannot also trigger
                // GameOver.
                OKButton.interactable = false;
                CancelButton.interactable = false;
                if (limitTimeIE != null)
                {
                    StopCoroutine(limitTimeIE);
                }
                PhotonSingleton<BattleManager>.Instance.Continue();
            }
        }

        /// <summary>
        /// ゲーム終了.
        /// </summary>
        private void GameOver()
        {
            // When Count itself calls this, StopCoroutine does not cut short the step that is
            // already running, so NoContinue is still reached.
            OKButton.interactable = false;
            CancelButton.interactable = false;
            if (limitTimeIE != null)
            {
                StopCoroutine(limitTimeIE);
            }
            PhotonSingleton<BattleManager>.Instance.NoContinue();
        }

        /// <summary>
        /// 閉じる.
        /// </summary>
        public void CloseContinuPop()
        {
            // The coroutine is started by its method name, so renaming ClosePopCoroutine breaks
            // this call without any compile error.
            StartCoroutine("ClosePopCoroutine");
        }

        /// <summary>
        /// 閉じるアニメ.
        /// </summary>
        /// <returns></returns>
        private IEnumerator ClosePopCoroutine()
        {

            // Lowers PopupFlag on the first Animator found among this object's children to play
            // the closing animation. It then waits 0.15 s and destroys the whole popup.
            Animator anima = gameObject.GetComponentInChildren<Animator>();
            anima.SetBool("PopupFlag", false);

            yield return new WaitForSeconds(0.15f);

            // 撤収...
            Destroy(gameObject);

        }

        /// <summary>
        /// 残り時間の表示.
        /// </summary>
        private void SetLimitTime()
        {
            GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();
            float limitTime = Singleton<BattleUIController>.Instance.GetCountTime();
            // The quest's timeLimit minus the count time from BattleUIController is shown as
            // minutes and zero-padded seconds. For example, 300 - 125.7 = 174.3 truncates to 174,
            // which is shown as 2:54.
            limitTime = questData.timeLimit - limitTime;
            int time = (int)limitTime;
            int sec = time % 60;
            MisstionLimitTime.text = (time / 60) + ":" + sec.ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// クエストデータをセットする.
        /// </summary>
        private void SetQuestData()
        {
            GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();

            // Quest type 2 takes its name from the battle step difficulty table instead of from
            // questData.questName.
            if (questData.questType == 2)
            {
                BattleStepDifficultyDataModel model = CacheManager.BattleStepDifficultyMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
                QuestNameText.text = model.name;
            }
            else
            {
                QuestNameText.text = questData.questName;
            }

            // A current wave above the wave count leaves the wave text unchanged, while the
            // maximum is always written.
            if (PhotonSingleton<BattleManager>.Instance.CurrentWave <= Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count)
            {
                WaveValueText.text = PhotonSingleton<BattleManager>.Instance.CurrentWave.ToString();
            }
            WaveMaxText.text = Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count.ToString();

            SetLocationName();

        }

        /// <summary>
        /// クエストのWAVE表示を更新.
        /// </summary>
        public void UpdateQuestWaveData()
        {
            // Unlike SetQuestData, this writes CurrentWave without comparing it to the wave count.
            WaveValueText.text = PhotonSingleton<BattleManager>.Instance.CurrentWave.ToString();
        }

        /// <summary>
        /// ロケーション名(エリア名)をセット.
        /// </summary>
        private void SetLocationName()
        {
            GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();

            // QuestType values not listed here leave the location text unchanged. Every listed
            // type except QUEST looks up the background location table by bgId.
            switch ((GameDataManager.QuestType)questData.questType)
            {
                case GameDataManager.QuestType.QUEST:
                    LocationNameText.text = questData.locationName;
                    break;
                case GameDataManager.QuestType.BATTLESTEP:
                case GameDataManager.QuestType.MULTIQUEST:
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    LocationNameText.text = CacheManager.BgLocationMasterData[questData.bgId.ToString()].name;
                    break;
            }
        }

        /// <summary>
        /// ミッションデータセット.
        /// </summary>
        private void SetMissionData()
        {

            GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();

            switch ((GameDataManager.QuestType)questData.questType)
            {
                case GameDataManager.QuestType.QUEST:
                    int StoryId = 1;
                    int StoryType = 1;
                // The quest tables are searched in dictionary order, and the first group that
                // contains the quest id wins. A missing quest falls back to story id 1, and a
                // missing story keeps StoryType 1, which selects MissionIconImage[0].
                foreach (var x in CacheManager.QuestMasterData.Values)
                    {
                        if (x.ContainsKey(questData.questId.ToString()))
                        {
                            StoryId = x[questData.questId.ToString()].story_id;
                            break;
                        }
                    }
                    foreach (var x in CacheManager.StoryMasterData.Values)
                    {
                        if (x.ContainsKey(StoryId.ToString()))
                        {
                            StoryType = x[StoryId.ToString()].type;
                            break;
                        }
                    }
                    // Story type 1 uses icon 0, and every other story type uses icon 1.
                    MissionIcon.sprite = (StoryType == 1) ? MissionIconImage[0] : MissionIconImage[1];
                    break;
                case GameDataManager.QuestType.BATTLESTEP:
                    // BATTLESTEP uses icon 4, MULTIQUEST uses icon 2, and SOLOEXPERIENCEQUEST
                    // shares icon 3 with the last event fallback.
                    MissionIcon.sprite = MissionIconImage[4];
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    MissionIcon.sprite = MissionIconImage[2];
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    // The first branch already covers DIMENSION, so the order of these checks
                    // decides which icon is shown.
                    if (questData.eventType == (int)GameDataManager.EventMultiQuestType.DIMENSION ||
                        questData.eventType == (int)GameDataManager.EventMultiQuestType.RAID)
                    {
                        MissionIcon.sprite = MissionIconImage[5];
                    }
                    else if(questData.eventType == (int)GameDataManager.EventMultiQuestType.SPHERE)
                    {
                        MissionIcon.sprite = MissionIconImage[6];
                    }
                    else if (questData.eventType == (int)GameDataManager.EventMultiQuestType.DIMENSION)
                    {
                        MissionIcon.sprite = MissionIconImage[7];
                    }
                    else
                    {
                        MissionIcon.sprite = MissionIconImage[3];
                    }
                    break;
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    MissionIcon.sprite = MissionIconImage[3];
                    break;
            }

            // Quest type 2 has no missions. Only the empty text is shown, and the return skips the
            // mission lists and check icons below.
            if (questData.questType == 2)
            {
                MissionEmptyText.SetActive(true);
                MissionBaseObj.SetActive(false);
                return;
            }
            MissionEmptyText.SetActive(false);
            MissionBaseObj.SetActive(true);


            // Each list is filled only for its own quest type, and the loop below reads the list
            // chosen by the same switch.
            ZoneDataModel model;
            MultiQuestDataModel model3;
            List<ZoneMissionDataModel> zmodel = new List<ZoneMissionDataModel>();
            List<MultiQuestMissionDataModel> mmodel = new List<MultiQuestMissionDataModel>();
            List<EventQuestMissionDataModel> emodel = new List<EventQuestMissionDataModel>();
            List<ExperienceZoneMissionDataModel> emodel2 = new List<ExperienceZoneMissionDataModel>();
            List<DimensionMissionDataModel> emodel3 = new List<DimensionMissionDataModel>();
            switch ((GameDataManager.QuestType)questData.questType)
            {
                case GameDataManager.QuestType.QUEST:
                    model = CacheManager.ZoneMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
                    Dictionary<string, ZoneMissionDataModel> zonemodel = CacheManager.ZoneMissionMasterData[model.id.ToString()];
                    zmodel = new List<ZoneMissionDataModel>(zonemodel.Values);
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    model3 = CacheManager.MultiQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
                    Dictionary<string, MultiQuestMissionDataModel> mmodel2 = CacheManager.MultiQuestMissionMasterData[model3.id.ToString()];
                    mmodel = new List<MultiQuestMissionDataModel>(mmodel2.Values);
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    // Only raid battles and SPHERE events skip this first branch. Among those,
                    // DIMENSION loads dimension missions, and the rest show the empty text and
                    // stop.
                    if (PhotonSingleton<BattleManager>.Instance.IsRaidBattle == false && questData.eventType != (int)GameDataManager.EventMultiQuestType.SPHERE)
                    {
                        EventMultiQuestDataModel model2 = CacheManager.EventMultiQuestMasterData[questData.questId.ToString()][questData.difficulty.ToString()];
                        Dictionary<string, EventQuestMissionDataModel> emodel2a = CacheManager.EventQuestMissionMasterData[model2.id.ToString()];
                        emodel = new List<EventQuestMissionDataModel>(emodel2a.Values);
                    }
                    else if(questData.eventType == (int)GameDataManager.EventMultiQuestType.DIMENSION)
                    {
                        DimensionQuestDataModel model2 = CacheManager.DimensionQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
                        Dictionary<string, DimensionMissionDataModel> emodel2a = CacheManager.DimensionMissionMasterData[model2.id.ToString()];
                        emodel3 = new List<DimensionMissionDataModel>(emodel2a.Values);
                    }
                    else
                    {
                        MissionEmptyText.SetActive(true);
                        MissionBaseObj.SetActive(false);
                        return;
                    }
                    break;
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    ExperienceZoneDataModel model4 = CacheManager.ExperienceZoneMasterData[questData.questId.ToString()];
                    // Experience zone missions are keyed by questId directly, not by the master
                    // record's id as the other mission tables are.
                    Dictionary<string, ExperienceZoneMissionDataModel> emodel4 = CacheManager.ExperienceZoneMissionMasterData[questData.questId.ToString()];
                    emodel2 = new List<ExperienceZoneMissionDataModel>(emodel4.Values);
                    break;
            }

            // Each mission list needs at least MissionCheckIcons.Length entries, and each user
            // progress array needs as many flags, because entry i is read without a bound check.
            for (int i = 0; i < MissionCheckIcons.Length; i++)
            {
                int missionCheck = 0;
                switch ((GameDataManager.QuestType)questData.questType)
                {
                    case GameDataManager.QuestType.QUEST:
                        MissionTexts[i].text = zmodel[i].summery;
                        model = CacheManager.ZoneMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
                        // With no saved progress for this zone, missionCheck stays 0 and the check
                        // icon is hidden.
                        if (Singleton<GameDataManager>.Instance.userZoneMissionData.missionData.ContainsKey(model.id.ToString()))
                        {
                            missionCheck = Singleton<GameDataManager>.Instance.userZoneMissionData.missionData[model.id.ToString()][i];
                        }
                        break;
                    case GameDataManager.QuestType.MULTIQUEST:
                        MissionTexts[i].text = mmodel[i].summery;
                        model3 = CacheManager.MultiQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
                        if (Singleton<GameDataManager>.Instance.userMultiQuestMissionData.missionData.ContainsKey(model3.id.ToString()))
                        {
                            missionCheck = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.missionData[model3.id.ToString()][i];
                        }
                        break;
                    case GameDataManager.QuestType.EVENTMULTIQUEST:
                        if (questData.eventType == (int)GameDataManager.EventMultiQuestType.DIMENSION)
                        {
                            MissionTexts[i].text = emodel3[i].summery;
                            DimensionQuestDataModel model2 = CacheManager.DimensionQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
                            // Dimension mission progress is read from userGuildRaidMissionData.
                            if (Singleton<GameDataManager>.Instance.userGuildRaidMissionData.missionData.ContainsKey(model2.id.ToString()))
                            {
                                missionCheck = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.missionData[model2.id.ToString()][i];
                            }
                        }
                        else
                        {
                            MissionTexts[i].text = emodel[i].summery;
                            EventMultiQuestDataModel model2 = CacheManager.EventMultiQuestMasterData[questData.questId.ToString()][questData.difficulty.ToString()];
                            if (Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.missionData.ContainsKey(model2.id.ToString()))
                            {
                                missionCheck = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.missionData[model2.id.ToString()][i];
                            }
                        }
                        break;
                    case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                        MissionTexts[i].text = emodel2[i].summery;
                        ExperienceZoneDataModel model4 = CacheManager.ExperienceZoneMasterData[questData.questId.ToString()];
                        if (Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.missionData.ContainsKey(model4.id.ToString()))
                        {
                            missionCheck = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.missionData[model4.id.ToString()][i];
                        }
                        break;
                }
                // Only a stored value of 1 shows the check icon; any other value hides it.
                if (missionCheck == 1)
                {
                    MissionCheckIcons[i].SetActive(true);
                }
                else
                {
                    MissionCheckIcons[i].SetActive(false);
                }
            }

        }

        /// <summary>
        /// ミッションチェック更新.
        /// </summary>
        public void UpdateMissionCheck()
        {
            // Hides every check icon and sets each mission text to missionClearColor, whatever the
            // stored progress is.
            for (int i = 0; i < MissionCheckIcons.Length; i++)
            {
                MissionCheckIcons[i].SetActive(false);
                MissionTexts[i].color = missionClearColor;
            }
        }

        /// <summary>
        /// ソウルクリスタルの数を更新.
        /// </summary>
        public void UpdateSoulCrystal()
        {
            // Requires MyActor to be a non-null AllyActor, because the value is read directly.
            SoulCrystalValueText.text = ((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).GetSoulCrystalNum.ToString();
        }

        
        public void UpdateEngrum()
        {
            // Has the same precondition as UpdateSoulCrystal and refreshes the three counts that
            // SetItem fills in Awake.
            AllyActor Owner = (AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor;
            GreenEngramNum.text = Owner.GreenEngramNum.ToString();
            BlueEngramNum.text = Owner.BlueEngramNum.ToString();
            GoldEngramNum.text = Owner.GoldEngramNum.ToString();
        }
    }
}
