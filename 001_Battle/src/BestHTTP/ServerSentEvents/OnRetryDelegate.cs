/*
 * Retry callback for an EventSource; unlike the others it returns bool.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate bool OnRetryDelegate(EventSource eventSource);
}
