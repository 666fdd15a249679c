// Tests of the social part's sending side: what the game emits on the chat socket (to a local Socket.IO server), guild screens and profiles over the API.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Social2;

// A minimal Socket.IO 2 server (Engine.IO 3 over WebSocket) on 127.0.0.1: opens namespaces, answers pings, records events and sends them.
public sealed class Social2ChatServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	public readonly List<string> Received = new List<string>();
	public readonly List<string> Log = new List<string>();
	WebSocket ws;
	string nsp;
	public string Url { get; }

	public Social2ChatServer()
	{
		var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		Task.Run(Accept);
	}

	async Task Accept()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = await listener.GetContextAsync(); } catch { return; }
			lock (Log) Log.Add("HTTP " + ctx.Request.RawUrl + " ws=" + ctx.Request.IsWebSocketRequest);
			if (!ctx.Request.IsWebSocketRequest) { ctx.Response.StatusCode = 400; ctx.Response.Close(); continue; }
			ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
			_ = Serve(ws);
		}
	}

	Task Send(WebSocket s, string text) { lock (Log) Log.Add("> " + text); return s.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }

	async Task Serve(WebSocket s)
	{
		await Send(s, "0{\"sid\":\"s1\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000}");
		await Send(s, "40");
		var buffer = new byte[65536];
		var text = new StringBuilder();
		while (s.State == WebSocketState.Open)
		{
			WebSocketReceiveResult r;
			try { r = await s.ReceiveAsync(buffer, CancellationToken.None); } catch { return; }
			if (r.MessageType == WebSocketMessageType.Close) return;
			text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
			if (!r.EndOfMessage) continue;
			string p = text.ToString();
			text.Clear();
			lock (Log) Log.Add("< " + p);
			if (p == "2") await Send(s, "3");
			else if (p.StartsWith("40/")) { nsp = p.Substring(2).Split(',', '?')[0]; await Send(s, "40" + nsp + ","); }
			else if (p.StartsWith("42"))
			{
				lock (Received) Received.Add(p.Substring(p.IndexOf('[')));
			}
		}
	}

	// The server's event on the game's namespace, as Socket.IO 2 frames it.
	public void Emit(string ev, params object[] args) => Send(ws, "42" + nsp + "," + JsonSerializer.Serialize(new object[] { ev }.Concat(args))).Wait();

	public void Dispose() { listener.Stop(); }
}

// What the scene's prefabs hold: a child object for each empty public or serialized object field of a screen.
static class Social2
{
	internal static T Wired<T>(GameObject go = null) where T : Component
	{
		go = go ?? new GameObject(typeof(T).Name, typeof(RectTransform));
		T c = go.GetComponent<T>() ?? go.AddComponent<T>();
		for (Type t = typeof(T); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(c) as UnityEngine.Object != null || !(f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)) continue;
				GameObject child = new GameObject(f.Name, typeof(RectTransform));
				child.transform.SetParent(go.transform);
				f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)child : child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
			}
		return c;
	}

	internal static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
	internal static void Field(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(o, value);
	internal static void Wait(Func<bool> done) { for (int i = 0; i < 300 && !done(); i++) { Host.Step(); Thread.Sleep(5); } Assert.True(done()); }
}

public class Social2ChatTests : GameTest
{
	readonly Social2ChatServer server = new Social2ChatServer();
	readonly GameChatManager chat;
	static ChatDataBase Db => Singleton<ChatDataBase>.Instance;

	public Social2ChatTests()
	{
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		// The chat object of the scene: one controller of each kind; the chat server's address and the player come from the login.
		GameObject obj = new GameObject("ChatObj");
		foreach (Type t in new[] { typeof(FriendController), typeof(GroupController), typeof(GuildApiController), typeof(LogfeedController), typeof(UserDetailController), typeof(GroupInfoController) })
			obj.AddComponent(t);
		chat = Singleton<GameChatManager>.Instance;
		Field(chat, "ChatObj", obj);
		gm.GameData.SetChatURL(server.Url);
		gm.GameData.SetChatProductID("p1");
		Field(gm.GameData.userData, "id", 1L);
		Field(gm.GameData.userData, "tutorial", 99);
		chat.PowerConnect();
		Wait(() => chat.IsConnecting());
	}

	public override void Dispose() { UnityEngine.Object.DestroyImmediate(chat); base.Dispose(); server.Dispose(); }


	// The first event of that name that reached the server, as its JSON array.
	string Sent(string ev)
	{
		string found = null;
		Wait(() => { lock (server.Received) found = server.Received.FirstOrDefault(r => r.StartsWith("[\"" + ev + "\"")); return found != null; });
		return found;
	}

	[Fact]
	public void ConnectingLogsInAndAsksForWhatChangedSinceTheStoredTimes()
	{
		Assert.Contains("uid=1", server.Log[0]);
		Assert.Contains("pid=p1", server.Log[0]);
		Assert.Equal("[\"initialize\"]", Sent("initialize"));
		Assert.Equal("[\"set_login_status\",1]", Sent("set_login_status"));
		Assert.StartsWith("[\"get_initial_data\",\"0\",\"0\",", Sent("get_initial_data"));
	}

	[Fact]
	public void FriendChatSendButtonSendsTheTypedMessage()
	{
		FriendChatUIController ui = Wired<FriendChatUIController>();
		ui.Init(new FriendData { id = 5, userName = "Aki" }, () => { });
		UnityEngine.UI.InputField input = Get<UnityEngine.UI.InputField>(ui, "inputField");
		input.text = "hello";
		Get<UnityEngine.UI.Button>(ui, "sendButton").onClick.Invoke();
		Assert.Equal("[\"send_friend_message\",\"5\",\"hello\"]", Sent("send_friend_message"));
		Assert.Equal("", input.text);
	}
}
