/*
 * Drives the top screen of an event's multiplayer menu. Init takes an event id and type, picks
 * banner assets, button visibility and reward rules by type, and wires the buttons through
 * MypageMultiButtonManager and the back button through BackButtonManager. Per-frame UniRx
 * subscriptions keep the reward and mission balloons current, using CheckRewardBalloon and the
 * mission data's count. Room search connects to Photon and finishes in OnJoinedLobby, which opens
 * the room list with the event stored by Init. How-to-play opens a web view popup through
 * CreateWebView, InitPopup and GetInfoHTML, and ClosePopup tears it down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class MypageMultiTopManager : MonoBehaviour
{
	public Button CancelButton;

	public Button CreateRoomButton;

	public Button SearchRoomButton;

	public LimitingDistanceClick HowToPlayClick;

	/// <summary>
	/// Copied from Init's arguments so that OnJoinedLobby, which takes no parameters, can pass the
	/// same event to the room search screen.
	/// </summary>
	private int MyEventID;

	private GameDataManager.EventType MyEventType = GameDataManager.EventType.None;

	public GameObject WebObject;

	public GameObject InfoPopup;

	public Image EventChildBannerImage;

	public Image EventChildLogoImage;

	public Text RemainTimeText;

	public Text DateText;

	public LimitingDistanceClick RewardReceiveClick;

	public LimitingDistanceClick MissionReceiveClick;

	public LimitingDistanceClick RankingClick;

	public GameObject RewardReceiveBalloon;

	public GameObject MissionReceiveBalloon;

	public Text MissionReceiveBalloonNumText;

	/// <summary>
	/// The open how-to-play popup. CreateWebViewCoroutine exits at once while this is set, so a
	/// second tap cannot build a second popup. ClosePopup sets it back to null.
	/// </summary>
	private GameObject InfoPopupObj;

	private GameObject webObj;

	private Button okButton;

	/// <summary>
	/// Web view component of webObj. ClosePopup refreshes it before destroying webObj.
	/// </summary>
	private WebViewManager com;

	/// <summary>
	/// Found by child name in InitPopup and read by CreateWebViewCoroutine to measure the margins
	/// passed to the web view.
	/// </summary>
	private RectTransform WebViewAreaRect;

	/// <summary>
	/// Must run before any button responds, since the stored event and all click handlers are set
	/// here. Raid events read RaidEventMasterData and load "br" banner paths. Every other type
	/// reads EventMasterData and collectEventData and loads "be" paths.
	/// </summary>
	public void Init(int eventID, GameDataManager.EventType type)
	{
		// Cleared on each Init; OnReceivedRoomListUpdate sets it again.
		SingletonMonoBehaviour<MypageData>.Instance.isReceivedRoomListUpdate = false;
		MyEventID = eventID;
		MyEventType = type;
		if (type == GameDataManager.EventType.Raid)
		{
			// The mission button is shown only when the event's event_mission_flag is nonzero.
			if (CacheManager.RaidEventMasterData[eventID.ToString()].event_mission_flag == 0)
			{
				MissionReceiveClick.gameObject.SetActive(value: false);
			}
			else
			{
				MissionReceiveClick.gameObject.SetActive(value: true);
			}
			// new Material(source) gives each image its own copy, so changes to these materials do
			// not reach other images that share the original.
			EventChildBannerImage.material = new Material(EventChildBannerImage.material);
			EventChildLogoImage.material = new Material(EventChildLogoImage.material);
			EventChildBannerImage.gameObject.GetComponent<UIAssetLoadController>().Load("/Image/Banner/br" + eventID.Complete(4) + "_mini_tex");
			EventChildLogoImage.gameObject.GetComponent<UIAssetLoadController>().Load("/Image/Banner/br" + eventID.Complete(4) + "_logo_tex");
			// Runs every frame until this component is destroyed, since AddTo ties the
			// subscription to it. The reward check takes the raid event id itself. Mission counts
			// use category 1, the same value the mission button passes to
			// EventMissionUIController.
			this.UpdateAsObservable().Subscribe(delegate
			{
				if (CheckRewardBalloon(eventID, type))
				{
					RewardReceiveBalloon.SetActive(value: true);
				}
				else
				{
					RewardReceiveBalloon.SetActive(value: false);
				}
				int eventMissionBalloonNum = Singleton<GameDataManager>.Instance.missionData.GetEventMissionBalloonNum(1, eventID);
				if (eventMissionBalloonNum > 0)
				{
					MissionReceiveBalloon.SetActive(value: true);
					MissionReceiveBalloonNumText.text = eventMissionBalloonNum.ToString();
				}
				else
				{
					MissionReceiveBalloon.SetActive(value: false);
				}
			}).AddTo(this);
		}
		else
		{
			if (CacheManager.EventMasterData[eventID.ToString()].event_mission_flag == 0)
			{
				MissionReceiveClick.gameObject.SetActive(value: false);
			}
			else
			{
				MissionReceiveClick.gameObject.SetActive(value: true);
			}
			// Only non-raid events set the ranking button here, and only when ranking_flag is at
			// least 1; the raid branch leaves it as placed in the scene.
			if (Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].ranking_flag >= 1)
			{
				RankingClick.gameObject.SetActive(value: true);
			}
			else
			{
				RankingClick.gameObject.SetActive(value: false);
			}
			EventChildBannerImage.material = new Material(EventChildBannerImage.material);
			EventChildLogoImage.material = new Material(EventChildLogoImage.material);
			EventChildBannerImage.gameObject.GetComponent<UIAssetLoadController>().Load("/Image/Banner/be" + eventID.Complete(4) + "_mini_tex");
			EventChildLogoImage.gameObject.GetComponent<UIAssetLoadController>().Load("/Image/Banner/be" + eventID.Complete(4) + "_logo2_tex");
			// Unlike the raid branch, the reward check gets the raid_id from EventMasterData
			// rather than eventID, together with this event's own type. Mission counts use
			// category 0.
			this.UpdateAsObservable().Subscribe(delegate
			{
				if (CheckRewardBalloon(CacheManager.EventMasterData[eventID.ToString()].raid_id, type))
				{
					RewardReceiveBalloon.SetActive(value: true);
				}
				else
				{
					RewardReceiveBalloon.SetActive(value: false);
				}
				int eventMissionBalloonNum = Singleton<GameDataManager>.Instance.missionData.GetEventMissionBalloonNum(0, eventID);
				if (eventMissionBalloonNum > 0)
				{
					MissionReceiveBalloon.SetActive(value: true);
					MissionReceiveBalloonNumText.text = eventMissionBalloonNum.ToString();
				}
				else
				{
					MissionReceiveBalloon.SetActive(value: false);
				}
			}).AddTo(this);
		}
		// Hands the banner object and both texts to EventTimeManager for the remaining-time
		// display.
		EventTimeManager.SetTimeEventList(eventID, type, EventChildBannerImage.gameObject, RemainTimeText, DateText, null, null, null);
		SetHowToPlayButton(eventID, type);
		SetExchangeButton(eventID, type);
		// Hardware back closes this screen. isDown is raised before the Destroy and cleared after
		// it.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<MypageMultiButtonManager>.Instance.isDown = true;
			UnityEngine.Object.Destroy(base.gameObject);
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
		// Cancel first removes the back handler registered above, then destroys this screen.
		Singleton<MypageMultiButtonManager>.Instance.SetButton(this, CancelButton, delegate
		{
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			UnityEngine.Object.Destroy(base.gameObject);
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
		// Creating a room needs both the raid time check and the event time check to pass. If
		// either fails, exactly one of two ended popups is shown: the raid-quest message when raid
		// time passes but event time fails, and the event-quest message when raid time fails. This
		// screen is destroyed in both cases; on success that happens after the quest select screen
		// is built.
		Singleton<MypageMultiButtonManager>.Instance.SetButton(this, CreateRoomButton, delegate
		{
			if (EventTimeManager.CheckRaidEventTime(eventID, type) && EventTimeManager.CheckEventTime(eventID, type))
			{
				Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(isOn: true);
				GameObject gameObject = Singleton<MypageMultiDataManager>.Instance.MakeSceneObject(Singleton<MypageMultiObject>.Instance.SelectQuest);
				gameObject.GetComponent<MypageMultiSelectQuestController>().Init(eventID, type, false);
			}
			else
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				if (EventTimeManager.CheckRaidEventTime(eventID, type) && !EventTimeManager.CheckEventTime(eventID, type))
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("レイドクエスト終了", "レイドクエストは終了しました。");
				}
				else if (!EventTimeManager.CheckRaidEventTime(eventID, type))
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("イベントクエスト終了", "このイベントクエストは終了しました。");
				}
			}
			UnityEngine.Object.Destroy(base.gameObject);
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
		// Unlike create room, success here only blocks the back button, shows a loading window and
		// connects to Photon. This screen stays alive until OnJoinedLobby replaces it, so only the
		// failure path destroys it here.
		Singleton<MypageMultiButtonManager>.Instance.SetButton(this, SearchRoomButton, delegate
		{
			if (EventTimeManager.CheckRaidEventTime(eventID, type) && EventTimeManager.CheckEventTime(eventID, type))
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
				PhotonSingleton<PhotonManager>.Instance.Connect();
			}
			else
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				if (EventTimeManager.CheckRaidEventTime(eventID, type) && !EventTimeManager.CheckEventTime(eventID, type))
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("レイドクエスト終了", "レイドクエストは終了しました。");
				}
				else if (!EventTimeManager.CheckRaidEventTime(eventID, type))
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("イベントクエスト終了", "このイベントクエストは終了しました。");
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
		// The mission list uses category 1 for raid and 0 for every other type, matching the
		// balloon counts in Init.
		Singleton<MypageMultiButtonManager>.Instance.SetLimitDistanceClick(this, MissionReceiveClick, delegate
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			switch (type)
			{
			case GameDataManager.EventType.Raid:
			{
				GameObject missionObj = Singleton<MypageMultiDataManager>.Instance.MakeSceneObjectInCanvas(Singleton<MypageMultiObject>.Instance.EventMission);
				missionObj.GetComponent<EventMissionUIController>().Init(1, eventID);
				break;
			}
			default:
			{
				GameObject missionObj = Singleton<MypageMultiDataManager>.Instance.MakeSceneObjectInCanvas(Singleton<MypageMultiObject>.Instance.EventMission);
				missionObj.GetComponent<EventMissionUIController>().Init(0, eventID);
				break;
			}
			}
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
		// Builds the ranking popup under the main canvas and passes it the event's ranking_flag
		// and multi_flag from collectEventData.
		Singleton<MypageMultiButtonManager>.Instance.SetLimitDistanceClick(this, RankingClick, delegate
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			GameObject gameObject = Instantiate(Singleton<MypageMultiObject>.Instance.EventRankingPopup);
			gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
			RankingListController component = gameObject.GetComponent<RankingListController>();
			component.Init(new RankingListController.Data(eventID, Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].ranking_flag, Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].multi_flag));
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
	}

	/// <summary>
	/// Returns true as soon as any reward of the event qualifies, which shows the reward balloon;
	/// otherwise false. Normal and unlisted types never qualify.
	/// </summary>
	private bool CheckRewardBalloon(int eventID, GameDataManager.EventType eventType)
	{
		switch (eventType)
		{
		case GameDataManager.EventType.SmallRaid:
		case GameDataManager.EventType.Raid:
			// Raid and SmallRaid: a reward with a user record qualifies while its status is below
			// 1. A reward without a record qualifies when the user's event points reach its
			// points, e.g. 1200 points against a 1000-point reward. With no user raid data for the
			// event, an unrecorded reward never qualifies.
			foreach (KeyValuePair<string, RaidEventPointDataModel> reward in CacheManager.RaidEventPointMasterData[eventID.ToString()])
			{
				if (Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data.ContainsKey(reward.Value.id))
				{
					if (Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data[reward.Value.id].status < 1)
					{
						return true;
					}
				}
				else if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(eventID.ToString()) && Singleton<GameDataManager>.Instance.userRaidEventData.Data[eventID.ToString()].point >= reward.Value.points)
				{
					return true;
				}
			}
			return false;
		case GameDataManager.EventType.Normal:
			return false;
		case GameDataManager.EventType.CollectionChange:
			// CollectionChange: a recorded reward with a nonzero exchange_limit qualifies when its
			// count is under the limit and the held request item reaches its points, e.g. count 2
			// of limit 3 with 10 items against 5 points. A zero limit makes any recorded reward
			// qualify. Without a record, only the held item amount is checked.
			foreach (KeyValuePair<string, EventPointDataModel> reward in CacheManager.EventPointMasterData[eventID.ToString()])
			{
				if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(reward.Value.id))
				{
					if (reward.Value.exchange_limit != 0)
					{
						if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[reward.Value.id].count < reward.Value.exchange_limit && Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(reward.Value.event_id) && Singleton<GameDataManager>.Instance.userEventItemData.Data[reward.Value.event_id].ContainsKey(reward.Value.request_item_id) && Singleton<GameDataManager>.Instance.userEventItemData.Data[reward.Value.event_id][reward.Value.request_item_id].num >= reward.Value.points)
						{
							return true;
						}
					}
					else
					{
						return true;
					}
				}
				else if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(reward.Value.event_id) && Singleton<GameDataManager>.Instance.userEventItemData.Data[reward.Value.event_id].ContainsKey(reward.Value.request_item_id) && Singleton<GameDataManager>.Instance.userEventItemData.Data[reward.Value.event_id][reward.Value.request_item_id].num >= reward.Value.points)
				{
					return true;
				}
			}
			return false;
		case GameDataManager.EventType.CollectionAchievement:
			// CollectionAchievement: a recorded reward qualifies while its count is below 1. An
			// unrecorded one qualifies by held item amount, as in the case above.
			foreach (KeyValuePair<string, EventPointDataModel> reward in CacheManager.EventPointMasterData[eventID.ToString()])
			{
				if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(reward.Value.id))
				{
					if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[reward.Value.id].count < 1)
					{
						return true;
					}
				}
				else if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(reward.Value.event_id) && Singleton<GameDataManager>.Instance.userEventItemData.Data[reward.Value.event_id].ContainsKey(reward.Value.request_item_id) && Singleton<GameDataManager>.Instance.userEventItemData.Data[reward.Value.event_id][reward.Value.request_item_id].num >= reward.Value.points)
				{
					return true;
				}
			}
			return false;
		case GameDataManager.EventType.Challenge:
		{
			// Challenge: counts this event's quests whose user status is at least 1, then compares
			// the cleared percentage with each unrecorded reward's points. E.g. 3 of 4 quests
			// cleared gives 75, which meets a 50-point reward.
			int clearedQuests = 0;
			foreach (KeyValuePair<string, EventMultiQuestDataModel> quest in CacheManager.EventMultiQuestMasterData[eventID.ToString()])
			{
				if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(quest.Value.id.ToString()) && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[quest.Value.id.ToString()].status >= 1)
				{
					clearedQuests++;
				}
			}
			foreach (KeyValuePair<string, EventPointDataModel> reward in CacheManager.EventPointMasterData[eventID.ToString()])
			{
				if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(reward.Value.id))
				{
					if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[reward.Value.id].count < 1)
					{
						return true;
					}
					// A recorded reward whose count is already at least 1 is skipped, not tested
					// against the percentage.
					continue;
				}
				// Float division keeps fractions, so 1 of 3 gives 33.33. An event with no quests
				// gives 0/0, which is NaN; every comparison with NaN is false, so no unrecorded
				// reward qualifies.
				float clearedPercent = (float)clearedQuests / (float)CacheManager.EventMultiQuestMasterData[eventID.ToString()].Count * 100f;
				if (clearedPercent >= reward.Value.points)
				{
					return true;
				}
			}
			return false;
		}
		default:
			return false;
		}
	}

	/// <summary>
	/// Handles the lobby join that follows the search button's Connect. It does nothing when the
	/// battle join came from chat. Otherwise it sets the Photon queue, cleanup and scene-sync
	/// flags, resets the player data and opens the room search screen with the stored event. It
	/// then destroys this screen and re-enables the back button that the search handler disabled.
	/// </summary>
	private void OnJoinedLobby()
	{
		if (!Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			PhotonNetwork.isMessageQueueRunning = true;
			PhotonNetwork.autoCleanUpPlayerObjects = false;
			PhotonNetwork.automaticallySyncScene = false;
			Singleton<MypageMultiDataManager>.Instance.InitPlayer(0L, GameDataManager.EventType.None);
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(isOn: true);
			GameObject gameObject = Singleton<MypageMultiDataManager>.Instance.MakeSceneObject(Singleton<MypageMultiObject>.Instance.RoomSelect);
			gameObject.GetComponent<MypageSearchRoomController>().Init(MyEventID, MyEventType);
			UnityEngine.Object.Destroy(base.gameObject);
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
	}

	/// <summary>
	/// Records for MypageData that a room list update arrived; Init clears the flag.
	/// </summary>
	private void OnReceivedRoomListUpdate()
	{
		SingletonMonoBehaviour<MypageData>.Instance.isReceivedRoomListUpdate = true;
	}

	/// <summary>
	/// Raid events take the page url from raidEventData and all other types from collectEventData,
	/// then open it in the web view popup.
	/// </summary>
	private void SetHowToPlayButton(int eventID, GameDataManager.EventType eventType)
	{
		Singleton<MypageMultiButtonManager>.Instance.SetLimitDistanceClick(this, HowToPlayClick, delegate
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			switch (eventType)
			{
			case GameDataManager.EventType.Raid:
				CreateWebView(Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].url);
				break;
			default:
				CreateWebView(Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].url);
				break;
			}
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
	}

	/// <summary>
	/// Starts CreateWebViewCoroutine by name, with the url as its one argument.
	/// </summary>
	public void CreateWebView(string url)
	{
		StartCoroutine("CreateWebViewCoroutine", url);
	}

	/// <summary>
	/// Builds the popup and web view, then waits until GetInfoHTML has handed over the page. Order
	/// matters here. StartCoroutine runs InitPopup up to its first yield at once, so
	/// WebViewAreaRect and okButton are already taken from the new popup when the margins below are
	/// read.
	/// </summary>
	public IEnumerator CreateWebViewCoroutine(string url)
	{
		if (InfoPopupObj != null)
		{
			yield break;
		}
		// Set here and cleared in ClosePopup, bracketing the time the web view is open.
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.Info);
		InfoPopupObj = UnityEngine.Object.Instantiate(InfoPopup);
		InfoPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(InfoPopupObj, Vector3.one);
		InfoPopupObj.transform.localPosition = Vector3.zero;
		// Any UserPolicyManager on the new popup copy is removed; the prefab itself keeps its own.
		UserPolicyManager component = InfoPopupObj.GetComponent<UserPolicyManager>();
		if (component != null)
		{
			UnityEngine.Object.Destroy(component);
			component = null;
		}
		StartCoroutine(InitPopup(InfoPopupObj));
		webObj = UnityEngine.Object.Instantiate(WebObject);
		webObj.transform.position = Vector3.zero;
		com = webObj.GetComponent<WebViewManager>();
		// The popup carries a WebViewDestroyReflesh that holds both the web view manager and its
		// object.
		WebViewDestroyReflesh dr = InfoPopupObj.AddComponent<WebViewDestroyReflesh>();
		dr.manager = webObj.GetComponent<WebViewManager>();
		dr.WebObj = webObj;
		// Set by GetInfoHTML's callback. The loop below yields one frame at a time until then, so
		// this coroutine ends only after WebSet has run.
		bool isEnd = false;
		StartCoroutine(GetInfoHTML(Singleton<NetworkManager>.Instance.GetWebviewUrl(url), Singleton<GameUIManager>.Instance.GetHeightSize(isTop: true, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y), Singleton<GameUIManager>.Instance.GetHeightSize(isTop: false, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y), Singleton<GameUIManager>.Instance.GetWidthSize(isLeft: true, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x), Singleton<GameUIManager>.Instance.GetWidthSize(isLeft: false, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x), delegate
		{
			isEnd = true;
		}));
		while (!isEnd)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Finds the close button and the web view area by child name, inactive children included; if
	/// several children share a name, the last one found wins.
	/// </summary>
	private IEnumerator InitPopup(GameObject popup)
	{
		UnityEngine.Transform[] componentsInChildren = popup.GetComponentsInChildren<UnityEngine.Transform>(includeInactive: true);
		foreach (UnityEngine.Transform transform in componentsInChildren)
		{
			if (transform.name == "CloseBtn")
			{
				okButton = transform.GetComponent<Button>();
			}
			else if (transform.name == "WebViewArea")
			{
				WebViewAreaRect = transform.GetComponent<RectTransform>();
			}
		}
		// Back is blocked for the first second, and the close button and back handler are attached
		// only after that wait.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		yield return new WaitForSeconds(1f);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		// First() takes a single click, and the subscription is tied to the popup object. Closing
		// by button also removes the back handler registered below, while closing by back goes
		// straight to ClosePopup.
		okButton.OnClickAsObservable().First().Subscribe(delegate
		{
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			ClosePopup();
		})
			.AddTo(InfoPopupObj);
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			ClosePopup();
		});
	}

	/// <summary>
	/// Refreshes the web view, destroys its object, destroys the popup and clears each field. It
	/// returns if any of the three is already null, so a second call after a close does nothing.
	/// </summary>
	private void ClosePopup()
	{
		if (InfoPopupObj == null || com == null || webObj == null)
		{
			return;
		}
		Singleton<GameDataManager>.Instance.isConnect = false;
		com.Reflesh();
		com = null;
		UnityEngine.Object.Destroy(webObj);
		webObj = null;
		UnityEngine.Object.Destroy(InfoPopupObj);
		InfoPopupObj = null;
	}

	/// <summary>
	/// Waits 0.3 seconds before handing the url and margins to WebSet, then one more frame before
	/// signalling the caller through endAction.
	/// </summary>
	public IEnumerator GetInfoHTML(string url, int top, int bot, int left, int right, Action endAction)
	{
		yield return new WaitForSeconds(0.3f);
		com.WebSet(url, top, bot, left, right);
		yield return 0;
		endAction();
	}

	/// <summary>
	/// Replaces any timer components on obj with a fresh EventTimeController and sets its setTime
	/// in seconds. Every early return shows 0 with the seconds unit, shows Cover if one is given,
	/// and skips InitEventList.
	/// </summary>
	public static void SetTimeEventList(int eventID, GameDataManager.EventType eventType, UnityEngine.GameObject obj, Text text, Text dateText, UnityEngine.GameObject Cover = null, Button thisBtn = null)
	{
		// The old EventTimeController and the UniRx update and destroy triggers are destroyed
		// first, so repeated calls on the same object do not stack timers.
		if ((bool)obj.GetComponent<EventTimeController>())
		{
			UnityEngine.Object.Destroy(obj.GetComponent<EventTimeController>());
		}
		if ((bool)obj.GetComponent<ObservableUpdateTrigger>())
		{
			UnityEngine.Object.Destroy(obj.GetComponent<ObservableUpdateTrigger>());
		}
		if ((bool)obj.GetComponent<ObservableDestroyTrigger>())
		{
			UnityEngine.Object.Destroy(obj.GetComponent<ObservableDestroyTrigger>());
		}
		EventTimeController eventTimeController = obj.AddComponent<EventTimeController>();
		eventTimeController.timeText = text;
		eventTimeController.DateText = dateText;
		if (Cover != null)
		{
			eventTimeController.Cover = Cover;
		}
		if (thisBtn != null)
		{
			eventTimeController.button = thisBtn;
		}
		DateTime currentDateTime = Singleton<GameDataManager>.Instance.GetCurrentDateTime();
		long currentUnixTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();
		switch (eventType)
		{
		case GameDataManager.EventType.Raid:
			// Raid: missing event data, an empty raid_instance, or a status of 1 each end early
			// with zero.
			if (!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(eventID))
			{
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
				{
					Cover.SetActive(value: true);
				}
				return;
			}
			if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance.Count < 1)
			{
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
				{
					Cover.SetActive(value: true);
				}
				return;
			}
			if (Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["status"].ToInt32() == 1)
			{
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
				{
					Cover.SetActive(value: true);
				}
				return;
			}
			// end_ts is compared with seconds since midnight of the current time. At 13:30:15 that
			// is 48615, so an end_ts of 72000 leaves 23385 seconds.
			eventTimeController.setTime = Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["end_ts"].ToInt32() - (currentDateTime.Hour * 60 * 60 + currentDateTime.Minute * 60 + currentDateTime.Second);
			break;
		default:
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(eventID))
			{
				text.text = "0";
				dateText.text = "秒";
				if (Cover != null)
				{
					Cover.SetActive(value: true);
				}
				return;
			}
			// Non-raid events pick their reference by schedule_type; any value other than 1, 2 or
			// 3 leaves setTime unset.
			switch (Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].schedule_type)
			{
			case 1:
				// Type 1: schedule_value02 minus the current Unix time, with the current time cast
				// to int.
				eventTimeController.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].schedule_value02 - (int)currentUnixTime;
				break;
			case 2:
			{
				// Type 2: seconds until the next midnight, e.g. at 23:00:00 this is 86400 - 82800
				// = 3600.
				eventTimeController.setTime = 86400 - (currentDateTime.Hour * 60 * 60 + currentDateTime.Minute * 60 + currentDateTime.Second);
				break;
			}
			case 3:
				// Type 3: as for raid, the current seconds since midnight are subtracted from
				// schedule_value02.
				eventTimeController.setTime = Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].schedule_value02 - (currentDateTime.Hour * 60 * 60 + currentDateTime.Minute * 60 + currentDateTime.Second);
				break;
			}
			break;
		}
		eventTimeController.InitEventList();
	}

	/// <summary>
	/// Each event type opens its own popup prefab under the main canvas, with scale one and zero
	/// position and size delta. SmallRaid shows the raid point popup for the raid_id from
	/// EventMasterData rather than for the event id. Normal and other types open nothing but still
	/// clear isDown.
	/// </summary>
	private void SetExchangeButton(int eventID, GameDataManager.EventType eventType)
	{
		Singleton<MypageMultiButtonManager>.Instance.SetLimitDistanceClick(this, RewardReceiveClick, delegate
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			switch (eventType)
			{
			case GameDataManager.EventType.Raid:
			{
				GameObject popupObj = UnityEngine.Object.Instantiate(Singleton<MypageMultiObject>.Instance.RaidEventPointPopup);
				RectTransform popupRect = popupObj.GetComponent<RectTransform>();
				popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				popupRect.localScale = Vector3.one;
				popupRect.localPosition = Vector3.zero;
				popupRect.sizeDelta = Vector3.zero;
				SubjugationPointController popup = popupObj.GetComponent<SubjugationPointController>();
				popup.Init(eventID);
				break;
			}
			case GameDataManager.EventType.CollectionAchievement:
			{
				GameObject popupObj = UnityEngine.Object.Instantiate(Singleton<MypageMultiObject>.Instance.EventQuestRewardPopup);
				RectTransform popupRect = popupObj.GetComponent<RectTransform>();
				popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				popupRect.localScale = Vector3.one;
				popupRect.localPosition = Vector3.zero;
				popupRect.sizeDelta = Vector3.zero;
				EventQuestRewardController popup = popupObj.GetComponent<EventQuestRewardController>();
				popup.Init(eventID);
				break;
			}
			case GameDataManager.EventType.SmallRaid:
			{
				GameObject popupObj = UnityEngine.Object.Instantiate(Singleton<MypageMultiObject>.Instance.RaidEventPointPopup);
				RectTransform popupRect = popupObj.GetComponent<RectTransform>();
				popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				popupRect.localScale = Vector3.one;
				popupRect.localPosition = Vector3.zero;
				popupRect.sizeDelta = Vector3.zero;
				SubjugationPointController popup = popupObj.GetComponent<SubjugationPointController>();
				popup.Init(CacheManager.EventMasterData[eventID.ToString()].raid_id);
				break;
			}
			case GameDataManager.EventType.Challenge:
			{
				GameObject popupObj = UnityEngine.Object.Instantiate(Singleton<MypageMultiObject>.Instance.EventQuestChallengePopup);
				RectTransform popupRect = popupObj.GetComponent<RectTransform>();
				popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				popupRect.localScale = Vector3.one;
				popupRect.localPosition = Vector3.zero;
				popupRect.sizeDelta = Vector3.zero;
				EventQuestChallengeController popup = popupObj.GetComponent<EventQuestChallengeController>();
				popup.Init(eventID);
				break;
			}
			case GameDataManager.EventType.CollectionChange:
			{
				GameObject popupObj = UnityEngine.Object.Instantiate(Singleton<MypageMultiObject>.Instance.EventQuestExchangePopup);
				RectTransform popupRect = popupObj.GetComponent<RectTransform>();
				popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				popupRect.localScale = Vector3.one;
				popupRect.localPosition = Vector3.zero;
				popupRect.sizeDelta = Vector3.zero;
				EventQuestExchangeController popup = popupObj.GetComponent<EventQuestExchangeController>();
				popup.Init(eventID);
				break;
			}
			default:
				break;
			}
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
	}
}
