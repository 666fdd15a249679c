/*
 * Turns objects into JSON text and decodes JSON into a string-keyed dictionary.
 */
using System.Collections.Generic;

namespace BestHTTP.SignalR.JsonEncoders
{
	public interface IJsonEncoder
	{
		IDictionary<string, object> DecodeMessage(string json);

		string Encode(object obj);
	}
}
