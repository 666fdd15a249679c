// Stand-in for BestHTTP's main-thread delivery: callbacks from network threads queued and run on the Unity frame loop.
using System;
using System.Collections.Concurrent;

namespace BestHTTP
{
	internal static class FrameQueue
	{
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

		static FrameQueue() { UnityEngine.Host.Updated += Drain; }

		public static void Post(Action action) { queue.Enqueue(action); }

		static void Drain()
		{
			Action action;
			for (int n = queue.Count; n > 0 && queue.TryDequeue(out action); n--)
				try { action(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
		}
	}
}
