/*
 * Acknowledgement callback taking a socket, a packet and variable arguments.
 */
namespace BestHTTP.SocketIO.Events
{
	public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
}
