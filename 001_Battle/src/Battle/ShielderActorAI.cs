/*
 * Chooses a shielder ally's target and skill by priority: a random skill on a breaking boss;
 * during a huge attack, the job skill aimed at the ally nearest on x; then healer, retreat and
 * buffer behaviour; and otherwise the nearest enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class ShielderActorAI : AllyActorAI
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
            // Both conditions are needed; during a huge attack with no castable job skill, the
            // later rules still run.
            if (this.IsEnemyHugeAttack(bosses) && this.CanCastJobSkill(skillIds))
            {
                target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(this.transform.position.x);
                skill = this.GetJobSkill();
                return;
            }
            if (IsBehaveHealer(out target, out skill))
            {
                return;
            }
            if (IsBehaveRetreat(bosses, out target))
            {
                return;
            }
            if (IsBehaveBuffer(out target, out skill))
            {
                return;
            }
            this.TargetNearestEnemy(skillIds, out target, out skill);
        }
    }
}
