/*
 * Passes a hub, a method name and any number of arguments.
 */
namespace BestHTTP.SignalR.Hubs
{
	public delegate void OnMethodCallDelegate(Hub hub, string method, params object[] args);
}
