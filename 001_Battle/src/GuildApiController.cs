/*
 * Runs the client side of guild chat over a Socket.IO connection: it registers event handlers,
 * sends requests and writes the results into the `ChatDataBase` singleton (`MyGuild`, message
 * timestamps, message dictionaries) before firing UI callbacks. Most server notifications follow
 * one round trip: an "updated" event makes a handler emit a "get_" request, and the matching
 * "received" event then stores the data. `CtrlSocket` must run before anything else, because every
 * emit goes through the socket it stores. The pending reply callbacks each hold one request at a
 * time and are cleared after one use, and the regular and system-log requests share the same
 * slots.
 */
using UnityEngine;
using System.Collections;
using BestHTTP.SocketIO;
using System.Collections.Generic;
using System;
using UniRx;

/// <summary>
/// Depends on `socket`, `deleteChatLog`, `onNewMessageReceive`, `SetMessage`, `SetOldMessage` and
/// `MakeTimelineUI` from `ChatControllerBase`, and overrides its `OnPushSet`.
/// </summary>
public class GuildApiController : ChatControllerBase
{
	/// <summary>
	/// Raised after the guild list arrives, after a join and after member or info data arrives, and
	/// null-checked at each call.
	/// </summary>
	public Action updateListUI;
	/// <summary>
	/// Raised after member data is stored and when another member leaves the guild.
	/// </summary>
	public Action menberUpdate;
	public Action updateRecommendUI;

	/// <summary>
	/// Holds one callback for the next regular or system message reply. A second request sent
	/// before the reply overwrites it, and the first reply of either kind consumes it.
	/// </summary>
	private Action<MessageReceiveData> getMessageAction;
	/// <summary>
	/// Holds one callback for the next old-message reply. It is shared by `GetOldMessage` and
	/// `GetOldSystemMessage` and cleared after it runs.
	/// </summary>
	private UnityEngine.Events.UnityAction getOldMessageAction;

	public delegate void MakeGuildList(GuildChat.GuildData data);
	/// <summary>
	/// Called with `MyGuild` once it exists after guild creation.
	/// </summary>
	public MakeGuildList openGuildChatUI;

	/// <summary>
	/// Set by `KickMember`, then run and cleared when `guild_member_kicked` arrives.
	/// </summary>
	private Action kickAction;

	/// <summary>
	/// "0" means unknown. The value is mirrored to the PlayerPrefs key "GuildListTimeStamp" so it
	/// survives restarts.
	/// </summary>
	private string guildListTs = "0";

    //過去ログ負荷軽減用：1回で受信するメッセージ件数
    public readonly int MaxOldMessageRecieveCount = 10;

	/// <summary>
	/// ソケット制御
	/// </summary>
	/// <param name="_socket"></param>
	public void CtrlSocket (Socket _socket)
	{
		// Stored before the handlers are registered. Many emitters below do not null-check this
		// field.
		socket = _socket;


        //グループ追加通知、グループ削除通知、グループサムネ変更通知を受け取ったら、リストを再度取得する
        socket.On("guild_list_updated", OnGuildListUpdate);

		//グループリスト取得
		socket.On("guild_list_received", OnGuildListReceive);

        //グループ作成
        socket.On("guild_created", OnCreateGuild);

        //グループに参加
        socket.On("guild_joined", OnJoinGuild);

        //グループから退出
        socket.On("guild_left",OnLeftGuild);

        // Only triggers a refetch; the member data itself arrives through `guild_member_received`.
        socket.On("guild_member_updated",OnGuildMenberUpdate);
        
        socket.On("guild_member_received",OnGuildMenberReceived);
        
        socket.On("guild_message_updated", OnMessageUpdate);

		socket.On("guild_message_received", OnMessageReceived);

		socket.On("guild_message_received_old", OnOldMessageReceived);

		socket.On("guild_system_log_received", OnSystemMessageReceived);

		socket.On("guild_system_log_received_old", OnOldSystemMessageReceived);

		socket.On("guild_system_message_updated", OnSystemMessageUpdated);

		// Works the same way as the member pair: the "updated" event refetches, and the "received"
		// event feeds the same `ReceiveGuildMenber` parser.
		socket.On("guild_info_updated", OnGuildInfoUpdate);
        socket.On("guild_info_received",OnGroupInfoReceived);
        socket.On("you_kicked_guild",OnImKicked);
        socket.On("guild_member_kicked",OnKickMember);
        socket.On("you_joined_guild", OnAllowGuild);
        
        socket.On("guild_message_type_changed", OnChangeMessageType);

        // Server acknowledgements of the push settings. Each one carries the stored state as "0"
        // or "1" in `args[1]`.
        socket.On("guild_push_status_set", OnPushSet);
        socket.On("guild_push_invite_status_set", OnInvitePushSet);
        socket.On("guild_push_system_log_status_set", OnSystemPushSet);

        // The "_new" events carry a single message dictionary in `args[2]`, while the "received"
        // events carry a list.
        socket.On("guild_message_received_new",onNewMessageReceived);
		socket.On("guild_system_log_received_new",onNewSystemMessageReceived);
        socket.On("guild_system_log_push", onPushReceived);
    }
    



