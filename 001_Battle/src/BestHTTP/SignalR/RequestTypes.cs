/*
 * Kinds of SignalR request, used by BuildUri and PrepareRequest.
 */
namespace BestHTTP.SignalR
{
	public enum RequestTypes
	{
		Negotiate,
		Connect,
		Start,
		Poll,
		Send,
		Reconnect,
		Abort,
		Ping
	}
}
