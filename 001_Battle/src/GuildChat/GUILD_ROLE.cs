namespace GuildChat
{
	public enum GUILD_ROLE
	{
		Master = 1,
		SubMaster,
		Member
	}
}
