/// <summary>
/// None is 0, and RANGER is an alias with the same value as Ranger.
/// </summary>
public enum Job
{
	None,
	Swordman,
	Thief,
	Warrior,
	Berserker,
	Tanker,
	Shielder,
	Archer,
	Ranger,
	Magician,
	Healer,
	Lancer,
	RANGER = Ranger
}
