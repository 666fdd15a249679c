/*
 * Fills one guild raid room list entry from the custom properties of a Photon RoomInfo and wires
 * its buttons. Init reads the leader unit, job list, names, quest id and difficulty id from the
 * room hash. It starts coroutines that load icons into RawImages and shows a limit cover when the
 * requirement check returns a message. For a guild raid event multi quest it also fills the
 * dimension panel from cached master data. The entry button runs unit selection, whose callback
 * checks event time and then either shows an end popup or joins the room through the search
 * controller.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.UI;
using UniRx;
using ExitGames.Client.Photon;
using Photon;

public class GuildRaidRoomListObjectController : MonoBehaviourCustom
{
    /// <summary>
    /// Init reads this throughout, including inside the click callbacks, so it must be assigned
    /// before Init runs.
    /// </summary>
    public RoomInfo roomInfo;
    public Text userNameText;
    public Text roomNameText;
    public RawImage UnitIcon;
    public RawImage JobIcon;
    public GameObject[] OnIcon          = new GameObject[4];    // ジョブアイコンを4つまで表示する
    public Button thisBtn;
    public GameObject MultiObj;

    public GameObject DimensionObj;

    public Text dimensionQuestNameText;
    public Text dimensionWaveText;
    public Text dimensionRecommendText;
    public Text dimensionStaminaText;
    public Text dimensionNeedMRText;
    
    /// <summary>
    /// Slot 0 always gets boss01; slot 1 is activated only when boss02_id is non-zero.
    /// </summary>
    public RawImage[] dimensionBossIcon = new RawImage[2];

    public GameObject dimensionClearIcon;
    public GameObject dimensionCompleteIcon;

    public RawImage[] dimensionDropIcon = new RawImage[3];
    /// <summary>
    /// Slot i is turned on when entry i of the mission data for this difficulty equals 1.
    /// </summary>
    public GameObject[] dimensionMissionCheckIcon = new GameObject[3];

    public GameObject DimensionIcon;

    public Text DimensionMRText;
    public GameObject LimitCover;
    public Text LimitText;

    public GameObject   GimmickIconPre;

    /// <summary>
    /// Parents for gimmick icons; the n-th gimmick enumerated from master data goes under slot n.
    /// </summary>
    public GameObject[] GimmickObj;

    public GameObject[]     DropRareIcon = new GameObject[3];       // ドロップアイコンのレア表示

    public Text LightLvText;

    public Button DimensionRewardBtn;
    /// <summary>
    /// Prefab instantiated anew on each reward button click and parented to the UI canvas.
    /// </summary>
    public GameObject DimensionRewardPopup;
    public GameObject DropItemBase;

    /// <summary>
    /// Builds the whole entry from roomInfo and captures ctrl so the join callback can set its
    /// quest fields and connect.
    /// </summary>
    public void Init(GuildRaidRoomSearchController ctrl)
    {
        var lobbyStr = new LobbyString();
        // The job property is one comma-joined string, for example "3,5,", which splits into "3",
        // "5" and an empty entry.
        var jobs = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOBS)].ToString().Split( new[] { ',' } );
        var hash = roomInfo.customProperties;

        // The leader unit id and skin choose the unit icon asset; the unit id also keys
        // UnitMasterData to find the job_id for the job icon.
        var unitId = lobbyStr.GetRoomLeaderUnit( hash );
        var unitSkinId = lobbyStr.GetRoomLeaderUnitSkinID( hash );
        UnitAssetPath unitArtsAsset = new UnitAssetPath( unitId, unitSkinId );
        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle( GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath( unitArtsAsset ), UnitIcon ));
        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle( "/Image/icon/job_mini/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID( CacheManager.UnitMasterData[ unitId.ToString() ].job_id ) + "_mini_tex", JobIcon ));
        
        var onIdx = 0;
        foreach ( var job in jobs )
        {
            // Empty entries are skipped without using a slot, so "3,,5" fills slots 0 and 1.
            if ( job == string.Empty )
                continue;
            // Checked before activating a slot, so a fifth job is dropped rather than indexing
            // past OnIcon.
            if ( onIdx >= 4 )
                break;
            OnIcon[ onIdx ].SetActive( true );
            // Convert.ToInt32 throws FormatException on a non-numeric job entry.
            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle( "/Image/icon/job_mini/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID( Convert.ToInt32(job) ) + "_mini_tex", OnIcon[onIdx].GetComponent<RawImage>() ));
            onIdx++;
        }
        userNameText.text = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME)].ToString();
        roomNameText.text = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.ROOM_NAME)].ToString();

        var questId = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
        var difficultyId = roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();

        // A non-empty result is treated as a blocking reason and shown as text on the cover; the
        // entry is still built and its button still wired.
        var canChallenge = Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(difficultyId.ToInt32(), questId.ToInt32());
        if (canChallenge != string.Empty) { SetLimitCover( canChallenge ); }
            
        // The quest type is stored as a boxed int, so it is unboxed to int before the enum cast;
        // only event multi quest with the GuildRaid event type changes the layout.
        switch((GameDataManager.QuestType)(int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)]) {
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                switch((GameDataManager.EventType)(int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]) {
                    case GameDataManager.EventType.GuildRaid:
                        MultiObj.SetActive(false);
                        DimensionIcon.SetActive(true);
                        DimensionObj.SetActive(true);

                        // Master data is keyed first by difficulty id, then by quest id, both as
                        // strings.
                        var getDimensionQuestDataModel = CacheManager.DimensionQuestMasterData[difficultyId][questId];

                        dimensionQuestNameText.text = getDimensionQuestDataModel.name;
                        // The wave count shown is the number of wave records stored for this quest
                        // id.
                        dimensionWaveText.text = CacheManager.DimensionWaveMasterData[questId].Count.ToString();
                        dimensionStaminaText.text = getDimensionQuestDataModel.stamina.ToString();
                        dimensionNeedMRText.text = getDimensionQuestDataModel.required_lv.ToString();

                        // A required light below 1 is shown as "-", so 0 gives "-" and 2 gives
                        // "2".
                        if (getDimensionQuestDataModel.required_light < 1) {
                            LightLvText.text = "-";
                        } else {
                            LightLvText.text = getDimensionQuestDataModel.required_light.ToString();
                        }

                        DimensionRewardBtn.gameObject.SetActive(true);
                        DropItemBase.SetActive(false);
                        // Clicks with two or more touches, or while Escape is held, are ignored;
                        // AddTo ties the subscription to this component's lifetime.
                        DimensionRewardBtn.OnClickAsObservable().Where(_=> (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
                            .Subscribe(_ =>
                        {

                            // The captured quest model is passed to the popup so it lists that
                            // quest's rewards.
                            var popup = Instantiate(DimensionRewardPopup);
                            popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
                            popup.GetComponent<GuildRaidRewardAwakeItemListController>().Init(getDimensionQuestDataModel);

                        }).AddTo(this);

                        // ギミック処理 表示可能なギミックは3つまで
                        if (CacheManager.DimensionGimmickMasterData.ContainsKey(questId.ToString())) {
                            // The counter selects the next GimmickObj slot in the enumeration
                            // order of the gimmick dictionary.
                            int count = 0;
                            foreach (var gimmick in CacheManager.DimensionGimmickMasterData[questId.ToString()]) {
                                var obj = Instantiate(GimmickIconPre);
                                obj.transform.SetParent(GimmickObj[count].transform);
                                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                                var gimmickCtrl = obj.GetComponent<GimmickIconController>();
                                gimmickCtrl.GimmickLv = gimmick.Value.gimmick_lv;
                                gimmickCtrl.GimmickId = gimmick.Value.gimmick_id;
                                gimmickCtrl.ActiveGimmickIcon();
                                gimmickCtrl.Init();
                                count++;
                            }
                        }

                        // 達成条件の表示
                        var difiId = Convert.ToInt64( roomInfo.customProperties[lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.DIFFICULTY_ID )] );
                        // Mission flags are looked up by the difficulty id read again as a long; a
                        // null result leaves every check icon off.
                        List<int> checkIds = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData( difiId );
                        if ( checkIds != null ) {
                            for ( int i = 0; i < checkIds.Count; i++ ) {
                                // Only a flag equal to 1 turns on the check at the same position.
                                if ( checkIds[i] == 1 ) {
                                    dimensionMissionCheckIcon[i].SetActive( true );
                                }
                            }
                        }

                        // The boss id is resolved through MonsterMasterData to a base_id, then
                        // through MonsterBaseMasterData to the id that ConvertID turns into the
                        // icon path.
                        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle( "/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID( CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[getDimensionQuestDataModel.boss01_id.ToString()].base_id.ToString()].id) + "_tex", dimensionBossIcon[0]));

                        // A boss02_id of zero means there is no second boss, so slot 1 is left as
                        // it is.
                        if (getDimensionQuestDataModel.boss02_id != 0) {
                            dimensionBossIcon[1].gameObject.SetActive(true);
                            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle( "/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID( CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[getDimensionQuestDataModel.boss02_id.ToString()].base_id.ToString()].id) + "_tex", dimensionBossIcon[1]));
                        }

                        break;
                }
                break;
        }

        // Uses the same touch and Escape filter as the reward button.
        thisBtn.OnClickAsObservable().Where(x => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))).Subscribe(a => 
        {
            // Runs after SetUnitSelect hands back the id of the chosen unit.
            Action<long> func = (long id) =>
            {
                // The raid time check runs first and its failure returns to the Guild scene; a
                // failed general event time check only shows the popup; the room is joined only
                // when both pass.
                if (EventTimeManager.CheckRaidEventTime(difficultyId.ToInt32(), GameDataManager.EventType.GuildRaid) == false) {
                    Singleton<GuildRaidController>.Instance.CtrlInstance.InstanceEventEndPopup(()=> {
                        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
                    });
                } else if (EventTimeManager.CheckEventTime(difficultyId.ToInt32(), GameDataManager.EventType.GuildRaid) == false) {
                    Singleton<GuildRaidController>.Instance.CtrlInstance.InstanceEventEndPopup(null);
                } else {
                    // Event multi quests identify the quest by quest id; other types use the
                    // difficulty id as questID.
                    if ( (int)roomInfo.customProperties[ lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.QUEST_TYPE ) ] == (int)GameDataManager.QuestType.EVENTMULTIQUEST )
                        ctrl.questID = questId.ToInt32();
                    else
                        ctrl.questID = difficultyId.ToInt32();
                    ctrl.questType = (GameDataManager.QuestType)(int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)];
                    ctrl.eventType = (GameDataManager.EventType)(int)roomInfo.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)];
                    ctrl.select_unit_id = id;
                    // The raid room status is reset before connecting so the join starts from
                    // NONE.
                    Singleton<GuildRaidController>.Instance.raidRoomStatus = GuildRaidController.RaidRoomStatus.NONE;
                    // The password comes from the room hash captured when Init ran, not from a
                    // fresh read.
                    ctrl.ConnectPhoton( roomInfo.name, roomInfo, hash[ lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.PASSWORD ) ].ToString(), false, false );
                }
            };
            // Stored before the selection coroutine starts, so the quest id is already set while
            // the unit is being chosen.
            Singleton<GuildRaidController>.Instance.CtrlData.GuildRaidQuestId = questId.ToInt32();
            StartCoroutine(Singleton<GuildRaidController>.Instance.SetUnitSelect(func));
        });
    }

    /// <summary>
    /// data[0] is an asset type and data[1] an id; null arguments or fewer than two entries leave
    /// the button unchanged.
    /// </summary>
    private void SetDropButtonEvent(Button button, int[] data)
    {
        if(button == null || data == null)   return;
        if(data.Length < 2)   return;
        
        if(data[0] == (int)ASSET_TYPE.RUNE || data[0] == (int)ASSET_TYPE.ACCESSORY || data[0] == (int)ASSET_TYPE.EVENT_ITEM)
        {
            button.OnClickAsObservable().Where(x => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))).Subscribe(_ => 
            {
                switch(data[0])
                {
                    case (int)ASSET_TYPE.RUNE:
                        RuneExtension.OpenRunePopup(Singleton<Guild.GuildObjects>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, data[1]);
                        break;
                    case (int)ASSET_TYPE.ACCESSORY:
                        AccessoryExtension.OpenAccePop(Singleton<Guild.GuildObjects>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, data[1]);
                        break;
                    case (int)ASSET_TYPE.EVENT_ITEM:
                        // Unlike the rune and accessory cases, the event item popup is opened
                        // without data[1].
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<Guild.GuildObjects>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            // Asset types without a detail popup get a disabled button, so a click does nothing.
            button.enabled = false;
        }
    }

    /// <summary>
    /// Returns false only for a GuildRaid event multi quest whose requirement check yields a
    /// message; every other type or event returns true.
    /// </summary>
    private bool CheckReleaseQuest(GameDataManager.QuestType type, int id, int difficulty, GameDataManager.EventType eventType)
    {
        if(type == GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            switch(eventType)
            {
                case GameDataManager.EventType.GuildRaid:
                    if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(difficulty, id) != string.Empty)
                    {
                        return false;
                    }
                    break;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Activates the cover and shows the requirement message passed from Init.
    /// </summary>
    private void SetLimitCover( string text ) {
        this.LimitCover.SetActive( true );
        this.LimitText.text = text;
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
