/*
 * At buff start, resets the Paralysis ailment stack, but only while Paralysis itself isn't active.
 */
namespace Battle
{
    public class ResistParalysis : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Paralysis))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Paralysis);
            }
        }
    }
}
