/*
 * At buff start, resets the Blind ailment stack, but only while Blind isn't active.
 */
namespace Battle
{
    public class ResistBlind : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Blind))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Blind);
            }
        }
    }
}
