// Stand-in for BestHTTP (BestHTTP.ServerSentEvents): the event source and message types its delegates name.
namespace BestHTTP.ServerSentEvents
{
	public class EventSource { }

	public sealed class Message { }
}