	/// <summary>
	/// Expects `args[0]` as the list timestamp and `args[1]` as a dictionary with "update" and/or
	/// "remove" lists. Other keys are ignored.
	/// </summary>
	protected void CheckReceiveGuildData(params object[] args)
	{
		guildListTs = args[0].ToString();
		// Persists the timestamp so that the first `get_guild_list` after a restart can send it
		// instead of "0".
		PlayerPrefs.SetString("GuildListTimeStamp",guildListTs);
		
		var data = args[1] as Dictionary<string,object>; 
		
		foreach(var _data in data)
		{
			if(_data.Key == "update")
			{
				var list = _data.Value as List<object>;
				
				foreach(var dat in list)
				{
					var messageData = dat as Dictionary<string,object>;

					// `ChatDataBase` calls back with the guild id of each updated guild, and its
					// member list is requested.
					Singleton<ChatDataBase>.Instance.UpdateGuildData(messageData, (string guildid)=>{
                        GetMenber(guildid); ;
						});

					// A default `KeyValuePair` has a null `Key`, so only the first updated guild
					// seeds the message timestamp, for example ("123", "0"). Later entries leave
					// it unchanged.
					if (Singleton<ChatDataBase>.Instance.guildMessageTs.Key == null) {
						Singleton<ChatDataBase>.Instance.guildMessageTs = new KeyValuePair<string, string> (messageData["id"].ToString (), "0");
					}
				}
			}else if(_data.Key == "remove")
			{
				var list = _data.Value as List<object>;
				
				foreach(var dat in list)
				{
					// `MakeTimelineUI` is passed so that `ChatDataBase` can post timeline entries
					// for removed guilds.
					Singleton<ChatDataBase>.Instance.RemoveGuildData(dat as Dictionary<string,object>, MakeTimelineUI);
					
				}
			}
		}
	}

	/// <summary>
	/// グループリスト送信
	/// </summary>
	/// <param name="_socket"></param>
	/// <param name="packet"></param>
	/// <param name="args"></param>
	private void OnGuildListUpdate(Socket _socket, Packet packet, params object[] args)
	{
        // An in-memory "0" falls back to the saved value, which is also "0" if nothing was ever
        // saved. A fresh install therefore requests the full list.
        if(guildListTs == "0")
		{
			guildListTs = PlayerPrefs.GetString("GuildListTimeStamp","0");
		}


        // The reply arrives as `guild_list_received`.
        socket.Emit("get_guild_list", guildListTs);
	}

	
	private void OnGuildListReceive(Socket _socket, Packet packet, params object[] args)
	{
		// Stores the data first so the UI callback sees it.
		CheckReceiveGuildData(args);
		
		if(updateListUI != null)
		updateListUI();
	}

    /// <summary>
    /// Builds a minimal guild from `args[0]`. `Convert.ToInt64` throws if that value is not
    /// numeric. The name is set to the same id text, and all three push flags start as true.
    /// </summary>
    private GuildChat.GuildData MakeNewGuildData(params object[] args)
    {
        GuildChat.GuildData data = new GuildChat.GuildData()
        {
            id = Convert.ToInt64(args[0].ToString()),
            guildName = new StringReactiveProperty(args[0].ToString()),
            createTime = Singleton<GameDataManager>.Instance.GetCurrentDateTime(),
            isPushOn = new BoolReactiveProperty(true),
            isInvitePushOn = new BoolReactiveProperty(true),
            isSystemPushOn = new BoolReactiveProperty(true),
            
        };

        return data;
    }

    /// <summary>
	/// ギルド作成
	/// </summary>
	/// <param name="_socket"></param>
	/// <param name="packet"></param>
	/// <param name="args"></param>
	private void OnCreateGuild(Socket _socket, Packet packet, params object[] args)
	{
        // Requests members, whose reply sets `MyGuild`, and restarts the waiter by name. Stopping
        // it first keeps a repeated event from running two waiters, and `StopCoroutine(string)`
        // only matches coroutines started with the string overload.
        GetMenber(args[0].ToString());
        StopCoroutine("OpenChatUICoroutine");
        StartCoroutine("OpenChatUICoroutine", args[0].ToString());
    }


