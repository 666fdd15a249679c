/// <summary>
/// Values are explicit; renumbering changes any integer already mapped to a member.
/// </summary>
public enum UnitTextureSuffix
{
	Normal = 0,
	SelPortrait = 1
}
