/*
 * At buff start, resets the Freeze ailment stack, but only while Freeze itself isn't active.
 */
namespace Battle
{
    public class ResistFreeze : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Freeze))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Freeze);
            }
        }
    }
}
