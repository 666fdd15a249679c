namespace GuildChat
{
	public enum LogType
	{
		/// <summary>
		/// GetUnit is the zero default.
		/// </summary>
		GetUnit,
		Facility
	}
}
