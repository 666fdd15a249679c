/*
 * Reports a Connection moving between two ConnectionStates values.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);
}
