/*
 * Action kinds a cancel trait covers, from None up to All.
 */
namespace Battle
{
	public enum CancelTraitType
	{
		None,
		Move,
		Action,
		SpecialAction,
		JobAction,
		Step,
		Backstep,
		Ult,
		ASJ,
		ASJU,
		Steps,
		All
	}
}
