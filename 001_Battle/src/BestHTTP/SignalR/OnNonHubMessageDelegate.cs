/*
 * Delivers untyped object data for messages outside the hubs.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnNonHubMessageDelegate(Connection connection, object data);
}
