/*
 * Unit roles, from None (0) to ALL (13).
 */
namespace Battle
{
	public enum Role
	{
		None,
		ComboMaker,
		MultiAttacker,
		Debuffer,
		Nuker,
		Breaker,
		AoE,
		Defender,
		Pusher,
		HateController,
		Leaper,
		Buffer,
		Healer,
		ALL
	}
}
