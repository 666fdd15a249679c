/*
 * Kinds of BBS request, from GetList (0) to Select (5).
 */
namespace BBS
{
	public enum TransmissionType
	{
		GetList,
		NewContribution,
		Reply,
		Report,
		Favorite,
		Select
	}
}