    private IEnumerator OpenChatUICoroutine(string gid)
    {
		// Waits until `ReceiveGuildMenber` has set `MyGuild`. With no member reply it keeps
		// waiting while the component lives.
		yield return new WaitWhile(() => Singleton<ChatDataBase>.Instance.MyGuild == null);

		if(openGuildChatUI != null) {
			openGuildChatUI(Singleton<ChatDataBase>.Instance.MyGuild);
		}
        


        MakeTimelineUI(LOGFEED_TYPE.NORMAL_LOG, "ユニオン\"" + Singleton<ChatDataBase>.Instance.MyGuild.guildName + "\"を作成しました", Singleton<ChatDataBase>.Instance.MyGuild);
    }

	/// <summary>
	/// ギルド作成
	/// </summary>
	/// <param name="guildName"></param>
	/// <param name="friendIds"></param>
	/// <param name="release"></param>
	/// <param name="approve"></param>
	/// <param name="tags"></param>
	/// <param name="introduction"></param>
	public void CreateNewGuild(string guildName, List<string> friendIds, bool release, bool approve, List<int> tags, string introduction)
	{
		// The server receives the flags as integers 1 or 0.
		int releaseFlag = release ? 1 : 0;

		int approveFlag = approve ? 1 : 0;

		// The reply arrives as `guild_created`.
		socket.Emit("create_guild", guildName, friendIds, releaseFlag, approveFlag, tags, introduction);
        
	}

    private void OnJoinGuild(Socket _socket, Packet packet, params object[] args)
    {
        GetMenber(args[0].ToString());
        // Sends the integer 0 as the timestamp, so the full message history is requested.
        // `GetMessage` sends the stored timestamp string instead.
        socket.Emit("get_guild_message",args[0].ToString(),0);

        var guildData = MakeNewGuildData(args);

        // Keeps an existing `MyGuild`. The placeholder is used only if the member reply has not
        // set it yet.
        if (Singleton<ChatDataBase>.Instance.MyGuild == null)
        {
            Singleton<ChatDataBase>.Instance.MyGuild = guildData;
        }

        if (updateListUI != null)
            updateListUI();
    }
    
    public void JoinGuild(string guildId)
    {
        // Only one guild is allowed, so the request is dropped while `MyGuild` is set.
        if (Singleton<ChatDataBase>.Instance.MyGuild != null)
            return;

        socket.Emit("join_guild_member",guildId.ToString());
    }


    public void ApproveGuild(string guildId,string userId)
    {
        socket.Emit("permit_guild_member", guildId, userId);
    }
    
    /// <summary>
    /// `args[0]` is the guild id and `args[1]` the id of the user who left. The local user's guild
    /// data is cleared; for anyone else, only that member is removed.
    /// </summary>
    private void OnLeftGuild(Socket _scoket, Packet packet, params object[] args)
    {
		var guildId = args[0].ToString();
        var uid = args[1].ToString();

		// Compares against `GameDataManager`'s user id. `_onNewSystemMessageReceived` uses
		// `UserDataController` for the same comparison.
		if(uid == Singleton<GameDataManager>.Instance.userData.Id.ToString())
		{
			Singleton<ChatDataBase>.Instance.RemoveMessage(CHAT_TYPE.GUILD,args[0].ToString());

			if(deleteChatLog != null)
				deleteChatLog(CHAT_TYPE.GUILD, guildId);

            Singleton<ChatDataBase>.Instance.MyGuild = null;
        }
        else
        {
            // Without a guild or a known member, no timeline entry is posted and nothing changes.
            if (Singleton<ChatDataBase>.Instance.MyGuild == null)
                return;

            var guildName = Singleton<ChatDataBase>.Instance.MyGuild.guildName.Value;

            var member = Singleton<ChatDataBase>.Instance.MyGuild.FindMember(x => x.id.ToString() == uid);
            if (member == null)
                return;

            var userName = member.userName;

            MakeTimelineUI(LOGFEED_TYPE.NORMAL_LOG, userName + "が" + guildName + "から脱退しました", member);
            
            // The `menberUpdate` callback below runs after removal, so listeners see the shortened
            // list.
            Singleton<ChatDataBase>.Instance.MyGuild.Members.Remove(member);

            if (menberUpdate != null)
				menberUpdate();
        }
    }

