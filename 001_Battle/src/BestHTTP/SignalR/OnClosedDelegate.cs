/*
 * Notifies that a SignalR Connection has closed.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnClosedDelegate(Connection connection);
}
