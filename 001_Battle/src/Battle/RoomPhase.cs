/*
 * Room phases: None, Prepared, Battle, Result and OutOfBattle.
 */
namespace Battle
{
	public enum RoomPhase
	{
		None,
		Prepared,
		Battle,
		Result,
		OutOfBattle
	}
}
