// Tests of the battle result: a won battle reports its clear to the server and fills the result screen's lists from the answer.
using System;
using System.Collections.Generic;
using Battle;
using UnityEngine;
using Xunit;

public class BattleResultTests : BattleWorld
{
	const int Enemy1 = 9201, Unit = 121;

	public BattleResultTests() : base(questStart: true) { }

	/// <summary>
	/// A unit_before entry with its numbers sent as strings; ids 11 and 12 are the party's
	/// unit01_id and unit02_id.
	/// </summary>
	static string Member(int id) => "{\"id\":\"" + id + "\",\"user_id\":\"5\",\"unit_id\":\"" + Unit + "\",\"level\":\"3\",\"exp\":\"10\",\"max_level\":\"40\",\"skin_id\":\"0\",\"awakening\":\"0\"}";

	// The battle scene's parts that the end of a battle reads, with the player's unit's data; the local server answers
	// `path` with `answer`. Returns the request as sent.
	Func<string> EndScene(TestServer server, string path, string answer)
	{
		GameDataManager.Instance.SetServerPath(LitJson.JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));  // from the app check
		string sent = null;
		// The body is unescaped so assertions can match keys such as members[0][die] with plain
		// brackets.
		server.On(path, body => { sent = Uri.UnescapeDataString(body); return answer; });
		bm.BattleUI = new GameObject("BattleUI");
		var menu = Singleton<BattleUIController>.Instance.BattleMenuObj = new GameObject("BattleMenu").AddComponent<BattleMenuController>();
		// The private ContentsObject field is set by reflection.
		typeof(BattleMenuController).GetField("ContentsObject", Any).SetValue(menu, new GameObject("Contents", typeof(RectTransform)));
		bm.BackgroundAnimator = new GameObject("Background", typeof(Animator)).GetComponent<Animator>();
		bm.BackgroundGenerator = bm.BackgroundAnimator.gameObject.AddComponent<BackgroundGenerator>();
		Singleton<BattleEffectManager>.Instance.BattleResult = new GameObject("BattleResult");  // the result prefab
		var master = BattleMasterDataManager.Instance;
		AllyData(Unit, UnitSkill(0, 0, 100, 10, 10, StatusAilment.NONE, 0), new EnchantMasterDataModel[0]);
		master.UltDictionary[0] = new Dictionary<int, Skill> { { 0, new Skill { Root = new BattleSkillParams { RecastTime = 900 } } } };
		master.AllyUnitIDList.Add(Unit);
		// Read through a closure: it stays null until the request reaches the server, which is
		// what the tests wait on.
		return () => sent;
	}

	// The unit in `slot` of the player (user 5) or of an NPC, with its result ids; it becomes MyActor.
	void Ally(int slot, bool npc)
	{
		AllyActor ally = NewAlly();
		// A fresh view id keeps this ally's PlayerNumbers entry apart from the other ally's.
		ally.photonView.viewID = PhotonNetwork.AllocateViewID();
		PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[ally.photonView.viewID] = slot;
		ally.BuildUnit(Unit);
		ally.RegisterActorObj(npc ? 0 : 5, Unit, npc);
		// Inserted at the front, so the ally added last comes first: WinLastWave adds slot 2, then
		// slot 1, giving [slot 1, slot 2]. UniqueUnitID 10 + slot gives the ids 11 and 12.
		BattleMasterDataManager.Instance.ResultInfoList.Insert(0, new BattleMasterDataManager.ResultInfoIDs { UserID = npc ? 0 : 5, UnitID = Unit, UniqueUnitID = 10 + slot });
		// The last ally built is MyActor, so the player's must be built after the NPC's.
		bm.MyActor = ally;
	}

	// A solo story battle on the last of its two waves: the player's unit and an NPC ally against one enemy, which falls;
	// the player holds 300 soul crystals and the first of the zone's missions. Returns the request as sent.
	Func<string> WinLastWave(TestServer server, string answer)
	{
		Func<string> sent = EndScene(server, "api/quest/story/result", answer);
		bm.IsSoloBattle = true;
		GameDataManager.Instance.SetData(LitJson.JsonMapper.ToObject("{\"data\":{\"user_data\":{\"user_party\":[{\"id\":\"0\",\"name\":\"A\",\"leader_index\":2,"
			+ "\"unit01_id\":\"11\",\"unit02_id\":\"12\",\"unit03_id\":\"0\",\"unit04_id\":\"0\"}],\"user_zone_mission\":{\"31\":[1,0,0]}}}}"));  // the party led by its second unit, from the login
		// Maps this quest to zone 31, which is sent as zid and keys user_zone_mission.
		CacheManager.ZoneMasterData[bm.CurrentQuestData.difficulty.ToString()] = new Dictionary<string, ZoneDataModel> { { bm.CurrentQuestData.questId.ToString(), new ZoneDataModel { id = 31 } } };
		((UniRx.ReactiveProperty<long>)typeof(UserDataController).GetField("soulCristal", Any).GetValue(UserDataController.Instance)).Value = 300;
		Singleton<BattleEffectManager>.Instance.ProductionDic[ProductionType.StageClear] = new GameObject("StageClear", typeof(RectTransform));
		var master = BattleMasterDataManager.Instance;
		master.Wave = new BattleWave();
		// Both waves share one Wave. Wave 2 being current makes the enemy's fall the end of the
		// battle.
		master.Wave.Waves[1] = master.Wave.Waves[2] = new Wave();
		bm.CurrentWave = 2;
		Ally(2, npc: true);
		Ally(1, npc: false);
		((AllyActor)bm.MyActor).GetSoulCrystalNum = 120;
		// Slot 2, the NPC, has died once. It is sent as members[1][die]=1.
		bm.SetUnitDeathCount(2, 1);
		EnemyData(Enemy1, "Slime", 300, new MonsterResistDataModel { id = Enemy1 }, Model());
		EnemyActor enemy = NewEnemy(null);
		enemy.photonView.viewID = PhotonNetwork.AllocateViewID();
		enemy.BuildUnit(Enemy1);
		// The fall of the last enemy on the last wave starts the result request.
		enemy.Die();
		return sent;
	}

	[Fact]
	public void WonStoryBattleSendsItsClearAndFillsTheResultListsFromTheAnswer()
	{
		using var server = new TestServer();
		Func<string> sent = WinLastWave(server, "{\"returnCode\":\"0\",\"data\":{\"user_data\":{\"user_zone_mission\":{\"31\":[1,1,0]}},\"unit_before\":[" + Member(11) + "," + Member(12) + "],"
			+ "\"mission_reward\":[{\"asset_type_id\":\"9\",\"asset_id\":\"1\",\"asset_count\":\"3\"}],\"reward_effect\":{\"soul\":2,\"matching\":[{\"num\":\"2\",\"user\":[],\"assets\":[]}]},"
			+ "\"soul\":[40,80],\"exp\":[100,150,300],\"over_flag\":\"1\",\"over_message\":{\"title\":\"Full\",\"detail\":\"Sent to the gift box\"}}}");
		var result = Singleton<BattleResultDataController>.Instance;
		// The answer's matching entry must replace this one. The list ends with a single entry.
		result.matchingList.Add(new MatchingData());  // the last battle's
		StepUntil(() => result.ubDataList.Count > 0, 1200);
		Assert.Contains("members[0][die]=0&members[1][die]=1", sent());
		Assert.Contains("units[0][user_id]=5&units[0][id]=11&units[0][atk]=400&units[0][hp]=3000&units[0][agi]=50", sent());
		// soul is the player's GetSoulCrystalNum, 120. die=0 because the player's unit never died.
		Assert.Contains("clear=1&die=0&soul=120", sent());
		Assert.Contains("zid=31", sent());
		// unit_before lists 11, then 12. The list puts 12, the party's leader, first.
		Assert.Equal(new long[] { 12, 11 }, result.ubDataList.ConvertAll(u => u.id));
		Assert.Equal(3, result.mrDataList[0].asset_count);
		Assert.Equal(2, result.rewardEffectData.soul);
		Assert.Equal(2, Assert.Single(result.matchingList).num);
		Assert.Equal(new[] { 40, 80 }, result.soulDataList);
		Assert.Equal(new[] { 100, 150, 300 }, result.expDataList);
		Assert.Equal(1, result.over_flag);
		Assert.Equal("Sent to the gift box", result.OverMessageData.detail);
		var data = Singleton<BattleResultDataManager>.Instance;
		// The holding before the battle, 300, without the 120 gained.
		Assert.Equal(300, data.BeforeSoulCrystal);
		// The missions as held before: the login gave [1,0,0]. The answer's [1,1,0] marks mission
		// 1 as achieved now.
		Assert.Equal(new[] { true, false, false }, new[] { data.MissionAchievementDictionary[0], data.MissionAchievementDictionary[1], data.MissionAchievementDictionary[2] });
		Assert.True(data.CheckMissionAchievement(1));  // achieved in this battle
		// There is no adventure data for this quest, so no story follows.
		Assert.False(data.CheckAdventurePart());
	}

	[Fact]
	public void FirstClearOfAQuestWithAnAfterBattleStoryGoesOnToTheStory()
	{
		using var server = new TestServer();
		bm.CurrentQuestData.questId = 4101;
		bm.CurrentQuestData.difficulty = 1;
		// Entry "2" (id 12, bef_aft 1) is the one the asserts expect as the story after the
		// battle.
		CacheManager.AdventureMasterData["4101"] = new Dictionary<string, AdventureDataModel> { { "1", new AdventureDataModel { id = 11 } }, { "2", new AdventureDataModel { id = 12, bef_aft = 1 } } };
		WinLastWave(server, "{\"returnCode\":\"0\",\"data\":{\"user_data\":{\"user_quest\":{\"1\":{\"4101\":\"1\"}}},\"unit_before\":[" + Member(11) + "],\"reward_effect\":{}}}");  // now cleared
		StepUntil(() => Singleton<BattleResultDataController>.Instance.ubDataList.Count > 0, 1200);
		// The cache is shared. Removing the entry before the asserts shows the choice was already
		// made when the answer came.
		CacheManager.AdventureMasterData.Remove("4101");
		Assert.True(Singleton<BattleResultDataManager>.Instance.CheckAdventurePart());
		Assert.Equal(12, PlayerPrefs.GetInt(UserDataController.Instance.Id + "ScenarioId"));
	}

	[Fact]
	public void RaidEndedByItsTimePostsItsResultWithTheDamageGiven()
	{
		using var server = new TestServer();
		Func<string> sent = EndScene(server, "api/quest/event/raid/result", "{\"returnCode\":\"1\",\"data\":{\"error\":\"E1\"}}");
		bm.CurrentQuestData = new GameDataManager.QuestData { questType = (int)GameDataManager.QuestType.EVENTMULTIQUEST, eventType = (int)GameDataManager.EventType.Raid, questId = 30, difficulty = 2 };
		bm.IsRaidBattle = true;
		GameDataManager.Instance.SetData(LitJson.JsonMapper.ToObject("{\"data\":{\"user_data\":{\"user_raid_event\":[{\"event_id\":\"30\",\"point\":\"500\"}]}}}"));
		Singleton<BattleEffectManager>.Instance.ProductionDic[ProductionType.TimeUp] = new GameObject("TimeUp", typeof(RectTransform));
		Ally(1, npc: false);
		// Part 2 went from 5000 to 3200 HP: 5000 − 3200 = 1800, sent as parts_damage[2] and kept
		// as GiveDamage.
		bm.StartRaidBossHealth[2] = 5000;
		bm.RaidBossHealth[2] = 3200;
		bm.StartRaidBossRemainTotalHP = 5000;
		bm.RaidBossRemainTotalHP = 3200;
		PhotonNetwork.CreateRoom("R");
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "QC", "0" } });
		typeof(BattleManager).GetMethod("TimeOver", Any).Invoke(bm, null);  // the raid timer's end
		StepUntil(() => sent() != null, 1200);
		Assert.Contains("units[0][user_id]=5&units[0][id]=11", sent());
		Assert.Contains("clear=1", sent());
		// qid carries the quest's difficulty, 2.
		Assert.Contains("qid=2&eid=30&pidx=0&instance_id=0&parts_damage[2]=1800", sent());
		var data = Singleton<BattleResultDataManager>.Instance;
		Assert.Equal(1800, data.GiveDamage);
		// The raid points come from user_raid_event's point.
		Assert.Equal(500, data.HaveRaidPoint);
	}

	[Fact]
	public void ErrorAnswerToTheClearEndsItAsTheRetireResultDoes()
	{
		using var server = new TestServer();
		Func<string> sent = WinLastWave(server, "{\"returnCode\":\"1\",\"data\":{\"error\":\"E1\",\"unit_before\":[" + Member(11) + "]}}");
		StepUntil(() => sent() != null, 1200);
		// Extra frames let anything run after the answer before the asserts check that nothing was
		// taken.
		Host.Step(30);
		Assert.Empty(Singleton<BattleResultDataController>.Instance.ubDataList);  // nothing of an error answer is taken
		Assert.False(bm.IsResultAssetLoading);
	}
}
