/*
 * Lists joinable multiplayer rooms from the Photon lobby and joins the one the player picks.
 * Photon callbacks set IsReceivedRoomListUpdate once Init has run, and the coroutines wait on that
 * flag before they read PhotonNetwork.GetRoomList. GetRoomList shuffles the rooms and keeps those
 * that have every required custom property and pass CheckInRoom (open status, fewer than four
 * players, quest unlocked and in time, rank in range), stopping at twenty. MakeRoomList then
 * builds one row per kept room. ConnectRoom rechecks the chosen room before calling JoinRoom, and
 * each failure ends in OnPhotonJoinRoomFailedCoroutine, which disconnects and shows a popup chosen
 * by error code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Guild
{
    /// <summary>
    /// Room rows are children of Content, copied from RoomBase. NonRoomObj takes their place when
    /// no room qualifies.
    /// </summary>
    public class GuildSearchRoomController : MonoBehaviourCustom
    {
        /// <summary>
        /// Cap on the rows GetRoomList returns. The list is shuffled first, so when more rooms
        /// qualify, a random twenty of them are shown.
        /// </summary>
        private const int roomLimit = 20;
        public GameObject RoomBase;
        public GameObject Content;
        public Scrollbar scrollBar;
        public Button UpdateBtn;
        public Button CloseBtn;
        public GameObject NonRoomObj;

        /// <summary>
        /// Gate for every Photon callback here. Until Init sets it, room list updates, lobby joins,
        /// room joins and join failures are all ignored.
        /// </summary>
        private bool IsInit = false;
        /// <summary>
        /// Set by OnReceivedRoomListUpdate and awaited by InitCoroutine, UpdateRoom and
        /// ConnectRoom. OnJoinedLobby, MakeRoomList and UpdateRoom clear it, so the next wait needs
        /// a fresh update.
        /// </summary>
        private bool IsReceivedRoomListUpdate = false;

        /// <summary>
        /// Handle of the transition sound started in ConnectRoom. OnJoinedRoom stops it once the
        /// room has been entered.
        /// </summary>
        private CriAtomExPlayback PlayBack;

        private static Dictionary<string, int> ggh;

        /// <summary>
        /// Supplies the custom-property key for each ROOM_PROPATY value and reads quest type, event
        /// type and quest ID out of a room's properties. Init replaces it with a new instance.
        /// </summary>
        private LobbyString lobbyStr = new LobbyString();

        /// <summary>
        /// Photon room-list callback. It only raises the flag, and the waiting coroutines read the
        /// list themselves. Joins started from chat, and calls made before Init, leave the flag
        /// untouched, so those coroutines keep waiting.
        /// </summary>
        private void OnReceivedRoomListUpdate()
        {
            if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
            {
                return;
            }

            if (!IsInit)
            {
                return;
            }

            IsReceivedRoomListUpdate = true;
        }

        /// <summary>
        /// Publishes the user's name and custom player properties to Photon. OnJoinedLobby calls
        /// this each time the lobby is joined.
        /// </summary>
        public void InitPlayer()
        {
            PhotonNetwork.playerName = Singleton<UserDataController>.Instance.UserName;
            PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetPlayerHash());
        }

        /// <summary>
        /// Must run before any callback here can have an effect, since each callback returns early
        /// while IsInit is false.
        /// </summary>
        public void Init()
        {
            IsInit = true;
            lobbyStr = new LobbyString();
        }

        /// <summary>
        /// Waits for the first room list. Then, if still connected, it disconnects before
        /// registering the back action and removing the loading window.
        /// </summary>
        private IEnumerator InitCoroutine()
        {
            while (!IsReceivedRoomListUpdate)
            {
                yield return 0;
            }

            List<RoomInfo> roomList = new List<RoomInfo>();

            // Polls each frame until the state leaves Connected, so the back action is registered
            // only after the client has left the server.
            if (PhotonNetwork.connectionState == ConnectionState.Connected)
            {
                PhotonNetwork.Disconnect();

                while (PhotonNetwork.connectionState == ConnectionState.Connected)
                {
                    yield return 0;
                }
            }

            // The back button destroys this panel's GameObject. The second callback does nothing.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Destroy(this.gameObject);
                return;
            }, () => { });

            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }

        /// <summary>
        /// Refresh path: waits for a room list, filters it with GetRoomList and redraws it through
        /// UpdateRoomList. It clears the flag only after the redraw, so a later refresh has to wait
        /// for a new update.
        /// </summary>
        private IEnumerator UpdateRoom()
        {
            while (!IsReceivedRoomListUpdate)
            {
                yield return 0;
            }

            var updateRoomList = GetRoomList();

            // Waits for the whole redraw, including its own disconnect step, before the flag is
            // cleared.
            yield return StartCoroutine(UpdateRoomList(updateRoomList));
            IsReceivedRoomListUpdate = false;

            // isDisconnect is true only while waiting for the disconnect to finish. Afterwards
            // LobbyButtonManager.isDown is also cleared.
            if (PhotonNetwork.connectionState == ConnectionState.Connected)
            {
                Singleton<LobbyManager>.Instance.isDisconnect = true;
                PhotonNetwork.Disconnect();

                while (PhotonNetwork.connectionState == ConnectionState.Connected)
                {
                    yield return 0;
                }

                Singleton<LobbyManager>.Instance.isDisconnect = false;
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            }

        }
        /// <summary>
        /// Shows a small loading window, draws the rows or the empty state, disconnects if still
        /// connected, then removes the loading window. An empty list goes to NotMatchRoom, which
        /// clears the rows and shows NonRoomObj without yielding.
        /// </summary>
        private IEnumerator UpdateRoomList(List<RoomInfo> roomList)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

            if (roomList.Count !=0)
            {
                yield return StartCoroutine(MakeRoomList(roomList));
            }
            else
            {
                NotMatchRoom();
            }

            // Disconnects after drawing. The rows stay on screen with the RoomInfo values they
            // were given.
            if (PhotonNetwork.connectionState == ConnectionState.Connected)
            {
                Singleton<LobbyManager>.Instance.isDisconnect = true;
                PhotonNetwork.Disconnect();

                while (PhotonNetwork.connectionState == ConnectionState.Connected)
                {
                    yield return 0;
                }

                Singleton<LobbyManager>.Instance.isDisconnect = false;
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            }

            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }

        /// <summary>
        /// Opens the loading window before asking PhotonManager to connect. DestroyLoadingWindow is
        /// called later in InitCoroutine, UpdateRoomList and the join-failure coroutine.
        /// </summary>
        public void ConnectPhoton()
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            PhotonSingleton<PhotonManager>.Instance.Connect();
        }

        //ルームに入る
        private IEnumerator ConnectRoom(string roomName, RoomInfo roomInfo)
        {
            // The loading window and transition sound start before any check. Each early exit
            // below therefore goes through OnPhotonJoinRoomFailed, whose coroutine removes the
            // window.
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);

            // Waits until a room-list update has been flagged since the flag was last cleared,
            // then reads the current server list rather than the row's stored RoomInfo.
            while (!IsReceivedRoomListUpdate)
            {
                yield return 0;
            }

            // Rechecks the chosen name against the current list. A name that is missing from the
            // list is not rejected here, and JoinRoom is still attempted.
            RoomInfo[] roomList = PhotonNetwork.GetRoomList();

            for (int i = 0; i < roomList.Length; i++)
            {
                if (roomList[i].name == roomName.ToString() && !CheckInRoom(roomList[i]))
                {
                    // A listed room that now fails CheckInRoom (closed, full, locked or out of
                    // rank) is refused with 99999. That code has no case in the failure switch, so
                    // the default popup is shown.
                    OnPhotonJoinRoomFailed(new object[] { 99999, "Not In Lobby" });
                    yield break;
                }
            }

            // For event quests, the end-of-event checks use the roomInfo passed in, not the list
            // just read. Raid and SmallRaid need both CheckRaidEventTime and CheckEventTime, while
            // other event types need only CheckEventTime.
            if (lobbyStr.GetRoomQuestType(roomInfo.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST)
            {
                switch (lobbyStr.GetRoomEventType(roomInfo.customProperties))
                {
                    case GameDataManager.EventType.Raid:
                        if (!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(roomInfo.customProperties),lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                        {
                            OnPhotonJoinRoomFailed(new object[] { 99998, "Event END" });
                            yield break;
                        }
                        else if (!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roomInfo.customProperties), lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                        {
                            OnPhotonJoinRoomFailed(new object[] { 99997, "Raid END" });
                            yield break;
                        }
                        break;
                    case GameDataManager.EventType.SmallRaid:
                        if (!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(roomInfo.customProperties), lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                        {
                            OnPhotonJoinRoomFailed(new object[] { 99998, "Event END" });
                            yield break;
                        }
                        else if (!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roomInfo.customProperties), lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                        {
                            OnPhotonJoinRoomFailed(new object[] { 99998, "Small Raid END" });
                            yield break;
                        }
                        break;
                    default:
                        if(!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roomInfo.customProperties), lobbyStr.GetRoomEventType(roomInfo.customProperties)))
                        {
                            OnPhotonJoinRoomFailed(new object[] { 99998, "Event END" });
                            yield break;
                        }
                        break;

                }
            }

            // The outcome arrives later through OnJoinedRoom or OnPhotonJoinRoomFailed.
            PhotonNetwork.JoinRoom(roomName);
        }

        /// <summary>
        /// Decides whether a room is listed and joinable. It reads STATUS, QUEST_TYPE, QUEST_ID,
        /// DIFFICULTY_ID and EVENT_TYPE directly, so the keys must exist first; GetRoomList ensures
        /// this with CheckRequiredHash. STATUS and the type values are unboxed with (int), so they
        /// must be stored as int. The IDs go through ToString and Convert.ToInt32, so they only
        /// need a numeric text form.
        /// </summary>
        private bool CheckInRoom(RoomInfo room)
        {
            ExitGames.Client.Photon.Hashtable hash = room.customProperties;

            // Rejects a room whose STATUS is not 0, that already holds four or more players, or
            // whose quest CheckReleaseQuest reports as locked or out of time. The ||
            // short-circuits, so CheckReleaseQuest runs only for open rooms with space.
            if (
            (int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 ||
            room.playerCount >= 4 ||
            !CheckReleaseQuest(
                (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]
            )
        )
            {
                return false;
            }
            else {
                // id holds the QUEST_ID value. It and difficulty are used as
                // string keys into the master tables.
                var id = (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString();
                var difficulty = (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString();

                // The ordinary multi quest table is keyed difficulty first, then id. The raid and
                // event tables below are keyed id first, then difficulty.
                if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
                {
                    // Requires MultiRankId to be at least required_lv. For example, required_lv 12
                    // with rank 10 rejects the room.
                    if (CacheManager.MultiQuestMasterData[difficulty][id].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                    {
                        return false;
                    }
                }
                else
                {
                    switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                    {
                        // Raid rank window, where 0 means no bound. Both 0 admits every rank, min
                        // 0 checks only the max, and max 0 checks only the min; otherwise the rank
                        // must lie in [min, max]. With min 5, max 10 and rank 12, the upper bound
                        // fails and the room is dropped.
                        case GameDataManager.EventType.Raid:
                            if (CacheManager.RaidQuestMasterData[id][difficulty].required_minrank == 0 && CacheManager.RaidQuestMasterData[id][difficulty].required_maxrank == 0)
                            {

                            }
                            else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty].required_minrank == 0)
                            {
                                if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                                {
                                    return false;
                                }
                            }
                            else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty].required_maxrank == 0)
                            {
                                if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                                {
                                    return false;
                                }
                            }
                            else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[id.ToString()][difficulty].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                return false;
                            }
                            break;
                        // Any other event type compares required_lv from the event multi quest
                        // table with MultiRankId.
                        default:
                            if (CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                return false;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reports whether the user may play this quest now. Every branch of the event switch
        /// returns, so only non-event quest types reach the multi quest checks after it.
        /// </summary>
        private bool CheckReleaseQuest(GameDataManager.QuestType type,int id,int difficulty,GameDataManager.EventType eventType)
        {
            if (type == GameDataManager.QuestType.EVENTMULTIQUEST)
            {
                switch (eventType)
                {
                    // Raid uses the same rank window as CheckInRoom, with 0 meaning no bound. Once
                    // the window passes, both CheckRaidEventTime and CheckEventTime must hold.
                    case GameDataManager.EventType.Raid:
                        if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
                        {
                            if (EventTimeManager.CheckRaidEventTime(id, eventType))
                            {
                                if(EventTimeManager.CheckEventTime(id,eventType))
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
                        else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                return false;
                            }
                            else
                            {
                                if (EventTimeManager.CheckRaidEventTime(id, eventType))
                                {
                                    if (EventTimeManager.CheckEventTime(id, eventType))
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
                        }
                        else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                return false;
                            }
                            else
                            {
                                if (EventTimeManager.CheckRaidEventTime(id, eventType))
                                {
                                    if (EventTimeManager.CheckEventTime(id, eventType))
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
                        }
                        else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return false;
                        }
                        else
                        {
                            if (EventTimeManager.CheckRaidEventTime(id, eventType))
                            {
                                if (EventTimeManager.CheckEventTime(id, eventType))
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
                    // SmallRaid: a quest with unlock_quest_id 0 is open to all. Otherwise the user
                    // needs a record of this quest, or a record of the unlock quest with status 1
                    // or more plus MultiRankId at least required_lv. In every case both time
                    // checks must also pass.
                    case GameDataManager.EventType.SmallRaid:

                        var smallRaidQuest = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];


                        if (smallRaidQuest.unlock_quest_id == 0)
                        {
                            if (EventTimeManager.CheckRaidEventTime(id, eventType))
                            {
                                if (EventTimeManager.CheckEventTime(id, eventType))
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
                        else
                        {
                            // A record for the quest's own id counts as unlocked, which skips the
                            // unlock quest and rank conditions.
                            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(smallRaidQuest.id.ToString()))
                            {
                                if (EventTimeManager.CheckRaidEventTime(id, eventType))
                                {
                                    if (EventTimeManager.CheckEventTime(id, eventType))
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
                            else
                            {
                                if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(smallRaidQuest.unlock_quest_id.ToString()))
                                {
                                    if (
                                        Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[smallRaidQuest.unlock_quest_id.ToString()].status >= 1 &&
                                        Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv
                                        )
                                    {
                                        if (EventTimeManager.CheckRaidEventTime(id, eventType))
                                        {
                                            if (EventTimeManager.CheckEventTime(id, eventType))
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
                        }
                    // Other event types follow the SmallRaid unlock rules but check only
                    // CheckEventTime.
                    default:
                        var assaultQuest = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];

                        if (assaultQuest.unlock_quest_id == 0)
                        {
                            if (EventTimeManager.CheckEventTime(id, eventType))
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
                            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(assaultQuest.id.ToString()))
                            {
                                if (EventTimeManager.CheckEventTime(id, eventType))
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
                                if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(assaultQuest.unlock_quest_id.ToString()))
                                {
                                    if (
                                        Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[assaultQuest.unlock_quest_id.ToString()].status >= 1 &&
                                        Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv
                                        )
                                    {
                                        if (EventTimeManager.CheckEventTime(id, eventType))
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
                                else
                                {
                                    return false;
                                }
                            }
                        }
                }
            }

            // Ordinary multi quests: unlock_quest 0 means always open. The values -1 and positive
            // are handled below.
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
                else if(Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv &&
                        Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv.ToString()].point
                    )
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
                // A positive unlock_quest names a prerequisite quest. The user needs a record of
                // this quest, or a record of the prerequisite with status 1 or more and
                // MultiRankId at least required_lv.
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
                {
                    return true;
                }
                else
                {
                    if (
                        Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()) &&
                        (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].status >= 1 && Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv)
                    )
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
        /// Empty state: removes every row under Content and shows NonRoomObj.
        /// </summary>
        private void NotMatchRoom()
        {
            // GetComponentsInChildren also returns Content's own Transform. It is skipped by name,
            // so only its descendants are destroyed.
            var child = Content.transform.GetComponentsInChildren<Transform>();

            foreach (var t in child)
            {
                if (t.name == "Content")
                {
                    continue;
                }
                Destroy(t.gameObject);
            }

            NonRoomObj.SetActive(true);
        }
        /// <summary>
        /// Redraws the list: sets the scroll bar to 1, hides the empty state and destroys the old
        /// rows. It then adds one RoomBase copy per room under Content, one per frame through the
        /// yield, so twenty rooms take twenty frames. The flag is cleared at the end.
        /// </summary>
        private IEnumerator MakeRoomList(List<RoomInfo> roomList)
        {


            scrollBar.value = 1f;
            NonRoomObj.SetActive(false);
            var child = Content.transform.GetComponentsInChildren<Transform>();

            foreach (var t in child)
            {
                if (t.name == "Content")
                {
                    continue;
                }
                // Destroy takes effect at the end of the frame, so old rows can still exist while
                // the first new row is added.
                Destroy(t.gameObject);
            }

            for (int i = 0; i < roomList.Count; i++)
            {
                GameObject obj = Instantiate(RoomBase);
                RectTransform rt = obj.GetComponent<RectTransform>();
                // SetParent keeps the world position by default, so local position and scale are
                // reset to put the row at Content's origin at unit scale.
                rt.SetParent(Content.transform);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                GuildRoomListController com = obj.GetComponent<GuildRoomListController>();

                {
                    com.roomInfo = roomList[i];

                    com.Init(this);

                    // Picks a status icon per row. MULTIQUEST rows look up QUEST_ID in the user's
                    // multi quest data. Event rows other than Raid look up the DIFFICULTY_ID value
                    // in the user's event data. Raid and other quest types get no icon.
                    switch ((GameDataManager.QuestType)(int)roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)])
                    {
                        case GameDataManager.QuestType.MULTIQUEST:
                            // QUEST_ID is read through ToString and Convert.ToInt32, then turned
                            // back into a string key inside CheckMultiQuestStatus.
                            GameObject multiStatus = CheckMultiQuestStatus(com,Convert.ToInt32(roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()));
                            if (multiStatus != null)
                            {
                                multiStatus.SetActive(true);
                            }
                            break;
                        case GameDataManager.QuestType.EVENTMULTIQUEST:
                            switch (lobbyStr.GetRoomEventType(com.roomInfo.customProperties))
                            {
                                //■いらない処理
                                case GameDataManager.EventType.Raid:
                                    break;

                                default:
                                    GameObject eventStatus = CheckEventMultiQuestStatus(com, Convert.ToInt32(roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()));
                                    if (eventStatus != null)
                                    {
                                        eventStatus.SetActive(true);
                                    }
                                    break;
                            }
                            break;

                        default:
                            break;

                    }
                }
                yield return 0;
            }

            IsReceivedRoomListUpdate = false;
        }

        /// <summary>
        /// Shuffles the current Photon list, then keeps rooms that have every required key and pass
        /// CheckInRoom, stopping at roomLimit. CheckRequiredHash goes first so the || stops before
        /// CheckInRoom reads a missing key. count always equals setroomList.Count.
        /// </summary>
        private List<RoomInfo> GetRoomList()
        {
            List<RoomInfo> setroomList = new List<RoomInfo>();
            RoomInfo[] roomList = Shuffle(PhotonNetwork.GetRoomList());
            int count = 0;
            for (int i = 0; i < roomList.Length; i++)
            {
                if (count >= roomLimit)
                {
                    break;
                }

                ExitGames.Client.Photon.Hashtable hash = roomList[i].customProperties;

                if (!CheckRequiredHash(hash) || !CheckInRoom(roomList[i]))
                {
                    continue;
                }
                else
                {
                    count++;
                    setroomList.Add(roomList[i]);
                }
            }

            return setroomList;
        }

        /// <summary>
        /// Photon join-failure callback, also called directly by ConnectRoom with its own codes.
        /// codeAndMsg[0] is the code and [1] is the message. It is ignored before Init and for
        /// joins started from chat.
        /// </summary>
        public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            if (!IsInit)
            {
                return;
            }

            if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
            {
                return;
            }
            StartCoroutine(OnPhotonJoinRoomFailedCoroutine(codeAndMsg));
        }

        /// <summary>
        /// Disconnects first and waits for the state to leave Connected, then removes the loading
        /// window and shows a popup for the code.
        /// </summary>
        private IEnumerator OnPhotonJoinRoomFailedCoroutine(object[] codeAndMsg)
        {
            if (PhotonNetwork.connectionState == ConnectionState.Connected)
            {
                Singleton<LobbyManager>.Instance.isDisconnect = true;
                PhotonNetwork.Disconnect();

                while (PhotonNetwork.connectionState == ConnectionState.Connected)
                {
                    yield return 0;
                }

                Singleton<LobbyManager>.Instance.isDisconnect = false;
            }

            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            // A null or empty array ends here, after the loading window is gone but with no popup
            // and no SetEneble call.
            if (codeAndMsg == null || codeAndMsg.Length == 0)
            {
                yield break;
            }


            // The code is compared as text, so an int or a string in slot 0 both match. 32760,
            // 32765, 32758 and 32764 are Photon join error codes, and 99997 and 99998 are values
            // ConnectRoom passes. Any other value, 99999 included, gets the default message.
            switch (codeAndMsg[0].ToString())
            {
                //条件を満たすルームがない。
                case "32760":
                    MakePopup("確認", "条件に該当するルームを\n見つけることができませんでした。");
                    break;

                //定員に達している。
                case "32765":
                    MakePopup("確認", "選択したルームは満員で\n入ることができませんでした。");
                    break;

                //ルームがない or オープン（だめ）
                case "32758":
                    MakePopup("確認", "選択したルームは解散されているため\n入ることができませんでした。");
                    break;

                //ゲーム開始適任な状態
                case "32764":
                    MakePopup("確認", "選択したルームは満員で\n入ることができませんでした。");
                    break;
                //召喚失敗
                case "99996":
                    MakePopup("確認", "現在レイドは出現しておりません。");
                    break;
                //イベントの終了
                case "99997":
                    MakePopup("確認", "イベントが終了しました。");
                    break;
                //レイドの終了
                case "99998":
                    MakePopup("確認", "現在レイドボスは出現しておりません。");
                    break;

                default:
                    MakePopup("確認", "選択したルームは満員で\n入ることができませんでした。");
                    break;
            }

            // Re-enables the back button once the popup is shown.
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }

        /// <summary>
        /// Lobby-joined callback. It restarts Photon message dispatch and turns off automatic
        /// cleanup of player objects and scene sync. It also clears the list flag, so the waits
        /// need an update received in this lobby, and republishes the player data.
        /// </summary>
        private void OnJoinedLobby()
        {
            if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
            {
                return;
            }

            if (!IsInit)
            {
                return;
            }

            PhotonNetwork.isMessageQueueRunning = true;
            PhotonNetwork.autoCleanUpPlayerObjects = false;
            PhotonNetwork.automaticallySyncScene = false;

            IsReceivedRoomListUpdate = false;

            InitPlayer();
        }

        /// <summary>
        /// Room-joined callback. It pauses the message queue so incoming Photon messages are held
        /// during the scene change, clears the registered back actions, loads BattleLobby and stops
        /// the transition sound from ConnectRoom.
        /// </summary>
        private void OnJoinedRoom()
        {
            if (!IsInit)
            {
                return;
            }

            if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
            {
                return;
            }

            PhotonNetwork.isMessageQueueRunning = false;
            Singleton<BackButtonManager>.Instance.ButtonListClear();
            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
            PlayBack.Stop();
        }

        /// <summary>
        /// Returns the row's icon for the user's status on this multi quest: 1 gives the clear icon
        /// and 2 the complete icon. Status 0, other values or no record give null, which
        /// MakeRoomList leaves hidden.
        /// </summary>
        private GameObject CheckMultiQuestStatus(GuildRoomListController com,int id)
        {
            if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
            {
                switch (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[id.ToString()].status)
                {
                    case 0:
                        return null;
                    case 1:
                        return com.multiClearIcon;
                    case 2:
                        return com.multiCompleteIcon;
                    default:
                        return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same mapping as CheckMultiQuestStatus, but against the user's event multi quest data and
        /// the row's event icons.
        /// </summary>
        private GameObject CheckEventMultiQuestStatus(GuildRoomListController com,int id)
        {   
            if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(id.ToString()))
            {
                switch (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[id.ToString()].status)
                {
                    case 0:
                        return null;
                    case 1:
                        return com.eventClearIcon;
                    case 2:
                        return com.eventCompleteIcon;
                    default:
                        return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Shuffles in place and returns the same array. Each position i is swapped with a random
        /// index from 0 to Length-1, since Range's int max is exclusive. For A,B,C with draws 2, 0,
        /// 2, the array goes C,B,A, then B,C,A, then stays B,C,A.
        /// </summary>
        private RoomInfo[] Shuffle(RoomInfo[] deck)
        {
            for (int i = 0; i < deck.Length; i++)
            {
                RoomInfo temp = deck[i];
                int randomIndex = UnityEngine.Random.Range(0, deck.Length);
                deck[i] = deck[randomIndex];
                deck[randomIndex] = temp;
            }

            return deck;
        }

        /// <summary>
        /// Instantiates the popup prefab under the UI canvas, centred at unit scale with zero
        /// sizeDelta. It fills the title and detail text and returns the popup; callers here
        /// discard it.
        /// </summary>
        public GameObject MakePopup(string title, string message)
        {
            GameObject popup = Instantiate(Singleton<LobbyObject>.Instance.Popup01Mid);
            var popuprt = popup.GetComponent<RectTransform>();
            popuprt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            popuprt.localPosition = Vector3.zero;
            popuprt.localScale = Vector3.one;
            popuprt.sizeDelta = Vector2.zero;

            var com = popup.GetComponent<PopupObjects>();
            com.titleText.text = title;
            com.detailText.text = message;

            return popup;
        }

        /// <summary>
        /// True only when all fifteen property keys are present. The values are not checked, and
        /// CheckInRoom still casts some of them.
        /// </summary>
        private bool CheckRequiredHash(ExitGames.Client.Photon.Hashtable hash)
        {
            if (
                (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)))
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOB)))
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOBS)))
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT)))
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)))
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)))
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)))
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)))
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)))
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.ROOM_NAME))) 
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME))) 
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH))) 
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PARTY_INFOMATION))) 
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE))) 
                && (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME)))
                )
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
