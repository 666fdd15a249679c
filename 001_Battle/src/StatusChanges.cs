/// <summary>
/// Status effect ids: None is 0, then boosts, resists and enchants, ending with ResistCharm at 41.
/// </summary>
public enum StatusChanges
{
	None,
	AgiBoost,
	Haste,
	Invincible,
	FireBoost,
	WaterBoost,
	EarthBoost,
	LightBoost,
	DarkBoost,
	FireResist,
	WaterResist,
	EarthResist,
	LightResist,
	DarkResist,
	EnchantPoison,
	EnchantParalysis,
	EnchantRust,
	Regenerate,
	Rage,
	/// <summary>
	/// The explicit 20 leaves 19 unnamed after Rage (18).
	/// </summary>
	Berserk = 20,
	Shield,
	Concentrate,
	ResistPoison,
	ResistParalysis,
	ResistFreeze,
	ResistBurn,
	ResistFeather,
	ResistCurse,
	ResistSilence,
	AtkBoost,
	CutDamage,
	BreakBoost,
	Guts,
	NoCoolDown,
	CastBoost,
	MoveSpeedBoost,
	NewBerserk,
	ResistBlind,
	ResistDeath,
	ResistConfusion,
	ResistCharm
}
