/*
 * On every tick, sets the actor's state to Rage while alive or Dying otherwise, and calls
 * actor.Rage() once. On clear, the state falls back to Dying or Normal by HP ratio, then the rage
 * is reset.
 */
namespace Battle
{
    public class Rage : BaseStatusChange
    {
        /// <summary>
        /// Ensures actor.Rage() runs only on the first Reflect.
        /// </summary>
        private bool PlayRageEffect;

        protected override void Reflect()
        {
            base.Reflect();
            if (actor.Status.IsAlive)
            {
                actor.Status.SetState(State.Rage);
            }
            else
            {
                actor.Status.SetState(State.Dying);
            }
            if (!PlayRageEffect)
            {
                actor.Rage();
                PlayRageEffect = true;
            }
        }

        public override void Clear(bool isTimeOver = true)
        {
            // An HP ratio at or below DyingHpPer returns the actor to Dying rather than Normal.
            if (actor.Status.HpRatio <= BattleModulus.DyingHpPer)
            {
                actor.Status.SetState(State.Dying);
            }
            else
            {
                actor.Status.SetState(State.Normal);
            }
            actor.ResetRage();
            base.Clear(isTimeOver);
        }
    }
}
