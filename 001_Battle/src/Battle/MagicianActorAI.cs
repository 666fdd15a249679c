/*
 * Chooses a magician ally's target and skill by priority. When every boss is breaking and the job
 * skill is castable, it casts that skill on itself; otherwise it hits the first breaking boss with
 * a random skill. Facing a huge attack, it goes for the nearest enemy; otherwise it may retreat,
 * and it falls back to the nearest enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class MagicianActorAI : AllyActorAI
    {
        protected override void DecideTargetAndSkill(out Actor target, out Skill skill)
        {
            target = null;
            skill = null;
            List<int> list = this.actorSkill.GetCanCastSkillIDs(Role.None);
            List<Actor> bosses = this.GetBosses();
            List<Actor> breakingBosses = this.GetBreakingBosses(bosses);
            // The 0 < bosses.Count check keeps an empty boss list from counting as all breaking.
            if (0 < bosses.Count && bosses.Count == breakingBosses.Count && this.CanCastJobSkill(list))
            {
                target = this.actor;
                skill = this.GetJobSkill();
                return;
            } else if (0 < breakingBosses.Count)
            {
                target = breakingBosses[0];
                skill = this.GetRandomSkill(list);
                return;
            }
            if (this.IsEnemyHugeAttack(bosses))
            {
                this.TargetNearestEnemy(list, out target, out skill);
                return;
            }
            if (this.IsBehaveRetreat(bosses, out target))
            {
                return;
            }
            this.TargetNearestEnemy(list, out target, out skill);
        }
    }
}