    /// <summary>
    /// グループから退出
    /// </summary>
    /// <param name="guildId"></param>
    public void LeaveGuild(string guildId)
    {
        // Clears local guild data before the server is told.
        Singleton<ChatDataBase>.Instance.RemoveGuildData(Singleton<ChatDataBase>.Instance.MyGuild, MakeTimelineUI);

        socket.Emit("escape_guild_member", guildId);
    }

    /// <summary>
    /// Expects `args[0]` as a guild dictionary with an "id" key and optional "icon_id" and
    /// "members". It creates `MyGuild` if missing, applies the data, appends members and then
    /// notifies both listeners.
    /// </summary>
    private void ReceiveGuildMenber(params object[] args)
    {
        var data = args[0] as Dictionary<string,object>;
		if( data == null )
			return;

		var guildId = data["id"].ToString();

		if (Singleton<ChatDataBase>.Instance.MyGuild == null)
        {
			Singleton<ChatDataBase>.Instance.MyGuild = new GuildChat.GuildData();
			Singleton<ChatDataBase>.Instance.MyGuild.Set(data);
        }
		
        if (data.ContainsKey("icon_id"))
        {
            // `Convert.ToInt32` accepts any numeric value the JSON parser produced, for example a
            // `long` 5 or a `double` 5.0, and both give 5.
            Singleton<ChatDataBase>.Instance.MyGuild.iconId.Value = Convert.ToInt32(data["icon_id"]);
        }

        // Runs even for a guild just created above, so a new guild gets `Set` twice.
        Singleton<ChatDataBase>.Instance.MyGuild.Set(data);

		if (data.ContainsKey("members"))
        {
            var list = data["members"] as List<object>;
            
            foreach (var dat in list)
            {
                // Members are added one dictionary at a time through `AddGuildMember`, with no
                // clearing beforehand.
                Singleton<ChatDataBase>.Instance.MyGuild.AddGuildMember(dat as Dictionary<string, object>);
            }
        }

		if(menberUpdate != null)
			menberUpdate();

		if(updateListUI != null)
			updateListUI();
    }


	//コールバック（update) この時点で EmitしてReceiveでチャットデータが更新される

	private void OnGuildMenberUpdate(Socket _scoket, Packet packet, params object[] args)
	{
		// The reply comes back through `OnGuildMenberReceived`.
		socket.Emit("get_guild_member", args[0].ToString());
	}
    
    private void OnGuildMenberReceived(Socket _scoket, Packet packet, params object[] args)
    {
        ReceiveGuildMenber(args);
    }

	public void GetMenber(string guildId)
    {
        // Shares the `get_guild_member` request and its reply handler with `OnGuildMenberUpdate`.
        socket.Emit("get_guild_member", guildId);
    }

    //ルーム名を変更
    public void ChangeRoomName(string nowRoomId, string newRoomName)
    {
        socket.Emit("change_guild_name", nowRoomId, newRoomName);
    }

    /// <summary>
    /// 設定の変更
    /// </summary>
    /// <param name="gid"></param>
    /// <param name="isRelease"></param>
    /// <param name="isApprove"></param>
    /// <param name="tags"></param>
    /// <param name="introduction"></param>
    public void ChangeSetting(string gid, bool isRelease, bool isApprove, List<int> tags, string introduction)
    {
        int release = isRelease ? 1 : 0;
        int possi = isApprove ? 1 : 0;

        // Booleans are sent as 1 or 0. `MyGuild` is not touched here; changes return through the
        // info events.
        socket.Emit("change_guild_config", gid, release, possi, tags, introduction);
    }




    /// <summary>
    /// Only the string "0" turns the flag off, so "1" or any other value turns it on. `MyGuild`
    /// must exist.
    /// </summary>
    public override void OnPushSet(Socket _socket, Packet packet, params object[] args)
	{
		//オリジナル受信
		Singleton<ChatDataBase>.Instance.MyGuild.isPushOn.Value = args[1].ToString() == "0" ? false : true;
	}

	public void OnInvitePushSet(Socket _socket, Packet packet, params object[] args)
	{
		Singleton<ChatDataBase>.Instance.MyGuild.isInvitePushOn.Value = args[1].ToString() == "0" ? false : true;
	}
	
	public void OnSystemPushSet(Socket _socket, Packet packet, params object[] args)
	{
		Singleton<ChatDataBase>.Instance.MyGuild.isSystemPushOn.Value = args[1].ToString() == "0" ? false : true;
	}

