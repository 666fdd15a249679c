// Stand-in for BestHTTP (BestHTTP.SocketIO): a namespace socket over SocketIOClient (Engine.IO 3, WebSocket); events run on the frame loop with BestHTTP's argument shapes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.Json;
using System.Threading.Tasks;
using BestHTTP.SocketIO.Events;
using SocketIOClient;

namespace BestHTTP.SocketIO
{
	public enum SocketIOEventTypes { Connect, Disconnect }

	public sealed class Packet { }

	public sealed class Socket
	{
		readonly SocketManager manager;
		readonly string nsp;
		readonly Dictionary<string, List<KeyValuePair<SocketIOCallback, bool>>> handlers = new Dictionary<string, List<KeyValuePair<SocketIOCallback, bool>>>();
		SocketIOClient.SocketIO io;
		Task sending = Task.CompletedTask;

		public bool IsOpen { get; private set; }

		internal Socket(SocketManager manager, string nsp)
		{
			this.manager = manager;
			this.nsp = nsp;
		}

		public void On(string eventName, SocketIOCallback callback) { Add(eventName, callback, false); }

		public void On(SocketIOEventTypes type, SocketIOCallback callback) { Add(type == SocketIOEventTypes.Connect ? "connect" : "disconnect", callback, false); }

		public void Once(string eventName, SocketIOCallback callback) { Add(eventName, callback, true); }

		public void Off() { handlers.Clear(); }

		public Socket Emit(string eventName, params object[] args)
		{
			var client = io;
			if (client == null) return this;
			sending = sending.ContinueWith(_ => client.EmitAsync(eventName, args)).Unwrap();
			sending.ContinueWith(t => UnityEngine.Debug.LogWarning("Socket.IO emit " + eventName + ": " + t.Exception.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);
			return this;
		}

		void Add(string eventName, SocketIOCallback callback, bool once)
		{
			List<KeyValuePair<SocketIOCallback, bool>> list;
			if (!handlers.TryGetValue(eventName, out list)) handlers[eventName] = list = new List<KeyValuePair<SocketIOCallback, bool>>();
			list.Add(new KeyValuePair<SocketIOCallback, bool>(callback, once));
		}

		void Fire(string eventName, object[] args)
		{
			List<KeyValuePair<SocketIOCallback, bool>> list;
			if (!handlers.TryGetValue(eventName, out list)) return;
			// Handlers get an empty Packet here, whereas in BestHTTP the packet carries the
			// received event's data.
			var packet = new Packet();
			foreach (var handler in list.ToArray())
			{
				if (handler.Value) list.Remove(handler);
				handler.Key(this, packet, args);
			}
		}

		internal void Connect()
		{
			var options = manager.Options;
			var query = new NameValueCollection();
			if (options.AdditionalQueryParams != null)
				foreach (var pair in options.AdditionalQueryParams) query[pair.Key] = pair.Value;
			var clientOptions = new SocketIOOptions
			{
				EIO = SocketIOClient.Common.EngineIO.V3,
				Transport = SocketIOClient.Common.TransportProtocol.WebSocket,
				Query = query,
				Reconnection = options.Reconnection && options.ReconnectionAttempts > 0,
				ReconnectionAttempts = Math.Max(1, options.ReconnectionAttempts),
				ReconnectionDelayMax = (int)options.ReconnectionDelay.TotalMilliseconds,
			};
			var path = manager.Uri.AbsolutePath.TrimEnd('/');
			if (path.Length > 0) clientOptions.Path = path;
			var client = new SocketIOClient.SocketIO(new Uri(manager.Uri.GetLeftPart(UriPartial.Authority) + nsp), clientOptions);
			client.OnConnected += (s, e) => FrameQueue.Post(() => { if (io != client) return; IsOpen = true; manager.SocketChanged(); Fire("connect", new object[0]); });
			client.OnDisconnected += (s, reason) => FrameQueue.Post(() => { if (io == client) Closed(); });
			client.OnAny((eventName, context) =>
			{
				var args = Decode(context.RawText);
				FrameQueue.Post(() => { if (io == client) Fire(eventName, args); });
				return Task.CompletedTask;
			});
			io = client;
			client.ConnectAsync().ContinueWith(t => FrameQueue.Post(() => { if (io == client) { UnityEngine.Debug.LogWarning("Socket.IO connect " + nsp + ": " + t.Exception.GetBaseException().Message); manager.SocketChanged(); } }), TaskContinuationOptions.OnlyOnFaulted);
		}

		internal void Disconnect()
		{
			var client = io;
			io = null;
			Closed();
			if (client != null) client.DisconnectAsync().ContinueWith(_ => client.Dispose());
		}

		void Closed()
		{
			if (!IsOpen) return;
			IsOpen = false;
			manager.SocketChanged();
			Fire("disconnect", new object[0]);
		}

		// BestHTTP hands the arguments over as Dictionary<string, object>, List<object>, string, number, bool or null.
		static object[] Decode(string raw)
		{
			using (var doc = JsonDocument.Parse(raw))
			{
				var args = new List<object>();
				int i = 0;
				foreach (var element in doc.RootElement.EnumerateArray())
					if (i++ > 0) args.Add(ToObject(element));
				return args.ToArray();
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dic = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) dic[p.Name] = ToObject(p.Value);
					return dic;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in e.EnumerateArray()) list.Add(ToObject(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
