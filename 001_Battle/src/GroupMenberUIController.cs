/*
 * Fills a group member row's child texts, found by object name, once menberData has been assigned.
 * It then keeps the status label in sync with the data every frame. A child named "Button" becomes
 * a one-shot friend invite button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

public class GroupMenberUIController : MonoBehaviourCustom
{
	Text statusText;
	public FriendData menberData;

	IEnumerator Start()
	{
		// Start waits here, one frame per loop, until another component sets the public
		// menberData.
		while (menberData == null)
		{
			yield return 0;
		}

		Transform[] children;
		children = this.GetComponentsInChildren<Transform>();
		foreach (Transform child in children)
		{
			if (child.name == "UserName")
			{
				// Id and name are joined with no separator, e.g. id 12 and name "abc" give
				// "12abc".
				child.GetComponent<Text>().text = menberData.id + menberData.userName;
			}
			else if (child.name == "Comment")
			{
				child.GetComponent<Text>().text = menberData.comment;
			}
			else if (child.name == "Status")
			{
				statusText = child.GetComponent<Text>();
				// Any status other than OnLine, OffLine or Training is shown as "InBattle".
				statusText.text = menberData.status == FRIEND_STATUS.OnLine ? "OnLine" : menberData.status == FRIEND_STATUS.OffLine ? "OffLine" : menberData.status == FRIEND_STATUS.Training ? "Training" : "InBattle";
			}
			else if (child.name == "Button")
			{
				CtrlFriendInviteButton(child.GetComponent<Button>(), menberData);
			}
		}
	}

	#region フレンド申請送信
	/// <summary>
	/// フレンド、グループ申請ボタン
	/// </summary>
	void CtrlFriendInviteButton(Button button, FriendData data)
	{
		//既にフレンド登録済みだったら
		if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(data.id.ToString()))
		{
			// A user already in FriendDic, looked up by id string, gets a disabled button and no
			// click subscription.
			button.interactable = false;
			return;
		}

		// First() limits the invite to one send per row, even if the button were somehow clicked
		// again.
		button.OnClickAsObservable()
			.First()
			.Subscribe(_ =>
			{
				List<string> toUserList = new List<string>();
				toUserList.Add(data.id.ToString());
				Singleton<GameChatManager>.Instance.ctrlLogfeed.SendInviteEvent(toUserList, LOGFEED_TYPE.FRIEND_INVITE, "0");

				//押したらInteracteを外してただの画像にする
				button.interactable = false;
			}
			)
			.AddTo(this);
	}
	#endregion

	// Update is called once per frame
	void Update () {
		// statusText stays null until Start finds a "Status" child, so Update does nothing before
		// then.
		if (statusText == null || menberData == null)
			return;
		statusText.text = menberData.status == FRIEND_STATUS.OnLine ? "OnLine" : menberData.status == FRIEND_STATUS.OffLine ? "OffLine" : menberData.status == FRIEND_STATUS.Training ? "Training" : "InBattle";
	}
}
