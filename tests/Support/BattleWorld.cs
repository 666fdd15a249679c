// Shared battle test support: the battle scene as the game sets it up, and builders of enemies, unit skills and allies.
using System;
using System.Collections.Generic;
using System.Reflection;
using Battle;
using UnityEngine;
using UnityEngine.UI;

public abstract class BattleWorld : GameTest
{
	protected const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
	protected readonly BattleManager bm;

	// The battle scene as the game sets it up: the start program's root objects, the battle managers with their scene
	// objects, and the loaded effect tables; a quest start also gives the UI a Canvas, the timer an Animator, the quest
	// data and the stage gimmicks.
	protected BattleWorld(bool questStart = false)
	{
		PhotonNetwork.offlineMode = true;
		Program.BuildScene();
		Host.Step(2);
		var ui = Singleton<BattleUIController>.Instance;
		ui.UIControllerObj = questStart ? new GameObject("BattleUI", typeof(RectTransform), typeof(Canvas)) : new GameObject("BattleUI", typeof(RectTransform));
		ui.UIControllerObj.SetActive(false);
		ui.TimeCountObj = (questStart ? new GameObject("Time", typeof(Animator)) : new GameObject("Time")).AddComponent<TimeCount>();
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
		if (questStart)
		{
			bm.CurrentQuestData = new GameDataManager.QuestData { questType = (int)GameDataManager.QuestType.QUEST, zoneId = 31 };
			bm.stageGimmickManager = new StageGimmickManager();  // the rest of the battle start that the tests need
		}
		PhotonSingleton<HitsCounter>.Instantiate();
		Host.Step();
		bm.InBattle = true;
	}

	protected static void Fill<T>(Dictionary<T, UnityEngine.Object> table) where T : struct, Enum
	{
		foreach (T id in Enum.GetValues(typeof(T))) table[id] = new GameObject(id.ToString());
	}

	protected static UnitBundle Model(params string[] partColliders)
	{
		var model = new GameObject("Model", partColliders.Length > 0 ? new[] { typeof(Animation), typeof(Animator) } : new[] { typeof(Animation) });
		foreach (string p in partColliders) new GameObject(p, typeof(BoxCollider2D)).transform.SetParent(model.transform);
		var bundle = new UnitBundle { UnitAsset = model };
		foreach (UnitAnimName n in Enum.GetValues(typeof(UnitAnimName))) bundle.AnimClipDictionary[n] = new AnimationClip();
		return bundle;
	}

	// The master data of enemy `id`: its body part 1 (and the other parts given), resists, AI and model.
	protected static void EnemyData(int id, string name, int hp, MonsterResistDataModel resist, UnitBundle model, params MonsterPartsDataModel[] moreParts)
	{
		string key = id.ToString();
		CacheManager.MonsterMasterData[key] = new MonsterDataModel { id = id, base_id = id, hp = hp, atk = 100, break_gauge = 100, barrier = 100 };
		CacheManager.MonsterBaseMasterData[key] = new MonsterBaseDataModel { id = id, name = name, size = 1 };
		var parts = new Dictionary<string, MonsterPartsDataModel> { { "1", new MonsterPartsDataModel { id = id, parts_id = 1, damage = 100, break_ = 100 } } };
		foreach (var p in moreParts) parts[p.parts_id.ToString()] = p;
		CacheManager.MonsterPartsMasterData[key] = parts;
		CacheManager.MonsterResistMasterData[key] = resist;
		CacheManager.MonsterAiBaseMasterData["0"] = new MonsterAiBaseDataModel();
		CacheManager.MonsterAIMasterData["0"] = new MonsterAIDataModel();
		BattleMasterDataManager.Instance.EnemySkillIDs[id] = new List<int>();
		BattleMasterDataManager.Instance.EnemyModels[id] = model;
	}

	protected static EnemyActor NewEnemy(Type status)
	{
		return new GameObject("Enemy", typeof(BoxCollider2D), typeof(Rigidbody2D), status ?? typeof(EnemyActorStatus), typeof(EnemyActorSkill), typeof(EnemyActorAI)).AddComponent<EnemyActor>();
	}

	// A unit skill as the master data manager loads it: an effect with a hit part "A" whose collider "hit" deals detail 1.
	protected static Skill UnitSkill(int recast, int hitType, int damage, int breakValue, int rootBreak, StatusAilment ailment, int stack)
	{
		var effect = new GameObject("Skill1");
		var part = new GameObject("A", typeof(SkillColliderParams));
		part.transform.SetParent(effect.transform);
		new GameObject("hit", typeof(BoxCollider2D)).transform.SetParent(part.transform);
		var detail = new BattleSkillDetail { HitIndex = 1, HitType = hitType, DamageValue = damage, HateValue = 100, Element = Element.Fire, AtkElement = AtkElement.Slash, BreakValue = breakValue, StatusAilment = ailment, DebuffStack = stack };
		return new Skill { SkillID = 1, Root = new BattleSkillParams { ID = 1, Damage = 1, RecastTime = recast, Hate = 100, Break = rootBreak }, Details = new List<BattleSkillDetail> { detail },
			Command = new List<Command> { Command.SpecialAttack }, EffectAsset = effect, SubRole = Role.ALL };
	}

	// The master data of a level-1 Swordman `unit` with 3000 HP and 400 attack, the one skill and its model; its job ability gives it the listed traits.
	protected static void AllyData(int unit, Skill skill, EnchantMasterDataModel[] traits)
	{
		CacheManager.UnitMasterData[unit.ToString()] = new UnitDataModel { id = unit, name = "Hero", job_id = 1, hp = 3000, atk = 400, agi = 50, rarity = 1 };
		CacheManager.UnitRegistMasterData[unit.ToString()] = new UnitRegistDataModel();
		CacheManager.JobMasterData["1"] = new JobDataModel { ability01 = traits.Length > 0 ? 7 : 0 };
		CacheManager.AbilityMasterData["7"] = new AbilityDataModel { id = 7, ability1 = traits.Length > 0 ? traits[0].id : 0 };
		foreach (var t in traits) CacheManager.EnchantMasterData[t.id.ToString()] = t;
		var m = BattleMasterDataManager.Instance;
		m.AllySkillDictionary[0] = new Dictionary<int, Dictionary<int, Skill>> { { unit, new Dictionary<int, Skill> { { skill.SkillID, skill } } } };
		m.AllySkillIDs[0] = new Dictionary<int, List<int>> { { unit, new List<int> { skill.SkillID } } };
		m.AllyModels[0] = new Dictionary<int, UnitBundle> { { unit, Model() } };
	}

	protected static AllyActor NewAlly()
	{
		return new GameObject("Ally", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(AllyActorStatus), typeof(AllyActorSkill), typeof(AllyActorAI), typeof(AllyActorSynchronizer)).AddComponent<AllyActor>();
	}

	// The attacker acts; its animation event releases hit part "A" into the field and the physics engine reports that the
	// part's collider touches `touched` (the target's body, or one of its hit parts).
	protected static void Strike(Actor attacker, Component touched, Skill skill)
	{
		attacker.Action(skill);
		Transform part = attacker.Skill.CurrentSkillEffect.transform.Find("A");
		part.SetParent(null);
		part.GetComponent<SkillColliderParams>().CopySkillParams(attacker.Skill.CurrentSkillEffect.GetComponent<SkillParams>());
		(touched is Actor ? typeof(Actor) : touched.GetType()).GetMethod("OnTriggerEnter2D", Any).Invoke(touched, new object[] { part.Find("hit").GetComponent<Collider2D>() });
		Host.Step(2);
	}
}
