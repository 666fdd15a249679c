/*
 * WebSocket frame source that reports its frame type and returns its bytes.
 */
namespace BestHTTP.WebSocket.Frames
{
	public interface IWebSocketFrameWriter
	{
		WebSocketFrameTypes Type { get; }

		byte[] Get();
	}
}
