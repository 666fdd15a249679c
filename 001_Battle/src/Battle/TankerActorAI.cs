/*
 * Chooses a tanker ally's target and skill by priority: a random skill on a breaking boss, then
 * the job skill whenever it is castable, then a random skill on the first boss, then buffer
 * behaviour, then the nearest enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class TankerActorAI : AllyActorAI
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
            // The job skill goes to the first boss, or, when there are no bosses, to the enemy
            // nearest on x.
            if (this.CanCastJobSkill(skillIds))
            {
                skill = this.GetJobSkill();
                if (0 < bosses.Count) {
                    target = bosses[0];
                }
                else {
                    target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(this.transform.position.x);
                }
                return;
            }
            if (0 < bosses.Count) {
                target = bosses[0];
                skill = this.GetRandomSkill(skillIds);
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
