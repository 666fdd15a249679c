/*
 * Hit effect ids from 1. Slash, Smash, Shot and Magic each take six ids in Normal, Fire, Water,
 * Earth, Light, Dark order, so FireShot is 14.
 */
namespace Battle
{
	public enum HitEffectID
	{
		NormalSlash = 1,
		FireSlash,
		WaterSlash,
		EarthSlash,
		LightSlash,
		DarkSlash,
		NormalSmash,
		FireSmash,
		WaterSmash,
		EarthSmash,
		LightSmash,
		DarkSmash,
		NormalShot,
		FireShot,
		WaterShot,
		EarthShot,
		LightShot,
		DarkShot,
		NormalMagic,
		FireMagic,
		WaterMagic,
		EarthMagic,
		LightMagic,
		DarkMagic,
		Paralysis,
		Poison,
		Rust,
		Block,
		Heal,
		Weakpoint
	}
}
