/*
 * Socket.IO JSON codec working on object lists, unlike SignalR's dictionary decoder.
 */
using System.Collections.Generic;

namespace BestHTTP.SocketIO.JsonEncoders
{
	public interface IJsonEncoder
	{
		List<object> Decode(string json);

		string Encode(List<object> obj);
	}
}
