/*
 * Chooses a target and skill for archer allies. It switches between the job skill and a random
 * regular skill depending on whether the actor is aiming and whether the target lies between
 * MinLength and MaxLength on the x axis. AllyActorAI.AIBehavior also reads these two limits in its
 * aiming branch.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    public class ArcherActorAI : AllyActorAI
    {
        /// <summary>
        /// Distance is the absolute x difference. The limits are exclusive when not aiming and
        /// inclusive when aiming.
        /// </summary>
        public float MinLength = 2.25f;
        public float MaxLength = 8.75f;

        protected override void DecideTargetAndSkill(out Actor target, out Skill skill)
        {
            target = (Actor)null;
            skill = (Skill)null;
            List<int> canCastSkillIDs = this.actorSkill.GetCanCastSkillIDs(Role.None);
            List<Actor> bosses = this.GetBosses();
            List<Actor> actorList = this.GetBreakingBosses(bosses);
            List<Actor> enemiesInOrderOfDistance = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemiesInOrderOfDistance(this.transform.position.x);
            float distance = 0.0f;
            // When not aiming, the job skill goes to the nearest breaking boss if it is in range.
            // Otherwise a buffer skill is tried, then the job skill on the nearest enemy if it is
            // a floating unit in range.
            if (!this.actor.IsAiming)
            {
                if (0 < actorList.Count)
                {
                    target = actorList[0];
                    distance = Mathf.Abs(this.transform.position.x - target.transform.position.x);
                    if ((double)distance > (double)this.MinLength && (double)this.MaxLength > (double)distance)
                    {
                        skill = this.GetJobSkill();
                        return;
                    }
                }
                if (this.IsBehaveBuffer(out target, out skill))
                    return;
                if (0 < enemiesInOrderOfDistance.Count && enemiesInOrderOfDistance[0].Status.IsFloatingUnit)
                {
                    target = enemiesInOrderOfDistance[0];
                    distance = Mathf.Abs(this.transform.position.x - target.transform.position.x);
                    if ((double)distance > (double)this.MinLength && (double)this.MaxLength > (double)distance)
                    {
                        skill = this.GetJobSkill();
                        return;
                    }
                }
            }
            else
            {
                // When aiming, if any breaking boss is in range, the nearest one gets a random
                // skill; otherwise the nearest one gets the job skill. With bosses at distances 1
                // and 5, the one at 5 is in range, so the boss at 1 is targeted with a random
                // skill.
                if (0 < actorList.Count)
                {
                    for (int index = 0; index < actorList.Count; ++index)
                    {
                        distance = Mathf.Abs(this.transform.position.x - actorList[index].transform.position.x);
                        if ((double)distance >= (double)this.MinLength && (double)this.MaxLength >= (double)distance)
                        {
                            target = actorList[0];
                            skill = this.GetRandomSkill(canCastSkillIDs);
                            return;
                        }
                    }
                    target = actorList[0];
                    skill = this.GetJobSkill();
                    return;
                }
                // Without breaking bosses, a nearest enemy out of range gets the job skill. One in
                // range falls through to the random-skill fallback.
                target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(this.transform.position.x);
                distance = Mathf.Abs(this.transform.position.x - target.transform.position.x);
                if ((double)distance < (double)this.MinLength || (double)this.MaxLength < (double)distance)
                {
                    skill = this.GetJobSkill();
                    return;
                }
            }
            // All remaining cases target the nearest enemy with a random non-job skill.
            this.TargetNearestEnemy(canCastSkillIDs, out target, out skill);
        }
    }
}
