/*
 * HTTP authentication schemes: Unknown, Basic or Digest.
 */
namespace BestHTTP.Authentication
{
	public enum AuthenticationTypes
	{
		Unknown,
		Basic,
		Digest
	}
}
