namespace Battle
{
	public static class SkillConstants
	{
		public enum SkillChargeType
		{
			/// <summary>
			/// Numbering starts at 1, so 0 is not a member; later members count up by one.
			/// </summary>
			DamageValue = 1,
			BuffValue,
			BuffTime,
			DebuffStack,
			DebuffTime,
			GravityStack,
			HateValue,
			BreakValue,
			Hitstop,
			PowerX,
			PowerY,
			AirAtk,
			DownAtk,
			BoundAtk,
			KirimomiAtk,
			DaisharinAtk,
			HaritsukeAtk,
			KnockbackPower,
			ForceKnockbackPower
		}
	}
}
