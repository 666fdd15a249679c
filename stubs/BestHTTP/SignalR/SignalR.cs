// Stand-in for BestHTTP (BestHTTP.SignalR): the connection, hub, transport and message types its delegates and interfaces name.
namespace BestHTTP.SignalR
{
	public sealed class Connection { }

	public sealed class NegotiationData { }
}

namespace BestHTTP.SignalR.Hubs
{
	public class Hub { }
}

namespace BestHTTP.SignalR.Transports
{
	public enum TransportStates { }

	public abstract class TransportBase { }
}

namespace BestHTTP.SignalR.Messages
{
	public struct ClientMessage { }

	public sealed class MethodCallMessage { }

	public sealed class ResultMessage { }

	public sealed class FailureMessage { }

	public sealed class ProgressMessage { }
}
