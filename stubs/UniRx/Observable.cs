// Stand-in for UniRx (UniRx): Observable's factories and operators, handing on to System.Reactive, timed on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class Observable
	{
		public static IObservable<T> Return<T>(T value) => Rx.Return(value);
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
		public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, FrameScheduler.Instance);

		// Counts the frames from the next one on, once a frame, until disposed.
		public static IObservable<long> EveryUpdate() => Rx.Create<long>(observer =>
		{
			long count = 0;
			bool stopped = false;
			FrameLoop.Every(() => { if (!stopped) observer.OnNext(count++); return !stopped; });
			return Disposable.Create(() => stopped = true);
		});

		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
			=> Run<Unit>(observer => coroutine(), observer => { observer.OnNext(Unit.Default); observer.OnCompleted(); });

		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) => Run(coroutine, null);

		static IObservable<T> Run<T>(Func<IObserver<T>, IEnumerator> coroutine, Action<IObserver<T>> finished) => Rx.Create<T>(observer =>
		{
			var running = MainThreadDispatcher.Run(Guard(coroutine(observer), observer, finished));
			return Disposable.Create(() => MainThreadDispatcher.Stop(running));
		});

		// Steps the routine itself so that an exception reaches the observer as OnError.
		static IEnumerator Guard<T>(IEnumerator routine, IObserver<T> observer, Action<IObserver<T>> finished)
		{
			while (true)
			{
				object current;
				try
				{
					if (!routine.MoveNext()) break;
					current = routine.Current;
				}
				catch (Exception e) { observer.OnError(e); yield break; }
				yield return current;
			}
			finished?.Invoke(observer);
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
		public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => Rx.Select(source, selector);
		public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) => Rx.SelectMany(source, selector);
		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<T, IEnumerator> selector) => Rx.SelectMany(source, x => FromCoroutine(() => selector(x)));
		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<IEnumerator> selector) => Rx.SelectMany(source, _ => FromCoroutine(selector));
		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, IEnumerator coroutine) => Rx.SelectMany(source, _ => FromCoroutine(() => coroutine));
		public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
		public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);
		public static IObservable<T> Repeat<T>(this IObservable<T> source) => Rx.Repeat(source);
		public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError) where TException : Exception
			=> Rx.Catch(source, (TException e) => { onError(e); return source.OnErrorRetry(onError); });
		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, FrameScheduler.Instance);
		public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
		public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) => source.TakeUntil(target.OnDestroyAsObservable());
		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) => source.TakeUntil(target.OnDestroyAsObservable());
		public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) => source.TakeUntil(target.OnDisableAsObservable());
		public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target) => source.TakeUntil(target.OnDisableAsObservable());

		public static IConnectableObservable<T> Publish<T>(this IObservable<T> source)
		{
			var published = Rx.Publish(source);
			return new Connectable<T>(published, published.Connect);
		}

		public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
			=> Rx.RefCount(source as System.Reactive.Subjects.IConnectableObservable<T> ?? new Connectable<T>(source, source.Connect));

		// Publishes the current value at once, then each change seen once a frame; ends when a Unity source is destroyed.
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class
			=> Rx.Create<TProperty>(observer =>
			{
				if (source == null || (source is UnityEngine.Object o && o == null)) { observer.OnCompleted(); return Disposable.Empty; }
				var comparer = EqualityComparer<TProperty>.Default;
				var last = propertySelector(source);
				bool stopped = false;
				observer.OnNext(last);
				FrameLoop.Every(() =>
				{
					if (stopped) return false;
					if (source is UnityEngine.Object u && u == null) { observer.OnCompleted(); return false; }
					var value = propertySelector(source);
					if (!comparer.Equals(last, value)) { last = value; observer.OnNext(value); }
					return true;
				});
				return Disposable.Create(() => stopped = true);
			});
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source) => System.ObservableExtensions.Subscribe(source);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => System.ObservableExtensions.Subscribe(source, onNext, onError);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
	}
}
