/*
 * At buff start, resets the Burn ailment stack, but only while Burn isn't active.
 */
namespace Battle
{
    public class ResistBurn : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Burn))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Burn);
            }
        }
    }
}
