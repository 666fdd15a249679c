/*
 * EventSource states: Initial, Connecting, Open, Retrying, Closing and Closed.
 */
namespace BestHTTP.ServerSentEvents
{
	public enum States
	{
		Initial,
		Connecting,
		Open,
		Retrying,
		Closing,
		Closed
	}
}
