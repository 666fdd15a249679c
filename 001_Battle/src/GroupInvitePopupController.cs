using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GroupInvitePopupController : ChatUIBase
{
	[SerializeField]
	private RawImage iconImg;
	[SerializeField]
	private Text userNameText;
	[SerializeField]
	private Text groupNameText;
	[SerializeField]
	private Text menberNumText;
	[SerializeField]
	private Button joinButton;
	[SerializeField]
	private Button cancelButton;
	[SerializeField]
	private Animator anim;

	public void Init(string eventId, string groupId, FriendData inviter, FriendChatUIController ctrlFriendChatUI, ChatUIController ctrlChatUI)
	{
		SetUserIconImage(iconImg, inviter.iconId);
		userNameText.text = inviter.userName;
		// The group name stays blank until GroupInfoDic holds this group.
		groupNameText.text = string.Empty;
		// Polls every frame until the group info exists, then First ends it after one hit; AddTo
		// stops polling if the popup is destroyed first.
		Observable.EveryUpdate().Where(_ => Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(groupId)).First().Subscribe(_ =>
		{
			GroupInfoData info = Singleton<ChatDataBase>.Instance.GroupInfoDic[groupId];
			groupNameText.text = info.groupName;
			if (menberNumText != null) menberNumText.text = info.member.Count.ToString();
		}).AddTo(this);

		joinButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
		{
			// Joining is refused once the group count reaches GroupMaxNum.
			if (Singleton<ChatDataBase>.Instance.GroupDic.Count >= Singleton<UserDataController>.Instance.GroupMaxNum)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "グループ数が上限に達しています。");
				return;
			}
			Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(eventId, true);
			Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.GROUP);
			if (ctrlChatUI != null) ctrlChatUI.SetActiveButtonUnder(ChatUIController.ACTIVE_TYPE.GROUP);
			Close();
		}).AddTo(this);

		cancelButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
		{
			Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(eventId, false);
			Close();
		}).AddTo(this);

		// The back button closes the popup like cancel but leaves the event status unset.
		Singleton<BackButtonManager>.Instance.SetEvent(this, Close);
	}

	private void Close()
	{
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => Destroy(gameObject));
	}
}
