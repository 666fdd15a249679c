/*
 * Lists crystal kinds. None is zero, so it is the enum's default.
 */
namespace Battle
{
    public enum CrystalType
    {
        None,
        Ice,
        Earth
    }
}
