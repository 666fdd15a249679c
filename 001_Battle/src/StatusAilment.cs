global using StatusAilment = Battle.StatusAilment;

namespace Battle
{
	public enum StatusAilment
	{
		None,
		Poison,
		Paralysis,
		Freeze,
		Burn,
		Feather,
		Curse,
		Silence,
		Bind,
		Rust,
		/// <summary>
		/// Blind jumps to 12, leaving 11 unused. The members after it continue from 13.
		/// </summary>
		Blind = 12,
		Death,
		Confusion,
		Charm,
		GradeUpPoison,
		GradeUpParalysis,
		GradeUpFreeze,
		GradeUpBurn,
		GradeUpFeather,
		GradeUpCurse,
		GradeUpSilence,
		GradeUpBlind,
		GradeUpDeath,
		GradeUpConfusion,
		GradeUpCharm,
		NONE = None
	}
}
