/*
 * Builds one chat message row. One of four entry points fills it: Init for plain text, InitBBS for
 * text split into text and link pieces, InitGroupInvite for a group invite card, and
 * InitMasterChange for a line with no sender. For another user's message, the first three also
 * wire the long-tap menu. The message button toggles actionButtonObj, and the user info, friend
 * request, copy and report buttons each do their task and then hide the menu. UpdateUserInfo
 * refreshes the icon and name through StatusObjects at intervals.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using UnityEngine.UI.Extensions;

public class MessageBase : ChatUIBase
{
	#region SettingField

	/// <summary>
	/// メッセージ送信者のアイコン
	/// </summary>
	[SerializeField]
	RawImage iconImg;

	/// <summary>
	/// メッセージ送信者のユーザー名
	/// </summary>
	[SerializeField]
	Text nameText;

	/// <summary>
	/// メッセージ部分の表示オブジェクトの親
	/// </summary>
	[SerializeField]
	GameObject messageTextParentObj;

	/// <summary>
	/// メッセージ部分の表示オブジェクトのプレハブ
	/// </summary>
	[SerializeField]
	GameObject messageTextPre;

	/// <summary>
	/// メッセージが送信された時間
	/// </summary>
	[SerializeField]
	Text timeText;

	/// <summary>
	/// ロングタップボタン
	/// </summary>
	[SerializeField]
	ChatLongTap longTapButton;
    
	/// <summary>
	/// ロングタップボタン (NGUIの機能を使用しているButton)
	/// </summary>
	[SerializeField]
	LimitingDistanceClick messButton;

    /// <summary>
    /// BBSがリンクに変化したオブジェクトのプレハブ
    /// </summary>
    [SerializeField]
    GameObject BBSLinkPre;

    /// <summary>
    /// グループ招待オブジェクトプレハブ
    /// </summary>
    [SerializeField]
    GameObject GroupInvitePre;

	/// <summary>
	/// ロングタップボタンを押した時の出現するボタンのオブジェクト
	/// </summary>
	[SerializeField]
	GameObject actionButtonObj;

	/// <summary>
	/// ロングタップボタンを押した時の出現するボタン (NGUIの機能を使用しているButton)
	/// </summary>
	[SerializeField]
	LimitingDistanceClick userInfoButton;

	/// <summary>
	/// ロングタップボタンを押した時の出現するボタン (NGUIの機能を使用しているButton)
	/// </summary>
	[SerializeField]
	LimitingDistanceClick copyButton;

	/// <summary>
	/// ロングタップボタンを押した時の出現するボタン (NGUIの機能を使用しているButton)
	/// </summary>
	[SerializeField]
	LimitingDistanceClick reportButton;

	/// <summary>
	/// ロングタップボタンを押した時の出現するボタン (NGUIの機能を使用しているButton)
	/// </summary>
	[SerializeField]
	LimitingDistanceClick friendInviteButton;

	#endregion

	#region PrivateField
	// メッセージ本文
	MessageData data;

	//送信者の情報
	FriendData userData;

	/// <summary>
	/// This holds nameText, so UpdateUserInfo can pass the current userData to sObj.Update.
	/// </summary>
	StatusObjects sObj = new StatusObjects ();

	/// <summary>
	/// The owner supplies this callback. While it is null, LongTapAction and TapAction do nothing.
	/// </summary>
	System.Action closeActionButton;

	/// <summary>
	/// This is passed to ChatString.InsertStr together with "\n" and ' ' when laying out each text
	/// piece.
	/// </summary>
	int lineBreakNum = 40;
    /// <summary>
    /// True means the next long tap shows the menu. Each long tap flips it.
    /// </summary>
    bool isExit = true;
    #endregion

	#region publicMethod

	public void SetIcon ()
	{
		// This does nothing before Init and for rows without a sender.
		if (userData != null) {
			SetUserIconImage (iconImg, userData.iconId);
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="_userData">ユーザの情報</param>
	/// <param name="_data">メッセージ情報</param>
	/// <param name="_closeActionButton">行動ボタンが開いているときに閉じるようにするための関数 </param>
	public void Init (FriendData _userData, MessageData _data, System.Action _closeActionButton = null)
	{
		userData = _userData;
		data = _data;
		closeActionButton = _closeActionButton;
		sObj.userNameText = nameText;
		//名前部分があるならば
		if (nameText != null) {
			// Layouts without a name label skip this, and rows without a sender show an empty
			// name.
			nameText.text = userData==null?string.Empty:userData.userName;
		}
		// Each SettingMessageText call adds a new child object, so the text is built exactly once
		// per Init.
		SettingMessageText (data.message);

		//タイム
		timeText.text = data.updatedTime.Hour.ToString () + ":" + data.updatedTime.Minute.ToString ().PadLeft (2, '0');

		//アイコンがあるならば
		if (userData != null) {
			SetUserIconImage (iconImg, userData.iconId);
		}else{
			// Rows without a sender show no icon.
			iconImg.gameObject.SetActive(false);
		}
		//アクションボタンの組み込み
		if (longTapButton != null && userData!=null && userData.id != Singleton<UserDataController>.Instance.Id) {
			//行動ボタン管理
			CtrlUserInfoButton ();
			CtrlFriendInviteButton ();
			CtrlCopyButton ();
			CtrlReportButton ();

			//ロングタップボタンを押したら
			messButton.OnClick.AsObservable ().
				Where (_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).
				Subscribe (_ => {
					// The menu is reachable only when a long-tap button exists and the sender is
					// someone other than the local user, so own and sender-less messages get no
					// menu.
					LongTapAction ();
				}).AddTo (this);
		}
	}

	/// <summary>
	/// メッセージを改行して表示する処理
	/// </summary>
	/// <param name="message">表示する文章</param>
	private void SettingMessageText(string message)
	{
		//メッセージテキストの作成
		var messageObj = GameObject.Instantiate (messageTextPre);
		// Pieces are parented under the same object, so InitBBS can stack text and links in call
		// order.
		messageObj.transform.SetParent (messageTextParentObj.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform (messageObj, Vector3.one);
		string lastStr = ChatString.InsertStr (message, "\n", lineBreakNum, ' ');
		var text = messageObj.GetComponent<Text> ();
		text.text = lastStr;
	}

	void CtrlUserInfoButton ()
	{
		if (userInfoButton == null) {
			return;
		}
		if (userInfoButton.OnClick == null) {
			userInfoButton.OnClick = new LimitingDistanceClick.LimitClick ();
		}
		userInfoButton.OnClick.AsObservable ().
			Where (_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).
			Subscribe (_ => {
			// senderId is a string here and is parsed with Convert.ToInt64 for the profile
			// request.
			Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail (Convert.ToInt64 (data.senderId), PROFIEL_TYPE.NORMAL, string.Empty);
			actionButtonObj.SetActive (false);
		}).AddTo (this);
	}

	void CtrlFriendInviteButton ()
	{
		if (friendInviteButton == null) {
			return;
		}
		// FriendDic is keyed by string id, and the check runs once at setup. A sender who is
		// already a friend gets no request button.
		if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey (data.senderId)) {
			friendInviteButton.gameObject.SetActive (false);
			friendInviteButton.Interactible = false;
		} else {
			friendInviteButton.gameObject.SetActive (true);
			friendInviteButton.Interactible = true;
			if (friendInviteButton.OnClick == null) {
				friendInviteButton.OnClick = new LimitingDistanceClick.LimitClick ();
			}
			friendInviteButton.OnClick.AsObservable ().
				Where (_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).
				Subscribe (_ => {
					var logfeedController = Singleton<GameChatManager>.Instance.ctrlLogfeed;
					List<string> userIds = new List<string> ();
					// This sends a FRIEND_INVITE to this one sender. Success shows a fixed
					// confirmation popup. Failure shows the title and message passed to the error
					// callback.
					userIds.Add (userData.id.ToString ());
					logfeedController.SendInviteEvent (userIds, LOGFEED_TYPE.FRIEND_INVITE, "0", ()=>{
						Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("フレンド申請", "フレンド申請をしました。", ()=>{}, true, null);
					},
					(title,mess)=>{
						Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(title, mess, ()=>{}, true, null);
					});

					// The menu closes at once, before either result popup appears.
					actionButtonObj.SetActive (false);
				}).AddTo (this);
		}
	}

	void CtrlCopyButton ()
	{
		if (copyButton == null) {
			return;
		}

		// The four battle-invite chat types hide and disable copying.
		if (data.type == CHAT_TYPE.GROUP_BATTLE_INVITE || data.type == CHAT_TYPE.GROUP_END_BATTLE_INVITE ||
		   data.type == CHAT_TYPE.GUILD_BATTLE_INVITE || data.type == CHAT_TYPE.GUILD_END_BATTLE_INVITE) {
			//バトル招待タイプのメッセージはコピー機能不可
			copyButton.gameObject.SetActive (false);
			copyButton.Interactible = false;
		} else {
			if (copyButton.OnClick == null) {
				copyButton.OnClick = new LimitingDistanceClick.LimitClick ();
			}
			copyButton.OnClick.AsObservable ().
				Where (_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).
				Subscribe (_ => {
				// The raw message is copied, without the line breaks InsertStr added for display.
				ClipBoard.ExportString (data.message);
				actionButtonObj.SetActive (false);
			}).AddTo (this);
		}
	}

	/// <summary>
	/// メッセージ通報ボタンの処理
	/// </summary>
	void CtrlReportButton ()
	{
		if (reportButton == null) {
			return;
		}

		if (reportButton.OnClick == null) {
			reportButton.OnClick = new LimitingDistanceClick.LimitClick ();
		}
		reportButton.OnClick.AsObservable ().
            Where (_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).
			Subscribe (_ => {
			MakeReportPopup ();
			actionButtonObj.SetActive (false);
		}).AddTo (this);
	}

	void MakeReportPopup ()
	{
		var obj = GameObject.Instantiate (Singleton<ChatUIObject>.Instance.ReportPopupPre);
		obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
		var reportPopupController = obj.GetComponent<ReportPopupController> ();
		reportPopupController.Init (data);

		// Back and all UI input stay off for 0.3 s after the popup opens. The timer isn't tied to
		// this object, so input comes back even if the row is destroyed first.
		Singleton<BackButtonManager>.Instance.SetEneble (false);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble (false);
		//ここは文字が多いので報告の受付が始まるまでちょっとだけ待ってもらう
		Observable.Timer (TimeSpan.FromSeconds (0.3)).Subscribe (_ => {
			Singleton<BackButtonManager>.Instance.SetEneble (true);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble (true);
		});
	}

	//ロングタップしたら
	//アイコンボタン、メッセージボタンと同時に実行される
	public void LongTapAction ()
	{
		//何も値も入力されていないならば何も実行しない
		if (closeActionButton == null) {return;}
		//自分の入力欄が開いていることによるアイコン等の出てくる処理
		closeActionButton ();
		// Trace from the start: the first long tap calls closeActionButton once, shows the menu
		// and sets isExit to false. The second calls it twice, hides the menu and sets isExit to
		// true.
		if (!isExit) {
			closeActionButton();
		}
		actionButtonObj.SetActive (isExit);
		isExit = !isExit;
	}

	//タップしたら
	public void TapAction ()
	{
		//何も値も入力されていないならば何も実行しない
		if (closeActionButton == null) {return;}
		//自分の入力欄が開いていることによるアイコン等の出てくる処理
		closeActionButton ();
		// Unlike LongTapAction, this always hides the menu instead of toggling it.
		actionButtonObj.SetActive (false);
	}
	#endregion

	#region BBS
	public void InitBBS (FriendData _userData, MessageData _data, System.Action _closeActionButton = null)
	{
		userData = _userData;
		data = _data;
		closeActionButton = _closeActionButton;
		sObj.userNameText = nameText;
		//名前部分があるならば
		if (nameText != null) {
			// The setup matches Init, except that the body is built by MakeBBSMessage after the
			// icon.
			nameText.text = userData==null?string.Empty:userData.userName;
		}

		//タイム
		timeText.text = data.updatedTime.Hour.ToString () + ":" + data.updatedTime.Minute.ToString ().PadLeft (2, '0');

		//アイコンがあるならば
		if (userData != null) {
			SetUserIconImage (iconImg, userData.iconId);
		}else{
			iconImg.gameObject.SetActive(false);
		}

        MakeBBSMessage();

		//アクションボタンの組み込み
		if (longTapButton != null && userData != null && userData.id != Singleton<UserDataController>.Instance.Id) {
			//行動ボタン管理
			CtrlUserInfoButton ();
			CtrlFriendInviteButton ();
			CtrlCopyButton ();
			CtrlReportButton ();

			//ロングタップボタンを押したら
			messButton.OnClick.AsObservable ().
				Where (_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).
				Subscribe (_ => {
				LongTapAction ();
			}).AddTo (this);
		}
	}

    private void MakeBBSMessage()
    {
        string m = data.message;
        string exchange = ChatString.GetExchangeBBSUrl(data.message);
        // The loop interleaves the backslash-separated pieces of GetExchangeBBSUrl's result with
        // GetExceptBBSUrl's list, placing piece i and then entry i. Example: pieces "Hi " and "
        // see" with one entry give "Hi ", the link, " see". Empty pieces are skipped. Entries at
        // an index at or beyond the piece count are never placed.
        string[] exchangeList = exchange.Split('\\');
        List<string> exceptList = ChatString.GetExceptBBSUrl(m);
        for (int i = 0; i < exchangeList.Length; i++)
        {
            if (!string.IsNullOrEmpty(exchangeList[i]))
            {
                SettingMessageText(exchangeList[i]);
            }
            if (exceptList.Count > i)
            {
                MakeBBSLinkBase(exceptList[i]);
            }
        }
    }

    void MakeBBSLinkBase(string message)
    {
        var bbsLinkBase = GameObject.Instantiate(BBSLinkPre);
        bbsLinkBase.transform.SetParent(messageTextParentObj.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(bbsLinkBase, Vector3.one);
        var bbsLinkBaseCtrl = bbsLinkBase.GetComponent<BBSLinkBase>();
        // Each link object receives the message data and the same closeActionButton callback.
        bbsLinkBaseCtrl.Init(message, data, closeActionButton);
    }

	#endregion

	#region MasterChange
	public void InitMasterChange (MessageData _data)
	{
		// Clearing userData makes SetIcon and UpdateUserInfo no-ops for this row, and no menu is
		// wired.
		userData = null;
		data = _data;
		SettingMessageText (data.message);
		timeText.text = data.updatedTime.Hour.ToString () + ":" + data.updatedTime.Minute.ToString ().PadLeft (2, '0');
		iconImg.gameObject.SetActive (false);
	}
	#endregion

	#region GroupInvite

	public void InitGroupInvite (FriendData _userData, MessageData _data, System.Action _closeActionButton = null)
	{
		userData = _userData;
		data = _data;
		closeActionButton = _closeActionButton;
		sObj.userNameText = nameText;
		//名前部分があるならば
		if (nameText != null) {
			nameText.text = userData==null?string.Empty:userData.userName;
		}

		//タイム
		timeText.text = data.updatedTime.Hour.ToString () + ":" + data.updatedTime.Minute.ToString ().PadLeft (2, '0');

		//アイコンがあるならば
		if (userData != null) {
			SetUserIconImage (iconImg, userData.iconId);
		}else{
			iconImg.gameObject.SetActive(false);
		}

		//アクションボタンの組み込み
		if (longTapButton != null && userData != null && userData.id != Singleton<UserDataController>.Instance.Id) {
			//行動ボタン管理
			CtrlUserInfoButton ();
			CtrlFriendInviteButton ();
			CtrlCopyButton ();
			CtrlReportButton ();

			//ロングタップボタンを押したら
			messButton.OnClick.AsObservable ().
				Where (_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).
				Subscribe (_ => {
				LongTapAction ();
			}).AddTo (this);
		}

		// The invite card is the only child added under messageTextParentObj; no plain text piece
		// is made for this type.
		MakeInviteMessage ();
	}

	void MakeInviteMessage ()
	{
		var groupObj = GameObject.Instantiate (GroupInvitePre);
		groupObj.transform.SetParent (messageTextParentObj.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform (groupObj, Vector3.one);

		var groupInviteMessage = groupObj.GetComponent<GroupInviteMessageController>();
		groupInviteMessage.Init(data,userData);
	}
	#endregion

	/// <summary>
	/// 行動ボタンを閉じる
	/// </summary>
	public void CloseActionButtonObj ()
	{
		// This lets the owner hide the menu from outside, for example when another row opens.
		actionButtonObj.SetActive (false);
	}
	/// <summary>
	/// インターバルで呼び出す更新処理
	/// </summary>
	public void UpdateUserInfo ()
	{
		if (userData != null) {
			// Rows without a sender are skipped. For the rest, the icon id and name are re-checked
			// against userData.
			CheckNowIconId (userData.iconId);
			//アイコンと名前の情報が更新されているかのチェック(チャットディフォルトの名前が見えているFriendChat用)
			sObj.Update (userData);
		}
	}
}
