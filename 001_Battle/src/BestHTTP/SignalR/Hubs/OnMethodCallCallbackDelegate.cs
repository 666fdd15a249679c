/*
 * Passes a hub and the MethodCallMessage it received.
 */
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR.Hubs
{
	public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);
}
