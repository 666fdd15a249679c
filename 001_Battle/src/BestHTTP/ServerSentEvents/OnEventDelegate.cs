/*
 * Delivers a Message from an EventSource; same shape as OnMessageDelegate.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnEventDelegate(EventSource eventSource, Message message);
}
