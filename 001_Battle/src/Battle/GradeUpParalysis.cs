/*
 * Delays paralysis until the actor is out of Break condition and no longer damaging. It then
 * paralyses the actor for 300 ticks, and movement and attacks stay blocked while it lasts.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
    public class GradeUpParalysis : BaseStatusAilment
    {
        protected override void Awake()
        {
            statusAilmentType = StatusAilment.GradeUpParalysis;
            IsEffecting = false;
        }

        /// <summary>
        /// Caches the actor and status itself, because base.Begin only runs after the wait ends.
        /// </summary>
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
            // Marks the ailment as started so that Overwrite calls are accepted from here on.
            IsEffecting = true;
            actor.Paralysis();
            base.Begin(actor, time);
        }

        /// <summary>
        /// Refreshes that arrive before the paralysis has started are dropped.
        /// </summary>
        public override void Overwrite(int time = 0)
        {
            if (!IsEffecting)
            {
                return;
            }
            base.Overwrite(time);
        }

        protected override int GetStatusAilmentTime()
        {
            return 5 * 60;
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
