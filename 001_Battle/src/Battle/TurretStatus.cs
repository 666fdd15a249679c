/*
 * Turret states, from Idle through Action to Destruction.
 */
namespace Battle
{
	public enum TurretStatus
	{
		Idle,
		Action,
		AfterInvocationDestruction,
		Destruction
	}
}
