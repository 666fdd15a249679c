/// <summary>
/// Global trait kinds: None -1, StatusUp 0, RateUp 1; separate from Battle.TraitType.
/// </summary>
public enum TraitType
{
	None = -1,
	StatusUp,
	RateUp
}
