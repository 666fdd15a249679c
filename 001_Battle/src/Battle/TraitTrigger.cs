/*
 * Conditions that fire a trait, numbered 0 to 39. Many Cast and Hit entries pair with TraitType
 * kinds such as Kiriage, Tornado and Taunt, and the JustOnce entries echo HpOver, HpFewer,
 * ComboOver and ComboFewer.
 */
namespace Battle
{
	public enum TraitTrigger
	{
		Always,
		HpOver,
		HpFewer,
		BossBreak,
		ComboOver,
		ComboFewer,
		CastKiriage,
		CastDodge,
		SuccessDodge,
		CastTornado,
		CastBerserk,
		CastAreaShield,
		CastTaunt,
		CastSnipe,
		CastFootholdTrap,
		HitFootholdTrap,
		CastConcentrate,
		CastTargetHeal,
		KillEnemy,
		HitTargetHeal,
		HitTornado,
		HitTaunt,
		ActivatingSnipe,
		CancelSnipe,
		WaveFirst,
		WaveStart,
		BossWave,
		HpOverJustOnce,
		HpFewerJustOnce,
		ComboOverJustOnce,
		ComboFewerJustOnce,
		SpecificMonster,
		SpecificMonsterType,
		SpecificUseElement,
		SpecificUseDebuff,
		SpecificWeakElement,
		SpecificDebuff,
		SpecificRageEnemy,
		SpecificBreakBoss,
		SpecificNotBreakBoss
	}
}
