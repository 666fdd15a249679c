public enum GuildRole
{
	Master = 1,
	SubMaster,
	Member = 0
}
