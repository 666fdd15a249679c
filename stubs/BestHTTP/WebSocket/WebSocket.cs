// Stand-in for BestHTTP (BestHTTP.WebSocket): the web socket and frame types its delegates and interfaces name.
namespace BestHTTP.WebSocket
{
	public sealed class WebSocket { }
}

namespace BestHTTP.WebSocket.Frames
{
	public enum WebSocketFrameTypes { }

	public sealed class WebSocketFrameReader { }
}
