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

	static string Member(int id) => "{\"id\":\"" + id + "\",\"user_id\":\"5\",\"unit_id\":\"" + Unit + "\",\"level\":\"3\",\"exp\":\"10\",\"max_level\":\"40\",\"skin_id\":\"0\",\"awakening\":\"0\"}";

	// A solo story battle on the last of its two waves: the player's unit and an NPC ally against one enemy, which falls;
	// the local server answers the story result with `answer`. Returns the request as sent.
	Func<string> WinLastWave(TestServer server, string answer)
	{
		GameDataManager.Instance.SetServerPath(LitJson.JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));  // from the app check
		string sent = null;
		server.On("api/quest/story/result", body => { sent = Uri.UnescapeDataString(body); return answer; });
		bm.IsSoloBattle = true;
		GameDataManager.Instance.SetData(LitJson.JsonMapper.ToObject("{\"data\":{\"user_data\":{\"user_party\":[{\"id\":\"0\",\"name\":\"A\",\"leader_index\":2,"
			+ "\"unit01_id\":\"11\",\"unit02_id\":\"12\",\"unit03_id\":\"0\",\"unit04_id\":\"0\"}]}}}"));  // the party led by its second unit, from the login
		bm.BattleUI = new GameObject("BattleUI");
		var menu = Singleton<BattleUIController>.Instance.BattleMenuObj = new GameObject("BattleMenu").AddComponent<BattleMenuController>();
		typeof(BattleMenuController).GetField("ContentsObject", Any).SetValue(menu, new GameObject("Contents", typeof(RectTransform)));
		bm.BackgroundAnimator = new GameObject("Background", typeof(Animator)).GetComponent<Animator>();
		bm.BackgroundGenerator = bm.BackgroundAnimator.gameObject.AddComponent<BackgroundGenerator>();
		var fx = Singleton<BattleEffectManager>.Instance;
		fx.ProductionDic[ProductionType.StageClear] = new GameObject("StageClear", typeof(RectTransform));
		fx.BattleResult = new GameObject("BattleResult");  // the result prefab
		var master = BattleMasterDataManager.Instance;
		master.Wave = new BattleWave();
		master.Wave.Waves[1] = master.Wave.Waves[2] = new Wave();
		bm.CurrentWave = 2;
		AllyData(Unit, UnitSkill(0, 0, 100, 10, 10, StatusAilment.NONE, 0), new EnchantMasterDataModel[0]);
		master.UltDictionary[0] = new Dictionary<int, Skill> { { 0, new Skill { Root = new BattleSkillParams { RecastTime = 900 } } } };
		master.AllyUnitIDList.Add(Unit);
		for (int slot = 2; slot >= 1; slot--)
		{
			AllyActor ally = NewAlly();
			ally.photonView.viewID = PhotonNetwork.AllocateViewID();
			PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[ally.photonView.viewID] = slot;
			ally.BuildUnit(Unit);
			ally.RegisterActorObj(slot == 1 ? 5 : 0, Unit, slot == 2);
			master.ResultInfoList.Insert(0, new BattleMasterDataManager.ResultInfoIDs { UserID = slot == 1 ? 5 : 0, UnitID = Unit, UniqueUnitID = 10 + slot });
			bm.MyActor = ally;
		}
		((AllyActor)bm.MyActor).GetSoulCrystalNum = 120;
		bm.SetUnitDeathCount(2, 1);
		EnemyData(Enemy1, "Slime", 300, new MonsterResistDataModel { id = Enemy1 }, Model());
		EnemyActor enemy = NewEnemy(null);
		enemy.photonView.viewID = PhotonNetwork.AllocateViewID();
		enemy.BuildUnit(Enemy1);
		enemy.Die();
		return () => sent;
	}

	[Fact]
	public void WonStoryBattleSendsItsClearAndFillsTheResultListsFromTheAnswer()
	{
		using var server = new TestServer();
		Func<string> sent = WinLastWave(server, "{\"returnCode\":\"0\",\"data\":{\"unit_before\":[" + Member(11) + "," + Member(12) + "],"
			+ "\"mission_reward\":[{\"asset_type_id\":\"9\",\"asset_id\":\"1\",\"asset_count\":\"3\"}],\"reward_effect\":{\"soul\":2}}}");
		var result = Singleton<BattleResultDataController>.Instance;
		StepUntil(() => result.ubDataList.Count > 0, 1200);
		Assert.Contains("members[0][die]=0&members[1][die]=1", sent());
		Assert.Contains("units[0][user_id]=5&units[0][id]=11&units[0][atk]=400&units[0][hp]=3000&units[0][agi]=50", sent());
		Assert.Contains("clear=1&die=0&soul=120", sent());
		Assert.Contains("zid=31", sent());
		Assert.Equal(new long[] { 12, 11 }, result.ubDataList.ConvertAll(u => u.id));
		Assert.Equal(3, result.mrDataList[0].asset_count);
		Assert.Equal(2, result.rewardEffectData.soul);
	}

	[Fact]
	public void ErrorAnswerToTheClearEndsItAsTheRetireResultDoes()
	{
		using var server = new TestServer();
		Func<string> sent = WinLastWave(server, "{\"returnCode\":\"1\",\"data\":{\"error\":\"E1\",\"unit_before\":[" + Member(11) + "]}}");
		StepUntil(() => sent() != null, 1200);
		Host.Step(30);
		Assert.Empty(Singleton<BattleResultDataController>.Instance.ubDataList);  // nothing of an error answer is taken
		Assert.False(bm.IsResultAssetLoading);
	}
}
