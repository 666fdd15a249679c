/*
 * Signature for EventSource callbacks that carry no extra data.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnGeneralEventDelegate(EventSource eventSource);
}
