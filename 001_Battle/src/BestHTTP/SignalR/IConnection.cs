/*
 * Members a SignalR connection exposes to its transports: notices for start, reconnect, abort and
 * errors, delivery of parsed server messages, URI building per RequestTypes, request preparation
 * and response parsing.
 */
using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.Transports;
using System;

namespace BestHTTP.SignalR
{
	public interface IConnection
	{
		NegotiationData NegotiationResult { get; }
		IJsonEncoder JsonEncoder { get; set; }

		void OnMessage(IServerMessage msg);

		void TransportStarted();

		void TransportReconnected();

		void TransportAborted();

		void Error(string reason);

		Uri BuildUri(RequestTypes type);

		Uri BuildUri(RequestTypes type, TransportBase transport);

		HTTPRequest PrepareRequest(HTTPRequest req, RequestTypes type);

		string ParseResponse(string responseStr);
	}
}
