/*
 * Log severities ordered All (0) through None (5).
 */
namespace BestHTTP.Logger
{
	public enum Loglevels
	{
		All,
		Information,
		Warning,
		Error,
		Exception,
		None
	}
}
