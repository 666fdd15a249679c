/*
 * Turns a horizontal drag on the banner into a single slide of the small-banner carousel. The
 * first dragging pointer is registered by id with its press point in world space. While only one
 * drag is active, the first move whose x differs from that point starts
 * ctrlBanner.SlideSmallBanner toward that side, and isSwipe blocks further slides until a new drag
 * registers. OnEndDrag lowers the drag count and clears all registrations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BannerSwipe : MonoBehaviourCustom,
                            IDragHandler,
                            IEndDragHandler,
                            IBeginDragHandler
{
    private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();
    private Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();
    public int tapCount;
    private int CurrentPointerId;
    public float slipAmount = 1.15f;

    private bool isSwipe;
    private Vector3 Offset;
    private RectTransform rt;

    public MypageBannerController ctrlBanner;

    private void Start()
    {
        isSwipe = false;
    }

    private void initDrag(PointerEventData ped)
    {
        isSwipe = false;
        rt = GetComponent<RectTransform>();
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
        StopCoroutine("SlipMap");
    }

    public void OnBeginDrag(PointerEventData ped)
    {
        tapCount++;
        if (tapCount == 1 && !OnMousePosition.ContainsKey(ped.pointerId))
        {
            initDrag(ped);
            OnMousePosition.Add(ped.pointerId, rt.position);
            OffsetPosition.Add(ped.pointerId, Offset);
            CurrentPointerId = ped.pointerId;
        }
    }

    public void OnDrag(PointerEventData ped)
    {
        if (CurrentPointerId != ped.pointerId)
        {
            // A second pointer is adopted only while two drags are active, and BannerMove then
            // ignores it because tapCount is 2.
            if (tapCount == 2 && !OnMousePosition.ContainsKey(ped.pointerId))
            {
                initDrag(ped);
                OnMousePosition.Add(ped.pointerId, rt.position);
                OffsetPosition.Add(ped.pointerId, Offset);
                CurrentPointerId = ped.pointerId;
            }
            else return;
        }
        BannerMove(ped);
    }

    private void BannerMove(PointerEventData ped)
    {
        if (tapCount < 2 && RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Vector3 curPosition) && OnMousePosition.ContainsKey(CurrentPointerId))
        {
            if (curPosition.x - OffsetPosition[CurrentPointerId].x == 0f)
            {
                return;
            }
            // isSwipe allows one slide per drag; it resets only when initDrag registers the next
            // drag.
            if (isSwipe || !Singleton<GameUIManager>.Instance.IsButtonPushOk())
            {
                return;
            }
            // Example: a press at x 1.0 and a current x of 1.4 give 0.4, so isRight is true; a
            // negative difference slides left.
            bool isRight = (curPosition.x - OffsetPosition[CurrentPointerId].x) > 0f ? true : false;
            StartCoroutine(ctrlBanner.SlideSmallBanner((() => { }), isRight));
            isSwipe = true;
        }
    }

    public void OnEndDrag(PointerEventData ped)
    {
        tapCount--;
        if (OnMousePosition.ContainsKey(ped.pointerId))
        {
            OnMousePosition.Remove(ped.pointerId);
            OffsetPosition.Remove(ped.pointerId);
            // Clear drops every pointer's entries, so another pointer that is still dragging is
            // unregistered too.
            OnMousePosition.Clear();
            OffsetPosition.Clear();
        }
    }
}
