/*
 * Drives one event banner in the lobby and the quest list it opens. Init or Init_2 hands
 * SetEventBanner a tap action; SetEventBanner loads the banner and logo, shows the buttons the
 * event type allows, recomputes the reward, mission and treasure-battle balloons every frame, and
 * binds each button to its popup. Init_2's action calls MakeEventMultiQuestList, which clears the
 * quest select screen's event list and rebuilds it from CacheManager master data and the player's
 * GameDataManager records, using the Check and Get helpers to lock rows, add badges and interleave
 * scenario rows. The how-to-play button runs CreateWebViewCoroutine, which shares the popup, web
 * view and close button fields with InitPopup, ClosePopup and GetInfoHTML, so only one web popup
 * exists at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Events;

/// <summary>
/// Component whose public fields are wired in the inspector; every button handler it registers
/// through LobbyButtonManager ends by clearing LobbyButtonManager.isDown.
/// </summary>
public class LobbyEventBaseControllerV2 : MonoBehaviourCustom
{
    /// <summary>
    /// RemainTimeText and DateText are handed to EventTimeManager.SetTimeEventList in
    /// SetEventBanner, together with LimitCover, thisBtn and EndExChangeCover, for the event's
    /// schedule display.
    /// </summary>
    public Text RemainTimeText;
    public Button thisBtn;
    /// <summary>
    /// Tap target of the banner itself; SetEventBanner binds it to the event time check followed by
    /// the open action passed in by Init or Init_2.
    /// </summary>
    public LimitingDistanceClick thisClick;
    public Button HowToPlayBtn;
    public LimitingDistanceClick HowToPlayClick;
    public GameObject OccurrenceObj;
    public GameObject LimitCover;
    public Text DateText;
    public GameObject WebObject;
    public GameObject InfoPopup;
    public Text RemainExChangeTimeText;
    public Text ExChangeDateText;
    public GameObject EndExChangeCover;
    public BaseMeshEffect GradientColor;
    /// <summary>
    /// BannerImage and LogoImage each get a private copy of their material and load their texture
    /// through the UIAssetLoadController on the same object.
    /// </summary>
    public Image BannerImage;
    /// <summary>
    /// Reward button and balloon; the button is shown for every event type except Normal and
    /// CollectionChange, and the balloon is refreshed each frame from CheckRewardBalloon.
    /// </summary>
    public GameObject RewardReceiveBtn;
    public GameObject RewardReceiveBalloon;
    public LimitingDistanceClick RewardReceiveClick;
    /// <summary>
    /// Exchange button and balloon; used instead of the reward pair only for CollectionChange
    /// events, and bound to the same handler as the reward button.
    /// </summary>
    public GameObject ClearringHouseBtn;
    public GameObject ClearringHouseBalloon;
    public LimitingDistanceClick ClearringHouseClick;
    public Image LogoImage;
    public GameObject RemainTimeObj;
    public Image LimitCoverLogoImage;
    /// <summary>
    /// Mission button, shown when the event's event_mission_flag is non-zero; its balloon shows the
    /// count from GetEventMissionBalloonNum and hides when that count is zero.
    /// </summary>
    public LimitingDistanceClick MissionReceiveClick;
    public GameObject MissionReceiveBalloon;
    public Text MissionReceiveBalloonNumText;
    /// <summary>
    /// Treasure-battle button, shown for non-raid collect events with treasurebattle_flag set; its
    /// balloon text is how many battles the held items pay for.
    /// </summary>
    public LimitingDistanceClick TreasureBattleClick;
    public Button TreasureBattleBtn;
    public GameObject TreasureBattleBalloon;
    public Text TreasureBattleBalloonText;
    public GameObject TimeBaseObj;
    public GameObject EndEventLabelObj;
    /// <summary>
    /// Ranking button, shown for non-raid collect events whose ranking_flag is at least 1.
    /// </summary>
    public LimitingDistanceClick RankingClick;
    public GameObject TowerCover;
    public Text TowerCoverText;
    public Sprite[] EventLimitOverSprite = new Sprite[2];

    /// <summary>
    /// Rebuilds the quest select screen's event child list for one event: clears both scroll
    /// contents, swaps the parent area for the child area, sets banner, logo and time display, then
    /// fills rows by event type. Raid rows come from RaidQuestMasterData and every other type from
    /// EventMultiQuestMasterData; Challenge groups rows under one difficulty header per level,
    /// while the default case keeps a flat list. With isFitPos set, the saved scroll position is
    /// restored one frame later.
    /// </summary>
    private void MakeEventMultiQuestList(LobbySelectQuestController controller, int eventID, GameDataManager.EventType eventType, bool isFitPos = false)
    {   
        controller.scrollBar.value = 1f;

        // GetComponentsInChildren includes the Content transform itself, so anything named Content
        // is skipped and only its descendants are destroyed. Destroy takes effect at the end of
        // the frame, so the old rows still exist while the new ones are added.
        Transform[] children = controller.Content.transform.GetComponentsInChildren<Transform>();
        foreach(Transform child in children) { if (child.name == "Content") { continue; } Destroy(child.gameObject); }

        // The same clearing for the child scroll content, which receives every new row below.
        children = controller.EventChildScrollContent.transform.GetComponentsInChildren<Transform>();
        foreach(Transform child in children) { if (child.name == "Content") { continue; } Destroy(child.gameObject); }

        // Hides the event parent list and shows the child list that the switch fills.
        controller.EventParentScrollArea.SetActive(false);

        controller.EventChildScrollArea.SetActive(true);


        // Raised while the list is rebuilt and cleared once the switch is done and the optional
        // coroutine has been started.
        Singleton<LobbyButtonManager>.Instance.isDown = true;
        switch (eventType)
        {
            case GameDataManager.EventType.Raid:
                // Raid art uses the br prefix with _logo_tex, the other types use be with
                // _logo2_tex, matching the paths SetEventBanner builds for the banner.
                controller.SetEventChildBanner("/Image/Banner/br" + eventID.Complete(4) + "_mini_tex");
                controller.SetEventChildLogo("/Image/Banner/br" + eventID.Complete(4) + "_logo_tex");
                EventTimeManager.SetTimeEventList(eventID, eventType, controller.EventChildBannerImage.gameObject, controller.RemainTimeText, controller.DateText, null, null, null);
                // Splits the raid quests into those whose rank range admits the player's
                // MultiRankId and those that do not; both halves are sorted and the admitted half
                // is listed first. Raid rows are appended in this order, with no sibling index
                // change and no CheckQuestActive filter.
                List<KeyValuePair<string, RaidQuestDataModel>> CAM = new List<KeyValuePair<string, RaidQuestDataModel>>();
                List<KeyValuePair<string, RaidQuestDataModel>> NOT_CAM = new List<KeyValuePair<string, RaidQuestDataModel>>();
                foreach (KeyValuePair<string, RaidQuestDataModel> i in CacheManager.RaidQuestMasterData[eventID.ToString()])
                {
                    if (!CheckRaidRequiredLevel(i.Value.required_minrank, i.Value.required_maxrank)){NOT_CAM.Add(i);}
                    else{CAM.Add(i);}
                }
                // priorityRaidSort sorts ascending, so priorities 3, 1, 2 come out as 1, 2, 3
                // within each half.
                NOT_CAM.Sort(priorityRaidSort);
                CAM.Sort(priorityRaidSort);
                List<KeyValuePair<string, RaidQuestDataModel>> SET = new List<KeyValuePair<string, RaidQuestDataModel>>();
                foreach(KeyValuePair<string, RaidQuestDataModel> j in CAM){SET.Add(j);}
                foreach (KeyValuePair<string, RaidQuestDataModel> j in NOT_CAM) { SET.Add(j); }
                foreach (KeyValuePair<string, RaidQuestDataModel> i in SET)
                {
                    GameObject obj2 = Instantiate(controller.EventMultiQuestListObject);
                    RectTransform rect2 = obj2.GetComponent<RectTransform>();
                    rect2.SetParent(controller.EventChildScrollContent.transform);
                    // SetParent keeps the world position by default, so local position and scale
                    // are reset after parenting to place the row in the content's own space.
                    rect2.localPosition = Vector3.zero;
                    rect2.localScale = Vector3.one;
                    LobbyEventMultiQuestListObjectController thisController2 = obj2.GetComponent<LobbyEventMultiQuestListObjectController>();
                    thisController2.Init_2(i.Value.id, eventID, controller, eventType);
                    // Out-of-range rows are disabled and covered with a label built from the
                    // bounds, where 0 stands for no bound: min 0 and max 20 shows 20, min 5 and
                    // max 0 shows 5, min 5 and max 10 shows 5～10.
                    if (!CheckRaidRequiredLevel(i.Value.required_minrank, i.Value.required_maxrank))
                    {
                        thisController2.thisBtn.interactable = false;
                        string cover = string.Empty;
                        if (i.Value.required_minrank == 0 && i.Value.required_maxrank == 0){cover = "必要MR0";}
                        else if (i.Value.required_minrank == 0){cover = "必要MR"+i.Value.required_maxrank.ToString();}
                        else if (i.Value.required_maxrank == 0){cover = "必要MR" + i.Value.required_minrank.ToString();}
                        else {cover = "必要MR" + i.Value.required_minrank.ToString() +"～"+ i.Value.required_maxrank.ToString(); }
                        thisController2.CoverText.text = cover;
                        thisController2.Cover.SetActive(true);
                    }
                    else
                    {
                        // Only admitted raid rows get a before-scenario row, and because no
                        // sibling index is set here it lands right after its quest row.
                        if (CheckEvenBeforeScenario(i.Value.id, eventType))
                        {
                            GameObject questAdvObject2 = Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
                            RectTransform questAdvRect2 = questAdvObject2.GetComponent<RectTransform>();
                            questAdvRect2.SetParent(controller.EventChildScrollContent.transform);
                            questAdvRect2.localPosition = Vector3.zero;
                            questAdvRect2.localScale = Vector3.one;
                            questAdvRect2.sizeDelta = Vector3.zero;
                            LobbyEventAdvController questAdvController2 = questAdvObject2.GetComponent<LobbyEventAdvController>();
                            // The scenario id and name come from the first raid_flag 1, bef_aft 0
                            // entry in EventAdventureMasterData for this quest.
                            questAdvController2.Init_2(GetEventBeforeScenarioID(i.Value.id, eventType), GetEventBeforeScenarioName(i.Value.id, eventType), i.Value.event_id, eventType,controller);
                        }
                    }
                }
                break;
            // Challenge events list EventMultiQuestMasterData sorted by PrioritySort, skip quests
            // CheckQuestActive rejects, and place each row inside the difficulty header for its
            // level.
            case GameDataManager.EventType.Challenge:
                controller.SetEventChildBanner("/Image/Banner/be" + eventID.Complete(4) + "_mini_tex");
                controller.SetEventChildLogo("/Image/Banner/be" + eventID.Complete(4) + "_logo2_tex");
                List<KeyValuePair<string, EventMultiQuestDataModel>> sortList2 = new List<KeyValuePair<string, EventMultiQuestDataModel>>();
                foreach (KeyValuePair<string, EventMultiQuestDataModel> i in CacheManager.EventMultiQuestMasterData[eventID.ToString()])
                {
                    sortList2.Add(i);
                }
                sortList2.Sort(PrioritySort);
                EventTimeManager.SetTimeEventList(eventID, eventType, controller.EventChildBannerImage.gameObject, controller.RemainTimeText, controller.DateText, null, null, null);
                // Maps a quest level to its header object, so each level gets exactly one header,
                // created the first time an active quest of that level appears.
                Dictionary<int, GameObject> questLevelObject2 = new Dictionary<int, GameObject>();
                foreach (KeyValuePair<string, EventMultiQuestDataModel> i in sortList2)
                {
                    if (!CheckQuestActive(i.Value)) { continue; }
                    if (!questLevelObject2.ContainsKey(i.Value.level))
                    {
                        // A new header is put at the top of the child content, so headers for
                        // levels met later in the sorted list sit above earlier ones; it starts
                        // hidden and is activated when a row is placed in it.
                        GameObject InstanceObject = Instantiate(controller.EventQuestDifficulty);
                        RectTransform InstanceRect = InstanceObject.GetComponent<RectTransform>();
                        InstanceRect.SetParent(controller.EventChildScrollContent.transform);
                        InstanceRect.localScale = Vector3.one;
                        InstanceRect.localPosition = Vector3.zero;
                        InstanceRect.sizeDelta = Vector3.zero;
                        InstanceRect.SetSiblingIndex(0);
                        EventQuestDifficultyObject InstanceController = InstanceObject.GetComponent<EventQuestDifficultyObject>();
                        // Header caption is the name that EventLevelMasterData holds for the
                        // quest's level.
                        InstanceController.DifficultyText.text = CacheManager.EventLevelMasterData[i.Value.level.ToString()].name;
                        InstanceObject.SetActive(false);
                        questLevelObject2.Add(i.Value.level, InstanceObject);
                    }
                    // Scenario and quest rows are each inserted at sibling index 0 of the header's
                    // QuestArea, so the last one inserted shows first: for one quest the order is
                    // after-scenario, quest, before-scenario. Since PrioritySort handles high
                    // priority first, lower-priority quests end up nearer the top.
                    if (CheckEvenBeforeScenario(i.Value.id, eventType))
                    {
                        GameObject questAdvObject = Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
                        RectTransform questAdvRect = questAdvObject.GetComponent<RectTransform>();
                        questAdvRect.SetParent(questLevelObject2[i.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
                        questAdvRect.localPosition = Vector3.zero;
                        questAdvRect.localScale = Vector3.one;
                        questAdvRect.sizeDelta = Vector3.zero;
                        questAdvRect.SetSiblingIndex(0);
                        LobbyEventAdvController questAdvController = questAdvObject.GetComponent<LobbyEventAdvController>();
                        questAdvController.Init_2(GetEventBeforeScenarioID(i.Value.id, eventType), GetEventBeforeScenarioName(i.Value.id, eventType), i.Value.event_id, eventType,controller);
                    }
                    GameObject obj = Instantiate(controller.EventMultiQuestListObject);
                    RectTransform rect = obj.GetComponent<RectTransform>();
                    questLevelObject2[i.Value.level].SetActive(true);
                    rect.SetParent(questLevelObject2[i.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
                    rect.localPosition = Vector3.zero;
                    rect.localScale = Vector3.one;
                    LobbyEventMultiQuestListObjectController thisController = obj.GetComponent<LobbyEventMultiQuestListObjectController>();
                    // Priority is stored one below the master value, so a master priority of 1
                    // becomes 0.
                    thisController.Priority = i.Value.priority - 1;
                    thisController.Init_2(i.Value.id, eventID, controller, GameDataManager.EventType.Challenge);
                    rect.SetSiblingIndex(0);
                    // CheckQuestStatus picks the New, Clear or CompleteMission badge for this row,
                    // or null for status 0; it is looked up before the lock check.
                    GameObject isNew = CheckQuestStatus(thisController, i);
                    // Rows whose required_lv exceeds the player's MultiRankId are disabled and
                    // covered; when unlock_quest_id is set, the cover adds a second line naming
                    // that quest from the same event's master data.
                    if (!CheckRequiredLevel(i.Value.required_lv))
                    {
                        thisController.thisBtn.interactable = false;
                        if (i.Value.unlock_quest_id != 0) { thisController.CoverText.text = "必要MR:"+ i.Value.required_lv.ToString() + "\n"
                                + CacheManager.EventMultiQuestMasterData[eventID.ToString()][i.Value.unlock_quest_id.ToString()].name + "をクリア"; }
                        else { thisController.CoverText.text = "必要MR:" + i.Value.required_lv.ToString(); }
                        thisController.Cover.SetActive(true);
                    }
                    // In the Challenge list the badge and the after-scenario row are shown whether
                    // or not the row is locked.
                    if (isNew != null) { isNew.SetActive(true); }
                    // An after-scenario row appears only once this quest's record has status 1 or
                    // higher and a bef_aft 1 scenario exists for it.
                    if (CheckEvenAfterScenario(i.Value.id,eventType))
                    {
                        GameObject questAdvObject = Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
                        RectTransform questAdvRect = questAdvObject.GetComponent<RectTransform>();
                        questAdvRect.SetParent(questLevelObject2[i.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
                        questAdvRect.localPosition = Vector3.zero;
                        questAdvRect.localScale = Vector3.one;
                        questAdvRect.sizeDelta = Vector3.zero;
                        questAdvRect.SetSiblingIndex(0);
                        LobbyEventAdvController questAdvController = questAdvObject.GetComponent<LobbyEventAdvController>();
                        questAdvController.Init_2(GetEventAfterScenarioID(i.Value.id, eventType), GetEventAfterScenarioName(i.Value.id, eventType), i.Value.event_id, eventType,controller);
                    }
                }
                break;
            // Every other event type builds a flat list in the child content, using the same sort,
            // active filter and top insertion as Challenge but with no difficulty headers.
            default:
                controller.SetEventChildBanner("/Image/Banner/be" + eventID.Complete(4) + "_mini_tex");
                controller.SetEventChildLogo("/Image/Banner/be" + eventID.Complete(4) + "_logo2_tex");
                List<KeyValuePair<string, EventMultiQuestDataModel>> sortList = new List<KeyValuePair<string, EventMultiQuestDataModel>>();
                foreach (KeyValuePair<string, EventMultiQuestDataModel> i in CacheManager.EventMultiQuestMasterData[eventID.ToString()])
                {
                    sortList.Add(i);
                }
                sortList.Sort(PrioritySort);
                EventTimeManager.SetTimeEventList(eventID, eventType, controller.EventChildBannerImage.gameObject, controller.RemainTimeText, controller.DateText, null, null, null);
                foreach (KeyValuePair<string, EventMultiQuestDataModel> i in sortList)
                {
                    if (!CheckQuestActive(i.Value)) { continue; }
                    if (CheckEvenBeforeScenario(i.Value.id, eventType))
                    {
                        GameObject questAdvObject = Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
                        RectTransform questAdvRect = questAdvObject.GetComponent<RectTransform>();
                        questAdvRect.SetParent(controller.EventChildScrollContent.transform);
                        questAdvRect.localPosition = Vector3.zero;
                        questAdvRect.localScale = Vector3.one;
                        questAdvRect.sizeDelta = Vector3.zero;
                        questAdvRect.SetSiblingIndex(0);
                        LobbyEventAdvController questAdvController = questAdvObject.GetComponent<LobbyEventAdvController>();
                        questAdvController.Init_2(GetEventBeforeScenarioID(i.Value.id, eventType), GetEventBeforeScenarioName(i.Value.id, eventType), i.Value.event_id, eventType,controller);
                    }
                    GameObject obj = Instantiate(controller.EventMultiQuestListObject);
                    RectTransform rect = obj.GetComponent<RectTransform>();
                    rect.SetParent(controller.EventChildScrollContent.transform);
                    rect.localPosition = Vector3.zero;
                    rect.localScale = Vector3.one;
                    LobbyEventMultiQuestListObjectController thisController = obj.GetComponent<LobbyEventMultiQuestListObjectController>();
                    thisController.Priority = i.Value.priority - 1;
                    thisController.Init_2(i.Value.id, eventID, controller,eventType);
                    rect.SetSiblingIndex(0);
                    GameObject isNew = CheckQuestStatus(thisController, i);
                    if (!CheckRequiredLevel(i.Value.required_lv))
                    {
                        thisController.thisBtn.interactable = false;
                        if (i.Value.unlock_quest_id != 0){ thisController.CoverText.text = "必要MR:" + i.Value.required_lv.ToString() + "\n"
                                + CacheManager.EventMultiQuestMasterData[eventID.ToString()][i.Value.unlock_quest_id.ToString()].name + "をクリア"; }
                        else { thisController.CoverText.text = "必要MR:" + i.Value.required_lv.ToString(); }
                        thisController.Cover.SetActive(true);
                    }
                    else
                    {
                        // Unlike the Challenge list, the badge and after-scenario row are added
                        // only for rows the player's rank already unlocks.
                        if (isNew != null) { isNew.SetActive(true); }
                        if (CheckEvenAfterScenario(i.Value.id, eventType))
                        {
                            GameObject questAdvObject = Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
                            RectTransform questAdvRect = questAdvObject.GetComponent<RectTransform>();
                            questAdvRect.SetParent(controller.EventChildScrollContent.transform);
                            questAdvRect.localPosition = Vector3.zero;
                            questAdvRect.localScale = Vector3.one;
                            questAdvRect.sizeDelta = Vector3.zero;
                            questAdvRect.SetSiblingIndex(0);
                            LobbyEventAdvController questAdvController = questAdvObject.GetComponent<LobbyEventAdvController>();
                            questAdvController.Init_2(GetEventAfterScenarioID(i.Value.id, eventType), GetEventAfterScenarioName(i.Value.id, eventType), i.Value.event_id, eventType,controller);
                        }
                    }
                }
                break;
        }
        // FitContentPos runs one frame later, after this frame's Destroy calls have removed the
        // old rows.
        if (isFitPos){
            StartCoroutine(FitContentPos(controller));
            }
        Singleton<LobbyButtonManager>.Instance.isDown = false;
    }
    /// <summary>
    /// Waits one frame, then sets the child content's anchored y to the float saved in PlayerPrefs
    /// under the user id followed by EventPosY, keeping x. PlayerPrefs.GetFloat returns 0 when the
    /// key is absent, which puts the content at y 0.
    /// </summary>
    IEnumerator FitContentPos(LobbySelectQuestController controller)
    {
        yield return 0;
        controller.EventChildScrollContent
            .GetComponent<RectTransform>()
            .anchoredPosition = new Vector2(
            controller.EventChildScrollContent.GetComponent<RectTransform>().anchoredPosition.x,
            PlayerPrefs.GetFloat(Singleton<UserDataController>.Instance.Id.ToString()+"EventPosY")
        );

    }
    /// <summary>
    /// Comparison for List.Sort: higher priority first, ties broken by smaller event_id first.
    /// Example: priorities 5 and 2 give 2 - 5 = -3, so the priority 5 entry sorts before the
    /// priority 2 entry.
    /// </summary>
    int PrioritySort(KeyValuePair<string, EventMultiQuestDataModel> key1, KeyValuePair<string, EventMultiQuestDataModel> key2)
    {
        if (key1.Value.priority == key2.Value.priority)
        {
            if(key1.Value.event_id == key2.Value.event_id)
            {
                return 0;
            }
            return key1.Value.event_id - key2.Value.event_id;
        }
        return key2.Value.priority - key1.Value.priority;
    }
    /// <summary>
    /// A quest is listed when it has no unlock quest, when the player already has a record for it,
    /// or when the unlock quest's record has status 1 or higher; otherwise it is left out of the
    /// list.
    /// </summary>
    bool CheckQuestActive(EventMultiQuestDataModel data)
    {
        if (data.unlock_quest_id == 0) { return true; }
        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.id.ToString())) { return true; }
        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.unlock_quest_id.ToString())
            && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[data.unlock_quest_id.ToString()].status >= 1) { return true; }
        return false;
    }
    /// <summary>
    /// Picks the badge for a quest row: no player record gives NewQuestObj, status 1 gives
    /// ClearQuestObj, status 2 gives CompleteMissionObj, and status 0 or any other value gives
    /// null, meaning no badge.
    /// </summary>
    GameObject CheckQuestStatus(LobbyEventMultiQuestListObjectController com, KeyValuePair<string, EventMultiQuestDataModel> i)
    {
        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(i.Value.id.ToString()))
        {
            switch (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[i.Value.id.ToString()].status)
            {
                case 0:
                    return null;
                case 1:
                    return com.ClearQuestObj;
                case 2:
                    return com.CompleteMissionObj;
            }
            return null;
        }
        else
        {
            return com.NewQuestObj;
        }
    }
    /// <summary>
    /// True when the required level is at most the player's MultiRankId: required 10 passes with
    /// rank 10 and fails with rank 9.
    /// </summary>
    bool CheckRequiredLevel(int lv)
    {
        if (lv > Singleton<UserDataController>.Instance.MultiRankId)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    /// <summary>
    /// A bound of 0 counts as absent. With min 5 and max 10, ranks 5 through 10 pass while 4 and 11
    /// fail; with min 0 and max 10 any rank up to 10 passes; with both 0 every rank passes.
    /// </summary>
    bool CheckRaidRequiredLevel(int minLv,int maxLv)
    {
        if (minLv == 0 && maxLv == 0) { return true; }
        if(minLv == 0)
        {
            if(maxLv < Singleton<UserDataController>.Instance.MultiRankId) { return false; }
            return true;
        }
        else if(maxLv == 0)
        {
            if (minLv > Singleton<UserDataController>.Instance.MultiRankId) { return false; }
            return true;
        }
        else if(minLv > Singleton<UserDataController>.Instance.MultiRankId || maxLv < Singleton<UserDataController>.Instance.MultiRankId)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Ascending priority; equal priorities compare as 0, and since List.Sort is not stable such
    /// entries may come out in any order.
    /// </summary>
    int priorityRaidSort(KeyValuePair<string, RaidQuestDataModel> key1, KeyValuePair<string, RaidQuestDataModel> key2)
    {
        if (key1.Value.priority == key2.Value.priority){return 0;}
        return key1.Value.priority - key2.Value.priority;
    }

    /// <summary>
    /// Scans the quest's EventAdventureMasterData entries for a before-scenario (bef_aft 0) whose
    /// raid_flag matches the type: 1 for Raid, 0 for every other type including SmallRaid. This key
    /// check is what the Get...BeforeScenario methods rely on, since they index the table without
    /// checking.
    /// </summary>
    public bool CheckEvenBeforeScenario(int event_quest_id,GameDataManager.EventType eventType)
    {
        if (CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
        {
            foreach (KeyValuePair<string, EventAdventureDataModel> data in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
            {
                switch (eventType)
                {
                    case GameDataManager.EventType.Raid:
                        if (data.Value.raid_flag == 1 && data.Value.bef_aft == 0)
                        {
                            return true;
                        }
                        break;
                    default:
                        if (data.Value.raid_flag == 0 && data.Value.bef_aft == 0)
                        {
                            return true;
                        }
                        break;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Same scan for bef_aft 1, but only once the player's record for the quest has status 1 or
    /// higher; a quest with no record gets no after-scenario.
    /// </summary>
    public bool CheckEvenAfterScenario(int event_quest_id,GameDataManager.EventType eventType)
    {
        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(event_quest_id.ToString())
            && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[event_quest_id.ToString()].status >= 1)
        {
            if (CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
            {
                foreach (KeyValuePair<string, EventAdventureDataModel> data in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
                {
                    switch (eventType)
                    {
                        case GameDataManager.EventType.Raid:
                            if (data.Value.raid_flag == 1 && data.Value.bef_aft == 1)
                            {
                                return true;
                            }
                            break;
                        default:
                            if (data.Value.raid_flag == 0 && data.Value.bef_aft == 1)
                            {
                                return true;
                            }
                            break;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the id of the first matching entry in enumeration order, or 0 when none matches; the
    /// table is indexed without a key check, so every call in this class sits inside a true
    /// CheckEvenBeforeScenario branch.
    /// </summary>
    public int GetEventBeforeScenarioID(int event_quest_id,GameDataManager.EventType eventType)
    {
        foreach (KeyValuePair<string, EventAdventureDataModel> data in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
        {
            switch (eventType)
            {

                case GameDataManager.EventType.Raid:
                    if (data.Value.raid_flag == 1 && data.Value.bef_aft == 0)
                    {
                        return data.Value.id;
                    }
                    break;
                default:
                    if (data.Value.raid_flag == 0 && data.Value.bef_aft == 0)
                    {
                        return data.Value.id;
                    }
                    break;
            }
        }

        return 0;
    }

    /// <summary>
    /// Mirror of GetEventBeforeScenarioID for bef_aft 1; every call here sits inside a true
    /// CheckEvenAfterScenario branch.
    /// </summary>
    public int GetEventAfterScenarioID(int event_quest_id,GameDataManager.EventType eventType)
    {
        foreach (KeyValuePair<string, EventAdventureDataModel> data in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
        {
            switch (eventType)
            {
                case GameDataManager.EventType.Raid:
                    if (data.Value.raid_flag == 1 && data.Value.bef_aft == 1)
                    {
                        return data.Value.id;
                    }
                    break;
                default:
                    if (data.Value.raid_flag == 0 && data.Value.bef_aft == 1)
                    {
                        return data.Value.id;
                    }
                    break;
            }
        }
        return 0;
    }

    /// <summary>
    /// Same search as GetEventBeforeScenarioID but returns the name, or an empty string when
    /// nothing matches; both walk the entries in the same order, so the id and name shown together
    /// come from one entry.
    /// </summary>
    public string GetEventBeforeScenarioName(int event_quest_id, GameDataManager.EventType eventType)
    {
        foreach (KeyValuePair<string, EventAdventureDataModel> data in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
        {
            switch (eventType)
            {

                case GameDataManager.EventType.Raid:
                    if (data.Value.raid_flag == 1 && data.Value.bef_aft == 0)
                    {
                        return data.Value.name;
                    }
                    break;
                default:
                    if (data.Value.raid_flag == 0 && data.Value.bef_aft == 0)
                    {
                        return data.Value.name;
                    }
                    break;
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// After-scenario counterpart of GetEventBeforeScenarioName, matching bef_aft 1 and returning
    /// an empty string when nothing matches.
    /// </summary>
    public string GetEventAfterScenarioName(int event_quest_id, GameDataManager.EventType eventType)
    {
        foreach (KeyValuePair<string, EventAdventureDataModel> data in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
        {
            switch (eventType)
            {
                case GameDataManager.EventType.Raid:
                    if (data.Value.raid_flag == 1 && data.Value.bef_aft == 1)
                    {
                        return data.Value.name;
                    }
                    break;
                default:
                    if (data.Value.raid_flag == 0 && data.Value.bef_aft == 1)
                    {
                        return data.Value.name;
                    }
                    break;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// True only for a collect event with treasurebattle_flag set, an event type other than Raid or
    /// Normal, and a held count of use_event_item_id of at least treasure_battle_item_once.
    /// Example: with a cost of 10, holding 9 gives false and holding 10 gives true.
    /// </summary>
    bool CheckTreasureBattleBalloon(int eventID, GameDataManager.EventType eventType)
    {
        if(!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(eventID)
            || Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasurebattle_flag == 0)
        {
            return false;
        }
        else
        {
            switch (eventType)
            {
                case GameDataManager.EventType.Raid:
                case GameDataManager.EventType.Normal:
                    return false;
                default:
                    if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(eventID)
                        && Singleton<GameDataManager>.Instance.userEventItemData.Data[eventID].ContainsKey(Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id)
                        && Singleton<GameDataManager>.Instance.userEventItemData.Data[eventID][Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id].num 
                        >= Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.treasure_battle_item_once)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
            }
        }
    }

    /// <summary>
    /// Decides whether any reward tier of the event is ready to claim, with rules per event type.
    /// It runs every frame from SetEventBanner's update subscription, and for SmallRaid it receives
    /// the raid id instead of the event id; Normal and unlisted types always return false.
    /// </summary>
    bool CheckRewardBalloon(int eventID, GameDataManager.EventType eventType)
    {
        switch (eventType)
        {
            case GameDataManager.EventType.SmallRaid:
            case GameDataManager.EventType.Raid:

                // Raid tiers: a tier with a reward record is ready while its status is below 1; a
                // tier without one is ready when the player's raid event point reaches the tier's
                // points, for example 1200 points against a 1000 tier.
                foreach(KeyValuePair<string, RaidEventPointDataModel> data in CacheManager.RaidEventPointMasterData[eventID.ToString()])
                {
                    //交換済みかどうか
                    if (Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data.ContainsKey(data.Value.id))
                    {
                        if (Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data[data.Value.id].status < 1)
                        {
                            return true;
                        }
                    }
                    else if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(eventID.ToString()))
                    {
                        if (Singleton<GameDataManager>.Instance.userRaidEventData.Data[eventID.ToString()].point >= data.Value.points)
                        {
                            return true;
                        }
                    }
                }
                return false;
            case GameDataManager.EventType.Normal:
                return false;
            // Exchange tiers with a record are ready when exchange_limit is 0, or when fewer than
            // the limit have been exchanged and the held request item count covers points; tiers
            // without a record need only the item count. Example: with a limit of 3 and a count of
            // 3, the tier is not ready even with enough items.
            case GameDataManager.EventType.CollectionChange:
            case GameDataManager.EventType.GlobalCollectionChange:
                foreach (KeyValuePair<string, EventPointDataModel> data in CacheManager.EventPointMasterData[eventID.ToString()])
                {
                    //交換済みかどうか
                    if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(data.Value.id))
                    {
                        if (data.Value.exchange_limit != 0)
                        {
                            if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[data.Value.id].count < data.Value.exchange_limit &&
                            Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(data.Value.event_id) &&
                            Singleton<GameDataManager>.Instance.userEventItemData.Data[data.Value.event_id].ContainsKey(data.Value.request_item_id) &&
                            Singleton<GameDataManager>.Instance.userEventItemData.Data[data.Value.event_id][data.Value.request_item_id].num >= data.Value.points)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(data.Value.event_id) &&
                            Singleton<GameDataManager>.Instance.userEventItemData.Data[data.Value.event_id].ContainsKey(data.Value.request_item_id) &&
                            Singleton<GameDataManager>.Instance.userEventItemData.Data[data.Value.event_id][data.Value.request_item_id].num >= data.Value.points)
                    {
                        return true;
                    }
                }
                return false;
            // Achievement tiers with a record are ready while their count is below 1. The first
            // tier without a record settles the result: true when the held request item reaches
            // its points, false otherwise, so tiers after it are not examined.
            case GameDataManager.EventType.CollectionAchievement:
            case GameDataManager.EventType.GlobalCollectionAchievement:
                foreach (KeyValuePair<string, EventPointDataModel> data in CacheManager.EventPointMasterData[eventID.ToString()])
                {
                    //交換済みかどうか
                    if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(data.Value.id))
                    {
                        if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[data.Value.id].count < 1)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(data.Value.event_id))
                        {
                            if (Singleton<GameDataManager>.Instance.userEventItemData.Data[data.Value.event_id].ContainsKey(data.Value.request_item_id))
                            {
                                if (Singleton<GameDataManager>.Instance.userEventItemData.Data[data.Value.event_id][data.Value.request_item_id].num >= data.Value.points)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        return false;
                    }
                }
                return false;

            // Challenge tiers compare the share of cleared quests, as a percentage, with points.
            // Example: 3 cleared out of 8 quests gives 37.5, which readies a tier of 30 without a
            // record but not one of 40; a tier with a record is ready while its count is below 1.
            case GameDataManager.EventType.Challenge:
                int backup = 0;
                foreach (KeyValuePair<string, EventMultiQuestDataModel> data_ in CacheManager.EventMultiQuestMasterData[eventID.ToString()])
                {
                    if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data_.Value.id.ToString())
                    && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[data_.Value.id.ToString()].status >= 1)
                    {
                        backup++;
                    }
                }
                foreach (KeyValuePair<string, EventPointDataModel> data in CacheManager.EventPointMasterData[eventID.ToString()])
                {
                    //交換済みかどうか
                    if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(data.Value.id))
                    {
                        if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[data.Value.id].count < 1)
                        {
                            return true;
                        }
                    }
                    else if ((float)backup / (float)CacheManager.EventMultiQuestMasterData[eventID.ToString()].Count * 100f >= data.Value.points)
                    {
                        return true;
                    }
                }
                return false;
            default:
                return false;
        }
    }

    /// <summary>
    /// Integer division of the held treasure-battle item count by the per-battle cost: 25 items at
    /// 10 each gives 2. Returns 0 when the player has no item data for the event or none of that
    /// item; the collectEventData lookup relies on CheckTreasureBattleBalloon having already
    /// returned true.
    /// </summary>
    long GetRewardBalloonNum(int eventID)
    {
        if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(eventID))
        {
            if (Singleton<GameDataManager>.Instance.userEventItemData.Data[eventID].ContainsKey(Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id))
            {
                return Singleton<GameDataManager>.Instance.userEventItemData.Data[eventID][Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id].num / Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.treasure_battle_item_once;
            }
            else
            {
                return 0L;
            }
        }
        else { return 0L; }

    }

    /// <summary>
    /// Banner on the lobby top: a tap opens the quest select screen of the event.
    /// </summary>
    public void Init(int eventID, GameDataManager.EventType eventType, LobbyTopControllerV2 controller)
    {
        // The action runs only after the banner's time check passes; it builds the V2 select quest
        // scene object and starts it on this event with false as its last argument.
        SetEventBanner(eventID, eventType, () =>
        {
            GameObject obj = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.SelectQuestV2);
            obj.GetComponent<LobbySelectQuestControllerV2>().Init(eventID, eventType, false);
        });
    }

    /// <summary>
    /// Banner in the quest select screen: a tap lists the quests of the event there.
    /// </summary>
    public void Init_2(int eventID, GameDataManager.EventType eventType, LobbySelectQuestController controller)
    {
        // Here the action rebuilds the list of the given select quest controller in place, leaving
        // isFitPos false.
        SetEventBanner(eventID, eventType, () => MakeEventMultiQuestList(controller, eventID, eventType));
    }

    /// <summary>
    /// Shared setup for both entry points: loads art, hands the time display to EventTimeManager,
    /// shows the buttons allowed for the type, starts a per-frame balloon refresh and binds every
    /// button. open is called only from the banner tap, after the event time check.
    /// </summary>
    void SetEventBanner(int eventID, GameDataManager.EventType eventType, UnityAction open)
    {
        // Only Raid counts as a raid here; SmallRaid uses the be paths and EventMasterData like
        // the other types.
        bool isRaid = eventType == GameDataManager.EventType.Raid;
        string path = (isRaid ? "/Image/Banner/br" : "/Image/Banner/be") + eventID.Complete(4);
        // Each banner gets its own copy of the material, so later changes to it stay on this
        // instance.
        BannerImage.material = new Material(BannerImage.material);
        LogoImage.material = new Material(LogoImage.material);
        BannerImage.GetComponent<UIAssetLoadController>().Load(path + "_mini_tex", false, true);
        LogoImage.GetComponent<UIAssetLoadController>().Load(path + (isRaid ? "_logo_tex" : "_logo2_tex"), false, true);
        // This object, the limit cover, the banner button and the end-of-exchange cover are passed
        // with the text fields so EventTimeManager can reflect the event's schedule on them.
        EventTimeManager.SetTimeEventList(eventID, eventType, gameObject, RemainTimeText, DateText, LimitCover, thisBtn, EndExChangeCover);

        // The reward points of a small raid are kept under its raid id
        int pointID = eventType == GameDataManager.EventType.SmallRaid ? CacheManager.EventMasterData[eventID.ToString()].raid_id : eventID;
        // isCollect guards every collectEventData lookup in the visibility checks, so the ranking
        // and treasure-battle buttons stay hidden for events without collect data.
        bool isCollect = Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(eventID);
        bool isExchange = eventType == GameDataManager.EventType.CollectionChange;
        // Raids read event_mission_flag from RaidEventMasterData and other types from
        // EventMasterData; any non-zero flag shows the button.
        MissionReceiveClick.gameObject.SetActive((isRaid ? CacheManager.RaidEventMasterData[eventID.ToString()].event_mission_flag : CacheManager.EventMasterData[eventID.ToString()].event_mission_flag) != 0);
        RankingClick.gameObject.SetActive(!isRaid && isCollect && Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].ranking_flag >= 1);
        TreasureBattleBtn.gameObject.SetActive(!isRaid && isCollect && Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasurebattle_flag != 0);
        ClearringHouseBtn.SetActive(isExchange);
        // At most one of the exchange and reward buttons is visible: CollectionChange shows
        // exchange, Normal shows neither, and every other type shows reward.
        RewardReceiveBtn.SetActive(!isExchange && eventType != GameDataManager.EventType.Normal);

        // UniRx update stream: the balloons are recomputed every frame, and AddTo(this) ends the
        // subscription when this object is destroyed.
        this.UpdateAsObservable().Subscribe(_ =>
        {
            // Reward readiness uses pointID, so a SmallRaid reads its raid's tiers; the one result
            // drives whichever balloon belongs to the visible button.
            bool reward = CheckRewardBalloon(pointID, eventType);
            RewardReceiveBalloon.SetActive(reward && !isExchange);
            ClearringHouseBalloon.SetActive(reward && isExchange);
            // The mission category is 1 for raids and 0 otherwise, the same value passed to the
            // mission popup.
            int missionNum = Singleton<GameDataManager>.Instance.missionData.GetEventMissionBalloonNum(isRaid ? 1 : 0, eventID);
            MissionReceiveBalloon.SetActive(missionNum > 0);
            MissionReceiveBalloonNumText.text = missionNum.ToString();
            bool treasure = CheckTreasureBattleBalloon(eventID, eventType);
            TreasureBattleBalloon.SetActive(treasure);
            // The count text is only recomputed while the balloon shows, which is also when
            // GetRewardBalloonNum's collect data lookup is known to succeed.
            if (treasure) TreasureBattleBalloonText.text = GetRewardBalloonNum(eventID).ToString();
        }).AddTo(this);

        // The banner tap opens the event only while EventTimeManager reports it open, and for
        // raids only while the raid time check also passes; otherwise the event-end popup is
        // shown.
        Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, thisClick, () =>
        {
            if (EventTimeManager.CheckEventTime(eventID, eventType) && (!isRaid || EventTimeManager.CheckRaidEventTime(eventID, eventType)))
            {
                open();
            }
            else
            {
                Singleton<LobbyManager>.Instance.MakeEventEndPopup();
            }
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
        Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, HowToPlayClick, () =>
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            // The how-to-play page URL comes from raidEventData for raids and from
            // collectEventData otherwise, so non-raid events need a collectEventData entry here.
            CreateWebView(isRaid ? Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].url : Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].url);
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
        // One handler serves both the reward and exchange buttons and picks the popup by type;
        // Raid and SmallRaid open the point popup with pointID, the other types pass the event id.
        UnityAction reward = () =>
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            switch (eventType)
            {
                case GameDataManager.EventType.Raid:
                case GameDataManager.EventType.SmallRaid:
                    OpenPopup(Singleton<LobbyObject>.Instance.RaidEventPointPopup).GetComponent<SubjugationPointController>().Init(pointID);
                    break;
                case GameDataManager.EventType.CollectionChange:
                    OpenPopup(Singleton<LobbyObject>.Instance.EventQuestExchangePopup).GetComponent<EventQuestExchangeController>().Init(eventID);
                    break;
                case GameDataManager.EventType.Challenge:
                    OpenPopup(Singleton<LobbyObject>.Instance.EventQuestChallengePopup).GetComponent<EventQuestChallengeController>().Init(eventID);
                    break;
                default:
                    OpenPopup(Singleton<LobbyObject>.Instance.EventQuestRewardPopup).GetComponent<EventQuestRewardController>().Init(eventID);
                    break;
            }
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        };
        Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, RewardReceiveClick, reward);
        Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, ClearringHouseClick, reward);
        Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, MissionReceiveClick, () =>
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            // The mission popup gets the same raid category, 1 or 0, that the balloon count uses.
            OpenPopup(Singleton<LobbyObject>.Instance.EventMission).GetComponent<EventMissionUIController>().Init(isRaid ? 1 : 0, eventID);
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
        Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, RankingClick, () =>
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            var data = Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID];
            // The ranking popup receives the event id with the collect data's ranking_flag and
            // multi_flag.
            OpenPopup(Singleton<LobbyObject>.Instance.EventRankingPopup).GetComponent<RankingListController>().Init(new RankingListController.Data(eventID, data.ranking_flag, data.multi_flag));
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
        Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, TreasureBattleClick, () =>
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            OpenPopup(Singleton<LobbyObject>.Instance.TreasureBattlePopup).GetComponent<TreasureBattlePopupController>().Init(eventID, eventType);
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
    }

    /// <summary>
    /// Instantiates a popup under the GameUIManager canvas and lets InitRectTransform fit it with
    /// unit scale; callers take their controller from the returned object.
    /// </summary>
    GameObject OpenPopup(GameObject prefab)
    {
        GameObject obj = Instantiate(prefab);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        return obj;
    }

    /// <summary>
    /// WebView
    /// </summary>
    /// <param name="url"></param>
    public void CreateWebView(string url)
    {
        // Started by name, so the string must keep matching CreateWebViewCoroutine's method name;
        // a mismatch only shows up at run time.
        StartCoroutine("CreateWebViewCoroutine",url);
    }
    /// <summary>
    /// Web popup state shared by CreateWebViewCoroutine, InitPopup, ClosePopup and GetInfoHTML; a
    /// non-null InfoPopupObj marks a popup as open.
    /// </summary>
    GameObject webObj;
    GameObject InfoPopupObj;
    WebViewManager com;

    Button okButton;
    public IEnumerator CreateWebViewCoroutine(string url)
    {
        // A second tap while a popup is open does nothing, because only ClosePopup sets
        // InfoPopupObj back to null.
        if (InfoPopupObj != null)
        {
            yield break;
        }
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.Info);
        InfoPopupObj = Instantiate(InfoPopup);
        InfoPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(InfoPopupObj, Vector3.one);
        InfoPopupObj.transform.localPosition = Vector3.zero;
        // The popup prefab may carry a UserPolicyManager; it is removed from this copy, and the
        // null check lets prefabs without one pass.
        UserPolicyManager policyManager = InfoPopupObj.GetComponent<UserPolicyManager>();
        if (policyManager != null)
        {
            Destroy(policyManager);
        }
        // StartCoroutine runs InitPopup up to its first yield before returning, so okButton and
        // WebViewAreaRect are already set when the margins below read WebViewAreaRect.
        StartCoroutine(InitPopup(InfoPopupObj));
        webObj = Instantiate(WebObject);
        webObj.transform.position = Vector3.zero;
        com = webObj.GetComponent<WebViewManager>();
        // WebViewDestroyReflesh on the popup receives the web view manager and its object.
        WebViewDestroyReflesh dr = InfoPopupObj.AddComponent<WebViewDestroyReflesh>();
        dr.manager = webObj.GetComponent<WebViewManager>();
        dr.WebObj = webObj;
        bool isEnd = false;
        // Margins are computed now from the WebViewArea rect's size and local position through
        // GameUIManager, and GetInfoHTML loads the page after its own delay.
        StartCoroutine(GetInfoHTML(Singleton<NetworkManager>.Instance.GetWebviewUrl(url, true), Singleton<GameUIManager>.Instance.GetHeightSize(true, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y),
            Singleton<GameUIManager>.Instance.GetHeightSize(false, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y),
            Singleton<GameUIManager>.Instance.GetWidthSize(true, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x),
            Singleton<GameUIManager>.Instance.GetWidthSize(false, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x),
            ()=> { isEnd = true; }
            ));
        // Keeps this coroutine alive frame by frame until GetInfoHTML signals completion.
        while (!isEnd)
        {
            yield return 0;
        }

    }
    /// <summary>
    /// Set by InitPopup from the popup child named WebViewArea.
    /// </summary>
    RectTransform WebViewAreaRect;
    /// <summary>
    /// Finds the close button and web view area by child name, inactive children included; the
    /// popup prefab needs both names, or okButton and WebViewAreaRect stay unset.
    /// </summary>
    IEnumerator InitPopup(GameObject obj)
    {
        Transform[] children = obj.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in children)
        {
            if (child.name == "CloseBtn")
            {
                okButton = child.GetComponent<Button>();
            }
            else if (child.name == "WebViewArea")
            {
                WebViewAreaRect = child.GetComponent<RectTransform>();
            }
        }
        // The back button is disabled for one second after the popup appears, then re-enabled; the
        // close handlers are attached only after that wait.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        yield return new WaitForSeconds(1f);
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        // First() makes the close button react to one click, and AddTo(InfoPopupObj) drops the
        // subscription with the popup; the click removes the back-button event registered below
        // before closing.
        okButton.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                ClosePopup();
            })
            .AddTo(InfoPopupObj);
        // Registers ClosePopup as the back-button action while this popup is open.
        Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup,null);
    }

    /// <summary>
    /// Returns early unless the popup, web object and manager are all present, so a repeated close
    /// does nothing. Reflesh runs on the manager before the web object is destroyed, and each field
    /// is nulled so CreateWebViewCoroutine accepts a new popup.
    /// </summary>
    void ClosePopup()
    {
        if (InfoPopupObj == null || com == null || webObj == null) { return; }
        com.Reflesh();
        com = null;
        Destroy(webObj);
        webObj = null;
        Destroy(InfoPopupObj);
        InfoPopupObj = null;
    }

    /// <summary>
    /// Waits 0.3 seconds, passes the URL and the top, bottom, left and right margins to WebSet on
    /// the current manager, waits one more frame, then signals completion through endAction.
    /// </summary>
    public IEnumerator GetInfoHTML(string url, int top, int bot, int left, int right,System.Action endAction)
    {
        yield return new WaitForSeconds(0.3f);
        com.WebSet(url, top, bot, left, right);
        yield return 0;
        endAction();
    }
}