	/// <summary>
	/// Flips the local flag first and sends the new state, for example true → false → "0". The
	/// `guild_push_invite_status_set` acknowledgement then writes the flag from the server's value.
	/// </summary>
	public void SetInvitePush(string targetId)
	{
        string receive = string.Empty;

        bool isOn = false;
        
		receive = "set_guild_push_invite_status";

        Singleton<ChatDataBase>.Instance.MyGuild.isInvitePushOn.Value = !Singleton<ChatDataBase>.Instance.MyGuild.isInvitePushOn.Value;
        
        isOn = Singleton<ChatDataBase>.Instance.MyGuild.isInvitePushOn.Value;

		 string register = !isOn ? "0" : "1";

		socket.Emit(receive, targetId, register);
	}

	/// <summary>
	/// Works like `SetInvitePush` for the system-log push flag. The acknowledgement is
	/// `guild_push_system_log_status_set`.
	/// </summary>
	public void SetSystemPush(string targetId)
	{
        string receive = string.Empty;

        bool isOn = false;
        
		receive = "set_guild_push_system_log_status";

        Singleton<ChatDataBase>.Instance.MyGuild.isSystemPushOn.Value = !Singleton<ChatDataBase>.Instance.MyGuild.isSystemPushOn.Value;
        
        isOn = Singleton<ChatDataBase>.Instance.MyGuild.isSystemPushOn.Value;
        
		 string register = !isOn ? "0" : "1";

		socket.Emit(receive, targetId, register);
	}

	private void onPushReceived(Socket _socket, Packet packet, params object[] args)
	{
		var gid = args[0].ToString();
		// Answers a system-log push notice by asking the server to send that push for the guild id
		// in `args[0]`.
		socket.Emit("send_guild_system_log_push", gid);
	}

	/// <summary>
	/// メッセージの取得
	/// </summary>
	/// <param name="id"></param>
	/// <param name="_getMessageAction"></param>
	public void GetMessage(long id ,Action<MessageReceiveData> _getMessageAction)
	{
		// The callback is stored even if the socket is null. In that case no request is sent, and
		// the callback stays pending until some later message reply arrives.
		getMessageAction = _getMessageAction;
		// Falls back to "0" when no timestamp is stored, which requests everything.
		string guildMessageTs = Singleton<ChatDataBase>.Instance.guildMessageTs.Value != null ? Singleton<ChatDataBase>.Instance.guildMessageTs.Value : "0";
		if(socket != null)
		{
			socket.Emit("get_guild_message",id.ToString(),guildMessageTs);
		}
	}

	public void GetSystemMessage(long id ,Action<MessageReceiveData> _getMessageAction)
	{
		getMessageAction = _getMessageAction;
		string guildMessageTs = Singleton<ChatDataBase>.Instance.guildSystemMessageTs.Value != null ? Singleton<ChatDataBase>.Instance.guildSystemMessageTs.Value : "0";
		if(socket != null)
		{
			socket.Emit("get_guild_system_log",id.ToString(),guildMessageTs);
		}
	}



	private void OnMessageUpdate(Socket _socket, Packet packet, params object[] args)
	{
		string guildMessageTs = Singleton<ChatDataBase>.Instance.guildMessageTs.Value != null ? Singleton<ChatDataBase>.Instance.guildMessageTs.Value : "0";
		if(socket != null)
		{
			// Asks for messages newer than the stored timestamp for the guild in `args[0]`.
			socket.Emit("get_guild_message_new", args[0].ToString(), guildMessageTs);
		}
	}

	private void OnSystemMessageUpdated(Socket _socket, Packet packet, params object[] args)
	{
		string guildSystemMessageTs = Singleton<ChatDataBase>.Instance.guildSystemMessageTs.Value != null ? Singleton<ChatDataBase>.Instance.guildSystemMessageTs.Value : "0";

		if(socket != null)
		{
			socket.Emit("get_guild_system_log_new", args[0].ToString(), guildSystemMessageTs);
		}
	}



