/*
 * No overrides; Begin skips the entry effect for non-ally actors.
 */
namespace Battle
{
    public class Shield : BaseStatusChange
    {
    }
}
