/*
 * Builds the guild quest room list and takes the player from a chosen room into a Photon room. It
 * waits for a lobby room-list update, keeps the lobby rooms that hold guild members, and merges
 * them with quest rooms fetched from the server. It then sorts them and creates one list row per
 * entry. Choosing a room goes through unit selection to ConnectPhoton, and the OnJoinedLobby
 * callback then either rebuilds the list or runs ConnectRoom, which checks the room again before
 * joining. Every failure goes to OnPhotonJoinRoomFailed, which disconnects and shows a popup
 * chosen by the code in the first array element. Coroutines poll GuildManager's
 * IsReceivedRoomListUpdate flag, and GuildManager's isDisconnect flag is raised around each
 * deliberate Disconnect.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using Guild;
using CriWare;
using UniRx;
using Photon;

/// <summary>
/// Holds the screen's state between Photon callbacks. The target room, password and unit are stored
/// in fields before reconnecting, and OnJoinedLobby reads them back once Photon reports the lobby
/// join.
/// </summary>
public class QuestRoomSearchController : MonoBehaviourCustom {   
    /// <summary>
    /// Created in Init and used to turn each ROOM_PROPATY value into a room property key. Every
    /// method that reads room custom properties therefore depends on Init having run first.
    /// </summary>
    LobbyString lobbyStr;
    /// <summary>
    /// Caps how many entries GetDefaultRoomList takes from the lobby. The count is per guild member
    /// in a room, not per room, so a room holding 3 guild members uses 3 of the 30.
    /// </summary>
    const int roomLimit = 30;
    /// <summary>
    /// Relative path that GetSoloQuestData appends to GetServerProgramPath() to fetch the guild's
    /// quest rooms.
    /// </summary>
    const string guildSoloQuestUrl = "api/guild/quest/room";
    
    //宴の情報
    public int questID { get; set; }
    /// <summary>
    /// Set together with questID by the unit-selection callback in MakeUnitList.
    /// GetTermsSameRoomList only keeps rooms whose QUEST_TYPE equals this value.
    /// </summary>
    public GameDataManager.QuestType questType { get; set; }
    /// <summary>
    /// Room name that ConnectPhoton stores so it can be used after the reconnect.
    /// GetTermsSameRoomList skips any room with this name.
    /// </summary>
    public string ConnectRoomName = string.Empty;
    public GameObject Content;
    public GameObject RoomListObject;
    public Button CloseButton;
    public Button UpdateButton;
    public Scrollbar scrollBar;
    /// <summary>
    /// Guild member ids whose names GetRoomInGuildMember has already handed to a row, mapped to
    /// those names. It is cleared before each rebuild, so every row of a fresh list can again take
    /// a different member's name.
    /// </summary>
    public Dictionary<long, string> setMemberName = new Dictionary<long, string>();
    public GameObject NotMatchRoomLabelObj;
    public GameObject PassWardObj;
    /// <summary>
    /// Stored by ConnectPhoton and passed to ConnectRoom from OnJoinedLobby once the reconnect
    /// reaches the lobby.
    /// </summary>
    public RoomInfo NowRoomInfo;
    /// <summary>
    /// Password stored by ConnectPhoton for the same later ConnectRoom call. CheckInRoom compares
    /// it with the room's PASSWORD property.
    /// </summary>
    public string NowPass;

    /// <summary>
    /// Set only by Init. Until then OnReceivedRoomListUpdate, OnJoinedLobby, OnJoinedRoom and
    /// OnPhotonJoinRoomFailed all return at once.
    /// </summary>
    private bool IsInit = false;
    /// <summary>
    /// Changed only when ConnectPhoton is called with isUpdateOptionFlag true. The update button
    /// and both popups pass the current value back in.
    /// </summary>
    private bool IsSearchRoomOption = false;
    public bool isPassward = false;
    /// <summary>
    /// Tells the next OnJoinedLobby to rebuild the list through updateRoom instead of joining a
    /// room. OnJoinedLobby resets it to false before starting updateRoom.
    /// </summary>
    public bool IsUpdateList = false;

    //ルーム検索
    private bool IsTermsSame = false;
    /// <summary>
    /// Unit chosen in MakeUnitList. It is passed with eventType to GuildManager.InitPlayer on every
    /// lobby join.
    /// </summary>
    public long select_unit_id = 0;
    public GameDataManager.EventType eventType = GameDataManager.EventType.None;

    /// <summary>
    /// WaitBack clears this animator's "SceneFlag" bool when the screen is left.
    /// </summary>
    public Animator SceneAnim;
    /// <summary>
    /// Prefab that WaitBack places on the UI canvas for the length of the exit wait and then
    /// destroys.
    /// </summary>
    public GameObject Collider;

    /// <summary>
    /// Quest rooms fetched from the server. GetSoloQuestData refills it and GetUniqueRoomList
    /// prunes it. GetQuestRoomListSortData then adds what remains to the non-joinable group.
    /// </summary>
    List<Guild.GuildQuestRoomData> GuildQuestRoomDataList = new List<Guild.GuildQuestRoomData>();

    /// <summary>
    /// Photon room-list callback. It raises the flag that InitCoroutine, updateRoom, TermsSameRoom
    /// and ConnectRoom wait on. The flag is not raised before Init or while a battle join from chat
    /// is running.
    /// </summary>
    void OnReceivedRoomListUpdate() {
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) return;
        if (!IsInit) return;
        Singleton<Guild.GuildManager>.Instance.IsReceivedRoomListUpdate = true;
    }

    /// <summary>
    /// Entry point for the screen. It must run before any Photon callback here is honoured, because
    /// it sets IsInit and creates lobbyStr.
    /// </summary>
    public void Init(){
        IsInit = true;
        lobbyStr = new LobbyString();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Guild_QuestRoom);
        // The list itself is built later, inside the coroutine, once a room-list update has
        // arrived.
        StartCoroutine(InitCoroutine());
    }

    /// <summary>
    /// Builds the first list and then registers the back and update buttons. The lobby room list is
    /// read before the disconnect further down. Server rooms are fetched in between, and their
    /// duplicates are removed against the lobby list.
    /// </summary>
    IEnumerator InitCoroutine() {

        //攻略ルーム作成処理
        while (!Singleton<Guild.GuildManager>.Instance.IsReceivedRoomListUpdate)
            yield return 0;

        List<Guild.GuildQuestRoomData> roomList = new List<Guild.GuildQuestRoomData>();
        //フラグが立っているRoomのリスト
        roomList = GetDefaultRoomList();
        // Runs after the lobby list has been read. GetUniqueRoomList then drops server entries
        // whose room_key is already in the lobby list, so a room seen in both places appears once,
        // with its lobby joinable state.
        yield return StartCoroutine(GetSoloQuestData());
        GetUniqueRoomList(roomList);

        List<Guild.GuildQuestRoomData> questRoomList = new List<Guild.GuildQuestRoomData>();
        // Puts joinable lobby rooms first, then non-joinable lobby rooms together with all
        // remaining server rooms. Each group is ordered by RoomListSorting.
        questRoomList = GetQuestRoomListSortData(roomList);

        //行う直前でもう一回切断する
        //とりあえず切断しないと、仕様上列挙されないルームが出てくるから切る
        //ルームリストに初回Updateが来るまで待つ
        //少し後にUpdateが来るから、それを待って反映する
        if (PhotonNetwork.connectionState == ConnectionState.Connected)
        {
            // isDisconnect stays true only while this loop waits for the connection state to leave
            // Connected. It is lowered right after.
            Singleton<Guild.GuildManager>.Instance.isDisconnect = true;
            PhotonNetwork.Disconnect();
            while (PhotonNetwork.connectionState == ConnectionState.Connected)
                yield return 0;
            Singleton<Guild.GuildManager>.Instance.isDisconnect = false;
        }

        // GetComponentsInChildren also returns Content's own Transform, so the name check keeps
        // the container while every row under it is destroyed. Destroy takes effect at the end of
        // the frame.
        Transform[] child = Content.transform.GetComponentsInChildren<Transform>();
        foreach (Transform c in child){
            if (c.name == "Content") continue;
            Destroy(c.gameObject);
        }
        // Cleared so that GetRoomInGuildMember can hand out member names again for the new rows.
        setMemberName.Clear();

        //ここからロビー情報を取得します
        if (questRoomList.Count != 0)
            yield return StartCoroutine(MakeRoomList(questRoomList));
        else
            NotMatchRoom();

        // The back button leaves Photon and returns to the guild top through DisconnectPhoton. The
        // second callback is empty.
        BackButtonManager.Instance.SetEvent(this, () => 
        {
            StartCoroutine(DisconnectPhoton());
        }, () => 
        {
        });

        // The Where filter ignores clicks made with two or more touches or while Escape is held. A
        // click sets IsUpdateList, so the reconnect rebuilds the list instead of joining a room.
        // AddTo ties the subscription to this component's lifetime.
        UpdateButton.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
        {
            isPassward = false;
            IsUpdateList = true;
            ConnectPhoton(string.Empty, null, string.Empty, true, IsSearchRoomOption);
        }).AddTo(this);

        // The loading window is removed only after the rows are built and both buttons are wired.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// Leaves Photon and goes back to the guild top. It clears the room-list flag so that the next
    /// screen to wait on it needs a fresh update. It then restores the guild header and runs
    /// WaitBack.
    /// </summary>
    public IEnumerator DisconnectPhoton() 
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        Singleton<Guild.GuildManager>.Instance.isDisconnect = true;
        PhotonNetwork.Disconnect();
        while (PhotonNetwork.connectionState == ConnectionState.Connected)
            yield return 0;

        // Reset here because MakeRoomList may not have run or finished, and the flag could still
        // be true from an earlier update.
        Singleton<Guild.GuildManager>.Instance.IsReceivedRoomListUpdate = false;
        Singleton<Guild.GuildManager>.Instance.isDisconnect = false;

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Guild);
        StartCoroutine(WaitBack());
    }

    /// <summary>
    /// Plays the exit animation with the back button disabled for 0.3 seconds. It then destroys
    /// GuildObjects.QuestRoomObj if present and refreshes the guild top through
    /// GuildTopController.Set. The instantiated collider is destroyed at the end.
    /// </summary>
    private IEnumerator WaitBack()
    {
        GameObject col = Instantiate(Collider);
        col.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(col, Vector3.one);
        SceneAnim.SetBool("SceneFlag", false);
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        yield return new WaitForSeconds(0.3f);
        Singleton<BackButtonManager>.Instance.SetEneble(true);

        if (Singleton<Guild.GuildObjects>.Instance.QuestRoomObj != null)
            Destroy(Singleton<Guild.GuildObjects>.Instance.QuestRoomObj.gameObject);

        if (Singleton<Guild.GuildObjects>.Instance.GuildTopObj != null)
            Singleton<Guild.GuildObjects>.Instance.GuildTopObj.GetComponent<Guild.GuildTopController>().Set();

        Destroy(col);
    }

    /// <summary>
    /// Replaces GuildQuestRoomDataList with the guild's quest rooms from the server and waits each
    /// frame until the request is done. If "quest_room" is missing, null or not an array, the list
    /// stays empty.
    /// </summary>
    public IEnumerator GetSoloQuestData()
    {
        GuildQuestRoomDataList.Clear();

        Dictionary<string, string> QueryParams = new Dictionary<string, string>();

        // The request is scoped by the player's guild id. userGuildData.Data is read here without
        // the null check that the member helpers below use.
        QueryParams.Add("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());

        using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildSoloQuestUrl, QueryParams, true , true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            lock (GuildQuestRoomDataList)
            {
                if (nr.JsonData["data"].KeyExists("quest_room") && nr.JsonData["data"]["quest_room"] != null && nr.JsonData["data"]["quest_room"].IsArray)
                {
                    for (int i = 0; i < nr.JsonData["data"]["quest_room"].Count; i++)
                    {
                        Guild.GuildQuestRoomData roomData = new Guild.GuildQuestRoomData();
                        // Each array element is parsed into its own GuildQuestRoomData through
                        // Set.
                        roomData.Set(nr.JsonData["data"]["quest_room"][i]);
                        GuildQuestRoomDataList.Add(roomData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the list after a reconnect started with IsUpdateList. OnJoinedLobby clears the
    /// room-list flag before starting this, so the wait below needs a new update. The rest follows
    /// InitCoroutine without registering buttons.
    /// </summary>
    public IEnumerator updateRoom()
    {
        while (!Singleton<Guild.GuildManager>.Instance.IsReceivedRoomListUpdate)
            yield return 0;

        List<Guild.GuildQuestRoomData> roomList = new List<Guild.GuildQuestRoomData>();
        //フラグが立っているRoomのリスト
        roomList = GetDefaultRoomList();
        yield return StartCoroutine(GetSoloQuestData());
        GetUniqueRoomList(roomList);

        List<Guild.GuildQuestRoomData> questRoomList = new List<Guild.GuildQuestRoomData>();
        questRoomList = GetQuestRoomListSortData(roomList);

        Transform[] child = Content.transform.GetComponentsInChildren<Transform>();
        foreach (Transform c in child)
        {
            if (c.name == "Content") continue;
            Destroy(c.gameObject);
        }
        setMemberName.Clear();

        // UpdateRoomList builds the rows or the "no match" label and disconnects if still
        // connected. This method then repeats that disconnect check.
        yield return StartCoroutine(UpdateRoomList(questRoomList));

        if (PhotonNetwork.connectionState == ConnectionState.Connected) 
        {
            Singleton<Guild.GuildManager>.Instance.isDisconnect = true;
            PhotonNetwork.Disconnect();
            while (PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
            Singleton<Guild.GuildManager>.Instance.isDisconnect = false;
        }
    }

    /// <summary>
    /// Shows a loading window while the rows are rebuilt and Photon is left, then removes it.
    /// MakeRoomList does not change the list's count, so exactly one of the two branches below
    /// runs.
    /// </summary>
    IEnumerator UpdateRoomList(List<Guild.GuildQuestRoomData> questRoomList) 
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

        if (questRoomList.Count != 0)
            yield return StartCoroutine(MakeRoomList(questRoomList));
        if (questRoomList.Count == 0)
            NotMatchRoom();

        if (PhotonNetwork.connectionState == ConnectionState.Connected) {
            Singleton<Guild.GuildManager>.Instance.isDisconnect = true;
            PhotonNetwork.Disconnect();
            while (PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
            Singleton<Guild.GuildManager>.Instance.isDisconnect = false;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// Removes from GuildQuestRoomDataList every server room whose room_key also appears in the
    /// given lobby list. It walks backwards so that a removal does not shift an entry past the
    /// loop. For example, server keys A, B, C and lobby key B leave A and C.
    /// </summary>
    public void GetUniqueRoomList(List<Guild.GuildQuestRoomData> questRoomList)
    {
        // With no server rooms there is nothing to prune.
        if (GuildQuestRoomDataList.Count <= 0) return;
        for (int i = GuildQuestRoomDataList.Count - 1; i >= 0; i--)
        {
            if (questRoomList.Exists(x => x.room_key == GuildQuestRoomDataList[i].room_key))
            {
                GuildQuestRoomDataList.Remove(GuildQuestRoomDataList[i]);
            }
        }
    }

    /// <summary>
    /// Turns the current lobby room list into entries. It skips rooms missing a required property
    /// or holding no guild member. Each other room is sorted into joinable or not and added once
    /// per guild member it holds, under the shared roomLimit. Joinable entries come first, and
    /// RoomSet records which group each came from.
    /// </summary>
    public List<Guild.GuildQuestRoomData> GetDefaultRoomList() 
    {
        List<RoomInfo> joinList = new List<RoomInfo>();
        List<RoomInfo> notjoinList = new List<RoomInfo>();
        RoomInfo[] roomList = PhotonNetwork.GetRoomList();
        List<Guild.GuildQuestRoomData> defauldRoomList = new List<Guild.GuildQuestRoomData>();

        int roomMax = 0;
        foreach (RoomInfo room in roomList)
        {
            // Checked before a room is processed, and again inside the add loops, because one room
            // can use several slots.
            if (roomMax >= roomLimit) break;

            ExitGames.Client.Photon.Hashtable hash = room.customProperties;

            //要求されるキー情報を持っているか判定
            if (!CheckRequiredHash(hash)) continue;

            //ギルドメンバーの判定
            if (!CheckRoomInGuildMember(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_IDS)].ToString()))
                continue;
            
            string guildIDS = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_IDS)].ToString();
            // At least 1 here, since the check above found a member. With USER_IDS "5,7,9" and
            // guild members 5 and 9 it is 2, so the room gets two entries and MakeRoomList names a
            // different member on each.
            int numRoomMember = GetNumRoomInGuildMember(guildIDS);

            // Joinable means: fewer than 4 players, quest unlocked for this user, STATUS 0, no
            // password, and either the rank limit off or the limit at most the user's MultiRankId.
            // Both the server unlockMultiFlg and the user's isMultiOpening must also be true.
            if(room.playerCount < 4 &&
                CheckReleaseQuest((GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                System.Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                System.Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]) // 解放しているか
                && (int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] == 0 // Leaderが戦闘中でないか
                && hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() == string.Empty // パスワードがかかってなくて
                && ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] == false
                    || System.Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) <= Singleton<UserDataController>.Instance.MultiRankId)
                    && (Singleton<Config>.Instance.serverConfig.unlockMultiFlg == true && Singleton<UserDataController>.Instance.isMultiOpening == true) // ランク
                )
            {
                // If only one slot is left, for example roomMax 29, a room with 2 guild members
                // adds one entry and the outer loop then stops.
                for (int i = 0; i < numRoomMember; ++i) {
                    if (roomMax >= roomLimit) break;
                    joinList.Add(room);
                    roomMax++;
                }
            } else {
                for (int i = 0; i < numRoomMember; ++i) {
                    if (roomMax >= roomLimit) break;
                    notjoinList.Add(room);
                    roomMax++;
                }
            }
        }

        // All joinable entries go before all non-joinable ones. GetQuestRoomListSortData later
        // splits them again by IsJoin.
        for (int i = 0; i < joinList.Count; i++) 
        {
            Guild.GuildQuestRoomData data = new Guild.GuildQuestRoomData();
            data.RoomSet(joinList[i], true);
            defauldRoomList.Add(data);
        }

        for (int i = 0; i < notjoinList.Count; i++)
        {
            Guild.GuildQuestRoomData data = new Guild.GuildQuestRoomData();
            data.RoomSet(notjoinList[i], false);
            defauldRoomList.Add(data);
        }

        return defauldRoomList;
    }

    /// <summary>
    /// Splits entries by IsJoin and adds every remaining server room to the non-joinable group,
    /// whatever its IsJoin. It sorts each group with RoomListSorting and returns the joinable group
    /// followed by the non-joinable one.
    /// </summary>
    public List<Guild.GuildQuestRoomData> GetQuestRoomListSortData(List<Guild.GuildQuestRoomData> list) 
    {
        List<Guild.GuildQuestRoomData> retRoomList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> joinRoomList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> notJoinRoomList = new List<Guild.GuildQuestRoomData>();

        for (int i = 0; i < list.Count; i++) {
            if (list[i].IsJoin) joinRoomList.Add(list[i]);
            else notJoinRoomList.Add(list[i]);
        }

        if (GuildQuestRoomDataList.Count > 0)
        {
            notJoinRoomList.AddRange(GuildQuestRoomDataList);
        }

        joinRoomList = RoomListSorting(joinRoomList);
        notJoinRoomList = RoomListSorting(notJoinRoomList);

        retRoomList.AddRange(joinRoomList);
        retRoomList.AddRange(notJoinRoomList);

        return retRoomList;
    }

    //クエストルームの並び替え
    public List<Guild.GuildQuestRoomData> RoomListSorting(List<Guild.GuildQuestRoomData> list) 
    {
        List<Guild.GuildQuestRoomData> retList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> guildList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> evMlList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> mlList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> trialList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> soloExList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> soloEvList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> soloList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> normalList = new List<Guild.GuildQuestRoomData>();
        List<Guild.GuildQuestRoomData> battleSptepList = new List<Guild.GuildQuestRoomData>();

        for (int i = 0; i < list.Count; i++)
        {
            switch (list[i].questType)
            {
                case GameDataManager.QuestType.QUEST:
                    // The story master lookup is keyed first by facility_id and then by story_id.
                    var storyData = CacheManager.StoryMasterData[list[i].facility_id.ToString()][list[i].story_id.ToString()];
                    if (storyData.type == 1)
                    {
                        normalList.Add(list[i]);
                    } 
                    else 
                    {
                        soloList.Add(list[i]);
                    }
                    break;
                case GameDataManager.QuestType.BATTLESTEP:
                    battleSptepList.Add(list[i]);
                    break;
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    soloExList.Add(list[i]);
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    mlList.Add(list[i]);
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    // For event multi quests the event type picks the bucket. Any event type not
                    // listed falls into the general event bucket.
                    switch (list[i].eventType)
                    {
                        case GameDataManager.EventType.SoloEvent:
                            soloEvList.Add(list[i]);
                            break;
                        case GameDataManager.EventType.TrialTower:
                            trialList.Add(list[i]);
                            break;
                        case GameDataManager.EventType.GuildRaid:
                            guildList.Add(list[i]);
                            break;
                        default:
                            evMlList.Add(list[i]);
                            break;
                    }
                    break;
            }
        }

        // List.Sort is not a stable sort, so entries that QuestIdSort rates equal may change their
        // relative order.
        guildList.Sort(QuestIdSort);
        evMlList.Sort(QuestIdSort);
        mlList.Sort(QuestIdSort);
        trialList.Sort(QuestIdSort);
        soloEvList.Sort(QuestIdSort);
        soloExList.Sort(QuestIdSort);
        normalList.Sort(QuestIdSort);
        soloList.Sort(QuestIdSort);
        battleSptepList.Sort(QuestIdSort);

        // Final order: guild raid, other event multi, multi, trial tower, solo event, solo
        // experience, normal, solo, battle step.
        retList.AddRange(guildList);
        retList.AddRange(evMlList);
        retList.AddRange(mlList);
        retList.AddRange(trialList);
        retList.AddRange(soloEvList);
        retList.AddRange(soloExList);
        retList.AddRange(normalList);
        retList.AddRange(soloList);
        retList.AddRange(battleSptepList);

        return retList;
    }

    /// <summary>
    /// The sort key is quest_id, except for EVENTMULTIQUEST, which uses difficulty_id. The result y
    /// - x puts larger keys first. With keys 12 and 30, comparing 12 to 30 gives 18, so 30 comes
    /// before 12. If either key is 0, the pair counts as equal.
    /// </summary>
    public int QuestIdSort(Guild.GuildQuestRoomData x, Guild.GuildQuestRoomData y)
    {
        int xDifficultyId = 0;
        int yDifficultyId = 0;
        switch (x.questType)
        {
            case GameDataManager.QuestType.QUEST:
            case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
            case GameDataManager.QuestType.MULTIQUEST:
            case GameDataManager.QuestType.BATTLESTEP:
            default:
                xDifficultyId = x.quest_id;
                break;
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                xDifficultyId = x.difficulty_id;
                break;
            
        }

        switch (y.questType)
        {
            case GameDataManager.QuestType.QUEST:
            case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
            case GameDataManager.QuestType.MULTIQUEST:
            case GameDataManager.QuestType.BATTLESTEP:
            default:
                yDifficultyId = y.quest_id;
                break;
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                yDifficultyId = y.difficulty_id;
                break;
        }

        // The subtraction is only done when both keys are non-zero.
        if (xDifficultyId != 0 && yDifficultyId != 0)
            return yDifficultyId - xDifficultyId;

        return 0;
    }

    /// <summary>
    /// Creates one row per entry under Content, yielding a frame after each. It gives each row its
    /// data, a guild member name and a reference to this controller, and turns on a clear or
    /// complete icon where one applies. At the end it clears the room-list flag, so the next wait
    /// needs a fresh update.
    /// </summary>
    IEnumerator MakeRoomList(List<Guild.GuildQuestRoomData> roomList) 
    {
        scrollBar.value = 1; //Contentの位置をリストの最上部にリセットする
        // Hidden here because NotMatchRoom may have shown it in an earlier build.
        NotMatchRoomLabelObj.SetActive(false);

        for (int i = 0; i < roomList.Count; i++) 
        {
            GameObject obj = Instantiate(RoomListObject);
            RectTransform rto = obj.GetComponent<RectTransform>();
            rto.SetParent(Content.transform);
            rto.localPosition = Vector3.zero;
            rto.localScale = Vector3.one;
            QuestRoomListObjectController com = obj.GetComponent<QuestRoomListObjectController>();
            com.guildQuestRoomData = roomList[i];
            // Server entries can have empty user_ids, and then their single user_id is used. The
            // name returned is the first guild member in the list not already named on an earlier
            // row, or empty if none is left.
            com.guildMemberName = GetRoomInGuildMember(string.IsNullOrEmpty(roomList[i].user_ids) ? roomList[i].user_id.ToString() : roomList[i].user_ids);
            // Passes the controller on this GameObject so the row can call back, for example into
            // MakeUnitList.
            com.Init(GetComponent<QuestRoomSearchController>());

            // Multi quests use the multi icons. Guild raids and other event quests use the event
            // icons. Raid rows get no icon.
            switch (roomList[i].questType)
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    GameObject multiStatus = CheckMultiQuestStatus(com, roomList[i].quest_id);
                    if (multiStatus != null) multiStatus.SetActive(true);
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (roomList[i].eventType)
                    {
                        case GameDataManager.EventType.Raid:
                            break;
                        case GameDataManager.EventType.GuildRaid:
                            // QuarterData is indexed first by the room's difficulty_id and then by
                            // its quest_id, which is the order passed here.
                            GameObject gRaidStatus = CheckGuildRaidQuestStatus(com, roomList[i].difficulty_id, roomList[i].quest_id);
                            if (gRaidStatus != null) gRaidStatus.SetActive(true);
                            break;
                        default:
                            GameObject eventStatus = CheckEventMultiQuestStatus(com, roomList[i].difficulty_id);
                            if (eventStatus != null) eventStatus.SetActive(true);
                            break;
                    }
                    break;
            }

            yield return 0;
        }

        // Cleared only after all rows exist, so later waits block until Photon sends a new room
        // list.
        Singleton<Guild.GuildManager>.Instance.IsReceivedRoomListUpdate = false;
    }

    /// <summary>
    /// Destroys every row under Content, keeping the container itself as InitCoroutine does, and
    /// shows the "no match" label.
    /// </summary>
    void NotMatchRoom() {
        Transform[] child = Content.transform.GetComponentsInChildren<Transform>();
        foreach (Transform c in child) {
            if (c.name == "Content") continue;
            Destroy(c.gameObject);
        }
        NotMatchRoomLabelObj.SetActive(true);
    }

    /// <summary>
    /// Records the chosen room on GuildManager and starts unit selection. The callback runs with
    /// the chosen unit id, and for a guild raid it stops with the event-end popup if either time
    /// check on difficulty_id fails. Otherwise it stores the quest, event and unit and reconnects
    /// toward the room's key and password.
    /// </summary>
    public void MakeUnitList(Guild.GuildQuestRoomData guildData)
    {
        //選択したキャラクターIDをセット
        System.Action<long> unitSelect = (id) =>
        {
            //ギルド対抗戦のイベント判定
            if (guildData.eventType == GameDataManager.EventType.GuildRaid
                && !EventTimeManager.CheckRaidEventTime(guildData.difficulty_id, GameDataManager.EventType.GuildRaid))
            {
                Singleton<Guild.GuildManager>.Instance.InstanceEventEndPopup();
                return;
            }
            else if (guildData.eventType == GameDataManager.EventType.GuildRaid
                && !EventTimeManager.CheckEventTime(guildData.difficulty_id, GameDataManager.EventType.GuildRaid))
            {
                Singleton<Guild.GuildManager>.Instance.InstanceEventEndPopup();
                return;
            }

            // Multi quests are identified by quest_id and other types by difficulty_id.
            // GetTermsSameRoomList compares questID against the matching property.
            if (guildData.questType == GameDataManager.QuestType.MULTIQUEST) this.questID = guildData.quest_id;
            else this.questID = guildData.difficulty_id;
            this.questType = guildData.questType;
            this.eventType = guildData.eventType;
            this.select_unit_id = id;
            // isUpdateOptionFlag is false, so IsSearchRoomOption keeps its value. If IsUpdateList
            // is false when the lobby join arrives, OnJoinedLobby goes on to ConnectRoom.
            ConnectPhoton(guildData.room_key, guildData.roomInfo, guildData.password.ToString(), false, false);
        };

        Singleton<Guild.GuildManager>.Instance.nowGuildQuestRoomData = guildData;

        StartCoroutine(Singleton<Guild.GuildManager>.Instance.SetUnitSelect(unitSelect));
    }

    /// <summary>
    /// Picks the row's icon from the user's multi quest record. Status 1 gives the clear icon and
    /// status 2 the complete icon. Status 0, any other status, or no record gives null, and then no
    /// icon is shown.
    /// </summary>
    private GameObject CheckMultiQuestStatus(QuestRoomListObjectController com, int id) 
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
    /// Same mapping as CheckMultiQuestStatus, but it reads the event multi quest record and returns
    /// the row's event icons.
    /// </summary>
    private GameObject CheckEventMultiQuestStatus(QuestRoomListObjectController com, int id)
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
    /// Same mapping, read from the guild raid QuarterData. Both the outer key and the inner key
    /// must exist, or no icon is returned.
    /// </summary>
    private GameObject CheckGuildRaidQuestStatus(QuestRoomListObjectController com, int id, int difficulty)
    {
        if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData.ContainsKey(id) &&
            Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData[id].ContainsKey(difficulty))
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

    /// <summary>
    /// Returns false at the first property key the room lacks and true only when all twenty keys
    /// are present. GetDefaultRoomList and GetTermsSameRoomList call it before casting any room
    /// property.
    /// </summary>
    private bool CheckRequiredHash(ExitGames.Client.Photon.Hashtable hash)
    {
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOB))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOBS))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.ROOM_NAME))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PARTY_INFOMATION))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_IDS))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_ICON_ID))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.CREATE_TIME))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT_SKIN_ID))) return false;
        if (!hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT_AWAKENING))) return false;

        return true;
    }

    /// <summary>
    /// Decides whether the user has unlocked a quest. Event multi quests branch on event type, with
    /// rank windows, unlock-quest chains and event time checks. Any other quest type uses
    /// MultiQuestMasterData indexed by difficulty and then id, together with the user's multi quest
    /// records.
    /// </summary>
    private bool CheckReleaseQuest(GameDataManager.QuestType type, int id, int difficulty, GameDataManager.EventType eventType)
    {
        if (type == GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            switch (eventType)
            {
                case GameDataManager.EventType.Raid:
                    // A required rank of 0 means that side is open, and both at 0 means no rank
                    // limit. For example, with min 10 and max 0, a user at rank 8 is rejected and
                    // one at rank 12 passes.
                    var raidQuestMaster = CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()];
                    if (raidQuestMaster.required_minrank == 0 && raidQuestMaster.required_maxrank == 0)
                    {

                    }
                    else if (raidQuestMaster.required_minrank == 0)
                    {
                        if (raidQuestMaster.required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        return false;
                    }
                    else if (raidQuestMaster.required_maxrank == 0)
                    {
                        if (raidQuestMaster.required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                        return false;
                    }
                    else if (raidQuestMaster.required_minrank > Singleton<UserDataController>.Instance.MultiRankId ||
                    raidQuestMaster.required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        return false;
                    
                    // Raids must pass both the raid time check and the general event time check,
                    // both keyed by quest id.
                    if(!EventTimeManager.CheckRaidEventTime(id, eventType)) return false;
                    if(!EventTimeManager.CheckEventTime(id, eventType)) return false;
                    return true;
                case GameDataManager.EventType.SmallRaid:
                    var smallRaidQuestMaster = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
                    // Unlocked if there is no unlock quest, or the user already has a record of
                    // this quest, or the unlock quest has status 1 or more and the user's rank
                    // reaches required_lv. Each path then needs both time checks.
                    if (smallRaidQuestMaster.unlock_quest_id == 0)
                    {
                        if(!EventTimeManager.CheckRaidEventTime(id, eventType)) return false;
                        if(!EventTimeManager.CheckEventTime(id, eventType)) return false;
                        return true;
                    }
                    else if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(smallRaidQuestMaster.id.ToString()))
                    {
                        if(!EventTimeManager.CheckRaidEventTime(id, eventType)) return false;
                        if(!EventTimeManager.CheckEventTime(id, eventType)) return false;
                        return true;
                    }
                    else if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(smallRaidQuestMaster.unlock_quest_id.ToString()) &&
                        Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[smallRaidQuestMaster.unlock_quest_id.ToString()].status >= 1 &&
                        Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
                    {
                        if(!EventTimeManager.CheckRaidEventTime(id, eventType)) return false;
                        if(!EventTimeManager.CheckEventTime(id, eventType)) return false;
                        return true;
                    }
                    return false;
                case GameDataManager.EventType.GuildRaid:
                    // Any non-empty text from RequiredConditions means a condition is unmet. Guild
                    // raid time checks are keyed by difficulty, not by id.
                    if(Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(difficulty, id) != string.Empty) return false;
                    if(!EventTimeManager.CheckRaidEventTime(difficulty, eventType)) return false;
                    if(!EventTimeManager.CheckEventTime(difficulty, eventType)) return false;
                    return true;
                case GameDataManager.EventType.Normal:
                case GameDataManager.EventType.CollectionChange:
                case GameDataManager.EventType.CollectionAchievement:
                case GameDataManager.EventType.Challenge:
                default:
                    // Same unlock chain as the small raid case, but only the general event time
                    // check applies.
                    var smallMultiQuestMaster = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
                    if (smallMultiQuestMaster.unlock_quest_id == 0)
                    {
                        if(!EventTimeManager.CheckEventTime(id, eventType)) return false;
                        return true;
                    }
                    else if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(smallMultiQuestMaster.id.ToString()))
                    {
                        if(!EventTimeManager.CheckEventTime(id, eventType)) return false;
                        return true;
                    }
                    else if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(smallMultiQuestMaster.unlock_quest_id.ToString()) &&
                        Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[smallMultiQuestMaster.unlock_quest_id.ToString()].status >= 1 &&
                        Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
                    {
                        if(!EventTimeManager.CheckEventTime(id, eventType)) return false;
                        return true;
                    }
                    return false;
            }
        }
        else
        {
            // An unlock_quest of 0 means no prerequisite.
            if (CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == 0)
            {
                return true;
            }
            else if(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == -1)
            {
                // With unlock_quest -1 the quest counts as unlocked if the user already has its
                // record. Otherwise the user's rank must equal the category's limit_lv for this
                // difficulty, and the rank points must equal that rank's point value.
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
                {
                    return true;
                } 
                else if (Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv &&
                    Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv.ToString()].point)
                {
                    return true;
                }
                return false;
            }
            else
            {
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
                {
                    return true;
                }
                else if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()))
                {
                    if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].status >= 1 &&
                        Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv) 
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Returns true if any comma-separated id parses as a number and matches a guild member's
    /// user_id. Empty and non-numeric parts are skipped, so "3,,x,8" checks only 3 and 8. It
    /// returns false when the guild data is null.
    /// </summary>
    public bool CheckRoomInGuildMember(string ids)
    {
        bool ret = false;
        string[] user_ids = ids.Split(',');

        if (Singleton<GameDataManager>.Instance.userGuildData.Data == null) return false;
        List<GuildMemberData> GuildMember = Singleton<GameDataManager>.Instance.userGuildData.Data.member;

        for (int i = 0; i < user_ids.Length; ++i)
        {
            long res = 0;
            
            if (user_ids[i] == null || user_ids[i] == string.Empty || !long.TryParse(user_ids[i], out res))
                continue;

            if (GuildMember.Exists(x => x.user_id == System.Convert.ToInt64(user_ids[i])))
                ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Counts the ids in the list that match guild members, counting a repeated id each time. "4,4"
    /// with member 4 gives 2. GetDefaultRoomList adds that many entries for the room.
    /// </summary>
    public int GetNumRoomInGuildMember(string ids)
    {
        int ret = 0;
        string[] user_ids = ids.Split(',');

        if (Singleton<GameDataManager>.Instance.userGuildData.Data == null) return 0;
        List<GuildMemberData> GuildMember = Singleton<GameDataManager>.Instance.userGuildData.Data.member;

        for (int i = 0; i < user_ids.Length; ++i)
        {
            long res = 0;
            if (!long.TryParse(user_ids[i], out res))
                continue;

            if (GuildMember.Exists(x => x.user_id == res))
                ret++;
        }

        return ret;
    }

    /// <summary>
    /// Returns the name of the first id in the list that belongs to a guild member not yet in
    /// setMemberName, and records that member there. This side effect makes successive rows for one
    /// room show different members. It returns empty when no such member is left.
    /// </summary>
    public string GetRoomInGuildMember(string ids) 
    {
        string[] user_ids = ids.Split(',');
        string name = string.Empty;

        if (Singleton<GameDataManager>.Instance.userGuildData.Data == null) return string.Empty;
        List<GuildMemberData> GuildMember = Singleton<GameDataManager>.Instance.userGuildData.Data.member;

        for (int i = 0; i < user_ids.Length; ++i) 
        {
            long res = 0;
            if (!long.TryParse(user_ids[i], out res))
                continue;

            if (GuildMember.Exists(x => x.user_id == res) &&
                !setMemberName.ContainsKey(res)) {

                GuildMemberData data = GuildMember.Find(x => x.user_id == res);

                name = data.user_name;
                setMemberName.Add(data.user_id, data.user_name);
                return name;
            }
        }

        return name;
    }

    /// <summary>
    /// Single-id form of the lookup above, with the same record-on-first-use rule. A member already
    /// in setMemberName gives an empty string.
    /// </summary>
    public string GetRoomInGuildMember(int user_id)
    {
        string name = string.Empty;

        if (Singleton<GameDataManager>.Instance.userGuildData.Data == null) return string.Empty;
        List<GuildMemberData> GuildMember = Singleton<GameDataManager>.Instance.userGuildData.Data.member;
        if (GuildMember.Exists(x => x.user_id == System.Convert.ToInt64(user_id)) && !setMemberName.ContainsKey(System.Convert.ToInt64(user_id)))
        {
            GuildMemberData data = GuildMember.Find(x => x.user_id == System.Convert.ToInt64(user_id));

            name = data.user_name;
            setMemberName.Add(data.user_id, data.user_name);
            return name;
        }

        return name;
    }

    /// <summary>
    /// Stores the join target and shows a loading window, then asks PhotonManager to connect. The
    /// join or list rebuild itself happens later in OnJoinedLobby.
    /// </summary>
    public void ConnectPhoton(string roomName, RoomInfo roominfo, string pass, bool isUpdateOptionFlag, bool isSearchRoomOption) 
    {
        ConnectRoomName = roomName;
        NowRoomInfo = roominfo;
        NowPass = pass;
        if (isUpdateOptionFlag) IsSearchRoomOption = isSearchRoomOption;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        PhotonSingleton<PhotonManager>.Instance.Connect();
    }

    /// <summary>
    /// Photon lobby-join callback. It resumes the message queue paused by OnJoinedRoom and sets up
    /// the player with the chosen unit. It clears the room-list flag so the next coroutine waits
    /// for a fresh list. It then either joins a room or rebuilds the list, depending on
    /// IsUpdateList and IsTermsSame.
    /// </summary>
    void OnJoinedLobby() 
    {
        if (!IsInit) return;
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) return;
        //プレイヤープロパティを更新する
        PhotonNetwork.isMessageQueueRunning = true;
        PhotonNetwork.autoCleanUpPlayerObjects = false;
        PhotonNetwork.automaticallySyncScene = false;
        Singleton<Guild.GuildManager>.Instance.InitPlayer(select_unit_id, eventType);
        Singleton<Guild.GuildManager>.Instance.IsReceivedRoomListUpdate = false;

        if (!IsUpdateList)
        {
            if (!IsTermsSame) StartCoroutine(ConnectRoom(ConnectRoomName, NowRoomInfo, NowPass));
            else
            {
                IsTermsSame = false;
                StartCoroutine(TermsSameRoom());
            }
        }
        else
        {
            IsUpdateList = false;
            // Removes the unit list before the room list is rebuilt.
            Singleton<Guild.GuildManager>.Instance.DestroyUnitList();
            StartCoroutine(updateRoom());
        }

    }

    /// <summary>
    /// After a fresh room list arrives, it picks one room from those matching the stored quest and
    /// type and tries to join it. If none match, it reports failure code 32760, and the failure
    /// handler turns that into the not-joinable popup.
    /// </summary>
    private IEnumerator TermsSameRoom() {

        while (!Singleton<Guild.GuildManager>.Instance.IsReceivedRoomListUpdate)
            yield return 0;

        List<RoomInfo> roomList = GetTermsSameRoomList(questID, questType, ConnectRoomName);
        int random = UnityEngine.Random.Range(0, roomList.Count - 1);
        
        if (roomList.Count > 0)
            StartCoroutine(ConnectRoom(roomList[random].name, roomList[random], string.Empty));
        else {
            object[] code = new object[2];
            code[0] = 32760;
            code[1] = "No Match Room";
            OnPhotonJoinRoomFailed(code);
        }
    }

    /// <summary>
    /// Checks the named room again before joining. If it is in battle outside the battle lobby, or
    /// CheckInRoom rejects it, a failure code is reported. Event quests whose event time has passed
    /// are rejected the same way. The transition sound saved in Playback is stopped on success or
    /// failure. roominfo is read from below, so it must not be null.
    /// </summary>
    public IEnumerator ConnectRoom(string roomName, RoomInfo roominfo, string pass) 
    {
        ConnectRoomName = name;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        Singleton<Guild.GuildObjects>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);

        while (!Singleton<Guild.GuildManager>.Instance.IsReceivedRoomListUpdate)
            yield return 0;

        // A room that is no longer in the lobby list skips these checks. JoinRoom then reports the
        // result.
        foreach (RoomInfo room in PhotonNetwork.GetRoomList()) 
        {
            if (room.name == roomName.ToString())
            {
                if ((int)lobbyStr.GetRoomStatus(room.customProperties) == (int)RoomStatus.Battle && Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.BattleLobby) {
                    object[] code = new object[2];
                    code[0] = 99995;
                    code[1] = "Battle Now";
                    OnPhotonJoinRoomFailed(code);
                    yield break;
                }

                if (!CheckInRoom(room, pass)) 
                {
                    object[] code = new object[2];
                    code[0] = 99999;
                    code[1] = "Not In Lobby";
                    OnPhotonJoinRoomFailed(code);
                    yield break;
                }
            }
        }

        // Guild raids check time by difficulty id. The other event types check by quest id, and
        // each failure gets its own code.
        if(lobbyStr.GetRoomQuestType(roominfo.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            switch (lobbyStr.GetRoomEventType(roominfo.customProperties))
            {
                case GameDataManager.EventType.Raid:
                    if(!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        object[] code = new object[2];
                        code[0] = 99998;
                        code[1] = "Event END";
                        OnPhotonJoinRoomFailed(code);
                        yield break;
                    }
                    if(!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        object[] code = new object[2];
                        code[0] = 99997;
                        code[1] = "Raid END";
                        OnPhotonJoinRoomFailed(code);
                        yield break;
                    }
                    break;
                case GameDataManager.EventType.SmallRaid:
                    if(!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        object[] code = new object[2];
                        code[0] = 99998;
                        code[1] = "Event END";
                        OnPhotonJoinRoomFailed(code);
                        yield break;
                    }
                    if(!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        object[] code = new object[2];
                        code[0] = 99996;
                        code[1] = "Small Raid END";
                        OnPhotonJoinRoomFailed(code);
                        yield break;
                    }
                    break;
                case GameDataManager.EventType.GuildRaid:
                    if (!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomDifficultID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        object[] code = new object[2];
                        code[0] = 99994;
                        code[1] = "Guild Raid Season END";
                        OnPhotonJoinRoomFailed(code);
                        yield break;
                    }
                    else if (!EventTimeManager.CheckEventTime(lobbyStr.GetRoomDifficultID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        object[] code = new object[2];
                        code[0] = 99993;
                        code[1] = "Guild Raid Quarter END";
                        OnPhotonJoinRoomFailed(code);
                        yield break;
                    }
                    break;
                case GameDataManager.EventType.Normal:
                case GameDataManager.EventType.CollectionChange:
                case GameDataManager.EventType.CollectionAchievement:
                case GameDataManager.EventType.Challenge:
                default:
                    if(!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)))
                    {
                        object[] code = new object[2];
                        code[0] = 99998;
                        code[1] = "Event END";
                        OnPhotonJoinRoomFailed(code);
                        yield break;
                    }
                    break;
            }
        }

        // The result comes back through OnJoinedRoom or OnPhotonJoinRoomFailed.
        PhotonNetwork.JoinRoom(roomName);
    }

    /// <summary>
    /// Photon room-join callback. It holds incoming Photon messages while the scene changes, and
    /// OnJoinedLobby later turns the queue back on. It records Guild as the scene to return to,
    /// moves to the battle lobby and stops the transition sound.
    /// </summary>
    void OnJoinedRoom() 
    {
        if (!IsInit) return;
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) return;
        //プレイヤープロパティを更新する
        PhotonNetwork.isMessageQueueRunning = false;
  
        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<GameDataManager>.Instance.lobby_prev_scene_name = SCENE_NAME.Guild;
        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
        Singleton<Guild.GuildObjects>.Instance.Playback.Stop();
    }

    /// <summary>
    /// Handles Photon's join-failure callback and the codes that ConnectRoom and TermsSameRoom pass
    /// in directly. Element 0 is the code and element 1 the message.
    /// </summary>
    public void OnPhotonJoinRoomFailed(object[] codeAndMsg) 
    {
        if (!IsInit) return;
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) return;
        StartCoroutine(OnPhotonJoinRoomFailedCoroutine(codeAndMsg));
    }

    /// <summary>
    /// Disconnects, stops the transition sound and removes the loading window, then picks a popup
    /// from the code's string form. Codes not listed, such as 99999 from CheckInRoom, fall to the
    /// default not-joinable popup.
    /// </summary>
    IEnumerator OnPhotonJoinRoomFailedCoroutine(object[] codeAndMsg)
    {
        // ネットワーク接続が切れた場合もあり得るので、ロビーまで戻す
        if (PhotonNetwork.connectionState == ConnectionState.Connected) 
        {
            Singleton<Guild.GuildManager>.Instance.isDisconnect = true;
            PhotonNetwork.Disconnect();
            while (PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
            Singleton<Guild.GuildManager>.Instance.isDisconnect = false;
        }

        Singleton<Guild.GuildObjects>.Instance.Playback.Stop();
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        // A null or empty array still gets the not-joinable popup.
        if (codeAndMsg == null || codeAndMsg.Length == 0) {
            NotJoinRoomPop();
            yield break;
        }

        switch (codeAndMsg[0].ToString())
        {
            case "32760": //ルームが無い
                NotJoinRoomPop();
                break;
            case "32765": //最大人数
                NotJoinRoomPop();
                break;
            case "32758": // Hash情報が無い
                NotJoinRoomPop();
                break;
            case "32764": // ゲームはすでにスタートしています。
                NotJoinRoomPop();
                break;
            case "99993": //ボーナス中なので退散
                Singleton<Guild.GuildManager>.Instance.InstanceEventEndPopup();
                break;
            case "99994": //シーズンが終わってて参加できない
                Singleton<Guild.GuildManager>.Instance.InstanceEventEndPopup();
                break;
            case "99995":
                NotJoinRoomNowBattlePop();
                break;
            case "99996":
                Singleton<Guild.GuildManager>.Instance.MakeSmallRaidEventEndPopup();
                break;
            case "99997":
                Singleton<Guild.GuildManager>.Instance.MakeRaidEventEndPopup();
                break;
            case "99998":
                Singleton<Guild.GuildManager>.Instance.MakeEventEndPopup();
                break;
            default:
                NotJoinRoomPop();
                break;
        }

        // Re-enabled after every handled code. WaitBack and the popups disable it at other times.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Shows the "could not enter" popup. Its OK button, taken once and dropped when the popup is
    /// destroyed, removes the back-button event registered below. After the close animation it
    /// reconnects with IsUpdateList set, which rebuilds the list.
    /// </summary>
    private void NotJoinRoomPop()
    {
        GameObject pop = Singleton<Guild.GuildManager>.Instance.MakeNotJoinPopup("確認", "ルームに入ることができませんでした。\n部屋が解散、または人数がいっぱいです。");
        var com = pop.GetComponent<PopupObjects>();

        com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            isPassward = false;
            IsUpdateList = true;
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(pop);
                isPassward = false;
                IsUpdateList = true;
                ConnectPhoton(string.Empty, null, string.Empty, true, IsSearchRoomOption);
            });
        });

        // Closing the popup with back only destroys it and does not reconnect, but it leaves
        // IsUpdateList true, so the next lobby join rebuilds the list.
        BackButtonManager.Instance.SetEvent(this, () => 
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            isPassward = false;
            IsUpdateList = true;
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(pop);
            });
        }, SE_NAME.OK_SMALL);
    }

    /// <summary>
    /// Same flow as NotJoinRoomPop, but the message says the room is in battle. Code 99995 leads
    /// here.
    /// </summary>
    private void NotJoinRoomNowBattlePop()
    {
        GameObject pop = Singleton<Guild.GuildManager>.Instance.MakeNotJoinPopup("確認", "このルームは\n現在バトル中です。");
        var com = pop.GetComponent<PopupObjects>();

        com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            isPassward = false;
            IsUpdateList = true;
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(pop);
                isPassward = false;
                IsUpdateList = true;
                ConnectPhoton(string.Empty, null, string.Empty, true, IsSearchRoomOption);
            });
        });

        BackButtonManager.Instance.SetEvent(this, () => 
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            isPassward = false;
            IsUpdateList = true;
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(pop);
            });
        }, SE_NAME.OK_SMALL);
    }

    /// <summary>
    /// Final join check for one room. It rejects a room whose STATUS is not 0, a room with 4 or
    /// more players, a password that differs from pass, or a locked quest. It then checks the rank
    /// requirement for the room's type, and the room's own rank limit if that is switched on.
    /// </summary>
    private bool CheckInRoom(RoomInfo room, string pass) 
    {
        ExitGames.Client.Photon.Hashtable hash = room.customProperties;

        if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 //Leaderが戦闘中
            || room.playerCount >= 4 // 満員
            || (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty
            && hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != pass) //Passが間違っている
            || !CheckReleaseQuest( //クエスト解放してない
                (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                System.Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                System.Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
            ) return false;

        string id = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
        string level = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();

        // Multi quests need required_lv at most the user's rank. Every other quest type goes
        // through the event-type switch.
        if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
        {
            if (CacheManager.MultiQuestMasterData[level][id].required_lv > Singleton<UserDataController>.Instance.MultiRankId) return false;
        }
        else switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
            {
                case GameDataManager.EventType.Raid:
                    var raidQuestMaster = CacheManager.RaidQuestMasterData[id.ToString()][level];
                    if (raidQuestMaster.required_minrank == 0 && raidQuestMaster.required_maxrank == 0)
                    {

                    }
                    else if (raidQuestMaster.required_minrank == 0)
                    {
                        if (raidQuestMaster.required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        return false;
                    }
                    else if (raidQuestMaster.required_maxrank == 0)
                    {
                        if (raidQuestMaster.required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                        return false;
                    }
                    else if (raidQuestMaster.required_minrank > Singleton<UserDataController>.Instance.MultiRankId ||
                    raidQuestMaster.required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                        return false;

                    break;
                case GameDataManager.EventType.GuildRaid:
                    // Any non-empty text from RequiredConditions means a condition is unmet, so
                    // the room is refused.
                    if(Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(level.ToInt32(), id.ToInt32()) != string.Empty) return false;
                    break;
                default:
                    if (CacheManager.EventMultiQuestMasterData[id.ToString()][level].required_lv > Singleton<UserDataController>.Instance.MultiRankId) return false;
                    break;
            }

        //ランク条件があって、いま条件を満たしてないなら弾く
        if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] &&
            System.Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId) return false;

        return true;
    }

    /// <summary>
    /// Collects joinable rooms for the stored quest, excluding ConnectRoomName. Multi quest rooms
    /// match on QUEST_ID. Other types match on DIFFICULTY_ID, because questID holds the
    /// difficulty_id for them. The rooms come back in shuffled order.
    /// </summary>
    private List<RoomInfo> GetTermsSameRoomList(int questId, GameDataManager.QuestType type, string name)
    {
        List<RoomInfo> retTermSameRoom = new List<RoomInfo>();
        // Shuffle reorders the array it is given and returns that same array.
        RoomInfo[] roomList = Shuffle(PhotonNetwork.GetRoomList());
        int roomMax = 0;

        foreach (RoomInfo room in roomList)
        {
            ExitGames.Client.Photon.Hashtable hash = room.customProperties;
            if (!CheckRequiredHash(hash)) continue;

            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0 //Leaderが戦闘中
                || room.playerCount >= 4 // 満員
                || hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty // パスワードがかかってる
                || !CheckReleaseQuest( //クエスト解放してない
                    (GameDataManager.QuestType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
                    System.Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
                    System.Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
                    (GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])) continue;
            
            // Leaves out the room the last attempt targeted, so a retry does not pick it again.
            if (ConnectRoomName == room.name) continue;

            //受け取った条件と違うなら次へ 違うクエストタイプ or 違うクエストID
            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] != (int)type) continue;
            if ((int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.MULTIQUEST)
            {
                string level = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();

                if (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString() != questId.ToString()
                    || CacheManager.MultiQuestMasterData[level][questId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId) continue;
            }
            else
            {
                string id = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();

                // For non-multi types, questId is compared with the room's difficulty id, and the
                // room's QUEST_ID becomes the first master-data key below.
                if ( hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString() != questId.ToString()) continue;
                
                switch ((GameDataManager.EventType)(int)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                {
                    case GameDataManager.EventType.Raid:
                        var raidQuestMaster = CacheManager.RaidQuestMasterData[id.ToString()][questId.ToString()];
                        if (raidQuestMaster.required_minrank == 0 && raidQuestMaster.required_maxrank == 0)
                        {

                        }
                        else if (raidQuestMaster.required_minrank == 0)
                        {
                            if (raidQuestMaster.required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                                continue;
                        }
                        else if (raidQuestMaster.required_maxrank == 0)
                        {
                            if (raidQuestMaster.required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                                continue;
                        }
                        else if (raidQuestMaster.required_minrank > Singleton<UserDataController>.Instance.MultiRankId ||
                        raidQuestMaster.required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            continue;
                        break;
                    case GameDataManager.EventType.GuildRaid:
                        if(Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(questId, id.ToInt32()) != string.Empty) continue;
                        break;
                    default:
                        if (CacheManager.EventMultiQuestMasterData[id.ToString()][questId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId) continue;
                        break;
                }
            }

            //ランク条件があって、いま条件を満たしてないなら弾く
            if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] &&
                System.Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId) continue;

            retTermSameRoom.Add(room);
            roomMax++;
        }

        return retTermSameRoom;
    }
    
    /// <summary>
    /// Walks the array once and swaps each position with a random index from 0 to Length - 1, which
    /// may be the same position. With length 3, i = 0 may swap with index 2.
    /// </summary>
    RoomInfo[] Shuffle(RoomInfo[] deck)
    {
        for (int i = 0; i < deck.Length; ++i)
        {
            var value = deck[i];
            int swapIndex = UnityEngine.Random.Range(0, deck.Length);
            deck[i] = deck[swapIndex];
            deck[swapIndex] = value;
        }
        return deck;
    }

    void Start(){
    }

    void Update(){
    }

}
