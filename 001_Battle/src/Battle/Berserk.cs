/*
 * Resets knockback resist on clear, then runs the base cleanup; the actor's status must be an
 * AllyActorStatus.
 */
namespace Battle
{
    public class Berserk : BaseStatusChange
    {
        public override void Clear(bool isTimeOver = true)
        {
            ((AllyActorStatus)actor.Status).InitKnockbackResist();
            base.Clear(isTimeOver);
        }
    }
}
