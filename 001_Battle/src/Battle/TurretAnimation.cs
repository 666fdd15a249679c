/*
 * Turret animation clips, including a set prefixed with Decoy.
 */
namespace Battle
{
	public enum TurretAnimation
	{
		In,
		Wait,
		Annihilation,
		Invocation,
		DecoyWait,
		DecoyDamage,
		DecoyDeath,
		DecoyAnnihilation
	}
}
