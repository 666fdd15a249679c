/*
 * Delivers a received text WebSocket message as a string.
 */
namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
}
