/*
 * Stores a boss's gimmick abilities, grouped by burst number and then by the gimmick category read
 * from master data. It hands clones of them to the boss itself or to minion actors. AddBossAbility
 * builds each MonsterAbility from the master record for its id. SetGimmickAbility walks one
 * burst's groups and sends each ability by AbilityType to the boss or to every minion.
 * SetActiveAbility replays burst groups from the current burst number down to 0. GetAbility
 * returns one burst's stored abilities as a flat list for display.
 */
using System.Collections.Generic;

namespace Battle {
	public class BossMonsterAbilityData
	{
		Actor actor;
		/// <summary>
		/// The outer key is the burst flag and the inner key is the category. Within a category,
		/// abilities keep the order in which they were added.
		/// </summary>
		private Dictionary<int, Dictionary<MonsterGimmickAbility,List<MonsterAbility>>>  bossAbility = new Dictionary<int, Dictionary<MonsterGimmickAbility, List<MonsterAbility>>>();
		private List<MonsterAbility> questGimmickAbility = new List<MonsterAbility>();

		public BossMonsterAbilityData(Actor actor)
		{
			this.actor = actor;
			bossAbility.Clear();
			questGimmickAbility.Clear();
		}

		~BossMonsterAbilityData()
		{
			actor = null;
			bossAbility.Clear();
		}

		public void SetBossAbility(MonsterAbility ability)
		{
			AddBossAbility(ability.GimmickID, ability.BossID, ability.AbilityLevel, ability.BurstNum);
		}

		public void AddBossAbility(int gimmick_id, int BossID, int gimmick_lv, int burst_flag)
		{
			GimmickDataModel gimmickMaster = CacheManager.GimmickMasterData[gimmick_id.ToString()];

			if (bossAbility.ContainsKey(burst_flag))
			{
				// The grouping key is the master record's category, not the ability's own type
				// field.
				if (bossAbility[burst_flag].ContainsKey((MonsterGimmickAbility)gimmickMaster.gimmick_category_id))
				{
					bossAbility[burst_flag][(MonsterGimmickAbility)gimmickMaster.gimmick_category_id].Add(new MonsterAbility(gimmickMaster, BossID, gimmick_lv, burst_flag));
				}
				else
				{
					List<MonsterAbility> abilityDataModel = new List<MonsterAbility>();
					abilityDataModel.Add(new MonsterAbility(gimmickMaster, BossID, gimmick_lv, burst_flag));
					bossAbility[burst_flag].Add((MonsterGimmickAbility)gimmickMaster.gimmick_category_id, abilityDataModel);
				}
			}
			else
			{
				List<MonsterAbility> abilityDataModel = new List<MonsterAbility>();
				abilityDataModel.Add(new MonsterAbility(gimmickMaster, BossID, gimmick_lv, burst_flag));
				bossAbility.Add(burst_flag, new Dictionary<MonsterGimmickAbility, List<MonsterAbility>>());
				bossAbility[burst_flag].Add((MonsterGimmickAbility)gimmickMaster.gimmick_category_id, abilityDataModel);
			}
		}

		public void BossMonsterBurst()
		{
			// Only the current burst's group is applied here. Earlier groups are not replayed,
			// unlike SetActiveAbility.
			SetGimmickAbility(actor.Status.BurstNum);
		}

		private void SetMonsterAbility(MonsterAbility ability, bool isSummon = false)
		{
			switch (ability.AbilityType)
			{
				case MonsterGimmickAbility.GradeUpDebuff:
				case MonsterGimmickAbility.PushDisabled:
				case MonsterGimmickAbility.BreakBarrier:
				case MonsterGimmickAbility.RandomHate:
				case MonsterGimmickAbility.HitCorrectionDisabled:
					// With isSummon true, abilities meant for the boss itself are skipped, but
					// MinionAffordBreak is still sent to minions.
					if (!isSummon)
					{
						SetMyMonsterAbility(ability);
					}
					break;
				case MonsterGimmickAbility.MinionAffordBreak:
					SetMinionMonster(ability);
					break;
				case MonsterGimmickAbility.GravityUP:
				case MonsterGimmickAbility.DamageBarrier:
				case MonsterGimmickAbility.Reborn:
				case MonsterGimmickAbility.Duplicate:
				case MonsterGimmickAbility.Reflection:
					if (!isSummon)
					{
						SetMyMonsterAbility(ability);
					}
					break;
				// Prison, and any type not listed here, hands nothing out.
				case MonsterGimmickAbility.Prison:
					break;
			}
		}

		private void SetMinionMonster(MonsterAbility ability)
		{
			// Iterates a copy of the enemy list. Only actors of type Minion receive the ability,
			// and each gets its own clone.
			List<Actor> actorlist = new List<Actor>(PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors());

			for (int i = 0; i < actorlist.Count; i++)
			{
				if (actorlist[i].Status.ActorType != ActorType.Minion)
				{
					continue;
				}
				actorlist[i].MonsterAbilityClass.AddData(ability.Clone());
			}
		}

		private void SetMyMonsterAbility(MonsterAbility ability)
		{
			// A clone is given so the stored template is not shared with the actor.
			actor.MonsterAbilityClass.AddData(ability.Clone());
		}

		public void SetGimmickAbility(int burst, bool isSummon = false)
		{
			if (bossAbility.ContainsKey(burst))
			{
				foreach (List<MonsterAbility> abilityDataModelList in bossAbility[burst].Values)
				{
					for (int i = 0; i < abilityDataModelList.Count; i++)
					{
						SetMonsterAbility(abilityDataModelList[i], isSummon);
					}
				}
			}
		}

		public List<MonsterAbility> GetAbility(int burst)
		{
			// The list is new, but it holds the stored instances, not clones.
			List<MonsterAbility> abilityModelList = new List<MonsterAbility>();

			if (bossAbility.ContainsKey(burst))
			{
				foreach (List<MonsterAbility> abilityDataModelList in bossAbility[burst].Values)
				{
					for (int i = 0; i < abilityDataModelList.Count; i++)
					{
						abilityModelList.Add(abilityDataModelList[i]);
					}
				}
			}

			return abilityModelList;
		}

		public void SetActiveAbility(bool isSummon = false)
		{
			// Goes from BurstNum down to 0 inclusive. For example, BurstNum 2 applies burst groups
			// 2, 1 and then 0.
			for (int i = actor.Status.BurstNum; i >= 0 ; i--)
			{
				SetGimmickAbility(i, isSummon);
			}
		}
	}
}
