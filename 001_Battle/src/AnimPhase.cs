public enum AnimPhase
{
	/// <summary>
	/// Pickup is the only member and has value 0, the type's default.
	/// </summary>
	Pickup
}
