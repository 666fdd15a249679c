/*
 * Notifies that a SignalR Connection is connected.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnConnectedDelegate(Connection connection);
}
