/*
 * At buff start, resets the Confusion ailment stack, but only while Confusion itself isn't active.
 */
namespace Battle
{
    public class ResistConfusion : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Confusion))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Confusion);
            }
        }
    }
}
