namespace Guild
{
	public partial class GuildManager
	{
		/// <summary>
		/// Member is zero, so an unset value reads as Member.
		/// </summary>
		public enum Authority
		{
			Master = 1,
			SubMaster,
			Member = 0
		}
	}
}
