/*
 * Class ids: None is -1, Swordman 0, Warrior 1, Tank 2, Archer 3, Mage 4.
 */
namespace Battle
{
	public enum ClassType
	{
		None = -1,
		Swordman,
		Tank = 2,
		Archer,
		Mage,
		Warrior = 1
	}
}
