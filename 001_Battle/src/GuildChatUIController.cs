using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GuildChatUIController : MonoBehaviour
{
	[SerializeField]
	Text guildNameText;
	[SerializeField]
	InputField_Fix inputField;
	[SerializeField]
	Button sendButton;
	[SerializeField]
	GameObject content;
	[SerializeField]
	GameObject datePre;
	[SerializeField]
	GameObject myMessagePre;
	[SerializeField]
	GameObject memberMessagePre;
	/// <summary>
	/// Number of newest messages built when Init runs.
	/// </summary>
	[SerializeField]
	int maxMessageObjCount = 50;

	List<IDisposable> buttonDisposableList = new List<IDisposable>();
	Dictionary<string, GameObject> messageObjDic = new Dictionary<string, GameObject>();
	List<GameObject> dateObjList = new List<GameObject>();
	DateTime lastDay = new DateTime();
	/// <summary>
	/// Empty while history loads; ResetUnreadMessageId sets "-1" once it is complete.
	/// </summary>
	string UnreadMessageId = string.Empty;

	public GuildChat.GuildData guildData { get; private set; }

	public bool isChatOpenOk = true;

	public void ResetUnreadMessageId()
	{
		UnreadMessageId = "-1";
	}

	/// <summary>
	/// Clears old rows, builds the newest maxMessageObjCount messages and rebinds the buttons
	/// before endAction runs.
	/// </summary>
	public void Init(GuildChat.GuildData guild, Action endAction)
	{
		UnreadMessageId = string.Empty;
		guildData = guild;
		guildNameText.text = guild.guildName.Value;
		DeleteMessageObj();
		MakeMessageList(maxMessageObjCount);
		CtrlButton();
		endAction();
	}

	/// <summary>
	/// Fetches pages recursively until isMessageEnd, then switches to new-message events.
	/// </summary>
	public void LoopMakeMessage()
	{
		Singleton<GameChatManager>.Instance.ctrlGuild.GetMessage(guildData.id, (MessageReceiveData res) =>
		{
			MakeMessageList(res.newMessageCount);
			if (!res.isMessageEnd)
			{
				LoopMakeMessage();
			}
			else
			{
				SetMakeMessageEvent();
				ResetUnreadMessageId();
			}
		});
	}

	public void SetMakeMessageEvent()
	{
		// Every new message triggers a fetch; MakeMessage skips message numbers already shown.
		Singleton<GameChatManager>.Instance.ctrlGuild.onNewMessageReceive = (MessageData message) => LoopMakeMessage();
	}

	public void Close()
	{
		Singleton<GameChatManager>.Instance.ctrlGuild.makeChatLog = null;
		Singleton<GameChatManager>.Instance.ctrlGuild.onNewMessageReceive = null;
		buttonDisposableList.ForEach(x => x.Dispose());
		buttonDisposableList.Clear();
	}

	/// <summary>
	/// Resetting lastDay makes the next build start with a date header.
	/// </summary>
	void DeleteMessageObj()
	{
		foreach (GameObject obj in messageObjDic.Values.Concat(dateObjList))
		{
			if (obj != null) Destroy(obj);
		}
		messageObjDic.Clear();
		dateObjList.Clear();
		lastDay = new DateTime();
	}

	void MakeMessageList(int count)
	{
		var messageDic = Singleton<ChatDataBase>.Instance.messageDic;
		if (!messageDic.ContainsKey(CHAT_TYPE.GUILD) || !messageDic[CHAT_TYPE.GUILD].ContainsKey(guildData.id.ToString())) return;
		// Sorted by updatedTime and Skip keeps the newest count: 120 messages with count 50 skip
		// 70. A count above the total skips none.
		var messages = messageDic[CHAT_TYPE.GUILD][guildData.id.ToString()].Values.OrderBy(x => x.updatedTime).ToList();
		foreach (MessageData message in messages.Skip(Math.Max(0, messages.Count - count)))
		{
			MakeMessage(message);
		}
	}

	void MakeMessage(MessageData message)
	{
		// EndHistoryNumber entries and already shown numbers are ignored.
		if (message.num == MessageData.EndHistoryNumber || messageObjDic.ContainsKey(message.num)) return;
		// A date header is added only when the day moves forward, so a message older than lastDay
		// gets no header of its own.
		if (lastDay.Date < message.updatedTime.Date)
		{
			GameObject dateObj = Instantiate(datePre);
			dateObj.transform.SetParent(content.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(dateObj, Vector3.one);
			dateObj.GetComponent<ChatDateBase>().Init(message.updatedTime);
			dateObjList.Add(dateObj);
			lastDay = message.updatedTime.Date;
		}
		bool isMine = message.senderId == Singleton<GameDataManager>.Instance.userData.Id.ToString();
		FriendData sender = isMine ? Singleton<ChatDataBase>.Instance.MyData : guildData.FindMember(x => x.id.ToString() == message.senderId);
		GameObject obj = Instantiate(isMine ? myMessagePre : memberMessagePre);
		obj.transform.SetParent(content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		obj.GetComponent<MessageBase>().Init(sender, message, null);
		messageObjDic.Add(message.num, obj);
	}

	void CtrlButton()
	{
		// Disposes earlier subscriptions so a second Init does not double-send.
		buttonDisposableList.ForEach(x => x.Dispose());
		buttonDisposableList.Clear();
		buttonDisposableList.Add(sendButton.OnClickAsObservable().Subscribe(_ => SendChatMessage()));
		buttonDisposableList.Add(inputField.onEndEdit.AsObservable().Subscribe(_ => SendChatMessage()));
	}

	void SendChatMessage()
	{
		if (inputField.text.Trim().Length < 1) return;
		// While disconnected, a popup and reconnect replace the send; during a scene change the
		// send still goes ahead.
		if (Singleton<GameChatManager>.Instance.isConnecting || !Singleton<GameChatManager>.Instance.IsConnecting())
		{
			if (!Singleton<GameSceneManager>.Instance.isChanging)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "ユニオン情報を取得できません。\nチャットの接続状況を確認してから\nもう一度お試しください。", null, true, null);
				Singleton<GameChatManager>.Instance.PowerConnect();
				return;
			}
		}
		Singleton<GameChatManager>.Instance.ctrlGuild.SendChatMessage(guildData.id.ToString(), inputField.text);
		inputField.text = string.Empty;
	}
}
