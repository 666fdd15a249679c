/*
 * Reports WebSocket closure with a ushort close code and message text.
 */
namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);
}
