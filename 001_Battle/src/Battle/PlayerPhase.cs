/*
 * Player phases, from None through Moving and spawning to Play, plus Reconnect.
 */
namespace Battle
{
	public enum PlayerPhase
	{
		None,
		Moving,
		Prepared,
		SpawnReady,
		Spawned,
		Play,
		Reconnect
	}
}
