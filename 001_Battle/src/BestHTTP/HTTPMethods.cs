/*
 * HTTP verbs stored in one byte, Get (0) through Patch (5).
 */
namespace BestHTTP
{
	public enum HTTPMethods : byte
	{
		Get,
		Head,
		Post,
		Put,
		Delete,
		Patch
	}
}
