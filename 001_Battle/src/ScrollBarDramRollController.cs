/*
 * Pressing the scroll bar cancels any snap animation and scroll tracking on the linked controller
 * so the bar drags freely, and releasing it starts a snap to the nearest item.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollBarDramRollController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public ScrollDramRollController CtrlDramRoll;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CtrlDramRoll == null)
            return;
        CtrlDramRoll.isMove = false;
        CtrlDramRoll.isScroll = false;
        CtrlDramRoll.StopMoveNearObject();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (CtrlDramRoll == null)
            return;
        CtrlDramRoll.MoveNearObject();
    }
}
