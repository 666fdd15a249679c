/*
 * Wires friend chat to a socket.io socket handed over by CtrlSocket and keeps the shared
 * ChatDataBase singleton in step with the server. Server pushes ending in "_updated" make it emit
 * a matching "get_" request carrying the last known timestamp. The "_received" replies apply
 * "update" and "remove" lists, store the new timestamp and then run the UI callbacks. State shared
 * across calls includes the list timestamps, the ids of removals this client asked for, the last
 * search string and the one-shot callbacks for message fetches. Every public sender does nothing
 * until CtrlSocket has set the socket.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UniRx;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;

public class FriendController : ChatControllerBase {
    public delegate void MakeFriendList (FriendData data);
    public MakeFriendList addFriendList;
    /// <summary>
    /// Holds the id of the friend last passed to SendChatMessage.
    /// </summary>
    public string nowFriend { get; private set; }
    public Action updateUI;
    public Action updateRecentryUI;
    public Action makeSerchUSerList;
    /// <summary>
    /// Invoked with a friend id when that friend is removed, both from a friend-list "remove" batch
    /// and from the "friend_removed" event.
    /// </summary>
    public Action<string> closeFriendChatCheck;

    /// <summary>
    /// One-shot callback stored by GetMessage and then run and cleared by OnReceivedMessage; a
    /// second GetMessage made before the reply arrives replaces the first callback.
    /// </summary>
    Action<MessageReceiveData> getMessageAction;
    UnityEngine.Events.UnityAction getOldMessageAction;

    /// <summary>
    /// An old-message batch with fewer items than this is taken as the end of history in
    /// setEndHistoryMessage.
    /// </summary>
    public readonly int MaxOldMessageRecieveCount = 10;

    /// <summary>
    /// Timestamps sent with the "get_" list requests, with "0" meaning none is known; friendListTs
    /// is also persisted in PlayerPrefs, while recentlyListTs lives only in memory.
    /// </summary>
    string friendListTs = "0";
    string recentlyListTs = "0";

    List<string> sendRemoveFriendId = new List<string>();
    /// <summary>
    /// Last search string sent, used to drop repeated identical searches until a result arrives.
    /// </summary>
    private string serchStr = string.Empty;

    #region ChatReceive
    /// <summary>
    /// args[0] is the new list timestamp and args[1] a dictionary whose "update" and "remove" keys
    /// hold lists of friend dictionaries with an "id" (plus "name" for removals); the timestamp is
    /// saved before any entry is applied.
    /// </summary>
    protected void CheckReceiveFriendListData(params object[] args)
    {
        friendListTs = args[0].ToString();
        PlayerPrefs.SetString("FriendListTimeStamp", friendListTs);

        var dic = args[1] as Dictionary<string, object>;

        foreach (var d in dic)
        {
            if (d.Key == "update")
            {
                var updateData = d.Value as List<object>;

                foreach (var u in updateData)
                {
                    var tmpData = u as Dictionary<string, object>;
                    ChatDataBase.Instance.UpdateFriendData(tmpData, false);

                    // Gives each updated friend a "0" message timestamp, so that later lookups in
                    // OnUpdateMessage and GetMessage find an entry.
                    if (!ChatDataBase.Instance.friendMessageTs.ContainsKey(tmpData["id"].ToString()))
                    {
                        ChatDataBase.Instance.friendMessageTs.Add(tmpData["id"].ToString(), "0");
                    }
                }
            }
            else if (d.Key == "remove")
            {
                var removeData = d.Value as List<object>;

                foreach (var r in removeData)
                {
                    var tmpData = r as Dictionary<string, object>;
                    // Closes any open chat with that friend before its data and messages are
                    // deleted below.
                    if(closeFriendChatCheck != null)
                    {
                        closeFriendChatCheck(tmpData["id"].ToString());
                    }

                    // Logs only friends already known locally; the wording depends on whether
                    // RemoveFriend asked for this id.
                    if (ChatDataBase.Instance.FriendDic.ContainsKey(tmpData["id"].ToString()))
                    {
                        if(sendRemoveFriendId.Contains(tmpData["id"].ToString()))
                        {
                            MakeTimelineUI(LOGFEED_TYPE.NORMAL_LOG, tmpData["name"].ToString() + "をフレンド解除しました", ChatDataBase.Instance.MyData);
                        }
                        else
                        {
                            MakeTimelineUI(LOGFEED_TYPE.NORMAL_LOG, tmpData["name"].ToString() + "にフレンド解除されました", ChatDataBase.Instance.MyData);
                        }
                    }
                    ChatDataBase.Instance.RemoveFriendData(tmpData);
                    ChatDataBase.Instance.RemoveMessage(CHAT_TYPE.FRIEND, tmpData["id"].ToString());

                    // Lets the UI drop the chat log for this friend after its stored messages are
                    // removed.
                    if (deleteChatLog != null)
                    {
                        deleteChatLog(CHAT_TYPE.FRIEND, tmpData["id"].ToString());
                    }

                }

                // Clears every pending id, including ids that were not in this batch.
                sendRemoveFriendId.Clear();
            }
        }
    }

    /// <summary>
    /// Same payload shape as the friend list, but it applies the entries to the recently list and
    /// does not persist the timestamp.
    /// </summary>
    protected void CheckReceiveRecentlyListData(params object[] args)
    {
        recentlyListTs = args[0].ToString();

        var dic = args[1] as Dictionary<string, object>;

        foreach (var d in dic)
        {
            if (d.Key == "update")
            {
                var updateData = d.Value as List<object>;

                foreach (var u in updateData)
                {
                    ChatDataBase.Instance.UpdateRecentlyData(u as Dictionary<string, object>);
                }
            }
            else if (d.Key == "remove")
            {
                var removeData = d.Value as List<object>;

                foreach (var r in removeData)
                {
                    ChatDataBase.Instance.RemoveRecentlyData(r as Dictionary<string, object>);
                }
            }
        }
    }
    #endregion

    #region ChatSocket
    /// <summary>
    /// Registers every friend-chat handler on the given socket and keeps it for later emits;
    /// GameChatManager calls this on each connect.
    /// </summary>
    public void CtrlSocket(Socket _socket)
    {
        socket = _socket;

        socket.On("friend_list_updated", OnFriendListUpdate);
        socket.On("friend_list_received", OnFriendListReceive);
        socket.On("recently_list_updated", OnRecentlyListUpdate);
        socket.On("recently_list_received", OnRecentlyListReceive);
        socket.On("friend_message_updated", OnUpdateMessage);
        socket.On("friend_message_received", OnReceivedMessage);
        socket.On("friend_message_received_old", OnOldMessageReceived);
        socket.On("friend_removed", OnFriendRemove);
        socket.On("search_result_recieved", OnSerch);
        socket.On("user_push_status_set", OnPushSet);
        socket.On("friend_message_received_new", onNewMessageReceived);
        socket.On("report_sended", OnReported);
    }

    private void OnFriendListUpdate(Socket _socket, Packet packet, params object[] args)
    {
        // On the first update after start, falls back to the stored timestamp; for example, with
        // friendListTs "0" and PlayerPrefs holding "123", this emits get_friend_list with "123".
        if (friendListTs == "0")
        {
            friendListTs = PlayerPrefs.GetString("FriendListTimeStamp", "0");
        }
        socket.Emit("get_friend_list", friendListTs);
    }

    public void OnFriendListReceive(Socket _socket, Packet packet, params object[] args)
    {
        CheckReceiveFriendListData(args);

        if (updateUI != null)
        {
            updateUI();
        }

        // Recounts online friends after the list and UI have been refreshed.
        ChatDataBase.Instance.CountOnlineFriend();
    }

    private void OnRecentlyListUpdate(Socket _socket, Packet packet, params object[] args)
    {
        if (socket != null)
            socket.Emit("get_recently_list", recentlyListTs);
    }

    public void GetRecentlyList()
    {
        if (socket != null)
            socket.Emit("get_recently_list", recentlyListTs);
    }

    public void OnRecentlyListReceive(Socket _socket, Packet packet, params object[] args)
    {
        CheckReceiveRecentlyListData(args);

        if (updateRecentryUI != null)
        {
            updateRecentryUI();
        }
    }

    /// <summary>
    /// args[0] is the friend id; this removes only that friend's messages and open chat or log, and
    /// leaves the friend data unchanged.
    /// </summary>
    public void OnFriendRemove(Socket _socket, Packet packet, params object[] args)
    {
        ChatDataBase.Instance.RemoveMessage(CHAT_TYPE.FRIEND, args[0].ToString());

        if (closeFriendChatCheck != null)
        {
            closeFriendChatCheck(args[0].ToString());
        }

        if (deleteChatLog != null)
        {
            deleteChatLog(CHAT_TYPE.FRIEND, args[0].ToString());
        }
    }

    public void RemoveFriend(string friendId)
    {
        if (socket != null)
        {
            // The id is recorded only when the request is actually emitted.
            sendRemoveFriendId.Add(friendId);
            socket.Emit("remove_friend", friendId);
        }
    }

    /// <summary>
    /// args[0] is a list of user dictionaries that replaces the previous results; serchStr is then
    /// reset, so the same string can be searched again.
    /// </summary>
    public void OnSerch(Socket _socket, Packet packet, params object[] args)
    {
        ChatDataBase.Instance.ClearSerchUser();
        var data = args[0] as List<object>;
        foreach (var d in data)
        {
            ChatDataBase.Instance.ReceiveSerchUserResult(d as Dictionary<string, object>);
        }
        if (makeSerchUSerList != null)
        {
            makeSerchUSerList();
        }

        serchStr = string.Empty;
    }

    public void SerchUser(string str)
    {
        if (serchStr == str)
        {
            return;
        }

        serchStr = str;
        if (socket != null)
        {
            socket.Emit("search_friend", str);
        }
    }

    /// <summary>
    /// args[0] is a user id and args[1] a flag, where "0" means off and any other value means on;
    /// this updates the matching friend entry and the matching guild member, if either exists.
    /// </summary>
    public override void OnPushSet(Socket _socket, Packet packet, params object[] args)
    {
        if (ChatDataBase.Instance.FriendDic.ContainsKey(args[0].ToString()))
        {
            ChatDataBase.Instance.FriendDic[args[0].ToString()].isPushOn = args[1].ToString() == "0" ? false : true;
        }

        if (ChatDataBase.Instance.MyGuild != null)
        {
            var data = ChatDataBase.Instance.MyGuild.FindMember(d => d.id.ToString() == args[0].ToString());
            if (data == null)
            {
                return;
            }
            data.isPushOn = args[1].ToString() == "0" ? false : true;
        }

    }

    /// <summary>
    /// args[0] is the friend id; this adds a "0" entry when none exists, without saving it, and
    /// requests messages newer than the stored timestamp.
    /// </summary>
    private void OnUpdateMessage(Socket _socket, Packet packet, params object[] args)
    {
        if(!ChatDataBase.Instance.friendMessageTs.ContainsKey(args[0].ToString()))
        {
            ChatDataBase.Instance.friendMessageTs.Add(args[0].ToString(), "0");
        }

        if (socket != null)
        {
            socket.Emit("get_friend_message_new", args[0].ToString(), ChatDataBase.Instance.friendMessageTs[args[0].ToString()]);
        }
    }

    /// <summary>
    /// Unlike OnUpdateMessage, this persists a newly added timestamp entry before sending the
    /// request.
    /// </summary>
    public void GetMessage(long id, Action<MessageReceiveData> _getMessageAction)
    {
        if (!ChatDataBase.Instance.friendMessageTs.ContainsKey(id.ToString()))
        {
            ChatDataBase.Instance.friendMessageTs.Add(id.ToString(), "0");
            ChatDataBase.Instance.SaveFriendMessageTsData();
        }

        getMessageAction = _getMessageAction;

        if (socket != null)
        {
            socket.Emit("get_friend_message", id.ToString(), ChatDataBase.Instance.friendMessageTs[id.ToString()]);
        }
    }

    /// <summary>
    /// args[0] is the friend id, args[1] the new timestamp, args[2] the message list and args[3]
    /// "1" for new messages. The timestamp is stored before SetMessage, which gets the previous
    /// value; for example, stored "100" and args[1] "150" leave "150" stored and pass "100" as
    /// last.
    /// </summary>
    private void OnReceivedMessage(Socket _socket, Packet packet, params object[] args)
    {
        if (!ChatDataBase.Instance.friendMessageTs.ContainsKey(args[0].ToString()))
        {
            ChatDataBase.Instance.friendMessageTs.Add(args[0].ToString(), "0");
        }

        string last = ChatDataBase.Instance.friendMessageTs[args[0].ToString()];
        ChatDataBase.Instance.friendMessageTs[args[0].ToString()] = args[1].ToString();
        ChatDataBase.Instance.SaveFriendMessageTsData();

        SetMessage(CHAT_TYPE.FRIEND, last, args);

        bool isNewMessageFlag = args[3].ToString() == "1" ? true : false;
        List<object> chatMessage = args[2] as List<object>;
        // A missing or non-list payload counts as zero messages.
        int messageSize = chatMessage != null ? chatMessage.Count : 0;
        var result = new MessageReceiveData(isNewMessageFlag,messageSize);

        if (getMessageAction != null)
        {
            getMessageAction(result);
            getMessageAction = null;
        }
    }

    private void onNewMessageReceived(Socket _socket, Packet packet, params object[] args)
    {
        // Here args[2] is a single message dictionary and args[0] the friend id, not a list as in
        // OnReceivedMessage.
        var result = args[2] as Dictionary<string,object>;

        var data = ChatDataBase.SerializeMessage(CHAT_TYPE.FRIEND, result, args[0].ToString());

        ChatDataBase.Instance.HeaderMessage(data, false, true);

        if(onNewMessageReceive != null)
        {
            onNewMessageReceive(data);
        }
    }

    public void SendChatMessage(string friendId, string message)
    {
        nowFriend = friendId;
        if (socket != null)
        {
            socket.Emit("send_friend_message", friendId, message);
        }
    }

    /// <summary>
    /// num is passed to the server as given; the callback is one-shot, like getMessageAction.
    /// </summary>
    public void GetOldMessage(long id, string num, UnityEngine.Events.UnityAction _getOldMessageAction)
    {
        getOldMessageAction = _getOldMessageAction;
        if (socket != null)
        {
            socket.Emit("get_friend_message_old", id.ToString(), num);
        }
    }

    private void OnOldMessageReceived(Socket _socket, Packet packet, params object[] args)
    {
        // Old messages are stored before the end marker is checked, and the callback runs last,
        // once.
        SetOldMessage(CHAT_TYPE.FRIEND, args);


        setEndHistoryMessage(args[0].ToString(), args);
        if (getOldMessageAction != null)
        {
            getOldMessageAction();
            getOldMessageAction = null;
        }
    }

    /// <summary>
    /// Adds the end-of-history entry when the batch is short and no marker exists yet; for example,
    /// 7 messages add it, while 10 return early. messageDic must already hold an entry for this
    /// friend, or the indexer throws KeyNotFoundException.
    /// </summary>
    private void setEndHistoryMessage(string friendId, params object[] args)
    {
        var history = args[2] as List<object>;
        if(history.Count >= MaxOldMessageRecieveCount)
        {
            return;
        }

        if (ChatDataBase.Instance.messageDic[CHAT_TYPE.FRIEND][friendId].ContainsKey(MessageData.EndHistoryNumber))
        {
            return;
        }

        var data = ChatDataBase.Instance.GetEndHistory(friendId, CHAT_TYPE.FRIEND);
        ChatDataBase.Instance.SaveOldMessage(data);

        ChatDataBase.Instance.messageDic[CHAT_TYPE.FRIEND][friendId].Add(MessageData.EndHistoryNumber, data);
    }

    private void OnReported(Socket _socket, Packet packet, params object[] args)
    {
        MakeOkPopup("確認", "通報しました");
        // Blocks back-button and UI input for 0.3 seconds after showing the popup, then a UniRx
        // timer turns both back on.
        BackButtonManager.Instance.SetEneble(false);
        GameSceneManager.Instance.SetEventSystemEneble(false);
        Observable.Timer(TimeSpan.FromSeconds(0.3)).Subscribe(_ => {
            BackButtonManager.Instance.SetEneble(true);
            GameSceneManager.Instance.SetEventSystemEneble(true);
        });
    }

    public void SendReport(string friendId, string category, string messageId, string message)
    {
        if (socket != null)
        {
            // Sends 1 first, then the arguments in the order friendId, messageId, category,
            // message, which differs from the parameter order.
            socket.Emit("send_report", 1, friendId, messageId, category, message);
        }
    }


    #endregion
}
