namespace Guild
{
    public enum GuildRequestStatus
    {
        Approve,
        UnApprove
    }
}
