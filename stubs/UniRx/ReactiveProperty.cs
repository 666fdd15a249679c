// Stand-in for UniRx (UniRx): ReactiveProperty and its typed forms, and ReactiveCollection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;

namespace UniRx
{
	// A value whose changes are published; a new subscriber first receives the current value.
	[Serializable]
	public class ReactiveProperty<T> : IObservable<T>, IDisposable
	{
		T value;
		[NonSerialized] Subject<T> changed = new Subject<T>();
		bool disposed;

		public ReactiveProperty() : this(default(T)) { }
		public ReactiveProperty(T initialValue) { value = initialValue; }

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
				this.value = value;
				if (!disposed) changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (disposed) { observer.OnCompleted(); return Disposable.Empty; }
			observer.OnNext(value);
			return changed.Subscribe(observer);
		}

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			changed.OnCompleted();
		}

		public override string ToString() => value == null ? "(null)" : value.ToString();
	}

	[Serializable] public class IntReactiveProperty : ReactiveProperty<int> { }
	[Serializable] public class LongReactiveProperty : ReactiveProperty<long> { }
	[Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool initialValue) : base(initialValue) { } }
	[Serializable] public class StringReactiveProperty : ReactiveProperty<string> { public StringReactiveProperty() { } public StringReactiveProperty(string initialValue) : base(initialValue) { } }

	/// <summary>
	/// A plain collection here; UniRx's ReactiveCollection also publishes adds, removes and
	/// replacements.
	/// </summary>
	[Serializable] public class ReactiveCollection<T> : Collection<T> { }
}
