/*
 * Slots run -1 to 3; LocalPlayer, Ours and Blue all equal LeaderUnit (0).
 */
namespace BattleLobby
{
	public enum PartyType
	{
		None = -1,
		LeaderUnit,
		NPC_A,
		NPC_B,
		NPC_C,
		LocalPlayer = LeaderUnit,
		Ours = LeaderUnit,
		Blue = LeaderUnit
	}
}
