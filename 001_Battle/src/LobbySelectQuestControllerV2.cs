/*
 * Builds the multiplayer event quest list for one event. Init switches the scroll areas, loads the
 * banner and logo, and registers a back action. It then calls MakeEventMultiQuestList, which
 * clears Content and fills it with quest rows and scenario entries. Raid events list open quests
 * before rank-locked ones. Challenge events group rows under one header per level. Other events
 * put rows straight into Content. The helper methods below read the master data in CacheManager
 * and the player's quest records and rank to decide visibility, lock covers, status badges and
 * scenario entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbySelectQuestControllerV2 : MonoBehaviourCustom
{
	/// <summary>
	/// Prefab cloned once per listed quest; each clone needs a
	/// LobbyEventMultiQuestListObjectController component.
	/// </summary>
	public GameObject EventMultiQuestListObject;

	/// <summary>
	/// Prefab for a Challenge level header. Its EventQuestDifficultyObject supplies the label and
	/// the QuestArea that holds that level's rows.
	/// </summary>
	public GameObject EventQuestDifficulty;

	/// <summary>
	/// Container that receives every generated row, header and scenario entry. It is cleared at the
	/// start of each rebuild.
	/// </summary>
	public GameObject Content;

	public Scrollbar scrollBar;

	public GameObject ScrollArea;

	public GameObject ScrollArea02;

	public Animator ScroolArea02Animator;

	public Image EventBannerImage;

	public Image EventLogoImage;

	/// <summary>
	/// Filled by EventTimeManager.SetTimeEventList together with DateText when the list is built.
	/// </summary>
	public Text RemainTimeText;

	public Text DateText;

	/// <summary>
	/// Entry point for the screen. isFitPos restores the saved scroll position one frame after the
	/// list is built.
	/// </summary>
	public void Init(int eventID, GameDataManager.EventType eventType, bool isFitPos)
	{
		// Only ScrollArea02 is shown while this list is up; ScrollArea is hidden.
		ScroolArea02Animator.SetBool("EventListFlag", true);
		ScrollArea.SetActive(false);
		ScrollArea02.SetActive(true);
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_SelectQuest);
		switch (eventType)
		{
		case GameDataManager.EventType.Raid:
			// Raid events load assets with a "br" prefix; every other type uses "be" and a
			// "_logo2" logo suffix. The event id is passed through Complete(4) before it is joined
			// into the path.
			SetEventBanner("/Image/Banner/br" + eventID.Complete(4) + "_mini_tex");
			SetEventLogo("/Image/Banner/br" + eventID.Complete(4) + "_logo_tex");
			MakeEventMultiQuestList(eventID, GameDataManager.EventType.Raid, isFitPos);
			break;
		default:
			SetEventBanner("/Image/Banner/be" + eventID.Complete(4) + "_mini_tex");
			SetEventLogo("/Image/Banner/be" + eventID.Complete(4) + "_logo2_tex");
			// For non-Raid events the list branch comes from event_type in the event master data,
			// not from eventType. An Init call that isn't Raid can therefore still build the
			// Challenge layout. The master data must contain eventID or the lookup throws.
			MakeEventMultiQuestList(eventID, (GameDataManager.EventType)CacheManager.EventMasterData[eventID.ToString()].event_type, isFitPos);
			break;
		}
		// Back leaves this screen by building a new LobbyTopV2 scene object and clearing
		// LobbyButtonManager.isDown.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			GameObject gameObject = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			LobbyTopControllerV2 component = gameObject.GetComponent<LobbyTopControllerV2>();
			component.Init(false, false, false);
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		});
	}

	/// <summary>
	/// Rebuilds Content from scratch and branches on eventType to pick one of three layouts.
	/// LobbyButtonManager.isDown is held true during the build and reset to false at the end.
	/// </summary>
	private void MakeEventMultiQuestList(int eventID, GameDataManager.EventType eventType, bool isFitPos = false)
	{
		scrollBar.value = 1f;
		// GetComponentsInChildren also returns Content's own transform. The name check keeps the
		// container itself and destroys everything below it. Destroy is deferred to the end of the
		// frame, so the array stays usable while the loop runs.
		Transform[] componentsInChildren = Content.transform.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			if (!(transform.name == "Content"))
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
		Singleton<LobbyButtonManager>.Instance.isDown = true;
		switch (eventType)
		{
		case GameDataManager.EventType.Raid:
		{
			EventTimeManager.SetTimeEventList(eventID, eventType, EventBannerImage.gameObject, RemainTimeText, DateText);
			List<KeyValuePair<string, RaidQuestDataModel>> openQuests = new List<KeyValuePair<string, RaidQuestDataModel>>();
			List<KeyValuePair<string, RaidQuestDataModel>> lockedQuests = new List<KeyValuePair<string, RaidQuestDataModel>>();
			// Splits raid quests by the player's multi rank. Both halves are then sorted by
			// ascending priority, and open quests are listed before locked ones.
			foreach (KeyValuePair<string, RaidQuestDataModel> quest in CacheManager.RaidQuestMasterData[eventID.ToString()])
			{
				if (!CheckRaidRequiredLevel(quest.Value.required_minrank, quest.Value.required_maxrank))
				{
					lockedQuests.Add(quest);
				}
				else
				{
					openQuests.Add(quest);
				}
			}
			lockedQuests.Sort(priorityRaidSort);
			openQuests.Sort(priorityRaidSort);
			List<KeyValuePair<string, RaidQuestDataModel>> sortedQuests = new List<KeyValuePair<string, RaidQuestDataModel>>();
			foreach (KeyValuePair<string, RaidQuestDataModel> quest in openQuests)
			{
				sortedQuests.Add(quest);
			}
			foreach (KeyValuePair<string, RaidQuestDataModel> quest in lockedQuests)
			{
				sortedQuests.Add(quest);
			}
			{
				// Raid rows are appended in list order with no sibling reordering, so the sorted
				// order is the display order.
				foreach (KeyValuePair<string, RaidQuestDataModel> quest in sortedQuests)
				{
					GameObject rowObj = UnityEngine.Object.Instantiate(EventMultiQuestListObject);
					RectTransform rowRect = rowObj.GetComponent<RectTransform>();
					rowRect.SetParent(Content.transform);
					rowRect.localPosition = Vector3.zero;
					rowRect.localScale = Vector3.one;
					LobbyEventMultiQuestListObjectController row = rowObj.GetComponent<LobbyEventMultiQuestListObjectController>();
					row.Init(quest.Value.id, eventID, this, eventType);
					// A locked raid row is disabled and covered with a label. The label gives a
					// lower bound, an upper bound or both, depending on which of required_minrank
					// and required_maxrank are nonzero. Example: min 10 and max 20 give the
					// "10～20" form; min 10 and max 0 give only the 10.
					if (!CheckRaidRequiredLevel(quest.Value.required_minrank, quest.Value.required_maxrank))
					{
						row.thisBtn.interactable = false;
						string text = string.Empty;
						text = ((quest.Value.required_minrank != 0 || quest.Value.required_maxrank != 0) ? ((quest.Value.required_minrank != 0) ? ((quest.Value.required_maxrank == 0) ? ("必要MR" + quest.Value.required_minrank) : ("必要MR" + quest.Value.required_minrank + "～" + quest.Value.required_maxrank)) : ("必要MR" + quest.Value.required_maxrank)) : "必要MR0");
						row.CoverText.text = text;
						row.Cover.SetActive(value: true);
					}
					else if (CheckEvenBeforeScenario(quest.Value.id, eventType))
					{
						GameObject advObj = UnityEngine.Object.Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
						RectTransform advRect = advObj.GetComponent<RectTransform>();
						advRect.SetParent(Content.transform);
						advRect.localPosition = Vector3.zero;
						advRect.localScale = Vector3.one;
						advRect.sizeDelta = Vector3.zero;
						LobbyEventAdvController adv = advObj.GetComponent<LobbyEventAdvController>();
						adv.Init(GetEventBeforeScenarioID(quest.Value.id, eventType), GetEventBeforeScenarioName(quest.Value.id, eventType), quest.Value.event_id, eventType, this);
					}
				}
				break;
			}
		}
		case GameDataManager.EventType.Challenge:
		{
			List<KeyValuePair<string, EventMultiQuestDataModel>> quests = new List<KeyValuePair<string, EventMultiQuestDataModel>>();
			foreach (KeyValuePair<string, EventMultiQuestDataModel> quest in CacheManager.EventMultiQuestMasterData[eventID.ToString()])
			{
				quests.Add(quest);
			}
			// PrioritySort orders quests from high to low priority. Each row is then moved to
			// sibling index 0, so the final display runs from low to high. Example: sorted 3,2,1
			// are inserted as [3], then [2,3], then [1,2,3].
			quests.Sort(PrioritySort);
			EventTimeManager.SetTimeEventList(eventID, eventType, EventBannerImage.gameObject, RemainTimeText, DateText);
			Dictionary<int, GameObject> levelHeaders = new Dictionary<int, GameObject>();
			foreach (KeyValuePair<string, EventMultiQuestDataModel> quest in quests)
			{
				// Quests whose unlock prerequisite isn't met are skipped entirely, with no row and
				// no scenario entry.
				if (!CheckQuestActive(quest.Value))
				{
					continue;
				}
				// One header per level, created the first time that level appears. It is moved to
				// index 0 of Content, so levels met later show higher up. The header starts
				// inactive and is switched on as soon as a row is placed in it.
				if (!levelHeaders.ContainsKey(quest.Value.level))
				{
					GameObject headerObj = UnityEngine.Object.Instantiate(EventQuestDifficulty);
					RectTransform headerRect = headerObj.GetComponent<RectTransform>();
					headerRect.SetParent(Content.transform);
					headerRect.localScale = Vector3.one;
					headerRect.localPosition = Vector3.zero;
					headerRect.sizeDelta = Vector3.zero;
					headerRect.SetSiblingIndex(0);
					EventQuestDifficultyObject header = headerObj.GetComponent<EventQuestDifficultyObject>();
					// Needs the level's name in EventLevelMasterData; a level missing from that
					// table throws here.
					header.DifficultyText.text = CacheManager.EventLevelMasterData[quest.Value.level.ToString()].name;
					headerObj.SetActive(value: false);
					levelHeaders.Add(quest.Value.level, headerObj);
				}
				// Before-scenario, row and after-scenario are each moved to index 0 of the level's
				// QuestArea in that order. Per quest they display as after-scenario, row,
				// before-scenario.
				if (CheckEvenBeforeScenario(quest.Value.id, eventType))
				{
					GameObject beforeAdvObj = UnityEngine.Object.Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
					RectTransform beforeAdvRect = beforeAdvObj.GetComponent<RectTransform>();
					beforeAdvRect.SetParent(levelHeaders[quest.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
					beforeAdvRect.localPosition = Vector3.zero;
					beforeAdvRect.localScale = Vector3.one;
					beforeAdvRect.sizeDelta = Vector3.zero;
					beforeAdvRect.SetSiblingIndex(0);
					LobbyEventAdvController beforeAdv = beforeAdvObj.GetComponent<LobbyEventAdvController>();
					beforeAdv.Init(GetEventBeforeScenarioID(quest.Value.id, eventType), GetEventBeforeScenarioName(quest.Value.id, eventType), quest.Value.event_id, eventType, this);
				}
				GameObject rowObj = UnityEngine.Object.Instantiate(EventMultiQuestListObject);
				RectTransform rowRect = rowObj.GetComponent<RectTransform>();
				levelHeaders[quest.Value.level].SetActive(value: true);
				rowRect.SetParent(levelHeaders[quest.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
				rowRect.localPosition = Vector3.zero;
				rowRect.localScale = Vector3.one;
				LobbyEventMultiQuestListObjectController row = rowObj.GetComponent<LobbyEventMultiQuestListObjectController>();
				// Priority is stored zero-based on the row.
				row.Priority = quest.Value.priority - 1;
				row.Init(quest.Value.id, eventID, this, GameDataManager.EventType.Challenge);
				rowRect.SetSiblingIndex(0);
				GameObject statusObj = CheckQuestStatus(row, quest);
				// In this branch a rank-locked row still goes on to show its status badge and any
				// after-scenario entry. The default branch skips both through continue.
				if (!CheckRequiredLevel(quest.Value.required_lv))
				{
					row.thisBtn.interactable = false;
					if (quest.Value.unlock_quest_id != 0)
					{
						// When an unlock quest is set, the cover also names that prerequisite
						// quest. The name is looked up in this event's quest master data, so the
						// prerequisite must belong to the same event.
						row.CoverText.text = "必要MR:" + quest.Value.required_lv + "\n" + CacheManager.EventMultiQuestMasterData[eventID.ToString()][quest.Value.unlock_quest_id.ToString()].name + "をクリア";
					}
					else
					{
						row.CoverText.text = "必要MR:" + quest.Value.required_lv;
					}
					row.Cover.SetActive(value: true);
				}
				if (statusObj != null)
				{
					statusObj.SetActive(value: true);
				}
				if (CheckEvenAfterScenario(quest.Value.id, eventType))
				{
					GameObject afterAdvObj = UnityEngine.Object.Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
					RectTransform afterAdvRect = afterAdvObj.GetComponent<RectTransform>();
					afterAdvRect.SetParent(levelHeaders[quest.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
					afterAdvRect.localPosition = Vector3.zero;
					afterAdvRect.localScale = Vector3.one;
					afterAdvRect.sizeDelta = Vector3.zero;
					afterAdvRect.SetSiblingIndex(0);
					LobbyEventAdvController afterAdv = afterAdvObj.GetComponent<LobbyEventAdvController>();
					afterAdv.Init(GetEventAfterScenarioID(quest.Value.id, eventType), GetEventAfterScenarioName(quest.Value.id, eventType), quest.Value.event_id, eventType, this);
				}
			}
			break;
		}
		default:
		{
			// Same steps as the Challenge branch but without level headers. Entries go straight
			// into Content with the same index-0 insertion, so display order is again low priority
			// first.
			List<KeyValuePair<string, EventMultiQuestDataModel>> quests = new List<KeyValuePair<string, EventMultiQuestDataModel>>();
			foreach (KeyValuePair<string, EventMultiQuestDataModel> quest in CacheManager.EventMultiQuestMasterData[eventID.ToString()])
			{
				quests.Add(quest);
			}
			quests.Sort(PrioritySort);
			EventTimeManager.SetTimeEventList(eventID, eventType, EventBannerImage.gameObject, RemainTimeText, DateText);
			{
				foreach (KeyValuePair<string, EventMultiQuestDataModel> quest in quests)
				{
					if (!CheckQuestActive(quest.Value))
					{
						continue;
					}
					if (CheckEvenBeforeScenario(quest.Value.id, eventType))
					{
						GameObject beforeAdvObj = UnityEngine.Object.Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
						RectTransform beforeAdvRect = beforeAdvObj.GetComponent<RectTransform>();
						beforeAdvRect.SetParent(Content.transform);
						beforeAdvRect.localPosition = Vector3.zero;
						beforeAdvRect.localScale = Vector3.one;
						beforeAdvRect.sizeDelta = Vector3.zero;
						beforeAdvRect.SetSiblingIndex(0);
						LobbyEventAdvController beforeAdv = beforeAdvObj.GetComponent<LobbyEventAdvController>();
						beforeAdv.Init(GetEventBeforeScenarioID(quest.Value.id, eventType), GetEventBeforeScenarioName(quest.Value.id, eventType), quest.Value.event_id, eventType, this);
					}
					GameObject rowObj = UnityEngine.Object.Instantiate(EventMultiQuestListObject);
					RectTransform rowRect = rowObj.GetComponent<RectTransform>();
					rowRect.SetParent(Content.transform);
					rowRect.localPosition = Vector3.zero;
					rowRect.localScale = Vector3.one;
					LobbyEventMultiQuestListObjectController row = rowObj.GetComponent<LobbyEventMultiQuestListObjectController>();
					row.Priority = quest.Value.priority - 1;
					row.Init(quest.Value.id, eventID, this, eventType);
					rowRect.SetSiblingIndex(0);
					GameObject statusObj = CheckQuestStatus(row, quest);
					if (!CheckRequiredLevel(quest.Value.required_lv))
					{
						row.thisBtn.interactable = false;
						if (quest.Value.unlock_quest_id != 0)
						{
							row.CoverText.text = "必要MR:" + quest.Value.required_lv + "\n" + CacheManager.EventMultiQuestMasterData[eventID.ToString()][quest.Value.unlock_quest_id.ToString()].name + "をクリア";
						}
						else
						{
							row.CoverText.text = "必要MR:" + quest.Value.required_lv;
						}
						row.Cover.SetActive(value: true);
						// Locked rows stop here. They get no status badge and no after-scenario
						// entry.
						continue;
					}
					if (statusObj != null)
					{
						statusObj.SetActive(value: true);
					}
					if (CheckEvenAfterScenario(quest.Value.id, eventType))
					{
						GameObject afterAdvObj = UnityEngine.Object.Instantiate(Singleton<LobbyObject>.Instance.AdvListObj);
						RectTransform afterAdvRect = afterAdvObj.GetComponent<RectTransform>();
						afterAdvRect.SetParent(Content.transform);
						afterAdvRect.localPosition = Vector3.zero;
						afterAdvRect.localScale = Vector3.one;
						afterAdvRect.sizeDelta = Vector3.zero;
						afterAdvRect.SetSiblingIndex(0);
						LobbyEventAdvController afterAdv = afterAdvObj.GetComponent<LobbyEventAdvController>();
						afterAdv.Init(GetEventAfterScenarioID(quest.Value.id, eventType), GetEventAfterScenarioName(quest.Value.id, eventType), quest.Value.event_id, eventType, this);
					}
				}
				break;
			}
		}
		}
		// The scroll position is restored only after the list exists. FitContentPos waits a frame
		// before writing it.
		if (isFitPos)
		{
			StartCoroutine(FitContentPos());
		}
		Singleton<LobbyButtonManager>.Instance.isDown = false;
	}

	/// <summary>
	/// Comparison for List.Sort. Higher priority sorts first; equal priorities fall back to
	/// ascending event_id. Example: priorities 5 and 2 return 2-5=-3, so the 5 comes first.
	/// </summary>
	private int PrioritySort(KeyValuePair<string, EventMultiQuestDataModel> key1, KeyValuePair<string, EventMultiQuestDataModel> key2)
	{
		return (key1.Value.priority != key2.Value.priority) ? (key2.Value.priority - key1.Value.priority) : ((key1.Value.event_id != key2.Value.event_id) ? (key1.Value.event_id - key2.Value.event_id) : 0);
	}

	/// <summary>
	/// A bound of 0 means that side is unbounded; the check is inclusive against
	/// UserDataController.MultiRankId. Example at rank 8: (0,5) fails because 5&lt;8, (10,0) fails
	/// because 10&gt;8, (3,8) passes, and (0,0) always passes.
	/// </summary>
	private bool CheckRaidRequiredLevel(int minLv, int maxLv)
	{
		if (minLv == 0 && maxLv == 0)
		{
			return true;
		}
		if (minLv == 0)
		{
			if (maxLv < Singleton<UserDataController>.Instance.MultiRankId)
			{
				return false;
			}
		}
		else if (maxLv == 0)
		{
			if (minLv > Singleton<UserDataController>.Instance.MultiRankId)
			{
				return false;
			}
		}
		else if (minLv > Singleton<UserDataController>.Instance.MultiRankId || maxLv < Singleton<UserDataController>.Instance.MultiRankId)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Ascending priority for raid quests; ties compare equal, and List.Sort is not stable.
	/// </summary>
	private int priorityRaidSort(KeyValuePair<string, RaidQuestDataModel> key1, KeyValuePair<string, RaidQuestDataModel> key2)
	{
		return (key1.Value.priority != key2.Value.priority) ? (key1.Value.priority - key2.Value.priority) : 0;
	}

	/// <summary>
	/// The Image gets its own Material copy, so changes made through it don't reach other images
	/// sharing the original. The asset is then loaded by the UIAssetLoadController on the same
	/// object.
	/// </summary>
	public void SetEventBanner(string path)
	{
		UIAssetLoadController component = EventBannerImage.GetComponent<UIAssetLoadController>();
		EventBannerImage.material = new Material(EventBannerImage.material);
		component.Load(path, false, true);
	}

	public void SetEventLogo(string path)
	{
		UIAssetLoadController component = EventLogoImage.GetComponent<UIAssetLoadController>();
		EventLogoImage.material = new Material(EventLogoImage.material);
		component.Load(path, false, true);
	}

	private IEnumerator FitContentPos()
	{
		yield return 0;
		// The offset is read from PlayerPrefs under the user id followed by "EventPosY". A missing
		// key yields 0. Only the y of anchoredPosition changes; x is kept.
		Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(Content.GetComponent<RectTransform>().anchoredPosition.x, PlayerPrefs.GetFloat(Singleton<UserDataController>.Instance.Id.ToString() + "EventPosY"));
	}

	/// <summary>
	/// True when any adventure entry for this quest has bef_aft 0. Raid events match only entries
	/// with raid_flag 1; other types match only raid_flag 0.
	/// </summary>
	public bool CheckEvenBeforeScenario(int event_quest_id, GameDataManager.EventType eventType)
	{
		if (CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
		{
			foreach (KeyValuePair<string, EventAdventureDataModel> item in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
			{
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (item.Value.raid_flag == 1 && item.Value.bef_aft == 0)
					{
						return true;
					}
					// continue moves on to the next adventure entry, so a Raid lookup never
					// reaches the non-raid test below.
					continue;
				}
				if (item.Value.raid_flag == 0 && item.Value.bef_aft == 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same matching as the before check, but with bef_aft 1. It also requires the player's record
	/// for this quest to have status 1 or more; a quest with no record never shows an
	/// after-scenario.
	/// </summary>
	public bool CheckEvenAfterScenario(int event_quest_id, GameDataManager.EventType eventType)
	{
		if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(event_quest_id.ToString()) && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[event_quest_id.ToString()].status >= 1 && CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
		{
			foreach (KeyValuePair<string, EventAdventureDataModel> item in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
			{
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (item.Value.raid_flag == 1 && item.Value.bef_aft == 1)
					{
						return true;
					}
					continue;
				}
				if (item.Value.raid_flag == 0 && item.Value.bef_aft == 1)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the id of the first matching before-scenario in dictionary enumeration order, or 0
	/// if none matches. It indexes EventAdventureMasterData directly, so callers check
	/// CheckEvenBeforeScenario first to avoid a missing-key exception.
	/// </summary>
	public int GetEventBeforeScenarioID(int event_quest_id, GameDataManager.EventType eventType)
	{
		foreach (KeyValuePair<string, EventAdventureDataModel> item in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
		{
			switch (eventType)
			{
			case GameDataManager.EventType.Raid:
				if (item.Value.raid_flag == 1 && item.Value.bef_aft == 0)
				{
					return item.Value.id;
				}
				continue;
			}
			if (item.Value.raid_flag == 0 && item.Value.bef_aft == 0)
			{
				return item.Value.id;
			}
		}
		return 0;
	}

	/// <summary>
	/// After-scenario counterpart of GetEventBeforeScenarioID: it matches bef_aft 1 and returns 0
	/// if nothing matches. The same key-existence precondition applies.
	/// </summary>
	public int GetEventAfterScenarioID(int event_quest_id, GameDataManager.EventType eventType)
	{
		foreach (KeyValuePair<string, EventAdventureDataModel> item in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
		{
			switch (eventType)
			{
			case GameDataManager.EventType.Raid:
				if (item.Value.raid_flag == 1 && item.Value.bef_aft == 1)
				{
					return item.Value.id;
				}
				continue;
			}
			if (item.Value.raid_flag == 0 && item.Value.bef_aft == 1)
			{
				return item.Value.id;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the name of the same entry GetEventBeforeScenarioID would pick, since both use the
	/// same matching and enumeration order. Returns an empty string if nothing matches.
	/// </summary>
	public string GetEventBeforeScenarioName(int event_quest_id, GameDataManager.EventType eventType)
	{
		foreach (KeyValuePair<string, EventAdventureDataModel> item in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
		{
			switch (eventType)
			{
			case GameDataManager.EventType.Raid:
				if (item.Value.raid_flag == 1 && item.Value.bef_aft == 0)
				{
					return item.Value.name;
				}
				continue;
			}
			if (item.Value.raid_flag == 0 && item.Value.bef_aft == 0)
			{
				return item.Value.name;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns the name paired with GetEventAfterScenarioID's choice, or an empty string if nothing
	/// matches.
	/// </summary>
	public string GetEventAfterScenarioName(int event_quest_id, GameDataManager.EventType eventType)
	{
		foreach (KeyValuePair<string, EventAdventureDataModel> item in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
		{
			switch (eventType)
			{
			case GameDataManager.EventType.Raid:
				if (item.Value.raid_flag == 1 && item.Value.bef_aft == 1)
				{
					return item.Value.name;
				}
				continue;
			}
			if (item.Value.raid_flag == 0 && item.Value.bef_aft == 1)
			{
				return item.Value.name;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// A quest is listed if it has no prerequisite (unlock_quest_id 0) or the player already has a
	/// record for it. Otherwise its prerequisite must have a record with status 1 or more.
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
		if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.unlock_quest_id.ToString()) && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[data.unlock_quest_id.ToString()].status >= 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Chooses the badge object for a row from the player's record: status 1 gives ClearQuestObj, 2
	/// gives CompleteMissionObj, and 0 or any other value gives null. No record at all gives
	/// NewQuestObj. The caller activates whatever non-null object comes back.
	/// </summary>
	private GameObject CheckQuestStatus(LobbyEventMultiQuestListObjectController com, KeyValuePair<string, EventMultiQuestDataModel> i)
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
	/// Inclusive comparison: a required level equal to the player's multi rank passes.
	/// </summary>
	private bool CheckRequiredLevel(int lv)
	{
		if (lv > Singleton<UserDataController>.Instance.MultiRankId)
		{
			return false;
		}
		return true;
	}
}
