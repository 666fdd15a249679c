namespace RankingDatabase
{
	public enum UserType
	{
		None,
		User,
		Npc
	}
}
