/*
 * Builds the lobby's quest-selection screen, which switches between a multi-quest list for one
 * rank class and an event area that first lists events and then shows one event's quests. Init
 * picks the starting panel from its arguments, wires the tab, class-picker and back-button
 * handlers, and calls one of three list builders: MakeMultiQuestList, MakeEventQuestList or
 * MakeEventMultiQuestList. Each builder clears its container and instantiates prefabs from
 * CacheManager master data, filtering and labelling them with the player's progress from
 * GameDataManager and UserDataController. nowRankKind records the rank class on show so that
 * switching tabs can rebuild it. LobbyButtonManager.isDown is set true during some rebuilds and
 * back transitions, and handlers set it false when they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;


public class LobbySelectQuestController : MonoBehaviourCustom
{
	/// <summary>
	/// Prefab instantiated once for each active multi quest in MakeMultiQuestList.
	/// </summary>
	public GameObject MultiQuestListObject;
	public GameObject EventQuestListObject;

	/// <summary>
	/// Prefab for each quest row in the single-event view; EventQuestDifficulty is the per-level
	/// header used only for Challenge events.
	/// </summary>
	public GameObject EventMultiQuestListObject;
	public GameObject EventQuestDifficulty;


	/// <summary>
	/// Parent of the multi quest rows and of the event banners. Every builder destroys its children
	/// but skips any transform named "Content". GetComponentsInChildren also returns the container
	/// itself, so that name is what keeps the container alive.
	/// </summary>
	public GameObject Content;

	/// <summary>
	/// Rank-class tab, shown only while the multi panel is active.
	/// </summary>
	public GameObject QuestRankTab;


	/// <summary>
	/// Tab buttons come in pairs: the plain one marks the active tab and the Lock one switches to
	/// it. Init hides all four at the end, and the tab handlers show them again.
	/// </summary>
	public Button MultiBtn;
	public Button LockMultiBtn;
	public Button EventBtn;
	public Button LockEventBtn;

	/// <summary>
	/// Panel frames toggled together with the tab buttons.
	/// </summary>
	public GameObject MultiFream;
	public GameObject EventFream;
	/// <summary>
	/// Set to 1 at the start of each list rebuild.
	/// </summary>
	public Scrollbar scrollBar;

	/// <summary>
	/// Opens the class picker. The Min/Max texts show the level range of the current rank class and
	/// are written by SetMRClassText.
	/// </summary>
	public Button SelectClassBtn;
	public Text SelectClassMinText;
	public Text SelectClassMaxText;
	/// <summary>
	/// Prefab for one event banner in the event list built by MakeEventQuestList.
	/// </summary>
	public GameObject EventBase;

	public Sprite[] EventLimitOverSprite = new Sprite[2];

	/// <summary>
	/// Activated when CheckMRClass returns true. None of the code here deactivates it again.
	/// </summary>
	public GameObject NewRankIcon;

	/// <summary>
	/// The parent area lists events and the child area lists one event's quests; only one is active
	/// at a time. EventChildScrollContent parents the child area's rows.
	/// </summary>
	public GameObject EventParentScrollArea;
	public GameObject EventChildScrollArea;
	public GameObject EventChildScrollContent;

	/// <summary>
	/// Its "EventListFlag" bool is set true when the event list is built and false before the back
	/// transition to it.
	/// </summary>
	public Animator EventChildScrollAnimator;

	/// <summary>
	/// Banner and logo of the event currently open. Their textures are loaded by
	/// SetEventChildBanner and SetEventChildLogo, and the banner also carries the timer components
	/// that are cleared when leaving an event.
	/// </summary>
	public Image EventChildBannerImage;
	public Image EventChildLogoImage;
	public Button EventChildLockMultiBtn;

	public GameObject UnlockEventObj;

	/// <summary>
	/// Text targets passed to EventTimeManager.SetTimeEventList for the open event.
	/// </summary>
	public Text RemainTimeText;
	public Text DateText;

	private LobbyTopControllerV2 lobbyTopControllerV2;
    
    /// <summary>
    /// Id of the multi rank class currently listed. Init seeds it from CheckReleaseQuest and
    /// MakeMultiQuestList overwrites it, so the multi tab reopens on the last class shown.
    /// </summary>
    public int nowRankKind { get; set; }
	// Use this for initialization
	public void Init(int kind, LobbyTopControllerV2 controller, bool isBackAdv = false, bool isEventTransition = false, bool isRaid = false)
	{
		// kind 1 opens the multi panel and kind 2 the event panel. Any other value skips both
		// branches but still registers every button handler below. nowRankKind must be set before
		// the multi branch, which reads it.
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_SelectQuest);
		this.lobbyTopControllerV2 = controller;
		this.nowRankKind = CheckReleaseQuest();
        
		// Default back action: rebuild the lobby top screen and destroy this one.
		// SetEventBackButton and SetMultiBackButton clear and replace it later.
		Singleton<BackButtonManager>.Instance.SetEvent(this, 
		()=>{
			GameObject tmp = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			LobbyTopControllerV2 com = tmp.GetComponent<LobbyTopControllerV2>();
			com.Init(false, false, false);
			Destroy(gameObject);
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		}, null);

		if (kind == 1) {//マルチクエスト
			MultiBtn.gameObject.SetActive(true);
			LockMultiBtn.gameObject.SetActive(false);
			EventBtn.gameObject.SetActive(false);
			LockEventBtn.gameObject.SetActive(true);
			MultiFream.SetActive(true);
			EventFream.SetActive(false);
			MakeMultiQuestList(nowRankKind);
			SetMRClassText(nowRankKind);
			if (CheckMRClass())
			{
				NewRankIcon.SetActive(true);
			}
		} else if (kind == 2) {//イベントクエスト
			MultiBtn.gameObject.SetActive(false);
			LockMultiBtn.gameObject.SetActive(true);
			EventBtn.gameObject.SetActive(true);
			LockEventBtn.gameObject.SetActive(false);
			MultiFream.SetActive(false);
			EventFream.SetActive(true);
			QuestRankTab.gameObject.SetActive(false);

			// Three ways into the event panel. With isBackAdv, the event id and type are restored
			// from PlayerPrefs keys prefixed with the user id. With isEventTransition, the id
			// comes from "webview_event_id" and the type from EventMasterData, or is forced to
			// Raid when isRaid is set. Otherwise the plain event list is shown.
			if(!isBackAdv){
				if(!isEventTransition){
					MakeEventQuestList();
				}else{
					if(!isRaid){
						int web_event_id = PlayerPrefs.GetInt("webview_event_id");
						MakeEventMultiQuestList(web_event_id, (GameDataManager.EventType)CacheManager.EventMasterData[web_event_id.ToString()].event_type, true);			
						// A single event is open, so the back button must return to the event list
						// rather than to the lobby.
						SetEventBackButton();
					}else{
						int web_event_id = PlayerPrefs.GetInt("webview_event_id");
						MakeEventMultiQuestList(web_event_id, GameDataManager.EventType.Raid, true);			
						SetEventBackButton();						
					}
				}
			}else{
				// Both keys are read with the user id as prefix. Because they are per user, a
				// value saved by one account is not read for another.
				MakeEventMultiQuestList(PlayerPrefs.GetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventID"),(GameDataManager.EventType)PlayerPrefs.GetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventType"), true);
				SetEventBackButton();
			}

		}

		// All four tab buttons end hidden whatever kind was, overriding the branch above.
		MultiBtn.gameObject.SetActive(false);
		LockMultiBtn.gameObject.SetActive(false);
		EventBtn.gameObject.SetActive(false);
		LockEventBtn.gameObject.SetActive(false);
		// The picker popup is parented to the UI canvas and gets MakeMultiQuestList as its
		// callback, so choosing a class rebuilds the list and updates nowRankKind.
		Singleton<LobbyButtonManager>.Instance.SetButton(this,SelectClassBtn,
		() =>{
			GameObject tmp = UnityEngine.Object.Instantiate(Singleton<LobbyObject>.Instance.SelectClassPop) as GameObject;
			RectTransform rect = tmp.GetComponent<RectTransform>();
			rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			rect.localScale = Vector3.one;
			rect.localPosition = Vector3.zero;
			rect.sizeDelta = Vector3.zero;
			LobbyMRClassListController com = tmp.GetComponent<LobbyMRClassListController>();
			com.Init(SelectClassMinText, SelectClassMaxText, MakeMultiQuestList);
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		});
        UnlockEventObj.SetActive(false);
		// Switches to the event tab and rebuilds the event list. It does not change the back
		// handler.
		Singleton<LobbyButtonManager>.Instance.SetButton(this,LockEventBtn,
		() =>{
			MultiBtn.gameObject.SetActive(false);
			LockMultiBtn.gameObject.SetActive(true);
			EventBtn.gameObject.SetActive(true);
			LockEventBtn.gameObject.SetActive(false);
			MultiFream.SetActive(false);
			EventFream.SetActive(true);
			QuestRankTab.gameObject.SetActive(false);
            MakeEventQuestList();
            Singleton<LobbyButtonManager>.Instance.isDown = false;
		});

		// Switches to the multi tab, rebuilds the class stored in nowRankKind and installs the
		// multi back handler.
		Singleton<LobbyButtonManager>.Instance.SetButton(this,LockMultiBtn,
		() =>{
			MultiBtn.gameObject.SetActive(true);
			LockMultiBtn.gameObject.SetActive(false);
			EventBtn.gameObject.SetActive(false);
			LockEventBtn.gameObject.SetActive(true);
			MultiFream.SetActive(true);
			EventFream.SetActive(false);
			MakeMultiQuestList(nowRankKind);
			SetMRClassText(nowRankKind);
			if (CheckMRClass())
			{
				NewRankIcon.SetActive(true);
			}
			QuestRankTab.gameObject.SetActive(true);

			SetMultiBackButton();

			Singleton<LobbyButtonManager>.Instance.isDown = false;
		});
		// Leaves an open event for the multi tab. It first closes the child area and strips the
		// timer and UniRx trigger components from the banner, so that the next event opened starts
		// without them.
		Singleton<LobbyButtonManager>.Instance.SetButton(this,EventChildLockMultiBtn,
		()=>
		{
			MultiBtn.gameObject.SetActive(true);
			LockMultiBtn.gameObject.SetActive(false);
			EventBtn.gameObject.SetActive(false);
			LockEventBtn.gameObject.SetActive(true);
			MultiFream.SetActive(true);
			EventFream.SetActive(false);
			EventParentScrollArea.SetActive(true);
			EventChildScrollArea.SetActive(false);

			if(EventChildBannerImage.GetComponent<EventTimeController>())
				Destroy(EventChildBannerImage.GetComponent<EventTimeController>());

			if(EventChildBannerImage.GetComponent<ObservableUpdateTrigger>())
				Destroy(EventChildBannerImage.GetComponent<ObservableUpdateTrigger>());

			if(EventChildBannerImage.GetComponent<ObservableDestroyTrigger>())
				Destroy(EventChildBannerImage.GetComponent<ObservableDestroyTrigger>());

			MakeMultiQuestList(nowRankKind);
			SetMRClassText(nowRankKind);
			if (CheckMRClass())
			{
				NewRankIcon.SetActive(true);
			}
			QuestRankTab.gameObject.SetActive(true);

			SetMultiBackButton();

			Singleton<LobbyButtonManager>.Instance.isDown = false;
		});
	}

	/// <summary>
	/// Shows one event's quests in the child area. It empties both Content and the child content
	/// first, because either may hold rows from the previous view. The layout depends on the event
	/// type: Raid gives a sorted flat list, Challenge groups quests under level headers, and other
	/// types give a flat list.
	/// </summary>
	private void MakeEventMultiQuestList(int eventID, GameDataManager.EventType eventType, bool isFitPos = false)
	{
		scrollBar.value = 1f;

		Transform[] MultiQuests = Content.transform.GetComponentsInChildren<Transform>();

		foreach (Transform t in MultiQuests) {
			if (t.name == "Content") {
				continue;
			}
			Destroy(t.gameObject);
		}

		Transform[] EventQuests = EventChildScrollContent.transform.GetComponentsInChildren<Transform>();

		foreach (Transform t in EventQuests) {
			if (t.name == "Content") {
				continue;
			}
			Destroy(t.gameObject);
		}

		EventParentScrollArea.SetActive(false);
		EventChildScrollArea.SetActive(true);

		// Held true while rows are created and reset at the end of the method.
		Singleton<LobbyButtonManager>.Instance.isDown = true;


		switch (eventType) {
		// Raid banner and logo paths use the "br" prefix plus eventID.Complete(4); the other
		// branches use "be".
		case GameDataManager.EventType.Raid:

			SetEventChildBanner("/Image/Banner/br" + eventID.Complete (4)+ "_mini_tex");
			SetEventChildLogo("/Image/Banner/br" + eventID.Complete (4) + "_logo_tex");

			EventTimeManager.SetTimeEventList(eventID, eventType, EventChildBannerImage.gameObject, RemainTimeText, DateText);

			List<KeyValuePair<string, RaidQuestDataModel>> releaseQuests = new List<KeyValuePair<string, RaidQuestDataModel>>();
			List<KeyValuePair<string, RaidQuestDataModel>> lockQuests = new List<KeyValuePair<string, RaidQuestDataModel>>();

			// Quests whose rank range excludes the player go to lockQuests; the others go to
			// releaseQuests.
			foreach (KeyValuePair<string, RaidQuestDataModel> record in CacheManager.RaidQuestMasterData[eventID.ToString()]) {
				if (!CheckRaidRequiredLevel(record.Value.required_minrank, record.Value.required_maxrank))
					lockQuests.Add(record);
				else
					releaseQuests.Add(record);
			}

			// Each group is sorted by ascending priority, and unlocked quests are then placed
			// ahead of locked ones. List.Sort is unstable, so quests with equal priority may come
			// out in any order.
			lockQuests.Sort(priorityRaidSort);
			releaseQuests.Sort(priorityRaidSort);

			List<KeyValuePair<string, RaidQuestDataModel>> totalQuestList = new List<KeyValuePair<string, RaidQuestDataModel>>();
			foreach (var quests in releaseQuests)
				totalQuestList.Add(quests);

			foreach (var quests in lockQuests)
				totalQuestList.Add(quests);

			foreach (var record in totalQuestList) {
				// These rows are appended without SetSiblingIndex, so the order on screen is
				// totalQuestList's order.
				GameObject tmp = UnityEngine.Object.Instantiate(EventMultiQuestListObject) as GameObject;
				RectTransform rect = tmp.GetComponent<RectTransform>();
				rect.SetParent(EventChildScrollContent .transform);
				rect.localPosition = Vector3.zero;
				rect.localScale = Vector3.one;
				LobbyEventMultiQuestListObjectController com = tmp.GetComponent<LobbyEventMultiQuestListObjectController>();
				com.Init_2(record.Value.id, eventID, this, eventType);

				// Cover text follows the same zero-means-open bounds as CheckRaidRequiredLevel.
				// For example, min 5 and max 10 give "必要MR5～10", min 0 and max 10 give "必要MR10",
				// and both 0 give "必要MR0".
				if (!CheckRaidRequiredLevel(record.Value.required_minrank, record.Value.required_maxrank)) {
					com.thisBtn.interactable = false;
					var value = string.Empty;
					if (record.Value.required_minrank == 0 && record.Value.required_maxrank == 0)
						value = "必要MR0";
					else if (record.Value.required_minrank == 0)
						value = "必要MR" + record.Value.required_maxrank.ToString();
					else if (record.Value.required_maxrank == 0)
						value = "必要MR" + record.Value.required_minrank.ToString();
					else
						value = "必要MR" + record.Value.required_minrank.ToString() + "～" + record.Value.required_maxrank.ToString();

					com.CoverText.text = value;
					com.Cover.SetActive(true);						
				} else {
					//アドベンチャー処理
					if (CheckEvenBeforeScenario (record.Value.id, eventType)) {
						// A before-scenario entry is added only for playable quests. SetParent
						// appends it, so it sits directly below its quest row.
						GameObject AdvObj = UnityEngine.Object.Instantiate(Singleton<LobbyObject>.Instance.AdvListObj) as GameObject;
						RectTransform AdvRect = AdvObj.GetComponent<RectTransform>();
						AdvRect.SetParent(EventChildScrollContent.transform);
						AdvRect.localPosition = Vector3.zero;
						AdvRect.localScale = Vector3.one;
						AdvRect.sizeDelta = Vector3.zero;
						LobbyEventAdvController AdvCom = AdvObj.GetComponent<LobbyEventAdvController>();
						AdvCom.Init_2(GetEventBeforeScenarioID(record.Value.id, eventType), GetEventBeforeScenarioName(record.Value.id, eventType), record.Value.event_id,
							eventType, this);
					}
				}
			}
			break;
		// Challenge events group quests by level. Each level gets one header, created on first
		// sight and kept hidden until a quest is placed under it. Headers are inserted at index 0,
		// so a level met later in the master data appears above an earlier one.
		case GameDataManager.EventType.Challenge:

			SetEventChildBanner("/Image/Banner/be" + eventID.Complete (4)+ "_mini_tex");
			SetEventChildLogo("/Image/Banner/be" + eventID.Complete (4) + "_logo_tex");

			EventTimeManager.SetTimeEventList(eventID, eventType, EventChildBannerImage.gameObject, RemainTimeText, DateText);

			Dictionary<int, GameObject> lockedLevelToListObjectDictionary = new Dictionary<int, GameObject>();

			foreach (KeyValuePair<string, EventMultiQuestDataModel> i in CacheManager.EventMultiQuestMasterData[eventID.ToString ()]) {
				// Quests whose prerequisite is not cleared are skipped entirely, and no header is
				// created for them.
				if(!CheckQuestActive(i.Value)) continue;

				if (!lockedLevelToListObjectDictionary.ContainsKey(i.Value.level)) {
					GameObject tmp = UnityEngine.Object.Instantiate(EventQuestDifficulty) as GameObject;
					RectTransform rect = tmp.GetComponent<RectTransform>();
					rect.SetParent(EventChildScrollContent.transform);
					rect.localScale = Vector3.one;
					rect.localPosition = Vector3.zero;
					rect.sizeDelta = Vector3.zero;
					rect.SetSiblingIndex(0);
					EventQuestDifficultyObject DifficultyCom = tmp.GetComponent<EventQuestDifficultyObject>();
					DifficultyCom.DifficultyText.text = CacheManager.EventLevelMasterData[i.Value.level.ToString()].name;
					tmp.SetActive(false);

					lockedLevelToListObjectDictionary.Add(i.Value.level, tmp);
				}

				//アドベンチャー処理
				if (CheckEvenBeforeScenario (i.Value.id, eventType)) {
					// Every entry under a level is inserted at index 0. For one quest this is the
					// before-scenario, then the quest, then the after-scenario, so they read
					// after-scenario, quest, before-scenario from top to bottom, above all earlier
					// quests of that level.
					GameObject AdvObj = UnityEngine.Object.Instantiate (Singleton<LobbyObject>.Instance.AdvListObj) as GameObject;
					RectTransform AdvRect = AdvObj.GetComponent<RectTransform> ();
					AdvRect.SetParent (lockedLevelToListObjectDictionary[i.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
					AdvRect.localPosition = Vector3.zero;
					AdvRect.localScale = Vector3.one;
					AdvRect.sizeDelta = Vector3.zero;
					AdvRect.SetSiblingIndex (0);
					LobbyEventAdvController AdvCom = AdvObj.GetComponent<LobbyEventAdvController> ();
					AdvCom.Init_2 (GetEventBeforeScenarioID(i.Value.id, eventType), GetEventBeforeScenarioName(i.Value.id, eventType), i.Value.event_id,
						eventType, this);
				}

				//クエストボタン生成
				GameObject Obj = UnityEngine.Object.Instantiate (EventMultiQuestListObject) as GameObject;
				RectTransform Rect = Obj.GetComponent<RectTransform> ();
				// The header becomes visible as soon as it holds one quest.
				lockedLevelToListObjectDictionary[i.Value.level].SetActive(true);
				Rect.SetParent (lockedLevelToListObjectDictionary[i.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
				Rect.localPosition = Vector3.zero;
				Rect.localScale = Vector3.one;
				LobbyEventMultiQuestListObjectController Com = Obj.GetComponent<LobbyEventMultiQuestListObjectController> ();
				// Priority is set before Init_2 is called.
				Com.Priority = i.Value.priority - 1;
				Com.Init_2 (i.Value.id, eventID, this, GameDataManager.EventType.Challenge);
				Rect.SetSiblingIndex (0);
				// In the Challenge branch the status badge and the after-scenario entry appear
				// whether or not the level requirement is met. The default branch shows them only
				// for unlocked quests.
				var status = CheckQuestStatus (Com, i);
				if (!CheckRequiredLevel (i.Value.required_lv)) {
					Com.thisBtn.interactable = false;
					if (i.Value.unlock_quest_id != 0) {
						// The prerequisite's name is looked up in the same event's master data by
						// unlock_quest_id.
						Com.CoverText.text = "必要MR:" + i.Value.required_lv.ToString () + "\n" + CacheManager.EventMultiQuestMasterData [eventID.ToString ()] [i.Value.unlock_quest_id.ToString ()].name + "をクリア";
					} else {
						Com.CoverText.text = "必要MR:" + i.Value.required_lv.ToString ();
					}
					Com.Cover.SetActive (true);
				}
				 if (status != null)
				 {
					 status.SetActive(true);
		         }

				//アドベンチャー処理
				if (CheckEvenAfterScenario (i.Value.id, eventType)) {
					GameObject AdvObj = UnityEngine.Object.Instantiate (Singleton<LobbyObject>.Instance.AdvListObj) as GameObject;
					RectTransform AdvRect = AdvObj.GetComponent<RectTransform> ();
					AdvRect.SetParent (lockedLevelToListObjectDictionary[i.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
					AdvRect.localPosition = Vector3.zero;
					AdvRect.localScale = Vector3.one;
					AdvRect.sizeDelta = Vector3.zero;
					AdvRect.SetSiblingIndex (0);
					LobbyEventAdvController AdvCom = AdvObj.GetComponent<LobbyEventAdvController> ();
					AdvCom.Init_2 (GetEventAfterScenarioID(i.Value.id, eventType), GetEventAfterScenarioName(i.Value.id, eventType), i.Value.event_id,
						eventType, this);
				}
			}

			break;
		default:

			// Other event types give a flat list in the child content. Every row is inserted at
			// index 0, so the master data order is reversed on screen.
			SetEventChildBanner("/Image/Banner/be" + eventID.Complete (4)+ "_mini_tex");
			SetEventChildLogo("/Image/Banner/be" + eventID.Complete (4) + "_logo_tex");

			EventTimeManager.SetTimeEventList(eventID, eventType, EventChildBannerImage.gameObject, RemainTimeText, DateText);

			foreach (KeyValuePair<string, EventMultiQuestDataModel> i in CacheManager.EventMultiQuestMasterData[eventID.ToString ()]) {
				if(!CheckQuestActive(i.Value)) continue;

				//アドベンチャー処理
				if (CheckEvenBeforeScenario (i.Value.id, eventType)) {
					GameObject AdvObj = UnityEngine.Object.Instantiate (Singleton<LobbyObject>.Instance.AdvListObj) as GameObject;
					RectTransform AdvRect = AdvObj.GetComponent<RectTransform> ();
					AdvRect.SetParent (EventChildScrollContent.transform);
					AdvRect.localPosition = Vector3.zero;
					AdvRect.localScale = Vector3.one;
					AdvRect.sizeDelta = Vector3.zero;
					AdvRect.SetSiblingIndex (0);
					LobbyEventAdvController AdvCom = AdvObj.GetComponent<LobbyEventAdvController> ();
					AdvCom.Init_2 (GetEventBeforeScenarioID(i.Value.id, eventType), GetEventBeforeScenarioName(i.Value.id, eventType), i.Value.event_id,
						eventType, this);
				}

				GameObject tmp = UnityEngine.Object.Instantiate(EventMultiQuestListObject) as GameObject;
				RectTransform rect = tmp.GetComponent<RectTransform>();
				rect.SetParent(EventChildScrollContent .transform);
				rect.localPosition = Vector3.zero;
				rect.localScale = Vector3.one;
				LobbyEventMultiQuestListObjectController com = tmp.GetComponent<LobbyEventMultiQuestListObjectController>();
				com.Priority = i.Value.priority - 1;
				com.Init_2(i.Value.id, eventID, this, eventType);
				rect.SetSiblingIndex (0);
				var status = CheckQuestStatus (com, i);
				// A locked quest gets a disabled button and a cover. Its badge and after-scenario
				// entry are not created.
				if (!CheckRequiredLevel (i.Value.required_lv)) {
					com.thisBtn.interactable = false;
					if (i.Value.unlock_quest_id != 0) {
						com.CoverText.text = "必要MR:" + i.Value.required_lv.ToString () + "\n" + CacheManager.EventMultiQuestMasterData [eventID.ToString ()] [i.Value.unlock_quest_id.ToString ()].name + "をクリア";
					} else {
						com.CoverText.text = "必要MR:" + i.Value.required_lv.ToString ();
					}
					com.Cover.SetActive (true);
				} else {
					if (status != null) {
						status.SetActive (true);
					}

					//アドベンチャー処理
					if (CheckEvenAfterScenario (i.Value.id, eventType)) {
						GameObject AdvObj = UnityEngine.Object.Instantiate (Singleton<LobbyObject>.Instance.AdvListObj) as GameObject;
						RectTransform AdvRect = AdvObj.GetComponent<RectTransform> ();
						AdvRect.SetParent (EventChildScrollContent.transform);
						AdvRect.localPosition = Vector3.zero;
						AdvRect.localScale = Vector3.one;
						AdvRect.sizeDelta = Vector3.zero;
						AdvRect.SetSiblingIndex (0);
						LobbyEventAdvController AdvCom = AdvObj.GetComponent<LobbyEventAdvController> ();
						AdvCom.Init_2 (GetEventAfterScenarioID(i.Value.id, eventType), GetEventAfterScenarioName(i.Value.id, eventType), i.Value.event_id,
							eventType, this);
					}
				}
			}
			break;
		}

		// Only the re-entry paths from Init pass true here, so the saved scroll position is
		// restored only when returning to an event.
		if (isFitPos)
		{
			StartCoroutine(FitContentPos());
		}

		Singleton<LobbyButtonManager>.Instance.isDown = false;
	}

	private int sort(KeyValuePair<string, RaidQuestDataModel> key1, KeyValuePair<string, RaidQuestDataModel> key2)
	{
		if (key1.Key.ToInt32() == key2.Key.ToInt32())
		{
			return 0;
		}
		else
		{
			return key2.Key.ToInt32() - key1.Key.ToInt32();
		}
	}

	/// <summary>
	/// チャレンジイベントクエストはpriorityで並び替える必要があるのでそのための関数
	/// </summary>
	/// <returns>The sort priority.</returns>
	/// <param name="key1">Key1.</param>
	/// <param name="key2">Key2.</param>
	private int priorityEventSort(KeyValuePair<string, EventMultiQuestDataModel> key1, KeyValuePair<string, EventMultiQuestDataModel> key2)
	{
		if (key1.Value.priority == key2.Value.priority)
		{
			return 0;
		}
		else
		{
			return key1.Value.priority - key2.Value.priority;
		}
	}

	//レイドイベントクエストはpriorityで並び替える必要があるのでそのための関数
	private int priorityRaidSort(KeyValuePair<string, RaidQuestDataModel> key1, KeyValuePair<string, RaidQuestDataModel> key2)
	{
		// Subtracting priorities orders them ascending. For example, priorities 3 and 7 give -4,
		// so 3 comes first. The equal case returns 0 just as the subtraction would.
		if (key1.Value.priority == key2.Value.priority)
		{
			return 0;
		}
		else
		{
			return key1.Value.priority - key2.Value.priority;
		}
	}

	/// <summary>
	/// Waits one frame after the rebuild, then restores the Y position saved under the
	/// user-prefixed "EventPosY" key. PlayerPrefs.GetFloat returns 0 when the key is absent.
	/// </summary>
	IEnumerator FitContentPos() {
		yield return 0;
		Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(Content.GetComponent<RectTransform>().anchoredPosition.x, PlayerPrefs.GetFloat (Singleton<UserDataController>.Instance.Id.ToString() + "EventPosY"));
	}


	/// <summary>
	/// True when the quest has an adventure entry with bef_aft == 0 and raid_flag equal to 1 for
	/// Raid events or 0 for any other type. Quests with no entry in EventAdventureMasterData return
	/// false.
	/// </summary>
	public bool CheckEvenBeforeScenario(int event_quest_id, GameDataManager.EventType eventType)
	{
		if (CacheManager.EventAdventureMasterData.ContainsKey (event_quest_id.ToString ())) {
			foreach (var master in CacheManager.EventAdventureMasterData[event_quest_id.ToString()]) {
				switch (eventType) {
				case GameDataManager.EventType.Raid:
					if (master.Value.raid_flag == 1 && master.Value.bef_aft == 0) {
						return true;
					}
					break;
				default:
					if (master.Value.raid_flag == 0 && master.Value.bef_aft == 0) {
						return true;
					}
					break;
				}
			}
		}
		return false;

	}

	/// <summary>
	/// Same match with bef_aft == 1, but only once the player has a record for the quest with
	/// status of at least 1.
	/// </summary>
	public bool CheckEvenAfterScenario(int event_quest_id, GameDataManager.EventType eventType)
	{
		if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(event_quest_id.ToString ()) && 
			Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[event_quest_id.ToString ()].status >= 1 &&
			CacheManager.EventAdventureMasterData.ContainsKey (event_quest_id.ToString ())) {
			foreach (var master in CacheManager.EventAdventureMasterData[event_quest_id.ToString()]) {
				switch (eventType) {
				case GameDataManager.EventType.Raid:
					if (master.Value.raid_flag == 1 && master.Value.bef_aft == 1) {
						return true;
					}
					break;
				default:
					if (master.Value.raid_flag == 0 && master.Value.bef_aft == 1) {
						return true;
					}
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the id of the first matching before-scenario entry, or 0 if none matches. It indexes
	/// EventAdventureMasterData without checking, so callers call CheckEvenBeforeScenario first.
	/// </summary>
	public int GetEventBeforeScenarioID(int event_quest_id, GameDataManager.EventType eventType)
	{
		foreach (var master in CacheManager.EventAdventureMasterData[event_quest_id.ToString()]) {
			switch (eventType) {
			case GameDataManager.EventType.Raid:
				if (master.Value.raid_flag == 1 && master.Value.bef_aft == 0) {
					return master.Value.id;
				}
				break;
			default:
				if (master.Value.raid_flag == 0 && master.Value.bef_aft == 0) {
					return master.Value.id;
				}
				break;
			}
		}
		return 0;
	}

	/// <summary>
	/// Mirror of GetEventBeforeScenarioID for bef_aft == 1, paired with CheckEvenAfterScenario.
	/// </summary>
	public int GetEventAfterScenarioID(int event_quest_id, GameDataManager.EventType eventType)
	{
		foreach (var master in CacheManager.EventAdventureMasterData[event_quest_id.ToString()]) {
			switch (eventType) {
			case GameDataManager.EventType.Raid:
				if (master.Value.raid_flag == 1 && master.Value.bef_aft == 1) {
					return master.Value.id;
				}
				break;
			default:
				if (master.Value.raid_flag == 0 && master.Value.bef_aft == 1) {
					return master.Value.id;
				}
				break;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the name of the first matching before-scenario entry, or string.Empty. It carries
	/// the same unchecked lookup as the id getters.
	/// </summary>
	public string GetEventBeforeScenarioName(int event_quest_id, GameDataManager.EventType eventType)
	{
		foreach (var master in CacheManager.EventAdventureMasterData[event_quest_id.ToString()]) {
			switch (eventType) {
			case GameDataManager.EventType.Raid:
				if (master.Value.raid_flag == 1 && master.Value.bef_aft == 0) {
					return master.Value.name;
				}
				break;
			default:
				if (master.Value.raid_flag == 0 && master.Value.bef_aft == 0) {
					return master.Value.name;
				}
				break;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// After-scenario counterpart of GetEventBeforeScenarioName.
	/// </summary>
	public string GetEventAfterScenarioName(int event_quest_id, GameDataManager.EventType eventType)
	{
		foreach (var master in CacheManager.EventAdventureMasterData[event_quest_id.ToString()]) {
			switch (eventType) {
			case GameDataManager.EventType.Raid:
				if (master.Value.raid_flag == 1 && master.Value.bef_aft == 1) {
					return master.Value.name;
				}
				break;
			default:
				if (master.Value.raid_flag == 0 && master.Value.bef_aft == 1) {
					return master.Value.name;
				}
				break;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Unlocked when the required level is at most the player's MultiRankId. For example, required
	/// 10 at rank 10 is unlocked and at rank 9 is locked.
	/// </summary>
	private bool CheckRequiredLevel(int lv)
	{
		if (lv > Singleton<UserDataController>.Instance.MultiRankId)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A 0 bound is treated as open, and nonzero bounds are inclusive. For example, min 5 and max
	/// 10 accept ranks 5 through 10 and reject 11; min 0 and max 10 accept any rank up to 10.
	/// </summary>
	private bool CheckRaidRequiredLevel(int minLv, int maxLv) 
	{
		if (minLv == 0 && maxLv == 0)
			return true;

		else if (minLv == 0)
		{
			if (maxLv < Singleton<UserDataController>.Instance.MultiRankId)
				return false;

			return true;
		}
		else if (maxLv == 0)
		{
			if (minLv > Singleton<UserDataController>.Instance.MultiRankId)
				return false;

			return true;
		}
		else
		{
			if (minLv > Singleton<UserDataController>.Instance.MultiRankId || maxLv < Singleton<UserDataController>.Instance.MultiRankId)
				return false;

			return true;
		}
	}

	/// <summary>
	/// A quest is listed if it has no prerequisite, if the player already has a record for it, or
	/// if the player's record of the prerequisite has status of at least 1.
	/// </summary>
	private bool CheckQuestActive(EventMultiQuestDataModel data)
	{
		if (data.unlock_quest_id == 0)
		{
			return true;
		}

		if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.id.ToString()))
		{
			return true;
		}

		if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.unlock_quest_id.ToString()))
		{
			if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[data.unlock_quest_id.ToString()].status >= 1)
			{
				return true;
			}
		}
		return false;
	
	}

	/// <summary>
	/// Picks the badge to show. No player record gives NewQuestObj, status 1 gives ClearQuestObj,
	/// status 2 gives CompleteMissionObj, and status 0 or any other value gives null (no badge).
	/// </summary>
	private GameObject CheckQuestStatus(LobbyEventMultiQuestListObjectController com, KeyValuePair<string,EventMultiQuestDataModel> i)
	{
		if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(i.Value.id.ToString()))
		{

			switch (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[i.Value.id.ToString()].status)
			{
			case 0:
				return null;
			case 1:
				return com.ClearQuestObj;
			case 2:
				return com.CompleteMissionObj;
			default:
				return null;
			}
		}
		return com.NewQuestObj;
	}

	/// <summary>
	/// Finds the rank class to test in the same way as CheckReleaseQuest, then returns true only if
	/// none of that class's active quests has a player record. Init and the multi tab handlers use
	/// this result to show NewRankIcon.
	/// </summary>
	private bool CheckMRClass()
	{
		int nowTargetClass = 1;
		foreach (var rec1 in CacheManager.MultiRankCateoryMasterData)
		{
			// The break leaves only the inner loop, so each class with an active quest overwrites
			// nowTargetClass and the last such class wins.
			foreach (var rec2 in CacheManager.MultiQuestMasterData[rec1.Value.id.ToString()])
			{
				if (!CheckMultiQuestActive(rec2)) continue;
				nowTargetClass = rec1.Value.id;
				break;
			}
		}

		foreach (var i in CacheManager.MultiQuestMasterData[CacheManager.MultiRankCateoryMasterData[nowTargetClass.ToString()].id.ToString()])
		{
			if (!CheckMultiQuestActive(i)) continue;

			if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The lower bound is one above the limit_lv of the category listed just before rank, or 1 for
	/// the first category. For example, with categories capped at 10 and 20, rank 2 shows 11 to 20.
	/// </summary>
	private void SetMRClassText(int rank)
	{
		int prevNum = 1;
		foreach (var cate in CacheManager.MultiRankCateoryMasterData)
		{
			if (cate.Value.id == rank)
				break;

			prevNum = cate.Value.limit_lv + 1;
		}
		SelectClassMinText.text = prevNum.ToString();
		SelectClassMaxText.text = CacheManager.MultiRankCateoryMasterData[rank.ToString()].limit_lv.ToString();
	}

	/// <summary>
	/// Returns the id of the last rank category, in master data order, that has at least one active
	/// quest. If none has one, it falls back to 1.
	/// </summary>
	private int CheckReleaseQuest()
	{
		int nowRankKind = 1;
		foreach (var rec1 in CacheManager.MultiRankCateoryMasterData)
		{
			foreach (var rec2 in CacheManager.MultiQuestMasterData[rec1.Value.id.ToString()])
			{
				if (!CheckMultiQuestActive(rec2)) continue;
				nowRankKind = rec1.Value.id;
				break;
			}
		}
		return nowRankKind;

	}

	/// <summary>
	/// Rebuilds Content with the active quests of one rank class and records that class in
	/// nowRankKind. Each row is inserted at index 0, so the master data order is reversed on
	/// screen. Locked rows get a cover, and unlocked rows get a badge from CheckQuestStatus.
	/// </summary>
	public void MakeMultiQuestList(int rank)
	{
		scrollBar.value = 1f;

		this.nowRankKind = rank;
		Transform[] rankQuests = Content.transform.GetComponentsInChildren<Transform>();

		foreach (Transform t in rankQuests)
		{
			if (t.name == "Content")
			{
				continue;
			}
			Destroy(t.gameObject);
		}

		foreach (var i in CacheManager.MultiQuestMasterData [rank.ToString()])
		{
			if (!CheckMultiQuestActive(i)) continue;
			GameObject tmp = UnityEngine.Object.Instantiate(MultiQuestListObject) as GameObject;
			RectTransform rect = tmp.GetComponent<RectTransform>();
			rect.SetParent(Content.transform);
			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;
			LobbyMultiQuestListObjectController com = tmp.GetComponent<LobbyMultiQuestListObjectController>();
			com.Init(i.Value.id, rank);
			rect.SetSiblingIndex(0);
			//ランクアップボタンなら一番上に持ってくる
			if (!CheckQuestRelease(i))
			{
				com.thisBtn.interactable = false;
				// The prerequisite's name is looked up in this class's table first and otherwise
				// in class rank-1. This assumes a prerequisite from outside the class lives in the
				// class just below.
				if (i.Value.unlock_quest != 0)
				{
					if (CacheManager.MultiQuestMasterData[rank.ToString()].ContainsKey(i.Value.unlock_quest.ToString()))
						com.CoverText.text = "必要MR:" + i.Value.required_lv.ToString() + "\n" + CacheManager.MultiQuestMasterData[rank.ToString()][i.Value.unlock_quest.ToString()].name + "をクリア";
					else
						com.CoverText.text = "必要MR:" + i.Value.required_lv.ToString() + "\n" + CacheManager.MultiQuestMasterData[(rank-1).ToString()][i.Value.unlock_quest.ToString()].name + "をクリア";
				}else{
					com.CoverText.text = "必要MR:" + i.Value.required_lv.ToString();
				}
				com.Cover.SetActive(true);
			}else{
				// An unlocked promotion quest (unlock_quest -1) that has no player record, or has
				// status 0, is drawn with RankUpSprite.
				if (i.Value.unlock_quest == -1)
				{
					if (!Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()) || 
						(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString () ) && Singleton<GameDataManager>.Instance.userMultiQuestData.Data[i.Value.id.ToString()].status == 0))
					{
						rect.SetSiblingIndex(0);
						com.thisBtn.GetComponent<Image>().sprite = com.RankUpSprite;
					}
				}

				var status = CheckQuestStatus(com, i);
				if (status != null)
				{
					status.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// True when the player's MultiRankId equals some category's limit_lv and their
	/// Multi_rank_point equals the point value in MultiRankMasterData for that level. For example,
	/// rank 20 with a category cap of 20 needs exactly the points listed for level 20.
	/// </summary>
	private bool CheckPromotion(int questId)
	{
		foreach (var rec in CacheManager.MultiRankCateoryMasterData)
		{
			if (Singleton<UserDataController>.Instance.MultiRankId == rec.Value.limit_lv)
			{
				if (Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[rec.Value.limit_lv.ToString()].point)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A quest is released when its required level is met. Promotion quests (unlock_quest -1) are
	/// always released once they are listed.
	/// </summary>
	private bool CheckQuestRelease(KeyValuePair<string, MultiQuestDataModel> i)
	{
		if (i.Value.required_lv <= Singleton<UserDataController>.Instance.MultiRankId || i.Value.unlock_quest == -1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A quest is listed if any of these checks passes, tried in order: it has no prerequisite, it
	/// is a promotion quest while CheckPromotion holds, the player already has a record for it, or
	/// the player has cleared its prerequisite with status of at least 1.
	/// </summary>
	private bool CheckMultiQuestActive(KeyValuePair<string, MultiQuestDataModel> i)
	{
		if (i.Value.unlock_quest == 0)
		{
			return true;
		}
		if (i.Value.unlock_quest == -1 && CheckPromotion(i.Value.id))
		{
			return true;
		}
		if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()))
		{
			return true;
		}
		if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.unlock_quest.ToString()))
		{
			if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[i.Value.unlock_quest.ToString()].status >= 1)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Takes precedence over the status mapping: a promotion quest with no record, or with status
	/// 0, shows RankUpObj. Everything else maps like the event version, and no record at all gives
	/// NewQuestObj.
	/// </summary>
	private GameObject CheckQuestStatus(LobbyMultiQuestListObjectController com, KeyValuePair<string,MultiQuestDataModel> i)
	{
		if (i.Value.unlock_quest == -1)
		{
			if (!Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()) || 
				(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString () ) && Singleton<GameDataManager>.Instance.userMultiQuestData.Data[i.Value.id.ToString()].status == 0))
			{
				return com.RankUpObj;
			}
		}
		if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id.ToString()))
		{

			switch (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[i.Value.id.ToString()].status)
			{
			case 0:
				return null;
			case 1:
				return com.ClearQuestObj;
			case 2:
				return com.CompleteMissionObj;
			default:
				return null;
			}
		}
		return com.NewQuestObj;
	}

	/// <summary>
	/// Returns the event tab to the event list. It closes the child area, removes the banner's
	/// timer components, clears Content and creates one EventBase banner per event. Collect events
	/// other than SmallRaid are appended in PrioritySort order. SmallRaid events and raid events
	/// follow and are moved to the top while both time checks pass; each move to the top lands
	/// above earlier ones, so the last in-time event created ends topmost.
	/// </summary>
	public void MakeEventQuestList()
	{
		scrollBar.value = 1f;
		EventChildScrollAnimator.SetBool("EventListFlag", true);
		EventParentScrollArea.SetActive(true);
		EventChildScrollArea.SetActive(false);


		if(EventChildBannerImage.GetComponent<EventTimeController>())
			Destroy(EventChildBannerImage.GetComponent<EventTimeController>());

		if(EventChildBannerImage.GetComponent<ObservableUpdateTrigger>())
			Destroy(EventChildBannerImage.GetComponent<ObservableUpdateTrigger>());

		if(EventChildBannerImage.GetComponent<ObservableDestroyTrigger>())
			Destroy(EventChildBannerImage.GetComponent<ObservableDestroyTrigger>());

		Transform[] rankQuests = Content.transform.GetComponentsInChildren<Transform>();

		foreach (Transform t in rankQuests)
		{
			if (t.name == "Content")
			{
				continue;
			}
			Destroy(t.gameObject);
		}


		List<KeyValuePair<int, CollectEventData>> EventItems = new List<KeyValuePair<int, CollectEventData>>();
		List<KeyValuePair<int, CollectEventData>> SmallRaidEventItems = new List<KeyValuePair<int, CollectEventData>>();

		foreach (var record in Singleton<GameDataManager>.Instance.eventData.collectEventData) {
			if (record.Value.event_type == (int)GameDataManager.EventType.SmallRaid) {
				SmallRaidEventItems.Add (record);
			} else {
				EventItems.Add (record);
			}
		}

		//priorityの大きい順から表示する必要があるのでそのための処理
		EventItems.Sort(PrioritySort);

		for (int i = 0;i < EventItems.Count;i++){
			GameObject tmp = UnityEngine.Object.Instantiate(EventBase) as GameObject;
			RectTransform rect = tmp.GetComponent<RectTransform>();
			rect.SetParent(Content.transform);
			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;
			LobbyEventBaseControllerV2 com = tmp.GetComponent<LobbyEventBaseControllerV2>();
			com.Init_2(EventItems[i].Value.event_id, (GameDataManager.EventType)EventItems[i].Value.event_type, this);
		}

		for (int i = 0;i < SmallRaidEventItems.Count;i++){
			GameObject tmp = UnityEngine.Object.Instantiate(EventBase) as GameObject;
			RectTransform rect = tmp.GetComponent<RectTransform>();
			rect.SetParent(Content.transform);
			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;
			LobbyEventBaseControllerV2 com = tmp.GetComponent<LobbyEventBaseControllerV2>();
			com.Init_2(SmallRaidEventItems[i].Value.event_id, (GameDataManager.EventType)SmallRaidEventItems[i].Value.event_type, this);
			if(EventTimeManager.CheckRaidEventTime(SmallRaidEventItems[i].Value.event_id, GameDataManager.EventType.SmallRaid)){
				if (EventTimeManager.CheckEventTime (SmallRaidEventItems[i].Value.event_id, GameDataManager.EventType.SmallRaid)) {
					rect.SetSiblingIndex (0);
				}
			}
		}

		foreach (var record in Singleton<GameDataManager>.Instance.eventData.raidEventData)
		{
			GameObject tmp = UnityEngine.Object.Instantiate(EventBase) as GameObject;
			RectTransform rect = tmp.GetComponent<RectTransform>();
			rect.SetParent(Content.transform);
			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;
			LobbyEventBaseControllerV2 com = tmp.GetComponent<LobbyEventBaseControllerV2>();
			com.Init_2(record.Value.id, GameDataManager.EventType.Raid, this);
			if(EventTimeManager.CheckRaidEventTime(record.Value.id, GameDataManager.EventType.Raid) && EventTimeManager.CheckEventTime(record.Value.id, GameDataManager.EventType.Raid)) {
				rect.SetSiblingIndex (0);
			}
		}
	}

	/// <summary>
	/// Orders higher priority first and breaks ties by lower event_id. For example, priorities 5
	/// and 3 give 3-5 = -2, so 5 leads. Equal priorities with event_ids 7 and 9 give -2, so 7
	/// leads.
	/// </summary>
	private int PrioritySort(KeyValuePair<int, CollectEventData> key1, KeyValuePair<int, CollectEventData> key2)
	{
		if (key1.Value.priority == key2.Value.priority)
		{
			if (key1.Value.event_id == key2.Value.event_id){
				return 0;
			} else {
				return key1.Value.event_id - key2.Value.event_id;
			}
		}
		else
		{
			return key2.Value.priority - key1.Value.priority;
		}
	}

	private bool CheckEventType(KeyValuePair<int,CollectEventData> data)
	{
		if (data.Value.event_type == 0 || data.Value.event_type == 1 || data.Value.event_type == 2 || data.Value.event_type == 3 || data.Value.event_type == 4)
		{
			return true;
		}
		return false;
	}

	public void SetEventChildBanner(string path)
	{
		// Each call gives the image a new copy of its current material before loading the asset at
		// path through UIAssetLoadController.
		var loader = EventChildBannerImage.GetComponent<UIAssetLoadController>();
		EventChildBannerImage.material = new Material (EventChildBannerImage.material);
		loader.Load(path, false, true);
	}

	public void SetEventChildLogo(string path)
	{
		// Same steps as SetEventChildBanner, applied to the logo image.
		var loader = EventChildLogoImage.GetComponent<UIAssetLoadController>();
		EventChildLogoImage.material = new Material (EventChildLogoImage.material);
		loader.Load(path, false, true);
	}

	/// <summary>
	/// Clears the back-button stack and installs a handler that returns from an open event to the
	/// event list. The handler sets isDown and disables the back button until WaitEventAnimation
	/// finishes.
	/// </summary>
	public void SetEventBackButton()
	{
		Singleton<BackButtonManager>.Instance.ButtonListClear();		
		Singleton<BackButtonManager>.Instance.SetEvent(this, 
			() => {
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				StartCoroutine(WaitEventAnimation());
			}
			, null);
	}
		

	/// <summary>
	/// Sets the animator flag false and waits nine frames before rebuilding the list, which sets
	/// the flag true again. It then restores the back action that leaves for the lobby, re-enables
	/// the back button and clears isDown.
	/// </summary>
	IEnumerator WaitEventAnimation() {
		EventChildScrollAnimator.SetBool("EventListFlag", false);
		int cnt = 0;
		while (cnt < 9) {
			yield return 0;
			cnt++;
		}

		MakeEventQuestList();
		Singleton<BackButtonManager>.Instance.SetEvent(this, 
			()=>{
				GameObject tmp = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
				LobbyTopControllerV2 com = tmp.GetComponent<LobbyTopControllerV2>();
				com.Init(false, false, false);
				Destroy(gameObject);
			}, null);
		Singleton<BackButtonManager>.Instance.SetEneble(true);

		Singleton<LobbyButtonManager>.Instance.isDown = false;
	}

	/// <summary>
	/// Clears the back-button stack and installs the back action that returns to the lobby top
	/// screen. This handler, unlike the one WaitEventAnimation installs, also clears isDown itself.
	/// </summary>
	public void SetMultiBackButton()
	{
		Singleton<BackButtonManager>.Instance.ButtonListClear();		
		Singleton<BackButtonManager>.Instance.SetEvent(this, 
			()=>{
				GameObject tmp = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
				LobbyTopControllerV2 com = tmp.GetComponent<LobbyTopControllerV2>();
				com.Init(false, false, false);
				Destroy(gameObject);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			}, null);
	}

}
