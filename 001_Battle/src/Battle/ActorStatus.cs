/*
 * Holds one battle actor's stats, buffs, status ailments and ailment build-up, and keeps HP and
 * those effects in step across clients through Photon RPCs. Damage, Poison, GradeUpFeather, Heal,
 * Gain and Regenerate each change remainHP locally and then broadcast SyncRemainHpRPC. That RPC
 * reconciles the sent HP with the local HP, shows labels and effects through NoticeDamageV2, and
 * starts death handling. Buffs go through StatusChangeRPC into statusChanges. Ailments build up in
 * statusAilmentStacks through StackStatusAilmentRPC until the stack reaches its resist, and then
 * an ailment object is added to statusAilments. The actor field is assigned only in SetActor, so
 * SetActor must run before any method that uses actor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

namespace Battle
{
	/// <summary>
	/// Base class for an actor's battle status. Many members are empty virtual hooks that
	/// subclasses fill in. Deriving from Photon.MonoBehaviour provides the photonView used for
	/// every RPC here.
	/// </summary>
	public class ActorStatus : Photon.MonoBehaviour
	{
		/// <summary>
		/// Assigned only by SetActor. Poison, Heal, Regenerate, SyncRemainHpRPC, NoticeDamageV2 and
		/// the ailment methods dereference it, so it must be set before they run.
		/// </summary>
		protected Actor actor;
		public int TrapID;
		public int SkinID;
		public int BossIndex;
		public int BurstNum;

		[SerializeField]
		protected ObscuredLong userunitID = 0L;
		[SerializeField]
		protected int unitID;
		[SerializeField]
		protected string unitName = string.Empty;
		[SerializeField]
		protected ObscuredInt hp = 0;
		[SerializeField]
		protected ObscuredInt remainHP = 0;
		[SerializeField]
		protected ObscuredInt bp = 0;
		[SerializeField]
		protected ObscuredInt remainBP = 0;
		[SerializeField]
		protected ObscuredInt atk = 0;
		[SerializeField]
		protected ObscuredInt agi = 0;
		protected ObscuredInt changedAgi = 0;
		[SerializeField]
		protected int level;
		protected ObscuredInt useElement1 = 0;
		protected ObscuredInt useElement2 = 0;
		[SerializeField]
		protected State state;
		[SerializeField]
		protected Condition condition;
		[SerializeField]
		protected ActorType actorType;
		[SerializeField]
		protected Race race;
		[SerializeField]
		protected Job job;
		[SerializeField]
		protected ObscuredInt gravity = 0;
		[SerializeField]
		protected ObscuredInt mass = 0;
		[SerializeField]
		protected ObscuredInt barrier = 0;
		[SerializeField]
		protected ObscuredInt ai = 0;
		[SerializeField]
		protected ObscuredInt ultID = 0;
		[SerializeField]
		protected ObscuredInt weaponSkillID = 0;
		protected int weaponSkillType;
		[SerializeField]
		protected ObscuredInt maxCanWeaponSkillNum = 0;
		/// <summary>
		/// Remaining weapon skill uses. UseWeaponSkill lowers it by one down to 0,
		/// ResetUsedWeaponSkillNum refills it from maxCanWeaponSkillNum, and
		/// SyncRemainWeaponSkillNumRPC overwrites it on every client.
		/// </summary>
		[SerializeField]
		protected ObscuredInt canWeaponSkillNum = 0;

		public SpecificData specific = new SpecificData();

		[SerializeField]
		protected ObscuredInt knockbackResist = 0;
		[SerializeField]
		protected ObscuredInt remainKnockbackResist = 0;
		[SerializeField]
		protected ObscuredInt forceKnockbackResist = 0;

		[SerializeField]
		protected ObscuredInt absorbResist = 0;

		[SerializeField]
		protected ObscuredInt slashResist = 0;
		[SerializeField]
		protected ObscuredInt smashResist = 0;
		[SerializeField]
		protected ObscuredInt shotResist = 0;
		[SerializeField]
		protected ObscuredInt magicResist = 0;

		[SerializeField]
		protected ObscuredInt fireResist = 0;
		[SerializeField]
		protected ObscuredInt waterResist = 0;
		[SerializeField]
		protected ObscuredInt earthResist = 0;
		[SerializeField]
		protected ObscuredInt lightResist = 0;
		[SerializeField]
		protected ObscuredInt darkResist = 0;

		[SerializeField]
		protected ObscuredInt poisonResist = 0;
		[SerializeField]
		protected ObscuredInt paralysisResist = 0;

		[SerializeField]
		protected ObscuredInt blindResist = 0;
		[SerializeField]
		protected ObscuredInt deathResist = 0;
		[SerializeField]
		protected ObscuredInt confusionResist = 0;
		[SerializeField]
		protected ObscuredInt charmResist = 0;

		/// <summary>
		/// Starts at 1. CalcComprehensive does nothing while this is 0 or negative, so both rates
		/// below then keep their previous values.
		/// </summary>
		[SerializeField]
		protected ObscuredInt overComprehensive = 1;
		[SerializeField]
		protected ObscuredInt comprehensivePoint = 0;
		/// <summary>
		/// Filled by CalcComprehensive from the first and second entries returned by
		/// ComprehensiveExtensions.GetBuff.
		/// </summary>
		[SerializeField]
		protected ObscuredFloat comprehensiveAtkRate = 0;
		[SerializeField]
		protected ObscuredFloat comprehensiveDefRate = 0;

		/// <summary>
		/// Set the first time SyncRemainHpRPC sees HP at or below 0, so death effects play once.
		/// While it is set, every later sync pins HP to 0. Revive clears it.
		/// </summary>
		protected bool isDoneDeadEffect;
		/// <summary>
		/// Guards PlayDeadVoice so the dead-voice RPC is sent once. The base Revive does not reset
		/// it.
		/// </summary>
		protected bool isVoicedDead;
		/// <summary>
		/// isChangeBuff and isChangeDebuff are dirty flags. GetBuffChangeStatus and
		/// GetDebuffChangeStatus read them and reset them to false.
		/// </summary>
		protected bool isChangeBuff;
		protected bool isChangeDebuff;

		/// <summary>
		/// At most one entry per buff kind, because Dictionary.Add throws on a duplicate key.
		/// StatusChangeRPC therefore checks HasStatusChange first and overwrites the existing entry
		/// instead.
		/// </summary>
		protected IDictionary<StatusChanges, BaseStatusChange> statusChanges = new Dictionary<StatusChanges, BaseStatusChange>();
		protected IDictionary<StatusAilment, BaseStatusAilment> statusAilments = new Dictionary<StatusAilment, BaseStatusAilment>();

		/// <summary>
		/// Build-up state keyed by the ailment cast to short. Removing an ailment with
		/// ClearStatusAilment leaves its entry in place, so Count keeps growing across
		/// applications. Only ClearAllStatusAilments wipes these entries, and
		/// ResetStatusAilmentStack zeroes only Stack.
		/// </summary>
		protected IDictionary<short, StatusAilmentStack> statusAilmentStacks = new Dictionary<short, StatusAilmentStack>();

		/// <summary>
		/// BaseResist is a percentage modifier on the threshold, Resist is the threshold, Stack is
		/// the build-up accumulated so far, and Count is how many times the ailment has triggered.
		/// </summary>
		protected class StatusAilmentStack
		{
			public float BaseResist;
			public int Resist;
			public int Stack;
			public int Count;

			/// <summary>
			/// True once the accumulated Stack reaches Resist. With Resist at its default of 0, any
			/// stack counts as charged. For example, Resist 0 and Stack 0 triggers on the next
			/// StackStatusAilmentRPC. For allies the recompute branches leave Resist as
			/// SetStatusAilmentResist or SetStackInReturnSoloBattle set it.
			/// </summary>
			public bool IsStackCharged
			{
				get { return this.Resist <= this.Stack; }
			}
		}

		public ActorStatus()
			: base()
		{
		}

		/// <summary>
		/// Layer that ResetLayer restores to the GameObject. Only subclasses can assign it.
		/// </summary>
		public LayerType BaseLayer { get; protected set; }

		/// <summary>
		/// Unity calls this once. It starts the Anti-Cheat Toolkit detector for obscured values,
		/// with OnCheaterDetected as the callback.
		/// </summary>
		void Start()
		{
			ObscuredCheatingDetector.StartDetection(OnCheaterDetected);
		}

		/// <summary>
		/// Only raises the battle manager's flag. Any reaction to that flag happens elsewhere.
		/// </summary>
		void OnCheaterDetected()
		{
			BattleManager.Instance.CheaterDetected = true;
		}

		/// <summary>
		/// Assigns actor before calling Setup, so Setup overrides can already use it.
		/// </summary>
		public void SetActor(Actor actor)
		{
			this.actor = actor;
			Setup();
		}

		public ObscuredLong UserunitID { get { return this.userunitID; } }
		public int UnitID { get { return this.unitID; } }
		public string UnitName { get { return this.unitName; } }
		public int Level { get { return this.level; } }
		public ObscuredInt HP { get { return this.hp; } }
		public ObscuredInt RemainHP { get { return this.remainHP; } }
		/// <summary>
		/// Remaining HP as a percentage. For example, 250 remaining of 1000 gives 250f / 1000 * 100
		/// = 25.
		/// </summary>
		public virtual float HpRatio { get { return (float)(int)this.RemainHP / (int)this.HP * 100f; } }
		public ObscuredInt BP { get { return this.bp; } }
		public ObscuredInt RemainBP { get { return this.remainBP; } }
		public virtual ObscuredInt Atk { get { return this.atk; } }
		/// <summary>
		/// Reading this clamps the stored agi to 1000 and writes the clamp back, so the getter
		/// never reports more than 1000.
		/// </summary>
		public virtual ObscuredInt Agi { get { if (1000 < (int)agi) agi = 1000; return this.agi; } }
		public ObscuredInt UseElement1 { get { return this.useElement1; } }
		public ObscuredInt UseElement2 { get { return this.useElement2; } }
		public ObscuredInt Gravity { get { return this.gravity; } }
		public ObscuredInt Mass { get { return this.mass; } }
		public ObscuredInt Barrier { get { return this.barrier; } }
		public ObscuredInt AI { get { return this.ai; } }
		public State State { get { return this.state; } }
		public Condition Condition { get { return this.condition; } }
		public ActorType ActorType { get { return this.actorType; } }
		public Race Race { get { return this.race; } }
		public Job Job { get { return this.job; } }
		public ObscuredInt UltID { get { return this.ultID; } }
		public ObscuredInt WeaponSkillID { get { return this.weaponSkillID; } }
		public ObscuredInt MaxCanWeaponSkillNum { get { return this.maxCanWeaponSkillNum; } }
		public ObscuredInt CanWeaponSkillNum { get { return this.canWeaponSkillNum; } }
		public int WeaponSkillType { get { return this.weaponSkillType; } }
		/// <summary>
		/// Dead means RemainHP is at or below 0, which is exactly the case where SyncRemainHpRPC
		/// plays death effects.
		/// </summary>
		public virtual bool IsAlive { get { return 0 < (int)this.RemainHP; } }

		public bool IsFloatingUnit { get; protected set; }
		public bool IsPushedUnit { get; protected set; }
		public bool IsRaidBoss { get; protected set; }

		public ObscuredInt KnockbackResist { get { return this.knockbackResist; } }
		public ObscuredInt RemainKnockbackResist { get { return this.remainKnockbackResist; } }
		public ObscuredInt ForceKnockbackResist { get { return this.forceKnockbackResist; } }
		public ObscuredInt AbsorbResist { get { return this.absorbResist; } }
		public ObscuredInt SlashResist { get { return this.slashResist; } }
		public ObscuredInt SmashResist { get { return this.smashResist; } }
		public ObscuredInt ShotResist { get { return this.shotResist; } }
		public ObscuredInt MagicResist { get { return this.magicResist; } }

		/// <summary>
		/// The elemental resists add the value of the buff with the same name to the base value.
		/// For example, a base of -20 with a -15 buff gives -35, which IsWeakElement treats as weak
		/// because it is at most -30.
		/// </summary>
		public ObscuredInt FireResist { get { return this.HasStatusChange(StatusChanges.FireResist) ? (ObscuredInt)((int)this.fireResist + this.GetBuffValue(StatusChanges.FireResist)) : this.fireResist; } }
		public ObscuredInt WaterResist { get { return this.HasStatusChange(StatusChanges.WaterResist) ? (ObscuredInt)((int)this.waterResist + this.GetBuffValue(StatusChanges.WaterResist)) : this.waterResist; } }
		public ObscuredInt EarthResist { get { return this.HasStatusChange(StatusChanges.EarthResist) ? (ObscuredInt)((int)this.earthResist + this.GetBuffValue(StatusChanges.EarthResist)) : this.earthResist; } }
		public ObscuredInt LightResist { get { return this.HasStatusChange(StatusChanges.LightResist) ? (ObscuredInt)((int)this.lightResist + this.GetBuffValue(StatusChanges.LightResist)) : this.lightResist; } }
		public ObscuredInt DarkResist { get { return this.HasStatusChange(StatusChanges.DarkResist) ? (ObscuredInt)((int)this.darkResist + this.GetBuffValue(StatusChanges.DarkResist)) : this.darkResist; } }

		public ObscuredInt PoisonResist { get { return this.poisonResist; } }
		public ObscuredInt ParalysisResist { get { return this.paralysisResist; } }

		public ObscuredInt BlindResist { get { return this.blindResist; } }
		public ObscuredInt DeathResist { get { return this.deathResist; } }
		public ObscuredInt ConfusionResist { get { return this.confusionResist; } }
		public ObscuredInt CharmResist { get { return this.charmResist; } }

		public ObscuredInt OverComprehensive { get { return this.overComprehensive; } }
		public ObscuredInt ComprehensivePoint { get { return this.comprehensivePoint; } }
		public ObscuredFloat ComprehensiveAtkRate { get { return this.comprehensiveAtkRate; } }
		public ObscuredFloat ComprehensiveDefRate { get { return this.comprehensiveDefRate; } }

		protected virtual void Setup()
		{
		}

		/// <summary>
		/// AllBuffered makes clients that join later also run SetParamsRPC with the same unit and
		/// boss index.
		/// </summary>
		public void SetParams(int unitID, int bossIndex = 0)
		{
			photonView.RPC("SetParamsRPC", PhotonTargets.AllBuffered, unitID, bossIndex);
		}

		[PunRPC]
		protected virtual void SetParamsRPC(int unitID, int bossIndex)
		{
		}

		/// <summary>
		/// The base Hit always reports false. Subclasses decide what a hit does.
		/// </summary>
		public virtual bool Hit(HitParams hitParams)
		{
			return false;
		}

		public virtual void Raise()
		{
		}

		/// <summary>
		/// Clears every buff and ailment, calling Clear on each, and drops all ailment stacks. HP
		/// is left unchanged.
		/// </summary>
		public void Die()
		{
			ClearAllStatusChanges();
			ClearAllStatusAilments();
		}

		/// <summary>
		/// Clearing isDoneDeadEffect lets SyncRemainHpRPC accept non-zero HP again and play death
		/// effects on the next death.
		/// </summary>
		public virtual void Revive()
		{
			isDoneDeadEffect = false;
		}

		public void ResetLayer()
		{
			gameObject.layer = (int)BaseLayer;
		}

		/// <summary>
		/// The base damage is just Atk. GetTotalDamage truncates the float result to int.
		/// </summary>
		protected virtual float GetBaseTotalDamage(Skill skill)
		{
			return this.Atk;
		}

		public int GetTotalDamage(Skill skill)
		{
			return (int)GetBaseTotalDamage(skill);
		}

		/// <summary>
		/// Applies one hit on the client that runs it, runs the HP hooks, and then broadcasts the
		/// result. It returns the damage actually applied, which may be 0 or negative when no HP
		/// changes.
		/// </summary>
		protected int Damage(HitParams hitParams)
		{
			var dmg = GetDamage(hitParams);

			// A damage skill with a positive DamageValue always deals at least 1. For example, if
			// GetDamage returns 0 or -3, dmg becomes 1.
			if (hitParams.Detail.SkillType == SkillType.Damage && 0 < hitParams.Detail.DamageValue && dmg < 1)
			{
				dmg = 1;
			}

			if (0 < dmg)
			{
				// Guts only helps when more than 1 HP remains. For example, 50 HP with 80 damage
				// gives -30, which is reset to 1, and Guts is force-cleared on all clients so it
				// saves only once. With exactly 1 HP the else branch applies and the hit is
				// lethal.
				if (1 < (int)RemainHP && HasStatusChange(StatusChanges.Guts))
				{
					remainHP = (ObscuredInt)((int)RemainHP - dmg);

					if ((int)RemainHP <= 0)
					{
						this.remainHP = (ObscuredInt)( 1 );
						ClearStatusChange(StatusChanges.Guts, true);
					}
				}
				else
				{
					remainHP = (ObscuredInt)((int)RemainHP - dmg);
				}

				// The hooks run against the locally updated HP before the broadcast below, so
				// subclasses see the post-hit value.
				SetRaidBossHP(dmg);
				CheckHp(hitParams.IsUltSkill);
				CheckPartsDurability(hitParams, dmg);

				// Builds the bit-flag code that NoticeDamageV2 decodes. One attack-type flag and
				// one element flag are added, SetDamageKind adds the kind, and 16384 is added for
				// back hits outside an ultimate. For example, a fire slash starts as 8 + 256 =
				// 264.
				short element = 0;
				element = GetAttackElement(hitParams);
				element = BattleUIController.Instance.SetDamageKind(element, BattleUIController.DamageKind.DAMAGE);
				if (hitParams.Isback && !BattleManager.Instance.InUlt) element += 16384;

				// Every client applies the sync. An attacker view ID of 0 marks a hit with no
				// attacker, and SyncRemainHpRPC then follows its no-originator branch.
				photonView.RPC("SyncRemainHpRPC", PhotonTargets.All, (int)RemainHP, dmg, hitParams.PartsID, element, hitParams.SkillParams.Attacker != null ? hitParams.SkillParams.Attacker.photonView.viewID : 0);

				// Tracks the largest single hit landed on a non-ally this battle.
				if (ActorType != ActorType.Ally && BattleManager.Instance.MyMaxDamage < dmg)
				{
					BattleManager.Instance.MyMaxDamage = dmg;
				}
			}

			// Sends the dead voice once, the first time a hit leaves the actor dead.
			this.PlayDeadVoice();

			return dmg;
		}

		/// <summary>
		/// Hook called after every HP drop, with whether the hit came from an ultimate. Poison and
		/// GradeUpFeather always pass false.
		/// </summary>
		protected virtual void CheckHp(bool isUltSkill)
		{
		}

		protected virtual void CheckPartsDurability(HitParams hitParams, int dmg)
		{
		}

		protected virtual void SetRaidBossHP(int dmg)
		{
		}

		protected virtual void DropOrbOnDamage()
		{
		}

		/// <summary>
		/// Applies poison damage only on the owning client. Unlike Damage, it has no minimum of 1,
		/// sends parts ID 0 and attacker 0, and forces death itself when HP runs out.
		/// </summary>
		public void Poison(int dmg)
		{
			// 同期している自分のクライアントでしか処理はしない
			if(!photonView.isMine)
			{
				return;
			}

			if(!PhotonSingleton<BattleManager>.Instance.InBattle
				|| PhotonSingleton<BattleManager>.Instance.InLose
				|| PhotonSingleton<BattleManager>.Instance.IsBattleEnd
				|| PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				// 戦闘中以外、敗北後、戦いの終わり後、必殺技中は、
				// ポイズン処理を実行しない
				return;
			}

			if(1 < (int)RemainHP && HasStatusChange(StatusChanges.Guts))
			{
				remainHP = (ObscuredInt)((int)RemainHP - dmg);

				if((int)RemainHP <= 0)
				{
					this.remainHP = (ObscuredInt)(1);
					ClearStatusChange(StatusChanges.Guts, true);
				}
			}
			else
			{
				remainHP = (ObscuredInt)((int)RemainHP - dmg);
			}

			SetRaidBossHP(dmg);
			CheckHp(false);

			short element = 0;
			element = BattleUIController.Instance.SetDamageKind(element, BattleUIController.DamageKind.POISON);

			photonView.RPC("SyncRemainHpRPC", PhotonTargets.All, (int)RemainHP, dmg, 0, element, 0);

			this.PlayDyingVoice();
			this.PlayDeadVoice();

			// IsAlive reads the locally reduced HP, so a lethal tick calls DieForce on the owner.
			if(!IsAlive)
			{
				actor.DieForce();
			}
		}

		/// <summary>
		/// Deals a tenth of max HP with integer division, so 1234 HP loses 123. It uses the same
		/// owner and battle-phase gates and the same Guts rule as Poison, but it does not call
		/// DieForce.
		/// </summary>
		public void GradeUpFeather()
		{
			// 同期している自分のクライアントでしか処理はしない
			if(!photonView.isMine)
			{
				return;
			}

			if(!PhotonSingleton<BattleManager>.Instance.InBattle
				|| PhotonSingleton<BattleManager>.Instance.InLose
				|| PhotonSingleton<BattleManager>.Instance.IsBattleEnd
				|| PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				// 戦闘中以外、敗北後、戦いの終わり後、必殺技中は、
				// 処理を実行しない
				return;
			}

			int dmg = (int)(this.HP / 10);

			if(1 < (int)RemainHP && HasStatusChange(StatusChanges.Guts))
			{
				remainHP = (ObscuredInt)((int)RemainHP - dmg);

				if((int)RemainHP <= 0)
				{
					this.remainHP = (ObscuredInt)(1);
					ClearStatusChange(StatusChanges.Guts, true);
				}
			}
			else
			{
				remainHP = (ObscuredInt)((int)RemainHP - dmg);
			}

			SetRaidBossHP(dmg);
			CheckHp(false);

			// Starts from a fixed code rather than one built by GetAttackElement, before
			// SetDamageKind adds the damage kind.
			short element = 1088;
			element = BattleUIController.Instance.SetDamageKind(element, BattleUIController.DamageKind.DAMAGE);

			photonView.RPC("SyncRemainHpRPC", PhotonTargets.All, (int)RemainHP, dmg, 0, element, 0);

			this.PlayDyingVoice();
			this.PlayDeadVoice();
		}

		/// <summary>
		/// Adds one attack-type flag (8, 16, 32, 64) and one element flag (128 to 4096). Values not
		/// listed add nothing. For example, Magic with Dark gives 64 + 4096 = 4160.
		/// </summary>
		protected short GetAttackElement(HitParams hitParams)
		{
			short retVal = 0;

			switch (hitParams.Detail.AtkElement)
			{
				case AtkElement.Slash:
					retVal = 8;
					break;

				case AtkElement.Smash:
					retVal = 16;
					break;

				case AtkElement.Shot:
					retVal = 32;
					break;

				case AtkElement.Magic:
					retVal = 64;
					break;
			}

			switch (hitParams.Detail.Element)
			{
				case Battle.Element.None:
					retVal += 128;
					break;

				case Battle.Element.Fire:
					retVal += 256;
					break;

				case Battle.Element.Water:
					retVal += 512;
					break;

				case Battle.Element.Earth:
					retVal += 1024;
					break;

				case Battle.Element.Light:
					retVal += 2048;
					break;

				case Battle.Element.Dark:
					retVal += 4096;
					break;
			}

			return retVal;
		}

		/// <summary>
		/// Tests the element bits in order, so the lowest set bit wins. A code with no element bit
		/// also yields None.
		/// </summary>
		public Element GetElement(short element)
		{
			if ((element & 128) != 0)
			{
				return Element.None;
			}

			if ((element & 256) != 0)
			{
				return Element.Fire;
			}

			if ((element & 512) != 0)
			{
				return Element.Water;
			}

			if ((element & 1024) != 0)
			{
				return Element.Earth;
			}

			if ((element & 2048) != 0)
			{
				return Element.Light;
			}

			if ((element & 4096) != 0)
			{
				return Element.Dark;
			}

			return Battle.Element.None;
		}

		/// <summary>
		/// A code with no attack-type bit, such as one built from 8192 in Gain or Regenerate, reads
		/// as Slash.
		/// </summary>
		public AtkElement GetAtkElement(short element)
		{
			if ((element & 8) != 0)
			{
				return AtkElement.Slash;
			}

			if ((element & 16) != 0)
			{
				return AtkElement.Smash;
			}

			if ((element & 32) != 0)
			{
				return AtkElement.Shot;
			}

			if ((element & 64) != 0)
			{
				return AtkElement.Magic;
			}

			return AtkElement.Slash;
		}

		protected virtual void NoticeDamage(HitParams hitParams, int dmg)
		{
		}

		/// <summary>
		/// Shows the poison damage label at the actor's position on whichever client runs the RPC.
		/// </summary>
		[PunRPC]
		protected virtual void NoticePoisonDamageRPC(int dmg)
		{
			Singleton<BattleUIController>.Instance.SetPoisonDamageLabel(dmg, this.gameObject.transform.position);
		}

		/// <summary>
		/// Heals a living target and broadcasts the new HP. Dead targets are skipped without a
		/// sync.
		/// </summary>
		protected void Heal(HitParams hitParams)
		{
			if (!IsAlive)
			{
				return;
			}

			int heal = 0;
			// This skill ID heals 30% of the target's max HP, scaled by the attacker's TargetHeal
			// trait. Every other skill scales the caster's total through GetHeal.
			if (hitParams.Detail.SkillID == 10010)
			{
				heal = (int)(this.HP * (0.3f * hitParams.SkillParams.Attacker.Traits.TargetHeal()));
			}
			else
			{
				heal = GetHeal(hitParams.SkillParams.TotalDmg, hitParams.SkillParams.Skill.Root.Damage, hitParams.Detail.DamageValue);
			}
		
			int recoverHeal = heal;
			if (hitParams.SkillParams.Attacker != null)
			{
				recoverHeal += hitParams.SkillParams.Attacker.Traits.GetHeal(heal);
				if (hitParams.Detail.SkillID != 10010 && hitParams.SkillParams.Attacker.Status.HasStatusChange(StatusChanges.AtkBoost))
				{
					// AtkBoost adds its value minus 100 as a percentage of the base heal. For
					// example, a heal of 200 with AtkBoost 120 adds 200 * 0.2 = 40. This skill ID
					// is excluded.
					recoverHeal += (int)(heal * ((hitParams.SkillParams.Attacker.Status.GetBuffValue(StatusChanges.AtkBoost) - 100) * 0.01f));
				}
				
			}
			recoverHeal += actor.Traits.GetHpRestore(heal);
			// A cursed ally still gets the sync, but with 0 healed. There is no upper clamp here,
			// because SyncRemainHpRPC caps HP at HP.
			if (ActorType == ActorType.Ally && HasStatusAilment(Battle.StatusAilment.Curse))
			{
				recoverHeal = 0;
			}
			remainHP = (ObscuredInt)((int)RemainHP + recoverHeal);

			short element = 0;
			element = GetAttackElement(hitParams);
			element = BattleUIController.Instance.SetDamageKind(element, BattleUIController.DamageKind.HEAL);

			photonView.RPC("SyncRemainHpRPC", PhotonTargets.All, (int)RemainHP, recoverHeal, hitParams.PartsID, element, 0);

			// Heal hate is recorded only for ally casters whose skill detail carries a positive
			// hate value.
			if (hitParams.SkillParams.Attacker != null && hitParams.SkillParams.Attacker.Status.ActorType == ActorType.Ally && 0 < hitParams.Detail.HateValue)
			{
				PhotonSingleton<BattleSyncDataManager>.Instance.AddHealHate(hitParams);
			}
		}

		/// <summary>
		/// Adds or removes a flat amount. Curse blocks only positive gains on allies. There is no
		/// IsAlive or Guts check, so a negative amount can take HP to 0 or below.
		/// </summary>
		public void Gain(int heal)
		{
			if (0 < heal && ActorType == ActorType.Ally && HasStatusAilment(Battle.StatusAilment.Curse))
			{
				return;
			}
			remainHP = (ObscuredInt)((int)RemainHP + heal);

			// The 8192 flag makes NoticeDamageV2 skip the hit effect. A negative amount is
			// labelled as damage, and the sign is flipped after HP is updated, so -50 lowers HP by
			// 50 and shows 50.
			short element = 8192;
			element = BattleUIController.Instance.SetDamageKind(element, (heal > 0) ? BattleUIController.DamageKind.HEAL : BattleUIController.DamageKind.DAMAGE);
			if (heal < 0) heal = -heal;

			photonView.RPC("SyncRemainHpRPC", PhotonTargets.All, (int)RemainHP, heal, 0, element, 0);
		}

		/// <summary>
		/// Regenerates on the owner only. A value of 0 gives 1% of max HP, and otherwise the
		/// percentage is value/30. For example, 3000 HP with value 60 gives 3000 * 0.02 = 60.
		/// StatusChangeRPC turns a zero Regenerate value into 30, which yields the same 1%.
		/// </summary>
		public void Regenerate(int value)
		{
			// 死んでいたら回復しない
			if (!IsAlive) return;
			// 回復するのはphotonOwnerのみ
			if (!photonView.isMine) return;

			int regenHp = value == 0 ? (int)(this.HP * 0.01f) : (int)(this.HP * (value / 30f * 0.01f));
			regenHp += actor.Traits.GetHpRestore(regenHp);
			if (ActorType == ActorType.Ally && HasStatusAilment(Battle.StatusAilment.Curse))
			{
				regenHp = 0;
			}
			remainHP = (ObscuredInt)((int)RemainHP + regenHp);

			short element = 8192;
			element = BattleUIController.Instance.SetDamageKind(element, BattleUIController.DamageKind.HEAL);

			photonView.RPC("SyncRemainHpRPC", PhotonTargets.All, (int)RemainHP, regenHp, 0, element, 0);
		}

		/// <summary>
		/// Shows the heal label at the actor's position on whichever client runs the RPC.
		/// </summary>
		[PunRPC]
		protected void NoticeHealRPC(int heal)
		{
			Singleton<BattleUIController>.Instance.SetHealDamageLabel(heal, this.gameObject.transform.position);
		}

		/// <summary>
		/// Runs on every client. The remainHP parameter shadows the field, so this.remainHP is the
		/// local value. Order matters: the label is shown first, the dead pin and boss-burst clamp
		/// are applied next, then reconciliation, then the Dying and death checks.
		/// </summary>
		[PunRPC]
		protected virtual void SyncRemainHpRPC(int remainHP, int dmg, int partsID, short element, int photonview)
		{
			// A view ID of 0 or an unknown view leaves originator null, and the originator ID is
			// then 0.
			var originator = PhotonSingleton<BattleSyncDataManager>.Instance.GetActor(photonview);
			long originatorID = originator != null ? (long)originator.Status.UserunitID : 0L;

			this.NoticeDamageV2(dmg, partsID, element, originatorID);

			// Die演出中は、演出が終わるまで、HPを0以下のままにする
			if (isDoneDeadEffect)
			{
				this.remainHP = 0;
				return;
			}

			BattleUIController.DamageKind kind = BattleUIController.Instance.GetDamageKind(element);

			// When a boss burst threshold lies above the incoming HP and the burst skill check
			// passes, HP is held at the threshold and the damage is zeroed. This happens before
			// reconciliation.
			if (actor.BossBurstClass.BurstHP() > remainHP && actor.Skill.ChackBurstSkill())
			{ // ボスのバースト１・２がHP残量で発動されているなら、そちらを優先する
				remainHP = actor.BossBurstClass.BurstHP();

				dmg = 0;
				this.remainHP = remainHP;
			}

			// Damage does not simply overwrite HP when the local value is already lower. The hit
			// is subtracted instead, so hits applied by different clients add up. For a non-ally
			// hit by a remote attacker, the test uses remainHP + dmg. For example, if the local HP
			// is 850 while the sync says 800 after 100 damage, 850 < 900, so the local HP becomes
			// 750. If the local HP were 900, it would become 800.
			if (kind == BattleUIController.DamageKind.DAMAGE && !BattleManager.Instance.IsReconnecting)
			{
				if (originator != null)
				{
					if (ActorType != ActorType.Ally && !originator.photonView.isMine
						&& this.remainHP < remainHP + dmg)
					{
						this.remainHP -= dmg;
					}
					else if (this.remainHP < remainHP)
					{
						this.remainHP -= dmg;
					}
					else
					{
						this.remainHP = remainHP;
					}
				}
				else
				{
					if (this.remainHP < remainHP)
					{
						this.remainHP -= dmg;
					}
					else
					{
						this.remainHP = remainHP;
					}
				}
			}
			else if (kind == BattleUIController.DamageKind.HEAL && remainHP < this.remainHP && !BattleManager.Instance.IsReconnecting)
			{
				this.remainHP += dmg;
			}
			else
			{
				this.remainHP = remainHP;
			}

			// Dying is set once the ratio drops to DyingHpPer unless the actor is in Rage. This
			// method never moves the state back when HP rises.
			if (this.State != Battle.State.Rage && this.HpRatio <= BattleModulus.DyingHpPer)
			{
				state = Battle.State.Dying;
			}

			// At 0 HP, super armor is dropped, HP is floored to 0, and effects, the dead animation
			// and the AI hit count reset run only once, gated by isDoneDeadEffect. Otherwise HP is
			// capped at max.
			if (((int)RemainHP) <= 0)
			{
				// スパアマ状態はクリア
				if (Condition == Condition.SuperArmor)
				{
					condition = Condition.None;
				}

				this.remainHP = 0;

				if (!this.isDoneDeadEffect)
				{
					this.isDoneDeadEffect = true;
					this.PlayDeathEffect();
					this.actor.Effects.Dead();
					this.actor.AI.ResetHitCount();
				}
			}
			else if(HP < RemainHP)
			{
				this.remainHP = HP;
			}
		}

		/// <summary>
		/// Decodes the code sent by SyncRemainHpRPC into element, attack type and kind, then drives
		/// gimmicks, hit effects, labels, orb drops and mission counting.
		/// </summary>
		protected virtual void NoticeDamageV2(int dmg, int partsID, short element, long userunitID)
		{
			if (0 == dmg) return; // 0ダメージはエフェクトを出さない

			Element element2 = this.GetElement(element);
			AtkElement atkElement = this.GetAtkElement(element);
			BattleUIController.DamageKind kind = BattleUIController.Instance.GetDamageKind(element);
			// The 16384 back-hit flag triggers the push-disabled gimmick for the originator. Every
			// kind except poison and heal checks attack-break gimmicks.
			if ((element & 16384) != 0) actor.MonsterAbilityClass.HitGimmickAbility(MonsterGimmickAbility.PushDisabled, userunitID);
			if (kind != BattleUIController.DamageKind.POISON && kind != BattleUIController.DamageKind.HEAL) actor.MonsterAbilityClass.AttackBreakGimmickAbility(userunitID);

			// Poison ticks and codes built with 8192 (Gain and Regenerate) show no hit effect.
			if (kind != BattleUIController.DamageKind.POISON && (element & 8192) == 0)
			{
				Singleton<BattleEffectManager>.Instance.PlayHitEffect(Singleton<BattleEffectManager>.Instance.GetHitEffectID(this.actor, partsID, element2, atkElement, kind), this.actor, partsID);
			}

			// Damage to a non-ally on a weak or strong element shows a CRITICAL or FUMBLE label,
			// drops orbs, counts the mission hit and returns. These checks use the per-part
			// overloads, which return false in the base class.
			if ((kind == BattleUIController.DamageKind.DAMAGE) && this.ActorType != ActorType.Ally)
			{
				if (this.IsWeakElement(element2, partsID))
				{
					Singleton<BattleUIController>.Instance.SetDamageLabelKind(BattleUIController.DamageKind.CRITICAL, dmg, this.actor.Effects.GetPartsPosition(partsID));
					this.DropOrbOnDamage();
					Singleton<BattleMissionDataManager>.Instance.Hit(dmg, this.actor.photonView.viewID, userunitID);
					return;
				}
				else if (this.IsStrongElement(element2, partsID))
				{
					Singleton<BattleUIController>.Instance.SetDamageLabelKind(BattleUIController.DamageKind.FUMBLE, dmg, this.actor.Effects.GetPartsPosition(partsID));
					this.DropOrbOnDamage();
					Singleton<BattleMissionDataManager>.Instance.Hit(dmg, this.actor.photonView.viewID, userunitID);
					return;
				}
			}

			// Damage to allies is relabelled PLAYERDAMAGE, so the orb and mission branch below
			// only counts hits on non-allies. Orbs drop only for direct damage, while mission hits
			// also count poison.
			if ((kind == BattleUIController.DamageKind.DAMAGE) && (this.ActorType == ActorType.Ally))
			{
				kind = BattleUIController.DamageKind.PLAYERDAMAGE;
			}

			Singleton<BattleUIController>.Instance.SetDamageLabelKind(kind, dmg, this.actor.Effects.GetPartsPosition(partsID));
			if (kind == BattleUIController.DamageKind.DAMAGE || kind == BattleUIController.DamageKind.POISON)
			{
				if (this.ActorType != ActorType.Ally)
				{
					if (kind == BattleUIController.DamageKind.DAMAGE)
					{
						this.DropOrbOnDamage();
					}
					Singleton<BattleMissionDataManager>.Instance.Hit(dmg, this.actor.photonView.viewID, userunitID);
				}
			}
		}

		/// <summary>
		/// Rebroadcasts the current HP with 0 damage and 0 parts, so NoticeDamageV2 shows nothing.
		/// A dead ally also replays its animation for the reconnected player.
		/// </summary>
		public void ReconnenctRemainHp(PhotonPlayer player)
		{
			this.photonView.RPC("SyncRemainHpRPC", PhotonTargets.All, (int)this.remainHP, 0, 0, (short)0, 0);
            if( !this.IsAlive && this.actorType == ActorType.Ally) {
				this.actor.ReconnenctAnimation(player);
            }
		}

		protected virtual void PlayDeathEffect()
		{
		}

		protected virtual void Hate(HitParams hitParams)
		{
		}

		protected virtual void Break(HitParams hitParams)
		{
		}

		/// <summary>
		/// Turns a skill's status change into a buff on this actor. Rage is accepted only on
		/// bosses, and attacker traits adjust both value and time.
		/// </summary>
		protected void StatusChange(HitParams hitParams)
		{
			if (StatusChanges.None == hitParams.Detail.StatusChange)
			{
				return;
			}

			if (ActorType.Boss != this.actorType)
			{
				if (hitParams.Detail.StatusChange == StatusChanges.Rage)
				{
					return;
				}
			}

			int buffValue = hitParams.Detail.BuffValue;
			int buffTime = hitParams.Detail.BuffTime;

			if (hitParams.SkillParams.Attacker != null)
			{
				buffValue += hitParams.SkillParams.Attacker.Traits.GetBuffValue(hitParams.SkillParams.Skill.Index, hitParams.Detail.BuffValue);
				buffTime += hitParams.SkillParams.Attacker.Traits.GetBuffTime(hitParams.SkillParams.Skill.Index, hitParams.Detail.BuffTime);
				if (hitParams.Detail.StatusChange == StatusChanges.Concentrate)
				{
					// Concentrate gains extra time of BuffTime * (factor - 1). For example, a
					// BuffTime of 600 with a factor of 1.5 adds 300.
					buffTime += (int)(hitParams.Detail.BuffTime * (hitParams.SkillParams.Attacker.Traits.Concentrate() - 1));
				}
			}

			// Buff-type skills apply only on this client with a fixed time of 3, the same constant
			// SetStatusChangeLocal uses. Shield takes the attacker's AreaShield value. Every other
			// skill type broadcasts the computed value and time to all clients.
			if (hitParams.Detail.SkillType == SkillType.Buff)
			{
				if (hitParams.Detail.StatusChange == StatusChanges.Shield && hitParams.SkillParams.Attacker != null)
				{
					buffValue = hitParams.SkillParams.Attacker.Traits.AreaShield();
				}

				int param = BattleTools.MergeParams(buffValue, 3);
				this.StatusChangeRPC((short)hitParams.Detail.StatusChange, buffValue, 3);

				if (hitParams.Detail.StatusChange == StatusChanges.Shield && hitParams.SkillParams.Attacker != null)
				{
					hitParams.SkillParams.Attacker.Traits.CheckShieldTraits(this.actor);
				}

			}
			else
			{
				int param = BattleTools.MergeParams(buffValue, buffTime);

				this.photonView.RPC("StatusChangeRPC", PhotonTargets.All, (short)hitParams.Detail.StatusChange, buffValue, buffTime);
			}
		}

		protected virtual void SetStatusAilmentResist(StatusAilment statusAilment)
		{
		}

		/// <summary>
		/// Adds ailment build-up from a hit. The checks run in order: the config override, an
		/// ailment already present, a higher grade already present, ally resist buffs, and the
		/// super armor requirement for Bind. Build-up is sent only after all of them pass.
		/// </summary>
		protected void StackStatusAilment(HitParams hitParams)
		{
			// The config override forces a chosen ailment with int.MaxValue build-up for this hit,
			// which writes into hitParams.Detail.
			if (Singleton<BattleConfig>.Instance.ForceStatusAilment)
			{
				hitParams.Detail.StatusAilment = Singleton<BattleConfig>.Instance.StatusAilment;
				hitParams.Detail.DebuffStack = int.MaxValue;
			}

			if (StatusAilment.NONE == hitParams.Detail.StatusAilment)
			{
				return;
			}

			// 同じDebuffが既に掛かっている場合は、
			// 発動しない
			if (this.HasStatusAilment(hitParams.SkillParams.Attacker.MonsterAbilityClass.ConversionStatusAilment(hitParams.Detail.StatusAilment, (long)this.UserunitID))
				&& hitParams.Detail.StatusAilment != StatusAilment.Bind)
			{
				return;
			}

			// 上位Debuffが掛かっている場合は、
			// 下位Debuffを発動しない
			if (this.HasStatusAilment(GetGradeUpDebuff(hitParams.Detail.StatusAilment))
				&& hitParams.Detail.StatusAilment != StatusAilment.Bind)
			{
				return;
			}

			// Allies holding the matching Resist buff are immune to the converted ailment.
			// Ailments without a case here pass through.
			if (ActorType.Ally == this.ActorType)
			{
				switch (hitParams.SkillParams.Attacker.MonsterAbilityClass.ConversionStatusAilment(hitParams.Detail.StatusAilment, (long)this.UserunitID))
				{
					case StatusAilment.Poison:
						if (HasStatusChange(StatusChanges.ResistPoison))
						{
							return;
						}
						break;

					case StatusAilment.Paralysis:
						if (HasStatusChange(StatusChanges.ResistParalysis))
						{
							return;
						}
						break;

					case StatusAilment.Freeze:
						if (HasStatusChange(StatusChanges.ResistFreeze))
						{
							return;
						}
						break;

					case StatusAilment.Burn:
						if (HasStatusChange(StatusChanges.ResistBurn))
						{
							return;
						}
						break;

					case StatusAilment.Feather:
						if (HasStatusChange(StatusChanges.ResistFeather))
						{
							return;
						}
						break;

					case StatusAilment.Curse:
						if (HasStatusChange(StatusChanges.ResistCurse))
						{
							return;
						}
						break;

					case StatusAilment.Silence:
						if (HasStatusChange(StatusChanges.ResistSilence))
						{
							return;
						}
						break;

					case StatusAilment.Blind:
						if (HasStatusChange(StatusChanges.ResistBlind))
						{
							return;
						}
						break;

					case StatusAilment.Death:
						if (HasStatusChange(StatusChanges.ResistDeath))
						{
							return;
						}
						break;

					case StatusAilment.Confusion:
						if (HasStatusChange(StatusChanges.ResistConfusion))
						{
							return;
						}
						break;

					case StatusAilment.Charm:
						if (HasStatusChange(StatusChanges.ResistCharm))
						{
							return;
						}
						break;

				}
			}

			// Bind only builds up on a target that is in super armor.
			if (StatusAilment.Bind == hitParams.Detail.StatusAilment)
			{
				if(this.Condition != Condition.SuperArmor)
				{
					return;
				}
			}

			int stackValue = hitParams.Detail.DebuffStack;
			if(hitParams.SkillParams.Attacker != null)
			{
				stackValue += hitParams.SkillParams.Attacker.Traits.GetStatusAilmentStack(hitParams.Detail.StatusAilment, hitParams.Detail.DebuffStack);
			}

			// Back hits outside an ultimate pass the stack through the push-disabled ability,
			// which may change it.
			if (hitParams.Isback && !BattleManager.Instance.InUlt)
			{
				stackValue = this.actor.MonsterAbilityClass.GetPushDisabledDamage(stackValue, (long)hitParams.SkillParams.Attacker.Status.UserunitID);
			}

			if(hitParams.SkillParams.Attacker != null && 0 < stackValue)
			{
				// Only one client sends the build-up: for a non-ally target, the attacker's owner,
				// and for an ally target, the target's owner. This keeps a single hit from being
				// counted once per client.
				if (ActorType.Ally != actorType
					? hitParams.SkillParams.Attacker.photonView.isMine
					: this.photonView.isMine)
				{
					if(!statusAilmentStacks.ContainsKey((short)hitParams.SkillParams.Attacker.MonsterAbilityClass.ConversionStatusAilment(hitParams.Detail.StatusAilment, (long)this.UserunitID)))
					{
						statusAilmentStacks.Add((short)hitParams.SkillParams.Attacker.MonsterAbilityClass.ConversionStatusAilment(hitParams.Detail.StatusAilment, (long)this.UserunitID), new StatusAilmentStack());
						SetStatusAilmentResist(hitParams.SkillParams.Attacker.MonsterAbilityClass.ConversionStatusAilment(hitParams.Detail.StatusAilment, (long)this.UserunitID));
					}

					StatusAilmentStack stack = statusAilmentStacks[(short)hitParams.SkillParams.Attacker.MonsterAbilityClass.ConversionStatusAilment(hitParams.Detail.StatusAilment, (long)this.UserunitID)];
					// Sends the new absolute total (local Stack plus this hit), the known Count
					// and the delta. StackStatusAilmentRPC uses all three to merge with its own
					// state.
					this.photonView.RPC("StackStatusAilmentRPC", PhotonTargets.All, (short)hitParams.SkillParams.Attacker.MonsterAbilityClass.ConversionStatusAilment(hitParams.Detail.StatusAilment, (long)this.UserunitID), stack.Stack + stackValue, stack.Count, stackValue);
				}

			}
		}

		/// <summary>
		/// Adds build-up from the attacker's enchant buffs on damage or recover skills by allies.
		/// Each enchant is checked on its own, and its build-up is the attacker's buff value plus
		/// trait adjustments.
		/// </summary>
		protected void StackEnchantedStatusAilment(HitParams hitParams)
		{
			if (ActorType.Ally != hitParams.SkillParams.Attacker.Status.ActorType)
			{
				return;
			}

			if (SkillType.Damage != hitParams.Detail.SkillType
				&& SkillType.Recover != hitParams.Detail.SkillType)
			{
				return;
			}

			int stackBefore = 0;
			int countBefore = 0;
			int stackValue = 0;

			if (hitParams.SkillParams.Attacker.Status.HasStatusChange(StatusChanges.EnchantPoison))
			{
				// This passes only when neither grade is active.
				if (!this.HasStatusAilment(StatusAilment.Poison) && !this.HasStatusAilment(StatusAilment.GradeUpPoison))
				{
					if (statusAilmentStacks.ContainsKey((short)StatusAilment.Poison))
					{
						stackBefore = statusAilmentStacks[(short)StatusAilment.Poison].Stack;
						countBefore = statusAilmentStacks[(short)StatusAilment.Poison].Count;
					}

					if (hitParams.SkillParams.Attacker != null)
					{
						stackValue = hitParams.SkillParams.Attacker.Status.GetBuffValue(StatusChanges.EnchantPoison);
						stackValue += hitParams.SkillParams.Attacker.Traits.GetStatusAilmentStack(StatusAilment.Poison, stackValue);
					}

					if (hitParams.Isback && !BattleManager.Instance.InUlt)
					{
						stackValue = this.actor.MonsterAbilityClass.GetPushDisabledDamage(stackValue, (long)hitParams.SkillParams.Attacker.Status.UserunitID);
					}

					photonView.RPC("StackStatusAilmentRPC", PhotonTargets.All, (short)StatusAilment.Poison, stackBefore + stackValue, countBefore, stackValue);
				}
			}

			if (hitParams.SkillParams.Attacker.Status.HasStatusChange(StatusChanges.EnchantParalysis))
			{
				if (!this.HasStatusAilment(StatusAilment.Paralysis) && !this.HasStatusAilment(StatusAilment.GradeUpParalysis))
				{
					// The accumulators are reset so values from the poison block do not carry into
					// this one.
					stackBefore = 0;
					countBefore = 0;
					stackValue = 0;

					if (statusAilmentStacks.ContainsKey((short)StatusAilment.Paralysis))
					{
						stackBefore = statusAilmentStacks[(short)StatusAilment.Paralysis].Stack;
						countBefore = statusAilmentStacks[(short)StatusAilment.Paralysis].Count;
					}

					if (hitParams.SkillParams.Attacker != null)
					{
						stackValue = hitParams.SkillParams.Attacker.Status.GetBuffValue(StatusChanges.EnchantParalysis);
						stackValue += hitParams.SkillParams.Attacker.Traits.GetStatusAilmentStack(StatusAilment.Paralysis, stackValue);
					}

					if (hitParams.Isback && !BattleManager.Instance.InUlt)
					{
						stackValue = this.actor.MonsterAbilityClass.GetPushDisabledDamage(stackValue, (long)hitParams.SkillParams.Attacker.Status.UserunitID);
					}

					photonView.RPC("StackStatusAilmentRPC", PhotonTargets.All, (short)StatusAilment.Paralysis, stackBefore + stackValue, countBefore, stackValue);
				}
			}

			if (hitParams.SkillParams.Attacker.Status.HasStatusChange(StatusChanges.EnchantRust))
			{
				// Unlike poison and paralysis, only plain Rust is checked before adding build-up.
				if (!this.HasStatusAilment(StatusAilment.Rust))
				{
					stackBefore = 0;
					countBefore = 0;
					stackValue = 0;

					if (statusAilmentStacks.ContainsKey((short)StatusAilment.Rust))
					{
						stackBefore = statusAilmentStacks[(short)StatusAilment.Rust].Stack;
						countBefore = statusAilmentStacks[(short)StatusAilment.Rust].Count;
					}

					if (hitParams.SkillParams.Attacker != null)
					{
						stackValue = hitParams.SkillParams.Attacker.Status.GetBuffValue(StatusChanges.EnchantRust);
						stackValue += hitParams.SkillParams.Attacker.Traits.GetStatusAilmentStack(StatusAilment.Rust, stackValue);
					}

					if (hitParams.Isback && !BattleManager.Instance.InUlt)
					{
						stackValue = this.actor.MonsterAbilityClass.GetPushDisabledDamage(stackValue, (long)hitParams.SkillParams.Attacker.Status.UserunitID);
					}


					photonView.RPC("StackStatusAilmentRPC", PhotonTargets.All, (short)StatusAilment.Rust, stackBefore + stackValue, countBefore, stackValue);
				}
			}
		}

		/// <summary>
		/// Base answer is true. Subclasses decide whether knockback applies.
		/// </summary>
		protected virtual bool IsKnockback()
		{
			return true;
		}

		/// <summary>
		/// Base damage is 1. Subclasses supply the real formula used by Damage.
		/// </summary>
		protected virtual int GetDamage(HitParams hitParams)
		{
			return 1;
		}

		/// <summary>
		/// Sets the comprehensive attack and defence rates from quest master data. It returns early
		/// when there is no info, when NeedPoint is at or below 0, or when overComprehensive is at
		/// or below 0.
		/// </summary>
		protected void CalcComprehensive()
		{
			if (BattleMasterDataManager.Instance.ComprehensiveInfo == null)
				return;

			if (BattleMasterDataManager.Instance.ComprehensiveInfo.NeedPoint <= 0
				|| (int)overComprehensive <= 0)
			{
				return;
			}

			QuestComprehensiveInfo comInfo = BattleMasterDataManager.Instance.ComprehensiveInfo;
			float[] skillbuff = ComprehensiveExtensions.GetBuff((int)this.overComprehensive, comInfo.BaseCoefficient, comInfo.AtkEnchantValue, comInfo.DefEnchantValue, comInfo.powValue);

			this.comprehensiveAtkRate = skillbuff[0];
			this.comprehensiveDefRate = skillbuff[1];
		}

		/// <summary>
		/// Computes total times root times detail percent, times a random factor from 0.95 to 1.05.
		/// Random.Range(-5, 6) for ints excludes 6, so the offset is -5 to 5. For example, 1000 *
		/// 1.2 * 0.5 = 600 becomes 570 to 630.
		/// </summary>
		protected int GetHeal(int totalHeal, float rootHeal, int detailHeal)
		{
			return (int)(totalHeal * rootHeal * ((float)detailHeal * 0.01f) * (1 + ((float)UnityEngine.Random.Range(-5, 6) * 0.01f)));
		}

		/// <summary>
		/// The parameter order is time then value, but both RPCs take value then time. The ability
		/// path also sends enchant_id so ClearAbilityStatusChange can later remove only that
		/// enchant's buff.
		/// </summary>
		public void SetStatusChange(StatusChanges statusChanges, int buffTime, int buffValue, bool abilityStatusChange = false, int enchant_id = 0)
		{
			int param = BattleTools.MergeParams(buffValue, buffTime);

			int uint_param;

			if (abilityStatusChange)
			{
				uint_param = BattleTools.MergeParams((int)statusChanges, enchant_id);
				photonView.RPC("AbilityStatusChangeRPC", PhotonTargets.All, (int)statusChanges, enchant_id, buffValue, buffTime);
			}
			else
			{
				photonView.RPC("StatusChangeRPC", PhotonTargets.All, (short)statusChanges, buffValue, buffTime);
			}
		}

		/// <summary>
		/// Applies on this client only and ignores buffTime, always using a time of 3.
		/// </summary>
		public void SetStatusChangeLocal(StatusChanges statusChanges, int buffTime, int buffValue)
		{
			const int statusChangeBit = 3;
			int param = BattleTools.MergeParams(buffValue, statusChangeBit);

			this.StatusChangeRPC((short)statusChanges, buffValue, statusChangeBit);
		}

		/// <summary>
		/// Sends the locally known trigger count so receivers can raise their own Count to it
		/// before incrementing.
		/// </summary>
		public void SetStatusAilment(StatusAilment statusAilment, int debuffTime)
		{
			this.photonView.RPC("SetStatusAilmentRPC", PhotonTargets.All,
				(short)statusAilment, debuffTime, this.statusAilmentStacks.ContainsKey((short)statusAilment) ? this.statusAilmentStacks[(short)statusAilment].Count : 0);
		}

		/// <summary>
		/// Same as SetStatusAilment but applied only on this client.
		/// </summary>
		public void SetStatusAilmentLocal(StatusAilment statusAilment, int debuffTime)
		{
			this.SetStatusAilmentRPC((short)statusAilment, debuffTime, this.statusAilmentStacks.ContainsKey((short)statusAilment) ? this.statusAilmentStacks[(short)statusAilment].Count : 0);
		}

		[PunRPC]
		protected void StatusChangeRPC(short shortStatusChange, int value, int time)
		{
			StatusChanges status = (StatusChanges)shortStatusChange;

			// A zero Regenerate value becomes 30, which Regenerate turns into 1% of max HP per
			// tick.
			if (status == StatusChanges.Regenerate && value == 0) {
				value = 30;
			}

			int buffValue = value;
			int buffTime = time;

			// 既に掛かっていたら上書き
			if (HasStatusChange(status))
			{
				// バフ+と能力低下はtimeとvalueのみ上書き
				if (status == StatusChanges.Haste ||
					status == StatusChanges.CutDamage ||
					status == StatusChanges.CastBoost)
				{

					// Ties overwrite in both branches, so an equal value refreshes the time.
					if (buffValue <= GetBuffValue(status))
					{
						OverwriteStatusChange(status, buffTime, buffValue);
					}
				}
				else // バフと能力強化はすでに掛かっているvalueを超えるものが来たら上書き
				{
					if (this.GetBuffValue(status) <= buffValue)
					{
						OverwriteStatusChange(status, buffTime, buffValue);
					}
				}
			}
			else // まだ掛かっていなかったら追加
			{
				BaseStatusChange statusChange = StatusChangesFactory.GetStatusChange(this.gameObject, status);

				// When the factory has no implementation for this kind, nothing is recorded and
				// the buff is dropped.
				if (statusChange == null)
				{
					return;
				}

				statusChanges.Add(status, statusChange);
				statusChange.Begin(this.actor, status, buffTime, buffValue);
			}
		}

		/// <summary>
		/// Applies the buff first and then tags it with the enchant ID. The tag is written whenever
		/// the buff exists afterwards, even if StatusChangeRPC kept the old entry without
		/// overwriting it.
		/// </summary>
		[PunRPC]
		protected void AbilityStatusChangeRPC(int statuschange, int enchant_ID, int buffValue, int buffTime)
		{
			StatusChangeRPC((short)statuschange, buffValue, buffTime);
			StatusChanges status = (StatusChanges)statuschange;
			if (HasStatusChange(status))
			{
				BaseStatusChange statusChange = statusChanges[status];
				statusChange.AbilityBuffEnchantID = enchant_ID;
			}
		}

		/// <summary>
		/// Restores saved build-up for a solo battle. It skips entries where both stack and resist
		/// are 0, and it never replaces an existing entry.
		/// </summary>
		public void SetStackInReturnSoloBattle(StatusAilment statusAilment, int stack, int resist, int count)
		{
			if (stack == 0 && resist == 0)
			{
				return;
			}

			short enumStatusAilment = (short)statusAilment;

			StatusAilmentStack statusAilmentStack = new StatusAilmentStack();

			if(this.statusAilmentStacks.ContainsKey(enumStatusAilment))
			{
				return;
			}

			this.statusAilmentStacks.Add(enumStatusAilment, statusAilmentStack);
			statusAilmentStack.Stack = stack;
			statusAilmentStack.Resist = resist;
			statusAilmentStack.Count = count;
		}

		/// <summary>
		/// Applies an ailment directly. It resets Stack to 0 and sets Count to the larger of the
		/// local and sent counts plus one. For non-allies, Resist becomes
		/// Ceil(BaseStatusAilmentResist * 1.5^Count * (100 + BaseResist)%). For example, Count 2
		/// with BaseResist 20 gives base * 2.25 * 1.2 = base * 2.7.
		/// </summary>
		[PunRPC]
		protected virtual void SetStatusAilmentRPC(short shortStatusAilment, int debuffTime, int Count)
		{
			StatusAilment statusAilment = (StatusAilment)shortStatusAilment;

			if(!this.statusAilmentStacks.ContainsKey(shortStatusAilment))
			{
				this.statusAilmentStacks.Add(shortStatusAilment, new StatusAilmentStack());
				this.SetStatusAilmentResist(statusAilment);
			}

			StatusAilmentStack stack = this.statusAilmentStacks[shortStatusAilment];
			stack.Stack = 0;
			if(stack.Count < Count) stack.Count = Count;

			++stack.Count;

			if (StatusAilment.Bind == statusAilment)
			{
				stack.Resist = 0;
			}
			else
			{
				if (this.ActorType != ActorType.Ally)
				{
					stack.Resist = Mathf.CeilToInt(BattleModulus.BaseStatusAilmentResist * Mathf.Pow(1.5f, stack.Count) * ((100 + stack.BaseResist) * 0.01f));
				}
			}

			// 既に掛かっていたら上書き
			if (HasStatusAilment(statusAilment))
			{
				OverwriteStatusAilment(statusAilment);
			}
			else // まだ掛かっていなかったら追加
			{
				// When the factory has no object for this ailment, the stack entry keeps its new
				// Count but no ailment is applied.
				BaseStatusAilment statusChange = StatusChangesFactory.GetStatusAilment(this.gameObject, statusAilment);

				if (statusChange == null)
				{
					return;
				}

				this.isChangeDebuff = true;
				statusAilments.Add(statusAilment, statusChange);
				statusChange.Begin(this.actor, debuffTime);
			}
		}

		/// <summary>
		/// Merges build-up sent by one client with the local state. When the stack is charged, it
		/// applies or refreshes the ailment and raises the resist for next time.
		/// </summary>
		[PunRPC]
		protected void StackStatusAilmentRPC(short shortStatusAilment, int stackValue, int ailmentCount, int stack)
		{
			StatusAilment statusAilment = (StatusAilment)shortStatusAilment;

			if(!this.statusAilmentStacks.ContainsKey(shortStatusAilment))
			{
				this.statusAilmentStacks.Add(shortStatusAilment, new StatusAilmentStack());
				this.SetStatusAilmentResist(statusAilment);

				// A new entry with a non-zero sent count gets its Resist recomputed so it matches
				// clients that already saw earlier triggers.
				if (0 != ailmentCount)
				{
					if (StatusAilment.Bind == statusAilment)
					{
						this.statusAilmentStacks[shortStatusAilment].Resist = 0;
					}
					else
					{
						if (this.ActorType != ActorType.Ally)
						{
							this.statusAilmentStacks[shortStatusAilment].Resist = (int)(BattleModulus.BaseStatusAilmentResist * Mathf.Pow(1.5f, ailmentCount) * ((100 + this.statusAilmentStacks[shortStatusAilment].BaseResist) * 0.01f));
						}
					}
				}
			}

			StatusAilmentStack ailmentStack = this.statusAilmentStacks[shortStatusAilment];

			if (StatusAilment.Bind != statusAilment)
			{
				// A count below the local Count means the sender has not yet seen a trigger this
				// client applied, so the update is ignored. Bind skips this check.
				if (ailmentCount < ailmentStack.Count)
				{
					return;
				}

				// If the sent total is not above the local Stack, the local stack already holds
				// other hits, so only the delta is added. For example, a local 40 with a sent 30
				// and delta 10 gives 50, while a local 20 with a sent 30 gives 30.
				if(stackValue <= ailmentStack.Stack)
				{
					ailmentStack.Stack += stack;
				}
				else
				{
					ailmentStack.Stack = stackValue;
				}
			}
			else
			{
				ailmentStack.Stack = stackValue;
			}

			ailmentStack.Count = ailmentCount;

			// Triggers on the forced value or once Stack reaches Resist. The stack resets, Count
			// rises, and Resist grows by a factor of 1.5 per trigger for non-allies. Bind's Resist
			// stays 0.
			if (stackValue == BattleModulus.ForceStatusAilmentValue || ailmentStack.IsStackCharged)
			{
				ailmentStack.Stack = 0;
				++ailmentStack.Count;

				if (StatusAilment.Bind == statusAilment)
				{
					ailmentStack.Resist = 0;
				}
				else
				{
					if (this.ActorType != ActorType.Ally)
					{
						ailmentStack.Resist = Mathf.CeilToInt(BattleModulus.BaseStatusAilmentResist * Mathf.Pow(1.5f, ailmentStack.Count) * ((100 + ailmentStack.BaseResist) * 0.01f));
					}
				}

				// 既に掛かっていたら上書き
				if (HasStatusAilment(statusAilment))
				{
					if (StatusAilment.Bind == statusAilment)
					{
						// Bind's duration comes from the stack value and decays by 0.9 per earlier
						// trigger. For example, 100 at Count 3 gives 100 * 0.81 = 81.
						OverwriteStatusAilment(statusAilment, ailmentStack.Count <= 1 ? stackValue : (int)(stackValue * Mathf.Pow(0.9f, ailmentStack.Count - 1)));
					}
					else
					{
						OverwriteStatusAilment(statusAilment);
					}
					// Refreshing an existing ailment returns here, so lower grades are cleared
					// only when the ailment is newly added.
					return;
				}
				else // まだ掛かっていなかったら追加
				{
					BaseStatusAilment statusChange = StatusChangesFactory.GetStatusAilment(this.gameObject, statusAilment);

					if (statusChange == null)
					{
						return;
					}

					this.statusAilments.Add(statusAilment, statusChange);
					if (StatusAilment.Bind == statusAilment)
					{
						statusChange.Begin(this.actor, ailmentStack.Count <= 1 ? stackValue : (int)(stackValue * Mathf.Pow(0.9f, ailmentStack.Count - 1)));
					}
					else
					{
						statusChange.Begin(this.actor, 0);
					}
				}

				// 上位Debuffが掛かったら、
				// それより下位のDebuffを解除する
				this.RemoveGradeDownDebuff(statusAilment);
			}
		}

		/// <summary>
		/// Zeroes only Stack, so Count and Resist, and with them the growth in resist, are kept.
		/// </summary>
		public void ResetStatusAilmentStack(StatusAilment sa)
		{
			if (this.statusAilmentStacks.ContainsKey((short)sa))
			{
				this.statusAilmentStacks[(short)sa].Stack = 0;
			}
		}

		/// <summary>
		/// The key must exist, since the indexer throws otherwise. Callers check HasStatusAilment
		/// first.
		/// </summary>
		protected void OverwriteStatusAilment(StatusAilment sa, int time = 0)
		{
			statusAilments[sa].Overwrite(time);
		}

		public void SetActiveStatusAilmentsEffect(bool isActive)
		{
			foreach (BaseStatusAilment value in statusAilments.Values)
			{
				value.SetActiveEffect(isActive);
			}
		}

		/// <summary>
		/// The key must exist. StatusChangeRPC calls this only after HasStatusChange.
		/// </summary>
		protected void OverwriteStatusChange(StatusChanges sc, int time, int buffValue)
		{
			statusChanges[sc].Overwrite(time, buffValue);
		}

		/// <summary>
		/// A forced clear goes through the RPC, so every client removes the buff and calls its
		/// Clear. A non-forced clear removes it only locally and does not call Clear on the object.
		/// </summary>
		public void ClearStatusChange(StatusChanges sc, bool isForceClear = false)
		{
			if (statusChanges.ContainsKey(sc))
			{
				if (isForceClear)
				{
					photonView.RPC("ClearStatusChangeRPC", PhotonTargets.All, (short)sc);
				}
				else
				{
					isChangeBuff = true;
					statusChanges.Remove(sc);
				}
			}
		}

		/// <summary>
		/// Removes the buff only when it was tagged by the same enchant, so a buff that another
		/// source has since retagged stays.
		/// </summary>
		public void ClearAbilityStatusChange(StatusChanges sc, int enchant_id)
		{
			if (statusChanges.ContainsKey(sc))
			{
				BaseStatusChange status = statusChanges[sc];
				if (status.AbilityBuffEnchantID == enchant_id)
				{
					photonView.RPC("ClearStatusChangeRPC", PhotonTargets.All, (short)sc);
				}
			}
		}

		/// <summary>
		/// Removes the entry before calling Clear, so code run by Clear no longer sees the buff as
		/// present.
		/// </summary>
		[PunRPC]
		protected void ClearStatusChangeRPC(short scType)
		{
			StatusChanges sc = (StatusChanges)scType;

			if (statusChanges.ContainsKey(sc))
			{
				BaseStatusChange buffObj = statusChanges[sc];
				this.isChangeBuff = true;
				statusChanges.Remove(sc);

				buffObj.Clear();
			}
		}

		/// <summary>
		/// Unlike single removals, this does not set isChangeBuff.
		/// </summary>
		protected void ClearAllStatusChanges()
		{
			foreach (BaseStatusChange value in statusChanges.Values)
			{
				value.Clear();
			}

			statusChanges.Clear();
		}

		public bool HasStatusChange(StatusChanges sc)
		{
			return statusChanges.ContainsKey(sc);
		}

		/// <summary>
		/// Returns 0 for an absent buff, which callers rely on when adding bonuses.
		/// </summary>
		public int GetBuffValue(StatusChanges sc)
		{
			if (!statusChanges.ContainsKey(sc))
			{
				return 0;
			}

			return statusChanges[sc].GetBuffValue();
		}

		public int GetRemainBuffTime(StatusChanges sc)
		{
			if (!statusChanges.ContainsKey(sc))
			{
				return 0;
			}

			return statusChanges[sc].GetRemainBuffTime();
		}

		/// <summary>
		/// Returns a live view of the dictionary's keys, so it changes as buffs come and go. Adding
		/// or removing buffs while enumerating it invalidates the enumerator.
		/// </summary>
		public ICollection<StatusChanges> GetBuffs()
		{
			return statusChanges.Keys;
		}

		public ICollection<StatusAilment> GetDebuffs()
		{
			return statusAilments.Keys;
		}

		/// <summary>
		/// IDs of 0 or below are ignored, and the RPC is sent only if this client sees the ailment.
		/// AllBuffered makes later joiners clear it too.
		/// </summary>
		protected void RecoveryStatusAilment(int recoveryDebuffID)
		{
			if (0 < recoveryDebuffID)
			{
				if(HasStatusAilment((StatusAilment)recoveryDebuffID))
				{
					photonView.RPC("RecoveryStatusAilmentRPC", PhotonTargets.AllBuffered, (short)recoveryDebuffID);
				}
			}
		}

		[PunRPC]
		protected void RecoveryStatusAilmentRPC(short shortStatusAilment)
		{
			this.ClearStatusAilment((StatusAilment)shortStatusAilment, true);
		}

		/// <summary>
		/// The stack entry is kept, so Count and Resist carry over. The ailment object's Clear runs
		/// only when forced.
		/// </summary>
		public void ClearStatusAilment(StatusAilment sa, bool isForceClear = false)
		{
			if (statusAilments.ContainsKey(sa))
			{
				this.isChangeDebuff = true;

				BaseStatusAilment buffObj = statusAilments[sa];
				statusAilments.Remove(sa);

				if(isForceClear)
				{
					buffObj.Clear();
				}
			}
		}

		/// <summary>
		/// Also wipes every stack entry, resetting Count and the resist growth.
		/// </summary>
		protected void ClearAllStatusAilments()
		{
			foreach (BaseStatusAilment value in statusAilments.Values)
			{
				value.Clear();
			}

			statusAilments.Clear();
			statusAilmentStacks.Clear();
		}

		public bool HasStatusAilment(StatusAilment sa)
		{
			return statusAilments.ContainsKey(sa);
		}

		/// <summary>
		/// Ailments without a higher grade map to themselves, so StackStatusAilment's grade check
		/// then tests the ailment itself.
		/// </summary>
		public StatusAilment GetGradeUpDebuff(StatusAilment ailment)
		{
			switch(ailment)
			{
				case StatusAilment.Poison:
					return StatusAilment.GradeUpPoison;

				case StatusAilment.Paralysis:
					return StatusAilment.GradeUpParalysis;

				case StatusAilment.Freeze:
					return StatusAilment.GradeUpFreeze;

				case StatusAilment.Burn:
					return StatusAilment.GradeUpBurn;

				case StatusAilment.Feather:
					return StatusAilment.GradeUpFeather;

				case StatusAilment.Curse:
					return StatusAilment.GradeUpCurse;

				case StatusAilment.Silence:
					return StatusAilment.GradeUpSilence;

				case StatusAilment.Blind:
					return StatusAilment.GradeUpBlind;

				case StatusAilment.Death:
					return StatusAilment.GradeUpDeath;

				case StatusAilment.Confusion:
					return StatusAilment.GradeUpConfusion;

				case StatusAilment.Charm:
					return StatusAilment.GradeUpCharm;
			}

			return ailment;
		}

		/// <summary>
		/// Called after a higher-grade ailment is newly added, so the higher grade replaces the
		/// lower one on this client.
		/// </summary>
		public void RemoveGradeDownDebuff(StatusAilment ailment)
		{
			switch (ailment)
			{
				case StatusAilment.GradeUpPoison:
					this.ClearStatusAilment(StatusAilment.Poison, true);
					break;

				case StatusAilment.GradeUpParalysis:
					this.ClearStatusAilment(StatusAilment.Paralysis, true);
					break;

				case StatusAilment.GradeUpFreeze:
					this.ClearStatusAilment(StatusAilment.Freeze, true);
					break;

				case StatusAilment.GradeUpBurn:
					this.ClearStatusAilment(StatusAilment.Burn, true);
					break;

				case StatusAilment.GradeUpFeather:
					this.ClearStatusAilment(StatusAilment.Feather, true);
					break;

				case StatusAilment.GradeUpCurse:
					this.ClearStatusAilment(StatusAilment.Curse, true);
					break;

				case StatusAilment.GradeUpSilence:
					this.ClearStatusAilment(StatusAilment.Silence, true);
					break;

				case StatusAilment.GradeUpBlind:
					this.ClearStatusAilment(StatusAilment.Blind, true);
					break;

				case StatusAilment.GradeUpDeath:
					this.ClearStatusAilment(StatusAilment.Death, true);
					break;

				case StatusAilment.GradeUpConfusion:
					this.ClearStatusAilment(StatusAilment.Confusion, true);
					break;

				case StatusAilment.GradeUpCharm:
					this.ClearStatusAilment(StatusAilment.Charm, true);
					break;
			}
		}

		/// <summary>
		/// When both grades are present, the higher grade's flag decides the result.
		/// </summary>
		public bool IsParalysisEffecting()
		{
			bool isEffecting = false;

			if(this.HasStatusAilment(StatusAilment.Paralysis))
			{
				isEffecting = this.statusAilments[StatusAilment.Paralysis].IsEffecting;
			}

			if(this.HasStatusAilment(StatusAilment.GradeUpParalysis))
			{
				isEffecting = this.statusAilments[StatusAilment.GradeUpParalysis].IsEffecting;
			}

			return isEffecting;
		}

		public int GetRemainDebuffTime(StatusAilment sa)
		{
			if (!statusAilments.ContainsKey(sa))
			{
				return 0;
			}

			return statusAilments[sa].GetRemainDebuffTime();
		}

		/// <summary>
		/// The three getters return 0 when no stack entry exists for the ailment.
		/// </summary>
		public int GetDebuffStack(StatusAilment sa)
		{
			if (!statusAilmentStacks.ContainsKey((short)sa))
			{
				return 0;
			}

			return statusAilmentStacks[(short)sa].Stack;
		}

		public int GetDebuffResist(StatusAilment sa)
		{
			if (!statusAilmentStacks.ContainsKey((short)sa))
			{
				return 0;
			}

			return statusAilmentStacks[(short)sa].Resist;
		}

		public int GetDebuffCount(StatusAilment sa)
		{
			if (!statusAilmentStacks.ContainsKey((short)sa))
			{
				return 0;
			}

			return statusAilmentStacks[(short)sa].Count;
		}

		/// <summary>
		/// Any buff or ailment can veto movement. Without a veto, the actor must be alive and not
		/// in Break. CanAttack follows the same rule.
		/// </summary>
		public bool CanMove()
		{
			foreach (BaseStatusChange sc in statusChanges.Values)
			{
				if (!sc.CanMove())
				{
					return false;
				}
			}

			foreach (BaseStatusAilment sa in statusAilments.Values)
			{
				if (!sa.CanMove())
				{
					return false;
				}
			}

			return IsAlive && this.Condition != Condition.Break;
		}

		public bool CanAttack()
		{
			foreach (BaseStatusChange sc in statusChanges.Values)
			{
				if (!sc.CanAttack())
				{
					return false;
				}
			}

			foreach (BaseStatusAilment sa in statusAilments.Values)
			{
				if (!sa.CanAttack())
				{
					return false;
				}
			}

			return IsAlive && this.Condition != Condition.Break;
		}

		/// <summary>
		/// Only ailments are consulted here, and Break does not block special attacks.
		/// </summary>
		public bool CanSpecialAttack()
		{
			foreach (BaseStatusAilment sa in statusAilments.Values)
			{
				if (!sa.CanSpecialAttack())
				{
					return false;
				}
			}

			return this.IsAlive;
		}

		/// <summary>
		/// Resends to one player only the buffs and ailments with more than 30 time remaining.
		/// Shorter ones are left to expire.
		/// </summary>
		public void ReconnectionBuff(PhotonPlayer player)
		{
			foreach (BaseStatusChange sc in statusChanges.Values)
			{
				if (sc.GetRemainBuffTime() > 30)
				{
					photonView.RPC("StatusChangeRPC", player, (short)sc.GetStatusChanges(), sc.GetBuffValue(), sc.GetRemainBuffTime());
				}
			}

			foreach (BaseStatusAilment sa in statusAilments.Values)
			{
				if (sa.GetRemainDebuffTime() > 30)
				{
					photonView.RPC("SetStatusAilmentRPC", player,
						(short)sa.GetStatusAilment(), sa.GetRemainDebuffTime(),
                        this.statusAilmentStacks.ContainsKey((short)sa.GetStatusAilment()) ? this.statusAilmentStacks[(short)sa.GetStatusAilment()].Count : 0);
				}
			}
		}

		/// <summary>
		/// An element is weak at a resist of -30 or less. None and other values are never weak. For
		/// example, a FireResist of -35 counts as weak.
		/// </summary>
		public bool IsWeakElement(Element element)
		{
			switch (element)
			{
				case Element.Fire:
					return (int)this.FireResist <= -30;

				case Element.Water:
					return (int)this.WaterResist <= -30;

				case Element.Earth:
					return (int)this.EarthResist <= -30;

				case Element.Dark:
					return (int)this.DarkResist <= -30;

				case Element.Light:
					return (int)this.LightResist <= -30;
			}

			return false;
		}

		/// <summary>
		/// The per-part overloads return false in the base class. NoticeDamageV2 uses them, not the
		/// element-only versions.
		/// </summary>
		public virtual bool IsWeakElement(Element element, int partsID)
		{
			return false;
		}

		/// <summary>
		/// An element is strong at a resist of 30 or more, and None is never strong.
		/// </summary>
		public bool IsStrongElement(Element element)
		{
			switch (element)
			{
				case Element.Fire:
					return 30 <= (int)this.FireResist;

				case Element.Water:
					return 30 <= (int)this.WaterResist;

				case Element.Earth:
					return 30 <= (int)this.EarthResist;

				case Element.Dark:
					return 30 <= (int)this.DarkResist;

				case Element.Light:
					return 30 <= (int)this.LightResist;
			}

			return false;
		}

		public virtual bool IsStrongElement(Element element, int partsID)
		{
			return false;
		}

		public virtual bool IsWeakpoint(int partsID)
		{
			return false;
		}

		public virtual bool IsOnlyBackAttack(int partsID)
		{
			return false;
		}

		public virtual bool ExistsMultipleParts()
		{
			return false;
		}

		/// <summary>
		/// isVoicedDead makes the RPC fire at most once per actor.
		/// </summary>
		protected void PlayDeadVoice()
		{
			if (!this.IsAlive && !this.isVoicedDead)
			{
				this.isVoicedDead = true;

				this.photonView.RPC("PlayDeadVoiceRPC", PhotonTargets.All);
			}
		}

		[PunRPC]
		protected virtual void PlayDeadVoiceRPC()
		{
		}

		protected virtual void FixedUpdate()
		{
		}

		public virtual void ReflectTrainingSettings()
		{
		}

		public void SetState(State state)
		{
			this.state = state;
		}

		/// <summary>
		/// Broadcasts a status change by its raw code with value 0 and the given time.
		/// </summary>
		public void SetRageBoss(int time)
		{
			int param = BattleTools.MergeParams(100, time);
			this.photonView.RPC("StatusChangeRPC", PhotonTargets.All, (short)18, 0, time);
		}

		/// <summary>
		/// The condition reads as (training mode and recast disabled) or IgnoreRecast. In either
		/// case uses are refilled instead of spent.
		/// </summary>
		public void UseWeaponSkill()
		{
			if (BattleManager.Instance.IsTrainingMode
				&& !Singleton<TrainingManager>.Instance.EnableRecast
				|| Singleton<BattleConfig>.Instance.IgnoreRecast)
			{
				this.ResetUsedWeaponSkillNum();
				return;
			}

			this.canWeaponSkillNum--;
			if ((int)this.canWeaponSkillNum < 0)
			{
				this.canWeaponSkillNum = 0;
			}

			if (actor == BattleManager.Instance.MyActor)
			{
				Singleton<BattleUIController>.Instance.SetWeaponCount((int)this.canWeaponSkillNum);
			}

			if (this.photonView.isMine)
			{
				// Only the owner broadcasts, and buffering gives the count to late joiners as
				// well.
				this.photonView.RPC("SyncRemainWeaponSkillNumRPC", PhotonTargets.AllBuffered, (short)this.canWeaponSkillNum);
			}
		}

		public void ResetUsedWeaponSkillNum()
		{
			this.canWeaponSkillNum = this.MaxCanWeaponSkillNum;
		}

		/// <summary>
		/// Overwrites the count on every client. When WeaponSkillType is 3, it also stamps
		/// LastHealWeaponSkillTime with whole seconds from Time.time.
		/// </summary>
		[PunRPC]
		protected virtual void SyncRemainWeaponSkillNumRPC(short canWeaponSkillNum)
		{
			this.canWeaponSkillNum = canWeaponSkillNum;

			if (3 == this.WeaponSkillType)
			{
				PhotonSingleton<BattleManager>.Instance.LastHealWeaponSkillTime = (int)Time.time;
			}
		}

		/// <summary>
		/// Subtracts without a floor, so the count can go negative.
		/// </summary>
		public void SetReturnSoloBattleWeaponSkillNum(int num)
		{
			this.canWeaponSkillNum -= num;
		}

		/// <summary>
		/// Returns true once per change and then false until isChangeBuff is set again. For
		/// example, after a clear, the first call is true and the second is false.
		/// </summary>
		public bool GetBuffChangeStatus()
		{
			if (!this.isChangeBuff)
			{
				return this.isChangeBuff;
			}

			var tmp = this.isChangeBuff;
			this.isChangeBuff = false;

			return tmp;
		}

		public bool GetDebuffChangeStatus()
		{
			if (!this.isChangeDebuff)
			{
				return isChangeDebuff;
			}

			var tmp = this.isChangeDebuff;
			this.isChangeDebuff = false;

			return tmp;
		}

		/// <summary>
		/// Clears all ailments and their build-up, but not buffs.
		/// </summary>
		public void Burst()
		{
			this.ClearAllStatusAilments();
		}

		protected virtual void PlayDyingVoice()
		{
		}

		/// <summary>
		/// Builds a monster ability from the gimmick master data, looked up by the ID as a string,
		/// and adds it to the actor.
		/// </summary>
		[PunRPC]
		protected void SetGimmickRPC(int gimmickID, int bossID, int level)
		{
			GimmickDataModel mGimmickMasterData = CacheManager.GimmickMasterData[gimmickID.ToString()];
			MonsterAbility mMonsterAbility = new MonsterAbility(mGimmickMasterData, bossID, level, 0);
			actor.MonsterAbilityClass.AddData(mMonsterAbility);
		}
	}
}
