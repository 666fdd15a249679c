/// <summary>
/// Weapon job filters, with All as zero and 15 specific jobs.
/// </summary>
public enum WeaponJob
{
	All,
	LightWarrior,
	Swordman,
	Thief,
	HeavyWarrior,
	Berserker,
	Warrior,
	Shield,
	Tanker,
	Shielder,
	Ranged,
	Archer,
	Ranger,
	Magicians,
	Magician,
	Healer
}
