public enum RoomStatus
{
	/// <summary>
	/// Implicit values 0 to 6 in declared order, so reordering renumbers them.
	/// </summary>
	Lobby,
	Battle,
	Wait,
	MasterWait,
	Play,
	Result,
	Finish
}
