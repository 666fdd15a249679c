/*
 * Drives the multiplayer room-list screen. It connects to Photon only long enough to read the room
 * list, filters it down to at most twenty joinable rooms, shows them, and then disconnects until
 * the player acts. ConnectPhoton records a target and connects. OnJoinedLobby then reads the
 * IsUpdateList and IsTermsSame flags to choose one of three paths: refresh the list, join a random
 * room of the same quest, or join the chosen room. Each path waits for
 * LobbyManager.IsReceivedRoomListUpdate, which OnReceivedRoomListUpdate raises. Join failures,
 * whether reported by Photon or built locally as coded arrays, go to OnPhotonJoinRoomFailed, whose
 * popups reconnect through ConnectPhoton.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class LobbySearchRoomController : MonoBehaviourCustom
{
    /// <summary>
    /// Caps how many rooms each list builder returns. Every list that reaches MakeRoomList comes
    /// from a builder that stops at this count, so at most 20 rows are created. The two-pass
    /// builders run their second pass only while the first pass returned fewer rooms than this.
    /// </summary>
    private const int roomLimit = 20;

    /// <summary>
    /// Created in Init. Every filter below uses it to turn ROOM_PROPATY values into custom-property
    /// keys and to read quest fields, so no list builder can run before Init has assigned it.
    /// </summary>
    private LobbyString lobbyStr;
    /// <summary>
    /// Container for the room rows. MakeRoomList and NotMatchRoom destroy every descendant except a
    /// transform named "Content" before they refill it or show the empty label.
    /// </summary>
    public GameObject Content;
    /// <summary>
    /// Row prefab. MakeRoomList instantiates one per listed room and hands it its RoomInfo and a
    /// password.
    /// </summary>
    public GameObject RoomListObject;
    public Button PassSearchBtn;
    public Button UpdateButton;
    public Scrollbar scrollBar;
    /// <summary>
    /// Shown by NotMatchRoom when a list comes back empty, and hidden again at the start of
    /// MakeRoomList.
    /// </summary>
    public GameObject NotMatchRoomLabelObj;

    /// <summary>
    /// True while the shown list came from a password search. UpdateRoom then rebuilds with
    /// GetTermsPassRoomList(NowPass). On a join failure, the password-mode branches open the
    /// max-room or disappeared-room popup instead of the retry-search popup. Every popup button
    /// that reconnects clears it back to false.
    /// </summary>
    public bool isPassward;
    /// <summary>
    /// NowRoomInfo, ConnectRoomName and NowPass hold the target of the next join. ConnectPhoton
    /// sets them, and the failure popups pass them back into ConnectPhoton when they reconnect.
    /// </summary>
    public RoomInfo NowRoomInfo;
    public string ConnectRoomName = string.Empty;
    public string NowPass;
    /// <summary>
    /// Read once by OnJoinedLobby. When true, OnJoinedLobby clears it, destroys the unit list and
    /// refreshes the room list instead of joining a room. Callers must set it before calling
    /// ConnectPhoton, because the lobby callback reads it later.
    /// </summary>
    public bool IsUpdateList;
    /// <summary>
    /// Set only by the positive button of the retry-search popup. OnJoinedLobby checks it only when
    /// IsUpdateList is false; if it is set, OnJoinedLobby clears it and runs TermsSameRoom to join
    /// a random room of the same quest.
    /// </summary>
    private bool IsTermsSame;
    /// <summary>
    /// Guards the Photon callbacks below, so lobby, room-list and join-failure events that arrive
    /// before Init has run are ignored.
    /// </summary>
    private bool IsInit;

    /// <summary>
    /// Passed to LobbyManager.InitPlayer, together with select_unit_id, each time the lobby is
    /// joined.
    /// </summary>
    public GameDataManager.EventType eventType = GameDataManager.EventType.None;

    /// <summary>
    /// questID and questType are the filter inputs that TermsSameRoom passes to
    /// GetTermsSameRoomList when picking a room of the same quest.
    /// </summary>
    public int questID { get; set; }

    public GameDataManager.QuestType questType { get; set; }

    #region SearchRoomOption
    /// <summary>
    /// When true, GetDefaultRoomList also applies SearchRoomFunction.CheckSearchRoomOption2 to each
    /// room. Only ConnectPhoton changes it, and only when its isUpdateOptionFlag argument is true.
    /// The popups pass false, so they keep whatever option state was last set.
    /// </summary>
    private bool IsSearchRoomOption;
    public bool IsTest;
    public Button SearchRoomOptionBtn;
    public GameObject SearchRoomOptionObj;
    #endregion

    public long select_unit_id;

    public List<long> TestUserIDs = new List<long>();

    /// <summary>
    /// Raises the shared list-ready flag that InitCoroutine, UpdateRoom, TermsSameRoom and
    /// ConnectRoom poll. It does nothing while a battle join from chat is in progress or before
    /// Init. The flag is only raised here; OnJoinedLobby and MakeRoomList lower it.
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

        Singleton<LobbyManager>.Instance.IsReceivedRoomListUpdate = true;
    }

    /// <summary>
    /// IsInit is set first so that the Photon callbacks start reacting. SearchRoomFunction is
    /// initialised before any list builder can call CheckSearchRoomOption2, and lobbyStr exists
    /// before the coroutine filters rooms with it. The isEventTrasition argument only selects which
    /// list InitCoroutine builds.
    /// </summary>
    public void Init(bool isEventTrasition)
    {
        IsInit = true;
        SearchRoomOptionObj.SetActive(true);
        gameObject.GetComponent<SearchRoomFunction>().Init();
        lobbyStr = new LobbyString();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_RoomList);

        StartCoroutine(InitCoroutine(isEventTrasition));
    }

    /// <summary>
    /// Builds the first list. It waits until a room-list update has arrived, then uses
    /// GetSameEventRoomList for an event transition and GetDefaultRoomList without search options
    /// otherwise. The list is captured before disconnecting, and the rows are then built from that
    /// captured list. After that the coroutine wires the back, password, refresh and search-option
    /// buttons, then removes the loading window.
    /// </summary>
    private IEnumerator InitCoroutine(bool isEventTrasition)
    {
        while (!Singleton<LobbyManager>.Instance.IsReceivedRoomListUpdate)
        {
            yield return 0;
        }

        List<RoomInfo> roomList = new List<RoomInfo>();
        if (!isEventTrasition)
        {
            roomList = GetDefaultRoomList(false);
        }
        else
        {
            roomList = GetSameEventRoomList();
        }

        // LobbyManager.isDisconnect is held true from the Disconnect call until the connection
        // state leaves Connected, with one frame waited per check. The same bracket is used at
        // each disconnect in this class.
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

        // An empty list shows the no-match label instead of any rows.
        if (roomList.Count != 0)
        {
            yield return StartCoroutine(MakeRoomList(roomList, string.Empty));
        }
        else
        {
            NotMatchRoom();
        }

        // The back action destroys the lobby base object if it exists, clears the Android
        // multi-lobby callback and starts LobbyManager's Photon disconnect coroutine. The second,
        // empty delegate is passed as the other callback SetEvent takes.
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            () => {
                if (Singleton<LobbyObject>.Instance.baseObject != null)
                {
                    Destroy(Singleton<LobbyObject>.Instance.baseObject.gameObject);
                }

                Singleton<AndroidCallBackObj>.Instance.MultiLobbyCallBack = null;

                StartCoroutine(Singleton<LobbyManager>.Instance.DisconnectPhoton());
            },
            () =>
            {
            }
        );

        // Opens the password popup. The shared isDown flag is lowered right away, because the
        // popup itself raises it again while it closes.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, PassSearchBtn, () =>
        {
            MakeInputPass();
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });

        // Refresh clears password mode so UpdateRoom falls back to the default list. IsUpdateList
        // routes the next lobby join to the refresh path. The update flag is true, but it passes
        // IsSearchRoomOption unchanged, so the option state is kept.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, UpdateButton, () =>
        {
            isPassward = false;
            IsUpdateList = true;
            ConnectPhoton(string.Empty, null, string.Empty, true, IsSearchRoomOption);
        });

        // The option popup is parented to the UI canvas, reset to scale 1 at the origin, and given
        // a zero sizeDelta. It is then initialised with this controller and the shared
        // SearchRoomFunction, so the search it runs can call back into ConnectPhoton.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, SearchRoomOptionBtn, () =>
        {
            GameObject searchRoomObj = Instantiate(Singleton<LobbyObject>.Instance.SearchRoomOptionV2) as GameObject;
            RectTransform searchRoomObjRect = searchRoomObj.GetComponent<RectTransform>();
            searchRoomObjRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            searchRoomObjRect.localScale = Vector3.one;
            searchRoomObjRect.localPosition = Vector3.zero;
            searchRoomObjRect.sizeDelta = Vector2.zero;
            searchRoomObj.GetComponent<SearchRoomOptionControllerV2>().Init(this, gameObject.GetComponent<SearchRoomFunction>());
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// Refresh path, started by OnJoinedLobby when IsUpdateList was set. After a fresh list
    /// arrives, it uses the password filter if isPassward is set and the default filter with the
    /// current search option otherwise. UpdateRoomList draws the rows. If still connected, the
    /// coroutine then disconnects with the usual isDisconnect bracket and releases isDown.
    /// </summary>
    private IEnumerator UpdateRoom()
    {
        while (!Singleton<LobbyManager>.Instance.IsReceivedRoomListUpdate)
        {
            yield return 0;
        }

        List<RoomInfo> updateRoomList = new List<RoomInfo>();
        if (!isPassward)
        {
            updateRoomList = GetDefaultRoomList(IsSearchRoomOption);
        }
        else
        {
            updateRoomList = GetTermsPassRoomList(NowPass);
        }

        yield return StartCoroutine(UpdateRoomList(updateRoomList));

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
    /// Shows a small loading window, draws the rows or the empty label, disconnects if still
    /// connected, releases isDown and removes the loading window. UpdateRoom calls it without a
    /// pass argument, so every row it creates is given the empty default password.
    /// </summary>
    private IEnumerator UpdateRoomList(List<RoomInfo> roomList, string pass = "")
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

        if (roomList.Count != 0)
        {
            yield return StartCoroutine(MakeRoomList(roomList, pass));
        }
        else
        {
            NotMatchRoom();
        }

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
    /// Single entry point for join failures. These come from Photon and also from ConnectRoom and
    /// TermsSameRoom, which build a two-element array of code and message. Element 0 is the code.
    /// The call is ignored before Init or during a battle join from chat.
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
    /// Disconnects first, so the popup appears with no live connection. It stops the transition
    /// sound that ConnectRoom started and removes the loading window. A null or empty array is
    /// handled like an unknown code: retry-search outside password mode, max-room popup inside it.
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

        Singleton<LobbyObject>.Instance.Playback.Stop();
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        if (codeAndMsg == null || codeAndMsg.Length == 0)
        {
            if (!isPassward)
            {
                MatchRetrySearchRoom();
            }
            else
            {
                MatchMaxRoom();
            }
            yield break;
        }

        // The code is matched by its string form. Boxed ints built in this class, and codes of any
        // other numeric type, therefore all reach the same cases.
        switch (codeAndMsg[0].ToString())
        {
            // 32760 is also the code TermsSameRoom sends when no room of the same quest passes its
            // filters; it always shows the not-found popup.
            case "32760":
                NotMatchRoomPop();
                break;

            // For these Photon codes the popup depends on the mode. Outside password mode the
            // player is offered another search. In password mode they get the max-room popup, or
            // for 32758 the disappeared-room popup.
            case "32765":
                if (!isPassward)
                {
                    MatchRetrySearchRoom();
                }
                else
                {
                    MatchMaxRoom();
                }
                break;

            case "32758":
                if (!isPassward)
                {
                    MatchRetrySearchRoom();
                }
                else
                {
                    MatchDisRoom();
                }
                break;

            case "32764":
                if (!isPassward)
                {
                    MatchRetrySearchRoom();
                }
                else
                {
                    MatchMaxRoom();
                }
                break;

            // Codes 99993 to 99998 come from ConnectRoom's event-time checks. The guild raid
            // quarter (99993) and season (99994) codes share InstanceEventEndPopup. The small
            // raid, raid and event codes each get their own popup.
            case "99993":
                Singleton<LobbyManager>.Instance.InstanceEventEndPopup();
                break;

            case "99994":
                Singleton<LobbyManager>.Instance.InstanceEventEndPopup();
                break;

            case "99996":
                Singleton<LobbyManager>.Instance.MakeSmallRaidEventEndPopup();
                break;

            case "99997":
                Singleton<LobbyManager>.Instance.MakeRaidEventEndPopup();
                break;

            case "99998":
                Singleton<LobbyManager>.Instance.MakeEventEndPopup();
                break;

            // This also covers 99999 ("Not In Lobby"), which ConnectRoom sends when CheckInRoom
            // rejects the chosen room.
            default:
                if (!isPassward)
                {
                    MatchRetrySearchRoom();
                }
                else
                {
                    MatchMaxRoom();
                }
                break;
        }

        // The back button is re-enabled once the failure popup is up.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Stores the join target and starts a connection; the actual work happens later in
    /// OnJoinedLobby. Callers set isPassward, IsUpdateList or IsTermsSame before calling, because
    /// that callback reads them. IsSearchRoomOption is overwritten only when isUpdateOptionFlag is
    /// true. For example, the refresh button passes (true, IsSearchRoomOption) and keeps it, while
    /// the password search passes (false, false) and leaves it untouched.
    /// </summary>
    public void ConnectPhoton(string roomName, RoomInfo roominfo, string pass, bool isUpdateOptionFlag, bool isSearchRoomOption)
    {
        ConnectRoomName = roomName;
        NowRoomInfo = roominfo;
        NowPass = pass;
        if (isUpdateOptionFlag)
        {
            IsSearchRoomOption = isSearchRoomOption;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        PhotonSingleton<PhotonManager>.Instance.Connect();
    }

    /// <summary>
    /// Runs when Photon reports the lobby was joined, ignored before Init and during chat joins. It
    /// restarts the message queue that OnJoinedRoom pauses, turns off automatic cleanup and scene
    /// sync, and sets up the local player. It then lowers the list-ready flag so the coroutine it
    /// starts waits for a list that arrives after this join. IsUpdateList takes priority; otherwise
    /// IsTermsSame chooses a random same-quest room, and if neither is set the stored target is
    /// joined.
    /// </summary>
    private void OnJoinedLobby()
    {
        if (!IsInit)
        {
            return;
        }

        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        PhotonNetwork.isMessageQueueRunning = true;
        PhotonNetwork.autoCleanUpPlayerObjects = false;
        PhotonNetwork.automaticallySyncScene = false;

        Singleton<LobbyManager>.Instance.InitPlayer(select_unit_id, eventType);
        Singleton<LobbyManager>.Instance.IsReceivedRoomListUpdate = false;
        if (!IsUpdateList)
        {
            if (!IsTermsSame)
            {
                StartCoroutine(ConnectRoom(ConnectRoomName, NowRoomInfo, NowPass));
            }
            else
            {
                IsTermsSame = false;
                StartCoroutine(TermsSameRoom());
            }
        }
        else
        {
            IsUpdateList = false;
            Singleton<LobbyManager>.Instance.DestroyUnitList();
            StartCoroutine(UpdateRoom());
        }
    }

    /// <summary>
    /// Waits for a fresh list, then draws a random room from GetTermsSameRoomList and joins it with
    /// an empty password. If no room qualifies, it reports the same shape of array Photon uses,
    /// with code 32760, so OnPhotonJoinRoomFailed shows the not-found popup.
    /// </summary>
    private IEnumerator TermsSameRoom()
    {
        while (!Singleton<LobbyManager>.Instance.IsReceivedRoomListUpdate)
        {
            yield return 0;
        }
        List<RoomInfo> roomList = GetTermsSameRoomList(questID, questType, ConnectRoomName);
        int random = UnityEngine.Random.Range(0, roomList.Count - 1);
        if (roomList.Count > 0)
        {
            string roomName = roomList[random].name;
            RoomInfo roomInfo = roomList[random];
            base.StartCoroutine(ConnectRoom(roomName, roomInfo, string.Empty));
        }
        else
        {
            object[] code = new object[2] { 32760, "No Match Room" };
            OnPhotonJoinRoomFailed(code);
        }
    }

    /// <summary>
    /// Join path for one chosen room. It shows loading, stores the transition sound in
    /// LobbyObject.Playback (stopped later by OnJoinedRoom or by the failure handler), and waits
    /// for a fresh list. It then re-checks the room against that list and the event schedule. Each
    /// failure sends a coded array to OnPhotonJoinRoomFailed and releases isDown before leaving.
    /// Only when every check passes is JoinRoom issued; success then arrives in OnJoinedRoom.
    /// </summary>
    public IEnumerator ConnectRoom(string roomName, RoomInfo roominfo, string pass)
    {
        ConnectRoomName = name;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
        while (!Singleton<LobbyManager>.Instance.IsReceivedRoomListUpdate)
        {
            yield return 0;
        }

        object[] code;
        // The room is looked up by name in the current list and checked with CheckInRoom,
        // including the password. If no room of that name is listed, nothing here fails, and the
        // join goes ahead to Photon.
        foreach (var room in PhotonNetwork.GetRoomList())
        {
            if (room.name == roomName.ToString() && !CheckInRoom(room, pass))
            {
                code = new object[2] { 99999, "Not In Lobby" };
                OnPhotonJoinRoomFailed(code);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                yield break;
            }
        }

        // roominfo must not be null, because its customProperties are read here. Only event multi
        // quests get the event-time checks below; regular multi quests go straight to JoinRoom.
        if (lobbyStr.GetRoomQuestType(roominfo.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            switch(lobbyStr.GetRoomEventType(roominfo.customProperties))
            {
                // Raid and small raid run two checks in order. CheckRaidEventTime failing gives
                // 99998 ("Event END"). CheckEventTime failing gives 99997 for raids and 99996 for
                // small raids. Both checks use the room's QUEST_ID.
                case GameDataManager.EventType.Raid:
                    if (!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        code = new object[2] { 99998, "Event END" };
                        OnPhotonJoinRoomFailed(code);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        yield break;
                    }

                    if (!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        code = new object[2] { 99997, "Raid END" };
                        OnPhotonJoinRoomFailed(code);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        yield break;
                    }
                    break;
                case GameDataManager.EventType.SmallRaid:
                    if (!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        code = new object[2] { 99998, "Event END" };
                        OnPhotonJoinRoomFailed(code);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        yield break;
                    }

                    if (!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        code = new object[2] { 99996, "Small Raid END" };
                        OnPhotonJoinRoomFailed(code);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        yield break;
                    }
                    break;
                // Guild raid checks are keyed by the room's DIFFICULTY_ID rather than QUEST_ID,
                // matching CheckReleaseQuest and CheckEventTime. A failed season check gives
                // 99994; a failed quarter check gives 99993.
                case GameDataManager.EventType.GuildRaid:
                    if (!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomDifficultID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        code = new object[2] { 99994, "Guild Raid Season END" };
                        OnPhotonJoinRoomFailed(code);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        yield break;
                    }

                    else if (!EventTimeManager.CheckEventTime(lobbyStr.GetRoomDifficultID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        code = new object[2] { 99993, "Guild Raid Quarter END" };
                        OnPhotonJoinRoomFailed(code);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        yield break;
                    }
                    break;
                // Every other event type, listed or not, only needs CheckEventTime on QUEST_ID and
                // fails with 99998.
                case GameDataManager.EventType.Normal:
                case GameDataManager.EventType.CollectionChange:
                case GameDataManager.EventType.CollectionAchievement:
                case GameDataManager.EventType.Challenge:
                default:
                    if (!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        code = new object[2] { 99998, "Event END" };
                        OnPhotonJoinRoomFailed(code);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        yield break;
                    }
                    break;
            }
        }
        // isDown is released as soon as the join request is sent; the result comes back through
        // OnJoinedRoom or OnPhotonJoinRoomFailed.
        PhotonNetwork.JoinRoom(roomName);
        Singleton<LobbyButtonManager>.Instance.isDown = false;
    }

    /// <summary>
    /// Successful join: it leaves this screen for BattleLobby. The message queue is paused before
    /// the scene change so incoming Photon messages are held during the switch. Back-button events
    /// are cleared, MultiLoby is recorded as the previous scene, and the transition sound is
    /// stopped. It is ignored before Init and during chat joins.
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
        Singleton<GameDataManager>.Instance.lobby_prev_scene_name = SCENE_NAME.MultiLoby;
        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
        Singleton<LobbyObject>.Instance.Playback.Stop();
    }

    /// <summary>
    /// Two-button popup offered after a failed join outside password mode. The positive button sets
    /// IsTermsSame, so the next lobby join picks a random room of the same quest. The negative
    /// button and the back button set IsUpdateList, so they refresh the list. Each button stream
    /// takes its First click and ends when the other button is clicked, so only one of them can
    /// fire. Every handler raises isDown, disables back, removes this popup's back event,
    /// reconnects, and destroys the popup after its close animation sets PopupFlag false.
    /// </summary>
    private void MatchRetrySearchRoom()
    {
        GameObject pop = Singleton<LobbyManager>.Instance.MakeRetrySearchPopup();
        PopupObjects com = pop.GetComponent<PopupObjects>();

        com.positiveBtn.OnClickAsObservable().First().TakeUntil(com.negativeBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<LobbyButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            isPassward = false;
            IsTermsSame = true;
            // Empty name and null info are passed because TermsSameRoom chooses the room. The flag
            // argument is false, so the current search-option state is kept.
            ConnectPhoton(string.Empty, null, string.Empty, false, false);

            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
        });

        com.negativeBtn.OnClickAsObservable().First().TakeUntil(com.positiveBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<LobbyButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            isPassward = false;
            IsUpdateList = true;
            // The stored target is passed back unchanged. Because IsUpdateList is set,
            // OnJoinedLobby refreshes the list instead of joining that target.
            ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);

            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
        });

        // The back key does the same as the negative button, but it raises isDown after disabling
        // back and does not remove the last back event itself.
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<LobbyButtonManager>.Instance.isDown = true;

                isPassward = false;
                IsUpdateList = true;
                ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    Destroy(pop);
                });
            },
            () =>
            {
            }
        );
    }

    /// <summary>
    /// One-button popup used in password mode for the full, closed and unknown failure codes. Both
    /// OK and back leave password mode and refresh the default list with the stored search option.
    /// OK also removes the popup's back event before reconnecting. The popup is destroyed only
    /// after its close animation sets PopupFlag false.
    /// </summary>
    private void MatchMaxRoom()
    {
        GameObject pop = Singleton<LobbyManager>.Instance.MakeMaxRoomPopup();
        PopupObjects com = pop.GetComponent<PopupObjects>();

        com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<LobbyButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            isPassward = false;
            IsUpdateList = true;
            ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);

            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
        });

        // The extra SE_NAME argument is the sound SetEvent receives for this back action.
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            () => {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<LobbyButtonManager>.Instance.isDown = true;

            isPassward = false;
            IsUpdateList = true;
            ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);

            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
            },
            SE_NAME.OK_SMALL
        );
    }

    /// <summary>
    /// Same flow as MatchMaxRoom, but for failure code 32758 in password mode. OK or back clears
    /// password mode, refreshes the list and closes the popup after its animation.
    /// </summary>
    private void MatchDisRoom()
    {
        GameObject pop = Singleton<LobbyManager>.Instance.MakeDisRoomPopup();
        PopupObjects com = pop.GetComponent<PopupObjects>();

        com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<LobbyButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            isPassward = false;
            IsUpdateList = true;
            ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);

            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<LobbyButtonManager>.Instance.isDown = true;

            isPassward = false;
            IsUpdateList = true;
            ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);

            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
        }, SE_NAME.OK_SMALL);
    }

    /// <summary>
    /// Not-found popup, shown for 32760, including the local code from TermsSameRoom. OK or back
    /// refreshes the list in default mode. Here isDown is raised after ConnectPhoton instead of
    /// before it.
    /// </summary>
    private void NotMatchRoomPop()
    {
        GameObject pop = Singleton<LobbyManager>.Instance.MakeNotRoomPopup();
        PopupObjects com = pop.GetComponent<PopupObjects>();

        com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            isPassward = false;
            IsUpdateList = true;
            ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);
            Singleton<LobbyButtonManager>.Instance.isDown = true;

            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<LobbyButtonManager>.Instance.isDown = true;

                isPassward = false;
                IsUpdateList = true;
                ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    Destroy(pop);
                });
            },
            SE_NAME.OK_SMALL
        );
    }

    /// <summary>
    /// GetComponentsInChildren also returns Content's own transform, so the name test keeps the
    /// container itself. Any descendant that happens to be named "Content" is kept as well. Destroy
    /// takes effect at the end of the frame, so the old rows are still present during this call.
    /// </summary>
    private void NotMatchRoom()
    {
        Transform[] children = Content.transform.GetComponentsInChildren<Transform>();
        foreach (Transform i in children)
        {
            if (i.name == "Content")
            {
                continue;
            }

            Destroy(i.gameObject);
        }

        NotMatchRoomLabelObj.SetActive(true);
    }

    /// <summary>
    /// Resets the scrollbar to 1, hides the empty label and clears the old rows. It then creates
    /// one row per room, yielding a frame after each, so 20 rooms take 20 frames. Each row gets its
    /// RoomInfo and the password before Init. Lowering the list-ready flag at the end makes the
    /// next wait need a new update.
    /// </summary>
    private IEnumerator MakeRoomList(List<RoomInfo> roomList, string pass)
    {
        scrollBar.value = 1;

        NotMatchRoomLabelObj.SetActive(false);

        Transform[] child = Content.transform.GetComponentsInChildren<Transform>();
        foreach (Transform i in child)
        {
            if (i.name == "Content")
            {
                continue;
            }

            Destroy(i.gameObject);
        }

        for (int i = 0; i < roomList.Count; i++)
        {
            GameObject obj = Instantiate(RoomListObject) as GameObject;
            RectTransform rto = obj.GetComponent<RectTransform>();
            rto.SetParent(Content.transform);
            rto.localPosition = Vector3.zero;
            rto.localScale = Vector3.one;
            LobbyRoomListObjectController com = obj.GetComponent<LobbyRoomListObjectController>();
            com.roomInfo = roomList[i];
            com.Init(this, pass);

            // QUEST_TYPE is stored as an int and cast to the enum. Multi quests look up status by
            // QUEST_ID. Raid rows get no icon. Guild raid rows pass DIFFICULTY_ID as the id and
            // QUEST_ID as the difficulty. Other event rows look up status by DIFFICULTY_ID. Quest
            // types not listed get no icon.
            switch ((GameDataManager.QuestType)(int)roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)])
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    GameObject multiStatus = CheckMultiQuestStatus(com, Convert.ToInt32(roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()));
                    if (multiStatus != null)
                    {
                        multiStatus.SetActive(true);
                    }
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (lobbyStr.GetRoomEventType(com.roomInfo.customProperties))
                    {
                        case GameDataManager.EventType.Raid:
                            break;
                        case GameDataManager.EventType.GuildRaid:
                            GameObject gRaidStatus = CheckGuildRaidQuestStatus(com, Convert.ToInt32(roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()), Convert.ToInt32(roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()));
                            if (gRaidStatus != null)
                            {
                                gRaidStatus.SetActive(true);
                            }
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
            }

            yield return 0;
        }

        Singleton<LobbyManager>.Instance.IsReceivedRoomListUpdate = false;
    }

    /// <summary>
    /// Maps the saved status of a multi quest to an icon on the row: 1 gives the clear icon, 2 the
    /// complete icon. Status 0, any other value, or a quest id missing from the user data gives
    /// null, and the caller then activates nothing. For example, a saved status of 2 activates
    /// multiCompleteIcon.
    /// </summary>
    private GameObject CheckMultiQuestStatus(LobbyRoomListObjectController com, int id)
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
    /// Same mapping over the user's event multi quest data, returning the event clear and complete
    /// icons.
    /// </summary>
    private GameObject CheckEventMultiQuestStatus(LobbyRoomListObjectController com, int id)
    {
        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(id.ToString()))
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
    /// Looks up guild raid progress in two levels, QuarterData[id][difficulty]. A missing key at
    /// either level gives null. Otherwise status 1 gives the event clear icon and status 2 the
    /// event complete icon.
    /// </summary>
    private GameObject CheckGuildRaidQuestStatus(LobbyRoomListObjectController com, int id, int difficulty)
    {
        if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData.ContainsKey(id))
        {
            if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData[id].ContainsKey(difficulty))
            {
                switch (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData[id][difficulty].status)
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
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Builds the password popup on the canvas and sets its title, detail, button and placeholder
    /// texts. The input is limited to 4 characters, the length the check below requires. Editing,
    /// searching, cancelling and back each have their own handler. The search and cancel
    /// subscriptions are tied to the popup with AddTo and TakeUntilDestroy, so they end when it is
    /// destroyed.
    /// </summary>
    private void MakeInputPass()
    {
        int parsed;
        GameObject input = Instantiate(Singleton<LobbyObject>.Instance.InputPassPop) as GameObject;
        RectTransform rto = input.GetComponent<RectTransform>();
        rto.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rto.localPosition = Vector3.zero;
        rto.localScale = Vector3.one;
        rto.sizeDelta = Vector2.zero;
        PopupObjects com = input.GetComponent<PopupObjects>();
        com.titleText.text = "パスワードで検索";
        com.detailText.text = "パスワードを入力して\nルームを探すことができます。";
        com.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "検索";
        com.inputFieldFix.transform.FindChild("Placeholder").GetComponent<Text>().text = "4桁の数字を入力してください。";
        com.inputFieldFix.characterLimit = 4;

        // On end of edit the text is checked character by character with int.TryParse. Four
        // characters that each parse are written back as they are. Otherwise the text is run
        // through ConvertToHankaku and checked again. If the converted text has fewer than 4
        // characters or a character that does not parse, the error popup opens and the field is
        // cleared; otherwise the converted text replaces the input. For example, "0427" passes the
        // first check and is kept unchanged.
        com.inputFieldFix.onEndEdit.AsObservable().TakeUntilDestroy(input).Subscribe(pass =>
        {
            int number;
            bool contain = true;
            for (int i = 0; i < pass.Length; i++)
            {
                if (int.TryParse(pass[i].ToString(), out number) == false)
                {
                    contain = false;
                    break;
                }
            }
            if (pass.Length < 4 || contain == false)
            {
                string hankakuNum = pass.ConvertToHankaku();
                contain = true;
                for (int i = 0; i < hankakuNum.Length; i++)
                {
                    if (int.TryParse(hankakuNum[i].ToString(), out number) == false)
                    {
                        contain = false;
                        break;
                    }
                }
                if (hankakuNum.Length < 4 || contain == false)
                {
                    Singleton<LobbyManager>.Instance.MakePasswardErrorPopup();
                    com.inputFieldFix.text = string.Empty;
                }
                else
                {
                    com.inputFieldFix.text = hankakuNum.ToString();
                }
            }
            else
            {
                com.inputFieldFix.text = pass.ToString();
            }
        });

        // Each click of the search button is mapped to the field's current text, filtered, and
        // only the First passing click is taken, so one popup sends at most one search. Cancel
        // stops this stream. The handler enters password mode and sets IsUpdateList, so after
        // reconnecting UpdateRoom lists rooms through GetTermsPassRoomList(NowPass).
        com.positiveBtn.OnClickAsObservable().Select(x => com.inputFieldFix.text).Where(x => x.Length == 4 || int.TryParse(x, out parsed) == false).First().TakeUntil(com.negativeBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<LobbyButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            isPassward = true;
            IsUpdateList = true;
            NowPass = com.inputFieldFix.text;
            ConnectPhoton(string.Empty, null, com.inputFieldFix.text, false, false);

            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(input);
            });
        }).AddTo(input);

        // Cancel closes the popup without reconnecting. isDown stays raised until the close
        // animation finishes.
        com.negativeBtn.OnClickAsObservable().First().TakeUntil(com.positiveBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<LobbyButtonManager>.Instance.isDown = true;

            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(input);
            });
        }).AddTo(input);

        // The back key mirrors cancel, except that it leaves this popup's back event in place.
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<LobbyButtonManager>.Instance.isDown = true;

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    Destroy(input);
                });
            },
            () =>
            {
            }
        );
    }

    /// <summary>
    /// Shuffles the room list in place, then builds the list in two passes over the same shuffled
    /// array. The first pass uses CheckReleaseQuest, which checks unlock progress, rank range and
    /// event time. If it finds fewer than 20 rooms, the second pass fills the remaining slots with
    /// rooms that pass only CheckEventTime. For example, with 30 rooms of which 12 pass the first
    /// pass, the second pass adds up to 8 more that are not already listed.
    /// </summary>
    private List<RoomInfo> GetDefaultRoomList(bool isSearchOption)
    {
        RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());

        List<RoomInfo> getRoomInfoList = GetDefaultRoomList1(isSearchOption, roomArray);

        if (getRoomInfoList.Count < roomLimit)
        {
            getRoomInfoList = GetDefaultRoomList2(isSearchOption, getRoomInfoList, roomArray);
        }

        return getRoomInfoList;
    }

    /// <summary>
    /// A room is kept only if it passes every filter: the search option (when that is on), all
    /// required property keys present, STATUS 0, fewer than 4 players, an empty password,
    /// CheckReleaseQuest, and the rank limit. The loop stops once 20 rooms are kept.
    /// </summary>
    private List<RoomInfo> GetDefaultRoomList1(bool isSearchOption, RoomInfo[] roomArray)
    {
        List<RoomInfo> getRoomInfoList = new List<RoomInfo>();

        int roomNum = 0;

        foreach (RoomInfo rooms in roomArray)
        {
            if (roomNum >= roomLimit)
                break;

            if (isSearchOption && !gameObject.GetComponent<SearchRoomFunction>().CheckSearchRoomOption2(rooms))
            {
                continue;
            }

            ExitGames.Client.Photon.Hashtable hash = rooms.customProperties;
            if (!CheckRequiredHash(hash))
            {
                continue;
            }

            // CheckRequiredHash only proves that these keys exist. The casts assume STATUS,
            // QUEST_TYPE and EVENT_TYPE are stored as ints, while QUEST_ID and DIFFICULTY_ID are
            // converted from their string form.
            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 || rooms.playerCount >= 4 || hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty || !CheckReleaseQuest(
                    (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                    (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]))
            {
                continue;
            }

            string questID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
            string questDifficultyID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
            {
                if (CacheManager.MultiQuestMasterData[questDifficultyID][questID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                {
                }
            }
            else
            {
                switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                {
                    case GameDataManager.EventType.Raid:
                        if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0 && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            {
                            }
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                            {
                            }
                        }
                        else if (!(CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank <= Singleton<UserDataController>.Instance.MultiRankId && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank >= Singleton<UserDataController>.Instance.MultiRankId))
                        {
                        }
                        break;

                    case GameDataManager.EventType.GuildRaid:
                        break;

                    default:
                        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][questDifficultyID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                        }
                        break;
                }
            }

            // When the room's LIMIT_RANK_SWITCH is true, the player's MultiRankId must be at least
            // LIMIT_RANK. For example, with a limit of 30 and a rank of 25 the room is skipped;
            // with the switch off the limit is ignored.
            if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId)
            {
                continue;
            }

            getRoomInfoList.Add(rooms);
            roomNum++;
        }

        return getRoomInfoList;
    }

    /// <summary>
    /// Appends to the list it is given and returns that same object, counting from its existing
    /// size, so both passes together never exceed roomLimit. Rooms already listed are skipped by
    /// comparing names, one scan of the list per room. The event check here is CheckEventTime,
    /// which checks only the schedule and not unlock progress.
    /// </summary>
    private List<RoomInfo> GetDefaultRoomList2(bool isSearchOption, List<RoomInfo> list, RoomInfo[] roomArray)
    {
        int roomNum = list.Count;

        foreach (RoomInfo rooms in roomArray)
        {
            if (roomNum >= roomLimit)
                break;

            bool alreadyListed = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].name == rooms.name)
                {
                    alreadyListed = true;
                    break;
                }
            }
            if (alreadyListed)
            {
                continue;
            }

            if (isSearchOption && !gameObject.GetComponent<SearchRoomFunction>().CheckSearchRoomOption2(rooms))
            {
                continue;
            }

            ExitGames.Client.Photon.Hashtable hash = rooms.customProperties;
            if (!CheckRequiredHash(hash))
            {
                continue;
            }

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 || rooms.playerCount >= 4 || hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty || !CheckEventTime(
                    (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                    (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]))
            {
                continue;
            }

            string questID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
            string questDifficultyID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
            {
                if (CacheManager.MultiQuestMasterData[questDifficultyID][questID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                {
                }
            }
            else
            {
                switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                {
                    case GameDataManager.EventType.Raid:
                        if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0 && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            {
                            }
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                            {
                            }
                        }
                        else if (!(CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank <= Singleton<UserDataController>.Instance.MultiRankId && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank >= Singleton<UserDataController>.Instance.MultiRankId))
                        {
                        }
                        break;

                    case GameDataManager.EventType.GuildRaid:
                        break;

                    default:
                        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][questDifficultyID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                        }
                        break;
                }
            }

            if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId)
            {
                continue;
            }

            list.Add(rooms);
            roomNum++;
        }

        return list;
    }

    /// <summary>
    /// List for entering from an event page. It runs one pass over the shuffled rooms and applies
    /// the same base filters as the first default pass. It then keeps only event multi quest rooms
    /// whose EVENT_TYPE and QUEST_ID match the event stored in PlayerPrefs. After that it skips
    /// rooms outside the player's rank rules, and it stops at 20 rooms.
    /// </summary>
    private List<RoomInfo> GetSameEventRoomList()
    {
        List<RoomInfo> getRoomInfoList = new List<RoomInfo>();
        RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());
        int roomNum = 0;

        foreach (RoomInfo rooms in roomArray)
        {
            if (roomNum >= roomLimit)
                break;

            ExitGames.Client.Photon.Hashtable hash = rooms.customProperties;
            if (!CheckRequiredHash(hash))
            {
                continue;
            }

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 || rooms.playerCount >= 4 || hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty || !CheckReleaseQuest(
                    (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                    (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]))
            {
                continue;
            }


            // The stored event id and raid flag are read again for each room. Unity's GetInt
            // returns 0 for a missing key. A nonzero webview_isRaid forces the Raid type.
            // Otherwise the event type comes from EventMasterData for that id.
            int webviewID = PlayerPrefs.GetInt("webview_event_id");

            GameDataManager.EventType webviewEvent = GameDataManager.EventType.None;
            if (PlayerPrefs.GetInt("webview_isRaid") == 0)
            {
                webviewEvent = (GameDataManager.EventType)CacheManager.EventMasterData[webviewID.ToString()].event_type;
            }
            else
            {
                webviewEvent = GameDataManager.EventType.Raid;
            }

            // The room's QUEST_ID is compared with the stored event id, so for event rooms
            // QUEST_ID carries the event id in this comparison.
            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] != (int)GameDataManager.QuestType.EVENTMULTIQUEST || (int)webviewEvent != (int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] || webviewID != Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]))
            {
                continue;
            }

            string questID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
            string questDifficultyID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
            {
                if (CacheManager.MultiQuestMasterData[questDifficultyID][questID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                {
                    continue;
                }
            }
            else
            {
                switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                {
                    // Raid rank rule, where a bound of 0 means no bound on that side. Both 0
                    // accepts any rank. A minimum of 0 checks only the maximum, and a maximum of 0
                    // checks only the minimum. Otherwise the rank must lie in [min, max]. For
                    // example, min 10 and max 50 with rank 60 skips the room.
                    case GameDataManager.EventType.Raid:
                        if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0 && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                continue;
                            }
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                continue;
                            }
                        }
                        else if ((CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId))
                        {
                            continue;
                        }
                        break;

                    // RequiredConditions returns an empty string when the player meets the guild
                    // raid's conditions; any other result skips the room. It is called as
                    // (difficulty, quest), matching CheckReleaseQuest.
                    case GameDataManager.EventType.GuildRaid:
                        if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(ZalviNixExtensions.ToInt32(questDifficultyID), ZalviNixExtensions.ToInt32(questID)) != string.Empty)
                        {
                            continue;
                        }
                        break;

                    default:
                        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][questDifficultyID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            continue;
                        }
                        break;
                }
            }

            if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId)
            {
                continue;
            }

            getRoomInfoList.Add(rooms);
            roomNum++;
        }

        return getRoomInfoList;
    }

    /// <summary>
    /// Re-checks one room just before a join, using the same rules as the list filters except for
    /// the password. Because &amp;&amp; binds tighter than ||, a password only rejects the room
    /// when it is non-empty and differs from pass. For example, a room with password "1234" is
    /// rejected for pass "" but accepted for pass "1234", and a room without a password accepts any
    /// pass. It assumes the room has all required keys.
    /// </summary>
    private bool CheckInRoom(RoomInfo room, string pass)
    {
        ExitGames.Client.Photon.Hashtable hash = room.customProperties;

        if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 || room.playerCount >= 4 || hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty && hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != pass || !CheckReleaseQuest(
                (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]))
        {
            return false;
        }

        string questID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
        string questDifficultyID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();

        // The rank rules are the same ones GetSameEventRoomList applies: required_lv for multi and
        // ordinary event quests, the zero-means-unbounded range for raids, and RequiredConditions
        // for guild raids.
        if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
        {
            if (CacheManager.MultiQuestMasterData[questDifficultyID][questID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
            {
                return false;
            }
        }
        else
        {
            switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
            {
                case GameDataManager.EventType.Raid:
                    if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0 && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                    {
                    }
                    else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0)
                    {
                        if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return false;
                        }
                    }
                    else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                    {
                        if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return false;
                        }
                    }
                    else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                    {
                        return false;
                    }
                    break;

                case GameDataManager.EventType.GuildRaid:
                    if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(ZalviNixExtensions.ToInt32(questDifficultyID), ZalviNixExtensions.ToInt32(questID)) != string.Empty)
                    {
                        return false;
                    }
                    break;

                default:
                    if (CacheManager.EventMultiQuestMasterData[questID.ToString()][questDifficultyID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                    {
                        return false;
                    }
                    break;
            }
        }

        if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Decides whether the player has unlocked the room's quest and whether it is currently open.
    /// For event quests the rule depends on the event type, and raid types also need both
    /// CheckRaidEventTime and CheckEventTime to pass. Note the key order: the event and raid master
    /// tables are indexed [id][difficulty], while MultiQuestMasterData is indexed [difficulty][id].
    /// </summary>
    private bool CheckReleaseQuest(GameDataManager.QuestType type, int id, int difficulty, GameDataManager.EventType eventType)
    {
        if (type == GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            switch (eventType)
            {
                // A raid passes when the player's rank fits the zero-means-unbounded min/max range
                // and both time checks pass. For example, min 0 and max 40 with rank 35 goes on to
                // the time checks; with rank 45 it returns false.
                case GameDataManager.EventType.Raid:
                    if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
                    {
                        if (EventTimeManager.CheckRaidEventTime(id, eventType))
                        {
                            if (EventTimeManager.CheckEventTime(id, eventType))
                            {
                                return true;
                            }

                            return false;
                        }
                        return false;
                    }

                    if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0)
                    {
                        if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return false;
                        }

                        if (EventTimeManager.CheckRaidEventTime(id, eventType))
                        {
                            if (EventTimeManager.CheckEventTime(id, eventType))
                            {
                                return true;
                            }

                            return false;
                        }
                        return false;
                    }
                    else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
                    {
                        if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            return false;
                        }

                        if (EventTimeManager.CheckRaidEventTime(id, eventType))
                        {
                            if (EventTimeManager.CheckEventTime(id, eventType))
                            {
                                return true;
                            }

                            return false;
                        }
                        return false;
                    }

                    if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank <= Singleton<UserDataController>.Instance.MultiRankId && CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank >= Singleton<UserDataController>.Instance.MultiRankId)
                    {
                        if (EventTimeManager.CheckRaidEventTime(id, eventType))
                        {
                            if (EventTimeManager.CheckEventTime(id, eventType))
                            {
                                return true;
                            }

                            return false;
                        }
                        return false;
                    }
                    else
                    {
                        return false;
                    }

                // A small raid is unlocked in any of three cases: its master row has no unlock
                // quest (0), the player already has a record for this quest, or the unlock quest's
                // saved status is at least 1 and the rank reaches required_lv. It must then also
                // pass both time checks.
                case GameDataManager.EventType.SmallRaid:
                    EventMultiQuestDataModel questDataRaidParent = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
                    if (questDataRaidParent.unlock_quest_id == 0)
                    {
                        if (EventTimeManager.CheckRaidEventTime(id, eventType))
                        {
                            if (EventTimeManager.CheckEventTime(id, eventType))
                            {
                                return true;
                            }

                            return false;
                        }
                        return false;
                    }

                    if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(questDataRaidParent.id.ToString()))
                    {
                        if (EventTimeManager.CheckRaidEventTime(id, eventType))
                        {
                            if (EventTimeManager.CheckEventTime(id, eventType))
                            {
                                return true;
                            }

                            return false;
                        }
                        return false;
                    }
                    else
                    {
                        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(questDataRaidParent.unlock_quest_id.ToString()))
                        {
                            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[questDataRaidParent.unlock_quest_id.ToString()].status >= 1)
                            {
                                if (Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
                                {
                                    if (EventTimeManager.CheckRaidEventTime(id, eventType))
                                    {
                                        if (EventTimeManager.CheckEventTime(id, eventType))
                                        {
                                            return true;
                                        }

                                        return false;
                                    }
                                    return false;
                                }
                                return false;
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

                // A guild raid needs an empty RequiredConditions result. Both of its time checks
                // are keyed by the difficulty id, not the quest id.
                case GameDataManager.EventType.GuildRaid:
                    if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(difficulty, id) != string.Empty)
                    {
                        return false;
                    }

                    if (EventTimeManager.CheckRaidEventTime(difficulty, eventType))
                    {
                        if (EventTimeManager.CheckEventTime(difficulty, eventType))
                        {
                            return true;
                        }

                        return false;
                    }
                    return false;

                // Ordinary event quests use the same three-way unlock rule as small raids but need
                // only CheckEventTime. Any event type not listed falls here as well.
                case GameDataManager.EventType.Normal:
                case GameDataManager.EventType.CollectionChange:
                case GameDataManager.EventType.CollectionAchievement:
                case GameDataManager.EventType.Challenge:
                default:
                    EventMultiQuestDataModel questDataParent = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
                    if (questDataParent.unlock_quest_id == 0)
                    {
                        if (EventTimeManager.CheckEventTime(id, eventType))
                        {
                            return true;
                        }

                        return false;
                    }

                    if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(questDataParent.id.ToString()))
                    {
                        if (EventTimeManager.CheckEventTime(id, eventType))
                        {
                            return true;
                        }

                        return false;
                    }
                    else
                    {
                        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(questDataParent.unlock_quest_id.ToString()))
                        {
                            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[questDataParent.unlock_quest_id.ToString()].status >= 1)
                            {
                                if (Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
                                {
                                    if (EventTimeManager.CheckEventTime(id, eventType))
                                    {
                                        return true;
                                    }

                                    return false;
                                }
                                return false;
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
        else
        {
            // Regular multi quests with no time checks. unlock_quest 0 means always open. -1 means
            // open once the player has a record for the quest, or when the rank equals the
            // category's limit_lv and the rank points equal that level's point value. Any other
            // value names a prerequisite quest, which must have status of at least 1, and the rank
            // must reach required_lv, unless the player already has a record for this quest.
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
                else if (Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv && Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv.ToString()].point)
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
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
                {
                    return true;
                }
                else
                {
                    if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()))
                    {
                        if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].status >= 1)
                        {
                            if (Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv)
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

    /// <summary>
    /// Schedule-only counterpart of CheckReleaseQuest. Non-event quests always pass. Raids and
    /// small raids need both CheckRaidEventTime and CheckEventTime. Guild raids check both keyed by
    /// difficulty, and all other event types need only CheckEventTime. No unlock or rank rule is
    /// applied.
    /// </summary>
    private bool CheckEventTime(GameDataManager.QuestType type, int id, int difficulty, GameDataManager.EventType eventType)
    {
        if (type != GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            return true;
        }
        else
        {
            switch (eventType)
            {
                case GameDataManager.EventType.Raid:
                    if (EventTimeManager.CheckRaidEventTime(id, eventType))
                    {
                        if (EventTimeManager.CheckEventTime(id, eventType))
                        {
                            return true;
                        }

                        return false;
                    }
                    return false;

                case GameDataManager.EventType.SmallRaid:
                    EventMultiQuestDataModel questDataRaidParent = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
                    if (EventTimeManager.CheckRaidEventTime(id, eventType))
                    {
                        if (EventTimeManager.CheckEventTime(id, eventType))
                        {
                            return true;
                        }

                        return false;
                    }
                    return false;

                case GameDataManager.EventType.GuildRaid:
                    if (EventTimeManager.CheckRaidEventTime(difficulty, eventType))
                    {
                        if (EventTimeManager.CheckEventTime(difficulty, eventType))
                        {
                            return true;
                        }

                        return false;
                    }
                    return false;

                case GameDataManager.EventType.Normal:
                case GameDataManager.EventType.CollectionChange:
                case GameDataManager.EventType.CollectionAchievement:
                case GameDataManager.EventType.Challenge:
                default:
                    EventMultiQuestDataModel questDataParent = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
                    if (EventTimeManager.CheckEventTime(id, eventType))
                    {
                        return true;
                    }

                    return false;
            }
        }
    }

    /// <summary>
    /// Password search list. It shuffles, then runs two passes over the same array. The first uses
    /// the schedule-only CheckEventTime, and, if fewer than 20 rooms were found, the second adds
    /// rooms that pass CheckReleaseQuest. Both passes require the room password to equal pass
    /// exactly and skip full, non-zero-status or rank-limited rooms.
    /// </summary>
    private List<RoomInfo> GetTermsPassRoomList(string pass)
    {
        RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());

        List<RoomInfo> getRoomInfoList = GetTermsPassRoomList1(pass, roomArray);

        if (getRoomInfoList.Count < roomLimit)
        {
            getRoomInfoList = GetTermsPassRoomList2(pass, getRoomInfoList, roomArray);
        }

        return getRoomInfoList;
    }

    private List<RoomInfo> GetTermsPassRoomList1(string pass, RoomInfo[] roomArray)
    {
        List<RoomInfo> getRoomInfoList = new List<RoomInfo>();
        int roomNum = 0;

        foreach (RoomInfo rooms in roomArray)
        {
            if (roomNum >= roomLimit)
                break;

            ExitGames.Client.Photon.Hashtable hash = rooms.customProperties;
            if (!CheckRequiredHash(hash))
            {
                continue;
            }

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 || rooms.playerCount >= 4 || !CheckEventTime(
                    (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                    (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]))
            {
                continue;
            }

            // An exact string match. Rooms without a password match only when pass is empty, while
            // the input popup always sends four characters.
            if (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != pass)
            {
                continue;
            }

            string questID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
            string questDifficultyID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
            {
                if (CacheManager.MultiQuestMasterData[questDifficultyID][questID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                {
                }
            }
            else
            {
                switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                {
                    case GameDataManager.EventType.Raid:
                        if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0 && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            {
                            }
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                            {
                            }
                        }
                        else if (!(CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank <= Singleton<UserDataController>.Instance.MultiRankId && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank >= Singleton<UserDataController>.Instance.MultiRankId))
                        {
                        }
                        break;

                    case GameDataManager.EventType.GuildRaid:
                        break;

                    default:
                        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][questDifficultyID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                        }
                        break;
                }
            }

            if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId)
            {
                continue;
            }

            getRoomInfoList.Add(rooms);
            roomNum++;
        }

        return getRoomInfoList;
    }

    /// <summary>
    /// Appends to the first pass's list without creating a new one, counts from its size, and skips
    /// names that are already listed, so no room appears twice and the total stays within
    /// roomLimit.
    /// </summary>
    private List<RoomInfo> GetTermsPassRoomList2(string pass, List<RoomInfo> getRoomInfoList, RoomInfo[] roomArray)
    {
        int roomNum = getRoomInfoList.Count;

        foreach (RoomInfo rooms in roomArray)
        {
            if (roomNum >= roomLimit)
                break;

            bool alreadyListed = false;
            for (int i = 0; i < getRoomInfoList.Count; i++)
            {
                if (getRoomInfoList[i].name == rooms.name)
                {
                    alreadyListed = true;
                    break;
                }
            }
            if (alreadyListed)
            {
                continue;
            }

            ExitGames.Client.Photon.Hashtable hash = rooms.customProperties;
            if (!CheckRequiredHash(hash))
            {
                continue;
            }

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 || rooms.playerCount >= 4 || !CheckReleaseQuest(
                    (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                    (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]))
            {
                continue;
            }

            if (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != pass)
            {
                continue;
            }

            string questID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
            string questDifficultyID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
            {
                if (CacheManager.MultiQuestMasterData[questDifficultyID][questID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                {
                }
            }
            else
            {
                switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                {
                    case GameDataManager.EventType.Raid:
                        if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0 && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            {
                            }
                        }
                        else if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                            {
                            }
                        }
                        else if (!(CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_minrank <= Singleton<UserDataController>.Instance.MultiRankId && CacheManager.RaidQuestMasterData[questID.ToString()][questDifficultyID].required_maxrank >= Singleton<UserDataController>.Instance.MultiRankId))
                        {
                        }
                        break;

                    case GameDataManager.EventType.GuildRaid:
                        break;

                    default:
                        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][questDifficultyID].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                        }
                        break;
                }
            }

            if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId)
            {
                continue;
            }

            getRoomInfoList.Add(rooms);
            roomNum++;
        }

        return getRoomInfoList;
    }

    /// <summary>
    /// Candidates for a random retry join. It keeps open, non-password rooms that pass
    /// CheckReleaseQuest, are not named ConnectRoomName, have the given quest type and fit the rank
    /// rules. This builder does not stop at roomLimit. For multi quests QUEST_ID must equal
    /// questId. For event quests DIFFICULTY_ID is compared with questId, while the local
    /// questDifficultyID holds the room's QUEST_ID, and the master lookups below are keyed in that
    /// order.
    /// </summary>
    private List<RoomInfo> GetTermsSameRoomList(int questId, GameDataManager.QuestType type, string name)
    {
        List<RoomInfo> getRoomInfoList = new List<RoomInfo>();
        RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());

        int roomNum = 0;
        foreach (RoomInfo rooms in roomArray)
        {
            ExitGames.Client.Photon.Hashtable hash = rooms.customProperties;
            if (!CheckRequiredHash(hash))
            {
                continue;
            }

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 || rooms.playerCount >= 4 || hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty || !CheckReleaseQuest(
                    (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                    Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                    (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]))
            {
                continue;
            }

            if (ConnectRoomName == rooms.name)
            {
                continue;
            }

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] != (int)type)
            {
                continue;
            }

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
            {
                string questDifficultyID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();
                if (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString() != questId.ToString())
                {
                    continue;
                }

                if (CacheManager.MultiQuestMasterData[questDifficultyID][questId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                {
                    continue;
                }
            }
            else
            {
                string questDifficultyID = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
                if (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString() != questId.ToString())
                {
                    continue;
                }

                switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                {
                    case GameDataManager.EventType.Raid:
                        if (CacheManager.RaidQuestMasterData[questDifficultyID.ToString()][questId.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[questDifficultyID.ToString()][questId.ToString()].required_maxrank == 0)
                        {
                        }
                        else if (CacheManager.RaidQuestMasterData[questDifficultyID.ToString()][questId.ToString()].required_minrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questDifficultyID.ToString()][questId.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                continue;
                            }
                        }
                        else if (CacheManager.RaidQuestMasterData[questDifficultyID.ToString()][questId.ToString()].required_maxrank == 0)
                        {
                            if (CacheManager.RaidQuestMasterData[questDifficultyID.ToString()][questId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                            {
                                continue;
                            }
                        }
                        else if (CacheManager.RaidQuestMasterData[questDifficultyID][questId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[questDifficultyID][questId.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            continue;
                        }
                        break;

                    case GameDataManager.EventType.GuildRaid:
                        // The guild raid call passes (questId, QUEST_ID value), following the
                        // swapped roles used for event rooms in this method.
                        if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(questId, ZalviNixExtensions.ToInt32(questDifficultyID)) != string.Empty)
                        {
                            continue;
                        }
                        break;

                    default:
                        if (CacheManager.EventMultiQuestMasterData[questDifficultyID.ToString()][questId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                        {
                            continue;
                        }
                        break;
                }
            }


            if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId)
            {
                continue;
            }

            getRoomInfoList.Add(rooms);
            roomNum++;
        }

        return getRoomInfoList;
    }

    /// <summary>
    /// Shuffles in place and returns the same array. Each position i is swapped with a random index
    /// anywhere in the array, including i itself. For example, with 3 rooms, i = 0 may swap with 2,
    /// then i = 1 with 0, and so on. An empty array is returned unchanged.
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
    /// True only when all 20 listed property keys exist in the room's custom properties. It checks
    /// presence, not value types. Every list builder calls it first and skips rooms that fail, so
    /// the later lookups of STATUS, PASSWORD, QUEST_ID and the rest read keys that are known to
    /// exist.
    /// </summary>
    private bool CheckRequiredHash(ExitGames.Client.Photon.Hashtable hash)
    {
        if (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOB)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOBS)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.ROOM_NAME)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PARTY_INFOMATION)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_IDS)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_ICON_ID)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.CREATE_TIME)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT_SKIN_ID)) &&
            hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT_AWAKENING)))
        {
            return true;
        }

        return false;
    }
}
