// Stand-in for CRIWARE File System (CriFs*): binders, bind and install requests that do their file work on this machine and finish.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class CriFsRequest : IDisposable
{
	internal Task work;
	public string error { get; internal set; }
	public bool isDisposed { get; private set; }
	public bool isDone => work == null || work.IsCompleted;
	/// <summary>
	/// Only ever 0 or 1; CRI File System also reports progress while the request runs.
	/// </summary>
	public float progress => isDone ? 1f : 0f;

	internal void Run(Action action)
	{
		work = Task.Run(() => { try { action(); } catch (Exception e) { error = e.Message; } });
	}

	public Coroutine WaitForDone(MonoBehaviour mb) => mb.StartCoroutine(Wait());
	System.Collections.IEnumerator Wait() { while (!isDone) yield return null; }
	public void Dispose() { isDisposed = true; }
}

public class CriFsInstallRequest : CriFsRequest { }

public class CriFsBindRequest : CriFsRequest
{
	public uint bindId { get; internal set; }
}

public class CriFsLoadAssetBundleRequest : CriFsRequest
{
	public AssetBundle assetBundle { get; internal set; }
}

public class CriFsBinder : IDisposable
{
	static readonly Dictionary<uint, KeyValuePair<CriFsBinder, string>> bound = new Dictionary<uint, KeyValuePair<CriFsBinder, string>>();
	static uint lastId;

	internal static uint Bind(CriFsBinder binder, string path) { lock (bound) { bound[++lastId] = new KeyValuePair<CriFsBinder, string>(binder, path); return lastId; } }
	public static void Unbind(uint bindId) { lock (bound) bound.Remove(bindId); }

	// Size of a file bound to this binder, found by its path or by the tail of its path; -1 when none is.
	public long GetFileSize(string path)
	{
		if (string.IsNullOrEmpty(path)) return -1;
		var tail = "/" + path.Replace('\\', '/').TrimStart('/');
		lock (bound)
			foreach (var b in bound.Values)
			{
				var full = b.Value.Replace('\\', '/');
				if (b.Key == this && (full == path || full.EndsWith(tail)) && File.Exists(b.Value)) return new FileInfo(b.Value).Length;
			}
		return -1;
	}

	public void Dispose() { lock (bound) foreach (var id in new List<uint>(bound.Keys)) if (bound[id].Key == this) bound.Remove(id); }
}

public static class CriFsUtility
{
	static readonly HttpClient http = new HttpClient();

	public static CriFsInstallRequest Install(string srcPath, string dstPath)
	{
		var r = new CriFsInstallRequest();
		r.Run(() =>
		{
			var dir = Path.GetDirectoryName(dstPath);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			if (srcPath.StartsWith("http://") || srcPath.StartsWith("https://")) File.WriteAllBytes(dstPath, http.GetByteArrayAsync(srcPath).GetAwaiter().GetResult());
			else File.Copy(srcPath, dstPath, true);
		});
		return r;
	}

	public static CriFsBindRequest BindCpk(CriFsBinder targetBinder, string srcPath) => BindFile(targetBinder, srcPath);
	public static CriFsBindRequest BindFile(CriFsBinder targetBinder, string srcPath)
	{
		var r = new CriFsBindRequest();
		if (File.Exists(srcPath)) r.bindId = CriFsBinder.Bind(targetBinder, srcPath); else r.error = "Failed to bind: " + srcPath;
		return r;
	}

	public static CriFsLoadAssetBundleRequest LoadAssetBundle(CriFsBinder binder, string path, int readUnitSize)
	{
		// Finishes at once with an empty bundle named after the file and reads nothing; CriFs
		// loads the bundle's data.
		return new CriFsLoadAssetBundleRequest { assetBundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } };
	}
}
