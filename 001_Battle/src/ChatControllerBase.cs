/*
 * Base for chat controllers that hold a Socket.IO socket, turn received message batches into
 * ChatDataBase updates and raise the public delegates so UI code can build log, invite and
 * timeline entries. Timeline and invite entries created locally take string ids from one shared
 * static counter. SetPush flips push-notification flags stored in ChatDataBase and then emits the
 * new state over the socket. MakeOkPopup shows a simple message popup after closing the loading
 * window.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.SocketIO;
using UniRx.Triggers;
using UniRx;

public class ChatControllerBase : MonoBehaviourCustom 
{
	/// <summary>
	/// SetPush emits through this socket, so it has to be assigned before SetPush is called.
	/// </summary>
	protected Socket socket;

	/// <summary> チャットログを参照  </summary>
	public MakeLogfeed makeTimeline;
	public MakeEventList makeInvite;
	public MakeChatLog makeChatLog;
	public UnityAction makeOldChatLog;
	/// <summary> 新規受信 </summary>
	public UnityAction<MessageData> onNewMessageReceive;
	public DeleteChatLog deleteChatLog;

	public delegate void MakeLogfeed(LogfeedData data);
	public delegate void MakeEventList(ChatEventData data);
	public delegate void MakeChatLog(MessageData data, bool isOld);
	public delegate void DeleteChatLog(CHAT_TYPE type, string id);

	/// <summary>
	/// Static, so it is shared by every instance and by both MakeTimelineUI and MakeInviteUI.
	/// </summary>
	static int timelineCount = 0;

	protected void SetMessage(CHAT_TYPE type, params object[] args)
	{
		// Expects args[0] to be the conversation key and args[2] a List<object> of message
		// dictionaries; args[1] is not read here.
		List<object> list = args[2] as List<object>;
		foreach (object data in list)
		{
			Singleton<ChatDataBase>.Instance.UpdateMessage(type, args[0].ToString(), data as Dictionary<string, object>, makeChatLog);
		}

		// If exactly maxLoadMessageCount messages arrived the method stops; otherwise an
		// end-of-history entry is saved and added under its num, e.g. with a maximum of 50, 50
		// messages return here while 12 add the marker.
		if (list.Count == Singleton<ChatDataBase>.Instance.maxLoadMessageCount)
		{
			return;
		}

		MessageData endHistory = Singleton<ChatDataBase>.Instance.GetEndHistory(args[0].ToString(), type);
		Singleton<ChatDataBase>.Instance.SaveMessageAppend(endHistory);
		Singleton<ChatDataBase>.Instance.messageDic[type][args[0].ToString()].Add(endHistory.num, endHistory);
	}
	
	// 未読以外
	protected void SetMessage(CHAT_TYPE type, string num, params object[] args)
	{
		List<object> list = args[2] as List<object>;
		foreach (object data in list)
		{
			Singleton<ChatDataBase>.Instance.UpdateMessage(type, args[0].ToString(), data as Dictionary<string, object>, makeChatLog);
		}
		
		if (list.Count >= Singleton<ChatDataBase>.Instance.maxLoadMessageCount || num != "0")
		{
			return;
		}
	}
	
	protected void SetOldMessage(CHAT_TYPE type, params object[] args)
	{
		List<object> list = args[2] as List<object>;
		foreach (object data in list)
		{
			// Old messages are stored without makeChatLog; the UI is told once through
			// makeOldChatLog after the whole batch.
			Singleton<ChatDataBase>.Instance.UpdateOldMessage(type, args[0].ToString(), data as Dictionary<string, object>);
		}

		if (makeOldChatLog != null)
		{
			makeOldChatLog();
		}
	}

	protected virtual void CheckReceiveData(params object[] args)
	{
		for (var i = 0; i < args.Length; i++)
		{
			List<object> dic = args[i] as List<object>;
			foreach (object val in dic)
			{
				Dictionary<string, object> dic2 = val as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> kvp in dic2)
				{
				}
			}
		}
	}

	protected void MakeTimelineUI(LOGFEED_TYPE _type, string title, ChatDataModelBase _data = null)
	{
		// The counter starts at 0, so the first entry gets id "10000" and the next "10001"; an
		// entry already stored under the same id is replaced below.
		var data = new LogfeedData { id = (timelineCount++ + 10000).ToString(), type = _type, message = title, createTime = Singleton<GameDataManager>.Instance.GetCurrentDateTime(), data = _data};

		if (!Singleton<ChatDataBase>.Instance.timeLineData.ContainsKey(data.id))
		{
			Singleton<ChatDataBase>.Instance.timeLineData.Add(data.id, data);
		}
		else
		{
			Singleton<ChatDataBase>.Instance.timeLineData[data.id] = data;
		}

		if (makeTimeline != null)
		{
			makeTimeline(data);
		}
	}

	protected void MakeInviteUI(LOGFEED_TYPE _type, string title, ChatDataModelBase _data = null)
	{
		// Ids come from the same static counter as timeline entries, so each invite gets its own.
		var data = new ChatEventData { id = (timelineCount++ + 10000).ToString(), type = _type, message = title, createTime = Singleton<GameDataManager>.Instance.GetCurrentDateTime(), actionUserData = _data as FriendData, battleInviteValue = _data as BattleInviteData };

		Singleton<ChatDataBase>.Instance.eventData.Add(data.id, data);

		if (makeInvite != null)
		{
			makeInvite(data);
		}
	}
	
	public virtual void OnPushSet(Socket _socket, Packet packet, params object[] args)
	{
	}
	
	/// <summary>
	/// isGroup is checked before isGuild, so passing both true toggles the group. For a user, both
	/// the friend entry and the guild member entry are flipped when present, and isOn ends up taken
	/// from the guild member; if neither is found, isOn stays false.
	/// </summary>
	public void SetPush(string targetId, bool isGroup, bool isGuild = false)
	{
		string eventName = string.Empty;
		bool isOn = false;

		if (!isGroup && !isGuild)
		{
			eventName = "set_user_push_status";

			if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(targetId))
			{
				Singleton<ChatDataBase>.Instance.FriendDic[targetId].isPushOn = !Singleton<ChatDataBase>.Instance.FriendDic[targetId].isPushOn;
				isOn = Singleton<ChatDataBase>.Instance.FriendDic[targetId].isPushOn;
			}

			if (Singleton<ChatDataBase>.Instance.MyGuild != null)
			{
				var member = Singleton<ChatDataBase>.Instance.MyGuild.FindMember((GuildChat.GuildMemberChatData x) => x.id.ToString() == targetId);
				if (member != null)
				{
					member.isPushOn = !member.isPushOn;
					isOn = member.isPushOn;
				}
			}
		}
		else if (isGroup)
		{
			eventName = "set_group_push_status";
			Singleton<ChatDataBase>.Instance.GroupDic[targetId].isPushOn = !Singleton<ChatDataBase>.Instance.GroupDic[targetId].isPushOn;
			isOn = Singleton<ChatDataBase>.Instance.GroupDic[targetId].isPushOn;
		}
		else if(isGuild)
		{
			eventName = "set_guild_push_status";
			Singleton<ChatDataBase>.Instance.MyGuild.isPushOn.Value = !Singleton<ChatDataBase>.Instance.MyGuild.isPushOn.Value;
			isOn = Singleton<ChatDataBase>.Instance.MyGuild.isPushOn.Value;
		}

		// The push state is sent as the string "1" for on and "0" for off.
		string autoPushStatus = !isOn ? "0" : "1";

		socket.Emit(eventName, targetId, autoPushStatus);
	}

	protected void MakeOkPopup(string title, string message)
	{
		// The loading window is closed first, then the popup is created under the main canvas and
		// given its title and message.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		GameObject prefab = UnityEngine.Object.Instantiate(Singleton<ChatUIObject>.Instance.OkPopup);
		prefab.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(prefab, Vector3.one);
		Common01Popup popup = prefab.AddComponent<Common01Popup>();
		popup.Init(title, message);
	}
}
