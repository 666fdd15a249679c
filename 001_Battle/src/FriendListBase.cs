using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FriendListBase : ChatUIBase
{
	[SerializeField]
	RawImage iconImg;
	[SerializeField]
	Text nameText;
	[SerializeField]
	Text mrText;
	[SerializeField]
	Text statusText;
	[SerializeField]
	GameObject selectedObj;
	[SerializeField]
	Button button;

	private IDisposable buttonDisposable;

	/// <summary>
	/// Fills one friend row. Calling it again on a reused row disposes the earlier click
	/// subscription, so a click runs only the newest action.
	/// </summary>
	public void InitBattleMenberInvite(bool isSelected, FriendData data, Action<FriendData, GameObject> buttonAction)
	{
		SetUserIconImage(iconImg, data.iconId);
		nameText.text = data.userName;
		if (mrText != null) mrText.text = data.multiRank;
		if (statusText != null)
		{
			// OffLine has alias names, so zero may print as any of them.
			statusText.text = data.status.ToString();
			// Clamp keeps any status inside the colour table; status 3 with three colours uses
			// index 2.
			statusText.color = ChatStatusColor.colors[Mathf.Clamp((int)data.status, 0, ChatStatusColor.colors.Length - 1)];
		}
		if (selectedObj != null) selectedObj.SetActive(isSelected);
		if (buttonDisposable != null) buttonDisposable.Dispose();
		buttonDisposable = button.OnClickAsObservable().Subscribe(_ => buttonAction(data, gameObject)).AddTo(this);
	}

	public void InitCreateGroup(bool isSelected, FriendData data, Action<FriendData, GameObject> buttonAction, FriendChatUIController ctrlFriendChatUI, ChatUIController ctrlChatUI)
	{
		InitBattleMenberInvite(isSelected, data, buttonAction);
	}

	public void InitAppointment(string groupId, GroupMenberData data, Action closeAction)
	{
		// isAppointing is set before ChangeMaster, so confirming again while one is pending
		// returns early.
		InitBattleMenberInvite(false, data, (d, o) => Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", d.userName + "をマスターに任命しますか？", "はい", "いいえ", () =>
		{
			GroupController ctrlGroup = Singleton<GameChatManager>.Instance.ctrlGroup;
			if (ctrlGroup.isAppointing) return;
			ctrlGroup.isAppointing = true;
			ctrlGroup.ChangeMaster(groupId, d.id.ToString(), closeAction);
		}));
	}

	public void InitKick(string groupId, GroupMenberData data, Action closeAction)
	{
		InitBattleMenberInvite(false, data, (d, o) => Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", d.userName + "をキックしますか？", "はい", "いいえ",
			() => Singleton<GameChatManager>.Instance.ctrlGroup.KickMember(groupId, d.id.ToString(), closeAction)));
	}

	public void InitReport(FriendData data)
	{
		// Display-only row: an empty action and a disabled button.
		InitBattleMenberInvite(false, data, (d, o) => { });
		button.interactable = false;
	}
}
