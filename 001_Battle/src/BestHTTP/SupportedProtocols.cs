/*
 * Protocols a connection can serve, with Unknown as the zero default.
 */
namespace BestHTTP
{
	public enum SupportedProtocols
	{
		Unknown,
		HTTP,
		WebSocket,
		ServerSentEvents
	}
}
