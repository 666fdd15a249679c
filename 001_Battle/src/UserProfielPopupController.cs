/*
 * Runs a user profile popup. Init takes the user and unit info controllers from the same
 * GameObject and initialises them with the user data. It then sets up the guild detail button,
 * lets CheckType show or hide the button groups and wire their clicks for the given PROFIEL_TYPE,
 * and hooks the close button. Handlers read the shared data, guildEvent and unitCamera fields when
 * clicked. The unit camera's depth is set to -50 while another popup covers the profile and to 100
 * when that popup goes, and Start moves the camera away whenever the depth is not positive. Close
 * hides the camera and removes the popup after its animation, and UpdateUI closes it and then
 * reruns the stored fetch.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using LitJson;
using BattleLobby;
using GuildChat;
using Guild;
using GuildData = Guild.GuildData;

/// <summary>
/// プロフィールウインドウ総合コントロール
/// </summary>
public class UserProfielPopupController : MonoBehaviourCustom
{
	/// <summary>
	/// カメラ
	/// </summary>
	public Camera unitCamera;

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	[SerializeField]
	private Button closeButton;

	//----------------------------------------------------------------------

	//通常・グループ申請時に表示
	[SerializeField]
	private GameObject friendInviteLabelObj;

	[SerializeField]
	private GameObject friendInviteButtonObj;

	[SerializeField]
	private Button friendInviteOKButton;

	[SerializeField]
	private Button friendInviteCancelButton;

	//----------------------------------------------------------------------

	//マルチ用
	[SerializeField]
	private GameObject multiButtonObj;

	[SerializeField]
	private Button multiMasterAppointButton;			//委譲ボタン

	[SerializeField]
	private Button kickButton;			//kickボタン

	//----------------------------------------------------------------------

	//通常時
	[SerializeField]
	private GameObject haveButtonObj;

	[SerializeField]
	private Button haveUnitButton;			//所持ユニットボタン

	[SerializeField]
	private Button haveIconButton;			//所持アイコンボタン

	//----------------------------------------------------------------------

	//unitDetailドロワー用
	[SerializeField]
	private UserUnitDataController userUnitData;
	
	//アクセサリーを保持 ドロワー用
	[SerializeField]
	private UserAccessoryDataController userAccessoryData;

	//武器を保持 ドロワー用
	[SerializeField]
	private UserWeaponDataController userWeaponData;

	//スキン所持 ドロワー用
	[SerializeField]
	private List<DetailLeaderSkinData> userSkinData;

	[SerializeField]
	private UserIconDataController userIconData;

	//所持ユニット一覧
	[SerializeField]
	private GameObject userUnitListPrefab;

	//所持アイコン一覧
	[SerializeField]
	private GameObject userIconListPrefab;

	//ギルド詳細ボタン
	[SerializeField]
	private Button GuildDetailButton;

	//ギルドボタン（黒いパネル）
	[SerializeField]
	private GameObject GuildButtonBlackPanel;

	//ギルドボタン（ボタン本体）
	[SerializeField]
	private GameObject GuildButtons;

	//ギルド承認ボタン
	[SerializeField]
	private Button GuildApproveButton;

	//ギルド解除ボタン
	[SerializeField]
	private Button GuildDiscardButton;

	//ギルド詳細ポップアップ
	[SerializeField]
	private GameObject guildDetailPopup;

	//ポップ用ANIM
	[SerializeField]
	private Animator anim;

	//---------------------------------------------------

	private UserProfielInfoController ctrlUserInfo;

	private UnitProfielInfoController ctrlUnitInfo;

	/// <summary>
	/// Set by Init and read at click time by the multi, have-item and guild detail handlers; the
	/// lambdas in CtrlHaveButton shadow it with a local named data, so they use this.data.
	/// </summary>
	private UserDetailData data;

	/// <summary>
	/// Only the guild overload of Init sets this; the approve and discard handlers do nothing while
	/// it is null.
	/// </summary>
	private UserDetailController.GuildInviteEvent guildEvent;

	/// <summary>
	/// Run by UpdateUI after Close; the guild overload of Init replaces the one set by the string
	/// overload so that the guild event is passed again.
	/// </summary>
	private UnityAction updateUI;

	//職業画像
	public List<Texture> jobIconList = new List<Texture>();

	/// <summary>
	/// With no camera, nothing is observed. Depth is checked every frame: a positive depth puts the
	/// camera back at its starting local position, and zero or below moves it to (999, 999, 999).
	/// For example, Close sets -50, which moves it away, and an error popup's close sets 100, which
	/// brings it back.
	/// </summary>
	private void Start()
	{
		if (unitCamera == null)
		{
			return;
		}

		var originPos = unitCamera.transform.localPosition;
		unitCamera.ObserveEveryValueChanged(camera => camera.depth)
			.Subscribe(depth =>
			{
				unitCamera.gameObject.transform.localPosition = depth > 0 ? originPos : new Vector3(999, 999, 999);
			})
			.AddTo(gameObject);
	}

	//プロフィールの初期化
	public void Init(UserDetailData _data, PROFIEL_TYPE type, string eventId = "")
	{
		// Data must be stored before CtrlGuildDetailButton, which reads data.isGuildJoin.
		data = _data;

		// Both info controllers must be on this same GameObject; otherwise GetComponent returns
		// null and the Init call throws.
		ctrlUserInfo = gameObject.GetComponent<UserProfielInfoController>();
		ctrlUserInfo.Init(data, type, this, Close);

		ctrlUnitInfo = gameObject.GetComponent<UnitProfielInfoController>();
		ctrlUnitInfo.Init(data, this);

		CtrlGuildDetailButton();

		//ステータスがフレンド申請・グループ申請ならボタン挿入
		CheckType(type, eventId);

		//バックボタン対応
		CtrlCloseButton();

		//強制再起動メソッド
		updateUI = () =>
		{
			// Fetches the user detail again with the same id, type and event id.
			Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(_data.id, type, eventId);
		};
	}

	/// <summary>
	/// ギルドプロフィールの初期化
	/// </summary>
	/// <param name="_data"></param>
	public void Init(UserDetailData _data, PROFIEL_TYPE type, UserDetailController.GuildInviteEvent _event)
	{
		// The string overload below is called with an empty event id, and its updateUI is replaced
		// right after.
		guildEvent = _event;

		//プレイヤー情報初期化
		Init(_data, type, string.Empty);

		//ギルド
		updateUI = () =>
		{
			Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(_data.id, type, _event);
		};
	}

	/// <summary>
	/// 切断用プロフィールウィンドウの時
	/// </summary>
	public void DisconnectInit()
	{
		// Only the invite label, the invite buttons and the multi buttons are toggled here; the
		// have-item and guild buttons keep the state they already had.
		ctrlUserInfo = gameObject.GetComponent<UserProfielInfoController>();
		ctrlUserInfo.DisconnectInit();

		ctrlUnitInfo = gameObject.GetComponent<UnitProfielInfoController>();
		ctrlUnitInfo.DisconnectInit();

		//インフォメーション
		friendInviteLabelObj.SetActive(false);
		friendInviteButtonObj.SetActive(false);

		//マルチ
		multiButtonObj.SetActive(true);

		// This path sets no data, so the leader handover and kick handlers do nothing here.
		CtrlMultiButton();

		//バックボタン
		CtrlCloseButton();
	}

	/// <summary>
	/// ステータスがフレンド申請・マルチならボタン挿入
	/// </summary>
	/// <param name="type"></param>
	private void CheckType(PROFIEL_TYPE type, string eventId)
	{
		// Every case sets the four groups (invite label, invite buttons, multi, have-item) and
		// wires handlers only for groups it shows; a type with no case changes nothing.
		switch (type)
		{
			//通常
			case PROFIEL_TYPE.NORMAL:

				friendInviteLabelObj.SetActive(false);
				friendInviteButtonObj.SetActive(false);
				multiButtonObj.SetActive(false);
				haveButtonObj.SetActive(true);

				//事項追加
				CtrlHaveButton();
				break;

			//フレンド申請
			case PROFIEL_TYPE.FRIEND_INVITE:

				friendInviteLabelObj.SetActive(true);
				friendInviteButtonObj.SetActive(true);
				multiButtonObj.SetActive(false);

				//事項追加
				CtrlFriendInviteButton(eventId);
				haveButtonObj.SetActive(false);
				break;

			//マルチ
			case PROFIEL_TYPE.MULTI:

				friendInviteLabelObj.SetActive(false);
				friendInviteButtonObj.SetActive(false);
				multiButtonObj.SetActive(true);

				//事項追加
				CtrlMultiButton();
				haveButtonObj.SetActive(true);

				CtrlHaveButton();
				break;

			//グループ
			case PROFIEL_TYPE.GROUP:

				friendInviteLabelObj.SetActive(false);
				friendInviteButtonObj.SetActive(false);
				multiButtonObj.SetActive(false);
				haveButtonObj.SetActive(true);

				CtrlHaveButton();
				break;

			//グループ申し込み
			case PROFIEL_TYPE.GROUP_INVITE:

				friendInviteLabelObj.SetActive(true);
				// The friend invite label is reused for group invites by replacing its text.
				friendInviteLabelObj.GetComponent<Text>().text = "グループへの入会申請が届いています。\n承認しますか？";
				friendInviteButtonObj.SetActive(true);
				multiButtonObj.SetActive(false);

				//グループ申請用にBTN変更
				CtrlGroupInviteButton(eventId);
				haveButtonObj.SetActive(false);
				break;

			//ギルド申請
			case PROFIEL_TYPE.GUILD_INVITE:

				friendInviteLabelObj.SetActive(false);
				friendInviteButtonObj.SetActive(false);
				multiButtonObj.SetActive(false);
				haveButtonObj.SetActive(true);

				CtrlHaveButton();

				//ギルドメンバー用ボタンがPROFILEの時だけ表示・それ以外は非表示
				GuildButtons.SetActive(true);
				GuildDetailButton.gameObject.SetActive(false);
				CtrlGuildButton();
				break;

			case PROFIEL_TYPE.GUILD_MEMBER:
				friendInviteLabelObj.SetActive(false);
				friendInviteButtonObj.SetActive(false);
				multiButtonObj.SetActive(false);
				haveButtonObj.SetActive(true);

				// Passing GUILD_MEMBER makes the icon list display-only, even on the user's own
				// profile.
				CtrlHaveButton(type);

				//ギルドメンバー用ボタンがPROFILEの時だけ表示・それ以外は非表示
				GuildButtonBlackPanel.SetActive(true);
				// The black panel covers the guild buttons, and this overrides the interactable
				// value that CtrlGuildDetailButton set from isGuildJoin earlier in Init.
				GuildDetailButton.interactable = false;
				break;
		}
	}

	/// <summary>
	/// エラーポップアップ生成
	/// </summary>
	/// <param name="title"></param>
	/// <param name="message"></param>
	private void MakeErrorPopup(string title, string message)
	{
		// The popup goes on the main UI canvas, and its close callback sets the camera depth back
		// to 100 to pair with the -50 set before it opens.
		var instance = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
		instance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);

		Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);

		ChatErrorPopup ctrlPopup = instance.AddComponent<ChatErrorPopup>();
		ctrlPopup.Init(title, message, () =>
		{
			unitCamera.depth = 100;
		});
	}

	/// <summary>
	/// フレンド数が上限だったら認証しない
	/// </summary>
	/// <returns><c>true</c>, if over friend count was ised, <c>false</c> otherwise.</returns>
	private bool IsOverFriendCount()
	{
		//フレンド数がサーバーから提供の最大数以上なら上限
		if (Singleton<ChatDataBase>.Instance.FriendDic.Count >= Singleton<UserDataController>.Instance.FriendMaxNum)
		{
			// Reaching the limit counts as over: with a maximum of 50, holding 50 friends already
			// blocks approval.
			return true;
		}

		return false;
	}

	/// <summary>
	/// フレンドリクエスト認証時のBTN
	/// </summary>
	void CtrlFriendInviteButton(string eventId)
	{
		//決定ボタンイベント
		(
			friendInviteOKButton.OnClickAsObservable()
								 .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
				// Accepting marks the event true, opens the friend list and closes. When full, the
				// camera is pushed back and an error popup shown, and the event status is left
				// unchanged.
				if (!IsOverFriendCount())
				{
					Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(eventId, true);
					Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.FRIEND);
					Close();
				}
				else
				{
					unitCamera.depth = -50;
					MakeErrorPopup("フレンド数上限エラー", "フレンド人数が上限に達しております。\nフレンド一覧よりフレンドを削除後\nもう一度、お試し下さい。");
				}
			})
			.AddTo(this);

		//キャンセルボタンイベント
		(
			friendInviteCancelButton.OnClickAsObservable()
									 .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
				// Declining marks the event false and closes the profile.
				Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(eventId, false);
				Close();
			})
			.AddTo(this);
	}

	/// <summary>
	/// グループ加入時のボタン
	/// </summary>
	/// <param name="eventId"></param>
	void CtrlGroupInviteButton(string eventId)
	{
		//決定ボタンイベント
		(
			friendInviteOKButton.OnClickAsObservable()
								 .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
				// Unlike the friend invite, no limit is checked before accepting.
				Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(eventId, true);
				Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.GROUP);
				Close();
			})
			.AddTo(this);

		//キャンセルボタンイベント
		(
			friendInviteCancelButton.OnClickAsObservable()
									 .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
				Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(eventId, false);
				Close();
			})
			.AddTo(this);
	}

	/// <summary>
	/// マルチで出た場合のBTN
	/// </summary>
	void CtrlMultiButton()
	{
		//委譲ボタンのイベント追加
		(
			multiMasterAppointButton.OnClickAsObservable()
									.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
				// Data is read when clicked, not when the handlers are wired, and Close is passed
				// as the callback to the leader handover and kick popups.
				if (data == null)
				{
					return;
				}

				//委譲ポップアップ生成
				PhotonSingleton<BattleLobbyManager>.Instance.MakeAppointmentLeaderPopup(data.id, Close);
			})
			.AddTo(this);

		(
			kickButton.OnClickAsObservable()
					  .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
				if (data == null)
				{
					return;
				}

				//キックポップアップ生成
				PhotonSingleton<BattleLobbyManager>.Instance.MakeUserKickPopup(data.id, Close);
			})
			.AddTo(this);
	}

	/// <summary>
	/// グループ用ボタン（表示はするが動作未実装）
	/// </summary>
	void CtrlGroupButton()
	{
		//委譲ボタンのイベント追加
		(
			multiMasterAppointButton.OnClickAsObservable()
									.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
			})
			.AddTo(this);

		(
			kickButton.OnClickAsObservable()
					  .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
			})
			.AddTo(this);
	}

	/// <summary>
	/// 個人情報ボタン
	/// </summary>
	void CtrlHaveButton(PROFIEL_TYPE type = PROFIEL_TYPE.NORMAL)
	{
		(
			haveUnitButton.OnClickAsObservable()
						  .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
				// The camera is pushed back before the ready check; if CheckPlayerReady returns
				// true the click stops here, and the callback passed to it sets the depth back to
				// 100.
				unitCamera.depth = -50;
				var lobbyString = new LobbyString();
				if (lobbyString.CheckPlayerReady(() =>
				{
					unitCamera.depth = 100;
				}))
				{
					return;
				}

				//成功
				StartCoroutine(
					openHaveInfo("unit", data.id, (JsonData json) =>
					{
						//UnitDataを突っ込む
						userUnitData.SetData(json["unit_data"]);
						//アクセサリーを突っ込む
						userAccessoryData.SetData(json["accessory_data"]);
						//武器を突っ込む
						userWeaponData.SetData(json["weapon_data"]);
						//スキンを突っ込む
						userSkinData = DetailLeaderSkinData.SerializeList(json["skin_data"]);

						//スキンを変換して渡す
						var dictonary = userSkinData
							.ToLookup(item => item.unit_id)
							.ToDictionary(x => x.Key, x => x.Select(xx => xx.skin_id).ToList());

						//所持情報一覧配布
						var data = new ProfileUnitListController.Data(
							userUnitData.Data,
							userAccessoryData.Data,
							userWeaponData.Data,
							dictonary,
							() =>
							{
								// Before this, skins were grouped by unit id: entries (unit 1,
								// skin 3), (1, 5) and (2, 7) give {1: [3, 5], 2: [7]}. On closing
								// the list, the camera is restored only if it still exists.
								if (unitCamera != null)
								{
									unitCamera.depth = 100;
								}
							});

						//所持ユニット一覧生成
						var instance = (GameObject)Instantiate(userUnitListPrefab);
						// The list is attached to the root transform, not under this popup.
						instance.transform.SetParent(this.transform.root);

						//自分のデータならfalse
						data.isOtherUser = this.data.id != Singleton<UserDataController>.Instance.Id;

						//インスタンス
						Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);

						//リスト生成
						var ctrlUserIcon = instance.GetComponent<ProfileUnitListController>();
						// Create builds the list from the data before Observe wires its events.
						ctrlUserIcon.Create(data);
						ctrlUserIcon.Observe();
					})
				);
			})
			.AddTo(this);

		(
			haveIconButton.OnClickAsObservable()
						  .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		)
			.Subscribe(_ =>
			{
				// Same ready check and camera handling as the unit button.
				unitCamera.depth = -50;
				var lobbyString = new LobbyString();
				if (lobbyString.CheckPlayerReady(() =>
				{
					unitCamera.depth = 100;
				}))
				{
					return;
				}

				//成功
				StartCoroutine(
					openHaveInfo("icon", data.id, (JsonData json) =>
					{
						//アイコンを格納
						userIconData.SetData(json["icon_data"]);

						//情報を格納
						var data = new IconListController.Data(userIconData.Data, Convert.ToInt32(this.data.iconId), this.data.id == Singleton<UserDataController>.Instance.Id);
						if (type == PROFIEL_TYPE.GUILD_MEMBER)
						{
							//ギルドメンバーだったら表示だけ
							data.isMyList = false;
						}

						//アイコン一覧生成
						var instance = (GameObject)Instantiate(userIconListPrefab);
						//閉じた時のコールバック
						data.closeCallback = () =>
						{
							if (unitCamera != null)
							{
								unitCamera.depth = 100;
							}
							// When the list closes, the camera is restored first and then the list
							// is removed at once.
							DestroyImmediate(instance);
						};

						instance.transform.SetParent(this.transform.root);

						//生成されたオブジェクトのrectを初期化
						Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);
						// With sizeDelta set to zero, the list's size comes from its anchors
						// alone.
						instance.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

						//リスト生成
						var ctrlUserIcon = instance.GetComponent<IconListController>();
						ctrlUserIcon.IconChangeCallback = (iconId) =>
						{
							//もし相手のものであれば
							if (this.data.id != Singleton<UserDataController>.Instance.Id)
							{
								// Picks made on another user's profile are ignored, and only the
								// own profile saves an icon change to the server.
								return;
							}

							//サーバーにアイコン変更処理（セーブ）
							Singleton<UserDataController>.Instance.SavePlayerIcon(
								iconId,
								null
							);
						};

						//一覧を作成
						ctrlUserIcon.Create(data);

						//リストでイベントを作る
						ctrlUserIcon.Observe();
					})
				);
			})
			.AddTo(this);
	}

	/// <summary>
	/// The approve and discard buttons pass this controller to guildEvent's approve or disApprove;
	/// these subscriptions are bound to the GameObject.
	/// </summary>
	void CtrlGuildButton()
	{
		//ギルド承認ボタンのイベント追加
		GuildApproveButton.OnClickAsObservable()
						  .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
						  .Subscribe(_ =>
		{
			//チェックで引っ掛かったら処理終了
			if (guildEvent == null)
			{
				return;
			}

			//承認BTNを押したら、承認コールバック
			guildEvent.approve(this);
		})
		.AddTo(gameObject);

		//ギルド拒否ボタンのイベント追加
		GuildDiscardButton.OnClickAsObservable()
						  .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
						  .Subscribe(_ =>
		{
			//チェックで引っ掛かったら処理終了
			if (guildEvent == null)
			{
				return;
			}

			//非承認BTNを押したら、非承認コールバック
			guildEvent.disApprove(this);
		})
		.AddTo(gameObject);
	}

	/// <summary>
	/// ギルドボタン
	/// </summary>
	void CtrlGuildDetailButton()
	{
		//ギルドボタンの制御
		GuildDetailButton.interactable = data.isGuildJoin;

		// After the ready check a loading screen starts and the guild detail is fetched for
		// data.id. On success the loading screen is removed, and the camera returns when the popup
		// is destroyed outside a scene change. On error the camera and loading screen are reset at
		// once.
		GuildDetailButton.OnClickAsObservable()
						  .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
						  .Subscribe(_ =>
		{
			unitCamera.depth = -50;
			var lobbyString = new LobbyString();
			if (lobbyString.CheckPlayerReady(() =>
			{
				unitCamera.depth = 100;
			}))
			{
				return;
			}

			//ここまで処理が来たら読込画面開始
			//読み込みの時だけ呼び出す、完了・エラー時には破棄
			Observable.Return(new GuildDetailPopup(guildDetailPopup))
			//データを待つ
					  .SelectMany(popup =>
				popup.CreateInviteRequestPopupAsObservable(data.id)
			)
			//呼び出しのデータ変更時
			.Subscribe(model =>
			{
				//削除時
				model.popupObj.OnDestroyAsObservable()
					.Where(__ => !Singleton<GameSceneManager>.Instance.isChanging)
					.Subscribe(__ =>
				{
					unitCamera.depth = 100;
				}).AddTo(gameObject);

				//生成した際に読込画面除去
				GuildDetailPopup.DestroyLoading();

			}, ex =>
			{
				//エラー時に消して
				unitCamera.depth = 100;
				GuildDetailPopup.DestroyLoading();
			});

		}).AddTo(gameObject);
	}

	/// <summary>
	/// 所持ユニット確認時の情報を入手する（共通なので部分出し）
	/// エラー時にはコールバックは呼ばれません
	/// </summary>
	private IEnumerator openHaveInfo(string urllast, long id, Action<JsonData> callback)
	{
		// For example, "unit" gives api/chat/get/unit, which is appended to the server program
		// path and sent with get_uid set to the user id.
		string url = "api/chat/get/" + urllast;

		var queryParam = new Dictionary<string, string>();
		queryParam.Add("get_uid", id.ToString());

		//インジケーター
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		//ここで取ってくる
		var res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + url, queryParam, true, true, null, true);
		// Checks once per frame until the download is done.
		while (!res.IsDone)
		{
			yield return 0;
		}

		//インジケーター
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		//エラーチェック
		if (res.Error != null)
		{
			// On error the loading window has already been removed and the callback is not called.
			yield break;
		}

		//後はコールバックで返す
		callback(res.JsonData["data"]);
	}

	/// <summary>
	/// ユーザープロフィール終了
	/// </summary>
	private void CtrlCloseButton()
	{
		//ボタンを押したときの処理
		closeButton.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.First()
			.Subscribe(_ =>
			{
				// First() lets the close button fire once; after closing, the last back-button
				// event is removed.
				Close();

				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			})
			.AddTo(this);
	}

	/// <summary>
	/// 削除時の動き
	/// </summary>
	public void Close()
	{
		// Order: the camera is pushed back, then the unit info closes, then the destroy coroutine
		// starts.
		if (unitCamera != null)
		{
			unitCamera.depth = -50;
		}

		ctrlUnitInfo.Close();

		StartCoroutine(CloseCoroutine());
	}

	/// <summary>
	/// 閉じる処理
	/// </summary>
	IEnumerator CloseCoroutine()
	{
		// The back button stays disabled for 0.3 seconds while the popup animates out, then is
		// enabled again.
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		//アニメーション付きで消す
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
		{
			if (gameObject != null)
			{
				// Destroyed only after the closing animation finishes.
				Destroy(gameObject);
			}
		});

		yield return new WaitForSeconds(0.3f);

		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	/// <summary>
	/// 各システムが使用する強制再起動ファンクション
	/// </summary>
	public void UpdateUI()
	{
		// Close starts removing this popup, then the stored fetch reruns.
		Close();

		if (updateUI != null)
		{
			updateUI();
		}
	}

	/// <summary>
	/// Pairs a guild with a request id; no constructor sets requestId, so it stays 0 unless
	/// assigned.
	/// </summary>
	public class TempGuildData
	{
		public GuildData guild;
		public long requestId;

		public TempGuildData(GuildData data)
		{
			guild = data;
		}

		public TempGuildData()
		{
		}
	}
}
