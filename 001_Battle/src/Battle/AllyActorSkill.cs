/*
 * Manages an ally actor's skills. SetSkills reads master data to build the command list, the
 * castable list and a per-role grouping of skill IDs, then adds a job or trap skill and any weapon
 * skill. GetCanCastSkillIDs filters the castable list by role and by status. GetSkill maps an ID
 * to a master-data table by comparing it against ID thresholds. RecastUlt and RecastUltCoroutine
 * reset the ult charge and keep the UI slider in step with it. SetSkills must run first, because
 * GetCanCastSkillIDs indexes the Healer, Defender and Buffer lists that SetSkills creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public class AllyActorSkill : ActorSkill
	{
		/// <summary>
		/// Filled in SetSkills. One ID can sit in two lists, e.g. in its SubRole list and also in
		/// Buffer or Healer because of its skill type.
		/// </summary>
		public Dictionary<Role, List<int>> SubRollSkillIDs = new Dictionary<Role, List<int>>();

		/// <summary>
		/// False when there is no actor; otherwise true once charge has reached the recast time.
		/// </summary>
		public bool CanCastUlt
		{
			get
			{
				if (actor == null)
				{
					return false;
				}
				return actor.CurrentUltCharge >= actor.UltRecastTime;
			}
		}

		public override List<int> GetCanCastSkillIDs(Role role = Role.ALL)
		{
			List<int> list;
			// A silenced actor gets an empty list, whatever role was asked for.
			if (actor.Status.HasStatusAilment(StatusAilment.Silence))
			{
				return list = new List<int>();
			}
			// ALL returns the castable skills minus the Healer, Defender and Buffer groups, so
			// those skills only appear when that role is asked for. Example: castable {10, 11,
			// job}, with 11 in Healer, gives {10, job}.
			if (role == Role.ALL)
			{
				list = new List<int>(canCastList);
				foreach (int skillID in SubRollSkillIDs[Role.Healer])
				{
					list.Remove(skillID);
				}
				foreach (int skillID in SubRollSkillIDs[Role.Defender])
				{
					list.Remove(skillID);
				}
				foreach (int skillID in SubRollSkillIDs[Role.Buffer])
				{
					list.Remove(skillID);
				}
			}
			else
			{
				// Any role other than Healer, Defender or Buffer leaves this list empty.
				list = new List<int>();
				if (role == Role.Healer)
				{
					foreach (int skillID in SubRollSkillIDs[Role.Healer])
					{
						if (canCastList.Contains(skillID))
						{
							list.Add(skillID);
						}
					}
				}
				else if (role == Role.Defender)
				{
					foreach (int skillID in SubRollSkillIDs[Role.Defender])
					{
						if (canCastList.Contains(skillID))
						{
							list.Add(skillID);
						}
					}
				}
				else if (role == Role.Buffer)
				{
					foreach (int skillID in SubRollSkillIDs[Role.Buffer])
					{
						if (canCastList.Contains(skillID))
						{
							list.Add(skillID);
						}
					}
				}
			}
			// The weapon skill is in canCastList but is removed from every result here.
			if ((int)actor.Status.WeaponSkillID != 0)
			{
				list.Remove((int)actor.Status.WeaponSkillID);
			}
			return list;
		}

		protected override Skill GetSkill(int skillID)
		{
			// The trap branch only applies to a Ranger and looks up the actor's TrapID rather than
			// skillID. For other jobs, the same ID falls through to the weapon and job checks.
			if (BattleModulus.TrapSkillID <= skillID && actor.Status.Job == Job.Ranger)
			{
				return BattleMasterDataManager.Instance.RangerJobSkillDictionary[actor.Status.TrapID];
			}
			if (BattleModulus.WeaponSkillID <= skillID)
			{
				return BattleMasterDataManager.Instance.WeaponSkillDictionary[actor.UserID][actor.Status.UnitID][skillID];
			}
			if (BattleModulus.JobSkillID <= skillID)
			{
				// The job skill is picked from the actor's Job, not from the passed ID.
				return BattleMasterDataManager.Instance.JobSkillDictionary[(int)(actor.Status.Job + BattleModulus.JobSkillID)];
			}
			// IDs below all thresholds are plain ally skills.
			return BattleMasterDataManager.Instance.AllySkillDictionary[actor.UserID][actor.Status.UnitID][skillID];
		}

		public override Skill GetRangerSkill(int skillID)
		{
			return GetSkill(skillID);
		}

		public override void SetSkills(int unitID)
		{
			// Dictionary.Add throws on a duplicate key, so SetSkills can run only once per
			// instance.
			SubRollSkillIDs.Add(Role.ComboMaker, new List<int>());
			SubRollSkillIDs.Add(Role.MultiAttacker, new List<int>());
			SubRollSkillIDs.Add(Role.Debuffer, new List<int>());
			SubRollSkillIDs.Add(Role.Nuker, new List<int>());
			SubRollSkillIDs.Add(Role.Breaker, new List<int>());
			SubRollSkillIDs.Add(Role.AoE, new List<int>());
			SubRollSkillIDs.Add(Role.Defender, new List<int>());
			SubRollSkillIDs.Add(Role.Pusher, new List<int>());
			SubRollSkillIDs.Add(Role.HateController, new List<int>());
			SubRollSkillIDs.Add(Role.Leaper, new List<int>());
			SubRollSkillIDs.Add(Role.Buffer, new List<int>());
			SubRollSkillIDs.Add(Role.Healer, new List<int>());
			commandList = new List<SkillCommand>();
			IList<int> skillIDs = GetSkillIDs(unitID);
			for (int i = 0; i < skillIDs.Count; i++)
			{
				IList<Command> command = GetCommand(skillIDs[i]);
				commandList.Add(new SkillCommand
				{
					SkillID = skillIDs[i],
					Command = command
				});
				// Only skills whose command sequence ends in SpecialAttack become castable.
				if (command[command.Count - 1] == Command.SpecialAttack)
				{
					canCastList.Add(skillIDs[i]);
				}
				Skill skill = BattleMasterDataManager.Instance.AllySkillDictionary[actor.UserID][actor.Status.UnitID][skillIDs[i]];
				if (skill.SubRole != Role.ALL)
				{
					SubRollSkillIDs[skill.SubRole].Add(skillIDs[i]);
				}
				// Skill type 2 also joins Buffer and type 3 joins Healer. The Contains checks stop
				// a duplicate when SubRole already put the ID there.
				if (skill.Root.SkillType == 2)
				{
					if (!SubRollSkillIDs[Role.Buffer].Contains(skillIDs[i]))
					{
						SubRollSkillIDs[Role.Buffer].Add(skillIDs[i]);
					}
				}
				else if (skill.Root.SkillType == 3 && !SubRollSkillIDs[Role.Healer].Contains(skillIDs[i]))
				{
					SubRollSkillIDs[Role.Healer].Add(skillIDs[i]);
				}
			}
			// The offsets match the thresholds GetSkill compares against, so these IDs route back
			// to the trap or job tables.
			if (actor.Status.Job == Job.Ranger)
			{
				canCastList.Add(actor.Status.TrapID + BattleModulus.TrapSkillID);
			}
			else
			{
				canCastList.Add((int)(actor.Status.Job + BattleModulus.JobSkillID));
			}
			if ((int)actor.Status.WeaponSkillID != 0)
			{
				canCastList.Add((int)actor.Status.WeaponSkillID);
			}
			RaiseParameters raiseParam = BattleMasterDataManager.Instance.GetRaiseParam(actor.UserID, unitID);
			raisedCooldownReduced = raiseParam.cooldown;
		}

		/// <summary>
		/// Recast time is the ult skill's base time minus the trait reduction. The IgnoreRecast
		/// setting or the battle-3 ult tutorial refills the charge at once.
		/// </summary>
		public void RecastUlt()
		{
			Skill skill = BattleMasterDataManager.Instance.UltDictionary[(int)actor.Status.UltID][BattleMasterDataManager.Instance.Skindata.GetUltSkinID((long)actor.Status.UserunitID)];
			actor.UltRecastTime = skill.Root.RecastTime;
			actor.UltRecastTime -= actor.Traits.GetUltRecast(skill.Root.RecastTime);
			actor.CurrentUltCharge = 0;
			PhotonSingleton<UltManager>.Instance.Recastult(actor.photonView.viewID);
			if (BattleConfig.Instance.IgnoreRecast)
			{
				actor.CurrentUltCharge = actor.UltRecastTime;
				BattleUIController.Instance.SetUltSliderValue(actor.photonView.viewID, 100);
			}
			else if (BattleTutorialManager.Instance.IsTutorialBattle3() && BattleTutorialManager.Instance.IsBattle3UltTutorial)
			{
				actor.CurrentUltCharge = actor.UltRecastTime;
				BattleUIController.Instance.SetUltSliderValue(actor.photonView.viewID, 100);
			}
			else
			{
				BattleUIController.Instance.SetUltSliderValue(actor.photonView.viewID, 0);
			}
		}

		protected IEnumerator RecastUltCoroutine(Skill skill)
		{
			BattleUIController.Instance.SetUltSliderValue(actor.photonView.viewID, 0);
			actor.UltRecastTime = skill.Root.RecastTime;
			actor.UltRecastTime -= actor.Traits.GetUltRecast(skill.Root.RecastTime);
			actor.CurrentUltCharge = 0;
			// Charge rises by one per wait. It pauses outside battle, during an ult or while the
			// actor is dead. The slider shows a percentage: charge 30 of 120 shows 25.
			while (actor.CurrentUltCharge < actor.UltRecastTime)
			{
				while (!PhotonSingleton<BattleManager>.Instance.InBattle || PhotonSingleton<BattleManager>.Instance.InUlt || !actor.Status.IsAlive)
				{
					yield return Waits.Wait;
				}
				BattleUIController.Instance.SetUltSliderValue(actor.photonView.viewID, (int)((float)actor.CurrentUltCharge / (float)actor.UltRecastTime * 100f));
				yield return Waits.Wait;
				actor.CurrentUltCharge++;
			}
			BattleUIController.Instance.SetUltSliderValue(actor.photonView.viewID, 100);
		}

		/// <summary>
		/// The effect is chosen from the last command. Any other final command plays no effect.
		/// </summary>
		protected override void PlayActionEffect(Skill skill)
		{
			if (skill.Command[skill.Command.Count - 1] == Command.SpecialAttack)
			{
				BattleEffectManager.Instance.PlaySpecialActionEffect(base.transform);
			}
			else if (skill.Command[skill.Command.Count - 1] == Command.JobAction)
			{
				BattleEffectManager.Instance.PlayJobActionEffect(base.transform);
			}
			else if (skill.Command[skill.Command.Count - 1] == Command.WeaponSkill)
			{
				BattleEffectManager.Instance.PlayWeaponSkillEffect(base.transform);
			}
		}

		protected override IList<int> GetSkillIDs(int unitID)
		{
			return BattleMasterDataManager.Instance.AllySkillIDs[actor.UserID][unitID];
		}

		protected override IList<Command> GetCommand(int skillID)
		{
			return BattleMasterDataManager.Instance.AllySkillDictionary[actor.UserID][actor.Status.UnitID][skillID].Command;
		}
	}
}
