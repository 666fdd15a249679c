// Tests of the battle against enemies: boss hit parts and the skills tied to them, drops, the retire result, status ailments, hate, gimmicks, resume.
using System;
using System.Collections.Generic;
using System.Reflection;
using Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleEnemyTests : BattleWorld
{
	const int Enemy1 = 9101, Unit = 111;

	public BattleEnemyTests() : base(questStart: true) { }

	// An enemy of 5000 HP, weak to fire (-50); with part2 its model has a hit part "2" (a collider child; the model's
	// Animator plays part breaks) taking 200% damage, with 10% of the HP as durability, broken by slash hits.
	static EnemyActor Enemy(Type status = null, int hp = 5000, bool part2 = false)
	{
		EnemyData(Enemy1, "Golem", hp, new MonsterResistDataModel { id = Enemy1, fire_resist = -50, break_flag = 1 }, part2 ? Model("2") : Model(),
			part2 ? new[] { new MonsterPartsDataModel { id = Enemy1, parts_id = 2, damage = 200, break_ = 100, hitpoint = 10 } } : new MonsterPartsDataModel[0]);
		var enemy = NewEnemy(status);
		enemy.photonView.viewID = PhotonNetwork.AllocateViewID();  // as PhotonNetwork.Instantiate gives each actor
		enemy.BuildUnit(Enemy1);
		return enemy;
	}

	static Skill Skill(int damage = 100, StatusAilment ailment = StatusAilment.NONE, int stack = 0)
	{
		return UnitSkill(0, 0, damage, 10, 10, ailment, stack);
	}

	// A level-1 Swordman with 3000 HP and 400 attack in player slot `slot`; its job ability gives it the listed traits.
	static AllyActor Ally(Skill skill, int slot = 1, params EnchantMasterDataModel[] traits)
	{
		AllyData(Unit, skill, traits);
		BattleMasterDataManager.Instance.UltDictionary[0] = new Dictionary<int, Skill> { { 0, new Skill { Root = new BattleSkillParams { RecastTime = 900 } } } };
		var ally = NewAlly();
		ally.photonView.viewID = PhotonNetwork.AllocateViewID();
		PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[ally.photonView.viewID] = slot;
		ally.BuildUnit(Unit);
		return ally;
	}

	[Fact]
	public void SkillHitOnABossPartDealsThePartsRateAndBreaksIt()
	{
		EnemyActor boss = Enemy(typeof(MidBossActorStatus), part2: true);
		Skill skill = Skill();
		AllyActor ally = Ally(skill);
		var part = boss.ModelTransform.Find("2").GetComponent<PartsColliderObserver>();
		Assert.True(boss.ExistsColliderParts);
		Strike(ally, boss, skill);  // the body no longer takes hits itself
		Assert.Equal(5000, (int)boss.Status.RemainHP);
		Strike(ally, part, skill);
		Assert.Equal(5000 - 1200, (int)boss.Status.RemainHP);  // 400 x 1.5 weakness x 200% part rate
		Assert.True(boss.Effects.IsPartsBroken(2));
	}

	[Fact]
	public void BossInRageFlashesTheRageColour()
	{
		EnemyActor boss = Enemy(typeof(MidBossActorStatus));
		boss.Status.SetState(State.Rage);
		boss.Rage();
		Host.Step();
		Assert.Equal((Color)Colors.RageColor1, (Color)Get(boss.Effects, "nowColor"));
	}

	// Two skills of the boss go with its part 2 (a negative change ID): breaking the part takes away both.
	[Fact]
	public void BrokenPartTakesAwayEverySkillTiedToIt()
	{
		EnemyActor boss = Enemy(typeof(MidBossActorStatus), part2: true);
		foreach (int id in new[] { 21, 22 })
			BattleMasterDataManager.Instance.EnemySkillDictionary[id] = new Skill { SkillID = id, Root = new BattleSkillParams { ID = id, BreakParts = 2, ChangeSkillID = -1 } };
		BattleMasterDataManager.Instance.EnemySkillIDs[Enemy1] = new List<int> { 21, 22 };
		boss.Skill.SetSkills(Enemy1);
		Skill skill = Skill();
		Strike(Ally(skill), boss.ModelTransform.Find("2").GetComponent<PartsColliderObserver>(), skill);
		Assert.True(boss.Effects.IsPartsBroken(2));
		Assert.Empty(boss.Skill.GetCanCastSkillIDs());
	}

	// A skill of the boss goes with its part 2 and has no change ID: once the part breaks, that boss's hits with it deal
	// the skill's change damage (50%); the same skill of another boss keeps its full damage.
	[Fact]
	public void BrokenPartHalvesItsSkillForThatBossAlone()
	{
		EnemyActor broken = Enemy(typeof(MidBossActorStatus), part2: true), whole = Enemy(typeof(MidBossActorStatus), part2: true);
		Skill bossSkill = Skill();
		bossSkill.Root.BreakParts = 2;
		bossSkill.Root.ChangeDamage = 50;
		BattleMasterDataManager.Instance.EnemySkillDictionary[bossSkill.SkillID] = bossSkill;
		BattleMasterDataManager.Instance.EnemySkillIDs[Enemy1] = new List<int> { bossSkill.SkillID };
		broken.Skill.SetSkills(Enemy1);
		whole.Skill.SetSkills(Enemy1);
		Skill skill = Skill();
		AllyActor ally = Ally(skill);
		int Loss(EnemyActor boss)  // the HP a fresh unit loses to one hit of the boss's skill
		{
			AllyActor target = Ally(skill, 2);
			Strike(boss, target, bossSkill);
			return 3000 - (int)target.Status.RemainHP;
		}
		Assert.Equal(100, Loss(whole));
		Strike(ally, broken.ModelTransform.Find("2").GetComponent<PartsColliderObserver>(), skill);
		Assert.True(broken.Effects.IsPartsBroken(2));
		Assert.Equal(new[] { 50, 100, 50 }, new[] { Loss(broken), Loss(whole), Loss(broken) });
	}

	// The drop prefabs (particle emitters) and the HUD counters that drops fly to; the local player's unit.
	AllyActor DropScene(Skill skill, int crystalModulus)
	{
		var fx = Singleton<BattleEffectManager>.Instance;
		fx.SoulCrystal_S = fx.SoulCrystal_M = fx.SoulCrystal_L = fx.SoulCrystal_XL = fx.Orb = fx.GreenEngram = fx.BlueEngram = fx.GoldEngram = Emitter();
		var info = new GameObject("GetItemInfo");
		info.SetActive(false);
		var hud = info.AddComponent<GetItemInfoController>();
		hud.SoulCrystal_Count = info.AddComponent<Text>();
		hud.OugButton = info;
		hud.GetImage = new[] { info, info, info, info };
		Singleton<BattleUIController>.Instance.GetItemInfoObj = hud;
		typeof(BattleMasterDataManager).GetProperty("SoulCrystalModulus").SetValue(BattleMasterDataManager.Instance, crystalModulus);
		return (AllyActor)(bm.MyActor = Ally(skill));
	}

	static GameObject Emitter()
	{
		var stage = new GameObject("Stage", typeof(ParticleSystem)).AddComponent<ParticleMoveController>();
		stage.ParticleSystemObj = stage.GetComponent<ParticleSystem>();
		var emitter = new GameObject("Drop").AddComponent<ParticleEmitController>();
		emitter.MoveController = new[] { stage };
		return emitter.gameObject;
	}

	[Fact]
	public void SlainEnemyCreditsItsSoulCrystalsAndListedEngramsToTheParty()
	{
		Skill skill = Skill();
		AllyActor ally = DropScene(skill, 10);
		EnemyActor enemy = Enemy(hp: 300);
		enemy.RegisterDropInfoKey(5);
		BattleMasterDataManager.Instance.MinionDropInfos[5] = new Dictionary<int, List<DropInfo>> { { 1, new List<DropInfo> { new DropInfo { DropRarity = 1 }, new DropInfo { DropRarity = 3 }, new DropInfo { DropRarity = 3 } } } };
		Strike(ally, enemy, skill);
		Assert.False(enemy.Status.IsAlive);
		enemy.Die();  // as its animation does once the body lies on the ground (no physics here to land it)
		Host.Step();
		Assert.InRange((int)ally.GetSoulCrystalNum, 9, 11);  // the modulus x 0.9, 1.0 or 1.1
		Assert.Equal(new[] { 1, 0, 2 }, new[] { ally.GreenEngramNum, ally.BlueEngramNum, ally.GoldEngramNum });
	}

	// A drop is at most 20 crystals (small 1, medium 30, large 500, extra large 8000): the smallest are cut first.
	[Theory]
	[InlineData(null, 100, 90, 100, 107)]                         // 110 = 3 medium + 20 small: 17 small are kept
	[InlineData(typeof(MidBossActorStatus), 50000, 160000, 160000, 160000)]  // x4 for a mid-boss: 22 to 27 extra large, 20 kept
	public void SoulCrystalDropIsCutToTwentyPieces(Type status, int modulus, int low, int mid, int high)
	{
		AllyActor ally = DropScene(Skill(), modulus);
		Enemy(status).Die();
		Assert.Contains((int)ally.GetSoulCrystalNum, new[] { low, mid, high });
	}

	[Fact]
	public void RetiringAStoryQuestSendsTheDefeatWithEachUnitsDeathsAndLeaves()
	{
		using var server = new TestServer();
		Singleton<GameDataManager>.Instance.SetServerPath(LitJson.JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));  // from the app check
		string sent = null;
		server.On("api/quest/story/result", body => { sent = Uri.UnescapeDataString(body); return "{\"returnCode\":\"0\",\"data\":{}}"; });
		Ally(Skill());
		bm.SetUnitDeathCount(1, 2);
		bm.Retire(true, false, false);  // the battle menu's retire button
		var scenes = GMSingleton<GameManager>.Instance.GameScene;
		Wait(() => sent != null && scenes.isChanging);  // off to my page (the footer prefab it needs is blank here)
		Assert.Contains("members[0][die]=2&members[1][die]=0", sent);
		Assert.Contains("zid=31&clear=0", sent);
	}

	// Ailments other than paralysis each block their own part of a unit's actions; the time comes from the caller or the
	// ailment's own length. A cursed unit can't be healed.
	[Theory]
	[InlineData(StatusAilment.Paralysis, 0, 150, false, false, true, 2500)]  // units stay paralysed 150 frames, enemies 240
	[InlineData(StatusAilment.Silence, 0, 900, true, true, false, 2500)]     // no special attacks
	[InlineData(StatusAilment.Bind, 120, 120, false, true, true, 2500)]      // held in place for the time given
	[InlineData(StatusAilment.Curse, 0, 900, true, true, true, 2000)]        // heals do nothing
	public void AilmentOnAUnitBlocksItsOwnActions(StatusAilment ailment, int time, int frames, bool move, bool attack, bool special, int hpAfterHeal)
	{
		AllyActor ally = Ally(Skill());
		ally.Status.Gain(-1000);
		ally.Status.SetStatusAilment(ailment, time);
		Host.Step(2);
		Assert.InRange(ally.Status.GetRemainDebuffTime(ailment), frames - 2, frames);
		Assert.Equal(new[] { move, attack, special }, new[] { ally.Status.CanMove(), ally.Status.CanAttack(), ally.Status.CanSpecialAttack() });
		ally.Status.Gain(500);
		Assert.Equal(hpAfterHeal, (int)ally.Status.RemainHP);
	}

	// An enemy skill's ailment stack builds on a unit until it reaches the unit's resist (1000 with no resist of its own).
	[Theory]
	[InlineData(StatusAilment.Silence, StatusChanges.None, 1000, true)]
	[InlineData(StatusAilment.Silence, StatusChanges.None, 999, false)]
	[InlineData(StatusAilment.Silence, StatusChanges.ResistSilence, 1000, false)]  // a resist buff keeps it off
	[InlineData(StatusAilment.Bind, StatusChanges.None, 1000, false)]             // binds hold only super-armoured targets
	public void EnemyAilmentHitTakesHoldOnceTheStackReachesTheResist(StatusAilment ailment, StatusChanges buff, int stack, bool held)
	{
		Skill skill = Skill(damage: 0, ailment: ailment, stack: stack);
		BattleMasterDataManager.Instance.EnemySkillDictionary[skill.SkillID] = skill;
		AllyActor ally = Ally(skill);
		if (buff != StatusChanges.None) ally.Status.SetStatusChange(buff, 600, 100);
		Strike(Enemy(), ally, skill);
		Assert.Equal(held, ally.Status.HasStatusAilment(ailment));
	}

	[Fact]
	public void EnemyTargetsTheUnitThatBuiltTheMostHate()
	{
		Skill skill = Skill();
		AllyActor first = Ally(skill, 1), second = Ally(skill, 2);
		EnemyActor enemy = Enemy();
		Strike(first, enemy, skill);
		Strike(second, enemy, skill);
		Strike(second, enemy, skill);
		var sync = PhotonSingleton<BattleSyncDataManager>.Instance;
		Assert.Equal(new[] { 100, 200 }, new[] { sync.GetHateValue(enemy.photonView.viewID, first.photonView.viewID), sync.GetHateValue(enemy.photonView.viewID, second.photonView.viewID) });
		Assert.Same(second, typeof(EnemyActorAI).GetMethod("GetTarget", Any).Invoke(enemy.GetComponent<EnemyActorAI>(), null));
	}

	// A damage barrier (a super-armoured enemy's gimmick) cancels hits of up to 1000; a unit whose gimmick-killer trait
	// reaches the gimmick's level breaks through.
	[Theory]
	[InlineData(1, 0, 4999)]  // a damage hit always takes at least 1
	[InlineData(1, 1, 4400)]
	[InlineData(2, 1, 4999)]
	public void DamageBarrierCancelsWeakHitsUnlessAGimmickKillerBreaksIt(int barrierLevel, int killerLevel, int hpLeft)
	{
		var killer = new EnchantMasterDataModel { id = 72, requirement_id = (int)TraitTrigger.Always, enchant_target_id = (int)TraitTarget.Me,
			enchant_id = (int)Battle.TraitType.GimmickKiller, enchant_value1 = (int)MonsterGimmickAbility.DamageBarrier, enchant_value2 = 1, enchant_value3 = killerLevel };
		Skill skill = Skill();
		AllyActor ally = killerLevel > 0 ? Ally(skill, 1, killer) : Ally(skill);
		EnemyActor enemy = Enemy(typeof(MidBossActorStatus));
		var barrier = new GimmickDataModel { id = 3, gimmick_category_id = (int)MonsterGimmickAbility.DamageBarrier, gimmick_value1 = 1, gimmick_value2 = 1000 };
		enemy.MonsterAbilityClass.AddData(new MonsterAbility(barrier, 0, barrierLevel));
		Strike(ally, enemy, skill);
		Assert.Equal(hpLeft, (int)enemy.Status.RemainHP);
	}

	// Resuming a solo battle after the app was closed: the unit is rebuilt with the ailment it had at the wave's start
	// and the time it had left (named fields for the older ailments, the per-player table from Blind on), and with the
	// HP of the battle's every-second save.
	[Theory]
	[InlineData(StatusAilment.Silence)]
	[InlineData(StatusAilment.Blind)]
	public void ResumedSoloBattleGivesTheUnitBackItsAilment(StatusAilment ailment)
	{
		object battleScene = new UnityEngine.SceneManagement.Scene();  // the battle scene is the active one
		typeof(UnityEngine.SceneManagement.Scene).GetField("m_Name", Any).SetValue(battleScene, "Battle");
		typeof(UnityEngine.SceneManagement.SceneManager).GetField("active", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, battleScene);
		var solo = Singleton<ReturnSoloBattleManager>.Instance;
		Skill skill = Skill();
		solo.StartBattle(true);
		solo.StartSoloBattle();
		AllyActor ally = Ally(skill);
		bm.MyActor = ally;
		ally.Status.SetStatusAilment(ailment, 300);
		Host.Step(100);
		solo.WaveClear();
		ally.Status.Gain(-1000);
		Host.Step(61);  // the next every-second save
		UnityEngine.Object.DestroyImmediate(ally.gameObject);
		bm.IsReturnSoloBattle = true;  // as the battle start reads them after the restart
		bm.ReturnSoloBattleWaveStartData = solo.GetReturnSoloBattleWaveStartData();
		bm.ReturnSoloBattleEverySecondData = solo.GetReturnSoloBattleEverySecondData();
		AllyActor back = Ally(skill);
		Host.Step();
		Assert.True(back.Status.HasStatusAilment(ailment));
		Assert.InRange(back.Status.GetRemainDebuffTime(ailment), 190, 200);
		Assert.Equal(2000, (int)back.Status.RemainHP);
	}

	[Fact]
	public void EngramPickedUpInASoloQuestReachesTheAlliesAfterALeftOne()
	{
		AllyActor left = Ally(Skill()), stays = Ally(Skill(), slot: 2);
		UnityEngine.Object.DestroyImmediate(left.gameObject);

		stays.GetGreenEngram(2);

		Assert.Equal(2, stays.GreenEngramNum);
	}
}
