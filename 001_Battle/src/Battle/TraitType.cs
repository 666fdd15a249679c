/*
 * Trait effect kinds numbered from None (0). Affecting entries run 1 to 18, the Cancel entries and
 * FlipAction 19 to 26, action kinds from Kiriage (27) to TargetHeal (36), then bonus, Specific and
 * Comprehensive modifiers up to StackUP (54). Inside namespace Battle this name takes precedence
 * over the global TraitType.
 */
namespace Battle
{
	public enum TraitType
	{
		None,
		AffectingAtk,
		AffectingHp,
		AffectingAgi,
		AffectingKnockbackResist,
		AffectingStatusAilmentResist,
		AffectingElementAtk,
		AffectingElementResist,
		AffectingBreakValue,
		AffectingRecast,
		AffectingCastTime,
		AffectingChargeTime,
		AffectingHeal,
		AffectingBuffValue,
		AffectingBuffTime,
		AffectingHateValue,
		AffectingStatusAilmentStack,
		AffectingUltGauge,
		AffectingHpRestore,
		CancelAtk,
		CancelSpecialAtk,
		CancelJobSkill,
		CancelBackstep,
		CancelCast,
		CancelCharge,
		FlipAction,
		CancelSpecialAtkAtAtkOnce,
		Kiriage,
		Dodge,
		Tornado,
		Berserk,
		AreaShield,
		Taunt,
		Snipe,
		FootholdTrap,
		Concentrate,
		TargetHeal,
		ExpBonus,
		Gain,
		UltCharge,
		CooldownReduced,
		GetBuff,
		GetDebuff,
		SpecificAffectingDamage,
		SpecificAffectingBreak,
		SpecificAffectingDamageCut,
		SpecificAffectingHate,
		GimmickKiller,
		ComprehensiveUPElement,
		ComprehensiveUpStory,
		ComprehensiveUpEvent,
		ComprehensiveUpMulti,
		ComprehensiveUpTower,
		ComprehensiveUpdimension,
		StackUP
	}
}
