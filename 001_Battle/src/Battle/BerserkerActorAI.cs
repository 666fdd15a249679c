/*
 * Berserker allies hit the nearest breaking boss with a random regular skill. Otherwise they use
 * the job skill on the nearest boss when it is castable, or else a random skill on the nearest
 * enemy.
 */
using System.Collections.Generic;

namespace Battle
{
    public class BerserkerActorAI : AllyActorAI
    {
        protected override void DecideTargetAndSkill(out Actor target, out Skill skill)
        {
            target = (Actor)null;
            skill = (Skill)null;
            List<int> canCastSkillIDs = this.actorSkill.GetCanCastSkillIDs(Role.None);
            List<Actor> bosses = this.GetBosses();
            List<Actor> actorList = this.GetBreakingBosses(bosses);
            if (0 < actorList.Count)
            {
                target = actorList[0];
                skill = this.GetRandomSkill(canCastSkillIDs);
            }
            else
            {
                if (this.IsBehaveRetreat(bosses, out target))
                    return;
                // bosses[0] is the nearest boss, because GetBosses sorts by distance.
                if (0 < bosses.Count && this.CanCastJobSkill(canCastSkillIDs))
                {
                    target = bosses[0];
                    skill = this.GetJobSkill();
                }
                else
                    this.TargetNearestEnemy(canCastSkillIDs, out target, out skill);
            }
        }
    }
}
