/*
 * Reports a WebSocket failure as an Exception.
 */
using System;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
}