	/// <summary>
	/// メッセージ受信
	/// </summary>
	/// <param name="_socket"></param>
	/// <param name="packet"></param>
	/// <param name="args"></param>
	private void OnMessageReceived(Socket _socket, Packet packet, params object[] args)
	{		
		// `args[0]` is the guild id, `args[1]` the newest message number, `args[2]` the message
		// list and `args[3]` the end flag. A null `args[1]` becomes "0".
		string lastNumber = args[1] != null ? args[1].ToString() : "0";

		// The previous timestamp is captured before it is overwritten and is passed to
		// `SetMessage` along with the new data.
		string nowGuildMessageTs = Singleton<ChatDataBase>.Instance.guildMessageTs.Value != null ? Singleton<ChatDataBase>.Instance.guildMessageTs.Value : "0";

		Singleton<ChatDataBase>.Instance.guildMessageTs = new KeyValuePair<string, string>(args[0].ToString(),lastNumber);

		// Saves the new timestamp pair before the messages are processed.
		Singleton<ChatDataBase>.Instance.SaveGuildMessageTsData();

		SetMessage(CHAT_TYPE.GUILD,nowGuildMessageTs,args);

		//history取得機能ここから
		if(Singleton<ChatDataBase>.Instance.guildMessageTs.Value != lastNumber){
			Singleton<ChatDataBase>.Instance.UpdateGuildInviteMesaage(args[0].ToString(), lastNumber,args[2]);
		}
		//history取得ここまで

		bool isEndPoint = args[3].ToString() == "1";

		var messages = args[2] as List<object>;
		// Counts 0 when `args[2]` is not a list.
		int receiveCount = messages != null ? messages.Count : 0;

		var recieve = new MessageReceiveData(isEndPoint,receiveCount);

		if(getMessageAction != null)
		{
			getMessageAction(recieve);
			
			// Cleared so that a later unsolicited reply does not call it again.
			getMessageAction = null;
		}
	}

	private void onNewMessageReceived(Socket _socket, Packet packet, params object[] args)
	{
		var data = args[2] as Dictionary<string, object>;

		var messageData = ChatDataBase.SerializeMessage(CHAT_TYPE.GUILD,data,args[0].ToString());

		// Stores the message through `HeaderMessage` before listeners are notified.
		Singleton<ChatDataBase>.Instance.HeaderMessage(messageData,false);
		
		if (onNewMessageReceive != null)
			onNewMessageReceive(messageData);
	}

	private void OnSystemMessageReceived(Socket _socket, Packet packet, params object[] args)
	{		
		string lastNumber = args[1] != null ? args[1].ToString() : "0";
		
		// Same flow as `OnMessageReceived`, but it uses the system-log timestamp and
		// `CHAT_TYPE.GUILD_SYSTEM`.
		string nowGuildMessageTs = Singleton<ChatDataBase>.Instance.guildSystemMessageTs.Value != null ? Singleton<ChatDataBase>.Instance.guildSystemMessageTs.Value : "0";
		
		Singleton<ChatDataBase>.Instance.guildSystemMessageTs = new KeyValuePair<string, string>(args[0].ToString(),lastNumber);
		
		Singleton<ChatDataBase>.Instance.SaveGuildSystemMessageTsData();
		
		SetMessage(CHAT_TYPE.GUILD_SYSTEM,nowGuildMessageTs,args);
		
		//history取得機能ここから
		if(Singleton<ChatDataBase>.Instance.guildSystemMessageTs.Value != lastNumber){
			Singleton<ChatDataBase>.Instance.UpdateGuildInviteMesaage (args[0].ToString (), lastNumber,args[2]);
		}
		//history取得ここまで
		
		bool isEndPoint = args[3].ToString() == "1";

		var messages = args[2] as List<object>;
		int receiveCount = messages != null ? messages.Count : 0;

		var recieve = new MessageReceiveData(isEndPoint,receiveCount);

		if(getMessageAction != null)
		{
			getMessageAction(recieve);
			
			getMessageAction = null;
		}
	}

	private void onNewSystemMessageReceived(Socket _socket, Packet packet, params object[] args)
	{
		// ギルドログの更新が遅いことがあるので保険にウェイト（挨拶直後のストーリー進行問題）
		Observable.FromCoroutine(()=>WaitGuildDataReceive()).Timeout(System.TimeSpan.FromSeconds(5)).Subscribe(_=>{
			_onNewSystemMessageReceived(_socket, packet, args);
		}, error => {
		});
	}

	private void _onNewSystemMessageReceived(Socket _socket, Packet packet, params object[] args)
	{
		var data = args[2] as Dictionary<string, object>;

		var messageData = ChatDataBase.SerializeMessage(CHAT_TYPE.GUILD_SYSTEM,data,args[0].ToString());

		// A missing fifth argument counts as true. Otherwise only "1" is true.
		bool isInit = args.Length > 4 ? args[4].ToString() == "1" : true;

		Singleton<ChatDataBase>.Instance.HeaderMessage(messageData, false, isInit);

		// When `args[3]` is "1" and the sender is the local user, the log is also posted to the
		// timeline with the user's own data.
		if (args[3].ToString() == "1")
		{
			if (messageData.senderId == Singleton<UserDataController>.Instance.Id.ToString())
			{
				MakeTimelineUI(LOGFEED_TYPE.NORMAL_LOG, messageData.message, Singleton<ChatDataBase>.Instance.MyData);
			}
		}

		if (onNewMessageReceive != null)
			onNewMessageReceive(messageData);
	}
	
