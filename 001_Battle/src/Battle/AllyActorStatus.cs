/*
 * Builds and keeps the battle stats of a player-side unit, and decides how each incoming hit
 * changes its HP, knockback gauge and ailment build-up. SetParamsRPC runs on each client and calls
 * InitializeStatus, SetWeaPonSkill and CalcComprehensive in that order. InitializeStatus reads
 * master data, party data, weapons, awakening and the actor's Traits, which must be loaded before
 * any stat reads them. Hits then pass through Hit, GetDamage and the knockback checks, sharing hp,
 * remainHP, the resists and statusAilmentStacks with the ActorStatus base. Revive rebuilds the
 * whole state, and SetParamsReturnSoloBattle overwrites live values from saved snapshots when a
 * battle resumes.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// Ally version of ActorStatus. It adds five ailment resist fields and a one-shot low-HP voice
	/// latch. It also overrides damage intake, knockback, HP checks and the RPC handlers that keep
	/// every client's copy of the unit in step.
	/// </summary>
	public class AllyActorStatus : ActorStatus
	{
		/// <summary>
		/// Burn, freeze, curse, feather and silence resists start at 0. InitializeStatus overwrites
		/// them with master data, then adds awakening and trait bonuses. ObscuredInt keeps the
		/// numbers masked in memory but behaves like an int in arithmetic.
		/// </summary>
		[SerializeField]
		protected ObscuredInt burnResist = 0;
		[SerializeField]
		protected ObscuredInt freezeResist = 0;
		[SerializeField]
		protected ObscuredInt curseResist = 0;
		[SerializeField]
		protected ObscuredInt featherResist = 0;
		[SerializeField]
		protected ObscuredInt silenceResist = 0;
		/// <summary>
		/// Latch for the low-HP voice, so PlayDyingVoice sends its RPC only once per dip below the
		/// threshold. A heal that lifts HpRatio above BattleModulus.DyingHpPer clears it, and so
		/// does Revive.
		/// </summary>
		private bool isVoicedDying;

		/// <summary>
		/// Effective agility. Freeze and the AgiBoost buff both work from the stored base value,
		/// and the result is capped at 1000.
		/// </summary>
		public override ObscuredInt Agi
		{
			get
			{
				// The derived value goes into changedAgi only while freeze or an agility buff is
				// active. Otherwise the plain stored agi is returned.
				if (HasStatusAilment(StatusAilment.Freeze) || HasStatusChange(StatusChanges.AgiBoost))
				{
					changedAgi = agi;
					if (HasStatusAilment(StatusAilment.Freeze))
					{
						// Freeze removes half of base agility, truncated, so an agility of 401
						// loses 200 and ends at 201.
						changedAgi -= (int)(agi * 0.5f);
					}
					if (HasStatusChange(StatusChanges.AgiBoost))
					{
						// The buff value is a percentage of base agility, so this adds
						// agi*value/100 - agi. With agi 400 and a buff of 150 that is +200. Both
						// terms use base agi, so freeze plus that buff on 400 gives 400 - 200 +
						// 200 = 400.
						changedAgi += (int)(agi * GetBuffValue(StatusChanges.AgiBoost) * 0.01f - agi);
					}
					// On the modified path only the returned copy is capped. The stored agi keeps
					// its value.
					if (1000 < changedAgi)
					{
						changedAgi = 1000;
					}
					return changedAgi;
				}
				// On the unmodified path the cap is written into the agi field itself, so reading
				// Agi once lowers the stored base to 1000 for all later reads.
				if (1000 < agi)
				{
					agi = 1000;
				}
				return agi;
			}
		}

		/// <summary>
		/// Read-only access to the resist fields above. The values are only meaningful after
		/// InitializeStatus has run.
		/// </summary>
		public ObscuredInt BurnResist
		{
			get
			{
				return burnResist;
			}
		}

		public ObscuredInt FreezeResist
		{
			get
			{
				return freezeResist;
			}
		}

		public ObscuredInt CurseResist
		{
			get
			{
				return curseResist;
			}
		}

		public ObscuredInt FeatherResist
		{
			get
			{
				return featherResist;
			}
		}

		public ObscuredInt SilenceResist
		{
			get
			{
				return silenceResist;
			}
		}

		/// <summary>
		/// Marks the unit as friendly for layer handling, as an ally actor type and with no special
		/// condition. Revive restores the layer through ResetLayer.
		/// </summary>
		protected override void Setup()
		{
			BaseLayer = LayerType.Friend;
			actorType = Battle.ActorType.Ally;
			condition = Battle.Condition.None;
		}

		/// <summary>
		/// Marked as a Photon RPC so every client builds the same identity data for this unit. The
		/// order matters: the master record fields must be set before InitializeStatus reads them.
		/// InitializeStatus must fill the stats before CalcComprehensive, and SetWeaPonSkill needs
		/// unitID.
		/// </summary>
		[PunRPC]
		protected override void SetParamsRPC(int unitID, int bossIndex)
		{
			this.unitID = unitID;
			// The unit master table is keyed by the unit ID as a string. The job, special move,
			// trap and name all come from this one record.
			UnitDataModel unitDataModel = CacheManager.UnitMasterData[unitID.ToString()];
			unitName = unitDataModel.name;
			job = (Job)unitDataModel.job_id;
			ultID = unitDataModel.ougi_id;
			TrapID = unitDataModel.trap_id;
			// The user unit ID is resolved for actor.UserID, not for the local player, so a
			// teammate's unit maps to that teammate's own record and skin.
			userunitID = Singleton<BattleMasterDataManager>.Instance.GetUserUnitID(actor.UserID, unitID);
			SkinID = Singleton<BattleMasterDataManager>.Instance.Skindata.GetSkinID(userunitID);
			InitializeStatus();
			SetWeaPonSkill();
			CalcComprehensive();
		}

		/// <summary>
		/// Fills level, HP, attack, agility, knockback resist, comprehensive points and all twenty
		/// resists. Base stats are assigned rather than added, so the method can be run again, as
		/// Revive does.
		/// </summary>
		private void InitializeStatus()
		{
			// Traits must be loaded for this unit before anything else, because every trait lookup
			// below reads them.
			actor.Traits.SetTraits(unitID);
			UnitParameter unitParameter;
			// The first branch needs both conditions. A view owned here whose actor carries a
			// different user ID takes the rebuild branch.
			if (photonView.isMine && actor.UserID == Singleton<GameDataManager>.Instance.userData.Id)
			{
				// On this branch the parameter object is used as it comes. No trait, raise or
				// weapon bonus is added here, unlike the rebuild branch below.
				unitParameter = unitID.GetUnitParameter();
				level = unitParameter.Level;
				hp = unitParameter.HP;
				atk = unitParameter.Atk;
				agi = unitParameter.Agi;
				knockbackResist = unitParameter.KnockbackRegist;
				// Comprehensive data is optional. When it is absent, comprehensivePoint and
				// overComprehensive keep whatever they already held.
				if (Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo != null)
				{
					comprehensivePoint = unitID.GetNoEnchantPoint();
					UnitDataModel unitDataModel = CacheManager.UnitMasterData[unitID.ToString()];
					useElement1 = unitDataModel.use_element;
					// The element bonus applies only when a bonus ID list exists and the bonus
					// amount is positive.
					if (Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.BonusElementIDs != null && 0 < Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.ElementBonusPoint)
					{
						// Each matching entry adds the bonus once, so an element listed twice
						// counts twice. With a bonus of 100 and two matches the total rises by
						// 200.
						for (int i = 0; i < Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.BonusElementIDs.Length; i++)
						{
							if (Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.BonusElementIDs[i] == unitDataModel.use_element)
							{
								comprehensivePoint += Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.ElementBonusPoint;
							}
						}
					}
					// The trait bonus depends on the current quest's type, event type, ID and
					// difficulty, so the same unit can score differently in different quests.
					comprehensivePoint += actor.Traits.ComprehensiveUP((GameDataManager.QuestType)PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType, (GameDataManager.EventType)PhotonSingleton<BattleManager>.Instance.CurrentQuestData.eventType, PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questId, PhotonSingleton<BattleManager>.Instance.CurrentQuestData.difficulty);
					// The surplus is measured from NeedMinPoint, not from NeedPoint. A total of
					// 5200 with NeedPoint 5000 and NeedMinPoint 4000 gives 1200. On this branch a
					// total equal to NeedPoint already qualifies, and a NeedPoint of zero or less
					// turns the surplus off.
					if (0 < Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.NeedPoint && comprehensivePoint >= Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.NeedPoint)
					{
						overComprehensive = comprehensivePoint - Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.NeedMinPoint;
					}
					else
					{
						overComprehensive = 0;
					}
					// Clamps the surplus so it never drops below zero, even when NeedMinPoint is
					// larger than the total.
					if (overComprehensive < 0)
					{
						overComprehensive = 0;
					}
				}
			}
			else
			{
				// The rebuild reads two parameter sets for this user from the party JSON. The set
				// requested with true supplies the starting numbers. The set requested with false
				// is the base that the trait and raise bonuses scale from.
				unitParameter = ComboExtensions.GetBaseUnitParameter(actor.UserID, unitID, Singleton<BattleConnectData>.Instance.PartyMemberJson, true);
				UnitParameter baseUnitParameter = ComboExtensions.GetBaseUnitParameter(actor.UserID, unitID, Singleton<BattleConnectData>.Instance.PartyMemberJson, false);
				RaiseParameters raiseParam = Singleton<BattleMasterDataManager>.Instance.GetRaiseParam(actor.UserID, unitID);
				level = unitParameter.Level;
				hp = unitParameter.HP;
				// Trait bonuses are computed from the base value, not from the running total, so
				// adding them before or after the raise bonus gives the same result.
				hp += actor.Traits.GetTraitsStatus(TraitType.AffectingHp, baseUnitParameter.HP);
				// Raise values are fractions of the base stat. A base HP of 2000 with a raise of
				// 0.1 adds 200, truncated to an int.
				hp += (int)(baseUnitParameter.HP * raiseParam.hp);
				atk = unitParameter.Atk;
				atk += actor.Traits.GetTraitsStatus(TraitType.AffectingAtk, baseUnitParameter.Atk);
				atk += (int)(baseUnitParameter.Atk * raiseParam.atk);
				agi = unitParameter.Agi;
				agi += actor.Traits.GetTraitsStatus(TraitType.AffectingAgi, baseUnitParameter.Agi);
				agi += (int)(baseUnitParameter.Agi * raiseParam.agi);
				knockbackResist = unitParameter.KnockbackRegist;
				UnitWeaponData unitWeaponData = null;
				// Both dictionary levels are checked before indexing, so a player or unit without
				// a weapon entry simply gets no weapon bonus.
				if (Singleton<BattleMasterDataManager>.Instance.UnitWeaponDictionary.ContainsKey(actor.UserID) && Singleton<BattleMasterDataManager>.Instance.UnitWeaponDictionary[actor.UserID].ContainsKey(unitID))
				{
					unitWeaponData = Singleton<BattleMasterDataManager>.Instance.UnitWeaponDictionary[actor.UserID][unitID];
				}
				if (unitWeaponData != null)
				{
					// A weapon ID of zero or less marks an empty slot, and that slot is skipped.
					if (0 < unitWeaponData.MainWeaponID)
					{
						// The main weapon adds its full HP, attack and agility for its level and
						// awakening.
						WeaponParameter weaponParameter = unitWeaponData.MainWeaponID.GetWeaponParameter(unitWeaponData.MainWeaponLevel, unitWeaponData.MainWeaponAwakening);
						hp += weaponParameter.HP;
						atk += weaponParameter.Atk;
						agi += weaponParameter.Agi;
					}
					if (unitWeaponData.SubWeaponIDs != null)
					{
						// Sub weapons add only their sub_parameters block. SubWeaponLevels and
						// SubWeaponAwakenings are read at the same index as SubWeaponIDs, so each
						// must be at least as long.
						for (int j = 0; j < unitWeaponData.SubWeaponIDs.Length; j++)
						{
							if (0 < unitWeaponData.SubWeaponIDs[j])
							{
								WeaponParameter subWeaponParameter = unitWeaponData.SubWeaponIDs[j].GetWeaponParameter(unitWeaponData.SubWeaponLevels[j], unitWeaponData.SubWeaponAwakenings[j]);
								hp += subWeaponParameter.sub_parameters.HP;
								atk += subWeaponParameter.sub_parameters.Atk;
								agi += subWeaponParameter.sub_parameters.Agi;
							}
						}
					}
				}
				if (Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo != null)
				{
					// Same point calculation as the first branch, except that the no-enchant point
					// for this user is read from the party JSON.
					comprehensivePoint = unitID.GetNoEnchantPoint(actor.UserID, Singleton<BattleConnectData>.Instance.PartyMemberJson);
					UnitDataModel unitDataModel = CacheManager.UnitMasterData[unitID.ToString()];
					useElement1 = unitDataModel.use_element;
					if (Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.BonusElementIDs != null && 0 < Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.ElementBonusPoint)
					{
						for (int k = 0; k < Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.BonusElementIDs.Length; k++)
						{
							if (Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.BonusElementIDs[k] == unitDataModel.use_element)
							{
								comprehensivePoint += Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.ElementBonusPoint;
							}
						}
					}
					comprehensivePoint += actor.Traits.ComprehensiveUP((GameDataManager.QuestType)PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType, (GameDataManager.EventType)PhotonSingleton<BattleManager>.Instance.CurrentQuestData.eventType, PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questId, PhotonSingleton<BattleManager>.Instance.CurrentQuestData.difficulty);
					// This branch needs a total strictly above NeedPoint. With NeedPoint 5000 and
					// a total of exactly 5000 the surplus is 0 here, while the first branch would
					// give 5000 minus NeedMinPoint.
					if (0 < Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.NeedPoint && comprehensivePoint > Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.NeedPoint)
					{
						overComprehensive = comprehensivePoint - Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.NeedMinPoint;
					}
					else
					{
						overComprehensive = 0;
					}
					if (overComprehensive < 0)
					{
						overComprehensive = 0;
					}
				}
			}
			// Job traits are added after the branch-specific stats, whichever branch ran.
			actor.Traits.SetJobTraits();
			// The knockback trait bonus is computed from the parameter's own KnockbackRegist, not
			// from the value after earlier additions.
			knockbackResist += actor.Traits.GetTraitsStatus(TraitType.AffectingKnockbackResist, unitParameter.KnockbackRegist);
			// Test switches from BattleConfig. MinPlayerHP is checked after MaxPlayerHP, so with
			// both on, HP ends at 1.
			if (Singleton<BattleConfig>.Instance.MaxPlayerHP)
			{
				hp = 1000000000;
			}
			if (Singleton<BattleConfig>.Instance.MinPlayerHP)
			{
				hp = 1;
			}
			// Current HP restarts at full, discarding any damage taken before this call.
			remainHP = hp;
			// EasyKnockback sets the knockback value itself to 1, so every later refill is also 1
			// and any damaging hit drains the gauge.
			if (Singleton<BattleConfig>.Instance.EasyKnockback)
			{
				knockbackResist = 1;
			}
			// Hits drain this working copy of the gauge. knockbackResist stays as the value used
			// for refills.
			remainKnockbackResist = knockbackResist;
			// In the second tutorial battle a swordsman starts with a gauge of 1, so its first
			// damaging hit knocks it back. Raise and InitKnockbackResist still refill to the full
			// knockbackResist.
			if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle2() && job == Job.Swordman)
			{
				remainKnockbackResist = 1;
			}
			// Base resists come from the unit's resist record, looked up by the unit ID as a
			// string without a presence check.
			UnitRegistDataModel unitRegistDataModel = CacheManager.UnitRegistMasterData[unitID.ToString()];
			UnitAwakeningDataModel unitAwakeningDataModel = null;
			// Awakening resists are read only when the awakening level is above zero and the unit
			// has an awakening table. The inner table is keyed by the level as a string.
			if (0 < unitParameter.Awake && CacheManager.UnitAwakeningMasterData.ContainsKey(unitID.ToString()))
			{
				unitAwakeningDataModel = CacheManager.UnitAwakeningMasterData[unitID.ToString()][unitParameter.Awake.ToString()];
			}
			// The base values replace any earlier resists, which is what lets Revive rerun this
			// method without stacking bonuses.
			slashResist = unitRegistDataModel.slash_resist;
			smashResist = unitRegistDataModel.smash_resist;
			shotResist = unitRegistDataModel.shot_resist;
			magicResist = unitRegistDataModel.sorcery_resist;
			fireResist = unitRegistDataModel.fire_resist;
			waterResist = unitRegistDataModel.water_resist;
			earthResist = unitRegistDataModel.earth_resist;
			lightResist = unitRegistDataModel.light_resist;
			darkResist = unitRegistDataModel.dark_resist;
			poisonResist = unitRegistDataModel.poison_resist;
			paralysisResist = unitRegistDataModel.paralysis_resist;
			burnResist = unitRegistDataModel.burn_resist;
			freezeResist = unitRegistDataModel.freeze_resist;
			curseResist = unitRegistDataModel.curse_resist;
			featherResist = unitRegistDataModel.feather_resist;
			silenceResist = unitRegistDataModel.silence_resist;
			// blindResist is filled from the darkness column.
			blindResist = unitRegistDataModel.darkness_resist;
			deathResist = unitRegistDataModel.death_resist;
			confusionResist = unitRegistDataModel.confusion_resist;
			charmResist = unitRegistDataModel.charm_resist;
			// Awakening values are added on top of the base resist for all twenty types.
			if (unitAwakeningDataModel != null)
			{
				slashResist += unitAwakeningDataModel.slash_resist;
				smashResist += unitAwakeningDataModel.smash_resist;
				shotResist += unitAwakeningDataModel.shot_resist;
				magicResist += unitAwakeningDataModel.sorcery_resist;
				fireResist += unitAwakeningDataModel.fire_resist;
				waterResist += unitAwakeningDataModel.water_resist;
				earthResist += unitAwakeningDataModel.earth_resist;
				lightResist += unitAwakeningDataModel.light_resist;
				darkResist += unitAwakeningDataModel.dark_resist;
				poisonResist += unitAwakeningDataModel.poison_resist;
				paralysisResist += unitAwakeningDataModel.paralysis_resist;
				burnResist += unitAwakeningDataModel.burn_resist;
				freezeResist += unitAwakeningDataModel.freeze_resist;
				curseResist += unitAwakeningDataModel.curse_resist;
				featherResist += unitAwakeningDataModel.feather_resist;
				silenceResist += unitAwakeningDataModel.silence_resist;
				blindResist += unitAwakeningDataModel.darkness_resist;
				deathResist += unitAwakeningDataModel.death_resist;
				confusionResist += unitAwakeningDataModel.confusion_resist;
				charmResist += unitAwakeningDataModel.charm_resist;
			}
			// Trait bonuses come last and receive the resist after awakening as their input.
			// Slash, smash, shot and magic resists get no trait adjustment here.
			fireResist += actor.Traits.GetElementResist(Element.Fire, fireResist);
			waterResist += actor.Traits.GetElementResist(Element.Water, waterResist);
			earthResist += actor.Traits.GetElementResist(Element.Earth, earthResist);
			lightResist += actor.Traits.GetElementResist(Element.Light, lightResist);
			darkResist += actor.Traits.GetElementResist(Element.Dark, darkResist);
			// Ailment resist traits follow the same pattern: each call gets the summed resist and
			// its result is added to it.
			poisonResist += actor.Traits.GetDebuffResist(StatusAilment.Poison, poisonResist);
			paralysisResist += actor.Traits.GetDebuffResist(StatusAilment.Paralysis, paralysisResist);
			burnResist += actor.Traits.GetDebuffResist(StatusAilment.Burn, burnResist);
			freezeResist += actor.Traits.GetDebuffResist(StatusAilment.Freeze, freezeResist);
			curseResist += actor.Traits.GetDebuffResist(StatusAilment.Curse, curseResist);
			featherResist += actor.Traits.GetDebuffResist(StatusAilment.Feather, featherResist);
			silenceResist += actor.Traits.GetDebuffResist(StatusAilment.Silence, silenceResist);
			blindResist += actor.Traits.GetDebuffResist(StatusAilment.Blind, blindResist);
			deathResist += actor.Traits.GetDebuffResist(StatusAilment.Death, deathResist);
			confusionResist += actor.Traits.GetDebuffResist(StatusAilment.Confusion, confusionResist);
			charmResist += actor.Traits.GetDebuffResist(StatusAilment.Charm, charmResist);
		}

		/// <summary>
		/// Enables the main weapon's skill for this unit when one is equipped. Each early return
		/// leaves weaponSkillID, the use counts and the skill type untouched. That happens when the
		/// user or unit has no weapon entry, no main weapon is set, or the main weapon has no
		/// skill.
		/// </summary>
		public void SetWeaPonSkill()
		{
			if (!Singleton<BattleMasterDataManager>.Instance.UnitWeaponDictionary.ContainsKey(actor.UserID))
			{
				return;
			}
			if (!Singleton<BattleMasterDataManager>.Instance.UnitWeaponDictionary[actor.UserID].ContainsKey(unitID))
			{
				return;
			}
			UnitWeaponData unitWeaponData = Singleton<BattleMasterDataManager>.Instance.UnitWeaponDictionary[actor.UserID][unitID];
			if (0 >= unitWeaponData.MainWeaponID)
			{
				return;
			}
			// The weapon master table is keyed by the weapon ID as a string. A skill ID of zero or
			// less means the weapon has no skill.
			weaponSkillID = CacheManager.WeaponMasterData[unitWeaponData.MainWeaponID.ToString()].main_weapon_skill_id;
			if (0 >= weaponSkillID)
			{
				return;
			}
			// The stored skill ID is shifted by BattleModulus.WeaponSkillID. The skill dictionary
			// below is keyed by this shifted ID.
			weaponSkillID += BattleModulus.WeaponSkillID;
			maxCanWeaponSkillNum = unitWeaponData.MainSkillAvailableNum;
			// Test switch that raises the use limit to 10000.
			if (Singleton<BattleConfig>.Instance.MaxWeaponSkillCanUse)
			{
				maxCanWeaponSkillNum = 10000;
			}
			// The remaining use count starts full.
			canWeaponSkillNum = maxCanWeaponSkillNum;
			// This lookup needs WeaponSkillDictionary entries for the user, the unit and the
			// shifted skill ID. The guards above check none of them.
			weaponSkillType = Singleton<BattleMasterDataManager>.Instance.WeaponSkillDictionary[actor.UserID][UnitID][WeaponSkillID].Root.SkillType;
		}

		/// <summary>
		/// Applies one hit and returns whether the unit should be knocked back. SkillType 0 deals
		/// damage, 1 applies status changes, and 2 heals and then applies changes. Type 3 applies
		/// changes and returns false at once, which skips ailment stacking. Any other type only
		/// stacks ailments.
		/// </summary>
		public override bool Hit(HitParams hitParams)
		{
			// Any ailment cure carried by the hit is applied before its other effects.
			RecoveryStatusAilment(hitParams.Detail.RecoveryDebuffID);
			// specific is reset on every hit. Traits refill it only when the attacker is not an
			// ally, so hits from allies get no trait-based damage cut in GetDamage.
			specific.Init();
			if (hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Ally)
			{
				actor.Traits.SpecificTrait(hitParams.SkillParams.Attacker, specific, true);
			}
			int damage = 0;
			if (hitParams.Detail.SkillType == 0)
			{
				damage = Damage(hitParams);
				// The low-HP check runs right after the damage, so the warning voice can start on
				// the same hit.
				PlayDyingVoice();
			}
			else if (hitParams.Detail.SkillType == 1)
			{
				StatusChange(hitParams);
			}
			else if (hitParams.Detail.SkillType == 2)
			{
				Heal(hitParams);
				// A heal that lifts HpRatio above the threshold re-arms the low-HP voice.
				if (BattleModulus.DyingHpPer < HpRatio)
				{
					isVoicedDying = false;
				}
				// Heals apply their status changes after the HP change, so the voice latch sees
				// the healed ratio.
				StatusChange(hitParams);
			}
			else if (hitParams.Detail.SkillType == 3)
			{
				StatusChange(hitParams);
				return false;
			}
			// Damage, change, heal and any unlisted types all reach ailment stacking, which runs
			// even when no damage was dealt.
			StackStatusAilment(hitParams);
			// Heals and status-only hits leave damage at 0 and return false here, without touching
			// the gauge.
			if (damage <= 0)
			{
				return false;
			}
			// The gauge drains by the damage amount itself. A gauge of 500 hit for 300 falls to
			// 200, and a further hit of 250 takes it to -50, which the knockback check counts as
			// empty.
			remainKnockbackResist -= damage;
			return IsKnockback(hitParams);
		}

		/// <summary>
		/// Only in the tutorial battle: when HpRatio falls below 20, remaining HP is raised back to
		/// 20% of max. The 20 is on a 0 to 100 scale, matching the 0.2f factor. A 5000 HP unit is
		/// held at 1000.
		/// </summary>
		protected override void CheckHp(bool isUltSkill)
		{
			if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle() && HpRatio < 20f)
			{
				remainHP = (int)((float)HP * 0.2f);
			}
		}

		/// <summary>
		/// Sends the damage number to every client, including this one, so each screen shows it.
		/// Only the number is sent, not the hit data.
		/// </summary>
		protected override void NoticeDamage(HitParams hitParams, int dmg)
		{
			photonView.RPC("NoticeDamageRPC", PhotonTargets.All, dmg);
		}

		/// <summary>
		/// Reddens the HP bar only while the unit is not knocked back, but always shows the damage
		/// label at the unit's current position.
		/// </summary>
		[PunRPC]
		protected void NoticeDamageRPC(int dmg)
		{
			if (!IsKnockback())
			{
				Singleton<BattleUIController>.Instance.SetHPRed(actor.photonView.viewID);
			}
			Singleton<BattleUIController>.Instance.SetUserDamageLabel(dmg, base.gameObject.transform.position);
		}

		/// <summary>
		/// Applies synced HP on each client, refreshes the HP bar, and on the owning client
		/// re-evaluates HP-based traits.
		/// </summary>
		[PunRPC]
		protected override void SyncRemainHpRPC(int remainHP, int dmg, int partsID, short element, int viewID)
		{
			// Training mode keeps allies alive. Both the field and the parameter passed to the
			// base are set to 1, so the base handling sees a living value.
			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode && remainHP <= 0)
			{
				this.remainHP = 1;
				remainHP = 1;
			}
			// The base call runs after the clamp and before the UI refresh, so the bar shows the
			// updated RemainHP and HpRatio.
			base.SyncRemainHpRPC(remainHP, dmg, partsID, element, viewID);
			Singleton<BattleUIController>.Instance.SetHP(actor.photonView.viewID, RemainHP, HpRatio);
			Singleton<BattleUIController>.Instance.SetHPRed(actor.photonView.viewID);
			// The master client skips trait checks for a dead unit, except in quest types 3 and 4.
			// On other clients, and for living units, the owner check below decides.
			if (!IsAlive && PhotonNetwork.isMasterClient && (Singleton<GameDataManager>.Instance.GetQuestData().questType != 3 && Singleton<GameDataManager>.Instance.GetQuestData().questType != 4))
			{
				return;
			}
			// Only the owning client re-evaluates HP traits, so their effects are triggered once
			// rather than once per client.
			if (photonView.isMine)
			{
				actor.Traits.CheckHpTraits();
			}
		}

		/// <summary>
		/// Stores the raw resist for one ailment in its stack entry and derives Resist as
		/// round(1000 × (1 + resist/100)). A resist of 30 gives 1300, -50 gives 500 and -100 gives
		/// 0. The stack entry for the ailment must already exist.
		/// </summary>
		protected override void SetStatusAilmentResist(StatusAilment statusAilment)
		{
			// Ailments the switch does not list keep a resist of 0, which gives a Resist of 1000.
			float baseResist = 0f;
			switch (statusAilment)
			{
			case StatusAilment.Poison:
				baseResist = poisonResist;
				break;
			case StatusAilment.Paralysis:
				baseResist = paralysisResist;
				break;
			case StatusAilment.Burn:
				baseResist = burnResist;
				break;
			case StatusAilment.Freeze:
				baseResist = freezeResist;
				break;
			case StatusAilment.Curse:
				baseResist = curseResist;
				break;
			case StatusAilment.Feather:
				baseResist = featherResist;
				break;
			case StatusAilment.Silence:
				baseResist = silenceResist;
				break;
			case StatusAilment.Blind:
				baseResist = blindResist;
				break;
			case StatusAilment.Death:
				baseResist = deathResist;
				break;
			case StatusAilment.Confusion:
				baseResist = confusionResist;
				break;
			case StatusAilment.Charm:
				baseResist = charmResist;
				break;
			}
			statusAilmentStacks[(short)statusAilment].BaseResist = baseResist;
			// The multiplication is done in float and rounded to the nearest int, so a resist of
			// 12.5 would give 1125.
			statusAilmentStacks[(short)statusAilment].Resist = Mathf.RoundToInt(1000f * (1f + baseResist * 0.01f));
		}

		/// <summary>
		/// After the base handling, refreshes the HP bar's red state and refills an empty knockback
		/// gauge. A gauge with points left is kept as it is.
		/// </summary>
		public override void Raise()
		{
			base.Raise();
			Singleton<BattleUIController>.Instance.SetHPRed(actor.photonView.viewID);
			if (remainKnockbackResist <= 0)
			{
				remainKnockbackResist = KnockbackResist;
			}
		}

		/// <summary>
		/// Rebuilds the unit as if it were newly set up, after the base revive logic has run.
		/// </summary>
		public override void Revive()
		{
			base.Revive();
			// Puts the unit back on its friendly layer and re-arms both the death and low-HP
			// voices.
			ResetLayer();
			isVoicedDead = false;
			isVoicedDying = false;
			// Effects and stacks are cleared before InitializeStatus, so the recomputed stats and
			// resists start from a clean state.
			ClearAllStatusChanges();
			ClearAllStatusAilments();
			// Removes every stack entry, including any stored Resist values.
			statusAilmentStacks.Clear();
			// Reruns the full stat build, which also sets remainHP to full HP and refills the
			// knockback gauge.
			InitializeStatus();
			// HP traits are checked only after HP has been restored, so they see full health.
			actor.Traits.CheckHpTraits();
			// Branch state returns to 0, matching the reset of the arbitrary branch animation
			// below.
			actor.BranchID = 0;
			actor.ResetBrancFireballObj();
			actor.AnimationEventController.InitArbitraryBranchAnimation(0);
			// Takes the unit off the battle's death list so it counts as living again.
			PhotonSingleton<BattleManager>.Instance.RemoveUnitDeathViewid(actor.photonView.viewID);
			// The HP bar is set to max HP at 100 percent.
			Singleton<BattleUIController>.Instance.SetHP(actor.photonView.viewID, hp, 100f);
		}

		/// <summary>
		/// Refills the gauge from KnockbackResist. This replaces the tutorial gauge of 1 with the
		/// full value, while under EasyKnockback the full value is itself 1.
		/// </summary>
		public void InitKnockbackResist()
		{
			remainKnockbackResist = KnockbackResist;
		}

		/// <summary>
		/// Checks run in priority order. A dead unit always counts as knocked back, Shield blocks
		/// knockback even under Burn, and Burn forces it. Berserk or NewBerserk then block it, and
		/// otherwise the drained gauge decides. Reordering changes which effect wins when several
		/// are active.
		/// </summary>
		protected override bool IsKnockback()
		{
			if (!IsAlive)
			{
				return true;
			}
			if (HasStatusChange(StatusChanges.Shield))
			{
				return false;
			}
			if (HasStatusAilment(StatusAilment.Burn))
			{
				return true;
			}
			if (HasStatusChange(StatusChanges.Berserk))
			{
				return false;
			}
			if (HasStatusChange(StatusChanges.NewBerserk))
			{
				return false;
			}
			// Zero counts as empty, so a gauge drained exactly to 0 already knocks back.
			return remainKnockbackResist <= 0;
		}

		/// <summary>
		/// Same priority chain as the parameterless check with one extra step. A hit flagged
		/// IsKnockbackAtk knocks back whatever the gauge holds, but it still loses to Shield,
		/// Berserk and NewBerserk.
		/// </summary>
		protected bool IsKnockback(HitParams hitParams)
		{
			if (!IsAlive)
			{
				return true;
			}
			if (HasStatusChange(StatusChanges.Shield))
			{
				return false;
			}
			if (HasStatusAilment(StatusAilment.Burn))
			{
				return true;
			}
			if (HasStatusChange(StatusChanges.Berserk))
			{
				return false;
			}
			if (HasStatusChange(StatusChanges.NewBerserk))
			{
				return false;
			}
			if (hitParams.Detail.IsKnockbackAtk)
			{
				return true;
			}
			return remainKnockbackResist <= 0;
		}

		/// <summary>
		/// Turns the attacker's total damage into the damage this unit takes. The steps run in a
		/// fixed order: attacker boosts as one summed percentage, the attacker's element trait,
		/// weakness increases, resist reductions, this unit's buffs, the comprehensive defence, the
		/// skill multipliers and the defence hit count. The result is then truncated to an int.
		/// </summary>
		protected override int GetDamage(HitParams hitParams)
		{
			// In the second tutorial's enemy phase every hit deals exactly 20% of max HP. That
			// check runs first, so it skips everything else, even the missing-attacker check.
			if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle2() && Singleton<BattleTutorialManager>.Instance.Battle2State == BattleTutorialManager.TutorialBattle2State.EnemyAction)
			{
				return (int)((float)HP * 0.2f);
			}
			float damage = hitParams.SkillParams.TotalDmg;
			Actor attacker = hitParams.SkillParams.Attacker;
			// Without an attacker no boosts can be read, so the hit deals nothing.
			if (attacker == null)
			{
				return 0;
			}
			// NewBerserk and GradeUpParalysis each add the raw total once more. With both active,
			// 1000 becomes 3000 before any cut.
			if (HasStatusChange(StatusChanges.NewBerserk))
			{
				damage += hitParams.SkillParams.TotalDmg;
			}
			if (HasStatusAilment(StatusAilment.GradeUpParalysis))
			{
				damage += hitParams.SkillParams.TotalDmg;
			}
			AtkElement atkElement = hitParams.Detail.AtkElement;
			Element element = hitParams.Detail.Element;
			// The trait cut prepared in Hit applies to the truncated total, before any boosts.
			damage = specific.GetDamageCut((int)damage);
			// Boosts are summed as percentage points and applied once, so they add rather than
			// multiply. Rage plus an attack buff of 120 and a fire buff of 110 gives
			// RageDmgModulus + 20 + 10.
			float boostPercent = 0f;
			if (attacker.Status.State == Battle.State.Rage)
			{
				boostPercent += BattleModulus.RageDmgModulus;
			}
			if (attacker.Status.HasStatusChange(StatusChanges.AtkBoost))
			{
				// Buff values are stored as percentages of normal, so subtracting 100 leaves only
				// the extra points.
				boostPercent += attacker.Status.GetBuffValue(StatusChanges.AtkBoost) - 100;
			}
			// Only the buff matching the hit's element counts. A fire hit ignores a water boost.
			switch (element)
			{
			case Element.Fire:
				if (attacker.Status.HasStatusChange(StatusChanges.FireBoost))
				{
					boostPercent += attacker.Status.GetBuffValue(StatusChanges.FireBoost) - 100;
				}
				break;
			case Element.Water:
				if (attacker.Status.HasStatusChange(StatusChanges.WaterBoost))
				{
					boostPercent += attacker.Status.GetBuffValue(StatusChanges.WaterBoost) - 100;
				}
				break;
			case Element.Earth:
				if (attacker.Status.HasStatusChange(StatusChanges.EarthBoost))
				{
					boostPercent += attacker.Status.GetBuffValue(StatusChanges.EarthBoost) - 100;
				}
				break;
			case Element.Light:
				if (attacker.Status.HasStatusChange(StatusChanges.LightBoost))
				{
					boostPercent += attacker.Status.GetBuffValue(StatusChanges.LightBoost) - 100;
				}
				break;
			case Element.Dark:
				if (attacker.Status.HasStatusChange(StatusChanges.DarkBoost))
				{
					boostPercent += attacker.Status.GetBuffValue(StatusChanges.DarkBoost) - 100;
				}
				break;
			}
			// With 1000 damage and 30 points of boost the result is 1300.
			damage += damage * boostPercent / 100f;
			// Element 0 is skipped. Any other element adds the attacker's element trait, computed
			// from the raw total rather than the boosted value.
			if (element != 0)
			{
				damage += attacker.Traits.GetElementAtk(element, hitParams.SkillParams.TotalDmg);
			}
			// Negative resists are weaknesses and raise damage by their size in percent, so a
			// slash resist of -20 turns 1300 into 1560. Every weakness is applied before any
			// resist, and each one multiplies the already raised value.
			switch (atkElement)
			{
			case AtkElement.Slash:
				if (SlashResist < 0)
				{
					damage += damage * (-1 * SlashResist) / 100f;
				}
				break;
			case AtkElement.Smash:
				if (SmashResist < 0)
				{
					damage += damage * (-1 * SmashResist) / 100f;
				}
				break;
			case AtkElement.Shot:
				if (ShotResist < 0)
				{
					damage += damage * (-1 * ShotResist) / 100f;
				}
				break;
			case AtkElement.Magic:
				if (MagicResist < 0)
				{
					damage += damage * (-1 * MagicResist) / 100f;
				}
				break;
			}
			// The element weakness compounds on the attack-type one. A further fire resist of -10
			// would raise 1560 to 1716.
			switch (element)
			{
			case Element.Fire:
				if (FireResist < 0)
				{
					damage += damage * (-1 * FireResist) / 100f;
				}
				break;
			case Element.Water:
				if (WaterResist < 0)
				{
					damage += damage * (-1 * WaterResist) / 100f;
				}
				break;
			case Element.Earth:
				if (EarthResist < 0)
				{
					damage += damage * (-1 * EarthResist) / 100f;
				}
				break;
			case Element.Light:
				if (LightResist < 0)
				{
					damage += damage * (-1 * LightResist) / 100f;
				}
				break;
			case Element.Dark:
				if (DarkResist < 0)
				{
					damage += damage * (-1 * DarkResist) / 100f;
				}
				break;
			}
			// Positive resists cut damage by their percentage after all weaknesses. A slash resist
			// of 25 keeps 75%, and a resist of exactly 100 reduces the damage to 0.
			switch (atkElement)
			{
			case AtkElement.Slash:
				if (0 < SlashResist)
				{
					damage = damage * (100 - SlashResist) / 100f;
				}
				break;
			case AtkElement.Smash:
				if (0 < SmashResist)
				{
					damage = damage * (100 - SmashResist) / 100f;
				}
				break;
			case AtkElement.Shot:
				if (0 < ShotResist)
				{
					damage = damage * (100 - ShotResist) / 100f;
				}
				break;
			case AtkElement.Magic:
				if (0 < MagicResist)
				{
					damage = damage * (100 - MagicResist) / 100f;
				}
				break;
			}
			// The element resist multiplies after the attack-type resist, so slash 25 and fire 20
			// keep 0.75 × 0.8 = 60%.
			switch (element)
			{
			case Element.Fire:
				if (0 < FireResist)
				{
					damage = damage * (100 - FireResist) / 100f;
				}
				break;
			case Element.Water:
				if (0 < WaterResist)
				{
					damage = damage * (100 - WaterResist) / 100f;
				}
				break;
			case Element.Earth:
				if (0 < EarthResist)
				{
					damage = damage * (100 - EarthResist) / 100f;
				}
				break;
			case Element.Light:
				if (0 < LightResist)
				{
					damage = damage * (100 - LightResist) / 100f;
				}
				break;
			case Element.Dark:
				if (0 < DarkResist)
				{
					damage = damage * (100 - DarkResist) / 100f;
				}
				break;
			}
			// CutDamage keeps the buff value as the share of damage taken. A value of 70 removes
			// 30% and leaves 70%.
			if (HasStatusChange(StatusChanges.CutDamage))
			{
				damage -= damage * (100f - GetBuffValue(StatusChanges.CutDamage)) * 0.01f;
			}
			if (HasStatusChange(StatusChanges.Shield))
			{
				// A non-zero Shield value scales the base ShieldDamageCutPer percentage up by
				// value/100, so a value of 20 makes the cut 1.2 times the modulus. A Shield with
				// value 0 halves the damage instead.
				int buffValue = GetBuffValue(StatusChanges.Shield);
				if (buffValue != 0)
				{
					damage *= 1f - BattleModulus.ShieldDamageCutPer * (buffValue * 0.01f + 1f) * 0.01f;
				}
				else
				{
					damage *= 0.5f;
				}
			}
			// The defence bonus applies only when comprehensive data exists, its NeedPoint is
			// positive and this unit has a surplus. ComprehensiveDefRate is the percentage
			// removed.
			if (Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo != null && 0 < Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.NeedPoint && 0 < overComprehensive)
			{
				damage -= (float)ComprehensiveDefRate * damage / 100f;
			}
			// The skill's root damage and the hit detail's DamageValue are multiplied together and
			// divided by 100 only once.
			damage = damage * hitParams.SkillParams.Skill.Root.Damage * hitParams.Detail.DamageValue / 100f;
			// Each hit the attacker has landed in defence adds one percent, so a count of 15
			// raises 1000 to 1150.
			if (0 < attacker.HitCountInDefence)
			{
				damage += damage * (float)attacker.HitCountInDefence / 100f;
			}
			// The cast truncates toward zero, so 99.9 becomes 99.
			return (int)damage;
		}

		/// <summary>
		/// On each fixed step during battle, every ailment stack drops by one and is floored at
		/// zero. Outside battle, stacks stay as they are.
		/// </summary>
		protected override void FixedUpdate()
		{
			if (PhotonSingleton<BattleManager>.Instance.InBattle)
			{
				foreach (StatusAilmentStack value in statusAilmentStacks.Values)
				{
					value.Stack--;
					if (value.Stack < 0)
					{
						value.Stack = 0;
					}
				}
			}
		}

		/// <summary>
		/// Requests the low-HP voice once, when HpRatio is at or below BattleModulus.DyingHpPer.
		/// The latch is set before the RPC, so later hits do not resend it until a heal or a revive
		/// clears the latch.
		/// </summary>
		protected override void PlayDyingVoice()
		{
			if (HpRatio <= BattleModulus.DyingHpPer && !isVoicedDying)
			{
				isVoicedDying = true;
				photonView.RPC("PlayDyingVoiceRPC", PhotonTargets.All);
			}
		}

		/// <summary>
		/// Plays the warning voice on every client. It passes a map from unit ID to view ID for
		/// each living ally, built from the current ally list.
		/// </summary>
		[PunRPC]
		protected void PlayDyingVoiceRPC()
		{
			Dictionary<int, int> unitViewIDs = new Dictionary<int, int>();
			foreach (Actor allyActor in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				// If two living allies share a unit ID, the first one in the list is kept and the
				// later one is skipped.
				if (allyActor.Status.IsAlive && !unitViewIDs.ContainsKey(allyActor.Status.UnitID))
				{
					unitViewIDs.Add(allyActor.Status.UnitID, allyActor.photonView.viewID);
				}
			}
			Singleton<CriSoundManager>.Instance.PlayBattleVoice(photonView.viewID, UnitID, CriSoundModel.BattleVoice.LifeCaution, unitViewIDs);
		}

		/// <summary>
		/// Builds the same living-ally map as the warning voice but plays the death voice. The
		/// speaking unit is in the map only if IsAlive still reports it alive at this point.
		/// </summary>
		[PunRPC]
		protected override void PlayDeadVoiceRPC()
		{
			Dictionary<int, int> unitViewIDs = new Dictionary<int, int>();
			foreach (Actor allyActor in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				if (allyActor.Status.IsAlive && !unitViewIDs.ContainsKey(allyActor.Status.UnitID))
				{
					unitViewIDs.Add(allyActor.Status.UnitID, allyActor.photonView.viewID);
				}
			}
			Singleton<CriSoundManager>.Instance.PlayBattleVoice(photonView.viewID, UnitID, CriSoundModel.BattleVoice.Dead, unitViewIDs);
		}

		/// <summary>
		/// Restores this unit from saved battle data when a battle resumes. It does nothing unless
		/// this view has a player number and the saved battle had started. HP and the dead flag
		/// come from the per-second snapshot, everything else from the wave-start snapshot.
		/// </summary>
		public void SetParamsReturnSoloBattle()
		{
			if (!PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers.ContainsKey(photonView.viewID))
			{
				return;
			}
			// The per-second snapshot provides HP and the dead flags. Recast times, gauges, buffs
			// and ailments come from the wave-start snapshot.
			ReturnSoloBattleManager.ReturnSoloBattleEverySecondData returnSoloBattleEverySecondData = PhotonSingleton<BattleManager>.Instance.ReturnSoloBattleEverySecondData;
			if (!returnSoloBattleEverySecondData.IsBattleStarted)
			{
				return;
			}
			// Player numbers are 1 to 4 and pick the matching set of snapshot fields. The loops
			// after the switch index Player[playerNumber - 1].
			int playerNumber = PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[photonView.viewID];
			ReturnSoloBattleManager.ReturnSoloBattleWaveStartData returnSoloBattleWaveStartData = PhotonSingleton<BattleManager>.Instance.ReturnSoloBattleWaveStartData;
			switch (playerNumber)
			{
			case 1:
				// HP is copied first, then the dead flag overrides it with 0 whatever HP was
				// saved. The ult gauge is per player, but the soul crystal and three engram counts
				// come from shared fields, so every player gets the same values. actor must be an
				// AllyActor for those casts to succeed.
				remainHP = returnSoloBattleEverySecondData.Player1HP;
				actor.CurrentUltCharge = returnSoloBattleWaveStartData.UltGaugePlayer1;
				((AllyActor)actor).GetSoulCrystalNum = returnSoloBattleWaveStartData.SoulCrystalCount;
				((AllyActor)actor).GreenEngramNum = returnSoloBattleWaveStartData.Rarity1ItemCount;
				((AllyActor)actor).BlueEngramNum = returnSoloBattleWaveStartData.Rarity2ItemCount;
				((AllyActor)actor).GoldEngramNum = returnSoloBattleWaveStartData.Rarity3ItemCount;
				if (returnSoloBattleEverySecondData.IsPlayer1Dead)
				{
					remainHP = 0;
				}
				// Slots 3 to 6 take the four special-skill recast times, -1 takes the job skill,
				// and BattleModulus.WeaponSkillIndex takes the weapon skill.
				actor.Skill.RecastInReturnSoloBattle(3, returnSoloBattleWaveStartData.Hissatsu1RemainRecastTimePlayer1);
				actor.Skill.RecastInReturnSoloBattle(4, returnSoloBattleWaveStartData.Hissatsu2RemainRecastTimePlayer1);
				actor.Skill.RecastInReturnSoloBattle(5, returnSoloBattleWaveStartData.Hissatsu3RemainRecastTimePlayer1);
				actor.Skill.RecastInReturnSoloBattle(6, returnSoloBattleWaveStartData.Hissatsu4RemainRecastTimePlayer1);
				actor.Skill.RecastInReturnSoloBattle(-1, returnSoloBattleWaveStartData.JobSkillRemainRecastTimePlayer1);
				actor.Skill.RecastInReturnSoloBattle(BattleModulus.WeaponSkillIndex, returnSoloBattleWaveStartData.WeaponSkillRemainRecastTimePlayer1);
				// Restores how many weapon skill uses remain for this player.
				actor.Status.SetReturnSoloBattleWeaponSkillNum(returnSoloBattleWaveStartData.WeaponRemainNumPlayer1);
				// Each buff is restored only if it was active, with its saved remaining time and
				// value. Buffs that were not active are left as they are, not cleared.
				if (returnSoloBattleWaveStartData.HasAgiBoostPlayer1)
				{
					SetStatusChange(StatusChanges.AgiBoost, returnSoloBattleWaveStartData.AgiBoostTimePlayer1, returnSoloBattleWaveStartData.AgiBoostValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasHastePlayer1)
				{
					SetStatusChange(StatusChanges.Haste, returnSoloBattleWaveStartData.HasteTimePlayer1, returnSoloBattleWaveStartData.HasteValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasInvinciblePlayer1)
				{
					SetStatusChange(StatusChanges.Invincible, returnSoloBattleWaveStartData.InvincibleTimePlayer1, returnSoloBattleWaveStartData.InvincibleValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasFireBoostPlayer1)
				{
					SetStatusChange(StatusChanges.FireBoost, returnSoloBattleWaveStartData.FireBoostTimePlayer1, returnSoloBattleWaveStartData.FireBoostValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasWaterBoostPlayer1)
				{
					SetStatusChange(StatusChanges.WaterBoost, returnSoloBattleWaveStartData.WaterBoostTimePlayer1, returnSoloBattleWaveStartData.WaterBoostValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasEarthBoostPlayer1)
				{
					SetStatusChange(StatusChanges.EarthBoost, returnSoloBattleWaveStartData.EarthBoostTimePlayer1, returnSoloBattleWaveStartData.EarthBoostValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasLightBoostPlayer1)
				{
					SetStatusChange(StatusChanges.LightBoost, returnSoloBattleWaveStartData.LightBoostTimePlayer1, returnSoloBattleWaveStartData.LightBoostValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasDarkBoostPlayer1)
				{
					SetStatusChange(StatusChanges.DarkBoost, returnSoloBattleWaveStartData.DarkBoostTimePlayer1, returnSoloBattleWaveStartData.DarkBoostValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasFireResistPlayer1)
				{
					SetStatusChange(StatusChanges.FireResist, returnSoloBattleWaveStartData.FireResistTimePlayer1, returnSoloBattleWaveStartData.FireResistValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasWaterResistPlayer1)
				{
					SetStatusChange(StatusChanges.WaterResist, returnSoloBattleWaveStartData.WaterResistTimePlayer1, returnSoloBattleWaveStartData.WaterResistValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasEarthResistPlayer1)
				{
					SetStatusChange(StatusChanges.EarthResist, returnSoloBattleWaveStartData.EarthResistTimePlayer1, returnSoloBattleWaveStartData.EarthResistValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasLightResistPlayer1)
				{
					SetStatusChange(StatusChanges.LightResist, returnSoloBattleWaveStartData.LightResistTimePlayer1, returnSoloBattleWaveStartData.LightResistValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasDarkResistPlayer1)
				{
					SetStatusChange(StatusChanges.DarkResist, returnSoloBattleWaveStartData.DarkResistTimePlayer1, returnSoloBattleWaveStartData.DarkResistValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasEnchantPoisonPlayer1)
				{
					SetStatusChange(StatusChanges.EnchantPoison, returnSoloBattleWaveStartData.EnchantPoisonTimePlayer1, returnSoloBattleWaveStartData.EnchantPoisonValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasEnchantParalysisPlayer1)
				{
					SetStatusChange(StatusChanges.EnchantParalysis, returnSoloBattleWaveStartData.EnchantParalysisTimePlayer1, returnSoloBattleWaveStartData.EnchantParalysisValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasEnchantRustPlayer1)
				{
					SetStatusChange(StatusChanges.EnchantRust, returnSoloBattleWaveStartData.EnchantRustTimePlayer1, returnSoloBattleWaveStartData.EnchantRustValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasRegeneratePlayer1)
				{
					SetStatusChange(StatusChanges.Regenerate, returnSoloBattleWaveStartData.RegenerateTimePlayer1, returnSoloBattleWaveStartData.RegenerateValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasBerserkPlayer1)
				{
					SetStatusChange(StatusChanges.Berserk, returnSoloBattleWaveStartData.BerserkTimePlayer1, returnSoloBattleWaveStartData.BerserkValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasConcentratePlayer1)
				{
					SetStatusChange(StatusChanges.Concentrate, returnSoloBattleWaveStartData.ConcentrateTimePlayer1, returnSoloBattleWaveStartData.ConcentrateValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasResistPoisonPlayer1)
				{
					SetStatusChange(StatusChanges.ResistPoison, returnSoloBattleWaveStartData.ResistPoisonTimePlayer1, returnSoloBattleWaveStartData.ResistPoisonValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasResistParalysisPlayer1)
				{
					SetStatusChange(StatusChanges.ResistParalysis, returnSoloBattleWaveStartData.ResistParalysisTimePlayer1, returnSoloBattleWaveStartData.ResistParalysisValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasResistFreezePlayer1)
				{
					SetStatusChange(StatusChanges.ResistFreeze, returnSoloBattleWaveStartData.ResistFreezeTimePlayer1, returnSoloBattleWaveStartData.ResistFreezeValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasResistBurnPlayer1)
				{
					SetStatusChange(StatusChanges.ResistBurn, returnSoloBattleWaveStartData.ResistBurnTimePlayer1, returnSoloBattleWaveStartData.ResistBurnValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasResistFeatherPlayer1)
				{
					SetStatusChange(StatusChanges.ResistFeather, returnSoloBattleWaveStartData.ResistFeatherTimePlayer1, returnSoloBattleWaveStartData.ResistFeatherValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasResistCursePlayer1)
				{
					SetStatusChange(StatusChanges.ResistCurse, returnSoloBattleWaveStartData.ResistCurseTimePlayer1, returnSoloBattleWaveStartData.ResistCurseValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasResistSilencePlayer1)
				{
					SetStatusChange(StatusChanges.ResistSilence, returnSoloBattleWaveStartData.ResistSilenceTimePlayer1, returnSoloBattleWaveStartData.ResistSilenceValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasAtkBoostPlayer1)
				{
					SetStatusChange(StatusChanges.AtkBoost, returnSoloBattleWaveStartData.AtkBoostTimePlayer1, returnSoloBattleWaveStartData.AtkBoostValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasCutDamagePlayer1)
				{
					SetStatusChange(StatusChanges.CutDamage, returnSoloBattleWaveStartData.CutDamageTimePlayer1, returnSoloBattleWaveStartData.CutDamageValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasBreakBoostPlayer1)
				{
					SetStatusChange(StatusChanges.BreakBoost, returnSoloBattleWaveStartData.BreakBoostTimePlayer1, returnSoloBattleWaveStartData.BreakBoostValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasGutsPlayer1)
				{
					SetStatusChange(StatusChanges.Guts, returnSoloBattleWaveStartData.GutsTimePlayer1, returnSoloBattleWaveStartData.GutsValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasNoCoolDownPlayer1)
				{
					SetStatusChange(StatusChanges.NoCoolDown, returnSoloBattleWaveStartData.NoCoolDownTimePlayer1, returnSoloBattleWaveStartData.NoCoolDownValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasCastBoostPlayer1)
				{
					SetStatusChange(StatusChanges.CastBoost, returnSoloBattleWaveStartData.CastBoostTimePlayer1, returnSoloBattleWaveStartData.CastBoostValuePlayer1);
				}
				if (returnSoloBattleWaveStartData.HasNewBerserkPlayer1)
				{
					SetStatusChange(StatusChanges.NewBerserk, returnSoloBattleWaveStartData.NewBerserkTimePlayer1, returnSoloBattleWaveStartData.NewBerserkValuePlayer1);
				}
				// Ailments use the same pattern, but stack, resist and count are restored even
				// when the ailment itself was inactive, so partial build-up carries over.
				if (returnSoloBattleWaveStartData.HasPoisonPlayer1)
				{
					SetStatusAilment(StatusAilment.Poison, returnSoloBattleWaveStartData.PoisonTimePlayer1);
				}
				SetStackInReturnSoloBattle(StatusAilment.Poison, returnSoloBattleWaveStartData.PoisonStackPlayer1, returnSoloBattleWaveStartData.PoisonResistPlayer1, returnSoloBattleWaveStartData.PoisonCountPlayer1);
				if (returnSoloBattleWaveStartData.HasParalysisPlayer1)
				{
					SetStatusAilment(StatusAilment.Paralysis, returnSoloBattleWaveStartData.ParalysisTimePlayer1);
				}
				SetStackInReturnSoloBattle(StatusAilment.Paralysis, returnSoloBattleWaveStartData.ParalysisStackPlayer1, returnSoloBattleWaveStartData.ParalysisResistPlayer1, returnSoloBattleWaveStartData.ParalysisCountPlayer1);
				if (returnSoloBattleWaveStartData.HasFreezePlayer1)
				{
					SetStatusAilment(StatusAilment.Freeze, returnSoloBattleWaveStartData.FreezeTimePlayer1);
				}
				SetStackInReturnSoloBattle(StatusAilment.Freeze, returnSoloBattleWaveStartData.FreezeStackPlayer1, returnSoloBattleWaveStartData.FreezeResistPlayer1, returnSoloBattleWaveStartData.FreezeCountPlayer1);
				if (returnSoloBattleWaveStartData.HasBurnPlayer1)
				{
					SetStatusAilment(StatusAilment.Burn, returnSoloBattleWaveStartData.BurnTimePlayer1);
				}
				SetStackInReturnSoloBattle(StatusAilment.Burn, returnSoloBattleWaveStartData.BurnStackPlayer1, returnSoloBattleWaveStartData.BurnResistPlayer1, returnSoloBattleWaveStartData.BurnCountPlayer1);
				if (returnSoloBattleWaveStartData.HasFeatherPlayer1)
				{
					SetStatusAilment(StatusAilment.Feather, returnSoloBattleWaveStartData.FeatherTimePlayer1);
				}
				SetStackInReturnSoloBattle(StatusAilment.Feather, returnSoloBattleWaveStartData.FeatherStackPlayer1, returnSoloBattleWaveStartData.FeatherResistPlayer1, returnSoloBattleWaveStartData.FeatherCountPlayer1);
				if (returnSoloBattleWaveStartData.HasCursePlayer1)
				{
					SetStatusAilment(StatusAilment.Curse, returnSoloBattleWaveStartData.CurseTimePlayer1);
				}
				SetStackInReturnSoloBattle(StatusAilment.Curse, returnSoloBattleWaveStartData.CurseStackPlayer1, returnSoloBattleWaveStartData.CurseResistPlayer1, returnSoloBattleWaveStartData.CurseCountPlayer1);
				if (returnSoloBattleWaveStartData.HasSilencePlayer1)
				{
					SetStatusAilment(StatusAilment.Silence, returnSoloBattleWaveStartData.SilenceTimePlayer1);
				}
				SetStackInReturnSoloBattle(StatusAilment.Silence, returnSoloBattleWaveStartData.SilenceStackPlayer1, returnSoloBattleWaveStartData.SilenceResistPlayer1, returnSoloBattleWaveStartData.SilenceCountPlayer1);
				break;
			// Player 2 runs the same steps as player 1, reading the Player2 fields.
			case 2:
				remainHP = returnSoloBattleEverySecondData.Player2HP;
				actor.CurrentUltCharge = returnSoloBattleWaveStartData.UltGaugePlayer2;
				((AllyActor)actor).GetSoulCrystalNum = returnSoloBattleWaveStartData.SoulCrystalCount;
				((AllyActor)actor).GreenEngramNum = returnSoloBattleWaveStartData.Rarity1ItemCount;
				((AllyActor)actor).BlueEngramNum = returnSoloBattleWaveStartData.Rarity2ItemCount;
				((AllyActor)actor).GoldEngramNum = returnSoloBattleWaveStartData.Rarity3ItemCount;
				// As for player 1, the dead flag forces HP to 0 after the saved HP was copied.
				if (returnSoloBattleEverySecondData.IsPlayer2Dead)
				{
					remainHP = 0;
				}
				actor.Skill.RecastInReturnSoloBattle(3, returnSoloBattleWaveStartData.Hissatsu1RemainRecastTimePlayer2);
				actor.Skill.RecastInReturnSoloBattle(4, returnSoloBattleWaveStartData.Hissatsu2RemainRecastTimePlayer2);
				actor.Skill.RecastInReturnSoloBattle(5, returnSoloBattleWaveStartData.Hissatsu3RemainRecastTimePlayer2);
				actor.Skill.RecastInReturnSoloBattle(6, returnSoloBattleWaveStartData.Hissatsu4RemainRecastTimePlayer2);
				actor.Skill.RecastInReturnSoloBattle(-1, returnSoloBattleWaveStartData.JobSkillRemainRecastTimePlayer2);
				actor.Skill.RecastInReturnSoloBattle(BattleModulus.WeaponSkillIndex, returnSoloBattleWaveStartData.WeaponSkillRemainRecastTimePlayer2);
				actor.Status.SetReturnSoloBattleWeaponSkillNum(returnSoloBattleWaveStartData.WeaponRemainNumPlayer2);
				if (returnSoloBattleWaveStartData.HasAgiBoostPlayer2)
				{
					SetStatusChange(StatusChanges.AgiBoost, returnSoloBattleWaveStartData.AgiBoostTimePlayer2, returnSoloBattleWaveStartData.AgiBoostValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasHastePlayer2)
				{
					SetStatusChange(StatusChanges.Haste, returnSoloBattleWaveStartData.HasteTimePlayer2, returnSoloBattleWaveStartData.HasteValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasInvinciblePlayer2)
				{
					SetStatusChange(StatusChanges.Invincible, returnSoloBattleWaveStartData.InvincibleTimePlayer2, returnSoloBattleWaveStartData.InvincibleValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasFireBoostPlayer2)
				{
					SetStatusChange(StatusChanges.FireBoost, returnSoloBattleWaveStartData.FireBoostTimePlayer2, returnSoloBattleWaveStartData.FireBoostValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasWaterBoostPlayer2)
				{
					SetStatusChange(StatusChanges.WaterBoost, returnSoloBattleWaveStartData.WaterBoostTimePlayer2, returnSoloBattleWaveStartData.WaterBoostValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasEarthBoostPlayer2)
				{
					SetStatusChange(StatusChanges.EarthBoost, returnSoloBattleWaveStartData.EarthBoostTimePlayer2, returnSoloBattleWaveStartData.EarthBoostValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasLightBoostPlayer2)
				{
					SetStatusChange(StatusChanges.LightBoost, returnSoloBattleWaveStartData.LightBoostTimePlayer2, returnSoloBattleWaveStartData.LightBoostValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasDarkBoostPlayer2)
				{
					SetStatusChange(StatusChanges.DarkBoost, returnSoloBattleWaveStartData.DarkBoostTimePlayer2, returnSoloBattleWaveStartData.DarkBoostValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasFireResistPlayer2)
				{
					SetStatusChange(StatusChanges.FireResist, returnSoloBattleWaveStartData.FireResistTimePlayer2, returnSoloBattleWaveStartData.FireResistValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasWaterResistPlayer2)
				{
					SetStatusChange(StatusChanges.WaterResist, returnSoloBattleWaveStartData.WaterResistTimePlayer2, returnSoloBattleWaveStartData.WaterResistValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasEarthResistPlayer2)
				{
					SetStatusChange(StatusChanges.EarthResist, returnSoloBattleWaveStartData.EarthResistTimePlayer2, returnSoloBattleWaveStartData.EarthResistValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasLightResistPlayer2)
				{
					SetStatusChange(StatusChanges.LightResist, returnSoloBattleWaveStartData.LightResistTimePlayer2, returnSoloBattleWaveStartData.LightResistValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasDarkResistPlayer2)
				{
					SetStatusChange(StatusChanges.DarkResist, returnSoloBattleWaveStartData.DarkResistTimePlayer2, returnSoloBattleWaveStartData.DarkResistValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasEnchantPoisonPlayer2)
				{
					SetStatusChange(StatusChanges.EnchantPoison, returnSoloBattleWaveStartData.EnchantPoisonTimePlayer2, returnSoloBattleWaveStartData.EnchantPoisonValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasEnchantParalysisPlayer2)
				{
					SetStatusChange(StatusChanges.EnchantParalysis, returnSoloBattleWaveStartData.EnchantParalysisTimePlayer2, returnSoloBattleWaveStartData.EnchantParalysisValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasEnchantRustPlayer2)
				{
					SetStatusChange(StatusChanges.EnchantRust, returnSoloBattleWaveStartData.EnchantRustTimePlayer2, returnSoloBattleWaveStartData.EnchantRustValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasRegeneratePlayer2)
				{
					SetStatusChange(StatusChanges.Regenerate, returnSoloBattleWaveStartData.RegenerateTimePlayer2, returnSoloBattleWaveStartData.RegenerateValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasBerserkPlayer2)
				{
					SetStatusChange(StatusChanges.Berserk, returnSoloBattleWaveStartData.BerserkTimePlayer2, returnSoloBattleWaveStartData.BerserkValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasConcentratePlayer2)
				{
					SetStatusChange(StatusChanges.Concentrate, returnSoloBattleWaveStartData.ConcentrateTimePlayer2, returnSoloBattleWaveStartData.ConcentrateValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasResistPoisonPlayer2)
				{
					SetStatusChange(StatusChanges.ResistPoison, returnSoloBattleWaveStartData.ResistPoisonTimePlayer2, returnSoloBattleWaveStartData.ResistPoisonValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasResistParalysisPlayer2)
				{
					SetStatusChange(StatusChanges.ResistParalysis, returnSoloBattleWaveStartData.ResistParalysisTimePlayer2, returnSoloBattleWaveStartData.ResistParalysisValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasResistFreezePlayer2)
				{
					SetStatusChange(StatusChanges.ResistFreeze, returnSoloBattleWaveStartData.ResistFreezeTimePlayer2, returnSoloBattleWaveStartData.ResistFreezeValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasResistBurnPlayer2)
				{
					SetStatusChange(StatusChanges.ResistBurn, returnSoloBattleWaveStartData.ResistBurnTimePlayer2, returnSoloBattleWaveStartData.ResistBurnValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasResistFeatherPlayer2)
				{
					SetStatusChange(StatusChanges.ResistFeather, returnSoloBattleWaveStartData.ResistFeatherTimePlayer2, returnSoloBattleWaveStartData.ResistFeatherValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasResistCursePlayer2)
				{
					SetStatusChange(StatusChanges.ResistCurse, returnSoloBattleWaveStartData.ResistCurseTimePlayer2, returnSoloBattleWaveStartData.ResistCurseValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasResistSilencePlayer2)
				{
					SetStatusChange(StatusChanges.ResistSilence, returnSoloBattleWaveStartData.ResistSilenceTimePlayer2, returnSoloBattleWaveStartData.ResistSilenceValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasAtkBoostPlayer2)
				{
					SetStatusChange(StatusChanges.AtkBoost, returnSoloBattleWaveStartData.AtkBoostTimePlayer2, returnSoloBattleWaveStartData.AtkBoostValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasCutDamagePlayer2)
				{
					SetStatusChange(StatusChanges.CutDamage, returnSoloBattleWaveStartData.CutDamageTimePlayer2, returnSoloBattleWaveStartData.CutDamageValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasBreakBoostPlayer2)
				{
					SetStatusChange(StatusChanges.BreakBoost, returnSoloBattleWaveStartData.BreakBoostTimePlayer2, returnSoloBattleWaveStartData.BreakBoostValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasGutsPlayer2)
				{
					SetStatusChange(StatusChanges.Guts, returnSoloBattleWaveStartData.GutsTimePlayer2, returnSoloBattleWaveStartData.GutsValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasNoCoolDownPlayer2)
				{
					SetStatusChange(StatusChanges.NoCoolDown, returnSoloBattleWaveStartData.NoCoolDownTimePlayer2, returnSoloBattleWaveStartData.NoCoolDownValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasCastBoostPlayer2)
				{
					SetStatusChange(StatusChanges.CastBoost, returnSoloBattleWaveStartData.CastBoostTimePlayer2, returnSoloBattleWaveStartData.CastBoostValuePlayer2);
				}
				if (returnSoloBattleWaveStartData.HasNewBerserkPlayer2)
				{
					SetStatusChange(StatusChanges.NewBerserk, returnSoloBattleWaveStartData.NewBerserkTimePlayer2, returnSoloBattleWaveStartData.NewBerserkValuePlayer2);
				}
				// Player 2 ailment stacks are restored whether or not the ailment was active.
				if (returnSoloBattleWaveStartData.HasPoisonPlayer2)
				{
					SetStatusAilment(StatusAilment.Poison, returnSoloBattleWaveStartData.PoisonTimePlayer2);
				}
				SetStackInReturnSoloBattle(StatusAilment.Poison, returnSoloBattleWaveStartData.PoisonStackPlayer2, returnSoloBattleWaveStartData.PoisonResistPlayer2, returnSoloBattleWaveStartData.PoisonCountPlayer2);
				if (returnSoloBattleWaveStartData.HasParalysisPlayer2)
				{
					SetStatusAilment(StatusAilment.Paralysis, returnSoloBattleWaveStartData.ParalysisTimePlayer2);
				}
				SetStackInReturnSoloBattle(StatusAilment.Paralysis, returnSoloBattleWaveStartData.ParalysisStackPlayer2, returnSoloBattleWaveStartData.ParalysisResistPlayer2, returnSoloBattleWaveStartData.ParalysisCountPlayer2);
				if (returnSoloBattleWaveStartData.HasFreezePlayer2)
				{
					SetStatusAilment(StatusAilment.Freeze, returnSoloBattleWaveStartData.FreezeTimePlayer2);
				}
				SetStackInReturnSoloBattle(StatusAilment.Freeze, returnSoloBattleWaveStartData.FreezeStackPlayer2, returnSoloBattleWaveStartData.FreezeResistPlayer2, returnSoloBattleWaveStartData.FreezeCountPlayer2);
				if (returnSoloBattleWaveStartData.HasBurnPlayer2)
				{
					SetStatusAilment(StatusAilment.Burn, returnSoloBattleWaveStartData.BurnTimePlayer2);
				}
				SetStackInReturnSoloBattle(StatusAilment.Burn, returnSoloBattleWaveStartData.BurnStackPlayer2, returnSoloBattleWaveStartData.BurnResistPlayer2, returnSoloBattleWaveStartData.BurnCountPlayer2);
				if (returnSoloBattleWaveStartData.HasFeatherPlayer2)
				{
					SetStatusAilment(StatusAilment.Feather, returnSoloBattleWaveStartData.FeatherTimePlayer2);
				}
				SetStackInReturnSoloBattle(StatusAilment.Feather, returnSoloBattleWaveStartData.FeatherStackPlayer2, returnSoloBattleWaveStartData.FeatherResistPlayer2, returnSoloBattleWaveStartData.FeatherCountPlayer2);
				if (returnSoloBattleWaveStartData.HasCursePlayer2)
				{
					SetStatusAilment(StatusAilment.Curse, returnSoloBattleWaveStartData.CurseTimePlayer2);
				}
				SetStackInReturnSoloBattle(StatusAilment.Curse, returnSoloBattleWaveStartData.CurseStackPlayer2, returnSoloBattleWaveStartData.CurseResistPlayer2, returnSoloBattleWaveStartData.CurseCountPlayer2);
				if (returnSoloBattleWaveStartData.HasSilencePlayer2)
				{
					SetStatusAilment(StatusAilment.Silence, returnSoloBattleWaveStartData.SilenceTimePlayer2);
				}
				SetStackInReturnSoloBattle(StatusAilment.Silence, returnSoloBattleWaveStartData.SilenceStackPlayer2, returnSoloBattleWaveStartData.SilenceResistPlayer2, returnSoloBattleWaveStartData.SilenceCountPlayer2);
				break;
			// Player 3 runs the same steps, reading the Player3 fields.
			case 3:
				remainHP = returnSoloBattleEverySecondData.Player3HP;
				actor.CurrentUltCharge = returnSoloBattleWaveStartData.UltGaugePlayer3;
				((AllyActor)actor).GetSoulCrystalNum = returnSoloBattleWaveStartData.SoulCrystalCount;
				((AllyActor)actor).GreenEngramNum = returnSoloBattleWaveStartData.Rarity1ItemCount;
				((AllyActor)actor).BlueEngramNum = returnSoloBattleWaveStartData.Rarity2ItemCount;
				((AllyActor)actor).GoldEngramNum = returnSoloBattleWaveStartData.Rarity3ItemCount;
				// The Player3 dead flag overrides the copied HP with 0.
				if (returnSoloBattleEverySecondData.IsPlayer3Dead)
				{
					remainHP = 0;
				}
				actor.Skill.RecastInReturnSoloBattle(3, returnSoloBattleWaveStartData.Hissatsu1RemainRecastTimePlayer3);
				actor.Skill.RecastInReturnSoloBattle(4, returnSoloBattleWaveStartData.Hissatsu2RemainRecastTimePlayer3);
				actor.Skill.RecastInReturnSoloBattle(5, returnSoloBattleWaveStartData.Hissatsu3RemainRecastTimePlayer3);
				actor.Skill.RecastInReturnSoloBattle(6, returnSoloBattleWaveStartData.Hissatsu4RemainRecastTimePlayer3);
				actor.Skill.RecastInReturnSoloBattle(-1, returnSoloBattleWaveStartData.JobSkillRemainRecastTimePlayer3);
				actor.Skill.RecastInReturnSoloBattle(BattleModulus.WeaponSkillIndex, returnSoloBattleWaveStartData.WeaponSkillRemainRecastTimePlayer3);
				actor.Status.SetReturnSoloBattleWeaponSkillNum(returnSoloBattleWaveStartData.WeaponRemainNumPlayer3);
				if (returnSoloBattleWaveStartData.HasAgiBoostPlayer3)
				{
					SetStatusChange(StatusChanges.AgiBoost, returnSoloBattleWaveStartData.AgiBoostTimePlayer3, returnSoloBattleWaveStartData.AgiBoostValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasHastePlayer3)
				{
					SetStatusChange(StatusChanges.Haste, returnSoloBattleWaveStartData.HasteTimePlayer3, returnSoloBattleWaveStartData.HasteValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasInvinciblePlayer3)
				{
					SetStatusChange(StatusChanges.Invincible, returnSoloBattleWaveStartData.InvincibleTimePlayer3, returnSoloBattleWaveStartData.InvincibleValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasFireBoostPlayer3)
				{
					SetStatusChange(StatusChanges.FireBoost, returnSoloBattleWaveStartData.FireBoostTimePlayer3, returnSoloBattleWaveStartData.FireBoostValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasWaterBoostPlayer3)
				{
					SetStatusChange(StatusChanges.WaterBoost, returnSoloBattleWaveStartData.WaterBoostTimePlayer3, returnSoloBattleWaveStartData.WaterBoostValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasEarthBoostPlayer3)
				{
					SetStatusChange(StatusChanges.EarthBoost, returnSoloBattleWaveStartData.EarthBoostTimePlayer3, returnSoloBattleWaveStartData.EarthBoostValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasLightBoostPlayer3)
				{
					SetStatusChange(StatusChanges.LightBoost, returnSoloBattleWaveStartData.LightBoostTimePlayer3, returnSoloBattleWaveStartData.LightBoostValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasDarkBoostPlayer3)
				{
					SetStatusChange(StatusChanges.DarkBoost, returnSoloBattleWaveStartData.DarkBoostTimePlayer3, returnSoloBattleWaveStartData.DarkBoostValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasFireResistPlayer3)
				{
					SetStatusChange(StatusChanges.FireResist, returnSoloBattleWaveStartData.FireResistTimePlayer3, returnSoloBattleWaveStartData.FireResistValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasWaterResistPlayer3)
				{
					SetStatusChange(StatusChanges.WaterResist, returnSoloBattleWaveStartData.WaterResistTimePlayer3, returnSoloBattleWaveStartData.WaterResistValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasEarthResistPlayer3)
				{
					SetStatusChange(StatusChanges.EarthResist, returnSoloBattleWaveStartData.EarthResistTimePlayer3, returnSoloBattleWaveStartData.EarthResistValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasLightResistPlayer3)
				{
					SetStatusChange(StatusChanges.LightResist, returnSoloBattleWaveStartData.LightResistTimePlayer3, returnSoloBattleWaveStartData.LightResistValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasDarkResistPlayer3)
				{
					SetStatusChange(StatusChanges.DarkResist, returnSoloBattleWaveStartData.DarkResistTimePlayer3, returnSoloBattleWaveStartData.DarkResistValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasEnchantPoisonPlayer3)
				{
					SetStatusChange(StatusChanges.EnchantPoison, returnSoloBattleWaveStartData.EnchantPoisonTimePlayer3, returnSoloBattleWaveStartData.EnchantPoisonValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasEnchantParalysisPlayer3)
				{
					SetStatusChange(StatusChanges.EnchantParalysis, returnSoloBattleWaveStartData.EnchantParalysisTimePlayer3, returnSoloBattleWaveStartData.EnchantParalysisValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasEnchantRustPlayer3)
				{
					SetStatusChange(StatusChanges.EnchantRust, returnSoloBattleWaveStartData.EnchantRustTimePlayer3, returnSoloBattleWaveStartData.EnchantRustValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasRegeneratePlayer3)
				{
					SetStatusChange(StatusChanges.Regenerate, returnSoloBattleWaveStartData.RegenerateTimePlayer3, returnSoloBattleWaveStartData.RegenerateValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasBerserkPlayer3)
				{
					SetStatusChange(StatusChanges.Berserk, returnSoloBattleWaveStartData.BerserkTimePlayer3, returnSoloBattleWaveStartData.BerserkValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasConcentratePlayer3)
				{
					SetStatusChange(StatusChanges.Concentrate, returnSoloBattleWaveStartData.ConcentrateTimePlayer3, returnSoloBattleWaveStartData.ConcentrateValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasResistPoisonPlayer3)
				{
					SetStatusChange(StatusChanges.ResistPoison, returnSoloBattleWaveStartData.ResistPoisonTimePlayer3, returnSoloBattleWaveStartData.ResistPoisonValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasResistParalysisPlayer3)
				{
					SetStatusChange(StatusChanges.ResistParalysis, returnSoloBattleWaveStartData.ResistParalysisTimePlayer3, returnSoloBattleWaveStartData.ResistParalysisValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasResistFreezePlayer3)
				{
					SetStatusChange(StatusChanges.ResistFreeze, returnSoloBattleWaveStartData.ResistFreezeTimePlayer3, returnSoloBattleWaveStartData.ResistFreezeValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasResistBurnPlayer3)
				{
					SetStatusChange(StatusChanges.ResistBurn, returnSoloBattleWaveStartData.ResistBurnTimePlayer3, returnSoloBattleWaveStartData.ResistBurnValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasResistFeatherPlayer3)
				{
					SetStatusChange(StatusChanges.ResistFeather, returnSoloBattleWaveStartData.ResistFeatherTimePlayer3, returnSoloBattleWaveStartData.ResistFeatherValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasResistCursePlayer3)
				{
					SetStatusChange(StatusChanges.ResistCurse, returnSoloBattleWaveStartData.ResistCurseTimePlayer3, returnSoloBattleWaveStartData.ResistCurseValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasResistSilencePlayer3)
				{
					SetStatusChange(StatusChanges.ResistSilence, returnSoloBattleWaveStartData.ResistSilenceTimePlayer3, returnSoloBattleWaveStartData.ResistSilenceValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasAtkBoostPlayer3)
				{
					SetStatusChange(StatusChanges.AtkBoost, returnSoloBattleWaveStartData.AtkBoostTimePlayer3, returnSoloBattleWaveStartData.AtkBoostValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasCutDamagePlayer3)
				{
					SetStatusChange(StatusChanges.CutDamage, returnSoloBattleWaveStartData.CutDamageTimePlayer3, returnSoloBattleWaveStartData.CutDamageValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasBreakBoostPlayer3)
				{
					SetStatusChange(StatusChanges.BreakBoost, returnSoloBattleWaveStartData.BreakBoostTimePlayer3, returnSoloBattleWaveStartData.BreakBoostValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasGutsPlayer3)
				{
					SetStatusChange(StatusChanges.Guts, returnSoloBattleWaveStartData.GutsTimePlayer3, returnSoloBattleWaveStartData.GutsValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasNoCoolDownPlayer3)
				{
					SetStatusChange(StatusChanges.NoCoolDown, returnSoloBattleWaveStartData.NoCoolDownTimePlayer3, returnSoloBattleWaveStartData.NoCoolDownValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasCastBoostPlayer3)
				{
					SetStatusChange(StatusChanges.CastBoost, returnSoloBattleWaveStartData.CastBoostTimePlayer3, returnSoloBattleWaveStartData.CastBoostValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasNewBerserkPlayer3)
				{
					SetStatusChange(StatusChanges.NewBerserk, returnSoloBattleWaveStartData.NewBerserkTimePlayer3, returnSoloBattleWaveStartData.NewBerserkValuePlayer3);
				}
				if (returnSoloBattleWaveStartData.HasPoisonPlayer3)
				{
					SetStatusAilment(StatusAilment.Poison, returnSoloBattleWaveStartData.PoisonTimePlayer3);
				}
				SetStackInReturnSoloBattle(StatusAilment.Poison, returnSoloBattleWaveStartData.PoisonStackPlayer3, returnSoloBattleWaveStartData.PoisonResistPlayer3, returnSoloBattleWaveStartData.PoisonCountPlayer3);
				if (returnSoloBattleWaveStartData.HasParalysisPlayer3)
				{
					SetStatusAilment(StatusAilment.Paralysis, returnSoloBattleWaveStartData.ParalysisTimePlayer3);
				}
				SetStackInReturnSoloBattle(StatusAilment.Paralysis, returnSoloBattleWaveStartData.ParalysisStackPlayer3, returnSoloBattleWaveStartData.ParalysisResistPlayer3, returnSoloBattleWaveStartData.ParalysisCountPlayer3);
				if (returnSoloBattleWaveStartData.HasFreezePlayer3)
				{
					SetStatusAilment(StatusAilment.Freeze, returnSoloBattleWaveStartData.FreezeTimePlayer3);
				}
				SetStackInReturnSoloBattle(StatusAilment.Freeze, returnSoloBattleWaveStartData.FreezeStackPlayer3, returnSoloBattleWaveStartData.FreezeResistPlayer3, returnSoloBattleWaveStartData.FreezeCountPlayer3);
				if (returnSoloBattleWaveStartData.HasBurnPlayer3)
				{
					SetStatusAilment(StatusAilment.Burn, returnSoloBattleWaveStartData.BurnTimePlayer3);
				}
				SetStackInReturnSoloBattle(StatusAilment.Burn, returnSoloBattleWaveStartData.BurnStackPlayer3, returnSoloBattleWaveStartData.BurnResistPlayer3, returnSoloBattleWaveStartData.BurnCountPlayer3);
				if (returnSoloBattleWaveStartData.HasFeatherPlayer3)
				{
					SetStatusAilment(StatusAilment.Feather, returnSoloBattleWaveStartData.FeatherTimePlayer3);
				}
				SetStackInReturnSoloBattle(StatusAilment.Feather, returnSoloBattleWaveStartData.FeatherStackPlayer3, returnSoloBattleWaveStartData.FeatherResistPlayer3, returnSoloBattleWaveStartData.FeatherCountPlayer3);
				if (returnSoloBattleWaveStartData.HasCursePlayer3)
				{
					SetStatusAilment(StatusAilment.Curse, returnSoloBattleWaveStartData.CurseTimePlayer3);
				}
				SetStackInReturnSoloBattle(StatusAilment.Curse, returnSoloBattleWaveStartData.CurseStackPlayer3, returnSoloBattleWaveStartData.CurseResistPlayer3, returnSoloBattleWaveStartData.CurseCountPlayer3);
				if (returnSoloBattleWaveStartData.HasSilencePlayer3)
				{
					SetStatusAilment(StatusAilment.Silence, returnSoloBattleWaveStartData.SilenceTimePlayer3);
				}
				SetStackInReturnSoloBattle(StatusAilment.Silence, returnSoloBattleWaveStartData.SilenceStackPlayer3, returnSoloBattleWaveStartData.SilenceResistPlayer3, returnSoloBattleWaveStartData.SilenceCountPlayer3);
				break;
			// Player 4 runs the same steps, reading the Player4 fields.
			case 4:
				remainHP = returnSoloBattleEverySecondData.Player4HP;
				actor.CurrentUltCharge = returnSoloBattleWaveStartData.UltGaugePlayer4;
				((AllyActor)actor).GetSoulCrystalNum = returnSoloBattleWaveStartData.SoulCrystalCount;
				((AllyActor)actor).GreenEngramNum = returnSoloBattleWaveStartData.Rarity1ItemCount;
				((AllyActor)actor).BlueEngramNum = returnSoloBattleWaveStartData.Rarity2ItemCount;
				((AllyActor)actor).GoldEngramNum = returnSoloBattleWaveStartData.Rarity3ItemCount;
				// The Player4 dead flag overrides the copied HP with 0.
				if (returnSoloBattleEverySecondData.IsPlayer4Dead)
				{
					remainHP = 0;
				}
				actor.Skill.RecastInReturnSoloBattle(3, returnSoloBattleWaveStartData.Hissatsu1RemainRecastTimePlayer4);
				actor.Skill.RecastInReturnSoloBattle(4, returnSoloBattleWaveStartData.Hissatsu2RemainRecastTimePlayer4);
				actor.Skill.RecastInReturnSoloBattle(5, returnSoloBattleWaveStartData.Hissatsu3RemainRecastTimePlayer4);
				actor.Skill.RecastInReturnSoloBattle(6, returnSoloBattleWaveStartData.Hissatsu4RemainRecastTimePlayer4);
				actor.Skill.RecastInReturnSoloBattle(-1, returnSoloBattleWaveStartData.JobSkillRemainRecastTimePlayer4);
				actor.Skill.RecastInReturnSoloBattle(BattleModulus.WeaponSkillIndex, returnSoloBattleWaveStartData.WeaponSkillRemainRecastTimePlayer4);
				actor.Status.SetReturnSoloBattleWeaponSkillNum(returnSoloBattleWaveStartData.WeaponRemainNumPlayer4);
				if (returnSoloBattleWaveStartData.HasAgiBoostPlayer4)
				{
					SetStatusChange(StatusChanges.AgiBoost, returnSoloBattleWaveStartData.AgiBoostTimePlayer4, returnSoloBattleWaveStartData.AgiBoostValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasHastePlayer4)
				{
					SetStatusChange(StatusChanges.Haste, returnSoloBattleWaveStartData.HasteTimePlayer4, returnSoloBattleWaveStartData.HasteValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasInvinciblePlayer4)
				{
					SetStatusChange(StatusChanges.Invincible, returnSoloBattleWaveStartData.InvincibleTimePlayer4, returnSoloBattleWaveStartData.InvincibleValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasFireBoostPlayer4)
				{
					SetStatusChange(StatusChanges.FireBoost, returnSoloBattleWaveStartData.FireBoostTimePlayer4, returnSoloBattleWaveStartData.FireBoostValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasWaterBoostPlayer4)
				{
					SetStatusChange(StatusChanges.WaterBoost, returnSoloBattleWaveStartData.WaterBoostTimePlayer4, returnSoloBattleWaveStartData.WaterBoostValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasEarthBoostPlayer4)
				{
					SetStatusChange(StatusChanges.EarthBoost, returnSoloBattleWaveStartData.EarthBoostTimePlayer4, returnSoloBattleWaveStartData.EarthBoostValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasLightBoostPlayer4)
				{
					SetStatusChange(StatusChanges.LightBoost, returnSoloBattleWaveStartData.LightBoostTimePlayer4, returnSoloBattleWaveStartData.LightBoostValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasDarkBoostPlayer4)
				{
					SetStatusChange(StatusChanges.DarkBoost, returnSoloBattleWaveStartData.DarkBoostTimePlayer4, returnSoloBattleWaveStartData.DarkBoostValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasFireResistPlayer4)
				{
					SetStatusChange(StatusChanges.FireResist, returnSoloBattleWaveStartData.FireResistTimePlayer4, returnSoloBattleWaveStartData.FireResistValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasWaterResistPlayer4)
				{
					SetStatusChange(StatusChanges.WaterResist, returnSoloBattleWaveStartData.WaterResistTimePlayer4, returnSoloBattleWaveStartData.WaterResistValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasEarthResistPlayer4)
				{
					SetStatusChange(StatusChanges.EarthResist, returnSoloBattleWaveStartData.EarthResistTimePlayer4, returnSoloBattleWaveStartData.EarthResistValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasLightResistPlayer4)
				{
					SetStatusChange(StatusChanges.LightResist, returnSoloBattleWaveStartData.LightResistTimePlayer4, returnSoloBattleWaveStartData.LightResistValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasDarkResistPlayer4)
				{
					SetStatusChange(StatusChanges.DarkResist, returnSoloBattleWaveStartData.DarkResistTimePlayer4, returnSoloBattleWaveStartData.DarkResistValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasEnchantPoisonPlayer4)
				{
					SetStatusChange(StatusChanges.EnchantPoison, returnSoloBattleWaveStartData.EnchantPoisonTimePlayer4, returnSoloBattleWaveStartData.EnchantPoisonValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasEnchantParalysisPlayer4)
				{
					SetStatusChange(StatusChanges.EnchantParalysis, returnSoloBattleWaveStartData.EnchantParalysisTimePlayer4, returnSoloBattleWaveStartData.EnchantParalysisValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasEnchantRustPlayer4)
				{
					SetStatusChange(StatusChanges.EnchantRust, returnSoloBattleWaveStartData.EnchantRustTimePlayer4, returnSoloBattleWaveStartData.EnchantRustValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasRegeneratePlayer4)
				{
					SetStatusChange(StatusChanges.Regenerate, returnSoloBattleWaveStartData.RegenerateTimePlayer4, returnSoloBattleWaveStartData.RegenerateValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasBerserkPlayer4)
				{
					SetStatusChange(StatusChanges.Berserk, returnSoloBattleWaveStartData.BerserkTimePlayer4, returnSoloBattleWaveStartData.BerserkValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasConcentratePlayer4)
				{
					SetStatusChange(StatusChanges.Concentrate, returnSoloBattleWaveStartData.ConcentrateTimePlayer4, returnSoloBattleWaveStartData.ConcentrateValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasResistPoisonPlayer4)
				{
					SetStatusChange(StatusChanges.ResistPoison, returnSoloBattleWaveStartData.ResistPoisonTimePlayer4, returnSoloBattleWaveStartData.ResistPoisonValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasResistParalysisPlayer4)
				{
					SetStatusChange(StatusChanges.ResistParalysis, returnSoloBattleWaveStartData.ResistParalysisTimePlayer4, returnSoloBattleWaveStartData.ResistParalysisValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasResistFreezePlayer4)
				{
					SetStatusChange(StatusChanges.ResistFreeze, returnSoloBattleWaveStartData.ResistFreezeTimePlayer4, returnSoloBattleWaveStartData.ResistFreezeValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasResistBurnPlayer4)
				{
					SetStatusChange(StatusChanges.ResistBurn, returnSoloBattleWaveStartData.ResistBurnTimePlayer4, returnSoloBattleWaveStartData.ResistBurnValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasResistFeatherPlayer4)
				{
					SetStatusChange(StatusChanges.ResistFeather, returnSoloBattleWaveStartData.ResistFeatherTimePlayer4, returnSoloBattleWaveStartData.ResistFeatherValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasResistCursePlayer4)
				{
					SetStatusChange(StatusChanges.ResistCurse, returnSoloBattleWaveStartData.ResistCurseTimePlayer4, returnSoloBattleWaveStartData.ResistCurseValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasResistSilencePlayer4)
				{
					SetStatusChange(StatusChanges.ResistSilence, returnSoloBattleWaveStartData.ResistSilenceTimePlayer4, returnSoloBattleWaveStartData.ResistSilenceValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasAtkBoostPlayer4)
				{
					SetStatusChange(StatusChanges.AtkBoost, returnSoloBattleWaveStartData.AtkBoostTimePlayer4, returnSoloBattleWaveStartData.AtkBoostValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasCutDamagePlayer4)
				{
					SetStatusChange(StatusChanges.CutDamage, returnSoloBattleWaveStartData.CutDamageTimePlayer4, returnSoloBattleWaveStartData.CutDamageValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasBreakBoostPlayer4)
				{
					SetStatusChange(StatusChanges.BreakBoost, returnSoloBattleWaveStartData.BreakBoostTimePlayer4, returnSoloBattleWaveStartData.BreakBoostValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasGutsPlayer4)
				{
					SetStatusChange(StatusChanges.Guts, returnSoloBattleWaveStartData.GutsTimePlayer4, returnSoloBattleWaveStartData.GutsValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasNoCoolDownPlayer4)
				{
					SetStatusChange(StatusChanges.NoCoolDown, returnSoloBattleWaveStartData.NoCoolDownTimePlayer4, returnSoloBattleWaveStartData.NoCoolDownValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasCastBoostPlayer4)
				{
					SetStatusChange(StatusChanges.CastBoost, returnSoloBattleWaveStartData.CastBoostTimePlayer4, returnSoloBattleWaveStartData.CastBoostValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasNewBerserkPlayer4)
				{
					SetStatusChange(StatusChanges.NewBerserk, returnSoloBattleWaveStartData.NewBerserkTimePlayer4, returnSoloBattleWaveStartData.NewBerserkValuePlayer4);
				}
				if (returnSoloBattleWaveStartData.HasPoisonPlayer4)
				{
					SetStatusAilment(StatusAilment.Poison, returnSoloBattleWaveStartData.PoisonTimePlayer4);
				}
				SetStackInReturnSoloBattle(StatusAilment.Poison, returnSoloBattleWaveStartData.PoisonStackPlayer4, returnSoloBattleWaveStartData.PoisonResistPlayer4, returnSoloBattleWaveStartData.PoisonCountPlayer4);
				if (returnSoloBattleWaveStartData.HasParalysisPlayer4)
				{
					SetStatusAilment(StatusAilment.Paralysis, returnSoloBattleWaveStartData.ParalysisTimePlayer4);
				}
				SetStackInReturnSoloBattle(StatusAilment.Paralysis, returnSoloBattleWaveStartData.ParalysisStackPlayer4, returnSoloBattleWaveStartData.ParalysisResistPlayer4, returnSoloBattleWaveStartData.ParalysisCountPlayer4);
				if (returnSoloBattleWaveStartData.HasFreezePlayer4)
				{
					SetStatusAilment(StatusAilment.Freeze, returnSoloBattleWaveStartData.FreezeTimePlayer4);
				}
				SetStackInReturnSoloBattle(StatusAilment.Freeze, returnSoloBattleWaveStartData.FreezeStackPlayer4, returnSoloBattleWaveStartData.FreezeResistPlayer4, returnSoloBattleWaveStartData.FreezeCountPlayer4);
				if (returnSoloBattleWaveStartData.HasBurnPlayer4)
				{
					SetStatusAilment(StatusAilment.Burn, returnSoloBattleWaveStartData.BurnTimePlayer4);
				}
				SetStackInReturnSoloBattle(StatusAilment.Burn, returnSoloBattleWaveStartData.BurnStackPlayer4, returnSoloBattleWaveStartData.BurnResistPlayer4, returnSoloBattleWaveStartData.BurnCountPlayer4);
				if (returnSoloBattleWaveStartData.HasFeatherPlayer4)
				{
					SetStatusAilment(StatusAilment.Feather, returnSoloBattleWaveStartData.FeatherTimePlayer4);
				}
				SetStackInReturnSoloBattle(StatusAilment.Feather, returnSoloBattleWaveStartData.FeatherStackPlayer4, returnSoloBattleWaveStartData.FeatherResistPlayer4, returnSoloBattleWaveStartData.FeatherCountPlayer4);
				if (returnSoloBattleWaveStartData.HasCursePlayer4)
				{
					SetStatusAilment(StatusAilment.Curse, returnSoloBattleWaveStartData.CurseTimePlayer4);
				}
				SetStackInReturnSoloBattle(StatusAilment.Curse, returnSoloBattleWaveStartData.CurseStackPlayer4, returnSoloBattleWaveStartData.CurseResistPlayer4, returnSoloBattleWaveStartData.CurseCountPlayer4);
				if (returnSoloBattleWaveStartData.HasSilencePlayer4)
				{
					SetStatusAilment(StatusAilment.Silence, returnSoloBattleWaveStartData.SilenceTimePlayer4);
				}
				SetStackInReturnSoloBattle(StatusAilment.Silence, returnSoloBattleWaveStartData.SilenceStackPlayer4, returnSoloBattleWaveStartData.SilenceResistPlayer4, returnSoloBattleWaveStartData.SilenceCountPlayer4);
				break;
			}
			// Ailments from Blind up to enum value 26 come from the per-player Ailment array
			// instead of named fields. The array index is the enum value minus 12.
			for (StatusAilment statusAilment = StatusAilment.Blind; (int)statusAilment <= 26; statusAilment = (StatusAilment)((int)statusAilment + 1))
			{
				ReturnSoloBattleManager.ReturnSoloBattleWaveStartData.ReturnSoloBattleAilmentData returnSoloBattleAilmentData = returnSoloBattleWaveStartData.Player[playerNumber - 1].Ailment[(int)statusAilment - 12];
				// The ailment is set only when the per-player data marks it active, using its
				// saved remaining time.
				if (returnSoloBattleWaveStartData.Player[playerNumber - 1].GetHasAilment(statusAilment))
				{
					SetStatusAilment(statusAilment, returnSoloBattleAilmentData.Time);
				}
				// As with the named ailments, stack, resist and count are restored even when the
				// ailment is inactive.
				SetStackInReturnSoloBattle(statusAilment, returnSoloBattleAilmentData.Stack, returnSoloBattleAilmentData.Resist, returnSoloBattleAilmentData.Count);
			}
			// Status changes from ResistBlind up to enum value 41 come from the Change array,
			// indexed by enum value minus 38. Only the active ones are set, with their saved time
			// and value.
			for (StatusChanges statusChanges = StatusChanges.ResistBlind; (int)statusChanges <= 41; statusChanges = (StatusChanges)((int)statusChanges + 1))
			{
				ReturnSoloBattleManager.ReturnSoloBattleWaveStartData.ReturnSoloBattleChangeData returnSoloBattleChangeData = returnSoloBattleWaveStartData.Player[playerNumber - 1].Change[(int)statusChanges - 38];
				if (returnSoloBattleWaveStartData.Player[playerNumber - 1].GetHasChange(statusChanges))
				{
					SetStatusChange(statusChanges, returnSoloBattleChangeData.Time, returnSoloBattleChangeData.Value);
				}
			}
		}
	}
}
