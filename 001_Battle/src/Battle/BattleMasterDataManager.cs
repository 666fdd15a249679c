using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LitJson;
using UniRx;

#pragma warning disable 0164

namespace Battle
{
	/// <summary>
	/// バトルのマスターデータを管理するクラス
	/// Load完了時に本クラスがインスタンス化されていれば、本クラスでの操作が可能
	/// </summary>
	public class BattleMasterDataManager : Singleton<BattleMasterDataManager>
	{
		// ロードされたか否かを判別するため、ロードの要素ごとにカウントを増やしていく
		private float loadingCount;
		// ロードが完了した要素をカウントしていく
		private float loadedCount;
		// 通信タイムアウト
		private bool isError;
		// レア敵のID
		private int rareEnemyID;
		public Shader SkillShader;
		public Shader BackgroundShader;
		// 背景のID
		[SerializeField]
		private int backgroundID;
		// MasterData配信の各要素ID
		public Dictionary<int, Dictionary<long, int>> AllyUnitIDs = new Dictionary<int, Dictionary<long, int>>();
        /// <summary>
        /// Distinct positive ally unit IDs in slot order, filled by LoadQuestData; it drives the
        /// voice loads, the local weapon and raise data in training mode, the sound budget and the
        /// voice unloading.
        /// </summary>
        public List<int> AllyUnitIDList = new List<int>();
		/// <summary>
		/// One entry per slot 1 to 4, in slot order, pairing the slot's playerN value with its unit
		/// ID and unique unit ID, empty slots included with zero IDs.
		/// </summary>
		public List<ResultInfoIDs> ResultInfoList = new List<ResultInfoIDs>();
        /// <summary>
        /// The same four slots keyed by the userIdN values instead; LoadAllyUnits reads it at index
        /// slot - 1 and GetUserUnitID searches it.
        /// </summary>
        public List<ResultInfoIDs> userUnitIDList = new List<ResultInfoIDs>();
        /// <summary>
        /// Slot number 1 to 4 to user ID; LoadAllyUnits uses this ID as the user key of the skill,
        /// model, weapon and raise tables.
        /// </summary>
        public Dictionary<int, long> UserIDs = new Dictionary<int, long>();
		[SerializeField]
		private List<int> enemyUnitIDList = new List<int>();
		/// <summary>
		/// Folder prefixes for asset bundle paths; each loader appends a short type prefix, the ID
		/// (padded by Complete or D4 formatting) and a suffix.
		/// </summary>
		private const string battleBGFilePath = "/Battle_bg/";
		private const string buffEffectPath = "/Effect/Battle/States/Buff/";
		private const string debuffEffectPath = "/Effect/Battle/States/Debuff/";
		private const string hitEffectPath = "/Effect/Battle/Hit/";
		private const string commonEffectPath = "/Effect/Battle/Other/";
		private const string skillEffectFilePath = "/Character/C_Effect/Attack/";
		/// <summary>The job skill effect file path.</summary>
		private const string jobSkillEffectFilePath = "/Character/C_Effect/Unique/";
		private const string ultEffectFilePath = "/Character/C_Effect/Ult/";
		private const string ultPosAnimFilePath = "/Character/C_Animation/Ult_position/";
		private const string monsterSkillEffectFilePath = "/Monster/M_Effect/Attack/";
		private const string castEffectFilePath = "/Character/C_Effect/Cast/";
		/// <summary>The unique cast effect file path.</summary>
		private const string uniqueCastEffectFilePath = "/Character/C_Effect/Cast_unique/";
		private const string unitIconFilePath = "/Image/illust/BattleIcon_128/";
		private const string unitCutInFilePath = "/Image/illust/UpperBody_1024/";
		private const string tutorialPopupImagePath = "/Image/Tutorial/";
		private const string tutorialBattle3EnemyEffectPath = "/Adventure/Adventure_eff/";
		private const string summonSpawnEffectPath = "/Effect/Battle/Entry/";
		private const string allyModelFilePath = "/Character/C_Animation/Base_set/";
		private const string monsterIconFilePath = "/Image/icon/Monster/";
		private const string weaponFilePath = "/Weapon/W_Model/";
		private const string weaponSkillEffectPath = "/Weapon/W_Effect/Attack/";
		/// <summary>The weapon unique cast effect file path.</summary>
		private const string weaponUniqueCastEffectFilePath = "/Weapon/W_Effect/Cast_unique_Weapon/";
		/// <summary>The trap skill effect file path.</summary>
		private const string trapSkillEffectFilePath = "/Character/C_Effect/RangerJobEff/";
		/// <summary>The gimmick level texture file path.</summary>
		private const string gimmickLevelTextureFilePath = "/Image/icon/Gimmick/Frame/";
		/// <summary>The gimmick texture file path.</summary>
		private const string gimmickTextureFilePath = "/Image/icon/Gimmick/";
		/// <summary>The gimmick effect file path.</summary>
		private const string gimmickEffectFilePath = "/Effect/Battle/Gimmick/";
		/// <summary>The gimmick info file path.</summary>
		private const string gimmickInfoFilePath = "/Effect/Battle/Gimmick/Info/";
        private const string quickChatIconPath = "/Image/icon/BattleChat/";
        //productionをロードする時のパス
        private const string productionFilePath = "/Production/UI/";
		/// <summary>
		/// Returns the raise values stored for this user and unit, or a fresh default
		/// RaiseParameters when either key is missing, so a unit with no server or job craft data
		/// still gets a value.
		/// </summary>
		public RaiseParameters GetRaiseParam(long userId, int unitId)
		{
			if (RaiseParams.ContainsKey(userId) && RaiseParams[userId].ContainsKey(unitId))
			{
				return RaiseParams[userId][unitId];
			}
			else
			{
				return new RaiseParameters();
			}
		}
		/// <summary>
		/// Drop tables keyed by wave * 10 + slot and then by drop group: minions and mid-bosses use
		/// group 1 only, while bosses get one group per element of their JSON array, numbered from
		/// 1.
		/// </summary>
		public Dictionary<int, Dictionary<int, List<DropInfo>>> MinionDropInfos = new Dictionary<int, Dictionary<int, List<DropInfo>>>();
        public Dictionary<int, Dictionary<int, List<DropInfo>>> MidBossDropInfos = new Dictionary<int, Dictionary<int, List<DropInfo>>>();
        public Dictionary<int, Dictionary<int, List<DropInfo>>> BossDropInfos = new Dictionary<int, Dictionary<int, List<DropInfo>>>();
        /// <summary>
        /// Raid drop data, filled only when LoadQuestData marked the battle as a raid: part number
        /// to its integer list, and the damage drop list.
        /// </summary>
        public Dictionary<int, List<int>> RaidBossPartsDropInfos = new Dictionary<int, List<int>>();
        public List<int> RaidBossDamageDropInfos = new List<int>();
        /// <summary>
        /// Boss drop key to a PartsBreakInfo whose BossName is the JSON field name, such as boss1.
        /// </summary>
        public Dictionary<int, PartsBreakInfo> BossPartsBreakInfos = new Dictionary<int, PartsBreakInfo>();

        // ユーザーが所持するユニットの、ユーザーIDに紐づけられたIndexで引ける
        public IDictionary<long, IDictionary<int, RaiseParameters>> RaiseParams = new Dictionary<long, IDictionary<int, RaiseParameters>>();
		// Loading用のデータの格納先
		public BattleWave Wave;
		/// <summary>
		/// Built from the quest row in most quest types; the raid branch and solo experience quests
		/// leave it as it was, and training sets a default one.
		/// </summary>
		public QuestComprehensiveInfo ComprehensiveInfo;
		/// <summary>
		/// Background bundle set by LoadBackground once its download finishes.
		/// </summary>
		public Object BackgroundAsset;
		/// <summary>
		/// Created only in the last tutorial branch of LoadCoroutine; keys are the effect IDs 5000
		/// to 5002 loaded by LoadTutorialEnemyEffect.
		/// </summary>
		public Dictionary<int, UnityEngine.Object> TutorialBattle3Assets;
        /// <summary>
        /// User ID to unit ID to model bundle; the value stays null until LoadAllyModel finishes
        /// that unit.
        /// </summary>
        public Dictionary<long, Dictionary<int, UnitBundle>> AllyModels = new Dictionary<long, Dictionary<int, UnitBundle>>();
        /// <summary>
        /// Enemy unit ID to model bundle, null while its download is pending.
        /// </summary>
        public IDictionary<int, UnitBundle> EnemyModels = new Dictionary<int, UnitBundle>();
        /// <summary>
        /// User ID to unit ID to skill ID to Skill, filled by LoadAllyUnits and iterated by
        /// LoadCoroutine to start the effect and sound loads.
        /// </summary>
        public IDictionary<long, Dictionary<int, Dictionary<int, Skill>>> AllySkillDictionary = new Dictionary<long, Dictionary<int, Dictionary<int, Skill>>>();
        /// <summary>
        /// Non-ranger job skills keyed BattleModulus.JobSkillID plus the job value, so one skill
        /// per job is kept.
        /// </summary>
        public IDictionary<int, Skill> JobSkillDictionary = new Dictionary<int, Skill>();
        /// <summary>
        /// Ranger trap skills keyed by the unit master trap_id.
        /// </summary>
        public IDictionary<int, Skill> RangerJobSkillDictionary = new Dictionary<int, Skill>();
        /// <summary>
        /// Enemy skills keyed by skill ID and shared by every enemy that uses that ID, including
        /// replacement skills for breakable parts.
        /// </summary>
        public IDictionary<int, Skill> EnemySkillDictionary = new Dictionary<int, Skill>();
        /// <summary>
        /// Ult ID to ult skin ID to Skill, so each skin of an ultimate has its own effect prefab.
        /// </summary>
        public IDictionary<int, Dictionary<int, Skill>> UltDictionary = new Dictionary<int, Dictionary<int, Skill>>();
        /// <summary>
        /// Raw skill ID list per user and unit, as read before Skill objects are built.
        /// </summary>
        public IDictionary<long, Dictionary<int, List<int>>> AllySkillIDs = new Dictionary<long, Dictionary<int, List<int>>>();
        /// <summary>
        /// Per enemy unit ID, the skill IDs of its active command rows in table order.
        /// </summary>
        public IDictionary<int, IList<int>> EnemySkillIDs = new Dictionary<int, IList<int>>();
        /// <summary>
        /// Unit ID to skin ID to icon asset, so the same unit in two skins keeps two icons.
        /// </summary>
        public Dictionary<int, Dictionary<int, Object>> UnitIcons = new Dictionary<int, Dictionary<int, Object>>();
        public IDictionary<TutorialController.PopupType, Texture2D> TutorialPopupImages = new Dictionary<TutorialController.PopupType, Texture2D>();
		/// <summary>
		/// Job ID to base animation prefab, shared by every ally of that job.
		/// </summary>
		public Dictionary<int, GameObject> AllyBaseAnimations = new Dictionary<int, GameObject>();
		// 武器の格納先
		public Dictionary<int, Object> Weapons = new Dictionary<int, Object>();
		/// <summary>
		/// User ID to unit ID to main and sub weapon data, filled by SetWeaponData before
		/// LoadAllyUnits reads the main weapon.
		/// </summary>
		public Dictionary<long, Dictionary<int, UnitWeaponData>> UnitWeaponDictionary = new Dictionary<long, Dictionary<int, UnitWeaponData>>();
        /// <summary>
        /// User ID to unit ID to weapon skill ID to Skill, with one weapon skill per unit at most.
        /// </summary>
        public IDictionary<long, Dictionary<int, Dictionary<int, Skill>>> WeaponSkillDictionary = new Dictionary<long, Dictionary<int, Dictionary<int, Skill>>>();
		// ギミックのRootデータ
		public List<MonsterAbility> MonsterAbilityList = new List<MonsterAbility>();
		// 次元の歪のデータ
		public List<DimensionBurstDataModel> BurstList = new List<DimensionBurstDataModel>();

        /// <summary>経験値計算に使用する倍数</summary>
        public DifficultyModulus DifficultyModulus = new DifficultyModulus();
		/// <summary>The soul crystal modulus.</summary>
		public int SoulCrystalModulus { get; private set; }
		/// <summary>ロード中のサウンドごとの進捗</summary>
		private Dictionary<string, float> loadingSoundDic = new Dictionary<string, float>();
		/// <summary>protocolロード時にパスを格納する変数</summary>
		private List<string> loadingPaths = new List<string>();
		/// <summary>spパスを作るために</summary>
		public BattleSkinData Skindata = new BattleSkinData();
		/// <summary>Detachするのに必要なリファレンスをとるための変数</summary>
		private List<int> attachedSkills = new List<int>();
		/// <summary>
		/// Walks the skill groups in a fixed order (ally, job, ranger job, weapon, enemy) and
		/// prepares each effect prefab through AttachSkillComponentsActual. attachedSkills is
		/// emptied before each group, so within a group a skill ID is prepared once even when
		/// several units share it, while the same ID in two different groups is prepared in each.
		/// Runs only at the end of LoadCoroutine after IsLoaded, because the load coroutines assign
		/// skill.EffectAsset as they finish.
		/// </summary>
		private void AttachSkillComponents()
		{
			attachedSkills.Clear();
			foreach (Dictionary<int, Dictionary<int, Skill>> allySkillDictionaryAlly in this.AllySkillDictionary.Values)
			{
				foreach (Dictionary<int, Skill> unitSkillItem in allySkillDictionaryAlly.Values)
				{
					foreach (Skill skillItem in unitSkillItem.Values)
					{
						AttachSkillComponentsActual(skillItem);
					}
				}
			}
			attachedSkills.Clear();
			foreach (Skill jobSkill in this.JobSkillDictionary.Values)
			{
				// Job and ranger job skills can be left without an effect prefab, since their
				// loaders return early when HasJobSkillEffect is false or, for the thief, assign
				// only shared dodge effects, so they are filtered here.
				if (jobSkill != null && jobSkill.EffectAsset != null)
				{
					AttachSkillComponentsActual(jobSkill);
				}
			}
			attachedSkills.Clear();
			foreach (Skill jobSkill in this.RangerJobSkillDictionary.Values)
			{
				if (jobSkill != null && jobSkill.EffectAsset != null)
				{
					AttachSkillComponentsActual(jobSkill);
				}
			}
			attachedSkills.Clear();
			foreach (Dictionary<int, Dictionary<int, Skill>> weaponSkillDictionaryAlly in this.WeaponSkillDictionary.Values)
			{
				foreach (Dictionary<int, Skill> unitSkillItem in weaponSkillDictionaryAlly.Values)
				{
					foreach (Skill skillItem in unitSkillItem.Values)
					{
						AttachSkillComponentsActual(skillItem);
					}
				}
			}
			attachedSkills.Clear();
			foreach (Skill skillItem in this.EnemySkillDictionary.Values)
			{
				AttachSkillComponentsActual(skillItem);
			}
			attachedSkills.Clear();
		}
        /// <summary>
        /// True only when at least one load has finished and every registered load has completed.
        /// The loadedCount != 0 guard keeps a freshly reset manager, at 0 of 0, from reporting
        /// done; the float counters are only ever moved by whole numbers, so the equality test is
        /// exact for these counts.
        /// </summary>
        public bool IsLoaded
		{
			get
			{
				return this.loadedCount != 0 && this.loadingCount == this.loadedCount;
			}
		}
        /// <summary>
        /// Progress from 0 to 1: finished loads plus partial sound progress, over all registered
        /// loads. Example: loadingCount 10, loadedCount 4 and two sounds in flight at 0.5 and 0.3
        /// give (4 + 0.8) / 10 = 0.48. Returns 0 until the first load finishes, and the rate drops
        /// when LoadCoroutine adds the bulk sound budget to loadingCount.
        /// </summary>
        public float IsLoadRate
		{
			get
			{
				return this.loadedCount != 0 ? (this.loadedCount + GetProgressSound()) / this.loadingCount : 0;
			}
		}
		/// <summary>ロード中のサウンドの進捗の合計</summary>
		private float GetProgressSound()
		{
			// Each entry is capped at 0.99 by the progress callbacks and removed in the same
			// callback that adds one to loadedCount, so a finished sound moves from this sum into
			// loadedCount without being counted twice.
			float _loadRate = 0;
			foreach (KeyValuePair<string, float> item in loadingSoundDic)
			{
				_loadRate += item.Value;
			}
			return _loadRate;
		}
		/// <summary>
		/// Turns a downloaded effect prefab into a usable skill object in place: records the skill
		/// in attachedSkills, adds SkillParams to the root, adds behaviour components to animated
		/// objects, puts every 2D collider on layer 15 as a trigger, deactivates every transform
		/// and finally wires TurretCollider and TurretHP for trap details. Requires
		/// skill.EffectAsset to be set; DetachSkillComponentsActual removes the same component set
		/// after the battle.
		/// </summary>
		private void AttachSkillComponentsActual(Skill skill)
		{
			// Skill ID 10008 is tracked by SkillBaseID instead of SkillID, so several such skills
			// with different base IDs are each prepared; every other skill is tracked by its
			// SkillID and a repeat within the group returns here.
			if (skill.SkillID == 10008)
			{
				if (attachedSkills.Contains(skill.SkillBaseID))
				{
					return;
				}
			}
			else
			{
				if (attachedSkills.Contains(skill.SkillID))
				{
					return;
				}
			}
			if (skill.SkillID == 10008)
			{
				attachedSkills.Add(skill.SkillBaseID);
			}
			else
			{
				attachedSkills.Add(skill.SkillID);
			}
			// The root gets SkillParams first; if the root also carries an Animation, the check
			// inside the loop finds this component and does not add a second one.
			skill.EffectAsset.AddComponent<SkillParams>();
			// The true argument includes inactive objects, and the array also contains the root
			// transform itself, so the root goes through the same checks and is deactivated at the
			// end of the loop.
			Transform[] transformArray = skill.EffectAsset.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < transformArray.Length; i++)
			{
				if (transformArray[i].GetComponent<Animation>() != null)
				{
					if (transformArray[i].gameObject.GetComponent<SoundEventController>() == null)
					{
						transformArray[i].gameObject.AddComponent<SoundEventController>();
					}
					if (transformArray[i].gameObject.GetComponent<SkillColliderParams>() == null)
					{
						transformArray[i].gameObject.AddComponent<SkillColliderParams>();
					}
					if (transformArray[i].gameObject.GetComponent<SkillParams>() == null)
					{
						transformArray[i].gameObject.AddComponent<SkillParams>();
					}
					// An animated object with exactly four clips, unless it is named trap, gets
					// the FireballMovement, ShashutsuEventController, Bullet and Rigidbody2D set;
					// each is added only if missing, so preparing the prefab twice adds nothing
					// new.
					if (transformArray[i].GetComponent<Animation>().GetClipCount() == 4 && transformArray[i].name != "trap")
					{
						if (transformArray[i].gameObject.GetComponent<FireballMovement>() == null)
						{
							transformArray[i].gameObject.AddComponent<FireballMovement>();
						}
						if (transformArray[i].gameObject.GetComponent<ShashutsuEventController>() == null)
						{
							transformArray[i].gameObject.AddComponent<ShashutsuEventController>();
						}
						if (transformArray[i].gameObject.GetComponent<Bullet>() == null)
						{
							transformArray[i].gameObject.AddComponent<Bullet>();
						}
						if (transformArray[i].gameObject.GetComponent<Rigidbody2D>() == null)
						{
							// Gravity scale 0 keeps the body from falling under physics, and Sleep
							// leaves it at rest until something moves or wakes it.
							var rb = transformArray[i].gameObject.AddComponent<Rigidbody2D>();
							rb.gravityScale = 0f;
							rb.Sleep();
						}
						// Both children are optional: the one found by
						// FireballMovement.TouchColliderName gets TouchSkillEffect and the one
						// named CT gets TrapCollider; when either is absent the step is skipped.
						var touchTransform = transformArray[i].Find(FireballMovement.TouchColliderName);
						if (touchTransform != null && touchTransform.gameObject.GetComponent<TouchSkillEffect>() == null)
						{
							touchTransform.gameObject.AddComponent<TouchSkillEffect>();
						}
						var trapTransform = transformArray[i].FindChild("CT");
						if (trapTransform != null && trapTransform.gameObject.GetComponent<TrapCollider>() == null)
						{
							trapTransform.gameObject.AddComponent<TrapCollider>();
						}
					}
					// An animated object named trap, which the four-clip branch excludes, gets
					// TurretObjController instead of the projectile set.
					if (transformArray[i].name == "trap" && transformArray[i].gameObject.GetComponent<TurretObjController>() == null)
					{
						transformArray[i].gameObject.AddComponent<TurretObjController>();
					}
				}
				// Every Collider2D in the prefab, animated or not, is moved to layer 15 and made a
				// trigger, so contacts are reported through trigger callbacks rather than resolved
				// physically.
				if (transformArray[i].GetComponent<Collider2D>() != null)
				{
					transformArray[i].gameObject.layer = 15;
					transformArray[i].GetComponent<Collider2D>().isTrigger = true;
				}
				// Every transform, root included, ends inactive, so nothing in the prepared prefab
				// runs until battle code turns it on.
				transformArray[i].gameObject.SetActive(false);
			}

