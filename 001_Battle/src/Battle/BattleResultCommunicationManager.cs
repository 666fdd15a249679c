/*
 * Sends a cleared battle's result to the game server, stores each part of the answer in
 * BattleResultDataController, preloads the assets the result screen needs, and then starts that
 * screen through BattleResultManager.Init. ResultCommunication drives the flow. SetBeforeData
 * snapshots the values from before the result, the query is built from BattleManager state, and
 * the per-unit loaders run one after another while the prefab loaders run beside them. All loaders
 * share loadCnt, the number of loads expected, and loadedCnt, which each success raises; the flow
 * waits until the two meet. A failed load retries from a timeout popup. For room battles,
 * UpdatePlayerHash then publishes the player's state through Photon.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ExitGames.Client.Photon;
using LitJson;

using UnityEngine;
using UnityEngine.Events;

namespace Battle{

	public class BattleResultCommunicationManager : Singleton<BattleResultCommunicationManager>{

		/// <summary>
		/// Soul crystals held by the player's actor at the clear, sent as "soul".
		/// </summary>
		public int soulCount;
		/// <summary>
		/// BattleManager's total death count, sent as "die".
		/// </summary>
		public int die;

		/// <summary>
		/// Turns player property enums into Photon custom property keys and reads unit IDs out of a
		/// property hash.
		/// </summary>
		LobbyString lobbyStr;

		/// <summary>
		/// Paths appended to the server program path. ResultCommunication picks one by quest type:
		/// the tutorial path only for the first tutorial battle, and raidUrl only for raid battles.
		/// </summary>
		private const string multiUrl = "api/quest/multi/result";
		private const string storyUrl = "api/quest/story/result";
		private const string battleStepUrl = "api/step/battle/result";
		private const string raidUrl = "api/quest/event/raid/result";
		private const string eventUrl = "api/quest/event/multi/result";
		private const string tutorialUrl = "api/tutorial/battle/result";
		private const string soloExperienceUrl = "api/quest/experience/result";
        private const string guildRaidUrl = "api/guild/dimension/quest/result";

		/// <summary>
		/// Loads the result screen waits for. AddCnt and AddDimensionCnt assign it, so they must
		/// run before AddCntExternalFile and the weapon and rare monster increments add to it.
		/// </summary>
		int loadCnt;
		/// <summary>
		/// Successful loads so far. Each loader adds one only on success, so a load awaiting its
		/// retry keeps the total short and the final wait going.
		/// </summary>
		int loadedCnt;

		/// <summary>
		/// Each flag is set false when its loader starts, and true on success or when nothing needs
		/// loading. ResultCommunication polls the unit and rare monster flags, because a timed-out
		/// coroutine ends with its flag false and only the retry it spawns sets it.
		/// </summary>
		private bool IsUnitModelLoad;
		private bool IsUnitIconLoad;
		private bool IsRareMonsterLoad;
		private bool IsJobIconLoad;
		private bool IsUnitUpperBodyMainLoad;
		private bool IsUnitUpperBodyAlfaLoad;
		private bool IsUnitWeaponLoad;
		private bool IsDimensionTreasurePre;
		private bool IsDimensionTreasureOpenPre;
		private bool IsFeverTimePreLoad;
		private bool IsMultiRankPreLoad;
        private bool IsMultiRankUpLoad;

		public BattleResultCommunicationManager(){
			lobbyStr = new LobbyString();
		}

		/// <summary>
		/// Publishes the player's post-battle state to the room as Photon custom properties: unit
		/// data for the leader and each filled NPC slot, multi rank and rank point, a result-end
		/// marker, quest clear status, phase None, and the status lists of multi and event multi
		/// quests. Nothing happens outside a room, in offline mode, or when the quest's
		/// single_multi is 1.
		/// </summary>
		public void UpdatePlayerHash() {

			if (!PhotonNetwork.inRoom || 
               Singleton<BattleResultDataManager>.Instance.QuestData.single_multi == 1 ||
               PhotonNetwork.offlineMode) {
				return;
			}

			// All edits collect in this hashtable, which is sent whole at the end.
			ExitGames.Client.Photon.Hashtable tmpHash = PhotonNetwork.player.customProperties;

			Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(tmpHash, BattleLobby.PartyType.LeaderUnit, lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties));

			// An NPC slot whose unique ID is 0 is skipped, so only filled slots are refreshed.
			if (lobbyStr.GetPlayerNPCUnitUniqueID(tmpHash, BattleLobby.PartyType.NPC_A) != 0) {
				Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(tmpHash, BattleLobby.PartyType.NPC_A, lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_A));
			}

			if (lobbyStr.GetPlayerNPCUnitUniqueID(tmpHash, BattleLobby.PartyType.NPC_B) != 0) {
				Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(tmpHash, BattleLobby.PartyType.NPC_B, lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_B));
			}

			if (lobbyStr.GetPlayerNPCUnitUniqueID(tmpHash, BattleLobby.PartyType.NPC_C) != 0) {
				Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(tmpHash, BattleLobby.PartyType.NPC_C, lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_C));
			}

			tmpHash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK)] = Singleton<GameDataManager>.Instance.userData.MultiRankId;

            tmpHash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.RESULT_END)] = "1";

            tmpHash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK_POINT)] = Singleton<GameDataManager>.Instance.userData.Multi_rank_point;

            Singleton<MultiPropertyManager>.Instance.SetQuestClearStatus(tmpHash);

            // The phase goes under the literal key "P" rather than a lobbyStr key.
            tmpHash["P"] = PlayerPhase.None;

			string MultiQuestStatusStr = "";

			// Builds comma-joined "questId:status" pairs in the dictionary's enumeration order.
			// For example, quests 101 at status 2 and 102 at status 1 give "101:2,102:1", and no
			// quests give an empty string.
			foreach (KeyValuePair<string,UserMultiQuestData> data in Singleton<GameDataManager>.Instance.userMultiQuestData.Data) {
				if (MultiQuestStatusStr.Length < 1) {
					MultiQuestStatusStr = data.Value.questId.ToString() + ":" + data.Value.status.ToString();
				}
				else {
					MultiQuestStatusStr = MultiQuestStatusStr + "," + data.Value.questId.ToString() + ":" + data.Value.status.ToString();
				}
			}
			tmpHash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_MULTI_QUEST)] = MultiQuestStatusStr;

			string EventMultiQuestStatusStr = "";

			// Same format for the event multi quests.
			foreach (KeyValuePair<string, UserEventMultiQuestData> data in Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data) {
				if (EventMultiQuestStatusStr.Length < 1) {
					EventMultiQuestStatusStr = data.Value.questId.ToString() + ":" + data.Value.status.ToString();
				}
				else {
					EventMultiQuestStatusStr = EventMultiQuestStatusStr + "," + data.Value.questId.ToString() + ":" + data.Value.status.ToString();
				}
			}
			tmpHash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_EVENT_QUEST)] = EventMultiQuestStatusStr;

			PhotonNetwork.player.SetCustomProperties(tmpHash, null, false);
			// Incoming Photon messages stay queued from here until isMessageQueueRunning is set
			// true again.
			PhotonNetwork.isMessageQueueRunning = false;
		}

		/// <summary>
		/// Records the values the result screen compares against, before the request is sent: multi
		/// data, each job category's level, exp and point, soul crystals, raid boss damage, the
		/// adventure flag, the missions already achieved and the raid points held.
		/// </summary>
		void SetBeforeData(){
			Singleton<BattleResultDataManager>.Instance.SetBeforeMultiData();

            for (int i = 0; i < Singleton<GameDataManager>.Instance.jobCategoryData.Data.Count; i++) {
                BattleResultDataManager.BeforeJobData data = new BattleResultDataManager.BeforeJobData();
                data.level = Singleton<GameDataManager>.Instance.jobCategoryData.Data[i].level;
                data.exp = Singleton<GameDataManager>.Instance.jobCategoryData.Data[i].exp;
                data.point = Singleton<GameDataManager>.Instance.jobCategoryData.Data[i].point;
                // Dictionary.Add throws on a key already present, so BeforeJobDataDictionary must
                // not yet hold these job ids.
                Singleton<BattleResultDataManager>.Instance.BeforeJobDataDictionary.Add(Singleton<GameDataManager>.Instance.jobCategoryData.Data[i].id, data);
            }

            BattleResultDataManager resultData = Singleton<BattleResultDataManager>.Instance;
            GameDataManager.EventType eventType = (GameDataManager.EventType)resultData.QuestData.eventType;
            resultData.BeforeSoulCrystal = Singleton<GameDataManager>.Instance.userData.SoulCristal;
            resultData.GiveDamage = PhotonSingleton<BattleManager>.Instance.RaidBossTotalDmg;
            // While the quest is still uncleared in userQuestData: a first clear queues its story.
            resultData.IsAdventure = resultData.GetAdventure();

            // The missions achieved before the battle, from the data that CheckMissionAchievement
            // reads after it; the result screen shows up to three.
            List<int> mission = null;
            switch (resultData.GetQuestType()) {
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    mission = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.GetData(resultData.GetExperienceZoneMasterData().id.ToString());
                    break;
                case GameDataManager.QuestType.QUEST:
                    mission = Singleton<GameDataManager>.Instance.userZoneMissionData.GetData(resultData.GetZoneMasterData().id.ToString());
                    break;
                case GameDataManager.QuestType.MULTIQUEST:
                    mission = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(resultData.GetMultiQuestMasterData().id);
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    if (eventType == GameDataManager.EventType.GuildRaid) {
                        mission = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(resultData.GetDimensionQuestMasterData().id);
                    }
                    else if (eventType != GameDataManager.EventType.Raid) {
                        mission = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(resultData.GetEventMultiQuestMasterData().id);
                    }
                    break;
            }
            // Only an entry of 1 counts. Missions [1, 0] give true, false, false, and a null list,
            // as for raids and battle steps, gives three false.
            for (int i = 0; i < 3; i++) {
                resultData.MissionAchievementDictionary[i] = mission != null && i < mission.Count && mission[i] == 1;
            }

            // The raid points held, under the keys that the result screen reads them by.
            string raidKey = null;
            if (eventType == GameDataManager.EventType.Raid) {
                raidKey = resultData.QuestData.questId.ToString();
            }
            else if (eventType == GameDataManager.EventType.SmallRaid) {
                // A small raid keys its points by the raid_id of its event's master entry, not by
                // the quest.
                raidKey = CacheManager.EventMasterData[resultData.GetEventMultiQuestMasterData().event_id.ToString()].raid_id.ToString();
            }
            // The value is 0 when the event is neither kind or the user has no entry under the
            // key.
            resultData.HaveRaidPoint = raidKey != null && Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(raidKey) ? Singleton<GameDataManager>.Instance.userRaidEventData.Data[raidKey].point : 0;
		}

		/// <summary>
		/// Sends the result of a won battle, or of a raid that ran out of time (the raid's damage
		/// counts as a clear does), to the address of its quest kind, hands each part of the
		/// answer to its parser, loads the result assets and starts the result screen. An error
		/// answer ends it, as the retire result does (NetworkManager shows the error).
		/// </summary>
		public IEnumerator ResultCommunication() {
			BattleManager bm = PhotonSingleton<BattleManager>.Instance;
			GameDataManager.QuestData quest = bm.CurrentQuestData;
			BattleResultDataController result = Singleton<BattleResultDataController>.Instance;
			// Add throws on a key already present, so QueryParams must not yet hold any key added
			// below.
			Dictionary<string, string> QueryParams = bm.ResultQueryParams;
			string url = string.Empty;

			Singleton<ReturnSoloBattleManager>.Instance.BattleClear();
			SetBeforeData();

			// The cast requires MyActor to be an AllyActor; the soul count is cast to int.
			soulCount = (int)((AllyActor)bm.MyActor).GetSoulCrystalNum;
			die = bm.TotalDeathCount;

			// Always four member slots: GetUnitDeathCount(1) to (4) become members[0][die] to
			// members[3][die].
			for (int i = 0; i < 4; i++) {
				QueryParams.Add("members[" + i + "][die]", bm.GetUnitDeathCount(i + 1).ToString());
			}
			// One block of five keys per result unit, e.g. units[0][user_id], units[0][id],
			// units[0][atk], units[0][hp] and units[0][agi] for the first.
			for (int i = 0; i < bm.ResultUnitParamList.Count; i++) {
				QueryParams.Add("units[" + i + "][user_id]", bm.ResultUnitParamList[i].UserID.ToString());
				QueryParams.Add("units[" + i + "][id]", bm.ResultUnitParamList[i].UniqueUnitID.ToString());
				QueryParams.Add("units[" + i + "][atk]", bm.ResultUnitParamList[i].Atk.ToString());
				QueryParams.Add("units[" + i + "][hp]", bm.ResultUnitParamList[i].Hp.ToString());
				QueryParams.Add("units[" + i + "][agi]", bm.ResultUnitParamList[i].Agi.ToString());
			}
			QueryParams.Add("clear", "1");
			QueryParams.Add("die", die.ToString());
			QueryParams.Add("soul", soulCount.ToString());

			// A quest type not listed here adds no keys and leaves url empty, so the request goes
			// to the bare server program path.
			switch ((GameDataManager.QuestType)quest.questType) {
				case GameDataManager.QuestType.BATTLESTEP:
					QueryParams.Add("dif", quest.difficulty.ToString());
					QueryParams.Add("sid", quest.questId.ToString());
					url = battleStepUrl;
					break;
				case GameDataManager.QuestType.QUEST:
					QueryParams.Add("zid", quest.zoneId.ToString());
					// Only the first tutorial battle posts to the tutorial path.
					url = Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1() ? tutorialUrl : storyUrl;
					break;
				case GameDataManager.QuestType.MULTIQUEST:
					QueryParams.Add("qid", quest.questId.ToString());
					QueryParams.Add("pidx", quest.hostIndex.ToString());
					url = multiUrl;
					break;
				case GameDataManager.QuestType.EVENTMULTIQUEST:
					// A guild raid (event type 2000) sends the quest as qid, the others as eid.
					QueryParams.Add("room_name", Singleton<GameDataManager>.Instance.GetRoomName());
					// With questId 7 and difficulty 3, a guild raid sends qid=7 and eid=3, and any
					// other event sends qid=3 and eid=7.
					QueryParams.Add("qid", (quest.eventType == 2000 ? quest.questId : quest.difficulty).ToString());
					QueryParams.Add("eid", (quest.eventType == 2000 ? quest.difficulty : quest.questId).ToString());
					QueryParams.Add("pidx", quest.hostIndex.ToString());
					// A raid battle adds its instance and one parts_damage[key] entry per part in
					// PartsDamages, and posts to raidUrl whatever its event type.
					if (bm.IsRaidBattle) {
						QueryParams.Add("instance_id", Singleton<BattleConnectData>.Instance.raidInstanceId.ToString());
						foreach (KeyValuePair<int, long> partsDamage in bm.PartsDamages) {
							QueryParams.Add("parts_damage[" + partsDamage.Key + "]", partsDamage.Value.ToString());
						}
						url = raidUrl;
					}
					else {
						url = (quest.eventType == 2000) ? guildRaidUrl : eventUrl;
					}
					break;
				case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
					// The experience quest sends its questId as zid and its zoneId as difficulty.
					QueryParams.Add("zid", quest.questId.ToString());
					QueryParams.Add("area_id", quest.areaId.ToString());
					QueryParams.Add("difficulty", quest.zoneId.ToString());
					url = soloExperienceUrl;
					break;
			}

			// Solo battles report the job popups seen, keyed by the Job value: "2" when
			// GetJobTutorial is true for that job, else "1". With no popups, a single watch_job=0
			// is sent instead.
			if (bm.IsSoloBattle) {
				List<Job> jobPop = Singleton<BattleUIController>.Instance.GetJobPopupList();
				for (int i = 0; i < jobPop.Count; i++) {
					QueryParams.Add("watch_job[" + (int)jobPop[i] + "]", Singleton<BattleUIController>.Instance.GetJobTutorial(jobPop[i]) ? "2" : "1");
				}
				if (jobPop.Count == 0) {
					QueryParams.Add("watch_job", "0");
				}
				QueryParams.Add("change_tuto", Singleton<BattleUIController>.Instance.GetfirstPlayerDie() ? "1" : "0");
			}

			QueryParams.Add("rare_monster_num", bm.IsRareEnemyKilled ? "1" : "0");
			// The mission manager writes its own keys into the same dictionary, between
			// rare_monster_num and broken_parts.
			Singleton<BattleMissionDataManager>.Instance.SetQuery(QueryParams);
			QueryParams.Add("broken_parts", "0");
			QueryParams.Add("current_wave", bm.CurrentWave.ToString());

			// The request is polled once a frame. The using block disposes the response when it is
			// left, including through the yield break on an error.
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + url, QueryParams, true)) {
				while (!nr.IsDone) {
					yield return null;
				}

				if (nr.Error != null) {
					yield break;
				}

				JsonData data = nr.JsonData["data"];
				// Clear empties the lists SetResultItems appends to, so items from an earlier
				// result do not carry over.
				result.Clear();
				result.SetUnitBeforeData(ResultPart(data, "unit_before"), bm.IsSoloBattle);
				result.SetUnitAfterData(ResultPart(data, "unit_after"), bm.IsSoloBattle);
				// Raid battles read drop_item with the raid parser, other battles with the plain
				// one.
				if (bm.IsRaidBattle) {
					result.SetRaidEventDropItemData(ResultPart(data, "drop_item"));
				}
				else {
					result.SetDropItemData(ResultPart(data, "drop_item"));
				}
				result.SetTotalDropitemData(ResultPart(data, "total_drop_item"));
				result.SetMissionRewardData(ResultPart(data, "mission_reward"));
				result.SetRewardEffectData(ResultPart(data, "reward_effect"));
				result.SetNoContinueBonusData(ResultPart(data, "no_continue_bonus"));
				result.SetSpeedClearBonusData(ResultPart(data, "speed_clear_bonus"));
				result.SetRaidPartsData(ResultPart(data, "raid_parts"));
				result.SetDimensionMissionTreasureData(ResultPart(data, "dimension_mission"));
				result.SetDimensionClearTreasureData(ResultPart(data, "dimension_clear"));

				// The parts the code names no key for: soul, exp, multi_exp, raid_point and
				// collect_event_point (arrays of numbers, base first, then with each bonus),
				// guild_reward, event_collect_special_reward, weapon_special_reward and
				// skin_special_reward (arrays of drop items) with event_collect_special_reward_unit_id,
				// weapon_special_reward_weapon_id and skin_special_reward_skin_id.
				SetResultValues(result.soulDataList, ResultPart(data, "soul"));
				SetResultValues(result.expDataList, ResultPart(data, "exp"));
				SetResultValues(result.multiExpDataList, ResultPart(data, "multi_exp"));
				SetResultValues(result.raidPointDataList, ResultPart(data, "raid_point"));
				SetResultValues(result.collectEventPointDataList, ResultPart(data, "collect_event_point"));
				SetResultItems(result.GuildRewardList, ResultPart(data, "guild_reward"));
				SetResultItems(result.EventCollectSpecialRewardList, ResultPart(data, "event_collect_special_reward"));
				SetResultItems(result.WeaponSpecialRewardList, ResultPart(data, "weapon_special_reward"));
				SetResultItems(result.SkinSpecialRewardList, ResultPart(data, "skin_special_reward"));
				// Each ID is 0 when its key is absent.
				result.EventCollectSpecialRewardUnitID = data.KeyExists("event_collect_special_reward_unit_id") ? data["event_collect_special_reward_unit_id"].ToInt64() : 0;
				result.WeaponSpecialRewardWeaponID = data.KeyExists("weapon_special_reward_weapon_id") ? data["weapon_special_reward_weapon_id"].ToInt64() : 0;
				result.SkinSpecialRewardSkinID = data.KeyExists("skin_special_reward_skin_id") ? data["skin_special_reward_skin_id"].ToInt64() : 0;

				// The value is 0 when absent; over_message is read only when present.
				result.over_flag = data.KeyExists("over_flag") ? data["over_flag"].ToInt32() : 0;
				if (data.KeyExists("over_message")) {
					result.OverMessageData.Set(data["over_message"]);
				}
				// The quests that this clear opened; a new holder each result, as Set only appends.
				result.ReleaseMultiQuestData = new MultiRelease();
				result.ReleaseEventQuestData = new EventRelease();
				if (data.KeyExists("multi_release")) {
					result.ReleaseMultiQuestData.Set(data["multi_release"]);
				}
				if (data.KeyExists("event_release")) {
					result.ReleaseEventQuestData.Set(data["event_release"]);
				}
				// A flag is 1 only when at least one released quest name was read.
				result.ReleaseMultiQuest = result.ReleaseMultiQuestData.nameList.Count > 0 ? 1 : 0;
				result.ReleaseEventQuest = result.ReleaseEventQuestData.nameList.Count > 0 ? 1 : 0;
				// Promotion is flagged by the key's presence alone, whatever it holds.
				result.ReleasePromotionQuest = data.KeyExists("promotion_release") ? 1 : 0;
				if (result.ReleasePromotionQuest == 1) {
					result.ReleasePromotionQuestData.Set(data["promotion_release"]);
				}
			}

			// Five loads a unit (model, icon, job icon, both upper bodies), three for a guild raid
			// (no upper bodies) with its two treasure prefabs; the weapon and the rare monster
			// icon count only when there is one.
			bm.IsResultAssetLoading = true;
			// With four units, a guild raid expects 4 × 3 + 2 + 3 = 17 loads and any other battle
			// 4 × 5 + 3 = 23, before weapons and the rare monster are added.
			if (quest.eventType == 2000) {
				AddDimensionCnt();
				StartCoroutine(DimensionTreasurePreLoad());
				StartCoroutine(DimensionTreasureOpenPreLoad());
			}
			else {
				AddCnt();
			}
			// The three prefabs every result loads: fever time, multi rank and multi rank up.
			AddCntExternalFile();
			StartCoroutine(FeverTimePreLoad());
			StartCoroutine(MultiRankPreLoad());
			StartCoroutine(MultiRankUpPreLoad());

			// One unit after another, so the icon lists keep the order of ubDataList; a load that
			// timed out restarts from its popup, and the next waits until its flag is set.
			for (int i = 0; i < result.ubDataList.Count; i++) {
				yield return StartCoroutine(UnitModelLoad(i));
				while (!IsUnitModelLoad) { yield return 0; }
				// A weapon is counted before its load starts, so the expected total grows with
				// each armed unit; two armed units of four raise 23 to 25.
				if (result.ubDataList[i].weapon_id != 0) { loadCnt += 1; }
				yield return StartCoroutine(UnitWeaponLoad(i));
				while (!IsUnitWeaponLoad) { yield return 0; }
				yield return StartCoroutine(UnitIconLoad(i));
				while (!IsUnitIconLoad) { yield return 0; }
				yield return StartCoroutine(JobIconLoad(i));
				while (!IsJobIconLoad) { yield return 0; }
				// Guild raids skip both upper bodies, matching their three-per-unit count.
				if (quest.eventType != 2000) {
					yield return StartCoroutine(UnitUpperBodyMainLoad(i));
					while (!IsUnitUpperBodyMainLoad) { yield return 0; }
					yield return StartCoroutine(UnitUpperBodyAlfaLoad(i));
					while (!IsUnitUpperBodyAlfaLoad) { yield return 0; }
				}
			}
			// Counted the same way, and only when the answer names a rare monster.
			if (result.rewardEffectData.rare_monster != 0) { loadCnt += 1; }
			yield return StartCoroutine(RareMonsterIconLoad());
			while (!IsRareMonsterLoad) { yield return 0; }

			// The prefabs loaded beside them; wait until every counted load is in.
			while (loadedCnt < loadCnt) {
				yield return 0;
			}
			bm.IsResultAssetLoading = false;

			// Solo battles skip the room update entirely; UpdatePlayerHash also checks the room
			// state itself.
			if (!bm.IsSoloBattle) {
				UpdatePlayerHash();
			}

			// Runs only after every counted load is in, so the result screen starts with all its
			// assets loaded.
			PhotonSingleton<BattleResultManager>.Instance.Init();
		}

		/// <summary>
		/// A part of the result answer, or null when the answer has none (the parsers skip null).
		/// </summary>
		JsonData ResultPart(JsonData data, string key) {
			return data.KeyExists(key) ? data[key] : null;
		}

		/// <summary>
		/// Replaces a result list of numbers with the answer's array (empty when the answer has none).
		/// </summary>
		void SetResultValues(List<int> list, JsonData json) {
			list.Clear();
			for (int i = 0; json != null && i < json.Count; i++) {
				list.Add(json[i].ToInt32());
			}
		}

		/// <summary>
		/// Fills a result list of reward items (emptied by Clear) from the answer's array.
		/// </summary>
		void SetResultItems(List<DropItem> list, JsonData json) {
			for (int i = 0; json != null && i < json.Count; i++) {
				DropItem item = new DropItem();
				item.Set(json[i]);
				list.Add(item);
			}
		}

		/// <summary>
		/// Loads the unit's model with only the listed base animation and emotion IDs, then
		/// instantiates it. It keeps both the bundle and the object, the object keyed by the
		/// ubDataList entry's id. The object is moved to a far-off position until the result screen
		/// places it.
		/// </summary>
		public IEnumerator UnitModelLoad(int i) {

			IsUnitModelLoad = false;

			List<int> baseIds = new List<int> { 2 };
			List<int> emotionIds = new List<int> { 1001 };
			UnitAssetPath unitAsset = new UnitAssetPath((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id, (int)Singleton<BattleResultDataController>.Instance.ubDataList[i].skin_id);
			UnitBundle unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndEmotion(unitAsset, baseIds, emotionIds, false);

			while (!unit.IsDone) {
				yield return 0;
			}

			if (!unit.IsTimeout) {
				// A timed-out attempt adds nothing here, so a retry cannot add the same id twice;
				// two entries sharing an id would make Dictionary.Add throw.
				Singleton<BattleResultDataManager>.Instance.unitModelList.Add(unit);
				GameObject unitObj = unit.InstantiateModel(true);
				Singleton<BattleResultDataManager>.Instance.unitModelDictionary.Add(Singleton<BattleResultDataController>.Instance.ubDataList[i].id, unitObj);
				unitObj.transform.localPosition = new Vector3(99999, 99999, 0);

				loadedCnt += 1;
				IsUnitModelLoad = true;
			}
			else {
				// The flag stays false. The popup's first action restarts this load for the same
				// index, and its second returns to the logo.
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
					StartCoroutine(UnitModelLoad(i));
				}, GoBackLogo);
			}
		}

		/// <summary>
		/// Loads the weapon of ubDataList[i], instantiates it and parents it at the origin of that
		/// unit's model, so it moves with the model. A weapon_id of 0 sets the flag with nothing
		/// loaded or counted, matching the caller's count.
		/// </summary>
		public IEnumerator UnitWeaponLoad(int i) {

			IsUnitWeaponLoad = false;

			if (Singleton<BattleResultDataController>.Instance.ubDataList[i].weapon_id != 0) {
				int weapon_id = ((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].weapon_id).Complete(4).ToInt32();
				WeaponBundle weaponBundle = Singleton<UnitLoader>.Instance.LoadWeapon(weapon_id);

				while (!weaponBundle.IsDone) {
					yield return 0;
				}

				if (!weaponBundle.IsTimeout) {
					GameObject unitWeapon = (GameObject)Instantiate(weaponBundle.WeaponAsset);
					// The lookup needs UnitModelLoad to have succeeded for this index, which the
					// caller's wait ensures; a missing key throws.
					GameObject model = Singleton<BattleResultDataManager>.Instance.unitModelDictionary[Singleton<BattleResultDataController>.Instance.ubDataList[i].id];
					unitWeapon.transform.SetParent(model.transform);
					unitWeapon.transform.localPosition = Vector3.zero;
					Singleton<BattleResultDataManager>.Instance.unitWeaponDictionary.Add(Singleton<BattleResultDataController>.Instance.ubDataList[i].id, unitWeapon);

					loadedCnt += 1;
					IsUnitWeaponLoad = true;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(UnitWeaponLoad(i));
					}, GoBackLogo);
				}
			}
			else {
				IsUnitWeaponLoad = true;
			}
		}

		/// <summary>
		/// Loads the icon texture for the unit and skin and appends it to unitIconList, so the list
		/// follows the order in which the caller runs the units.
		/// </summary>
		IEnumerator UnitIconLoad(int i){
			IsUnitIconLoad = false;

			UnitAssetPath unitAsset = new UnitAssetPath((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id, (int)Singleton<BattleResultDataController>.Instance.ubDataList[i].skin_id);
			string url = GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(unitAsset);
			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					Singleton<BattleResultDataManager>.Instance.unitIconList.Add((Texture)nr.AssetBundle);
					IsUnitIconLoad = true;
					loadedCnt += 1;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(UnitIconLoad(i));
					}, GoBackLogo);
				}
			}
		}

		/// <summary>
		/// Loads the icon of the rare monster the answer names and appends it to unitIconList after
		/// the unit icons. With rare_monster 0 it only sets the flag and counts nothing, matching
		/// the caller's count.
		/// </summary>
		IEnumerator RareMonsterIconLoad(){

			if (Singleton<BattleResultDataController>.Instance.rewardEffectData.rare_monster == 0) {
				IsRareMonsterLoad = true;
				yield break;
			}

			IsRareMonsterLoad = false;

			string url = "/Image/icon/Monster/mm" + ((int)Singleton<BattleResultDataController>.Instance.rewardEffectData.rare_monster_id).Complete(4) + "_tex";
			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					Singleton<BattleResultDataManager>.Instance.unitIconList.Add((Texture)nr.AssetBundle);
					IsRareMonsterLoad = true;
					loadedCnt += 1;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(RareMonsterIconLoad());
					}, GoBackLogo);
				}
			}
		}


		/// <summary>
		/// Loads the small job icon for the job_id the unit master data gives this unit, appending
		/// it to jobIconList in unit order.
		/// </summary>
		IEnumerator JobIconLoad(int i){

			IsJobIconLoad = false;

			string url = "/Image/icon/job_mini/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.UnitMasterData[Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id.ToString()].job_id) + "_mini_tex";

			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					Singleton<BattleResultDataManager>.Instance.jobIconList.Add((Texture)nr.AssetBundle);
                    loadedCnt += 1;
					IsJobIconLoad = true;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(JobIconLoad(i));
					}, GoBackLogo);
				}
			}
		}

		/// <summary>
		/// Loads the unit's upper-body bundle for its unit and skin; success only counts the load
		/// and sets the flag.
		/// </summary>
		IEnumerator UnitUpperBodyMainLoad(int i){
			IsUnitUpperBodyMainLoad = false;

			UnitAssetPath unitAsset = new UnitAssetPath((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id, (int)Singleton<BattleResultDataController>.Instance.ubDataList[i].skin_id);
			string url = GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset);

			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					loadedCnt += 1;
					IsUnitUpperBodyMainLoad = true;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(UnitUpperBodyMainLoad(i));
					}, GoBackLogo);
				}
			}

		}

		/// <summary>
		/// Works as UnitUpperBodyMainLoad does, for the path GetAlfaUnitUpperBodyAssetPath gives.
		/// </summary>
		IEnumerator UnitUpperBodyAlfaLoad(int i){
			IsUnitUpperBodyAlfaLoad = false;

			UnitAssetPath unitAsset = new UnitAssetPath((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id, (int)Singleton<BattleResultDataController>.Instance.ubDataList[i].skin_id);
			string url = GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset);

			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					loadedCnt += 1;
					IsUnitUpperBodyAlfaLoad = true;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(UnitUpperBodyAlfaLoad(i));
					}, GoBackLogo);
				}
			}
		}

		/// <summary>
		/// Loads a guild raid treasure prefab into DimensionTreasurePre. It is started beside the
		/// unit loads, counted among AddDimensionCnt's two extra loads, and awaited through
		/// loadedCnt.
		/// </summary>
		IEnumerator DimensionTreasurePreLoad(){
			IsDimensionTreasurePre = false;

			string url = "/Image/Ui_bg/Object/bo0005_pre";

			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					Singleton<BattleResultDataManager>.Instance.DimensionTreasurePre = (GameObject)nr.AssetBundle;
					loadedCnt += 1;
					IsDimensionTreasurePre = true;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(DimensionTreasurePreLoad());
					}, GoBackLogo);
				}
			}
		}

		/// <summary>
		/// The second guild raid prefab, stored in DimensionTreasureOpenPre and awaited the same
		/// way.
		/// </summary>
		IEnumerator DimensionTreasureOpenPreLoad(){
			IsDimensionTreasureOpenPre = false;

			string url = "/Production/UI/pu0011_pre";

			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					Singleton<BattleResultDataManager>.Instance.DimensionTreasureOpenPre = (GameObject)nr.AssetBundle;
					loadedCnt += 1;
					IsDimensionTreasureOpenPre = true;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(DimensionTreasureOpenPreLoad());
					}, GoBackLogo);
				}
			}
		}

		/// <summary>
		/// Loads the fever time prefab into FeverTimePre for every result; it is one of the three
		/// loads AddCntExternalFile adds.
		/// </summary>
		IEnumerator FeverTimePreLoad(){
			IsFeverTimePreLoad = false;

			string url = "/Production/UI/pu0030_pre";

			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					Singleton<BattleResultDataManager>.Instance.FeverTimePre = (GameObject)nr.AssetBundle;
					loadedCnt += 1;
					IsFeverTimePreLoad = true;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(FeverTimePreLoad());
					}, GoBackLogo);
				}
			}
		}

		/// <summary>
		/// Loads the multi rank prefab into MultiRankPre, counted and awaited as FeverTimePreLoad
		/// is.
		/// </summary>
		IEnumerator MultiRankPreLoad(){
			IsMultiRankPreLoad = false;

			string url = "/Image/Ui_bg/Object/bo0007_pre";

			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					Singleton<BattleResultDataManager>.Instance.MultiRankPre = (GameObject)nr.AssetBundle;
					loadedCnt += 1;
					IsMultiRankPreLoad = true;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(MultiRankPreLoad());
					}, GoBackLogo);
				}
			}
		}

		/// <summary>
		/// Loads the multi rank up prefab into MultiRankUpPre, counted and awaited the same way.
		/// </summary>
		IEnumerator MultiRankUpPreLoad(){
			IsMultiRankUpLoad = false;

			string url = "/Production/UI/pu0028_pre";

			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false, false, 0, string.Empty)) {

				while (!nr.IsDone) {
					yield return 0;
				}

				if (nr.Error == null) {
					Singleton<BattleResultDataManager>.Instance.MultiRankUpPre = (GameObject)nr.AssetBundle;
					loadedCnt += 1;
					IsMultiRankUpLoad = true;
				}
				else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate() {
						StartCoroutine(MultiRankUpPreLoad());
					}, GoBackLogo);
				}
			}
		}

		/// <summary>
		/// Five loads per unit: model, icon, job icon and the two upper bodies. It assigns rather
		/// than adds, so it must come before every other change to loadCnt.
		/// </summary>
		void AddCnt(){
			loadCnt = Singleton<BattleResultDataController>.Instance.ubDataList.Count * 5;
		}

		/// <summary>
		/// Three loads per unit without upper bodies, plus the two treasure prefabs; three units
		/// give 11.
		/// </summary>
		void AddDimensionCnt(){
			loadCnt = Singleton<BattleResultDataController>.Instance.ubDataList.Count * 3;
			loadCnt += 2;
		}

		/// <summary>
		/// Adds the fever time, multi rank and multi rank up prefabs on top of the per-unit count.
		/// </summary>
		void AddCntExternalFile(){
			loadCnt += 3;
		}

		/// <summary>
		/// The popups' second action; it runs GameSceneManager's GoBackLogo coroutine on this
		/// component.
		/// </summary>
		void GoBackLogo() {
			StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
		}
	}

}
