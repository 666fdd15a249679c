/*
 * Sort orders for BBS lists: Contribution, Favorite or Reply.
 */
namespace BBS
{
	public enum BBSSortType
	{
		Contribution,
		Favorite,
		Reply
	}
}
