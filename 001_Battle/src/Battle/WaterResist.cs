/*
 * No overrides; all behaviour is inherited from BaseStatusChange.
 */
namespace Battle
{
    public class WaterResist : BaseStatusChange
    {
    }
}
