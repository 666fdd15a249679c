/*
 * Who a trait affects: self, hit target, allies, enemies, or those in an area shield.
 */
namespace Battle
{
	public enum TraitTarget
	{
		Me,
		Hit,
		Allies,
		Enemies,
		AlliesInAreaShield,
		EnemyInAreaShield
	}
}
