/*
 * Chooses a thief ally's target and skill: a breaking boss first, then a coin-flip job skill
 * during a huge attack, then retreat, then the nearest enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class ThiefActorAI : AllyActorAI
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
            // Random.value <= 0.5 passes about half the time; on this path the target stays null.
            if (this.IsEnemyHugeAttack(bosses) && this.CanCastJobSkill(skillIds) && UnityEngine.Random.value <= 0.5)
            {
                skill = this.GetJobSkill();
                return;
            }
            if (IsBehaveRetreat(bosses, out target))
            {
                return;
            }
            this.TargetNearestEnemy(skillIds, out target, out skill);
        }
    }
}
