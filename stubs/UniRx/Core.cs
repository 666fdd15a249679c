// Stand-in for UniRx (UniRx): Unit, disposables, AddTo and the connectable observable, on System.Reactive.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
	[Serializable]
	public struct Unit : IEquatable<Unit>
	{
		public static readonly Unit Default = new Unit();
		public bool Equals(Unit other) => true;
		public override bool Equals(object obj) => obj is Unit;
		public override int GetHashCode() => 0;
		public override string ToString() => "()";
		public static bool operator ==(Unit a, Unit b) => true;
		public static bool operator !=(Unit a, Unit b) => false;
	}

	public static class Disposable
	{
		public static readonly IDisposable Empty = new Anonymous(null);
		public static IDisposable Create(Action dispose) => new Anonymous(dispose);

		sealed class Anonymous : IDisposable
		{
			Action dispose;
			public Anonymous(Action dispose) { this.dispose = dispose; }
			public void Dispose() { var d = dispose; dispose = null; d?.Invoke(); }
		}
	}

	public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
	{
		readonly List<IDisposable> items = new List<IDisposable>();
		bool disposed;
		public int Count => items.Count;
		public bool IsReadOnly => false;

		public void Add(IDisposable item)
		{
			if (item == null) throw new ArgumentNullException(nameof(item));
			if (disposed) item.Dispose(); else items.Add(item);
		}
		public bool Remove(IDisposable item)
		{
			if (!items.Remove(item)) return false;
			item.Dispose();
			return true;
		}
		public void Clear()
		{
			var old = items.ToArray();
			items.Clear();
			foreach (var d in old) d.Dispose();
		}
		public void Dispose() { if (!disposed) { disposed = true; Clear(); } }
		public bool Contains(IDisposable item) => items.Contains(item);
		public void CopyTo(IDisposable[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
		public IEnumerator<IDisposable> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}

		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container, Component component) where T : IDisposable
			=> disposable.AddTo(container).AddTo(component);

		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			if (component == null) { disposable.Dispose(); return disposable; }
			return disposable.AddTo(component.gameObject);
		}

		// Disposed when the GameObject is destroyed; one never activated gets no OnDestroy, so it is watched each frame.
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null) { disposable.Dispose(); return disposable; }
			var trigger = ObservableTriggerExtensions.GetOrAdd<ObservableDestroyTrigger>(gameObject);
			trigger.AddDisposableOnDestroy(disposable);
			if (!trigger.awoken)
				FrameLoop.Every(() =>
				{
					if (gameObject == null) { disposable.Dispose(); return false; }
					return !trigger.awoken;
				});
			return disposable;
		}
	}

	public interface IConnectableObservable<T> : IObservable<T>
	{
		IDisposable Connect();
	}

	sealed class Connectable<T> : IConnectableObservable<T>, System.Reactive.Subjects.IConnectableObservable<T>
	{
		readonly IObservable<T> source;
		readonly Func<IDisposable> connect;
		public Connectable(IObservable<T> source, Func<IDisposable> connect) { this.source = source; this.connect = connect; }
		public IDisposable Connect() => connect();
		public IDisposable Subscribe(IObserver<T> observer) => source.Subscribe(observer);
	}
}
