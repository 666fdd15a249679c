using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MultiLobby
{
	/// <summary>
	/// Emits once after IntervalSecond of holding, then every RepeatSecond until the pointer is
	/// released or leaves.
	/// </summary>
	public class ObservableLongPointerDownTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		public float IntervalSecond = 0.5f;
		public float RepeatSecond = 0.1f;

		private List<System.IObserver<Unit>> observers = new List<System.IObserver<Unit>>();
		private bool isDown;
		private float pressTime;
		private float nextTime;

		public void OnPointerDown(PointerEventData eventData)
		{
			isDown = true;
			pressTime = 0f;
			nextTime = IntervalSecond;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			isDown = false;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			isDown = false;
		}

		private void Update()
		{
			if (!isDown) return;
			pressTime += Time.deltaTime;
			// A long frame fires every step it covered. With defaults, going from 0.45 to 0.65
			// fires for 0.5 and 0.6.
			while (pressTime >= nextTime)
			{
				nextTime += RepeatSecond;
				// Iterating a copy lets an observer unsubscribe inside OnNext without changing the
				// list being looped over.
				foreach (System.IObserver<Unit> observer in observers.ToArray()) observer.OnNext(Unit.Default);
			}
		}

		private void OnDestroy()
		{
			foreach (System.IObserver<Unit> observer in observers.ToArray()) observer.OnCompleted();
			observers.Clear();
		}

		public System.IObservable<Unit> OnLongPointerDownAsObservable()
		{
			return Observable.Create<Unit>(observer =>
			{
				observers.Add(observer);
				return Disposable.Create(() => observers.Remove(observer));
			});
		}
	}
}
