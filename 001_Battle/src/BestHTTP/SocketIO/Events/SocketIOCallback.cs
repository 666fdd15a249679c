/*
 * Event callback with the same socket, packet and arguments shape as the ack.
 */
namespace BestHTTP.SocketIO.Events
{
	public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
