namespace Guild
{
    public enum GuildRequestStatus
    {
        /// <summary>
        /// Values start at 1; zero matches no status.
        /// </summary>
        Approve = 1,
        UnApprove = 2
    }
}
