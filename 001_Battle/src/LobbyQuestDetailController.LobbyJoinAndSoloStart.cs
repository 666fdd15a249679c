/*
 * Starts a multiplayer quest in one of two ways: by creating a hidden Photon room once the lobby
 * is joined, or by starting a solo run of a multiplayer quest through a server request. The room
 * path reads the pending roomSetting and the local player's Photon custom properties, and turns
 * them into room properties through MultiPropertyManager. The solo path builds a four-slot party
 * from the current party data and posts it with the quest ids and assist item ids. If the request
 * succeeds, its callback stores the quest data in GameDataManager, plays the leader's transition
 * voice and switches to the Battle scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using UniRx;

public partial class LobbyQuestDetailController : MonoBehaviourCustom {
    /// <summary>
    /// Holds the name, password and rank limit that OnJoinedLobby copies into the new room's
    /// properties; the fields default to empty strings, 0 and false.
    /// </summary>
    private class RoomSetting {
        public string roomName = string.Empty;
        public string passward = string.Empty;
        public int limitRank = 0;
        public bool limitRankSwitch = false;
    }

    /// <summary>
    /// Photon calls this after the lobby is joined; it only creates a room when the controller is
    /// initialised and the join did not come from chat.
    /// </summary>
    void OnJoinedLobby()
    {
        // Lobbyメニューよりの呼出と判定.
        if(!IsInit)
        {
            return;
        }

        if(Singleton<GameChatManager>.Instance.IsBattleJoinFromChat){
            return;
        }
        
        // These flags are set before InitPlayer and room creation: the message queue resumes,
        // player objects stay when a player leaves, and clients load scenes themselves rather than
        // following the master.
        PhotonNetwork.isMessageQueueRunning = true;
        PhotonNetwork.autoCleanUpPlayerObjects = false;
        PhotonNetwork.automaticallySyncScene = false;

        Singleton<LobbyManager>.Instance.InitPlayer(select_unit_id, EventType);

        // These locals follow the parameter order of SetRoomHash, so each value lands in the slot
        // its position gives it; note that rank and passward are both read from the JOB player
        // property, once as an int and once as a string.
        string roomName = roomSetting.passward;
        int rankMax = roomSetting.limitRank;
        int rank = System.Convert.ToInt32(PhotonNetwork.player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.JOB)]);
        string passward = PhotonNetwork.player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.JOB)].ToString();
        string questName = roomSetting.roomName;
        string UserName = Singleton<UserDataController>.Instance.UserName;
        string UserId = PhotonNetwork.player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)].ToString();
        string UserIconId = Singleton<UserDataController>.Instance.IconId.ToString();
        GameDataManager.QuestType questType = IsEvent ? GameDataManager.QuestType.EVENTMULTIQUEST : GameDataManager.QuestType.MULTIQUEST;
        int leaderUnit = (int)lobbyStr.GetPlayerLeaderUnit(PhotonNetwork.player.customProperties);
        int skinID = lobbyStr.GetPlayerUnitSkinID(PhotonNetwork.player.customProperties);
        int awakening = lobbyStr.GetPlayerUnitAwakening(PhotonNetwork.player.customProperties);

        // 設定
        RoomOptions roomOptions = new RoomOptions();
        // The room is created both invisible and closed, so it does not appear in lobby listings
        // and does not accept joins until other code opens it.
        roomOptions.isVisible = false; 
        roomOptions.isOpen = false;
        roomOptions.maxPlayers = (byte)4;
        roomOptions.customRoomProperties = Singleton<MultiPropertyManager>.Instance.SetRoomHash(
            roomName, QuestId, DifficultyID, rankMax,roomSetting.limitRankSwitch,leaderUnit, rank, passward,
            questName, UserName, questType, EventType, Singleton<GameDataManager>.Instance.userMultiFeverTimeNum, UserId, UserIconId, skinID, awakening);
        roomOptions.customRoomPropertiesForLobby = Singleton<MultiPropertyManager>.Instance.SetRoomString();
        
        long unixTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();

        // The room name is the user id followed directly by the current unix time, with no
        // separator; for example, id 42 at time 1000 gives "421000".
        CreateRoom(Singleton<UserDataController>.Instance.Id.ToString() + unixTime.ToString(), roomOptions);
    }
    public void CreateBBS(int quest_id, GameDataManager.QuestType quest_type, int difficultyID, GameDataManager.EventType event_type)
    {
        // Always creates the board with 0 and false as the last two arguments.
        Singleton<BBSInstance>.Instance.CreateBBSMain(quest_id, quest_type, difficultyID, event_type, 0, false);
    }
    void SoloMultiAction(GameDataManager.QuestType quest_Type, GameDataManager.EventType event_Type, int qId, int eId, int dId,MultiQuestDataModel multi_model, EventMultiQuestDataModel event_model, RaidQuestDataModel raid_model)
    {
        // Runs SoloMultiBattle as a coroutine on this MonoBehaviour, so the flow stops if the
        // object is disabled or destroyed.
        StartCoroutine(SoloMultiBattle(quest_Type, event_Type, qId, eId, dId, multi_model, event_model, raid_model));
    }
    IEnumerator SoloMultiBattle(GameDataManager.QuestType quest_Type, GameDataManager.EventType event_Type, int qId, int eId, int dId, MultiQuestDataModel multi_model, EventMultiQuestDataModel event_model, RaidQuestDataModel raid_model)
    {
        // Four-slot arrays, one per party position; empty positions keep the default 0.
        long[] player = new long[4];
        int[] unitID = new int[4];
        long[] unitUniqueID = new long[4];
        // leaderIndex is 1-based, so leaderIndex 2 puts the user's id in player[1]; a leaderIndex
        // of 0 would be out of range.
        player[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex - 1] = Singleton<UserDataController>.Instance.Id;

        // The master unit id is looked up only for a filled slot, because an id of 0 is not a key
        // in userUnitData; the unique id is copied either way, so an empty slot sends 0.
        if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id != 0)
        {
            unitID[0] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id].unit_id;
        }
        unitUniqueID[0] = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id;
        if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id != 0)
        {
            unitID[1] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id].unit_id;
        }

        unitUniqueID[1] = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id;

        if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id != 0)
        {
            unitID[2] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id].unit_id;
        }
        unitUniqueID[2] = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id;
        if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id != 0)
        {
            unitID[3] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id].unit_id;
        }

        unitUniqueID[3] = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id;

        System.Collections.Generic.Dictionary<string, string> QueryParams = new System.Collections.Generic.Dictionary<string, string>();
        string url = string.Empty;
        // For a plain multi quest qid carries qId, while for event and raid quests qid carries dId
        // and eid carries eId; any other quest type leaves url empty and sends no qid.
        switch (quest_Type)
        {
            case GameDataManager.QuestType.MULTIQUEST:
                url = startMultiHostUrl;//ソロマルチクエスト
                QueryParams.Add("qid", qId.ToString());
                break;
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                switch (event_Type)
                {
                    case GameDataManager.EventType.Raid:
                        url = startRaidEventHostUrl;
                        QueryParams.Add("qid", dId.ToString());
                        QueryParams.Add("eid", eId.ToString());
                        break;
                    default:
                        url = startEventHostUrl;//ソロマルチクエスト
                        QueryParams.Add("qid", dId.ToString());
                        QueryParams.Add("eid", eId.ToString());
                        break;
                }
                break;
         }
        // Every member slot, filled or empty, is sent with the current user's id, since a solo run
        // has only the local player.
        QueryParams.Add("members[0][id]", unitUniqueID[0].ToString());
        QueryParams.Add("members[0][user_id]", Singleton<UserDataController>.Instance.Id.ToString());
        QueryParams.Add("members[1][id]", unitUniqueID[1].ToString());
        QueryParams.Add("members[1][user_id]", Singleton<UserDataController>.Instance.Id.ToString());
        QueryParams.Add("members[2][id]", unitUniqueID[2].ToString());
        QueryParams.Add("members[2][user_id]", Singleton<UserDataController>.Instance.Id.ToString());
        QueryParams.Add("members[3][id]", unitUniqueID[3].ToString());
        QueryParams.Add("members[3][user_id]", Singleton<UserDataController>.Instance.Id.ToString());
        // pidx is the 0-based leader position, computed the same way as the player index above.
        QueryParams.Add("pidx", (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex - 1).ToString());
        QueryParams.Add("effect1", Singleton<QuestAssistItemController>.Instance.AutoBattleItemId.ToString());
        QueryParams.Add("effect2", Singleton<QuestAssistItemController>.Instance.DropItemItemId.ToString());
        QueryParams.Add("effect3", Singleton<QuestAssistItemController>.Instance.SoulDropItemId.ToString());
        //solo
        QueryParams.Add("solo", "1");


        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        // The coroutine waits until the request and its callback have finished; the loading window
        // opened above is closed only on the success path of the callback.
        yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer(url, QueryParams, true, (NetworkManager.NetworkResponse res) =>
            {
                // NetworkManagerに抜けさせる設計にすると第二引数の意味がなく、
                // ErrorResultにすると、報酬を受け取る処理が発生するので、
                // 今以外この部分にULエラーのために処理を書く場所がない
                if (res.Error != null)
                {
                    return;
                }
                // By default _eid is qId; only the non-raid event branch replaces it with eId. The
                // initial time limit, background id and continue-cost values are overwritten in
                // every branch below.
                int _eid = qId;
                int _did = dId;
                int _type = (int)quest_Type;
                string _name = string.Empty;
                int _timelimit = 10;
                int _bg_id = 1;
                int _continucostitem = 0;
                GameDataManager.EventType _eventtype = event_Type;

                if (_type == (int)GameDataManager.QuestType.MULTIQUEST)
                {
                    _name = multi_model.name;
                    _timelimit = multi_model.timelimit;
                    _bg_id = multi_model.bg_id;
                    // The key order differs between masters: multi quest data is indexed
                    // [dId][qId], while raid and event data are indexed [qId][dId]. An
                    // auto_disable of 1 gives 0, and any other value gives 1.
                    _continucostitem = CacheManager.MultiQuestMasterData[dId.ToString()][qId.ToString()].auto_disable == 1 ? 0 : 1;
                }
                else
                {
                    switch (event_Type)
                    {
                        case GameDataManager.EventType.Raid:
                            _name = raid_model.name;
                            // A raid takes its time limit from the server response held in
                            // BattleConnectData, not from the raid model.
                            _timelimit = Singleton<BattleConnectData>.Instance.TimeLimit;
                            _bg_id = raid_model.bg_id;
                            _continucostitem = CacheManager.RaidQuestMasterData[qId.ToString()][dId.ToString()].auto_disable == 1 ? 0 : 1;
                            break;
                        default:
                            _eid = eId;
                            _name = event_model.name;
                            _timelimit = event_model.time_limit;
                            _bg_id = event_model.bg_id;
                            _continucostitem = CacheManager.EventMultiQuestMasterData[qId.ToString()][dId.ToString()].auto_disable == 1 ? 0 : 1;
                            break;
                    }
                }



                // A slot gets the user's id only when it holds a unit, so empty slots stay 0,
                // matching unitID.
                long[] unit_user_id = new long[4];
                for (int i = 0; i < unit_user_id.Length; i++)
                {
                    if (unitID[i] != 0)
                    {
                        unit_user_id[i] = Singleton<GameDataManager>.Instance.userData.Id;
                    }
                    else
                    {
                        unit_user_id[i] = 0;
                    }
                }
				// The flag for effect i is 1 when userEffectData has an entry keyed by i+1 as a
				// string ("1" to "3"), otherwise 0.
				int[] effectData = new int[3];
				for (int i = 0; i < 3; i++) {
					if (Singleton<GameDataManager>.Instance.userEffectData.GetData((i+1).ToString()) != null) {
						effectData [i] = 1;
					} else {
						effectData [i] = 0;
					}
				}
                // This saves the quest, party, room id, shard and leader data that the battle
                // scene will read, so it must happen before the scene change below.
                Singleton<GameDataManager>.Instance.SetQuestData(0,_eid, _did, _type, _bg_id, _name, player, unitID, unitUniqueID, 0,
                    Singleton<BattleConnectData>.Instance.roomId, Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex,
                    unit_user_id, _timelimit, _eventtype,effectData,string.Empty,0, Singleton<BattleConnectData>.Instance.Shard_Index,null,_continucostitem, 0, 1, 0, 0,0,0
                    );

                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                playBattleTransitionVoice();
                // The solo battle manager is started before the scene changes to Battle.
                Singleton<Battle.ReturnSoloBattleManager>.Instance.StartBattle(true);
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Battle);
            }
        , false));
    }

    private void playBattleTransitionVoice()
    {
        // The leader is taken from UnitMainV2Data's cloned party at CurrentPartyNum, not from the
        // partyData entry used for the request, so the voice follows that clone's leader. The
        // leader's user unit id is mapped to its master unit id before the voice is played.
        PartyData clone = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum];
        long userUnitDataId = clone.GetleaderId(clone.leaderIndex);
        int unitID = Singleton<GameDataManager>.Instance.userUnitData.Data[userUnitDataId].unitDM.id;
        Singleton<CriSoundInstaller>.Instance.PlayBattleTransitionVoice(unitID);
    }
}
