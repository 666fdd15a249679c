public enum ScenePhase
{
	/// <summary>
	/// Top is 0, the default, and Gacha is 1.
	/// </summary>
	Top,
	Gacha
}
