/// <summary>
/// None is 0, and the other members follow from 1 in declaration order.
/// </summary>
public enum MonsterGimmickAbility
{
	None,
	GradeUpDebuff,
	DamageBarrier,
	BreakBarrier,
	PushDisabled,
	HitCorrectionDisabled,
	GravityUP,
	MinionAffordBreak,
	Reflection,
	Duplicate,
	Reborn,
	Prison,
	RandomHate
}
