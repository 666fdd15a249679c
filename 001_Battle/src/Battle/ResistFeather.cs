/*
 * At buff start, resets the Feather ailment stack, but only while Feather itself isn't active.
 */
namespace Battle
{
    public class ResistFeather : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Feather))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Feather);
            }
        }
    }
}
