/*
 * Reports an EventSource moving from an old state to a new one.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);
}
