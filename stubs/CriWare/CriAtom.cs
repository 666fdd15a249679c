// Stand-in for CRIWARE ADX2 (CriAtom*): cue sheets, sources and playbacks; nothing is heard, a playback is prepared, plays and ends after its frames (or loops until stopped).
using System.Collections.Generic;
using UnityEngine;

public class CriAtom : MonoBehaviour
{
	static readonly Dictionary<string, CriAtomCueSheet> sheets = new Dictionary<string, CriAtomCueSheet>();

	public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, CriFsBinder binder = null)
	{
		var sheet = new CriAtomCueSheet { name = name, acb = new CriAtomExAcb() };
		sheets[name ?? ""] = sheet;
		return sheet;
	}
	public static void RemoveCueSheet(string name) { if (name != null) sheets.Remove(name); }
	public static CriAtomCueSheet GetCueSheet(string name) { CriAtomCueSheet s; return name != null && sheets.TryGetValue(name, out s) ? s : null; }
	/// <summary>
	/// Does nothing here; ADX2 sets the category's volume.
	/// </summary>
	public static void SetCategoryVolume(string name, float volume) { }
}

[System.Serializable]
public class CriAtomCueSheet
{
	public string name = "";
	public CriAtomExAcb acb;
}

public class CriAtomExAcb
{
	/// <summary>
	/// Any non-empty cue name counts as present here; the real ACB only answers true for cues it
	/// contains.
	/// </summary>
	public bool Exists(string cueName) => !string.IsNullOrEmpty(cueName);
	public bool GetCueInfo(string cueName, out CriAtomEx.CueInfo info)
	{
		// length stays 0 here; ADX2 fills in the cue's length in milliseconds.
		info = new CriAtomEx.CueInfo { name = cueName };
		return Exists(cueName);
	}
}

public static class CriAtomEx
{
	public struct CueInfo { public string name; public long length; }
	public static void RegisterAcf(CriFsBinder binder, string acfPath) { }
	public static void UnregisterAcf() { }
}

public struct CriAtomExPlayback
{
	public enum Status { Prep, Playing, Removed }
	internal sealed class State { public int start, end, left; public bool paused; }
	static readonly Dictionary<uint, State> states = new Dictionary<uint, State>();
	static uint lastId;
	readonly uint id;
	CriAtomExPlayback(uint id) { this.id = id; }

	internal static CriAtomExPlayback Start(bool loop)
	{
		int f = Time.frameCount;
		states[++lastId] = new State { start = f, end = loop ? int.MaxValue : f + 2 };
		return new CriAtomExPlayback(lastId);
	}
	internal State state { get { State s; return states.TryGetValue(id, out s) ? s : null; } }

	public Status status
	{
		get
		{
			var s = state;
			if (s == null) return Status.Removed;
			if (s.paused) return Status.Playing;
			if (Time.frameCount >= s.end) { states.Remove(id); return Status.Removed; }
			return Time.frameCount == s.start ? Status.Prep : Status.Playing;
		}
	}
	public Status GetStatus() => status;
	public void Stop() { states.Remove(id); }
}

public class CriAtomEx3dListener { }

public class CriAtomExPlayer
{
	internal readonly List<CriAtomExPlayback> playbacks = new List<CriAtomExPlayback>();
	public void Set3dListener(CriAtomEx3dListener l) { }
	public void AttachFader() { }
	public void SetFadeInTime(int ms) { }
	public void SetFadeOutTime(int ms) { }
	internal CriAtomExPlayback Start(bool loop)
	{
		playbacks.RemoveAll(p => p.status == CriAtomExPlayback.Status.Removed);
		var pb = CriAtomExPlayback.Start(loop);
		playbacks.Add(pb);
		return pb;
	}
	internal void StopAll() { foreach (var p in playbacks) p.Stop(); playbacks.Clear(); }
	internal void Pause(bool sw)
	{
		foreach (var p in playbacks)
		{
			var s = p.state;
			if (s == null || s.paused == sw) continue;
			if (s.end != int.MaxValue) { if (sw) s.left = s.end - Time.frameCount; else s.end = Time.frameCount + s.left; }
			s.paused = sw;
		}
	}
	internal bool playing { get { foreach (var p in playbacks) if (p.status != CriAtomExPlayback.Status.Removed) return true; return false; } }
}

public class CriAtomSource : MonoBehaviour
{
	public enum Status { Stop, Prep, Playing, PlayEnd }
	bool played;
	public string cueSheet = "";
	public string cueName = "";
	public float volume = 1f;
	public bool loop;
	public bool use3dPositioning = true;
	public CriAtomExPlayer player { get; } = new CriAtomExPlayer();

	public Status status => player.playing ? Status.Playing : played ? Status.PlayEnd : Status.Stop;
	public CriAtomExPlayback Play() => Play(cueName);
	public CriAtomExPlayback Play(string cueName)
	{
		played = true;
		this.cueName = cueName;
		return player.Start(loop);
	}
	public void StopSound() { player.StopAll(); }
	public void Pause(bool sw) { player.Pause(sw); }
	void OnDestroy() { player.StopAll(); }
}

public class CriAtomListener : MonoBehaviour
{
	static readonly List<CriAtomListener> live = new List<CriAtomListener>();
	public static CriAtomEx3dListener sharedNativeListener { get; private set; }
	void OnEnable() { live.Add(this); if (sharedNativeListener == null) sharedNativeListener = new CriAtomEx3dListener(); }
	void OnDisable() { live.Remove(this); if (live.Count == 0) sharedNativeListener = null; }
}
