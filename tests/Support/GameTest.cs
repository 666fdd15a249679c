// Shared test support: one game world at a time, cleared between tests, and a local API server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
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
		// Photon's one local client leaves its room and server; no callback of the old world reaches the next.
		PhotonNetwork.Disconnect();
		PhotonNetwork.isMessageQueueRunning = true;
		((List<Action>)typeof(PhotonNetwork).GetField("queue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
	}

	/// <summary>Runs frames until the condition holds; fails after the given number of frames.</summary>
	protected static void StepUntil(Func<bool> done, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Host.Step();
		Assert.True(done(), "condition not met after " + maxFrames + " frames");
	}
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
		var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Url);
		listener.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Url);
		new Thread(Serve) { IsBackground = true }.Start();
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
