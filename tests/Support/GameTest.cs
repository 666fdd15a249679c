// Shared test support: one game world at a time, cleared between tests, and a local API server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	static GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
	}

	protected GameTest() { Clear(); }

	public virtual void Dispose() { Clear(); }

	static void Clear()
	{
		// Every object, active or not (a scene change cut off midway leaves inactive ones); OnDestroy may make new ones.
		var all = (List<GameObject>)typeof(Host).GetField("objects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		for (int pass = 0; pass < 5 && all.Exists(o => o != null); pass++)
			foreach (GameObject o in all.ToArray()) if (o != null) UnityEngine.Object.DestroyImmediate(o);
		// Saved files too (Storage, chat timestamps): no test reads another's.
		if (Directory.Exists(Application.persistentDataPath))
			foreach (string file in Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories)) File.Delete(file);
		PlayerPrefs.DeleteAll();
		// Photon's one local client leaves its room and server, whose rooms are emptied; no callback of the old world reaches the next.
		PhotonNetwork.Disconnect();
		PhotonNetwork.isMessageQueueRunning = true;
		((List<Action>)typeof(PhotonNetwork).GetField("queue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		((Dictionary<string, Room>)typeof(PhotonNetwork).GetField("rooms", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
	}

	/// <summary>Runs frames until the condition holds; fails after the given number of frames.</summary>
	protected static void StepUntil(Func<bool> done, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Host.Step();
		Assert.True(done(), "condition not met after " + maxFrames + " frames");
	}

	// Frames with a short real-time pause, for waits on the local server.
	protected static void Wait(Func<bool> done, int frames = 300) => StepUntil(() => { Thread.Sleep(2); return done(); }, frames);

	// Gives a component the objects its prefab would: a child for each empty public or serialized GameObject or component field.
	protected static T Fill<T>(T c) where T : Component
	{
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			bool obj = f.FieldType == typeof(GameObject), comp = typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract;
			if (!(obj || comp) || f.GetValue(c) as UnityEngine.Object != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
			GameObject g = new GameObject(f.Name, typeof(RectTransform));
			g.transform.SetParent(c.transform);
			f.SetValue(c, obj ? (object)g : g.AddComponent(f.FieldType));
		}
		return c;
	}

	// A field of an object by name, public or not, declared on its type or a base type.
	static FieldInfo Field(Type t, string name) { for (; t != null; t = t.BaseType) if (t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) is FieldInfo f) return f; return null; }
	protected static object Get(object o, string name) => Field(o.GetType(), name).GetValue(o);
	protected static void Set(object o, string name, object value) => Field(o.GetType(), name).SetValue(o, value);
}

/// <summary>A local stand-in of the game's API server: answers each path with the JSON a test gives.</summary>
public sealed class TestServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, Func<string, string>> routes = new Dictionary<string, Func<string, string>>();
	public readonly List<string> Requests = new List<string>();
	public string Url { get; }

	public TestServer()
	{
		Url = "http://127.0.0.1:" + FreePort() + "/";
		listener.Prefixes.Add(Url);
		listener.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Url);
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>A port on 127.0.0.1 that nothing listens on.</summary>
	public static int FreePort()
	{
		var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>Answers requests whose path ends with <paramref name="path"/>; the handler gets the request body.</summary>
	public void On(string path, Func<string, string> json) { lock (routes) routes[path.TrimStart('/')] = json; }

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch { return; }
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			lock (Requests) Requests.Add(path);
			Func<string, string> handler = null;
			lock (routes) foreach (var r in routes) if (path.EndsWith(r.Key)) handler = r.Value;
			byte[] answer = Encoding.UTF8.GetBytes(handler == null ? "" : handler(body));
			ctx.Response.StatusCode = handler == null ? 404 : 200;
			ctx.Response.ContentType = "application/json";
			ctx.Response.OutputStream.Write(answer, 0, answer.Length);
			ctx.Response.Close();
		}
	}

	public void Dispose() { listener.Stop(); Environment.SetEnvironmentVariable("GAME_SERVER_URL", null); }
}
