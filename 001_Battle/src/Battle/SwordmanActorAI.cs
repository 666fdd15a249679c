/*
 * Chooses a swordman ally's target and skill by priority. Breaking bosses come first: when the job
 * skill is castable, the first breaking boss whose animation is Down gets it; otherwise the first
 * breaking boss gets a random skill. After that it tries defender, healer and retreat behaviour
 * before falling back to the nearest enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class SwordmanActorAI : AllyActorAI
    {
        protected override void DecideTargetAndSkill(out Actor target, out Skill skill)
        {
            target = null;
            skill = null;
            List<int> skillIds = this.actorSkill.GetCanCastSkillIDs(Role.None);
            List<Actor> bosses = this.GetBosses();
            List<Actor> breakingBosses = this.GetBreakingBosses(bosses);
            if (0 < breakingBosses.Count) {
                if (this.CanCastJobSkill(skillIds))
                {
                    foreach (Actor breakingBoss in breakingBosses)
                    {
                        if (breakingBoss.GetCurrentAnimName() == UnitAnimName.Down)
                        {
                            target = breakingBoss;
                            skill = this.GetJobSkill();
                            return;
                        }
                    }
                }
                // Reached when the job skill is not castable or no breaking boss is down.
                target = breakingBosses[0];
                skill = this.GetRandomSkill(skillIds);
                return;
            }
            if (IsBehaveDefender(bosses, out target, out skill))
            {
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
            this.TargetNearestEnemy(skillIds, out target, out skill);
        }
    }
}
