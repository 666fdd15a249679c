/*
 * Picks a target and a skill for a healer ally by trying rules in priority order and returning at
 * the first that applies: heal the weakest ally, buff, hit a breaking boss, defend against a huge
 * attack, retreat, and finally attack the nearest enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class HealerActorAI : AllyActorAI
    {
        protected override void DecideTargetAndSkill(out Actor target, out Skill skill)
        {
            target = null;
            skill = null;
            List<int> list = this.actorSkill.GetCanCastSkillIDs(Role.None);
            ICollection<Actor> allyActors = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            Actor weakestAlly = null;

            // Scans for the lowest HpRatio among living allies, starting from 100. Because of the
            // <= test, a later ally wins ties. Example: ratios of 95, 60 and 80 leave weakestAlly
            // at the 60 ally.
            float threshold = 100;
            foreach (Actor ally in allyActors)
            {
                // Under GradeUpBlind, only the healer itself is considered.
                if (this.actor.Status.HasStatusAilment(StatusAilment.GradeUpBlind) && ally != this.actor)
                {
                    continue;
                }
                if (ally.Status.IsAlive && ally.Status.HpRatio <= threshold)
                {
                    weakestAlly = ally;
                    threshold = ally.Status.HpRatio;
                }
            }
            // Healing is tried only when someone is at 90 or below; if no ally is alive, the
            // threshold stays at 100 and this step is skipped. The job skill takes precedence over
            // the heal skill.
            if (threshold <= 90)
            {
                if (this.CanCastJobSkill(list))
                {
                    target = weakestAlly;
                    skill = this.GetJobSkill();
                    return;
                }
                skill = this.GetHealSkill();
                if (skill != null)
                {
                    target = weakestAlly;
                    return;
                }
            }
            if (IsBehaveBuffer(out target, out skill))
            {
                return;
            }
            List<Actor> bosses = GetBosses();
            List<Actor> breakingBosses = this.GetBreakingBosses(bosses);
            if (0 < breakingBosses.Count) {
                target = breakingBosses[0];
                skill = this.GetRandomSkill(list);
                return;
            }
            if (this.IsEnemyHugeAttack(bosses) && IsBehaveDefender(bosses, out target, out skill))
            {
                return;
            }
            if (IsBehaveRetreat(bosses, out target))
            {
                return;
            }
            this.TargetNearestEnemy(list, out target, out skill);
        }
    }
}
