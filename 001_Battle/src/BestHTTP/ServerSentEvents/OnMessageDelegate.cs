/*
 * Delivers a Message from an EventSource; same shape as OnEventDelegate.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnMessageDelegate(EventSource eventSource, Message message);
}
