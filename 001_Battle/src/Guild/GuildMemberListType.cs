namespace Guild
{
	public enum GuildMemberListType
	{
		/// <summary>
		/// None is the zero default.
		/// </summary>
		None,
		Appointment,
		Expulsion
	}
}
