public enum EquipWeaponType
{
	/// <summary>
	/// Numbering starts at 1, so zero is no slot.
	/// </summary>
	MAIN_WEAPON = 1,
	SUB_WEAPON
}