            // エフェクトオブジェクトにBoxCollider2Dを持つ場合、名前ごとにまとめる
            List<string> colliderNameList = new List<string>();
			Dictionary<string, List<GameObject>> colliderNameToObjectList = new Dictionary<string, List<GameObject>>();
            // BoxCollider2D objects are grouped by GameObject name, so several objects sharing a
            // name form one group that the next step treats as one.
            BoxCollider2D[] components = skill.EffectAsset.GetComponentsInChildren<BoxCollider2D>(true);
            if (components != null)
            {
                for (int i = 0; i < components.Length; i++)
                {
					if(!colliderNameList.Contains(components[i].gameObject.name))
					{
                        colliderNameList.Add(components[i].gameObject.name);
						colliderNameToObjectList.Add(components[i].gameObject.name, new List<GameObject>());
                        colliderNameToObjectList[components[i].gameObject.name].Add(components[i].gameObject);
                    }
					colliderNameToObjectList[components[i].gameObject.name].Add(components[i].gameObject);
                }
            }
            // 現在はトラップしか使っていないので以下の判定ではTurretColliderの追加のみ行う
            colliderNameList.Sort();//名前順のインデックスを元にスキルのHPを設定する
            // After sorting, the i-th collider name pairs with skill.Details[i]. Example:
            // colliders named B and A sort to A, B, so Details[0] drives A and Details[1] drives
            // B, and names beyond Details.Count are ignored. For a detail of SkillType 6 every
            // object of that name gets a TurretCollider and TurretHP takes the detail's
            // DamageValue, so with several such details the last one decides TurretHP.
            for (int i = 0; i < colliderNameList.Count; i++)
            {
				if(skill.Details.Count > i)
				{
					// トラップスキル
					if(skill.Details[i].SkillType == 6)
					{
						foreach (var item in colliderNameToObjectList[colliderNameList[i]])
						{
							if(item.GetComponent<TurretCollider>() == null)
							{
								item.AddComponent<TurretCollider>();
							}
						}
						skill.TurretHP = skill.Details[i].DamageValue;
					}
				}
            }
            colliderNameList.Clear();
			colliderNameToObjectList.Clear();
		}
		/// <summary>
		/// Resets all stores before the singleton base teardown; passing true skips the tutorial
		/// flag write in Initialize.
		/// </summary>
		protected override void OnDestroy()
		{
			Initialize(true);
			base.OnDestroy();
		}

