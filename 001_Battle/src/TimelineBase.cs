/*
 * Drives one chat timeline entry built from a LogfeedData. Init stores the entry and the four chat
 * UI controllers, then fills in the message and the elapsed-time label. It wires one of two
 * buttons according to the runtime type of data.data and sets the icon. Clicking a wired button
 * opens the matching friend, group or guild chat, but only while that controller's isChatOpenOk is
 * true. Update runs every frame after Init and refreshes the time label and the icon. It also
 * turns the buttons on or off as the friend and group dictionaries in ChatDataBase change.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

public class TimelineBase : ChatUIBase
{
	[SerializeField]
	GameObject iconObj;
	[SerializeField]
	GameObject adminIconObj;
	[SerializeField]
	GameObject guildIconObj;

	[SerializeField]
	Text timeText;
	[SerializeField]
	Text messageText;

	[SerializeField]
	LimitingDistanceClick chatButton;
	[SerializeField]
	LimitingDistanceClick groupChatButton;

	/// <summary>
	/// The entry shown by this row; Update dereferences it, so Init must run first.
	/// </summary>
	LogfeedData data;

	FriendChatUIController ctrlFriendChatUI;
	GroupChatUIController ctrlGroupChatUI;
	ChatUIController ctrlChatUI;
	GuildChatUIController ctrlGuildChatUI;

	/// <summary>
	/// Set by CheckIcon for group entries so Update can keep refreshing the icon from that member's
	/// iconId.
	/// </summary>
	GroupMenberData groupMaster = null;
	/// <summary>
	/// True only after CtrlButton has made a click subscription; CheckButtonOnOff and
	/// CheckGroupButtonOnOff read it to decide whether to wire the button or hide both buttons.
	/// </summary>
	bool isButtonOn = false;

	/// <summary>
	/// The current click subscription; CtrlButton disposes it before making a new one, so at most
	/// one click handler is live per row.
	/// </summary>
	IDisposable buttonDis;

    public void Init(LogfeedData _data, FriendChatUIController _ctrlFriendChatUI, GroupChatUIController _ctrlGroupChatUI, ChatUIController _ctrlChatUI, GuildChatUIController _ctrlGuildChatUI)
	{
		data = _data;

		ctrlFriendChatUI = _ctrlFriendChatUI;
		ctrlGroupChatUI = _ctrlGroupChatUI;
		ctrlChatUI = _ctrlChatUI;
		ctrlGuildChatUI = _ctrlGuildChatUI;

		messageText.text = data.message;
		CheckElapsedTime(data.GetElapsedTime());

		// A GroupData entry gets the group button only while group chat can be opened; otherwise
		// it falls to the last branch and is wired to the plain chat button with isGroup false.
		if(data.data != null && data.data is GroupData && ctrlGroupChatUI.isChatOpenOk)
		{
			CtrlButton(groupChatButton, data, true);
		}
		else if(data.data != null && data.data is GuildChat.GuildData)
		{
			// Guild entries pass isGuild true, which makes CtrlButton hide both buttons and
			// return, so guild rows get no clickable button here.
			CtrlButton(groupChatButton, data, false, true);
		}
		else
		{
            CtrlButton(chatButton, data, false);
        }

		// Admin entries show the admin icon and skip CheckIcon entirely, so groupMaster stays null
		// for them.
		if (data.isAdmin)
		{
			adminIconObj.SetActive(true);
			iconObj.SetActive(false);
		}
		else
		{
			CheckIcon(iconObj);
        }
	}

	/// <summary>
	/// Chooses the icon by the type of data.data; any other type leaves the icon object as it is.
	/// </summary>
	void CheckIcon(GameObject obj)
	{
		if (data.data is FriendData)
		{
			SetUserIconImage(obj.GetComponent<RawImage>(), (data.data as FriendData).iconId);
		}
		else if (data.data is GroupData)
		{
			// Takes the first value the group's member collection enumerates, if the group is in
			// GroupInfoDic; with no group or no members the icon object is hidden.
			GroupMenberData master = null;
			GroupData groupData = (data.data as GroupData);
			if (Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(groupData.id.ToString()))
			{
				foreach (GroupMenberData member in Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member.Values)
				{
					master = member;
					break;
				}
			}

			if (master != null)
			{
				groupMaster = master;
                SetUserIconImage(obj.GetComponent<RawImage>(), master.iconId);
			}
			else
			{
				iconObj.SetActive(false);
			}
		}
		else if(data.data is GuildChat.GuildData)
		{
			// Finds the guild member whose id string equals actionUserId; when found, the user
			// icon is shown, otherwise the guild icon is shown instead.
			var member = ((GuildChat.GuildData)data.data).FindMember(x => x.id.ToString() == data.actionUserId);
			guildIconObj.SetActive(member == null);
			iconObj.SetActive(member != null);

			if(member != null)
			{
				SetUserIconImage(obj.GetComponent<RawImage>(), member.iconId);
			}
		}
    }

	/// <summary>
	/// Hides both buttons and leaves isButtonOn false when there is no data, when the entry is a
	/// guild, or when the friend is the local user; otherwise it hides the other button and
	/// subscribes clicks on the given one.
	/// </summary>
	void CtrlButton(LimitingDistanceClick button, LogfeedData data, bool isGroup, bool isGuild = false)
    {
		if(buttonDis != null)
			buttonDis.Dispose();

		if (data.data == null || isGuild)
        {
			isButtonOn = false;

			chatButton.gameObject.SetActive(false);
			groupChatButton.gameObject.SetActive(false);
			return;
        }
        if (data.data is FriendData && (data.data as FriendData).id == Singleton<ChatDataBase>.Instance.MyData.id)
        {
            isButtonOn = false;

            chatButton.gameObject.SetActive(false);
            groupChatButton.gameObject.SetActive(false);
            return;
        }

        // Only the button that is not used gets hidden here; activating the chosen button is left
        // to the callers.
        if (!isGroup && !isGuild)
        {
	        groupChatButton.gameObject.SetActive(false);
        }
		else
		{
	        chatButton.gameObject.SetActive(false);
        }

		// The OnClick event is created on first use so AsObservable below has something to
		// subscribe to.
		if(button.OnClick == null)
			button.OnClick = new LimitingDistanceClick.LimitClick();
		
		// Each branch clears the controller's isChatOpenOk before any request and sets it back
		// only inside that controller's Init completion callback, so repeated clicks cannot open a
		// second chat while one is loading.
		System.Action chatOpen = () =>
		{
			if (data.data is FriendData && ctrlFriendChatUI.isChatOpenOk)
			{
				ctrlFriendChatUI.isChatOpenOk = false;

				Singleton<ChatDataBase>.Instance.LoadMessageData(CHAT_TYPE.FRIEND, (data.data as FriendData).id, 50);
				Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.FRIEND, false);

				FriendData friendData = ((FriendData)data.data);

				// A friend who is also in the player's guild opens the GUILD_FRIEND list and the
				// GUILD tabs, but GameChatManager.chatType is still set to FRIEND.
				var isMyGuildMember = Singleton<ChatDataBase>.Instance.MyGuild != null ? Singleton<ChatDataBase>.Instance.MyGuild.FindMember(x => x.id == friendData.id) : null;

				var chatType = isMyGuildMember != null ? CHAT_TYPE.GUILD_FRIEND : CHAT_TYPE.FRIEND;
				var activeType = chatType == CHAT_TYPE.FRIEND ? ChatUIController.ACTIVE_TYPE.FRIEND : ChatUIController.ACTIVE_TYPE.GUILD;

				Singleton<ChatUIObject>.Instance.OpenList(chatType);
				Singleton<GameChatManager>.Instance.chatType = CHAT_TYPE.FRIEND;
				ctrlChatUI.SetActiveButtonTop(activeType);
				ctrlChatUI.SetActiveButtonUnder(activeType);

				// When the server messages arrive, the chat is initialised; if res.isMessageEnd is
				// false, LoopMakeMessage runs, otherwise the message event is set and the unread
				// message id is reset.
				Singleton<GameChatManager>.Instance.ctrlFriend.GetMessage((data.data as FriendData).id, (MessageReceiveData res) =>
				{
					ctrlFriendChatUI.Init(data.data as FriendData,
					() =>
					{
						ctrlFriendChatUI.isChatOpenOk = true;

						if (res.isMessageEnd == false)
						{
							ctrlFriendChatUI.LoopMakeMessage();
						}
						else
						{
							ctrlFriendChatUI.SetMakeMessageEvent();
							ctrlFriendChatUI.ResetUnreadMessageId();
						}
					});
				});
			}
			else if (data.data is GroupData && ctrlGroupChatUI.isChatOpenOk)
			{
				// The group path loads no cached messages before opening; it only switches the
				// list, field, tab and chatType and then fetches from the server.
				ctrlGroupChatUI.isChatOpenOk = false;

				Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.GROUP);
				Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.GROUP, false, true);
				ctrlChatUI.SetActiveButtonUnder(ChatUIController.ACTIVE_TYPE.GROUP);
				Singleton<GameChatManager>.Instance.chatType = CHAT_TYPE.GROUP;

				Singleton<GameChatManager>.Instance.ctrlGroup.GetMessage((data.data as GroupData).id, (MessageReceiveData res) =>
				{
					ctrlGroupChatUI.Init(data.data as GroupData,
					() =>
					{
						ctrlGroupChatUI.isChatOpenOk = true;

						if (res.isMessageEnd == false)
						{
							ctrlGroupChatUI.LoopMakeMessage();
						}
						else
						{
							ctrlGroupChatUI.SetMakeMessageEvent();
							ctrlGroupChatUI.ResetUnreadMessageId();
						}
					});
				});
			}
			else if(data.data is GuildChat.GuildData && ctrlGuildChatUI.isChatOpenOk)
			{
				// The guild path loads three sets of cached data, guild messages, invite messages
				// and guild system messages, each with 50, before opening the guild list and
				// field.
				ctrlGuildChatUI.isChatOpenOk = false;

				GuildChat.GuildData guildData = (data.data as GuildChat.GuildData);
				if (guildData != null)
				{
                    Singleton<ChatDataBase>.Instance.LoadMessageData(CHAT_TYPE.GUILD, guildData.id, 50);
                    Singleton<ChatDataBase>.Instance.LoadGuildInviteMessageData(guildData.id, 50);
                    Singleton<ChatDataBase>.Instance.LoadMessageData(CHAT_TYPE.GUILD_SYSTEM, guildData.id, 50);
				}
                
				Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.GUILD);
				Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.GUILD, false, true);
				ctrlChatUI.SetActiveButtonUnder(ChatUIController.ACTIVE_TYPE.GUILD);
				Singleton<GameChatManager>.Instance.chatType = CHAT_TYPE.GUILD;

				Singleton<GameChatManager>.Instance.ctrlGuild.GetMessage((data.data as GuildChat.GuildData).id, (MessageReceiveData res) =>
				{
					ctrlGuildChatUI.Init(data.data as GuildChat.GuildData,
					() =>
					{
						ctrlGuildChatUI.isChatOpenOk = true;

						if (res.isMessageEnd == false)
						{
							ctrlGuildChatUI.LoopMakeMessage();
						}
						else
						{
							ctrlGuildChatUI.SetMakeMessageEvent();
							ctrlGuildChatUI.ResetUnreadMessageId();
						}
					});
				});
			}
		};

		// Clicks pass only while GameUIManager allows button presses; AddTo ties the subscription
		// to the button's GameObject, so destroying the button ends it too.
		buttonDis = button.OnClick.AsObservable()
			.Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ => chatOpen())
			.AddTo(button.gameObject);

		isButtonOn = true;
    }

    /// <summary>
    /// Runs every frame for FriendData entries only, so friend rows follow changes to FriendDic and
    /// guild membership without being rebuilt.
    /// </summary>
    void CheckButtonOnOff()
    {
        if (!(data.data is FriendData))
        {
            return;
        }

        var memberData = (data.data as FriendData);
        // Guild membership counts only when data.data is also a GuildMemberChatData with
        // isInGuildFlg set and the player's guild contains it; in every other case isMyGuildMenber
        // is false.
        var guildMemberData = data.data as GuildChat.GuildMemberChatData;
        bool isMyGuildMenber = (guildMemberData != null && guildMemberData.isInGuildFlg) ? 
            Singleton<ChatDataBase>.Instance.MyGuild != null ? Singleton<ChatDataBase>.Instance.MyGuild.Members.Contains(data.data as GuildChat.GuildMemberChatData) : false
            : false;
		bool isFriend = Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(memberData.id.ToString());

        // A friend or guild member row with no subscription gets the chat button shown and wired;
        // a row that is neither, with a subscription, gets both buttons hidden.
        if ((isFriend || isMyGuildMenber))
        {
            if (!isButtonOn)
            {
                groupChatButton.gameObject.SetActive(false);
                chatButton.gameObject.SetActive(true);
                CtrlButton(chatButton, data, false);
            }
        }
        else if(!isFriend && !isMyGuildMenber)
        {
            if (isButtonOn)
            {
                chatButton.gameObject.SetActive(false);
                groupChatButton.gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Same per-frame check for group rows, using GroupDic membership of the group id string
	/// instead of the friend checks.
	/// </summary>
	void CheckGroupButtonOnOff()
	{
		if (!(data.data is GroupData))
		{
			return;
		}

		var groupData = (data.data as GroupData);

		if (Singleton<ChatDataBase>.Instance.GroupDic.ContainsKey(groupData.id.ToString()) && !isButtonOn)
		{
			groupChatButton.gameObject.SetActive(true);
			chatButton.gameObject.SetActive(false);
			CtrlButton(groupChatButton, data, true);
		}
		else if(!Singleton<ChatDataBase>.Instance.GroupDic.ContainsKey(groupData.id.ToString()) && isButtonOn)
		{
			chatButton.gameObject.SetActive(false);
			groupChatButton.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Turns seconds into a relative label, truncating toward zero: 45 gives "たった今", 150 gives 2
    /// with "分前", 7200 gives 2 with "時間前", and 172800 gives 2 with "日前"; negative values also fall
    /// into the first case.
    /// </summary>
    void CheckElapsedTime(float subTime)
    {
        if(timeText == null)
        {
            return;
        }

        if (subTime < 60)
        {
            timeText.text = "たった今";
        }
        else if (60 <= subTime && subTime < 3600)
        {
            int sum = (int)(subTime / 60);
            timeText.text = sum.ToString() + "分前";
        }
        else if (3600 <= subTime && subTime < 86400)
        {
            int sum = (int)(subTime / 3600);
            timeText.text = sum.ToString() + "時間前";
        }
        else if (86400 <= subTime)
        {
            int sum = (int)(subTime / 86400);
            timeText.text = sum.ToString() + "日前";
        }
		
    }

    /// <summary>
    /// Per-frame refresh; the icon is rechecked for friends directly and for groups only when
    /// CheckIcon found a member.
    /// </summary>
    void Update()
    {
        CheckElapsedTime(data.GetElapsedTime());

        if (data.data != null && data.data is FriendData)
        {
            CheckNowIconId((data.data as FriendData).iconId);
        }
        if (data.data != null && data.data is GroupData && groupMaster != null)
        {
            CheckNowIconId(groupMaster.iconId);
        }

        CheckButtonOnOff();
        CheckGroupButtonOnOff();
	}
}
