/*
 * Turret kinds: Trap (0) or Decoy (1).
 */
namespace Battle
{
	public enum TurretType
	{
		Trap,
		Decoy
	}
}
