/*
 * At buff start, resets the Death ailment stack, but only while Death isn't active.
 */
namespace Battle
{
    public class ResistDeath : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Death))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Death);
            }
        }
    }
}
