namespace UnitDetail
{
	public enum DetailState
	{
		/// <summary>
		/// DetailMain is 0, the default, and the rest follow in declared order.
		/// </summary>
		DetailMain,
		LvUp,
		BreakLimit,
		SkillList,
		SkillUpGrade,
		AccessaryAttach,
		AbilityDetail
	}
}
