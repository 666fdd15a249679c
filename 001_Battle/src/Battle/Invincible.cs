/*
 * Applies the invincible tint at Begin; base Clear resets the colour.
 */
namespace Battle
{
    public class Invincible : BaseStatusChange
    {
        protected override void ChangeColor()
        {
            actor.Effects.InvincibleColor();
        }
    }
}
