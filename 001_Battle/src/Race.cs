public enum Race
{
	/// <summary>
	/// Undead is 0, which is also the default value.
	/// </summary>
	Undead
}
