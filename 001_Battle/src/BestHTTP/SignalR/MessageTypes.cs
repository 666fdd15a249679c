/*
 * Kinds of server message that IServerMessage reports through Type.
 */
namespace BestHTTP.SignalR
{
	public enum MessageTypes
	{
		KeepAlive,
		Data,
		Multiple,
		Result,
		Failure,
		MethodCall,
		Progress
	}
}
