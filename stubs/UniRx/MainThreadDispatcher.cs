// Stand-in for UniRx (UniRx): the main-thread dispatcher and scheduler, run by the Unity stand-in's frame loop (Host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
	public sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;
		static System.Reactive.Subjects.Subject<Unit> onApplicationQuit;

		static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
					DontDestroyOnLoad(instance.gameObject);
				}
				return instance;
			}
		}

		public static IObservable<Unit> OnApplicationQuitAsObservable() => onApplicationQuit ?? (onApplicationQuit = new System.Reactive.Subjects.Subject<Unit>());

		internal static Coroutine Run(IEnumerator routine) => Instance.StartCoroutine(routine);
		internal static void Stop(Coroutine routine) { if (instance != null && routine != null) instance.StopCoroutine(routine); }

		void OnApplicationQuit() { onApplicationQuit?.OnNext(Unit.Default); }
	}

	// Callbacks run once a frame on Host.Updated, on the one thread, until they return false.
	static class FrameLoop
	{
		static readonly List<Func<bool>> ticks = new List<Func<bool>>();
		static FrameLoop() { Host.Updated += Run; }

		internal static void Every(Func<bool> tick) { ticks.Add(tick); }

		static void Run()
		{
			foreach (var tick in ticks.ToArray())
			{
				bool keep;
				try { keep = tick(); }
				catch (Exception e) { Debug.LogException(e); keep = false; }
				if (!keep) ticks.Remove(tick);
			}
		}
	}

	// Scheduler of the timed operators: work falls due by Time.time and runs on the frame loop.
	sealed class FrameScheduler : IScheduler
	{
		internal static readonly FrameScheduler Instance = new FrameScheduler();
		static readonly DateTimeOffset origin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

		public DateTimeOffset Now => origin.AddSeconds(Time.time);

		public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);
		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => Schedule(state, dueTime - Now, action);

		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			float at = Time.time + (float)Math.Max(0, dueTime.TotalSeconds);
			bool cancelled = false;
			IDisposable inner = null;
			FrameLoop.Every(() =>
			{
				if (cancelled) return false;
				if (Time.time + 1e-4f < at) return true;
				inner = action(this, state);
				return false;
			});
			return Disposable.Create(() => { cancelled = true; inner?.Dispose(); });
		}
	}
}
