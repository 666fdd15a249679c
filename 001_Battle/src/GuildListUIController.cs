using UnityEngine;

public class GuildListUIController : ChatListUIControllerBase
{
	private GameObject listObj;

	public override void Init()
	{
		base.Init();
		Singleton<GameChatManager>.Instance.ctrlGuild.updateListUI = UpdateUI;
		Singleton<GameChatManager>.Instance.ctrlGuild.openGuildChatUI = OpenChat;
		GuildChat.GuildData data = Singleton<ChatDataBase>.Instance.MyGuild;
		// No guild means no row, and an existing listObj keeps a second Init from adding another.
		if (data == null || listObj != null) return;
		listObj = MakeListObj();
		GuildListBase guildListBase = listObj.GetComponent<GuildListBase>();
		guildListBase.SubScribe(data);
		// The listener is added only to a freshly made row, so it is never added twice.
		guildListBase.ChatButton.OnClick.AddListener(() => OpenChat(data));
	}

	public override void Close()
	{
		Singleton<GameChatManager>.Instance.ctrlGuild.updateListUI = null;
		Singleton<GameChatManager>.Instance.ctrlGuild.openGuildChatUI = null;
		// listObj is nulled so the next Init builds a fresh row.
		if (listObj != null) MonoBehaviourCustom.Destroy(listObj);
		listObj = null;
	}

	private void OpenChat(GuildChat.GuildData data)
	{
		GuildChatUIController ctrlGuildChat = GetComponent<GuildChatUIController>();
		if (!ctrlGuildChat.isChatOpenOk) return;
		ctrlGuildChat.isChatOpenOk = false;
		// Loads guild, invite and system messages, 50 each, before the field opens.
		Singleton<ChatDataBase>.Instance.LoadMessageData(CHAT_TYPE.GUILD, data.id, 50);
		Singleton<ChatDataBase>.Instance.LoadGuildInviteMessageData(data.id, 50);
		Singleton<ChatDataBase>.Instance.LoadMessageData(CHAT_TYPE.GUILD_SYSTEM, data.id, 50);
		Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.GUILD, false, true);
		Singleton<GameChatManager>.Instance.chatType = CHAT_TYPE.GUILD;
		Singleton<GameChatManager>.Instance.ctrlGuild.GetMessage(data.id, (MessageReceiveData res) =>
		{
			ctrlGuildChat.Init(data, () =>
			{
				ctrlGuildChat.isChatOpenOk = true;
				if (!res.isMessageEnd)
				{
					ctrlGuildChat.LoopMakeMessage();
				}
				else
				{
					ctrlGuildChat.SetMakeMessageEvent();
					ctrlGuildChat.ResetUnreadMessageId();
				}
			});
		});
	}
}
