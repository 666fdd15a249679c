/*
 * No overrides; Overwrite treats a smaller value as stronger for this type.
 */
namespace Battle
{
    public class CastBoost : BaseStatusChange
    {
    }
}
