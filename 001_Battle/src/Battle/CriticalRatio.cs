/*
 * Has an empty body, so it behaves exactly as BaseStatusChange.
 */
using LitJson;

namespace Battle
{
    public class CriticalRatio : BaseStatusChange
    {
    }
}
