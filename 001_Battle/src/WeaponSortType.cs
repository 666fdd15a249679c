/// <summary>
/// Weapon sort keys; some carry direction, such as RARITY_ASC or NAME_DESC.
/// </summary>
public enum WeaponSortType
{
	RARITY_ASC,
	RARITY,
	LEBEL,
	ATK,
	HP,
	AGL,
	EQUIP,
	GET,
	NAME_ASC,
	NAME_DESC,
	POINT_ASC,
	POINT_DESC,
	JOB
}
