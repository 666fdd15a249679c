/*
 * Builds the battle lobby's quest-selection screen, which shows one of three lists at a time:
 * multi quests for a rank band, event quests, and dimension gate quests split into normal and
 * hard. Init picks the first list from its kind argument, locks the gate controls based on guild
 * raid and union state, and registers every button handler with LobbyButtonManager. Those handlers
 * and the Make...List methods rebuild rows in Content or Content_v2 from CacheManager master data
 * and the user's quest records. Each view swaps the back-button action through BackButtonManager,
 * and the actions that leave the screen recreate the quest detail object before destroying this
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx.Triggers;
using UniRx;
using DG.Tweening;

namespace BattleLobby
{
    public class BattleLobbySelectQuestController : MonoBehaviour
    {

        // 協力・マルチ クエスト
        public GameObject MultiQuestListObject;

        // イベント クエスト
        public GameObject EventQuestListObject;

        // イベント マルチ クエスト
        public GameObject EventMultiQuestListObject;
        public GameObject EventBase;
        public GameObject EventQuestDifficulty;
        public GameObject BackGround;
        public GameObject Content;

        // MR帯_タブ
        public GameObject QuestRankTab;

        public Button MultiBtn;
        public Button LockMultiBtn;
        public Button EventBtn;
        public Button LockEventBtn;

        public GameObject MultiFream;
        public GameObject EventFream;

        public Scrollbar scrollBar;
        public Button SelectClassBtn;
        public Text SelectClassMinText;
        public Text SelectClassMaxText;

        public GameObject NewRankIcon;

        public GameObject EventParentScrollArea;
        public GameObject EventChildScrollArea;
        public GameObject EventChildScrollContent;
        public Animator EventChildScrollAnimator;
        public Image EventChildBannerImage;
        public Image EventChildLogoImage;
        public Button EventChildLockMultiBtn;
        public GameObject EventChildEventBtn;
        public GameObject UnlockEvent;
        public Text RemainTimeText;
        public Text DateText;
        public GameObject EventParentScrollArea_v2;
        public GameObject Content_v2;
        public Button EventChangeBtn;
        public Button GateChangeBtn;
        public GameObject DimensionLockObj;
        public Text DimensionLockText;
        public Button DimensionDifficultBtn;
        public GameObject DimensionNormalObj;
        public GameObject DimensionHardObj;
        public GameObject DimensionQuestListObject;
        public Text CategoryText;

        /// <summary>
        /// Set to the kind passed to Init, then to 3 by the gate switch and to 1 by the event
        /// switch, so 1 also stands for the event list here.
        /// </summary>
        public int nowKind;
        /// <summary>
        /// 0 lists normal gate quests and 1 lists hard ones; the value is compared with each
        /// dimension quest's hard_flag.
        /// </summary>
        public int nowDimensionMode;
        public Sprite[] EventLimitOverSprite = new Sprite[2];
        /// <summary>
        /// Rank category id whose multi quests are listed, set once in Init from CheckReleaseQuest.
        /// Rebuilding through the class popup's callback does not change it.
        /// </summary>
        public int nowRankKind { get; set; }

        // 【引数】1: マルチRB, 2: イベント, 3: 次元の門
        public void Init(int kind)
        {
            Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_SelectQuest);
            //現在rankの受け取りか無い場合は現在のrank帯のCategory_Idを指定
            nowRankKind = CheckReleaseQuest();
            nowKind = kind;
            if (kind == 1)
            {
                MultiBtn.gameObject.SetActive(true);
                LockMultiBtn.gameObject.SetActive(false);
                EventBtn.gameObject.SetActive(false);
                //イベントクエスト非表示
                LockEventBtn.gameObject.SetActive(true);
                MultiFream.SetActive(true);
                EventFream.SetActive(false);
                MakeMultiQuestList(nowRankKind);
                SetMRClassText(nowRankKind);

                // NewRankIcon is only ever switched on in this class, never off, so it stays
                // visible once a check has passed.
                if (CheckMRClass())
                {
                    NewRankIcon.SetActive(true);
                }

                CategoryText.text = "イベントクエスト";
                GateChangeBtn.gameObject.SetActive(true);
                EventChangeBtn.gameObject.SetActive(false);
                DimensionDifficultBtn.gameObject.SetActive(false);
            }
            else if (kind == 2)
            {
                MakeEventQuestList();
                GateChangeBtn.gameObject.SetActive(true);
                EventChangeBtn.gameObject.SetActive(false);
                DimensionDifficultBtn.gameObject.SetActive(false);
            }
            else if (kind == 3)
            {
                CategoryText.text = "次元の門";
                nowDimensionMode = 0;
                MakeDimensionQuestList(nowDimensionMode);
                GateChangeBtn.gameObject.SetActive(false);
                EventChangeBtn.gameObject.SetActive(true);
                DimensionDifficultBtn.gameObject.SetActive(true);
            }

            // Runs for every kind, so the tab visibility set in the kind 1 branch does not last
            // past Init. Only the LockEventBtn, LockMultiBtn and EventChildLockMultiBtn handlers
            // show these buttons again.
            MultiBtn.gameObject.SetActive(false);
            LockMultiBtn.gameObject.SetActive(false);
            EventBtn.gameObject.SetActive(false);
            LockEventBtn.gameObject.SetActive(false);

            // The rank tab stays hidden until a multi view is opened by a handler or by
            // SetMultiQuest.
            QuestRankTab.gameObject.SetActive(false);

            EventChildLockMultiBtn.gameObject.SetActive(false);
            EventChildEventBtn.gameObject.GetComponent<Image>().enabled = false;

            // The gate is locked first when no guild raid is open, and otherwise when the user has
            // no union data or a union id of 0. Both cases show the lock overlay and make the gate
            // and difficulty buttons non-interactable. With kind 3 the list has already been built
            // above, before this check runs.
            if (!Singleton<GameDataManager>.Instance.guildRaidData.IsOpenGuildRaid())
            {
                DimensionLockText.text = "現在は開催されていません";
                DimensionLockObj.SetActive(true);
                GateChangeBtn.interactable = false;
                DimensionDifficultBtn.interactable = false;
            }
            else if (Singleton<GameDataManager>.Instance.userGuildData.Data == null || (Singleton<GameDataManager>.Instance.userGuildData.Data != null && Singleton<GameDataManager>.Instance.userGuildData.Data.id == 0))
            {
                DimensionLockText.text = "ユニオン所属で開放";
                DimensionLockObj.SetActive(true);
                GateChangeBtn.interactable = false;
                DimensionDifficultBtn.interactable = false;
            }

            // Default back action: open a fresh quest detail object, return the header to the
            // in-room name, then destroy this screen.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BattleLobbyObject>.Instance.questDetailObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
                var com = Singleton<BattleLobbyObject>.Instance.questDetailObject.GetComponent<BattleLobbyQuestDetailController>();

                com.Init();
                Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
                Destroy(gameObject);
            });

            // Switching to the gate always loads the normal list (mode 0). SetBackButton clears
            // the back stack, so back leaves the screen instead of stepping through earlier views.
            Singleton<LobbyButtonManager>.Instance.SetButton(this, GateChangeBtn, () =>
            {
                nowKind = 3;
                SetBackButton();
                DimensionNormalObj.SetActive(true);
                DimensionHardObj.SetActive(false);
                DimensionDifficultBtn.gameObject.SetActive(true);
                MakeDimensionQuestList(0);
                CategoryText.text = "次元の門";
                GateChangeBtn.gameObject.SetActive(false);
                EventChangeBtn.gameObject.SetActive(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            });

            // Resets nowDimensionMode to 0 because the gate switch above shows the normal list
            // without setting the mode. Without this reset, the first difficulty press after
            // returning to the gate could reload the normal list instead of the hard one.
            Singleton<LobbyButtonManager>.Instance.SetButton(this, EventChangeBtn, () =>
            {
                nowKind = 1;
                SetBackButton();
                DimensionDifficultBtn.gameObject.SetActive(false);
                nowDimensionMode = 0;
                DimensionNormalObj.SetActive(true);
                DimensionHardObj.SetActive(false);
                MakeEventQuestList();
                CategoryText.text = "イベントクエスト";
                GateChangeBtn.gameObject.SetActive(true);
                EventChangeBtn.gameObject.SetActive(false);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            });

            // Flips between the two modes and rebuilds the list. For example, at mode 0 a press
            // shows the hard marker, sets mode 1 and lists only quests whose hard_flag is 1.
            Singleton<LobbyButtonManager>.Instance.SetButton(this, DimensionDifficultBtn, () =>
            {
                if (nowDimensionMode == 0)
                {
                    DimensionNormalObj.SetActive(false);
                    DimensionHardObj.SetActive(true);
                    nowDimensionMode = 1;
                    MakeDimensionQuestList(nowDimensionMode);
                }
                else
                {
                    DimensionNormalObj.SetActive(true);
                    DimensionHardObj.SetActive(false);
                    nowDimensionMode = 0;
                    MakeDimensionQuestList(nowDimensionMode);
                }
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            });

            // Moves from the multi frame to the event frame and hides the rank tab, because the
            // tab only applies to multi bands.
            Singleton<LobbyButtonManager>.Instance.SetButton(this, LockEventBtn, () =>
            {
                MultiBtn.gameObject.SetActive(false);
                LockMultiBtn.gameObject.SetActive(true);
                EventBtn.gameObject.SetActive(true);
                LockEventBtn.gameObject.SetActive(false);
                MultiFream.SetActive(false);
                EventFream.SetActive(true);
                QuestRankTab.gameObject.SetActive(false);
                MakeEventQuestList();
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            });

            // Returns to the multi frame for nowRankKind. SetMultiBackButton makes back rebuild
            // the event list instead of leaving the screen.
            Singleton<LobbyButtonManager>.Instance.SetButton(this, LockMultiBtn, () =>
            {
                MultiBtn.gameObject.SetActive(true);
                LockMultiBtn.gameObject.SetActive(false);
                EventBtn.gameObject.SetActive(false);
                LockEventBtn.gameObject.SetActive(true);
                MultiFream.SetActive(true);
                EventFream.SetActive(false);

                MakeMultiQuestList(nowRankKind);
                SetMRClassText(nowRankKind);

                if (CheckMRClass())
                {
                    NewRankIcon.SetActive(true);
                }

                QuestRankTab.gameObject.SetActive(true);
                SetMultiBackButton();

                Singleton<LobbyButtonManager>.Instance.isDown = false;
            });

            // The popup is parented to the root UI canvas and centered. It gets the two class
            // labels to update and MakeMultiQuestList as its callback, so the list rebuilds for
            // whatever rank it passes.
            Singleton<LobbyButtonManager>.Instance.SetButton(this, SelectClassBtn, () =>
            {
                var tmp = Instantiate(Singleton<BattleLobbyObject>.Instance.SelectClassPop);
                var rectTransform = tmp.GetComponent<RectTransform>();
                rectTransform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                rectTransform.localScale = Vector3.one;
                rectTransform.localPosition = Vector3.zero;
                rectTransform.sizeDelta = Vector3.zero;
                var com = tmp.GetComponent<LobbyMRClassListController>();
                com.Init(SelectClassMinText, SelectClassMaxText, MakeMultiQuestList);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            });

            // Same as LockMultiBtn but also leaves an event child view. It restores the _v2 scroll
            // area, hides the child area and strips the timer components left on the banner.
            Singleton<LobbyButtonManager>.Instance.SetButton(this, EventChildLockMultiBtn, () =>
            {
                MultiBtn.gameObject.SetActive(true);
                LockMultiBtn.gameObject.SetActive(false);
                EventBtn.gameObject.SetActive(false);
                LockEventBtn.gameObject.SetActive(true);
                MultiFream.SetActive(true);
                EventFream.SetActive(false);
                EventParentScrollArea_v2.SetActive(true);
                EventParentScrollArea.SetActive(false);
                EventChildScrollArea.SetActive(false);

                RemoveBannerComponents();

                MakeMultiQuestList(nowRankKind);
                SetMRClassText(nowRankKind);

                if (CheckMRClass())
                {
                    NewRankIcon.SetActive(true);
                }

                QuestRankTab.gameObject.SetActive(true);
                SetMultiBackButton();

                Singleton<LobbyButtonManager>.Instance.isDown = false;
            });
        }

        /// <summary>
        /// Entry to the multi view for other classes. Unlike the in-screen handlers, it shows
        /// EventParentScrollArea rather than its _v2 version.
        /// </summary>
        public void SetMultiQuest()
        {
            MultiFream.SetActive(true);
            EventFream.SetActive(false);
            EventParentScrollArea.SetActive(true);
            EventParentScrollArea_v2.SetActive(false);
            MakeMultiQuestList(nowRankKind);
            SetMRClassText(nowRankKind);

            if (CheckMRClass())
            {
                NewRankIcon.SetActive(true);
            }

            QuestRankTab.gameObject.SetActive(true);
            SetMultiBackButton();
        }

        /// <summary>
        /// Returns true when the user has no recorded quest among the active quests of the highest
        /// band reached, and Init and the handlers then show NewRankIcon. A band with no active
        /// quests at all also returns true.
        /// </summary>
        private bool CheckMRClass()
        {
            //そのユーザーの受注できるクエストの難易度
            var i = 1;

            //1個でも受注済みならもう一段階上の難易度が表示される
            foreach (var category in CacheManager.MultiRankCateoryMasterData)
            {
                foreach (var quest in CacheManager.MultiQuestMasterData[category.Value.id.ToString()])
                {
                    if (!CheckMultiQuestActive(quest))
                    {
                        continue;
                    }

                    //受注可能なクエストがある場合
                    i = category.Value.id;
                    // This break leaves only the inner loop, so the outer loop keeps going and i
                    // ends as the id of the last band, in enumeration order, that has any active
                    // quest. Example: if bands 1 and 2 have active quests and band 3 has none, i
                    // is 2.
                    break;
                }
            }

            foreach (var quest in CacheManager.MultiQuestMasterData[CacheManager.MultiRankCateoryMasterData[i.ToString()].id.ToString()])
            {
                if (!CheckMultiQuestActive(quest))
                {
                    continue;
                }

                // Any record of an active quest in that band means the user has already started
                // there, so the icon is not wanted.
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(quest.Value.id.ToString()))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills the class range labels for a band. The minimum is one above the previous band's
        /// limit_lv, or 1 for the first band, and the maximum is this band's limit_lv. Example:
        /// with limits 10, 20, 30, rank 3 gives i = 20 + 1, so the labels read 21 and 30.
        /// </summary>
        private void SetMRClassText(int rank)
        {
            var i = 1;
            foreach (var category in CacheManager.MultiRankCateoryMasterData)
            {
                if (category.Value.id == rank)
                {
                    break;
                }

                // Updated only for bands enumerated before the matching one, so the break leaves
                // the previous band's limit plus one.
                i = category.Value.limit_lv + 1;
            }
            SelectClassMinText.text = i.ToString();
            SelectClassMaxText.text = CacheManager.MultiRankCateoryMasterData[rank.ToString()].limit_lv.ToString();
        }

        // 受注したクエストの内最大難易度
        private int CheckReleaseQuest()
        {

            var returnValue = 1;

            foreach (var category in CacheManager.MultiRankCateoryMasterData)
            {
                foreach (var quest in CacheManager.MultiQuestMasterData[category.Value.id.ToString()])
                {
                    if (!CheckMultiQuestActive(quest))
                    {
                        continue;
                    }

                    returnValue = category.Value.id;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Rebuilds the multi list for one band. Each active quest becomes a row that is either
        /// locked with a cover explaining the requirement, or open with a rank-up look and a status
        /// badge.
        /// </summary>
        public void MakeMultiQuestList(int rank)
        {
            //スクロールバーを上げる
            scrollBar.value = 1.0f;

            // Rows from the previous band or view must go first, because new rows are appended to
            // the same container.
            ClearContent(Content);

            foreach (var i in CacheManager.MultiQuestMasterData[rank.ToString()])
            {
                if (!CheckMultiQuestActive(i))
                {
                    continue;
                }

                var row = Instantiate(MultiQuestListObject);
                var rectTransform = row.GetComponent<RectTransform>();
                rectTransform.SetParent(Content.transform);
                rectTransform.localPosition = Vector3.zero;
                rectTransform.localScale = Vector3.one;

                var con = row.GetComponent<BattleLobbyMultiQuestListObjectController>();
                con.Init(i.Value.id, rank);

                // Each new row is moved to the top, so rows appear in the reverse of the band's
                // enumeration order.
                rectTransform.SetSiblingIndex(0);

                //クエストが受注できない場合
                if (!CheckQuestRelease(i))
                {
                    con.thisBtn.interactable = false;

                    if (i.Value.unlock_quest != 0)
                    {
                        // The prerequisite's name is taken from this band when present, otherwise
                        // from the band numbered one lower. Example: a band 3 quest whose
                        // unlock_quest is not in band 3 is looked up in band 2.
                        if (CacheManager.MultiQuestMasterData[rank.ToString()].ContainsKey(i.Value.unlock_quest.ToString()))
                        {
                            con.CoverText.text = "必要MR:" + i.Value.required_lv + "\n" + CacheManager.MultiQuestMasterData[rank.ToString()][i.Value.unlock_quest.ToString()].name + "をクリア";
                        }
                        else
                        {
                            con.CoverText.text = "必要MR:" + i.Value.required_lv + "\n" + CacheManager.MultiQuestMasterData[(rank - 1).ToString()][i.Value.unlock_quest.ToString()].name + "をクリア";
                        }
                    }
                    else
                    {
                        // An unlock_quest of 0 means there is no prerequisite, so only the
                        // required MR is shown.
                        con.CoverText.text = "必要MR:" + i.Value.required_lv;
                    }
                    con.Cover.SetActive(true);
                }
                else
                {
                    // A promotion quest that has no record or a record with status 0 gets the
                    // rank-up button sprite.
                    if (i.Value.unlock_quest == -1)
                    {
                        if (!Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()) || (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()) && Singleton<GameDataManager>.Instance.userMultiQuestData.Data[i.Value.id.ToString()].status == 0))
                        {
                            rectTransform.SetSiblingIndex(0);
                            con.thisBtn.GetComponent<Image>().sprite = con.RankUpSprite;
                        }
                    }

                    // CheckQuestStatus can return null, for example for status 0, and then no
                    // badge is shown.
                    var statusObj = CheckQuestStatus(con, i);
                    if(statusObj != null)
                    {
                        statusObj.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// True when the user's MultiRankId equals some band's limit_lv and their Multi_rank_point
        /// equals that level's point in MultiRankMasterData. Example: band limit 20 with a level-20
        /// point of 500 gives true only at rank 20 with exactly 500 points. This is what makes
        /// promotion quests active.
        /// </summary>
        private bool CheckPromotion(int questId)
        {
            foreach (var multiRank in CacheManager.MultiRankCateoryMasterData)
            {
                if (Singleton<UserDataController>.Instance.MultiRankId == multiRank.Value.limit_lv &&
                    Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[multiRank.Value.limit_lv.ToString()].point)
                {
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Example: a quest with required_lv 15 is released at rank 15 or above. At rank 12 it is
        /// released only if it is a promotion quest (unlock_quest -1).
        /// </summary>
        private bool CheckQuestRelease(KeyValuePair<string, MultiQuestDataModel> i)
        {
            if (i.Value.required_lv <= Singleton<UserDataController>.Instance.MultiRankId || i.Value.unlock_quest == -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether a quest is listed at all; quests that are not are skipped everywhere in
        /// this class. Checks in order: no prerequisite (0), promotion quest while CheckPromotion
        /// holds, the user already has a record of the quest, or the prerequisite's record has
        /// status 1 or more.
        /// </summary>
        private bool CheckMultiQuestActive(KeyValuePair<string, MultiQuestDataModel> i)
        {
            if (i.Value.unlock_quest == 0)
            {
                return true;
            }
            if (i.Value.unlock_quest == -1 && CheckPromotion(i.Value.id) == true)
            {
                return true;
            }
            if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()))
            {
                return true;
            }
            if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.unlock_quest.ToString()))
            {
                // Status 1 and 2 map to the cleared and mission-complete badges in
                // CheckQuestStatus, so this requires the prerequisite to be at least cleared.
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[i.Value.unlock_quest.ToString()].status >= 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks which badge to show on an open row. Promotion quests not yet started get
        /// RankUpObj, and unrecorded quests get NewQuestObj. Recorded quests get nothing for status
        /// 0, ClearQuestObj for 1 and CompleteMissionObj for 2. Any other status falls through to
        /// null.
        /// </summary>
        private GameObject CheckQuestStatus(BattleLobbyMultiQuestListObjectController com, KeyValuePair<string, MultiQuestDataModel> i)
        {
            if (i.Value.unlock_quest == -1)
            {
                if (!Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()) || (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()) && Singleton<GameDataManager>.Instance.userMultiQuestData.Data[i.Value.id.ToString()].status == 0))
                {
                    return com.RankUpObj;
                }
            }
            if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()))
            {
                switch (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[i.Value.id.ToString()].status)
                {
                    case 0:
                        return null;
                    case 1:
                        return com.ClearQuestObj;
                    case 2:
                        return com.CompleteMissionObj;
                }
            }
            else
            {
                return com.NewQuestObj;
            }

            return null;
        }

        /// <summary>
        /// Lists the gate quests of the current guild raid's dimensionId whose hard_flag equals
        /// mode. It shows the _v2 area and hides both older areas before clearing and refilling
        /// Content_v2.
        /// </summary>
        public void MakeDimensionQuestList(int mode)
        {
            scrollBar.value = 1.0f;
            // Sets the flag back to true, because WaitEventAnimation sets it to false before
            // rebuilding.
            EventChildScrollAnimator.SetBool("EventListFlag", true);
            EventParentScrollArea_v2.SetActive(true);
            EventParentScrollArea.SetActive(false);
            EventChildScrollArea.SetActive(false);

            RemoveBannerComponents();

            ClearContent(Content_v2);

            foreach (var quest in CacheManager.DimensionQuestMasterData[Singleton<GameDataManager>.Instance.guildRaidData.dimensionId.ToString()])
            {
                if (quest.Value.hard_flag != mode)
                {
                    continue;
                }

                var row = Instantiate(DimensionQuestListObject);
                var rectTransform = row.GetComponent<RectTransform>();
                rectTransform.SetParent(Content_v2.transform);
                rectTransform.localPosition = Vector3.zero;
                rectTransform.localScale = Vector3.one;

                var con = row.GetComponent<BattleLobbyGuildRaidQuestListObjectController>();
                con.Init(quest.Value, this);
            }
        }

        /// <summary>
        /// Rebuilds the event list in Content_v2 in three groups: collect events sorted by
        /// priority, then small raids, then raids. The last two groups can be moved to the top when
        /// open.
        /// </summary>
        public void MakeEventQuestList()
        {
            scrollBar.value = 1.0f;
            EventChildScrollAnimator.SetBool("EventListFlag", true);
            EventParentScrollArea_v2.SetActive(true);
            EventParentScrollArea.SetActive(false);
            EventChildScrollArea.SetActive(false);

            RemoveBannerComponents();

            // Both containers are cleared because the multi list fills Content while this list
            // fills Content_v2.
            ClearContent(Content);
            ClearContent(Content_v2);

            var li = new List<KeyValuePair<int, CollectEventData>>();
            var smallRaidList = new List<KeyValuePair<int, CollectEventData>>();

            foreach (var i in Singleton<GameDataManager>.Instance.eventData.collectEventData)
            {
                // Events of type 9 and events with multi_flag 1 never appear here.
                if (i.Value.event_type == 9 || i.Value.multi_flag == 1)
                {
                    continue;
                }

                // Type 4 events are held back, so they follow the sorted events and are only
                // reordered by the time checks below.
                if (i.Value.event_type == 4)
                {
                    smallRaidList.Add(i);
                }
                else
                {
                    li.Add(i);
                }
            }

            //優先度順に並び変え
            li.Sort(PrioritySort);

            for (int i = 0; i < li.Count(); i++)
            {
                var row = Instantiate(EventBase);
                var rectTransform = row.GetComponent<RectTransform>();
                rectTransform.SetParent(Content_v2.transform);
                rectTransform.localPosition = Vector3.zero;
                rectTransform.localScale = Vector3.one;

                var com = row.GetComponent<BattleLobbyEventBaseController>();
                com.Init(li[i].Value.event_id, (GameDataManager.EventType)li[i].Value.event_type, this);
            }

            for (int i = 0; i < smallRaidList.Count; i++)
            {
                var row = Instantiate(EventBase);
                var rectTransform = row.GetComponent<RectTransform>();
                rectTransform.SetParent(Content_v2.transform);
                rectTransform.localPosition = Vector3.zero;
                rectTransform.localScale = Vector3.one;

                var com = row.GetComponent<BattleLobbyEventBaseController>();
                com.Init(smallRaidList[i].Value.event_id, (GameDataManager.EventType)smallRaidList[i].Value.event_type, this);

                // A small raid passing both time checks moves to index 0. Later moves land above
                // earlier ones, so open raids, which are added after this loop, end up above open
                // small raids.
                if (EventTimeManager.CheckRaidEventTime(smallRaidList[i].Value.event_id, GameDataManager.EventType.SmallRaid) &&
                    EventTimeManager.CheckEventTime(smallRaidList[i].Value.event_id, GameDataManager.EventType.SmallRaid))
                {
                    rectTransform.SetSiblingIndex(0);
                }
            }

            foreach (var raid in Singleton<GameDataManager>.Instance.eventData.raidEventData)
            {
                var row = Instantiate(EventBase);
                var rectTransform = row.GetComponent<RectTransform>();
                rectTransform.SetParent(Content_v2.transform);
                rectTransform.localPosition = Vector3.zero;
                rectTransform.localScale = Vector3.one;

                var com = row.GetComponent<BattleLobbyEventBaseController>();
                com.Init(raid.Value.id, GameDataManager.EventType.Raid, this);

                if (EventTimeManager.CheckRaidEventTime(raid.Value.id, GameDataManager.EventType.Raid) &&
                    EventTimeManager.CheckEventTime(raid.Value.id, GameDataManager.EventType.Raid))
                {
                    rectTransform.SetSiblingIndex(0);
                }
            }
        }

        /// <summary>
        /// Destroys the container's rows. GetComponentsInChildren also returns the container's own
        /// transform, and the name check is what keeps an object named Content from being
        /// destroyed. Inactive children are not returned, and Destroy takes effect at the end of
        /// the frame.
        /// </summary>
        private void ClearContent(GameObject content)
        {
            var list = content.transform.GetComponentsInChildren<Transform>();
            foreach (var item in list)
            {
                if (item.name == "Content")
                {
                    continue;
                }

                Destroy(item.gameObject);
            }
        }

        /// <summary>
        /// The banner image is shared by every event child view. This strips the
        /// EventTimeController and the UniRx update and destroy triggers that a previous event may
        /// have attached, before another view is shown.
        /// </summary>
        private void RemoveBannerComponents()
        {
            if (EventChildBannerImage.GetComponent<EventTimeController>())
            {
                Destroy(EventChildBannerImage.GetComponent<EventTimeController>());
            }
            if (EventChildBannerImage.GetComponent<ObservableUpdateTrigger>())
            {
                Destroy(EventChildBannerImage.GetComponent<ObservableUpdateTrigger>());
            }
            if (EventChildBannerImage.GetComponent<ObservableDestroyTrigger>())
            {
                Destroy(EventChildBannerImage.GetComponent<ObservableDestroyTrigger>());
            }
        }

        // pair sort
        private int PrioritySort(KeyValuePair<int, CollectEventData> key1, KeyValuePair<int, CollectEventData> key2)
        {
            if (key1.Value.priority == key2.Value.priority)
            {
                if (key1.Value.event_id == key2.Value.event_id)
                {
                    return 0;
                }

                return key1.Value.event_id - key2.Value.event_id;
            }

            return key2.Value.priority - key1.Value.priority;
        }

        private bool CheckEventType(KeyValuePair<int, CollectEventData> data)
        {
            // Only event types 0 through 4 pass.
            if (data.Value.event_type == 0 ||
                data.Value.event_type == 1 ||
                data.Value.event_type == 2 ||
                data.Value.event_type == 3 ||
                data.Value.event_type == 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes back close an event child view. The back stack is cleared first, and during the
        /// closing animation the back button is disabled and isDown is set, which blocks other
        /// lobby buttons until WaitEventAnimation finishes.
        /// </summary>
        public void SetEventBackButton()
        {
            Singleton<BackButtonManager>.Instance.ButtonListClear();
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                StartCoroutine(WaitEventAnimation());
            });
        }

        public void SetEventChildBanner(string path)
        {
            var loader = EventChildBannerImage.GetComponent<UIAssetLoadController>();
            // The image gets its own copy of the material before loading, so changes made for this
            // banner do not reach other images that share the original material.
            EventChildBannerImage.material = new Material(EventChildBannerImage.material);
            loader.Load(path, false, true);
        }

        public void SetEventChildLogo(string path)
        {
            var loader = EventChildLogoImage.GetComponent<UIAssetLoadController>();
            EventChildLogoImage.material = new Material(EventChildLogoImage.material);
            loader.Load(path, false, true);
        }

        /// <summary>
        /// Plays the closing animation by clearing EventListFlag, waits nine frames with one yield
        /// per frame, then rebuilds the event list. After that it restores the back action that
        /// leaves the screen and re-enables the back button and the lobby buttons.
        /// </summary>
        private IEnumerator WaitEventAnimation()
        {
            EventChildScrollAnimator.SetBool("EventListFlag", false);
            var cnt = 0;
            while (cnt < 9)
            {
                yield return 0;
                cnt++;
            }

            MakeEventQuestList();

            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
                Singleton<BattleLobbyObject>.Instance.questDetailObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
                var com = Singleton<BattleLobbyObject>.Instance.questDetailObject.GetComponent<BattleLobbyQuestDetailController>();
                com.Init();
                Destroy(gameObject);
            });
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        }

        /// <summary>
        /// Back from a multi view returns to the event list and hides the rank tab instead of
        /// leaving the screen. The back stack is not cleared here, unlike SetBackButton.
        /// </summary>
        public void SetMultiBackButton()
        {
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                MakeEventQuestList();
                QuestRankTab.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Clears the back stack first so that only the leave-screen action remains.
        /// </summary>
        public void SetBackButton()
        {
            Singleton<BackButtonManager>.Instance.ButtonListClear();
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BattleLobbyObject>.Instance.questDetailObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
                var com = Singleton<BattleLobbyObject>.Instance.questDetailObject.GetComponent<BattleLobbyQuestDetailController>();
                com.Init();
                Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
                Destroy(gameObject);
            });
        }
    }
}
