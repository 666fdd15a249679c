/*
 * Passes the Connection, an HTTPRequest and its RequestTypes kind for adjustment.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnPrepareRequestDelegate(Connection connection, HTTPRequest req, RequestTypes type);
}
