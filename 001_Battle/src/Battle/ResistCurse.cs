/*
 * At buff start, resets the Curse ailment stack, but only while Curse isn't active.
 */
namespace Battle
{
    public class ResistCurse : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Curse))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Curse);
            }
        }
    }
}
