/*
 * Renders one invite event entry from a ChatEventData. Init sets the icon, message and
 * elapsed-time label, and hooks whichever click source the prefab has assigned. A click is routed
 * by event type: either a user-detail request, or a popup prefab placed under the UI canvas that
 * receives the two chat controllers given to Init. Update refreshes the time label and icon every
 * frame. It destroys the entry once its id is gone from ChatDataBase.eventData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.UI.Extensions;

/// <summary>
/// Inviteの共通処理管理
/// </summary>
public class InviteBase : ChatUIBase
{
	ChatEventData data;

	#region SettingField

	/// <summary>
	/// Eventのユーザーアイコン
	/// </summary>
	[SerializeField]
	RawImage iconImg;

    /// <summary>
	/// Eventのメッセージ
	/// </summary>
	[SerializeField]
	Text messageText;

	/// <summary>
	/// Eventの作成されてからの時間
	/// </summary>
	[SerializeField]
	Text timeText;

	/// <summary>
	/// Eventチェックボタン
	/// </summary>
	[SerializeField]
	Button checkButton;

	/// <summary>
	/// Eventチェック用ボタン(フレンド・パーティー)
	/// </summary>
	[SerializeField]
	LimitingDistanceClick button;

	#endregion

	FriendChatUIController ctrlFriendChatUI;
	ChatUIController ctrlChatUI;
	#region publicMethod

	public void Init (ChatEventData _data, FriendChatUIController _ctrlFriendChatUI, ChatUIController _ctrlChatUI)
	{
		// The controllers are kept only to hand them to the group and quest popups.
		data = _data;
		ctrlFriendChatUI = _ctrlFriendChatUI;
		ctrlChatUI = _ctrlChatUI;

		//アイコンだけは不変のため
		SetUserIconImage(iconImg, data.actionUserData.iconId);

		messageText.text = data.message;
        CheckElapsedTime(data.GetElapsedTime());

		// checkButton wins when assigned. Only the LimitingDistanceClick overload also handles
		// GROUP_APPLICATION.
		if (checkButton == null) {
			CtrlButton (button, data);
		} else {
			CtrlButton (checkButton, data);
		}
	}

	void CtrlButton (Button button , ChatEventData data)
	{
		// This overload checks readiness once, at Init. If the player is ready then, no handler is
		// attached and the button never responds. The other overload checks on each click.
		var ctrlLobbyString = new LobbyString();
		if(ctrlLobbyString.CheckPlayerReady())
		{
			return;
		}

		// AddTo ties the subscription to the button's GameObject, so it ends when that object is
		// destroyed.
		button.OnClickAsObservable ().Subscribe (_ => {
			if (data.type == LOGFEED_TYPE.FRIEND_INVITE) {
				MakeFriendInvitePopup ();
			} else if (data.type == LOGFEED_TYPE.GROUP_INVITE) {
				MakeGroupInvitePopup ();
			} else if (data.type == LOGFEED_TYPE.QUEST_INVITE) {
				MakeBattleInvitePopup ();
			}
		}).AddTo (button.gameObject);
	}

	void CtrlButton (LimitingDistanceClick button , ChatEventData data)
	{
		if (button.OnClick == null) {
			// OnClick can be unassigned on the component, so one is created here to give
			// AsObservable a source.
			button.OnClick = new LimitingDistanceClick.LimitClick ();
		}
		button.OnClick.AsObservable ().Subscribe (_ => {
			var ctrlLobbyString = new LobbyString();
			if(ctrlLobbyString.CheckPlayerReady())
			{
				return;
			}
			if (data.type == LOGFEED_TYPE.FRIEND_INVITE) {
				MakeFriendInvitePopup ();
			} else if (data.type == LOGFEED_TYPE.GROUP_INVITE) {
				MakeGroupInvitePopup (); 
			} else if (data.type == LOGFEED_TYPE.QUEST_INVITE) {
				MakeBattleInvitePopup ();
			} else if (data.type == LOGFEED_TYPE.GROUP_APPLICATION) {
				// An application opens the applicant's profile in GROUP_INVITE mode, carrying the
				// event id.
				Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail (data.actionUserData.id, PROFIEL_TYPE.GROUP_INVITE, data.id);
			}
		}).AddTo (button.gameObject);
	}

	#endregion

	#region privateMethod

	//フレンド確認ポップアップ
	void MakeFriendInvitePopup ()
	{
		// The event id is passed along with the sender's id.
		Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail (data.actionUserData.id, PROFIEL_TYPE.FRIEND_INVITE, data.id);
	}

	//グループ確認ポップアップ
	void MakeGroupInvitePopup ()
	{
		
		var obj = GameObject.Instantiate (Singleton<ChatUIObject>.Instance.GroupOfferPopupPre);
		obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
		Singleton<GameChatManager>.Instance.ctrlGroup.GetMenber (data.value);
		var groupInvitePopupController = obj.GetComponent<GroupInvitePopupController> ();
		// The group popup receives the event id, data.value, the sending user and both chat
		// controllers.
		groupInvitePopupController.Init (data.id, data.value, data.actionUserData, ctrlFriendChatUI, ctrlChatUI);
	}

	//パーティ確認ポップアップ
	void MakeBattleInvitePopup ()
	{
		var obj = GameObject.Instantiate (Singleton<ChatUIObject>.Instance.BattleOfferPopupPre);
		obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
		var questinvitepopup = obj.GetComponent<QuestInvitePopup> ();
		// The quest popup receives the whole event plus both controllers.
		questinvitepopup.Init (data, ctrlFriendChatUI, ctrlChatUI);
	}

	//作成した時間を表示する処理
	void CheckElapsedTime (float subTime)
	{
		// Prefabs without a time label skip the formatting.
		if (timeText == null) {
			return;
		}

		// Integer division truncates the value. Examples: 150 s gives "2分前", 5400 s gives "1時間前"
		// and 90000 s gives "1日前". Any value under 60, negative ones included, gives "たった今".
		if (subTime < 60) {
			timeText.text = "たった今";
		} else if (60 <= subTime && subTime < 3600) {
			int minute = (int)(subTime / 60);
			timeText.text = minute.ToString () + "分前";
		} else if (3600 <= subTime && subTime < 86400) {
			int hour = (int)(subTime / 3600);
			timeText.text = hour.ToString () + "時間前";
		} else if (86400 <= subTime) {
			int day = (int)(subTime / 86400);
			timeText.text = day.ToString () + "日前";
		}
	}

	void Update ()
	{
		// Once the event leaves eventData the entry removes itself. The return skips the refresh
		// on that frame.
		if (!Singleton<ChatDataBase>.Instance.eventData.ContainsKey (data.id)) {
			MonoBehaviourCustom.Destroy (gameObject);
			return;
		}
		// Calling this every frame keeps the relative time current while the entry stays open.
		CheckElapsedTime (data.GetElapsedTime ());
		CheckNowIconId (data.actionUserData.iconId);
	}
	#endregion

}