	public void GetOldMessage(long id,string num ,UnityEngine.Events.UnityAction _getMessageAction)
	{
		getOldMessageAction = _getMessageAction;
		if(socket != null)
		{
			// The reply is `guild_message_received_old`. `num` is passed through unchanged.
			socket.Emit("get_guild_message_old",id.ToString(),num);
		}
	}

	public void GetOldSystemMessage(long guildId,string num ,UnityEngine.Events.UnityAction _getMessageAction)
	{
		getOldMessageAction = _getMessageAction;
		if(socket != null)
		{
			// Unlike `GetOldMessage`, this sends the guild id as a `long` rather than as a string.
			socket.Emit("get_guild_system_log_old",guildId,num);
		}
	}

	private void OnOldSystemMessageReceived (Socket _socket, Packet packet, params object[] args) {
		// Stores the batch first so `setEndHistoryMessage` can check it, then runs the callback
		// last.
		SetOldMessage(CHAT_TYPE.GUILD_SYSTEM,args);

		setEndHistoryMessage(args[0].ToString(), CHAT_TYPE.GUILD_SYSTEM, args);

		//history取得機能ここから
		var lastNumber = Singleton<ChatDataBase>.Instance.guildSystemMessageTs.Value;
		
		// When the stored timestamp differs from `args[1]`, the batch in `args[2]` is passed to
		// `UpdateGuildInviteMesaage`.
		if(lastNumber != args[1].ToString () ){
			Singleton<ChatDataBase>.Instance.UpdateGuildInviteMesaage (args[0].ToString (), args[1].ToString (),args[2]);
		}
		//history取得ここまで
		
		if(getOldMessageAction != null)
		{
			getOldMessageAction();
			
			getOldMessageAction = null;
		}
	}

	private void OnOldMessageReceived(Socket _socket, Packet packet, params object[] args)
	{
		SetOldMessage(CHAT_TYPE.GUILD,args);

        setEndHistoryMessage(args[0].ToString(), CHAT_TYPE.GUILD, args);

		//history取得機能ここから
		var lastNumber = Singleton<ChatDataBase>.Instance.guildMessageTs.Value;

		if(lastNumber != args[1].ToString () ){
			Singleton<ChatDataBase>.Instance.UpdateGuildInviteMesaage (args[0].ToString (), args[1].ToString (),args[2]);
		}
		//history取得ここまで

		if(getOldMessageAction != null)
		{
			getOldMessageAction();
			
			getOldMessageAction = null;
		}
	}

    /// <summary>
    /// 受け取ったデータがリクエストした数に満たなければ、
    /// 過去ログを取りに行くのを最後にする
    /// </summary>
    /// <param name="args"></param>
    private void setEndHistoryMessage(string guildId, CHAT_TYPE type, params object[] args)
    {
        var recieveList = args[2] as List<object>;
        if (recieveList.Count >= MaxOldMessageRecieveCount)
            return;

        //最初の取得時点でEndHistoryがある場合は2回目以降のリクエストを行わない
        if (Singleton<ChatDataBase>.Instance.messageDic[type][guildId].ContainsKey(MessageData.EndHistoryNumber))
            return;

        //あくまで一番古いメッセージからX件名を要求した結果がXに満たない場合にHEADER表示させたい
        //Xに満ちていれば、次回以降過去ログを要求した時に空のリクエストが来るのでXまでを要求したということはわかる
        //X＝１以外だと取れてきたデータがちょうどX（１以外）には基本的にはならない

        //最古のdataをラストにsave コンストラクトを使
        MessageData data = Singleton<ChatDataBase>.Instance.GetEndHistory(guildId, type);
        // Saves the marker through `SaveOldMessage` before it is added to the in-memory
        // dictionary.
        Singleton<ChatDataBase>.Instance.SaveOldMessage(data);
        Singleton<ChatDataBase>.Instance.messageDic[type][guildId].Add(MessageData.EndHistoryNumber, data);
    }
	
	public void SendChatMessage(string guildId, string message)
	{
		socket.Emit("send_guild_message",guildId.ToString(), message);
	}

	private void OnGuildInfoUpdate(Socket _socket, Packet packet, params object[] args)
	{
		if(socket != null)
		{
			// The reply arrives as `guild_info_received` and is parsed like member data.
			socket.Emit("get_guild_info", args[0].ToString());
		}
	}

