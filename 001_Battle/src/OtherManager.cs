/*
 * Runs the miscellaneous-menu screen. It waits until the game has started and no scene change is
 * running. It then hides buttons whose feature is turned off in server config or user data,
 * resizes a few remaining buttons to fill the gaps, and binds a list of handlers in ButtonType
 * order. Handlers open in-game web views (news, help, strategy, terms) whose link callbacks jump
 * to gacha, multiplayer, user detail, board, shop or event screens or to external URLs, or they
 * open popups for invites, account hand-over and returning to the title. Back-button state is
 * shared: it is turned off during setup and popup close animations, and popups register their own
 * back events.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// other manager
/// </summary>
public class OtherManager : MonoBehaviourCustom
{
	/// <summary>
	/// Each value is used as an index into ButtonEvent.ButtonList in Start, and setButtonEvent
	/// lists its actions in the same order, so adding or reordering a value means changing the
	/// button list and the action list together.
	/// </summary>
	public enum ButtonType
	{
		/// <summary>
		/// Counting starts at zero and each following value goes up by one, so Friend is 3, Title
		/// is 8 and OpeningMovie is 12, the last of 13 slots.
		/// </summary>
		Info = 0,
		Help,
		Option,
		Friend,
		UserPolicy,
		Strategy,
		Official,
		Question,
		Title,
		IconChange,
		PastStory,
		Inherit,
		OpeningMovie,
	}
	
	public GameObject Top;
	public RawImage BackgroundImage;

	/// <summary>
	/// Profile view that is refreshed after the player icon changes, but only while it is active in
	/// the hierarchy.
	/// </summary>
	public UserEditController User;
	/// <summary>
	/// Holds the menu buttons in ButtonType order and receives their click actions from
	/// setButtonEvent.
	/// </summary>
	public ButtonEvents ButtonEvent;

	/// <summary>
	/// Web-view panel shared by the news page (OpenInfo) and the strategy site (OpenStrategySite);
	/// whichever opens last sets its URL and link callback.
	/// </summary>
	public InfoController Info;
	public InfoController UserPolicy;
	public InfoController Help;

	public GameObject OptionPrefab;
	/// <summary>
	/// Created on first use by getOptionInstance and destroyed in OnDestroy, because it is parented
	/// under the footer's root rather than under this object.
	/// </summary>
	private OptionController optionInstance;

	public GameObject LargePopup;
	public GameObject InheritPopup;
	public GameObject OpeningMoviePlayer;
	public GameObject SceneFade;
	/// <summary>
	/// Cached in Start so OnDestroy can reset the header's icon action without going through
	/// HeaderController.Instance again.
	/// </summary>
	private HeaderController headerController;

	public GameObject PastStoryPre;
	public GameObject UI;

	public enum StoryType
	{
		MAIN_STORY,
		EVENT_STORY,
	}
	public StoryType CurrentStoryType;

	/// <summary>
	/// Start
	/// </summary>
	/// <returns></returns>
	private IEnumerator Start()
	{
		// Cached before the first yield so that OnDestroy has it even if the object is destroyed
		// while Start is still waiting.
		headerController = HeaderController.Instance;

		setButtonEvent();

		// Back input stays off until setup finishes and the 0.3 second wait at the end of Start
		// has passed, so a back press can't leave the screen while buttons are still being hidden.
		BackButtonManager.Instance.UIBackButtonOnOff(false);
		BackButtonManager.Instance.SetEneble(false);

		// アイコン遷移設定
		HeaderController.Instance.UserIconButtonAction = () =>
		{
			HeaderController.Instance.OpenPlayerIconList(() =>
			{
				HeaderController.Instance.LoadHeaderIcon();
				if (User.gameObject.activeInHierarchy)
				{
					User.Observe();
				}
			});
		};

		// Polls once per frame. Both waits must pass before the scene's intro animation plays and
		// buttons are changed.
		while (!GameManager.Instance.IsStarted)
		{
			yield return null;
		}

		while (GameSceneManager.Instance.isChanging)
		{
			yield return null;
		}

		GameSceneManager.Instance.PlayIOAnim(true);

		// Each hidden button from Friend, Question, Official, Info and Help adds one to
		// buttonOffCount. Strategy is hidden on its own rule and doesn't count, so buttonOffCount
		// ranges from 0 to 5.
		bool isButtonOff = false;
		int buttonOffCount = 0;
		// The invite button needs both a non-empty invite URL and the server switch; if either is
		// missing, its parent slot is hidden.
		if (GameDataManager.Instance.userData.InviteUrl == string.Empty || !Config.Instance.serverConfig.isInviteActive)
		{
			ButtonEvent.ButtonList[(int)ButtonType.Friend].transform.parent.gameObject.SetActive(false);
			isButtonOff = true;
			buttonOffCount++;
		}

		if (string.IsNullOrEmpty(Config.Instance.serverConfig.contactURL) || !Config.Instance.serverConfig.isContactActive)
		{
			ButtonEvent.ButtonList[(int)ButtonType.Question].transform.parent.gameObject.SetActive(false);
			isButtonOff = true;
			buttonOffCount++;
		}

		if (string.IsNullOrEmpty(Config.Instance.serverConfig.officialSiteURL))
		{
			ButtonEvent.ButtonList[(int)ButtonType.Official].transform.parent.gameObject.SetActive(false);
			isButtonOff = true;
			buttonOffCount++;
		}

		//お知らせ機能が非活動の場合ボタンを消す
		if (GameDataManager.Instance.InfoURL == string.Empty)
		{
			ButtonEvent.ButtonList[(int)ButtonType.Info].transform.parent.gameObject.SetActive(false);
			isButtonOff = true;
			buttonOffCount++;
		}

		//ヘルプ機能が非活動の場合ボタンを消す
		if (!Config.Instance.serverConfig.isHelpActive)
		{
			ButtonEvent.ButtonList[(int)ButtonType.Help].transform.parent.gameObject.SetActive(false);
			isButtonOff = true;
			buttonOffCount++;
		}

		// Hiding Strategy sets neither isButtonOff nor buttonOffCount, so this alone doesn't
		// trigger the relayout below.
		if (Config.Instance.serverConfig.captureSiteURL == string.Empty)
		{
			ButtonEvent.ButtonList[(int)ButtonType.Strategy].transform.parent.gameObject.SetActive(false);

		}

        // For each hidden button, one more spare button takes part in the layout, in the order
        // Strategy, OpeningMovie, Title. For example, hiding Friend and Question gives a count of
        // 2, so the Strategy and OpeningMovie slots get a 164 by 68 preferred size and the Info
        // button's size. A count above 3 changes nothing further.
        if (isButtonOff)
        {
			//1個外したとき
			if (buttonOffCount >= 1)
			{
				// Clearing ignoreLayout brings this slot back under the parent layout group, which
				// then places it using the preferred size set next.
				LayoutElement layout = ButtonEvent.ButtonList[(int)ButtonType.Strategy].transform.parent.gameObject.GetComponent<LayoutElement>();
				layout.ignoreLayout = false;
				layout.preferredHeight = 68;
				layout.preferredWidth = 164;

				RectTransform rect = ButtonEvent.ButtonList[(int)ButtonType.Strategy].GetComponent<RectTransform>();
                // The button itself is resized to match the Info button. Info's RectTransform is
                // read even when its slot was hidden above, since a hidden object still keeps its
                // size.
                rect.sizeDelta = ButtonEvent.ButtonList[(int)ButtonType.Info].GetComponent<RectTransform>().sizeDelta;
				// The label lookup is optional: if the button has no child named "Label" or no
				// Text on it, only the font size change is skipped.
				Transform labelTransform = ButtonEvent.ButtonList[(int)ButtonType.Strategy].transform.FindChild("Label");
				if (labelTransform != null)
				{
					Text label = labelTransform.GetComponent<Text>();
					if (label != null)
					{
						label.fontSize = 24;
					}
				}
			}
			//2個外したとき
			if (buttonOffCount >= 2)
			{
				LayoutElement layout = ButtonEvent.ButtonList[(int)ButtonType.OpeningMovie].transform.parent.gameObject.GetComponent<LayoutElement>();
				layout.ignoreLayout = false;
				layout.preferredHeight = 68;
				layout.preferredWidth = 164;

				RectTransform rect = ButtonEvent.ButtonList[(int)ButtonType.OpeningMovie].GetComponent<RectTransform>();
				rect.sizeDelta = ButtonEvent.ButtonList[(int)ButtonType.Info].GetComponent<RectTransform>().sizeDelta;
		    	Transform labelTransform = ButtonEvent.ButtonList[(int)ButtonType.OpeningMovie].transform.FindChild("Label");
				if (labelTransform != null)
				{
					Text label = labelTransform.GetComponent<Text>();
					if (label != null)
					{
					    label.fontSize = 18;
					}
				}
			}
			//3個外したとき
            if (buttonOffCount >= 3)
            {
		    	LayoutElement layout = ButtonEvent.ButtonList[(int)ButtonType.Title].transform.parent.gameObject.GetComponent<LayoutElement>();
				layout.ignoreLayout = false;
				layout.preferredHeight = 68;
		 	   	layout.preferredWidth = 164;

		 	   	RectTransform rect = ButtonEvent.ButtonList[(int)ButtonType.Title].GetComponent<RectTransform>();
				rect.sizeDelta = ButtonEvent.ButtonList[(int)ButtonType.Info].GetComponent<RectTransform>().sizeDelta;
				Transform labelTransform = ButtonEvent.ButtonList[(int)ButtonType.Title].transform.FindChild("Label");
				if (labelTransform != null)
				{
					Text label = labelTransform.GetComponent<Text>();
					if (label != null)
					{
						label.fontSize = 22;
					}
				}
			}
        }

		// While this screen is showing, the back button returns to the my-page scene. Popups
		// opened later register their own back events on top of this one.
		Singleton<BackButtonManager>.Instance.SetEvent(this, PrevMypage);

		// When past-story data is flagged, the past-story view opens on entry without a button
		// press.
		if (GameDataManager.Instance.PastStoryData.isPastStory)
		{
			OpenPastStory();
		}

		// The back button is turned back on only after this delay, after setup and any automatic
		// past-story opening.
		yield return new WaitForSeconds(0.3f);

		BackButtonManager.Instance.UIBackButtonOnOff(true);
		BackButtonManager.Instance.SetEneble(true);
	}

	/// <summary>
	/// Sets the button event.
	/// </summary>
	private void setButtonEvent()
	{
		// The order must match ButtonType: index 0 is Info and index 12 is OpeningMovie. Inserting
		// an entry out of place would bind each later button to its neighbour's action.
		List<UnityAction> tmp = new List<UnityAction>() {
			OpenInfo,	//お知らせ
			OpenHelp,	//ヘルプ
			OpenOption,	//オプション
			OpenFriend,	//ともだち紹介
			OpenUserPolicy,	//利用規約
			OpenStrategySite,	//攻略サイト
			OpenOfficialSite,	//公式サイト
			OpenQuestionPage,	//お問い合わせ
			GotoTitle,	//タイトルへ
			OpenPlayerIconList,	//アイコン更新
			OpenPastStory,	//ぬけたシーンを見る
			OpenInherit,
			OpMovie,
		};
		ButtonEvent.Set(tmp);
	}

	private void OpenInfo()
	{
		// Opens the news web view at the URL held in GameDataManager. Its callback turns link
		// paths clicked in the page into in-game navigation.
		InfoController.Request request = new InfoController.Request();
		
		request.url = GameDataManager.Instance.InfoURL;
		// The paths are checked one after another rather than with else, but a path string equals
		// at most one of them, so at most one branch runs. Numeric arguments go through int.Parse
		// or long.Parse; a missing key is handled, but a value that isn't a numeric string makes
		// the parse throw out of the callback.
		request.WebViewCallback = (x) =>
			{
				// A null result, for example when the page closes without a link, does nothing.
				if (x == null)
				{
					return;
				}

				// The optional id is saved as the selected gacha before the scene change, so the
				// gacha scene can start on that entry. Without an id, only the scene changes.
				if (x.path == "/gacha")
				{
					
					// The back button is pushed before leaving, which presumably closes the open
					// web view through its registered back event.
					Singleton<BackButtonManager>.Instance.PushBackButton();
					
					if (x.args.ContainsKey("id"))
					{
						// The id argument arrives as a string and is parsed to an int.
						GameDataManager.Instance.prefsData.GachaPrefs.seletedGachaId = int.Parse(x.args["id"] as string);
					}
					
					GameSceneManager.Instance.ChangeScene(SCENE_NAME.Gacha);
				}
				
				if (x.path == "/multi")
				{
					Singleton<BackButtonManager>.Instance.PushBackButton();
					GameSceneManager.Instance.ChangeScene(SCENE_NAME.MultiLoby);
				}
				
				if (x.path == "/user")
				{
					if (x.args.ContainsKey("id"))
					{
						// A user link without an id is ignored. With an id, the value is parsed as
						// a long and that user's detail is opened over the current screen.
						long user_id = long.Parse(x.args["id"] as string);
						Singleton<BackButtonManager>.Instance.PushBackButton();
						GameChatManager.Instance.ctrlUserDetail.GetUserDetail(user_id, PROFIEL_TYPE.NORMAL, string.Empty);
					}
				}

				if (x.path == "/bbs")
				{
					// quest_id, quest_type and difficulty_id are required: -1 marks a missing key,
					// and any of them missing ends the callback. event_type defaults to -1 and
					// story_id to 0, so for example a link with only the three required keys opens
					// the board with event type -1 and story 0.
					int quest_id = x.args.ContainsKey("quest_id") ? int.Parse(x.args["quest_id"] as string) : -1;
					if (quest_id == -1)
					{
						return;
					}
					int quest_type = x.args.ContainsKey("quest_type") ? int.Parse(x.args["quest_type"] as string) : -1;
					if (quest_type == -1)
					{
						return;
					}
					int difficulty_id = x.args.ContainsKey("difficulty_id") ? int.Parse(x.args["difficulty_id"] as string) : -1;
					if (difficulty_id == -1)
					{
						return;
					}
					int event_type = x.args.ContainsKey("event_type") ? int.Parse(x.args["event_type"] as string) : -1;
					int story_id = x.args.ContainsKey("story_id") ? int.Parse(x.args["story_id"] as string) : 0;
					Singleton<BackButtonManager>.Instance.PushBackButton();
					Singleton<BBSInstance>.Instance.CreateBBSMain(quest_id, (GameDataManager.QuestType)quest_type, difficulty_id, (GameDataManager.EventType)event_type, story_id);
				}

				if (x.path == "/purchase_gem")
				{
					// When CheckPlayerReady(null) returns true, the shop isn't opened and the web
					// view stays open.
					LobbyString lobbyString = new LobbyString();
					if (lobbyString.CheckPlayerReady(null))
					{
						return;
					}
					
					
					Singleton<BackButtonManager>.Instance.PushBackButton();
					Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null, null);
				}

				if (x.path == "/event")
				{
					// If multiplayer isn't open yet, a notice popup is shown instead of jumping.
					// Its text adds the server's opening-time string with its line breaks removed.
					// The popup is destroyed only after its close animation's PopupFlag turns
					// false.
					if (!Singleton<UserDataController>.Instance.isMultiOpening)
					{
						GameObject popup = null;
						popup = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
						initObject(popup, FooderController.Instance.transform.root);
						popup.transform.SetAsLastSibling();
						popup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
						
						PopupObjects popupController = popup.GetComponent<PopupObjects>();
						string detail = "マルチが開放されていません。\n" + Config.Instance.serverConfig.multiOpenTimingStr.Replace("\n",string.Empty);
						popupController.detailText.text = detail;
						popupController.titleText.text = "マルチ未開放";
						popupController.positiveBtn.onClick.AddListener(() =>
						{
							popupController.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
						                                               () =>
						                                               {
								Destroy(popup);
							});
						});
						
						// The back button is still pushed here, so the web view closes while the
						// notice stays on screen.
						Singleton<BackButtonManager>.Instance.PushBackButton();
						return;
					}

					int event_id = x.args.ContainsKey("event_id") ? int.Parse(x.args["event_id"] as string) : -1;
					int is_raid = x.args.ContainsKey("is_raid") ? int.Parse(x.args["is_raid"] as string) : -1;
					int create_room = x.args.ContainsKey("create_room") ? int.Parse(x.args["create_room"] as string) : -1;

					// All three event arguments are required; if any key is missing, nothing is
					// saved and the scene doesn't change.
					if (event_id == -1 || is_raid == -1 || create_room == -1)
					{
						return;
					}

					// The values go into PlayerPrefs because this scene is about to be replaced,
					// and only stored data outlives the change. webview_event set to 1 marks that
					// a web-view event request is waiting.
					PlayerPrefs.SetInt("webview_event_id", event_id);
					PlayerPrefs.SetInt("webview_isRaid", is_raid);
					PlayerPrefs.SetInt("webview_createRoom", create_room);
					PlayerPrefs.SetInt("webview_event", 1);

					Singleton<BackButtonManager>.Instance.PushBackButton();
					GameSceneManager.Instance.ChangeScene(SCENE_NAME.MultiLoby);
				}

				// Both the key check and the null check are needed: the key may be missing, or its
				// value may not be a string, in which case the as cast gives null.
				if (x.path == "/openURL" && x.args.ContainsKey("url"))
				{
					string url = x.args["url"] as string;
					if (url != null)
					{
						 Application.OpenURL(url);
					}
				}
			};

		// Stretch mode is used for the news page; the terms page in OpenUserPolicy turns it off.
		request.isStretch = true;

		Info.Open(request);
	}

	/// <summary>
	/// Opens the help web view. Its URL is built from the server program path plus the help API
	/// path and passed through the network manager's GetUrl. The link routing is the same as in
	/// OpenInfo, except that for gacha the id is saved before the back button is pushed.
	/// </summary>
	public void OpenHelp()
	{
		InfoController.Request request = new InfoController.Request();

		// GetUrl receives a path relative to the server program path, so changing the server root
		// only needs GetServerProgramPath to change.
		request.url = GameManager.Instance.Network.GetUrl(GameDataManager.Instance.GetServerProgramPath() + "api/web_view/help/top");
		request.WebViewCallback = (x) =>
		{
			if (x == null)
			{
				return;
			}
			
			if (x.path == "/gacha")
			{
				
				
				if (x.args.ContainsKey("id"))
				{
					GameDataManager.Instance.prefsData.GachaPrefs.seletedGachaId = int.Parse(x.args["id"] as string);
				}
				
				Singleton<BackButtonManager>.Instance.PushBackButton();
				GameSceneManager.Instance.ChangeScene(SCENE_NAME.Gacha);
			}
			
			if (x.path == "/multi")
			{
				Singleton<BackButtonManager>.Instance.PushBackButton();
				GameSceneManager.Instance.ChangeScene(SCENE_NAME.MultiLoby);
			}
			
			if (x.path == "/user")
			{
				if (x.args.ContainsKey("id"))
				{
					long user_id = long.Parse(x.args["id"] as string);
					Singleton<BackButtonManager>.Instance.PushBackButton();
					GameChatManager.Instance.ctrlUserDetail.GetUserDetail(user_id, PROFIEL_TYPE.NORMAL, string.Empty);
				}
			}
			
			if (x.path == "/bbs")
			{
				int quest_id = x.args.ContainsKey("quest_id") ? int.Parse(x.args["quest_id"] as string) : -1;
				if (quest_id == -1)
				{
					return;
				}
				int quest_type = x.args.ContainsKey("quest_type") ? int.Parse(x.args["quest_type"] as string) : -1;
				if (quest_type == -1)
				{
					return;
				}
				int difficulty_id = x.args.ContainsKey("difficulty_id") ? int.Parse(x.args["difficulty_id"] as string) : -1;
				if (difficulty_id == -1)
				{
					return;
				}
				int event_type = x.args.ContainsKey("event_type") ? int.Parse(x.args["event_type"] as string) : -1;
				int story_id = x.args.ContainsKey("story_id") ? int.Parse(x.args["story_id"] as string) : 0;
				Singleton<BackButtonManager>.Instance.PushBackButton();
				Singleton<BBSInstance>.Instance.CreateBBSMain(quest_id, (GameDataManager.QuestType)quest_type, difficulty_id, (GameDataManager.EventType)event_type, story_id);
			}

			if (x.path == "/event")
			{
				// Same notice-popup branch as in OpenInfo: without multiplayer open, the event
				// link shows a notice, closes the help view and stops.
				if (!Singleton<UserDataController>.Instance.isMultiOpening)
				{
					GameObject popup = null;
					popup = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
					initObject(popup, FooderController.Instance.transform.root);
					popup.transform.SetAsLastSibling();
					popup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					
					PopupObjects popupController = popup.GetComponent<PopupObjects>();
					string detail = "マルチが開放されていません。\n" + Config.Instance.serverConfig.multiOpenTimingStr.Replace("\n",string.Empty);
					popupController.detailText.text = detail;
					popupController.titleText.text = "マルチ未開放";
					popupController.positiveBtn.onClick.AddListener(() =>
					{
						popupController.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
	                                               () =>
	                                               {
							Destroy(popup);
						});
					});
					
					Singleton<BackButtonManager>.Instance.PushBackButton();
					return;
				}
				
				int event_id = x.args.ContainsKey("event_id") ? int.Parse(x.args["event_id"] as string) : -1;
				int is_raid = x.args.ContainsKey("is_raid") ? int.Parse(x.args["is_raid"] as string) : -1;
				int create_room = x.args.ContainsKey("create_room") ? int.Parse(x.args["create_room"] as string) : -1;
				
				if (event_id == -1 || is_raid == -1 || create_room == -1)
				{
					return;
				}
				
				PlayerPrefs.SetInt("webview_event_id", event_id);
				PlayerPrefs.SetInt("webview_isRaid", is_raid);
				PlayerPrefs.SetInt("webview_createRoom", create_room);
				PlayerPrefs.SetInt("webview_event", 1);

				Singleton<BackButtonManager>.Instance.PushBackButton();
				GameSceneManager.Instance.ChangeScene(SCENE_NAME.MultiLoby);
			}
			
			if (x.path == "/purchase_gem")
			{
				LobbyString lobbyString = new LobbyString();
				if (lobbyString.CheckPlayerReady(null))
				{
					return;
				}
				
				
				Singleton<BackButtonManager>.Instance.PushBackButton();
				Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null, null);
			}
			
			if (x.path == "/openURL" && x.args.ContainsKey("url"))
			{
				string url = x.args["url"] as string;
				if (url != null)
				{
					Application.OpenURL(url);
				}
			}
		};
		request.isStretch = true;

		Help.Open(request);
	}

	/// <summary>
	/// The invite URL isn't opened directly; InviteCheck first asks the server whether inviting is
	/// allowed.
	/// </summary>
	private void OpenFriend()
	{
		StartCoroutine(InviteCheck());
	}

	/// <summary>
	/// Invites the check.
	/// </summary>
	/// <returns>The check.</returns>
	private IEnumerator InviteCheck()
	{
		// A small connecting window covers the request and is removed as soon as the response is
		// done, before the result is checked.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + "api/user/invite/check");
		while (!response.IsDone)
		{
			yield return null;
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		// Every key on the path is checked before the type is compared, so a response without data
		// or type falls through to opening the invite URL. Type "11" shows the server's summary
		// and message in the invite-limit popup instead.
		if (response.JsonData.KeyExists("data") && response.JsonData["data"].KeyExists("type")
		    && response.JsonData["data"]["type"].ToString() == "11")
		{
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeInviteLimit(response.JsonData["data"]["summary"].ToString(), response.JsonData["data"]["message"].ToString(), GameDataManager.Instance.userData.InviteUrl);
			// The response is disposed on both paths, before the early yield break here and before
			// opening the URL below.
			response.Dispose();
			yield break;
		}

		response.Dispose();

		Application.OpenURL(GameDataManager.Instance.userData.InviteUrl);
	}

	private void OpenUserPolicy()
	{

		// Opens the terms page with no link callback, so links in it aren't routed into the game.
		// It isn't stretched and uses a 0.2 second wait time for its animation.
		InfoController.Request request = new InfoController.Request();
		
		request.url = GameManager.Instance.Network.GetUrl(GameDataManager.Instance.GetServerProgramPath() + "api/web_view/terms");
		request.isStretch = false;
		request.waitAnimTime = 0.2f;
		
		UserPolicy.Open(request);

	}

	/// <summary>
	/// Opens the option.
	/// </summary>
	private void OpenOption()
	{
		// The option window is reused across openings; only its active state is switched on here.
		getOptionInstance().gameObject.SetActive(true);
	}

	/// <summary>
	/// Gets the option instance.
	/// </summary>
	/// <returns>The option instance.</returns>
	private OptionController getOptionInstance()
	{
		// The check uses Unity's overloaded null test, so a window destroyed elsewhere also counts
		// as missing and a fresh one is created.
		if (optionInstance == null)
		{
			GameObject obj = Instantiate(OptionPrefab) as GameObject;
			// Parented under the footer's root so it draws over the whole UI, then its
			// RectTransform is reset with a scale of one.
			obj.transform.SetParent(FooderController.Instance.transform.root);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
			optionInstance = obj.GetComponent<OptionController>();
		}

		return optionInstance;
	}

	private void OpenPastStory()
	{
		// A new past-story view is created each time this runs, under UI.
		GameObject script = Instantiate(PastStoryPre) as GameObject;
		script.transform.SetParent(UI.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(script, Vector3.one);
		OtherPastStoryController storyScript = script.GetComponent<OtherPastStoryController>();
		// CtrlOther must be set before Init so that the view can call back into this manager while
		// it sets itself up.
		storyScript.CtrlOther = this;
		storyScript.Init();
	}

	//アイコン切替
	private void OpenPlayerIconList()
	{
		// Unlike the header icon action set in Start, this doesn't reload the header icon; it only
		// refreshes User, and only if User is active.
		HeaderController.Instance.OpenPlayerIconList(() =>
		{
			if (User.gameObject.activeInHierarchy)
			{
				User.Observe();
			}
		});
	}

	/// <summary>
	/// Opens the official site.
	/// </summary>
	private void OpenOfficialSite()
	{
		// The Official button is hidden in Start when this URL is empty, so this runs only with a
		// non-empty URL.
		Application.OpenURL(Config.Instance.serverConfig.officialSiteURL);
	}

	/// <summary>
	/// Opens the strategy site.
	/// </summary>
	private void OpenStrategySite()
	{
		// Shows the strategy site inside the shared Info panel rather than in an external browser,
		// with the same link routing as OpenInfo.
		InfoController.Request request = new InfoController.Request();
		request.url = Config.Instance.serverConfig.captureSiteURL;
		request.WebViewCallback = (x) =>
		{
			if (x == null)
			{
				return;
			}
			
			if (x.path == "/gacha")
			{
				if (x.args.ContainsKey("id"))
				{
					GameDataManager.Instance.prefsData.GachaPrefs.seletedGachaId = int.Parse(x.args["id"] as string);
				}
				
				Singleton<BackButtonManager>.Instance.PushBackButton();
				GameSceneManager.Instance.ChangeScene(SCENE_NAME.Gacha);
			}
			
			if (x.path == "/multi")
			{
				Singleton<BackButtonManager>.Instance.PushBackButton();
				GameSceneManager.Instance.ChangeScene(SCENE_NAME.MultiLoby);
			}
			
			if (x.path == "/user")
			{
				if (x.args.ContainsKey("id"))
				{
					long user_id = long.Parse(x.args["id"] as string);
					Singleton<BackButtonManager>.Instance.PushBackButton();
					GameChatManager.Instance.ctrlUserDetail.GetUserDetail(user_id, PROFIEL_TYPE.NORMAL, string.Empty);
				}
			}
			
			if (x.path == "/bbs")
			{
				int quest_id = x.args.ContainsKey("quest_id") ? int.Parse(x.args["quest_id"] as string) : -1;
				if (quest_id == -1)
				{
					return;
				}
				int quest_type = x.args.ContainsKey("quest_type") ? int.Parse(x.args["quest_type"] as string) : -1;
				if (quest_type == -1)
				{
					return;
				}
				int difficulty_id = x.args.ContainsKey("difficulty_id") ? int.Parse(x.args["difficulty_id"] as string) : -1;
				if (difficulty_id == -1)
				{
					return;
				}
				int event_type = x.args.ContainsKey("event_type") ? int.Parse(x.args["event_type"] as string) : -1;
				int story_id = x.args.ContainsKey("story_id") ? int.Parse(x.args["story_id"] as string) : 0;
				Singleton<BackButtonManager>.Instance.PushBackButton();
				Singleton<BBSInstance>.Instance.CreateBBSMain(quest_id, (GameDataManager.QuestType)quest_type, difficulty_id, (GameDataManager.EventType)event_type, story_id);
			}
			
			if (x.path == "/purchase_gem")
			{
				LobbyString lobbyString = new LobbyString();
				if (lobbyString.CheckPlayerReady(null))
				{
					return;
				}
				
				
				Singleton<BackButtonManager>.Instance.PushBackButton();
				Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null, null);
			}
			
			if (x.path == "/event")
			{
				if (!Singleton<UserDataController>.Instance.isMultiOpening)
				{
					GameObject popup = null;
					popup = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
					initObject(popup, FooderController.Instance.transform.root);
					popup.transform.SetAsLastSibling();
					popup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					
					PopupObjects popupController = popup.GetComponent<PopupObjects>();
					string detail = "マルチが開放されていません。\n" + Config.Instance.serverConfig.multiOpenTimingStr.Replace("\n",string.Empty);
					popupController.detailText.text = detail;
					popupController.titleText.text = "マルチ未開放";
					popupController.positiveBtn.onClick.AddListener(() =>
					{
						popupController.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
	                                               () =>
	                                               {
							Destroy(popup);
						});
					});
					
					Singleton<BackButtonManager>.Instance.PushBackButton();
					return;
				}
				
				int event_id = x.args.ContainsKey("event_id") ? int.Parse(x.args["event_id"] as string) : -1;
				int is_raid = x.args.ContainsKey("is_raid") ? int.Parse(x.args["is_raid"] as string) : -1;
				int create_room = x.args.ContainsKey("create_room") ? int.Parse(x.args["create_room"] as string) : -1;
				
				if (event_id == -1 || is_raid == -1 || create_room == -1)
				{
					return;
				}
				
				PlayerPrefs.SetInt("webview_event_id", event_id);
				PlayerPrefs.SetInt("webview_isRaid", is_raid);
				PlayerPrefs.SetInt("webview_createRoom", create_room);
				PlayerPrefs.SetInt("webview_event", 1);

				Singleton<BackButtonManager>.Instance.PushBackButton();
				GameSceneManager.Instance.ChangeScene(SCENE_NAME.MultiLoby);
			}
			
			if (x.path == "/openURL" && x.args.ContainsKey("url"))
			{
				string url = x.args["url"] as string;
				if (url != null)
				{
					Application.OpenURL(url);
				}
			}
		};
		
		// Opening through Info replaces any news URL and callback that Info held before.
		request.isStretch = true;
		Info.Open(request);
	}

	/// <summary>
	/// Opens the question page.
	/// </summary>
	private void OpenQuestionPage()
	{
		// The Question button is hidden in Start unless this URL is non-empty and contact is
		// active on the server.
		Application.OpenURL(Config.Instance.serverConfig.contactURL);
	}

	/// <summary>
	/// Asks for confirmation before the server issues a hand-over ID and password. The first
	/// callback closes the popup, removes this popup's back event and starts the request. The
	/// second callback closes and removes the back event without a request.
	/// </summary>
	private void OpenInherit()
	{
		GameObject popup = null;

		popup = Instantiate(LargePopup) as GameObject;
		PopupObjects popupController = popup.GetComponent<PopupObjects>();
		string detail = "発行後、必ずメモをお取りください\n引き継ぎには引き継ぎＩＤとパスワードが必要になります \nＩＤ，パスワードを発行しますか？";
		PopupModel model = PopupModel.Full("引き継ぎID、パスワード発行確認"
		                                   , detail
		                                   , string.Empty
		                                   , string.Empty
		                                   , () =>
											{
												closePopupCallback(popupController);
												// DeleteLastEvent removes the back event registered
												// below. A back-button press closes the popup
												// through that event without calling
												// DeleteLastEvent.
												BackButtonManager.Instance.DeleteLastEvent();
												StartCoroutine(openInheritResult());
											}
										   , () =>
											{
												closePopupCallback(popupController);
		                                        BackButtonManager.Instance.DeleteLastEvent();
											});

		popupController.Set(model);

		// Registered after the popup's model is set but before it is placed under the footer's
		// root, so the back button closes this popup instead of returning to my page.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {closePopupCallback(popupController);});

		initObject(popup, FooderController.Instance.transform.root);
	}

	/// <summary>
	/// Requests a new hand-over ID and password and shows them in a popup together with an expiry
	/// time. Reading data.valid_time and data.take_over_id assumes the response has a data object.
	/// </summary>
	private IEnumerator openInheritResult()
	{
		string url = "api/user/makepass";
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + url);
		while (!response.IsDone)
		{
			yield return null;
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		GameObject popup = null;

		// Without valid_time, the shown expiry falls back to the current local time.
		DateTime date = DateTime.Now;
		if (response.JsonData["data"].KeyExists("valid_time"))
		{
			// valid_time is taken as milliseconds since the Unix epoch in UTC and converted to
			// local time. For example, 90000 gives an instant 1 minute 30 seconds past the epoch.
			long valid_time = Convert.ToInt64(response.JsonData["data"]["valid_time"].ToString());
			DateTime sdt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime dt = sdt.AddMilliseconds(valid_time);
			date = dt.ToLocalTime();
		}

		// The numbers aren't zero-padded, so an hour of 9 and a minute of 5 give 9時5分.
		string detail = string.Format("{0}月{1}日({2}){3}時{4}分",date.Month, date.Day, DateTimeConvert.GetDayOfWeekStr(date),date.Hour, date.Minute);
		string id = response.JsonData["data"]["take_over_id"].ToString();
		string password = response.JsonData["data"]["password"].ToString();
		// The first callback copies the ID and password to the clipboard, and the second hands
		// them to a mail composer with a fixed subject. Neither closes the popup.
		PopupModel model = PopupModel.Full("引き継ぎID、パスワード", detail, string.Empty, string.Empty
		                                   , () =>
		                                   	{
												string info = string.Format("引き継ぎID\n{0}\nパスワード\n{1}",id, password);
												ClipBoard.ExportString(info);
		                                   	}
		                                   , () =>
		                                    {
		                                   		string subject = "引き継ぎID、パスワード";
		                                   		string body = string.Format("引き継ぎID\n{0}\nパスワード\n{1}",id, password);
		                                        SchemeUtil.Mail(subject, body);
		                                    });

		popup = Instantiate(InheritPopup) as GameObject;

		InheritPopup popupController = popup.GetComponent<InheritPopup>();

		popupController.Set(model);
		popupController.ID.text = id;
		popupController.Password.text = password;
		// The back button closes the result popup but doesn't remove its own back event, while the
		// popup's button below does both.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {closePopupCallback(popupController);});

		ButtonEvents buttonEvent = popupController.GetComponent<ButtonEvents>();
		if (buttonEvent != null)
		{
			// Only a single action is passed, so only the popup's first button is bound, and it
			// closes the popup.
			buttonEvent.Set(new List<UnityAction>()
			                {
								() => {
									closePopupCallback(popupController);
									BackButtonManager.Instance.DeleteLastEvent();
							}
							});
		}

		initObject(popup, FooderController.Instance.transform.root);
		// The response is disposed only after the ID and password have been copied into local
		// strings, which the callbacks keep using.
		response.Dispose();
	}

	private void OpMovie()
	{
		// The opening movie is played by switching to the Opening scene; the coroutines below
		// aren't involved in that path.
		GameSceneManager.Instance.ChangeScene(SCENE_NAME.Opening);
	}

	/// <summary>
	/// Plays the opening movie over this screen. It first makes sure the file exists or is
	/// downloaded, fades out, loads and plays the movie, then hides the fade. EndCallback fades
	/// back in and restores the BGM.
	/// </summary>
	private IEnumerator OpMoviePlay()
	{
		yield return StartCoroutine(downloadOpMovie());

		// BGM entries are chosen by index: 14 plays during the movie and 1 is restored in
		// EndCallback.
		CriSoundManager.Instance.PlayBGM(CriSoundModel.BGMName[14]);

		BackButtonManager.Instance.SetEneble(false);

		GameObject fade = Instantiate(SceneFade) as GameObject;
		
		fade.transform.SetParent(GlobalMenuController.Instance.transform.root);
		fade.transform.SetAsLastSibling();
		Singleton<GameUIManager>.Instance.InitRectTransform(fade, Vector3.one);
		// SceneAnimFlag set to false starts the fade-out. The 0.35 second wait matches the wait in
		// closeMovieCallback.
		fade.GetComponent<Animator>().SetBool("SceneAnimFlag", false);
		yield return new WaitForSeconds(0.35f);
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

		GameObject obj = Instantiate(OpeningMoviePlayer) as GameObject;
        obj.transform.SetParent(GlobalMenuController.Instance.transform);
        obj.transform.SetAsLastSibling();
		OpMoviePlayer player = obj.GetComponent<OpMoviePlayer>();
		player.InitRectTransform();

		player.EndCallback = () =>{
			StartCoroutine(closeMovieCallback(fade));
			CriSoundManager.Instance.PlayBGM(CriSoundModel.BGMName[1]);
		};
		// The player must finish loading before Play is started. Play runs as its own coroutine so
		// that this one can watch its status.
		yield return StartCoroutine(player.Load());
		StartCoroutine(player.Play());

		// The texture scale can only be read once playback has started; a movie in error has
		// already ended through EndCallback.
		while (player.status != CriManaPlayer.Status.Playing && player.status != CriManaPlayer.Status.Error)
		{
			yield return null;
		}
		
		// Abs keeps the rect's size positive even when the material's texture scale is negative.
		Vector2 size = new Vector2(Mathf.Abs(player.moviePlayer.movieMaterial.mainTextureScale.x),
		                                    Mathf.Abs(player.moviePlayer.movieMaterial.mainTextureScale.y));
		player.TargetTexture.uvRect = new Rect(Vector2.zero, size);

		
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		// Back input stays off for the whole movie; closeMovieCallback turns it back on after the
		// fade-in.
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		fade.SetActive(false);
	}

	/// <summary>
	/// Returns at once if the movie file is already in the persistent Movie folder. Otherwise it
	/// asks before downloading and waits until isDownload turns false.
	/// </summary>
	private IEnumerator downloadOpMovie()
	{
		if (!File.Exists(GameDataManager.Instance.GetPersistentDataPath()+ "/Movie/" + OpMoviePlayer.OpMovieFileName))
		{

			bool isDownload = true;
			string detail = "動画ファイルが見つかりませんでした\nダウンロードしますか?\nダウンロードには数分かかる場合があります。";
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", detail, "OK", "キャンセル"
			                                                              , () =>
			                                                              	{
																				Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
																				// isDownload is cleared only from the download's
																				// completion callback, which also removes the
																				// loading window. The wait loop below depends on
																				// that callback being called.
																				StartCoroutine(CriInstallManager.Instance.DownloadFile(OpMoviePlayer.OpMovieFileName, CriInstallManager.InstallType.Movie, (error) => { isDownload = false; Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow(); }));
			                                                              	}
			                                                              , () =>
			                                                              	{
																				// The stop calls use method names as strings, so
																				// they refer to coroutines by name.
																				StopCoroutine("OpMoviePlay");
																				StopCoroutine("downloadOpMovie");
			                                                              	});

			while (isDownload)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Reverses the fade set up in OpMoviePlay: it turns the fade and all its children back on,
	/// sets the flag to true, waits the same 0.35 seconds, then destroys the fade and turns back
	/// input on again.
	/// </summary>
	private IEnumerator closeMovieCallback(GameObject fade)
	{
		fade.SetActive(true);
		fade.GetComponent<Animator>().SetBool("SceneAnimFlag", true);

		for (int i = 0; i < fade.transform.childCount; i++)
		{
			fade.transform.GetChild(i).gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(0.35f);

		Destroy(fade);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	/// <summary>
	/// Gotos the title.
	/// </summary>
	private void GotoTitle()
	{
		// popup is captured by all three callbacks before it is assigned. This works because the
		// callbacks run only on clicks, after ResourcesLoad below has set it.
		string detail = "タイトルへ戻ります。\nよろしいですか？";
		GameObject popup = null;
		PopupModel model = PopupModel.Full("確認", detail, "OK", "キャンセル"
		                                   , () =>
		                                   	{
												
		                                   		PopupObjects popupController = popup.GetComponent<PopupObjects>();
												// UI input is turned off while the popup's close
												// animation runs, so no other button can be pressed
												// before the logout starts, and it is turned on
												// again once PopupFlag turns false.
												GameSceneManager.Instance.SetEventSystemEneble(false);
		                                   		popupController.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
	                                               () =>
	                                               {
													GameSceneManager.Instance.SetEventSystemEneble(true);
												});

												// The logout flag is saved before leaving, so it
												// survives the return to the logo scene.
												GameDataManager.Instance.prefsData.OtherPrefs.isMenuLogOut = true;
												GameDataManager.Instance.prefsData.OtherPrefs.Save();
												// The coroutine runs on GameSceneManager, not on
												// this object, so it keeps running after this screen
												// is destroyed.
												GameSceneManager.Instance.StartCoroutine(GameSceneManager.Instance.GotoLogo());
		                                   	}
		                                   , () =>
											{
												PopupObjects popupController = popup.GetComponent<PopupObjects>();
												GameSceneManager.Instance.SetEventSystemEneble(false);
												popupController.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
			                                               () =>
			                                               {
																GameSceneManager.Instance.SetEventSystemEneble(true);
																Destroy(popup);
															});
		                                   		// Only the cancel button removes the back event. The
		                                   		// back-button event below closes the popup the same
		                                   		// way but doesn't remove itself.
		                                   		BackButtonManager.Instance.DeleteLastEvent();
											});
		popup = PopupObjects.ResourcesLoad("Popup02Medium", model, false);
		initObject(popup, FooderController.Instance.transform.root);
		popup.transform.SetAsLastSibling();
		popup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		Singleton<BackButtonManager>.Instance.SetEvent(this,
			() =>
		    {
				PopupObjects popupController = popup.GetComponent<PopupObjects>();
				GameSceneManager.Instance.SetEventSystemEneble(false);
				popupController.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
																			   () =>
		                                                                       {
					GameSceneManager.Instance.SetEventSystemEneble(true);
					Destroy(popup);
				});
		                                       });
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		if (headerController != null)
        {
        	// Replaces the icon action set in Start, which refers to this object's User, with one
        	// that reloads the header icon and updates the multiplayer user icon ID.
        	headerController.UserIconButtonAction =
			() =>
			{
				headerController.OpenPlayerIconList(() =>
				{
					headerController.LoadHeaderIcon();
					Singleton<MultiPropertyManager>.Instance.SetUserIconID();
                });
			};
        }
        // The option window lives under the footer's root, so it is destroyed here explicitly.
        if (optionInstance != null)
        {
        	Destroy(optionInstance.gameObject);
        }
	}

	/// <summary>
	/// Prevs the mypage.
	/// </summary>
	private void PrevMypage()
	{
		GameSceneManager.Instance.ChangeScene(SCENE_NAME.Mypage);
	}

	/// <summary>
	/// Inits the object.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="parent">Parent.</param>
	private void initObject(GameObject target, Transform parent)
	{
		// Puts the object under the given parent at the origin with a scale of one. A zero
		// sizeDelta makes it the same size as the parent only if its anchors stretch.
		RectTransform _transform = target.GetComponent<RectTransform>();
		_transform.SetParent(parent);
		_transform.localPosition = Vector3.zero;
		_transform.localScale = Vector3.one;
		_transform.anchoredPosition = Vector2.zero;
		_transform.sizeDelta = Vector2.zero;
	}
	/// <summary>
	/// Closes a popup through its close animation. A null popup does nothing. Back input is off
	/// until PopupFlag turns false; then back input comes back, the popup is destroyed, and the
	/// optional callback runs last.
	/// </summary>
	private void closePopupCallback(PopupObjects popup, UnityAction callback = null)
	{
		if (popup == null)
		{
			return;
		}
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
		                                    () =>     {
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Destroy(popup.gameObject);
			if (callback != null)
			{
				callback.Invoke();
			}
		});
	}
}
