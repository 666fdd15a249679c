/*
 * Turret control mode: Auto (0) or Remote (1).
 */
namespace Battle
{
	public enum TurretActionType
	{
		Auto,
		Remote
	}
}
