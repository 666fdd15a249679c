/*
 * Shared effect ids that start at 1. None sits at 9, so the default zero matches no member, and
 * inserting an entry shifts every later value.
 */
namespace Battle
{
	public enum CommonEffectID
	{
		SpecialAction = 1,
		JobAction,
		EnemyAction,
		EnemyAction2,
		DisappearBoss,
		Break,
		ChargeIn,
		ChargeOut,
		None,
		SpawnHadesMinion,
		SpawnNatureBoss,
		SpawnHadesBoss,
		DisappearAlly,
		DisappearMinion,
		UltCast,
		BreakParts,
		Step,
		Backstep,
		Down,
		Bound,
		LeapRight,
		LeapLeft,
		ReviveContinue,
		Revive,
		DeathEnemy,
		DeathBoss,
		Countdown,
		DefenseMonsterCount,
		WeaponSkill,
		GradeUpFeather,
		Blind,
		GradUpBlind
	}
}
