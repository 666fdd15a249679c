/*
 * Reports a WebSocket failure as a text reason rather than an Exception.
 */
namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);
}
