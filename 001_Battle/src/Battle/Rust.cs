/*
 * Starts only after the actor leaves Break condition and stops damaging. It lasts 900 ticks
 * reduced by RustResist as a percentage, so resist 50 gives 450, and the status must be an
 * EnemyActorStatus.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
    public class Rust : BaseStatusAilment
    {
        protected override void Awake()
        {
            statusAilmentType = StatusAilment.Rust;
        }

        /// <summary>
        /// Nothing is cached here; the actor is handed over only when base.Begin runs after the
        /// wait.
        /// </summary>
        public override void Begin(Actor actor, int time = 0)
        {
            StartCoroutine(WaitForBegin(actor, time));
        }

        private IEnumerator WaitForBegin(Actor actor, int time = 0)
        {
            while (actor.Status.Condition == Condition.Break || actor.IsDamaging())
            {
                yield return Waits.Wait;
            }
            IsEffecting = true;
            base.Begin(actor, time);
        }

        protected override int GetStatusAilmentTime()
        {
            return (int)(900f * (1 + ((EnemyActorStatus)status).RustResist * 0.01f * -1));
        }
    }
}
