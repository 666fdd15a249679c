/// <summary>
/// Values start at 1, so 0 matches no named member.
/// </summary>
public enum InvitationType
{
	Rare = 1,
	Unique = 2,
	Pickup = 3
}
