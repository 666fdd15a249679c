public partial class GameDataManager
{
	public enum RoomStatus
	{
		/// <summary>
		/// Only status; Active is zero, the default.
		/// </summary>
		Active
	}
}
