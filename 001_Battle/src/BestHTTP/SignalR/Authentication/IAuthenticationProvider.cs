/*
 * Pluggable SignalR authentication: events report success or failure, and PrepareRequest can alter
 * each request according to its RequestTypes kind.
 */
namespace BestHTTP.SignalR.Authentication
{
	public interface IAuthenticationProvider
	{
		event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;

		event OnAuthenticationFailedDelegate OnAuthenticationFailed;

		bool IsPreAuthRequired { get; }

		void StartAuthentication();

		void PrepareRequest(HTTPRequest request, RequestTypes type);
	}
}
