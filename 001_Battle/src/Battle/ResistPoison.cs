/*
 * At buff start, resets the Poison ailment stack, but only while Poison itself isn't active.
 */
namespace Battle
{
    public class ResistPoison : BaseStatusChange
    {
        protected override void BeginReflect()
        {
            if (!actor.Status.HasStatusAilment(StatusAilment.Poison))
            {
                actor.Status.ResetStatusAilmentStack(StatusAilment.Poison);
            }
        }
    }
}
