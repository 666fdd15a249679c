/*
 * Heals buffValue through status.Regenerate at most once per 30-wait window, even though the base
 * countdown calls Reflect every tick.
 */
using System.Collections;

namespace Battle
{
    public class Regenerate : BaseStatusChange
    {
        protected bool canReflect = true;

        protected override void ChangeColor()
        {
            actor.Effects.RegenColor();
        }

        protected override void Reflect()
        {
            if (canReflect)
            {
                status.Regenerate(buffValue);
                actor.Effects.RegenColor();
                // Started by name so that Clear can stop it by name.
                StartCoroutine("WaitNextReflect");
            }
        }

        protected IEnumerator WaitNextReflect()
        {
            canReflect = false;
            int i = 0;
            while (i < 30)
            {
                yield return Waits.Wait;
                i++;
            }
            canReflect = true;
        }

        public override void Clear(bool isTimeOver = true)
        {
            // Reset before stopping the coroutine, so the flag is never left false.
            canReflect = true;
            this.StopCoroutine("WaitNextReflect");
            base.Clear(isTimeOver);
        }
    }
}
