/*
 * No overrides; the base inverts its value for display and comparison.
 */
namespace Battle
{
    public class Haste : BaseStatusChange
    {
    }
}