        /// <summary>
        /// Returns the manager to an empty state: zeroes both counters, clears the per-battle
        /// dictionaries and lists held here and the effect caches held by BattleEffectManager,
        /// resets the tornado and ranger arrow download flags, and clears rareEnemyID and isError.
        /// Called at the start of every LoadCoroutine, so a retry after a timeout starts from
        /// nothing, and from OnDestroy. Clearing the BattleEffectManager caches also empties the
        /// placeholder entries the loaders use to skip repeats.
        /// </summary>
        private void Initialize(bool isOnDestroy = false)
		{
			loadingCount = 0;
			loadedCount = 0;

			//生成してあるリストをクリア
			AllyModels.Clear();
            EnemyModels.Clear();
            AllySkillDictionary.Clear();
            JobSkillDictionary.Clear();
            RangerJobSkillDictionary.Clear();
            EnemySkillDictionary.Clear();
            UltDictionary.Clear();
            AllySkillIDs.Clear();
            EnemySkillIDs.Clear();
            RaiseParams.Clear();
            UnitIcons.Clear();
            AllyUnitIDs.Clear();
            UserIDs.Clear();
            ResultInfoList.Clear();
            TutorialPopupImages.Clear();

            MinionDropInfos.Clear();
            BossDropInfos.Clear();
            MidBossDropInfos.Clear();
            RaidBossPartsDropInfos.Clear();
            RaidBossDamageDropInfos.Clear();
            BossPartsBreakInfos.Clear();
            enemyUnitIDList.Clear();
            AllyUnitIDList.Clear();
            AllyBaseAnimations.Clear();

			// 武器情報などのクリア
			Weapons.Clear();
			UnitWeaponDictionary.Clear();
			WeaponSkillDictionary.Clear();

			// 状態異常などディクショナリのクリア
			MonsterAbilityList.Clear();
			Singleton<BattleEffectManager>.Instance.BuffInEffects.Clear();
            Singleton<BattleEffectManager>.Instance.BuffLoopEffects.Clear();
            Singleton<BattleEffectManager>.Instance.DebuffInEffects.Clear();
            Singleton<BattleEffectManager>.Instance.DebuffLoopEffects.Clear();
            Singleton<BattleEffectManager>.Instance.DebuffOutEffects.Clear();
            Singleton<BattleEffectManager>.Instance.SummonSpawnEffects.Clear();
            Singleton<BattleEffectManager>.Instance.UltCutInColorIllusts.Clear();
            Singleton<BattleEffectManager>.Instance.UltCutInAlphaIllusts.Clear();
            Singleton<BattleEffectManager>.Instance.CastEffects.Clear();
            Singleton<BattleEffectManager>.Instance.UniqueCastEffects.Clear();
            Singleton<BattleEffectManager>.Instance.HitEffects.Clear();
            Singleton<BattleEffectManager>.Instance.CommonEffects.Clear();
            Singleton<BattleEffectManager>.Instance.IsDownloadedTornadoEffect = false;
			Singleton<BattleEffectManager>.Instance.IsDownloadedRangerjobArrowEffect = false;
			// ギミック系
			Singleton<BattleEffectManager>.Instance.GimmickLevelTextures.Clear();
            Singleton<BattleEffectManager>.Instance.GimmickTextures.Clear();
            Singleton<BattleEffectManager>.Instance.GimmickEffects.Clear();
            Singleton<BattleEffectManager>.Instance.GimmickInfos.Clear();

			// In a tutorial battle a normal reset clears the adventure controller's isBattleLoad
			// flag, which LoadCoroutine sets again once the server data is in; the OnDestroy path
			// skips this.
			if (isOnDestroy == false)
			{
				if (BattleTutorialManager.Instance.IsTutorialBattle() == true)
				{
					AdventureController.Instance.ctrlData.isBattleLoad = false;
				}
			}
			// TutorialBattle3Assets is created only in one tutorial branch of LoadCoroutine, so it
			// can still be null here.
			if (TutorialBattle3Assets != null)
			{
				TutorialBattle3Assets.Clear();
			}
			// Cleared so a rare icon from the previous load is not requested again; LoadQuestData
			// sets it afresh when a wave has a rare minion.
			rareEnemyID = 0;
			isError = false;
		}
        /// <summary>
        /// Entry point for a full load or reload. StopCoroutine with the name halts a LoadCoroutine
        /// started through this same string overload, so calling Load again, as the timeout retry
        /// does, does not leave two passes of LoadCoroutine running; coroutines that LoadCoroutine
        /// started itself are not stopped by this call.
        /// </summary>
        public void Load()
		{
			StopCoroutine("LoadCoroutine");
			StartCoroutine("LoadCoroutine");
		}
		//ダウンロード処理を一まとめにした
		public IEnumerator LoadCoroutine()
		{
			//ダウンロード出来ていない音声回避
			int soundCount = 0;
			//チュートリアル時の未ダウンロードカウント
			int tutorialCount = 0;

			// アクティブになっているキャラクターのリストの削除
            Initialize();

			// Runs the whole load in order: reset, quest data, server data, then asset coroutines
			// that register in loadingCount as soon as they start. Sounds are tallied in
			// soundCount and added to loadingCount in one step; the method then waits for the
			// non-sound work, starts the root, common, voice and BGM sounds, waits for the sound
			// system and IsLoaded, and finally attaches skill components. LoadQuestData comes
			// first because everything after it reads Wave, the slot tables and enemyUnitIDList.
			GameDataManager.QuestData questData = LoadQuestData();

			//マスターデータのダウンロード処理

			yield return StartCoroutine(LoadFromServer(questData));

			//チュートリアルのダウンロード処理

			if (BattleTutorialManager.Instance.IsTutorialBattle() == true)
			{
				// Set only after the server data is in; Initialize clears it again at the start of
				// the next load.
				AdventureController.Instance.ctrlData.isBattleLoad = true;

                // The adventure loader's pending count is added to loadingCount together with
                // soundCount and kept out of the non-sound wait, so tutorial assets are part of
                // the final IsLoaded check.
                tutorialCount += AdventureController.Instance.ctrlAdvLoad.GetLoadingCount();

                // Each tutorial battle preloads its own popup images; the last branch also creates
                // TutorialBattle3Assets and loads the enemy effects 5000 to 5002 into it, keyed by
                // those numbers.
                if (BattleTutorialManager.Instance.IsTutorialBattle1() == true)
				{
					StartCoroutine(LoadTutorialImage(6));
				}
				else if (BattleTutorialManager.Instance.IsTutorialBattle2() == true)
				{
					StartCoroutine(LoadTutorialImage(2));
					StartCoroutine(LoadTutorialImage(3));
				}
				else
				{
					StartCoroutine(LoadTutorialImage(4));
					StartCoroutine(LoadTutorialImage(5));
					StartCoroutine(LoadTutorialImage(7));
					TutorialBattle3Assets = new Dictionary<int, UnityEngine.Object>();
					for (int i = 5000; i <= 5002; i++)
					{
						StartCoroutine(LoadTutorialEnemyEffect(i));
					}
				}
			}

			// リソースのダウンロード処理(背景
			StartCoroutine(LoadBackground());

            // リソースのダウンロード処理(演出
			LoadEffects();

			LoadQuickChatIcon();

			LoadProductionAsset();

			// リソースのダウンロード処理(ユニット)
            LoadAllyUnits();

            // The ally and enemy unit steps must run before the skill loops below: LoadAllyUnits
            // fills the ally, job, ranger job, ult and weapon skill tables and LoadEnemyUnits
            // fills EnemySkillDictionary, which those loops iterate.
            LoadEnemyUnits();

			// レア演出は一番あとにロード
			if(rareEnemyID != 0)
			{
				// rareEnemyID holds the monster base ID set by LoadQuestData for a rare minion;
				// zero means the quest has none and no icon is loaded.
				StartCoroutine(LoadRareMonsterIcon(rareEnemyID));
			}

			// リソースのダウンロード処理(スキル)
			foreach (KeyValuePair<long, Dictionary<int, Dictionary<int, Skill>>> user in this.AllySkillDictionary)
			{
				foreach (KeyValuePair<int, Dictionary<int, Skill>> unit in user.Value)
				{
					foreach (KeyValuePair<int, Skill> skill in unit.Value)
					{
						// A skill whose last command is SpecialAttack plays the SpecialAction
						// animation; the lookup needs Command to hold at least one entry.
						if (skill.Value.Command[skill.Value.Command.Count - 1] == Command.SpecialAttack)
						{
							skill.Value.ActionType = UnitAnimName.SpecialAction;
						}
						// Each ally skill starts three loads: its effect prefab with the skin of
						// that player's unique unit, its hit and status effects, and its sound.
						// The sound does not touch loadingCount here; it is one of the per-skill
						// units of soundCount added later.
						StartCoroutine(LoadSkillEffect(skill.Value, Skindata, GetUserUnitID(user.Key, unit.Key)));
						LoadEffects(skill.Value);
						StartCoroutine(LoadAllySkillSE(skill.Value.SkillID));
					}
				}
			}

			foreach (Skill skill in this.JobSkillDictionary.Values)
			{
				// Every job skill plays the JobAction animation; warrior, thief and shielder
				// skills have their own loaders because they also fill shared effects in
				// BattleEffectManager, and any other job loads a single unique01 prefab.
				skill.ActionType = UnitAnimName.JobAction;
				if (skill.Job == Job.Warrior)
				{
					StartCoroutine(LoadWarriorJobSkillEffect(skill));
				}
				else if (skill.Job == Job.Thief)
				{
					StartCoroutine(LoadThiefJobSkillEffect(skill));
				}
				else if (skill.Job == Job.Shielder)
				{
					StartCoroutine(LoadShielderJobSkillEffect(skill));
				}
				else
				{
					StartCoroutine(LoadJobSkillEffect(skill));
				}
				LoadEffects(skill);
				StartCoroutine(LoadJobSkillSE(skill.Job));
			}

			foreach (Skill skill in this.RangerJobSkillDictionary.Values)
			{
				skill.ActionType = UnitAnimName.JobAction;
				StartCoroutine(LoadRangerJobSkillEffect(skill));
				LoadEffects(skill);
				// Ranger job skill sounds reuse the ally skill sound loader keyed by the skill
				// root ID; each is budgeted by the RangerJobSkillDictionary term of soundCount.
				StartCoroutine(LoadAllySkillSE(skill.Root.ID));
			}

			// The shared arrow effect is requested whenever at least one ranger job skill exists,
			// and the download flag in BattleEffectManager keeps it to one download per load.
			if (RangerJobSkillDictionary.Count > 0)
			{
				StartCoroutine(LoadRangerJobArrowSkillEffect());
			}

			// One effect, one position animation and one sound are started for each skin version
			// of each ultimate.
			foreach (Dictionary<int, Skill> ultdata in this.UltDictionary.Values)
			{
				foreach (KeyValuePair<int, Skill> ult in ultdata)
				{
					ult.Value.ActionType = UnitAnimName.Ult;
					StartCoroutine(LoadUltEffect(ult.Value, ult.Key, Skindata));
					LoadEffects(ult.Value);
					StartCoroutine(LoadUltSE(ult.Value.SkillID));
				}
			}

			// 武器スキルの読み込み
			int weaponcont = 0;	//武器スキル数生成
			// weaponcont counts the weapon skills started here so soundCount can budget one weapon
			// skill sound for each of them.
			foreach (Dictionary<int, Dictionary<int, Skill>> userSkills in this.WeaponSkillDictionary.Values)
			{
				foreach (Dictionary<int, Skill> unitSkills in userSkills.Values)
				{
					foreach (Skill skill in unitSkills.Values)
					{
						skill.ActionType = UnitAnimName.WeaponSkill;
						StartCoroutine(LoadWeaponSkillEffect(skill));
						LoadEffects(skill);
						StartCoroutine(LoadWeaponSkillSE(skill.SkillID));
						weaponcont++;
					}
				}
			}

			// Enemy skills include the replacement skills for breakable parts added by
			// LoadEnemyUnits, so each of those also gets a prefab, effects and a sound.
			foreach (Skill skill in this.EnemySkillDictionary.Values)
			{
				StartCoroutine(LoadMonsterSkillEffect(skill));
				LoadEffects(skill);
				StartCoroutine(LoadEnemySkillSE(skill.SkillID));
			}

			// ギミック系
			for (int i=0;i<MonsterAbilityList.Count; ++i)
			{
				// ギミックレベル
				StartCoroutine(LoadGimmickLevelCoroutine(MonsterAbilityList[i].AbilityLevel));

				// アビリティテクスチャ
				StartCoroutine(LoadGimmickTextureCoroutine(MonsterAbilityList[i]));

				// アビリティエフェクト
				StartCoroutine(LoadGimmickEffectCoroutine(MonsterAbilityList[i]));

				// インフォメーション
				StartCoroutine(LoadGimmickInfoCoroutine(MonsterAbilityList[i]));
			}

			// リソースのダウンロードが完了したかチェックしている
			// Skill Root SE, Enemy Voice Root
			soundCount += 2;
			// Battle Other SE
			soundCount += 1;
			// Ally Voice
			soundCount += AllyUnitIDList.Count;
			// Enemy Voice
			soundCount += enemyUnitIDList.Count;
			// Job Skill SE
			soundCount += this.JobSkillDictionary.Count;
			// ranger SE
			soundCount += this.RangerJobSkillDictionary.Count;
			// soundCount must equal the number of sound completions that add to loadedCount: 3 for
			// the two roots and the common SE, one voice per ally and enemy ID, one per job,
			// ranger, ult skin, weapon, enemy and ally skill, 3 for status and the two BGMs, and 1
			// for gimmicks when present. Example: 2 allies, 3 enemies, 1 job skill, 2 ults, 4
			// enemy skills, 8 ally skills and nothing else give 3 + 2 + 3 + 1 + 2 + 4 + 3 + 8 =
			// 26.
			foreach (Dictionary<int, Skill> ultdata in this.UltDictionary.Values)
			{
				foreach (KeyValuePair<int, Skill> ult in ultdata)
				{
					soundCount += 1;
				}
			}
			soundCount += weaponcont;
			soundCount += this.EnemySkillDictionary.Count;
			// Buff, DeBuff Status SE
			soundCount += 1;
			// 通常BGM
			soundCount += 1;
			// ボスBGM
			soundCount += 1;
			// Gimmick SE
			if (MonsterAbilityList.Count > 0)
			{
				soundCount += 1;
			}
			//総スキル数カウント
			foreach (var item in this.AllySkillDictionary.Values)
			{
				foreach (var unit in item.Values)
				{
					soundCount += unit.Count;
				}
			}

            // The sound budget and the tutorial count join loadingCount in a single step, after
            // every asset coroutine started above has already registered itself.
            loadingCount += soundCount + tutorialCount;

            // Waits until loadedCount reaches the non-sound part of the total. Example: 40
            // registered asset units, soundCount 26 and tutorialCount 0 make loadingCount 66, and
            // the loop waits for loadedCount 40; the hit effect and summon enemy sounds are inside
            // those 40 because they were registered directly with loadingCount.
            while (loadedCount < loadingCount - soundCount - tutorialCount)
			{
				yield return 0;
			}

            // The battle system SE load starts only now; LoadSkillRootSE, LoadEnemyVoiceRoot and
            // LoadCommonSEs each wait for its isBattleDefaultLoadEnd flag before binding.
            Singleton<CriSoundLoader>.Instance.LoadBattleSystemSE();

			//以下は関数コールで対応
			StartCoroutine(LoadSkillRootSE());
			StartCoroutine(LoadEnemyVoiceRoot());
			StartCoroutine(LoadCommonSEs());
			LoadStatusSE();
			if (MonsterAbilityList.Count > 0)
			{
				LoadGimmickSE();
			}
			// Both BGM IDs are chosen from quest type, quest ID, difficulty and event type;
			// LoadBGM completes one budgeted unit for each, whether or not it downloads anything.
			int bgmId = CriSoundModel.GetBattleBgmId(questData.questType, questData.questId, questData.difficulty,questData.eventType);
			int bossBgmId = CriSoundModel.GetBossBgmId(questData.questType, questData.questId, questData.difficulty, questData.eventType);

            // 通常BGM
            StartCoroutine(LoadBGM(bgmId));
			// ボスBGM
			StartCoroutine(LoadBGM(bossBgmId));

			for (int i = 0; i < AllyUnitIDList.Count; i++)
			{
				StartCoroutine(LoadAllyUnitVoice(AllyUnitIDList[i]));
			}
			for (int i = 0; i < enemyUnitIDList.Count; i++)
			{
				StartCoroutine(LoadEnemyUnitVoice(enemyUnitIDList[i]));
			}

			//先行逃げ対策
			while (!Singleton<CriSoundLoader>.Instance.isBattleDefaultLoadEnd)
			{
				yield return null;
			}

			// First the default sound set, then every registered load including sounds must be
			// done; a timeout stops this coroutine through StopAllCoroutines instead of letting it
			// reach the attach step.
			while (!IsLoaded)
			{
				yield return 0;
			}

			// Components are attached only after all loads have finished, because the load
			// coroutines assign skill.EffectAsset as their downloads complete.
			AttachSkillComponents();
		}
		/// <summary>
		/// 他の処理の前提になるロードを行う
		/// バトルを行う上で必要な情報を入れこむ
		/// </summary>
		private GameDataManager.QuestData LoadQuestData()
		{
			// Reads the current quest from BattleManager and builds all quest-derived state: Wave,
			// DifficultyModulus, ComprehensiveInfo and MonsterAbilityList according to quest type,
			// then the four ally slots, the user and result tables, PlayerCount, the local unit
			// and the deduplicated enemy list. Master data tables are looked up with string keys,
			// so every ID goes through ToString.
			GameDataManager.QuestData _questData = PhotonSingleton<BattleManager>.Instance.CurrentQuestData;

			backgroundID = _questData.bgId;

			int gimmickId = 0;

            // The first tutorial battle takes its zone and wave data from the tutorial tables
            // regardless of questType and gets no ComprehensiveInfo or gimmicks.
            if (BattleTutorialManager.Instance.IsTutorialBattle1() == true)
			{
				Wave = new BattleWave(
				CacheManager.TutorialZoneMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()],
				CacheManager.TutorialZoneWaveMasterData[_questData.zoneId.ToString()]);

				// 経験値を取得するのに使用する倍数
				DifficultyModulus = new DifficultyModulus(CacheManager.TutorialZoneMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()]);
			}
			else
			{
				// For normal quests the zone row is looked up by difficulty and then quest ID and
				// the waves by zone ID; the zone row's id selects the gimmick rows, each turned
				// into a MonsterAbility with its boss ID, level and burst flag.
				switch ((GameDataManager.QuestType)_questData.questType)
				{
					case GameDataManager.QuestType.QUEST:
						Wave = new BattleWave(
						CacheManager.ZoneMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()],
						CacheManager.ZoneWaveMasterData[_questData.zoneId.ToString()]);

						// 経験値を取得するのに使用する倍数
						DifficultyModulus = new DifficultyModulus(CacheManager.ZoneMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()]);

						ComprehensiveInfo = new QuestComprehensiveInfo(CacheManager.ZoneMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()]);
						gimmickId = CacheManager.ZoneMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()].id;
						if (CacheManager.ZoneGimmickMasterData.ContainsKey(gimmickId.ToString()))
						{
							Dictionary<string, ZoneGimmickDataModel> inputGimmickMaster = CacheManager.ZoneGimmickMasterData[gimmickId.ToString()];
							foreach (ZoneGimmickDataModel gimmick in inputGimmickMaster.Values)
							{
								MonsterAbilityList.Add(new MonsterAbility(
									CacheManager.GimmickMasterData[gimmick.gimmick_id.ToString()],
									gimmick.boss_id,
									gimmick.gimmick_lv,
									gimmick.burst_flag));
							}
						}
						break;
					// BATTLESTEP looks its wave table up by the difficulty row's id rather than by
					// zone ID.
					case GameDataManager.QuestType.BATTLESTEP:
						Wave = new BattleWave(
						CacheManager.BattleStepDifficultyMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()],           // GameMasterData.DataZone
					CacheManager.BattleStepWaveMasterData[CacheManager.BattleStepDifficultyMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()].id.ToString()]);           // GameMasterData.DataZoneWaveData

						// 経験値を取得するのに使用する倍数
						DifficultyModulus = new DifficultyModulus(CacheManager.BattleStepDifficultyMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()]);

						ComprehensiveInfo = new QuestComprehensiveInfo(CacheManager.BattleStepDifficultyMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()]);
						gimmickId = CacheManager.BattleStepDifficultyMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()].id;
						if (CacheManager.BattleStepGimmickMasterData.ContainsKey(gimmickId.ToString()))
						{
							Dictionary<string, BattleStepGimmickDataModel> inputGimmickMaster = CacheManager.BattleStepGimmickMasterData[gimmickId.ToString()];
							foreach (BattleStepGimmickDataModel gimmick in inputGimmickMaster.Values)
							{
								MonsterAbilityList.Add(new MonsterAbility(
									CacheManager.GimmickMasterData[gimmick.gimmick_id.ToString()],
									gimmick.boss_id,
									gimmick.gimmick_lv,
									gimmick.burst_flag));
							}
						}
						break;
					// MULTIQUEST waves and gimmicks are found through the quest row, with waves
					// keyed by quest ID.
					case GameDataManager.QuestType.MULTIQUEST:
						Wave = new BattleWave(
						CacheManager.MultiQuestMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()],
						CacheManager.MultiQuestWaveMasterData[_questData.questId.ToString()]);

						// 経験値を取得するのに使用する倍数
						DifficultyModulus = new DifficultyModulus(CacheManager.MultiQuestMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()]);

						ComprehensiveInfo = new QuestComprehensiveInfo(CacheManager.MultiQuestMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()]);
						gimmickId = CacheManager.MultiQuestMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()].id;
						if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(gimmickId.ToString()))
						{
							Dictionary<string, MultiQuestGimmickDataModel> inputGimmickMaster = CacheManager.MultiQuestGimmickMasterData[gimmickId.ToString()];
							foreach (MultiQuestGimmickDataModel gimmick in inputGimmickMaster.Values)
							{
								MonsterAbilityList.Add(new MonsterAbility(
									CacheManager.GimmickMasterData[gimmick.gimmick_id.ToString()],
									gimmick.boss_id,
									gimmick.gimmick_lv,
									gimmick.burst_flag));
							}
						}
						break;
					case GameDataManager.QuestType.EVENTMULTIQUEST:
						// Event type 1000 builds a raid: a single wave under key 1 holding only
						// RaidBossDetail, marked as having a boss, with the position read from the
						// user's raid event data. It sets IsRaidBattle, which LoadFromServer reads
						// later to choose SetRaidDropData, and creates no ComprehensiveInfo or
						// gimmicks.
						if (_questData.eventType == 1000)
						{
							PhotonSingleton<BattleManager>.Instance.IsRaidBattle = true;
							Wave = new BattleWave();
							Wave.ExistsBoss = true;
							Wave raidWave = new Wave();
							Wave.Waves.Add(1, raidWave);
							raidWave.RaidBossDetail = new WaveUnitInfo();
							RaidQuestDataModel raidData = CacheManager.RaidQuestMasterData[_questData.questId.ToString()][_questData.difficulty.ToString()];
							raidWave.RaidBossDetail.UnitID = raidData.raidboss_id;
							raidWave.RaidBossDetail.Position = (int)Singleton<GameDataManager>.Instance.eventData.raidEventData[_questData.questId].position;
							// 経験値を取得するのに使用する倍数
							DifficultyModulus = new DifficultyModulus(raidData);
						}
						else if (_questData.eventType == 2000)
						{
							// Event type 2000 reads the dimension tables keyed by quest ID, adds
							// its gimmicks and copies the quest's burst rows into BurstList.
							Wave = new BattleWave(
							CacheManager.DimensionQuestMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()],
							CacheManager.DimensionWaveMasterData[_questData.questId.ToString()]);

							// 経験値を取得するのに使用する倍数
							DifficultyModulus = new DifficultyModulus(CacheManager.DimensionQuestMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()]);

							ComprehensiveInfo = new QuestComprehensiveInfo(CacheManager.DimensionQuestMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()]);
							// ギミック
							if (CacheManager.DimensionGimmickMasterData.ContainsKey(_questData.questId.ToString()))
							{
								Dictionary<string, DimensionGimmickDataModel> inputGimmickMaster = CacheManager.DimensionGimmickMasterData[_questData.questId.ToString()];
								foreach (DimensionGimmickDataModel gimmick in inputGimmickMaster.Values)
								{
									MonsterAbilityList.Add(new MonsterAbility(
										CacheManager.GimmickMasterData[gimmick.gimmick_id.ToString()],
										gimmick.boss_id,
										gimmick.gimmick_lv,
										gimmick.burst_flag));
								}
							}
							// 次元の歪
							if (CacheManager.DimensionBurstMasterData.ContainsKey(_questData.questId.ToString()))
							{
								Dictionary<string, DimensionBurstDataModel> inputBurstMaster = CacheManager.DimensionBurstMasterData[_questData.questId.ToString()];
								foreach (DimensionBurstDataModel burst in inputBurstMaster.Values)
								{
									BurstList.Add(burst);
								}
							}
						}
						else
						{
							// Other event quests index their quest table by quest ID and then
							// difficulty, the reverse of the other types, and their waves by
							// difficulty alone.
							Wave = new BattleWave(
							CacheManager.EventMultiQuestMasterData[_questData.questId.ToString()][_questData.difficulty.ToString()],
							CacheManager.EventQuestWaveMasterData[_questData.difficulty.ToString()]);

							// 経験値を取得するのに使用する倍数
							DifficultyModulus = new DifficultyModulus(CacheManager.EventMultiQuestMasterData[_questData.questId.ToString()][_questData.difficulty.ToString()]);

							ComprehensiveInfo = new QuestComprehensiveInfo(CacheManager.EventMultiQuestMasterData[_questData.questId.ToString()][_questData.difficulty.ToString()]);
							gimmickId = CacheManager.EventMultiQuestMasterData[_questData.questId.ToString()][_questData.difficulty.ToString()].id;
							if (CacheManager.EventQuestGimmickMasterData.ContainsKey(gimmickId.ToString()))
							{
								Dictionary<string, EventQuestGimmickDataModel> inputGimmickMaster = CacheManager.EventQuestGimmickMasterData[gimmickId.ToString()];
								foreach (EventQuestGimmickDataModel gimmick in inputGimmickMaster.Values)
								{
									MonsterAbilityList.Add(new MonsterAbility(
										CacheManager.GimmickMasterData[gimmick.gimmick_id.ToString()],
										gimmick.boss_id,
										gimmick.gimmick_lv,
										gimmick.burst_flag));
								}
							}
						}
						break;
					case GameDataManager.QuestType.TRAINING:
						// TrainingManager Component追加
						PhotonSingleton<BattleManager>.Instance.IsTrainingMode = true;
						// Training sets IsTrainingMode before LoadFromServer runs, so weapon and
						// raise data come from local tables, and attaches a TrainingManager to
						// this object; the modulus and info objects are default-constructed.
						gameObject.AddComponent<TrainingManager>();
						// マスターデータ設定
						Wave = new BattleWave(
						CacheManager.TrainingZoneMasterData[_questData.difficulty.ToString()][_questData.questId.ToString()],
						CacheManager.TrainingZoneWaveMasterData[_questData.zoneId.ToString()]);
						// 経験値計算に使用する倍数
						DifficultyModulus = new DifficultyModulus();
						ComprehensiveInfo = new QuestComprehensiveInfo();
						break;
					case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
						// Solo experience quests key both their zone and wave tables by quest ID
						// alone.
						Wave = new BattleWave(
						CacheManager.ExperienceZoneMasterData[_questData.questId.ToString()],
						CacheManager.ExperienceZoneWaveMasterData[_questData.questId.ToString()]);
						// 経験値を取得するのに使用する倍数
						DifficultyModulus = new DifficultyModulus(CacheManager.ExperienceZoneMasterData[_questData.questId.ToString()]);
						break;
					default:
						break;
				}
			}
			// 基本となるGraphicIDを設定する
			{
				// バトル参加ユニット
				AllyUnitIDs.Add(1, new Dictionary<long, int> { { _questData.player1, _questData.unitId1 } });
				// Slots 1 to 4 each map one player ID to that slot's unit ID; empty slots are
				// added too, with unit ID 0, and LoadAllyUnits skips them. Add throws on an
				// existing key, so these tables rely on Initialize having emptied them.
				AllyUnitIDs.Add(2, new Dictionary<long, int> { { _questData.player2, _questData.unitId2 } });
				AllyUnitIDs.Add(3, new Dictionary<long, int> { { _questData.player3, _questData.unitId3 } });
				AllyUnitIDs.Add(4, new Dictionary<long, int> { { _questData.player4, _questData.unitId4 } });

				// ユーザーデータ(名前等)
				UserIDs.Add(1, _questData.userId1);
				UserIDs.Add(2, _questData.userId2);
				UserIDs.Add(3, _questData.userId3);
				UserIDs.Add(4, _questData.userId4);

				// 結果表示に使う情報

				ResultInfoList.Add(new ResultInfoIDs() { UserID = _questData.player1, UnitID = _questData.unitId1, UniqueUnitID = _questData.unitUniqueID1});
				// ResultInfoList pairs the playerN values with the units, while userUnitIDList
				// below pairs the userIdN values; GetUserUnitID and LoadAllyUnits search only
				// userUnitIDList.
				ResultInfoList.Add(new ResultInfoIDs() { UserID = _questData.player2, UnitID = _questData.unitId2, UniqueUnitID = _questData.unitUniqueID2});
				ResultInfoList.Add(new ResultInfoIDs() { UserID = _questData.player3, UnitID = _questData.unitId3, UniqueUnitID = _questData.unitUniqueID3});
				ResultInfoList.Add(new ResultInfoIDs() { UserID = _questData.player4, UnitID = _questData.unitId4, UniqueUnitID = _questData.unitUniqueID4});

                userUnitIDList.Add(new ResultInfoIDs() { UserID = _questData.userId1, UnitID = _questData.unitId1, UniqueUnitID = _questData.unitUniqueID1 });
                userUnitIDList.Add(new ResultInfoIDs() { UserID = _questData.userId2, UnitID = _questData.unitId2, UniqueUnitID = _questData.unitUniqueID2 });
                userUnitIDList.Add(new ResultInfoIDs() { UserID = _questData.userId3, UnitID = _questData.unitId3, UniqueUnitID = _questData.unitUniqueID3 });
                userUnitIDList.Add(new ResultInfoIDs() { UserID = _questData.userId4, UnitID = _questData.unitId4, UniqueUnitID = _questData.unitUniqueID4 });

                // PlayerCount counts only slots with both a positive player ID and a positive unit
                // ID. Example: slots (11, 5), (12, 0), (0, 7) and (13, 5) give 2.
                PhotonSingleton<BattleManager>.Instance.PlayerCount = 0;
				if (0 < _questData.player1 && 0 < _questData.unitId1)
				{
					++PhotonSingleton<BattleManager>.Instance.PlayerCount;
				}
				if (0 < _questData.player2 && 0 < _questData.unitId2)
				{
					++PhotonSingleton<BattleManager>.Instance.PlayerCount;
				}
				if (0 < _questData.player3 && 0 < _questData.unitId3)
				{
					++PhotonSingleton<BattleManager>.Instance.PlayerCount;
				}
				if (0 < _questData.player4 && 0 < _questData.unitId4)
				{
					++PhotonSingleton<BattleManager>.Instance.PlayerCount;
				}
				// Each positive unit ID is kept once, in slot order, so two players on the same
				// unit share one voice load and one local weapon and raise entry. Example: units
				// 5, 0, 7, 5 give [5, 7].
				if (0 < _questData.unitId1)
				{
					AllyUnitIDList.Add(_questData.unitId1);
				}
				if (0 < _questData.unitId2 && AllyUnitIDList.Contains(_questData.unitId2) == false)
				{
					AllyUnitIDList.Add(_questData.unitId2);
				}
				if (0 < _questData.unitId3 && AllyUnitIDList.Contains(_questData.unitId3) == false )
				{
					AllyUnitIDList.Add(_questData.unitId3);
				}
				if (0 < _questData.unitId4 && AllyUnitIDList.Contains(_questData.unitId4) == false )
				{
					AllyUnitIDList.Add(_questData.unitId4);
				}
				// leaderIndex must be one of the slot keys 1 to 4; that slot's table holds a
				// single entry, whose unit ID becomes MyUnitID.
				PhotonSingleton<BattleManager>.Instance.MyPositionIndex = _questData.leaderIndex;

				Dictionary<long, int> myPosition = this.AllyUnitIDs[_questData.leaderIndex];
				foreach (long key in myPosition.Keys)
				{
					PhotonSingleton<BattleManager>.Instance.MyUnitID = myPosition[key];
				}

				// 敵モデル
				int[] minionIDs = this.Wave.GetMinionIDs();
				// Minion, mid-boss and boss IDs of every wave are merged into enemyUnitIDList in
				// that order, with zeros and repeats left out.
				for (int i = 0; i < minionIDs.Length; i++)
				{
					if (minionIDs[i] != 0 && !this.enemyUnitIDList.Contains(minionIDs[i]))
					{
						this.enemyUnitIDList.Add(minionIDs[i]);
					}
				}
				int[] midbossIDs = this.Wave.GetMidBossIDs();
				for (int i = 0; i < midbossIDs.Length; i++)
				{
					if (midbossIDs[i] != 0 && !this.enemyUnitIDList.Contains(midbossIDs[i]))
					{
						this.enemyUnitIDList.Add(midbossIDs[i]);
					}
				}
				int[] bossIDs = this.Wave.GetBossIDs();
				for (int i = 0; i < bossIDs.Length; i++)
				{
					if (bossIDs[i] != 0 && !this.enemyUnitIDList.Contains(bossIDs[i]))
					{
						this.enemyUnitIDList.Add(bossIDs[i]);
					}
				}
				// レイドボスとレア敵を追加する
				foreach (Wave item in this.Wave.Waves.Values)
				{
					// A raid wave contributes its boss ID directly; other waves are scanned for
					// rare minions, whose monster base ID goes to rareEnemyID, so with several
					// rare minions the last one scanned decides the icon.
					if (item.RaidBossDetail != null)
					{
						this.enemyUnitIDList.Add(item.RaidBossDetail.UnitID);
					}
					else
					{
						// ユニットIDを検索してレアかどうか判別する
						for (int j = 0; j < item.MinionWaveDetails.Count; j++)
						{
							if (item.MinionWaveDetails[j].UnitID != 0)
							{
								if (item.MinionWaveDetails[j].IsRareEnemy)
								{
									// レアの場合
									rareEnemyID = CacheManager.MonsterMasterData[item.MinionWaveDetails[j].UnitID.ToString()].base_id;
									if (!this.enemyUnitIDList.Contains(item.MinionWaveDetails[j].UnitID))
									{
										this.enemyUnitIDList.Add(item.MinionWaveDetails[j].UnitID);
									}
								}
							}
						}
					}
				}
			}
			return _questData;
		}
		/// <summary>
		/// Starts at most one download per weapon ID within a load: the null placeholder makes a
		/// later call for the same ID return at once, and LoadWeaponCoroutine replaces it with the
		/// asset.
		/// </summary>
		private void LoadWeapon(int weaponID)
		{
			if (this.Weapons.ContainsKey(weaponID))
			{
				return;
			}
			this.Weapons.Add(weaponID, null);
			StartCoroutine(LoadWeaponCoroutine(weaponID));
			return;
		}
		private IEnumerator LoadWeaponCoroutine(int weaponID)
		{
			// The count is taken inside the coroutine but before its first yield, so it is already
			// in loadingCount when StartCoroutine returns to LoadWeapon.
			this.loadingCount++;
			string weaponPath = weaponFilePath + "uw" + weaponID.Complete(4) + "_pre";
			WeaponBundle weaponAssetBundle = Singleton<UnitLoader>.Instance.LoadWeapon(weaponID);
			while (!weaponAssetBundle.IsDone)
			{
				yield return 0;
			}
			// On timeout the coroutine ends without adding to loadedCount and MakeTimeoutPopup
			// halts the whole load, so IsLoaded stays false for this pass; every asset loader
			// below follows this pattern.
			if (weaponAssetBundle.IsTimeout)
			{
				MakeTimeoutPopup();
				yield break;
			}
			// The asset is stored before the count rises, so once IsLoaded holds the table holds
			// the asset and not the placeholder; the loaders below keep the same order.
			this.Weapons[weaponID] = weaponAssetBundle.WeaponAsset;
			loadedCount++;
			yield break;
		}
		/// <summary>
		/// Jsonから武器情報をセット
		/// </summary>
		/// <param name="data"></param>
		private void SetWeaponData(JsonData data)
		{
			// Reads one entry per party member from the server JSON: user_id, unit_id and
			// weapon.main and weapon.sub arrays of objects with weapon_id, level and awakening.
			// Entries with user_id 0 are skipped and null data leaves the table empty.
			// MainSkillAvailableNum comes from the weapon master: normal_mws_value while awakening
			// is below 4, awakening_mws_value from 4 up; example: awakening 3 uses
			// normal_mws_value, awakening 4 uses awakening_mws_value.
			if (data == null)
			{
				return;
			}
			for (int i = 0; i < data.Count; i++)
			{
				var user_id = System.Convert.ToInt64(data[i]["user_id"].ToString());
				var unit_id = data[i]["unit_id"].ToInt32();
				// ソロの場合は自分以外情報が送られてこないので参照しないで良い
				if (user_id == 0)
				{
					continue;
				}

				UnitWeaponData wepondata = new UnitWeaponData();

				#region 武器情報を取得
				if (data[i]["weapon"]["main"].IsArray)
				{
					for (int j = 0; j < data[i]["weapon"]["main"].Count; j++)
					{
						// Only index 0 of the main array is read; any later main entries are
						// ignored.
						if (j != 0)
						{
							break;
						}
						wepondata.MainWeaponID = data[i]["weapon"]["main"][j]["weapon_id"].ToInt32();
						wepondata.MainWeaponLevel = data[i]["weapon"]["main"][j]["level"].ToInt32();
						wepondata.MainWeaponAwakening = data[i]["weapon"]["main"][j]["awakening"].ToInt32();

						#region 武器の最大スロット数を求める
						//装備しているスキル
						WeaponDataModel weaponInfo = CacheManager.WeaponMasterData.ContainsKey(wepondata.MainWeaponID.ToString()) ? CacheManager.WeaponMasterData[wepondata.MainWeaponID.ToString()] : null;
						if (weaponInfo != null)
						{
							wepondata.MainSkillAvailableNum = wepondata.MainWeaponAwakening < 4 ? weaponInfo.normal_mws_value : weaponInfo.awakening_mws_value;
						}
						#endregion
					}
				}

				// The three sub arrays are sized to the JSON array so index j follows the JSON
				// order; when sub is not an array they keep UnitWeaponData's defaults.
				if (data[i]["weapon"]["sub"].IsArray)
				{
					wepondata.SubWeaponIDs = new int[data[i]["weapon"]["sub"].Count];
					wepondata.SubWeaponLevels = new int[data[i]["weapon"]["sub"].Count];
					wepondata.SubWeaponAwakenings = new int[data[i]["weapon"]["sub"].Count];
					for (int j = 0; j < data[i]["weapon"]["sub"].Count; j++)
					{
						wepondata.SubWeaponIDs[j] = data[i]["weapon"]["sub"][j]["weapon_id"].ToInt32();
						wepondata.SubWeaponLevels[j] = data[i]["weapon"]["sub"][j]["level"].ToInt32();
						wepondata.SubWeaponAwakenings[j] = data[i]["weapon"]["sub"][j]["awakening"].ToInt32();
					}
				}
				// The first entry for a user and unit pair is kept; a repeated pair later in the
				// JSON is ignored rather than overwriting it.
				if (!this.UnitWeaponDictionary.ContainsKey(user_id))
				{
					Dictionary<int, UnitWeaponData> @addingData = new Dictionary<int, UnitWeaponData>();
					@addingData.Add(unit_id, wepondata);
					this.UnitWeaponDictionary.Add(user_id, @addingData);
				}
				else if (!this.UnitWeaponDictionary[user_id].ContainsKey(unit_id))
				{
					this.UnitWeaponDictionary[user_id].Add(unit_id, wepondata);
				}
				#endregion
			}
		}

		/// <summary>
		/// 所持データから武器情報をセット
		/// </summary>
		private void SetWeaponData()
		{
			// Training-mode counterpart: builds weapon data for each ally unit ID from the local
			// owned-unit and owned-weapon tables and files all of it under the local user's ID. A
			// unit not found is skipped, and a slot holding 0 or a weapon missing from
			// userWeaponData leaves that entry at its default.
			for (int i = 0; i < this.AllyUnitIDList.Count; i++)
			{
				UserUnitData data = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(this.AllyUnitIDList[i]);
				if (data == null)
				{
					continue;
				}
				UnitWeaponData wepondata = new UnitWeaponData();
				//武器情報を取得
				if (0 < data.main_weapon_ids[0])
				{
					if (Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(data.main_weapon_ids[0]))
					{
						wepondata.MainWeaponID = Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[0]].weapon_id;
						wepondata.MainWeaponLevel = Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[0]].level;
						wepondata.MainWeaponAwakening = Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[0]].awakening;

						#region 武器の最大スロット数を求める
						//装備しているスキル
						WeaponDataModel weaponInfo = CacheManager.WeaponMasterData.ContainsKey(wepondata.MainWeaponID.ToString()) ? CacheManager.WeaponMasterData[wepondata.MainWeaponID.ToString()] : null;
						if (weaponInfo != null)
						{
							wepondata.MainSkillAvailableNum = wepondata.MainWeaponAwakening < 4 ? weaponInfo.normal_mws_value : weaponInfo.awakening_mws_value;
						}
						#endregion
					}
				}
				// The sub arrays are created only when the unit has sub slots, and index j mirrors
				// sub_weapon_ids[j], so an empty or unknown slot stays 0.
				if (0 < data.sub_weapon_ids.Length)
				{
					wepondata.SubWeaponIDs = new int[data.sub_weapon_ids.Length];
					wepondata.SubWeaponLevels = new int[data.sub_weapon_ids.Length];
					wepondata.SubWeaponAwakenings = new int[data.sub_weapon_ids.Length];
				}
				for (int j = 0; j < data.sub_weapon_ids.Length; j++)
				{
					if (0 < data.sub_weapon_ids[j])
					{
						if (Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(data.sub_weapon_ids[j]))
						{
							wepondata.SubWeaponIDs[j] = Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[j]].weapon_id;
							wepondata.SubWeaponLevels[j] = Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[j]].level;
							wepondata.SubWeaponAwakenings[j] = Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[j]].awakening;
						}
					}
				}
				if (!this.UnitWeaponDictionary.ContainsKey(Singleton<GameDataManager>.Instance.userData.Id))
				{
					Dictionary<int, UnitWeaponData> @addingData = new Dictionary<int, UnitWeaponData>();
					@addingData.Add(this.AllyUnitIDList[i], wepondata);
					this.UnitWeaponDictionary.Add(Singleton<GameDataManager>.Instance.userData.Id, @addingData);
				}
				else if (!this.UnitWeaponDictionary[Singleton<GameDataManager>.Instance.userData.Id].ContainsKey(this.AllyUnitIDList[i]))
				{
					this.UnitWeaponDictionary[Singleton<GameDataManager>.Instance.userData.Id].Add(this.AllyUnitIDList[i], wepondata);
				}
			}
		}
		/// <summary>
		/// Queues every effect a skill's details can show: the hit effect chosen by
		/// BattleEffectManager.GetHitEffectID, the buff for StatusChange, the debuff for
		/// StatusAilment, and for the three enchant status changes the debuffs 1, 2 and 11 ahead of
		/// time. The buff and debuff loaders ignore ID 0, and all three ignore IDs already queued,
		/// so calling this for many skills costs one download per distinct effect.
		/// </summary>
		private void LoadEffects(Skill skill)
		{
			// null回避
			if (skill == null || skill.Details == null)
			{
				return;
			}

			// 状態異常エフェクト
			for (int i = 0; i < skill.Details.Count; i++)
			{
                //Hit演出ロード
                StartCoroutine(LoadHitEffect((int)Singleton<BattleEffectManager>.Instance.GetHitEffectID(skill.Details[i])));
				
				// Buff演出ロード
				StartCoroutine(LoadBuffEffect((int)skill.Details[i].StatusChange));
				// 毒エンチャントの場合、毒演出もあらかじめロードしておく
				if (skill.Details[i].StatusChange == StatusChanges.EnchantPoison)
				{
					StartCoroutine(LoadDebuffEffect(1));
				}
				// 麻痺エンチャントの場合、麻痺演出もあらかじめロードしておく
				if (skill.Details[i].StatusChange == StatusChanges.EnchantParalysis)
				{
					StartCoroutine(LoadDebuffEffect(2));
				}
				// 錆びきエンチャントの場合
				if (skill.Details[i].StatusChange == StatusChanges.EnchantRust)
				{
					StartCoroutine(LoadDebuffEffect(11));
				}
				// DeBuff演出ロード
				StartCoroutine(LoadDebuffEffect((int)skill.Details[i].StatusAilment));
			}
		}
		/// <summary>
		/// Completion callback for sound loaders whose work was registered with loadingCount
		/// beforehand, such as the hit effect SE and the summon enemy SE.
		/// </summary>
		private void IncrementLoadedCount()
		{
			loadedCount++;
		}
		/// <summary>
		/// Effects every battle needs whatever the party: BattleEffectManager.Initialize runs
		/// first, then hit effects 28, 29, 30 and 22, and each common effect from 1 to the number
		/// of CommonEffectID names except 3, 4, 9 and 10. Example: with 12 names, IDs 1, 2, 5, 6,
		/// 7, 8, 11 and 12 are loaded.
		/// </summary>
		private void LoadEffects()
		{
			Singleton<BattleEffectManager>.Instance.Initialize();
			// Hit演出
			StartCoroutine(LoadHitEffect(28));
			StartCoroutine(LoadHitEffect(29));
			StartCoroutine(LoadHitEffect(30));
            StartCoroutine(LoadHitEffect(22));

			for (int i = 1; i <= System.Enum.GetNames(typeof(CommonEffectID)).Length; i++)
			{
				if (i == 3
					|| i == 4
					|| i == 9
					|| i == 10
					)
				{
					continue;
				}
				StartCoroutine(LoadCommonEffect(i));
			}
		}
		/// <summary>
		/// Preloads effects for a unit's trait enchant IDs: enchant_id 41 queues the buff named by
		/// enchant_value1, plus debuff 1, 2 or 11 when that value is 14, 15 or 16, the same debuffs
		/// LoadEffects(Skill) preloads for its enchant status changes; enchant_id 42 queues the
		/// debuff named by enchant_value1. Other enchant IDs load nothing, and every trait ID must
		/// exist in EnchantMasterData.
		/// </summary>
		private void LoadTraitEffects(List<int> traitIDs)
		{
			for (int i = 0; i < traitIDs.Count; i++)
			{
				EnchantMasterDataModel enchant = CacheManager.EnchantMasterData[traitIDs[i].ToString()];
				if (enchant.enchant_id == 41)
				{
					StartCoroutine(LoadBuffEffect(enchant.enchant_value1));
					if (enchant.enchant_value1 == 14)
					{
						StartCoroutine(LoadDebuffEffect(1));
					}
					if (enchant.enchant_value1 == 15)
					{
						StartCoroutine(LoadDebuffEffect(2));
					}
					if (enchant.enchant_value1 == 16)
					{
						StartCoroutine(LoadDebuffEffect(11));
					}
				}
				else if (enchant.enchant_id == 42)
				{
					StartCoroutine(LoadDebuffEffect(enchant.enchant_value1));
				}
			}
		}
		/// <summary>
		/// Starts the loads for each filled ally slot, namely base animation per job, main weapon,
		/// trait effects, icon, ultimate cut-in and model, and records the skill, job skill,
		/// ultimate and weapon skill tables that LoadCoroutine iterates next. It runs after
		/// LoadFromServer, so UnitWeaponDictionary is already filled.
		/// </summary>
		private void LoadAllyUnits()
		{
			//前回のバトルのIDからロードするかどうかを判別
			bool loadflag = false;
			// loadflag is true when any slot's unit ID, zeros included, is missing from
			// BattleAllyUnitIDsCache. Example: cache {5, 7, 0} with slots 5, 7, 0, 0 keeps the
			// cache, while a new unit 9 in any slot clears it.
			foreach (var user in this.AllyUnitIDs.Values)
			{
				foreach (int unit in user.Values)
				{
					if (!Singleton<GameDataManager>.Instance.BattleAllyUnitIDsCache.Contains(unit))
					{
						loadflag = true;
						break;
					}
				}
				if (loadflag)
				{
					break;
				}
			}

			//IDなし
			if (loadflag)
			{
				// A changed party drops the previous bundles with ClearCache(3), the same number
				// the ally base animation, icon, cut-in and skill effect loads pass to
				// LoadAssetBundle, and records the new unit IDs for the next battle.
				Singleton<GameDataManager>.Instance.BattleAllyUnitIDsCache.Clear();
				//メモリ削除
				Singleton<AssetBundleManager>.Instance.ClearCache(3);

				foreach (var user in this.AllyUnitIDs.Values)
				{
					foreach (int unit in user.Values)
					{
						Singleton<GameDataManager>.Instance.BattleAllyUnitIDsCache.Add(unit);
					}
				}
			}

			// 各メソッドの引数が多いので、全データを取得し、ここで分割してメソッドを呼び出す

			foreach (KeyValuePair<int, Dictionary<long, int>> slot in this.AllyUnitIDs)
			{
				// The user ID comes from UserIDs and the unique unit ID from userUnitIDList[slot -
				// 1], both by slot number; the unit ID 0 check that follows makes an empty slot
				// load nothing.
				long userID = UserIDs[slot.Key];
				foreach (KeyValuePair<long, int> unit in slot.Value)
				{
					// ユニット固有のID
					long unitID = 0;
					unitID = userUnitIDList[slot.Key - 1].UniqueUnitID;
					// 未配置などによるスキップ
					if (unit.Value == 0)
					{
						continue;
					}

					// Base animations are shared per job, and LoadBaseAnimations skips a job
					// already requested.
					UnitDataModel unitBase = CacheManager.UnitMasterData[unit.Value.ToString()];
					StartCoroutine(LoadBaseAnimations(unitBase.job_id));
					// 武器ロード
					int weaponID = 0;
					int weaponAwakening = 0;
					// 武器スキルの参照を行うため、weaponIDを定義する
					int weaponSkillID = 0;
					// weaponSkillID stays 0 when the user has no weapon entry for this unit or the
					// weapon is missing from the master, and the weapon skill step below treats 0
					// as none.
					if (UnitWeaponDictionary.ContainsKey(userID) && UnitWeaponDictionary[userID].ContainsKey(unit.Value))
					{
						weaponID = UnitWeaponDictionary[userID][unit.Value].MainWeaponID;
						weaponAwakening = UnitWeaponDictionary[userID][unit.Value].MainWeaponAwakening;
						if (CacheManager.WeaponMasterData.ContainsKey(weaponID.ToString()))
						{
							weaponSkillID = CacheManager.WeaponMasterData[weaponID.ToString()].main_weapon_skill_id;
						}
					}
					if (weaponID > 0)
					{
						LoadWeapon(weaponID);
					}

					// 装備スキル
					if (!AllySkillIDs.ContainsKey(userID))
					{
						AllySkillIDs.Add(userID, new Dictionary<int, List<int>>());
					}
					List<int> skillIDList = null;
					List<int> skillRankList = null;
					List<int> skillIndexList = null;
					List<Skill> skillList = null;
					// Local data is used for solo battles, training, or when the slot's player ID
					// equals the local user ID; other players' skill IDs, ranks, indexes, traits
					// and skins come from PartyMemberJson for this user ID. Skindata is updated
					// per unit before the icon, cut-in and model loads read it through the unique
					// unit ID.
					if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle || unit.Key == Singleton<GameDataManager>.Instance.userData.Id || PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
					{
						skillIDList = unit.Value.GetSkillIDList();
						skillRankList = unit.Value.GetSkillRanksInBattle();
						skillIndexList = unit.Value.GetSkillIndex();
						LoadTraitEffects(unit.Value.GetTraitIDs(true));
						Skindata.SetBattleSkinData(unit.Value);
					}
					else
					{
						skillIDList = unit.Value.GetSkillIDList(userID, BattleConnectData.Instance.PartyMemberJson);
						skillRankList = unit.Value.GetSkillRanks(userID, BattleConnectData.Instance.PartyMemberJson);
						skillIndexList = unit.Value.GetSkillIndex(userID, BattleConnectData.Instance.PartyMemberJson);
						LoadTraitEffects(unit.Value.GetTraitIDs(userID, BattleConnectData.Instance.PartyMemberJson));
						Skindata.SetBattleSkinData(BattleConnectData.Instance.PartyMemberJson);
					}
					StartCoroutine(LoadUnitIcon(unit.Value, unitID, Skindata));
					StartCoroutine(LoadUltCutIn(unit.Value, unitID, Skindata));

					skillList = unit.Value.GetSkills(skillIDList, skillRankList, skillIndexList);
					// 速度変更ができるエディタなら
					if (Singleton<BattleConfig>.Instance.EnableSkillEditor && unit.Key == Singleton<GameDataManager>.Instance.userData.Id)
					{
						Singleton<SkillEditor>.Instance.SetSkills(skillList);
					}

					// The model load receives the unit's skill list and weapon skill ID; each user
					// and unit pair must appear in one slot only, since the AllySkillIDs Add that
					// follows throws on a repeat.
					StartCoroutine(LoadAllyModel(userID, unit.Value, skillList, weaponSkillID, Skindata, unitID));
					// スキルキャッシュ
					AllySkillIDs[userID].Add(unit.Value, skillIDList);

					// 装備スキル
					if (!AllySkillDictionary.ContainsKey(userID))
					{
						AllySkillDictionary.Add(userID, new Dictionary<int, Dictionary<int, Skill>>());
					}
					if (!AllySkillDictionary[userID].ContainsKey(unit.Value))
					{
						AllySkillDictionary[userID].Add(unit.Value, new Dictionary<int, Skill>());
					}
					for (int i = 0; i < skillList.Count; i++)
					{
						// Skill IDs must be unique within one unit's list, since Add throws on a
						// repeated key.
						AllySkillDictionary[userID][unit.Value].Add(skillList[i].SkillID, skillList[i]);
					}

					// The first unit of a job decides the stored job skill; ranger trap skills are
					// stored per trap_id, and a null result from GetJobSkill adds nothing.
					Job job = (Job)unitBase.job_id;

					//独自スキルを獲得していないと追加しないようにする
					//トラップスキル以外
					if (job != Job.Ranger)
					{
						if (!JobSkillDictionary.ContainsKey(BattleModulus.JobSkillID + (int)job))
						{
							Skill skll = JobSkillDataModel.GetJobSkill(job, unit.Value);
							if (skll != null)
							{
								JobSkillDictionary.Add(BattleModulus.JobSkillID + (int)job, skll);
							}
						}
					}
					//トラップスキル
					else
					{
						// 現在のシステムではトラップスキルのIDはトラップの数に関わらず固定してしまっているのでtrap_idを取る
						if (!RangerJobSkillDictionary.ContainsKey(unitBase.trap_id))
						{
							Skill skll = JobSkillDataModel.GetJobSkill(job, unit.Value);
							if (skll != null)
							{
								RangerJobSkillDictionary.Add(unitBase.trap_id, skll);
							}
						}
					}

					// 必殺技
					if (UltDictionary.ContainsKey(unitBase.ougi_id))
					{
						if (!UltDictionary[unitBase.ougi_id].ContainsKey(Skindata.GetUltSkinID(unitID)))
						{
							Skill skill = new Skill();
							skill.SkillID = unitBase.ougi_id;
							skill.Root = new BattleSkillParams(CacheManager.OugiMasterData[skill.SkillID.ToString()]);
							skill.Details = new List<BattleSkillDetail>();
							Dictionary<string, OugiAtkDataModel> ougiAtkMaster = CacheManager.OugiAtkMasterData[skill.SkillID.ToString()];
							foreach (OugiAtkDataModel skillAtkItem in ougiAtkMaster.Values)
							{
								skill.Details.Add(new BattleSkillDetail(skillAtkItem));
							}

							UltDictionary[skill.SkillID].Add(Skindata.GetUltSkinID(unitID), skill);
						}
					}
					else
					{
						Skill skill = new Skill();
						skill.SkillID = unitBase.ougi_id;
						skill.Root = new BattleSkillParams(CacheManager.OugiMasterData[skill.SkillID.ToString()]);
						skill.Details = new List<BattleSkillDetail>();
						Dictionary<string, OugiAtkDataModel> ougiAtkMaster = CacheManager.OugiAtkMasterData[skill.SkillID.ToString()];
						foreach (OugiAtkDataModel skillAtkItem in ougiAtkMaster.Values)
						{
							skill.Details.Add(new BattleSkillDetail(skillAtkItem));
						}

						UltDictionary.Add(skill.SkillID, new Dictionary<int, Skill>());
						UltDictionary[skill.SkillID].Add(Skindata.GetUltSkinID(unitID), skill);
					}

					// 武器スキル
					if (0 < weaponSkillID)
					{
						Skill weaponSkill = ComboExtensions.GetWeaponSkill(weaponSkillID, weaponAwakening);
						if (!this.WeaponSkillDictionary.ContainsKey(userID))
						{
							this.WeaponSkillDictionary.Add(userID, new Dictionary<int, Dictionary<int, Skill>>());
						}
						if (!this.WeaponSkillDictionary[userID].ContainsKey(unit.Value))
						{
							this.WeaponSkillDictionary[userID].Add(unit.Value, new Dictionary<int, Skill>());
						}
						this.WeaponSkillDictionary[userID][unit.Value].Add(weaponSkill.SkillID, weaponSkill);
					}
				}
			}
		}
		/// <summary>
		/// For each enemy ID starts the model load, then, once per ID, builds Skill objects from
		/// the active rows of its command table and starts its spawn effect. Skills are shared
		/// across enemies by ID in EnemySkillDictionary, while EnemySkillIDs keeps each enemy's own
		/// list. One unit for the summon enemy SE is registered at the end.
		/// </summary>
		private void LoadEnemyUnits()
		{
			for (int i = 0; i < this.enemyUnitIDList.Count; i++)
			{
				// LoadEnemyModel is started even for an ID already seen, since it counts itself in
				// and out and downloads only on the first request.
				StartCoroutine(LoadEnemyModel(this.enemyUnitIDList[i]));
				if (this.EnemySkillIDs.ContainsKey(this.enemyUnitIDList[i]))
				{
					continue;
				}
				this.EnemySkillIDs.Add(this.enemyUnitIDList[i], new List<int>());

				Dictionary<string, MonsterCommandDataModel> monsterComMaster = CacheManager.MonsterCommandMasterData[this.enemyUnitIDList[i].ToString()];
				foreach (KeyValuePair<string, MonsterCommandDataModel> command in monsterComMaster)
				{
					if (command.Value.active == 0)
					{
						continue;
					}
					this.EnemySkillIDs[this.enemyUnitIDList[i]].Add(command.Value.skill_id);
					if (this.EnemySkillDictionary.ContainsKey(command.Value.skill_id))
					{
						continue;
					}
					Skill skill = new Skill();
					skill.SkillID = command.Value.skill_id;
					skill.Root = new BattleSkillParams(CacheManager.MonsterSkillMasterData[skill.SkillID.ToString()]);
					skill.Details = new List<BattleSkillDetail>();
					Dictionary<string, MonsterSkillAtkDataModel> monsterSkillMaster = CacheManager.MonsterSkillAtkMasterData[skill.SkillID.ToString()];
					foreach (MonsterSkillAtkDataModel skillAtkItem in monsterSkillMaster.Values)
					{
						skill.Details.Add(new BattleSkillDetail(skillAtkItem));
					}

					// Index, rage, HP-rate and burst flags come from the command row, so when
					// several enemies use one skill ID the first active row processed decides
					// them.
					skill.Index = command.Value.index;
					skill.RageFlag = command.Value.rage_flag;
					skill.HpRateFlag = command.Value.hprate_flag;
					skill.Burstflag = command.Value.burst_flag;
					this.EnemySkillDictionary.Add(skill.SkillID, skill);

					// A skill with breakable parts and a change skill also builds that replacement
					// skill, taking only the parent's Index; the replacement is not added to the
					// enemy's EnemySkillIDs list.
					if (0 < skill.Root.BreakParts && 0 < skill.Root.ChangeSkillID && !this.EnemySkillDictionary.ContainsKey(skill.Root.ChangeSkillID))
					{
						Skill skill2 = new Skill();
						skill2.SkillID = skill.Root.ChangeSkillID;
						skill2.Root = new BattleSkillParams(CacheManager.MonsterSkillMasterData[skill.Root.ChangeSkillID.ToString()]);
						skill2.Details = new List<BattleSkillDetail>();
						Dictionary<string, MonsterSkillAtkDataModel> monsterSkillMaster2 = CacheManager.MonsterSkillAtkMasterData[skill2.SkillID.ToString()];
						foreach (MonsterSkillAtkDataModel skillAtkItem in monsterSkillMaster2.Values)
						{
							skill2.Details.Add(new BattleSkillDetail(skillAtkItem));
						}
						skill2.Index = command.Value.index;
						this.EnemySkillDictionary.Add(skill.Root.ChangeSkillID, skill2);
					}
				}
				// The spawn effect ID comes from the monster's base row via its base_id;
				// LoadSummonSpawnEffect skips 0 and IDs already requested.
				int summonEffectID = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[this.enemyUnitIDList[i].ToString()].base_id.ToString()].respawn_eff;
				StartCoroutine(LoadSummonSpawnEffect(summonEffectID));
			}
			// One unit is registered directly and completed by IncrementLoadedCount, so the summon
			// enemy SE belongs to the non-sound part of the wait in LoadCoroutine.
			loadingCount += 1;
			StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadSummonEnemySE(IncrementLoadedCount));
		}

		/// <summary>
		/// サーバーとの接続で必要な情報を入れこむ
		/// </summary>
		/// <param name="questData"></param>
		private IEnumerator LoadFromServer(GameDataManager.QuestData questData)
		{
			// Yields one frame, then fills weapon, raise, drop and crystal data. In training the
			// weapon and raise data come from local tables and the drop data and
			// SoulCrystalModulus are left as they are. Otherwise everything is read from the JSON
			// held by BattleConnectData, and raid drops go through SetRaidDropData when
			// LoadQuestData marked a raid.
			yield return 0;

			//トレーニングにはネットから取ってこない
			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				SetWeaponData();
				SetRaiseParameter();
				yield break;
			}

			SetWeaponData(BattleConnectData.Instance.PartyMemberJson);
			SetRaiseParameter(BattleConnectData.Instance.PartyMemberJson);

			if(PhotonSingleton<BattleManager>.Instance.IsRaidBattle)
			{
				SetRaidDropData(BattleConnectData.Instance.DropInfoJson);
			}
			else
			{
				SetDropData(BattleConnectData.Instance.DropInfoJson);
			}
			
			this.SoulCrystalModulus = BattleConnectData.Instance.Crystal;
		}
		/// <summary>
		/// Parses per-wave drops from a JSON array whose element wave - 1 holds fields zako1 to
		/// zako10, midboss1 to midboss3 and boss1 to boss2. A non-empty field gets key wave * 10 +
		/// slot, written to the matching wave detail as DropInfoKey and used as the table key;
		/// example: wave 2, zako3 gives key 23 and MinionWaveDetails[2].DropInfoKey = 23. Fields
		/// are read without checks, so each wave needs an element with all fifteen fields.
		/// </summary>
		private void SetDropData(JsonData dropResult)
		{
			if (dropResult == null)
			{
				return;
			}
			int count = 0;
			foreach (KeyValuePair<int, Wave> item in this.Wave.Waves)
			{
				for (int i = 1; i <= 10; i++)
				{
					count = dropResult[item.Key - 1]["zako" + i.ToString()].Count;
					if (0 < count)
					{
						int key = item.Key * 10 + i;
						item.Value.MinionWaveDetails[i - 1].DropInfoKey = key;
						// Minion and mid-boss drops all go into one group keyed 1, and array
						// elements that are not JSON objects are skipped.
						this.MinionDropInfos.Add(key, new Dictionary<int, List<DropInfo>>() { { 1, new List<DropInfo>() } });
						for (int j = 0; j < count; j++)
						{
							if (dropResult[item.Key - 1]["zako" + i.ToString()][j].IsObject)
							{
								var dropInfo = new DropInfo();
								dropInfo.DropRarity = dropResult[item.Key - 1]["zako" + i.ToString()][j]["drop_type"].ToInt32();
								dropInfo.DropTypeID = dropResult[item.Key - 1]["zako" + i.ToString()][j]["asset_type_id"].ToInt32();
								dropInfo.DropMasterID = dropResult[item.Key - 1]["zako" + i.ToString()][j]["asset_id"].ToInt32();
								dropInfo.DropCount = dropResult[item.Key - 1]["zako" + i.ToString()][j]["asset_count"].ToInt32();
								this.MinionDropInfos[key][1].Add(dropInfo);
							}
						}
					}
				}
				for (int i = 1; i <= 3; i++)
				{
					count = dropResult[item.Key - 1]["midboss" + i.ToString()].Count;
					if (0 < count)
					{
						int key = item.Key * 10 + i;
						item.Value.MidBossWaveDetails[i - 1].DropInfoKey = key;
						this.MidBossDropInfos.Add(key, new Dictionary<int, List<DropInfo>>() { { 1, new List<DropInfo>() } });
						for (int j = 0; j < count; j++)
						{
							if (dropResult[item.Key - 1]["midboss" + i.ToString()][j].IsObject)
							{
								var dropInfo = new DropInfo();
								dropInfo.DropRarity = dropResult[item.Key - 1]["midboss" + i.ToString()][j]["drop_type"].ToInt32();
								dropInfo.DropTypeID = dropResult[item.Key - 1]["midboss" + i.ToString()][j]["asset_type_id"].ToInt32();
								dropInfo.DropMasterID = dropResult[item.Key - 1]["midboss" + i.ToString()][j]["asset_id"].ToInt32();
								dropInfo.DropCount = dropResult[item.Key - 1]["midboss" + i.ToString()][j]["asset_count"].ToInt32();
								this.MidBossDropInfos[key][1].Add(dropInfo);
							}
						}
					}
				}

				int bossCount = 0;
				for (int i = 1; i <= 2; i++)
				{
					// Each boss field is an array of drop groups: group j is itself an array of
					// drops stored under key j + 1, and an element that is not an array gets an
					// empty list. Example: wave 1 with boss1 = [[a, b], {}] gives
					// BossDropInfos[11] = {1: [a, b], 2: []}.
					bossCount = dropResult[item.Key - 1]["boss" + i.ToString()].Count;
					if (0 < bossCount)
					{
						int key = item.Key * 10 + i;
						item.Value.BossWaveDetails[i - 1].DropInfoKey = key;
						this.BossDropInfos.Add(key, new Dictionary<int, List<DropInfo>>());
						for (int j = 0; j < bossCount; j++)
						{
							count = 0;
							if (dropResult[item.Key - 1]["boss" + i.ToString()][j].IsArray)
							{
								count = dropResult[item.Key - 1]["boss" + i.ToString()][j].Count;
							}
							this.BossDropInfos[key].Add(j + 1, new List<DropInfo>());
							for (int k = 0; k < count; k++)
							{
								var dropInfo = new DropInfo();
								dropInfo.DropRarity = dropResult[item.Key - 1]["boss" + i.ToString()][j][k]["drop_type"].ToInt32();
								dropInfo.DropTypeID = dropResult[item.Key - 1]["boss" + i.ToString()][j][k]["asset_type_id"].ToInt32();
								dropInfo.DropMasterID = dropResult[item.Key - 1]["boss" + i.ToString()][j][k]["asset_id"].ToInt32();
								dropInfo.DropCount = dropResult[item.Key - 1]["boss" + i.ToString()][j][k]["asset_count"].ToInt32();
								this.BossDropInfos[key][j + 1].Add(dropInfo);
							}
						}
						// Each boss drop key also gets one PartsBreakInfo named after its field,
						// such as boss1.
						if(!this.BossPartsBreakInfos.ContainsKey(key))
						{
							var partsInfo = new PartsBreakInfo();
							partsInfo.BossName = "boss" + i.ToString();
							this.BossPartsBreakInfos.Add(key, partsInfo);
						}
					}
				}
			}
		}
		/// <summary>
		/// parts_drop is an object with keys "1" to "N", N being its member count, each an integer
		/// array stored under the numeric part key; damage_drop is an integer array. Example:
		/// parts_drop {"1": [3, 4], "2": [5]} gives {1: [3, 4], 2: [5]}.
		/// </summary>
		private void SetRaidDropData(JsonData dropResult)
		{
			if (dropResult == null)
			{
				return;
			}
			for (int i = 1; i <= dropResult["parts_drop"].Count; i++)
			{
				this.RaidBossPartsDropInfos.Add(i, new List<int>());
				for (int j = 0; j < dropResult["parts_drop"][i.ToString()].Count; j++)
				{
					this.RaidBossPartsDropInfos[i].Add(dropResult["parts_drop"][i.ToString()][j].ToInt32());
				}
			}
			for (int i = 0; i < dropResult["damage_drop"].Count; i++)
			{
				this.RaidBossDamageDropInfos.Add(dropResult["damage_drop"][i].ToInt32());
			}
		}
		/// <summary>
		/// Jsonから与える上昇値をセット
		/// </summary>
		/// <param name="data"></param>
		private void SetRaiseParameter(JsonData data)
		{
			// Reads raise_parameters per party member and stores each value scaled by 0.01, with 0
			// for a missing key. Example: {hp: 15, cool: 5} gives hp 0.15 and cooldown 0.05 with
			// atk, agi and breakPer at 0. Entries with user_id 0 are skipped, and a repeated user
			// and unit pair keeps its first value.
			if (data == null)
			{
				return;
			}
			for (int i = 0; i < data.Count; i++)
			{
				var user_id = System.Convert.ToInt64(data[i]["user_id"].ToString());
				var unit_id = data[i]["unit_id"].ToInt32();
				// ソロの場合は自分以外情報が送られてこないので参照しないで良い
				if (user_id == 0)
				{
					continue;
				}

				JsonData raise = data[i]["raise_parameters"];
				RaiseParameters raiseData = new RaiseParameters();
				raiseData.hp = raise.KeyExists("hp") ? raise["hp"].ToSingle() * 0.01f : 0f;
				raiseData.atk = raise.KeyExists("atk") ? raise["atk"].ToSingle() * 0.01f : 0f;
				raiseData.agi = raise.KeyExists("agi") ? raise["agi"].ToSingle() * 0.01f : 0f;
				raiseData.breakPer = raise.KeyExists("break") ? raise["break"].ToSingle() * 0.01f : 0f;
				raiseData.cooldown = raise.KeyExists("cool") ? raise["cool"].ToSingle() * 0.01f : 0f;
				if (!this.RaiseParams.ContainsKey(user_id))
				{
					Dictionary<int, RaiseParameters> @addingData = new Dictionary<int, RaiseParameters>();
					@addingData.Add(unit_id, raiseData);
					this.RaiseParams.Add(user_id, @addingData);
				}
				else if (!this.RaiseParams[user_id].ContainsKey(unit_id))
				{
					this.RaiseParams[user_id].Add(unit_id, raiseData);
				}
			}
		}
		/// <summary>
		/// ジョブクラフトの報酬から上昇値をセット
		/// </summary>
		private void SetRaiseParameter()
		{
			// Training-mode counterpart: every ally unit ID gets the job craft gift of its job
			// category, scaled by 0.01 the same way, all under the local user's ID.
			long userId = Singleton<GameDataManager>.Instance.userData.Id;

			// 各ユニットの上昇値をセットする
			for (int j = 0; j < this.AllyUnitIDList.Count; j++)
			{
				RaiseParameters raiseData = new RaiseParameters();
				Job job = (Job)CacheManager.UnitMasterData[this.AllyUnitIDList[j].ToString()].job_id;
				JobCraftCategorized gift = Singleton<GameDataManager>.Instance.jobcraftData.Gifts[(int)job.GetJobCategory()];
				raiseData.hp = gift.HP * 0.01f;
				raiseData.atk = gift.Atk * 0.01f;
				raiseData.agi = gift.Agi * 0.01f;
				raiseData.breakPer = gift.Break * 0.01f;
				raiseData.cooldown = gift.Cooldown * 0.01f;
				if (!this.RaiseParams.ContainsKey(userId))
				{
					Dictionary<int, RaiseParameters> @addingData = new Dictionary<int, RaiseParameters>();
					@addingData.Add(this.AllyUnitIDList[j], raiseData);
					this.RaiseParams.Add(userId, @addingData);
				}
				else if (!this.RaiseParams[userId].ContainsKey(this.AllyUnitIDList[j]))
				{
					this.RaiseParams[userId].Add(this.AllyUnitIDList[j], raiseData);
				}
			}
		}

		/// <summary>
		/// Waits for the default battle sound set, binds the skill SE root and then loads it; the
		/// nested callbacks mean loadedCount rises only after both steps, completing one of the two
		/// root units in soundCount.
		/// </summary>
		private IEnumerator LoadSkillRootSE()
		{
			// Default, Ally, Enemy SEのLoadが終わってからLoad処理を行う
			while (!Singleton<CriSoundLoader>.Instance.isBattleDefaultLoadEnd)
			{
				yield return null;
			}
			yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindSkillSERoot(() =>
			{
				StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadSkillSERoot(() =>
				{

					loadedCount++;

				}));
			}));
		}
		/// <summary>
		/// Same bind-then-load pattern for the enemy voice root, the second root unit in
		/// soundCount.
		/// </summary>
		private IEnumerator LoadEnemyVoiceRoot()
		{
			while (!Singleton<CriSoundLoader>.Instance.isBattleDefaultLoadEnd)
			{
				yield return null;
			}
			yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindEnemyVoiceRoot(() =>
			{
				StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadEnemyVoiceRoot(() =>
				{

					loadedCount++;

				}));
			}));
		}
		/// <summary>
		/// Binds and then loads the gimmick SE as a UniRx chain: SelectMany runs the load only
		/// after the bind emits, and the subscription adds one to loadedCount when the load emits.
		/// Called only when MonsterAbilityList is non-empty, matching the optional gimmick unit in
		/// soundCount.
		/// </summary>
		private void LoadGimmickSE()
		{
			Observable.FromCoroutine<CriBindQueue.Response>(Singleton<CriSoundInstaller>.Instance.BindGimmickSE)
					.AsUnitObservable()
					.SelectMany(Singleton<CriSoundLoader>.Instance.LoadGimmickSE)
					.Subscribe(x =>
					{
						loadedCount++;
					});
		}
		/// <summary>
		/// Chains the bind, the Buff load and the DeBuff load, and completes the single status unit
		/// in soundCount when the last one emits.
		/// </summary>
		public void LoadStatusSE()
		{
			Observable.FromCoroutine(Singleton<CriSoundInstaller>.Instance.BindStatusSE)
				.SelectMany(Singleton<CriSoundLoader>.Instance.LoadStatusSE("Buff"))
				.SelectMany(Singleton<CriSoundLoader>.Instance.LoadStatusSE("DeBuff"))
				.Subscribe(_ =>
				{
					loadedCount++;
				});
		}
		/// <summary>
		/// Registers one unit and loads the background named from backgroundID. When the path
		/// differs from the last battle's, ClearCache(1) drops the cached background first and the
		/// new path is remembered; an unchanged background is loaded without clearing. loadingPaths
		/// holds the path while the download is in flight.
		/// </summary>
		private IEnumerator LoadBackground()
		{
			loadingCount++;

			string bgPath = battleBGFilePath + "bb" + backgroundID.Complete(4) + "_pre";

			if (Singleton<GameDataManager>.Instance.BattleBackgroundPathCache != bgPath)
			{
				//メモリ削除
				Singleton<AssetBundleManager>.Instance.ClearCache(1);

				Singleton<GameDataManager>.Instance.BattleBackgroundPathCache = bgPath;
			}

			loadingPaths.Add(bgPath);
			// The using block disposes the request after the asset is taken, and also when the
			// timeout branch leaves early.
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(bgPath, false, false, 1))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				BackgroundAsset = res.AssetBundle;
			}
			loadingPaths.Remove(bgPath);

			loadedCount++;
		}
		/// <summary>
		/// Loads the in and loop bundles of one buff. ID 0 and IDs already in BuffInEffects return
		/// at once; the null placeholder goes in before the first yield, so another coroutine for
		/// the same ID started in the same frame already sees it. BuffInEffects thus marks pending
		/// and finished loads alike, while BuffLoopEffects gets its entry only on success.
		/// </summary>
		private IEnumerator LoadBuffEffect(int effectID)
		{
			var statusChange = (StatusChanges)effectID;
			if ((int)statusChange == 0 || 
				Singleton<BattleEffectManager>.Instance.BuffInEffects.ContainsKey(statusChange))
			{
				yield break;
			}
			Singleton<BattleEffectManager>.Instance.BuffInEffects.Add(
				(StatusChanges)effectID, 
				null);

			loadingCount++;
			string inPath = buffEffectPath + "sb" + effectID.Complete(4) + "_in_eff";
			string loopPath = buffEffectPath + "sb" + effectID.Complete(4) + "_loop_eff";
			using (var res1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(inPath, false, false, 2))
			using (var res2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(loopPath, false, false, 2))
			{
				while (!res1.IsDone || !res2.IsDone)
				{
					yield return 0;
				}
				if (res1.isTimeout || res2.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.BuffInEffects[statusChange] = res1.AssetBundle;
				Singleton<BattleEffectManager>.Instance.BuffLoopEffects.Add(statusChange, res2.AssetBundle);
			}
			loadedCount++;
		}
		/// <summary>
		/// Debuff counterpart with in, loop and out bundles; DebuffInEffects serves as the pending
		/// marker in the same way.
		/// </summary>
		private IEnumerator LoadDebuffEffect(int effectID)
		{
			StatusAilment statusAilment = (StatusAilment)effectID;
			if ((int)statusAilment == 0 || Singleton<BattleEffectManager>.Instance.DebuffInEffects.ContainsKey(statusAilment))
			{
				yield break;
			}
			Singleton<BattleEffectManager>.Instance.DebuffInEffects.Add(statusAilment, null);
			
			loadingCount++;
			string inPath = debuffEffectPath + "sd" + effectID.Complete(4) + "_in_eff";
			string loopPath = debuffEffectPath + "sd" + effectID.Complete(4) + "_loop_eff";
			string outPath = debuffEffectPath + "sd" + effectID.Complete(4) + "_out_eff";
			using (var res1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(inPath, false, false, 2))
			using (var res2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(loopPath, false, false, 2))
			using (var res3 = Singleton<NetworkManager>.Instance.LoadAssetBundle(outPath, false, false, 2))
			{
				while (!res1.IsDone || !res2.IsDone || !res3.IsDone)
				{
					yield return 0;
				}
				if (res1.isTimeout || res2.isTimeout || res3.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.DebuffInEffects[statusAilment] = res1.AssetBundle;
				Singleton<BattleEffectManager>.Instance.DebuffLoopEffects.Add(statusAilment, res2.AssetBundle);
				Singleton<BattleEffectManager>.Instance.DebuffOutEffects.Add(statusAilment, res3.AssetBundle);
			}
			loadedCount++;
		}
		/// <summary>
		/// Loads a hit effect bundle and starts its SE. Two units are registered: one completed by
		/// the SE loader through IncrementLoadedCount, one by this coroutine. ID 0 is not skipped
		/// here, unlike the buff and debuff loaders.
		/// </summary>
		private IEnumerator LoadHitEffect(int effectID)
		{
			if (Singleton<BattleEffectManager>.Instance.HitEffects.ContainsKey((HitEffectID)effectID))
			{
				yield break;
			}
			Singleton<BattleEffectManager>.Instance.HitEffects.Add((HitEffectID)effectID, null);

            loadingCount++;
            StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadHitEffectSE(IncrementLoadedCount, effectID));
            loadingCount++;
			string path = hitEffectPath + "he" + effectID.Complete(4) + "_eff";
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.HitEffects[(HitEffectID)effectID] = res.AssetBundle;
			}
			loadedCount++;
		}
		/// <summary>
		/// Has no placeholder or repeat check; LoadEffects() starts it once for each common effect
		/// ID.
		/// </summary>
		private IEnumerator LoadCommonEffect(int effectID)
		{
			loadingCount++;
			string path = commonEffectPath + "ce" + effectID.Complete(4) + "_eff";
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.CommonEffects.Add((CommonEffectID)effectID, res.AssetBundle);
			}
			loadedCount++;
		}
		/// <summary>
		/// Battle-other SE, the single unit budgeted for it in soundCount, loaded after its bind.
		/// </summary>
		private IEnumerator LoadCommonSEs()
		{

			while (!Singleton<CriSoundLoader>.Instance.isBattleDefaultLoadEnd)
			{
				yield return null;
			}

			yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindBattleOtherSE(() =>
			{
				StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadBattleOtherSE(() =>
				{
					loadedCount++;

				}));
			}));
		}
		/// <summary>
		/// Loads the model of one user's unit with the skin of its unique unit ID, passing the
		/// unit's skills and weapon skill. The placeholder is added without a ContainsKey check, so
		/// each user and unit pair is requested once per load.
		/// </summary>
		private IEnumerator LoadAllyModel(long userID, int unitID, List<Skill> skillIDs, int weaponSkillID, BattleSkinData data, long userunitID)
		{
			loadingCount++;
			if (!AllyModels.ContainsKey(userID))
			{
				AllyModels.Add(userID, new Dictionary<int, UnitBundle>());
			}
			AllyModels[userID].Add(unitID, null);
            UnitAssetPath unitAsset = new UnitAssetPath(unitID, data.GetSkinID(userunitID));
            UnitBundle unitBundle = Singleton<UnitLoader>.Instance.LoadUnitInBattle2(unitAsset, skillIDs, weaponSkillID, false, data, userunitID);
			while (!unitBundle.IsDone)
			{
				yield return 0;
			}
			if (unitBundle.IsTimeout)
			{
				MakeTimeoutPopup();
				yield break;
			}
			AllyModels[userID][unitID] = unitBundle;
			loadedCount++;
		}
		/// <summary>
		/// Base animation prefabs are shared by job; the placeholder keeps a second unit of the
		/// same job from downloading it again.
		/// </summary>
		private IEnumerator LoadBaseAnimations(int jobID)
		{
			if (this.AllyBaseAnimations.ContainsKey(jobID))
			{
				yield break;
			}
			this.AllyBaseAnimations.Add(jobID, null);
			loadingCount++;
			string path = allyModelFilePath + "jo" + jobID.Complete(4) + "_base_set";
			using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3))
			{
				while (!www.IsDone)
				{
					yield return 0;
				}
				if (www.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				AllyBaseAnimations[jobID] = (GameObject)www.AssetBundle;
			}
			loadedCount++;
		}
		/// <summary>
		/// Icons are keyed by unit ID and then the skin ID of the unique unit, so two players with
		/// the same unit in different skins get separate icons; the path uses the skin-aware name
		/// from GetSkinPass.
		/// </summary>
		private IEnumerator LoadUnitIcon(int unitID, long userunitID, BattleSkinData data)
		{
			if (UnitIcons.ContainsKey(unitID) && UnitIcons[unitID].ContainsKey(data.GetSkinID(userunitID)))
			{
				yield break;
			}
			if (!UnitIcons.ContainsKey(unitID))
			{
				UnitIcons.Add(unitID, new Dictionary<int, Object>());
			}
			UnitIcons[unitID].Add(data.GetSkinID(userunitID), null);
			loadingCount++;
			string path = unitIconFilePath + "un" + (data.GetSkinPass(unitID.Complete(4), userunitID)) + "_battle_tex";
			using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3))
			{
				while (!www.IsDone)
				{
					yield return 0;
				}
				if (www.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				UnitIcons[unitID][data.GetSkinID(userunitID)] = www.AssetBundle;
			}
			loadedCount++;
		}
		/// <summary>
		/// Loads the colour and alpha cut-in textures of one unit and skin together and counts them
		/// as one unit; both tables get placeholders, and the repeat check at the top reads only
		/// the colour table.
		/// </summary>
		private IEnumerator LoadUltCutIn(int unitID, long userunitID, BattleSkinData skindata)
		{
			if (Singleton<BattleEffectManager>.Instance.UltCutInColorIllusts.ContainsKey(unitID) && Singleton<BattleEffectManager>.Instance.UltCutInColorIllusts[unitID].ContainsKey(skindata.GetSkinID(userunitID)))
			{
				yield break;
			}
			if (!Singleton<BattleEffectManager>.Instance.UltCutInColorIllusts.ContainsKey(unitID))
			{
				Singleton<BattleEffectManager>.Instance.UltCutInColorIllusts.Add(unitID, new Dictionary<int, UnityEngine.Object>());
			}
			Singleton<BattleEffectManager>.Instance.UltCutInColorIllusts[unitID].Add(skindata.GetSkinID(userunitID), null);
			if (!Singleton<BattleEffectManager>.Instance.UltCutInAlphaIllusts.ContainsKey(unitID))
			{
				Singleton<BattleEffectManager>.Instance.UltCutInAlphaIllusts.Add(unitID, new Dictionary<int, UnityEngine.Object>());
			}
			Singleton<BattleEffectManager>.Instance.UltCutInAlphaIllusts[unitID].Add(skindata.GetSkinID(userunitID), null);
			loadingCount++;
			string colorPath = unitCutInFilePath + "un" + skindata.GetSkinPass(unitID.Complete(4), userunitID) + "_up_c_tex";
			string alphaPath = unitCutInFilePath + "un" + skindata.GetSkinPass(unitID.Complete(4), userunitID) + "_up_a_tex";
			using (var www1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(colorPath, false, false, 3))
			using (var www2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(alphaPath, false, false, 3))
			{
				while (!www1.IsDone || !www2.IsDone)
				{
					yield return 0;
				}
				if (www1.isTimeout || www2.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.UltCutInColorIllusts[unitID][skindata.GetSkinID(userunitID)] = www1.AssetBundle;
				Singleton<BattleEffectManager>.Instance.UltCutInAlphaIllusts[unitID][skindata.GetSkinID(userunitID)] = www2.AssetBundle;
			}

			loadedCount++;
		}
        /// <summary>
        /// Loads UltCutIn and then every ProductionType from WaveStart up to the value 27, one
        /// coroutine each.
        /// </summary>
        private void LoadProductionAsset()
        {
            StartCoroutine(LoadProductionAssetCoroutine(ProductionType.UltCutIn));
            for (ProductionType i = ProductionType.WaveStart; (int)i <= 27; i++)
            {
                StartCoroutine(LoadProductionAssetCoroutine(i));
            }
        }
        /// <summary>
        /// D4 pads the type value to four digits; example: type 5 gives pu0005_pre under
        /// productionFilePath. ProductionDic gets its placeholder without a repeat check.
        /// </summary>
        private IEnumerator LoadProductionAssetCoroutine(ProductionType type)
        {
			loadingCount++;
			Singleton<BattleEffectManager>.Instance.ProductionDic.Add(type, null);
            string path = string.Format(productionFilePath + "pu{0:D4}_pre", (int)type);
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2))
			{
                while (!res.IsDone)
                {
                    yield return 0;
                }
                if (res.isTimeout)
                {
                    MakeTimeoutPopup();
                    yield break;
                }
                Singleton<BattleEffectManager>.Instance.ProductionDic[type] = res.AssetBundle;
			}
            loadedCount++;
        }
		/// <summary>
		/// Installs and binds one unit's battle voice, then loads it, tracking progress under the
		/// key unitVoice plus the unit ID. Progress callbacks store 0.99 of the request progress;
		/// example: progress 0.5 stores 0.495. The completion callback adds one to loadedCount and
		/// removes the key, so the sound moves from partial progress into loadedCount in one step.
		/// </summary>
		private IEnumerator LoadAllyUnitVoice(int unitID)
		{
			string key = "unitVoice" + unitID.ToString();
			float current = 0;
			if (!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key, current);
			}
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(unitID
				, () =>
				{
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadUnitVoice(unitID, UnitVoiceType.Battle, AllyUnitIDList, () =>
					{
						loadedCount++;
						if (loadingSoundDic.ContainsKey(key))
						{
							loadingSoundDic.Remove(key);
						}
					}));
				}
				, (response) =>
				{
					if (response == null)
					{
						return;
					}
					if (loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic[key] = response.request.Progress * 0.99f;
					}
				}));
		}
		/// <summary>
		/// Counts itself in and out whether or not it downloads, so a call for an ID already in
		/// EnemyModels still leaves the counters balanced; tutorial battle 3 uses its own monster
		/// loader.
		/// </summary>
		private IEnumerator LoadEnemyModel(int unitID)
		{
			this.loadingCount++;
			if (!this.EnemyModels.ContainsKey(unitID))
			{
				this.EnemyModels.Add(unitID, null);

				UnitBundle unitBundle;

				if (BattleTutorialManager.Instance.IsTutorialBattle3() == true)
				{
					unitBundle = Singleton<UnitLoader>.Instance.LoadTutorialBattle3Monster2(unitID, false);
				}
				else
				{
					unitBundle = Singleton<UnitLoader>.Instance.LoadMonster2(unitID, false);
				}

				while (!unitBundle.IsDone)
				{
					yield return 0;
				}
				if (unitBundle.IsTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				this.EnemyModels[unitID] = unitBundle;
			}
			this.loadedCount++;
		}
		/// <summary>
		/// Monster voice counterpart of LoadAllyUnitVoice, with progress under the key EnemyVoice
		/// plus the unit ID.
		/// </summary>
		private IEnumerator LoadEnemyUnitVoice(int unitID)
		{
			string key = "EnemyVoice" + unitID.ToString();
			float current = 0;
			if (!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key, current);
			}

			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindMonsterVoice(unitID
				, () =>
				{
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadMonsterVoice(unitID, () =>
					{
						loadedCount++;
						if (loadingSoundDic.ContainsKey(key))
						{
							loadingSoundDic.Remove(key);
						}
					}));
				}
				, (response) =>
				{
					if (response == null)
					{
						return;
					}
					if (loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic[key] = response.request.Progress * 0.99f;
					}
				}));
		}
		/// <summary>
		/// Spawn effects are keyed by their respawn_eff ID; 0 means none, and enemies with the same
		/// ID share one download.
		/// </summary>
		private IEnumerator LoadSummonSpawnEffect(int effectID)
		{
			if (effectID == 0 || Singleton<BattleEffectManager>.Instance.SummonSpawnEffects.ContainsKey(effectID))
			{
				yield break;
			}
			loadingCount++;
			Singleton<BattleEffectManager>.Instance.SummonSpawnEffects.Add(effectID, null);
			string path = summonSpawnEffectPath + "me" + effectID.Complete(4) + "_eff";
			using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 1))
			{
				while (!www.IsDone)
				{
					yield return 0;
				}
				if (www.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.SummonSpawnEffects[effectID] = www.AssetBundle;
			}
			loadedCount++;
		}
		/// <summary>
		/// Loads an ally skill prefab named from the skill ID, the unique unit's skin and
		/// skill.Index, then the skill's cast effect and unique cast effect when it has them. A
		/// cast effect is shared by CastEffectID: the first skill that needs it adds the CastEffect
		/// holder and loads its in, loop and out parts (suffixes 0001 to 0003), later skills skip
		/// it. Only after all parts does the single registered unit complete.
		/// </summary>
		private IEnumerator LoadSkillEffect(Skill skill, BattleSkinData skindata, long userunitID)
		{
			loadingCount++;
			string path = skillEffectFilePath + "ua" + (skindata.GetSkillPass(skill.SkillID.Complete(4), userunitID, skill.Index)) + "_eff";
            using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3))
			{
				while (!www.IsDone)
				{
					yield return 0;
				}
				if (www.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				skill.EffectAsset = (GameObject)www.AssetBundle;
			}
			if (0 < skill.Root.CastEffectID && !Singleton<BattleEffectManager>.Instance.CastEffects.ContainsKey(skill.Root.CastEffectID))
			{
				Singleton<BattleEffectManager>.Instance.CastEffects.Add(skill.Root.CastEffectID, new BattleEffectManager.CastEffect());
				string inPath = castEffectFilePath + "um" + skill.Root.CastEffectID.Complete(4) + "0001_eff";
				string loopPath = castEffectFilePath + "um" + skill.Root.CastEffectID.Complete(4) + "0002_eff";
				string outPath = castEffectFilePath + "um" + skill.Root.CastEffectID.Complete(4) + "0003_eff";
				using (var res1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(inPath, false, false, 3))
				using (var res2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(loopPath, false, false, 3))
				using (var res3 = Singleton<NetworkManager>.Instance.LoadAssetBundle(outPath, false, false, 3))
				{
					while (!res1.IsDone || !res2.IsDone || !res3.IsDone)
					{
						yield return 0;
					}
					if (res1.isTimeout || res2.isTimeout || res3.isTimeout)
					{
						MakeTimeoutPopup();
						yield break;
					}
					Singleton<BattleEffectManager>.Instance.CastEffects[skill.Root.CastEffectID].In = res1.AssetBundle;
					Singleton<BattleEffectManager>.Instance.CastEffects[skill.Root.CastEffectID].Loop = res2.AssetBundle;
					Singleton<BattleEffectManager>.Instance.CastEffects[skill.Root.CastEffectID].Out = res3.AssetBundle;
				}
			}
			// UniqueCastEffectID 1 is replaced by the skill's own ID, so the unique cast prefab is
			// stored per skill ID and then per skin ID; once overwritten, a later pass over the
			// same Skill object no longer enters this block.
			if (skill.Root.UniqueCastEffectID == 1)
			{
				skill.Root.UniqueCastEffectID = skill.SkillID;
				if (!Singleton<BattleEffectManager>.Instance.UniqueCastEffects.ContainsKey(skill.SkillID))
				{
					Singleton<BattleEffectManager>.Instance.UniqueCastEffects.Add(skill.Root.UniqueCastEffectID, new Dictionary<int, UnityEngine.Object>());
					Singleton<BattleEffectManager>.Instance.UniqueCastEffects[skill.Root.UniqueCastEffectID].Add(skindata.GetSkinID(userunitID), null);
					string uniqueCastEffectPath = uniqueCastEffectFilePath + "ua" + (skindata.GetSkillPass(skill.Root.UniqueCastEffectID.ToString(), userunitID, skill.Index)) + "_unique";
					using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(uniqueCastEffectPath, false, false, 3))
					{
						while (!res.IsDone)
						{
							yield return 0;
						}
						if (res.isTimeout)
						{
							MakeTimeoutPopup();
							yield break;
						}
						Singleton<BattleEffectManager>.Instance.UniqueCastEffects[skill.Root.UniqueCastEffectID][skindata.GetSkinID(userunitID)] = res.AssetBundle;
					}
				}
				else
				{
					if (!Singleton<BattleEffectManager>.Instance.UniqueCastEffects[skill.Root.UniqueCastEffectID].ContainsKey(skindata.GetSkinID(userunitID)))
					{
						Singleton<BattleEffectManager>.Instance.UniqueCastEffects[skill.Root.UniqueCastEffectID].Add(skindata.GetSkinID(userunitID), null);
						string uniqueCastEffectPath = uniqueCastEffectFilePath + "ua" + (skindata.GetSkillPass(skill.Root.UniqueCastEffectID.ToString(), userunitID, skill.Index)) + "_unique";
						using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(uniqueCastEffectPath, false, false, 3))
						{
							while (!res.IsDone)
							{
								yield return 0;
							}
							if (res.isTimeout)
							{
								MakeTimeoutPopup();
								yield break;
							}
							Singleton<BattleEffectManager>.Instance.UniqueCastEffects[skill.Root.UniqueCastEffectID][skindata.GetSkinID(userunitID)] = res.AssetBundle;
						}
					}
				}
			}
			loadedCount++;
		}
		/// <summary>
		/// Weapon counterpart: names the prefab from SkillBaseID, shares cast effects the same way,
		/// and stores its unique cast effect under skin key 0.
		/// </summary>
		private IEnumerator LoadWeaponSkillEffect(Skill skill)
		{
			loadingCount++;
			string path = weaponSkillEffectPath + "wa" + skill.SkillBaseID.Complete(4) + "_eff";
			using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3))
			{
				while (!www.IsDone)
				{
					yield return 0;
				}
				if (www.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				skill.EffectAsset = (GameObject)www.AssetBundle;
			}
			if (0 < skill.Root.CastEffectID && !Singleton<BattleEffectManager>.Instance.CastEffects.ContainsKey(skill.Root.CastEffectID))
			{
				Singleton<BattleEffectManager>.Instance.CastEffects.Add(skill.Root.CastEffectID, new BattleEffectManager.CastEffect());
				string inPath = castEffectFilePath + "um" + skill.Root.CastEffectID.Complete(4) + "0001_eff";
				string loopPath = castEffectFilePath + "um" + skill.Root.CastEffectID.Complete(4) + "0002_eff";
				string outPath = castEffectFilePath + "um" + skill.Root.CastEffectID.Complete(4) + "0003_eff";
				using (var res1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(inPath, false, false, 3))
				using (var res2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(loopPath, false, false, 3))
				using (var res3 = Singleton<NetworkManager>.Instance.LoadAssetBundle(outPath, false, false, 3))
				{
					while (!res1.IsDone || !res2.IsDone || !res3.IsDone)
					{
						yield return 0;
					}
					if (res1.isTimeout || res2.isTimeout || res3.isTimeout)
					{
						MakeTimeoutPopup();
						yield break;
					}
					Singleton<BattleEffectManager>.Instance.CastEffects[skill.Root.CastEffectID].In = res1.AssetBundle;
					Singleton<BattleEffectManager>.Instance.CastEffects[skill.Root.CastEffectID].Loop = res2.AssetBundle;
					Singleton<BattleEffectManager>.Instance.CastEffects[skill.Root.CastEffectID].Out = res3.AssetBundle;
				}
			}
			if (skill.Root.UniqueCastEffectID == 1)
			{
				skill.Root.UniqueCastEffectID = skill.SkillID;
				if (!Singleton<BattleEffectManager>.Instance.UniqueCastEffects.ContainsKey(skill.SkillID))
				{
					Singleton<BattleEffectManager>.Instance.UniqueCastEffects.Add(skill.Root.UniqueCastEffectID, new Dictionary<int, UnityEngine.Object>());
					Singleton<BattleEffectManager>.Instance.UniqueCastEffects[skill.Root.UniqueCastEffectID].Add(0, null);
					string uniqueCastEffectPath = weaponUniqueCastEffectFilePath + "wa" + (skill.SkillBaseID.Complete(4)) + "_unique";
					using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(uniqueCastEffectPath, false, false, 3))
					{
						while (!res.IsDone)
						{
							yield return 0;
						}
						if (res.isTimeout)
						{
							MakeTimeoutPopup();
							yield break;
						}
						Singleton<BattleEffectManager>.Instance.UniqueCastEffects[skill.Root.UniqueCastEffectID][0] = res.AssetBundle;
					}
				}
			}
			loadedCount++;
		}
		/// <summary>
		/// Jobs without a job effect return before registering anything, leaving EffectAsset null,
		/// which is why AttachSkillComponents checks job skills for a prefab.
		/// </summary>
		private IEnumerator LoadJobSkillEffect(Skill skill)
		{
			if(!JobSkillDataModel.HasJobSkillEffect(skill.Job))
			{
				yield break;
			}
			loadingCount++;
			string path = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique01_eff";
			using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3))
			{
				while (!www.IsDone)
				{
					yield return 0;
				}
				if (www.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				skill.EffectAsset = (GameObject)www.AssetBundle;
			}
			loadedCount++;
		}
		/// <summary>
		/// The first warrior job skill of a load fetches four bundles: unique02 becomes the skill
		/// prefab and unique01, unique03 and unique04 fill the shared tornado in, out and back
		/// effects. Later warrior skills see IsDownloadedTornadoEffect, which Initialize resets,
		/// and fetch only unique02.
		/// </summary>
		private IEnumerator LoadWarriorJobSkillEffect(Skill skill)
		{
			if(!JobSkillDataModel.HasJobSkillEffect(skill.Job))
			{
				yield break;
			}
			loadingCount++;
			if (!Singleton<BattleEffectManager>.Instance.IsDownloadedTornadoEffect)
			{
				Singleton<BattleEffectManager>.Instance.IsDownloadedTornadoEffect = true;
				string path1 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique01_eff";
				string path2 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique02_eff";
				string path3 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique03_eff";
				string path4 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique04_eff";
				using (var www1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path1, false, false, 3))
				using (var www2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path2, false, false, 3))
				using (var www3 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path3, false, false, 3))
				using (var www4 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path4, false, false, 3))
				{
					while (!www1.IsDone || !www2.IsDone || !www3.IsDone || !www4.IsDone)
					{
						yield return 0;
					}
					if (www1.isTimeout || www2.isTimeout || www3.isTimeout || www4.isTimeout)
					{
						MakeTimeoutPopup();
						yield break;
					}
					skill.EffectAsset = (GameObject)www2.AssetBundle;
					Singleton<BattleEffectManager>.Instance.TornadoInEffect = www1.AssetBundle;
					Singleton<BattleEffectManager>.Instance.TornadoOutEffect = www3.AssetBundle;
					Singleton<BattleEffectManager>.Instance.TornadoBackEffect = www4.AssetBundle;
				}
			}
			else
			{
				string path2 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique02_eff";
				using (var www2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path2, false, false, 3))
				{
					while (!www2.IsDone)
					{
						yield return 0;
					}
					if (www2.isTimeout)
					{
						MakeTimeoutPopup();
						yield break;
					}
					skill.EffectAsset = (GameObject)www2.AssetBundle;
				}
			}
			loadedCount++;
		}
		/// <summary>
		/// Shielder counterpart: the first loads unique01 as the prefab and unique02 as the shared
		/// shield out effect, later ones only unique01.
		/// </summary>
		private IEnumerator LoadShielderJobSkillEffect(Skill skill)
		{
			if(!JobSkillDataModel.HasJobSkillEffect(skill.Job))
			{
				yield break;
			}
			loadingCount++;

			if (!Singleton<BattleEffectManager>.Instance.IsDownloadedShieldEffect)
			{
				Singleton<BattleEffectManager>.Instance.IsDownloadedShieldEffect = true;
				string path1 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique01_eff";
				string path2 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique02_eff";
				using (var www1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path1, false, false, 3))
				using (var www2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path2, false, false, 3))
				{
					while (!www1.IsDone || !www2.IsDone)
					{
						yield return 0;
					}
					if (www1.isTimeout || www2.isTimeout)
					{
						MakeTimeoutPopup();
						yield break;
					}
					skill.EffectAsset = (GameObject)www1.AssetBundle;
					Singleton<BattleEffectManager>.Instance.ShieldOutEffect = www2.AssetBundle;
				}
			}
			else
			{
				string path = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique01_eff";
				using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3))
				{
					while (!www.IsDone)
					{
						yield return 0;
					}
					if (www.isTimeout)
					{
						MakeTimeoutPopup();
						yield break;
					}
					skill.EffectAsset = (GameObject)www.AssetBundle;
				}
			}
			loadedCount++;
		}
		/// <summary>
		/// Fills the four shared dodge effects once while IsDownloadedThiefEffect is false;
		/// skill.EffectAsset is not assigned here, so AttachSkillComponents passes over the thief
		/// skill.
		/// </summary>
		private IEnumerator LoadThiefJobSkillEffect(Skill skill)
		{
			if(!JobSkillDataModel.HasJobSkillEffect(skill.Job))
			{
				yield break;
			}
			loadingCount++;
			if (!Singleton<BattleEffectManager>.Instance.IsDownloadedThiefEffect)
			{
				Singleton<BattleEffectManager>.Instance.IsDownloadedThiefEffect = true;
				string path1 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique01_eff";
				string path2 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique02_eff";
				string path3 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique03_eff";
				string path4 = jobSkillEffectFilePath + "jo" + ((int)skill.Job).Complete(4) + "_unique04_eff";
				using (var www1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path1, false, false, 3))
				using (var www2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path2, false, false, 3))
				using (var www3 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path3, false, false, 3))
				using (var www4 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path4, false, false, 3))
				{
					while (!www1.IsDone || !www2.IsDone || !www3.IsDone || !www4.IsDone)
					{
						yield return 0;
					}
					if (www1.isTimeout || www2.isTimeout || www3.isTimeout || www4.isTimeout)
					{
						MakeTimeoutPopup();
						yield break;
					}
					Singleton<BattleEffectManager>.Instance.DodgeEffect = www1.AssetBundle;
					Singleton<BattleEffectManager>.Instance.StepDodgeEffect = www2.AssetBundle;
					Singleton<BattleEffectManager>.Instance.BackDodgeEffect = www3.AssetBundle;
					Singleton<BattleEffectManager>.Instance.SuccessDodgeEffect = www4.AssetBundle;
				}
			}
            loadedCount++;
        }
		/// <summary>
		/// Ranger trap prefab, named from SkillBaseID under the trap effect folder.
		/// </summary>
		private IEnumerator LoadRangerJobSkillEffect(Skill skill)
		{
			if(!JobSkillDataModel.HasJobSkillEffect(skill.Job))
			{
				yield break;
			}
			loadingCount++;
			// 固有スキルは恒常的なエフェクト
			string path = trapSkillEffectFilePath + "jr" + skill.SkillBaseID.Complete(4) + "_eff";
			using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3))
			{
				while (!www.IsDone)
				{
					yield return 0;
				}
				if (www.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				skill.EffectAsset = (GameObject)www.AssetBundle;
			}
			loadedCount++;
		}

		/// <summary>
		/// Shared arrow prefab from the job 8 unique01 bundle; the flag is set before the first
		/// yield, so a second start in the same load returns without registering a unit.
		/// </summary>
		private IEnumerator LoadRangerJobArrowSkillEffect()
		{
			if (!Singleton<BattleEffectManager>.Instance.IsDownloadedRangerjobArrowEffect)
			{
				Singleton<BattleEffectManager>.Instance.IsDownloadedRangerjobArrowEffect = true;
				// Rangerの矢はすべてjob_uniqueを使う
				loadingCount++;
				string path = jobSkillEffectFilePath + "jo" + 8.Complete(4) + "_unique01_eff";
				using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 3))
				{
					while (!www.IsDone)
					{
						yield return 0;
					}
					if (www.isTimeout)
					{
						MakeTimeoutPopup();
						yield break;
					}
					Singleton<BattleEffectManager>.Instance.RangerjobArrowEffect = (GameObject)www.AssetBundle;
				}
				loadedCount++;
			}
		}
		/// <summary>
		/// Same install, bind and load pattern as the voice loaders. The key is plain string
		/// concatenation; example: job 3 gives jobSkill310000.
		/// </summary>
		private IEnumerator LoadJobSkillSE(Job job)
		{
			string key = "jobSkill" + (int)job + 10000.ToString();
			float current = 0;
			if (!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key, current);
			}
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindJobSkillSE(job
				, () =>
				{
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadJobSkillSE(job, () =>
					{
						loadedCount++;
						if (loadingSoundDic.ContainsKey(key))
						{
							loadingSoundDic.Remove(key);
						}
					}));
				}
				, (response) =>
				{
					if (response == null)
					{
						return;
					}

					if (loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic[key] = response.request.Progress * 0.99f;
					}
				}));
		}
		private IEnumerator LoadRangerJobSkillSE(int trap_id)
		{
            yield break;
		}
		/// <summary>
		/// Progress key is Skill plus the skill ID; ally skills and ranger job skills both come
		/// through this loader.
		/// </summary>
		private IEnumerator LoadAllySkillSE(int skillID)
		{
			string key = "Skill" + skillID;
			float current = 0;
			if (!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key, current);
			}
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindAllySkillSE(skillID
				, () =>
				{
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadAllySkillSE(skillID, () =>
					{
						loadedCount++;
						if (loadingSoundDic.ContainsKey(key))
						{
							loadingSoundDic.Remove(key);
						}
					}));
				}
				, (response) =>
				{
					if (response == null)
					{
						return;
					}

					if (loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic[key] = response.request.Progress * 0.99f;
					}
				}));
		}
		/// <summary>
		/// The installer and loader receive the skill ID minus BattleModulus.WeaponSkillID, while
		/// the progress key keeps the full ID.
		/// </summary>
		private IEnumerator LoadWeaponSkillSE(int skillID)
		{
			string key = "WeaponSkill" + skillID;
			float current = 0;
			if (!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key, current);
			}
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindWeaponSkillSE(skillID - BattleModulus.WeaponSkillID
				, () =>
				{
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadWeaponSkillSE(skillID - BattleModulus.WeaponSkillID, () =>
					{
						loadedCount++;
						if (loadingSoundDic.ContainsKey(key))
						{
							loadingSoundDic.Remove(key);
						}
					}));
				}
				, (response) =>
				{
					if (response == null)
					{
						return;
					}
					if (loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic[key] = response.request.Progress * 0.99f;
					}
				}));
		}

		/// <summary>
		/// Loads the ult effect prefab and its position animation for one skin ID together; both
		/// must arrive before the single unit completes.
		/// </summary>
		private IEnumerator LoadUltEffect(Skill ult, int skinID, BattleSkinData skindata)
		{
			loadingCount++;
			string path1 = ultEffectFilePath + "uu" + (skindata.GetUltPass(ult.SkillID.Complete(4), skinID)) + "_eff";
			string path2 = ultPosAnimFilePath + "uu" + (skindata.GetUltPass(ult.SkillID.Complete(4), skinID)) + "_position_ani";
			using (var www1 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path1, false, false, 3))
			using (var www2 = Singleton<NetworkManager>.Instance.LoadAssetBundle(path2, false, false, 3))
			{
				while (!www1.IsDone || !www2.IsDone)
				{
					yield return 0;
				}
				if (www1.isTimeout || www2.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				ult.EffectAsset = (GameObject)www1.AssetBundle;
				ult.UltPosAnim = (AnimationClip)www2.AssetBundle;
			}
			loadedCount++;
		}
		private IEnumerator LoadUltSE(int ultID)
		{
			string key = "Ult" + ultID;
			float current = 0;
			if (!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key, current);
			}
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUltSE(ultID
				, () =>
				{
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadUltSE(ultID, () =>
					{
						loadedCount++;
						if (loadingSoundDic.ContainsKey(key))
						{
							loadingSoundDic.Remove(key);
						}
					}));
				}
				, (response) =>
				{
					if (response == null)
					{
						return;
					}
					if (loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic[key] = response.request.Progress * 0.99f;
					}
				}));
		}
		/// <summary>
		/// Enemy skill prefabs are named from the skill ID alone, with no skin.
		/// </summary>
		private IEnumerator LoadMonsterSkillEffect(Skill skill)
		{
			loadingCount++;
			string path = monsterSkillEffectFilePath + "ma" + skill.SkillID.Complete(4) + "_eff";
			using (var www = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 0))
			{
				while (!www.IsDone)
				{
					yield return 0;
				}
				if (www.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				skill.EffectAsset = (GameObject)www.AssetBundle;
			}
			loadedCount++;
		}
		private IEnumerator LoadEnemySkillSE(int skillID)
		{
			string key = "EnemySkill" + skillID;
			float current = 0;
			if (!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key, current);

			}
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindEnemySkillSE(skillID
				, () =>
				{
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadEnemySkillSE(skillID, () =>
					{
						loadedCount++;
						if (loadingSoundDic.ContainsKey(key))
						{
							loadingSoundDic.Remove(key);
						}
					}));
				}
				, (response) =>
				{

					if (response == null)
					{
						return;
					}

					if (loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic[key] = response.request.Progress * 0.99f;
					}
				}));
		}
		/// <summary>
		/// The image ID also serves as the TutorialController.PopupType key.
		/// </summary>
		private IEnumerator LoadTutorialImage(int imageID)
		{
			loadingCount++;
			string path = tutorialPopupImagePath + "it" + imageID.Complete(4) + "_tex";
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 0))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				TutorialPopupImages.Add((TutorialController.PopupType)imageID, (Texture2D)res.AssetBundle);
			}
			loadedCount++;
		}
		/// <summary>
		/// Effect IDs are used as written in the path, without padding, and as keys in
		/// TutorialBattle3Assets.
		/// </summary>
		private IEnumerator LoadTutorialEnemyEffect(int effectID)
		{
			loadingCount++;
			string path = tutorialBattle3EnemyEffectPath + "ae" + effectID.ToString() + "_pre";
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 0))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				TutorialBattle3Assets.Add(effectID, res.AssetBundle);
			}
			loadedCount++;
		}
		/// <summary>
		/// Sets the single RareMonsterIcon from the rare enemy's base ID.
		/// </summary>
		private IEnumerator LoadRareMonsterIcon(int monsterID)
		{
			loadingCount++;
			string path = monsterIconFilePath + "mm" + monsterID.Complete(4) + "_tex";
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 1))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.RareMonsterIcon = (Texture2D)res.AssetBundle;
			}

			loadedCount++;
		}

		/// <summary>
		/// Level frame textures are shared per gimmick level; the placeholder stops repeats across
		/// abilities of the same level.
		/// </summary>
		private IEnumerator LoadGimmickLevelCoroutine(int gimmickLevel)
		{
			if(Singleton<BattleEffectManager>.Instance.GimmickLevelTextures.ContainsKey(gimmickLevel))
			{
				yield break;
			}
			Singleton<BattleEffectManager>.Instance.GimmickLevelTextures.Add(gimmickLevel, null);

			loadingCount++;
			string path = string.Format(gimmickLevelTextureFilePath + "gm{0:D4}_lv_tex", gimmickLevel);
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.GimmickLevelTextures[gimmickLevel] = (Texture2D)res.AssetBundle;
			}
			loadedCount++;
		}

		/// <summary>
		/// Textures are keyed by ability type and then kind, both padded to four digits in the
		/// path; example: type 3 and kind 12 give gm0003_0012_tex.
		/// </summary>
		private IEnumerator LoadGimmickTextureCoroutine(MonsterAbility ablity)
		{
			if (Singleton<BattleEffectManager>.Instance.GimmickTextures.ContainsKey(ablity.AbilityType) &&
				Singleton<BattleEffectManager>.Instance.GimmickTextures[ablity.AbilityType].ContainsKey(ablity.Kind))
			{
				yield break;
			}
			if(!Singleton<BattleEffectManager>.Instance.GimmickTextures.ContainsKey(ablity.AbilityType))
			{
				var dic = new Dictionary<int, Texture2D>();
				dic.Add(ablity.Kind, null);
				Singleton<BattleEffectManager>.Instance.GimmickTextures.Add(ablity.AbilityType, dic);
			}
			else
			{
				Singleton<BattleEffectManager>.Instance.GimmickTextures[ablity.AbilityType].Add(ablity.Kind, null);
			}

			loadingCount++;
			string path = string.Format(gimmickTextureFilePath + "gm{0:D4}_{1:D4}_tex", (int)ablity.AbilityType, ablity.Kind);
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.GimmickTextures[ablity.AbilityType][ablity.Kind] = (Texture2D)res.AssetBundle;
			}
			loadedCount++;
		}
		
		/// <summary>
		/// GradeUpDebuff abilities load a debuff effect through LoadGimmickGradeUpDebuff instead of
		/// a gimmick effect bundle, and register nothing themselves.
		/// </summary>
		private IEnumerator LoadGimmickEffectCoroutine(MonsterAbility ablity)
		{
			if(ablity.AbilityType == MonsterGimmickAbility.GradeUpDebuff)
			{
				LoadGimmickGradeUpDebuff(ablity);
				yield break;
			}
			if (Singleton<BattleEffectManager>.Instance.GimmickEffects.ContainsKey(ablity.AbilityType) && 
				Singleton<BattleEffectManager>.Instance.GimmickEffects[ablity.AbilityType].ContainsKey(ablity.Kind))
			{
				yield break;
			}
			if(!Singleton<BattleEffectManager>.Instance.GimmickEffects.ContainsKey(ablity.AbilityType))
			{
				var dic = new Dictionary<int, UnityEngine.Object>();
				dic.Add(ablity.Kind, null);
				Singleton<BattleEffectManager>.Instance.GimmickEffects.Add(ablity.AbilityType, dic);
			}
			else
			{
				Singleton<BattleEffectManager>.Instance.GimmickEffects[ablity.AbilityType].Add(ablity.Kind, null);
			}
			loadingCount++;

			string path = string.Format(gimmickEffectFilePath + "ga{0:D4}_{1:D4}_eff", (int)ablity.AbilityType, ablity.Kind);
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.GimmickEffects[ablity.AbilityType][ablity.Kind] = res.AssetBundle;
			}
			loadedCount++;
		}
		/// <summary>
		/// 状態異常強化ギミックの種類に応じて、対応する状態異常演出をロードする
		/// </summary>
		/// <param name="ablity"></param>
		private void LoadGimmickGradeUpDebuff(MonsterAbility ablity)
		{
			// Kinds 1 to 7 map to debuff IDs 16 to 22 and kinds 12 to 15 to 23 to 26; any other
			// kind loads nothing. Example: kind 13 loads debuff 24.
			if(ablity.Kind == 1)
			{
				StartCoroutine(LoadDebuffEffect(16));
			}
			if(ablity.Kind == 2)
			{
				StartCoroutine(LoadDebuffEffect(17));
			}
			if(ablity.Kind == 3)
			{
				StartCoroutine(LoadDebuffEffect(18));
			}
			if(ablity.Kind == 4)
			{
				StartCoroutine(LoadDebuffEffect(19));
			}
			if(ablity.Kind == 5)
			{
				StartCoroutine(LoadDebuffEffect(20));
			}
			if(ablity.Kind == 6)
			{
				StartCoroutine(LoadDebuffEffect(21));
			}
			if(ablity.Kind == 7)
			{
				StartCoroutine(LoadDebuffEffect(22));
			}
			if (ablity.Kind == 12)
			{
				StartCoroutine(LoadDebuffEffect(23));
			}
			if (ablity.Kind == 13)
			{
				StartCoroutine(LoadDebuffEffect(24));
			}
			if (ablity.Kind == 14)
			{
				StartCoroutine(LoadDebuffEffect(25));
			}
			if (ablity.Kind == 15)
			{
				StartCoroutine(LoadDebuffEffect(26));
			}
		}

		/// <summary>
		/// Info prefabs are keyed by ability type only, so abilities of the same type with
		/// different kinds share one.
		/// </summary>
		private IEnumerator LoadGimmickInfoCoroutine(MonsterAbility ablity)
		{
			if(Singleton<BattleEffectManager>.Instance.GimmickInfos.ContainsKey(ablity.AbilityType))
			{
				yield break;
			}
			Singleton<BattleEffectManager>.Instance.GimmickInfos.Add(ablity.AbilityType, null);

			loadingCount++;
			string path = string.Format(gimmickInfoFilePath + "ga{0:D4}_info_pre", (int)ablity.AbilityType);
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2))
			{
				while (!res.IsDone)
				{
					yield return 0;
				}
				if (res.isTimeout)
				{
					MakeTimeoutPopup();
					yield break;
				}
				Singleton<BattleEffectManager>.Instance.GimmickInfos[ablity.AbilityType] = res.AssetBundle;
			}
			loadedCount++;
		}
        /// <summary>
        /// Reserves 13 null slots before starting the loads, so coroutine id writes index id - 1
        /// whatever order they finish in; example: id 1 fills index 0.
        /// </summary>
        private void LoadQuickChatIcon()
        {
            for (int i = 1; i <= 13; i++)
            {
                Singleton<BattleEffectManager>.Instance.QuickChatIcons.Add(null);
                StartCoroutine(LoadQuickChatIconCoroutine(i));
            }
        }

        private IEnumerator LoadQuickChatIconCoroutine(int id)
        {
            loadingCount++;
            string path = string.Format(quickChatIconPath +"cb{0:D4}_tex", id);
            using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 2))
            {
                while (!res.IsDone)
                {
                    yield return 0;
                }
                if (res.isTimeout)
                {
                    MakeTimeoutPopup();
                    yield break;
                }
                Singleton<BattleEffectManager>.Instance.QuickChatIcons[id - 1] = (Texture2D)res.AssetBundle;
            }
            loadedCount++;
        }
        /// <summary>
        /// IDs below CriSoundModel.BGMName.Length complete one unit at once without a download; any
        /// other ID is increased by one and then installed, bound and loaded with progress under
        /// Bgm plus the adjusted ID. Each branch completes one of the two BGM units in soundCount.
        /// </summary>
        public IEnumerator LoadBGM(int bgmId)
		{
            if (bgmId < CriSoundModel.BGMName.Length) {
                loadedCount++;
                yield break;
            }
            bgmId++;
			string key = "Bgm" + bgmId;
			float current = 0;
			if (!loadingSoundDic.ContainsKey(key))
			{
				loadingSoundDic.Add(key, current);
			}
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindBGM(bgmId
				, () => {
					StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadBGM(bgmId, () =>
						{
							loadedCount++;
							if (loadingSoundDic.ContainsKey(key))
							{
								loadingSoundDic.Remove(key);
							}
						}));
				}
				, (response) => { 
					if(response == null)
					{
						return ;
					}

					if (loadingSoundDic.ContainsKey(key))
					{
						loadingSoundDic[key] = response.request.Progress * 0.99f;
					}
				}));
		}
		/// <summary>
		/// Handles the first asset timeout of a load: isError makes later timeouts return here,
		/// then every coroutine on this object stops, asset and sound downloads are cancelled and a
		/// popup is shown. Its first callback cancels again, clears the bundle check list and
		/// partial sound progress and calls Load, whose Initialize resets the counters and isError;
		/// the second returns to the logo scene.
		/// </summary>
		private void MakeTimeoutPopup()
		{
			if (this.isError)
			{
				return;
			}
			this.isError = true;
			StopAllCoroutines();
			Singleton<AssetBundleManager>.Instance.CancelLoad();
			CancelSoundQueue();
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate
			{
				StopAllCoroutines();
				Singleton<AssetBundleManager>.Instance.CancelLoad();
				CancelSoundQueue();
				Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear();
				loadingSoundDic.Clear();
				Load();

			}, delegate
			{
				StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
			});
		}
		/// <summary>
		/// Cancels and clears the install, bind and sheet queues and the sound system's downloading
		/// table.
		/// </summary>
		private void CancelSoundQueue()
		{
			Singleton<CriInstallQueue>.Instance.CancelAll();
			Singleton<CriInstallQueue>.Instance.ClearAll();
			Singleton<CriBindQueue>.Instance.CancelAll();
			Singleton<CriBindQueue>.Instance.ClearAll();
			Singleton<CriSheetQueue>.Instance.CancelAll();
			Singleton<CriSheetQueue>.Instance.ClearAll();
			Singleton<CriInstallManager>.Instance.ClearDownloadingDic();
		}
		/// <summary>
		/// Post-battle teardown: removes the runtime components from each skill prefab, clears the
		/// skill tables, unloads the battle voices of each ally and enemy ID and the battle sound
		/// groups, and cancels the bind and sheet queues. Components are removed with Destroy,
		/// which takes effect at the end of the frame; DestroyEffectAssets must run first if the
		/// prefabs are to be destroyed, because this method empties the tables it walks.
		/// </summary>
		public void UnloadBattleAssets()
		{
			// スキルで使われているアセットはAssetBundleCacheでMemoryからのクリアはしない
			foreach (Dictionary<int, Dictionary<int, Skill>> user in AllySkillDictionary.Values)
			{
				foreach (Dictionary<int, Skill> unit in user.Values)
				{
					foreach (Skill skill in unit.Values)
					{
						DetachSkillComponentsActual(skill);
					}
				}
			}
			AllySkillDictionary.Clear();
			foreach (Skill jobSkill in JobSkillDictionary.Values)
			{
				if (jobSkill != null && jobSkill.EffectAsset != null)
				{
					DetachSkillComponentsActual(jobSkill);
				}
			}
			JobSkillDictionary.Clear();
			foreach (Skill jobSkill in RangerJobSkillDictionary.Values)
			{
				if (jobSkill != null && jobSkill.EffectAsset != null)
				{
					DetachSkillComponentsActual(jobSkill);
				}
			}
			RangerJobSkillDictionary.Clear();

			foreach (Dictionary<int, Dictionary<int, Skill>> weaponUser in WeaponSkillDictionary.Values)
			{
				foreach (Dictionary<int, Skill> unit in weaponUser.Values)
				{
					foreach (Skill skill in unit.Values)
					{
						DetachSkillComponentsActual(skill);
					}
				}
			}
			WeaponSkillDictionary.Clear();
			foreach (Skill enemySkill in this.EnemySkillDictionary.Values)
			{
				DetachSkillComponentsActual(enemySkill);
			}
			EnemySkillDictionary.Clear();

			//使ったキャラの声のバッファを削除する
			for (int i = 0; i < this.AllyUnitIDList.Count; i++)
			{
				// Only the battle voice type is unloaded for allies.
				Singleton<CriSoundLoader>.Instance.UnloadUnitTypeVoice(this.AllyUnitIDList[i], UnitVoiceType.Battle);
			}
			for (int i = 0; i < this.enemyUnitIDList.Count; i++)
			{
				Singleton<CriSoundLoader>.Instance.UnloadMonsterVoice(this.enemyUnitIDList[i]);
			}

            // ダウンロード作業を強制終了する
            Singleton<CriBindQueue>.Instance.CancelAll();
            Singleton<CriSheetQueue>.Instance.CancelAll();

            // システムSEを開放する
            Singleton<CriSoundLoader>.Instance.UnLoadBattleSystemSE();
            // バトル用の汎用SEを開放する
            Singleton<CriSoundLoader>.Instance.UnloadBattleOtherSE();
			// Hit
			Singleton<CriSoundLoader>.Instance.UnLoadHitEffectSE();
            // バトル用のBGMを開放する
            Singleton<CriSoundLoader>.Instance.UnloadBGM();
            // スキルSEを開放する
            Singleton<CriSoundLoader>.Instance.UnloadAllySkillSE();
            //独自スキルSEを開放する
            Singleton<CriSoundLoader>.Instance.UnloadJobSkillSE();
            Singleton<CriSoundLoader>.Instance.UnLoadUltSE();
            // 敵スキルSEを開放する
            Singleton<CriSoundLoader>.Instance.UnLoadEnemySkillSE();
            // 武器スキルを開放する
            Singleton<CriSoundLoader>.Instance.UnloadWeaponSkillSE();
            // 召喚した敵ロード
            Singleton<CriSoundLoader>.Instance.UnloadSummonEnemySE();
			// ギミック関連
			Singleton<CriSoundLoader>.Instance.UnloadGimmickSE();
			// バフやデバフSE
			Singleton<CriSoundLoader>.Instance.UnloadStatusSE();
		}
		/// <summary>
		/// Destroys each skill's effect prefab with DestroyImmediate and allowDestroyingAssets set
		/// to true, which also destroys loaded asset objects, then nulls the reference. It reaches
		/// only the skills still in the tables, so it belongs before UnloadBattleAssets.
		/// </summary>
		public void DestroyEffectAssets()
		{
			foreach (Dictionary<int, Dictionary<int, Skill>> user in AllySkillDictionary.Values)
			{
				foreach (Dictionary<int, Skill> unit in user.Values)
				{
					foreach (Skill skill in unit.Values)
					{
						UnityEngine.Object.DestroyImmediate(skill.EffectAsset, true);
						skill.EffectAsset = null;
					}
				}
			}
			foreach (Skill jobSkill in JobSkillDictionary.Values)
			{
				if (jobSkill != null && jobSkill.EffectAsset != null)
				{
					UnityEngine.Object.DestroyImmediate(jobSkill.EffectAsset, true);
					jobSkill.EffectAsset = null;
				}
			}
			foreach (Skill jobSkill in RangerJobSkillDictionary.Values)
			{
				if (jobSkill != null && jobSkill.EffectAsset != null)
				{
					UnityEngine.Object.DestroyImmediate(jobSkill.EffectAsset, true);
					jobSkill.EffectAsset = null;
				}
			}
			foreach (Dictionary<int, Dictionary<int, Skill>> weaponUser in WeaponSkillDictionary.Values)
			{
				foreach (Dictionary<int, Skill> unit in weaponUser.Values)
				{
					foreach (Skill skill in unit.Values)
					{
						UnityEngine.Object.DestroyImmediate(skill.EffectAsset, true);
						skill.EffectAsset = null;
					}
				}
			}
			foreach (Skill enemySkill in this.EnemySkillDictionary.Values)
			{
				UnityEngine.Object.DestroyImmediate(enemySkill.EffectAsset, true);
				enemySkill.EffectAsset = null;
			}
		}
		/// <summary>
		/// Reverses AttachSkillComponentsActual on one prefab. A child named
		/// EffectEventController.FireballCopyName is destroyed first, then the root SkillParams
		/// and, on each animated transform, the components the attach step added, plus any
		/// TurretCollider on it; a null skill or prefab is ignored.
		/// </summary>
		private void DetachSkillComponentsActual(Skill skill)
		{
			if (skill == null || skill.EffectAsset == null)
			{
				return;
			}
			// FireballMovementから生成するオブジェクトは生成中にキャンセルされると削除されずに残るので削除しておく
			if (skill.EffectAsset.transform.Find(EffectEventController.FireballCopyName) != null)
			{
				MonoBehaviourCustom.Destroy(skill.EffectAsset.transform.Find(EffectEventController.FireballCopyName).gameObject);
			}
			if (skill.EffectAsset.GetComponent<SkillParams>() != null)
			{
				UnityEngine.Object.Destroy(skill.EffectAsset.GetComponent<SkillParams>());
			}
			Transform[] transformArray = skill.EffectAsset.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < transformArray.Length; i++)
			{
				if (transformArray[i].GetComponent<Animation>() != null)
				{
					if (transformArray[i].GetComponent<SoundEventController>() != null)
					{
						UnityEngine.Object.Destroy(transformArray[i].GetComponent<SoundEventController>());
					}
					if (transformArray[i].GetComponent<SkillColliderParams>() != null)
					{
						UnityEngine.Object.Destroy(transformArray[i].GetComponent<SkillColliderParams>());
					}
					if (transformArray[i].GetComponent<SkillParams>() != null)
					{
						UnityEngine.Object.Destroy(transformArray[i].GetComponent<SkillParams>());
					}
					if (transformArray[i].GetComponent<Animation>().GetClipCount() == 4 && transformArray[i].name != "trap")
					{
						if (transformArray[i].GetComponent<FireballMovement>() != null)
						{
							UnityEngine.Object.Destroy(transformArray[i].GetComponent<FireballMovement>());
						}
						if (transformArray[i].GetComponent<ShashutsuEventController>() != null)
						{
							UnityEngine.Object.Destroy(transformArray[i].GetComponent<ShashutsuEventController>());
						}
						if (transformArray[i].GetComponent<Bullet>() != null)
						{
							UnityEngine.Object.Destroy(transformArray[i].GetComponent<Bullet>());
						}
						if (transformArray[i].GetComponent<Rigidbody2D>() != null)
						{
							UnityEngine.Object.Destroy(transformArray[i].GetComponent<Rigidbody2D>());
						}
						var touchTransform = transformArray[i].Find(FireballMovement.TouchColliderName);
						if (touchTransform != null && touchTransform.gameObject.GetComponent<TouchSkillEffect>() != null)
						{
							UnityEngine.Object.Destroy(touchTransform.GetComponent<TouchSkillEffect>());
						}
						var trapTransform = transformArray[i].FindChild("CT");
						if (trapTransform != null && trapTransform.gameObject.GetComponent<TrapCollider>() != null)
						{
							UnityEngine.Object.Destroy(trapTransform.GetComponent<TrapCollider>());
						}
					}
					if (transformArray[i].name == "trap" && transformArray[i].gameObject.GetComponent<TurretObjController>() != null)
					{
						UnityEngine.Object.Destroy(transformArray[i].GetComponent<TurretObjController>());
					}
					if (transformArray[i].gameObject.GetComponent<TurretCollider>() != null)
					{
						UnityEngine.Object.Destroy(transformArray[i].GetComponent<TurretCollider>());
					}
				}
			}
		}
		/// <summary>
		/// Lets code outside this class add work to the same completion check; each unit added
		/// needs a matching AddLoadedCount, or IsLoaded stays false.
		/// </summary>
		public void AddLoadingCount(int count)
		{
			this.loadingCount += count;
		}
		public void AddLoadedCount()
		{
			this.loadedCount++;
		}
		/// <summary>
		/// Raw counters for callers that track progress themselves.
		/// </summary>
		public float GetLoadingCount()
		{
			return this.loadingCount;
		}
		public float GetLoadedCount()
		{
			return this.loadedCount;
		}
		#region チュートリアルロード中に追加エラーが出ないようにするために作りました

		/// <summary>
		/// ロードされた数をリセットする
		/// あるロード処理が完了し、新たにアセットバンドルをロードしはじめるときに
		/// 現在ロード済みの数だけ値をリセットすることで
		/// アセットバンドルロードを再開したタイミングで「まだアセットバンドルは
		/// ロード完了使用としていない」と表現することができる。
		/// （次のロード処理のためロードしたアセットバンドルは必要だからキャッシュに渡したくない）
		/// </summary>
		public void ResetLoadedCount(int resetNum)
		{
            // Moves finished work back to pending. Example: loadingCount 20, loadedCount 20 and
            // resetNum 5 leave loadedCount 15, so IsLoaded is false until five more AddLoadedCount
            // calls.
            this.loadedCount -= resetNum;
		}
		
		#endregion

		/// <summary>
		/// Linear search of userUnitIDList for the first entry with this user ID and unit ID;
		/// returns its UniqueUnitID, or 0 when none matches, and the skin lookups then receive that
		/// 0 as the unique unit ID.
		/// </summary>
		public long GetUserUnitID(long userID, int unitID)
		{
			for (int i = 0; i < this.userUnitIDList.Count; i++)
			{
				if (userUnitIDList[i].UserID == userID)
				{
					if (userUnitIDList[i].UnitID == unitID)
					{
						return userUnitIDList[i].UniqueUnitID;
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// リザルトに表示するユーザーIDとユニットIDを保持するクラス
		/// </summary>
		public struct ResultInfoIDs
		{
			/// <summary>
			/// LoadQuestData fills four of these per list, one per slot, including empty slots with
			/// zero IDs.
			/// </summary>
			public long UserID;
			public long UnitID;
			///<summary>独自ID</summary>
			public long UniqueUnitID;
		}
	}
}
