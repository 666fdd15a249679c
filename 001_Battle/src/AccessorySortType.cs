public enum AccessorySortType
{
	Rarity,
	Level,
	Equip,
	Get,
	/// <summary>
	/// Each Up name is an alias with the same value as its base member, so one switch cannot list
	/// both as cases.
	/// </summary>
	RarityUp = Rarity,
	LevelUp = Level,
	EquipUp = Equip,
	GetUp = Get
}
