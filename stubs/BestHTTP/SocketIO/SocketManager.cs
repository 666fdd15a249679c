// Stand-in for BestHTTP (BestHTTP.SocketIO): the manager and its options, over the SocketIOClient package (Engine.IO 3).
using System;
using System.Collections.Generic;

namespace BestHTTP.SocketIO
{
	public sealed class SocketOptions
	{
		public bool AutoConnect { get; set; } = true;
		public Dictionary<string, string> AdditionalQueryParams { get; set; }
		public bool Reconnection { get; set; } = true;
		public int ReconnectionAttempts { get; set; } = int.MaxValue;
		public TimeSpan ReconnectionDelay { get; set; } = TimeSpan.FromSeconds(1);
	}

	public sealed class SocketManager
	{
		public enum States { Initial, Opening, Open, Closed }

		readonly Dictionary<string, Socket> sockets = new Dictionary<string, Socket>();

		public States State { get; private set; }
		internal Uri Uri { get; private set; }
		internal SocketOptions Options { get; private set; }

		public SocketManager(Uri uri, SocketOptions options)
		{
			Uri = uri;
			Options = options ?? new SocketOptions();
			if (Options.AutoConnect) Open();
		}

		public Socket GetSocket(string nsp)
		{
			Socket socket;
			if (!sockets.TryGetValue(nsp, out socket))
			{
				sockets[nsp] = socket = new Socket(this, nsp);
				if (State == States.Opening || State == States.Open) socket.Connect();
			}
			return socket;
		}

		public void Open()
		{
			if (State == States.Opening || State == States.Open) return;
			State = States.Opening;
			foreach (var socket in sockets.Values) socket.Connect();
		}

		// Closing drops the sockets: a later GetSocket gives a fresh one without the old handlers.
		public void Close()
		{
			State = States.Closed;
			var closing = new List<Socket>(sockets.Values);
			sockets.Clear();
			foreach (var socket in closing) socket.Disconnect();
		}

		// A manager whose sockets all closed is closed, as after Close().
		internal void SocketChanged()
		{
			if (State == States.Closed) return;
			foreach (var socket in sockets.Values)
				if (socket.IsOpen) { State = States.Open; return; }
			Close();
		}
	}
}
