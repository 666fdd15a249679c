// Tests of the battle: skill hits and damage, ailments, buffs from traits, cooldowns, the first tutorial battle and solo-battle resume.
using System;
using System.Collections.Generic;
using System.Reflection;
using Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests : GameTest
{
	const int Enemy1 = 9001, Unit = 101;
	readonly BattleManager bm;

	// The battle scene as the game sets it up: the start program's root objects, the battle managers with their scene
	// objects, and the loaded effect tables.
	public BattleTests()
	{
		PhotonNetwork.offlineMode = true;
		Program.BuildScene();
		Host.Step(2);
		var ui = Singleton<BattleUIController>.Instance;
		ui.UIControllerObj = new GameObject("BattleUI", typeof(RectTransform));
		ui.UIControllerObj.SetActive(false);
		ui.TimeCountObj = new GameObject("Time").AddComponent<TimeCount>();
		var label = new GameObject("DamageText", typeof(DamageLabelScroll), typeof(Text));
		label.GetComponent<DamageLabelScroll>().Target = label.GetComponent<Text>();
		ui.DamageTextPrefab = ui.DamageTextLightPrefab = label;
		ui.DamageLabelsParent = new GameObject("DamageLabels");
		new GameObject("MainCamera", typeof(Camera)).tag = "MainCamera";
		var fx = Singleton<BattleEffectManager>.Instance;
		fx.Initialize();
		Fill(fx.CommonEffects); Fill(fx.HitEffects); Fill(fx.BuffInEffects); Fill(fx.BuffLoopEffects);
		Fill(fx.DebuffInEffects); Fill(fx.DebuffLoopEffects); Fill(fx.DebuffOutEffects);
		fx.EnemyCirclePrefab = new GameObject("Circle");
		BattleMasterDataManager.Instance.AllyBaseAnimations[1] = new GameObject("Base", typeof(Animation));
		bm = PhotonSingleton<BattleManager>.Instance;
		bm.Friends = new GameObject("Friends").transform;
		bm.Enemies = new GameObject("Enemies").transform;
		PhotonSingleton<HitsCounter>.Instantiate();
		Host.Step();
		bm.InBattle = true;
	}

	public override void Dispose() { base.Dispose(); PhotonNetwork.offlineMode = false; }

	static void Fill<T>(Dictionary<T, UnityEngine.Object> table) where T : struct, Enum
	{
		foreach (T id in Enum.GetValues(typeof(T))) table[id] = new GameObject(id.ToString());
	}

	static UnitBundle Model()
	{
		var bundle = new UnitBundle { UnitAsset = new GameObject("Model", typeof(Animation)) };
		foreach (UnitAnimName n in Enum.GetValues(typeof(UnitAnimName))) bundle.AnimClipDictionary[n] = new AnimationClip();
		return bundle;
	}

	static EnemyActor Enemy(int hp = 5000, int fireResist = -50, int paralysisResist = 0, Type status = null)
	{
		string id = Enemy1.ToString();
		CacheManager.MonsterMasterData[id] = new MonsterDataModel { id = Enemy1, base_id = Enemy1, hp = hp, atk = 100, break_gauge = 100, barrier = 100 };
		CacheManager.MonsterBaseMasterData[id] = new MonsterBaseDataModel { id = Enemy1, name = "Slime", size = 1 };
		CacheManager.MonsterPartsMasterData[id] = new Dictionary<string, MonsterPartsDataModel> { { "1", new MonsterPartsDataModel { id = Enemy1, parts_id = 1, damage = 100, break_ = 100 } } };
		CacheManager.MonsterResistMasterData[id] = new MonsterResistDataModel { id = Enemy1, fire_resist = fireResist, paralysis_resist = paralysisResist };
		CacheManager.MonsterAiBaseMasterData["0"] = new MonsterAiBaseDataModel();
		CacheManager.MonsterAIMasterData["0"] = new MonsterAIDataModel();
		BattleMasterDataManager.Instance.EnemySkillIDs[Enemy1] = new List<int>();
		BattleMasterDataManager.Instance.EnemyModels[Enemy1] = Model();
		var enemy = new GameObject("Enemy", typeof(BoxCollider2D), typeof(Rigidbody2D), status ?? typeof(EnemyActorStatus), typeof(EnemyActorSkill), typeof(EnemyActorAI)).AddComponent<EnemyActor>();
		enemy.BuildUnit(Enemy1);
		return enemy;
	}

	// A unit skill as the master data manager loads it: an effect with a hit part "A" whose collider "hit" deals detail 1.
	static Skill Skill(int recast = 60, int hitType = 0, int damage = 100, StatusAilment ailment = StatusAilment.NONE, int stack = 0)
	{
		var effect = new GameObject("Skill1");
		var part = new GameObject("A", typeof(SkillColliderParams));
		part.transform.SetParent(effect.transform);
		new GameObject("hit", typeof(BoxCollider2D)).transform.SetParent(part.transform);
		var detail = new BattleSkillDetail { HitIndex = 1, HitType = hitType, DamageValue = damage, HateValue = 100, Element = Element.Fire, AtkElement = AtkElement.Slash, BreakValue = 100, StatusAilment = ailment, DebuffStack = stack };
		return new Skill { SkillID = 1, Root = new BattleSkillParams { ID = 1, Damage = 1, RecastTime = recast, Hate = 100, Break = 60 }, Details = new List<BattleSkillDetail> { detail },
			Command = new List<Command> { Command.SpecialAttack }, EffectAsset = effect, SubRole = Role.ALL };
	}

	// A level-1 Swordman with 3000 HP and 400 attack; its job ability gives it the listed traits.
	static AllyActor Ally(Skill skill, params EnchantMasterDataModel[] traits)
	{
		CacheManager.UnitMasterData[Unit.ToString()] = new UnitDataModel { id = Unit, name = "Hero", job_id = 1, hp = 3000, atk = 400, agi = 50, rarity = 1 };
		CacheManager.UnitRegistMasterData[Unit.ToString()] = new UnitRegistDataModel();
		CacheManager.JobMasterData["1"] = new JobDataModel { ability01 = traits.Length > 0 ? 7 : 0 };
		CacheManager.AbilityMasterData["7"] = new AbilityDataModel { id = 7, ability1 = traits.Length > 0 ? traits[0].id : 0 };
		foreach (var t in traits) CacheManager.EnchantMasterData[t.id.ToString()] = t;
		var m = BattleMasterDataManager.Instance;
		m.AllySkillDictionary[0] = new Dictionary<int, Dictionary<int, Skill>> { { Unit, new Dictionary<int, Skill> { { skill.SkillID, skill } } } };
		m.AllySkillIDs[0] = new Dictionary<int, List<int>> { { Unit, new List<int> { skill.SkillID } } };
		m.AllyModels[0] = new Dictionary<int, UnitBundle> { { Unit, Model() } };
		var ally = new GameObject("Ally", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(AllyActorStatus), typeof(AllyActorSkill), typeof(AllyActorAI), typeof(AllyActorSynchronizer)).AddComponent<AllyActor>();
		PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[ally.photonView.viewID] = 1;
		ally.BuildUnit(Unit);
		return ally;
	}

	// The attacker acts; its animation event releases hit part "A" into the field and the physics engine reports that the
	// part's collider touches the target.
	static void Strike(Actor attacker, Actor target, Skill skill)
	{
		attacker.Action(skill);
		Transform part = attacker.Skill.CurrentSkillEffect.transform.Find("A");
		part.SetParent(null);
		part.GetComponent<SkillColliderParams>().CopySkillParams(attacker.Skill.CurrentSkillEffect.GetComponent<SkillParams>());
		typeof(Actor).GetMethod("OnTriggerEnter2D", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { part.Find("hit").GetComponent<Collider2D>() });
		Host.Step(2);
	}

	[Theory]
	[InlineData(-50, 0, 100, 4400)]  // weak to fire: 400 attack x 1.5
	[InlineData(50, 0, 100, 4800)]   // resists fire: x 0.5
	[InlineData(100, 0, 100, 4999)]  // immune, but a damage hit always takes at least 1
	[InlineData(-50, 0, 50, 4700)]   // a hit worth 50% of the skill
	[InlineData(-50, 1, 100, 5000)]  // hit type 1 only reaches enemies from enemies
	public void SkillHitDamagesEnemyByAttackAndResist(int fireResist, int hitType, int damageValue, int hpLeft)
	{
		EnemyActor enemy = Enemy(fireResist: fireResist);
		Skill skill = Skill(hitType: hitType, damage: damageValue);
		Strike(Ally(skill), enemy, skill);
		Assert.Equal(hpLeft, (int)enemy.Status.RemainHP);
	}

	[Fact]
	public void LethalHitKillsEnemyAndMovesItToDeadLayer()
	{
		EnemyActor enemy = Enemy(hp: 300);
		Skill skill = Skill();
		Strike(Ally(skill), enemy, skill);
		Assert.False(enemy.Status.IsAlive);
		Assert.Equal((int)LayerType.Breaked, enemy.gameObject.layer);
	}

	[Fact]
	public void MidBossBreaksWhenItsGaugeEmptiesAndLetsUnitsThrough()
	{
		EnemyActor boss = Enemy(status: typeof(MidBossActorStatus));
		Skill skill = Skill(recast: 0);
		AllyActor ally = Ally(skill);
		Strike(ally, boss, skill);
		Assert.Equal(40, (int)boss.Status.RemainBP);
		Assert.Equal(Condition.SuperArmor, boss.Status.Condition);
		Strike(ally, boss, skill);
		Assert.Equal(Condition.Break, boss.Status.Condition);
		Assert.False(boss.Status.CanMove());
		Assert.Equal((int)LayerType.Breaked, boss.gameObject.layer);  // passable, as broken minions and the dead are
	}

	[Fact]
	public void GutsLeavesOneHpOnceThenTheNextLethalHitKills()
	{
		EnemyActor enemy = Enemy(hp: 300);
		Skill skill = Skill(recast: 0);
		AllyActor ally = Ally(skill);
		enemy.Status.SetStatusChange(StatusChanges.Guts, 600, 1);
		Strike(ally, enemy, skill);
		Assert.Equal(1, (int)enemy.Status.RemainHP);
		Assert.False(enemy.Status.HasStatusChange(StatusChanges.Guts));
		Strike(ally, enemy, skill);
		Assert.False(enemy.Status.IsAlive);
	}

	[Theory]
	[InlineData(0, 1000, 240)]   // enemies stay paralysed 240 frames
	[InlineData(50, 1500, 120)]  // resist 50 needs a 1500 stack and halves the time
	[InlineData(50, 1000, 0)]    // a stack below the resist builds up without paralysing
	public void ParalysisStackStopsEnemyForItsDuration(int resist, int stack, int frames)
	{
		EnemyActor enemy = Enemy(paralysisResist: resist);
		Skill skill = Skill(damage: 0, ailment: StatusAilment.Paralysis, stack: stack);
		Strike(Ally(skill), enemy, skill);
		Assert.InRange(enemy.Status.GetRemainDebuffTime(StatusAilment.Paralysis), frames - 2, frames);
		Assert.Equal(frames == 0, enemy.Status.CanMove());
		Assert.Equal(frames == 0 ? stack : 0, enemy.Status.GetDebuffStack(StatusAilment.Paralysis));
		Host.Step(frames + 2);
		Assert.True(enemy.Status.CanMove() && enemy.Status.CanAttack());
	}

	[Fact]
	public void WaveStartTraitBuffsAttackUntilItsTimeRunsOut()
	{
		var trait = new EnchantMasterDataModel { id = 70, requirement_id = (int)TraitTrigger.WaveStart, enchant_target_id = (int)TraitTarget.Me,
			enchant_id = (int)Battle.TraitType.GetBuff, enchant_value1 = (int)StatusChanges.AtkBoost, enchant_value2 = 90, enchant_value3 = 150 };
		EnemyActor enemy = Enemy();
		Skill skill = Skill();
		AllyActor ally = Ally(skill, trait);
		bm.StartWaveTraits(false);
		Assert.Equal(150, ally.Status.GetBuffValue(StatusChanges.AtkBoost));
		Strike(ally, enemy, skill);
		Assert.Equal(5000 - 900, (int)enemy.Status.RemainHP);  // 400 x 1.5 boost x 1.5 weakness
		StepUntil(() => !ally.Status.HasStatusChange(StatusChanges.AtkBoost), 120);
	}

	static int FramesUntilCastable(Actor actor, Skill skill)
	{
		int frames = 0;
		while (!actor.Skill.GetCanCastSkillIDs(Role.ALL).Contains(skill.SkillID) && frames < 200) { Host.Step(); frames++; }
		return frames;
	}

	[Theory]
	[InlineData(StatusChanges.None, 0, 60)]
	[InlineData(StatusChanges.Haste, 80, 48)]       // haste scales the recast
	[InlineData(StatusChanges.Haste, 40, 30)]       // but never below half
	[InlineData(StatusChanges.NoCoolDown, 100, 0)]  // no cooldown at all
	public void UsedSkillWaitsForItsRecast(StatusChanges buff, int value, int frames)
	{
		Skill skill = Skill(recast: 60);
		AllyActor ally = Ally(skill);
		if (buff != StatusChanges.None) ally.Status.SetStatusChange(buff, 600, value);
		ally.Action(skill);
		Assert.InRange(FramesUntilCastable(ally, skill), frames, frames + 2);
	}

	[Fact]
	public void ResumedRecastKeepsTheLengthOfARecastTrait()
	{
		var trait = new EnchantMasterDataModel { id = 71, enchant_id = (int)Battle.TraitType.AffectingRecast, enchant_value1 = -1, enchant_value2 = 1, enchant_value3 = 80 };
		Skill skill = Skill(recast: 60);
		AllyActor ally = Ally(skill, trait);
		ally.Action(skill);
		int used = FramesUntilCastable(ally, skill);
		ally.Skill.RecastInReturnSoloBattle(0, 10);
		Assert.InRange(FramesUntilCastable(ally, skill), used - 12, used - 8);
	}

	[Theory]
	[InlineData(BattleTutorialManager.TutorialBattle1State.Attack, 900)]
	[InlineData(BattleTutorialManager.TutorialBattle1State.SpecialAttack1, 700)]
	[InlineData(BattleTutorialManager.TutorialBattle1State.SpecialAttack3, 400)]
	public void FirstTutorialBattleHoldsEnemyAboveTheStepsHpFloor(BattleTutorialManager.TutorialBattle1State state, int hpLeft)
	{
		EnemyActor enemy = Enemy(hp: 1000);
		Skill skill = Skill();
		AllyActor ally = Ally(skill);
		Singleton<GameDataManager>.Instance.userData.SetTutorial(4);
		Singleton<BattleTutorialManager>.Instance.Battle1State = state;
		Strike(ally, enemy, skill);
		Assert.Equal(hpLeft, (int)enemy.Status.RemainHP);
	}

	[Fact]
	public void SoloBattleSavesProgressForResumeUntilCleared()
	{
		var solo = Singleton<ReturnSoloBattleManager>.Instance;
		Skill skill = Skill();
		AllyActor ally = Ally(skill);
		solo.StartBattle(true);
		bm.DeathCount = 2;
		solo.SaveSoloBattleData();
		Assert.True(solo.IsReturnBattle());
		var saved = solo.GetReturnSoloBattleEverySecondData();
		Assert.True(saved.IsBattleStarted && !saved.IsPlayer1Dead);
		Assert.Equal((int)ally.Status.RemainHP, saved.Player1HP);
		Assert.Equal(2, saved.DeathCount);
		solo.BattleClear();
		Assert.False(solo.IsReturnBattle());
		Assert.False(solo.GetReturnSoloBattleEverySecondData().IsBattleStarted);
	}

	[Fact]
	public void WaveStartSaveReadsBackEveryField()
	{
		var data = new ReturnSoloBattleManager.ReturnSoloBattleWaveStartData();
		int n = 0;
		foreach (FieldInfo f in data.GetType().GetFields())
		{
			n++;
			if (f.FieldType == typeof(bool)) f.SetValue(data, n % 2 == 0);
			else if (f.FieldType.IsPrimitive) f.SetValue(data, Convert.ChangeType(n, f.FieldType));
		}
		Storage.Save(data, "ReturnSoloBattleWaveStartData");
		var loaded = Singleton<ReturnSoloBattleManager>.Instance.GetReturnSoloBattleWaveStartData();
		foreach (FieldInfo f in data.GetType().GetFields())
			if (f.FieldType.IsPrimitive) Assert.True(Equals(f.GetValue(data), f.GetValue(loaded)), f.Name);
	}
}
