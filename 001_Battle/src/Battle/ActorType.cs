/*
 * Actor kinds in battle, with None as the zero default.
 */
namespace Battle
{
	public enum ActorType
	{
		None,
		Ally,
		Minion,
		MidBoss,
		Boss
	}
}
