namespace Guild
{
	public enum GuildType
	{
		Subscribe,
		Request,
		CancelRequest,
		None,
		/// <summary>
		/// Free aliases Subscribe and Requesting aliases CancelRequest.
		/// </summary>
		Free = Subscribe,
		Requesting = CancelRequest
	}
}
