/*
 * Drives one event banner in the battle lobby's quest select screen. Init loads the banner art and
 * decides which side buttons the event type shows. It then recomputes the reward, exchange,
 * mission and treasure-battle balloons every frame from CacheManager master data and
 * GameDataManager user data, and wires each button through LobbyButtonManager. Tapping the banner
 * checks the event time and then either fills the child scroll area of the given
 * BattleLobbySelectQuestController with difficulty headers, quest rows and story rows, or opens
 * the event-end popup. The how-to-play button opens a web view popup whose objects stay in private
 * fields from CreateWebViewCoroutine until ClosePopup destroys them and clears them together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Events;
using BattleLobby;

namespace BattleLobby
{
	public class BattleLobbyEventBaseController : MonoBehaviour
	{
		/// <summary>
		/// Init passes RemainTimeText, DateText, LimitCover, thisBtn and EndExChangeCover to
		/// EventTimeManager together with this banner's GameObject.
		/// </summary>
		public Text RemainTimeText;
		public Button thisBtn;
		public LimitingDistanceClick thisClick;
		public Button HowToPlayBtn;
		public LimitingDistanceClick HowToPlayClick;
		public GameObject OccurrenceObj;
		public GameObject LimitCover;
		public Text DateText;
		/// <summary>
		/// Prefab copied for each how-to-play view; the WebViewManager on the copy loads the page
		/// in GetInfoHTML and is refreshed in ClosePopup.
		/// </summary>
		public GameObject WebObject;
		/// <summary>
		/// Popup frame prefab; InitPopup finds its children named "CloseBtn" and "WebViewArea" by
		/// name, so those names must stay in the prefab.
		/// </summary>
		public GameObject InfoPopup;
		public Text RemainExChangeTimeText;
		public Text ExChangeDateText;
		public GameObject EndExChangeCover;
		public BaseMeshEffect GradientColor;
		/// <summary>
		/// Set by InitPopup from the "WebViewArea" child; CreateWebViewCoroutine reads its size and
		/// position to work out the page margins, so it must be assigned before that.
		/// </summary>
		private RectTransform WebViewAreaRect;
		/// <summary>
		/// The copied web object, the popup copy and its WebViewManager form one open view: a
		/// non-null InfoPopupObj blocks a second view, and ClosePopup only acts when all three are
		/// set.
		/// </summary>
		private GameObject webObj;
		private GameObject InfoPopupObj;
		private WebViewManager com;
		/// <summary>
		/// Close button of the open popup, found by InitPopup; its first click closes the view.
		/// </summary>
		private Button okButton;
		public Image BannerImage;
		/// <summary>
		/// The reward and clearing-house buttons share one click handler; Init shows the
		/// clearing-house pair only for CollectionChange events and the reward pair for every other
		/// type except Normal.
		/// </summary>
		public GameObject RewardReceiveBtn;
		public GameObject RewardReceiveBalloon;
		public LimitingDistanceClick RewardReceiveClick;
		public GameObject ClearringHouseBtn;
		public GameObject ClearringHouseBalloon;
		public LimitingDistanceClick ClearringHouseClick;
		public Image LogoImage;
		public GameObject RemainTimeObj;
		public Image LimitCoverLogoImage;
		/// <summary>
		/// Shown when the event's master data has a nonzero event_mission_flag; the balloon text
		/// holds the count from the mission data.
		/// </summary>
		public LimitingDistanceClick MissionReceiveClick;
		public GameObject MissionReceiveBalloon;
		public Text MissionReceiveBalloonNumText;
		/// <summary>
		/// Shown only for non-raid events in the collect event data whose treasurebattle_flag is
		/// nonzero.
		/// </summary>
		public Button TreasureBattleBtn;
		public GameObject TreasureBattleBalloon;
		public Text TreasureBattleBalloonText;
		public GameObject TimeBaseObj;
		public GameObject EndEventLabelObj;
		public LimitingDistanceClick RankingClick;
		/// <summary>
		/// True when the user holds enough of the treasure-battle item for at least one battle. The
		/// event must be in the collect event data with a nonzero treasurebattle_flag, and its type
		/// must not be Normal, MultiQuest or Raid.
		/// </summary>
		private bool CheckTreasureBattleBalloon(int eventID, GameDataManager.EventType eventType)
		{
			if (!Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(eventID))
			{
				return false;
			}
			if (Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasurebattle_flag == 0)
			{
				return false;
			}
			// The listed collection, challenge and small-raid types, and any other type except
			// Raid, fall through to the item check below.
			switch (eventType)
			{
			default:
				if (eventType == GameDataManager.EventType.Raid)
				{
					return false;
				}
				break;
			case GameDataManager.EventType.Normal:
			case GameDataManager.EventType.MultiQuest:
				return false;
			case GameDataManager.EventType.CollectionChange:
			case GameDataManager.EventType.CollectionAchievement:
			case GameDataManager.EventType.Challenge:
			case GameDataManager.EventType.SmallRaid:
			case GameDataManager.EventType.GlobalCollectionChange:
			case GameDataManager.EventType.GlobalCollectionAchievement:
				break;
			}
			// Compares the held count of use_event_item_id with treasure_battle_item_once. For
			// example, holding 10 with a cost of 10 per battle gives true, and holding 9 gives
			// false. A missing event or item record also gives false.
			if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey((long)eventID) && Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)eventID].ContainsKey((long)Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id) && Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)eventID][(long)Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id].num >= Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.treasure_battle_item_once)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Decides whether the reward or exchange balloon shows, scanning the event's point master
		/// rows in table order. Most branches stop on the first row that decides the answer. Normal
		/// and MultiQuest never show it. Init passes the raid id here for SmallRaid events.
		/// </summary>
		private bool CheckRewardBalloon(int eventID, GameDataManager.EventType eventType)
		{
			switch (eventType)
			{
			default:
				// Raid and SmallRaid reach this branch through default; every other unlisted type
				// falls out with false.
				if (eventType == GameDataManager.EventType.Raid || eventType == GameDataManager.EventType.SmallRaid)
				{
					KeyValuePair<string, RaidEventPointDataModel>[] raidPoints = Enumerable.ToArray(CacheManager.RaidEventPointMasterData[eventID.ToString()]);
					for (int k = 0; k < raidPoints.Length; k++)
					{
						KeyValuePair<string, RaidEventPointDataModel> raidPoint = raidPoints[k];
						if (Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data.ContainsKey(raidPoint.Value.id))
						{
							// A reward record whose status is below 1 counts as claimable.
							if (Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data[raidPoint.Value.id].status < 1)
							{
								return true;
							}
						}
						else if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(eventID.ToString()) && Singleton<GameDataManager>.Instance.userRaidEventData.Data[eventID.ToString()].point >= raidPoint.Value.points)
						{
							// With no reward record yet, a point becomes claimable once the user's
							// total raid point reaches its points threshold.
							return true;
						}
					}
				}
				break;
			case GameDataManager.EventType.Normal:
			case GameDataManager.EventType.MultiQuest:
				return false;
			// Exchange scan: a point with a reward record is open while its count is under
			// exchange_limit, and a limit of 0 means always open. An open point, or one with no
			// record, is claimable when the held request_item_id count reaches its points value.
			case GameDataManager.EventType.CollectionChange:
			case GameDataManager.EventType.GlobalCollectionChange:
			{
				KeyValuePair<string, EventPointDataModel>[] eventPoints = Enumerable.ToArray(CacheManager.EventPointMasterData[eventID.ToString()]);
				for (int l = 0; l < eventPoints.Length; l++)
				{
					KeyValuePair<string, EventPointDataModel> eventPoint = eventPoints[l];
					if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(eventPoint.Value.id))
					{
						// When a record exists and exchange_limit is 0, the point returns true at
						// once without looking at items.
						if (eventPoint.Value.exchange_limit != 0)
						{
							if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[eventPoint.Value.id].count < eventPoint.Value.exchange_limit && Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(eventPoint.Value.event_id))
							{
								if (Singleton<GameDataManager>.Instance.userEventItemData.Data[eventPoint.Value.event_id].ContainsKey(eventPoint.Value.request_item_id))
								{
									if (Singleton<GameDataManager>.Instance.userEventItemData.Data[eventPoint.Value.event_id][eventPoint.Value.request_item_id].num >= eventPoint.Value.points)
									{
										return true;
									}
								}
								else
								{
									// A missing request item ends the whole scan with false, so
									// later points are not looked at.
									return false;
								}
							}
						}
						else
						{
							return true;
						}
					}
					else if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(eventPoint.Value.event_id))
					{
						// Same item test as above for a point never exchanged; a missing request
						// item again ends the scan with false.
						if (Singleton<GameDataManager>.Instance.userEventItemData.Data[eventPoint.Value.event_id].ContainsKey(eventPoint.Value.request_item_id))
						{
							if (Singleton<GameDataManager>.Instance.userEventItemData.Data[eventPoint.Value.event_id][eventPoint.Value.request_item_id].num >= eventPoint.Value.points)
							{
								return true;
							}
						}
						else
						{
							return false;
						}
					}
				}
				break;
			}
			// Achievement scan: a recorded point with count below 1 is claimable. The first point
			// without a record settles the result on its own item count, true when held items
			// reach its points and false otherwise.
			case GameDataManager.EventType.CollectionAchievement:
			case GameDataManager.EventType.GlobalCollectionAchievement:
			{
				KeyValuePair<string, EventPointDataModel>[] eventPoints = Enumerable.ToArray(CacheManager.EventPointMasterData[eventID.ToString()]);
				for (int j = 0; j < eventPoints.Length; j++)
				{
					KeyValuePair<string, EventPointDataModel> eventPoint =  eventPoints[j];
					if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(eventPoint.Value.id))
					{
						if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[eventPoint.Value.id].count < 1)
						{
							return true;
						}
					}
					else
					{
						if (!Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(eventPoint.Value.event_id))
						{
							return false;
						}
						if (!Singleton<GameDataManager>.Instance.userEventItemData.Data[eventPoint.Value.event_id].ContainsKey(eventPoint.Value.request_item_id))
						{
							return false;
						}
						if (Singleton<GameDataManager>.Instance.userEventItemData.Data[eventPoint.Value.event_id][eventPoint.Value.request_item_id].num >= eventPoint.Value.points)
						{
							return true;
						}
						return false;
					}
				}
				break;
			}
			// Challenge points use a clear percentage: each quest whose user status is 1 or more
			// counts as cleared.
			case GameDataManager.EventType.Challenge:
			{
				int clearedCount = 0;
				KeyValuePair<string, EventMultiQuestDataModel>[] quests = Enumerable.ToArray(CacheManager.EventMultiQuestMasterData[eventID.ToString()]);
				for (int i = 0; i < quests.Length; i++)
				{
					KeyValuePair<string, EventMultiQuestDataModel> quest = quests[i];
					if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(quest.Value.id.ToString()) && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[quest.Value.id.ToString()].status >= 1)
					{
						clearedCount++;
					}
				}
				KeyValuePair<string, EventPointDataModel>[] eventPoints = Enumerable.ToArray(CacheManager.EventPointMasterData[eventID.ToString()]);
				for (int m = 0; m < eventPoints.Length; m++)
				{
					KeyValuePair<string, EventPointDataModel> eventPoint = eventPoints[m];
					if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(eventPoint.Value.id))
					{
						if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[eventPoint.Value.id].count < 1)
						{
							return true;
						}
					}
					else
					{
						// For example, 3 of 4 quests cleared gives 75, which passes a point of 50
						// but not one of 80. With no quests in the table the float division gives
						// NaN, and no comparison with it is true.
						float clearPercent = (float)clearedCount / (float)CacheManager.EventMultiQuestMasterData[eventID.ToString()].Count * 100f;
						if (clearPercent >= eventPoint.Value.points)
						{
							return true;
						}
					}
				}
				break;
			}
			}
			return false;
		}

		/// <summary>
		/// Number of treasure battles the held items pay for, using integer division: 25 items at
		/// 10 per battle gives 2. Init calls it only after CheckTreasureBattleBalloon passes, which
		/// also ensures the event is in collectEventData for the direct lookups here.
		/// </summary>
		private long GetRewardBalloonNum(int eventID)
		{
			if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey((long)eventID))
			{
				if (Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)eventID].ContainsKey((long)Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id))
				{
					return Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)eventID][(long)Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id].num / Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.treasure_battle_item_once;
				}
				return 0L;
			}
			return 0L;
		}

		/// <summary>
		/// Replaces the controller's event list with the rows of one event and switches the view
		/// from the parent scroll areas to the child one. Raid events list raids by rank
		/// eligibility. Challenge events group quests under one header per difficulty level. All
		/// other types build a flat list. LobbyButtonManager.isDown is set for the length of the
		/// build.
		/// </summary>
		private void MakeEventMultiQuestList(BattleLobbySelectQuestController controller, int eventID, GameDataManager.EventType eventType)
		{
			// Scroll position is reset to 1 before the content is rebuilt.
			controller.scrollBar.value = 1f;
			// GetComponentsInChildren also returns the container's own Transform and only active
			// descendants. Every object named "Content" is kept. Destroy is deferred to the end of
			// the frame, so old rows still exist while new ones are added.
			foreach (Transform child in controller.Content_v2.transform.GetComponentsInChildren<Transform>())
			{
				if (child.name != "Content")
				{
					UnityEngine.Object.Destroy(child.gameObject);
				}
			}
			foreach (Transform child in controller.EventChildScrollContent.transform.GetComponentsInChildren<Transform>())
			{
				if (child.name != "Content")
				{
					UnityEngine.Object.Destroy(child.gameObject);
				}
			}
			controller.EventParentScrollArea_v2.SetActive(false);
			controller.EventParentScrollArea.SetActive(false);
			controller.EventChildScrollArea.SetActive(true);
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			switch (eventType)
			{
			// Raid banner and logo use the "br" path, matching Init.
			case GameDataManager.EventType.Raid:
				controller.SetEventChildBanner("/Image/Banner/br" + eventID.Complete(4) + "_mini_tex");
				controller.SetEventChildLogo("/Image/Banner/br" + eventID.Complete(4) + "_logo_tex");
				EventTimeManager.SetTimeEventList(eventID, eventType, controller.EventChildBannerImage.gameObject, controller.RemainTimeText, controller.DateText);
				{
					// Raids within the user's rank range go in openRaids, the rest in lockedRaids;
					// each list is sorted by ascending priority and the open list comes first.
					List<KeyValuePair<string, RaidQuestDataModel>> openRaids = new List<KeyValuePair<string, RaidQuestDataModel>>();
					List<KeyValuePair<string, RaidQuestDataModel>> lockedRaids = new List<KeyValuePair<string, RaidQuestDataModel>>();
					KeyValuePair<string, RaidQuestDataModel>[] raids = Enumerable.ToArray(CacheManager.RaidQuestMasterData[eventID.ToString()]);
					for (int k = 0; k < raids.Length; k++)
					{
						KeyValuePair<string, RaidQuestDataModel> raid = raids[k];
						if (!CheckRaidRequiredLevel(raid.Value.required_minrank, raid.Value.required_maxrank))
						{
							lockedRaids.Add(raid);
							continue;
						}
						openRaids.Add(raid);
					}
					lockedRaids.Sort(priorityRaidSort);
					openRaids.Sort(priorityRaidSort);
					List<KeyValuePair<string, RaidQuestDataModel>> sortedRaids = new List<KeyValuePair<string, RaidQuestDataModel>>();
					foreach (KeyValuePair<string, RaidQuestDataModel> raid in openRaids)
					{
						sortedRaids.Add(raid);
					}
					foreach (KeyValuePair<string, RaidQuestDataModel> raid in lockedRaids)
					{
						sortedRaids.Add(raid);
					}
					// Raid rows are appended in order without sibling changes, so a quest row's
					// before-story row follows directly below it.
					foreach (KeyValuePair<string, RaidQuestDataModel> raid in sortedRaids)
					{
						GameObject row = UnityEngine.Object.Instantiate(controller.EventMultiQuestListObject);
						RectTransform rowRect = row.GetComponent<RectTransform>();
						rowRect.SetParent(controller.EventChildScrollContent.transform);
						rowRect.localPosition = Vector3.zero;
						rowRect.localScale = Vector3.one;
						BattleLobbyEventMultiQuestListObjectController rowController = row.GetComponent<BattleLobbyEventMultiQuestListObjectController>();
						rowController.Init(raid.Value.id, eventID, controller, eventType);
						// Locked raids get a disabled button and a cover showing the required rank
						// bounds, and no story row.
						if (!CheckRaidRequiredLevel(raid.Value.required_minrank, raid.Value.required_maxrank))
						{
							rowController.thisBtn.interactable = false;
							string coverText = string.Empty;
							// With min 0 and max 30 the cover shows the prefix and 30. With min 10
							// and max 20 it shows the prefix and 10～20.
							if (raid.Value.required_minrank == 0 && raid.Value.required_maxrank == 0)
							{
								coverText = "必要MR0";
							}
							else if (raid.Value.required_minrank == 0)
							{
								coverText = "必要MR" + raid.Value.required_maxrank;
							}
							else if (raid.Value.required_maxrank == 0)
							{
								coverText = "必要MR" + raid.Value.required_minrank;
							}
							else
							{
								coverText = "必要MR" + raid.Value.required_minrank + "～" + raid.Value.required_maxrank;
							}
							rowController.CoverText.text = coverText;
							rowController.Cover.SetActive(true);
							continue;
						}
						// An open raid gets a story row only when the adventure master has a
						// raid-flagged before entry for it.
						if (!CheckEvenBeforeScenario(raid.Value.id, eventType))
						{
							continue;
						}
						GameObject advRow = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
						RectTransform advRect = advRow.GetComponent<RectTransform>();
						advRect.SetParent(controller.EventChildScrollContent.transform);
						advRect.localPosition = Vector3.zero;
						advRect.localScale = Vector3.one;
						advRect.sizeDelta = Vector3.zero;
						BattleLobbyEventAdvController advController = advRow.GetComponent<BattleLobbyEventAdvController>();
						advController.Init(GetEventBeforeScenarioID(raid.Value.id, eventType), GetEventBeforeScenarioName(raid.Value.id, eventType), raid.Value.event_id, eventType, controller);
					}
					break;
				}
			// Challenge events group quests under one header per difficulty level, with the header
			// named from EventLevelMasterData.
			case GameDataManager.EventType.Challenge:
			{
				List<KeyValuePair<string, EventMultiQuestDataModel>> sortedQuests = new List<KeyValuePair<string, EventMultiQuestDataModel>>();
				KeyValuePair<string, EventMultiQuestDataModel>[] quests = Enumerable.ToArray(CacheManager.EventMultiQuestMasterData[eventID.ToString()]);
				for (int k = 0; k < quests.Length; k++)
				{
					KeyValuePair<string, EventMultiQuestDataModel> quest = quests[k];
					sortedQuests.Add(quest);
				}
				// PrioritySort puts higher priority first, and each row below is then inserted at
				// sibling index 0, which reverses that order on screen.
				sortedQuests.Sort(PrioritySort);
				controller.SetEventChildBanner("/Image/Banner/be" + eventID.Complete(4) + "_mini_tex");
				controller.SetEventChildLogo("/Image/Banner/be" + eventID.Complete(4) + "_logo2_tex");
				EventTimeManager.SetTimeEventList(eventID, eventType, controller.EventChildBannerImage.gameObject, controller.RemainTimeText, controller.DateText);
				// Maps a quest level to its header so every quest of that level lands in the same
				// QuestArea.
				Dictionary<int, GameObject> difficultyHeaders = new Dictionary<int, GameObject>();
				foreach (KeyValuePair<string, EventMultiQuestDataModel> quest in sortedQuests)
				{
					// Quests still locked behind an uncleared unlock quest are skipped and get no
					// header or row.
					if (!CheckQuestActive(quest.Value))
					{
						continue;
					}
					if (!difficultyHeaders.ContainsKey(quest.Value.level))
					{
						GameObject header = UnityEngine.Object.Instantiate(controller.EventQuestDifficulty);
						RectTransform headerRect = header.GetComponent<RectTransform>();
						headerRect.SetParent(controller.EventChildScrollContent.transform);
						headerRect.localScale = Vector3.one;
						headerRect.localPosition = Vector3.zero;
						headerRect.sizeDelta = Vector3.zero;
						// Each new header goes to the top, so the level first met ends lowest; for
						// example, levels met in order 1 then 2 show 2 above 1.
						headerRect.SetSiblingIndex(0);
						EventQuestDifficultyObject headerObject = header.GetComponent<EventQuestDifficultyObject>();
						headerObject.DifficultyText.text = CacheManager.EventLevelMasterData[quest.Value.level.ToString()].name;
						header.SetActive(false);
						difficultyHeaders.Add(quest.Value.level, header);
					}
					// The before-story row is inserted first and then pushed down by the quest
					// row, so it ends just below that row.
					if (CheckEvenBeforeScenario(quest.Value.id, eventType))
					{
						GameObject beforeAdvRow = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
						RectTransform beforeAdvRect = beforeAdvRow.GetComponent<RectTransform>();
						beforeAdvRect.SetParent(difficultyHeaders[quest.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
						beforeAdvRect.localPosition = Vector3.zero;
						beforeAdvRect.localScale = Vector3.one;
						beforeAdvRect.sizeDelta = Vector3.zero;
						beforeAdvRect.SetSiblingIndex(0);
						BattleLobbyEventAdvController beforeAdvController = beforeAdvRow.GetComponent<BattleLobbyEventAdvController>();
						beforeAdvController.Init(GetEventBeforeScenarioID(quest.Value.id, eventType), GetEventBeforeScenarioName(quest.Value.id, eventType), quest.Value.event_id, eventType, controller);
					}
					GameObject row = UnityEngine.Object.Instantiate(controller.EventMultiQuestListObject);
					RectTransform rowRect = row.GetComponent<RectTransform>();
					difficultyHeaders[quest.Value.level].SetActive(true);
					rowRect.SetParent(difficultyHeaders[quest.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
					rowRect.localPosition = Vector3.zero;
					rowRect.localScale = Vector3.one;
					BattleLobbyEventMultiQuestListObjectController rowController = row.GetComponent<BattleLobbyEventMultiQuestListObjectController>();
					rowController.Priority = quest.Value.priority - 1;
					rowController.Init(quest.Value.id, eventID, controller, GameDataManager.EventType.Challenge);
					// Inserting at index 0 reverses the sorted order: priorities sorted 3, 2, 1
					// display as 1, 2, 3 from the top.
					rowRect.SetSiblingIndex(0);
					// Returns the New, Clear or CompleteMission mark to show, or null; it is only
					// switched on below.
					GameObject statusMark = CheckQuestStatus(rowController, quest);
					// Under the required rank the row is disabled and covered. If the quest has an
					// unlock quest, that quest's name is looked up in the same event's quest table
					// and added to the cover.
					if (!CheckRequiredLevel(quest.Value.required_lv))
					{
						rowController.thisBtn.interactable = false;
						if (quest.Value.unlock_quest_id != 0)
						{
							rowController.CoverText.text = "必要MR:" + quest.Value.required_lv + "\n" + CacheManager.EventMultiQuestMasterData[eventID.ToString()][quest.Value.unlock_quest_id.ToString()].name + "をクリア";
						}
						else
						{
							rowController.CoverText.text = "必要MR:" + quest.Value.required_lv;
						}
						rowController.Cover.SetActive(true);
					}
					// In Challenge events the status mark and after-story row are added even for
					// rows covered by the rank check.
					if (statusMark != null)
					{
						statusMark.SetActive(true);
					}
					if (CheckEvenAfterScenario(quest.Value.id, eventType))
					{
						GameObject afterAdvRow = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
						RectTransform afterAdvRect = afterAdvRow.GetComponent<RectTransform>();
						afterAdvRect.SetParent(difficultyHeaders[quest.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
						afterAdvRect.localPosition = Vector3.zero;
						afterAdvRect.localScale = Vector3.one;
						afterAdvRect.sizeDelta = Vector3.zero;
						// After-story row goes above the quest row, so each quest reads
						// after-story, quest, before-story from top to bottom.
						afterAdvRect.SetSiblingIndex(0);
						BattleLobbyEventAdvController afterAdvController = afterAdvRow.GetComponent<BattleLobbyEventAdvController>();
						afterAdvController.Init(GetEventAfterScenarioID(quest.Value.id, eventType), GetEventAfterScenarioName(quest.Value.id, eventType), quest.Value.event_id, eventType, controller);
					}
				}
				break;
			}
			// Every other type, including unknown ones, builds a flat list in the child scroll
			// content with the "be" art.
			case GameDataManager.EventType.Normal:
			case GameDataManager.EventType.CollectionChange:
			case GameDataManager.EventType.CollectionAchievement:
			case GameDataManager.EventType.SmallRaid:
			case GameDataManager.EventType.GlobalCollectionChange:
			case GameDataManager.EventType.GlobalCollectionAchievement:
			case GameDataManager.EventType.MultiQuest:
			default:
			{
				List<KeyValuePair<string, EventMultiQuestDataModel>> sortedQuests = new List<KeyValuePair<string, EventMultiQuestDataModel>>();
				KeyValuePair<string, EventMultiQuestDataModel>[] quests = Enumerable.ToArray(CacheManager.EventMultiQuestMasterData[eventID.ToString()]);
				for (int k = 0; k < quests.Length; k++)
				{
					KeyValuePair<string, EventMultiQuestDataModel> quest = quests[k];
					sortedQuests.Add(quest);
				}
				sortedQuests.Sort(PrioritySort);
				controller.SetEventChildBanner("/Image/Banner/be" + eventID.Complete(4) + "_mini_tex");
				controller.SetEventChildLogo("/Image/Banner/be" + eventID.Complete(4) + "_logo2_tex");
				EventTimeManager.SetTimeEventList(eventID, eventType, controller.EventChildBannerImage.gameObject, controller.RemainTimeText, controller.DateText);
				foreach (KeyValuePair<string, EventMultiQuestDataModel> quest in sortedQuests)
				{
					if (!CheckQuestActive(quest.Value))
					{
						continue;
					}
					if (CheckEvenBeforeScenario(quest.Value.id, eventType))
					{
						GameObject beforeAdvRow = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
						RectTransform beforeAdvRect = beforeAdvRow.GetComponent<RectTransform>();
						beforeAdvRect.SetParent(controller.EventChildScrollContent.transform);
						beforeAdvRect.localPosition = Vector3.zero;
						beforeAdvRect.localScale = Vector3.one;
						beforeAdvRect.sizeDelta = Vector3.zero;
						beforeAdvRect.SetSiblingIndex(0);
						BattleLobbyEventAdvController beforeAdvController = beforeAdvRow.GetComponent<BattleLobbyEventAdvController>();
						beforeAdvController.Init(GetEventBeforeScenarioID(quest.Value.id, eventType), GetEventBeforeScenarioName(quest.Value.id, eventType), quest.Value.event_id, eventType, controller);
					}
					GameObject row = UnityEngine.Object.Instantiate(controller.EventMultiQuestListObject);
					RectTransform rowRect = row.GetComponent<RectTransform>();
					rowRect.SetParent(controller.EventChildScrollContent.transform);
					rowRect.localPosition = Vector3.zero;
					rowRect.localScale = Vector3.one;
					BattleLobbyEventMultiQuestListObjectController rowController = row.GetComponent<BattleLobbyEventMultiQuestListObjectController>();
					rowController.Priority = quest.Value.priority - 1;
					rowController.Init(quest.Value.id, eventID, controller, eventType);
					rowRect.SetSiblingIndex(0);
					// Unlike the Challenge case, the status mark and after-story row here appear
					// only when the user's rank meets required_lv.
					GameObject statusMark = CheckQuestStatus(rowController, quest);
					if (!CheckRequiredLevel(quest.Value.required_lv))
					{
						rowController.thisBtn.interactable = false;
						if (quest.Value.unlock_quest_id != 0)
						{
							rowController.CoverText.text = "必要MR:" + quest.Value.required_lv + "\n" + CacheManager.EventMultiQuestMasterData[eventID.ToString()][quest.Value.unlock_quest_id.ToString()].name + "をクリア";
						}
						else
						{
							rowController.CoverText.text = "必要MR:" + quest.Value.required_lv;
						}
						rowController.Cover.SetActive(true);
					}
					else
					{
						if (statusMark != null)
						{
							statusMark.SetActive(true);
						}
						if (CheckEvenAfterScenario(quest.Value.id, eventType))
						{
							GameObject afterAdvRow = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
							RectTransform afterAdvRect = afterAdvRow.GetComponent<RectTransform>();
							afterAdvRect.SetParent(controller.EventChildScrollContent.transform);
							afterAdvRect.localPosition = Vector3.zero;
							afterAdvRect.localScale = Vector3.one;
							afterAdvRect.sizeDelta = Vector3.zero;
							afterAdvRect.SetSiblingIndex(0);
							BattleLobbyEventAdvController afterAdvController = afterAdvRow.GetComponent<BattleLobbyEventAdvController>();
							afterAdvController.Init(GetEventAfterScenarioID(quest.Value.id, eventType), GetEventAfterScenarioName(quest.Value.id, eventType), quest.Value.event_id, eventType, controller);
						}
					}
				}
				break;
			}
			}
			// Released only after the whole list is built; the banner's tap handler also clears it
			// afterwards.
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		}

		/// <summary>
		/// Orders by numeric key, descending: keys "5" and "12" give 12 - 5 = 7, so "12" comes
		/// first.
		/// </summary>
		private int sort(KeyValuePair<string, RaidQuestDataModel> key1, KeyValuePair<string, RaidQuestDataModel> key2)
		{
			if (key1.Key.ToInt32() == key2.Key.ToInt32())
			{
				return 0;
			}
			return key2.Key.ToInt32() - key1.Key.ToInt32();
		}

		/// <summary>
		/// Orders raids by ascending priority; equal priorities compare as 0.
		/// </summary>
		private int priorityRaidSort(KeyValuePair<string, RaidQuestDataModel> key1, KeyValuePair<string, RaidQuestDataModel> key2)
		{
			if (key1.Value.priority == key2.Value.priority)
			{
				return 0;
			}
			return key1.Value.priority - key2.Value.priority;
		}

		/// <summary>
		/// True when the quest has an adventure entry with bef_aft 0 whose raid_flag is 1 for Raid
		/// events and 0 for every other type, SmallRaid included. A quest with no adventure entries
		/// gives false.
		/// </summary>
		public bool CheckEvenBeforeScenario(int event_quest_id, GameDataManager.EventType eventType)
		{
			if (CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
			{
				KeyValuePair<string, EventAdventureDataModel>[] adventures = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
				for (int i = 0; i < adventures.Length; i++)
				{
					KeyValuePair<string, EventAdventureDataModel> adventure =  adventures[i];
					switch (eventType)
					{
					case GameDataManager.EventType.Raid:
						if (adventure.Value.raid_flag == 1 && adventure.Value.bef_aft == 0)
						{
							return true;
						}
						break;
					default:
						if (adventure.Value.raid_flag == 0 && adventure.Value.bef_aft == 0)
						{
							return true;
						}
						break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Higher priority sorts first. Ties go to the lower event_id: priorities 5 and 3 give 3 -
		/// 5 = -2, so key1 with 5 comes first.
		/// </summary>
		private int PrioritySort(KeyValuePair<string, EventMultiQuestDataModel> key1, KeyValuePair<string, EventMultiQuestDataModel> key2)
		{
			if (key1.Value.priority == key2.Value.priority)
			{
				if (key1.Value.event_id == key2.Value.event_id)
				{
					return 0;
				}
				return key1.Value.event_id - key2.Value.event_id;
			}
			return key2.Value.priority - key1.Value.priority;
		}

		/// <summary>
		/// Same match with bef_aft 1, and only once the user record for this id has status 1 or
		/// more, so after-stories appear only for cleared quests.
		/// </summary>
		public bool CheckEvenAfterScenario(int event_quest_id, GameDataManager.EventType eventType)
		{
			if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(event_quest_id.ToString()) && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[event_quest_id.ToString()].status >= 1 && CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
			{
				KeyValuePair<string, EventAdventureDataModel>[] adventures = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
				for (int i = 0; i < adventures.Length; i++)
				{
					KeyValuePair<string, EventAdventureDataModel> adventure =  adventures[i];
					switch (eventType)
					{
					case GameDataManager.EventType.Raid:
						if (adventure.Value.raid_flag == 1 && adventure.Value.bef_aft == 1)
						{
							return true;
						}
						break;
					default:
						if (adventure.Value.raid_flag == 0 && adventure.Value.bef_aft == 1)
						{
							return true;
						}
						break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the id of the first matching before entry, or 0. It indexes the adventure table
		/// without checking the key, so callers first confirm the entry with
		/// CheckEvenBeforeScenario; the three methods below follow the same pattern.
		/// </summary>
		public int GetEventBeforeScenarioID(int event_quest_id, GameDataManager.EventType eventType)
		{
			KeyValuePair<string, EventAdventureDataModel>[] adventures = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
			for (int i = 0; i < adventures.Length; i++)
			{
				KeyValuePair<string, EventAdventureDataModel> adventure =  adventures[i];
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (adventure.Value.raid_flag == 1 && adventure.Value.bef_aft == 0)
					{
						return adventure.Value.id;
					}
					break;
				default:
					if (adventure.Value.raid_flag == 0 && adventure.Value.bef_aft == 0)
					{
						return adventure.Value.id;
					}
					break;
				}
			}
			return 0;
		}

		public int GetEventAfterScenarioID(int event_quest_id, GameDataManager.EventType eventType)
		{
			KeyValuePair<string, EventAdventureDataModel>[] adventures = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
			for (int i = 0; i < adventures.Length; i++)
			{
				KeyValuePair<string, EventAdventureDataModel> adventure =  adventures[i];
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (adventure.Value.raid_flag == 1 && adventure.Value.bef_aft == 1)
					{
						return adventure.Value.id;
					}
					break;
				default:
					if (adventure.Value.raid_flag == 0 && adventure.Value.bef_aft == 1)
					{
						return adventure.Value.id;
					}
					break;
				}
			}
			return 0;
		}

		public string GetEventBeforeScenarioName(int event_quest_id, GameDataManager.EventType eventType)
		{
			KeyValuePair<string, EventAdventureDataModel>[] adventures = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
			for (int i = 0; i < adventures.Length; i++)
			{
				KeyValuePair<string, EventAdventureDataModel> adventure =  adventures[i];
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (adventure.Value.raid_flag == 1 && adventure.Value.bef_aft == 0)
					{
						return adventure.Value.name;
					}
					break;
				default:
					if (adventure.Value.raid_flag == 0 && adventure.Value.bef_aft == 0)
					{
						return adventure.Value.name;
					}
					break;
				}
			}
			return string.Empty;
		}

		public string GetEventAfterScenarioName(int event_quest_id, GameDataManager.EventType eventType)
		{
			KeyValuePair<string, EventAdventureDataModel>[] adventures = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
			for (int i = 0; i < adventures.Length; i++)
			{
				KeyValuePair<string, EventAdventureDataModel> adventure =  adventures[i];
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (adventure.Value.raid_flag == 1 && adventure.Value.bef_aft == 1)
					{
						return adventure.Value.name;
					}
					break;
				default:
					if (adventure.Value.raid_flag == 0 && adventure.Value.bef_aft == 1)
					{
						return adventure.Value.name;
					}
					break;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Passes when lv is at most the user's MultiRankId: lv 10 at rank 10 passes, and lv 11
		/// fails.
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
		/// A bound of 0 means no limit on that side, and both bounds are inclusive. (0, 20) fails
		/// at rank 21, (15, 0) fails at rank 14, (10, 20) passes from 10 to 20, and (0, 0) always
		/// passes.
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
				return true;
			}
			if (maxLv == 0)
			{
				if (minLv > Singleton<UserDataController>.Instance.MultiRankId)
				{
					return false;
				}
				return true;
			}
			if (minLv > Singleton<UserDataController>.Instance.MultiRankId || maxLv < Singleton<UserDataController>.Instance.MultiRankId)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A quest is listed when it has no unlock quest, when the user already has a record for
		/// it, or when its unlock quest's record has status 1 or more.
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
		/// No user record marks the quest as new. Status 1 maps to ClearQuestObj and 2 to
		/// CompleteMissionObj. Status 0 and any other value give null, so no mark is shown.
		/// </summary>
		private GameObject CheckQuestStatus(BattleLobbyEventMultiQuestListObjectController com, KeyValuePair<string, EventMultiQuestDataModel> quest)
		{
			if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(quest.Value.id.ToString()))
			{
				switch (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[quest.Value.id.ToString()].status)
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
		/// Banner in the quest select screen: a tap lists the quests of the event there.
		/// </summary>
		public void Init(int eventID, GameDataManager.EventType eventType, BattleLobbySelectQuestController controller)
		{
			// Raid events use the "br" art and "_logo_tex"; every other type uses "be" and
			// "_logo2_tex".
			bool isRaid = eventType == GameDataManager.EventType.Raid;
			string path = (isRaid ? "/Image/Banner/br" : "/Image/Banner/be") + eventID.Complete(4);
			// new Material copies the shared material, so this banner's images get their own
			// instances.
			BannerImage.material = new Material(BannerImage.material);
			LogoImage.material = new Material(LogoImage.material);
			BannerImage.GetComponent<UIAssetLoadController>().Load(path + "_mini_tex", false, true);
			LogoImage.GetComponent<UIAssetLoadController>().Load(path + (isRaid ? "_logo_tex" : "_logo2_tex"), false, true);
			EventTimeManager.SetTimeEventList(eventID, eventType, gameObject, RemainTimeText, DateText, LimitCover, thisBtn, EndExChangeCover);

			// The reward points of a small raid are kept under its raid id
			int pointID = eventType == GameDataManager.EventType.SmallRaid ? CacheManager.EventMasterData[eventID.ToString()].raid_id : eventID;
			// Ranking and treasure-battle buttons need the event in collectEventData, which is
			// checked before its flags are read.
			bool isCollect = Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(eventID);
			bool isExchange = eventType == GameDataManager.EventType.CollectionChange;
			MissionReceiveClick.gameObject.SetActive((isRaid ? CacheManager.RaidEventMasterData[eventID.ToString()].event_mission_flag : CacheManager.EventMasterData[eventID.ToString()].event_mission_flag) != 0);
			RankingClick.gameObject.SetActive(!isRaid && isCollect && Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].ranking_flag >= 1);
			TreasureBattleBtn.gameObject.SetActive(!isRaid && isCollect && Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasurebattle_flag != 0);
			ClearringHouseBtn.SetActive(isExchange);
			// GlobalCollectionChange counts as a reward event here, so its exchange result shows
			// on the reward balloon.
			RewardReceiveBtn.SetActive(!isExchange && eventType != GameDataManager.EventType.Normal);

			// Recomputed every frame while the component runs; AddTo(this) ends the subscription
			// when this object is destroyed. The reward check uses pointID and the treasure check
			// uses eventID.
			this.UpdateAsObservable().Subscribe(_ =>
			{
				bool reward = CheckRewardBalloon(pointID, eventType);
				RewardReceiveBalloon.SetActive(reward && !isExchange);
				ClearringHouseBalloon.SetActive(reward && isExchange);
				// Mission data takes 1 for raid events and 0 for the rest; the count is also
				// written when 0, with only the balloon hidden.
				int missionNum = Singleton<GameDataManager>.Instance.missionData.GetEventMissionBalloonNum(isRaid ? 1 : 0, eventID);
				MissionReceiveBalloon.SetActive(missionNum > 0);
				MissionReceiveBalloonNumText.text = missionNum.ToString();
				bool treasure = CheckTreasureBattleBalloon(eventID, eventType);
				TreasureBattleBalloon.SetActive(treasure);
				if (treasure) TreasureBattleBalloonText.text = GetRewardBalloonNum(eventID).ToString();
			}).AddTo(this);

			// Banner tap: Raid events must pass both CheckEventTime and CheckRaidEventTime, and
			// other types only the first. Otherwise the event-end popup is shown instead of the
			// quest list.
			Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, thisClick, () =>
			{
				if (EventTimeManager.CheckEventTime(eventID, eventType) && (!isRaid || EventTimeManager.CheckRaidEventTime(eventID, eventType)))
				{
					MakeEventMultiQuestList(controller, eventID, eventType);
				}
				else
				{
					PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
				}
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
			// The page address comes from raidEventData for Raid events and from collectEventData
			// for the rest.
			Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, HowToPlayClick, () =>
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				CreateWebView(isRaid ? Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].url : Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].url);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
			// Opens the popup for the event type. Raid and SmallRaid open the point popup with
			// pointID, CollectionChange the exchange popup, Challenge the challenge popup, and
			// every other type the reward popup with eventID.
			UnityAction rewardAction = () =>
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
				case GameDataManager.EventType.SmallRaid:
					OpenPopup(Singleton<BattleLobbyObject>.Instance.RaidEventPointPopup).GetComponent<SubjugationPointController>().Init(pointID);
					break;
				case GameDataManager.EventType.CollectionChange:
					OpenPopup(Singleton<BattleLobbyObject>.Instance.EventQuestExchangePopup).GetComponent<EventQuestExchangeController>().Init(eventID);
					break;
				case GameDataManager.EventType.Challenge:
					OpenPopup(Singleton<BattleLobbyObject>.Instance.EventQuestChallengePopup).GetComponent<EventQuestChallengeController>().Init(eventID);
					break;
				default:
					OpenPopup(Singleton<BattleLobbyObject>.Instance.EventQuestRewardPopup).GetComponent<EventQuestRewardController>().Init(eventID);
					break;
				}
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			};
			Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, RewardReceiveClick, rewardAction);
			Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, ClearringHouseClick, rewardAction);
			// Opens the event mission popup with the same raid/non-raid flag the balloon count
			// uses.
			Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, MissionReceiveClick, () =>
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				OpenPopup(Singleton<BattleLobbyObject>.Instance.EventMission).GetComponent<EventMissionUIController>().Init(isRaid ? 1 : 0, eventID);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
			// Passes the event's ranking_flag and multi_flag from collectEventData to the ranking
			// popup.
			Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, RankingClick, () =>
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				var data = Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID];
				OpenPopup(Singleton<BattleLobbyObject>.Instance.EventRankingPopup).GetComponent<RankingListController>().Init(new RankingListController.Data(eventID, data.ranking_flag, data.multi_flag));
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
		}

		/// <summary>
		/// Popups are built by BattleLobbyManager under the root UI canvas, not under this banner.
		/// </summary>
		private GameObject OpenPopup(GameObject prefab)
		{
			return PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(prefab, Singleton<GameUIManager>.Instance.Canvas.transform);
		}

		/// <summary>
		/// The coroutine is started by its method name string, so renaming CreateWebViewCoroutine
		/// breaks this call without a compile error.
		/// </summary>
		public void CreateWebView(string url)
		{
			StartCoroutine("CreateWebViewCoroutine", url);
		}

		public IEnumerator CreateWebViewCoroutine(string url)
		{
			// While a popup from this banner is open, a further tap does nothing.
			if (InfoPopupObj != null)
			{
				yield break;
			}
			// Set here and cleared only in ClosePopup.
			Singleton<GameDataManager>.Instance.isConnect = true;
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.Info);
			InfoPopupObj = UnityEngine.Object.Instantiate(InfoPopup);
			InfoPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(InfoPopupObj, Vector3.one);
			InfoPopupObj.transform.localPosition = Vector3.zero;
			// The UserPolicyManager is removed from the copy, if present; Destroy takes effect at
			// the end of the frame.
			UserPolicyManager userPolicy = InfoPopupObj.GetComponent<UserPolicyManager>();
			if (userPolicy != null)
			{
				UnityEngine.Object.Destroy(userPolicy);
				userPolicy = null;
			}
			// StartCoroutine runs InitPopup up to its first yield at once, so okButton and
			// WebViewAreaRect are set before the margins below read WebViewAreaRect.
			StartCoroutine(InitPopup(InfoPopupObj));
			webObj = UnityEngine.Object.Instantiate(WebObject);
			webObj.transform.position = Vector3.zero;
			com = webObj.GetComponent<WebViewManager>();
			// The helper on the popup holds the web object and its manager.
			WebViewDestroyReflesh dr = InfoPopupObj.AddComponent<WebViewDestroyReflesh>();
			dr.manager = webObj.GetComponent<WebViewManager>();
			dr.WebObj = webObj;
			// Set by GetInfoHTML's callback once the page has been handed to the web view.
			bool isEnd = false;
			// Margins are top, bottom, left and right in that order, taken from GetHeightSize and
			// GetWidthSize with true and false.
			StartCoroutine(GetInfoHTML(Singleton<NetworkManager>.Instance.GetWebviewUrl(url, true), Singleton<GameUIManager>.Instance.GetHeightSize(true, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y), Singleton<GameUIManager>.Instance.GetHeightSize(false, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y), Singleton<GameUIManager>.Instance.GetWidthSize(true, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x), Singleton<GameUIManager>.Instance.GetWidthSize(false, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x), delegate
			{
				isEnd = true;
			}));
			// Waits a frame at a time until the page is set; the popup stays open after this
			// coroutine ends.
			while (!isEnd)
			{
				yield return 0;
			}
		}

		private IEnumerator InitPopup(GameObject obj)
		{
			// Includes inactive children. If several children share a name, the last one found
			// wins.
			foreach (Transform child in obj.GetComponentsInChildren<Transform>(true))
			{
				if (child.name == "CloseBtn")
				{
					okButton = child.GetComponent<Button>();
				}
				else if (child.name == "WebViewArea")
				{
					WebViewAreaRect = child.GetComponent<RectTransform>();
				}
			}
			// The back button is off for one second; the close button's click is subscribed only
			// after that wait, so taps on it during that second do nothing.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			yield return new WaitForSeconds(1f);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			// First() takes only one click; AddTo(InfoPopupObj) drops the subscription when the
			// popup is destroyed.
			okButton.OnClickAsObservable().First().Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				ClosePopup();
			}).AddTo(InfoPopupObj);
			// The back button route calls ClosePopup directly, while the close button route first
			// removes the last back event.
			Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup, null);
		}

		/// <summary>
		/// Tears down the open view and clears its fields, so the guard in CreateWebViewCoroutine
		/// allows a new one.
		/// </summary>
		private void ClosePopup()
		{
			// When any of the three references is already null, the call does nothing, so a second
			// close from the other route is harmless.
			if (!(InfoPopupObj == null) && !(com == null) && !(webObj == null))
			{
				Singleton<GameDataManager>.Instance.isConnect = false;
				com.Reflesh();
				com = null;
				UnityEngine.Object.Destroy(webObj);
				webObj = null;
				UnityEngine.Object.Destroy(InfoPopupObj);
				InfoPopupObj = null;
			}
		}

		/// <summary>
		/// Waits 0.3 seconds before passing the page address and margins to the web view. It then
		/// waits one more frame before running endAction, which ends CreateWebViewCoroutine's wait
		/// loop.
		/// </summary>
		public IEnumerator GetInfoHTML(string url, int top, int bot, int left, int right, Action endAction)
		{
			yield return new WaitForSeconds(0.3f);
			com.WebSet(url, top, bot, left, right);
			yield return 0;
			endAction();
		}
	}
}
