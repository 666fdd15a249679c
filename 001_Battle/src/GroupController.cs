/*
 * Keeps the ChatDataBase singleton's group list, member lists, messages and roles in step with a
 * socket.io server, and sends the player's group requests. CtrlSocket stores the socket and binds
 * each server event to a handler, so it must run before the request methods, most of which emit on
 * the socket without a null check. Many events are notices that make the handler emit a follow-up
 * request whose reply then updates the stored data, as "group_list_updated" leads to
 * "get_group_list" and then "group_list_received". Callbacks for master change, kick, recommend,
 * search and message fetches sit in fields, run once on the reply and are then cleared. A later
 * request overwrites the field, so an earlier callback that has not yet run is dropped.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using BestHTTP.SocketIO;

public class GroupController : ChatControllerBase
{
	/// <summary>
	/// Type of openGroupChatUI, which is given a group's GroupData once that group is present in
	/// GroupDic.
	/// </summary>
	public delegate void MakeGroupList (GroupData data);

	/// <summary>
	/// Raised after a group list reply has been stored and after a join adds a group.
	/// </summary>
	public System.Action updateListUI;

	/// <summary>
	/// Raised after a group's member data has been replaced or a member has been removed.
	/// </summary>
	public System.Action menberUpdate;

	public System.Action updateRecommendUI;

	public GroupController.MakeGroupList openGroupChatUI;

	/// <summary>
	/// Group list timestamp sent with "get_group_list". It is replaced by args[0] of each list
	/// reply and saved under the PlayerPrefs key "GroupListTimeStamp".
	/// </summary>
	private string groupListTs = "0";

	/// <summary>
	/// Group ids already sent to "join_group" in this session. An id is removed when the local
	/// player leaves that group, so a second join request is not sent while the id is listed.
	/// </summary>
	private List<string> JoinedGroupList = new List<string>();

	/// <summary>
	/// Set by GetMessage and run by the next "group_message_received" reply for any group, then set
	/// to null.
	/// </summary>
	private System.Action<MessageReceiveData> getMessageAction = null;

	private UnityEngine.Events.UnityAction getOldMessageAction = null;

	/// <summary>
	/// A batch of old messages smaller than this makes setEndHistoryMessage add the end-of-history
	/// entry for that group.
	/// </summary>
	public readonly int MaxOldMessageRecieveCount = 10;

	public bool isAppointing;

	private System.Action masterChangeAction;

	private System.Action kickAction;

	private System.Action<object[]> recommendAction;

	private System.Action<object[]> serchGroupAction;

	//ソケット設定
	public void CtrlSocket(Socket _socket)
	{
		// Event names here must match the ones the server emits; each name is bound to exactly one
		// handler below.
		socket = _socket;
		//Operation
		socket.On("group_list_updated", OnGroupListUpdate);
		socket.On("group_list_received", OnGroupListReceive);
		socket.On("group_created", OnCreateGroup);
		socket.On("group_joined", OnJoinGroup);
		socket.On("group_left", OnLeftGroup);
		socket.On("group_member_updated", OnGroupMenberUpdate);
		socket.On("group_member_received", OnGroupMenberReceived);
		socket.On("group_message_updated", OnMessageUpdate);
		socket.On("group_message_received", OnMessageReceived); 
		socket.On("group_message_received_old", OnOldMessageReceived);
		socket.On("group_info_updated", OnGroupInfoUpdate);
		socket.On("group_master_changed", OnChangeMaster);
		socket.On("you_kicked", OnImKicked);
		socket.On("group_member_kicked", OnKickMember);
		socket.On("recommend_group_recieved", OnRecommend);
		socket.On("search_group_recieved", OnSerchGroup);
		socket.On("allow_join_to_group", OnAllowGroup);
		socket.On("group_message_type_changed", OnChangeMessageType);
		socket.On("group_push_status_set", OnPushSet);
		socket.On("group_push_invite_status_set", OnInvitePushSet);
		socket.On("group_message_received_new", onNewMessageReceived);
	}

	//受け取ったデータを登録
	protected void CheckReceiveGroupData(params object[] args)
	{
		// args[0] is the new list timestamp and args[1] a dictionary whose "update" and "remove"
		// entries each hold a list of group dictionaries; any other key is skipped.
		groupListTs = args [0].ToString ();
		PlayerPrefs.SetString("GroupListTimeStamp", groupListTs);
		var LogData = args[1] as Dictionary<string, object>;
		foreach(var data in LogData)
		{
			if(data.Key == "update")
			{
				var dataList = data.Value as List<object>;
				foreach(var post in dataList)
				{
					var postDic = post as Dictionary<string, object>;
					// The callback is given a group id and asks for that group's members, so
					// member data follows each group update.
					Singleton<ChatDataBase>.Instance.UpdateGroupData(
						postDic,
						(string groupid) =>
						{
							GetMenber (groupid);
						});
					// Gives each updated group a message timestamp of "0" when it has none, so the
					// first "get_group_message" for it sends "0".
					if (!Singleton<ChatDataBase>.Instance.groupMessageTs.ContainsKey (postDic ["id"].ToString ())) {
						Singleton<ChatDataBase>.Instance.groupMessageTs.Add (postDic ["id"].ToString (), "0");
					}
				}
				continue;
			}
			if(data.Key == "remove")
			{
				var dataList = data.Value as List<object>;
				foreach(var post in dataList)
				{
					// MakeTimelineUI is passed as the callback, so a removal can add a timeline
					// entry.
					Singleton<ChatDataBase>.Instance.RemoveGroupData(post as Dictionary<string, object>, MakeTimelineUI);
				}
				continue;
			}
		}
	}

	//グループリスト更新イベント
	private void OnGroupListUpdate(Socket _socket, Packet packet, params object[] args)
	{
		// Only an in-memory value of "0" falls back to the saved timestamp, e.g. on the first
		// update after launch; a timestamp already received in this session is kept.
		if (groupListTs == "0") {
			groupListTs = PlayerPrefs.GetString("GroupListTimeStamp", "0");
		}
		socket.Emit ("get_group_list", groupListTs);
	}

	//グループリスト取得イベント
	private void OnGroupListReceive(Socket _socket, Packet packet, params object[] args)
	{
		CheckReceiveGroupData (args);

		if (updateListUI != null) {
			updateListUI ();
		}
	}

	//グループ部屋のデータを作る
	private GroupData MakeNewGroupData(params object[] args)
	{
		return new GroupData
		{
			id = Convert.ToInt64(args[0].ToString()),
			groupName = args[0].ToString(),
            createTime = Singleton<GameDataManager>.Instance.GetCurrentDateTime(), isLogin = true
		};
	}

	//グループ作成イベント
	private void OnCreateGroup(Socket _socket, Packet packet, params object[] args)
	{
		// args[0] is the new group's id. The coroutine is restarted by name, so a wait still
		// running for an earlier group is stopped.
		GetMenber (args [0].ToString ());
		StopCoroutine ("OpenChatUICoroutine");
		StartCoroutine ("OpenChatUICoroutine",args[0].ToString());
	}

	private IEnumerator OpenChatUICoroutine(string gid)
	{
		// Polls once per frame until some other reply has added the group to GroupDic.
		while (!Singleton<ChatDataBase>.Instance.GroupDic.ContainsKey (gid)) {
			yield return 0;
		}

		if (openGroupChatUI != null) {
			openGroupChatUI (Singleton<ChatDataBase>.Instance.GroupDic[gid]);
		}
		MakeTimelineUI (LOGFEED_TYPE.NORMAL_LOG, "グループ\"" + Singleton<ChatDataBase>.Instance.GroupDic[gid].groupName + "\"を作成しました", Singleton<ChatDataBase>.Instance.GroupDic[gid]);
	}

	public void CreateNewGroup(string groupName,List<string> friendIds, bool release, bool approve, List<int> tags, string introduction)
	{
		// The server takes 1 or 0 for the two flags; true becomes 1 and false becomes 0.
		int releaseNum = release == true ? 1 : 0;
		int approveNum = approve == true ? 1 : 0;
		socket.Emit ("create_group", groupName, friendIds, releaseNum, approveNum, tags, introduction);
	}

	//グループ参加イベント
	private void OnJoinGroup(Socket _socket, Packet packet, params object[] args)
	{	
		GetMenber (args [0].ToString ());
		// Member list and messages for the joined group are requested with a message timestamp of
		// 0.
		socket.Emit("get_group_message", args[0].ToString(), 0);
		// The built entry is only added when GroupDic has no entry for the id, so an existing
		// entry is kept as it is.
		GroupData newGroup = MakeNewGroupData (args);
		if (!Singleton<ChatDataBase>.Instance.GroupDic.ContainsKey (args [0].ToString ())) {
			Singleton<ChatDataBase>.Instance.GroupDic.Add (args [0].ToString (), newGroup);
		}

		if (updateListUI != null) {
			updateListUI ();
		}
	}

	public void JoinGroup(string groupId)
	{	
		if (JoinedGroupList.Contains(groupId))
			return;
		
		JoinedGroupList.Add(groupId);
		socket.Emit ("join_group", groupId.ToString());
	}

	//グループ脱退イベント
	private void OnLeftGroup(Socket _scoket, Packet packet, params object[] args)
	{
		// args[0] is the group id and args[1] the id of the player who left. When it is the local
		// player, their messages, member entry and join record are cleared and deleteChatLog is
		// raised.
		string groupId = args [0].ToString ();
		string playerId = args [1].ToString ();
		if(playerId == Singleton<GameDataManager>.Instance.userData.Id.ToString()) {
			Singleton<ChatDataBase>.Instance.RemoveMessage (CHAT_TYPE.GROUP, args [0].ToString ());
			Singleton<ChatDataBase>.Instance.RemoveGroupMenberData (groupId, playerId);
			JoinedGroupList.Remove (groupId);
			if (deleteChatLog != null) {
				deleteChatLog (CHAT_TYPE.GROUP, groupId);
			}
		} else {
			// For another player, nothing happens unless both the group info and that member are
			// known, since their user name is needed for the timeline text.
			if (Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey (groupId)) {
				string groupName = Singleton<ChatDataBase>.Instance.GroupInfoDic [groupId].groupName;
				if (Singleton<ChatDataBase>.Instance.GroupInfoDic [groupId].member.ContainsKey (playerId)) {
					string id = Singleton<ChatDataBase>.Instance.GroupInfoDic [groupId].member [playerId].userName;
					MakeTimelineUI (LOGFEED_TYPE.NORMAL_LOG, id + "が" + groupName + "から脱退しました", Singleton<ChatDataBase>.Instance.GroupInfoDic [groupId].member [playerId]);
					Singleton<ChatDataBase>.Instance.RemoveGroupMenberData (groupId, playerId);
					Singleton<ChatDataBase>.Instance.CountOnlineMenber (groupId);
					if (menberUpdate != null) {
						menberUpdate ();
					}
				}
			}
		}
	}

	public void LeaveGroup(string groupId)
	{
		socket.Emit ("leave_group", groupId);
	}


	//グループメンバー受け取り
	private void ReceiveGroupMenber(params object[] args)
	{
		// args[0] must be a dictionary with "id", "name" and a "members" list; each member
		// dictionary is stored, then the group's online count is recomputed.
		var dic = args [0] as Dictionary<string, object>;
		var room_id = dic ["id"].ToString();
		var room_name = dic ["name"].ToString ();
		var data = dic ["members"] as List<object>;

		foreach(var post in data)
		{
			Singleton<ChatDataBase>.Instance.UpdateGroupMenberData(room_id , room_name ,post as Dictionary < string, object > );
		}

		Singleton<ChatDataBase>.Instance.CountOnlineMenber (room_id);
		if (menberUpdate != null) {
			menberUpdate ();
		}
	}

	//グループメンバー更新イベント
	private void OnGroupMenberUpdate(Socket _scoket, Packet packet, params object[] args)
	{
		// Only the group id is used; the member list arrives in "group_member_received".
		socket.Emit ("get_group_member", args [0].ToString());
	}

	//グループメンバー受け取りイベント
	private void OnGroupMenberReceived(Socket _scoket, Packet packet, params object[] args)
	{
		ReceiveGroupMenber (args);
	}

	public void GetMenber(string groupId)
	{
		socket.Emit ("get_group_member", groupId);
	}

	public void ChangeRoomName(string nowRoomId, string newRoomName)
	{
		socket.Emit ("change_group_name", nowRoomId, newRoomName);
	}

	public void ChangeSetting(string gid, bool isRelease, bool isApprove, List<int> tags, string introduction)
	{
		int releaseNum = isRelease == true ? 1 : 0;
		int approveNum = isApprove == true ? 1 : 0;
		socket.Emit ("change_group_config", gid, releaseNum, approveNum, tags, introduction);
	}

	public override void OnPushSet (Socket _socket, Packet packet, params object[] args)
	{
		// args[1] of "0" turns push off and any other value turns it on. The group must already be
		// in GroupDic.
		Singleton<ChatDataBase>.Instance.GroupDic [args [0].ToString ()].isPushOn = args[1].ToString() == "0" ? false : true;
	}

	public void OnInvitePushSet (Socket _socket, Packet packet, params object[] args)
	{
		Singleton<ChatDataBase>.Instance.GroupDic [args [0].ToString ()].isInvitePushOn = args[1].ToString() == "0" ? false : true;
	}

	public void SetInvitePush(string targetId)
	{
		string eventName = string.Empty;
		bool flg = false;

		eventName = "set_group_push_invite_status";

		// The local flag is flipped before sending, and the new state is what is sent; e.g. a flag
		// that was on becomes off and "0" is sent.
		Singleton<ChatDataBase>.Instance.GroupDic [targetId].isInvitePushOn = !Singleton<ChatDataBase>.Instance.GroupDic [targetId].isInvitePushOn;
		flg = Singleton<ChatDataBase>.Instance.GroupDic [targetId].isInvitePushOn;

		string sendFlag = flg == false ? "0" : "1";
		socket.Emit (eventName, targetId, sendFlag);
	}

	//get chat
	public void GetMessage(long id, System.Action<MessageReceiveData> _getMessageAction)
	{
		// A group seen for the first time gets timestamp "0", which is saved at once, so the
		// request sends "0".
		if (!Singleton<ChatDataBase>.Instance.groupMessageTs.ContainsKey (id.ToString ())) {
			Singleton<ChatDataBase>.Instance.groupMessageTs.Add (id.ToString(), "0");
			Singleton<ChatDataBase>.Instance.SaveGroupMessageTsData ();
		}

		getMessageAction = _getMessageAction; 
		if (socket != null) {
			socket.Emit ("get_group_message", id.ToString(), Singleton<ChatDataBase>.Instance.groupMessageTs[id.ToString()]);
		}
	}

	//new chat
	private void OnMessageUpdate(Socket _socket, Packet packet, params object[] args)
	{
		if (!Singleton<ChatDataBase>.Instance.groupMessageTs.ContainsKey (args[0].ToString())) {
			Singleton<ChatDataBase>.Instance.groupMessageTs.Add (args[0].ToString(), "0");
		}
		// The stored message timestamp for the group is sent; a group with none is given "0"
		// first.
		socket.Emit ("get_group_message_new", args [0].ToString(), Singleton<ChatDataBase>.Instance.groupMessageTs[args[0].ToString()]);
	}

	//get chat
	private void OnMessageReceived(Socket _socket, Packet packet, params object[] args)
	{
		if (!Singleton<ChatDataBase>.Instance.groupMessageTs.ContainsKey (args [0].ToString ())) {
			Singleton<ChatDataBase>.Instance.groupMessageTs.Add (args[0].ToString(), "0");
		}
		// args[0] is the group id, args[1] the new timestamp, args[2] the message list and args[3]
		// the limit flag. The old timestamp is read before being overwritten and saved, because
		// SetMessage is given it.
		var beforeMessageTs = Singleton<ChatDataBase>.Instance.groupMessageTs [args [0].ToString ()];
		Singleton<ChatDataBase>.Instance.groupMessageTs [args [0].ToString ()] = args [1].ToString ();
		Singleton<ChatDataBase>.Instance.SaveGroupMessageTsData ();
		SetMessage (CHAT_TYPE.GROUP, beforeMessageTs, args);
		if (Singleton<ChatDataBase>.Instance.groupMessageTs.ContainsKey (args [0].ToString ())) {
			var messageTs = Singleton<ChatDataBase>.Instance.groupMessageTs [args [0].ToString()];
			if (messageTs != args[1].ToString ()) {
				Singleton<ChatDataBase>.Instance.UpdateGroupInviteMesaage (args[0].ToString(), args [1].ToString (), args [2]);
			}
		}

		// Only "1" sets the limit; a non-list args[2] counts as 0 messages.
		bool isLimit = args[3].ToString() == "1";
		var messages = args[2] as List<object>;
		var count = messages != null ? messages.Count : 0;
		MessageReceiveData data = new MessageReceiveData (isLimit, count);

		if (getMessageAction != null) {
			getMessageAction (data);
			getMessageAction = null;
		}
	}

	private void onNewMessageReceived(Socket _socket, Packet packet, params object[] args)
	{
		// args[2] holds one message dictionary, serialized under the group id in args[0].
		var chatDic = args [2] as Dictionary<string, object>;
		var message = ChatDataBase.SerializeMessage (CHAT_TYPE.GROUP, chatDic,args[0].ToString());
		Singleton<ChatDataBase>.Instance.HeaderMessage (message, false,true);
		if (onNewMessageReceive != null) {
			onNewMessageReceive (message);
		}
	}

	public void GetOldMessage(long id, string num, UnityEngine.Events.UnityAction _getMessageAction)
	{
		getOldMessageAction = _getMessageAction; 
		if (socket != null) {
			// num is sent unchanged as the second argument of the request.
			socket.Emit ("get_group_message_old", id.ToString(), num);
		}
	}

	private void OnOldMessageReceived (Socket _socket, Packet packet, params object[] args)
	{
		SetOldMessage (CHAT_TYPE.GROUP, args);
		// Runs after SetOldMessage, so the check of the batch size sees messages already stored.
		setEndHistoryMessage (args [0].ToString (), args);
		if (Singleton<ChatDataBase>.Instance.groupMessageTs.ContainsKey (args [0].ToString ())) {
			var messageTs = Singleton<ChatDataBase>.Instance.groupMessageTs [args [0].ToString()];
			if (messageTs != args[1].ToString ()) {
				Singleton<ChatDataBase>.Instance.UpdateGroupInviteMesaage (args[0].ToString(), args [1].ToString (), args [2]);
			}
		}
		if (getOldMessageAction != null) {
			getOldMessageAction ();
			getOldMessageAction = null;
		}
	}

	private void setEndHistoryMessage(string groupId , params object[] args)
	{
		var messages = args[2] as List<object>;
		// E.g. a reply of 4 messages with no end entry yet adds one under EndHistoryNumber; 10 or
		// more, or an existing entry, returns at once, so each group gets the entry at most once.
		if (messages.Count >= MaxOldMessageRecieveCount
			|| Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupId].ContainsKey(MessageData.EndHistoryNumber))
		{
			return;
		}
		var endHistory = Singleton<ChatDataBase>.Instance.GetEndHistory(groupId , CHAT_TYPE.GROUP);
		Singleton<ChatDataBase>.Instance.SaveOldMessage(endHistory);
		Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupId].Add(MessageData.EndHistoryNumber , endHistory);
	}

	public void SendChatMessage(string groupId, string message)
	{
		socket.Emit ("send_group_message", groupId.ToString(), message);
	}

	private void OnGroupInfoUpdate(Socket _socket, Packet packet, params object[] args)
	{
		socket.Emit ("get_group_info", args [0].ToString ());
	}

	private void OnGroupInfoReceived(Socket _socket, Packet packet, params object[] args)
	{
		ReceiveGroupMenber (args);
	}

	public void GetGroupInfo(string gid){
		socket.Emit ("get_group_info",gid);
	}

	private void OnChangeMaster(Socket _scoket, Packet packet, params object[] args)
	{
		// Ignored until the group's info is known, since member roles are kept there.
		if (!Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(args [0].ToString ())) {
			return;
		}

		// The local role in GroupDic is changed only when the group is in GroupDic.
		if (Singleton<ChatDataBase>.Instance.GroupDic.ContainsKey (args [0].ToString ())) {
			// The player becomes MANAGER only when the new master id in args[1] is the player's
			// own id. In every other case the player is set to MEMBER.
			var role = (GROUP_ROLE)(Singleton<ChatDataBase>.Instance.MyData.id.ToString () == args [1].ToString () ? (int)GROUP_ROLE.MANAGER : (int)GROUP_ROLE.MEMBER);
			Singleton<ChatDataBase>.Instance.GroupDic [args [0].ToString ()].role = role;
		}

		var memberDic = Singleton<ChatDataBase>.Instance.GroupInfoDic [args [0].ToString ()].member;
		// Every other member is set to MEMBER, so each group ends up with a single manager.
		foreach (var member in memberDic.Values) {
			if (member.id.ToString () == args [1].ToString ()) {
				// The pending callback is run and cleared only when a member whose id matches
				// args[1] is found; otherwise it stays for a later change.
				member.role = GROUP_ROLE.MANAGER;
				if (masterChangeAction != null) {
					masterChangeAction ();
				}
				masterChangeAction = null;
			} else {
				member.role = GROUP_ROLE.MEMBER;
			}
		}
	}

	public void ChangeMaster(string gid, string newMasterId, System.Action changeAction)
	{
		this.masterChangeAction = changeAction;
		socket.Emit ("change_group_master", gid, newMasterId);
	}

	private void OnImKicked(Socket _scoket, Packet packet, params object[] args)
	{
		string groupId = args [0].ToString ();
		string messageId = args [1].ToString ();
		// args[0] is the group id and args[1] a message id; both are sent back in
		// "leave_group_by_kick".
		socket.Emit ("leave_group_by_kick",groupId,messageId);
	}

	private void OnKickMember(Socket _scoket, Packet packet, params object[] args)
	{
		// The reply's arguments are not read; only the pending callback is run and then cleared.
		if (this.kickAction != null) {
			this.kickAction ();
		}
		this.kickAction = null;
	}

	public void KickMember(string gid, string kickId, System.Action _kickAction)
	{
		this.kickAction = _kickAction;
		socket.Emit ("kick_group_member", gid, kickId);
	}

	private void OnRecommend(Socket _scoket, Packet packet, params object[] args)
	{
		// The raw reply arguments go to the callback unparsed.
		if (this.recommendAction != null) {
			this.recommendAction (args);			
		}
		this.recommendAction = null;
	}

	public void GetRecommend(System.Action<object[]> _recommendAction)
	{
		this.recommendAction = _recommendAction;
		socket.Emit ("get_recommend_group");
	}

	private void OnSerchGroup(Socket _scoket, Packet packet, params object[] args)
	{
		// Name, tag and detail searches share this one callback field, so a reply goes to the most
		// recent search's callback.
		if (this.serchGroupAction != null) {
			this.serchGroupAction (args);			
		}
		this.serchGroupAction = null;
	}

	public void GetNameSerchGroup(string groupName, System.Action<object[]> _serchGroupUIAction)
	{
		this.serchGroupAction = _serchGroupUIAction;
		socket.Emit ("search_group_by_name", groupName);
	}

	public void GetTagSerchGroup(List<int> list, System.Action<object[]> _serchGroupUIAction)
	{
		this.serchGroupAction = _serchGroupUIAction;
		socket.Emit ("search_group_by_tag", list);
	}

	public void GetDetailSerchGroup(int approve, int power, int userNum ,System.Action<object[]> _serchGroupUIAction)
	{
		this.serchGroupAction = _serchGroupUIAction;
		// The three numbers are sent as strings.
		socket.Emit ("search_group_by_detail", approve.ToString(), power.ToString(), userNum.ToString());
	}

	private void OnChangeMessageType(Socket _socket, Packet packet, params object[] args)
	{
		// Only the group id and message id are passed; the message data argument is null.
		Singleton<ChatDataBase>.Instance.UpdateGroupInviteMesaage (args [0].ToString (), args [1].ToString (),null);
	}

	public void ChangeMessType(string gid, string messageId)
	{
		socket.Emit ("change_group_message_type", gid, messageId);
	}

	private void OnAllowGroup(Socket _socket, Packet packet, params object[] args)
	{
		// Restarting by name stops a wait still running for an earlier approval, so only the
		// latest approval gets its timeline entry.
		StopCoroutine ("CheckGroup");
		StartCoroutine ("CheckGroup",args[0].ToString());
	}

	private IEnumerator CheckGroup(string id)
	{
		// Waits each frame, in turn, for the group in GroupDic, its info in GroupInfoDic and at
		// least one member, so the entry is made only once all three exist.
		while (!Singleton<ChatDataBase>.Instance.GroupDic.ContainsKey (id.ToString())) {
			yield return 0;
		}
		while (!Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey (id.ToString ())) {
			yield return 0;
		}
		while (Singleton<ChatDataBase>.Instance.GroupInfoDic[id.ToString()].member.Count == 0) {
			yield return 0;
		}
		var group = Singleton<ChatDataBase>.Instance.GroupDic [id.ToString()];
		MakeTimelineUI (LOGFEED_TYPE.GROUP_APPLICATION, group.groupName+"への入会申請が承認されました。",group);
		Singleton<ChatDataBase>.Instance.newTimelineCount++;
	}

	public void SendReport(string groupId,string category,string messageId,string message)
	{
		// The server gets the fixed value 2, then group id, message id, category and text;
		// category and message id are swapped from the parameter order.
		socket.Emit ("send_report",2,groupId,messageId,category, message);
	}

}
