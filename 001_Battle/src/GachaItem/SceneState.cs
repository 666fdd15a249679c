namespace GachaItem
{
	public enum SceneState
	{
		/// <summary>
		/// Loading is the zero default.
		/// </summary>
		Loading,
		Building,
		Gacha,
		Result
	}
}
