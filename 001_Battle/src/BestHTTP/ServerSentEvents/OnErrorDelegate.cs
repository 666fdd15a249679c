/*
 * Reports an EventSource error as a text message.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnErrorDelegate(EventSource eventSource, string error);
}
