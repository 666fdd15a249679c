/*
 * Builds a search-filter popup of tickable event rows and level rows, remembers per login which
 * rows were left unticked, and starts a room search. Init fills both lists from current event data
 * and level master data and wires Search, Cancel and the back button. It also polls every frame so
 * Search is only enabled while at least one event row and one level row are ticked. Search refills
 * the refine lists on the passed SearchRoomFunction from the ticked rows and saves the unticked
 * IDs as comma-separated strings in PlayerPrefs under login-prefixed keys. It then asks the lobby
 * controller to reconnect. Selection lives only in the row components, which are found again
 * through GetComponentsInChildren each time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SearchRoomOptionControllerV2 : MonoBehaviourCustom
{

	public GameObject EventBase;//いべんと基礎部分

	public GameObject EventLevelBase;

	public GameObject EventBannerContent;//ないよう

	public GameObject EventLevelContent;

	public Button SearchBtn;

	public Button CancelBtn;

	public OnEventWaitAnimator CloseAnim;

	/// <summary>
	/// controller and function are captured by the Search delegate, so the rows are read when the
	/// button is pressed, not at Init time.
	/// </summary>
	public void Init(LobbySearchRoomController controller, SearchRoomFunction function)
	{
		//イベント部屋検索をセットする
		this.MakeEventQuestList();
		this.MakeEventLeveList();
		//検索ボタンをおしたとき
		Singleton<LobbyButtonManager>.Instance.SetButton(this, this.SearchBtn, delegate()
		{
			// Back handling stays off for the whole close animation and is turned back on only
			// after the popup object is destroyed.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// Search runs before the close animation starts, so the rows still exist when their
			// states are read and saved.
			this.Search(controller, function);
			this.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
			{
				MonoBehaviourCustom.Destroy(base.gameObject);
				// The Search and Cancel paths pop the back-button event registered in this Init
				// and reset LobbyButtonManager.isDown; the back-button path itself does not.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
		});
		Singleton<LobbyButtonManager>.Instance.SetButton(this, this.CancelBtn, delegate()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			this.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
			{
				MonoBehaviourCustom.Destroy(base.gameObject);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
		});
		//バックボタン反応
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			this.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
			{
				MonoBehaviourCustom.Destroy(base.gameObject);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		}, null);
		// Re-checks the selection once per frame; AddTo ties the subscription's lifetime to this
		// component.
		this.UpdateAsObservable().Subscribe(delegate(Unit _)
		{
			if (!this.CheckSearch())
			{
				this.SearchBtn.interactable = false;
			}
			else
			{
				this.SearchBtn.interactable = true;
			}
		}).AddTo(this);
	}
	//チェックしてるリストの中が0の確認
	private bool CheckSearch()
	{
		// Both flags must end true; an empty event list or an empty level list therefore keeps
		// Search disabled.
		bool anyEventTicked = false;
		bool anyLevelTicked = false;
		SearchRoomEventListObjectController[] eventRows = this.EventBannerContent.GetComponentsInChildren<SearchRoomEventListObjectController>();
		foreach (SearchRoomEventListObjectController searchRoomEventListObjectController in eventRows)
		{
			if (searchRoomEventListObjectController.MyAttribute)
			{
				anyEventTicked = true;
			}
		}
		SearchRoomEventLevelListObjectController[] levelRows = this.EventLevelContent.GetComponentsInChildren<SearchRoomEventLevelListObjectController>();
		foreach (SearchRoomEventLevelListObjectController searchRoomEventLevelListObjectController in levelRows)
		{
			if (searchRoomEventLevelListObjectController.MyAttribute)
			{
				anyLevelTicked = true;
			}
		}
		if (!anyEventTicked || !anyLevelTicked)
		{
			return false;
		}
		return true;
	}

	//おしたとき
	private void Search(LobbySearchRoomController controller, SearchRoomFunction function)
	{
		// The lists are cleared first so repeated searches do not add the same IDs again.
		function.EventIDRefineList.Clear();
		function.RaidIDRefineList.Clear();
		function.LevelIDRefineList.Clear();
		SearchRoomEventListObjectController[] eventRows = this.EventBannerContent.GetComponentsInChildren<SearchRoomEventListObjectController>();
		string uncheckedEventIds = string.Empty;
		string uncheckedRaidIds = string.Empty;
		foreach (SearchRoomEventListObjectController searchRoomEventListObjectController in eventRows)
		{
			if (searchRoomEventListObjectController.MyAttribute)
			{
				switch (searchRoomEventListObjectController.MyEventType)
				{
				// Only Raid rows go to RaidIDRefineList; every other type, SmallRaid included,
				// goes to EventIDRefineList.
				case GameDataManager.EventType.Raid:
					function.RaidIDRefineList.Add(searchRoomEventListObjectController.MyEventID);
					break;
				default:
					function.EventIDRefineList.Add(searchRoomEventListObjectController.MyEventID);
					break;
				}
			}
			else
			{
				switch (searchRoomEventListObjectController.MyEventType)
				{
				case GameDataManager.EventType.Raid:
					// Joins without a leading comma: unticked raid IDs 12 then 7 give "12", then
					// "12,7".
					if (uncheckedRaidIds.Length > 0)
					{
						uncheckedRaidIds = uncheckedRaidIds + "," + searchRoomEventListObjectController.MyEventID;
					}
					else
					{
						uncheckedRaidIds += searchRoomEventListObjectController.MyEventID;
					}
					break;
				default:
					if (uncheckedEventIds.Length > 0)
					{
						uncheckedEventIds = uncheckedEventIds + "," + searchRoomEventListObjectController.MyEventID;
					}
					else
					{
						uncheckedEventIds += searchRoomEventListObjectController.MyEventID;
					}
					break;
				}
			}
		}
		// Level rows follow the same pattern: ticked levels are refined on, unticked ones are
		// joined for saving.
		SearchRoomEventLevelListObjectController[] levelRows = this.EventLevelContent.GetComponentsInChildren<SearchRoomEventLevelListObjectController>();
		string uncheckedLevelIds = string.Empty;
		foreach (SearchRoomEventLevelListObjectController searchRoomEventLevelListObjectController in levelRows)
		{
			if (searchRoomEventLevelListObjectController.MyAttribute)
			{
				function.LevelIDRefineList.Add(searchRoomEventLevelListObjectController.MyLevel);
			}
			else if (uncheckedLevelIds.Length > 0)
			{
				uncheckedLevelIds = uncheckedLevelIds + "," + searchRoomEventLevelListObjectController.MyLevel;
			}
			else
			{
				uncheckedLevelIds += searchRoomEventLevelListObjectController.MyLevel;
			}
		}
		// What is saved is the set of unticked IDs. Make* reads the same keys and unticks the rows
		// whose IDs are found there.
		PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_raid_id", uncheckedRaidIds);
		PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_event_id", uncheckedEventIds);
		PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_level_id", uncheckedLevelIds);
		// Sets the controller flags and then reconnects; the refine lists it searches with are the
		// ones on the function object filled above.
		controller.IsUpdateList = true;
		controller.isPassward = false;
		controller.ConnectPhoton(string.Empty, null, string.Empty, true, true);
	}

	private void MakeEventQuestList()
	{
		// Rows are added in three groups: collect events sorted by priority, then SmallRaid events
		// in dictionary order, then raid events from raidEventData. SmallRaid entries are split
		// off here so they are placed after the other collect events.
		List<KeyValuePair<int, CollectEventData>> collectEvents = new List<KeyValuePair<int, CollectEventData>>();
		List<KeyValuePair<int, CollectEventData>> smallRaidEvents = new List<KeyValuePair<int, CollectEventData>>();
		foreach (KeyValuePair<int, CollectEventData> item in Singleton<GameDataManager>.Instance.eventData.collectEventData)
		{
			if (item.Value.event_type == (int)GameDataManager.EventType.SmallRaid)
			{
				smallRaidEvents.Add(item);
			}
			else
			{
				collectEvents.Add(item);
			}
		}
		// Sorts by descending priority, so higher priority events come first in the list.
		collectEvents.Sort(PrioritySort);
		for (int i = 0; i < collectEvents.Count; i++)
		{
			// A collect event gets a row only if its time check passes, its type is none of the
			// three excluded types, and multi_flag is not 1.
			if (EventTimeManager.CheckEventTime(collectEvents[i].Value.event_id, (GameDataManager.EventType)collectEvents[i].Value.event_type) && collectEvents[i].Value.event_type != (int)GameDataManager.EventType.GlobalCollectionAchievement && collectEvents[i].Value.event_type != (int)GameDataManager.EventType.GlobalCollectionChange && collectEvents[i].Value.event_type != (int)GameDataManager.EventType.TrialTower && collectEvents[i].Value.multi_flag != 1)
			{
				//イベント
				GameObject rowObj = UnityEngine.Object.Instantiate(this.EventBase);
				RectTransform rowRect = rowObj.GetComponent<RectTransform>();
				rowRect.SetParent(this.EventBannerContent.transform);
				rowRect.localPosition = Vector3.zero;
				rowRect.localScale = Vector3.one;
				SearchRoomEventListObjectController row = rowObj.GetComponent<SearchRoomEventListObjectController>();
				row.MyEventID = collectEvents[i].Value.event_id;
				row.MyEventType = (GameDataManager.EventType)collectEvents[i].Value.event_type;
				// A saved ID unticks the row. An unsaved or empty key splits into a single entry
				// that matches no ID, so the row starts ticked.
				string[] uncheckedIds = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_event_id").Split(',');
				// attribute is true when any saved entry equals the ID's string form; a duplicate
				// entry gives the same result.
				bool attribute = false;
				foreach (string text in uncheckedIds)
				{
					if (text == collectEvents[i].Value.event_id.ToString())
					{
						attribute = true;
					}
				}
				row.Init(attribute);
				UIAssetLoadController bannerLoader = row.BannerImage.GetComponent<UIAssetLoadController>();
				UIAssetLoadController logoLoader = row.LogoImage.GetComponent<UIAssetLoadController>();
				// Collect and SmallRaid banners use the "be" prefix and a _logo2_tex logo; raid
				// banners below use "br" and _logo_tex. Each path takes the ID as formatted by
				// Complete(4).
				bannerLoader.Load("/Image/Banner/be" + collectEvents[i].Value.event_id.Complete(4) + "_mini_tex", false, true);
				logoLoader.Load("/Image/Banner/be" + collectEvents[i].Value.event_id.Complete(4) + "_logo2_tex", false, true);
			}
		}
		for (int k = 0; k < smallRaidEvents.Count; k++)
		{
			if (EventTimeManager.CheckRaidEventTime(smallRaidEvents[k].Value.event_id, GameDataManager.EventType.SmallRaid))
			{
				if (EventTimeManager.CheckRaidEventTime(smallRaidEvents[k].Value.event_id, GameDataManager.EventType.SmallRaid))
				{
					if (EventTimeManager.CheckEventTime(smallRaidEvents[k].Value.event_id, GameDataManager.EventType.SmallRaid))
					{
						//イベント
						GameObject rowObj = UnityEngine.Object.Instantiate(this.EventBase);
						RectTransform rowRect = rowObj.GetComponent<RectTransform>();
						rowRect.SetParent(this.EventBannerContent.transform);
						rowRect.localPosition = Vector3.zero;
						rowRect.localScale = Vector3.one;
						SearchRoomEventListObjectController row = rowObj.GetComponent<SearchRoomEventListObjectController>();
						row.MyEventID = smallRaidEvents[k].Value.event_id;
						row.MyEventType = (GameDataManager.EventType)smallRaidEvents[k].Value.event_type;
						// SmallRaid rows read the event key, not the raid key. This matches
						// Search, which saves unticked SmallRaid IDs with the other events because
						// only Raid goes to the raid string.
						string[] uncheckedIds = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_event_id").Split(',');
						bool attribute = false;
						foreach (string text in uncheckedIds)
						{
							if (text == smallRaidEvents[k].Value.event_id.ToString())
							{
								attribute = true;
							}
						}
						row.Init(attribute);
						UIAssetLoadController bannerLoader = row.BannerImage.GetComponent<UIAssetLoadController>();
						UIAssetLoadController logoLoader = row.LogoImage.GetComponent<UIAssetLoadController>();
						bannerLoader.Load("/Image/Banner/be" + smallRaidEvents[k].Value.event_id.Complete(4) + "_mini_tex", false, true);
						logoLoader.Load("/Image/Banner/be" + smallRaidEvents[k].Value.event_id.Complete(4) + "_logo2_tex", false, true);
					}
				}
			}
		}
		// Raid events come from a separate dictionary and use RaidEventData.id as the row ID.
		foreach (KeyValuePair<int, RaidEventData> raidEvent in Singleton<GameDataManager>.Instance.eventData.raidEventData)
		{
			if (EventTimeManager.CheckRaidEventTime(raidEvent.Value.id, GameDataManager.EventType.Raid) && EventTimeManager.CheckRaidEventTime(raidEvent.Value.id, GameDataManager.EventType.Raid))
			{
				if (EventTimeManager.CheckEventTime(raidEvent.Value.id, GameDataManager.EventType.Raid))
				{
					//レイドイベント
					GameObject rowObj = UnityEngine.Object.Instantiate(this.EventBase);
					RectTransform rowRect = rowObj.GetComponent<RectTransform>();
					rowRect.SetParent(this.EventBannerContent.transform);
					rowRect.localPosition = Vector3.zero;
					rowRect.localScale = Vector3.one;
					SearchRoomEventListObjectController row = rowObj.GetComponent<SearchRoomEventListObjectController>();
					row.MyEventID = raidEvent.Value.id;
					// The type is set to Raid explicitly, so Search puts these IDs in
					// RaidIDRefineList and the raid save string.
					row.MyEventType = GameDataManager.EventType.Raid;
					// Raid rows read the raid key that Search writes for unticked Raid-type rows.
					string[] uncheckedIds = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_raid_id").Split(',');
					bool attribute = false;
					foreach (string text in uncheckedIds)
					{
						if (text == raidEvent.Value.id.ToString())
						{
							attribute = true;
						}
					}
					row.Init(attribute);
					UIAssetLoadController bannerLoader = row.BannerImage.GetComponent<UIAssetLoadController>();
					UIAssetLoadController logoLoader = row.LogoImage.GetComponent<UIAssetLoadController>();
					bannerLoader.Load("/Image/Banner/br" + raidEvent.Value.id.Complete(4) + "_mini_tex", false, true);
					logoLoader.Load("/Image/Banner/br" + raidEvent.Value.id.Complete(4) + "_logo_tex", false, true);
				}
			}
		}
	}

	/// <summary>
	/// Adds one level row for each entry in the level master data, in dictionary order. Each row
	/// starts unticked if its id was saved.
	/// </summary>
	private void MakeEventLeveList()
	{
		foreach (KeyValuePair<string, EventLevelDataModel> item in CacheManager.EventLevelMasterData)
		{
			GameObject rowObj = UnityEngine.Object.Instantiate(this.EventLevelBase);
			RectTransform rowRect = rowObj.GetComponent<RectTransform>();
			rowRect.SetParent(this.EventLevelContent.transform);
			rowRect.localPosition = Vector3.zero;
			rowRect.localScale = Vector3.one;
			SearchRoomEventLevelListObjectController row = rowObj.GetComponent<SearchRoomEventLevelListObjectController>();
			// The level id is both the value saved when the row is unticked and the value added to
			// LevelIDRefineList when it is ticked.
			row.MyLevel = item.Value.id;
			row.MyText.text = item.Value.name;
			string[] uncheckedIds = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_level_id").Split(',');
			bool attribute = false;
			foreach (string text in uncheckedIds)
			{
				if (text == item.Value.id.ToString())
				{
					attribute = true;
				}
			}
			row.Init(attribute);
		}
	}

	/// <summary>
	/// Comparison for List.Sort. Priorities 5 and 2 give 2 - 5 = -3, so the priority-5 event sorts
	/// first. Equal priorities return 0, which leaves no defined order between them.
	/// </summary>
	private int PrioritySort(KeyValuePair<int, CollectEventData> key1, KeyValuePair<int, CollectEventData> key2)
	{
		if (key1.Value.priority == key2.Value.priority)
		{
			return 0;
		}
		return key2.Value.priority - key1.Value.priority;
	}
}
