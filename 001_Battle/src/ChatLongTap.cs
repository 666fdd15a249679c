/*
 * Turns pointer events on a UI element into tap, long-tap and exit callbacks. A press reports its
 * position through onTap at once. When LongTapFlag is set, the press also starts a timer coroutine
 * that fires onLongtap once after LongTapTime seconds. MoveObj decides whether releasing the
 * pointer or dropping onto the element cancels that timer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ChatLongTap : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDropHandler, IPointerExitHandler
{

	public float LongTapTime = 0.5f;
	public bool LongTapFlag = false;

	[System.Serializable]
	public class LongTapEvent : UnityEvent
	{
	}
	public LongTap.LongTapEvent onLongtap = new LongTap.LongTapEvent();

	[System.Serializable]
	public class TapEvent : UnityEvent<Vector2>
	{
	}
	public LongTap.TapEvent onTap = new LongTap.TapEvent();

	//　ドラッグ用
	[System.Serializable]
	public class DragEndEvent : UnityEvent
	{
	}
	public LongTap.DragEndEvent onEndDrag = new LongTap.DragEndEvent();

	[System.Serializable]
	public class Exit : UnityEvent
	{
	}
	public LongTap.Exit onExit = new LongTap.Exit();

	private float time;
	public bool MoveObj = false;

	void Awake()
	{
	}

	public void OnPointerDown(PointerEventData Clickevent)
	{
		onTap.Invoke(Clickevent.position);
		if (LongTapFlag)
		{
			// The coroutine is started by name so that StopCoroutine with the same string can
			// cancel it.
			StartCoroutine("LongtapCoroutine");
		}
	}

	IEnumerator LongtapCoroutine()
	{
		time = 0;
		while (true)
		{
			yield return new WaitForEndOfFrame();
			// With the 0.5 s default at 60 fps, about 31 frames pass before time exceeds the
			// limit.
			time += Time.deltaTime;
			if (time > LongTapTime)
			{
				onLongtap.Invoke();
				break;
			}
		}
	}

	public void OnPointerUp(PointerEventData Clickevent)
	{
		if (MoveObj) return;
		StopCoroutine("LongtapCoroutine");
	}

	public void OnDrop(PointerEventData eventData)
	{
		if (MoveObj == false) return;
		StopCoroutine("LongtapCoroutine");
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Leaving the element does not stop the long-tap timer.
		onExit.Invoke();
	}


}
