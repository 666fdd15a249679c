/*
 * Connects a Socket.IO socket to the chat data store: it binds server events to handlers and sends
 * the invite and status requests. On Connect it loads the stored per-chat timestamps, emits
 * initialize and get_initial_data, and the initial_data_received handler fills the ChatDataBase
 * singleton section by section. Each "*_updated" push only triggers a fresh request with the last
 * known timestamp. The matching "*_received" handler stores the new timestamp and applies update
 * and remove lists. Send methods emit send_event with a numeric type and a JSON string, and the
 * pending callbacks are resolved by event_sended or error_occurred. CtrlSocket must run before any
 * send method, because every Emit uses the socket it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using LitJson;

public class LogfeedController : ChatControllerBase
{

    /// <summary>
    /// Callback type for a friend or guild member whose status changed; CheckFriendList is invoked
    /// at the end of OnFriendLogin only when the status differs from the stored one.
    /// </summary>
    public delegate void UseFriendData(FriendData data);
    public UseFriendData CheckFriendList;

    /// <summary>
    /// Success callback for the latest friend-invite or group-application send. OnEventSended and
    /// OnChatError each clear it together with the error callback, so only one pending request is
    /// tracked at a time.
    /// </summary>
    private System.Action friendInviteAction;
    /// <summary>
    /// Error callback that takes a title and a message; while it is set, OnChatError calls it
    /// instead of opening the default error popup.
    /// </summary>
    private System.Action<string, string> friendInviteErrorAction;


    #region ソケット受取関係

    /// <summary>
    /// Stores the socket and registers one handler per event name; the send methods below need this
    /// to have run first.
    /// </summary>
    public void CtrlSocket(Socket _socket)
    {
        socket = _socket;
        
        // Connect triggers OnLogin, which emits get_initial_data; the server answers with
        // initial_data_received.
        socket.On( SocketIOEventTypes.Connect,      new SocketIOCallback(OnLogin));                 // サーバーへの接続要求
        socket.On("login_status_changed",           new SocketIOCallback(OnFriendLogin));           // ユーザーのオンライン状況を受取
        socket.On("initial_data_received",          new SocketIOCallback(OnInitialDataReceived));   // サーバーへの接続要求レスポンス処理
        // The "*_updated" events carry no data used here; their handlers re-request with the
        // stored timestamp, and the data arrives in the paired "*_received" event.
        socket.On("log_feed_updated",               new SocketIOCallback(OnLogfeedUpdate));         // ログの取得要求
        socket.On("log_feed_received",              new SocketIOCallback(OnLogfeedReceived));       // ログの取得要求レスポンス処理
        socket.On("event_list_updated",             new SocketIOCallback(OnEventListUpdate));       // push通知イベント取得要求
        socket.On("event_list_received",            new SocketIOCallback(OnEventListReceived));     // push通知イベント取得要求レスポンス処理
        socket.On("system_message_list_updated",    new SocketIOCallback(OnSystemMessageListUpdate));   // システムメッセージの取得要求
        socket.On("system_message_list_received",   new SocketIOCallback(OnSystemMessageListReceived)); // システムメッセージの取得要求レスポンス処理
        socket.On("event_sended",                   new SocketIOCallback(OnEventSended));           // push通知イベント送信リスエストレスポンス処理
        socket.On("error_occurred", new SocketIOCallback(OnChatError));                             // メッセージ送信エラー処理

    }

    // 初回ログイン時に受取
    private void OnInitialDataReceived(Socket socket, Packet packet, params object[] args)
    {
        // Header badge counters are cleared before the per-section initial counts below are
        // applied.
        Singleton<ChatDataBase>.Instance.ClearHeaderBalloonCounter();

        // Each section below runs only when its key is present, so a section missing from the
        // payload leaves the stored data for it as it was.
        var data = args[0] as Dictionary<string, object>;

        // フレンド
        if (data.ContainsKey("friends"))
        {
            // The friend dictionary is cleared first, so it holds only the friends listed in this
            // payload.
            Singleton<ChatDataBase>.Instance.FriendDic.Clear();
            var res = data["friends"] as List<object>;
            foreach (var d in res)
            {
                var dic = d as Dictionary<string, object>;
                if (dic.ContainsKey("id"))
                {
                    // Entries that have an id must also carry badge and push, because both are
                    // read without a key check.
                    int badge = Convert.ToInt32(dic["badge"].ToString());
                    Singleton<ChatDataBase>.Instance.SetInitialFriendBalloonNum(dic["id"].ToString(), badge, dic["push"].ToString());
                }
                // フレンド情報更新
                Singleton<ChatDataBase>.Instance.UpdateFriendData(dic, true);
            }
            // The online count is recomputed once, after every friend entry has been applied.
            Singleton<ChatDataBase>.Instance.CountOnlineFriend();

            // UI refresh delegates are optional and are invoked only when set.
            if (Singleton<GameChatManager>.Instance.ctrlFriend.updateUI != null)
            {
                Singleton<GameChatManager>.Instance.ctrlFriend.updateUI();
            }
        }

        // グループ
        if (data.ContainsKey("groups"))
        {
            // Groups are rebuilt the same way as friends: the dictionary is cleared, then each
            // entry is applied.
            Singleton<ChatDataBase>.Instance.GroupDic.Clear();
            var res = data["groups"] as List<object>;
            foreach (var d in res)
            {
                var dic = d as Dictionary<string, object>;
                if (dic.ContainsKey("id"))
                {
                    int badge = Convert.ToInt32(dic["badge"].ToString());
                    // Each group keeps two counters under separate chat types, one for the group
                    // chat and one for group battle invites, read from badge and badge_invite.
                    Singleton<ChatDataBase>.Instance.SetInitialGroupBalloonNum(dic["id"].ToString(), badge, CHAT_TYPE.GROUP);
                    int inviteBadge = Convert.ToInt32(dic["badge_invite"].ToString());
                    Singleton<ChatDataBase>.Instance.SetInitialGroupBalloonNum(dic["id"].ToString(), inviteBadge, CHAT_TYPE.GROUP_BATTLE_INVITE);
                }
                // The callback given to UpdateGroupData asks the group controller to fetch the
                // members of the group id it receives.
                Singleton<ChatDataBase>.Instance.UpdateGroupData(dic, (string groupid) => {
                    Singleton<GameChatManager>.Instance.ctrlGroup.GetMenber(groupid);
                });
            }

            if (Singleton<GameChatManager>.Instance.ctrlGroup.updateListUI != null)
            {
                Singleton<GameChatManager>.Instance.ctrlGroup.updateListUI();
            }
        }

        // システムメッセージ
        if (data.ContainsKey("system"))
        {
            // The system section may hold a content list of timeline entries and a badge count,
            // and each is handled only when present.
            var sys = data["system"] as Dictionary<string, object>;
            if (sys.ContainsKey("content"))
            {
                var res = sys["content"] as List<object>;
                foreach (var d in res)
                {
                    var dic = d as Dictionary<string, object>;
                    Singleton<ChatDataBase>.Instance.UpdateTimelineList(dic, makeTimeline, true);
                }
            }
            if (sys.ContainsKey("badge"))
            {
                int badge = Convert.ToInt32(sys["badge"].ToString());
                // A negative system badge is clamped to 0 before it is stored; for example, -3
                // becomes 0. The other sections store their badge unchanged.
                if (badge < 0)
                {
                    badge = 0;
                }
                Singleton<ChatDataBase>.Instance.SetInitialTimelineBalloonNum(badge);
            }
        }

        // 申請
        if (data.ContainsKey("events"))
        {
            // Invite entries are built through UpdateEventList with makeInvite as the item
            // builder.
            var evnts = data["events"] as Dictionary<string, object>;
            if (evnts.ContainsKey("content"))
            {
                var res = evnts["content"] as List<object>;
                foreach (var d in res)
                {
                    var dic = d as Dictionary<string, object>;
                    Singleton<ChatDataBase>.Instance.UpdateEventList(dic, makeInvite);
                }
            }
            if (evnts.ContainsKey("badge"))
            {
                int badge = Convert.ToInt32(evnts["badge"].ToString());
                Singleton<ChatDataBase>.Instance.SetInitialInviteBalloonNum(badge);
            }
        }

        // ギルド
        if(data.ContainsKey("guild")){
            // If guild is present but is not a dictionary, for example a JSON null, the else
            // branch removes the local guild data.
            var guildData = data["guild"] as Dictionary<string, object>;
            if(guildData != null){
                if(guildData.ContainsKey("badge")){
                    int badge = Convert.ToInt32(guildData["badge"].ToString());
                    // Guild counters pass a null id, and three separate counters come from badge,
                    // badge_invite and badge_system_log.
                    Singleton<ChatDataBase>.Instance.SetInitialGuildBalloonNum(null, badge, CHAT_TYPE.GUILD);
                }
                if(guildData.ContainsKey("badge_invite")){
                    int badge = Convert.ToInt32(guildData["badge_invite"].ToString());
                    Singleton<ChatDataBase>.Instance.SetInitialGuildBalloonNum(null, badge, CHAT_TYPE.GUILD_BATTLE_INVITE);
                }
                if(guildData.ContainsKey("badge_system_log")){
                    int badge = Convert.ToInt32(guildData["badge_system_log"].ToString());
                    Singleton<ChatDataBase>.Instance.SetInitialGuildBalloonNum(null, badge, CHAT_TYPE.GUILD_SYSTEM);
                }
                Singleton<ChatDataBase>.Instance.UpdateGuildData(guildData, (string guildId) => {
                    Singleton<GameChatManager>.Instance.ctrlGuild.GetMenber(guildId);
                }
            );

                // badge_member is optional; when the key is absent an empty list is used and the
                // loop does nothing.
                var badgeMembers = guildData.ContainsKey("badge_member") ? guildData["badge_member"] as List<object> : new List<object>();
                foreach (var member in badgeMembers){
                    var dic = member as Dictionary<string, object>;
                    if(dic == null) continue;
                    if (!dic.ContainsKey("id")) continue;
                    // Members already in FriendDic are skipped because their counters come from
                    // the friends section.
                    if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(dic["id"].ToString())) continue;
                    
                    int badge = Convert.ToInt32(dic["badge"].ToString());
                    // A non-friend guild member gets a badge counter with an empty push value.
                    Singleton<ChatDataBase>.Instance.SetInitialFriendBalloonNum(dic["id"].ToString(), badge, string.Empty);

                    // フレンド情報更新
                    if(Singleton<ChatDataBase>.Instance.MyGuild != null){
                        // The member is added only if MyGuild exists after UpdateGuildData has
                        // run.
                        Singleton<ChatDataBase>.Instance.MyGuild.AddGuildMember(dic);
                    }

                }

                if(Singleton<GameChatManager>.Instance.ctrlGuild.updateListUI != null){
                    Singleton<GameChatManager>.Instance.ctrlGuild.updateListUI();
                }
            }
            else {
                Singleton<GameChatManager>.Instance.ctrlGuild.RemoveGuildData();
            }
        }

        // 最新ログフィード受取
        if (data.ContainsKey("latest"))
        {
            // latest holds one most recent item. event_type picks where it goes: "1" system
            // timeline, "2" invites, "3" friend chat, "4" group chat, and "5" or "6" guild chat.
            // Any other value is ignored.
            var latest = data["latest"] as Dictionary<string, object>;
            if(latest.ContainsKey("event_type")){
                if (latest["event_type"].ToString() == "1")
                {
                    // システムメッセージ
                    var dic = latest["content"] as Dictionary<string, object>;
                    Singleton<ChatDataBase>.Instance.LastTimelineList(dic, true);
                }
                else if (latest["event_type"].ToString() == "2")
                {
                    // 申請
                    var dic = latest["content"] as Dictionary<string, object>;
                    Singleton<ChatDataBase>.Instance.LastEventList(dic);
                }
                else if (latest["event_type"].ToString() == "3")
                {
                    // フレンド
                    var res = latest["content"] as Dictionary<string, object>;
                    Singleton<ChatDataBase>.Instance.LastMessage(CHAT_TYPE.FRIEND, res);
                }
                else if (latest["event_type"].ToString() == "4")
                {
                    // グループ
                    var res = latest["content"] as Dictionary<string, object>;
                    Singleton<ChatDataBase>.Instance.LastMessage(CHAT_TYPE.GROUP, res);
                }
                else if (latest["event_type"].ToString() == "5")
                {
                    // ギルド
                    var res = latest["content"] as Dictionary<string, object>;
                    Singleton<ChatDataBase>.Instance.LastMessage(CHAT_TYPE.GUILD, res);
                }
                else if (latest["event_type"].ToString() == "6")
                {
                    // ギルド
                    var res = latest["content"] as Dictionary<string, object>;
                    Singleton<ChatDataBase>.Instance.LastMessage(CHAT_TYPE.GUILD, res);
                }
            }
       }
    }

    /// <summary>
    /// In the error payload, args[1] is the message shown to the user. Both callbacks are cleared
    /// and the loading window is closed whether or not a callback ran.
    /// </summary>
    private void OnChatError(Socket socket, Packet packet, params object[] args)
    {
        if(friendInviteErrorAction != null){
            friendInviteErrorAction("エラー", args[1].ToString());
        }
        else {
            MakeErrorPopup("エラー", args[1].ToString());
        }
        friendInviteAction = null;
        friendInviteErrorAction = null;
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// Loads the Popup01Medium prefab from Resources, parents it to the UI canvas, and attaches a
    /// ChatErrorPopup with the given title and message.
    /// </summary>
    private void MakeErrorPopup(string title, string message)
    {
        var go = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);

        var popup = go.AddComponent<ChatErrorPopup>();
        popup.Init(title, message, null);
    }

    /// <summary>
    /// The stored timestamps must be loaded before get_initial_data is emitted, because the
    /// Get*MessageCount methods serialise them into that request. The system and event timestamps
    /// default to "0" when none is stored in PlayerPrefs.
    /// </summary>
    private void OnLogin(Socket socket, Packet packet, params object[] args)
    {
        Singleton<ChatDataBase>.Instance.LoadFriendMessageTsData();
        Singleton<ChatDataBase>.Instance.LoadGroupMessageTsData();
        Singleton<ChatDataBase>.Instance.LoadGuildMessageTsData();
        Singleton<ChatDataBase>.Instance.LoadGuildSystemMessageTsData();
        socket.Emit("initialize");
        Singleton<GameChatManager>.Instance.SetUserStatus(FRIEND_STATUS.OnLine);
        var sytemTs = PlayerPrefs.GetString("SystemMessageTs", "0"); //システムTS            
        var eventListTs = PlayerPrefs.GetString("EventListTs", "0"); //イベントTS

        socket.Emit("get_initial_data", sytemTs, eventListTs, GetFriendMessageCount(), GetGroupMessageCount(), GetGuildMessageCount(), GetGuildSystemMessageCount());

        // The system-message, invite and disconnect flags are reset on every Connect.
        Singleton<ChatDataBase>.Instance.isSystemMessFlg = false;
        Singleton<ChatDataBase>.Instance.isInviteFlg = false;
        Singleton<GameChatManager>.Instance.isDisconnect = false;
    }

    /// <summary>
    /// フレンドメッセージカウント取得
    /// </summary>
    private string GetFriendMessageCount()
    {
        // Copies friendMessageTs into a Dictionary<object, object> and serialises it with LitJson;
        // an empty source gives "{}".
        var socketDic = new Dictionary<object, object>();
        var dic = Singleton<ChatDataBase>.Instance.friendMessageTs;
        foreach (var t in dic.Keys)
        {
            socketDic.Add(t, dic[t]);
        }
        var encode = JsonMapper.ToJson(socketDic);
        return encode.ToString();
    }

    /// <summary>
    /// グループメッセージカウント取得
    /// </summary>
    private string GetGroupMessageCount()
    {
        // Same as the friend version, built from groupMessageTs.
        var socketDic = new Dictionary<object, object>();
        var dic = Singleton<ChatDataBase>.Instance.groupMessageTs;
        foreach (var t in dic.Keys)
        {
            socketDic.Add(t, dic[t]);
        }
        var encode = JsonMapper.ToJson(socketDic);
        return encode.ToString();
    }

    /// <summary>
    /// ギルドメッセージカウント取得
    /// </summary>
    private string GetGuildMessageCount()
    {
        var socketDic = new Dictionary<object, object>();
        // guildMessageTs is a single key-value pair; a null key adds nothing, so the result is
        // "{}".
        var pair = Singleton<ChatDataBase>.Instance.guildMessageTs;
        if (pair.Key != null)
        {
            socketDic.Add(pair.Key, pair.Value);
        }

        var encode = JsonMapper.ToJson(socketDic);
        return encode.ToString();
    }

    /// <summary>
    /// ギルドシステムメッセージカウント取得
    /// </summary>
    private string GetGuildSystemMessageCount()
    {
        var socketDic = new Dictionary<object, object>();
        // Same as the guild version, built from guildSystemMessageTs.
        var pair = Singleton<ChatDataBase>.Instance.guildSystemMessageTs;
        if (pair.Key != null)
        {
            socketDic.Add(pair.Key, pair.Value);
        }

        var encode = JsonMapper.ToJson(socketDic);
        return encode.ToString();
    }

    /// <summary>
    /// ログフィードの同期
    /// </summary>
    protected override void CheckReceiveData(params object[] args)
    {
        // args[0] is the new log feed timestamp, kept for the next log_feed_updated request.
        // args[1] is a list of timeline entries, applied with false as the last argument, while
        // the initial-data and system-message paths pass true.
        logfeedTs = args[0].ToString();
        var data = args[1] as List<object>;

        foreach (var d in data)
        {
            Singleton<ChatDataBase>.Instance.UpdateTimelineList(d as Dictionary<string, object>, makeTimeline, false);
        }
    }


    private void OnLogfeedUpdate(Socket socket, Packet packet, params object[] args)
    {
        // Sends logfeedTs, which starts at "0" and is replaced on each log_feed_received.
        socket.Emit("get_log_feed", logfeedTs);
    }

    private void OnLogfeedReceived(Socket socket, Packet packet, params object[] args)
    {
        CheckReceiveData(args);
    }


    /// <summary>
    /// Log feed timestamp, held in memory only, unlike the system and event timestamps, which are
    /// also written to PlayerPrefs.
    /// </summary>
    private string logfeedTs = "0";

    /// <summary>
    /// フレンドのログイン状態変化
    /// </summary>
    private void ChangeLoginStatus(FRIEND_STATUS status, string id)
    {
        // The status is written to the friend entry if one exists, then to every matching member
        // of every group, then to matching guild members; ids are compared as strings.
        if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(id))
        {
            Singleton<ChatDataBase>.Instance.FriendDic[id].status = status;
        }

        foreach (var key in Singleton<ChatDataBase>.Instance.GroupInfoDic.Keys)
        {
            foreach (var menber in Singleton<ChatDataBase>.Instance.GroupInfoDic[key].member.Values)
            {
                if (menber.id.ToString() == id){
                    menber.status  = status;
                }
            }
        }

        // With no guild, only the friend and group entries are updated.
        if(Singleton<ChatDataBase>.Instance.MyGuild == null){
            return;
        }
        foreach(var member in Singleton<ChatDataBase>.Instance.MyGuild.Members){
            if(member.id.ToString() != id){
                continue;
            }
            member.status = status;
        }
    }

    /// <summary>
    /// In-memory system message timestamp used by OnSystemMessageListUpdate. GetSystemMessage reads
    /// the PlayerPrefs copy instead, and OnSystemMessageListReceived writes both.
    /// </summary>
    private string SystemMessageTs = "0";
    /// <summary>
    /// システムメッセージ情報取得
    /// </summary>
    public void GetSystemMessage()
    {
        var systemMessageTs = PlayerPrefs.GetString("SystemMessageTs", "0");
        // With no socket, nothing is sent.
        if (socket != null)
        {
            socket.Emit("get_system_message_list", systemMessageTs);
        }
    }


    private void OnSystemMessageListUpdate(Socket socket, Packet packet, params object[] args)
    {
        if (socket != null)
            socket.Emit("get_system_message_list", SystemMessageTs);
    }

    private void OnSystemMessageListReceived(Socket socket, Packet packet, params object[] args)
    {
        // Unity's overloaded == makes a destroyed component's gameObject compare as null, so late
        // responses are ignored.
        if (gameObject == null) return;

        SystemMessageTs = args[0].ToString();
        // Saving the timestamp to PlayerPrefs lets the next OnLogin send it in get_initial_data.
        PlayerPrefs.SetString("SystemMessageTs", args[0].ToString());

        var data = args[1] as Dictionary<string, object>;
        // タイムライン情報を更新する処理
        ReceiveSystemMessage(data);
    }

    /// <summary>
    /// Entries under "update" are added or updated on the timeline, and entries under "remove" are
    /// removed; any other key is ignored.
    /// </summary>
    private void ReceiveSystemMessage(Dictionary<string, object> dic)
    {
        foreach (var d in dic)
        {
            if (d.Key == "update")
            {
                var res = d.Value as List<object>;
                foreach (var obj in res)
                {
                    var update = obj as Dictionary<string, object>;
                    Singleton<ChatDataBase>.Instance.UpdateTimelineList(update, makeTimeline, true);
                }
            }
            else if (d.Key == "remove")
            {
                var res = d.Value as List<object>;
                foreach (var remove in res)
                {
                    Singleton<ChatDataBase>.Instance.RemoveTimelineList(remove as Dictionary<string, object>);
                }
            }
        }
    }

    /// <summary>
    /// In-memory event list timestamp used by OnEventListUpdate; GetEventMessage reads the
    /// PlayerPrefs copy, and OnEventListReceived writes both.
    /// </summary>
    private string EventListTs = "0";
    /// <summary>
    /// 申請メッセージ情報取得
    /// </summary>
    public void GetEventMessage()
    {
        var eventListTs = PlayerPrefs.GetString("EventListTs", "0");
        if (socket != null)
        {
            socket.Emit("get_event_list", eventListTs);
        }
    }

    private void OnEventListUpdate(Socket socket, Packet packet, params object[] args)
    {
        if (socket != null)
            socket.Emit("get_event_list", EventListTs);
    }

    private void OnEventListReceived(Socket socket, Packet packet, params object[] args)
    {
        // The timestamp is stored in both places before the lists are applied.
        EventListTs = args[0].ToString();
        PlayerPrefs.SetString("EventListTs", args[0].ToString());

        var data = args[1] as Dictionary<string, object>;
        // 申請情報リスト更新
        foreach (var d in data)
        {
            if (d.Key == "update")
            {
                var res = d.Value as List<object>;
                foreach (var obj in res)
                {
                    Singleton<ChatDataBase>.Instance.UpdateEventList(obj as Dictionary<string, object>, makeInvite);
                }
            }
            else if (d.Key == "remove")
            {
                var res = d.Value as List<object>;
                foreach (var remove in res)
                {
                    Singleton<ChatDataBase>.Instance.RemoveEventList(remove as Dictionary<string, object>);
                }
            }
        }
    }

    /// <summary>
    /// Acknowledgement of send_event: the pending success callback runs if set, then both callbacks
    /// are cleared and the loading window is closed.
    /// </summary>
    private void OnEventSended(Socket socket, Packet packet, params object[] args)
    {
        if (friendInviteAction != null)
        {
            friendInviteAction();
        }
        friendInviteAction = null;
        friendInviteErrorAction = null;
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    #endregion

    /// <summary>
    /// 申請メッセージ送信（バトル）
    /// </summary>
    public void SendBattleinviteEvent(List<string> sendTargetList, bool isPass, string mr, string roomName, List<long> menber)
    {
        // In the battle invite payload, key is 1 when isPass is true and 0 otherwise, and member
        // is the given id list. The JSON is sent as a string with event type 3 to each id in
        // sendTargetList.
        Dictionary<object, object> dic = new Dictionary<object, object>();
        dic.Add("name", roomName);
        dic.Add("creater", Singleton<UserDataController>.Instance.Id);
        dic.Add("mr", mr);
        dic.Add("key", isPass ? 1 : 0);
        dic.Add("member", menber);

        JsonData encode = JsonMapper.ToJson(dic);
        socket.Emit("send_event", sendTargetList, 3, encode.ToString());
    }


    /// <summary>
    /// 申請メッセージ送信（バトル）
    /// </summary>
    public void SendBattleinviteEvent2(List<string> sendTargetList, bool isPass, string mr, string roomName, string questType, string eventType, string nId, string questId)
    {
        // The payload keeps the name, creater, mr and key fields of SendBattleinviteEvent but
        // carries quest fields instead of a member list.
        Dictionary<object, object> dic = new Dictionary<object, object>();
        dic.Add("name", roomName);
        dic.Add("creater", Singleton<UserDataController>.Instance.Id);
        dic.Add("mr", mr);
        dic.Add("key", isPass ? 1 : 0);
        dic.Add("questType", questType);
        dic.Add("eventType", eventType);
        dic.Add("nId", nId);
        dic.Add("questId", questId);

        JsonData encode = JsonMapper.ToJson(dic);
        socket.Emit("send_event", sendTargetList, 3, encode.ToString());
    }

    /// <summary>
    /// グループ申請メッセージ送信（バトル）
    /// </summary>
    public void SendGroupBattleinviteEvent(List<string> sendTargetList, bool isPass, string mr, string roomName, string questType, string eventType, string nId, string questId)
    {
        Dictionary<object, object> dic = new Dictionary<object, object>();
        dic.Add("name", roomName);
        dic.Add("creater", Singleton<UserDataController>.Instance.Id);
        dic.Add("mr", mr);
        dic.Add("key", isPass ? 1 : 0);
        dic.Add("questType", questType);
        dic.Add("eventType", eventType);
        dic.Add("nId", nId);
        dic.Add("questId", questId);

        JsonData encode = JsonMapper.ToJson(dic);
        // The payload is the same as in SendBattleinviteEvent2, but it is sent with event type 5
        // for group invites.
        socket.Emit("send_event", sendTargetList, 5, encode.ToString());
    }

    /// <summary>
    /// ギルド申請メッセージ送信（バトル）
    /// </summary>
    public void SendGuildBattleInviteEvent(bool isPass, string mr, string roomName, string questType, string eventType, string nId, string questId)
    {
        Dictionary<object, object> dic = new Dictionary<object, object>();
        dic.Add("name", roomName);
        dic.Add("creater", Singleton<UserDataController>.Instance.Id);
        dic.Add("mr", mr);
        dic.Add("key", isPass ? 1 : 0);
        dic.Add("questType", questType);
        dic.Add("eventType", eventType);
        dic.Add("nId", nId);
        dic.Add("questId", questId);

        JsonData encode = JsonMapper.ToJson(dic);
        // "-1" stands for having no guild, in which case nothing is sent. Otherwise the single
        // guild id is the only target, with event type 6.
        var guildId = Singleton<ChatDataBase>.Instance.MyGuild != null ? Singleton<ChatDataBase>.Instance.MyGuild.id.ToString() : "-1";
        if(guildId == "-1"){
            return;
        }
        var ids = new List<string>(){guildId};
        socket.Emit("send_event", ids, 6, encode.ToString());
    }

    public void SendInviteEvent(List<string> idList, LOGFEED_TYPE type, string value, System.Action _friendInviteAction = null, System.Action<string, string> _friendInviteErrorAction = null)
    {
        // Callbacks are kept only for FRIEND_INVITE and GROUP_APPLICATION. Any other type clears
        // them, so a later error falls back to the default popup.
        if (type == LOGFEED_TYPE.FRIEND_INVITE || type == LOGFEED_TYPE.GROUP_APPLICATION)
        {
            friendInviteAction = _friendInviteAction;
            friendInviteErrorAction = _friendInviteErrorAction;
        }
        else
        {
            friendInviteAction = null;
            friendInviteErrorAction = null;
        }
        socket.Emit("send_event", idList, (int)type, value);
    }

    public void SetEventStatus(string eventId, bool isApply)
    {
        // Accept is sent as status 1, and anything else as 2.
        var status = isApply ? 1 : 2;
        socket.Emit("set_event_status", eventId, status);
    }


    public void OnFriendLogin(Socket _socket, Packet packet, params object[] args)
    {
        // ここで一回ふれんどかどうか確認して変更してないなら戻る
        var targetFriendData = Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(args[0].ToString()) ? Singleton<ChatDataBase>.Instance.FriendDic[args[0].ToString()] : null;
        if(targetFriendData == null && Singleton<ChatDataBase>.Instance.MyGuild != null){
            targetFriendData = Singleton<ChatDataBase>.Instance.MyGuild.FindMember(x => {
                return x.id.ToString() == args[0].ToString();
            });
        }
        if(targetFriendData == null){
            return;
        }
        // beforStatus is read before ChangeLoginStatus, because that call overwrites the status on
        // the same object.
        var beforStatus = targetFriendData != null ? targetFriendData.status : FRIEND_STATUS.OffLine;
        var afterStatus = (FRIEND_STATUS)(Convert.ToInt32(args[1].ToString()));

        // The in-battle timer and the stored status are updated even when the status has not
        // changed.
        CheckInBattleStatus(afterStatus, targetFriendData.id.ToString());
        ChangeLoginStatus(afterStatus, args[0].ToString());

        if(targetFriendData == null){
            return;
        }
        if (beforStatus == afterStatus)
        {
            return;
        }

        // OffLine to OnLine posts a login message. Any change to OffLine posts a logout message,
        // except from InBattle or Training; for example, InBattle to OffLine posts nothing. The
        // same text also goes to the global chat icon.
        if (beforStatus == FRIEND_STATUS.OffLine && afterStatus == FRIEND_STATUS.OnLine)
        {
            MakeTimelineUI(LOGFEED_TYPE.NORMAL_LOG, targetFriendData.userName + "がログインしました", targetFriendData);
            // globalなアイコンを光らせる
            SingletonMonoBehaviour<GlobalMenuController>.Instance.ctrlChat.UpdateMessage(targetFriendData.userName + "がログインしました", Singleton<GameDataManager>.Instance.GetCurrentDateTime().ToString(Singleton<ChatDataBase>.Instance.dateFormatStr), false, string.Empty);
        }
        else if (beforStatus != FRIEND_STATUS.InBattle && beforStatus != FRIEND_STATUS.Training && afterStatus == FRIEND_STATUS.OffLine)
        {
            MakeTimelineUI(LOGFEED_TYPE.NORMAL_LOG, targetFriendData.userName + "がログアウトしました", targetFriendData);
            // globalなアイコンを光らせる
            SingletonMonoBehaviour<GlobalMenuController>.Instance.ctrlChat.UpdateMessage(targetFriendData.userName + "がログアウトしました", Singleton<GameDataManager>.Instance.GetCurrentDateTime().ToString(Singleton<ChatDataBase>.Instance.dateFormatStr), false, string.Empty);
        }

        // Online counts for friends and all groups are recomputed after any real status change.
        Singleton<ChatDataBase>.Instance.CountOnlineFriend();
        Singleton<ChatDataBase>.Instance.CountOnlineMenberAllGroup();
        if (CheckFriendList != null)
        {
            CheckFriendList(targetFriendData);
        }
    }

    /// <summary>
    /// ログアウトしたプレイヤーがどこにいるか確認する
    /// </summary>
    private void CheckInBattleStatus(FRIEND_STATUS status, string id)
    {
        // InBattle and Training start the in-battle time for the id; any other status removes it.
        if (status == FRIEND_STATUS.InBattle || status == FRIEND_STATUS.Training)
        {
            Singleton<ChatDataBase>.Instance.SetInBattleTime(id);
        }
        else
        {
            Singleton<ChatDataBase>.Instance.RemoveInBattleTime(id);
        }
    }

    /// <summary>
    /// CheckInBattleTime runs once per frame.
    /// </summary>
    private void Update()
    {
        Singleton<ChatDataBase>.Instance.CheckInBattleTime();
    }
}
