/*
 * Runs a bulletin-board panel that lists posts for one quest, opens a post's reply thread, and can
 * show a web view popup. Init, SelectInit or InitAndFocusFromLink store the quest context, wire
 * the buttons, register a back-button handler and send a request through BBSTransmissionManager;
 * list building and reply display are passed on to BBSListController and BBSReplyListController.
 * Panel state moves through animator flags: "SizeFlag" for minimized, "PreviewFlag" for reply view
 * and "QuestInfoFlag" for quest info. While an animation runs, input and the back button are
 * switched off and then turned back on when it ends. The back-button events are kept as a stack
 * and must be pushed and popped in matching pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace BBS
{
	public class BBSManager : Singleton<BBSManager>
	{
		/// <summary>
		/// Page size for list requests, and the lower bound of CurrentLimit; twice this value is
		/// the upper bound.
		/// </summary>
		private const int OFFSETLIMIT = 25;

		public bool IsDebug = false;

		[SerializeField]
		private GameObject LinkNotFoundPopPrefab;

		public GameObject RunePopPrefab;

		public GameObject AccessoryPopPrefab;

		public GameObject EventItemPopPrefab;

		[SerializeField]
		public GameObject ReplyList;

		public GameObject MainRoot;

		[SerializeField]
		public GameObject Root;

		[SerializeField]
		private Button MinimizationButton;

		[SerializeField]
		private Button DragButton;

		[SerializeField]
		private Button CloseButton;

		[SerializeField]
		private Button QuestInfoButton;

		public Animator MainAnim;
		public OnEventWaitAnimator WaitAnim;

		public GameObject WebObject;

		public GameObject InfoPopup;

		private RectTransform WebViewAreaRect;
		private GameObject webObj;
		private GameObject InfoPopupObj;
		private WebViewManager com;

		private Button okButton;

		public BBSDataController BBSData { get; private set; }
		public BBSEventdataController BBSEventData { get; private set; }

		public int QuestID { get; private set; }
		public GameDataManager.QuestType QuestType { get; private set; }
		public int DifficultyID { get; private set; }
		public GameDataManager.EventType EventType { get; private set; }
		public int StoryID { get; private set; }

		public LobbyString LobbyStr { get; private set; }

		public BBSSortType CurrentSortType = BBSSortType.Favorite;
		public BBSSortType PostSortType;

		public int CurrentOffset;
		private int currentLimit = OFFSETLIMIT;

		public int CurrentLimit
		{
			get
			{
				return this.currentLimit;
			}

			// Clamps every assigned value into 25..50: 10 becomes 25, 80 becomes 50 and 30 stays
			// 30.
			set
			{
				if (value < OFFSETLIMIT)
					value = OFFSETLIMIT;

				if (value > (OFFSETLIMIT * 2))
					value = OFFSETLIMIT * 2;
				
				this.currentLimit = value;
			}
		}

		public string currentSearchWard = string.Empty;

		public float DramScrollSpeed = 2f;

		public bool ActiveOpenrec = false;

		public bool IsFromLink = false;

		public int ReturnListContinueFlag = 0;

		public BBSListController ListController;
		private BBSReplyListController replyListController;

		private void Start()
		{
			
		}

		/// <summary>
		/// When the panel is minimized ("SizeFlag" true) and a main panel exists, nothing is
		/// reinitialised. The same quest context just restores the panel, and a different context
		/// rebuilds it through BBSInstance. Otherwise the controllers and context are stored and
		/// the first page is requested from offset 0.
		/// </summary>
		public void Init(int quest_id, GameDataManager.QuestType quest_type, int difficultyID, GameDataManager.EventType eventType, int story_id = 0)
		{
			if (this.MainAnim.GetBool("SizeFlag") && Singleton<BBSInstance>.Instance.BBSMain != null)
			{
				if (this.QuestID == quest_id && this.QuestType == quest_type && this.DifficultyID == difficultyID
					&& this.EventType == eventType && this.StoryID == story_id)
				{
					this.DragButtonEvent();
				}
				else
				{
					Singleton<BBSInstance>.Instance.CreateBBSMain(quest_id, quest_type, difficultyID, eventType, story_id, true);
				}
				return;
			}

			this.BBSData = this.gameObject.GetComponent<BBSDataController>();
			this.BBSEventData = this.GetComponent<BBSEventdataController>();
			this.ListController.Init();

			this.QuestID = quest_id;
			this.QuestType = quest_type;
			this.DifficultyID = difficultyID;
			this.EventType = eventType;
			this.StoryID = story_id;

			this.LobbyStr = new LobbyString();

			this.SetButtonEvents();

			Singleton<BackButtonManager>.Instance.SetEvent(this, () => 
			{
				Singleton<BBSInstance>.Instance.DestoryBBSMain();
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
			});

			this.CurrentOffset = 0;
			Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.GetList);
		}

		/// <summary>
		/// Comma-separated link fields kept by InitAndFocusFromLink so that UpdateReplyFromLink can
		/// read the conversation and reply ids later.
		/// </summary>
		private string[] ulrData;

		/// <summary>
		/// Field order: 0 quest id, 1 quest type, 2 difficulty, 3 event type, 4 story id, 5
		/// conversation id, 6 reply id. For "10,1,2,0,0,555,3" the conversation 555 is selected; if
		/// field 5 is "0", the plain list for quest 10 opens instead.
		/// </summary>
		public void InitAndFocusFromLink(string url)
		{
			this.ulrData = url.Split(',');

			GameDataManager.QuestType q_type = (GameDataManager.QuestType)ulrData[1].ToInt32();
			GameDataManager.EventType e_type = (GameDataManager.EventType)ulrData[3].ToInt32();

			// 会話IDが取れた時はそのレス、取れないときは掲示板表示
			var conversation_id = Convert.ToInt64(ulrData[5]);
			if (conversation_id != 0)
				this.SelectInit(conversation_id, ulrData[0].ToInt32(),
				                q_type, ulrData[2].ToInt32(),
				                e_type, ulrData[4].ToInt32());
			else
				this.Init(ulrData[0].ToInt32(), q_type,
				          ulrData[2].ToInt32(), e_type, ulrData[4].ToInt32());
		}

		/// <summary>
		/// Like Init, but without the reuse check for a minimized panel, and it sends a Select
		/// request for the single conversation bid instead of GetList.
		/// </summary>
		private void SelectInit(long bid, int quest_id, GameDataManager.QuestType quest_type, 
			int difficultyID, GameDataManager.EventType eventType, 
			int story_id = 0)
		{
			this.BBSData = this.gameObject.GetComponent<BBSDataController>();
			this.BBSEventData = this.GetComponent<BBSEventdataController>();
			this.ListController.Init();

			this.QuestID = quest_id;
			this.QuestType = quest_type;
			this.DifficultyID = difficultyID;
			this.EventType = eventType;
			this.StoryID = story_id;

			this.LobbyStr = new LobbyString();

			this.SetButtonEvents();

			Singleton<BackButtonManager>.Instance.SetEvent(this, () => 
			{
				Singleton<BBSInstance>.Instance.DestoryBBSMain();
			});

			this.CurrentOffset = 0;
			Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.Select, BBSBaseData.GetSelectData(bid));
		}

		/// <summary>
		/// Called on every Init, so each call adds new subscriptions. The Where filter ignores taps
		/// made with two or more fingers or while Escape is held. First().Repeat() takes one
		/// qualifying click and then resubscribes, so minimize and quest info keep responding;
		/// Close has no Repeat and acts only once.
		/// </summary>
		public void SetButtonEvents()
		{
			MinimizationButton.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					this.WaitAnim.WaitBooleanEndEvent("SizeFlag", true, () => 
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							// Removes the handler registered when the panel was opened or
							// restored. When the reply list is open, its own handler sits on top
							// of that one and is removed as well.
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							if (ReplyList.GetActive())
							{
								ReplyList.GetComponent<ScrollRect>().StopMovement();
								ReplyList.GetComponent<ScrollRect>().enabled = false;
								Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							}
							else
							{
								this.ListController.GetScrollRect().StopMovement();
								this.ListController.GetScrollRect().enabled = false;
							}
						});
				});

			CloseButton.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Subscribe(_ =>
				{
					if (ReplyList.GetActive())
					{
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					}

					Singleton<BBSInstance>.Instance.DestoryBBSMain();
					Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				});

			QuestInfoButton.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => 
				{
					this.CreateQuestInfo();
				});

			this.ListController.SetButtonEvents();
		}

		/// <summary>
		/// Restores the minimized panel. The destroy handler is pushed first and the reply-list
		/// handler on top of it, so Back closes the reply list before the panel; this matches the
		/// two deletions made when minimizing.
		/// </summary>
		public void DragButtonEvent()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

			this.WaitAnim.WaitBooleanEndEvent("SizeFlag", false, () => 
				{
					Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<BackButtonManager>.Instance.SetEvent(this, () => 
					{
						Singleton<BBSInstance>.Instance.DestoryBBSMain();
					});

					
					if (ReplyList.GetActive())
					{
						ReplyList.GetComponent<ScrollRect>().enabled = true;
						Singleton<BackButtonManager>.Instance.SetEvent(this, Singleton<BBSMenuController>.Instance.PushBackButtonProcess);
					}
					else
					{
						this.ListController.GetScrollRect().enabled = true;
					}
				});
		}

		public void MakeMainList()
		{
			this.ListController.MakeMainList();
		}

		public void AddDownListData()
		{
			this.ListController.AddDownListData();
		}

		public void CreateSearchList(string searchWord)
		{
			this.ListController.CreateSearchList(searchWord);
		}

		/// <summary>
		/// Closes the reply view. The back button is turned back on only while no web connection is
		/// flagged, because the web view popup controls the back button in the meantime.
		/// </summary>
		public void ResetReplyList()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			this.WaitAnim.WaitBooleanEndEvent("PreviewFlag", false, () => 
				{
					Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
					if (!Singleton<GameDataManager>.Instance.isConnect) {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					}
				});

            this.ResetReplyBalloonButton();

            if (this.replyListController != null)
            {
                this.replyListController.ResetList();
                this.replyListController = null;
                ReplyList.SetActive(false);
            }

            this.ListController.GetScrollRect().gameObject.SetActive(true);
        }

		/// <summary>
		/// Saves the main list's start index, its count capped at 50 (12 items become 12, which the
		/// setter then raises to 25) and its under-button state before clearing it.
		/// ListController.ReturnReplyList can then rebuild the same window when the reply view
		/// closes.
		/// </summary>
		public void MakeReply(BBSBaseData data)
		{
			this.CurrentOffset = this.ListController.ListStartIndex;
			this.CurrentLimit = this.ListController.GetList().Count > OFFSETLIMIT * 2 ? OFFSETLIMIT * 2 : this.ListController.GetList().Count;
			this.ReturnListContinueFlag = this.ListController.GetActiveUnderButton();
			this.ListController.ResetContentList();
			ReplyList.SetActive(true);

			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			this.WaitAnim.WaitBooleanEndEvent("PreviewFlag", true, () => 
				{
					Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
					if (!Singleton<GameDataManager>.Instance.isConnect) {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					}
				});

            this.replyListController = ReplyList.GetComponent<BBSReplyListController>();
            this.replyListController.Init(data);
            this.ListController.GetScrollRect().gameObject.SetActive(false);

            Singleton<BackButtonManager>.Instance.SetEvent(this, Singleton<BBSMenuController>.Instance.PushBackButtonProcess);
        }

        /// <summary>
        /// Only valid while a reply list is open; replyListController is null otherwise.
        /// </summary>
        public BBSBaseData GetRplyTargetData()
        {
            return this.replyListController.targetData;
        }

        /// <summary>
        /// A thread opened from a link has no saved main-list window, so a fresh first page (offset
        /// 0, limit 25) is requested; otherwise the saved window is restored.
        /// </summary>
        public void ReturnReplyList()
		{
			this.ResetReplyList();
			this.MainRoot.SetActive(true);

			if (this.IsFromLink)
			{
				this.CurrentOffset = 0;
				this.CurrentLimit = OFFSETLIMIT;
				Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.GetList);
				this.IsFromLink = false;
			}
			else
			{
				this.ListController.ReturnReplyList();
			}
		}

		public void UpdateFavorite()
		{
			if (this.replyListController != null)
				this.replyListController.UpdateFavorite();
		}

		/// <summary>
		/// Applies the sort chosen at post time and shows its name on the sort button's third
		/// child. The list is rebuilt only when it is visible without infinite scroll, or uses
		/// infinite scroll while no reply list is shown.
		/// </summary>
		public void UpdatePost()
		{
			
			this.CurrentSortType = this.PostSortType;
			Singleton<BBSMenuController>.Instance.SortButton.transform.GetChild(2).GetComponent<Text>().text = BBSDataSortManager.GetSortName((int)this.CurrentSortType);

			if (this.ListController.gameObject.GetActive() && !this.ListController.isScrollInfinite)
			{
				this.MakeMainList();
			}
			else if (!this.ReplyList.GetActive() && this.ListController.isScrollInfinite)
			{
				this.MakeMainList();
			}
		}

		public void UpdateReply()
		{
				if (this.replyListController != null)
					this.replyListController.UpdateReply();
		}

		public void CreateQuestInfo()
		{
			this.MainAnim.SetBool("QuestInfoFlag", true);
		}

		public void ResetReplyBalloonButton()
		{
			if (this.replyListController != null)
				this.replyListController.ResetBalloonButton();
		}

            /// <summary>
            /// Requires InitAndFocusFromLink to have run first, so that ulrData holds at least
            /// seven fields. Setting IsFromLink makes a later return fetch a fresh list.
            /// </summary>
            public void UpdateReplyFromLink()
            {


			IsFromLink = true;
			var conversation_id = Convert.ToInt64(ulrData[5]);
			if (!BBSData.Data.ContainsKey(conversation_id))
            {
				CreateLinkNotFoundPopup();
				return;
            }

			MakeReply(BBSData.Data[conversation_id]);
			// A reply id of 0 opens the thread without scrolling to a specific reply.
			var resID = ulrData[6].ToInt32();
			if (resID != 0)
            {
				replyListController.FocusReplyListBase(resID);
			}
            }


		/// <summary>
		/// Shows a confirmation popup under the header's parent. The OK button and the back button
		/// both animate it closed, destroy it, reset paging to offset 0 and limit 25, clear
		/// IsFromLink and request the list again.
		/// </summary>
		public void CreateLinkNotFoundPopup()
		{
			var linkNotFound = Instantiate(LinkNotFoundPopPrefab);
			linkNotFound.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.transform.parent);
			Singleton<GameUIManager>.Instance.InitRectTransform(linkNotFound, Vector3.one);

			var ctrl = linkNotFound.GetComponent<PopupObjects>();
			ctrl.titleText.text = "確認";
			ctrl.detailText.text = "リンク先が見つかりませんでした。\n一覧へ戻ります。";

			ctrl.positiveBtn.OnClickAsObservable().First().Subscribe(_ => 
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
				ctrl.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
						MonoBehaviourCustom.Destroy(linkNotFound);
						CurrentOffset = 0;
						CurrentLimit = OFFSETLIMIT;
						IsFromLink = false;
						Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.GetList);
						// Only the OK path pops the back-button handler registered below.
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					});
			});

			Singleton<BackButtonManager>.Instance.SetEvent(this, () => 
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
					ctrl.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
							MonoBehaviourCustom.Destroy(linkNotFound);
							CurrentOffset = 0;
							CurrentLimit = OFFSETLIMIT;
							IsFromLink = false;
							Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.GetList);
						});
				});
		}

		public void CreateWebView(string movie_url)
		{
			this.StartCoroutine("CreateWebViewCoroutine", movie_url);
		}

		/// <summary>
		/// Does nothing when a popup already exists or LobbyStr.CheckPlayerReady(null) returns
		/// true. Setting isConnect stops the reply animations from turning the back button back on
		/// while the web view is open.
		/// </summary>
		public IEnumerator CreateWebViewCoroutine(string movie_url)
		{
			if (InfoPopupObj != null || LobbyStr.CheckPlayerReady(null))
				yield break;

			Singleton<GameDataManager>.Instance.isConnect = true;
			this.InfoPopupObj = Instantiate(this.InfoPopup);
			this.InfoPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(InfoPopupObj, Vector3.one);
			this.InfoPopupObj.transform.localPosition = Vector3.zero;

			Singleton<CriSoundManager>.Instance.PauseBGM_Voice(true);

			var policyManager = this.InfoPopupObj.GetComponent<UserPolicyManager>();
			if (policyManager != null)
			{
				// Removes the UserPolicyManager component from this popup instance.
				Destroy(policyManager);
				policyManager = null;
			}

			// StartCoroutine runs InitPopup at once up to its first yield, so its child search
			// sets WebViewAreaRect before the margins below read it.
			this.StartCoroutine(this.InitPopup(this.InfoPopupObj));

			this.webObj = Instantiate(this.WebObject);
			this.webObj.transform.position = Vector3.zero;

			this.com = this.webObj.GetComponent<WebViewManager>();

			bool isEnd = false;

			// Margins for the web view are derived from the popup's WebViewArea size and position;
			// the coroutine then yields each frame until GetInfoHTML reports completion.
			this.StartCoroutine(
				this.GetInfoHTML(movie_url, 
				                 Singleton<GameUIManager>.Instance.GetHeightSize(true, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y),
				                 Singleton<GameUIManager>.Instance.GetHeightSize(false, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y),
				                 Singleton<GameUIManager>.Instance.GetWidthSize(true, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x),
				                 Singleton<GameUIManager>.Instance.GetWidthSize(false, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x),
				                 () => isEnd = true));

			while (!isEnd)
			{
				yield return 0;
			}
		}

		/// <summary>
		/// Finds the popup's "CloseBtn" and "WebViewArea" by name, including inactive children. The
		/// back button is blocked for one second before the close handlers are attached.
		/// </summary>
		private IEnumerator InitPopup(GameObject obj)
		{
			var children = obj.GetComponentsInChildren<Transform>(true);
			foreach (Transform child in children)
			{
				if (child.name == "CloseBtn")
				{
					this.okButton = child.GetComponent<Button>();
				}
				else if (child.name == "WebViewArea")
				{
					WebViewAreaRect = child.GetComponent<RectTransform>();
				}
			}

			Singleton<BackButtonManager>.Instance.SetEneble(false);

			yield return new WaitForSeconds(1f);
			Singleton<BackButtonManager>.Instance.SetEneble(true);

			this.okButton.OnClickAsObservable()
				.First()
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					this.ClosePopup();
				})
				.AddTo(this.InfoPopupObj);

			Singleton<BackButtonManager>.Instance.SetEvent(this, this.ClosePopup);
		}

		/// <summary>
		/// The null guard makes repeated calls harmless, for example from both the OK button and
		/// the back button. Teardown restores the BGM and clears isConnect.
		/// </summary>
		private void ClosePopup()
		{
			if (this.InfoPopupObj == null || this.com == null || this.webObj == null)
				return;

			this.com.Reflesh();
			this.com = null;

			MonoBehaviourCustom.Destroy(this.webObj);
			this.webObj = null;

			MonoBehaviourCustom.Destroy(this.InfoPopupObj);
			this.InfoPopupObj = null;

			Singleton<CriSoundManager>.Instance.PauseBGM_Voice(false);
			Singleton<GameDataManager>.Instance.isConnect = false;
		}

		/// <summary>
		/// Loads the URL into the web view with the given margins, waits one frame, and then
		/// signals completion.
		/// </summary>
		public IEnumerator GetInfoHTML(string movie_url, int top, int bot, int left, int right, Action endAction)
		{
			com.WebSet(movie_url, top, bot, left, right);

			yield return 0;

			endAction();
		}
	}
}
