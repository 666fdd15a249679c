/*
 * Chooses a warrior ally's target and skill by priority: a breaking boss, retreat, a job skill in
 * answer to an enemy summon, hate control, then the nearest enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class WarriorActorAI : AllyActorAI
    {
        protected override void DecideTargetAndSkill(out Actor target, out Skill skill)
        {
            target = null;
            skill = null;
            List<int> skillIds = this.actorSkill.GetCanCastSkillIDs(Role.None);
            List<Actor> bosses = this.GetBosses();
            List<Actor> breakingBosses = this.GetBreakingBosses(bosses);
            if (0 < breakingBosses.Count)
            {
                target = breakingBosses[0];
                skill = this.GetRandomSkill(skillIds);
                return;
            }
            if (IsBehaveRetreat(bosses, out target))
            {
                return;
            }
            if (PhotonSingleton<BattleManager>.Instance.IsEnemyUsedSummon && this.CanCastJobSkill(skillIds))
            {
                // The summon flag is shared through BattleManager and cleared here, so each time
                // the flag is set it triggers at most one job-skill response, from whichever
                // warrior decides first.
                PhotonSingleton<BattleManager>.Instance.IsEnemyUsedSummon = false;
                target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(this.transform.position.x);
                skill = this.GetJobSkill();
                return;
            }
            if (IsBehaveHateController(skillIds, out target, out skill))
            {
                return;
            }
            
            this.TargetNearestEnemy(skillIds, out target, out skill);
        }
    }
}
