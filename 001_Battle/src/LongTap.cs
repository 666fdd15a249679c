/*
 * Reports a press on this element at once through onTap with its screen position. When LongTapFlag
 * is set, it also raises onLongtap after the press has lasted longer than LongTapTime seconds. A
 * coroutine started on pointer down adds up frame time. Pointer up stops it when MoveObj is false;
 * when MoveObj is true, only a drop stops it. Leaving the element raises onExit but does not stop
 * the timer.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class LongTap : MonoBehaviour , 
	 UnityEngine.EventSystems.IPointerUpHandler,
     UnityEngine.EventSystems.IPointerDownHandler,
	 UnityEngine.EventSystems.IPointerExitHandler,
     UnityEngine.EventSystems.IDropHandler {

	//長押し判定の時間
	public float LongTapTime;

	//タップした後長押しで動く
	public bool LongTapFlag;

	[System.Serializable]
	public class LongTapEvent : UnityEvent
	{
		
	}

	[System.Serializable]
	public class TapEvent : UnityEvent<Vector2>
	{
		
	}

    //離した時に処理するイベント
    [System.Serializable]
    public class DragEndEvent : UnityEvent
    {
    }

    [System.Serializable]
    public class Exit : UnityEvent
    {
    }

    public LongTapEvent onLongtap;

	public TapEvent onTap;

    public DragEndEvent onEndDrag;

    public Exit onExit;

	//長押しの時間を計測写
	float time;

	public bool MoveObj = false;

	// Use this for initialization
	void Awake () {
		
	}

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData Clickevent)
    {
        onTap.Invoke(Clickevent.position);
        if (LongTapFlag)
        {
            // Started by name so that the StopCoroutine calls can stop it by the same name.
            StartCoroutine("LongtapCoroutine");
        }
    }

    IEnumerator LongtapCoroutine()
    {
        time = 0;
        while (true)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            // Example: with LongTapTime 0.5 at 60 frames per second, the event fires on about the
            // 31st frame.
            if (time > LongTapTime)
            {
                onLongtap.Invoke();
                yield break;
            }
        }
    }

    //指を離したとき
	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData Clickevent)
    {
        //アイテム移動を有効にしている場合、実行しない
        if (MoveObj)
            return;
        StopCoroutine("LongtapCoroutine");
    }

    //指を離したとき
    public void OnDrop(UnityEngine.EventSystems.PointerEventData eventData)
    {
        //アイテム移動を有効にしていない場合、実行しない
        if (!MoveObj)
            return;
        StopCoroutine("LongtapCoroutine");
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        onExit.Invoke();
    }

}
