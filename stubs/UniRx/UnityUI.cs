// Stand-in for UniRx (UniRx): observables of UnityEvents and uGUI components, and SubscribeToText.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class UnityEventExtensions
	{
		public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) => Rx.Create<Unit>(observer =>
		{
			UnityAction call = () => observer.OnNext(Unit.Default);
			unityEvent.AddListener(call);
			return Disposable.Create(() => unityEvent.RemoveListener(call));
		});

		public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) => Rx.Create<T>(observer =>
		{
			UnityAction<T> call = observer.OnNext;
			unityEvent.AddListener(call);
			return Disposable.Create(() => unityEvent.RemoveListener(call));
		});
	}

	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();
		public static IObservable<string> OnEndEditAsObservable(this InputField inputField) => inputField.onEndEdit.AsObservable();
		public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect) => scrollRect.onValueChanged.AsObservable();

		public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
			=> Rx.Defer(() => Rx.StartWith(toggle.onValueChanged.AsObservable(), toggle.isOn));
		public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
			=> Rx.Defer(() => Rx.StartWith(slider.onValueChanged.AsObservable(), slider.value));

		public static IDisposable SubscribeToText(this IObservable<string> source, Text text) => source.Subscribe(x => text.text = x);
		public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text) => source.Subscribe(x => text.text = x.ToString());
		public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector) => source.Subscribe(x => text.text = selector(x));
	}
}
