/*
 * Special AI ids: Trainer is 98 and RareEnemy follows as 99.
 */
namespace Battle
{
	public enum UniqueAIs
	{
		Trainer = 98,
		RareEnemy
	}
}
