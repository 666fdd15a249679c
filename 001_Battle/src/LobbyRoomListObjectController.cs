/*
 * Builds one row of the lobby's room list from a Photon room's custom properties and lets the
 * player join that room from it. Init reads the leader unit, job list, names, quest id and
 * difficulty id from roomInfo. It then calls CheckReleaseQuest, which may lay a cover with a
 * reason text over the row, and switches on quest type and event type to fill the multi-quest,
 * event-quest or guild-raid panel from CacheManager master data. Icons load through coroutines,
 * and drop and reward buttons are wired with UniRx subscriptions tied to this component. The row's
 * own button stores the room's ids on LobbyManager, opens unit selection, and passes the chosen
 * unit and room to LobbySearchRoomController.ConnectPhoton. roomInfo must be set before Init, and
 * each further Init call adds more subscriptions and gimmick icon instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// No field is assigned anywhere in this class except through the scene or prefab. Array
/// initializers such as new GameObject[4] only fix a length and leave null elements, so every slot
/// that the chosen Init branch touches must be filled by serialization, or the access throws.
/// </summary>
public class LobbyRoomListObjectController : MonoBehaviourCustom
{
    /// <summary>
    /// Job icon slots that Init fills in order from the room's comma-separated job list. At most
    /// four are used, and a slot stays hidden unless a job entry reaches it.
    /// </summary>
    public GameObject[] OnIcon = new GameObject[4];
    /// <summary>
    /// The Photon room this row shows. Init reads every displayed value from its customProperties,
    /// and the click handler connects using its name, so it must be assigned before Init runs.
    /// </summary>
    public RoomInfo roomInfo;
    public Text userNameText;
    public Text roomNameText;
    public RawImage UnitIcon;
    public RawImage JobIcon;
    public Button thisBtn;

    /// <summary>
    /// Three alternative panels. The MULTIQUEST case shows MultiQuestObj and hides EventQuestObj.
    /// The Raid, SmallRaid and default event cases do the reverse. GuildRaid hides both of those
    /// and shows GuildRaidObj.
    /// </summary>
    public GameObject MultiQuestObj;
    public GameObject EventQuestObj;
    public GameObject GuildRaidObj;
    public Text multiQuestNameText;
    public Text multiWaveText;
    public Text multiRecommendText;
    public Text multiStaminaText;
    public Text multiNeedMRText;
    public GameObject multiClearIcon;
    public GameObject multiCompleteIcon;
    public Text eventQuestNameText;
    public Text eventWaveText;
    public Text eventRecommendText;
    public Text eventStaminaText;
    public Text eventNeedMRText;
    public GameObject eventClearIcon;
    public GameObject eventCompleteIcon;
    public GameObject EventMission;
    public GameObject EventRaid;
    /// <summary>
    /// Filled only by the Raid branch. HpValue gets the fraction of the current gauge still
    /// remaining, from 0 to 1, and GCCount gets the number of full gauges left beyond it.
    /// </summary>
    public Slider HpValue;
    public Text GCCount;

    public GameObject EventIcon;
    public GameObject RaidIcon;
    public GameObject FeverIcon;
    public GameObject MultiFeverIcon;
    public GameObject DimensionIcon;

    /// <summary>
    /// Prefab that is cloned once per gimmick entry. Each clone is parented under the next object
    /// of MultiGimmickObj, EventGimmickObj or GuildRaidGimmickObj, depending on the branch.
    /// </summary>
    public GameObject GimmickIconPre;
    public GameObject[] MultiGimmickObj;
    public Text MultiLightLvText;
    public GameObject[] EventGimmickObj;
    public Text EventLightLvText;

    public GameObject[] GuildRaidGimmickObj;
    public Text GuildRaidLightLvText;
    public Text GuildRaidQuestNameText;
    public Text GuildRaidWaveText;
    public Text GuildRaidRecommendText;
    public Text GuildRaidStaminaText;
    public Text GuildRaidNeedMRText;
    public GameObject GuildRaidClearIcon;
    public GameObject GuildRaidCompleteIcon;
    /// <summary>
    /// The guild-raid branch shows this button and hides DropItemBase, so reward details open in a
    /// spawned DimensionRewardPopup instead of the three drop icons.
    /// </summary>
    public Button DimensionRewardBtn;
    public GameObject DimensionRewardPopup;
    public GameObject DropItemBase;
    public Text MultiMRText;
    public Text EventMRText;
    /// <summary>
    /// Shown together with LimitText by SetLimitCover whenever CheckReleaseQuest decides the player
    /// cannot enter the room's quest.
    /// </summary>
    public GameObject LimitCover;
    public Text LimitText;
    enum OrbKind { Large, Middle, Small }

    /// <summary>
    /// Boss icon slots hold two entries, and the second is activated only when the quest has a
    /// nonzero second boss id. The three drop icon slots in multiDropIcon are reused by every
    /// branch except guild raid, so eventDropIcon is never filled here. DropRareIcon is also shared
    /// by all branches.
    /// </summary>
    public RawImage[] multiBossIcon = new RawImage[2];
    public RawImage[] multiDropIcon = new RawImage[3];
    public GameObject[] multiMissionCheckIcon = new GameObject[3];
    public RawImage[] eventBossIcon = new RawImage[2];
    public RawImage[] eventDropIcon = new RawImage[3];
    public GameObject[] eventMissionCheckIcon = new GameObject[3];
    public RawImage[] GuildRaidBossIcon = new RawImage[2];
    public GameObject[] GuildRaidMissionCheckIcon = new GameObject[3];
    public GameObject[] DropRareIcon = new GameObject[3];

    /// <summary>
    /// Fills every label and icon of the row, then registers the row button. ctrlSearchRoom is
    /// captured by the click handler and receives the quest, event and unit choice only when the
    /// player actually joins.
    /// </summary>
    public void Init(LobbySearchRoomController ctrlSearchRoom, string pass)
    {
        
        // The JOBS property is a comma-separated list of job ids. Splitting keeps empty entries,
        // which are filtered out in the loop below.
        string[] jobs = roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.JOBS)].ToString().Split(',');
        // hash refers to the same Hashtable object as roomInfo.customProperties, so the password
        // read in the click handler sees the room's current properties.
        ExitGames.Client.Photon.Hashtable hash = roomInfo.customProperties;
        LobbyString lobbyStr = new LobbyString();
        // The leader's unit id and skin id pick the unit icon asset. The unit id is also the key
        // into UnitMasterData for the leader's job icon.
        int unit_id = lobbyStr.GetRoomLeaderUnit(hash);
        int skin_id = lobbyStr.GetRoomLeaderUnitSkinID(hash);
        UnitAssetPath leaderUnitAssetPath = new UnitAssetPath(unit_id, skin_id);
        // Both icon loads run as coroutines on this component, so the row is returned before the
        // textures arrive. The coroutines stop if this GameObject is destroyed or deactivated.
        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle(GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(leaderUnitAssetPath), UnitIcon));
        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/job_mini/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.UnitMasterData[unit_id.ToString()].job_id) + "_mini_tex", JobIcon));

        // jobIndex counts only the non-empty entries actually shown. For the input "3,,5" the
        // empty middle entry is skipped, so job 3 goes to OnIcon[0] and job 5 goes to OnIcon[1].
        int jobIndex = 0;
        foreach (string job in jobs)
        {
            if (job == string.Empty)
                continue;

            // Caps the display at four jobs, the size of OnIcon. Any further entries are ignored
            // rather than overflowing the array.
            if (jobIndex >= 4)
                break;

            OnIcon[jobIndex].SetActive(true);
            // Convert.ToInt32 throws FormatException on a non-numeric entry, so every non-empty
            // entry of JOBS must be an integer string.
            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/job_mini/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(Convert.ToInt32(job)) + "_mini_tex", OnIcon[jobIndex].GetComponent<RawImage>()));
            jobIndex++;
        }
        
        userNameText.text = roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME)].ToString();
        roomNameText.text = roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.ROOM_NAME)].ToString();
        // Quest and difficulty ids stay strings because the CacheManager dictionaries are keyed by
        // strings. They are converted with ToInt32 only where integer ids are needed.
        string questId = roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
        string difficultyId = roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();
        // Runs before any panel is filled. A failed check only shows the cover; the rest of Init
        // still fills the row and wires its button.
        CheckReleaseQuest((GameDataManager.QuestType)roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)], questId.ToInt32(), difficultyId.ToInt32(), lobbyStr.GetRoomEventType(roomInfo.customProperties));

        // This is an unboxing cast of the stored property, so a value boxed as some other type
        // throws InvalidCastException. A quest type without a case leaves all panels unchanged.
        switch ((GameDataManager.QuestType)roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)])
        {
            // Multi quests look up MultiQuestMasterData with difficulty id first and quest id
            // second, which is the reverse of the raid and event tables below.
            case GameDataManager.QuestType.MULTIQUEST:
                MultiQuestObj.SetActive(true); EventQuestObj.SetActive(false);

                // The fever badge only appears when the room reports a fever time above zero.
                // Nothing here turns it off again.
                if (lobbyStr.GetRoomFeverTime(roomInfo.customProperties) > 0) {
                    MultiFeverIcon.SetActive(true);
                }

                multiQuestNameText.text        = CacheManager.MultiQuestMasterData[difficultyId][questId].name;
                // The wave count shown is the number of wave entries stored for this quest id.
                multiWaveText.text             = CacheManager.MultiQuestWaveMasterData[questId].Count.ToString();

                multiStaminaText.text          = CacheManager.MultiQuestMasterData[difficultyId][questId].stamina.ToString();


                MultiMRText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].multi_exp.ToString();

                // A required light level below 1 means the quest has no light requirement. For
                // example, 0 displays as "-" and 5 displays as "5".
                if (CacheManager.MultiQuestMasterData[difficultyId][questId].required_light < 1)
                {
                    MultiLightLvText.text = "-";
                }
                else
                {
                    MultiLightLvText.text   = CacheManager.MultiQuestMasterData[difficultyId][questId].required_light.ToString();
                }

                // Gimmicks are optional per quest, so the lookup is guarded. count selects the
                // parent slot, which means MultiGimmickObj must have at least as many slots as the
                // quest has gimmick entries, or the indexer throws.
                if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(questId.ToString()))
                {
                    var count = 0;
                    foreach (var gimmick in CacheManager.MultiQuestGimmickMasterData[questId.ToString()])
                    {
                        // Each clone is parented first and then has its RectTransform reset with
                        // scale one through GameUIManager, so it sits at its slot's layout instead
                        // of keeping the prefab's world placement.
                        var gimmickIcon = Instantiate(GimmickIconPre);
                        gimmickIcon.transform.SetParent(MultiGimmickObj[count].transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIcon, Vector3.one);

                        var gimmickIconCtrl = gimmickIcon.GetComponent<GimmickIconController>();
                        // Level and id are assigned before ActiveGimmickIcon and Init, so both
                        // calls see this entry's values.
                        gimmickIconCtrl.GimmickLv = gimmick.Value.gimmick_lv;
                        gimmickIconCtrl.GimmickId = gimmick.Value.gimmick_id;
                        gimmickIconCtrl.ActiveGimmickIcon();
                        gimmickIconCtrl.Init();

                        count++;
                    }
                }

                multiNeedMRText.text = CacheManager.MultiQuestMasterData[difficultyId][questId].required_lv.ToString();

                // GetRecommendDropItemID returns a pair: index 0 is compared with ASSET_TYPE and
                // index 1 is an item id. Both are passed to DownLoadRawImage. Multi quests pass
                // the slot number, the quest id, the quest type and 0.
                int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, questId.ToInt32(), GameDataManager.QuestType.MULTIQUEST, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[0], dropArray1[0], dropArray1[1]);
                // Only rune, accessory and event-item drops get a detail popup on tap. Every other
                // drop type falls to the else branch and its button is disabled.
                if (dropArray1[0] == (int)ASSET_TYPE.RUNE || dropArray1[0] == (int)ASSET_TYPE.ACCESSORY || dropArray1[0] == (int)ASSET_TYPE.EVENT_ITEM)
                {
                    // The Where filter drops clicks while two or more touches are down or Escape
                    // is held. AddTo(this) disposes the subscription when this component is
                    // destroyed, so the lambda's capture of dropArray1 lives no longer than the
                    // row.
                    multiDropIcon[0].GetComponent<Button>().OnClickAsObservable().
                        Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                        Subscribe(_ =>
                        {
                            // Rune and accessory popups receive the item id from index 1. The
                            // event-item popup is opened without any id, so every event-item drop
                            // opens the same popup object.
                            switch (dropArray1[0])
                            {
                                case (int)ASSET_TYPE.RUNE:
                                    Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                                    break;

                                case (int)ASSET_TYPE.ACCESSORY:
                                    Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                                    break;

                                case (int)ASSET_TYPE.EVENT_ITEM:
                                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                    break;
                            }
                        }).AddTo(this);
                }
                else
                {
                    // Disabling only the Button component keeps the downloaded icon visible while
                    // making taps on it do nothing.
                    multiDropIcon[0].GetComponent<Button>().enabled = false;
                }

                // Second recommended drop, slot 1, handled exactly like slot 0 with its own
                // captured array.
                int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, questId.ToInt32(), GameDataManager.QuestType.MULTIQUEST, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[1], dropArray2[0], dropArray2[1]);
                if (dropArray2[0] == (int)ASSET_TYPE.RUNE || dropArray2[0] == (int)ASSET_TYPE.ACCESSORY || dropArray2[0] == (int)ASSET_TYPE.EVENT_ITEM)
                {
                    multiDropIcon[1].GetComponent<Button>().OnClickAsObservable().
                        Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                        Subscribe(_ =>
                        {
                            switch (dropArray2[0])
                            {
                                case (int)ASSET_TYPE.RUNE:
                                    Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                                    break;

                                case (int)ASSET_TYPE.ACCESSORY:
                                    Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                                    break;

                                case (int)ASSET_TYPE.EVENT_ITEM:
                                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                    break;
                            }
                        }).AddTo(this);
                }
                else
                {
                    multiDropIcon[1].GetComponent<Button>().enabled = false;
                }

                // Third and last recommended drop slot. Three calls cover the three multiDropIcon
                // entries.
                int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, questId.ToInt32(), GameDataManager.QuestType.MULTIQUEST, 0);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[2], dropArray3[0], dropArray3[1]);
                if (dropArray3[0] == (int)ASSET_TYPE.RUNE || dropArray3[0] == (int)ASSET_TYPE.ACCESSORY || dropArray3[0] == (int)ASSET_TYPE.EVENT_ITEM)
                {
                    multiDropIcon[2].GetComponent<Button>().OnClickAsObservable().
                        Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                        Subscribe(_ =>
                        {
                            switch (dropArray3[0])
                            {
                                case (int)ASSET_TYPE.RUNE:
                                    Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                                    break;

                                case (int)ASSET_TYPE.ACCESSORY:
                                    Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                                    break;

                                case (int)ASSET_TYPE.EVENT_ITEM:
                                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                    break;
                            }
                        }).AddTo(this);
                }
                else
                {
                    multiDropIcon[2].GetComponent<Button>().enabled = false;
                }

                // Rare badges are checked per slot using the master record's numeric id rather
                // than the room's quest id string. Badges are only ever switched on here.
                if (QuestRecommendDropController.CheckRareDrop(0 , CacheManager.MultiQuestMasterData[difficultyId][questId].id , GameDataManager.QuestType.MULTIQUEST , 0 ))
                {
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

                // Multi-quest mission progress is keyed by the room's QUEST_ID property converted
                // to long. Convert.ToInt64 accepts a boxed number or a numeric string and throws
                // on anything else.
                var multiQuestMissionMemberir = Convert.ToInt64(roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]);

                List<int> multiQuestMissionir = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(multiQuestMissionMemberir);

                // A null list means there is no mission record for this quest. Otherwise each
                // entry equal to 1 lights the check icon at the same index, so the list must not
                // exceed the three multiMissionCheckIcon slots.
                if (multiQuestMissionir != null)
                {
                    for (int i = 0; i < multiQuestMissionir.Count; i++)
                    {
                        if (multiQuestMissionir[i] == 1)
                        {
                            multiMissionCheckIcon[i].SetActive(true);
                        }

                    }

                }

                // The boss icon path is resolved in three steps: the quest's boss01_id selects a
                // MonsterMasterData entry, its base_id selects a MonsterBaseMasterData entry, and
                // that entry's id goes through ConvertID to form the texture name. The first boss
                // slot is always loaded.
                StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", multiBossIcon[0]));

                // A boss02_id of 0 means no second boss, and then the second slot keeps whatever
                // active state the prefab gave it.
                if (CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss02_id != 0)
                {
                    multiBossIcon[1].gameObject.SetActive(true);

                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyId.ToString()][questId.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", multiBossIcon[1]));
                }
                break;

            // Event rooms branch again on the event type that LobbyString reads from the same
            // custom properties.
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                switch (lobbyStr.GetRoomEventType(roomInfo.customProperties))
                {
                    // Raid rooms reuse the event panel with the raid widgets on and the mission
                    // widgets off. RaidQuestMasterData is keyed by quest id first and difficulty
                    // id second. The wave count is fixed at "1" and the light level at "-".
                    case GameDataManager.EventType.Raid:
                        EventIcon.SetActive(false);
                        RaidIcon.SetActive(true);
                        EventMission.SetActive(false);
                        EventRaid.SetActive(true);
                        MultiQuestObj.SetActive(false); EventQuestObj.SetActive(true);

                        eventQuestNameText.text        = CacheManager.RaidQuestMasterData[questId][difficultyId].name;
                        eventWaveText.text             = "1";
                        eventStaminaText.text          = CacheManager.RaidQuestMasterData[questId][difficultyId].stamina.ToString();

                        EventMRText.text = CacheManager.RaidQuestMasterData[questId][difficultyId].multi_exp.ToString();

                        EventLightLvText.text = "-";

                        // The text depends on which rank bounds are set, where 0 means unset. Both
                        // unset gives "0". Only a max of 30 gives "30". Only a min of 10 gives
                        // "10". Both set, with min 10 and max 30, gives "10～30".
                        string raidReqLevel = string.Empty;

                        if (CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank == 0 && CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank == 0)
                        {
                            raidReqLevel = "0";
                        }
                        else if (CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank == 0)
                        {
                            raidReqLevel = CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank.ToString();
                        }
                        else if (CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank == 0)
                        {
                            raidReqLevel = CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank.ToString();
                        }
                        else
                        {
                            raidReqLevel = CacheManager.RaidQuestMasterData[questId][difficultyId].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[questId][difficultyId].required_maxrank;
                        }

                        eventNeedMRText.text = raidReqLevel;

                        // Event drop lookups put the difficulty id in the second argument and the
                        // quest id in the fourth, then add the event type. This is the reverse of
                        // the multi-quest call, and the icons still go into multiDropIcon.
                        int[] dropArray1er = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST , questId.ToInt32(), GameDataManager.EventType.Raid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[0], dropArray1er[0], dropArray1er[1]);
                        if (dropArray1er[0] == (int)ASSET_TYPE.RUNE || dropArray1er[0] == (int)ASSET_TYPE.ACCESSORY || dropArray1er[0] == (int)ASSET_TYPE.EVENT_ITEM)
                        {
                            multiDropIcon[0].GetComponent<Button>().OnClickAsObservable().
                                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                                {
                                    switch (dropArray1er[0])
                                    {
                                        case (int)ASSET_TYPE.RUNE:
                                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1er[1]);
                                            break;

                                        case (int)ASSET_TYPE.ACCESSORY:
                                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1er[1]);
                                            break;

                                        case (int)ASSET_TYPE.EVENT_ITEM:
                                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else
                        {
                            multiDropIcon[0].GetComponent<Button>().enabled = false;
                        }

                        // Slot 1 of the raid drops, using the same argument order and the same
                        // Raid event type.
                        int[] dropArray2er = QuestRecommendDropController.GetRecommendDropItemID(1, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), GameDataManager.EventType.Raid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[1], dropArray2er[0], dropArray2er[1]);
                        if (dropArray2er[0] == (int)ASSET_TYPE.RUNE || dropArray2er[0] == (int)ASSET_TYPE.ACCESSORY || dropArray2er[0] == (int)ASSET_TYPE.EVENT_ITEM)
                        {
                            multiDropIcon[1].GetComponent<Button>().OnClickAsObservable().
                                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                                {
                                    switch (dropArray2er[0])
                                    {
                                        case (int)ASSET_TYPE.RUNE:
                                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2er[1]);
                                            break;

                                        case (int)ASSET_TYPE.ACCESSORY:
                                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2er[1]);
                                            break;

                                        case (int)ASSET_TYPE.EVENT_ITEM:
                                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else
                        {
                            multiDropIcon[1].GetComponent<Button>().enabled = false;
                        }

                        // Slot 2 of the raid drops. It is the last slot filled for raids.
                        int[] dropArray3er = QuestRecommendDropController.GetRecommendDropItemID(2, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), GameDataManager.EventType.Raid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[2], dropArray3er[0], dropArray3er[1]);
                        if (dropArray3er[0] == (int)ASSET_TYPE.RUNE || dropArray3er[0] == (int)ASSET_TYPE.ACCESSORY || dropArray3er[0] == (int)ASSET_TYPE.EVENT_ITEM)
                        {
                            multiDropIcon[2].GetComponent<Button>().OnClickAsObservable().
                                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                                {
                                    switch (dropArray3er[0])
                                    {
                                        case (int)ASSET_TYPE.RUNE:
                                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3er[1]);
                                            break;

                                        case (int)ASSET_TYPE.ACCESSORY:
                                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3er[1]);
                                            break;

                                        case (int)ASSET_TYPE.EVENT_ITEM:
                                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else
                        {
                            multiDropIcon[2].GetComponent<Button>().enabled = false;
                        }

                        // Raid rare checks pass the master record's id and event_id rather than
                        // the room's id strings.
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


                        // The gauge is filled only when live raid data exists for this quest id
                        // and raid_instance has at least one entry. Remaining health is the hp
                        // minus the damage of part "1".
                        if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(questId.ToInt32())
                            && Singleton<GameDataManager>.Instance.eventData.raidEventData[questId.ToInt32()].raid_instance.Count > 0)
                        {
                            var raidGaugeValue = Singleton<GameDataManager>.Instance.eventData.raidEventData[questId.ToInt32()].raid_instance["parts"]["1"]["hp"].ToInt64() -
                                Singleton<GameDataManager>.Instance.eventData.raidEventData[questId.ToInt32()].raid_instance["parts"]["1"]["damage"].ToInt64();

                            // Both operands are integral, so this is integer division. With 2,500
                            // health left and 1,000 per gauge, the orb count is 2 and the
                            // remainder is 500, which shows a half gauge and "2". The gauge size
                            // must be nonzero, or the division throws DivideByZeroException.
                            var raidOrbValue = raidGaugeValue / Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;

                            raidGaugeValue = raidGaugeValue % Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;

                            // An exact multiple would otherwise show an empty gauge. With 2,000
                            // left and 1,000 per gauge, the remainder 0 becomes a full gauge of
                            // 1,000 and the count drops from 2 to 1. When 0 health is left, both
                            // values stay 0.
                            if (raidGaugeValue == 0 && raidOrbValue != 0)
                            {
                                raidGaugeValue = Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
                                raidOrbValue--;
                            }

                            // The cast to float happens before dividing, so a remainder of 500 out
                            // of 1,000 gives 0.5 instead of integer 0.
                            HpValue.value = (float)raidGaugeValue / Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
                            // The "#,0" format groups thousands according to the current culture,
                            // for example 12345 becomes "12,345".
                            GCCount.text = string.Format("{0:#,0}", raidOrbValue);
                        }
                        else
                        {
                            // Without live raid data the same arithmetic runs on 0, so the slider
                            // ends at 0 and the count shows "0".
                            long defaultOrbValue = 0;

                            var doubleRaidGaugeValue = defaultOrbValue / Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
                            defaultOrbValue = defaultOrbValue % Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
                            HpValue.value = (float)defaultOrbValue / Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;

                            GCCount.text = string.Format("{0:#,0}", doubleRaidGaugeValue);
                        }



                        // Raids show at most one boss icon, and only when raidboss_id is nonzero,
                        // using the same monster-to-base lookup chain as quest bosses.
                        if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId.ToString()].raidboss_id != 0)
                        {
                            eventBossIcon[0].gameObject.SetActive(true);
                            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId.ToString()].raidboss_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[0]));
                        }

                        break;

                    // Small raids show the raid badge but otherwise fill the event panel from
                    // EventMultiQuestMasterData, keyed by quest id then difficulty id, the same
                    // way as the default branch.
                    case GameDataManager.EventType.SmallRaid:
                        EventIcon.SetActive(false);
                        RaidIcon.SetActive(true);

                        EventQuestObj.SetActive(true);
                        MultiQuestObj.SetActive(false);

                        if (lobbyStr.GetRoomFeverTime(roomInfo.customProperties) > 0)
                        {
                            FeverIcon.SetActive(true);
                        }

                        eventQuestNameText.text        = CacheManager.EventMultiQuestMasterData[questId][difficultyId].name;
                        // Event wave and gimmick tables are keyed by the difficulty id, not the
                        // quest id.
                        eventWaveText.text             = CacheManager.EventQuestWaveMasterData[difficultyId].Count.ToString();
                        eventStaminaText.text          = CacheManager.EventMultiQuestMasterData[questId][difficultyId].stamina.ToString();

                        EventMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].multi_exp.ToString();

                        if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light < 1)
                        {
                            EventLightLvText.text = "-";
                        }
                        else
                        {
                            EventLightLvText.text   = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light.ToString();
                        }

                        // Gimmick icons are placed into EventGimmickObj, which needs at least as
                        // many slots as the difficulty has gimmick entries.
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyId.ToString()))
                        {
                            var count = 0;
                            foreach (var gimmick in CacheManager.EventQuestGimmickMasterData[difficultyId.ToString()])
                            {
                                var gimmickIcon = Instantiate(GimmickIconPre);
                                gimmickIcon.transform.SetParent(EventGimmickObj[count].transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIcon, Vector3.one);

                                var gimmickIconCtrl = gimmickIcon.GetComponent<GimmickIconController>();
                                gimmickIconCtrl.GimmickLv = gimmick.Value.gimmick_lv;
                                gimmickIconCtrl.GimmickId = gimmick.Value.gimmick_id;
                                gimmickIconCtrl.ActiveGimmickIcon();
                                gimmickIconCtrl.Init();

                                count++;
                            }
                        }

                        eventNeedMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_lv.ToString();
                        // Small-raid drops pass the SmallRaid event type explicitly and otherwise
                        // follow the same argument order as the raid drops.
                        int[] dropArray1esr = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), GameDataManager.EventType.SmallRaid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[0], dropArray1esr[0], dropArray1esr[1]);
                        if (dropArray1esr[0] == (int)ASSET_TYPE.RUNE || dropArray1esr[0] == (int)ASSET_TYPE.ACCESSORY || dropArray1esr[0] == (int)ASSET_TYPE.EVENT_ITEM)
                        {
                            multiDropIcon[0].GetComponent<Button>().OnClickAsObservable().
                                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                                {
                                    switch (dropArray1esr[0])
                                    {
                                        case (int)ASSET_TYPE.RUNE:
                                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1esr[1]);
                                            break;

                                        case (int)ASSET_TYPE.ACCESSORY:
                                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1esr[1]);
                                            break;

                                        case (int)ASSET_TYPE.EVENT_ITEM:
                                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else
                        {
                            multiDropIcon[0].GetComponent<Button>().enabled = false;
                        }

                        int[] dropArray2esr = QuestRecommendDropController.GetRecommendDropItemID(1, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), GameDataManager.EventType.SmallRaid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[1], dropArray2esr[0], dropArray2esr[1]);
                        if (dropArray2esr[0] == (int)ASSET_TYPE.RUNE || dropArray2esr[0] == (int)ASSET_TYPE.ACCESSORY || dropArray2esr[0] == (int)ASSET_TYPE.EVENT_ITEM)
                        {
                            multiDropIcon[1].GetComponent<Button>().OnClickAsObservable().
                                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                                {
                                    switch (dropArray2esr[0])
                                    {
                                        case (int)ASSET_TYPE.RUNE:
                                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2esr[1]);
                                            break;

                                        case (int)ASSET_TYPE.ACCESSORY:
                                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2esr[1]);
                                            break;

                                        case (int)ASSET_TYPE.EVENT_ITEM:
                                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else
                        {
                            multiDropIcon[1].GetComponent<Button>().enabled = false;
                        }

                        int[] dropArray3esr = QuestRecommendDropController.GetRecommendDropItemID(2, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), GameDataManager.EventType.SmallRaid);
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[2], dropArray3esr[0], dropArray3esr[1]);
                        if (dropArray3esr[0] == (int)ASSET_TYPE.RUNE || dropArray3esr[0] == (int)ASSET_TYPE.ACCESSORY || dropArray3esr[0] == (int)ASSET_TYPE.EVENT_ITEM)
                        {
                            multiDropIcon[2].GetComponent<Button>().OnClickAsObservable().
                                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                                {
                                    switch (dropArray3esr[0])
                                    {
                                        case (int)ASSET_TYPE.RUNE:
                                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3esr[1]);
                                            break;

                                        case (int)ASSET_TYPE.ACCESSORY:
                                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3esr[1]);
                                            break;

                                        case (int)ASSET_TYPE.EVENT_ITEM:
                                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else
                        {
                            multiDropIcon[2].GetComponent<Button>().enabled = false;
                        }

                        // Rare checks use the event quest's own id and event_id from master data.
                        if (QuestRecommendDropController.CheckRareDrop(0, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, GameDataManager.EventType.SmallRaid))
                        {
                            DropRareIcon[0].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(1, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, GameDataManager.EventType.SmallRaid))
                        {
                            DropRareIcon[1].SetActive(true);
                        }
                        if (QuestRecommendDropController.CheckRareDrop(2, CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, GameDataManager.EventType.SmallRaid))
                        {
                            DropRareIcon[2].SetActive(true);
                        }

                        // Event mission progress is looked up by the room's DIFFICULTY_ID
                        // property, unlike multi quests, which use QUEST_ID.
                        var difficulty = Convert.ToInt64(roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]);

                        List<int> mission = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(difficulty);

                        if (mission != null)
                        {
                            for (int i = 0; i < mission.Count; i++)
                            {
                                if (mission[i] == 1)
                                {
                                    // eventMissionCheckIcon has three slots, so a mission list
                                    // with more than three entries would throw here.
                                    eventMissionCheckIcon[i].SetActive(true);
                                }
                            }
                        }

                        // Small raids load the first boss icon unconditionally and the second only
                        // for a nonzero boss02_id.
                        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[0]));

                        if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id != 0)
                        {
                            eventBossIcon[1].gameObject.SetActive(true);
                            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[1]));
                        }

                        break;
                    // Guild raids use DimensionQuestMasterData keyed by difficulty id then quest
                    // id, and read waves and gimmicks by quest id. Their mission data, however,
                    // uses the difficulty id.
                    case GameDataManager.EventType.GuildRaid:
                        EventQuestObj.SetActive(false);
                        MultiQuestObj.SetActive(false);
                        GuildRaidObj.SetActive(true);

                        // The record is captured once and reused below and in the reward button's
                        // click lambda.
                        var GuildRaidData = CacheManager.DimensionQuestMasterData[difficultyId][questId];

                        GuildRaidQuestNameText.text = GuildRaidData.name;
                        GuildRaidWaveText.text = CacheManager.DimensionWaveMasterData[questId].Count.ToString();
                        GuildRaidStaminaText.text = GuildRaidData.stamina.ToString();
                        GuildRaidNeedMRText.text = GuildRaidData.required_lv.ToString();
                        if (GuildRaidData.required_light < 1)
                        {
                            GuildRaidLightLvText.text = "-";
                        }
                        else
                        {
                            GuildRaidLightLvText.text = GuildRaidData.required_light.ToString();
                        }

                        DimensionRewardBtn.gameObject.SetActive(true);
                        DropItemBase.SetActive(false);

                        // Each accepted click creates a new popup parented under the main canvas
                        // and initialises it with the captured quest record. Repeated clicks
                        // therefore stack separate popups.
                        DimensionRewardBtn.OnClickAsObservable().
                            Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                            Subscribe(_ =>
                            {
                                GameObject rewardObj = Instantiate(DimensionRewardPopup);
                                rewardObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(rewardObj, Vector3.one);
                                var popup = rewardObj.GetComponent<GuildRaidRewardAwakeItemListController>();
                                popup.Init(GuildRaidData);
                            }).AddTo(this);


                        // Guild-raid gimmicks are keyed by quest id and placed into
                        // GuildRaidGimmickObj slots in order.
                        if (CacheManager.DimensionGimmickMasterData.ContainsKey(questId.ToString()))
                        {
                            var count = 0;
                            foreach (var gimmick in CacheManager.DimensionGimmickMasterData[questId.ToString()])
                            {
                                var gimmickIcon = Instantiate(GimmickIconPre);
                                gimmickIcon.transform.SetParent(GuildRaidGimmickObj[count].transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIcon, Vector3.one);

                                var gimmickIconCtrl = gimmickIcon.GetComponent<GimmickIconController>();
                                gimmickIconCtrl.GimmickLv = gimmick.Value.gimmick_lv;
                                gimmickIconCtrl.GimmickId = gimmick.Value.gimmick_id;
                                gimmickIconCtrl.ActiveGimmickIcon();
                                gimmickIconCtrl.Init();

                                count++;
                            }
                        }

                        // The guild-raid mission list comes from userGuildRaidMissionData, keyed
                        // by the room's difficulty id as a long.
                        var GuildRaidMissionMember = Convert.ToInt64(roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]);

                        List<int> GuildRaidMission = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(GuildRaidMissionMember);

                        if (GuildRaidMission != null)
                        {
                            for (int i = 0; i < GuildRaidMission.Count; i++)
                            {
                                if (GuildRaidMission[i] == 1)
                                {
                                    // GuildRaidMissionCheckIcon has three slots, so a longer
                                    // mission list would throw.
                                    GuildRaidMissionCheckIcon[i].SetActive(true);
                                }

                            }

                        }

                        // Guild-raid boss icons go to GuildRaidBossIcon through the same monster
                        // and base lookup chain.
                        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" +
                            Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[GuildRaidData.boss01_id.ToString()].base_id.ToString()].id) + "_tex",
                            GuildRaidBossIcon[0]));

                        if (GuildRaidData.boss02_id != 0)
                        {
                            GuildRaidBossIcon[1].gameObject.SetActive(true);

                            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[GuildRaidData.boss02_id.ToString()].base_id.ToString()].id) + "_tex", GuildRaidBossIcon[1]));
                        }
                        break;

                    // Covers the listed event types and any event type without its own case, such
                    // as a value added later to the enum.
                    case GameDataManager.EventType.Normal:
                    case GameDataManager.EventType.CollectionChange:
                    case GameDataManager.EventType.CollectionAchievement:
                    case GameDataManager.EventType.Challenge:
                    default:
                        EventIcon.SetActive(true);
                        RaidIcon.SetActive(false);

                        EventQuestObj.SetActive(true);
                        MultiQuestObj.SetActive(false);

                        if (lobbyStr.GetRoomFeverTime(roomInfo.customProperties) > 0)
                        {
                            FeverIcon.SetActive(true);
                        }

                        eventQuestNameText.text        = CacheManager.EventMultiQuestMasterData[questId][difficultyId].name;
                        eventWaveText.text             = CacheManager.EventQuestWaveMasterData[difficultyId].Count.ToString();
                        eventStaminaText.text          = CacheManager.EventMultiQuestMasterData[questId][difficultyId].stamina.ToString();

                        EventMRText.text = CacheManager.EventMultiQuestMasterData[questId][difficultyId].multi_exp.ToString();

                        if (CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light < 1)
                        {
                            EventLightLvText.text = "-";
                        }
                        else
                        {
                            EventLightLvText.text   = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_light.ToString();
                        }

                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyId.ToString()))
                        {
                            var count = 0;
                            foreach (var gimmick in CacheManager.EventQuestGimmickMasterData[difficultyId.ToString()])
                            {
                                var gimmickIcon = Instantiate(GimmickIconPre);
                                gimmickIcon.transform.SetParent(EventGimmickObj[count].transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIcon, Vector3.one);

                                var gimmickIconCtrl = gimmickIcon.GetComponent<GimmickIconController>();
                                gimmickIconCtrl.GimmickLv = gimmick.Value.gimmick_lv;
                                gimmickIconCtrl.GimmickId = gimmick.Value.gimmick_id;
                                gimmickIconCtrl.ActiveGimmickIcon();
                                gimmickIconCtrl.Init();

                                count++;
                            }
                        }

                        eventNeedMRText.text           = CacheManager.EventMultiQuestMasterData[questId][difficultyId].required_lv.ToString();
                        // Unlike the raid branches, the event type passed to the drop lookup is
                        // whatever the room reports, so one branch serves several event types.
                        int[] dropArray1e  = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyId.ToInt32(), GameDataManager.QuestType.EVENTMULTIQUEST, questId.ToInt32(), lobbyStr.GetRoomEventType(roomInfo.customProperties));
                        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(multiDropIcon[0], dropArray1e[0], dropArray1e[1]);
                        if (dropArray1e[0] == (int)ASSET_TYPE.RUNE || dropArray1e[0] == (int)ASSET_TYPE.ACCESSORY || dropArray1e[0] == (int)ASSET_TYPE.EVENT_ITEM)
                        {
                            multiDropIcon[0].GetComponent<Button>().OnClickAsObservable().
                                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                                {
                                    switch (dropArray1e[0])
                                    {
                                        case (int)ASSET_TYPE.RUNE:
                                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1e[1]);
                                            break;

                                        case (int)ASSET_TYPE.ACCESSORY:
                                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1e[1]);
                                            break;

                                        case (int)ASSET_TYPE.EVENT_ITEM:
                                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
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
                        if (dropArray2e[0] == (int)ASSET_TYPE.RUNE || dropArray2e[0] == (int)ASSET_TYPE.ACCESSORY || dropArray2e[0] == (int)ASSET_TYPE.EVENT_ITEM)
                        {
                            multiDropIcon[1].GetComponent<Button>().OnClickAsObservable().
                                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                                {
                                    switch (dropArray2e[0])
                                    {
                                        case (int)ASSET_TYPE.RUNE:
                                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2e[1]);
                                            break;

                                        case (int)ASSET_TYPE.ACCESSORY:
                                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2e[1]);
                                            break;

                                        case (int)ASSET_TYPE.EVENT_ITEM:
                                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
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
                        if (dropArray3e[0] == (int)ASSET_TYPE.RUNE || dropArray3e[0] == (int)ASSET_TYPE.ACCESSORY || dropArray3e[0] == (int)ASSET_TYPE.EVENT_ITEM)
                        {
                            multiDropIcon[2].GetComponent<Button>().OnClickAsObservable().
                                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                                {
                                    switch (dropArray3e[0])
                                    {
                                        case (int)ASSET_TYPE.RUNE:
                                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3e[1]);
                                            break;

                                        case (int)ASSET_TYPE.ACCESSORY:
                                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3e[1]);
                                            break;

                                        case (int)ASSET_TYPE.EVENT_ITEM:
                                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                                            break;
                                    }
                                }).AddTo(this);
                        }
                        else
                        {
                            multiDropIcon[2].GetComponent<Button>().enabled = false;
                        }

                        // Rare checks in this branch also pass the room's own event type.
                        if (QuestRecommendDropController.CheckRareDrop(0 , CacheManager.EventMultiQuestMasterData[questId][difficultyId].id, GameDataManager.QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[questId][difficultyId].event_id, lobbyStr.GetRoomEventType(roomInfo.customProperties)))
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

                        // Mission lookup is keyed by difficulty id, the same as the small-raid
                        // branch.
                        var eMission = Convert.ToInt64(roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]);

                        List<int> missione = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(eMission);

                        if (missione != null)
                        {
                            for (int i = 0; i < missione.Count; i++)
                            {
                                if (missione[i] == 1)
                                {
                                    eventMissionCheckIcon[i].SetActive(true);
                                }
                            }
                        }

                        // The first boss icon is always loaded, and the second only when boss02_id
                        // is nonzero.
                        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[0]));

                        if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id != 0)
                        {
                            eventBossIcon[1].gameObject.SetActive(true);
                            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", eventBossIcon[1]));
                        }

                        break;
                }

                break;
        }

        
        // The click action captures questId, difficultyId, hash and ctrlSearchRoom from Init.
        // Nothing in it runs until the row button is pressed.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, thisBtn, () =>
        {
            // The callback is handed to SetUnitSelect below and receives the id of the unit the
            // player picks.
            System.Action<long> syncSelectUnit = (id) =>
            {
                // The back button is disabled before the expiry check, so it is already off on
                // both the popup path and the connect path.
                Singleton<BackButtonManager>.Instance.SetEneble(false);

                // The EVENT_TYPE property is unboxed as int here. When it equals 2000, two time
                // checks run with the difficulty id and GuildRaid, and if either fails only the
                // event-end popup appears and no connection is made.
                if ((int)roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == 2000 && !EventTimeManager.CheckRaidEventTime(difficultyId.ToInt32(), GameDataManager.EventType.GuildRaid))
                {
                    Singleton<LobbyManager>.Instance.InstanceEventEndPopup();
                }
                else if ((int)roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == 2000 && !EventTimeManager.CheckEventTime(difficultyId.ToInt32(), GameDataManager.EventType.GuildRaid))
                {
                    Singleton<LobbyManager>.Instance.InstanceEventEndPopup();
                }
                else
                {

                    // Event rooms record the quest id as ctrlSearchRoom.questID, while every other
                    // quest type records the difficulty id in that same field.
                    if ((GameDataManager.QuestType)roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == GameDataManager.QuestType.EVENTMULTIQUEST)
                    {
                        ctrlSearchRoom.questID = questId.ToInt32();
                    }
                    else
                    {
                        ctrlSearchRoom.questID = difficultyId.ToInt32();
                    }

                    // Quest and event types come straight from the room properties, so the search
                    // controller joins with the room's settings, not the lobby's current
                    // selection.
                    ctrlSearchRoom.questType = (GameDataManager.QuestType)
                                           roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)];

                    ctrlSearchRoom.eventType = (GameDataManager.EventType)
                                           roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)];

                    // The selected unit id comes from unit selection, not from the room.
                    ctrlSearchRoom.select_unit_id = id;

                    // Joins by room name, with the password read from the room's own PASSWORD
                    // property through the shared hash.
                    ctrlSearchRoom.ConnectPhoton(roomInfo.name, roomInfo,
                                                                       hash[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString(), false , false);
                }
            };

            // LobbyManager's current quest, difficulty and types are set before unit selection
            // starts, so that flow sees this room's values.
            Singleton<LobbyManager>.Instance.nowQestID = questId.ToInt32();
            Singleton<LobbyManager>.Instance.nowDifficultyID = difficultyId.ToInt32();
            Singleton<LobbyManager>.Instance.nowQuestType = (GameDataManager.QuestType)
                                                   roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)];
            Singleton<LobbyManager>.Instance.nowEventType = (GameDataManager.EventType)
                                                   roomInfo.customProperties[new LobbyString().GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)];

            // The coroutine runs on this component, so destroying or deactivating the row stops
            // the selection flow and the callback never fires.
            StartCoroutine(Singleton<LobbyManager>.Instance.SetUnitSelect(syncSelectUnit));

            // isDown is reset as soon as the coroutine starts, not after the player finishes
            // choosing a unit.
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
    }

    /// <summary>
    /// Returns true when the player's multi rank and cleared quests allow entering the room's
    /// quest. Most false paths also call SetLimitCover with a reason. For non-event types, a
    /// missing unlock-quest name in both difficulty tables returns false with no cover text set.
    /// </summary>
    private bool CheckReleaseQuest(GameDataManager.QuestType type, int id, int difficulty, GameDataManager.EventType eventType)
    {
        if (type == GameDataManager.QuestType.EVENTMULTIQUEST)
        {

            switch (eventType)
            {

                // Raid entry depends only on MultiRankId against the min and max rank bounds,
                // where 0 means that bound is unset.
                case GameDataManager.EventType.Raid:
                    if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
                    {
                        return true;
                    }
                    else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0)
                    {
                        // With only a max bound, a rank above it is refused. For example, max 30
                        // and rank 35 shows "30以下".
                        if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            SetLimitCover(CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank.ToString() + "以下");
                            return false;
                        }

                        return true;
                    }
                    else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
                    {
                        // With only a min bound, a rank below it is refused. For example, min 10
                        // and rank 5 shows "10以上".
                        if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            SetLimitCover(CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank.ToString() + "以上");
                            return false;
                        }

                        return true;
                    }
                    else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId 
                        || CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                    {
                        SetLimitCover(CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank);
                        return false;
                    }

                    return true;
                    
                case GameDataManager.EventType.SmallRaid:
                    EventMultiQuestDataModel quest = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];

                    // Without an unlock quest, only the rank matters. A required_lv of 20 with
                    // rank 15 shows the required rank and returns false.
                    if (quest.unlock_quest_id == 0)
                    {
                        if (Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
                        {
                            return true;
                        }
                        else
                        {
                            SetLimitCover("必要MR：" + CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv);
                            return false;
                        }
                    }
                    else
                    {
                        // A user record for this quest's own id lets the player in regardless of
                        // rank.
                        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(quest.id.ToString()))
                        {
                            return true;
                        }
                        else
                        {
                            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(quest.unlock_quest_id.ToString()))
                            {
                                // An unlock quest with status 1 or higher still needs the rank
                                // requirement. The cover names the unlock quest by looking up
                                // unlock_quest_id as a difficulty key under the same quest id.
                                if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[quest.unlock_quest_id.ToString()].status >= 1 &&
                                    Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
                                {
                                    return true;
                                }
                                SetLimitCover(CacheManager.EventMultiQuestMasterData[id.ToString()][quest.unlock_quest_id.ToString()].name + "をクリア\n必要MR：" + CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv);
                                return false;
                            }
                            else
                            {
                                // With no record of the unlock quest at all, the cover text is the
                                // same as when it is present but not yet cleared.
                                SetLimitCover(CacheManager.EventMultiQuestMasterData[id.ToString()][quest.unlock_quest_id.ToString()].name + "をクリア\n必要MR：" + CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv);
                                return false;
                            }
                        }
                    }

                case GameDataManager.EventType.GuildRaid:
                    // A guild id of 0 means the player belongs to no union, which blocks guild
                    // raids before any quest condition is checked.
                    if (Singleton<GameDataManager>.Instance.userGuildData.Data.id == 0)
                    {
                        SetLimitCover("ユニオンに所属しておりません");
                        return false;
                    }
                    else
                    {
                        // RequiredConditions returns an empty string when entry is allowed. Any
                        // other text is shown as the cover. It is called with the difficulty first
                        // and the id second, and the second call produces the displayed text.
                        if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(difficulty, id) != string.Empty)
                        {
                            SetLimitCover(Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(difficulty, id));
                            return false;
                        }
                        return true;
                    }

                case GameDataManager.EventType.Normal:
                case GameDataManager.EventType.CollectionChange:
                case GameDataManager.EventType.CollectionAchievement:
                case GameDataManager.EventType.Challenge:
                default:
                    // The default event branch applies the same unlock and rank rules as SmallRaid
                    // to the EventMultiQuestMasterData record.
                    EventMultiQuestDataModel normalQuest = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];

                    if (normalQuest.unlock_quest_id == 0)
                    {
                        if (Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
                        {
                            return true;
                        }
                        else
                        {
                            SetLimitCover("必要MR：" + CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv);
                            return false;
                        }
                    }
                    else
                    {
                        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(normalQuest.id.ToString()))
                        {
                            return true;
                        }
                        else
                        {
                            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(normalQuest.unlock_quest_id.ToString()))
                            {
                                if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[normalQuest.unlock_quest_id.ToString()].status >= 1 &&
                                    Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
                                {
                                    return true;
                                }
                                SetLimitCover(CacheManager.EventMultiQuestMasterData[id.ToString()][normalQuest.unlock_quest_id.ToString()].name + "をクリア\n必要MR：" + CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv);
                                return false;
                            }
                            else
                            {
                                SetLimitCover(CacheManager.EventMultiQuestMasterData[id.ToString()][normalQuest.unlock_quest_id.ToString()].name + "をクリア\n必要MR：" + CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv);
                                return false;
                            }
                        }
                    }
            }
        }
        else
        {
            // Every non-event quest type is checked against MultiQuestMasterData keyed by
            // difficulty then id. An unlock_quest of 0 means the quest is always open.
            if (CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == 0)
            {
                return true;
            }
            else if (CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == -1)
            {
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
                {
                    return true;
                }
                else
                {
                    // Both rank and points must match exactly. If the category's limit_lv is 50,
                    // the player needs MultiRankId 50 and Multi_rank_point equal to the point
                    // value stored for rank 50; one point more or less fails.
                    if (Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv &&
                        Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv.ToString()].point)
                    {
                        return true;
                    }
                    else
                    {
                        SetLimitCover("必要MR：" + CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv);
                        return false;
                    }
                }
            }
            else
            {
                // Any other unlock_quest is the id of a prerequisite quest. A record for this
                // quest itself is enough to enter.
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
                {
                    return true;
                }
                else
                {
                    if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()))
                    {
                        // Otherwise the prerequisite needs status 1 or higher and the player's
                        // rank must reach required_lv.
                        if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].status >= 1 &&
                            Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv)
                        {
                            return true;
                        }
                        else
                        {
                            // The prerequisite's name is looked up first in the same difficulty.
                            // If it is not there, the previous difficulty is tried: for difficulty
                            // 3 the lookup uses key "2". If neither holds it, no cover is shown
                            // but false is still returned.
                            if (CacheManager.MultiQuestMasterData[difficulty.ToString()].ContainsKey(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()))
                            {
                                SetLimitCover(CacheManager.MultiQuestMasterData[difficulty.ToString()][CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].name + "をクリア\n必要MR：" + CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv);
                            }
                            else
                            {
                                var difficultyText = (difficulty - 1);
                                if (CacheManager.MultiQuestMasterData.ContainsKey(difficultyText.ToString()))
                                {
                                    SetLimitCover(CacheManager.MultiQuestMasterData[difficultyText.ToString()][CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].name + "をクリア\n必要MR：" + CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv);
                                }
                            }

                            return false;
                        }
                    }
                    else
                    {
                        // Without any record of the prerequisite, the same two-step name lookup
                        // builds the cover text.
                        if (CacheManager.MultiQuestMasterData[difficulty.ToString()].ContainsKey(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()))
                        {
                            SetLimitCover(CacheManager.MultiQuestMasterData[difficulty.ToString()][CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].name + "をクリア\n必要MR：" + CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv);
                        }
                        else
                        {
                            var difficultyText = (difficulty - 1);
                            if (CacheManager.MultiQuestMasterData.ContainsKey(difficultyText.ToString()))
                            {
                                SetLimitCover(CacheManager.MultiQuestMasterData[difficultyText.ToString()][CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].name + "をクリア\n必要MR：" + CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv);
                            }
                        }

                        return false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the cover and replaces its text. Nothing in this class hides the cover again, so once
    /// shown it stays for the row's lifetime.
    /// </summary>
    private void SetLimitCover(string text)
    {
        LimitCover.SetActive(true);

        LimitText.text = text;
    }

    /// <summary>
    /// Applies the same drop-icon tap rule that Init writes out inline for each slot. It returns
    /// without changes when the button or the data is null.
    /// </summary>
    private void SetDropButtonEvent(Button button, int[] data)
    {
        if (button == null || data == null)
        {
            return;
        }

        // Index 1 is read inside the click handler, so arrays shorter than two entries are
        // rejected up front.
        if (data.Length < 2)
        {
            return;
        }

        if(data[0] == (int)ASSET_TYPE.RUNE 
        || data[0] == (int)ASSET_TYPE.ACCESSORY 
        || data[0] == (int)ASSET_TYPE.EVENT_ITEM)
        {
            // The filter ignores multi-touch and Escape, and the subscription is disposed together
            // with this component.
            button.OnClickAsObservable().
                Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                Subscribe(_ =>
                {
                    switch (data[0])
                    {
                        case (int)ASSET_TYPE.RUNE:
                            Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, data[1]);
                            break;

                        case (int)ASSET_TYPE.ACCESSORY:
                            Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, data[1]);
                            break;

                        case (int)ASSET_TYPE.EVENT_ITEM:
                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                            break;
                    }
                }).AddTo(this);
        }
        else
        {
            // Non-detail drop types get a disabled Button, so their icon stays visible but does
            // not react to taps.
            button.enabled = false;
        }
    }
}
