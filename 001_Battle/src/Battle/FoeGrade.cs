/*
 * Foe rank: None (0), MidBoss (1) or Boss (2); ActorType numbers these 3 and 4.
 */
namespace Battle
{
	public enum FoeGrade
	{
		None,
		MidBoss,
		Boss
	}
}
