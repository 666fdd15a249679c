/*
 * Sends the end of each drag on the ScrollRect to the controller.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollDramRollEvent : MonoBehaviour, IPointerDownHandler, IEndDragHandler
{
    public ScrollDramRollController CtrlDramRoll;

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData ped)
    {
        // A zero final delta means the pointer stopped before release, so the snap starts now.
        if (ped.delta == Vector2.zero)
        {
            CtrlDramRoll.MoveNearObject();
        }
        else
        {
            CtrlDramRoll.isScroll = true;
        }
    }
}
