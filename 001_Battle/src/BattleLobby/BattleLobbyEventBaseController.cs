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
		public Text RemainTimeText;
		public Button thisBtn;
		public LimitingDistanceClick thisClick;
		public Button HowToPlayBtn;
		public LimitingDistanceClick HowToPlayClick;
		public GameObject OccurrenceObj;
		public GameObject LimitCover;
		public Text DateText;
		public GameObject WebObject;
		public GameObject InfoPopup;
		public Text RemainExChangeTimeText;
		public Text ExChangeDateText;
		public GameObject EndExChangeCover;
		public BaseMeshEffect GradientColor;
		private RectTransform WebViewAreaRect;
		private GameObject webObj;
		private GameObject InfoPopupObj;
		private WebViewManager com;
		private Button okButton;
		public Image BannerImage;
		public GameObject RewardReceiveBtn;
		public GameObject RewardReceiveBalloon;
		public LimitingDistanceClick RewardReceiveClick;
		public GameObject ClearringHouseBtn;
		public GameObject ClearringHouseBalloon;
		public LimitingDistanceClick ClearringHouseClick;
		public Image LogoImage;
		public GameObject RemainTimeObj;
		public Image LimitCoverLogoImage;
		public LimitingDistanceClick MissionReceiveClick;
		public GameObject MissionReceiveBalloon;
		public Text MissionReceiveBalloonNumText;
		public Button TreasureBattleBtn;
		public GameObject TreasureBattleBalloon;
		public Text TreasureBattleBalloonText;
		public GameObject TimeBaseObj;
		public GameObject EndEventLabelObj;
		public LimitingDistanceClick RankingClick;
		/// <summary>
		/// Returns true only when the event exists in collectEventData, has a nonzero
		/// treasurebattle_flag, is not a Normal, MultiQuest or Raid type, and the player holds at
		/// least treasure_battle_item_once of the item the treasure battle consumes.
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
			// Each dictionary level is checked before it is indexed, so a player with no item
			// record for this event or item gets false instead of a KeyNotFoundException.
			if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey((long)eventID) && Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)eventID].ContainsKey((long)Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id) && Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)eventID][(long)Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.use_event_item_id].num >= Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasure_battle_data.treasure_battle_item_once)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Decides whether the reward notice shows. The answer depends on the event type, and the
		/// first matching master entry decides it. Several branches also return false early, so
		/// later entries are never looked at.
		/// </summary>
		private bool CheckRewardBalloon(int eventID, GameDataManager.EventType eventType)
		{
			switch (eventType)
			{
			default:
				if (eventType == GameDataManager.EventType.Raid || eventType == GameDataManager.EventType.SmallRaid)
				{
					// Raid and SmallRaid read their thresholds from the raid point master. A
					// reward record with status below 1 counts as claimable. With no record, the
					// player's raid point total is compared with the entry's points.
					KeyValuePair<string, RaidEventPointDataModel>[] array = Enumerable.ToArray(CacheManager.RaidEventPointMasterData[eventID.ToString()]);
					for (int k = 0; k < array.Length; k++)
					{
						KeyValuePair<string, RaidEventPointDataModel> keyValuePair2 = array[k];
						if (Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data.ContainsKey(keyValuePair2.Value.id))
						{
							if (Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data[keyValuePair2.Value.id].status < 1)
							{
								return true;
							}
						}
						else if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(eventID.ToString()) && Singleton<GameDataManager>.Instance.userRaidEventData.Data[eventID.ToString()].point >= keyValuePair2.Value.points)
						{
							return true;
						}
					}
				}
				break;
			case GameDataManager.EventType.Normal:
			case GameDataManager.EventType.MultiQuest:
				return false;
			case GameDataManager.EventType.CollectionChange:
			case GameDataManager.EventType.GlobalCollectionChange:
			{
				KeyValuePair<string, EventPointDataModel>[] array2 = Enumerable.ToArray(CacheManager.EventPointMasterData[eventID.ToString()]);
				for (int l = 0; l < array2.Length; l++)
				{
					KeyValuePair<string, EventPointDataModel> keyValuePair3 = array2[l];
					if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(keyValuePair3.Value.id))
					{
						// An exchange_limit of 0 means unlimited. Any existing record then makes
						// the reward count as available, whatever the item count is.
						if (keyValuePair3.Value.exchange_limit != 0)
						{
							// A limited entry counts only while its exchange count is under the
							// limit and the held request item reaches the entry's points.
							if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[keyValuePair3.Value.id].count < keyValuePair3.Value.exchange_limit && Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(keyValuePair3.Value.event_id))
							{
								if (Singleton<GameDataManager>.Instance.userEventItemData.Data[keyValuePair3.Value.event_id].ContainsKey(keyValuePair3.Value.request_item_id))
								{
									if (Singleton<GameDataManager>.Instance.userEventItemData.Data[keyValuePair3.Value.event_id][keyValuePair3.Value.request_item_id].num >= keyValuePair3.Value.points)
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
						else
						{
							return true;
						}
					}
					else if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(keyValuePair3.Value.event_id))
					{
						if (Singleton<GameDataManager>.Instance.userEventItemData.Data[keyValuePair3.Value.event_id].ContainsKey(keyValuePair3.Value.request_item_id))
						{
							if (Singleton<GameDataManager>.Instance.userEventItemData.Data[keyValuePair3.Value.event_id][keyValuePair3.Value.request_item_id].num >= keyValuePair3.Value.points)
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
			case GameDataManager.EventType.CollectionAchievement:
			case GameDataManager.EventType.GlobalCollectionAchievement:
			{
				KeyValuePair<string, EventPointDataModel>[] array3 = Enumerable.ToArray(CacheManager.EventPointMasterData[eventID.ToString()]);
				for (int j = 0; j < array3.Length; j++)
				{
					KeyValuePair<string, EventPointDataModel> keyValuePair =  array3[j];
					if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(keyValuePair.Value.id))
					{
						// An achievement that already has a record with count 0 has been reached
						// but not yet claimed.
						if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[keyValuePair.Value.id].count < 1)
						{
							return true;
						}
					}
					else
					{
						if (!Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(keyValuePair.Value.event_id))
						{
							return false;
						}
						if (!Singleton<GameDataManager>.Instance.userEventItemData.Data[keyValuePair.Value.event_id].ContainsKey(keyValuePair.Value.request_item_id))
						{
							return false;
						}
						if (Singleton<GameDataManager>.Instance.userEventItemData.Data[keyValuePair.Value.event_id][keyValuePair.Value.request_item_id].num >= keyValuePair.Value.points)
						{
							return true;
						}
						return false;
					}
				}
				break;
			}
			case GameDataManager.EventType.Challenge:
			{
				// Counts the quests of this event that the player has cleared, meaning status is 1
				// or more.
				int num = 0;
				KeyValuePair<string, EventMultiQuestDataModel>[] array4 = Enumerable.ToArray(CacheManager.EventMultiQuestMasterData[eventID.ToString()]);
				for (int i = 0; i < array4.Length; i++)
				{
					KeyValuePair<string, EventMultiQuestDataModel> keyValuePair4 = array4[i];
					if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(keyValuePair4.Value.id.ToString()) && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[keyValuePair4.Value.id.ToString()].status >= 1)
					{
						num++;
					}
				}
				KeyValuePair<string, EventPointDataModel>[] array5 = Enumerable.ToArray(CacheManager.EventPointMasterData[eventID.ToString()]);
				for (int m = 0; m < array5.Length; m++)
				{
					KeyValuePair<string, EventPointDataModel> keyValuePair5 = array5[m];
					if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(keyValuePair5.Value.id))
					{
						if (Singleton<GameDataManager>.Instance.userEventRewardData.Data[keyValuePair5.Value.id].count < 1)
						{
							return true;
						}
					}
					else
					{
						// Clear progress as a percentage is compared with points. For example, 3
						// cleared out of 12 quests gives 25, which meets any entry whose points
						// are 25 or less.
						float num2 = (float)num / (float)CacheManager.EventMultiQuestMasterData[eventID.ToString()].Count * 100f;
						if (num2 >= keyValuePair5.Value.points)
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
		/// Returns how many treasure battles the held item allows, using integer division. For
		/// example, holding 7 with a cost of 3 per battle gives 2. It returns 0 when the player has
		/// no record for the event or the item.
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
		/// Rebuilds the child quest list for one event. It clears the old rows, switches the scroll
		/// areas, and then fills the list in a way that depends on the event type.
		/// </summary>
		private void MakeEventMultiQuestList(BattleLobbySelectQuestController controller, int eventID, GameDataManager.EventType eventType)
		{
			// A value of 1 puts the scroll bar back at the top of the rebuilt list.
			controller.scrollBar.value = 1f;
			// GetComponentsInChildren also returns the container itself, which is named "Content",
			// so it is skipped and only its descendants are destroyed. Destroy runs at the end of
			// the frame, so the old rows still exist while the new ones are added.
			Transform[] componentsInChildren = controller.Content_v2.transform.GetComponentsInChildren<Transform>();
			Transform[] array = componentsInChildren;
			foreach (Transform transform in array)
			{
				if (transform.name != "Content")
				{
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}
			Transform[] componentsInChildren2 = controller.EventChildScrollContent.transform.GetComponentsInChildren<Transform>();
			Transform[] array2 = componentsInChildren2;
			foreach (Transform transform2 in array2)
			{
				if (transform2.name != "Content")
				{
					UnityEngine.Object.Destroy(transform2.gameObject);
				}
			}
			controller.EventParentScrollArea_v2.SetActive(false);
			controller.EventParentScrollArea.SetActive(false);
			controller.EventChildScrollArea.SetActive(true);
			// isDown stays true for the whole rebuild and is set back to false at the end of this
			// method.
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			switch (eventType)
			{
			case GameDataManager.EventType.Raid:
				controller.SetEventChildBanner("/Image/Banner/br" + eventID.Complete(4) + "_mini_tex");
				controller.SetEventChildLogo("/Image/Banner/br" + eventID.Complete(4) + "_logo_tex");
				EventTimeManager.SetTimeEventList(eventID, eventType, controller.EventChildBannerImage.gameObject, controller.RemainTimeText, controller.DateText);
				{
					// Rows for raids the player's rank allows come first, and rows for locked
					// raids come after them. Each group is in ascending priority. Raid rows are
					// appended in that order, without SetSiblingIndex.
					List<KeyValuePair<string, RaidQuestDataModel>> list = new List<KeyValuePair<string, RaidQuestDataModel>>();
					List<KeyValuePair<string, RaidQuestDataModel>> list2 = new List<KeyValuePair<string, RaidQuestDataModel>>();
					KeyValuePair<string, RaidQuestDataModel>[] array3 = Enumerable.ToArray(CacheManager.RaidQuestMasterData[eventID.ToString()]);
					for (int k = 0; k < array3.Length; k++)
					{
						KeyValuePair<string, RaidQuestDataModel> item = array3[k];
						if (!CheckRaidRequiredLevel(item.Value.required_minrank, item.Value.required_maxrank))
						{
							list2.Add(item);
							continue;
						}
						list.Add(item);
					}
					list2.Sort(priorityRaidSort);
					list.Sort(priorityRaidSort);
					List<KeyValuePair<string, RaidQuestDataModel>> list3 = new List<KeyValuePair<string, RaidQuestDataModel>>();
					foreach (KeyValuePair<string, RaidQuestDataModel> item2 in list)
					{
						list3.Add(item2);
					}
					foreach (KeyValuePair<string, RaidQuestDataModel> item3 in list2)
					{
						list3.Add(item3);
					}
					foreach (KeyValuePair<string, RaidQuestDataModel> item4 in list3)
					{
						GameObject gameObject = UnityEngine.Object.Instantiate(controller.EventMultiQuestListObject);
						RectTransform component = gameObject.GetComponent<RectTransform>();
						component.SetParent(controller.EventChildScrollContent.transform);
						component.localPosition = Vector3.zero;
						component.localScale = Vector3.one;
						BattleLobbyEventMultiQuestListObjectController component2 = gameObject.GetComponent<BattleLobbyEventMultiQuestListObjectController>();
						component2.Init(item4.Value.id, eventID, controller, eventType);
						// Locked raid rows cannot be pressed. The cover shows the rank range, and
						// a bound of 0 is left out of the text. A locked row never gets a scene
						// row.
						if (!CheckRaidRequiredLevel(item4.Value.required_minrank, item4.Value.required_maxrank))
						{
							component2.thisBtn.interactable = false;
							string coverText = string.Empty;
							if (item4.Value.required_minrank == 0 && item4.Value.required_maxrank == 0)
							{
								coverText = "必要MR0";
							}
							else if (item4.Value.required_minrank == 0)
							{
								coverText = "必要MR" + item4.Value.required_maxrank;
							}
							else if (item4.Value.required_maxrank == 0)
							{
								coverText = "必要MR" + item4.Value.required_minrank;
							}
							else
							{
								coverText = "必要MR" + item4.Value.required_minrank + "～" + item4.Value.required_maxrank;
							}
							component2.CoverText.text = coverText;
							component2.Cover.SetActive(true);
							continue;
						}
						// A raid row gets only a before-scene row, which is added after the quest
						// row.
						if (!CheckEvenBeforeScenario(item4.Value.id, eventType))
						{
							continue;
						}
						GameObject gameObject2 = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
						RectTransform component3 = gameObject2.GetComponent<RectTransform>();
						component3.SetParent(controller.EventChildScrollContent.transform);
						component3.localPosition = Vector3.zero;
						component3.localScale = Vector3.one;
						component3.sizeDelta = Vector3.zero;
						BattleLobbyEventAdvController component4 = gameObject2.GetComponent<BattleLobbyEventAdvController>();
						component4.Init(GetEventBeforeScenarioID(item4.Value.id, eventType), GetEventBeforeScenarioName(item4.Value.id, eventType), item4.Value.event_id, eventType, controller);
					}
					break;
				}
			case GameDataManager.EventType.Challenge:
			{
				List<KeyValuePair<string, EventMultiQuestDataModel>> list4 = new List<KeyValuePair<string, EventMultiQuestDataModel>>();
				KeyValuePair<string, EventMultiQuestDataModel>[] array4 = Enumerable.ToArray(CacheManager.EventMultiQuestMasterData[eventID.ToString()]);
				for (int k = 0; k < array4.Length; k++)
				{
					KeyValuePair<string, EventMultiQuestDataModel> item5 = array4[k];
					list4.Add(item5);
				}
				// PrioritySort puts higher priority first and breaks ties by ascending event_id.
				list4.Sort(PrioritySort);
				controller.SetEventChildBanner("/Image/Banner/be" + eventID.Complete(4) + "_mini_tex");
				controller.SetEventChildLogo("/Image/Banner/be" + eventID.Complete(4) + "_logo2_tex");
				EventTimeManager.SetTimeEventList(eventID, eventType, controller.EventChildBannerImage.gameObject, controller.RemainTimeText, controller.DateText);
				// Holds one difficulty header per level. A header is created hidden and is shown
				// only once a quest row is placed under it, so levels whose quests are all
				// inactive stay hidden.
				Dictionary<int, GameObject> dictionary = new Dictionary<int, GameObject>();
				foreach (KeyValuePair<string, EventMultiQuestDataModel> item6 in list4)
				{
					if (!CheckQuestActive(item6.Value))
					{
						continue;
					}
					if (!dictionary.ContainsKey(item6.Value.level))
					{
						GameObject gameObject3 = UnityEngine.Object.Instantiate(controller.EventQuestDifficulty);
						RectTransform component5 = gameObject3.GetComponent<RectTransform>();
						component5.SetParent(controller.EventChildScrollContent.transform);
						component5.localScale = Vector3.one;
						component5.localPosition = Vector3.zero;
						component5.sizeDelta = Vector3.zero;
						// Each new object goes to sibling index 0, so the display order is the
						// reverse of creation order. Within one quest, the after-scene appears
						// above the quest row, and the before-scene appears below it.
						component5.SetSiblingIndex(0);
						EventQuestDifficultyObject component6 = gameObject3.GetComponent<EventQuestDifficultyObject>();
						component6.DifficultyText.text = CacheManager.EventLevelMasterData[item6.Value.level.ToString()].name;
						gameObject3.SetActive(false);
						dictionary.Add(item6.Value.level, gameObject3);
					}
					if (CheckEvenBeforeScenario(item6.Value.id, eventType))
					{
						GameObject gameObject4 = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
						RectTransform component7 = gameObject4.GetComponent<RectTransform>();
						component7.SetParent(dictionary[item6.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
						component7.localPosition = Vector3.zero;
						component7.localScale = Vector3.one;
						component7.sizeDelta = Vector3.zero;
						component7.SetSiblingIndex(0);
						BattleLobbyEventAdvController component8 = gameObject4.GetComponent<BattleLobbyEventAdvController>();
						component8.Init(GetEventBeforeScenarioID(item6.Value.id, eventType), GetEventBeforeScenarioName(item6.Value.id, eventType), item6.Value.event_id, eventType, controller);
					}
					GameObject gameObject5 = UnityEngine.Object.Instantiate(controller.EventMultiQuestListObject);
					RectTransform component9 = gameObject5.GetComponent<RectTransform>();
					dictionary[item6.Value.level].SetActive(true);
					component9.SetParent(dictionary[item6.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
					component9.localPosition = Vector3.zero;
					component9.localScale = Vector3.one;
					BattleLobbyEventMultiQuestListObjectController component10 = gameObject5.GetComponent<BattleLobbyEventMultiQuestListObjectController>();
					// priority is stored in the row as one less than the master value.
					component10.Priority = item6.Value.priority - 1;
					component10.Init(item6.Value.id, eventID, controller, GameDataManager.EventType.Challenge);
					component9.SetSiblingIndex(0);
					GameObject gameObject6 = CheckQuestStatus(component10, item6);
					// A rank-locked row is disabled and covered. The cover shows the required rank
					// and, when there is one, the name of the quest that must be cleared first. In
					// Challenge lists, the status mark and the after-scene are still added to
					// locked rows.
					if (!CheckRequiredLevel(item6.Value.required_lv))
					{
						component10.thisBtn.interactable = false;
						if (item6.Value.unlock_quest_id != 0)
						{
							// unlock_quest_id must be a key in this event's quest master, or the
							// indexer throws.
							component10.CoverText.text = "必要MR:" + item6.Value.required_lv + "\n" + CacheManager.EventMultiQuestMasterData[eventID.ToString()][item6.Value.unlock_quest_id.ToString()].name + "をクリア";
						}
						else
						{
							component10.CoverText.text = "必要MR:" + item6.Value.required_lv;
						}
						component10.Cover.SetActive(true);
					}
					if (gameObject6 != null)
					{
						gameObject6.SetActive(true);
					}
					if (CheckEvenAfterScenario(item6.Value.id, eventType))
					{
						GameObject gameObject7 = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
						RectTransform component11 = gameObject7.GetComponent<RectTransform>();
						component11.SetParent(dictionary[item6.Value.level].GetComponent<EventQuestDifficultyObject>().QuestArea.transform);
						component11.localPosition = Vector3.zero;
						component11.localScale = Vector3.one;
						component11.sizeDelta = Vector3.zero;
						component11.SetSiblingIndex(0);
						BattleLobbyEventAdvController component12 = gameObject7.GetComponent<BattleLobbyEventAdvController>();
						component12.Init(GetEventAfterScenarioID(item6.Value.id, eventType), GetEventAfterScenarioName(item6.Value.id, eventType), item6.Value.event_id, eventType, controller);
					}
				}
				break;
			}
			case GameDataManager.EventType.Normal:
			case GameDataManager.EventType.CollectionChange:
			case GameDataManager.EventType.CollectionAchievement:
			case GameDataManager.EventType.SmallRaid:
			case GameDataManager.EventType.GlobalCollectionChange:
			case GameDataManager.EventType.GlobalCollectionAchievement:
			case GameDataManager.EventType.MultiQuest:
			default:
			{
				List<KeyValuePair<string, EventMultiQuestDataModel>> list5 = new List<KeyValuePair<string, EventMultiQuestDataModel>>();
				KeyValuePair<string, EventMultiQuestDataModel>[] array5 = Enumerable.ToArray(CacheManager.EventMultiQuestMasterData[eventID.ToString()]);
				for (int k = 0; k < array5.Length; k++)
				{
					KeyValuePair<string, EventMultiQuestDataModel> item7 = array5[k];
					list5.Add(item7);
				}
				list5.Sort(PrioritySort);
				controller.SetEventChildBanner("/Image/Banner/be" + eventID.Complete(4) + "_mini_tex");
				controller.SetEventChildLogo("/Image/Banner/be" + eventID.Complete(4) + "_logo2_tex");
				EventTimeManager.SetTimeEventList(eventID, eventType, controller.EventChildBannerImage.gameObject, controller.RemainTimeText, controller.DateText);
				foreach (KeyValuePair<string, EventMultiQuestDataModel> item8 in list5)
				{
					if (!CheckQuestActive(item8.Value))
					{
						continue;
					}
					if (CheckEvenBeforeScenario(item8.Value.id, eventType))
					{
						GameObject gameObject8 = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
						RectTransform component13 = gameObject8.GetComponent<RectTransform>();
						component13.SetParent(controller.EventChildScrollContent.transform);
						component13.localPosition = Vector3.zero;
						component13.localScale = Vector3.one;
						component13.sizeDelta = Vector3.zero;
						component13.SetSiblingIndex(0);
						BattleLobbyEventAdvController component14 = gameObject8.GetComponent<BattleLobbyEventAdvController>();
						component14.Init(GetEventBeforeScenarioID(item8.Value.id, eventType), GetEventBeforeScenarioName(item8.Value.id, eventType), item8.Value.event_id, eventType, controller);
					}
					GameObject gameObject9 = UnityEngine.Object.Instantiate(controller.EventMultiQuestListObject);
					RectTransform component15 = gameObject9.GetComponent<RectTransform>();
					component15.SetParent(controller.EventChildScrollContent.transform);
					component15.localPosition = Vector3.zero;
					component15.localScale = Vector3.one;
					BattleLobbyEventMultiQuestListObjectController component16 = gameObject9.GetComponent<BattleLobbyEventMultiQuestListObjectController>();
					component16.Priority = item8.Value.priority - 1;
					component16.Init(item8.Value.id, eventID, controller, eventType);
					component15.SetSiblingIndex(0);
					GameObject gameObject10 = CheckQuestStatus(component16, item8);
					// Here, unlike in Challenge lists, a locked row gets no status mark and no
					// after-scene.
					if (!CheckRequiredLevel(item8.Value.required_lv))
					{
						component16.thisBtn.interactable = false;
						if (item8.Value.unlock_quest_id != 0)
						{
							component16.CoverText.text = "必要MR:" + item8.Value.required_lv + "\n" + CacheManager.EventMultiQuestMasterData[eventID.ToString()][item8.Value.unlock_quest_id.ToString()].name + "をクリア";
						}
						else
						{
							component16.CoverText.text = "必要MR:" + item8.Value.required_lv;
						}
						component16.Cover.SetActive(true);
					}
					else
					{
						if (gameObject10 != null)
						{
							gameObject10.SetActive(true);
						}
						if (CheckEvenAfterScenario(item8.Value.id, eventType))
						{
							GameObject gameObject11 = UnityEngine.Object.Instantiate(Singleton<BattleLobbyObject>.Instance.AdvListObj);
							RectTransform component17 = gameObject11.GetComponent<RectTransform>();
							component17.SetParent(controller.EventChildScrollContent.transform);
							component17.localPosition = Vector3.zero;
							component17.localScale = Vector3.one;
							component17.sizeDelta = Vector3.zero;
							component17.SetSiblingIndex(0);
							BattleLobbyEventAdvController component18 = gameObject11.GetComponent<BattleLobbyEventAdvController>();
							component18.Init(GetEventAfterScenarioID(item8.Value.id, eventType), GetEventAfterScenarioName(item8.Value.id, eventType), item8.Value.event_id, eventType, controller);
						}
					}
				}
				break;
			}
			}
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		}

		private int sort(KeyValuePair<string, RaidQuestDataModel> key1, KeyValuePair<string, RaidQuestDataModel> key2)
		{
			// Sorts by numeric key in descending order, for example keys "12" and "5" give a
			// negative result, so "12" comes first.
			if (key1.Key.ToInt32() == key2.Key.ToInt32())
			{
				return 0;
			}
			return key2.Key.ToInt32() - key1.Key.ToInt32();
		}

		/// <summary>
		/// Sorts by priority in ascending order.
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
		/// Returns true when the quest has a before-scene, meaning bef_aft is 0, for the matching
		/// kind. Raid events use entries with raid_flag 1, and every other type uses raid_flag 0.
		/// </summary>
		public bool CheckEvenBeforeScenario(int event_quest_id, GameDataManager.EventType eventType)
		{
			if (CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
			{
				KeyValuePair<string, EventAdventureDataModel>[] array = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
				for (int i = 0; i < array.Length; i++)
				{
					KeyValuePair<string, EventAdventureDataModel> keyValuePair =  array[i];
					switch (eventType)
					{
					case GameDataManager.EventType.Raid:
						if (keyValuePair.Value.raid_flag == 1 && keyValuePair.Value.bef_aft == 0)
						{
							return true;
						}
						break;
					default:
						if (keyValuePair.Value.raid_flag == 0 && keyValuePair.Value.bef_aft == 0)
						{
							return true;
						}
						break;
					}
				}
			}
			return false;
		}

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
		/// Returns true for an after-scene only once the quest has status 1 or more, so the scene
		/// appears after the quest is cleared.
		/// </summary>
		public bool CheckEvenAfterScenario(int event_quest_id, GameDataManager.EventType eventType)
		{
			if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(event_quest_id.ToString()) && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[event_quest_id.ToString()].status >= 1 && CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
			{
				KeyValuePair<string, EventAdventureDataModel>[] array = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
				for (int i = 0; i < array.Length; i++)
				{
					KeyValuePair<string, EventAdventureDataModel> keyValuePair =  array[i];
					switch (eventType)
					{
					case GameDataManager.EventType.Raid:
						if (keyValuePair.Value.raid_flag == 1 && keyValuePair.Value.bef_aft == 1)
						{
							return true;
						}
						break;
					default:
						if (keyValuePair.Value.raid_flag == 0 && keyValuePair.Value.bef_aft == 1)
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
		/// The Get…Scenario methods index EventAdventureMasterData without checking the key. They
		/// are called only after the matching Check method has returned true. With no match they
		/// return 0 or an empty string.
		/// </summary>
		public int GetEventBeforeScenarioID(int event_quest_id, GameDataManager.EventType eventType)
		{
			KeyValuePair<string, EventAdventureDataModel>[] array = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
			for (int i = 0; i < array.Length; i++)
			{
				KeyValuePair<string, EventAdventureDataModel> keyValuePair =  array[i];
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (keyValuePair.Value.raid_flag == 1 && keyValuePair.Value.bef_aft == 0)
					{
						return keyValuePair.Value.id;
					}
					break;
				default:
					if (keyValuePair.Value.raid_flag == 0 && keyValuePair.Value.bef_aft == 0)
					{
						return keyValuePair.Value.id;
					}
					break;
				}
			}
			return 0;
		}

		public int GetEventAfterScenarioID(int event_quest_id, GameDataManager.EventType eventType)
		{
			KeyValuePair<string, EventAdventureDataModel>[] array = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
			for (int i = 0; i < array.Length; i++)
			{
				KeyValuePair<string, EventAdventureDataModel> keyValuePair =  array[i];
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (keyValuePair.Value.raid_flag == 1 && keyValuePair.Value.bef_aft == 1)
					{
						return keyValuePair.Value.id;
					}
					break;
				default:
					if (keyValuePair.Value.raid_flag == 0 && keyValuePair.Value.bef_aft == 1)
					{
						return keyValuePair.Value.id;
					}
					break;
				}
			}
			return 0;
		}

		public string GetEventBeforeScenarioName(int event_quest_id, GameDataManager.EventType eventType)
		{
			KeyValuePair<string, EventAdventureDataModel>[] array = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
			for (int i = 0; i < array.Length; i++)
			{
				KeyValuePair<string, EventAdventureDataModel> keyValuePair =  array[i];
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (keyValuePair.Value.raid_flag == 1 && keyValuePair.Value.bef_aft == 0)
					{
						return keyValuePair.Value.name;
					}
					break;
				default:
					if (keyValuePair.Value.raid_flag == 0 && keyValuePair.Value.bef_aft == 0)
					{
						return keyValuePair.Value.name;
					}
					break;
				}
			}
			return string.Empty;
		}

		public string GetEventAfterScenarioName(int event_quest_id, GameDataManager.EventType eventType)
		{
			KeyValuePair<string, EventAdventureDataModel>[] array = Enumerable.ToArray(CacheManager.EventAdventureMasterData[event_quest_id.ToString()]);
			for (int i = 0; i < array.Length; i++)
			{
				KeyValuePair<string, EventAdventureDataModel> keyValuePair =  array[i];
				switch (eventType)
				{
				case GameDataManager.EventType.Raid:
					if (keyValuePair.Value.raid_flag == 1 && keyValuePair.Value.bef_aft == 1)
					{
						return keyValuePair.Value.name;
					}
					break;
				default:
					if (keyValuePair.Value.raid_flag == 0 && keyValuePair.Value.bef_aft == 1)
					{
						return keyValuePair.Value.name;
					}
					break;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns true when the player's rank is at least lv.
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
		/// A bound of 0 means no limit on that side. Both bounds are inclusive, so the range 10 to
		/// 20 allows ranks 10 through 20.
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
		/// A quest is listed when it has no unlock requirement, when the player already has a
		/// record for it, or when its unlock quest has been cleared. Otherwise it is left out of
		/// the list entirely.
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
		/// Picks which mark to show on the row. No record gives the new mark, status 1 gives the
		/// clear mark, status 2 gives the mission-complete mark, and any other status gives no
		/// mark. The caller activates the mark.
		/// </summary>
		private GameObject CheckQuestStatus(BattleLobbyEventMultiQuestListObjectController com, KeyValuePair<string, EventMultiQuestDataModel> i)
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
		/// Banner in the quest select screen: a tap lists the quests of the event there.
		/// </summary>
		public void Init(int eventID, GameDataManager.EventType eventType, BattleLobbySelectQuestController controller)
		{
			bool isRaid = eventType == GameDataManager.EventType.Raid;
			string path = (isRaid ? "/Image/Banner/br" : "/Image/Banner/be") + eventID.Complete(4);
			BannerImage.material = new Material(BannerImage.material);
			LogoImage.material = new Material(LogoImage.material);
			BannerImage.GetComponent<UIAssetLoadController>().Load(path + "_mini_tex", false, true);
			LogoImage.GetComponent<UIAssetLoadController>().Load(path + (isRaid ? "_logo_tex" : "_logo2_tex"), false, true);
			EventTimeManager.SetTimeEventList(eventID, eventType, gameObject, RemainTimeText, DateText, LimitCover, thisBtn, EndExChangeCover);

			// The reward points of a small raid are kept under its raid id
			int pointID = eventType == GameDataManager.EventType.SmallRaid ? CacheManager.EventMasterData[eventID.ToString()].raid_id : eventID;
			bool isCollect = Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(eventID);
			bool isExchange = eventType == GameDataManager.EventType.CollectionChange;
			MissionReceiveClick.gameObject.SetActive((isRaid ? CacheManager.RaidEventMasterData[eventID.ToString()].event_mission_flag : CacheManager.EventMasterData[eventID.ToString()].event_mission_flag) != 0);
			RankingClick.gameObject.SetActive(!isRaid && isCollect && Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].ranking_flag >= 1);
			TreasureBattleBtn.gameObject.SetActive(!isRaid && isCollect && Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].treasurebattle_flag != 0);
			ClearringHouseBtn.SetActive(isExchange);
			RewardReceiveBtn.SetActive(!isExchange && eventType != GameDataManager.EventType.Normal);

			this.UpdateAsObservable().Subscribe(_ =>
			{
				bool reward = CheckRewardBalloon(pointID, eventType);
				RewardReceiveBalloon.SetActive(reward && !isExchange);
				ClearringHouseBalloon.SetActive(reward && isExchange);
				int missionNum = Singleton<GameDataManager>.Instance.missionData.GetEventMissionBalloonNum(isRaid ? 1 : 0, eventID);
				MissionReceiveBalloon.SetActive(missionNum > 0);
				MissionReceiveBalloonNumText.text = missionNum.ToString();
				bool treasure = CheckTreasureBattleBalloon(eventID, eventType);
				TreasureBattleBalloon.SetActive(treasure);
				if (treasure) TreasureBattleBalloonText.text = GetRewardBalloonNum(eventID).ToString();
			}).AddTo(this);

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
			Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, HowToPlayClick, () =>
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				CreateWebView(isRaid ? Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].url : Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID].url);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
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
			Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, MissionReceiveClick, () =>
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				OpenPopup(Singleton<BattleLobbyObject>.Instance.EventMission).GetComponent<EventMissionUIController>().Init(isRaid ? 1 : 0, eventID);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
			Singleton<LobbyButtonManager>.Instance.SetLimitDistanceClick(this, RankingClick, () =>
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				var data = Singleton<GameDataManager>.Instance.eventData.collectEventData[eventID];
				OpenPopup(Singleton<BattleLobbyObject>.Instance.EventRankingPopup).GetComponent<RankingListController>().Init(new RankingListController.Data(eventID, data.ranking_flag, data.multi_flag));
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
		}

		private GameObject OpenPopup(GameObject prefab)
		{
			return PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(prefab, Singleton<GameUIManager>.Instance.Canvas.transform);
		}

		public void CreateWebView(string url)
		{
			// The coroutine is started by name, so StopCoroutine with the same name can stop it.
			StartCoroutine("CreateWebViewCoroutine", url);
		}

		public IEnumerator CreateWebViewCoroutine(string url)
		{
			// If a popup is already open, a second request does nothing. This stops two web views
			// from stacking.
			if (InfoPopupObj != null)
			{
				yield break;
			}
			Singleton<GameDataManager>.Instance.isConnect = true;
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.Info);
			// While it is set, InfoPopupObj marks the popup as open. ClosePopup clears it.
			InfoPopupObj = UnityEngine.Object.Instantiate(InfoPopup);
			InfoPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(InfoPopupObj, Vector3.one);
			InfoPopupObj.transform.localPosition = Vector3.zero;
			UserPolicyManager component = InfoPopupObj.GetComponent<UserPolicyManager>();
			if (component != null)
			{
				UnityEngine.Object.Destroy(component);
				component = null;
			}
			// InitPopup runs up to its first yield immediately, so WebViewAreaRect and okButton
			// are assigned before the sizes below are read.
			StartCoroutine(InitPopup(InfoPopupObj));
			webObj = UnityEngine.Object.Instantiate(WebObject);
			webObj.transform.position = Vector3.zero;
			com = webObj.GetComponent<WebViewManager>();
			// This component is handed the web view and its object, so the web view can be handled
			// along with the popup.
			WebViewDestroyReflesh dr = InfoPopupObj.AddComponent<WebViewDestroyReflesh>();
			dr.manager = webObj.GetComponent<WebViewManager>();
			dr.WebObj = webObj;
			bool isEnd = false;
			// The page loads only after GetInfoHTML's delay. The loop below keeps this coroutine
			// alive until the web view has been told to load.
			StartCoroutine(GetInfoHTML(Singleton<NetworkManager>.Instance.GetWebviewUrl(url, true), Singleton<GameUIManager>.Instance.GetHeightSize(true, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y), Singleton<GameUIManager>.Instance.GetHeightSize(false, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y), Singleton<GameUIManager>.Instance.GetWidthSize(true, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x), Singleton<GameUIManager>.Instance.GetWidthSize(false, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x), delegate
			{
				isEnd = true;
			}));
			while (!isEnd)
			{
				yield return 0;
			}
		}

		private IEnumerator InitPopup(GameObject obj)
		{
			Transform[] componentsInChildren = obj.GetComponentsInChildren<Transform>(true);
			Transform[] array = componentsInChildren;
			foreach (Transform transform in array)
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
			// The back button is disabled for one second, so the popup cannot be closed while it
			// is still being set up.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			yield return new WaitForSeconds(1f);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			// First() lets only one click close the popup. AddTo ties the subscription to the
			// popup object, so it ends when the popup is destroyed.
			okButton.OnClickAsObservable().First().Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				ClosePopup();
			}).AddTo(InfoPopupObj);
			Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup, null);
		}

		private void ClosePopup()
		{
			// Closes only when the popup, the web view component and the web object all still
			// exist, so a second call does nothing. It also clears isConnect, which was set when
			// the popup opened.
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

		public IEnumerator GetInfoHTML(string url, int top, int bot, int left, int right, Action endAction)
		{
			// Waits before loading, so the popup layout has time to settle before the web view is
			// placed using the given margins.
			yield return new WaitForSeconds(0.3f);
			com.WebSet(url, top, bot, left, right);
			yield return 0;
			endAction();
		}
	}
}
