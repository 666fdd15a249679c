// Stand-in for Unity (UnityEngine.Video): VideoPlayer, which shows nothing and reaches its end one frame after Play.
namespace UnityEngine.Video
{
	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public event EventHandler loopPointReached;
		public bool isPlaying { get; private set; }
		public void Play() { if (isPlaying) return; isPlaying = true; Host.Updated += End; }
		public void Stop() { isPlaying = false; Host.Updated -= End; }
		void End()
		{
			Host.Updated -= End;
			if (!isPlaying || this == null) return;
			isPlaying = false;
			loopPointReached?.Invoke(this);
		}
	}
}
