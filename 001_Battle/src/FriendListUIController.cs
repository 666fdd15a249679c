using UnityEngine;

public class FriendListUIController : ChatListUIControllerBase
{
	/// <summary>
	/// Registers refresh and add callbacks on ctrlFriend; Close must null them.
	/// </summary>
	public override void Init()
	{
		base.Init();
		Singleton<GameChatManager>.Instance.ctrlFriend.updateUI = UpdateUI;
		Singleton<GameChatManager>.Instance.ctrlFriend.addFriendList = MakeFriendBase;
		foreach (FriendData data in Singleton<ChatDataBase>.Instance.FriendDic.Values)
		{
			MakeFriendBase(data);
		}
	}

	public override void Close()
	{
		Singleton<GameChatManager>.Instance.ctrlFriend.updateUI = null;
		Singleton<GameChatManager>.Instance.ctrlFriend.addFriendList = null;
		ClearList();
	}

	private void MakeFriendBase(FriendData data)
	{
		MakeListBase(data.id.ToString(), data.userName, () => OpenChat(data));
	}

	private void OpenChat(FriendData data)
	{
		FriendChatUIController ctrlFriendChat = GetComponent<FriendChatUIController>();
		// Blocks repeat taps until the Init callback sets isChatOpenOk back to true.
		if (!ctrlFriendChat.isChatOpenOk) return;
		ctrlFriendChat.isChatOpenOk = false;
		Singleton<ChatDataBase>.Instance.LoadMessageData(CHAT_TYPE.FRIEND, data.id, 50);
		Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.FRIEND, false);
		Singleton<GameChatManager>.Instance.chatType = CHAT_TYPE.FRIEND;
		Singleton<GameChatManager>.Instance.ctrlFriend.GetMessage(data.id, (MessageReceiveData res) =>
		{
			ctrlFriendChat.Init(data, () =>
			{
				ctrlFriendChat.isChatOpenOk = true;
				// With more pages pending, keep fetching; otherwise listen for new messages and
				// reset the unread id.
				if (!res.isMessageEnd)
				{
					ctrlFriendChat.LoopMakeMessage();
				}
				else
				{
					ctrlFriendChat.SetMakeMessageEvent();
					ctrlFriendChat.ResetUnreadMessageId();
				}
			});
		});
	}
}
