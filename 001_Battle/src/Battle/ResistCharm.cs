/*
 * At buff start, resets the Charm ailment stack, but only while Charm isn't active.
 */
namespace Battle
{
    public class ResistCharm : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Charm))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Charm);
            }
        }
    }
}
