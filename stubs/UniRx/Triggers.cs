// Stand-in for UniRx (UniRx.Triggers): hidden trigger components that publish a GameObject's Update, enable and destroy.
using System;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx.Triggers
{
	public sealed class ObservableUpdateTrigger : MonoBehaviour
	{
		Subject<Unit> update;
		void Update() { update?.OnNext(Unit.Default); }
		void OnDestroy() { update?.OnCompleted(); }
		public IObservable<Unit> UpdateAsObservable() => update ?? (update = new Subject<Unit>());
	}

	public sealed class ObservableEnableTrigger : MonoBehaviour
	{
		Subject<Unit> enable, disable;
		void OnEnable() { enable?.OnNext(Unit.Default); }
		void OnDisable() { disable?.OnNext(Unit.Default); }
		void OnDestroy() { enable?.OnCompleted(); disable?.OnCompleted(); }
		public IObservable<Unit> OnEnableAsObservable() => enable ?? (enable = new Subject<Unit>());
		public IObservable<Unit> OnDisableAsObservable() => disable ?? (disable = new Subject<Unit>());
	}

	public sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		internal bool awoken;
		bool destroyed;
		Subject<Unit> destroy;
		CompositeDisposable onDestroy;

		void Awake() { awoken = true; }

		void OnDestroy()
		{
			if (destroyed) return;
			destroyed = true;
			onDestroy?.Dispose();
			destroy?.OnNext(Unit.Default);
			destroy?.OnCompleted();
		}

		public IObservable<Unit> OnDestroyAsObservable()
			=> this == null || destroyed ? Observable.Return(Unit.Default) : destroy ?? (destroy = new Subject<Unit>());

		internal void AddDisposableOnDestroy(IDisposable disposable)
		{
			if (destroyed) disposable.Dispose(); else (onDestroy ?? (onDestroy = new CompositeDisposable())).Add(disposable);
		}
	}

	public static class ObservableTriggerExtensions
	{
		internal static T GetOrAdd<T>(GameObject gameObject) where T : Component
		{
			var c = gameObject.GetComponent<T>();
			return c != null ? c : gameObject.AddComponent<T>();
		}

		public static IObservable<Unit> UpdateAsObservable(this Component component)
			=> component == null ? System.Reactive.Linq.Observable.Empty<Unit>() : GetOrAdd<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();

		public static IObservable<Unit> OnDestroyAsObservable(this Component component)
			=> component == null ? Observable.Return(Unit.Default) : component.gameObject.OnDestroyAsObservable();
		public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
			=> gameObject == null ? Observable.Return(Unit.Default) : GetOrAdd<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();

		public static IObservable<Unit> OnEnableAsObservable(this GameObject gameObject)
			=> gameObject == null ? System.Reactive.Linq.Observable.Empty<Unit>() : GetOrAdd<ObservableEnableTrigger>(gameObject).OnEnableAsObservable();

		public static IObservable<Unit> OnDisableAsObservable(this Component component)
			=> component == null ? System.Reactive.Linq.Observable.Empty<Unit>() : component.gameObject.OnDisableAsObservable();
		public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject)
			=> gameObject == null ? System.Reactive.Linq.Observable.Empty<Unit>() : GetOrAdd<ObservableEnableTrigger>(gameObject).OnDisableAsObservable();
	}
}
