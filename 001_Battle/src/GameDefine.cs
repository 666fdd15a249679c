public static class GameDefine
{
	public enum UnitAssets
	{
		/// <summary>
		/// Explicit indices 0 and 1.
		/// </summary>
		ID = 0,
		ALPHA = 1
	}
}
