/*
 * Signals an opened WebSocket, passing only the socket.
 */
namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
}