    private void OnGroupInfoReceived(Socket _socket, Packet packet, params object[] args)
    {
		ReceiveGuildMenber(args);
	}

    public void GetGuildInfo(string gid)
    {
		socket.Emit("get_guild_info", gid);
    }

    public void ChangeGuildInfo(string guildId)
	{
		if(socket != null)
		{
			socket.Emit("change_guild_info", guildId);
		}
	}
	private void OnImKicked(Socket _scoket, Packet packet, params object[] args)
	{
		// `args[0]` is sent back with `leave_guild_by_kick` after the local guild data is removed.
		var kickId = args[0].ToString ();

		Singleton<ChatDataBase>.Instance.RemoveGuildData (Singleton<ChatDataBase>.Instance.MyGuild, MakeTimelineUI);

		socket.Emit("leave_guild_by_kick", kickId);
	}

	private void OnKickMember (Socket _scoket, Packet packet, params object[] args)
	{
		// Runs only the callback from the latest `KickMember` call, then clears it.
		if (kickAction != null) {
			kickAction ();
		}
		kickAction = null;
	}

	public void KickMember (string gid, string kickId, Action _kickAction) {
		kickAction = _kickAction;

		socket.Emit("kick_guild_member", gid, kickId);
	}

	public void RemoveGuildData () {
		Singleton<ChatDataBase>.Instance.RemoveGuildData (Singleton<ChatDataBase>.Instance.MyGuild, MakeTimelineUI);
	}

	private void OnChangeMessageType (Socket _socket, Packet packet, params object[] args)
	{
		// Updates a single message. `args[1]` is passed as the number and no message list is
		// given.
		Singleton<ChatDataBase>.Instance.UpdateGuildInviteMesaage (args[0].ToString (), args[1].ToString (), null);
	}

	public void ChangeMessType (string gid, string messageId) {

		socket.Emit("change_guild_message_type", gid, messageId);

	}

	private void OnAllowGuild(Socket _socket, Packet packet, params object[] args)
	{
		// Only the value "1" in `args[1]` starts the approval notice. The join request in the last
		// line is sent in every case.
		if (args [1].ToString () == "1") {
			StopCoroutine("CheckGuild");

			StartCoroutine("CheckGuild", args[0].ToString());
		}

		socket.Emit("join_guild_by_permit", args[0].ToString ());
	}

	/// <summary>
	/// The three waits must run in this order, because each later check reads the object whose
	/// null-ness the earlier one guards.
	/// </summary>
	private IEnumerator CheckGuild(string id)
    {
		yield return new WaitWhile(() => Singleton<ChatDataBase>.Instance.MyGuild == null);

		yield return new WaitWhile(() => Singleton<ChatDataBase>.Instance.MyGuild.Members == null);

		yield return new WaitWhile(() => Singleton<ChatDataBase>.Instance.MyGuild.Members.Count <= 0);

		var guild = Singleton<ChatDataBase>.Instance.MyGuild;

		//オリジナル受け取り
		MakeTimelineUI(LOGFEED_TYPE.GROUP_APPLICATION, guild.guildName + "への入会申請が承認されました。", guild);
        // Raises the unread timeline count only after the approval entry has been posted.
        Singleton<ChatDataBase>.Instance.newTimelineCount++;
	}


	/// <summary>
	/// Finishes once `MyGuild` has a non-empty member list. `onNewSystemMessageReceived` uses it
	/// with a timeout.
	/// </summary>
	private IEnumerator WaitGuildDataReceive()
    {
		yield return new WaitWhile(() => Singleton<ChatDataBase>.Instance.MyGuild == null);

		yield return new WaitWhile(() => Singleton<ChatDataBase>.Instance.MyGuild.Members == null);

		yield return new WaitWhile(() => Singleton<ChatDataBase>.Instance.MyGuild.Members.Count <= 0);
	}

	public void SendReport(string guildId, string category, string messageId, string message)
	{
		// Arguments go out as 3, guild id, message id, category and message. This order differs
		// from the method's parameter order.
		socket.Emit("send_report", 3, guildId, messageId, category, message);
	}

	public void SendSystemLog(string guildId, GuildChat.LogType type, string val)
	{
		int t = (int)type;
		if (type == GuildChat.LogType.Facility) {
			// The flag is set even when the socket is null and nothing is sent.
			Singleton<ChatDataBase>.Instance.isSkipGuildChatSe = true;
		}

		if (socket != null)
		{
			// The log type is sent as its integer value in string form.
			socket.Emit("send_guild_system_log", guildId, t.ToString(), val);
		}
	}


}
