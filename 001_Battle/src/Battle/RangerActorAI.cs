/*
 * Chooses a ranger ally's target and skill by trying rules in order and returning at the first
 * match: breaking boss, nearest enemy during a huge attack, job skill on the first boss, retreat,
 * hate control, then the nearest enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class RangerActorAI : AllyActorAI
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
            if (this.IsEnemyHugeAttack(bosses))
            {
                this.TargetNearestEnemy(skillIds, out target, out skill);
                return;
            }
            // The job skill is gated by CheckRangerJobSkillRecast rather than CanCastJobSkill, and
            // it is aimed at the first boss.
            if (0 < bosses.Count && this.actor.Skill.CheckRangerJobSkillRecast())
            {
                target = bosses[0];
                skill = this.GetJobSkill();
                return;
            }
            if (IsBehaveRetreat(bosses, out target))
            {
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
