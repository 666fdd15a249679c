public enum FRIEND_STATUS
{
	OffLine,
	OnLine,
	InBattle,
	Training,
	/// <summary>
	/// Offline and NonOnline are aliases of OffLine; all three are zero.
	/// </summary>
	Offline = OffLine,
	NonOnline = OffLine
}
