/*
 * Runs an 1800-tick ailment that pauses while InBattle is false or InUlt is true. At four fixed
 * points it plays a feather effect and sound and calls actor.GradeUpFeather().
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
    public class GradeUpFeather : BaseStatusAilment
    {
        protected override void Awake()
        {
            statusAilmentType = StatusAilment.GradeUpFeather;
        }

        protected override int GetStatusAilmentTime()
        {
            // 30 * 60 gives 1800 ticks.
            return 30 * 60;
        }

        protected override IEnumerator BeginStatusAilmentCoroutine(int time)
        {
            remainDebuffTime = time;
            int i = 0;
            while (remainDebuffTime > 0)
            {
                while (!PhotonSingleton<BattleManager>.Instance.InBattle || PhotonSingleton<BattleManager>.Instance.InUlt)
                {
                    if (effect != null && effect.GetActive())
                    {
                        effect.SetActive(false);
                    }
                    yield return Waits.Wait;
                }
                if (effect != null && !effect.GetActive())
                {
                    effect.SetActive(true);
                }
                yield return Waits.Wait;
                // Elapsed ticks are measured from 1800, not from the time argument. With time 1800
                // this fires at 30, 450, 900 and 1350 elapsed ticks.
                if (30 * 60 - remainDebuffTime == 30 || 30 * 60 - remainDebuffTime == 30 * 15 || 30 * 60 - remainDebuffTime == 30 * 30 || 30 * 60 - remainDebuffTime == 30 * 45)
                {
                    Reflect();
                }
                remainDebuffTime--;
                i++;
            }
            Clear(true);
        }

        /// <summary>
        /// Does nothing once the actor is null.
        /// </summary>
        protected override void Reflect()
        {
            if (actor != null)
            {
                Singleton<BattleEffectManager>.Instance.PlayGradeUpFeatherEffect(actor);
                Singleton<CriSoundManager>.Instance.PlayDebuffSE(statusAilmentType, base.gameObject);
                actor.GradeUpFeather();
            }
        }
    }
}
