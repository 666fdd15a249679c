/*
 * Inherits Berserk unchanged, including the knockback-resist reset on clear.
 */
namespace Battle
{
    public class NewBerserk : Berserk
    {
    }
}
