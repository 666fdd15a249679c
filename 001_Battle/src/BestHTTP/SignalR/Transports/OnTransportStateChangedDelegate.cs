/*
 * Reports a transport's change from an old state to a new one.
 */
namespace BestHTTP.SignalR.Transports
{
	public delegate void OnTransportStateChangedDelegate(TransportBase transport, TransportStates oldState, TransportStates newState);
}
