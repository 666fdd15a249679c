namespace GuildChat
{
	public enum MEMBER_ROLE
	{
		/// <summary>
		/// The only role, value zero.
		/// </summary>
		none
	}
}
