/*
 * Builds a popup that lists a group's members so the player can appoint a new master or kick a
 * member, depending on which Init method is called. Both Init methods clear the appointing flag,
 * store the group id and caller callback, fill the list from ChatDataBase.GroupInfoDic, then wire
 * the close and back buttons. Members who have left and the player's own entry are skipped. Each
 * row closes the popup through a shared path: run the caller's callback, then play the popup's
 * exit animation and destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GroupMasterPopup : MonoBehaviourCustom {

	[SerializeField]
	private Text title;
	[SerializeField]
	private GameObject memberParent;
	[SerializeField]
	private GameObject memberPre;
	[SerializeField]
	private Button closeButton;
	[SerializeField]
	private Animator anim;

	/// <summary>
	/// Optional callback from the caller, run before the popup closes after a row action; a null
	/// value is skipped.
	/// </summary>
	System.Action closeMenuAction;
	//便宜上、stringなしでOKな作りの予定が、stringも必要として使っているが、一応残しておく
	string groupId = string.Empty;

	public void InitAppointment(string id, System.Action _closeMenuAction)
	{
		Singleton<GameChatManager>.Instance.ctrlGroup.isAppointing = false;

		groupId = id;
		closeMenuAction = _closeMenuAction;

		//タイトル書き換え
		title.text = "マスター任命";
		// false puts every row into appointment mode in MakeMember.
		MakeMenberList(id, false);

		CtrlClose();
	}

	public void InitKick(string id, System.Action _closeMenuAction)
	{
		Singleton<GameChatManager>.Instance.ctrlGroup.isAppointing = false;

		groupId = id;
		closeMenuAction = _closeMenuAction;

		//タイトル書き換え
		title.text = "メンバーキック";
		MakeMenberList(id, true);

		CtrlClose();
	}

	#region メンバーリスト作成
	/// <summary>
	/// An id missing from GroupInfoDic returns early with no rows, but the Init method still wires
	/// the close handlers afterwards, so the empty popup can be closed.
	/// </summary>
	void MakeMenberList(string id, bool isKick)
	{
		if (!Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(id))
			return;

		GroupInfoData data = Singleton<ChatDataBase>.Instance.GroupInfoDic[id];
		// Rows appear in the member dictionary's enumeration order.
		foreach (GroupMenberData member in data.member.Values)
		{
			//退室しているメンバーの場合、スルー
			if (!member.isInGroupFlg)
				continue;
			//プレイヤー自身と同じだった場合、スルー
			if (member.id.ToString() == Singleton<UserDataController>.Instance.Id.ToString())
				continue;
			MakeMember(member, isKick);
		}
	}

	/// <summary>
	/// Each row's FriendListBase gets groupId from the field set in Init, so Init must assign
	/// groupId before building the list.
	/// </summary>
	void MakeMember(GroupMenberData data, bool isKick)
	{
		GameObject obj = Instantiate(memberPre) as GameObject;
		obj.transform.SetParent(memberParent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		FriendListBase childObj = obj.GetComponent<FriendListBase>();
		if (!isKick)
		{
			childObj.InitAppointment(groupId, data, () => 
			{
				if (closeMenuAction != null)
					closeMenuAction();

				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => Destroy(gameObject));
			}
			);
		}
		else {
			childObj.InitKick(groupId, data, () =>
			{
				if (closeMenuAction != null)
					closeMenuAction();

				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => Destroy(gameObject));
			}
			);
		}
	}
	#endregion

	#region ボタンイベント
	/// <summary>
	/// AddTo(this) ties the close subscription to this component, and the back button handler is
	/// registered with this component as its owner; both close the popup by playing the exit
	/// animation and then destroying it.
	/// </summary>
	void CtrlClose()
	{
		closeButton.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ => 
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => Destroy(gameObject));
			}
			)
			.AddTo(this);

		//バックボタンイベント追加
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => 
		{
				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => Destroy(gameObject));
		}
		);
	}
	#endregion
}
