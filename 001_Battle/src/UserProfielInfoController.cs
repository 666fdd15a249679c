/*
 * Shows another user's profile in a popup and runs its friend invite and remove buttons. Init
 * copies a UserDetailData into the texts, stamina slider, icons and event history list, then
 * checks ChatDataBase.FriendDic every frame to keep the friend label and buttons in step. Start
 * sets up the button handlers, and those handlers read the data and closePopup that Init stores,
 * so Init must run before any click. While a popup is open, unitCamera.depth is set to -50, and it
 * goes back to 100 when the popup's button is pressed. Start also watches the local user's IconId
 * and refreshes the shown icon when this profile is the user's own.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class UserProfielInfoController:ChatUIBase
{
	[SerializeField]
	Camera unitCamera;
	[SerializeField]
	Text userNameText;
	[SerializeField]
	Text mrText;
	[SerializeField]
	Text lastLoginText;
	[SerializeField]
	Text commentText;
	[SerializeField]
	GameObject commentScrollbarObj;
	[SerializeField]
	RawImage iconImg;
	[SerializeField]
	RawImage jobTypeImg;
	[SerializeField]
	Text staminaText;
	[SerializeField]
	Slider staminaSlider;
	[SerializeField]
	Button friendInviteButton;
	[SerializeField]
	Button friendRemoveButton;
	[SerializeField]
	GameObject noCommentObj;
	[SerializeField]
	GameObject friendLabelObj;

	[SerializeField]
	GameObject eventHistoryContent;
	[SerializeField]
	GameObject eventHistoryLabelObj;
	[SerializeField]
	GameObject eventHistoryBase;
	[SerializeField]
	GameObject scrollbarObj;
	[SerializeField]
	GameObject eventhistoryBlockObj;

	UserDetailData data;
	Action closePopup;


	void Start ()
	{
		// The invite closures share isOffer. It becomes true when a request is sent and goes back
		// to false only when the result popup is closed, so the Where filter drops repeat clicks
		// until then.
		bool isOffer = false;
		//フレンド申請ボタン
		friendInviteButton.OnClickAsObservable()
			.Where(_=> !isOffer && Singleton<GameUIManager>.Instance.IsButtonPushOk())
				.Subscribe (_ => {
			// When the friend list is full, no request is sent and isOffer stays false.
			if (IsOverFriendCount() == false) {
				isOffer = true;

				var ids = new List<string>();
				ids.Add(data.id.ToString());
				Singleton<GameChatManager>.Instance.ctrlLogfeed.SendInviteEvent(ids, LOGFEED_TYPE.FRIEND_INVITE, "0", () => 
				                                      {
					//申請成功
					unitCamera.depth = -50;
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup ("フレンド申請", "フレンド申請をしました。", () => 
					                                     {
						// Unity reports a destroyed camera as null, so this check covers a popup
						// closed after the profile has gone.
						if (unitCamera != null) {
							unitCamera.depth = 100;
						}
						isOffer = false;
					});
				},(title,mess) =>
				{
					//申請失敗
					unitCamera.depth = -50;
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(title, mess, () => 
				                                 {
						if (unitCamera != null) {
							unitCamera.depth = 100;
						}
						isOffer = false;
					});	
				});
			}else{
				//上限エラー
				unitCamera.depth = -50;
				MakeErrorPopup("フレンド数上限エラー", "フレンド人数が上限に達しております。\nフレンド一覧よりフレンドを削除後\nもう一度、お試し下さい。");
			}
		}).AddTo (this);

		//フレンド申請解除ボタン
		friendRemoveButton.OnClickAsObservable()
			.Subscribe (_ => {
			unitCamera.depth = -50;
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", "フレンドを解除します。\nよろしいですか？", "はい", "いいえ", () => 
			                                             {
				// Right after removal the profile closes through the closePopup callback given to
				// Init.
				Singleton<GameChatManager>.Instance.ctrlFriend.RemoveFriend(data.id.ToString());
				if (unitCamera != null) {
					unitCamera.depth = 100;
				}
				closePopup();
			}, () => 
			                                             {
				if (unitCamera != null) {
					unitCamera.depth = 100;
				}
			});
		}).AddTo (this);

		// ObserveEveryValueChanged polls IconId once per frame. The filter lets a change through
		// only when this profile belongs to the local user, and the subscription ends with the
		// game object.
		Singleton<UserDataController>.Instance.ObserveEveryValueChanged(x => x.IconId)
			.Where(_ => (data != null && data.id == Singleton<UserDataController>.Instance.Id))
				.Subscribe(iconId => 
                         {
			SingletonMonoBehaviour<HeaderController>.Instance.LoadHeaderIcon();
			Singleton<MultiPropertyManager>.Instance.SetUserIconID();
			data.iconId = iconId.ToString();
			SetUserIcon(iconId.ToString());
		}).AddTo (gameObject);
	}

	public void Init(UserDetailData _data, PROFIEL_TYPE type, UserProfielPopupController _ctrlPopup, Action _closePopup)
	{
		data = _data;
		closePopup = _closePopup;
		userNameText.text = data.userName;
		mrText.text = data.multiRank;
		staminaText.text = data.stamina.ToString() + "/" + data.maxStamina.ToString();
		// For example, stamina 30 of 120 gives 0.25. A maxStamina of 0 shows a full bar instead of
		// dividing by zero.
		staminaSlider.value = (data.maxStamina == 0) ? 1 : (float)data.stamina / (float)data.maxStamina;
		SetUserIconImage(iconImg, data.iconId);

		// The comment area starts hidden and is shown only for a non-empty comment; noCommentObj
		// is left as it is otherwise.
		commentScrollbarObj.SetActive(false);
		if (!string.IsNullOrEmpty(data.comment)) {
			noCommentObj.SetActive(false);
			commentText.gameObject.SetActive(true);
			commentText.text = data.comment;
			commentScrollbarObj.SetActive (true);
		}

		// Invite-type profiles and the user's own profile hide both friend buttons. The per-frame
		// handler tests the same condition so they stay hidden.
		if (type == PROFIEL_TYPE.FRIEND_INVITE ||
			type == PROFIEL_TYPE.GUILD_INVITE || 
			Singleton<UserDataController>.Instance.Id == _data.id) {
			friendInviteButton.gameObject.SetActive(false);
			friendRemoveButton.gameObject.SetActive(false);
		}

		// If SerchUserDic has an entry for this id, that entry is passed instead of data. In both
		// cases the seconds are current time minus data.updatedTime.
		if(Singleton<ChatDataBase>.Instance.SerchUserDic.ContainsKey(data.id.ToString()))
		{
			Singleton<ChatDataBase>.Instance.CheckElapsedTime(lastLoginText, Singleton<ChatDataBase>.Instance.SerchUserDic[data.id.ToString()], Singleton<GameDataManager>.Instance.GetCurrentDateTime().Subtract (data.updatedTime).TotalSeconds);
		}else
		{
			Singleton<ChatDataBase>.Instance.CheckElapsedTime(lastLoginText, data, Singleton<GameDataManager>.Instance.GetCurrentDateTime().Subtract (data.updatedTime).TotalSeconds);
		}

		SetJobTypeIcon();
		MakeEventHistoryList();

		// Reading FriendDic each frame lets the label and buttons follow friend changes made
		// elsewhere, such as RemoveFriend above.
		this.UpdateAsObservable()
			.Subscribe(_ =>
			           {
			bool isf = Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(data.id.ToString());
				friendLabelObj.SetActive(isf);
			if (type == PROFIEL_TYPE.FRIEND_INVITE ||
				type == PROFIEL_TYPE.GUILD_INVITE || 
				Singleton<UserDataController>.Instance.Id == _data.id) {return;		}
			friendInviteButton.gameObject.SetActive(!isf);
			friendRemoveButton.gameObject.SetActive(isf);
		});
	}

	/// <summary>
	/// Blanks every text, hides both friend buttons and the friend label, and shows the
	/// empty-history block.
	/// </summary>
	public void DisconnectInit()
	{
		userNameText.text = string.Empty;
		mrText.text = string.Empty;
		staminaText.text = string.Empty;
		lastLoginText.text = string.Empty;
		staminaSlider.value = 0;
		commentScrollbarObj.SetActive(false);
		noCommentObj.SetActive(false);

		commentText.gameObject.SetActive(false);
		commentText.text = string.Empty;
		commentScrollbarObj.SetActive(false);
		friendLabelObj.SetActive(false);
		friendInviteButton.gameObject.SetActive(false);
		friendRemoveButton.gameObject.SetActive(false);
		jobTypeImg.texture = null;
		eventhistoryBlockObj.SetActive(true);
	}

	void SetJobTypeIcon()
	{
		// D4 pads to four digits, so a favoriteType of 7 gives
		// "/Image/icon/job_mini/jo0007_mini_tex".
		string iconPath = String.Format ("/Image/icon/job_mini/jo{0:D4}_mini_tex", data.favoriteType);
		var ctrl = jobTypeImg.gameObject.GetComponent<UIAssetLoadController>();
		// The loader component is reused, and added only the first time.
		if (ctrl == null) ctrl = jobTypeImg.gameObject.AddComponent<UIAssetLoadController>();
		ctrl.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
		ctrl.DestroyAssetLoadParentObj ();
		ctrl.Load (iconPath, false);
	}

	public void SetUserIcon(string iconId)
	{
		SetUserIconImage(iconImg, iconId);
	}

	void MakeEventHistoryList()
	{
		// With no history, the placeholder block is shown instead of the scroll list.
		if (data.history.Count == 0) {
			scrollbarObj.SetActive(false);
			eventhistoryBlockObj.SetActive(true);
			return;
		}

		scrollbarObj.SetActive(true);
		eventhistoryBlockObj.SetActive(false);
		for(var i = 0; i < data.history.Count; i++)
		{
			// Each entry is cloned from eventHistoryBase. SetParent keeps the world transform by
			// default, so position and scale are reset to sit at the content's origin at unit
			// size. A clone without a Text component stays blank.
			var addObj = (GameObject)GameObject.Instantiate(eventHistoryBase);
			addObj.transform.SetParent (eventHistoryContent.transform);
			addObj.transform.localPosition = Vector3.zero;
			addObj.transform.localScale = Vector3.one;
			var text = addObj.transform.GetComponent<Text>();
			if(text != null)
			{
				text.text = data.history[i];
			}
		}
	}

	void MakeErrorPopup (string title, string message)
	{
		// The error popup prefab is loaded from Resources and placed on the UI canvas, and its
		// close callback sets the camera depth back to 100.
		var popupObj = (GameObject)GameObject.Instantiate(Resources.Load("Popup01Medium"));
		popupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popupObj, Vector3.one);
		ChatErrorPopup popupController = popupObj.AddComponent<ChatErrorPopup>();
		popupController.Init(title, message, () => {
			unitCamera.depth = 100;
		});
	}

	/// <summary>
	/// フレンド人数が上限に達しているかどうか
	/// </summary>
	/// <returns><c>true</c>, if over friend count was ared, <c>false</c> otherwise.</returns>
	bool IsOverFriendCount ()
	{
		// Returns true once the friend count reaches the limit. With FriendMaxNum 50, exactly 50
		// friends already blocks a new invite.
		var dic = Singleton<ChatDataBase>.Instance.FriendDic;
		if (dic.Count >= Singleton<UserDataController>.Instance.FriendMaxNum) {
			return true;
		}
		return false;
	}
}
