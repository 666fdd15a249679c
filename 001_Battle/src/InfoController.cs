/*
 * Shows a popup that hosts a web view and routes messages from the page back into the game. Open
 * stores a Request and runs a coroutine that builds the popup once, wires its close button and
 * back button, waits the request's delay, and then creates the web view sized to the popup's
 * WebViewArea. Each frame, Update drains pending web view messages into the request's callback.
 * The static WebViewCallback is one such handler and turns message paths into scene changes,
 * popups or an external URL.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InfoController : MonoBehaviourCustom
{
	/// <summary>
	/// Describes one popup: the page address, a layout flag, the delay before the web view appears,
	/// and callbacks for page messages and for closing.
	/// </summary>
	public class Request
	{
		public string url;

		public int top;

		public int bot;

		public int left;

		public int right;

		public bool isStretch;

		public float waitAnimTime;

		public UnityAction<WebMediator.WebMediatorMessage> WebViewCallback;

		public UnityAction closeAction;
	}

	public GameObject InfoPopup;

	public GameObject WebObject;

	private RectTransform WebViewAreaRect;

	private GameObject webObj;

	private GameObject infoPopupObj;

	private WebViewManager com;

	private Button okButton;

	private Animator closeAnim;

	protected Request request;

	/// <summary>
	/// Creates the popup under the UI canvas, centred. With isStretch its size delta is zero, so
	/// its anchors decide its size; otherwise it copies the canvas size.
	/// </summary>
	private void initPopup()
	{
		infoPopupObj = Object.Instantiate(InfoPopup);
		infoPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		RectTransform popupRect = infoPopupObj.GetComponent<RectTransform>();
		popupRect.localScale = Vector2.one;
		popupRect.anchoredPosition = Vector2.zero;
		popupRect.sizeDelta = ((!request.isStretch) ? Singleton<GameUIManager>.Instance.Canvas.GetComponent<RectTransform>().sizeDelta : Vector2.zero);
	}

	/// <summary>
	/// Turns the WebViewArea rect's size and local position into start and end pixel bounds and
	/// passes them with the resolved URL to the web view. WebViewAreaRect must already be set by
	/// setPopup.
	/// </summary>
	private void setWebView(Request request)
	{
		string url = Singleton<NetworkManager>.Instance.GetWebviewUrl(request.url, true);
		int heightSizeStart = Singleton<GameUIManager>.Instance.GetHeightSize(true, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y);
		int heightSizeEnd = Singleton<GameUIManager>.Instance.GetHeightSize(false, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y);
		int widthSizeStart = Singleton<GameUIManager>.Instance.GetWidthSize(true, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x);
		int widthSizeEnd = Singleton<GameUIManager>.Instance.GetWidthSize(false, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x);
		com.WebSet(url, heightSizeStart, heightSizeEnd, widthSizeStart, widthSizeEnd);
	}

	public void Set(Request request)
	{
		this.request = request;
	}

	/// <summary>
	/// The back button stays disabled from popup setup until the web view exists, so it cannot
	/// close a half-built popup.
	/// </summary>
	private IEnumerator Open()
	{
		if (request == null)
		{
			yield break;
		}
		if (infoPopupObj == null)
		{
			initPopup();
		}
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		setPopup(infoPopupObj);
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.Info);
		yield return new WaitForSeconds(request.waitAnimTime);
		webObj = Object.Instantiate(WebObject);
		webObj.transform.position = Vector3.zero;
		com = webObj.GetComponent<WebViewManager>();
		setWebView(request);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	/// <summary>
	/// A null request is ignored; otherwise it replaces the stored one.
	/// </summary>
	public void Open(Request request)
	{
		if (request != null)
		{
			this.request = request;
			StartCoroutine(Open());
		}
	}

	/// <summary>
	/// Finds the close button, animator and web view area by child name, including inactive
	/// children, and then registers both close paths.
	/// </summary>
	private void setPopup(GameObject obj)
	{
		foreach (Transform child in obj.GetComponentsInChildren<Transform>(true))
		{
			if (child.name == "CloseBtn")
			{
				okButton = child.GetComponent<Button>();
				okButton.interactable = true;
			}
			else if (child.name == "Root")
			{
				closeAnim = child.GetComponent<Animator>();
			}
			else if (child.name == "WebViewArea")
			{
				WebViewAreaRect = child.GetComponent<RectTransform>();
			}
		}
		CtrlOKButton();
		Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup, null);
	}

	private void CtrlOKButton()
	{
		// Only the first click made while the popup, manager and web view all exist closes the
		// popup. It also removes the back button event that setPopup registered, and the
		// subscription ends with the popup.
		okButton.OnClickAsObservable().Where((Unit _) => !(infoPopupObj == null) && !(com == null) && !(webObj == null)).First<Unit>().Subscribe(delegate(Unit _)
		{
			ClosePopup();
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
		}).AddTo(infoPopupObj);
	}

	private void ClosePopup()
	{
		// Teardown runs only while the popup and the web view both exist, so a second close from
		// the button or the back key does nothing.
		if (!(infoPopupObj == null) && !(com == null) && !(webObj == null))
		{
			com.Reflesh();
			Destroy(com.gameObject);
			com = null;
			Destroy(webObj);
			webObj = null;
			// Popups whose prefab name contains Popup05WebView play a close animation first, with
			// the back button disabled until it finishes; other popups are destroyed at once.
			if (InfoPopup.name.Contains("Popup05WebView") && closeAnim != null)
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(closeAnim, delegate
				{
					Destroy(infoPopupObj);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			}
			else
			{
				Destroy(infoPopupObj);
				infoPopupObj = null;
			}
			// The close action runs straight after teardown begins, without waiting for the
			// animation.
			if (request.closeAction != null)
			{
				request.closeAction();
			}
		}
	}

	private void Update()
	{
		waitWebViewCallback();
	}

	private void waitWebViewCallback()
	{
		// Drains every queued message in one frame, passing each one to the request's callback in
		// order.
		if (WebMediator.IsVisible() && request != null && request.WebViewCallback != null)
		{
			while (true)
			{
				WebMediator.WebMediatorMessage webMediatorMessage = WebMediator.PollMessage();
				if (webMediatorMessage == null)
				{
					break;
				}
				request.WebViewCallback(webMediatorMessage);
			}
		}
	}

	/// <summary>
	/// Maps a page message's path to an in-game action, and most branches press the back button
	/// first. Arguments are cast to string and parsed, so a non-numeric value throws.
	/// </summary>
	public static void WebViewCallback(WebMediator.WebMediatorMessage x)
	{
		if (x == null)
		{
			return;
		}
		if (x.path == "/gacha")
		{
			Singleton<BackButtonManager>.Instance.PushBackButton();
			if (x.args.ContainsKey("id"))
			{
				// The id argument arrives as a string and is parsed to an int.
				Singleton<GameDataManager>.Instance.prefsData.GachaPrefs.seletedGachaId = int.Parse(x.args["id"] as string);
			}
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Gacha);
		}
		if (x.path == "/multi")
		{
			Singleton<BackButtonManager>.Instance.PushBackButton();
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
		}
		if (x.path == "/user" && x.args.ContainsKey("id"))
		{
			long userId = long.Parse(x.args["id"] as string);
			Singleton<BackButtonManager>.Instance.PushBackButton();
			Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(userId, PROFIEL_TYPE.NORMAL, string.Empty);
		}
		if (x.path == "/bbs")
		{
			// The board opens only when quest_id, quest_type and difficulty_id are all present. A
			// missing event_type becomes -1 and a missing story_id becomes 0, so quest_id 5,
			// quest_type 1 and difficulty_id 2 alone open board 5 with event type -1 and story 0.
			int questID = (!x.args.ContainsKey("quest_id")) ? (-1) : int.Parse(x.args["quest_id"] as string);
			if (questID != -1)
			{
				int questType = (!x.args.ContainsKey("quest_type")) ? (-1) : int.Parse(x.args["quest_type"] as string);
				if (questType != -1)
				{
					int dfficilityID = (!x.args.ContainsKey("difficulty_id")) ? (-1) : int.Parse(x.args["difficulty_id"] as string);
					if (dfficilityID != -1)
					{
						int eventT = (!x.args.ContainsKey("event_type")) ? (-1) : int.Parse(x.args["event_type"] as string);
						int storyId = (!x.args.ContainsKey("story_id")) ? 0 : int.Parse(x.args["story_id"] as string);
						Singleton<BackButtonManager>.Instance.PushBackButton();
						Singleton<BBSInstance>.Instance.CreateBBSMain(questID, (GameDataManager.QuestType)questType, dfficilityID, (GameDataManager.EventType)eventT, storyId, false);
					}
				}
			}
		}
		if (x.path == "/purchase_gem")
		{
			LobbyString lobbyString = new LobbyString();
			if (!lobbyString.CheckPlayerReady(null))
			{
				Singleton<BackButtonManager>.Instance.PushBackButton();
				Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null, null);
			}
		}
		if (x.path == "/event")
		{
			// While multiplayer is open, the three event arguments and a flag set to 1 are saved
			// to PlayerPrefs so they outlast the change to the lobby scene, and a missing argument
			// cancels the jump. Otherwise a notice popup says multiplayer is closed.
			if (Singleton<UserDataController>.Instance.isMultiOpening)
			{
				int eventId = (!x.args.ContainsKey("event_id")) ? (-1) : int.Parse(x.args["event_id"] as string);
				int isRaid = (!x.args.ContainsKey("is_raid")) ? (-1) : int.Parse(x.args["is_raid"] as string);
				int createRoom = (!x.args.ContainsKey("create_room")) ? (-1) : int.Parse(x.args["create_room"] as string);
				if (eventId != -1 && isRaid != -1 && createRoom != -1)
				{
					PlayerPrefs.SetInt("webview_event_id", eventId);
					PlayerPrefs.SetInt("webview_isRaid", isRaid);
					PlayerPrefs.SetInt("webview_createRoom", createRoom);
					PlayerPrefs.SetInt("webview_event", 1);
					Singleton<BackButtonManager>.Instance.PushBackButton();
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
				}
			}
			else
			{
				// The notice is placed under the root of the footer's transform, drawn on top, and
				// destroys itself after its close animation once the positive button is pressed.
				GameObject obj = Object.Instantiate(Resources.Load("Popup01Medium") as GameObject);
				initObject(obj, SingletonMonoBehaviour<FooderController>.Instance.transform.root);
				obj.transform.SetAsLastSibling();
				obj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
				PopupObjects popup = obj.GetComponent<PopupObjects>();
				string message = "マルチが開放されていません。\n" + Singleton<Config>.Instance.serverConfig.multiOpenTimingStr.Replace("\n", string.Empty);
				popup.detailText.text = message;
				popup.titleText.text = "マルチ未開放";
				popup.positiveBtn.onClick.AddListener(delegate
				{
					popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						Destroy(obj);
					});
				});
				Singleton<BackButtonManager>.Instance.PushBackButton();
			}
		}
		if (x.path == "/openURL" && x.args.ContainsKey("url"))
		{
			string url = x.args["url"] as string;
			if (url != null)
			{
				Application.OpenURL(url);
			}
		}
	}

	/// <summary>
	/// Parents the target and resets it to unit scale at its parent's centre with zero size delta.
	/// </summary>
	private static void initObject(GameObject target, Transform parent)
	{
		RectTransform rect = target.GetComponent<RectTransform>();
		rect.SetParent(parent);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.anchoredPosition = Vector2.zero;
		rect.sizeDelta = Vector2.zero;
	}

	public void InitPosition()
	{
		if (infoPopupObj != null)
		{
			infoPopupObj.transform.localPosition = Vector3.zero;
		}
	}
}
