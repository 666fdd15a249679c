namespace Guild
{
	public enum GuildRequestListType
	{
		/// <summary>
		/// Recommend is the zero default.
		/// </summary>
		Recommend,
		Search,
		Applying
	}
}
