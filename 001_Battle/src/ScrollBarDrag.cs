/*
 * Turns pointer input on a scroll bar into two parameterless events. onDrag fires on press and on
 * every drag movement; onDrop fires on release and at the end of a drag. A release after dragging
 * therefore raises onDrop from both handlers.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

public class ScrollBarDrag : 
    MonoBehaviour,
    UnityEngine.EventSystems.IPointerDownHandler,
    UnityEngine.EventSystems.IPointerUpHandler,
    UnityEngine.EventSystems.IDragHandler,
    UnityEngine.EventSystems.IEndDragHandler
{

    [System.Serializable]
    public class DragEvent : UnityEvent
    {

    }

    [System.Serializable]
    public class DropEvent : UnityEvent
    {

    }

    public DragEvent onDrag;

    public DropEvent onDrop;

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        onDrag.Invoke();
    }

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        onDrop.Invoke();
    }

    public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        onDrag.Invoke();
    }

    public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        onDrop.Invoke();
    }
}
