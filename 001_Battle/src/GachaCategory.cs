public enum GachaCategory
{
	/// <summary>
	/// Scout is the zero default.
	/// </summary>
	Scout,
	Weapon
}
