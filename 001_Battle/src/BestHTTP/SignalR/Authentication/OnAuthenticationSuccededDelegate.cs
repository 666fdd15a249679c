/*
 * Reports successful authentication, passing only the provider.
 */
namespace BestHTTP.SignalR.Authentication
{
	public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
}
