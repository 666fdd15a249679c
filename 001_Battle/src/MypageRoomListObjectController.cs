/*
 * Builds one row of a room list from a Photon room's custom properties and makes that row a button
 * that joins the room. Init reads the roomInfo field, so the caller sets that field first. Init
 * loads the leader and job icons and fills the name texts. It then branches on the room's quest
 * type, and for event quests on the event type, to fill either the multi quest panel or the event
 * panel from CacheManager master data. Each of the three drop slots gets an icon and, for some
 * item kinds, a tap handler that opens a detail popup. Last, the row's button is registered so
 * that a tap runs unit selection and then passes quest id, type, event type, unit id and password
 * to the search room controller to connect.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using System;

/// <summary>
/// One row in the room list. It holds scene references for both panel layouts; Init turns on the
/// panel that matches the room and fills it.
/// </summary>
public class MypageRoomListObjectController : MonoBehaviour
{    
    /// <summary>
    /// Room shown by this row. Init reads its customProperties, and the tap callback reads its
    /// name, so it must be assigned before Init runs.
    /// </summary>
    public RoomInfo roomInfo;
    /// <summary>
    /// Job slots, filled in order from the room's job list. Init fills at most four of them and
    /// leaves slots past the listed jobs untouched.
    /// </summary>
    public GameObject[] OnIcon = new GameObject[4];
    public Text userNameText;
    public Text roomNameText;
    /// <summary>
    /// Shows the room leader's unit, loaded from the leader's unit id and skin id.
    /// </summary>
    public RawImage UnitIcon;
    /// <summary>
    /// Shows the job of the leader unit, looked up in the unit master data.
    /// </summary>
    public RawImage JobIcon;
    /// <summary>
    /// Passed to MypageMultiButtonManager.SetButton at the end of Init; the tap handler is
    /// registered there, not on this Button directly.
    /// </summary>
    public Button thisBtn;
    /// <summary>
    /// The multi quest branch turns this on and EventQuestObj off; the event branches do the
    /// opposite.
    /// </summary>
    public GameObject MultiQuestObj;
    public GameObject EventQuestObj;
    public Text multiQuestNameText;
    public Text multiWaveText;
    public RawImage[] multiBossIcon = new RawImage[2];      //ボス 0:大 1:小
    public RawImage[] multiDropIcon = new RawImage[3];      //落とすドロップ 0:大　1:中　2:小
    public Text multiRecommendText;
    public Text multiStaminaText;
    public Text multiNeedMRText;
    /// <summary>
    /// One check mark per mission index: index j is turned on when the user's mission list holds 1
    /// at position j.
    /// </summary>
    public GameObject[] multiMissionCheckIcon = new GameObject[3];
    public GameObject multiClearIcon;
    public GameObject multiCompleteIcon;
    public Text eventQuestNameText;
    public Text eventWaveText;
    public RawImage[] eventBossIcon = new RawImage[2];      //ボス 0:大 1:小
    public RawImage[] eventDropIcon = new RawImage[3];      //落とすドロップ 0:大　1:中　2:小
    public Text eventRecommendText;
    public Text eventStaminaText;
    public Text eventNeedMRText;
    public GameObject[] eventMissionCheckIcon = new GameObject[3];
    public GameObject eventClearIcon;
    public GameObject eventCompleteIcon;
    public GameObject EventMission;
    public GameObject EventRaid;
    /// <summary>
    /// In the Raid branch, filled with the fraction of the current gauge that is left, from 0 to 1.
    /// </summary>
    public Slider HpValue;
    /// <summary>
    /// In the Raid branch, the count of full gauges left beyond the one on the slider, with
    /// thousands separators.
    /// </summary>
    public Text GCCount;
    /// <summary>
    /// Event rows show either this icon or RaidIcon: the default event branch turns this on, while
    /// Raid and SmallRaid turn RaidIcon on instead.
    /// </summary>
    public GameObject EventIcon;
    public GameObject RaidIcon;
    /// <summary>
    /// Turned on for event rows whose room fever time is above zero; multi rows use MultiFeverIcon
    /// for the same test.
    /// </summary>
    public GameObject FeverIcon;
    public GameObject MultiFeverIcon;
    public GameObject DimensionIcon;
    /// <summary>
    /// Prefab instantiated once for each gimmick entry of the quest and parented under a slot of
    /// MultiGimmickObj or EventGimmickObj.
    /// </summary>
    public GameObject GimmickIconPre;
    /// <summary>
    /// Parent slots for gimmick icons. Entry number n goes under element n, so the array needs at
    /// least as many elements as the quest has gimmick entries.
    /// </summary>
    public GameObject[] MultiGimmickObj;
    /// <summary>
    /// Shows the required light level, or "-" when that level is below 1.
    /// </summary>
    public Text MultiLightLvText;
    public GameObject[] EventGimmickObj;
    public Text EventLightLvText;
    //ドロップアイコンにつく、もっと出る演出
    public GameObject[] DropRareIcon = new GameObject[3];
    public GameObject[] GuildRaidGimmickObj;
    public Text GuildRaidLightLvText;
    public Text GuildRaidQuestNameText;
    public Text GuildRaidWaveText;
    public RawImage[] GuildRaidBossIcon = new RawImage[2];
    public Text GuildRaidRecommendText;
    public Text GuildRaidStaminaText;
    public Text GuildRaidNeedMRText;
    public GameObject[] GuildRaidMissionCheckIcon = new GameObject[3];
    public GameObject GuildRaidClearIcon;
    public GameObject GuildRaidCompleteIcon;
    /// <summary>
    /// Shows the quest's multi_exp value for multi rows; EventMRText does the same for event rows.
    /// </summary>
    public Text MultiMRText;
    public Text EventMRText;
    public Button DimensionRewardBtn;
    public GameObject DimensionRewardPopup;
    public GameObject DropItemBase;

    /// <summary>
    /// Fills the whole row in one pass when called. ctrlSearchRoom is captured by the tap callback
    /// and used only when the row is tapped. Several room properties are read with a direct (int)
    /// cast, which unboxes the value and throws InvalidCastException unless the property holds a
    /// boxed int.
    /// </summary>
    public void Init(MypageSearchRoomController ctrlSearchRoom, string pass)
    {
        // Maps ROOM_PROPATY values to property keys and reads typed values, such as leader unit,
        // fever time and event type, out of the room's Hashtable.
        LobbyString lobbyStr = new LobbyString();
        //ジョブアイコンセット
        string[] roomJobIds = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOBS)].ToString().Split(',');
        // Same Hashtable reference as roomInfo.customProperties. It is used for the leader lookups
        // and later for the password when connecting.
        ExitGames.Client.Photon.Hashtable hash = roomInfo.customProperties;

        int leader_unit_id = lobbyStr.GetRoomLeaderUnit(hash);
        int leader_unit_skin_id = lobbyStr.GetRoomLeaderUnitSkinID(hash);
        // Leader unit id and skin id together choose the icon, so a skinned leader gets its skin's
        // icon path.
        UnitAssetPath path = new UnitAssetPath(leader_unit_id, leader_unit_skin_id);

        UnitIcon.GetComponent<UIAssetLoadController>().Load(GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(path), false, true);

        // The job id goes through Complete(4) before it is put into the path, and the same is done
        // for each room job icon below.
        JobIcon.GetComponent<UIAssetLoadController>().Load("/Image/icon/job_mini/jo" + CacheManager.UnitMasterData[leader_unit_id.ToString()].job_id.Complete(4) + "_mini_tex", false, true);

        //対応ジョブをオンに
        int i = 0;
        // Trace: the string "5,,12," splits into "5", "", "12", "". The empty pieces are skipped,
        // so OnIcon[0] shows job 5 and OnIcon[1] shows job 12, and i ends at 2.
        foreach (string roomJobId in roomJobIds)
        {
            // Skipping before the bound check means empty pieces do not use up any of the four
            // slots.
            if (roomJobId == string.Empty) continue;
            // Caps the count at four to match the size of OnIcon; any further jobs are ignored.
            if (i >= 4) break;
            OnIcon[i].SetActive(true);
            // Convert.ToInt32 throws FormatException if a non-empty piece is not a number.
            OnIcon[i].GetComponent<UIAssetLoadController>().Load("/Image/icon/job_mini/jo" + Convert.ToInt32(roomJobId).Complete(4) + "_mini_tex", false, true);
            i++;
        }
        userNameText.text = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME)].ToString();
        roomNameText.text = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.ROOM_NAME)].ToString();
        // questId and difficultyId are kept as strings because the master data dictionaries are
        // keyed by strings. Their roles differ by branch: multi quests index
        // MultiQuestMasterData[difficultyId][questId], while event quests index
        // [questId][difficultyId].
        var questId = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
        var difficultyId = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();
		// Only MULTIQUEST and EVENTMULTIQUEST fill a panel. Any other quest type leaves both
		// panels as the scene set them, but the tap handler below is still registered.
		switch ((GameDataManager.QuestType)(int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)])
        {
            case GameDataManager.QuestType.MULTIQUEST:
                MultiQuestObj.SetActive(true);
                EventQuestObj.SetActive(false);
                // Any fever time above zero shows the multi fever mark; zero or less leaves it as
                // it is.
                if (lobbyStr.GetRoomFeverTime(roomInfo.customProperties) > 0)
                {
                    MultiFeverIcon.SetActive(true);
                }
                multiQuestNameText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].name;
                // The wave text is the number of wave entries stored for this questId, not a field
                // of the quest itself.
                multiWaveText.text = CacheManager.MultiQuestWaveMasterData[questId].Count.ToString();
                multiStaminaText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].stamina.ToString();
                MultiMRText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].multi_exp.ToString();
                //もし必要光Ｌｖが０なら−表記
                if (CacheManager.MultiQuestMasterData[difficultyId][questId].required_light < 1)
                {
                    MultiLightLvText.text = "-";
                }
                else
                {
                    MultiLightLvText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].required_light.ToString();
                }

                //ギミックを表示
                if(CacheManager.MultiQuestGimmickMasterData.ContainsKey(questId))
                {
                    var count = 0;
                    foreach(var data in CacheManager.MultiQuestGimmickMasterData[questId] )
                    {
                        GameObject obj = Instantiate(GimmickIconPre);
                        obj.transform.SetParent(MultiGimmickObj[count].transform);
                        // Runs after SetParent, so it acts on the icon once it sits under its
                        // slot, with a scale argument of Vector3.one.
                        GameUIManager.Instance.InitRectTransform(obj, Vector3.one);

                        GimmickIconController ctrlobj = obj.GetComponent<GimmickIconController>();
                        ctrlobj.GimmickLv = data.Value.gimmick_lv;
                        ctrlobj.GimmickId = data.Value.gimmick_id;
                        // Level and id are set before ActiveGimmickIcon and Init are called, so
                        // both calls see this entry's values.
                        ctrlobj.ActiveGimmickIcon();
                        ctrlobj.Init();
                        count++;
                    }
                }
                multiNeedMRText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].required_lv.ToString();
                // Slot 0 of three. The returned array is read as [0] item kind and [1] item id.
                // Multi quests pass questId as the quest id, 0 as the event id and EventType.None.
                int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, questId.ToInt32(), GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None);
                // The icon is loaded from the kind and id pair, so every slot gets an image
                // whether or not it is also made tappable.
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[0], dropArray1[0], dropArray1[1]);
                // Only kinds 3, 4 and 9 get a tap handler. Kind 3 opens the rune popup with the
                // item id, kind 4 opens the accessory popup with the item id, and kind 9 opens the
                // event item popup without an id.
                if (dropArray1[0] == 3 || dropArray1[0] == 4 || dropArray1[0] == 9)
                {
                    multiDropIcon[0].GetComponent<Button>().OnClickAsObservable()
                        .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_=>
                        {
                            switch (dropArray1[0])
                            {
                                case 3:
                                    RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                        dropArray1[1]);
                                    break;
                                case 4:
                                    AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                        dropArray1[1]);
                                    break;
                                case 9:
                                    GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                    break;
                            }
                        }).AddTo(this);
                }
                else {
                    // For every other kind the Button component is disabled, so tapping the icon
                    // does nothing.
                    multiDropIcon[0].GetComponent<Button>().enabled = false;
                }
                // Slot 1 repeats the slot 0 steps with index 1 for the lookup, the icon and the
                // handler.
                int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, questId.ToInt32(), GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[1], dropArray2[0], dropArray2[1]);
                if (dropArray2[0] == 3 || dropArray2[0] == 4 || dropArray2[0] == 9)
                {
                    multiDropIcon[1].GetComponent<Button>().OnClickAsObservable()
                        .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            switch (dropArray2[0])
                            {
                                case 3:
                                    RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                        dropArray2[1]);
                                    break;
                                case 4:
                                    AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                        dropArray2[1]);
                                    break;
                                case 9:
                                    GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                    break;
                            }
                        }).AddTo(this);
                }
                else {
                    multiDropIcon[1].GetComponent<Button>().enabled = false;
                }
                // Slot 2 repeats the same steps with index 2.
                int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, questId.ToInt32(), GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[2], dropArray3[0], dropArray3[1]);
                if (dropArray3[0] == 3 || dropArray3[0] == 4 || dropArray3[0] == 9)
                {
                    multiDropIcon[2].GetComponent<Button>().OnClickAsObservable()
                        .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                        {
                            switch (dropArray3[0])
                            {
                                case 3:
                                    RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                        dropArray3[1]);
                                    break;
                                case 4:
                                    AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                        dropArray3[1]);
                                    break;
                                case 9:
                                    GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                    break;
                            }
                        }).AddTo(this);
                }
                else {
                    multiDropIcon[2].GetComponent<Button>().enabled = false;
                }
                // Each slot's rare mark is checked on its own using the quest master id, so any
                // mix of the three marks can be on.
                if (QuestRecommendDropController.CheckRareDrop(0, CacheManager.MultiQuestMasterData[difficultyId][questId].id, GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None))
                {
                    DropRareIcon[0].SetActive(true);
                }
                if (QuestRecommendDropController.CheckRareDrop(1, CacheManager.MultiQuestMasterData[difficultyId][questId].id, GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None))
                {
                    DropRareIcon[1].SetActive(true);
                }
                if (QuestRecommendDropController.CheckRareDrop(2, CacheManager.MultiQuestMasterData[difficultyId][questId].id, GameDataManager.QuestType.MULTIQUEST, 0, GameDataManager.EventType.None))
                {
                    DropRareIcon[2].SetActive(true);
                }
				// Re-reads QUEST_ID from the raw property as a long. Multi quest missions are
				// keyed by QUEST_ID, while the event branches key their missions by DIFFICULTY_ID.
				long questIdLong = Convert.ToInt64(roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]);
                List<int> multiQuestMissionData = GameDataManager.Instance.userMultiQuestMissionData.GetData(questIdLong);
                // When the user has no mission data for this quest, no check marks are shown.
                if(multiQuestMissionData != null)
                {
                    // The list length is used as the bound, so a list longer than
                    // multiMissionCheckIcon would index past the three marks.
                    for (int j = 0; j < multiQuestMissionData.Count; j++)
                    {
                        if (multiQuestMissionData[j] == 1)
                        {
                            multiMissionCheckIcon[j].SetActive(true);
                        }
                    }
                }
                // The boss icon id is reached in steps: quest boss01_id leads to the monster
                // master, its base_id leads to the monster base master, and that entry's id goes
                // through Complete(4) into the icon path.
                multiBossIcon[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);
                // A boss02_id of 0 means there is no second boss: the small boss icon is only
                // turned on and loaded when the id is nonzero.
                if (CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss02_id != 0)
                {
                    multiBossIcon[1].gameObject.SetActive(true);
                    multiBossIcon[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);
                }
                    break;
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                // Event rooms branch again on the event type stored in the room. Raid and
                // SmallRaid have their own cases, GuildRaid has an empty case, and all other types
                // share the default case.
                switch (lobbyStr.GetRoomEventType(roomInfo.customProperties))
                {
                    // Raid rows use RaidQuestMasterData. The wave text is always "1", the light
                    // level is always "-", and the needed rank is shown as a range.
                    case GameDataManager.EventType.Raid:
                        EventIcon.SetActive(false);
                        RaidIcon.SetActive(true);

                        EventMission.SetActive(false);
                        EventRaid.SetActive(true);
                        MultiQuestObj.SetActive(false);
                        EventQuestObj.SetActive(true);
                        eventQuestNameText.text = CacheManager.RaidQuestMasterData[questId][difficultyId].name;
                        eventWaveText.text = "1";
                        eventStaminaText.text = CacheManager.RaidQuestMasterData[questId][difficultyId].stamina.ToString();
                        EventMRText.text = CacheManager.RaidQuestMasterData[questId][difficultyId].multi_exp.ToString();
                        EventLightLvText.text = "-";
                        // Despite its name, this string holds the needed rank range shown in
                        // eventNeedMRText. min 0 and max 0 give "0"; min 0 and max 50 give "50";
                        // min 10 and max 0 give "10"; min 10 and max 50 give "10～50".
                        string staminaStr = string.Empty;
                        if (CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank == 0 && CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank == 0)
                        {
                            staminaStr = "0";
                        }
                        else
                        {
                            if (CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank == 0)
                            {
                                staminaStr = CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank.ToString();
                            }
                            else if(CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank == 0)
                            {
                                staminaStr = CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank.ToString();
                            }
                            else
                            {
                                staminaStr = CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank.ToString();
                            }
                        }
                        eventNeedMRText.text = staminaStr;
                        // Event quests swap the id roles: difficultyId goes in as the quest id and
                        // questId as the event id, with EventType.Raid.
                        int[] dropArray1er = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), GameDataManager.EventType.Raid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[0], dropArray1er[0], dropArray1er[1]);
                        if (dropArray1er[0] == 3 || dropArray1er[0] == 4 || dropArray1er[0] == 9)
                        {
                            multiDropIcon[0].GetComponent<Button>().OnClickAsObservable()
                                .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                {
                                    switch (dropArray1er[0])
                                    {
                                        case 3:
                                            RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                                dropArray1er[1]);
                                            break;
                                        case 4:
                                            AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                                dropArray1er[1]);
                                            break;
                                        case 9:
                                            GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else {
                            multiDropIcon[0].GetComponent<Button>().enabled = false;
                        }
                        int[] dropArray2er = QuestRecommendDropController.GetRecommendDropItemID(1, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), GameDataManager.EventType.Raid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[1], dropArray2er[0], dropArray2er[1]);
                        if (dropArray2er[0] == 3 || dropArray2er[0] == 4 || dropArray2er[0] == 9)
                        {
                            multiDropIcon[1].GetComponent<Button>().OnClickAsObservable()
                                .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                {
                                    switch (dropArray2er[0])
                                    {
                                        case 3:
                                            RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                                dropArray2er[1]);
                                            break;
                                        case 4:
                                            AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                                dropArray2er[1]);
                                            break;
                                        case 9:
                                            GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else {
                            multiDropIcon[1].GetComponent<Button>().enabled = false;
                        }
                        int[] dropArray3er = QuestRecommendDropController.GetRecommendDropItemID(2, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), GameDataManager.EventType.Raid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[2], dropArray3er[0], dropArray3er[1]);
                        if (dropArray3er[0] == 3 || dropArray3er[0] == 4 || dropArray3er[0] == 9)
                        {
                            multiDropIcon[2].GetComponent<Button>().OnClickAsObservable()
                                .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                                {
                                    switch (dropArray3er[0])
                                    {
                                        case 3:
                                            RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                                dropArray3er[1]);
                                            break;
                                        case 4:
                                            AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                                dropArray3er[1]);
                                            break;
                                        case 9:
                                            GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else {
                            multiDropIcon[2].GetComponent<Button>().enabled = false;
                        }
                        // Raid rare checks pass the raid quest's own id and event_id from the
                        // master data, not the room's id strings.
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
						// The gauge is only computed when this raid's instance has parts. Otherwise
						// the else branch shows an empty slider and "0" gauges.
						if(Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(questId.ToInt32()) && Singleton<GameDataManager>.Instance.eventData.raidEventData[questId.ToInt32()].raid_instance.KeyExists("parts"))
						{
							// Remaining HP of part "1" of the raid instance, computed as hp minus
							// damage, both read as 64-bit values.
							Int64 hpRest = Singleton<GameDataManager>.Instance.eventData.raidEventData[questId.ToInt32()].raid_instance["parts"]["1"]["hp"].ToInt64()-Singleton<GameDataManager>.Instance.eventData.raidEventData[questId.ToInt32()].raid_instance["parts"]["1"]["damage"].ToInt64();
							// Splits remaining HP into gauges of 100000. With hp 250000 and damage
							// 100000, hpRest is 150000, so gcCount is 1 and hpRest becomes 50000.
							// The slider then shows 0.5 and the text shows "1".
							Int64 gcCount = hpRest/100000;
							hpRest = hpRest%100000;
							// On an exact multiple the last gauge is shown full rather than empty.
							// For 200000 left the division gives 2 and remainder 0, which becomes
							// gcCount 1 and hpRest 100000, so the slider is full and the text is
							// "1". When 0 HP is left, gcCount stays 0 and the slider stays 0.
							if((hpRest == 0) && (gcCount !=0)) {
								hpRest = 100000;
								gcCount --;
							}
							// The 100000f literal makes this a float division, so the slider gets
							// a fraction such as 0.5 rather than a truncated integer.
							HpValue.value = hpRest/100000f;
							// The "#,0" format groups thousands, so 1234 is shown as "1,234" using
							// the current culture's separator.
							GCCount.text = string.Format("{0:#,0}",gcCount);
						}
                        else
						{
							Int64 gcCount = 0/100000;
							HpValue.value = gcCount;
							GCCount.text = string.Format ("{0:#,0}", gcCount);
                        }
                        // A raidboss_id of 0 leaves the boss icon untouched; the Raid branch never
                        // sets eventBossIcon[1].
                        if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId.ToString()].raidboss_id != 0)
                            {
                                eventBossIcon[0].gameObject.SetActive(true);
                                eventBossIcon[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId.ToString()].raidboss_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);
                        }
                    break;
                    // SmallRaid fills the event panel the same way as the default case, except
                    // that it shows RaidIcon instead of EventIcon.
                    case GameDataManager.EventType.SmallRaid:
                        EventIcon.SetActive(false);
                        RaidIcon.SetActive(true);
                        EventQuestObj.SetActive(true);
                        MultiQuestObj.SetActive(false);
                        if (lobbyStr.GetRoomFeverTime(roomInfo.customProperties) > 0)
                        {
                            FeverIcon.SetActive(true);
                        }
                        eventQuestNameText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].name;
                    // For event quests the wave and gimmick tables are keyed by difficultyId,
                    // while the quest data is indexed [questId][difficultyId].
                    eventWaveText.text = CacheManager.EventQuestWaveMasterData[difficultyId].Count.ToString();
                    eventStaminaText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].stamina.ToString();
                    EventMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].multi_exp.ToString();
                    //もし必要光Ｌｖが０なら−表記
                    if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light < 1)
                    {
                        EventLightLvText.text = "-";
                    }
                    else
                    {
                        EventLightLvText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light.ToString();
                    }
                    //ギミックを表示
                    if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyId))
                    {
                        var count = 0;
                        foreach (var data in CacheManager.EventQuestGimmickMasterData[difficultyId])
                        {
                            GameObject obj = Instantiate(GimmickIconPre);
                            obj.transform.SetParent(EventGimmickObj[count].transform);
                            GameUIManager.Instance.InitRectTransform(obj, Vector3.one);

                            GimmickIconController ctrlobj = obj.GetComponent<GimmickIconController>();
                            ctrlobj.GimmickLv = data.Value.gimmick_lv;
                            ctrlobj.GimmickId = data.Value.gimmick_id;
                            ctrlobj.ActiveGimmickIcon();
                            ctrlobj.Init();
                            count++;
                        }
                    }
                    eventNeedMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_lv.ToString();
                    // The event type passed to the drop lookup is read again from the room, so it
                    // matches this case; the same goes for the rare checks below.
                    int[] dropArray1esr = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), lobbyStr.GetRoomEventType(roomInfo.customProperties));
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[0], dropArray1esr[0], dropArray1esr[1]);
                    if (dropArray1esr[0] == 3 || dropArray1esr[0] == 4 || dropArray1esr[0] == 9)
                    {
                        multiDropIcon[0].GetComponent<Button>().OnClickAsObservable()
                        .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                            {
                                switch (dropArray1esr[0])
                                {
                                    case 3:
                                        RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray1esr[1]);
                                        break;
                                    case 4:
                                        AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray1esr[1]);
                                        break;
                                    case 9:
                                        GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                        break;
                                }
                            }).AddTo(this);
                    }
                    else {
                        multiDropIcon[0].GetComponent<Button>().enabled = false;
                    }
                    int[] dropArray2esr = QuestRecommendDropController.GetRecommendDropItemID(1, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), lobbyStr.GetRoomEventType(roomInfo.customProperties));
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[1], dropArray2esr[0], dropArray2esr[1]);
                    if (dropArray2esr[0] == 3 || dropArray2esr[0] == 4 || dropArray2esr[0] == 9)
                    {
                        multiDropIcon[1].GetComponent<Button>().OnClickAsObservable()
                        .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                            {
                                switch (dropArray2esr[0])
                                {
                                    case 3:
                                        RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray2esr[1]);
                                        break;
                                    case 4:
                                        AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray2esr[1]);
                                        break;
                                    case 9:
                                        GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                        break;
                                }
                            }).AddTo(this);
                    }
                    else {
                        multiDropIcon[1].GetComponent<Button>().enabled = false;
                    }
                    int[] dropArray3esr = QuestRecommendDropController.GetRecommendDropItemID(2, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), lobbyStr.GetRoomEventType(roomInfo.customProperties));
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[2], dropArray3esr[0], dropArray3esr[1]);
                    if (dropArray3esr[0] == 3 || dropArray3esr[0] == 4 || dropArray3esr[0] == 9)
                    {
                        multiDropIcon[2].GetComponent<Button>().OnClickAsObservable()
                        .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                            {
                                switch (dropArray3esr[0])
                                {
                                    case 3:
                                        RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray3esr[1]);
                                        break;
                                    case 4:
                                        AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray3esr[1]);
                                        break;
                                    case 9:
                                        GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                        break;
                                }
                            }).AddTo(this);
                    }
                    else {
                        multiDropIcon[2].GetComponent<Button>().enabled = false;
                    }
                    if (QuestRecommendDropController.CheckRareDrop(0, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                    {
                        DropRareIcon[0].SetActive(true);
                    }
                    if (QuestRecommendDropController.CheckRareDrop(1, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                    {
                        DropRareIcon[1].SetActive(true);
                    }
                    if (QuestRecommendDropController.CheckRareDrop(2, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                    {
                        DropRareIcon[2].SetActive(true);
                    }
					// Event missions are keyed by the room's DIFFICULTY_ID converted to long, and
					// looked up in userEventMultiQuestMissionData rather than the multi quest
					// table.
					long smallRaidQuestIdLong = Convert.ToInt64(roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]);
                    List<int> smallRaidMissionData = GameDataManager.Instance.userEventMultiQuestMissionData.GetData(smallRaidQuestIdLong);
                    if(smallRaidMissionData != null)
                    {
                        for (int j = 0; j < smallRaidMissionData.Count; j++)
                        {
                            if (smallRaidMissionData[j] == 1)
                            {
                                eventMissionCheckIcon[j].SetActive(true);
                            }
                        }
                    }
                    // Same boss icon lookup chain as the multi branch, but starting from
                    // EventMultiQuestMasterData[questId][difficultyId].
                    eventBossIcon[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);

                    if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id != 0)
                    {
                        eventBossIcon[1].gameObject.SetActive(true);
                        eventBossIcon[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);
                    }
                    break;
                    // GuildRaid rooms leave both panels, icons and texts as the scene set them;
                    // only the header filled above Init's switch and the tap handler apply to
                    // them.
                    case GameDataManager.EventType.GuildRaid:
                        break;
                    // Every event type other than Raid, SmallRaid and GuildRaid lands here and
                    // shows EventIcon, with FeverIcon on when the room's fever time is above zero.
                    default:
                        EventIcon.SetActive(true);
                        RaidIcon.SetActive(false);
                        EventQuestObj.SetActive(true);
                        MultiQuestObj.SetActive(false); 
                        if (lobbyStr.GetRoomFeverTime(roomInfo.customProperties) > 0)
                        {
                            FeverIcon.SetActive(true);
                        }
                        eventQuestNameText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].name;
                    eventWaveText.text = CacheManager.EventQuestWaveMasterData[difficultyId].Count.ToString();
                    eventStaminaText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].stamina.ToString();
                    EventMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].multi_exp.ToString();
                    //もし必要光Ｌｖが０なら−表記
                    if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light < 1)
                    {
                        EventLightLvText.text = "-";
                    }
                    else
                    {
                            EventLightLvText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light.ToString();
                    }
                        //ギミックを表示
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyId))
                        {
                            var count = 0;
                            foreach (var data in CacheManager.EventQuestGimmickMasterData[difficultyId])
                            {
                                GameObject obj = Instantiate(GimmickIconPre);
                                obj.transform.SetParent(EventGimmickObj[count].transform);
                                GameUIManager.Instance.InitRectTransform(obj, Vector3.one);

                                GimmickIconController ctrlobj = obj.GetComponent<GimmickIconController>();
                                ctrlobj.GimmickLv = data.Value.gimmick_lv;
                                ctrlobj.GimmickId = data.Value.gimmick_id;
                                ctrlobj.ActiveGimmickIcon();
                                ctrlobj.Init();
                                count++;
                            }
                        }
                    eventNeedMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_lv.ToString();
                    int[] dropArray1e = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), lobbyStr.GetRoomEventType(roomInfo.customProperties));
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[0], dropArray1e[0], dropArray1e[1]);
                    if (dropArray1e[0] == 3 || dropArray1e[0] == 4 || dropArray1e[0] == 9)
                    {
                        multiDropIcon[0].GetComponent<Button>().OnClickAsObservable()
                        .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                            {
                                switch (dropArray1e[0])
                                {
                                    case 3:
                                        RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray1e[1]);
                                        break;
                                    case 4:
                                        AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray1e[1]);
                                        break;
                                    case 9:
                                        GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                        break;
                                }
                            }).AddTo(this);
                    }
                    else
                    {
                        multiDropIcon[0].GetComponent<Button>().enabled = false;
                    }
                    int[] dropArray2e = QuestRecommendDropController.GetRecommendDropItemID(1, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), lobbyStr.GetRoomEventType(roomInfo.customProperties));
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[1], dropArray2e[0], dropArray2e[1]);
                    if (dropArray2e[0] == 3 || dropArray2e[0] == 4 || dropArray2e[0] == 9)
                    {
                        multiDropIcon[1].GetComponent<Button>().OnClickAsObservable()
                        .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                            {
                                switch (dropArray2e[0])
                                {
                                    case 3:
                                        RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray2e[1]);
                                        break;
                                    case 4:
                                        AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray2e[1]);
                                        break;
                                    case 9:
                                        GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                        break;
                                }
                            }).AddTo(this);
                    }
                    else
                    {
                        multiDropIcon[1].GetComponent<Button>().enabled = false;
                    }
                    int[] dropArray3e = QuestRecommendDropController.GetRecommendDropItemID(2, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), lobbyStr.GetRoomEventType(roomInfo.customProperties));
                    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[2], dropArray3e[0], dropArray3e[1]);
                    if (dropArray3e[0] == 3 || dropArray3e[0] == 4 || dropArray3e[0] == 9)
                    {
                        multiDropIcon[2].GetComponent<Button>().OnClickAsObservable()
                        .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                            {
                                switch (dropArray3e[0])
                                {
                                    case 3:
                                        RuneExtension.OpenRunePopup(MypageMultiObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray3e[1]);
                                        break;
                                    case 4:
                                        AccessoryExtension.OpenAccePop(MypageMultiObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                            dropArray3e[1]);
                                        break;
                                    case 9:
                                        GameUIManager.Instance.ctrlPopup.OpenEventItemPop(MypageMultiObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                                        break;
                                }
                            }).AddTo(this);
                    }
                    else
                    {
                        multiDropIcon[2].GetComponent<Button>().enabled = false;
                    }
                    if (QuestRecommendDropController.CheckRareDrop(0, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                    {
                        DropRareIcon[0].SetActive(true);
                    }
                    if (QuestRecommendDropController.CheckRareDrop(1, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                    {
                        DropRareIcon[1].SetActive(true);
                    }
                    if (QuestRecommendDropController.CheckRareDrop(2, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                    {
                        DropRareIcon[2].SetActive(true);
                    }
					long eventQuestIdLong = Convert.ToInt64(roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]);
                    List<int> eventMultiQuestMissionData = GameDataManager.Instance.userEventMultiQuestMissionData.GetData(eventQuestIdLong);
                    if (eventMultiQuestMissionData != null)
                    {
                        for (int j = 0; j < eventMultiQuestMissionData.Count; j++)
                        {
                            if (eventMultiQuestMissionData[j] == 1)
                            {
                                eventMissionCheckIcon[j].SetActive(true);
                            }
                        }
                    }
                    eventBossIcon[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);

                    if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id != 0)
                    {
                        eventBossIcon[1].gameObject.SetActive(true);
                        eventBossIcon[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);
                    }
                    break;
                }
                break;
        }
        
        
        // Registers the row's button with the shared button manager. The lambda runs when the row
        // is tapped and reads roomInfo, questId, difficultyId and ctrlSearchRoom at that time.
        MypageMultiButtonManager.Instance.SetButton(this, thisBtn, () =>
        {
            // Continuation handed to the unit select coroutine. The long it receives is stored as
            // select_unit_id before connecting.
            Action<long> func = (id) =>
            {
                // The back button is disabled before the event time checks, so it is already off
                // on every path through this callback.
                BackButtonManager.Instance.SetEneble(false);

				// For guild raid rooms, the raid time is checked first and then the event time,
				// both with difficultyId as the id. If either check fails, the event end popup is
				// shown and the callback returns without connecting.
				if((int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.GuildRaid	// ギルドレイド
					&& !EventTimeManager.CheckRaidEventTime(difficultyId.ToInt32(), GameDataManager.EventType.GuildRaid))
				{
					MypageObject.Instance.gameObject.GetComponent<MypageManager>().InstanceEventEndPopup(null);
					return;
				}
				else if((int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.GuildRaid	// ギルドレイド
					&& !EventTimeManager.CheckEventTime(difficultyId.ToInt32(), GameDataManager.EventType.GuildRaid))
				{
					MypageObject.Instance.gameObject.GetComponent<MypageManager>().InstanceEventEndPopup(null);
					return;
				}

                // Event rooms pass questId as the search quest id and all others pass
                // difficultyId. This matches the role swap used for the master data lookups above.
                if ((int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.EVENTMULTIQUEST)
                {
                    ctrlSearchRoom.questID = questId.ToInt32();
                }
                else {
                    ctrlSearchRoom.questID = difficultyId.ToInt32();
                }
                ctrlSearchRoom.questType = (GameDataManager.QuestType)(int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)];                
                // Quest type and event type are copied from the room as they are, so the search
                // controller sees the same values that chose the branch in Init.
                ctrlSearchRoom.SetEventType((GameDataManager.EventType)(int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]);
                ctrlSearchRoom.select_unit_id = id;
                // Connects by room name, with the password read from the room's own PASSWORD
                // property and not from the pass argument.
                ctrlSearchRoom.ConnectPhoton(roomInfo.name, roomInfo, hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString());
            };
            // The coroutine runs on this row's MonoBehaviour, so Unity stops it if this row's
            // GameObject is destroyed or deactivated before selection ends.
            StartCoroutine(MypageObject.Instance.gameObject.GetComponent<MypageManager>().SetUnitSelect(func));
            // isDown is reset as soon as the coroutine starts, without waiting for the unit
            // selection to finish.
            MypageMultiButtonManager.Instance.isDown = false;

        });
    }

    /// <summary>
    /// 流星以外のドロップアイコンにタップ時の処理
    /// </summary>
    private void SetDropButtonEvent(Button button, int[] data)
    {
        // Returns without doing anything for a null button or null data, and for data shorter than
        // two elements, since data[1] is read as the item id.
        if (button == null || data == null)
        {
            return;
        }
        if (data.Length < 2)
        {
            return;
        }
        // Same kind dispatch as in Init: kinds 3, 4 and 9 get a filtered tap handler, and any
        // other kind disables the button. The popups here come from LobbyObject rather than
        // MypageMultiObject.
        if (data[0] == 3 || data[0] == 4 || data[0] == 9)
        {
            button.OnClickAsObservable()
                .Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    switch (data[0])
                    {
                        case 3:
                            RuneExtension.OpenRunePopup(LobbyObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform,
                                data[1]);
                            break;
                        case 4:
                            AccessoryExtension.OpenAccePop(LobbyObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform,
                                data[1]);
                            break;
                        case 9:
                            GameUIManager.Instance.ctrlPopup.OpenEventItemPop(LobbyObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
                    }
                }).AddTo(this);
        }
        else
        {
            button.enabled = false;
        }
    }

    /// <summary>
    /// Three size levels numbered 0 to 2, the same range as the drop slot indices.
    /// </summary>
    private enum OrbKind
    {
        Large  = 0,
        Middle = 1,
        Small  = 2
    }
}
