/*
 * Drives the mission page of the battle result screen as a chain of Unity coroutines: mission
 * checks, the soul crystal count-up, bonus popups, paged drop item reveals, special reward pages,
 * room master and item bonuses, and for raid events a raid point count-up, ending in a hand-off to
 * the unit experience screen. Most stages register their own skip handler both with
 * BattleResultSkipManager and with the DropItemScrollAreaClick tap area through SetSkip, so a tap
 * finishes the current stage and starts the next one. Progress is shared through many bool flags
 * that waiting loops poll every frame, and through NowPage, NowDropItemProduction and running
 * reward counters. Result data is read from the BattleResultDataManager,
 * BattleResultDataController, UserDataController and GameDataManager singletons. The all-skip
 * button jumps to the final state by stopping every coroutine and rebuilding the item pages in
 * their finished form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UniRx;

namespace Battle
{
    /// <summary>
    /// Start calls Init, which fills the static labels and starts the chain;
    /// NextUnitExpResultCoroutine destroys this object when the screen moves on. Coroutines are
    /// mostly started and stopped by name string, and StopCoroutine with a name stops only runs
    /// that were started with that same string, so a stage's coroutine has to keep being started by
    /// name for its skip handler to stop it.
    /// </summary>
    public class BattleResultMissionItemController : MonoBehaviour
    {
        /// <summary>
        /// Pause after each newly checked mission in MissionProduction, in seconds; with three
        /// achieved missions the checks take three seconds after the initial half-second wait.
        /// </summary>
        const float missionProductionTime = 1.0f;

        /// <summary>
        /// One name label and one check icon per mission row. MissionInit and the skip handlers
        /// index both arrays by a mission's position in its master list or user data list, so those
        /// lists have to fit in the three slots created here.
        /// </summary>
        [SerializeField]
        public Text[] MissionNameText = new Text[3];
        [SerializeField]
        public Text EmptyMissionText;
        [SerializeField]    public GameObject MissionDetail;
        [SerializeField]    public GameObject[] MissionCheckIcon = new GameObject[3];
        [SerializeField]
        public Animator animator;

        /// <summary>
        /// Instance of the mission achievement popup; once it is set, MissionProduction and
        /// MissionProductionSkip do not create another one.
        /// </summary>
        GameObject rewardPopup;
        
        /// <summary>
        /// Set by DropItemInit once the item pages exist, or when there are none;
        /// DropItemProduction polls it before starting the first page.
        /// </summary>
        bool IsDropItemInit = false;
        [SerializeField]    public float dropItemProductionTime = 0.5f;
        /// <summary>
        /// Number of item slots on one page. Every page count divides by it, so it has to stay
        /// above zero; with the default 10, 23 items make pages of 10, 10 and 3.
        /// </summary>
        [SerializeField]    public int MaxNum = 10;
        [SerializeField]    public Dictionary<int,GameObject> DropItemDictionary = new Dictionary<int, GameObject>();
        /// <summary>
        /// Horizontal distance ListContent moves for one page slide in SlideDropItem; at 60 fps
        /// with dropItemSlideTime 0.5 it moves 444 / 30 = 14.8 units per frame.
        /// </summary>
        float dropItemListSizeX = 444.0f;
        /// <summary>
        /// Duration of one page slide in seconds; SlideDropItem turns it into a frame count with
        /// Application.targetFrameRate.
        /// </summary>
        [SerializeField]    public float dropItemSlideTime = 0.5f;

        /// <summary>
        /// Page objects instantiated from DropParent, in build order, so DropItemList[i] is page i
        /// for the production coroutines and for NowDropItemProduction.
        /// </summary>
        [SerializeField]    public List<GameObject> DropItemList    = new List<GameObject>();
        [SerializeField]    public Text EmptyDropText;
        [SerializeField]    public Text ClearTimeText;
        /// <summary>
        /// Sprites chosen through BattleResultDataManager.GetEngramSpriteIndex for plain drops and
        /// for the no-continue and speed clear bonus rows; the returned index has to be below 3.
        /// </summary>
        public Sprite[] EngramSprite = new Sprite[3];
     
        /// <summary>
        /// Number of plain drop items. It counts diDataList alone, so the guild and special reward
        /// lists are added separately wherever a total or page count is needed.
        /// </summary>
        public int dropCnt
        {
            get { return Singleton<BattleResultDataController>.Instance.diDataList.Count;  }
            set { value = Singleton<BattleResultDataController>.Instance.diDataList.Count; }
        }

        /// <summary>
        /// Registers action as the handler for the next tap on DropItemScrollAreaClick that passes
        /// the filter: BattleResultSkipManager reports no skip, fewer than two touches, and Escape
        /// not held. First() ends the subscription after that one tap, TakeUntilDisable also ends
        /// it when the tap area is disabled, and AddTo ties it to the tap area's lifetime. The
        /// stages call this together with BattleResultSkipManager.SetSkip, so the same handler
        /// answers the skip button and a tap on the item area. With no tap area assigned it does
        /// nothing.
        /// </summary>
        public void SetSkip(UnityEngine.Events.UnityAction action)
        {
            if (DropItemScrollAreaClick == null) return;
            DropItemScrollAreaClick.enabled = false;
            DropItemScrollAreaClick.enabled = true;

            DropItemScrollAreaClick.OnClick.AsObservable().
                Where(x => !Singleton<BattleResultSkipManager>.Instance.GetIsSkip() && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                First().
                TakeUntilDisable(DropItemScrollAreaClick).
                Subscribe(_ =>
                {
                    if (action != null)
                    {
                        action();
                    }
                }).AddTo(DropItemScrollAreaClick);
        }

        /// <summary>
        /// Same off-and-on reset of the tap area as SetSkip, without registering a handler.
        /// </summary>
        public void EnableSkip()
        {
            if (DropItemScrollAreaClick == null) return;
            DropItemScrollAreaClick.enabled = false;
            DropItemScrollAreaClick.enabled = true;
        }


        /// <summary>
        /// DefListContentPos is read before any slide can move the list, so AllDropProductionSkip
        /// can put it back at page 0. The all-skip subscription fires at most once, only while
        /// isAllProductionEnd is false and under the same touch and Escape filter as the tap skips;
        /// its lifetime is tied to DropItemScrollAreaClick, not to the button.
        /// </summary>
        void Start()
        {
            DefListContentPos = ListContent.transform.localPosition;
            Init();

            //チュートリアルでは全てスキップリストを操作出来ない
            if (PhotonSingleton<BattleResultManager>.Instance.IsTutorial)
            {
                AllSkipBtn.interactable = false;
            }

            AllSkipBtn.OnClickAsObservable().
                Where(x => !isAllProductionEnd && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                First().
                TakeUntilDisable(AllSkipBtn).
                Subscribe(_ =>
                {
                    // Greys the button out for the player; First() already ignores any later
                    // press.
                    AllSkipBtn.interactable = false;
                    AllDropProductionSkip();
                }).AddTo(DropItemScrollAreaClick);
        }

        /// <summary>
        /// Sets the result status to Mission, builds the drop pages and soul crystal labels,
        /// adjusts the bonus rows for raid and battle-step quests, and then MissionInit starts the
        /// production chain. Because DropItemInit runs before MissionInit, IsDropItemInit is
        /// already set when the chain reaches DropItemProduction.
        /// </summary>
        public void Init()
        {  
            //ステータス指定
            Singleton<BattleResultDataManager>.Instance.SetResultStatus(BattleResultDataManager.ResultStatus.Mission);

            DropItemInit();
            SoulCrystalInit();

            // Quest types other than event multi quests and battle steps keep the no-continue and
            // speed clear rows exactly as DropItemInit configured them.
            switch ((GameDataManager.QuestType)Singleton<BattleResultDataManager>.Instance.QuestData.questType)
            {
                case GameDataManager.QuestType.EVENTMULTIQUEST:

                    switch ((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType)
                    {
                        // Raid results fill the damage and raid point labels; both bonus rows hide
                        // their logo icon and show their NoBonusImage instead.
                        case GameDataManager.EventType.Raid:
                            RaidPointInit();

                            NoConBonusObject.LogoIconImage.SetActive(false);
                            NoConBonusObject.NoBonusImage.SetActive(true);

                            SpClBonusObject.LogoIconImage.SetActive(false);
                            SpClBonusObject.NoBonusImage.SetActive(true);

                            break;

                        // Small raid results fill and show the RaidMiniObj panel with received and
                        // owned raid points.
                        case GameDataManager.EventType.SmallRaid:
                            RaidMiniPointInit();
                            RaidMiniObj.SetActive(true);
                            break;
                    }
                    break;

                case GameDataManager.QuestType.BATTLESTEP:
                    NoConBonusObject.LogoIconImage.SetActive(false);
                    NoConBonusObject.NoBonusImage.SetActive(true);

                    SpClBonusObject.LogoIconImage.SetActive(false);
                    SpClBonusObject.NoBonusImage.SetActive(true);
                    break;
            }
            MissionInit();
        }

        /// <summary>
        /// Writes the clear time and, per quest type, each mission's name and stored achievement
        /// icon from the matching master list, then calls MissionStart; battle steps and raids have
        /// no mission rows and go straight to SoulCrystalStart.
        /// </summary>
        void MissionInit()
        {
            // Clear time as minutes:seconds with hundredths, truncated rather than rounded. For
            // 125.678 seconds: (int)(125.678 / 60) = 2 gives "02"; floor(12567.8) / 100 = 125.67
            // and 125.67 % 60 = 5.67 gives "05.67", so the label reads "02:05.67".
            ClearTimeText.text = string.Format("{0:D2}", (int)(Singleton<BattleUIController>.Instance.GetCountTime() / 60.0f)) + ":" +
                                 string.Format("{0:00.00}", Mathf.Floor(Singleton<BattleUIController>.Instance.GetCountTime() * 100.0f) / 100.0f % 60.0f);

            // Position of the current mission in its master list; it indexes
            // MissionAchievementDictionary, MissionCheckIcon and MissionNameText together, so the
            // order in which the loops visit the master entries decides which row each mission
            // lands in.
            int n = 0;
            switch (Singleton<BattleResultDataManager>.Instance.GetQuestType())
            {
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:

                    // The experience zone missions are looked up by the zone id's string form; an
                    // achievement stored as true in MissionAchievementDictionary shows its check
                    // before any animation.
                    foreach (var t in CacheManager.ExperienceZoneMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().id.ToString()])
                    {
                        if (Singleton<BattleResultDataManager>.Instance.MissionAchievementDictionary[n])
                        {
                            MissionCheckIcon[n].SetActive(true);
                        }
                        MissionNameText[n].text = t.Value.summery;
                        n++;
                    }

                    SpeedClearBonusTimeText.text = Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().speedclear.GetDigitalTime();
                    MissionStart();
                    break;

                case GameDataManager.QuestType.QUEST:
                    foreach (var t in CacheManager.ZoneMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().id.ToString()])
                    {
                        if (Singleton<BattleResultDataManager>.Instance.MissionAchievementDictionary[n])
                        {
                            MissionCheckIcon[n].SetActive(true);
                        }
                        MissionNameText[n].text = t.Value.summery;
                        n++;
                    }
                    SpeedClearBonusTimeText.text = Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().speedclear.GetDigitalTime();
                    MissionStart();
                    break;

                case GameDataManager.QuestType.BATTLESTEP:
                    // Battle steps have no missions: the detail block is hidden, the empty text
                    // shown, and the mission animation is left out entirely.
                    MissionDetail.SetActive(false);
                    EmptyMissionText.gameObject.SetActive(true);
                    SoulCrystalStart();
                    break;

                case GameDataManager.QuestType.MULTIQUEST:
                    SpeedClearBonusTimeText.text = Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().speedclear.GetDigitalTime();

                    foreach (var t in CacheManager.MultiQuestMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().id.ToString()])
                    {
                        if (Singleton<BattleResultDataManager>.Instance.MissionAchievementDictionary[n])
                        {
                            MissionCheckIcon[n].SetActive(true);
                        }
                        MissionNameText[n].text = t.Value.summery;
                        n++;
                    }
                    MissionStart();
                    break;

                case GameDataManager.QuestType.EVENTMULTIQUEST:

                    switch ((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType)
                    {
                        // Raid results swap the title and mission block for the raid detail block
                        // and move straight on to the soul crystal stage.
                        case GameDataManager.EventType.Raid:
                            TitleObj.SetActive(false);
                            MissionDetailObj.SetActive(false);
                            RaidDetailObj.SetActive(true);
                            SoulCrystalStart();
                            break;
                        default:
                            SpeedClearBonusTimeText.text = Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().speedclear.GetDigitalTime();

                            foreach (var t in CacheManager.EventQuestMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().id.ToString()])
                            {
                                if (Singleton<BattleResultDataManager>.Instance.MissionAchievementDictionary[n])
                                {
                                    MissionCheckIcon[n].SetActive(true);
                                }
                                MissionNameText[n].text = t.Value.summery;
                                n++;
                            }
                            MissionStart();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Registers MissionProductionSkip in both skip paths before the coroutine starts, so a tap
        /// during the first half-second already finishes the missions. The coroutine is started by
        /// name so MissionProductionSkip can stop it with the same string.
        /// </summary>
        void MissionStart()
        {
            Singleton<BattleResultSkipManager>.Instance.SetSkip(MissionProductionSkip);
            SetSkip(MissionProductionSkip);
            StartCoroutine("MissionProduction");
        }

        /// <summary>
        /// After a half-second pause, walks every mission index of the quest's master list; where
        /// CheckMissionAchievement is true it plays the clear sound, shows the check and waits
        /// missionProductionTime. Battle steps and raids have no loop. It then either opens the
        /// mission reward popup or moves on to the soul crystal stage.
        /// </summary>
        public IEnumerator MissionProduction()
        {
            yield return new WaitForSeconds(0.5f);
            switch (Singleton<BattleResultDataManager>.Instance.GetQuestType())
            {
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    for (int i = 0; i < CacheManager.ExperienceZoneMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().id.ToString()].Count; i++)
                    {
                        if (Singleton<BattleResultDataManager>.Instance.CheckMissionAchievement(i))
                        {
                            //SE
                            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MissionClear);
                            MissionCheckIcon[i].SetActive(true);
                            yield return new WaitForSeconds(missionProductionTime);
                        }
                    }
                    break;
                case GameDataManager.QuestType.QUEST:
                    for (int i = 0; i < CacheManager.ZoneMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().id.ToString()].Count; i++)
                    {
                        if (Singleton<BattleResultDataManager>.Instance.CheckMissionAchievement(i))
                        {
                            //SE
                            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MissionClear);
                            MissionCheckIcon[i].SetActive(true);
                            yield return new WaitForSeconds(missionProductionTime);
                        }
                    }
                    break;
                case GameDataManager.QuestType.BATTLESTEP:
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    for (int i = 0; i < CacheManager.MultiQuestMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().id.ToString()].Count; i++)
                    {
                        if (Singleton<BattleResultDataManager>.Instance.CheckMissionAchievement(i))
                        {
                            //SE
                            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MissionClear);
                            MissionCheckIcon[i].SetActive(true);
                            yield return new WaitForSeconds(missionProductionTime);
                        }
                    }
                    break;

                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch ((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType)
                    {
                        case GameDataManager.EventType.Raid:
                            break;

                        default:
                            for (int i = 0; i < CacheManager.EventQuestMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().id.ToString()].Count; i++)
                            {
                                if (Singleton<BattleResultDataManager>.Instance.CheckMissionAchievement(i))
                                {
                                    //SE
                                    Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MissionClear);
                                    MissionCheckIcon[i].SetActive(true);
                                    yield return new WaitForSeconds(missionProductionTime);
                                }
                            }
                            break;
                    }
                    break;
            }

            // The popup is created once; setting isMissionSkip and isMissionProEnd keeps
            // MissionProductionSkip and AllDropProductionSkip from opening it again. On this
            // branch SoulCrystalStart is not called here; it is public and guarded, so it can
            // still be started once by another caller.
            if (rewardPopup == null && Singleton<BattleResultDataManager>.Instance.CheckGetMissionReward())
            {
                rewardPopup = Instantiate(Singleton<BattleResultObject>.Instance.AchievementPopup);
                // The controller under the popup's ResultPopupAchievementV2 child receives this
                // instance with false, as in MissionProductionSkip; the all-skip path passes true
                // and a callback instead.
                rewardPopup.transform.FindChild("ResultPopupAchievementV2").GetComponent<BattleResultAchievementController>().Init(this, false);
                isMissionSkip = true;
                isMissionProEnd = true;
            }
            else
            {
                SoulCrystalStart();
            }
        }

        /// <summary>
        /// Set when the missions are finished by the reward popup branch, the tap skip or the
        /// all-skip, so each skip path runs at most once and whichever comes first wins.
        /// </summary>
        bool isMissionSkip = false;
        /// <summary>
        /// Tap handler for the mission stage. It stops MissionProduction and shows the final checks
        /// from the user's stored mission data, where an entry of 1 at index i marks mission i as
        /// achieved; a null list leaves the icons as MissionInit set them. It then opens the reward
        /// popup if one is due and none exists yet, or starts the soul crystal stage.
        /// </summary>
        void MissionProductionSkip()
        {
            if (isMissionSkip)
            {
                return;
            }
            isMissionSkip = true;
            StopCoroutine("MissionProduction");

            switch (Singleton<BattleResultDataManager>.Instance.GetQuestType())
            {
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    {
                        // Experience and normal zone mission lists are keyed by the id's string
                        // form; the multi quest and event multi quest lists below are looked up
                        // with the id itself.
                        List<int> list = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.GetData(Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().id.ToString());
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionCheckIcon[i].SetActive(true);
                                }
                            }
                        }
                    }
                    break;

                case GameDataManager.QuestType.QUEST:
                    {
                        List<int> list = Singleton<GameDataManager>.Instance.userZoneMissionData.GetData(Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().id.ToString());
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionCheckIcon[i].SetActive(true);
                                }
                            }
                        }
                    }
                    break;

                // Battle steps have no mission icons to update.
                case GameDataManager.QuestType.BATTLESTEP:
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    {
                        List<int> list = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().id);
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionCheckIcon[i].SetActive(true);
                                }
                            }
                        }
                    }
                    break;

                case GameDataManager.QuestType.EVENTMULTIQUEST:

                    switch ((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType)
                    {
                        case GameDataManager.EventType.Raid:
                            break;

                        default:
                            {
                                List<int> list = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().id);
                                if (list != null)
                                {
                                    for (int i = 0; i < list.Count; i++)
                                    {
                                        if (list[i] == 1)
                                        {
                                            MissionCheckIcon[i].SetActive(true);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }

            // Same popup rule as MissionProduction; isMissionProEnd tells AllDropProductionSkip
            // that the popup has already been shown.
            if (rewardPopup == null && Singleton<BattleResultDataManager>.Instance.CheckGetMissionReward())
            {
                isMissionProEnd = true;
                rewardPopup = Instantiate(Singleton<BattleResultObject>.Instance.AchievementPopup);
                rewardPopup.transform.FindChild("ResultPopupAchievementV2").GetComponent<BattleResultAchievementController>().Init(this, false); //一回だけ報酬画面を出す
            }
            else
            {
                SoulCrystalStart();
            }
        }

        /// <summary>
        /// All-skip counterpart of MissionProductionSkip: it sets the same final icons but starts
        /// neither the reward popup nor the soul crystal stage, because AllDropProductionSkip
        /// handles both itself. It shares the isMissionSkip guard with the tap version, so after a
        /// tap skip it returns at once.
        /// </summary>
        void MissionProductionAllSkip()
        {
            if (isMissionSkip)
            {
                return;
            }
            isMissionSkip = true;
            StopCoroutine("MissionProduction");

            switch (Singleton<BattleResultDataManager>.Instance.GetQuestType())
            {
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    {
                        List<int> list = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.GetData(Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().id.ToString());
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionCheckIcon[i].SetActive(true);
                                }
                            }
                        }
                    }
                    break;

                case GameDataManager.QuestType.QUEST:
                    {
                        List<int> list = Singleton<GameDataManager>.Instance.userZoneMissionData.GetData(Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().id.ToString());
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionCheckIcon[i].SetActive(true);
                                }
                            }
                        }
                    }
                    break;

                case GameDataManager.QuestType.BATTLESTEP:
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    {
                        List<int> list = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().id);
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] == 1)
                                {
                                    MissionCheckIcon[i].SetActive(true);
                                }
                            }
                        }
                    }
                    break;

                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch ((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType)
                    {
                        case GameDataManager.EventType.Raid:
                            break;

                        default:
                            {
                                List<int> list = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().id);
                                if (list != null)
                                {
                                    for (int i = 0; i < list.Count; i++)
                                    {
                                        if (list[i] == 1)
                                        {
                                            MissionCheckIcon[i].SetActive(true);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }
        }

        #region ソウルクリスタルの処理

        /// <summary>
        /// GetSoulCrystalNumText shows the crystals gained, and during the bonus count the boosted
        /// gain; MySoulCrystalNumText shows the owned total, written as the cap followed by "+"
        /// once it reaches maxSoulCristal.
        /// </summary>
        [SerializeField]    public Text GetSoulCrystalNumText;
        [SerializeField] public Text MySoulCrystalNumText;

        /// <summary>
        /// Handle of the looping count sound. Each counting coroutine stores its playback here and
        /// the matching skip handler stops it, so only the most recently stored sound can be
        /// stopped through this field.
        /// </summary>
        CriAtomExPlayback PlayBack;
        
        /// <summary>
        /// Initial labels: the base gain soulDataList[0] and the amount owned before the battle.
        /// With a cap of 999 and 1200 owned before the battle, the owned label reads "999+".
        /// </summary>
        void SoulCrystalInit()
        {
            GetSoulCrystalNumText.text = Singleton<BattleResultDataController>.Instance.soulDataList[0].ToString();
            MySoulCrystalNumText.text = Singleton<BattleResultDataManager>.Instance.BeforeSoulCrystal >= Singleton<UserDataController>.Instance.maxSoulCristal ?
                                        Singleton<UserDataController>.Instance.maxSoulCristal + "+" : Singleton<BattleResultDataManager>.Instance.BeforeSoulCrystal.ToString();
        }

        /// <summary>
        /// Guard so SoulCrystalStart runs once, whichever of MissionInit, MissionProduction,
        /// MissionProductionSkip or an outside caller reaches it first.
        /// </summary>
        public bool IsSoulCrystalProductionStart = false;
        /// <summary>
        /// Hides the skip manager's Skip object and restarts SoulCrystalProduction; the
        /// StopCoroutine call first clears any run started under the same name.
        /// </summary>
        public void SoulCrystalStart()
        {
            if (IsSoulCrystalProductionStart)
            {
                return;
            }

            IsSoulCrystalProductionStart = true;
            Singleton<BattleResultSkipManager>.Instance.Skip.gameObject.SetActive(false);
            StopCoroutine("SoulCrystalProduction");
            StartCoroutine("SoulCrystalProduction");
        }

        /// <summary>
        /// Plays the soul crystal bonus if there is one, waits half a second, registers the tap
        /// skip, then moves the gained crystals into the owned total frame by frame with a growing
        /// step, and finally starts DropItemStart.
        /// </summary>
        IEnumerator SoulCrystalProduction()
        {
            yield return StartCoroutine("SoulCrystalBonus");

            yield return new WaitForSeconds(0.5f);

            //スキップ登録
            Singleton<BattleResultSkipManager>.Instance.SetSkip(SoulCrystalProductionSkip);
            SetSkip(SoulCrystalProductionSkip);

            // haveCrystal counts up from the pre-battle amount while getCrystal counts down from
            // everything gained, bonus included, so both labels change together.
            long haveCrystal = Singleton<BattleResultDataManager>.Instance.BeforeSoulCrystal;
            long getCrystal = Singleton<UserDataController>.Instance.SoulCristal - Singleton<BattleResultDataManager>.Instance.BeforeSoulCrystal;
            //SE取得
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);

            // The first step is gain / 30 / targetFrameRate in integer division, at least 1, and
            // each frame adds that step again, so for gains of 1800 or more at 60 fps the transfer
            // ends after about 60 frames. For a gain of 10 the step starts at 1 and getCrystal
            // goes 9, 7, 4, 0 over four frames.
            long up = getCrystal / 30 / Application.targetFrameRate < 1 ? 1 : getCrystal / 30 / Application.targetFrameRate;
            long upValue = up;
            while (getCrystal > 0)
            {
                yield return Waits.Wait;

                // When the remainder is smaller than the step, the rest moves at once so
                // getCrystal ends at exactly 0 instead of going negative.
                if (getCrystal - upValue < 0)
                {
                    haveCrystal += getCrystal;
                    getCrystal = 0;
                }
                else
                {
                    getCrystal -= upValue;
                    haveCrystal += upValue;
                }

                // The displayed total stops at maxSoulCristal, and the label then shows the cap
                // followed by "+".
                if (haveCrystal >= Singleton<UserDataController>.Instance.maxSoulCristal) haveCrystal = Singleton<UserDataController>.Instance.maxSoulCristal;

                upValue += up;

                GetSoulCrystalNumText.text = getCrystal.ToString();
                MySoulCrystalNumText.text = haveCrystal >= Singleton<UserDataController>.Instance.maxSoulCristal ?
                                  Singleton<UserDataController>.Instance.maxSoulCristal + "+" : haveCrystal.ToString();
            }
            // The final labels use UserDataController.SoulCristal rather than the counted value,
            // so the screen ends on the real owned amount even when the animation was capped.
            PlayBack.Stop();
            GetSoulCrystalNumText.text = 0.ToString();

            //マスタのMAXを超えているとき
            MySoulCrystalNumText.text = Singleton<UserDataController>.Instance.SoulCristal >= Singleton<UserDataController>.Instance.maxSoulCristal ?
                           Singleton<UserDataController>.Instance.maxSoulCristal + "+" : Singleton<UserDataController>.Instance.SoulCristal.ToString();

            // DropItemStart guards itself with isDropItemStart, so if a skip also starts it the
            // drop stage still runs once.
            StartCoroutine("DropItemStart");
            IsSoulCrystalProductionEnd = true;
        }

        /// <summary>
        /// Set when SoulCrystalProduction finishes; SoulCrystalProductionSkip returns early once it
        /// is true.
        /// </summary>
        private bool IsSoulCrystalProductionEnd = false;
        /// <summary>
        /// Tap handler for the count-up: stops the sound and the coroutine, writes the final labels
        /// and starts DropItemStart. A repeated call starts DropItemStart again, which returns at
        /// once because isDropItemStart is already set.
        /// </summary>
        void SoulCrystalProductionSkip()
        {
            if (IsSoulCrystalProductionEnd)
            {
                return;
            }

            PlayBack.Stop();
            StopCoroutine("SoulCrystalProduction");
            GetSoulCrystalNumText.text = 0.ToString();

            //マスタのMAXを超えているとき
            MySoulCrystalNumText.text = Singleton<UserDataController>.Instance.SoulCristal >= Singleton<UserDataController>.Instance.maxSoulCristal ?
                           Singleton<UserDataController>.Instance.maxSoulCristal + "+" : Singleton<UserDataController>.Instance.SoulCristal.ToString();

            StartCoroutine("DropItemStart");
        }
        /// <summary>
        /// Used by AllDropProductionSkip: writes the same final labels but has no guard and does
        /// not start the drop stage, which the all-skip path rebuilds on its own.
        /// </summary>
        void SoulCrystalProductionAllSkip()
        {
            PlayBack.Stop();
            StopCoroutine("SoulCrystalProduction");
            GetSoulCrystalNumText.text = 0.ToString();

            //マスタのMAXを超えているとき
            MySoulCrystalNumText.text = Singleton<UserDataController>.Instance.SoulCristal >= Singleton<UserDataController>.Instance.maxSoulCristal ?
                           Singleton<UserDataController>.Instance.maxSoulCristal + "+" : Singleton<UserDataController>.Instance.SoulCristal.ToString();
        }
        #endregion

        #region レイド戦小の処理

        /// <summary>
        /// Panel switched on in Init for small raid events.
        /// </summary>
        [SerializeField]
        public GameObject RaidMiniObj;

        [SerializeField]
        public Text RaidMiniGetValueText;
        [SerializeField]
        public Text RaidMiniHaveValueText;

        /// <summary>
        /// Fills the small raid panel: received points from raidPointDataList[0] and owned points.
        /// Positive owned values use "{0:#,0}" grouping, so 1234567 becomes "1,234,567" in a
        /// culture with comma separators; zero or less is written as a plain number.
        /// </summary>
        void RaidMiniPointInit()
        {
            RaidMiniGetValueText.text = string.Format("{0:#,0}",
                                                      Singleton<BattleResultDataController>.Instance.raidPointDataList[0]);
            if (Singleton<BattleResultDataManager>.Instance.HaveRaidPoint > 0)
            {
                RaidMiniHaveValueText.text = string.Format("{0:#,0}",
                                                      Singleton<BattleResultDataManager>.Instance.HaveRaidPoint);
            }
            else
            {
                RaidMiniHaveValueText.text = Singleton<BattleResultDataManager>.Instance.HaveRaidPoint.ToString();
            }
        }

        /// <summary>
        /// Registers the tap skip for the small raid count and restarts RaidMiniPointProduction;
        /// the drop stage calls it for event type 4.
        /// </summary>
        public void RaidMiniPointStart()
        {
            Singleton<BattleResultSkipManager>.Instance.SetSkip(RaidMiniPointProductionSkip);
            SetSkip(RaidMiniPointProductionSkip);

            StopCoroutine("RaidMiniPointProduction");
            StartCoroutine("RaidMiniPointProduction");
        }

        /// <summary>
        /// After half a second, counts the received raid points into the owned total, then writes
        /// the stored total, opens the excess-item popup when over_flag is 1, and hands the tap to
        /// NextUnitExpResult with the all-skip button closed.
        /// </summary>
        IEnumerator RaidMiniPointProduction()
        {
            yield return new WaitForSeconds(0.5f);

            long havePoint = Singleton<BattleResultDataManager>.Instance.HaveRaidPoint;
            long getPoint = 0;

            // room_master 0 takes the amount at index 0; any other value takes index 1, the same
            // value the room master raid bonus count ends on.
            if(Singleton<BattleResultDataController>.Instance.rewardEffectData.room_master == 0)
            {
                getPoint = Singleton<BattleResultDataController>.Instance.raidPointDataList[0];
            }
            else
            {
                getPoint = Singleton<BattleResultDataController>.Instance.raidPointDataList[1];
            }
            
            long rate = getPoint;

            // UpValueRate(rate, rate) gives the first step. For 90000 points at 60 fps it is 90000
            // / 30 / 60 = 50, and the step grows 50, 100, 150 and so on, so the count ends after
            // 60 frames because 50 × 60 × 61 / 2 = 91500 reaches 90000.
            long upValue = (long)UpValueRate(rate, rate);
            //SE取得
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);

            while (getPoint > 0)
            {
                // yield return 0 waits one frame between steps.
                yield return 0;

                havePoint += upValue;
                // getPoint can drop below zero on the last step; the loop ends there and the label
                // is set to "0" after the loop.
                getPoint -= upValue;
                upValue += (long)UpValueRate(rate, rate);

                RaidMiniGetValueText.text = getPoint.ToString();

                // The owned total is capped at the user's stored points for this event's raid_id,
                // found through EventMasterData by the event multi quest's event_id. The indexer
                // here needs that key to exist, while the final label below checks it with
                // ContainsKey and falls back to "0".
                if (havePoint >= Singleton<GameDataManager>.Instance.userRaidEventData.Data[CacheManager.EventMasterData[Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().event_id.ToString()].raid_id.ToString()].point)
                {
                    havePoint = Singleton<GameDataManager>.Instance.userRaidEventData.Data[CacheManager.EventMasterData[Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().event_id.ToString()].raid_id.ToString()].point; ;
                }
                RaidMiniHaveValueText.text = havePoint.ToString();
            }
            PlayBack.Stop();

            RaidMiniGetValueText.text = "0";
            if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(CacheManager.EventMasterData[Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().event_id.ToString()].raid_id.ToString()))
            {
                RaidMiniHaveValueText.text = string.Format("{0:#,0}",
                                                            Singleton<GameDataManager>.Instance.
                                                            userRaidEventData.Data[CacheManager.EventMasterData[Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().event_id.ToString()].raid_id.ToString()].point);
            }
            else
            {
                RaidMiniHaveValueText.text = "0";
            }

            // over_flag 1 opens the excess-item popup built from OverMessageData's title and
            // detail.
            if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas,
                                                                                Singleton<BattleResultDataController>.Instance.OverMessageData.title,
                                                                                Singleton<BattleResultDataController>.Instance.OverMessageData.detail);

            // From here a tap only leaves the screen: both skip paths point at NextUnitExpResult,
            // isAllProductionEnd enables the bonus detail buttons, and the all-skip button is
            // closed.
            Singleton<BattleResultSkipManager>.Instance.SetSkip(NextUnitExpResult);

            isAllProductionEnd = true;
            AllSkipBtn.interactable = false;
            SetSkip(NextUnitExpResult);
            // Set at the very end, so RaidMiniPointProductionSkip still runs if it is called
            // during the count.
            IsRaidProductionEnd = true;
        }

        /// <summary>
        /// Tap and all-skip handler for the small raid count: stops the sound and coroutine and
        /// writes the same end state as the end of RaidMiniPointProduction, including the
        /// excess-item popup and the hand-over to NextUnitExpResult.
        /// </summary>
        void RaidMiniPointProductionSkip()
        {
            if (IsRaidProductionEnd)
            {
                return;
            }

            PlayBack.Stop();
            StopCoroutine("RaidMiniPointProduction");
            
            RaidMiniGetValueText.text = "0";

            if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(CacheManager.EventMasterData[Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().event_id.ToString()].raid_id.ToString()))
            {
                RaidMiniHaveValueText.text = string.Format("{0:#,0}",
                                                            Singleton<GameDataManager>.Instance.
                                                            userRaidEventData.Data[CacheManager.EventMasterData[Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().event_id.ToString()].raid_id.ToString()].point);
            }
            else
            {
                RaidMiniHaveValueText.text = "0";
            }

            if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas,
                                                                                Singleton<BattleResultDataController>.Instance.OverMessageData.title,
                                                                                Singleton<BattleResultDataController>.Instance.OverMessageData.detail);

            Singleton<BattleResultSkipManager>.Instance.SetSkip(NextUnitExpResult);

            isAllProductionEnd = true;
            AllSkipBtn.interactable = false;
            SetSkip(NextUnitExpResult);
        }
        #endregion

        #region レイド報酬の算出処理

        /// <summary>
        /// Swapped in MissionInit for raid results: the title and mission block are hidden and the
        /// raid detail block is shown.
        /// </summary>
        [SerializeField]
        public GameObject TitleObj;
        [SerializeField]
        public GameObject MissionDetailObj;
        [SerializeField]
        public GameObject RaidDetailObj;

        [SerializeField]
        public Text GiveDamageText;
        [SerializeField]
        public Text GetRaidPointText;
        [SerializeField]
        public Text HaveRaidPointText;

        /// <summary>
        /// Shows damage dealt, the computed raid point gain and the owned points; each label uses
        /// thousands grouping when positive and "0" otherwise.
        /// </summary>
        void RaidPointInit()
        {
            if (Singleton<BattleResultDataManager>.Instance.GiveDamage > 0)
            {
                GiveDamageText.text = string.Format("{0:#,0}", Singleton<BattleResultDataManager>.Instance.GiveDamage);
            }
            else
            {
                GiveDamageText.text = "0";
            }

            if (Singleton<BattleResultDataManager>.Instance.RaidPointCalculation() > 0)
            {
                GetRaidPointText.text = string.Format("{0:#,0}", Singleton<BattleResultDataManager>.Instance.RaidPointCalculation());
            }
            else
            {
                GetRaidPointText.text = "0";
            }

            if (Singleton<BattleResultDataManager>.Instance.HaveRaidPoint > 0)
            {
                HaveRaidPointText.text = string.Format("{0:#,0}", Singleton<BattleResultDataManager>.Instance.HaveRaidPoint);
            }
            else
            {
                HaveRaidPointText.text = "0";
            }
        }

        /// <summary>
        /// Entry point for the raid point calculation count; both its coroutine and its skip
        /// handler continue with RaidPointStart.
        /// </summary>
        public void RaidPointCalculationStart()
        {
            Singleton<BattleResultSkipManager>.Instance.SetSkip(RaidPointCalculationSkip);
            SetSkip(RaidPointCalculationSkip);

            StopCoroutine("RaidPointCalculationProduction");
            StartCoroutine("RaidPointCalculationProduction");
        }

        /// <summary>
        /// Counts getPoint up toward RaidPointCalculation(), which is read again on every frame,
        /// with the same growing step as the other raid counts, then writes the grouped final value
        /// and starts RaidPointStart.
        /// </summary>
        IEnumerator RaidPointCalculationProduction()
        {
            long point = Singleton<BattleResultDataManager>.Instance.RaidPointCalculation();
            long getPoint = 0;
            long upValue = (long)UpValueRate(Singleton<BattleResultDataManager>.Instance.RaidPointCalculation(), Singleton<BattleResultDataManager>.Instance.RaidPointCalculation());
            //SE取得
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);
            while (getPoint < Singleton<BattleResultDataManager>.Instance.RaidPointCalculation())
            {
                yield return 0;

                point -= upValue;
                getPoint += upValue;
                upValue += (long)UpValueRate(Singleton<BattleResultDataManager>.Instance.RaidPointCalculation(), Singleton<BattleResultDataManager>.Instance.RaidPointCalculation());

                GetRaidPointText.text = getPoint.ToString();
            }
            PlayBack.Stop();

            GetRaidPointText.text = string.Format("{0:#,0}", Singleton<BattleResultDataManager>.Instance.RaidPointCalculation());

            RaidPointStart();
            IsRaidCalcProductionEnd = true;
        }

        /// <summary>
        /// Set when the calculation count finishes; after that RaidPointCalculationSkip returns at
        /// once.
        /// </summary>
        bool IsRaidCalcProductionEnd = false;
        /// <summary>
        /// Stops the calculation count, writes its grouped final value and moves on to
        /// RaidPointStart.
        /// </summary>
        void RaidPointCalculationSkip()
        {
            if (IsRaidCalcProductionEnd)
            {
                return;
            }

            PlayBack.Stop();
            StopCoroutine("RaidPointCalculationProduction");
            GetRaidPointText.text = string.Format("{0:#,0}", Singleton<BattleResultDataManager>.Instance.RaidPointCalculation());

            RaidPointStart();
        }

        #endregion

        #region レイド報酬処理

        /// <summary>
        /// Set when either raid point count finishes normally; both raid skip handlers return early
        /// once it is true.
        /// </summary>
        public bool IsRaidProductionEnd = false;

        /// <summary>
        /// Registers the large raid skip and restarts RaidPointProduction; the drop stage calls it
        /// for event type 1000, and the calculation stage calls it when it ends.
        /// </summary>
        public void RaidPointStart()
        {
            Singleton<BattleResultSkipManager>.Instance.SetSkip(RaidPointProuctionSkip);
            SetSkip(RaidPointProuctionSkip);

            StopCoroutine("RaidPointProduction");
            StartCoroutine("RaidPointProduction");
        }

        /// <summary>
        /// Same count as RaidMiniPointProduction for the large raid panel. The gain is
        /// RaidPointCalculation(), and the owned cap is the user's raid entry keyed by
        /// QuestData.questId rather than by the event's raid_id.
        /// </summary>
        IEnumerator RaidPointProduction()
        {
            yield return new WaitForSeconds(0.5f);

            long havePoint = Singleton<BattleResultDataManager>.Instance.HaveRaidPoint;
            long getPoint = Singleton<BattleResultDataManager>.Instance.RaidPointCalculation();
            long upValue = (long)UpValueRate(Singleton<BattleResultDataManager>.Instance.RaidPointCalculation(), Singleton<BattleResultDataManager>.Instance.RaidPointCalculation());
            //SE取得
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);
            while (getPoint > 0)
            {
                yield return 0;

                havePoint += upValue;
                getPoint -= upValue;
                upValue += (long)UpValueRate(Singleton<BattleResultDataManager>.Instance.RaidPointCalculation(), Singleton<BattleResultDataManager>.Instance.RaidPointCalculation());

                GetRaidPointText.text = getPoint.ToString();

                if (havePoint >= Singleton<GameDataManager>.Instance.userRaidEventData.Data[Singleton<BattleResultDataManager>.Instance.QuestData.questId.ToString()].point)
                {
                    havePoint = Singleton<GameDataManager>.Instance.userRaidEventData.Data[Singleton<BattleResultDataManager>.Instance.QuestData.questId.ToString()].point; ;
                }
                HaveRaidPointText.text = havePoint.ToString();
            }
            PlayBack.Stop();

            GetRaidPointText.text = "0";
            if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(Singleton<BattleResultDataManager>.Instance.QuestData.questId.ToString()))
            {
                HaveRaidPointText.text = string.Format("{0:#,0}",
                                                        Singleton<GameDataManager>.Instance.
                                                        userRaidEventData.Data[Singleton<BattleResultDataManager>.Instance.QuestData.questId.ToString()].point);
            }
            else
            {
                HaveRaidPointText.text = "0";
            }

            if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas,
                                                                                Singleton<BattleResultDataController>.Instance.OverMessageData.title,
                                                                                Singleton<BattleResultDataController>.Instance.OverMessageData.detail);

            Singleton<BattleResultSkipManager>.Instance.SetSkip(NextUnitExpResult);

            isAllProductionEnd = true;
            AllSkipBtn.interactable = false;
            SetSkip(NextUnitExpResult);
            IsRaidProductionEnd = true;
        }

        /// <summary>
        /// End state of RaidPointProduction without the animation; AllDropProductionSkip calls it
        /// for event type 1000.
        /// </summary>
        void RaidPointProuctionSkip()
        {
            if (IsRaidProductionEnd)
            {
                return;
            }

            PlayBack.Stop();
            StopCoroutine("RaidPointProduction");
            GetRaidPointText.text = "0";

            if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(Singleton<BattleResultDataManager>.Instance.QuestData.questId.ToString()))
            {
                HaveRaidPointText.text = string.Format("{0:#,0}",
                                                        Singleton<GameDataManager>.Instance.
                                                        userRaidEventData.Data[Singleton<BattleResultDataManager>.Instance.QuestData.questId.ToString()].point);
            }
            else
            {
                HaveRaidPointText.text = "0";
            }

            if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas,
                                                                                Singleton<BattleResultDataController>.Instance.OverMessageData.title,
                                                                                Singleton<BattleResultDataController>.Instance.OverMessageData.detail);

            Singleton<BattleResultSkipManager>.Instance.SetSkip(NextUnitExpResult);

            isAllProductionEnd = true;
            AllSkipBtn.interactable = false;
            SetSkip(NextUnitExpResult);
        }

        #endregion

        #region ドロップアイテムの処理

        /// <summary>
        /// Set once the drop pages are finished: by DropItemProduction, by DropItemStart when there
        /// are no items, and by each MakeDropAllItem call.
        /// </summary>
        public bool IsProductionEnd = false;
        /// <summary>
        /// True while SlideDropItem moves the list; it blocks a second slide, the per-page skip
        /// handlers and the bonus detail buttons.
        /// </summary>
        public bool isSlide = false;

        /// <summary>
        /// Most recent slide coroutine started by a production stage.
        /// </summary>
        IEnumerator SlideCroutine;
        /// <summary>
        /// Zero-based page currently shown; SlideDropItem changes it by one per slide and uses it
        /// to show or hide the arrow cursors.
        /// </summary>
        int NowPage = 0;
        /// <summary>
        /// Index into DropItemList of the page whose production the current skip handler has to
        /// finish.
        /// </summary>
        int NowDropItemProduction = 0;
        /// <summary>
        /// Per-page completion flag shared by the drop, room master and item bonus stages: the page
        /// controller's callback sets it, and the waiting loops poll it every frame.
        /// </summary>
        bool IsOnceDropItemProductionEnd = false;

        [SerializeField] public LimitingDistanceClick DropItemScrollAreaClick;
        [SerializeField] public GameObject DropParent;
        [SerializeField] public GameObject DropParentObj;
        [SerializeField] public GameObject ListContent;
        [SerializeField] public GameObject NextDropListCursolRight;
        [SerializeField] public GameObject NextDropListCursolLeft;

        /// <summary>
        /// Bonus popup currently on screen. Each bonus stage overwrites it and destroys it when
        /// done, and after an all-skip PopupDestroyCoroutine removes whatever it still references.
        /// </summary>
        GameObject nowBonusPopup;

        #region ボーナス

        [SerializeField] public NoContinueBonusObject NoConBonusObject;

        [SerializeField] public SpeedClearBonusObject SpClBonusObject;
        [SerializeField] public Text SpeedClearBonusTimeText;

        /// <summary>
        /// Completion flags polled by SoulCrystalBonus, NoContinueBonus and SpeedClearBonus; the
        /// productions or their skip handlers set them.
        /// </summary>
        bool IsSoulCrystalBonusEnd = false;
        bool IsNoContinueBonusEnd = false;
        bool IsSpeedClearBonusEnd = false;

        /// <summary>
        /// Completion flags for the raid point part and the page part of the room master bonus;
        /// RoomMasterBonusProduction waits for both when they run side by side.
        /// </summary>
        bool IsRoomMasterRaidPointBonus = false;
        bool IsRoomMasterRaidDropBonus = false;

        #endregion

        /// <summary>
        /// Sets up the no-continue and speed clear bonus rows and their detail buttons, then builds
        /// one page object per MaxNum slots across the plain drops and the guild and special reward
        /// lists.
        /// </summary>
        void DropItemInit()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.no_continue != 0)
            {
                NoConBonusObject.EngramImage.GetComponent<Image>().sprite
                    = EngramSprite[Singleton<BattleResultDataManager>.Instance.GetEngramSpriteIndex(Singleton<BattleResultDataController>.Instance.noContinueBonusData.drop_type)];
                NoConBonusObject.BonusItem.SetActive(true);

                // The detail button reacts only after all production has ended, before the screen
                // moves on and while no slide runs. asset_type_id 3 calls
                // RuneExtension.OpenRunePopup, 4 calls AccessoryExtension.OpenAccePop and 9 calls
                // OpenEventItemPop; any other value does nothing.
                NoConBonusObject.DetailPopupBtn.OnClickAsObservable().
                    Where(x => isAllProductionEnd && !IsEnd && !isSlide && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                    Subscribe(_ =>
                    {
                        switch (Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_type_id)
                        {
                            case 3:
                                RuneExtension.OpenRunePopup(Singleton<BattleResultObject>.Instance.RunePopup,
                                                            Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform,
                                                            Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_id);
                                break;
                            case 4:
                                AccessoryExtension.OpenAccePop(Singleton<BattleResultObject>.Instance.AccePopup,
                                                               Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform,
                                                               Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_id);
                                break;
                            case 9:
                                Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleResultObject>.Instance.EventItemPopup,
                                                                                            Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform);
                                break;
                        }
                    }).AddTo(this);
            }

            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.speed_clear != 0)
            {
                SpClBonusObject.BonusItem.SetActive(true);
                SpClBonusObject.EngramImage.GetComponent<Image>().sprite
                    = EngramSprite[Singleton<BattleResultDataManager>.Instance.GetEngramSpriteIndex(Singleton<BattleResultDataController>.Instance.speedClearBonusData.drop_type)];

                SpClBonusObject.DetailPopupBtn.OnClickAsObservable().
                    Where(x => isAllProductionEnd && !IsEnd && !isSlide && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                    Subscribe(_ =>
                    {
                        switch (Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_type_id)
                        {
                            case 3:
                                RuneExtension.OpenRunePopup(Singleton<BattleResultObject>.Instance.RunePopup,
                                                            Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform,
                                                            Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_id);
                                break;
                            case 4:
                                AccessoryExtension.OpenAccePop(Singleton<BattleResultObject>.Instance.AccePopup,
                                                               Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform,
                                                               Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_id);
                                break;
                            case 9:
                                Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleResultObject>.Instance.EventItemPopup,
                                                                                            Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform);
                                break;
                        }
                    }).AddTo(this);
            }

            // The five lists form one slot sequence that MakeDropItem and MakeDropAllItem lay out
            // in this order: plain drops, guild, event collect, weapon and skin rewards.
            int total = dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count;

            // With nothing to show, the empty text appears and no page is built, but
            // IsDropItemInit is still set so the later stages do not wait.
            if (total <= 0)
            {
                EmptyDropText.gameObject.SetActive(true);
                IsDropItemInit = true;
                return;
            }

            // More than one page needs the right arrow from the start; the left one stays as it is
            // until SlideDropItem moves forward.
            if (total > MaxNum)
            {
                NextDropListCursolRight.SetActive(true);
            }

            //ページの数
            int pageCount = total / MaxNum;
            // Page count is the ceiling of total / MaxNum: 23 items at 10 per page give 2 full
            // pages plus 1 for the remaining 3.
            if (total % MaxNum > 0)
            {
                pageCount++;
            }

            for (int i = 0; i < pageCount; i++)
            {
                MakeDropItem(i);
            }
            IsDropItemInit = true;
        }

        /// <summary>
        /// Instantiates one page under ListContent and fills up to MaxNum slots from the global
        /// index range starting at MaxNum × page. Special reward slots take the next entry through
        /// their running counters rather than through i, so pages have to be built in order from
        /// page 0.
        /// </summary>
        void MakeDropItem(int page)
        {
            GameObject obj = Instantiate(DropParent);
            RectTransform trans = obj.GetComponent<RectTransform>();
            trans.SetParent(ListContent.transform);
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            trans.localRotation = new Quaternion(0, 0, 0, 0);
            trans.sizeDelta = Vector3.zero;

            // DropParentObj ends up pointing at the last page built; the tutorial guide focuses on
            // that page's first slot.
            DropParentObj = obj;

            // Adds swipe handling to the page and gives it and its list controller a reference
            // back to this controller.
            DropItemSwip swipcnt = obj.AddComponent<DropItemSwip>();
            swipcnt.ctrlMissionItem = this;

            DropItemListController dropList = obj.GetComponent<DropItemListController>();
            dropList.ctrlMissionItem = this;

            // Appending keeps DropItemList[i] equal to page i as long as pages are built in order.
            DropItemList.Add(obj);

            BattleResultDataController data = Singleton<BattleResultDataController>.Instance;
            int guildEnd = dropCnt + data.GuildRewardList.Count;
            int eventEnd = guildEnd + data.EventCollectSpecialRewardList.Count;
            int weaponEnd = eventEnd + data.WeaponSpecialRewardList.Count;
            int total = weaponEnd + data.SkinSpecialRewardList.Count;

            int cnt = 0;
            for (int i = MaxNum * page; i < total; i++)
            {
                // A page holds at most MaxNum slots; with 23 items, page 2 starts at i = 20 and
                // fills slots 0 to 2.
                if (cnt >= MaxNum) break;

                DropItemObject item = dropList.DropItems[cnt].GetComponent<DropItemObject>();

                // Event collect, weapon and skin slots are filled here without being activated;
                // guild and plain drop slots are activated.
                if (i >= guildEnd && i < eventEnd)
                {
                    var reward = data.EventCollectSpecialRewardList[EventCollectSpecialInitCnt];
                    item.MyBonusType = BattleResultDataController.BonusType.EventCollectSpecialReward;
                    item.controller = this;
                    item.Engram.GetComponent<Image>().sprite = EventCollectSpecialSprite;
                    item.Engram.GetComponent<Image>().material = EventCollectSpecialMat;
                    item.MyAssetType = reward.asset_type_id;
                    item.MyItemFactor = reward.item_factor;
                    item.MyRoomMasterFactor = reward.room_master_factor;
                    item.MyAssetID = reward.asset_id;
                    item.MyAssetCount = reward.asset_count;
                    if (reward.addAssetsItem != null)
                    {
                        item.MyAddAssetType = reward.addAssetsItem.asset_type_id;
                        item.MyAddAssetID = reward.addAssetsItem.asset_id;
                        item.MyAddAssetCount = reward.addAssetsItem.asset_count;
                    }

                    // Running index into EventCollectSpecialRewardList; it keeps counting across
                    // pages and is reset only by AllDropProductionSkip.
                    EventCollectSpecialInitCnt++;
                }
                else if (i >= dropCnt && i < guildEnd)
                {
                    var reward = data.GuildRewardList[GuildRewardCnt];
                    dropList.DropItems[cnt].SetActive(true);
                    item.MyBonusType = BattleResultDataController.BonusType.GuildReward;
                    item.controller = this;
                    item.Engram.GetComponent<Image>().sprite = GuildRewardSprite;
                    item.Engram.GetComponent<Image>().material = GuildRewardMat;
                    item.MyAssetType = reward.asset_type_id;
                    item.MyItemFactor = reward.item_factor;
                    item.MyRoomMasterFactor = reward.room_master_factor;
                    item.MyAssetID = reward.asset_id;
                    item.MyAssetCount = reward.asset_count;
                    if (reward.addAssetsItem != null)
                    {
                        item.MyAddAssetType = reward.addAssetsItem.asset_type_id;
                        item.MyAddAssetID = reward.addAssetsItem.asset_id;
                        item.MyAddAssetCount = reward.addAssetsItem.asset_count;
                    }

                    GuildRewardCnt++;
                }
                else if (i >= eventEnd && i < weaponEnd)
                {
                    var reward = data.WeaponSpecialRewardList[WeaponSpecialRewardCnt];
                    item.MyBonusType = BattleResultDataController.BonusType.WeaponSpecialReward;
                    item.controller = this;
                    item.Engram.GetComponent<Image>().sprite = WeaponSpecialRewardSprite;
                    item.Engram.GetComponent<Image>().material = WeaponSpecialRewardMat;
                    item.MyAssetType = reward.asset_type_id;
                    item.MyItemFactor = reward.item_factor;
                    item.MyRoomMasterFactor = reward.room_master_factor;
                    item.MyAssetID = reward.asset_id;
                    item.MyAssetCount = reward.asset_count;
                    if (reward.addAssetsItem != null)
                    {
                        item.MyAddAssetType = reward.addAssetsItem.asset_type_id;
                        item.MyAddAssetID = reward.addAssetsItem.asset_id;
                        item.MyAddAssetCount = reward.addAssetsItem.asset_count;
                    }

                    WeaponSpecialRewardCnt++;
                }
                else if (i >= weaponEnd)
                {
                    var reward = data.SkinSpecialRewardList[SkinSpecialRewardCnt];
                    item.MyBonusType = BattleResultDataController.BonusType.SkinSpecialReward;
                    item.controller = this;
                    item.Engram.GetComponent<Image>().sprite = SkinSpecialRewardSprite;
                    item.Engram.GetComponent<Image>().material = SkinSpecialRewardMat;
                    item.MyAssetType = reward.asset_type_id;
                    item.MyItemFactor = reward.item_factor;
                    item.MyRoomMasterFactor = reward.room_master_factor;
                    item.MyAssetID = reward.asset_id;
                    item.MyAssetCount = reward.asset_count;
                    if (reward.addAssetsItem != null)
                    {
                        item.MyAddAssetType = reward.addAssetsItem.asset_type_id;
                        item.MyAddAssetID = reward.addAssetsItem.asset_id;
                        item.MyAddAssetCount = reward.addAssetsItem.asset_count;
                    }

                    SkinSpecialRewardCnt++;
                }
                else
                {
                    // Plain drops sit in the first dropCnt positions, so they are read from
                    // diDataList with i directly.
                    var drop = data.diDataList[i];
                    dropList.DropItems[cnt].SetActive(true);
                    item.controller = this;
                    item.Engram.GetComponent<Image>().sprite = EngramSprite[Singleton<BattleResultDataManager>.Instance.GetEngramSpriteIndex(drop.drop_type)];
                    item.MyAssetType = drop.asset_type_id;
                    item.MyAssetID = drop.asset_id;
                    item.MyItemFactor = drop.item_factor;
                    item.MyRoomMasterFactor = drop.room_master_factor;
                    item.MyBonusType = BattleResultDataController.BonusType.Drop;
                    item.MyAssetCount = drop.asset_count;
                    if (drop.addAssetsItem != null)
                    {
                        item.MyAddAssetType = drop.addAssetsItem.asset_type_id;
                        item.MyAddAssetID = drop.addAssetsItem.asset_id;
                        item.MyAddAssetCount = drop.addAssetsItem.asset_count;
                    }
                }

                DropItemSwip dropitemcnt = item.DropItem.GetComponent<DropItemSwip>();
                dropitemcnt.ctrlMissionItem = this;

                // Wires the slot's detail button after all of its data fields are set.
                item.SetDetailPopBtn();

                cnt++;
            }
        }

        #region 最初に報酬を全て獲得済みにしておく処理

        /// <summary>
        /// Entry to the drop stage. Plays the no-continue and speed clear bonuses in turn, then
        /// either runs the page productions or, with no items, goes directly to the room master
        /// bonus and the raid count for event types 4 and 1000, or to the final state for all other
        /// results.
        /// </summary>
        IEnumerator DropItemStart()
        {
            // SoulCrystalProduction and SoulCrystalProductionSkip can both start this coroutine;
            // the flag keeps it to one run.
            if (isDropItemStart) yield break;
            isDropItemStart = true;

            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine("NoContinueBonus");
            yield return StartCoroutine("SpeedClearBonus");

            // Same five-list total as DropItemInit decides whether any page exists.
            if (dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count > 0)
            {
                StopCoroutine("DropItemProduction");
                StartCoroutine("DropItemProduction");
            }
            else
            {
                // With no pages there is nothing to reveal, so the drop production counts as
                // finished at once.
                IsProductionEnd = true;

                // Event type 4 ends with the small raid count and 1000 with the large one, each
                // after the room master bonus.
                if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                 && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 4)
                {
                    yield return StartCoroutine("RoomMasterBonus");
                    RaidMiniPointStart();
                }
                else if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                        && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 1000)
                {
                    yield return StartCoroutine("RoomMasterBonus");
                    RaidPointStart();
                }
                else
                {
                    // Final state for non-raid results: excess-item popup when over_flag is 1,
                    // taps go to NextUnitExpResult, the all-skip button is closed and
                    // isAllProductionEnd enables the bonus detail buttons.
                    if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas,
                                                                                        Singleton<BattleResultDataController>.Instance.OverMessageData.title,
                                                                                        Singleton<BattleResultDataController>.Instance.OverMessageData.detail);

                    Singleton<BattleResultSkipManager>.Instance.SetSkip(NextUnitExpResult);
                    SetSkip(NextUnitExpResult);
                    AllSkipBtn.interactable = false;
                    isAllProductionEnd = true;
                }
            }
        }

        /// <summary>
        /// Reveals the plain drop and guild pages one at a time, sliding forward between them, then
        /// runs the special reward, room master and item bonus stages before ending the screen or
        /// handing over to a raid count.
        /// </summary>
        IEnumerator DropItemProduction()
        {
            while (!IsDropItemInit)
            {
                yield return 0;
            }

            //NEXTの数
            int pageCount = 0;
            // Only plain drops and guild rewards count here; pages that start with special rewards
            // are played by their own stages afterwards. For 13 such items at 10 per page, 13 % 10
            // = 3 is above 0, giving 13 / 10 + 1 = 2 pages.
            if ((dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count) % MaxNum > 0)
            {
                pageCount = (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count) / MaxNum + 1;
            }
            else
            {
                pageCount = (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count) / MaxNum;
            }

            for (int i = 0; i < pageCount; i++)
            {
                IsOnceDropItemProductionEnd = false;
                NowDropItemProduction = i;
                // Each page gets its own skip registration, so a tap finishes only the page being
                // revealed.
                Singleton<BattleResultSkipManager>.Instance.SetSkip(OnceDropItemProductionSkip);
                SetSkip(OnceDropItemProductionSkip);
                // StartProduction receives the page index and a callback that sets
                // IsOnceDropItemProductionEnd; the loop below waits for that callback, whether it
                // comes from the normal end or from OnceDropItemProductionSkip.
                StartCoroutine(DropItemList[i].GetComponent<DropItemListController>().StartProduction(i, () => { IsOnceDropItemProductionEnd = true; }));
                while (!IsOnceDropItemProductionEnd)
                {
                    yield return 0;
                }
                yield return new WaitForSeconds(0.5f);

                // The list slides forward between pages but not after the last one.
                if (i + 1 < pageCount)
                {
                    bool isSlideEnd = false;
                    SlideCroutine = null;
                    SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                    StartCoroutine(SlideCroutine);

                    while (!isSlideEnd)
                    {
                        yield return 0;
                    }
                }
            }

            // Each special reward stage returns at once when its rewardEffectData value is 0;
            // StartSpecialRewardBonus still runs and slides back over the pages those stages moved
            // across.
            yield return StartCoroutine("EventCollectSpecialRewardBonus");
            yield return StartCoroutine("WeaponSpecialRewardBonus");
            yield return StartCoroutine("SkinSpecialRewardBonus");
            yield return StartCoroutine("StartSpecialRewardBonus");

            yield return StartCoroutine("RoomMasterBonus");
            yield return StartCoroutine("DropItemBonus");

            IsProductionEnd = true;

            if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                         && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 4)
            {
                RaidMiniPointStart();
            }
            else if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                      && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 1000)
            {
                RaidPointStart();
            }
            else
            {
                // Tutorial step 23 adds a guide popup beside the BattleResultManager object,
                // focused on the first slot of DropParentObj, which is the last page built.
                if(Singleton<GameDataManager>.Instance.userData.Tutorial == 23)
                {
                    GameObject obj = Instantiate(PhotonSingleton<BattleManager>.Instance.TutorialGuidePopup);
                    obj.transform.SetParent(PhotonSingleton<BattleResultManager>.Instance.gameObject.transform.parent);
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

                    TutorialGuideController ctr = obj.GetComponent<TutorialGuideController>();
                    Canvas canvas = Singleton<BattleResultObject>.Instance.GetComponent<Canvas>();

                    ctr.FocusDropMagia(DropParentObj.GetComponent<DropItemListController>().DropItems[0], canvas);
                    ctr.Init(TutorialGuideController.GuideType.RESULT_MAGIA);
                }

                if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas,
                                                                                    Singleton<BattleResultDataController>.Instance.OverMessageData.title,
                                                                                    Singleton<BattleResultDataController>.Instance.OverMessageData.detail);

                Singleton<BattleResultSkipManager>.Instance.SetSkip(NextUnitExpResult);
                SetSkip(NextUnitExpResult);
                AllSkipBtn.interactable = false;
                isAllProductionEnd = true;
            }
        }

        /// <summary>
        /// Tap handler for one drop page, ignored while sliding or once the page is done. It stops
        /// all sound effects, then tells the current page to stop and jump to its end state,
        /// passing the same kind of callback that DropItemProduction waits for.
        /// </summary>
        void OnceDropItemProductionSkip()
        {
            if (isSlide || IsOnceDropItemProductionEnd)
            {
                return;
            }
            Singleton<CriSoundManager>.Instance.StopAllSE();

            if (DropItemList[NowDropItemProduction] != null && DropItemList[NowDropItemProduction].GetComponent<DropItemListController>() != null)
            {
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopProduction();
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndProduction(NowDropItemProduction, () => { IsOnceDropItemProductionEnd = true; });
            }
        }

        /// <summary>
        /// The special reward skip handlers follow the same pattern, each with its own Stop and End
        /// pair on the page controller and its own completion flag, which the matching stage resets
        /// before each page.
        /// </summary>
        void OnceSetEventCollectionSpecialRewardProductionSkip()
        {
            if (isSlide || IsOnceSetEventCollectSpecialRewardProductionEnd)
            {
                return;
            }
            Singleton<CriSoundManager>.Instance.StopAllSE();

            if (DropItemList[NowDropItemProduction] != null && DropItemList[NowDropItemProduction].GetComponent<DropItemListController>() != null)
            {
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopSetEventCollectSpecialRewardProduction();
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndSetEventCollectSpecialRewardProduction(() => { IsOnceSetEventCollectSpecialRewardProductionEnd = true; });
            }
        }

        void OnceEventCollectionSpecialRewardProductionSkip()
        {
            if (isSlide || IsOnceEventCollectSpecialRewardProductionEnd)
            {
                return;
            }
            Singleton<CriSoundManager>.Instance.StopAllSE();

            if (DropItemList[NowDropItemProduction] != null && DropItemList[NowDropItemProduction].GetComponent<DropItemListController>() != null)
            {
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopEventCollectSpecialRewardProduction();
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndEventCollectSpecialRewardProduction(() => { IsOnceEventCollectSpecialRewardProductionEnd = true; });
            }
        }

        void OnceSetWeaponSpecialRewardProductionSkip()
        {
            if (isSlide || IsOnceSetWeaponSpecialRewardProductionEnd)
            {
                return;
            }
            Singleton<CriSoundManager>.Instance.StopAllSE();

            if (DropItemList[NowDropItemProduction] != null && DropItemList[NowDropItemProduction].GetComponent<DropItemListController>() != null)
            {
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopSetWeaponSpecialRewardProduction();
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndSetWeaponRewardProduction(() => { IsOnceSetWeaponSpecialRewardProductionEnd = true; });
            }
        }

        void OnceWeaponSpecialRewardProductionSkip()
        {
            if (isSlide || IsOnceWeaponSpecialRewardProductionEnd)
            {
                return;
            }
            Singleton<CriSoundManager>.Instance.StopAllSE();

            if (DropItemList[NowDropItemProduction] != null && DropItemList[NowDropItemProduction].GetComponent<DropItemListController>() != null)
            {
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopWeaponSpecialRewardProduction();
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndWeaponSpecialRewardProduction(() => { IsOnceWeaponSpecialRewardProductionEnd = true; });
            }
        }

        /// <summary>
        /// Shares IsOnceSetWeaponSpecialRewardProductionEnd and
        /// StopSetWeaponSpecialRewardProduction with the weapon handler but ends the page through
        /// EndSetCommonRewardProduction.
        /// </summary>
        void OnceSetCommonSpecialRewardProductionSkip()
        {
            if (isSlide || IsOnceSetWeaponSpecialRewardProductionEnd)
            {
                return;
            }
            Singleton<CriSoundManager>.Instance.StopAllSE();

            if (DropItemList[NowDropItemProduction] != null && DropItemList[NowDropItemProduction].GetComponent<DropItemListController>() != null)
            {
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopSetWeaponSpecialRewardProduction();
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndSetCommonRewardProduction(() => { IsOnceSetWeaponSpecialRewardProductionEnd = true; });
            }
        }

        void OnceSetSkinSpecialRewardProductionSkip()
        {
            if (isSlide || IsOnceSetSkinSpecialRewardProductionEnd)
            {
                return;
            }
            Singleton<CriSoundManager>.Instance.StopAllSE();

            if (DropItemList[NowDropItemProduction] != null && DropItemList[NowDropItemProduction].GetComponent<DropItemListController>() != null)
            {
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopSetSkinSpecialRewardProduction();
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndSetSkinRewardProduction(() => { IsOnceSetSkinSpecialRewardProductionEnd = true; });
            }
        }

        void OnceSkinSpecialRewardProductionSkip()
        {
            if (isSlide || IsOnceSkinSpecialRewardProductionEnd)
            {
                return;
            }
            Singleton<CriSoundManager>.Instance.StopAllSE();

            if (DropItemList[NowDropItemProduction] != null && DropItemList[NowDropItemProduction].GetComponent<DropItemListController>() != null)
            {
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopSkinSpecialRewardProduction();
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndSkinSpecialRewardProduction(() => { IsOnceSkinSpecialRewardProductionEnd = true; });
            }
        }

        /// <summary>
        /// Skip for the per-page reveal in StartSpecialRewardBonus; it shares
        /// IsOnceSkinSpecialRewardProductionEnd with that coroutine's wait loop.
        /// </summary>
        void OnceAllSpecialRewardProductionSkip()
        {
            if (isSlide || IsOnceSkinSpecialRewardProductionEnd)
            {
                return;
            }
            Singleton<CriSoundManager>.Instance.StopAllSE();

            if (DropItemList[NowDropItemProduction] != null && DropItemList[NowDropItemProduction].GetComponent<DropItemListController>() != null)
            {
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopAllSpecialRewardProduction();
                DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndAllSpecialRewardProduction(() => { IsOnceSkinSpecialRewardProductionEnd = true; });
            }
        }

        #endregion

        /// <summary>
        /// Guard that keeps DropItemStart to one run.
        /// </summary>
        bool isDropItemStart = false;
        /// <summary>
        /// True once the screen reaches its final state; it blocks a second all-skip and enables
        /// the bonus detail buttons.
        /// </summary>
        public bool isAllProductionEnd = false;
        #endregion

        #region 全てスキップ

        /// <summary>
        /// ItemMat's main texture is set to whiteTex whenever a bonus row reveals its item.
        /// </summary>
        [SerializeField]
        public Material ItemMat;
        [SerializeField]
        public Texture whiteTex;
        /// <summary>
        /// Guards that keep the no-continue and speed clear skip handlers to one run each.
        /// </summary>
        bool isNoConSkip = false;
        bool isSpeedClearSkip = false;
        /// <summary>
        /// Running index into EventCollectSpecialRewardList while pages are filled; reset to 0
        /// before AllDropProductionSkip rebuilds the pages.
        /// </summary>
        int EventCollectSpecialInitCnt = 0;

        #region ギルド報酬以外の特別報酬ドロップ
        bool IsEventCollectSpecialRewardBonusEnd = false;
        bool IsEventCollectSpecialRewardBonusSkip = false;
        bool IsOnceEventCollectSpecialRewardProductionEnd = false;
        bool IsOnceSetEventCollectSpecialRewardProductionEnd = false;
        /// <summary>
        /// Slot sprite and material for event collect rewards.
        /// </summary>
        public Sprite EventCollectSpecialSprite;
        public Material EventCollectSpecialMat;
        public float SetEventCollectSpecialRewardProductionTime = 0.1f;
        public float EventCollectSpecialRewardProductionTime = 0.5f;
        #endregion

        #region ギルド報酬ドロップ

        /// <summary>
        /// Set when the boosted soul crystal count finishes; SoulCrystalBonusSkipCoroutine takes
        /// its shorter branch once it is true.
        /// </summary>
        public bool IsAddSoulCrystalBonusEnd = false;
        [SerializeField] public GameObject CollectEventObj;
        [SerializeField] public Text CollectEventGetValueText;
        [SerializeField] public Button AllSkipBtn;
        /// <summary>
        /// List position at page 0, recorded in Start and restored by AllDropProductionSkip.
        /// </summary>
        [SerializeField] public Vector3 DefListContentPos;
        /// <summary>
        /// Popup listing the obtained items after an all-skip; it is created only when
        /// totalDropItemList is not empty.
        /// </summary>
        [SerializeField] public GameObject AllSkipGetItemPop;

        /// <summary>
        /// True once the mission reward popup has been shown by MissionProduction or
        /// MissionProductionSkip; AllDropProductionSkip then does not show it again.
        /// </summary>
        bool isMissionProEnd = false;
        /// <summary>
        /// Set by AllDropProductionSkip when it has put the screen in its final state.
        /// </summary>
        public bool isAllSkipProductionEnd = false;
        /// <summary>
        /// Running index into GuildRewardList, with the same reset rule as
        /// EventCollectSpecialInitCnt.
        /// </summary>
        private int GuildRewardCnt = 0;
        public Sprite GuildRewardSprite;
        public Material GuildRewardMat;

        #endregion

        #region 戦士ガチャ武器ロストドロップ

        /// <summary>
        /// Running index into WeaponSpecialRewardList, reset before an all-skip rebuild.
        /// </summary>
        int WeaponSpecialRewardCnt = 0;
        public Sprite WeaponSpecialRewardSprite;
        public Material WeaponSpecialRewardMat;

        bool IsWeaponSpecialRewardBonusEnd = false;
        bool IsOnceWeaponSpecialRewardProductionEnd = false;
        bool IsOnceSetWeaponSpecialRewardProductionEnd = false;
        public float SetWeaponSpecialRewardProductionTime = 0.1f;
        public float WeaponSpecialRewardProductionTime = 0.5f;

        #endregion

        #region スキンガチャドロップ

        /// <summary>
        /// Running index into SkinSpecialRewardList, reset before an all-skip rebuild.
        /// </summary>
        int SkinSpecialRewardCnt = 0;
        public Sprite SkinSpecialRewardSprite;
        public Material SkinSpecialRewardMat;

        bool IsSkinSpecialRewardBonusEnd = false;
        bool IsOnceSkinSpecialRewardProductionEnd = false;
        bool IsOnceSetSkinSpecialRewardProductionEnd = false;
        public float SetSkinSpecialRewardProductionTime = 0.1f;
        public float SkinSpecialRewardProductionTime = 0.5f;
        /// <summary>
        /// Number of forward slides made by the event collect, weapon and skin stages;
        /// StartSpecialRewardBonus slides back by this many pages and then replays that many pages
        /// plus one.
        /// </summary>
        int totalSlideNum = 0;

        #endregion

        /// <summary>
        /// All-skip handler. It finishes missions, soul crystals and each bonus whose
        /// rewardEffectData value is set, destroys the existing page objects and rebuilds every
        /// page with MakeDropAllItem in its finished look. After StopAllCoroutines it restarts only
        /// PopupDestroyCoroutine, resets the list to page 0, finishes the raid points for event
        /// types 4 and 1000, shows the mission reward popup if it has not been shown yet, and sends
        /// later taps to NextUnitExpResult.
        /// </summary>
        void AllDropProductionSkip()
        {
            if (isAllProductionEnd)
            {
                return;
            }
            // The rebuilt list starts at page 0, so the page index and the slide lock are reset to
            // match.
            NowPage = 0;
            isSlide = false;
            MissionProductionAllSkip();
            SoulCrystalProductionAllSkip();

            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.soul != 0)
            {
                SoulCrystalBonusSkip();
            }
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.no_continue != 0)
            {
                NoContinuBonusSkip();
            }
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.speed_clear != 0)
            {
                SpeedClearBonusSkip();
            }

            //NEXTの数
            int pageCount = (dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count) / MaxNum;
            // Ceiling division over all five lists, as in DropItemInit.
            if ((dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count) % MaxNum > 0)
            {
                pageCount++;
            }

            //今ある生成済みのドロップ用ドロップアイテムリストコントローラーのオブジェクトの子供を全て消す
            Transform[] child = ListContent.transform.GetComponentsInChildren<Transform>();
            // GetComponentsInChildren includes ListContent itself, so the entry with its name is
            // skipped and all descendants, pages and slots alike, are destroyed. Destroy takes
            // effect at the end of the frame, so the old pages still exist while the new ones are
            // built below.
            foreach (var ch in child)
            {
                if (ch.name == ListContent.name)
                {
                    continue;
                }
                Destroy(ch.gameObject);
            }

            // The counters restart at 0 because MakeDropAllItem reads the special lists through
            // them, page by page from page 0.
            EventCollectSpecialInitCnt = 0;
            GuildRewardCnt = 0;
            WeaponSpecialRewardCnt = 0;
            SkinSpecialRewardCnt = 0;

            for (int i = 0; i < pageCount; i++)
            {
                MakeDropAllItem(i);
            }

            // With more than one page the right arrow shows and the left one hides, matching page
            // 0.
            if (dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count
                        + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count > MaxNum)
            {
                NextDropListCursolRight.SetActive(true);
                NextDropListCursolLeft.SetActive(false);
            }

            Singleton<CriSoundManager>.Instance.StopAllSE();
            // Stops every coroutine on this component, including any started during the rebuild
            // above, such as a raid count started by the last page; PopupDestroyCoroutine is
            // started afterwards so it keeps running.
            StopAllCoroutines();
            StartCoroutine(PopupDestroyCoroutine());
            // Puts the list back at page 0 after any slides made before the skip.
            ListContent.transform.localPosition = DefListContentPos;


            // Event types 4 and 1000 end with their raid counts; when room_master is 1 the room
            // master raid bonus is finished first, and the skip handlers write the final values
            // that the stopped count coroutines did not reach.
            if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
             && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 4
             ||Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
             && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 1000)
            {
                if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                 && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 4)
                {
                    if (Singleton<BattleResultDataController>.Instance.rewardEffectData.room_master == 1)
                    {
                        RaidPointMiniBonusProductionSkip();
                    }
                    RaidMiniPointProductionSkip();
                }
                else
                {
                    if (Singleton<BattleResultDataController>.Instance.rewardEffectData.room_master == 1)
                    {
                        RaidPointBigBonusProductionSkip();
                    }
                    RaidPointProuctionSkip();
                }

                IsRoomMasterRaidPointBonus = true;
            }

            // isMissionProEnd is false when the popup has not been shown yet, so this is its only
            // showing. Init receives true here, and the obtained-items popup is created inside the
            // callback given to Init instead of directly.
            if (!isMissionProEnd && Singleton<BattleResultDataManager>.Instance.CheckGetMissionReward())
            {
                rewardPopup = Instantiate(Singleton<BattleResultObject>.Instance.AchievementPopup);
                rewardPopup.transform.FindChild("ResultPopupAchievementV2").GetComponent<BattleResultAchievementController>().Init(this, true, () => {
                    if (Singleton<BattleResultDataController>.Instance.totalDropItemList.Count > 0)
                    {
                        GameObject obj = Instantiate(AllSkipGetItemPop);
                        obj.transform.SetParent(Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                    }
                }); //一回だけ報酬画面を出す
            }
            else
            {
                if (Singleton<BattleResultDataController>.Instance.totalDropItemList.Count > 0)
                {
                    GameObject obj = Instantiate(AllSkipGetItemPop);
                    obj.transform.SetParent(Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                }
            }

            // From here taps go to NextUnitExpResult, and the bonus detail buttons become active.
            isAllProductionEnd = true;
            isAllSkipProductionEnd = true;

            SetSkip(NextUnitExpResult);
            Singleton<BattleResultSkipManager>.Instance.SetSkip(NextUnitExpResult);
        }

        /// <summary>
        /// Waits one frame, then destroys the bonus popup still referenced by nowBonusPopup, if
        /// there is one.
        /// </summary>
        IEnumerator PopupDestroyCoroutine()
        {
            yield return 0;

            if (nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }
        }

        /// <summary>
        /// All-skip version of MakeDropItem: builds one page with every slot activated and already
        /// in its revealed state, with counts or tear labels set and icons requested, and after the
        /// last page runs the same ending as DropItemProduction.
        /// </summary>
        void MakeDropAllItem(int page)
        {
            GameObject obj = Instantiate(DropParent);
            RectTransform trans = obj.GetComponent<RectTransform>();
            trans.SetParent(ListContent.transform);
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            trans.localRotation = new Quaternion(0, 0, 0, 0);
            trans.sizeDelta = Vector3.zero;

            DropParentObj = obj;

            DropItemSwip swipcnt = obj.AddComponent<DropItemSwip>();
            swipcnt.ctrlMissionItem = this;

            DropItemListController dropList = obj.GetComponent<DropItemListController>();
            dropList.ctrlMissionItem = this;

            DropItemList.Add(obj);

            int cnt = 0;
            //ドロップアイテムのピースを生成
            for (int i = MaxNum * page; i < dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count
                + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count
                + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count; i++)
            {
                //そのページの中に表示するアイテムをのカウントが最大数量に達したら生成を止める
                if (cnt >= MaxNum) break;

                // The branch order sorts index i into its list. With dropCnt 5, guild 2, event
                // collect 3, weapon 1 and skin 1: 0 to 4 are plain drops, 5 and 6 guild, 7 to 9
                // event collect, 10 weapon and 11 skin. The first test still holds because i at or
                // above dropCnt plus guild is also at or above dropCnt.
                if (i >= dropCnt && i >= dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                    && i < dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count)
                {
                    dropList.DropItems[cnt].SetActive(true);
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyBonusType = BattleResultDataController.BonusType.EventCollectSpecialReward;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().controller = this;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.GetComponent<Image>().sprite = EventCollectSpecialSprite;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.GetComponent<Image>().material = EventCollectSpecialMat;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType = Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList[EventCollectSpecialInitCnt].asset_type_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor = Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList[EventCollectSpecialInitCnt].item_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor = Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList[EventCollectSpecialInitCnt].room_master_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetID = Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList[EventCollectSpecialInitCnt].asset_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount = Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList[EventCollectSpecialInitCnt].asset_count;
                    if (Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList[EventCollectSpecialInitCnt].addAssetsItem != null)
                    {
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType =
                            Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList[EventCollectSpecialInitCnt].addAssetsItem.asset_type_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetID =
                            Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList[EventCollectSpecialInitCnt].addAssetsItem.asset_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount =
                            Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList[EventCollectSpecialInitCnt].addAssetsItem.asset_count;
                    }

                    EventCollectSpecialInitCnt++;
                }
                else if (i >= dropCnt && i < dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count)
                {
                    dropList.DropItems[cnt].SetActive(true);
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyBonusType = BattleResultDataController.BonusType.GuildReward;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().controller = this;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.GetComponent<Image>().sprite = GuildRewardSprite;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.GetComponent<Image>().material = GuildRewardMat;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType = Singleton<BattleResultDataController>.Instance.GuildRewardList[GuildRewardCnt].asset_type_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor = Singleton<BattleResultDataController>.Instance.GuildRewardList[GuildRewardCnt].item_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor = Singleton<BattleResultDataController>.Instance.GuildRewardList[GuildRewardCnt].room_master_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetID = Singleton<BattleResultDataController>.Instance.GuildRewardList[GuildRewardCnt].asset_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount = Singleton<BattleResultDataController>.Instance.GuildRewardList[GuildRewardCnt].asset_count;
                    if (Singleton<BattleResultDataController>.Instance.GuildRewardList[GuildRewardCnt].addAssetsItem != null)
                    {
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType =
                            Singleton<BattleResultDataController>.Instance.GuildRewardList[GuildRewardCnt].addAssetsItem.asset_type_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetID =
                            Singleton<BattleResultDataController>.Instance.GuildRewardList[GuildRewardCnt].addAssetsItem.asset_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount =
                            Singleton<BattleResultDataController>.Instance.GuildRewardList[GuildRewardCnt].addAssetsItem.asset_count;
                    }

                    GuildRewardCnt++;
                }
                else if (i >= dropCnt && i < dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                                                               + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count
                                                               + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count)
                {
                    dropList.DropItems[cnt].SetActive(true);
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyBonusType = BattleResultDataController.BonusType.WeaponSpecialReward;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().controller = this;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.GetComponent<Image>().sprite = WeaponSpecialRewardSprite;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.GetComponent<Image>().material = WeaponSpecialRewardMat;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType = Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList[WeaponSpecialRewardCnt].asset_type_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor = Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList[WeaponSpecialRewardCnt].item_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor = Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList[WeaponSpecialRewardCnt].room_master_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetID = Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList[WeaponSpecialRewardCnt].asset_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount = Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList[WeaponSpecialRewardCnt].asset_count;
                    if (Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList[WeaponSpecialRewardCnt].addAssetsItem != null)
                    {
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType =
                            Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList[WeaponSpecialRewardCnt].addAssetsItem.asset_type_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetID =
                            Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList[WeaponSpecialRewardCnt].addAssetsItem.asset_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount =
                            Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList[WeaponSpecialRewardCnt].addAssetsItem.asset_count;
                    }


                    WeaponSpecialRewardCnt++;
                }
                else if (i >= dropCnt && i < dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                                                               + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count
                                                               + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count
                                                               + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
                {
                    dropList.DropItems[cnt].SetActive(true);
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyBonusType = BattleResultDataController.BonusType.SkinSpecialReward;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().controller = this;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.GetComponent<Image>().sprite = SkinSpecialRewardSprite;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.GetComponent<Image>().material = SkinSpecialRewardMat;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType = Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList[SkinSpecialRewardCnt].asset_type_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor = Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList[SkinSpecialRewardCnt].item_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor = Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList[SkinSpecialRewardCnt].room_master_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetID = Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList[SkinSpecialRewardCnt].asset_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount = Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList[SkinSpecialRewardCnt].asset_count;
                    if (Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList[SkinSpecialRewardCnt].addAssetsItem != null)
                    {
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType =
                            Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList[SkinSpecialRewardCnt].addAssetsItem.asset_type_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetID =
                            Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList[SkinSpecialRewardCnt].addAssetsItem.asset_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount =
                            Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList[SkinSpecialRewardCnt].addAssetsItem.asset_count;
                    }


                    SkinSpecialRewardCnt++;
                }
                else
                {
                    dropList.DropItems[cnt].SetActive(true);
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().controller = this;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.GetComponent<Image>().sprite
                        = EngramSprite[Singleton<BattleResultDataManager>.Instance.GetEngramSpriteIndex(Singleton<BattleResultDataController>.Instance.diDataList[i].drop_type)];
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType = Singleton<BattleResultDataController>.Instance.diDataList[i].asset_type_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetID = Singleton<BattleResultDataController>.Instance.diDataList[i].asset_id;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor = Singleton<BattleResultDataController>.Instance.diDataList[i].item_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor = Singleton<BattleResultDataController>.Instance.diDataList[i].room_master_factor;
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().MyBonusType = BattleResultDataController.BonusType.Drop;
					dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount = Singleton<BattleResultDataController>.Instance.diDataList[i].asset_count;

					if (Singleton<BattleResultDataController>.Instance.diDataList[i].addAssetsItem != null)
                    {
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType =
                            Singleton<BattleResultDataController>.Instance.diDataList[i].addAssetsItem.asset_type_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetID =
                            Singleton<BattleResultDataController>.Instance.diDataList[i].addAssetsItem.asset_id;
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount =
                            Singleton<BattleResultDataController>.Instance.diDataList[i].addAssetsItem.asset_count;
                    }
                }

                // The bonus decision effect and BonusNum_4 are hidden on every slot; the final
                // count label is set below.
                dropList.DropItems[cnt].GetComponent<DropItemObject>().BonusEffDecision.SetActive(false);
                dropList.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_4.SetActive(false);
                // For asset type 7 whose additional asset has a different, non-zero type, the tear
                // label shows the additional count; otherwise the main count is used. Either count
                // is multiplied by the item factor and the room master factor, with a zero factor
                // left out: count 2 with factors 3 and 0 gives 6.
                if(dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType == 7)
                {
                    if(dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType != 0 && dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType != dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetType)
                    {
                        int result = dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAddAssetCount;
                        if(dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor != 0 && dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor != 0)
                        {
                            result = (result * dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor * dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor);
                        }else if(dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor != 0)
                        {
                            result *=dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
                        }
                        else if(dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor != 0)
                        {
                            result *= dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
                        }

                        dropList.DropItems[cnt].GetComponent<DropItemObject>().Tear.SetActive(true);
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().TearText.text = result.ToString();
                    }
                    else
                    {
                        int result = dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount;
                        if (dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor != 0 && dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor != 0)
                        {
                            result = (result * dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor * dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor);
                        }
                        else if (dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor != 0)
                        {
                            result *= dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
                        }
                        else if (dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor != 0)
                        {
                            result *= dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
                        }
                        // The multiplier label appears only when the result is above 1, as "x6"
                        // for the example above; a single item shows no label.
                        if (result > 1)
                        {
                            dropList.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
                            dropList.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + result.ToString();
                            dropList.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
                        }
                    }
                }
                else
                {
                    int result = dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetCount;
                    if (dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor != 0 && dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor != 0)
                    {
                        result = (result * dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor * dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor);
                    }
                    else if (dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor != 0)
                    {
                        result *= dropList.DropItems[cnt].GetComponent<DropItemObject>().MyItemFactor;
                    }
                    else if (dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor != 0)
                    {
                        result *= dropList.DropItems[cnt].GetComponent<DropItemObject>().MyRoomMasterFactor;
                    }
                    if (result > 1)
                    {
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(false);
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.transform.FindChild("NumText").GetComponent<Text>().text = "x" + result.ToString();
                        dropList.DropItems[cnt].GetComponent<DropItemObject>().BonusNum_2.SetActive(true);
                    }
                }

                    // The slot root is shown with TapSkipFlag set on its animator, the engram
                    // placeholder is hidden, and the icon loader fills the slot's RawImage.
                    dropList.DropItems[cnt].GetComponent<DropItemObject>().DropItemRoot.SetActive(true);
                dropList.DropItems[cnt].GetComponent<DropItemObject>().DropItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
                dropList.DropItems[cnt].GetComponent<DropItemObject>().Engram.SetActive(false);

                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropList.DropItems[cnt].GetComponent<DropItemObject>().DropItem.GetComponent<RawImage>(),
                                                                dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetType,
                                                                dropList.DropItems[cnt].GetComponent<DropItemObject>().MyAssetID, true);

                DropItemSwip dropitemcnt = dropList.DropItems[cnt].GetComponent<DropItemObject>().DropItem.GetComponent<DropItemSwip>();
                dropitemcnt.ctrlMissionItem = this;

                dropList.DropItems[cnt].GetComponent<DropItemObject>().SetDetailPopBtn();

                cnt++;
            }
            // Set once per page build. The rest of this tail runs only for the last page.
            IsProductionEnd = true;
            // With 23 items and MaxNum 10, pages 0 and 1 return here because 10 and 20 are below
            // 23, and page 2 continues because 30 is not.
            if (MaxNum * (page + 1) < dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count
                + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count
                + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count)
            {
                return;
            }
            // Same ending as DropItemProduction; a raid count started here is stopped again by the
            // StopAllCoroutines call in AllDropProductionSkip, which runs after the page build.
            if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                         && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 4)
            {
                RaidMiniPointStart();
            }
            else if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                      && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 1000)
            {
                RaidPointStart();
            }
            else
            {
                if (Singleton<GameDataManager>.Instance.userData.Tutorial == 23)
                {
                    GameObject guideObj = Instantiate(PhotonSingleton<BattleManager>.Instance.TutorialGuidePopup);
                    guideObj.transform.SetParent(PhotonSingleton<BattleResultManager>.Instance.gameObject.transform.parent);
                    Singleton<GameUIManager>.Instance.InitRectTransform(guideObj, Vector3.one);

                    TutorialGuideController ctr = guideObj.GetComponent<TutorialGuideController>();
                    Canvas canvas = Singleton<BattleResultObject>.Instance.GetComponent<Canvas>();

                    ctr.FocusDropMagia(DropParentObj.GetComponent<DropItemListController>().DropItems[0], canvas);
                    ctr.Init(TutorialGuideController.GuideType.RESULT_MAGIA);
                }

                if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas,
                                                                                    Singleton<BattleResultDataController>.Instance.OverMessageData.title,
                                                                                    Singleton<BattleResultDataController>.Instance.OverMessageData.detail);

                Singleton<BattleResultSkipManager>.Instance.SetSkip(NextUnitExpResult);
                SetSkip(NextUnitExpResult);
                AllSkipBtn.interactable = false;
                isAllProductionEnd = true;
            }
        }
        #endregion

        #region 結果画面を次に進める
        /// <summary>
        /// Set when the screen starts moving on; it blocks a second NextUnitExpResult and the bonus
        /// detail buttons.
        /// </summary>
        public bool IsEnd = false;

        /// <summary>
        /// Final tap handler: hides the skip button, disables the tap area and starts the exit
        /// coroutine, once.
        /// </summary>
        void NextUnitExpResult()
        {
            if (IsEnd)
            {
                return;
            }

            //スキップをできなくする
            Singleton<BattleResultSkipManager>.Instance.Skip.gameObject.SetActive(false);
            DropItemScrollAreaClick.enabled = false;

            IsEnd = true;
            StartCoroutine("NextUnitExpResultCoroutine");
        }
        
        /// <summary>
        /// Destroys the popup canvas, plays the exit animation, waits 0.27 s, asks
        /// BattleResultManager to create the UnitExp screen, then destroys this object, which also
        /// ends every coroutine still running on it.
        /// </summary>
        IEnumerator NextUnitExpResultCoroutine()
        {
            if (Singleton<BattleResultObject>.Instance.resultPopupCanvas != null)
            {
                Destroy(Singleton<BattleResultObject>.Instance.resultPopupCanvas);
            }
            animator.SetBool("NextTapFlag", true);
            yield return new WaitForSeconds(0.27f);
            PhotonSingleton<BattleResultManager>.Instance.MakeObject(Singleton<BattleResultObject>.Instance.UnitExp);
            Destroy(gameObject);
        }
        #endregion

        #region 基本処理

        /// <summary>
        /// Moves ListContent by one page over dropItemSlideTime; isRight true goes back one page,
        /// false goes forward. While a slide is already running, or with at most one page, it
        /// returns at once without calling endAction. At the first or last page it calls endAction
        /// without moving. NowPage and the arrows are updated before the motion starts.
        /// </summary>
        public System.Collections.IEnumerator SlideDropItem(System.Action endAction,bool isRight = false)
        {
            if (isSlide || DropItemList.Count <= 1)
            {
                yield break;
            }
            if (isRight)
            {
                if (NowPage < 1)
                {
                    endAction();
                    yield break;
                }
            }
            else
            {
                // Last zero-based page index: total / MaxNum, minus 1 when total divides evenly.
                // 20 items give 2 − 1 = 1 and 23 items give 2.
                int maxPage = (dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count +Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                    + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count) / MaxNum;

                if ((dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                    + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count) % MaxNum == 0)
                {
                    --maxPage;
                }
                if (NowPage >= maxPage)
                {
                    endAction();
                    yield break;
                }
            }
            isSlide = true;

            // At 60 fps, 0.5 s becomes 30 frames of 444 / 30 = 14.8 units; the sign is negative
            // when moving forward, so the content shifts left.
            int frame = (int)(dropItemSlideTime * Application.targetFrameRate);
            float dlt = dropItemListSizeX / frame * (isRight ? 1 : -1);

            if (isRight)
            {
                --NowPage;
                NextDropListCursolRight.SetActive(true);
                if (NowPage < 1)
                {
                    NextDropListCursolLeft.SetActive(false);
                }
            }
            else
            {
                ++NowPage;
                NextDropListCursolLeft.SetActive(true);
                int maxPage = (dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                    + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count) / MaxNum;
                if ((dropCnt + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count
                    + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count) % MaxNum == 0)
                {
                    --maxPage;
                }
                if (NowPage >= maxPage)
                {
                    NextDropListCursolRight.SetActive(false);
                }
            }
            for (int i = 0; i < frame; i++)
            {
                yield return 0;

                // GetComponentInParent looks at ListContent's own GameObject first, so it returns
                // ListContent's RectTransform when it has one.
                RectTransform rectTransform = ListContent.GetComponentInParent<RectTransform>();
                Vector2 pos = rectTransform.localPosition;
                pos.x += dlt;

                rectTransform.localPosition = pos;
            }

            endAction();
            isSlide = false;
        }

        #region ソウルクリスタルボーナス

        /// <summary>
        /// Runs the soul crystal multiplier popup only when rewardEffectData.soul is not 0, and
        /// waits until IsSoulCrystalBonusEnd is set by the production or its skip.
        /// </summary>
        public IEnumerator SoulCrystalBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.soul == 0)
            {
                yield break;
            }
            StartCoroutine("SoulCrystalBonusProduction");
            while (!IsSoulCrystalBonusEnd)
            {
                yield return 0;
            }
        }

        /// <summary>
        /// Shows the multiplier popup, whose text wraps the rate in a yellow rich-text color tag,
        /// registers its skip, and after 2.5 s runs the boosted count before closing the popup and
        /// setting the end flag.
        /// </summary>
        IEnumerator SoulCrystalBonusProduction()
        {
            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.SoulCrystalBonusPopup);
            string text = "ソウルクリスタル<color=yellow>";
            int rate = Singleton<BattleResultDataController>.Instance.rewardEffectData.soul;
            string effText = text + rate + "倍</color>ボーナス！";
            nowBonusPopup.GetComponent<BonusPopupObject>().Text.text = effText;
            string com = effText;

            // Each bonus popup gets a PopupDestroyChecker that points back at this controller,
            // with isStart set at once.
            PopupDestroyChecker checker = nowBonusPopup.AddComponent<PopupDestroyChecker>();
            checker.ctrl = this;
            checker.isStart = true;

            //SE取得
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MultiRankSoulCrystal);

            Singleton<BattleResultSkipManager>.Instance.SetSkip(SoulCrystalBonusSkip);
            SetSkip(SoulCrystalBonusSkip);
            yield return new WaitForSeconds(2.5f);
            yield return StartCoroutine("AddSoulCrystalProduction");
            if(nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }
            IsSoulCrystalBonusEnd = true;
        }

        /// <summary>
        /// Counts the gained label from the base amount soulDataList[0] up to the boosted
        /// soulDataList[1] with the same growing step as SoulCrystalProduction, then sets it to the
        /// real gain SoulCristal − BeforeSoulCrystal.
        /// </summary>
        IEnumerator AddSoulCrystalProduction()
        {
            yield return new WaitForSeconds(0.5f);

            long addCrystal = Singleton<BattleResultDataController>.Instance.soulDataList[0];
            long getCrystal = Singleton<BattleResultDataController>.Instance.soulDataList[1] - Singleton<BattleResultDataController>.Instance.soulDataList[0];
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);

            long up = getCrystal / 30 / Application.targetFrameRate < 1 ? 1 : getCrystal / 30 / Application.targetFrameRate;
            long upValue = up;

            while (getCrystal > 0)
            {
                yield return Waits.Wait;
                if (getCrystal - upValue < 0)
                {
                    addCrystal += getCrystal;
                    getCrystal = 0;
                }
                else
                {
                    getCrystal -= upValue;
                    addCrystal += upValue;
                }

                upValue += up;
                GetSoulCrystalNumText.text = addCrystal.ToString();
            }
            PlayBack.Stop();

            GetSoulCrystalNumText.text = (Singleton<UserDataController>.Instance.SoulCristal - Singleton<BattleResultDataManager>.Instance.BeforeSoulCrystal).ToString();

            IsAddSoulCrystalBonusEnd = true;
        }

        /// <summary>
        /// Runs the skip as a coroutine so it can wait for the popup's closing animation.
        /// </summary>
        void SoulCrystalBonusSkip()
        {
            StartCoroutine("SoulCrystalBonusSkipCoroutine");
        }

        IEnumerator SoulCrystalBonusSkipCoroutine()
        {
            GameObject skipPopup = nowBonusPopup;
            // When the boosted count or the whole bonus has already finished, the popup closes
            // after a 1 s animation, the bonus coroutines and sound stop and the gained label is
            // set to "0"; this branch does not set IsSoulCrystalBonusEnd.
            if (IsAddSoulCrystalBonusEnd || IsSoulCrystalBonusEnd)
            {
                if(skipPopup != null)
                {
                    skipPopup.GetComponent<BonusPopupObject>().animator.SetBool("TapSkipFlag", true);
                    yield return new WaitForSeconds(1.0f);

                    Destroy(skipPopup);
                }

                StopCoroutine("SoulCrystalBonusProduction");
                StopCoroutine("AddSoulCrystalProduction");
                PlayBack.Stop();
                GetSoulCrystalNumText.text = "0";

                yield break;
            }

            // Otherwise the count is cut short: the popup closes, the real gain is written and
            // IsSoulCrystalBonusEnd releases SoulCrystalBonus.
            if (skipPopup != null)
            {
                skipPopup.GetComponent<BonusPopupObject>().animator.SetBool("TapSkipFlag", true);
                yield return new WaitForSeconds(1.0f);

                Destroy(skipPopup);
            }
            StopCoroutine("SoulCrystalBonusProduction");
            StopCoroutine("AddSoulCrystalProduction");
            PlayBack.Stop();

            GetSoulCrystalNumText.text = (Singleton<UserDataController>.Instance.SoulCristal - Singleton<BattleResultDataManager>.Instance.BeforeSoulCrystal).ToString();           

            IsSoulCrystalBonusEnd = true;
        }

        #endregion

        #region ルームマスターボーナス

        /// <summary>
        /// Runs only when rewardEffectData.room_master is not 0. Shows the room master popup,
        /// slides the list back to page 0, plays the raid variant of the popup for event types 4
        /// and 1000, prepares every page with RoomMasterBonusInit, arranges for the popup to be
        /// destroyed when its TapSkipFlag animation ends, and then runs RoomMasterBonusProduction.
        /// </summary>
        public IEnumerator RoomMasterBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.room_master == 0)
            {
                yield break;
            }
            //ルームマスターボーナスが付与されたことを演出
            yield return new WaitForSeconds(0.3f);

            //SE
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ExpRareMonster);
            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.RoomMasterBonusPopup);
            PopupDestroyChecker checker = nowBonusPopup.AddComponent<PopupDestroyChecker>();
            checker.ctrl = this;
            checker.isStart = true;

            //前のドロップアイテム一覧にスライドする
            yield return StartCoroutine("BackSlideDefaultDropItemList");

            // For raid events the popup's animator receives TapSkipFlag after 2.1 s; type 1000
            // also sets RaidFlag to 1 before that, and other results only wait 0.6 s.
            BattleResultRoomMasterBonusObject com = nowBonusPopup.GetComponent<BattleResultRoomMasterBonusObject>();
            if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
             && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 4)
            {
                com.RaidPointBonusText.SetActive(true);

                com.BonusEff02.SetActive(true);

                yield return new WaitForSeconds(2.1f);
                com.anim.SetBool("TapSkipFlag", true);
            }
            else if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                        && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 1000)
            {
                com.RaidPointBonusText.SetActive(true);

                com.anim.SetInteger("RaidFlag", 1);

                com.BonusEff02.SetActive(true);

                yield return new WaitForSeconds(2.1f);
                com.anim.SetBool("TapSkipFlag", true);
            }
            else
            {
                yield return new WaitForSeconds(0.6f);
            }
            for (int i = 0; i < DropItemList.Count; i++)
            {
                DropItemList[i].GetComponent<DropItemListController>().RoomMasterBonusInit();
            }

            BonusPopupObject com2 = nowBonusPopup.GetComponent<BonusPopupObject>();

            yield return new WaitForSeconds(0.6f);
            com2.waitAnim.WaitBooleanEndEvent("TapSkipFlag", true, () =>
            {
                if (nowBonusPopup != null)
                {
                    Destroy(nowBonusPopup);
                }
            });

            yield return StartCoroutine("RoomMasterBonusProduction");

        }

        /// <summary>
        /// For event types 4 and 1000 the raid point bonus and the page bonus run in parallel and
        /// this waits until both flags are set; with no plain drops or guild rewards the page part
        /// counts as done at once. Other results run only the page part.
        /// </summary>
        IEnumerator RoomMasterBonusProduction()
        {
            if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
             && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 4
            || Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                    && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 1000)
            {
                StartCoroutine("RaidPointBonusProduction");

                if (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count > 0)
                {
                    StartCoroutine("RoomMasterDropBonusProduction");
                }
                else
                {                    
                    IsRoomMasterRaidDropBonus = true;
                }
                while (!IsRoomMasterRaidPointBonus || !IsRoomMasterRaidDropBonus)
                {
                    yield return 0;
                }
            }
            else
            {
                StartCoroutine("RoomMasterDropBonusProduction");

                while (!IsRoomMasterRaidDropBonus)
                {
                    yield return 0;
                }
            }
        }

        /// <summary>
        /// Waits a frame, registers the matching skip and runs the small or large raid bonus count:
        /// event type 4 uses the small panel, any other type reaching here the large one.
        /// </summary>
        IEnumerator RaidPointBonusProduction()
        {
            yield return 0;

            if (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST
                         && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 4)
            {
                Singleton<BattleResultSkipManager>.Instance.SetSkip(RaidPointMiniBonusProductionSkip);
                SetSkip(RaidPointMiniBonusProductionSkip);
                yield return StartCoroutine("RaidPointMiniBonusProduction");
            }
            else
            {
                Singleton<BattleResultSkipManager>.Instance.SetSkip(RaidPointBigBonusProductionSkip);
                SetSkip(RaidPointBigBonusProductionSkip);
                yield return StartCoroutine("RaidPointBigBonusProduction");
            }

            IsRoomMasterRaidPointBonus = true;
        }

        /// <summary>
        /// Counts the small raid label from raidPointDataList[0] to raidPointDataList[1], clamped
        /// at the latter. From 1000 to 1500 at 60 fps the step starts at 1, since 500 / 30 / 60 is
        /// below 1, and grows by 1, so the count ends after 32 frames (32 × 33 / 2 = 528).
        /// </summary>
        IEnumerator RaidPointMiniBonusProduction()
        {
            long point = Singleton<BattleResultDataController>.Instance.raidPointDataList[1] - Singleton<BattleResultDataController>.Instance.raidPointDataList[0];
            long rate = point;
            long getPoint = Singleton<BattleResultDataController>.Instance.raidPointDataList[0];

            //SE取得
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);
            long upValue = (long)UpValueRate(rate, rate);

            while (point > 0)
            {
                yield return 0;

                point -= upValue;
                getPoint += upValue;
                upValue += (long)UpValueRate(rate, rate);

                if (getPoint >= Singleton<BattleResultDataController>.Instance.raidPointDataList[1])
                {
                    getPoint = Singleton<BattleResultDataController>.Instance.raidPointDataList[1];
                    point = 0;
                }

                RaidMiniGetValueText.text = getPoint.ToString();
            }
            PlayBack.Stop();
            RaidMiniGetValueText.text = string.Format("{0:#,0}", Singleton<BattleResultDataController>.Instance.raidPointDataList[1]);

            IsRoomMasterRaidPointBonus = true;
        }

        /// <summary>
        /// Stops the small raid bonus count, writes its grouped final value and marks the raid
        /// point part done.
        /// </summary>
        void RaidPointMiniBonusProductionSkip()
        {
            StopCoroutine("RaidPointMiniBonusProduction");
            PlayBack.Stop();
            RaidMiniGetValueText.text = string.Format("{0:#,0}", Singleton<BattleResultDataController>.Instance.raidPointDataList[1]);

            IsRoomMasterRaidPointBonus = true;
        }

        /// <summary>
        /// Same count as RaidPointMiniBonusProduction, written to GetRaidPointText on the large
        /// raid panel.
        /// </summary>
        IEnumerator RaidPointBigBonusProduction()
        {
            long point = Singleton<BattleResultDataController>.Instance.raidPointDataList[1] - Singleton<BattleResultDataController>.Instance.raidPointDataList[0];
            long rate = point;
            long getPoint = Singleton<BattleResultDataController>.Instance.raidPointDataList[0];
            long upValue = (long)UpValueRate(rate, rate);

            //SE取得
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);
            while (point > 0)
            {
                yield return 0;

                point -= upValue;
                getPoint += upValue;
                upValue += (long)UpValueRate(rate, rate);
                
                if (getPoint >= Singleton<BattleResultDataController>.Instance.raidPointDataList[1])
                {
                    getPoint = Singleton<BattleResultDataController>.Instance.raidPointDataList[1];
                    point = 0;
                }

                GetRaidPointText.text = getPoint.ToString();
            }
            PlayBack.Stop();
            GetRaidPointText.text = string.Format("{0:#,0}", Singleton<BattleResultDataController>.Instance.raidPointDataList[1]);

            IsRoomMasterRaidPointBonus = true;
        }

        void RaidPointBigBonusProductionSkip()
        {
            StopCoroutine("RaidPointBigBonusProduction");
            PlayBack.Stop();
            GetRaidPointText.text = string.Format("{0:#,0}", Singleton<BattleResultDataController>.Instance.raidPointDataList[1]);

            IsRoomMasterRaidPointBonus = true;
        }


        /// <summary>
        /// Plays StartRoomMasterBonusProduction page by page from page 0, with its own skip
        /// registration per page and a slide forward between pages, then sets
        /// IsRoomMasterRaidDropBonus.
        /// </summary>
        IEnumerator RoomMasterDropBonusProduction()
        {
            for (int i = 0; i < DropItemList.Count; i++)
            {
                IsOnceDropItemProductionEnd = false;
                NowDropItemProduction = i;
                Singleton<BattleResultSkipManager>.Instance.SetSkip(OnceRoomMasterBonusProductionSkip);
                SetSkip(OnceRoomMasterBonusProductionSkip);
                StartCoroutine(DropItemList[i].GetComponent<DropItemListController>().StartRoomMasterBonusProduction(i, () => { IsOnceDropItemProductionEnd = true; }));
                while (!IsOnceDropItemProductionEnd)
                {
                    yield return 0;
                }
                yield return new WaitForSeconds(0.5f);

                if (i + 1 < DropItemList.Count)
                {
                    bool isSlideEnd = false;
                    SlideCroutine = null;
                    SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                    StartCoroutine(SlideCroutine);

                    while (!isSlideEnd)
                    {
                        yield return 0;
                    }
                }
            }

            IsRoomMasterRaidDropBonus = true;
        }

        /// <summary>
        /// Ends the current page's room master reveal through EndRoomMasterBonusProduction with the
        /// waiting callback; unlike the drop page skip it leaves other sound effects playing.
        /// </summary>
        void OnceRoomMasterBonusProductionSkip()
        {
            if (isSlide || IsOnceDropItemProductionEnd)
            {
                return;
            }

            //NowDropItemProductionを消さない
            DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopProduction();
            DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndRoomMasterBonusProduction(NowDropItemProduction, () => { IsOnceDropItemProductionEnd = true; });
        }

        #endregion

        #region 取得アイテムボーナス

        /// <summary>
        /// Runs only when rewardEffectData.item is not 0: shows the item multiplier popup with the
        /// rate in a yellow tag, slides back to page 0, arranges the popup's destruction when its
        /// TapSkipFlag animation ends, and replays every page through DropItemBonusProduction.
        /// </summary>
        public IEnumerator DropItemBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.item == 0)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.3f);
     
            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.DropBonusPopup);
            PopupDestroyChecker checker = nowBonusPopup.AddComponent<PopupDestroyChecker>();
            checker.ctrl = this;
            checker.isStart = true;

            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RewardRoomMaster);
            BonusPopupObject com = nowBonusPopup.GetComponent<BonusPopupObject>();
            com.Text.text = "報酬<color=yellow>" + Singleton<BattleResultDataController>.Instance.rewardEffectData.item.ToString() + "倍</color>ボーナス！";

            //前のドロップアイテム一覧にスライドする
            yield return StartCoroutine("BackSlideDefaultDropItemList");

            yield return new WaitForSeconds(0.6f);
            com.waitAnim.WaitBooleanEndEvent("TapSkipFlag", true, () =>
            {
                if (nowBonusPopup != null)
                {
                    Destroy(nowBonusPopup);
                }
            });

            yield return StartCoroutine("DropItemBonusProduction");
        }

        /// <summary>
        /// After half a second, every page plays StartDropItemBonusProduction with its own skip
        /// registration, followed by a slide forward unless it is the last page.
        /// </summary>
        IEnumerator DropItemBonusProduction()
        {
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < DropItemList.Count; i++)
            {                
                IsOnceDropItemProductionEnd = false;
                NowDropItemProduction = i;
                Singleton<BattleResultSkipManager>.Instance.SetSkip(OnceDropItemBonusProductionSkip);
                SetSkip(OnceDropItemBonusProductionSkip);
                StartCoroutine(DropItemList[i].GetComponent<DropItemListController>().StartDropItemBonusProduction(i,
                               () => { IsOnceDropItemProductionEnd = true; }));
                while (!IsOnceDropItemProductionEnd)
                {
                    yield return 0;
                }
                yield return new WaitForSeconds(0.5f);

                if (i + 1 < DropItemList.Count)
                {                   
                    bool isSlideEnd = false;
                    SlideCroutine = null;
                    SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                    StartCoroutine(SlideCroutine);

                    while (!isSlideEnd)
                    {
                        yield return 0;
                    }
                }
            }
        }

        void OnceDropItemBonusProductionSkip()
        {
            if (isSlide || IsOnceDropItemProductionEnd)
            {
                return;
            }

            DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StopProduction();
            DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().EndDropItemBonusProduction(NowDropItemProduction, () => { IsOnceDropItemProductionEnd = true; });
        }

        #endregion

        #region デフォルトの位置に戻す
        /// <summary>
        /// Slides back one page per call, DropItemList.Count times, which reaches page 0 from any
        /// page; once NowPage is 0, each further call only runs the empty endAction.
        /// </summary>
        IEnumerator BackSlideDefaultDropItemList()
        {
            for (int i = 0; i < DropItemList.Count; i++)
            {
                yield return StartCoroutine(SlideDropItem(() =>
                {

                }, true));
            }
        }
        #endregion

        #region ノーコンボーナス

        /// <summary>
        /// Runs the no-continue bonus only when rewardEffectData.no_continue is not 0 and waits for
        /// IsNoContinueBonusEnd.
        /// </summary>
        IEnumerator NoContinueBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.no_continue == 0)
            {
                yield break;
            }
            StartCoroutine("NoContinueBonusProduction");
            while (!IsNoContinueBonusEnd)
            {
                yield return 0;
            }
        }

        /// <summary>
        /// After one frame, shows the popup, starts the reveal on the bonus row's engram and
        /// registers the skip. After 1 s the item icon appears; 0.3 s later the tear label and
        /// count are set and the engram is hidden; 2 s after that the popup is removed and the end
        /// flag set.
        /// </summary>
        IEnumerator NoContinueBonusProduction()
        {
            yield return 0;
            
            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.NoContinueBonusPopup);
           
            PopupDestroyChecker checker = nowBonusPopup.AddComponent<PopupDestroyChecker>();
            checker.ctrl = this;
            checker.isStart = true;


            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RewardRoomMaster);
            NoConBonusObject.Engram.GetComponent<Animator>().SetBool("TapSkipFlag", true);
            Singleton<BattleResultSkipManager>.Instance.SetSkip(NoContinuBonusSkip);
            SetSkip(NoContinuBonusSkip);

            ItemMat.SetTexture("_MainTex", whiteTex);
            yield return new WaitForSeconds(1);
            NoConBonusObject.ItemRoot.SetActive(true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(NoConBonusObject.Item.GetComponent<RawImage>(),
                                                Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_type_id,
                                                Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_id, true);
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
            yield return new WaitForSeconds(0.3f);

            // The tear label appears for asset type 7 whose additional item has a different,
            // non-zero type, and shows the additional item's count.
            if(Singleton<BattleResultDataController>.Instance.noContinueBonusData.addAssetsItem != null &&
                Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_type_id == 7 &&
                Singleton<BattleResultDataController>.Instance.noContinueBonusData.addAssetsItem.asset_type_id != 0 &&
                Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_type_id != Singleton<BattleResultDataController>.Instance.noContinueBonusData.addAssetsItem.asset_type_id)
            {
                NoConBonusObject.Tear.SetActive(true);
                NoConBonusObject.TearText.text = Singleton<BattleResultDataController>.Instance.noContinueBonusData.addAssetsItem.asset_count.ToString();
            }
            NoConBonusObject.Engram.SetActive(false);

            // Counts above 1 show "x" followed by the count, such as "x3".
            if (Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_count > 1)
            {
                NoConBonusObject.BonusNumObj.SetActive(true);
                NoConBonusObject.BonusNumText.text = "x" + Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_count.ToString();
            }

            yield return new WaitForSeconds(2);
            if (nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }
            IsNoContinueBonusEnd = true;
        }

        /// <summary>
        /// Stops the reveal and writes the same end state at once, with TapSkipFlag on the item
        /// root's animator; the guard keeps it to one run and the end flag releases
        /// NoContinueBonus.
        /// </summary>
        void NoContinuBonusSkip()
        {
            if (isNoConSkip)
            {
                return;
            }
            isNoConSkip = true;
            StopCoroutine("NoContinueBonusProduction");
            PlayBack.Stop();

            ItemMat.SetTexture("_MainTex", whiteTex);
            NoConBonusObject.ItemRoot.SetActive(true);
            NoConBonusObject.ItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(NoConBonusObject.Item.GetComponent<RawImage>(),
                                                Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_type_id,
                                                Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_id, true);
            if (Singleton<BattleResultDataController>.Instance.noContinueBonusData.addAssetsItem != null &&
                Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_type_id == 7 &&
                Singleton<BattleResultDataController>.Instance.noContinueBonusData.addAssetsItem.asset_type_id != 0 &&
                Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_type_id != Singleton<BattleResultDataController>.Instance.noContinueBonusData.addAssetsItem.asset_type_id)
            {
                NoConBonusObject.Tear.SetActive(true);
                NoConBonusObject.TearText.text = Singleton<BattleResultDataController>.Instance.noContinueBonusData.addAssetsItem.asset_count.ToString();
            }
            NoConBonusObject.Engram.SetActive(false);

            if (Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_count > 1)
            {
                NoConBonusObject.BonusNumObj.SetActive(true);
                NoConBonusObject.BonusNumText.text = "x" + Singleton<BattleResultDataController>.Instance.noContinueBonusData.asset_count.ToString();
            }

            if (nowBonusPopup != null)
            {
                nowBonusPopup.GetComponent<BonusPopupObject>().animator.SetBool("TapSkipFlag", true);
                Destroy(nowBonusPopup);
            }

            IsNoContinueBonusEnd = true;
        }

        #endregion

        #region 速攻報酬

        /// <summary>
        /// Same structure as NoContinueBonus, gated on rewardEffectData.speed_clear.
        /// </summary>
        IEnumerator SpeedClearBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.speed_clear == 0)
            {
                yield break;
            }
            StartCoroutine("SpeedClearBonusProduction");
            while (!IsSpeedClearBonusEnd)
            {
                yield return 0;
            }
        }

        /// <summary>
        /// Same reveal as the no-continue bonus on the speed clear row; the popup's bonus text is
        /// shown only when the quest's speedclear_rare is above 1, and then reads that value.
        /// </summary>
        IEnumerator SpeedClearBonusProduction()
        {
            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.SpeedClearBonusPopup);

            //ドロップアイテムをスキップしても報酬獲得演出を止まらないように　限定的なことなので　Stopしない
            PopupDestroyChecker checker = nowBonusPopup.AddComponent<PopupDestroyChecker>();
            checker.ctrl = this;
            checker.isStart = true;

            if (CheckSpeedClearTime())
            {
                nowBonusPopup.GetComponent<BonusPopupObject>().BonusTextObj.gameObject.SetActive(true);
                nowBonusPopup.GetComponent<BonusPopupObject>().Text.text = SetSpeedClearTime().ToString();
            }

			PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RewardRoomMaster);
            SpClBonusObject.Engram.GetComponent<Animator>().SetBool("TapSkipFlag", true);
            // The skip is registered one frame after the reveal starts.
            yield return 0;
            Singleton<BattleResultSkipManager>.Instance.SetSkip(SpeedClearBonusSkip);
            SetSkip(SpeedClearBonusSkip);

            ItemMat.SetTexture("_MainTex", whiteTex);
            yield return new WaitForSeconds(1);
            SpClBonusObject.ItemRoot.SetActive(true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(SpClBonusObject.Item.GetComponent<RawImage>(),
                                                Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_type_id,
                                                Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_id, true);
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RuneGet);
            yield return new WaitForSeconds(0.3f);
            if (Singleton<BattleResultDataController>.Instance.speedClearBonusData.addAssetsItem != null &&
                Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_type_id == 7 &&
                Singleton<BattleResultDataController>.Instance.speedClearBonusData.addAssetsItem.asset_type_id != 0 &&
                Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_type_id != Singleton<BattleResultDataController>.Instance.speedClearBonusData.addAssetsItem.asset_type_id)
            {
                SpClBonusObject.Tear.SetActive(true);
                SpClBonusObject.TearText.text = Singleton<BattleResultDataController>.Instance.speedClearBonusData.addAssetsItem.asset_count.ToString();
            }

            SpClBonusObject.Engram.SetActive(false);

            if (Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_count > 1)
            {
                SpClBonusObject.BonusNumObj.SetActive(true);
                SpClBonusObject.BonusNumText.text = "x" + Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_count.ToString();
            }

            
            yield return new WaitForSeconds(2);
            if (nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }            
            IsSpeedClearBonusEnd = true;
        }

        /// <summary>
        /// True when the quest's master record has speedclear_rare above 1; battle steps, raids and
        /// unlisted quest types give false.
        /// </summary>
        bool CheckSpeedClearTime()
        {
            switch (Singleton<BattleResultDataManager>.Instance.GetQuestType())
            {
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    if (Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().speedclear_rare > 1) return true;
                    return false;
                case GameDataManager.QuestType.QUEST:
                    if (Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().speedclear_rare > 1) return true;
                    return false;
                case GameDataManager.QuestType.BATTLESTEP:
                    return false;
                case GameDataManager.QuestType.MULTIQUEST:
                    if (Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().speedclear_rare > 1) return true;
                    return false;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch ((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType)
                    {
                        case GameDataManager.EventType.Raid:
                            return false;
                            
                        default:
                            if (Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().speedclear_rare > 1) return true;
                            return false;
                    }
            }
            return false;
        }
        /// <summary>
        /// Returns speedclear_rare from the same master record CheckSpeedClearTime reads, or 1 for
        /// types without one.
        /// </summary>
        int SetSpeedClearTime()
        {
            switch (Singleton<BattleResultDataManager>.Instance.GetQuestType())
            {
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    return Singleton<BattleResultDataManager>.Instance.GetExperienceZoneMasterData().speedclear_rare;
                case GameDataManager.QuestType.QUEST:
                    return Singleton<BattleResultDataManager>.Instance.GetZoneMasterData().speedclear_rare;
                case GameDataManager.QuestType.BATTLESTEP:
                    return 1;
                case GameDataManager.QuestType.MULTIQUEST:
                    return Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().speedclear_rare;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch ((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType)
                    {
						case GameDataManager.EventType.Raid:
							return 1;
						default:
                            return Singleton<BattleResultDataManager>.Instance.GetEventMultiQuestMasterData().speedclear_rare;
                    }
            }
            return 1;
        }

        /// <summary>
        /// Counterpart of NoContinuBonusSkip for the speed clear row, with its own one-run guard
        /// and end flag.
        /// </summary>
        void SpeedClearBonusSkip()
        {
            if (isSpeedClearSkip)
            {
                return;
            }
            isSpeedClearSkip = true;
            StopCoroutine("SpeedClearBonusProduction");
            PlayBack.Stop();

            ItemMat.SetTexture("_MainTex", whiteTex);
            SpClBonusObject.ItemRoot.SetActive(true);
            SpClBonusObject.ItemRoot.GetComponent<Animator>().SetBool("TapSkipFlag", true);
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(SpClBonusObject.Item.GetComponent<RawImage>(),
                                                Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_type_id,
                                                Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_id, true);
            if (Singleton<BattleResultDataController>.Instance.speedClearBonusData.addAssetsItem != null &&
                Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_type_id == 7 &&
                Singleton<BattleResultDataController>.Instance.speedClearBonusData.addAssetsItem.asset_type_id != 0 &&
                Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_type_id != Singleton<BattleResultDataController>.Instance.speedClearBonusData.addAssetsItem.asset_type_id)
            {
                SpClBonusObject.Tear.SetActive(true);
                SpClBonusObject.TearText.text = Singleton<BattleResultDataController>.Instance.speedClearBonusData.addAssetsItem.asset_count.ToString();
            }
            SpClBonusObject.Engram.SetActive(false);

            if (Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_count > 1)
            {
                SpClBonusObject.BonusNumObj.SetActive(true);
                SpClBonusObject.BonusNumText.text = "x" + Singleton<BattleResultDataController>.Instance.speedClearBonusData.asset_count.ToString();
            }

            if (nowBonusPopup != null)
            {
                nowBonusPopup.GetComponent<BonusPopupObject>().animator.SetBool("TapSkipFlag", true);
                Destroy(nowBonusPopup);
            }
            IsSpeedClearBonusEnd = true;
        }

        #endregion

        #region ギルド報酬以外の特別報酬ドロップ
        /// <summary>
        /// Runs only when rewardEffectData.EventCollectSpecialReward is not 0 and waits for its
        /// production to set IsEventCollectSpecialRewardBonusEnd.
        /// </summary>
        IEnumerator EventCollectSpecialRewardBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.EventCollectSpecialReward == 0)
            {
                yield break;
            }

            StartCoroutine("EventCollectSpecialRewardBonusProduction");
            while (!IsEventCollectSpecialRewardBonusEnd)
            {
                yield return 0;
            }
        }

        /// <summary>
        /// Shows the event collect popup with the reward unit's icon and upper-body image, then
        /// reveals the event collect slots page by page, counting every forward slide in
        /// totalSlideNum.
        /// </summary>
        IEnumerator EventCollectSpecialRewardBonusProduction()
        {
            yield return 0;

            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.EventCollectSpecialRewardBonusPopup);

            PopupDestroyChecker checker = nowBonusPopup.AddComponent<PopupDestroyChecker>();
            checker.ctrl = this;
            checker.isStart = true;

            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(nowBonusPopup.GetComponent<BonusPopupObject>().RawImage,
                           7, (int)Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardUnitID, false);

            UnitAssetPath unitAsset = new UnitAssetPath((int)Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardUnitID, 0);
            nowBonusPopup.GetComponent<BonusPopupObject>().RawImage.GetComponent<UIAssetLoadController>().LoadWithAlpha(
                            GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset),GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset));

            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RewardRoomMaster);
            yield return new WaitForSeconds(1.4f);

            // When plain drops and guild rewards fill their last page exactly, the first event
            // collect slot starts a new page, so the list slides forward before the reveal; with
            // 20 such items at 10 per page it moves from page 1 to page 2.
            if (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count > 0
                && (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count) % MaxNum == 0)
            {
                //ギルド報酬の最後のドロップアイテムなら移動する
                bool isSlideEnd = false;
                totalSlideNum++;
                SlideCroutine = null;
                SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                StartCoroutine(SlideCroutine);

                while (!isSlideEnd)
                {
                    yield return 0;
                }
            }

            int slideNum = 0;            
            // num becomes the number of pages the event collect slots touch: the slots already on
            // the partly filled page plus the new ones, rounded up. With 13 drop and guild items
            // and 9 event collect items, 13 % 10 + 9 = 12 gives 2 pages.
            int num = (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count) % MaxNum
                     + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count;
            if ((num) % MaxNum > 0)
            {
                num = num / MaxNum + 1;
            }
            else
            {
                num =  num / MaxNum;
            }

            // cul is the page holding the first event collect slot, 13 / 10 = 1 in the example
            // above, and NowDropItemProduction = i + DropItemList.Count − (DropItemList.Count −
            // cul) reduces to cul + i.
            int cul = (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count) / MaxNum;
            for (int i = 0; i < num; i++)
            {
                IsOnceSetEventCollectSpecialRewardProductionEnd = false;
                NowDropItemProduction = i + DropItemList.Count - (DropItemList.Count - cul);
                Singleton<BattleResultSkipManager>.Instance.SetSkip(OnceSetEventCollectionSpecialRewardProductionSkip);
                SetSkip(OnceSetEventCollectionSpecialRewardProductionSkip);
                StartCoroutine(DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StartSetEventCollectSpecialRewardProduction(() => { IsOnceSetEventCollectSpecialRewardProductionEnd = true; }));
                while (!IsOnceSetEventCollectSpecialRewardProductionEnd)
                {
                    yield return 0;
                }
                yield return new WaitForSeconds(0.3f);

                // The list slides forward only when the next page also holds event collect slots,
                // as CheckDropType reports.
                if (NowDropItemProduction + 1 < DropItemList.Count && DropItemList[NowDropItemProduction + 1].GetComponent<DropItemListController>().CheckDropType(BattleResultDataController.BonusType.EventCollectSpecialReward))
                {
                    slideNum++;
                    totalSlideNum++;
                    bool isSlideEnd = false;
                    SlideCroutine = null;
                    SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                    StartCoroutine(SlideCroutine);
                    while (!isSlideEnd)
                    {
                        yield return 0;
                    }
                }
            }

            if (nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }
            IsEventCollectSpecialRewardBonusEnd = true;
        }

        #endregion

        #region ギルド報酬ドロップ

        /// <summary>
        /// Shows the first collect event point entry with thousands grouping, or "0" when the list
        /// is null or empty.
        /// </summary>
        public void CollectEventPointInit()
        {
            if (Singleton<BattleResultDataController>.Instance.collectEventPointDataList != null && Singleton<BattleResultDataController>.Instance.collectEventPointDataList.Count > 0)
            {
                CollectEventGetValueText.text = string.Format("{0:#,0}", Singleton<BattleResultDataController>.Instance.collectEventPointDataList[0]);
            }
            else
            {
                CollectEventGetValueText.text = "0";
            }
        }

        #endregion

        #region 戦士ガチャ武器ロストドロップ

        /// <summary>
        /// Same pattern as the event collect stage for weapon rewards, gated on
        /// rewardEffectData.WeaponSpecialReward.
        /// </summary>
        IEnumerator WeaponSpecialRewardBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.WeaponSpecialReward == 0)
            {
                yield break;
            }

            StartCoroutine("WeaponSpecialRewardBonusProduction");
            while (!IsWeaponSpecialRewardBonusEnd)
            {
                yield return 0;
            }
        }

        /// <summary>
        /// Shows the weapon popup with an icon loaded for WeaponSpecialRewardWeaponID with asset
        /// type 12; the page arithmetic counts plain drops, guild and event collect items before
        /// the weapon slots.
        /// </summary>
        IEnumerator WeaponSpecialRewardBonusProduction()
        {
            yield return 0;

            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.WeaponSpecialRewardBonusPopup);

            PopupDestroyChecker checker = nowBonusPopup.AddComponent<PopupDestroyChecker>();
            checker.ctrl = this;
            checker.isStart = true;

            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(nowBonusPopup.GetComponent<BonusPopupObject>().RawImage,
                           12, (int)Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardWeaponID, false);



            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RewardRoomMaster);
            yield return new WaitForSeconds(1.4f);

            // With the preceding items filling their last page exactly, for example 20 of them at
            // 10 per page, the list slides to a new page before the weapon reveal.
            if (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count > 0
                && (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count) % MaxNum == 0)
            {
                //ギルド報酬の最後のドロップアイテムなら移動する
                bool isSlideEnd = false;
                totalSlideNum++;
                SlideCroutine = null;
                SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                StartCoroutine(SlideCroutine);

                while (!isSlideEnd)
                {
                    yield return 0;
                }
            }

            int slideNum = 0;
            int num = (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count) % MaxNum
                     + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count;
            if ((num) % MaxNum > 0)
            {
                num = num / MaxNum + 1;
            }
            else
            {
                num = num / MaxNum;
            }

            int cul = (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count) / MaxNum;
            for (int i = 0; i < num; i++)
            {
                IsOnceSetWeaponSpecialRewardProductionEnd = false;
                NowDropItemProduction = i + DropItemList.Count - (DropItemList.Count - cul);
                Singleton<BattleResultSkipManager>.Instance.SetSkip(OnceSetWeaponSpecialRewardProductionSkip);
                SetSkip(OnceSetWeaponSpecialRewardProductionSkip);
                StartCoroutine(DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StartSetWeaponSpecialRewardProduction(() => { IsOnceSetWeaponSpecialRewardProductionEnd = true; }));
                while (!IsOnceSetWeaponSpecialRewardProductionEnd)
                {
                    yield return 0;
                }
                yield return new WaitForSeconds(0.3f);

                if (NowDropItemProduction + 1 < DropItemList.Count && DropItemList[NowDropItemProduction + 1].GetComponent<DropItemListController>().CheckDropType(BattleResultDataController.BonusType.WeaponSpecialReward))
                {
                    slideNum++;
                    totalSlideNum++;
                    bool isSlideEnd = false;
                    SlideCroutine = null;
                    SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                    StartCoroutine(SlideCroutine);
                    while (!isSlideEnd)
                    {
                        yield return 0;
                    }
                }
            }

            if (nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }
            IsWeaponSpecialRewardBonusEnd = true;
        }
        #endregion

        #region スキンガチャドロップ

        /// <summary>
        /// Same pattern as the event collect stage for skin rewards, gated on
        /// rewardEffectData.SkinSpecialReward.
        /// </summary>
        IEnumerator SkinSpecialRewardBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.SkinSpecialReward == 0)
            {
                yield break;
            }

            StartCoroutine("SkinSpecialRewardBonusProduction");
            while (!IsSkinSpecialRewardBonusEnd)
            {
                yield return 0;
            }
        }

        /// <summary>
        /// The popup image comes from the skin master entry of SkinSpecialRewardSkinID through its
        /// chara_id and id; the page arithmetic counts plain drops, guild, event collect and weapon
        /// items before the skin slots.
        /// </summary>
        IEnumerator SkinSpecialRewardBonusProduction()
        {
            yield return 0;

            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.SkinSpecialRewardBonusPopup);

            PopupDestroyChecker checker = nowBonusPopup.AddComponent<PopupDestroyChecker>();
            checker.ctrl = this;
            checker.isStart = true;

            SkinDataModel SkinData = CacheManager.SkinMasterData[Singleton<BattleResultDataController>.Instance.SkinSpecialRewardSkinID.ToString()];
            UnitAssetPath unitAsset = new UnitAssetPath(SkinData.chara_id, SkinData.id);

            nowBonusPopup.GetComponent<BonusPopupObject>().RawImage.GetComponent<UIAssetLoadController>().LoadWithAlpha(
                            GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset),GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset));

            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RewardRoomMaster);
            yield return new WaitForSeconds(1.4f);

            if (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count > 0
                && (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count) % MaxNum == 0)
            {
                //ギルド報酬の最後のドロップアイテムなら移動する
                bool isSlideEnd = false;
                totalSlideNum++;
                SlideCroutine = null;
                SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                StartCoroutine(SlideCroutine);

                while (!isSlideEnd)
                {
                    yield return 0;
                }
            }

            int slideNum = 0;
            int num = (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count) % MaxNum
                     + Singleton<BattleResultDataController>.Instance.SkinSpecialRewardList.Count;
            if ((num) % MaxNum > 0)
            {
                num = num / MaxNum + 1;
            }
            else
            {
                num = num / MaxNum;
            }

            int cul = (dropCnt + Singleton<BattleResultDataController>.Instance.GuildRewardList.Count + Singleton<BattleResultDataController>.Instance.EventCollectSpecialRewardList.Count + Singleton<BattleResultDataController>.Instance.WeaponSpecialRewardList.Count) / MaxNum;
            for (int i = 0; i < num; i++)
            {
                IsOnceSetSkinSpecialRewardProductionEnd = false;
                NowDropItemProduction = i + DropItemList.Count - (DropItemList.Count - cul);
                Singleton<BattleResultSkipManager>.Instance.SetSkip(OnceSetSkinSpecialRewardProductionSkip);
                SetSkip(OnceSetSkinSpecialRewardProductionSkip);
                StartCoroutine(DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StartSetSkinSpecialRewardProduction(() => { IsOnceSetSkinSpecialRewardProductionEnd = true; }));
                while (!IsOnceSetSkinSpecialRewardProductionEnd)
                {
                    yield return 0;
                }
                yield return new WaitForSeconds(0.3f);

                if (NowDropItemProduction + 1 < DropItemList.Count && NowDropItemProduction + 1 < DropItemList.Count
                    && DropItemList[NowDropItemProduction + 1].GetComponent<DropItemListController>().CheckDropType(BattleResultDataController.BonusType.SkinSpecialReward))
                {
                    slideNum++;
                    totalSlideNum++;
                    bool isSlideEnd = false;
                    SlideCroutine = null;
                    SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                    StartCoroutine(SlideCroutine);
                    while (!isSlideEnd)
                    {
                        yield return 0;
                    }
                }
            }

            if (nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }
            IsSkinSpecialRewardBonusEnd = true;
        }

        /// <summary>
        /// Runs after the three special reward stages, whether or not they played. It slides back
        /// totalSlideNum pages, adds one, and plays StartAllSpecialRewardProduction on the last
        /// totalSlideNum pages, sliding forward between them. With 3 pages and no special slides
        /// only page 2 plays; with 3 pages and one special slide, pages 1 and 2 play.
        /// </summary>
        IEnumerator StartSpecialRewardBonus()
        {
            yield return 0;
            yield return new WaitForSeconds(0.2f);
            for (int s = 0; s < totalSlideNum; s++)
            {
                bool isSlideEnd = false;
                SlideCroutine = null;
                SlideCroutine = SlideDropItem(() => { isSlideEnd = true; }, true);
                StartCoroutine(SlideCroutine);
                while (!isSlideEnd)
                {
                    yield return 0;
                }
            }
            yield return new WaitForSeconds(0.3f);

            totalSlideNum++;

            for (int i = 0; i < totalSlideNum; i++)
            {
                IsOnceSkinSpecialRewardProductionEnd = false;
                NowDropItemProduction = i + DropItemList.Count - (totalSlideNum);
                Singleton<BattleResultSkipManager>.Instance.SetSkip(OnceAllSpecialRewardProductionSkip);
                SetSkip(OnceAllSpecialRewardProductionSkip);
                StartCoroutine(DropItemList[NowDropItemProduction].GetComponent<DropItemListController>().StartAllSpecialRewardProduction(() => { IsOnceSkinSpecialRewardProductionEnd = true; }));
                while (!IsOnceSkinSpecialRewardProductionEnd)
                {
                    yield return 0;
                }
                yield return new WaitForSeconds(0.8f);
                // The list slides forward between replayed pages but not after the last one.
                if (NowDropItemProduction+1 < DropItemList.Count)
                {
                    bool isSlideEnd = false;
                    SlideCroutine = null;
                    SlideCroutine = SlideDropItem(() => { isSlideEnd = true; });
                    StartCoroutine(SlideCroutine);
                    while (!isSlideEnd)
                    {
                        yield return 0;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Per-frame step for the raid counts: addExp / 30 / targetFrameRate, floored, and at least
        /// 1. At 60 fps, 90000 gives 50 and 500 gives 1.
        /// </summary>
        float UpValueRate(float max, float addExp)
        {
            float result = 0;

            result = addExp / 30 / Application.targetFrameRate;
            result = result < 1 ? 1 : Mathf.Floor(result);

            return result;
        }
        #endregion
    }
}
