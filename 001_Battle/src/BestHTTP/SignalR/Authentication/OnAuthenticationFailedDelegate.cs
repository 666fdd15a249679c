/*
 * Reports failed authentication with the provider and a text reason.
 */
namespace BestHTTP.SignalR.Authentication
{
	public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);
}
