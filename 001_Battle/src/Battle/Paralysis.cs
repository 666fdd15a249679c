/*
 * Waits until the actor leaves Break condition and stops damaging, then paralyses it, blocking
 * movement and attacks. The duration shrinks with ParalysisResist, and the ailment clears itself
 * whenever that duration is zero or less.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
    public class Paralysis : BaseStatusAilment
    {
        protected override void Awake()
        {
            statusAilmentType = StatusAilment.Paralysis;
            IsEffecting = false;
        }

        public override void Begin(Actor actor, int time = 0)
        {
            this.actor = actor;
            status = actor.Status;
            StartCoroutine(WaitForBegin(actor, time));
        }

        private IEnumerator WaitForBegin(Actor actor, int time = 0)
        {
            while (actor.Status.Condition == Condition.Break || actor.IsDamaging())
            {
                yield return Waits.Wait;
            }
            // Resist can cancel the ailment entirely; for example, an ally with resist 100 gets
            // 150 * 0 = 0 ticks and is cleared.
            if (0 >= GetStatusAilmentTime())
            {
                Clear(true);
                yield break;
            }
            IsEffecting = true;
            actor.Paralysis();
            base.Begin(actor, time);
        }

        /// <summary>
        /// Allies start from 150 ticks and others from 240. The base is reduced by ParalysisResist
        /// as a percentage and truncated, so resist 50 gives 75 and 120, and resist above 100 goes
        /// negative.
        /// </summary>
        protected override int GetStatusAilmentTime()
        {
            if (status.ActorType == ActorType.Ally)
            {
                return (int)(150f * (1 + status.ParalysisResist * 0.01f * -1));
            }
            return (int)(240f * (1 + status.ParalysisResist * 0.01f * -1));
        }

        public override void Overwrite(int time = 0)
        {
            if (!IsEffecting)
            {
                return;
            }
            // Resist is read again on every refresh, so a refresh can also cancel an active
            // paralysis.
            if (0 >= GetStatusAilmentTime())
            {
                Clear(true);
                return;
            }
            base.Overwrite(time);
        }

        public override bool CanMove()
        {
            return false;
        }

        public override bool CanAttack()
        {
            return false;
        }
    }
}
