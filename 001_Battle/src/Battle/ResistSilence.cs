/*
 * At buff start, resets the Silence ailment stack, but only while Silence itself isn't active.
 */
namespace Battle
{
    public class ResistSilence : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Silence))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Silence);
            }
        }
    }
}
