/*
 * Drop kinds: four soul crystal sizes, Orb, and three engram colors; None is zero.
 */
namespace Battle
{
	public enum DropItemType
	{
		None,
		SmallSoulCrystal,
		MediumSoulCrystal,
		LargeSoulCrystal,
		ExtraLargeSoulCrystal,
		Orb,
		GreenEngram,
		BlueEngram,
		GoldEngram
	}
}
