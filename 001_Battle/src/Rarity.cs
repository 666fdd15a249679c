public enum Rarity
{
	/// <summary>
	/// Only 2 is named, and default(Rarity) 0 has no name.
	/// </summary>
	SR = 2
}
