namespace Guild
{
	public enum ReplyMessage
	{
		/// <summary>
		/// Values start at 1; zero matches no reply.
		/// </summary>
		Join = 1,
		Pending,
		NotJoin
	}
}
