// Tests of the battle: skill hits and damage, air hits, bullets, ailments, buffs from traits, cooldowns, the first tutorial battle and solo-battle resume.
using System;
using System.Collections.Generic;
using Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its own enemy, skill and unit through the helpers below, then drives frames
/// with Host.Step and checks the state the battle code leaves behind.
/// </summary>
public class BattleTests : BattleWorld
{
	/// <summary>
	/// Master-data IDs that Enemy and Ally register their data under and then pass to BuildUnit.
	/// </summary>
	const int Enemy1 = 9001, Unit = 101;

	/// <summary>
	/// Defaults are 5000 HP, fire resist -50 (the tests treat it as a x1.5 weakness) and no
	/// paralysis resist. A null status is passed on to NewEnemy unchanged.
	/// </summary>
	static EnemyActor Enemy(int hp = 5000, int fireResist = -50, int paralysisResist = 0, Type status = null)
	{
		EnemyData(Enemy1, "Slime", hp, new MonsterResistDataModel { id = Enemy1, fire_resist = fireResist, paralysis_resist = paralysisResist }, Model());
		var enemy = NewEnemy(status);
		enemy.BuildUnit(Enemy1);
		return enemy;
	}

	/// <summary>
	/// The recast is in frames: with a 60 recast the recast test waits about 60 frames. The values
	/// 100 and 60 go to UnitSkill as fixed arguments.
	/// </summary>
	static Skill Skill(int recast = 60, int hitType = 0, int damage = 100, StatusAilment ailment = StatusAilment.NONE, int stack = 0)
	{
		return UnitSkill(recast, hitType, damage, 100, 60, ailment, stack);
	}

	// A level-1 Swordman with 3000 HP and 400 attack; its job ability gives it the listed traits.
	static AllyActor Ally(Skill skill, params EnchantMasterDataModel[] traits)
	{
		AllyData(Unit, skill, traits);
		var ally = NewAlly();
		// The view ID is mapped to player slot 1 before BuildUnit, so the unit already has its
		// slot when it is built.
		PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[ally.photonView.viewID] = 1;
		ally.BuildUnit(Unit);
		return ally;
	}

