/*
 * Reports a SignalR Connection error as text, separate from the EventSource delegate.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnErrorDelegate(Connection connection, string error);
}
