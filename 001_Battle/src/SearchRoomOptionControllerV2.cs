using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Popup that picks which running events and difficulty levels the room search filters on, and
/// saves those picks per login ID in PlayerPrefs.
/// </summary>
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
	/// Builds the rows before wiring the buttons, so the per-frame check below always finds the
	/// finished list. The search and cancel paths also remove the last back-button event and clear
	/// LobbyButtonManager.isDown; the back-button path does neither.
	/// </summary>
	public void Init(LobbySearchRoomController controller, SearchRoomFunction function)
	{
		//イベント部屋検索をセットする
		this.MakeEventQuestList();
		this.MakeEventLeveList();
		//検索ボタンをおしたとき
		Singleton<LobbyButtonManager>.Instance.SetButton(this, this.SearchBtn, delegate()
		{
			// The back button is turned off until the close animation ends, so a back press cannot
			// start a second close while one is running.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// Search runs before the close animation starts, so the filter lists and saved prefs
			// are already in place when the popup is destroyed.
			this.Search(controller, function);
			this.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
			{
				MonoBehaviourCustom.Destroy(base.gameObject);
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
		// Checked every frame, so Search is only enabled while at least one event row and at least
		// one level row are ticked.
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
		bool flag = false;
		bool flag2 = false;
		SearchRoomEventListObjectController[] array = this.EventBannerContent.GetComponentsInChildren<SearchRoomEventListObjectController>();
		foreach (SearchRoomEventListObjectController searchRoomEventListObjectController in array)
		{
			if (searchRoomEventListObjectController.MyAttribute)
			{
				flag = true;
			}
		}
		SearchRoomEventLevelListObjectController[] array2 = this.EventLevelContent.GetComponentsInChildren<SearchRoomEventLevelListObjectController>();
		foreach (SearchRoomEventLevelListObjectController searchRoomEventLevelListObjectController in array2)
		{
			if (searchRoomEventLevelListObjectController.MyAttribute)
			{
				flag2 = true;
			}
		}
		if (!flag || !flag2)
		{
			return false;
		}
		return true;
	}

	//おしたとき
	private void Search(LobbySearchRoomController controller, SearchRoomFunction function)
	{
		function.EventIDRefineList.Clear();
		function.RaidIDRefineList.Clear();
		function.LevelIDRefineList.Clear();
		SearchRoomEventListObjectController[] componentsInChildren = this.EventBannerContent.GetComponentsInChildren<SearchRoomEventListObjectController>();
		string text = string.Empty;
		string text2 = string.Empty;
		// Raid rows go to the raid list and the raid key. Every other event type shares the event
		// list and the event key.
		foreach (SearchRoomEventListObjectController searchRoomEventListObjectController in componentsInChildren)
		{
			if (searchRoomEventListObjectController.MyAttribute)
			{
				switch (searchRoomEventListObjectController.MyEventType)
				{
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
					// A comma goes before every ID but the first. For example, unticked IDs 12 and
					// 15 are saved as "12,15".
					if (text2.Length > 0)
					{
						text2 = text2 + "," + searchRoomEventListObjectController.MyEventID;
					}
					else
					{
						text2 += searchRoomEventListObjectController.MyEventID;
					}
					break;
				default:
					if (text.Length > 0)
					{
						text = text + "," + searchRoomEventListObjectController.MyEventID;
					}
					else
					{
						text += searchRoomEventListObjectController.MyEventID;
					}
					break;
				}
			}
		}
		SearchRoomEventLevelListObjectController[] componentsInChildren2 = this.EventLevelContent.GetComponentsInChildren<SearchRoomEventLevelListObjectController>();
		string text3 = string.Empty;
		foreach (SearchRoomEventLevelListObjectController searchRoomEventLevelListObjectController in componentsInChildren2)
		{
			if (searchRoomEventLevelListObjectController.MyAttribute)
			{
				function.LevelIDRefineList.Add(searchRoomEventLevelListObjectController.MyLevel);
			}
			else if (text3.Length > 0)
			{
				text3 = text3 + "," + searchRoomEventLevelListObjectController.MyLevel;
			}
			else
			{
				text3 += searchRoomEventLevelListObjectController.MyLevel;
			}
		}
		// What is saved is the set of unticked IDs. Make* reads the same keys and unticks the rows
		// whose IDs are found there.
		PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_raid_id", text2);
		PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_event_id", text);
		PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_level_id", text3);
		// The list is flagged for refresh before ConnectPhoton, so the new filters take effect.
		controller.IsUpdateList = true;
		controller.isPassward = false;
		controller.ConnectPhoton(string.Empty, null, string.Empty, true, true);
	}

	/// <summary>
	/// Adds one banner row for each running event. Non-raid collect events come first, sorted by
	/// priority, then event_type 4 entries, then raid events.
	/// </summary>
	private void MakeEventQuestList()
	{
		List<KeyValuePair<int, CollectEventData>> list = new List<KeyValuePair<int, CollectEventData>>();
		List<KeyValuePair<int, CollectEventData>> list2 = new List<KeyValuePair<int, CollectEventData>>();
		foreach (KeyValuePair<int, CollectEventData> item in Singleton<GameDataManager>.Instance.eventData.collectEventData)
		{
			// event_type 4 entries are kept apart so they are checked with the SmallRaid time
			// checks below.
			if (item.Value.event_type == 4)
			{
				list2.Add(item);
			}
			else
			{
				list.Add(item);
			}
		}
		list.Sort(PrioritySort);
		for (int i = 0; i < list.Count; i++)
		{
			// Only events inside their time window are shown. event types 7, 6 and 9 are left out,
			// and so is any event with multi_flag equal to 1.
			if (EventTimeManager.CheckEventTime(list[i].Value.event_id, (GameDataManager.EventType)list[i].Value.event_type) && list[i].Value.event_type != 7 && list[i].Value.event_type != 6 && list[i].Value.event_type != 9 && list[i].Value.multi_flag != 1)
			{
				//イベント
				GameObject gameObject = UnityEngine.Object.Instantiate(this.EventBase);
				RectTransform component = gameObject.GetComponent<RectTransform>();
				component.SetParent(this.EventBannerContent.transform);
				component.localPosition = Vector3.zero;
				component.localScale = Vector3.one;
				SearchRoomEventListObjectController component2 = gameObject.GetComponent<SearchRoomEventListObjectController>();
				component2.MyEventID = list[i].Value.event_id;
				component2.MyEventType = (GameDataManager.EventType)list[i].Value.event_type;
				// A saved ID unticks the row. An unsaved or empty key splits into a single entry
				// that matches no ID, so the row starts ticked.
				string[] array = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_event_id").Split(',');
				bool attribute = false;
				string[] array2 = array;
				foreach (string text in array2)
				{
					if (text == list[i].Value.event_id.ToString())
					{
						attribute = true;
					}
				}
				component2.Init(attribute);
				UIAssetLoadController component3 = component2.BannerImage.GetComponent<UIAssetLoadController>();
				UIAssetLoadController component4 = component2.LogoImage.GetComponent<UIAssetLoadController>();
				// Banner paths use the ID padded by Complete(4), with "be" for collect events and
				// "br" for raid events.
				component3.Load("/Image/Banner/be" + list[i].Value.event_id.Complete(4) + "_mini_tex", false, true);
				component4.Load("/Image/Banner/be" + list[i].Value.event_id.Complete(4) + "_logo2_tex", false, true);
			}
		}
		for (int k = 0; k < list2.Count; k++)
		{
			if (EventTimeManager.CheckRaidEventTime(list2[k].Value.event_id, GameDataManager.EventType.SmallRaid))
			{
				if (EventTimeManager.CheckRaidEventTime(list2[k].Value.event_id, GameDataManager.EventType.SmallRaid))
				{
					if (EventTimeManager.CheckEventTime(list2[k].Value.event_id, GameDataManager.EventType.SmallRaid))
					{
						//イベント
						GameObject gameObject2 = UnityEngine.Object.Instantiate(this.EventBase);
						RectTransform component5 = gameObject2.GetComponent<RectTransform>();
						component5.SetParent(this.EventBannerContent.transform);
						component5.localPosition = Vector3.zero;
						component5.localScale = Vector3.one;
						SearchRoomEventListObjectController component6 = gameObject2.GetComponent<SearchRoomEventListObjectController>();
						component6.MyEventID = list2[k].Value.event_id;
						component6.MyEventType = (GameDataManager.EventType)list2[k].Value.event_type;
						// These rows read the event key even though their type may be SmallRaid.
						// Search also saves them under the event key, so the two match.
						string[] array3 = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_event_id").Split(',');
						bool attribute2 = false;
						string[] array4 = array3;
						foreach (string text2 in array4)
						{
							if (text2 == list2[k].Value.event_id.ToString())
							{
								attribute2 = true;
							}
						}
						component6.Init(attribute2);
						UIAssetLoadController component7 = component6.BannerImage.GetComponent<UIAssetLoadController>();
						UIAssetLoadController component8 = component6.LogoImage.GetComponent<UIAssetLoadController>();
						component7.Load("/Image/Banner/be" + list2[k].Value.event_id.Complete(4) + "_mini_tex", false, true);
						component8.Load("/Image/Banner/be" + list2[k].Value.event_id.Complete(4) + "_logo2_tex", false, true);
					}
				}
			}
		}
		foreach (KeyValuePair<int, RaidEventData> item2 in Singleton<GameDataManager>.Instance.eventData.raidEventData)
		{
			if (EventTimeManager.CheckRaidEventTime(item2.Value.id, GameDataManager.EventType.Raid) && EventTimeManager.CheckRaidEventTime(item2.Value.id, GameDataManager.EventType.Raid))
			{
				if (EventTimeManager.CheckEventTime(item2.Value.id, GameDataManager.EventType.Raid))
				{
					//レイドイベント
					GameObject gameObject3 = UnityEngine.Object.Instantiate(this.EventBase);
					RectTransform component9 = gameObject3.GetComponent<RectTransform>();
					component9.SetParent(this.EventBannerContent.transform);
					component9.localPosition = Vector3.zero;
					component9.localScale = Vector3.one;
					SearchRoomEventListObjectController component10 = gameObject3.GetComponent<SearchRoomEventListObjectController>();
					component10.MyEventID = item2.Value.id;
					component10.MyEventType = GameDataManager.EventType.Raid;
					// Raid rows read the raid key, which matches where Search saves Raid-type
					// rows.
					string[] array5 = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_raid_id").Split(',');
					bool attribute3 = false;
					string[] array6 = array5;
					foreach (string text3 in array6)
					{
						if (text3 == item2.Value.id.ToString())
						{
							attribute3 = true;
						}
					}
					component10.Init(attribute3);
					UIAssetLoadController component11 = component10.BannerImage.GetComponent<UIAssetLoadController>();
					UIAssetLoadController component12 = component10.LogoImage.GetComponent<UIAssetLoadController>();
					component11.Load("/Image/Banner/br" + item2.Value.id.Complete(4) + "_mini_tex", false, true);
					component12.Load("/Image/Banner/br" + item2.Value.id.Complete(4) + "_logo_tex", false, true);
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
			GameObject gameObject = UnityEngine.Object.Instantiate(this.EventLevelBase);
			RectTransform component = gameObject.GetComponent<RectTransform>();
			component.SetParent(this.EventLevelContent.transform);
			component.localPosition = Vector3.zero;
			component.localScale = Vector3.one;
			SearchRoomEventLevelListObjectController component2 = gameObject.GetComponent<SearchRoomEventLevelListObjectController>();
			component2.MyLevel = item.Value.id;
			component2.MyText.text = item.Value.name;
			string[] array = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId() + "serchroom_option_level_id").Split(',');
			bool attribute = false;
			string[] array2 = array;
			foreach (string text in array2)
			{
				if (text == item.Value.id.ToString())
				{
					attribute = true;
				}
			}
			component2.Init(attribute);
		}
	}

	/// <summary>
	/// Sorts by higher priority first. For example, priorities 5 and 2 give 2 - 5 = -3, so the
	/// priority-5 entry comes before the other.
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
