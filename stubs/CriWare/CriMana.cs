// Stand-in for CRIWARE Sofdec2 (CriManaPlayer, CriMana): a movie player that keeps its state; a prepared movie plays its frames, one each frame, then ends (nothing is decoded).
using UnityEngine;

namespace CriMana
{
	public class MovieInfo
	{
		public uint total_frames;
	}
}

public class CriManaPlayer : MonoBehaviour
{
	public enum Status { Stop, Dechead, Ready, Playing, PlayEnd, Error }
	public enum SetMode { New }
	/// <summary>
	/// Every movie reports 30 frames here; Sofdec2 reads the frame count from the movie file.
	/// </summary>
	const uint Frames = 30;
	Status state = Status.Stop;
	bool paused, play;
	uint frame;
	string file;

	public float volume = 1f;
	public Material movieMaterial = new Material((Shader)null);
	public CriMana.MovieInfo movieInfo { get; private set; }
	public Status status => state;
	public Status GetStatus() => state;

	public bool SetFile(CriFsBinder binder, string moviePath, SetMode setMode = SetMode.New)
	{
		if (state != Status.Stop && state != Status.PlayEnd && state != Status.Error) return false;
		file = moviePath;
		state = Status.Stop;
		return !string.IsNullOrEmpty(moviePath);
	}

	public void Prepare()
	{
		if (state != Status.Stop && state != Status.PlayEnd) return;
		state = string.IsNullOrEmpty(file) ? Status.Error : Status.Dechead;
	}

	public void Play()
	{
		if (state == Status.Stop || state == Status.PlayEnd) Prepare();
		play = state != Status.Error;
	}

	public void Stop() { state = Status.Stop; play = false; paused = false; movieInfo = null; }
	public void Pause(bool sw) { paused = sw; }
	public void DestroyTexture() { movieMaterial.mainTexture = null; }

	void Update()
	{
		if (paused) return;
		switch (state)
		{
			case Status.Dechead: movieInfo = new CriMana.MovieInfo { total_frames = Frames }; frame = 0; state = Status.Ready; break;
			case Status.Ready: if (play) state = Status.Playing; break;
			case Status.Playing: if (++frame >= movieInfo.total_frames) { state = Status.PlayEnd; play = false; } break;
		}
	}

	void OnDestroy() { Stop(); }
}
