using System;
using System.Collections.Generic;
using System.Reflection;
using Battle;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleProbe : GameTest
{
	readonly ITestOutputHelper o;
	public BattleProbe(ITestOutputHelper o) { this.o = o; }

	static EnemyActor Enemy(int id, int hp, int atk)
	{
		CacheManager.MonsterMasterData[id.ToString()] = new MonsterDataModel { id = id, base_id = id, hp = hp, atk = atk, break_gauge = 100, barrier = 100 };
		CacheManager.MonsterBaseMasterData[id.ToString()] = new MonsterBaseDataModel { id = id, name = "m" + id, size = 1 };
		CacheManager.MonsterPartsMasterData[id.ToString()] = new Dictionary<string, MonsterPartsDataModel> { { "1", new MonsterPartsDataModel { id = id, parts_id = 1, damage = 100, break_ = 100 } } };
		CacheManager.MonsterResistMasterData[id.ToString()] = new MonsterResistDataModel { id = id, fire_resist = -50 };
		var go = new GameObject("Enemy" + id, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(EnemyActorStatus), typeof(EnemyActorSkill), typeof(EnemyActorAI));
		var a = go.AddComponent<EnemyActor>();
		CacheManager.MonsterAiBaseMasterData["0"] = new MonsterAiBaseDataModel(); CacheManager.MonsterAIMasterData["0"] = new MonsterAIDataModel();
		BattleMasterDataManager.Instance.EnemySkillIDs[id] = new List<int>();
		BattleMasterDataManager.Instance.EnemyModels[id] = Bundle();
		a.BuildUnit(id);
		return a;
	}

	static UnitBundle Bundle()
	{
		var b = new UnitBundle { UnitAsset = new GameObject("model", typeof(Animation)) };
		foreach (UnitAnimName n in Enum.GetValues(typeof(UnitAnimName))) b.AnimClipDictionary[n] = new AnimationClip();
		return b;
	}

	static void Fill<T>(Dictionary<T, UnityEngine.Object> d) where T : struct, Enum
	{
		foreach (T id in Enum.GetValues(typeof(T))) d[id] = new GameObject(id.ToString());
	}

	[Fact]
	public void Probe()
	{
		Application.logMessageReceived += (m, t, ty) => o.WriteLine(ty + " " + m + "\n" + t);
		PhotonNetwork.offlineMode = true;
		var root = new GameObject("GameManager") { tag = "GameController" };
		var data = new GameObject("Data"); data.transform.SetParent(root.transform); data.AddComponent<UserUnitDataController>();
		new GameObject("UIController").transform.SetParent(root.transform);
		new GameObject("Atom").AddComponent<Atom>();
		root.AddComponent<GameManager>();
		Host.Step(2);
		o.WriteLine("---- world up");
		Singleton<BattleUIController>.Instance.UIControllerObj = new GameObject("UI"); Singleton<BattleUIController>.Instance.UIControllerObj.SetActive(false);
		PhotonSingleton<HitsCounter>.Instantiate(); Host.Step();
		var fxm = Singleton<BattleEffectManager>.Instance;
		Fill(fxm.CommonEffects); Fill(fxm.HitEffects); Fill(fxm.BuffInEffects); Fill(fxm.BuffLoopEffects); Fill(fxm.DebuffInEffects); Fill(fxm.DebuffLoopEffects); Fill(fxm.DebuffOutEffects);
		var bm = PhotonSingleton<BattleManager>.Instance;
		bm.Friends = new GameObject("Friends").transform; bm.Enemies = new GameObject("Enemies").transform;
		fxm.EnemyCirclePrefab = new GameObject("circle");
		BattleMasterDataManager.Instance.AllyBaseAnimations[1] = new GameObject("base", typeof(Animation));
		var e = Enemy(9001, 5000, 100);
		CacheManager.UnitMasterData["101"] = new UnitDataModel { id = 101, name = "u", job_id = 1, hp = 3000, atk = 400, agi = 50, rarity = 1 };
		CacheManager.JobMasterData["1"] = new JobDataModel(); CacheManager.UnitRegistMasterData["101"] = new UnitRegistDataModel();
		var fx = new GameObject("Skill1"); var a1 = new GameObject("A", typeof(SkillColliderParams)); a1.transform.SetParent(fx.transform); new GameObject("hit", typeof(BoxCollider2D)).transform.SetParent(a1.transform);
		var skill = new Skill { SkillID = 1, Root = new BattleSkillParams { ID = 1, Damage = 1, RecastTime = 60, Hate = 100 }, Details = new List<BattleSkillDetail> { new BattleSkillDetail { HitIndex = 1, SkillType = 0, HitType = 0, DamageValue = 100, HateValue = 100, Element = Element.Fire, AtkElement = AtkElement.Slash } }, Command = new List<Command> { Command.SpecialAttack }, EffectAsset = fx, SubRole = Role.ALL };
		BattleMasterDataManager.Instance.AllySkillDictionary[0L] = new Dictionary<int, Dictionary<int, Skill>> { { 101, new Dictionary<int, Skill> { { 1, skill } } } };
		var ago = new GameObject("Ally", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(AllyActorStatus), typeof(AllyActorSkill), typeof(AllyActorAI), typeof(AllyActorSynchronizer));
		var al = ago.AddComponent<AllyActor>();
		BattleMasterDataManager.Instance.AllySkillIDs[0] = new Dictionary<int, List<int>> { { 101, new List<int> { 1 } } };
		BattleMasterDataManager.Instance.AllyModels[al.UserID] = new Dictionary<int, UnitBundle> { { 101, Bundle() } };
		BattleSyncDataManager.Instance.PlayerNumbers[al.photonView.viewID] = 1;
		al.BuildUnit(101);
		PhotonSingleton<BattleManager>.Instance.InBattle = true;
		al.Action(skill);
		o.WriteLine("---- acted; effect " + al.Skill.CurrentSkillEffect);
		var child = al.Skill.CurrentSkillEffect.transform.Find("A");
		o.WriteLine("layer " + child.Find("hit").gameObject.layer);
		child.SetParent(null); child.gameObject.SetActive(true);
		child.GetComponent<SkillColliderParams>().CopySkillParams(al.Skill.CurrentSkillEffect.GetComponent<SkillParams>());
		typeof(Actor).GetMethod("OnTriggerEnter2D", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(e, new object[] { child.Find("hit").GetComponent<Collider2D>() });
		Host.Step(3);
		o.WriteLine("enemy hp " + (int)e.Status.RemainHP + " can cast " + al.Skill.CanCast(skill));
	}
}
