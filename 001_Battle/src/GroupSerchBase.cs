/*
 * Shows one group in the search results and handles its buttons. Init stores the group data, and
 * Setting draws the icon from power, the name, the member counts, the approval markers, the tags
 * and the official styling. It then wires the info button, plus either the apply button for
 * approval groups or the join button for the rest. Both join paths check the player's group count
 * against GroupMaxNum and confirm with a two-button popup. They then send a GROUP_APPLICATION log
 * feed event to the master user with the group id, and show a result popup when the send callback
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

public class GroupSerchBase : MonoBehaviourCustom {

	[SerializeField]
	private Image statusIcon;
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private GameObject approvalOnObj;
	[SerializeField]
	private GameObject approvalOffObj;
	[SerializeField]
	private Text userNumText;
	[SerializeField]
	private Text userMaxText;
	[SerializeField]
	private GameObject[] tagObjs;
	[SerializeField]
	private LimitingDistanceClick infoButton;
	[SerializeField]
	private LimitingDistanceClick inviteButton;
	[SerializeField]
	private LimitingDistanceClick joinButton;

	/// <summary>
	/// Set once by Init and read later by every button handler, so Init must run before any click.
	/// </summary>
	GroupDetailInfoData data;

	#region 初期設定
	public void Init(GroupDetailInfoData _data)
	{
		data = _data;
		Setting();
	} 
	#endregion


	#region 表示
	void Setting()
	{
		statusIcon.sprite = Singleton<ChatUIObject>.Instance.GetGroupStatusIcon(data.power);
		nameText.text = data.groupName;
		userNumText.text = data.userNum.ToString();
		userMaxText.text = data.userMax.ToString();
		approvalOnObj.SetActive(data.IsApprove);
		approvalOffObj.SetActive(!data.IsApprove);
		// Slots beyond the tag count are hidden, e.g. 3 slots and 1 tag show slot 0 and hide slots
		// 1 and 2. Tags past tagObjs.Length are not shown.
		for(int i = 0;i < tagObjs.Length;i++)
		{
			//セットされていないタグは非表示にする
			if (data.tags.Count <= i)
			{
				tagObjs[i].SetActive(false);
				continue;
			}
			tagObjs[i].SetActive(true);
			tagObjs[i].GetComponent<GroupTagController>().SetTagValue(data.tags[i].ToString());
		}

		//公式グループだった場合、背景と縦の線を青色にする
		if (data.IsOfficial)
		{
			Image block = base.gameObject.GetComponent<Image>();
			block.sprite = officialImg;
			// Official groups swap this row's own Image to officialImg and tint it to RGB
			// 130,210,240, fully opaque.
			block.color = new Color32((byte)130, (byte)210, (byte)240, (byte)255);
		}

		CtrlInfoButton();

		//承認制なら招待申請
		if (data.IsApprove)
		{
			// Only one of the invite and join buttons stays active, because each Ctrl method shows
			// its own button and hides the other.
			CtrlApproveButton();
		}
		//なければ即入会
		else
		{
			CtrlJoinButton();
		}
	}
	#endregion

	#region 招待申請イベント
	void CtrlApproveButton()
	{
		inviteButton.gameObject.SetActive(true);
		joinButton.gameObject.SetActive(false);

		// OnClick is created if unassigned so AsObservable has an event to observe.
		if (inviteButton.OnClick == null)
			inviteButton.OnClick = new LimitingDistanceClick.LimitClick();
		inviteButton.OnClick.AsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				// The limit is reached when the count equals or exceeds the max, e.g. 5 groups
				// with a max of 5 shows the limit popup and sends nothing.
				if (Singleton<ChatDataBase>.Instance.GroupDic.Count >= Singleton<UserDataController>.Instance.GroupMaxNum)
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "グループ数が上限に達しています。", null);
				else
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", data.groupName + "に入会申請しますか？", "OK", "キャンセル", () =>
					{
						List<string> toUserList = new List<string>();
						// The request goes only to the group master's user id, and the success
						// popup is shown from the send callback.
						toUserList.Add(data.masterUserId);
						Singleton<GameChatManager>.Instance.ctrlLogfeed.SendInviteEvent(toUserList, LOGFEED_TYPE.GROUP_APPLICATION, data.id,
							//申請送信したらOKポップを出す
							() =>
							{
								Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", data.groupName + "に入会申請を送りました。\nグループマスターから承認されると\nグループ一覧に表示されます。", null);
							});
					});
				}
			}
			)
			.AddTo(this);
	}
	#endregion

	#region 即入会イベント
	void CtrlJoinButton()
	{
		inviteButton.gameObject.SetActive(false);
		joinButton.gameObject.SetActive(true);

		if (joinButton.OnClick == null)
			joinButton.OnClick = new LimitingDistanceClick.LimitClick();
		joinButton.OnClick.AsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				if (Singleton<ChatDataBase>.Instance.GroupDic.Count >= Singleton<UserDataController>.Instance.GroupMaxNum)
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "グループ数が上限に達しています。", null);
				else
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", data.groupName + "に入会しますか？", "OK", "キャンセル", () =>
					{
						List<string> toUserList = new List<string>();
						toUserList.Add(data.masterUserId);
						// Same event type, recipient and group id as the approval path; only the
						// popup texts differ.
						Singleton<GameChatManager>.Instance.ctrlLogfeed.SendInviteEvent(toUserList, LOGFEED_TYPE.GROUP_APPLICATION, data.id,
							//入会したらOKポップを出す
							() =>
							{
								Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", data.groupName + "に入会しました。", null);
							});
					});
				}
			}
			)
			.AddTo(this);
	}
	#endregion


	#region 詳細確認ボタン
	void CtrlInfoButton()
	{
		if (infoButton.OnClick == null)
			infoButton.OnClick = new LimitingDistanceClick.LimitClick();
		infoButton.OnClick.AsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				LobbyString lobbyString = new LobbyString();
				//インゲームにいた時の処理
				if (lobbyString.CheckPlayerReady())
					return;
				// Requests group details only when CheckPlayerReady returns false.
				Singleton<GameChatManager>.Instance.ctrlGroupInfo.GetGroupInfo(data.id);
			}
			)
			.AddTo(this);
	}
	#endregion

	#region 公式画像
	/// <summary>
	/// Background sprite used by Setting for official groups.
	/// </summary>
	[SerializeField]
	Sprite officialImg;
	#endregion
}
