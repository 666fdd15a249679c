/*
 * Runs the guild top screen. It finds facility objects under the background by name, wires up
 * their buttons, and keeps their labels and balloons in step with the shared game data singletons.
 * Init must run first: it calls SetButtonPosition, which rebinds several public Text and
 * GameObject fields to the children it finds, and only then calls Set, so Set writes into those
 * rebound objects. Most taps start a coroutine that disables the back button, shows a small
 * loading window, polls a server request each frame, refreshes through Set and opens a popup.
 * Update re-checks the mission balloon every frame, and OnJoinedLobby finishes the quest-room flow
 * that the QuestRoom button starts with a Photon connect.
 */
namespace Guild
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Nothing here runs until Init is called; all field rebinding and button subscriptions happen
	/// inside it.
	/// </summary>
	public class GuildTopController : MonoBehaviourCustom
	{
		/// <summary>
		/// These are relative API paths; each request appends one to GetServerProgramPath().
		/// </summary>
		private const string guildMessageUrl = "api/guild/message/list";

		private const string guildApplicantUrl = "api/guild/request/list/guild";

		/// <summary>
		/// The treasure check and guild update requests send no query, while the message and
		/// applicant lists send guild_id.
		/// </summary>
		private const string checkTreasureUrl = "api/guild/treasure/get";
		
		private const string GetApplicantUrl = "api/guild/request/list/guild";

		private const string UpdateGuildUrl = "api/guild/update";

		/// <summary>
		/// Header buttons subscribed in Init: GuildMission opens the mission popup and
		/// GuildDetailBtn opens the guild detail popup.
		/// </summary>
		public Button GuildMission, GuildDetailBtn;

		/// <summary>
		/// アナウンス
		/// </summary>
		public Button AnnounceBtn;

		/// <summary>
		/// Opens the same hint popup that GuildTopHintCoroutine shows on entry.
		/// </summary>
		public Button HintBtn;

		/// <summary>
		/// アナウンス風船
		/// </summary>
		public GameObject AnnounceBalloon;

		/// <summary>
		/// メンバーボードの人数
		/// </summary>
		public Text MemberBoardText;

		/// <summary>
		/// ギルド宝箱レベル
		/// </summary>
		public Text GuildTreasureLvText;

		/// <summary>
		/// ギルド宝箱新着風船
		/// </summary>
		public GameObject GuildTreasureBalloon;

		/// <summary>
		/// ギルド宝箱チケット数表示風船
		/// </summary>
		public GameObject GuildTreasureValueBalloon;

		/// <summary>
		/// ギルド宝箱チケット数
		/// </summary>
		public Text GuildTreasureValueBalloonText;

		/// <summary>
		/// ギルド拠点レベル
		/// </summary>
		public Text GuildBaseLvText;

		/// <summary>
		/// ギルド拠点風船
		/// </summary>
		public GameObject GuildBaseBalloon;

		/// <summary>
		/// ギルドミッション風船
		/// </summary>
		public GameObject GuildMissionBalloon;

		/// <summary>
		/// ギルドミッション数
		/// </summary>
		public Text GuildMissionBalloonText;

		/// <summary>
		/// 施設研究ポイント数
		/// </summary>
		public Text ServicesPointNumText;

		/// <summary>
		/// 施設研究ポイントアイコン
		/// </summary>
		public RawImage PointIcon;

		/// <summary>
		/// 背景
		/// </summary>
		public GameObject BackGround;

		/// <summary>
		/// 次元の城ロックオブジェクト
		/// </summary>
		public GameObject DimensionLockObj;

		/// <summary>
		/// 次元の城背景を切り替えるAnim
		/// </summary>
		public GameObject TopBasePre;

		/// <summary>
		/// GuildTreasureLvTextをBalloon下に配置しているのでフォントを設定できません。
		/// そのためGuildTopに一時的にフォントを持っておきます。
		/// </summary>
		public Font TextFont;

		/// <summary>
		/// 広告ラボの画像sprite配列
		/// </summary>
		public Sprite[] LaboSprite = new Sprite[6];

		/// <summary>
		/// Refreshes labels and balloons from GameDataManager; Init calls it, and so do the
		/// treasure, announcement and member board coroutines after their requests, so it must stay
		/// safe to repeat.
		/// </summary>
		public void Set()
		{
			//研究施設ポイント数設定
			this.ServicesPointNumText.text = "×" + Singleton<GameDataManager>.Instance.userData.ContributePoint.ToString();
			//ギルド拠点のレベル
			this.GuildBaseLvText.text = "ベース Lv." + Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].level.ToString();
			//メンバー人数設定
			this.MemberBoardText.text = "メンバーボード" + Singleton<GameDataManager>.Instance.userGuildData.Data.user_num.ToString() + "/" + Singleton<GameDataManager>.Instance.userGuildData.Data.user_max;
			// When the ticket log flag is set, the new-arrival balloon wins and the count balloon
			// is hidden, so the two never show together.
			if (Singleton<GameDataManager>.Instance.user_guild_ticket_log)
			{
				this.GuildTreasureValueBalloon.SetActive(false);
				this.GuildTreasureBalloon.SetActive(true);
			}
			else
			{
				this.GuildTreasureBalloon.SetActive(false);
				// The count balloon is hidden when the player holds no entry for the configured
				// treasure ticket item.
				if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, GMSingleton<GameManager>.Instance.Config.serverConfig.guild_treasure_item_id) != null)
				{
					// Counts are capped for display: 150 shows "99+", 0 or less hides the balloon,
					// and 42 shows "42".
					if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, GMSingleton<GameManager>.Instance.Config.serverConfig.guild_treasure_item_id).num > 99)
					{
						this.GuildTreasureValueBalloon.SetActive(true);
						this.GuildTreasureValueBalloonText.text = "99+";
					}
					else if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, GMSingleton<GameManager>.Instance.Config.serverConfig.guild_treasure_item_id).num < 1)
					{
						this.GuildTreasureValueBalloon.SetActive(false);
					}
					else
					{
						this.GuildTreasureValueBalloon.SetActive(true);
						this.GuildTreasureValueBalloonText.text = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, GMSingleton<GameManager>.Instance.Config.serverConfig.guild_treasure_item_id).num.ToString();
					}
				}
				else
				{
					this.GuildTreasureValueBalloon.SetActive(false);
				}
			}

			//プレイヤーイベント開催前は、ギルドレイドをロック
			if (!Singleton<GameDataManager>.Instance.guildRaidData.IsOpenGuildRaid())
			{
				// Locked while the guild raid isn't open; Set is also what clears the lock once
				// the raid opens, since SetButtonPosition only ever turns it on.
				this.DimensionLockObj.SetActive(true);
			}
			else
			{
				this.DimensionLockObj.SetActive(false);
			}
			//ギルド拠点の申請者風船
			if (Singleton<GameDataManager>.Instance.user_guild_join_request_count > 0)
			{
				// The base balloon follows the pending join request count; any count above zero
				// shows it.
				this.GuildBaseBalloon.SetActive(true);
			}
			else
			{
				this.GuildBaseBalloon.SetActive(false);
			}
			//ギルドミッション未受け取り数
			CheckBalloon();
		}

		void Update()
		{
			// Unity calls Update every frame, so the mission balloon follows changes to
			// guildCompCount without waiting for a Set call.
			CheckBalloon();
		}

		/// <summary>
		/// ギルドミッション風船
		/// </summary>
		public void CheckBalloon()
		{
			//ギルドミッション未受け取り数
			if (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0 && Singleton<GameDataManager>.Instance.missionData.guildCompCount > 0)
			{
				// Shown only when the guild id is non-zero and at least one guild mission is
				// complete but unclaimed; the raw count is shown, with no 99+ cap as the treasure
				// balloon has.
				this.GuildMissionBalloon.SetActive(true);
				this.GuildMissionBalloonText.text = Singleton<GameDataManager>.Instance.missionData.guildCompCount.ToString();
			}
			else
			{
				this.GuildMissionBalloon.SetActive(false);
			}
		}

		/// <summary>
		/// 個別施設ボタン
		/// </summary>
		private void SetButtonPosition()
		{
			// Walks every active Transform under BackGround, BackGround included, and dispatches
			// on facility names; the inner loops pass true so inactive children such as hidden
			// balloons and lock panels are still found.
			foreach (Transform transform in BackGround.transform.GetComponentsInChildren<Transform>())
			{
				if (transform.name == "Laboratory")
				{
					foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
					{
						if (child.name == "HavePoint")
						{
							// The laboratory's point display is forced visible.
							child.gameObject.SetActive(true);
						}
						else if (child.name == "NameText")
						{
							child.GetComponent<Text>().font = this.TextFont;
							child.GetComponent<Text>().text = "施設研究所";
						}
						else if (child.name == "PointIcon")
						{
							// Rebinds PointIcon and ServicesPointNumText to the laboratory's
							// children, so Set's point count lands on this facility.
							this.PointIcon = child.GetComponent<RawImage>();
							GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.PointIcon, 15, 1);
						}
						else if (child.name == "ValueText")
						{
							this.ServicesPointNumText = child.GetComponent<Text>();
							this.ServicesPointNumText.font = this.TextFont;
						}
						else if (child.name == "BtnImage")
						{
							// Every tap handler in this class ignores multi-touch (two or more
							// fingers) and taps while Escape is held; AddTo(this) ties each
							// subscription's lifetime to this component.
							child.GetComponent<Button>().OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
							{
								//ボタン音
								Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
								//研究施設
								GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildLaboPre);
								// Facility popups go under the UIController content layer, while
								// notices and result popups elsewhere in this class go directly
								// under the Canvas.
								obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
								Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
								obj.GetComponent<GuildLaboUIController>().Init();
							}).AddTo(this);
						}
						else if (child.name == "Label")
						{
							child.GetComponent<Text>().font = this.TextFont;
						}
					}
				}
				else if (transform.name == "MemberBoard")
				{
					foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
					{
						if (child.name == "NameText")
						{
							// This rebinding is what makes Set's member count text appear on the
							// board.
							this.MemberBoardText = child.GetComponent<Text>();
							this.MemberBoardText.font = this.TextFont;
						}
						else if (child.name == "BtnImage")
						{
							child.GetComponent<Button>().OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
							{
								//ボタン音
								Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
								//メンバーボード
								StartCoroutine(UpdateGuildData());
							}).AddTo(this);
						}
					}
				}
				else if (transform.name == "GuildTreasure")
				{
					foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
					{
						if (child.name == "NameText")
						{
							child.GetComponent<Text>().font = this.TextFont;
							child.GetComponent<Text>().text = "ユニオントレジャー";
						}
						else if (child.name == "Balloon")
						{
							// Both treasure balloons are rebound so the visibility logic below and
							// in Set targets these children.
							GuildTreasureBalloon = child.gameObject;
						}
						else if (child.name == "ValueBalloon")
						{
							GuildTreasureValueBalloon = child.gameObject;
						}
						else if (child.name == "BalloonText")
						{
							GuildTreasureValueBalloonText = (child.GetComponent<Text>());
							GuildTreasureValueBalloonText.font = this.TextFont;
						}
						else if (child.name == "BtnImage")
						{
							child.GetComponent<Button>().OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
							{
								//ボタン音
								Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
								//ギルド宝箱
								StartCoroutine(CheckGuildTreasure());
							}).AddTo(this);
						}
					}
					// Same visibility rules as in Set, applied at once to the freshly bound
					// balloons.
					if (Singleton<GameDataManager>.Instance.user_guild_ticket_log)
					{
						this.GuildTreasureValueBalloon.SetActive(false);
						this.GuildTreasureBalloon.SetActive(true);
					}
					else
					{
						this.GuildTreasureBalloon.SetActive(false);
						if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, GMSingleton<GameManager>.Instance.Config.serverConfig.guild_treasure_item_id) != null)
						{
							if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, GMSingleton<GameManager>.Instance.Config.serverConfig.guild_treasure_item_id).num > 99)
							{
								this.GuildTreasureValueBalloon.SetActive(true);
								this.GuildTreasureValueBalloonText.text = "99+";
							}
							else if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, GMSingleton<GameManager>.Instance.Config.serverConfig.guild_treasure_item_id).num < 1)
							{
								this.GuildTreasureValueBalloon.SetActive(false);
							}
							else
							{
								this.GuildTreasureValueBalloon.SetActive(true);
								this.GuildTreasureValueBalloonText.text = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.TreasureGachaTicket, GMSingleton<GameManager>.Instance.Config.serverConfig.guild_treasure_item_id).num.ToString();
							}
						}
						else
						{
							this.GuildTreasureValueBalloon.SetActive(false);
						}
					}
				}
				else if (transform.name == "GuildBase")
				{
					foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
					{
						if (child.name == "NameText")
						{
							// Set later writes the base level into this rebound text.
							this.GuildBaseLvText = child.GetComponent<Text>();
							this.GuildBaseLvText.font = this.TextFont;
						}
						else if (child.name == "Balloon")
						{
							this.GuildBaseBalloon = child.gameObject;
						}
						else if (child.name == "BtnImage")
						{
							// The base popup opens with no server call, unlike the treasure and
							// member board taps.
							child.GetComponent<Button>().OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
							{
								//ボタン音
								Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
								//ギルド拠点レベル
								GameObject guildBasePopup = UnityEngine.Object.Instantiate<GameObject>(Singleton<GuildObjects>.Instance.GuildBasePre);
								guildBasePopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
								Singleton<GameUIManager>.Instance.InitRectTransform(guildBasePopup, Vector3.one);
								guildBasePopup.GetComponent<GuildBasePopupController>().Init();
							}).AddTo(this);
						}
					}
				}
				else if (transform.name == "DestinyRaid")
				{
					foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
					{
						if (child.name == "NameText")
						{
							child.GetComponent<Text>().font = this.TextFont;
							child.GetComponent<Text>().text = "次元の門";
						}
						else if (child.name == "BtnImage")
						{
							// Changes scene straight to the guild raid with no request.
							child.GetComponent<Button>().OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
							{
								//ボタン音
								Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
								//運命のボス討伐
								Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.GuildRaid);
							}).AddTo(this);
						}
						else if (child.name == "LockPanel")
						{
							// Rebinds the lock panel so Set can toggle it afterwards.
							this.DimensionLockObj = child.gameObject;
						}
						else if (child.name == "Balloon")
						{
							// The raid balloon's visibility comes only from IsGuildRaidBalloon and
							// is set once here, not in Set or Update.
							child.gameObject.SetActive(Singleton<GameDataManager>.Instance.guildRaidData.IsGuildRaidBalloon());
						}
						else if (child.name == "Base")
						{
							// Only active descendants named Text under Base get the shared font,
							// because this loop omits the includeInactive flag.
							foreach (Transform baseChild in child.GetComponentsInChildren<Transform>())
							{
								if (baseChild.name == "Text")
								{
									baseChild.GetComponent<Text>().font = this.TextFont;
								}
							}
						}
					}

					//プレイヤーイベント開催前は、ギルドレイドをロック
					if (!Singleton<GameDataManager>.Instance.guildRaidData.IsOpenGuildRaid())
					{
						// Only turns the lock on; clearing it is left to Set, which Init calls
						// next.
						this.DimensionLockObj.SetActive(true);
					}
				}
				else if (transform.name == "QuestRoom")
				{
					foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
					{
						if (child.name == "NameText")
						{
							child.GetComponent<Text>().font = this.TextFont;
							child.GetComponent<Text>().text = "クエストルーム";
						}
						else if (child.name == "BtnImage")
						{
							// Starts the quest-room flow: back button off, loading window up, then
							// a Photon connect; OnJoinedLobby below re-enables the back button and
							// builds the room UI.
							child.GetComponent<Button>().OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
							{
								//ボタン音
								Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
								//クエストルーム作成
								Singleton<BackButtonManager>.Instance.SetEneble(false);
								Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

								PhotonSingleton<PhotonManager>.Instance.Connect();
							}).AddTo(this);
						}
					}
				}
				else if (transform.name == "bu0015_pre(Clone)")
				{
					//プレイヤーイベント開催前は、ギルドレイドをロック
					if (!Singleton<GameDataManager>.Instance.guildRaidData.IsOpenGuildRaid())
					{
						//夜風景
						transform.GetComponent<Animator>().SetInteger("bg_anim", 0);
					}
					else
					{
						//昼風景
						transform.GetComponent<Animator>().SetInteger("bg_anim", 1);
					}
				}
			}
		}

		/// <summary>
		/// Order matters: the back-button list is cleared before any events are registered,
		/// SetButtonPosition rebinds fields before Set fills them, and the final SetEvent makes
		/// back return to Mypage.
		/// </summary>
		public void Init()
		{
			//バックボタン処理を初期化
			Singleton<BackButtonManager>.Instance.ButtonListClear();
			//個別施設ボタン
			SetButtonPosition();
			//研究施設ポイント数設定
			Set();

			//メッセージ検証
			if (Singleton<GameDataManager>.Instance.userData.isTutorialGuildTop)
			{
				// Roles 1 and 2 get the applicant check; when IsApplicant is set, the first queued
				// message is not shown here but through the callback passed in GetApplicantData.
				if (Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role == 1 || Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role == 2)
				{
					//参加申請
					if (Singleton<GuildManager>.Instance.IsApplicant)
					{
						StartCoroutine(GetApplicantData());
					}
					else
					{
						// Only the first queued message is shown, and it is removed so a later
						// Init doesn't show it again; any remaining entries stay queued.
						if (Singleton<GuildManager>.Instance.FirstMessageDatas.Count > 0)
						{
							GameObject obj = UnityEngine.Object.Instantiate<GameObject>(Singleton<GuildObjects>.Instance.GuildMessageNoticePre);
							obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
							Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
							obj.GetComponent<GuildMessageNoticeController>().Init(Singleton<GuildManager>.Instance.FirstMessageDatas[0]);
							Singleton<GuildManager>.Instance.FirstMessageDatas.RemoveAt(0);
						}
					}

				}
				else
				{
					//メッセージ検証
					if (Singleton<GuildManager>.Instance.FirstMessageDatas.Count > 0)
					{
						// Other roles skip the applicant check and go straight to the first queued
						// message.
						GameObject obj = UnityEngine.Object.Instantiate<GameObject>(Singleton<GuildObjects>.Instance.GuildMessageNoticePre);
						obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
						obj.GetComponent<GuildMessageNoticeController>().Init(Singleton<GuildManager>.Instance.FirstMessageDatas[0]);
						Singleton<GuildManager>.Instance.FirstMessageDatas.RemoveAt(0);
					}
				}
			}
			// Started by name; the coroutine exits at once when isTutorialGuildTop is set, so the
			// hint appears only on the path where the message checks above were skipped.
			StartCoroutine("GuildTopHintCoroutine");

			//ギルドミッションボタン
			this.GuildMission.OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildMissionPopup);
				obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
				obj.GetComponent<GuildMissionUI>().Setup();
			}).AddTo(this);

			//アナウンスボタン
			this.AnnounceBtn.OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				// Announcements are requested from the server on every tap rather than kept from a
				// previous fetch.
				StartCoroutine(GetMessageData());
			}).AddTo(this);

			//ギルド詳細
			this.GuildDetailBtn.OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildRequestDetailPre);
				obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
				obj.GetComponent<GuildRequestDetailPopupController>().Init();
			}).AddTo(this);

			this.HintBtn.OnClickAsObservable().Where(x => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				InstanceHintPopup();
			}).AddTo(this);

			//バックボタン設定
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				// Back from the guild top leads to Mypage.
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
			});
		}

		/// <summary>
		/// ギルドへようこそ画面待機用コルーチン
		/// </summary>
		private IEnumerator GuildTopHintCoroutine()
		{
			// Whenever isTutorialGuildTop is set the hint is skipped, and Init handles the queued
			// messages instead.
			if (Singleton<GameDataManager>.Instance.userData.isTutorialGuildTop)
			{
				yield break;
			}
			// The back button stays disabled while a scene change is in progress, then the hint
			// opens once isChanging clears.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			while (Singleton<GameSceneManager>.Instance.isChanging)
			{
				// Polls once per frame.
				yield return 0;
			}
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			InstanceHintPopup();
		}

		/// <summary>
		/// Builds the hint popup under the Canvas and selects its content through a fixed group id;
		/// both callers ignore the returned object.
		/// </summary>
		private GameObject InstanceHintPopup()
		{
			GameObject HintPopup = UnityEngine.Object.Instantiate<GameObject>(Singleton<GuildObjects>.Instance.HintPopupPre);
			HintPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(HintPopup, Vector3.one);
			HintController com = HintPopup.GetComponent<HintController>();
			com.GroupId = 10001;
			return HintPopup;
		}

		/// <summary>
		/// Asks the server for the guild treasure result, refreshes the screen, then opens either
		/// the bonus ticket popup, which hands on to the treasure popup, or the treasure popup
		/// alone.
		/// </summary>
		private IEnumerator CheckGuildTreasure()
		{
			//バックボタン禁止		
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			// The response is disposed when the using block ends, after the popup has been built
			// from its JSON.
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download((Singleton<GameDataManager>.Instance.GetServerProgramPath() + checkTreasureUrl), null, true, true, null))
			{
				while (!nr.IsDone)
				{
					yield return 0;
				}

				Set();
				TicketResponseData data = new TicketResponseData();
				data.Set(nr.JsonData["data"]);
				// A bonus_flag of 1 selects the bonus path; any other value, 0 included, goes
				// straight to the treasure popup.
				if (data.bonus_flag == 1)
				{
					MakeGetTreasureTicketPop(data);
				}
				else
				{
					MakeTresurePop(data);
				}

				// The back button and loading window are restored only after the popup exists, so
				// back cannot act while the request is pending.
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		/// <summary>
		/// 当たり演出
		/// </summary>
		/// <param name="data"></param>
		private void MakeGetTreasureTicketPop(TicketResponseData data)
		{
			// Shows the bonus ticket with the server's message and comment and loads its icon by
			// asset type and id; both the OK button and back lead on to the treasure popup.
			GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildGetTreasureTicketPre);
			obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
			PopupObjects com = obj.GetComponent<PopupObjects>();

			com.detailText.text = data.message;
			com.numText.text = data.comment;
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(com.rawImage, data.bonus_ticket.asset_type_id, data.bonus_ticket.asset_id);

			// The button path calls DeleteLastEvent to drop the back event registered below,
			// because this popup is leaving; destruction waits until the close animation's
			// PopupFlag turns false.
			com.positiveBtn.OnClickAsObservable().Subscribe(_ =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				MakeTresurePop(data);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(obj);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			}).AddTo(this);
			//バックボタン設定
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				// Back does the same hand-off: the treasure popup opens first, then this popup is
				// destroyed when its close animation ends.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				MakeTresurePop(data);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(obj);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}

		/// <summary>
		/// ギルド宝箱ポップアップ
		/// </summary>
		/// <param name="data"></param>
		private void MakeTresurePop(TicketResponseData data)
		{
			// The treasure popup receives the same TicketResponseData on both the bonus and direct
			// paths.
			GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildTreasurePre);
			obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
			obj.GetComponent<GuildTreasurePopupController>().Init(data);
		}

		/// <summary>
		/// アナウンスデータ取得
		/// </summary>
		private IEnumerator GetMessageData()
		{
			// Fetches this guild's announcements by guild_id and opens the announcement popup.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			//通信中画面

			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			Dictionary<string, string> QueryParams = new Dictionary<string, string>();
			QueryParams.Add("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());

			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download((Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildMessageUrl), QueryParams, true, true, null))
			{
				while (!nr.IsDone)
				{
					yield return 0;
				}

				Set();
				List<GuildMessageData> GuildMessageDataList = new List<GuildMessageData>();
				// A missing or non-array guild_message yields an empty list, so the popup still
				// opens, with no entries.
				if (nr.JsonData["data"]["guild_message"] != null && nr.JsonData["data"]["guild_message"].IsArray)
				{
					for (int i = 0; i < nr.JsonData["data"]["guild_message"].Count; i++)
					{
						GuildMessageData GuildMessageData = new GuildMessageData();
						GuildMessageData.Set(nr.JsonData["data"]["guild_message"][i]);
						GuildMessageDataList.Add(GuildMessageData);
					}
				}
				// guild_message_info is passed as its JSON text through ToString.
				MakeGuildMassage(GuildMessageDataList, nr.JsonData["data"]["guild_message_info"].ToString());

				Singleton<BackButtonManager>.Instance.SetEneble(true);

				//通信中画面終了
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		/// <summary>
		/// 参加リクエスト取得
		/// </summary>
		private IEnumerator GetApplicantData()
		{
			// Loads pending join requests for this guild and opens the applicant list.
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			//通信中画面
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			Dictionary<string, string> QueryParams = new Dictionary<string, string>();
			QueryParams.Add("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download((Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildApplicantUrl), QueryParams, true, true, null))
			{
				while (!nr.IsDone)
				{
					yield return 0;
				}

				List<GuildRequestData> GuildRequestDataList = new List<GuildRequestData>();
				// KeyExists is checked first, so a response without a request key gives an empty
				// list.
				if (nr.JsonData["data"].KeyExists("request") && nr.JsonData["data"]["request"] != null && nr.JsonData["data"]["request"].IsArray)
				{
					for (int i = 0; i < nr.JsonData["data"]["request"].Count; i++)
					{
						GuildRequestData GuildRequestData = new GuildRequestData();
						GuildRequestData.Set(nr.JsonData["data"]["request"][i]);
						GuildRequestDataList.Add(GuildRequestData);
					}
				}
				GameObject guildAnnounceDetailPre = Instantiate(Singleton<GuildObjects>.Instance.ApplicantPre);
				guildAnnounceDetailPre.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(guildAnnounceDetailPre, Vector3.one);
				GuildApplicantListController com = guildAnnounceDetailPre.GetComponent<GuildApplicantListController>();
				// On the applicant path, the callback passed here is the only place the first
				// queued message is shown; it shows and removes one entry.
				com.Init(GuildRequestDataList, () =>
				{
					//メッセージ検証
					if (Singleton<GuildManager>.Instance.FirstMessageDatas.Count > 0)
					{
						GameObject obj = UnityEngine.Object.Instantiate<GameObject>(Singleton<GuildObjects>.Instance.GuildMessageNoticePre);
						obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
						obj.GetComponent<GuildMessageNoticeController>().Init(Singleton<GuildManager>.Instance.FirstMessageDatas[0]);
						Singleton<GuildManager>.Instance.FirstMessageDatas.RemoveAt(0);
					}
				});
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		/// <summary>
		/// ギルド情報取得
		/// </summary>
		/// <returns></returns>
		private IEnumerator UpdateGuildData()
		{
			// Calls the guild update endpoint with no query, runs Set, then opens the member board
			// under the content layer.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			//通信中画面
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download((Singleton<GameDataManager>.Instance.GetServerProgramPath() + UpdateGuildUrl), null, true, true, null))
			{
				while (!nr.IsDone)
				{
					yield return 0;
				}
				// Set runs after the request so the member count text is refreshed when the board
				// opens.
				Set();
				//メンバーボード
				GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.MemberBoardPre);
				obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
				obj.GetComponent<GuildMemberPopupController>().Init();

				Singleton<BackButtonManager>.Instance.SetEneble(true);

				//通信中画面終了
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		/// <summary>
		/// ギルドアナウンス生成
		/// </summary>
		/// <param name="list"></param>
		private void MakeGuildMassage(List<GuildMessageData> list, string info)
		{
			// Opens the announcement popup under the Canvas with the parsed list and info text.
			GameObject messagePop = Instantiate(Singleton<GuildObjects>.Instance.GuildMessgePre);
			messagePop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(messagePop, Vector3.one);
			messagePop.GetComponent<GuildMessageAnnouncementPopupController>().Init(list, info);
		}

		/// <summary>
		/// Finishes the quest-room flow started by the QuestRoom tap by building the quest room
		/// search UI.
		/// </summary>
		private void OnJoinedLobby()
		{
			// Skipped when IsBattleJoinFromChat is set.
			if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
			{
				return;
			}
			// QuestRoomObj also serves as a guard: it is set below, so a repeated call won't
			// create a second quest room.
			if (Singleton<GuildObjects>.Instance.QuestRoomObj != null)
			{
				return;
			}

			// Photon settings for the room: message dispatch resumes, player objects stay when
			// their owner leaves, and scene loading isn't synced to the master client.
			PhotonNetwork.isMessageQueueRunning = true;
			PhotonNetwork.autoCleanUpPlayerObjects = false;
			PhotonNetwork.automaticallySyncScene = false;
			Singleton<GuildManager>.Instance.InitPlayer(0, GameDataManager.EventType.None);

			GameObject QuestRoomPre = Instantiate(Singleton<GuildObjects>.Instance.QuestRoomPre);
			// Parented to GuildObjects' CanvasUIRoot rather than the GameUIManager canvas used
			// elsewhere in this class.
			QuestRoomPre.transform.SetParent(Singleton<GuildObjects>.Instance.CanvasUIRoot.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(QuestRoomPre, Vector3.one);
			QuestRoomPre.GetComponent<QuestRoomSearchController>().Init();

			Singleton<GuildObjects>.Instance.QuestRoomObj = QuestRoomPre;
			// Re-enables the back button that the QuestRoom tap disabled.
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
	}
}