	/// <summary>
	/// Every row starts from 5000 HP. For example, the half-damage row loses 400 x 1.5 x 50% = 300
	/// and keeps 4700, and the resist row loses 400 x 0.5 = 200.
	/// </summary>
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
		// 300 HP is below the 600 that one hit deals (400 x 1.5), so a single Strike is lethal.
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
		// No recast, because both strikes below use the skill with no frames stepped between them.
		Skill skill = Skill(recast: 0);
		AllyActor ally = Ally(skill);
		Strike(ally, boss, skill);
		// The first hit leaves 40 in the break gauge and the boss keeps super armour. The second
		// hit empties the gauge.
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
		// Guts lasts 600 frames with value 1. The 600-damage hit would kill at 300 HP; instead it
		// leaves 1 HP and uses up the buff, so the second hit kills.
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
		// The range tolerates up to two frames below the full duration.
		Assert.InRange(enemy.Status.GetRemainDebuffTime(StatusAilment.Paralysis), frames - 2, frames);
		Assert.Equal(frames == 0, enemy.Status.CanMove());
		// Once paralysis takes hold, the stack reads 0. A stack that stays below the resist is
		// kept whole.
		Assert.Equal(frames == 0 ? stack : 0, enemy.Status.GetDebuffStack(StatusAilment.Paralysis));
		// Two frames past the duration, every row must leave the enemy free to move and attack,
		// including the row that was never paralysed.
		Host.Step(frames + 2);
		Assert.True(enemy.Status.CanMove() && enemy.Status.CanAttack());
	}

	// Blind lasts 450 frames, cut by the unit's own blind resist (given here by a trait).
	[Fact]
	public void BlindOnAUnitIsShortenedByItsBlindResist()
	{
		// The trait's enchant_value3 of 20 is the blind resist, given to the unit itself from the
		// start.
		var resist = new EnchantMasterDataModel { id = 73, requirement_id = (int)TraitTrigger.Always, enchant_target_id = (int)TraitTarget.Me,
			enchant_id = (int)Battle.TraitType.AffectingStatusAilmentResist, enchant_value1 = (int)StatusAilment.Blind, enchant_value3 = 20 };
		AllyActor ally = Ally(Skill(), resist);
		ally.Status.SetStatusAilment(StatusAilment.Blind, 0);
		Host.Step(2);
		// 450 frames cut by 20% is 360, minus up to the two stepped frames.
		Assert.InRange(ally.Status.GetRemainDebuffTime(StatusAilment.Blind), 358, 360);
	}

	[Fact]
	public void WaveStartTraitBuffsAttackUntilItsTimeRunsOut()
	{
		var trait = new EnchantMasterDataModel { id = 70, requirement_id = (int)TraitTrigger.WaveStart, enchant_target_id = (int)TraitTarget.Me,
			enchant_id = (int)Battle.TraitType.GetBuff, enchant_value1 = (int)StatusChanges.AtkBoost, enchant_value2 = 90, enchant_value3 = 150 };
		EnemyActor enemy = Enemy();
		Skill skill = Skill();
		AllyActor ally = Ally(skill, trait);
		// The ally is built before this call so that its WaveStart trait exists when the
		// wave-start traits fire.
		bm.StartWaveTraits(false);
		Assert.Equal(150, ally.Status.GetBuffValue(StatusChanges.AtkBoost));
		Strike(ally, enemy, skill);
		// The 150 buff value works as a x1.5 multiplier on attack.
		Assert.Equal(5000 - 900, (int)enemy.Status.RemainHP);  // 400 x 1.5 boost x 1.5 weakness
		// The buff must run out within 120 frames, the limit passed to StepUntil.
		StepUntil(() => !ally.Status.HasStatusChange(StatusChanges.AtkBoost), 120);
	}

	// A bullet (alive 600 frames) that grazes a weapon of its own side flies on, and the ground still stops it.
	[Fact]
	public void BulletPastItsOwnSidesWeaponStillStopsOnTheGround()
	{
		Skill skill = Skill();
		AllyActor ally = Ally(skill);
		ally.Action(skill);
		var weapon = ally.Skill.CurrentSkillEffect.transform.Find("A").GetComponent<SkillColliderParams>();
		weapon.CopySkillParams(ally.Skill.CurrentSkillEffect.GetComponent<SkillParams>());
		var bullet = new GameObject("Bullet", typeof(Rigidbody2D), typeof(Animation), typeof(Bullet)).AddComponent<FireballMovement>();
		// groundHit and canRepel are both set to 1, and the bullet lives 600 frames.
		bullet.Fire(new FireballParams { groundHit = 1, canRepel = 1, speed = 1, time = 600 }, weapon, ally.transform);
		var ground = new GameObject("Ground", typeof(BoxCollider2D)) { layer = (int)LayerType.Ground };
		// OnTriggerEnter2D is called by reflection, in order: first the weapon's hit collider,
		// then the ground.
		foreach (Collider2D touched in new[] { weapon.transform.Find("hit").GetComponent<Collider2D>(), ground.GetComponent<Collider2D>() })
			typeof(Bullet).GetMethod("OnTriggerEnter2D", Any).Invoke(bullet.GetComponent<Bullet>(), new object[] { touched });
		Host.Step(2);
		// Unity's overloaded == makes a destroyed component equal null, so this passes only if the
		// ground hit destroyed the bullet.
		Assert.True(bullet == null);
	}

	/// <summary>
	/// Steps one frame at a time until the skill is castable again and returns the count. The 200
	/// cap ends the loop, and returns 200, for a skill that never becomes castable.
	/// </summary>
	static int FramesUntilCastable(Actor actor, Skill skill)
	{
		int frames = 0;
		while (!actor.Skill.GetCanCastSkillIDs(Role.ALL).Contains(skill.SkillID) && frames < 200) { Host.Step(); frames++; }
		return frames;
	}

	/// <summary>
	/// The haste value acts as a recast percent: 80 gives 60 x 0.8 = 48. A value of 40 would give
	/// 24, but the recast is held at 30, half of 60.
	/// </summary>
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
		// The range allows up to two frames over the expected count.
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
		// The test expects the resumed recast to end about 10 frames sooner than the full one
		// (used - 12 to used - 8). The trait's shortened length must therefore carry over into the
		// resume.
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
		// The tutorial step and the Battle1State are both set before the hit, and together they
		// select the HP floor.
		Singleton<GameDataManager>.Instance.userData.SetTutorial(4);
		Singleton<BattleTutorialManager>.Instance.Battle1State = state;
		Strike(ally, enemy, skill);
		// Unchecked, the hit takes 600 of 1000 HP and leaves 400, which is the SpecialAttack3 row.
		// The earlier states stop the HP at 900 or 700.
		Assert.Equal(hpLeft, (int)enemy.Status.RemainHP);
	}

	// The second tutorial battle takes its party from the server's start answer; a member's user id is kept whole.
	[Fact]
	public void SecondTutorialBattleKeepsThePartyMembersUserIds()
	{
		using var server = new TestServer();
		GameDataManager.Instance.SetServerPath(LitJson.JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));
		// 3000000001 is above int.MaxValue (2147483647), so the user id survives only if it is
		// read as a long. The other three members are 0.
		server.On("api/quest/story/start", body => "{\"returnCode\":\"0\",\"data\":{\"party_members\":[{\"user_id\":\"3000000001\",\"unit_id\":\"101\"},0,0,0]}}");
		Singleton<GameDataManager>.Instance.userData.SetTutorial(20);
		GameDataManager.Instance.SetQuestData(1, 1, 1, 1);  // the quest as the story's sortie set it
		Singleton<TutorialManager>.Instance.isBattleConnect = true;
		var tutorial = Singleton<BattleTutorialManager>.Instance;
		tutorial.StartCoroutine(tutorial.SetTutorialQuestData());
		Wait(() => !Singleton<TutorialManager>.Instance.isBattleConnect);  // cleared once the data is set
		Assert.Equal(3000000001L, GameDataManager.Instance.GetQuestData().userId1);
	}

	[Fact]
	public void SoloBattleSavesProgressForResumeUntilCleared()
	{
		var solo = Singleton<ReturnSoloBattleManager>.Instance;
		Skill skill = Skill();
		AllyActor ally = Ally(skill);
		solo.StartBattle(true);
		bm.DeathCount = 2;
		// The save is made by a direct call, with no frames stepped.
		solo.SaveSoloBattleData();
		Assert.True(solo.IsReturnBattle());
		var saved = solo.GetReturnSoloBattleEverySecondData();
		Assert.True(saved.IsBattleStarted && !saved.IsPlayer1Dead);
		Assert.Equal((int)ally.Status.RemainHP, saved.Player1HP);
		Assert.Equal(2, saved.DeathCount);
		// After BattleClear, IsReturnBattle is false and the every-second data reads as not
		// started.
		solo.BattleClear();
		Assert.False(solo.IsReturnBattle());
		Assert.False(solo.GetReturnSoloBattleEverySecondData().IsBattleStarted);
	}

	[Fact]
	public void MemberMissingAfterLoadingIsNamedAsDisconnected()
	{
		bm.PlayerCount = 2;
		// Player 2's entry (22, "Bard") exists, but no actor is ever built for it.
		bm.CurrentQuestData = new GameDataManager.QuestData { player2 = 22, userName1 = "Alba", userName2 = "Bard" };
		var telop = Singleton<BattleUIController>.Instance.TelopInfoObj = new GameObject("Telop").AddComponent<TelopInfoController>();
		// SearchDisconnectUser is not public, so it is found with the Any binding flags and
		// invoked by reflection.
		typeof(BattleManager).GetMethod("SearchDisconnectUser", Any).Invoke(bm, null);

		Assert.Equal(new[] { "Bardさんの通信が切断されました" }, ((Queue<string>)Get(telop, "telopInfo")).ToArray());
	}

	// The launch the physics engine gives a body hit into the air: it rises for the given frames, then stops.
	class Launch : MonoBehaviour
	{
		public int Frames;
		/// <summary>
		/// Frames-- compares the old value first, so the body rises 0.1 per update for exactly
		/// Frames updates and then stays put.
		/// </summary>
		void Update() { if (0 < Frames--) transform.position += Vector3.up * 0.1f; }
	}

	[Fact]
	public void AirHitHoldsTheRisingPoseUntilTheTopOfTheArc()
	{
		EnemyActor enemy = Enemy();
		Skill skill = Skill();
		// Marking the first detail as an air attack makes this hit launch the enemy into the air.
		skill.Details[0].IsAirAtk = true;
		enemy.gameObject.AddComponent<Launch>().Frames = 20;
		Strike(Ally(skill), enemy, skill);
		var anim = (ActorAnimation)Get(enemy, "actorAnimation");
		// After 10 of the 20 rising frames, the enemy still holds the rising pose.
		Host.Step(10);
		Assert.Equal(UnitAnimName.AirDamageIn, anim.CurrentAnimName);
		// The switch to the top-of-arc pose must come within 12 more frames, around the 20th frame
		// when the rise stops.
		StepUntil(() => anim.CurrentAnimName == UnitAnimName.AirDamageJoint, 12);
	}
}
