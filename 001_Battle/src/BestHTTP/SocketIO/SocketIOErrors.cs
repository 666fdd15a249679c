/*
 * Socket.IO error codes, from UnknownTransport (0) to User (5).
 */
namespace BestHTTP.SocketIO
{
	public enum SocketIOErrors
	{
		UnknownTransport,
		UnknownSid,
		BadHandshakeMethod,
		BadRequest,
		Internal,
		User
	}
}
