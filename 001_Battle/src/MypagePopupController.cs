/*
 * Shows the chain of popups that runs when the my-page screen opens. The order is a debug login
 * bonus, notices, the comeback and login bonuses, the daily mission or mission-complete effect,
 * raid results, and then the two Atom reward coroutines. Each step is a coroutine that puts a
 * prefab under the UI canvas and gives it a callback that sets a local flag. The coroutine then
 * checks that flag every frame, so the popups appear one after another. Start caches the gift,
 * mission and info controllers, so Init and the Make methods that use those controllers depend on
 * Start having run. IsButtonOn and MypageData.isInfoEnd are set true only after the whole chain
 * finishes.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using static WebMediator;
using System;
using System.Collections.Generic;

public class MypagePopupController : MonoBehaviourCustom {
	private GiftPopupController ctrlGiftPopup;
	private MissionPopupController ctrlMission;
	private InfoController ctrlInfo;

	// Use this for initialization
	void Start () {
		// All three lookups go through the Controller object of the MypageObject singleton; the
		// fields stay null until Start runs.
		ctrlGiftPopup = SingletonMonoBehaviour<MypageObject>.Instance.Controller.GetComponent<GiftPopupController>();
		ctrlMission = SingletonMonoBehaviour<MypageObject>.Instance.Controller.GetComponent<MissionPopupController>();
		ctrlInfo = SingletonMonoBehaviour<MypageObject>.Instance.Controller.GetComponent<InfoController>();
	}

	/// <summary>
	/// Callers cannot wait on this method; they can watch MypageData.isInfoEnd, which turns true at
	/// the end of InitCoroutine.
	/// </summary>
	public void Init() {
		StartCoroutine(InitCoroutine());
	}

	public IEnumerator InitCoroutine() {
		// ログイン後じゃないとボーナスできないからここにいる
		if(SingletonMonoBehaviour<MypageData>.Instance.isBonusDebug) {
			// This popup is shown first and awaited, with the day and combo coming from
			// MypageData.bonusDebugDay and bonusDebugCombo instead of server data.
			yield return StartCoroutine(MakeDebugLoginPopup());
		}
		// Because && binds tighter than ||, the isNotice check applies only when the previous
		// scene was Adventure, while Title, Empty and Loading always take this branch. For
		// example, returning from Adventure with isNotice already true falls through to the bonus
		// test below.
		if(Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Title ||
		   Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Empty ||
		   Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Loading ||
		   Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Adventure &&
		   !Singleton<GameDataManager>.Instance.isNotice) {
			// タイトルから遷移してきた場合お知らせ表示

			if(!SingletonMonoBehaviour<MypageData>.Instance.isInMypage) {
				// マイページでリロードされたとき用
				Singleton<GameDataManager>.Instance.isNotice = true;
				// InitStartPopup runs the bonuses, the info web view and the daily mission prompt;
				// the mission-complete check done in the other branches does not run on this path.
				yield return StartCoroutine(InitStartPopup());
			}
		} else if(Singleton<GameDataManager>.Instance.loginBonusData.bonusData != null ||
			!Singleton<GameDataManager>.Instance.loginBonusData.GetProductFlg()) {

			// This branch is taken when the server sent fresh bonus data, or when GetProductFlg()
			// is still false for the stored login bonus.
			yield return StartCoroutine(StartBonus());

			yield return StartCoroutine(MakeMissionComplete());
		} else {
			// With no pending bonus, only the mission-complete check runs.
			yield return StartCoroutine(MakeMissionComplete());
		}

		// A raid result held in MypageData adds its success or failure popup after the bonus and
		// mission steps.
		if(SingletonMonoBehaviour<MypageData>.Instance.raidResult != null) {
			yield return StartCoroutine( MakeRaidPopup() );
		}

		// Both Atom reward coroutines run in this order after whichever branch above was taken.
		yield return StartCoroutine(GMSingleton<GameManager>.Instance.Atom.GetComponent<Atom>().GetAtomReward());
		yield return StartCoroutine(GMSingleton<GameManager>.Instance.Atom.GetComponent<Atom>().GetPlaybitReward());

		// The coroutine waits one frame before buttons are turned back on and isInfoEnd is set.
		yield return 0;
		Singleton<GameUIManager>.Instance.IsButtonOn = true;

		SingletonMonoBehaviour<MypageData>.Instance.isInfoEnd = true;
	}

	private IEnumerator InitStartPopup() {
		// The order is fixed: bonuses, then the info web view (skipped when Config.IsAppleAPP is
		// true), then the daily mission prompt, and each step waits for its popup's end callback.
		yield return StartCoroutine(StartBonus());

		if(!Singleton<Config>.Instance.IsAppleAPP) {
			var isInfoEnd = false;
			MakeInfoPopup(Singleton<GameDataManager>.Instance.InfoURL,() => {
				isInfoEnd = true;
			});
            while (!isInfoEnd) yield return 0;
        }

		// MakeDailyMissionPopup may call the callback synchronously when it shows nothing, and
		// then the loop below exits at once.
		var isMissionEnd = false;
		MakeDailyMissionPopup(() => {
			isMissionEnd = true;
		});
		while(!isMissionEnd) yield return 0;
	}

	/// <summary>
	/// endAction is called at once when mission notifications are off or every daily mission is
	/// complete. Otherwise LoginDailyMissionController owns endAction, and the waiting caller does
	/// not resume until it calls it.
	/// </summary>
	private void MakeDailyMissionPopup(Action endAction) {
		var type = Singleton<GameDataManager>.Instance.missionData.CheckDailyMissionComp();

		if(!Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isNotifyMission) {
			endAction();
			return;
		}

		if(Singleton<GameDataManager>.Instance.missionData.IsDailyAllComplete()) {
			endAction();
			return;
		}

		GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.LoginDailyMissionPre) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		var com = obj.GetComponent<LoginDailyMissionController>();
		com.Init(endAction);
	}

	private IEnumerator MakeMissionComplete() {
		// When mission notifications are switched off in BalloonPrefs, both the effect and the
		// popup are skipped.
		if(!Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isNotifyMission) {
			yield break;
		}
		MISSION_TYPE type = Singleton<GameDataManager>.Instance.missionData.CheckMissionComp();
		// NONE means no mission is complete, and EVENT completions are left out of this popup as
		// well.
		if(type == MISSION_TYPE.NONE || type == MISSION_TYPE.EVENT) {
			yield break;
		}

		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobCraftComplete);

		GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MissionCompEff) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		// The completion effect stays on screen for 1.5 seconds before it is destroyed and the
		// mission popup opens.
		yield return new WaitForSeconds(1.5f);
		Destroy(obj);
		obj =null;

		// Buttons are turned on while the mission popup is up and off again once it is gone;
		// InitCoroutine turns them back on at its own end.
		Singleton<GameUIManager>.Instance.IsButtonOn = true;

		GameObject popup = ctrlMission.MakeInitMissionPopup(type);
		// Unity's overloaded equality makes a destroyed GameObject compare equal to null, so this
		// loop polls until the popup is destroyed.
		while(popup != null) {
			yield return 0;
		}

		Singleton<GameUIManager>.Instance.IsButtonOn = false;
	}

	private IEnumerator StartBonus() {
		// The comeback bonus is handled before the regular login bonus, and each is shown only
		// when its stored product data has isProducted false.
		LoginBonusProductData storageComebackBonusData = Singleton<GameDataManager>.Instance.loginBonusData.GetCBProductData();

		if(!storageComebackBonusData.isProducted) {
			yield return StartCoroutine(MakeComebackPopup(storageComebackBonusData));
		}

		LoginBonusProductData storageBonusData = Singleton<GameDataManager>.Instance.loginBonusData.GetProductData();

		if(!storageBonusData.isProducted) {
			yield return StartCoroutine(MakeLoginPopup(storageBonusData));
		}

		// ResetBonus runs even when neither popup was shown.
		Singleton<GameDataManager>.Instance.loginBonusData.ResetBonus();
	}

	public void TutorialInit(Action endAction) {
		StartCoroutine(TutorialInitCoroutine(endAction));
	}	

	/// <summary>
	/// This is the tutorial version of InitCoroutine. It uses the same bonus test and shows the
	/// info view outside the Apple build, then runs the Atom rewards. It shows no mission or raid
	/// popups. It connects chat and calls endAction as its last step.
	/// </summary>
	private IEnumerator TutorialInitCoroutine(Action endAction) {
		if(Singleton<GameDataManager>.Instance.loginBonusData.bonusData != null ||
			!Singleton<GameDataManager>.Instance.loginBonusData.GetProductFlg()) {
			
			yield return StartCoroutine(StartBonus());
		}

		if(!Singleton<Config>.Instance.IsAppleAPP) {
			var isInfoEnd = false;
			MakeInfoPopup(Singleton<GameDataManager>.Instance.InfoURL,() => {
				isInfoEnd = true;
			});
			while(!isInfoEnd) yield return 0;
		}
		
		yield return GMSingleton<GameManager>.Instance.Atom.GetComponent<Atom>().GetAtomReward();
		yield return GMSingleton<GameManager>.Instance.Atom.GetComponent<Atom>().GetPlaybitReward();

		yield return 0;
		Singleton<GameUIManager>.Instance.IsButtonOn = true;
		SingletonMonoBehaviour<MypageData>.Instance.isInfoEnd = true;
		// Chat connects only after isInfoEnd is set and just before endAction runs.
		Singleton<GameChatManager>.Instance.Connect();
		endAction();
	}

	private IEnumerator MakeLoginPopupCoroutine() {
		// The date-change popup is shown only when the previous scene was not Title, Empty or
		// Loading.
		if(Singleton<GameSceneManager>.Instance.preSceneName != SCENE_NAME.Title &&
			Singleton<GameSceneManager>.Instance.preSceneName != SCENE_NAME.Empty &&
			Singleton<GameSceneManager>.Instance.preSceneName != SCENE_NAME.Loading
		) // タイトルの場合はポップアップ出さない
			{ yield return StartCoroutine(MakeChangeDatePopup()); }
	} 

	/// <summary>
	/// Shows a one-button notice. Once the close animation callback fires, it destroys the notice,
	/// opens a small loading window and runs ChangeDateConnect. The coroutine ends only when that
	/// connect callback removes the loading window.
	/// </summary>
	public IEnumerator MakeChangeDatePopup() {
		var isEnd = false;
		GameObject obj = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		var com = obj.GetComponent<PopupObjects> ();
		com.titleText.text = "お知らせ";
		com.detailText.text = "日付が変わりました。";

		var button = com.positiveBtn;
		button.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "OK";
		if(button != null) {
			// First() limits the subscription to one click, so a second tap cannot start a second
			// connect.
			button.OnClickAsObservable().First().Subscribe( _ => {
				var ctrlConnect = MypageObject.Instance.gameObject.GetComponent<MypageConnectController>();
				com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () => {
					Destroy(obj);
					obj = null;
					Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
					StartCoroutine(ctrlConnect.ChangeDateConnect(() => {
						Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
						isEnd = true;
					}));
				});
			});
		}
		while(!isEnd) yield return 0;
	}

	public IEnumerator MakeComebackPopup(LoginBonusProductData comebackData) {
		// Shown when the server sent comeback refill data or the stored comeback loginCount is
		// non-zero; otherwise nothing is shown and the caller continues at once.
		if( (Singleton<GameDataManager>.Instance.loginBonusData.bonusData != null &&
			Singleton<GameDataManager>.Instance.loginBonusData.bonusData.comeBackBonusData != null) || //リフィルがある場合
			(comebackData.loginCount != 0) ) {
				// The sound and the stored granted flag come before the popup is built, so the
				// flag is saved whether or not the player closes the popup.
				Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MapItemGet);

				// アイテムを貰ったのでCookieに保存
				Singleton<GameDataManager>.Instance.loginBonusData.SetCBProductFlg(true);

				GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.comebackPopup) as GameObject;
				obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
				var isEnd = false;
				var ctrlPopup = obj.GetComponent<ComebackUIController>();
				// Both branches pass the same comebackData and callback to Init, so the refill
				// case and the stored case behave the same here.
				if(Singleton<GameDataManager>.Instance.loginBonusData.bonusData != null &&
					Singleton<GameDataManager>.Instance.loginBonusData.bonusData.comeBackBonusData != null) {
						
					// リフィルがある場合
					ctrlPopup.Init(comebackData,() => {
						isEnd = true;
					});
						
				} else {
					ctrlPopup.Init(comebackData,() => {
						isEnd = true;
					});
				}
				while(!isEnd) yield return 0;
		}
	}

	public IEnumerator MakeLoginPopup(LoginBonusProductData loginData) {
		// Same test as MakeComebackPopup, but for the regular login bonus data and its loginCount.
		if( (Singleton<GameDataManager>.Instance.loginBonusData.bonusData != null &&
				Singleton<GameDataManager>.Instance.loginBonusData.bonusData.loginBonusData != null) || //ログインボーナスがある場合
			(loginData.loginCount != 0)	) {

			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MapItemGet);

			// アイテムを貰ったのでCookieに保存
			Singleton<GameDataManager>.Instance.loginBonusData.SetProductFlg(true);

			GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.loginPopup) as GameObject;
			obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

			int id = 0;
			int combo = 0;

			// Fresh server data takes priority over the stored copy for the day number and combo.
			// For example, a server loginCount of 3 and combo of 2 gives Init(3, 2) even if the
			// stored loginCount is 5.
			if(Singleton<GameDataManager>.Instance.loginBonusData.bonusData != null &&
				Singleton<GameDataManager>.Instance.loginBonusData.bonusData.loginBonusData != null) {
				id = Singleton<GameDataManager>.Instance.loginBonusData.bonusData.loginBonusData.loginCount;
				combo = Singleton<GameDataManager>.Instance.loginBonusData.bonusData.loginBonusData.combo;
			} else {
				id = loginData.loginCount;
				combo = loginData.combo;
			}

			var isEnd = false;
			LoginBonusUIController ctrlPopup = obj.GetComponent<LoginBonusUIController>();
			ctrlPopup.Init(id, combo,() => {
				isEnd = true;
			});
			while(!isEnd) yield return 0;
		}
	}

	private IEnumerator MakeDebugComebackPopup() {
		GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.comebackPopup) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		var isEnd = false;
		var ctrlPopup = obj.GetComponent<ComebackUIController>();

		while(!isEnd) yield return 0;
	}

	/// <summary>
	/// Builds the login popup from the MypageData debug day and combo, and leaves the stored
	/// product flags unchanged.
	/// </summary>
	private IEnumerator MakeDebugLoginPopup() {
		GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.loginPopup) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		int id = SingletonMonoBehaviour<MypageData>.Instance.bonusDebugDay;
		int combo = SingletonMonoBehaviour<MypageData>.Instance.bonusDebugCombo;

		var isEnd = false;
		LoginBonusUIController ctrlPopup = obj.GetComponent<LoginBonusUIController>();
		ctrlPopup.Init(id, combo,() => {
			isEnd = true;
		});

		while(!isEnd) yield return 0;
	}

	private IEnumerator MakeRaidPopup() {
		GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.RaidPopupPre) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		obj.AddComponent<DestroySceneObject>();

		var isEnd = false;
		RaidPopupController ctrlPop = obj.GetComponent<RaidPopupController>();
		// isSuccess selects InitSuccess or InitFaild; both receive the same raidResult and end the
		// wait through the callback.
		if(SingletonMonoBehaviour<MypageData>.Instance.raidResult.isSuccess) {
			ctrlPop.InitSuccess(SingletonMonoBehaviour<MypageData>.Instance.raidResult, () => {
				isEnd = true;
			});
		} else {
			ctrlPop.InitFaild(SingletonMonoBehaviour<MypageData>.Instance.raidResult, () => {
				isEnd = true;
			});
		}
		while(!isEnd) yield return 0;
	}

	/// <summary>
	/// Opens the web view through InfoController with a callback that turns page messages into game
	/// actions. endAction becomes the close action, so callers waiting on it resume when the view
	/// closes.
	/// </summary>
	public void MakeInfoPopup(string url, UnityEngine.Events.UnityAction endAction) {
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.Info);

		InfoController.Request req = new InfoController.Request();
		req.url = url;
		req.WebViewCallback = (WebMediatorMessage x) => {
			// Null messages are ignored, and any path not listed below reaches the final return
			// and does nothing.
			if (x == null)
				return;
			else if (x.path == "/gacha") {
				// An id argument preselects that gacha before the scene change; without it, the
				// gacha scene opens with the previous selection.
				if(x.args.ContainsKey("id")) {
					// The id argument arrives as a string and is parsed.
					var id = int.Parse(x.args["id"] as string);
					Singleton<GameDataManager>.Instance.prefsData.GachaPrefs.seletedGachaId = id;

				}
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Gacha);
				Singleton<BackButtonManager>.Instance.PushBackButton();
			} else if(x.path == "/multi") {
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
				Singleton<BackButtonManager>.Instance.PushBackButton();
			} else if(x.path == "/openURL" && x.args.ContainsKey("url")) {
				string openUrl = x.args["url"] as string;
				// The as cast gives null when the url value is not a string, and then nothing is
				// opened.
				if(openUrl != null) {
					Application.OpenURL(openUrl);
				}
			} else if(x.path == "/user" && x.args.ContainsKey("id")) {
				// This id is parsed as a long, while the other ids here are ints.
				var id = long.Parse(x.args["id"] as string);
				Singleton<BackButtonManager>.Instance.PushBackButton();
				Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(id, PROFIEL_TYPE.NORMAL, string.Empty);
			} else if(x.path == "/bbs"){
				// quest_id, quest_type and difficulty_id are required, and a missing one becomes
				// -1 and ends the handler. event_type defaults to -1 and story_id to 0 when
				// absent. For example, quest_id=12, quest_type=1 and difficulty_id=3 with no
				// event_type gives CreateBBSMain(12, (QuestType)1, 3, (EventType)-1, 0, false). A
				// value that is present but not numeric makes int.Parse throw a FormatException.
				int questId = x.args.ContainsKey("quest_id") ? int.Parse(x.args["quest_id"] as string) : -1;
				if(questId == -1) {
					return;
				}
				int questType = x.args.ContainsKey("quest_type") ? int.Parse(x.args["quest_type"] as string) : -1;
				if(questType == -1) {
					return;
				}
				int difficultyId = x.args.ContainsKey("difficulty_id") ? int.Parse(x.args["difficulty_id"] as string) : -1;
				if(difficultyId == -1) {
					return;
				}
				int event_type = x.args.ContainsKey("event_type") ? int.Parse(x.args["event_type"] as string) : -1;
				int storyId = x.args.ContainsKey("story_id") ? int.Parse(x.args["story_id"] as string) : 0;
				Singleton<BackButtonManager>.Instance.PushBackButton();
				Singleton<BBSInstance>.Instance.CreateBBSMain(
					questId, 
					(GameDataManager.QuestType)questType, 
					difficultyId, 
					(GameDataManager.EventType)event_type,
					storyId,
					false
				);
			} else if(x.path == "/event") {
				// While multi play is not open, a notice popup is shown instead of navigating, and
				// its text adds the server's multiOpenTimingStr with newlines removed.
				if( ! Singleton<UserDataController>.Instance.isMultiOpening ) {
					GameObject obj = null;
					obj = Instantiate(Resources.Load ("Popup01Medium") as GameObject);
					var popup = obj.GetComponent<PopupObjects>();
					RectTransform r = obj.GetComponent<RectTransform>();
					// The notice is parented under the root of the header's hierarchy and moved
					// last among siblings, and a sizeDelta of zero makes its size follow its
					// anchors.
					r.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.transform.root);
					r.localPosition = Vector3.zero;
					r.localScale = Vector3.one;
					r.anchoredPosition = Vector2.zero;
					obj.transform.SetAsLastSibling();
					obj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

					string detailText = "マルチが開放されていません。\n" + Singleton<Config>.Instance.serverConfig.multiOpenTimingStr.Replace("\n", string.Empty);
					popup.detailText.text = detailText;
					popup.titleText.text = "マルチ未開放";
					popup.positiveBtn.onClick.AddListener (() => popup.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => Destroy (obj)));

					Singleton<BackButtonManager>.Instance.PushBackButton();
					return;
				}
				int event_id	= x.args.ContainsKey("event_id") ? int.Parse(x.args["event_id"] as string) : -1;
				int is_raid		= x.args.ContainsKey("is_raid") ? int.Parse(x.args["is_raid"] as string) : -1;
				int create_room	= x.args.ContainsKey("create_room") ? int.Parse(x.args["create_room"] as string) : -1;

				// All three event arguments are required; if any is missing, the handler returns
				// before anything is saved.
				if(event_id == -1 || is_raid == -1 || create_room == -1) {
					return;
				}
				// The event choice is written to PlayerPrefs, together with webview_event set to
				// 1, before the scene changes to MultiLoby.
				PlayerPrefs.SetInt("webview_event_id", event_id);
				PlayerPrefs.SetInt("webview_isRaid", is_raid);
				PlayerPrefs.SetInt("webview_createRoom", create_room);
				PlayerPrefs.SetInt("webview_event", 1);
				Singleton<BackButtonManager>.Instance.PushBackButton();
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
			} else if(x.path == "/purchase_gem") {
				LobbyString lobbyString = new LobbyString();
				// When CheckPlayerReady(null) returns true, the shop is not opened.
				if (lobbyString.CheckPlayerReady (null)) {
					return;
				}
				Singleton<BackButtonManager>.Instance.PushBackButton();
				Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI (null, null);
			}
			return;

		};
		req.closeAction = endAction;
		req.isStretch = true;

		ctrlInfo.Open(req);
	}

	public void MakeGiftPopup() {
		StartCoroutine(ctrlGiftPopup.MakeGiftPopupCoroutine());
	}
	public void MakeMissionPopup() {
		StartCoroutine(ctrlMission.MakeMissionPopupCoroutine(MISSION_TYPE.DAILY));
	}

	public void MakeMissionDetailPopup() {
		// Returns without doing anything when MypageObject has no MissionDetailPopup prefab
		// assigned.
		if(SingletonMonoBehaviour<MypageObject>.Instance.MissionDetailPopup == null) {
			return;
		}
		GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MissionDetailPopup) as GameObject;
		// Unlike the other popups, this one is parented under SceneUI instead of the canvas, and
		// only its scale is reset.
		obj.transform.parent = SingletonMonoBehaviour<MypageObject>.Instance.SceneUI.transform;
		obj.transform.localScale = Vector3.one;
	}

	public void MakeReceiveMissionReward(MISSION_TYPE type, string receiveText, MissionUIController ctrlMissionUI, MissionUIData data) {
		GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MissionReceivePopup) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		// Moving the popup last among its siblings draws it above the other canvas children.
		obj.transform.SetAsLastSibling();

		var ctrlMissionGetPopup = obj.GetComponent<MissionGetPopupController>();
		ctrlMissionGetPopup.Init(ctrlMissionUI, data, receiveText);
	}
}
