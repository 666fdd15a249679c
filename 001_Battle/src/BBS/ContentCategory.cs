/*
 * Post categories numbered from 1, so zero matches no member.
 */
namespace BBS
{
	public enum ContentCategory
	{
		Capture = 1,
		Question
	}
}
