/*
 * SignalR connection states, from Initial through Authenticating and Negotiating to Closed.
 */
namespace BestHTTP.SignalR
{
	public enum ConnectionStates
	{
		Initial,
		Authenticating,
		Negotiating,
		Connecting,
		Connected,
		Reconnecting,
		Closed
	}
}
