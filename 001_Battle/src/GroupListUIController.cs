using UnityEngine;

public class GroupListUIController : ChatListUIControllerBase
{
	public override void Init()
	{
		base.Init();
		// Both callbacks are nulled in Close so the manager stops calling into a closed list.
		Singleton<GameChatManager>.Instance.ctrlGroup.updateListUI = UpdateUI;
		Singleton<GameChatManager>.Instance.ctrlGroup.openGroupChatUI = OpenChat;
		foreach (GroupData data in Singleton<ChatDataBase>.Instance.GroupDic.Values)
		{
			MakeGroupBase(data);
		}
	}

	public override void Close()
	{
		Singleton<GameChatManager>.Instance.ctrlGroup.updateListUI = null;
		Singleton<GameChatManager>.Instance.ctrlGroup.openGroupChatUI = null;
		ClearList();
	}

	private void MakeGroupBase(GroupData data)
	{
		MakeListBase(data.id.ToString(), data.groupName, () => OpenChat(data));
	}

	private void OpenChat(GroupData data)
	{
		GroupChatUIController ctrlGroupChat = GetComponent<GroupChatUIController>();
		// Blocks repeat opens until the Init callback sets isChatOpenOk again.
		if (!ctrlGroupChat.isChatOpenOk) return;
		ctrlGroupChat.isChatOpenOk = false;
		Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.GROUP, false);
		Singleton<GameChatManager>.Instance.chatType = CHAT_TYPE.GROUP;
		Singleton<GameChatManager>.Instance.ctrlGroup.GetMessage(data.id, (MessageReceiveData res) =>
		{
			ctrlGroupChat.Init(data, () =>
			{
				ctrlGroupChat.isChatOpenOk = true;
				if (!res.isMessageEnd)
				{
					ctrlGroupChat.LoopMakeMessage();
				}
				else
				{
					ctrlGroupChat.SetMakeMessageEvent();
					ctrlGroupChat.ResetUnreadMessageId();
				}
			});
		});
	}
}
