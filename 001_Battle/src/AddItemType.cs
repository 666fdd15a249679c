public enum AddItemType
{
	/// <summary>
	/// Only 7 has a name; any other value cast to this type has none.
	/// </summary>
	Transfer = 7
}
