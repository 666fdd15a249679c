/*
 * Server message exposing its MessageTypes kind and filled from data via Parse.
 */
namespace BestHTTP.SignalR.Messages
{
	public interface IServerMessage
	{
		MessageTypes Type { get; }

		void Parse(object data);
	}
}
