/*
 * Moves the board's RectTransform with a one-finger drag, lets it coast after release, pulls it
 * back when the edge icons cross the world origin, and pinch-zooms JobcraftObject's scaleCamera.
 * The edge icons are the iconObj entries stored in JobcraftDataManager's craftJobDataDic under
 * rightObjKey, leftObjKey, highObjKey and lowObjKey. The drag callbacks record a start position
 * for each pointer. OnEndDrag then starts either Bound, which pulls the board back, or SlipMap,
 * which carries it on with the last drag delta. Update drives a pinch state machine that resizes
 * the camera and starts FixZoom when the fingers lift. tapCount, isPinch and isSlip are shared by
 * all of these paths, and every entry point does nothing while the tutorial is active.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class BoardSwipe : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    /// <summary>
    /// States of the pinch machine in Update. In pinchStatusNext, NONE means no transition is
    /// waiting to be applied.
    /// </summary>
    private enum PINCH_STATUS
    {
        NONE = -1,
        UP = 0,
        PINCH
    }

    public Camera scaleCamera;
    /// <summary>
    /// World point under the pointer when the drag started. initDrag fills it, and it is copied
    /// into OffsetPosition.
    /// </summary>
    private Vector3 Offset;
    private RectTransform rt;
    /// <summary>
    /// Number of drags in progress. OnBeginDrag raises it, OnEndDrag lowers it, and Update resets
    /// it to 0 when no touch is down. At 2, OnDrag lets a second pointer take over, and
    /// OnDragCoroutine stops moving the board.
    /// </summary>
    public int tapCount = 0;
    /// <summary>
    /// Pointer whose movement drives the board. Only this pointer's end-drag triggers the slip or
    /// bounce logic.
    /// </summary>
    private int CurrentPointerId;
    /// <summary>
    /// SlipMap divides its speed by this every frame, while Bound multiplies its step by it. With
    /// 1.15, a delta of 23 becomes 20 after one frame.
    /// </summary>
    public float slipAmount = 1.15f;
    /// <summary>
    /// Board position at drag start for each pointer id. OffsetPosition holds the matching grab
    /// point, and both are cleared together when the tracked pointer ends.
    /// </summary>
    private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();
    private Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();
    /// <summary>
    /// SlipMap keeps looping while this is true. initDrag clears it, which halts any coasting when
    /// a new drag begins.
    /// </summary>
    private bool isSlip = false;
    /// <summary>
    /// While true, drags and slips are ignored. After a pinch ends through OnEndDrag,
    /// WaitPinchRelease clears it 0.25 s later.
    /// </summary>
    private bool isPinch = false;
    private PINCH_STATUS pinchStatus = PINCH_STATUS.NONE;
    private PINCH_STATUS pinchStatusNext = PINCH_STATUS.NONE;
    /// <summary>
    /// Finger distance when the pinch began. lastScale stores the previous frame's ratio to this
    /// distance, so each frame applies only the change since the last one.
    /// </summary>
    private float pinchLength;
    private float lastScale = 1;
    private Vector2 center;

    void initDrag(PointerEventData ped)
    {
        if (JobcraftDataManager.Instance.tutoData.isTutorial)
        {
            return;
        }

        rt = GetComponent<RectTransform>();
        // Converts the press position into a world point on the board plane so later positions can
        // be measured against it.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
        // StopCoroutine with a string only stops coroutines started by name, which is why SlipMap
        // and Bound are always started with their names as strings.
        StopCoroutine("SlipMap");
        StopCoroutine("Bound");
        isSlip = false;
    }

    // 마우스 클릭하고 드래그 시작할때 (첫 프레임에만 호출된다.)
    public void OnBeginDrag(PointerEventData ped)
    {
        if (JobcraftDataManager.Instance.tutoData.isTutorial)
        {
            return;
        }

        // Only the first pointer is registered here. Later pointers only raise tapCount.
        ++tapCount;
        if (tapCount == 1 && !OnMousePosition.ContainsKey(ped.pointerId)) 
        {
            initDrag (ped);
            // initDrag must run first, because it assigns rt, which is read here.
            OnMousePosition.Add(ped.pointerId, rt.position);
            OffsetPosition.Add(ped.pointerId, Offset);
            CurrentPointerId = ped.pointerId;
        } 
        else 
        {
        }
    }

    // 마우스 드래그 중일때 (계속적으로 호출된다.)
    public void OnDrag(PointerEventData ped)
    {
        if (JobcraftDataManager.Instance.tutoData.isTutorial)
        {
            return;
        }

        // Another pointer is adopted only when exactly two drags are active and it has no entry
        // yet. It then becomes CurrentPointerId; otherwise its events are ignored.
        if (CurrentPointerId != ped.pointerId) 
        {
            if (tapCount == 2 && !OnMousePosition.ContainsKey (ped.pointerId)) 
            {
                initDrag (ped);
                OnMousePosition.Add (ped.pointerId, rt.position);
                OffsetPosition.Add (ped.pointerId, Offset);
                CurrentPointerId = ped.pointerId;
            } 
            else 
            {
                return;
            }
        }

        if (isPinch) 
        {
            return;
        }

        OnDragCoroutine(ped);
    }

    void OnDragCoroutine(PointerEventData ped)
    {
        if (JobcraftDataManager.Instance.tutoData.isTutorial)
        {
            return;
        }

        Vector3 globalMousePos; 
        // The board moves only for a single non-pinch drag. The new position is the start position
        // plus how far the pointer moved in world space. Example: the board starts at (0,0), the
        // grab point is (1,1) and the pointer is now at (3,2), so the board goes to (2,1).
        if (!isPinch && tapCount < 2 && RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out globalMousePos) && OnMousePosition.ContainsKey(CurrentPointerId))
        {
            rt.position = OnMousePosition[CurrentPointerId] + (globalMousePos - OffsetPosition[CurrentPointerId]); 
        }

        // These calls are made for their side effect: each one shifts rt back when an edge icon
        // passes its screen limit.
        bool isHor = IsHorizontalOver(rt);
        bool isVar = IsVerticalOver(rt);
    }

    // 드래그가 끝났을때
    public void OnEndDrag(PointerEventData ped)
    {
        // 튜토일때 이펙트랑 겹치기 때문에 아예 터치 안되게
        if (JobcraftDataManager.Instance.tutoData.isTutorial)
        {
            return;
        }

        --tapCount;
        // Only a pointer that was registered goes further. Its end clears both dictionaries
        // completely, which drops any second pointer's entry as well.
        if (OnMousePosition.ContainsKey(ped.pointerId)) 
        {
            OnMousePosition.Remove (ped.pointerId);
            OffsetPosition.Remove (ped.pointerId);
            OnMousePosition.Clear();
            OffsetPosition.Clear();
        } 
        else 
        {
            return;
        }

        // When a pinch ends, any coast is cancelled and Bound re-centres the board. Drags stay
        // blocked until WaitPinchRelease finishes.
        if (isPinch) 
        {
            StopCoroutine ("SlipMap");
            StartCoroutine(WaitPinchRelease());
            StopCoroutine ("Bound");
            StartCoroutine ("Bound");
            return;
        }

        // Must be set before SlipMap starts, because its loop runs only while isSlip is true.
        isSlip = true;

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.rightObjKey))
        {
            return;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.leftObjKey))
        {
            return;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.highObjKey))
        {
            return;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.lowObjKey))
        {
            return;
        }

        GameObject rightObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.rightObjKey].iconObj;
        GameObject leftObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.leftObjKey].iconObj;
        GameObject hightObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.highObjKey].iconObj;
        GameObject lowObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.lowObjKey].iconObj;

        if (rightObj == null || leftObj == null || hightObj == null || lowObj == null)
        {
            return;
        }

        // The board counts as out of bounds when the right icon is left of x=0, the left icon is
        // right of it, the high icon is below y=0, or the low icon is above it. In that case Bound
        // pulls it back; otherwise SlipMap coasts using the last frame's drag delta.
        if (rightObj.transform.position.x < 0f || leftObj.transform.position.x > 0f || hightObj.transform.position.y < 0f || lowObj.transform.position.y > 0f) 
        {
            StopCoroutine ("Bound");
            StartCoroutine ("Bound");
        } 
        else 
        {
            StopCoroutine ("SlipMap");
            StartCoroutine ("SlipMap", ped.delta);
        }
    }

    IEnumerator WaitPinchRelease()
    {
        // Keeps drags and slips blocked for 0.25 seconds after a pinch ends.
        yield return new WaitForSeconds (0.25f);
        isPinch = false;
    }

    IEnumerator SlipMap(Vector2 del)
    {
        if (isPinch) 
        {
            yield break;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.rightObjKey))
        {
            yield break;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.leftObjKey))
        {
            yield break;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.highObjKey))
        {
            yield break;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.lowObjKey))
        {
            yield break;
        }

        GameObject rightObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.rightObjKey].iconObj;
        GameObject leftObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.leftObjKey].iconObj;
        GameObject hightObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.highObjKey].iconObj;
        GameObject lowObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.lowObjKey].iconObj;

        // If the board is already out of bounds, isSlip is cleared and the loop below never runs.
        if (rightObj.transform.position.x < 0f || leftObj.transform.position.x > 0f || hightObj.transform.position.y < 0f || lowObj.transform.position.y > 0f) 
        {
            isSlip = false;
        }

        bool isVar = false;
        bool isHor = false;

        while (isSlip) 
        {
            if (rightObj.transform.position.x < 0f || leftObj.transform.position.x > 0f || hightObj.transform.position.y < 0f || lowObj.transform.position.y > 0f) 
            {
                // Clearing isSlip here still lets the rest of this iteration move the board once
                // more before the loop exits.
                isSlip = false;
            }

            // Speed decays geometrically. With a delta of 10 and a slipAmount of 1.15, it takes 22
            // frames to fall to 0.5 or below.
            del = new Vector2 (del.x / slipAmount, del.y / slipAmount);

            if (!isHor) 
            {
                // Each frame moves only half of the decayed delta, in local space. The clamp call
                // then reports whether this axis hit its limit.
                rt.localPosition = new Vector3 (rt.localPosition.x + del.x / 2f, rt.localPosition.y, 0f);
                isHor = IsHorizontalOver (rt);
                // An axis also stops once its speed is within ±0.5. The coroutine ends when both
                // axes have stopped.
                if (del.x <= 0.5f && del.x >= -0.5f) 
                {
                    isHor = true;
                }
            }

            if (!isVar) 
            {
                rt.localPosition = new Vector3 (rt.localPosition.x, rt.localPosition.y + del.y / 2f, 0f);
                isVar = IsVerticalOver (rt);
                if (del.y <= 0.5f && del.y >= -0.5f) 
                {
                    isVar = true;
                }
            }

            if (isVar && isHor) 
            {
                isSlip = false;
                break;
            }

            yield return 0;
        }
    }

    IEnumerator Bound()
    {
        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.rightObjKey))
        {
            yield break;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.leftObjKey))
        {
            yield break;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.highObjKey))
        {
            yield break;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.lowObjKey))
        {
            yield break;
        }

        GameObject rightObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.rightObjKey].iconObj;
        GameObject leftObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.leftObjKey].iconObj;
        GameObject hightObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.highObjKey].iconObj;
        GameObject lowObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.lowObjKey].iconObj;

        float dltX = 0f;
        float dltY = 0f;

        bool isHor = false;
        bool isVar = false;
        bool isRight = false;
        bool isTop = false;

        if (rightObj.transform.position.x < 0f) 
        {
            // If both horizontal icons are out, the left icon wins because it is assigned last;
            // the same applies to low over high vertically.
            dltX = rightObj.transform.position.x;
            isRight = true;
        }
        if (leftObj.transform.position.x > 0f) 
        {
            dltX = leftObj.transform.position.x;
            isRight = false;
        }
        if (hightObj.transform.position.y < 0f) 
        {
            dltY = hightObj.transform.position.y;
            isTop = true;
        }
        if (lowObj.transform.position.y > 0f) 
        {
            dltY = lowObj.transform.position.y;
            isTop = false;
        }

        // The first step is a tenth of the overshoot, and each frame it grows by slipAmount.
        // Example: the right icon at x=-2 moves the board by +0.2, then +0.23, then +0.2645, and
        // so on.
        dltX /= 10f;
        dltY /= 10f;

        while (true) 
        {
            rt.position = new Vector3 (rt.position.x - dltX, rt.position.y - dltY, rt.position.z);

            dltX *= slipAmount;
            dltY *= slipAmount;

            // An axis is done once its offending icon crosses back over 0. An axis that was in
            // bounds keeps a zero step and, with isRight or isTop false, finishes once the left or
            // low icon is on its negative side.
            if (!isHor) 
            {
                if (isRight) 
                {
                    if (rightObj.transform.position.x > 0f) 
                    {
                        isHor = true;
                    }
                }
                if (!isRight) 
                {
                    if (leftObj.transform.position.x < 0f) 
                    {
                        isHor = true;
                    }
                }
            }
            if (!isVar) 
            {
                if (isTop) 
                {
                    if (hightObj.transform.position.y > 0f) 
                    {
                        isVar = true;
                    }
                }
                if (!isTop) 
                {
                    if (lowObj.transform.position.y < 0f) 
                    {
                        isVar = true;
                    }
                }
            }

            if (isHor && isVar) 
            {
                break;
            }

            yield return 0;
        }
    }

    //가로로 보드의 끝을 체크한다.
    private bool IsHorizontalOver(RectTransform rect)
    {
        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.rightObjKey))
        {
            return false;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.leftObjKey))
        {
            return false;
        }

        GameObject rightObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.rightObjKey].iconObj;
        GameObject leftObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.leftObjKey].iconObj;

        if (rightObj == null || leftObj == null)
        {
            return false;
        }

        bool isOver = false;
        Vector2 del = Vector2.zero;
        // The horizontal limit is 1.4 times the camera's orthographic size. With a size of 5 the
        // limit is 7, so a right icon at x=-9 gives del.x=-2 and the board moves +2, bringing the
        // icon to -7.
        float screenWidthRatio = JobcraftObject.Instance.scaleCamera.orthographicSize * 1.4f;
        if (rightObj.transform.position.x < -screenWidthRatio) 
        {
            del += new Vector2 (rightObj.transform.position.x + screenWidthRatio, 0f);
            isOver = true;
        }
        if (leftObj.transform.position.x > screenWidthRatio) 
        {
            del += new Vector2 (leftObj.transform.position.x - screenWidthRatio, 0f);
            isOver = true;
        }

        // Always moves the rt field, so the board is corrected in place as well as reported.
        rt.position -= new Vector3 (del.x, del.y, 0f);

        return isOver;
    }

    //세로로 보드의 끝을 체크한다.
    private bool IsVerticalOver(RectTransform rect)
    {
        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.highObjKey))
        {
            return false;
        }

        if (!JobcraftDataManager.Instance.craftJobDataDic.ContainsKey(JobcraftDataManager.Instance.lowObjKey))
        {
            return false;
        }

        GameObject topObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.highObjKey].iconObj;
        GameObject lowObj = JobcraftDataManager.Instance.craftJobDataDic[JobcraftDataManager.Instance.lowObjKey].iconObj;

        if (topObj == null || lowObj == null)
        {
            return false;
        }

        bool isOver = false;
        Vector2 del = Vector2.zero;
        // The vertical limit is 0.8 times the orthographic size. With a size of 5 the limit is 4,
        // so a low icon at y=6 moves the board down by 2.
        float screenHeightRatio = JobcraftObject.Instance.scaleCamera.orthographicSize * 0.8f;
        if (topObj.transform.position.y < -screenHeightRatio) 
        {
            del += new Vector2 (0, topObj.transform.position.y + screenHeightRatio);
            isOver = true;
        }
        if (lowObj.transform.position.y > screenHeightRatio) 
        {
            del += new Vector2 (0, lowObj.transform.position.y - screenHeightRatio);
            isOver = true;
        }

        rt.position -= new Vector3 (0, del.y, 0);

        return isOver;
    }

    // 스크린 포인트를 월드 포인트로 변환
    private Vector2 convertCenter(Vector2 po)
    {
        // Uses Camera.main with z=0, not scaleCamera.
        Vector3 temp = Camera.main.ScreenToWorldPoint (new Vector3 (po.x, po.y, 0f));
        return new Vector2 (temp.x, temp.y);
    }

    IEnumerator FixZoom()
    {
        // Eases the camera size back into the range 5 to maxCamSize. Each step is a fifth of the
        // gap and grows 5% per frame. The loop stops once the size crosses the bound, and the size
        // is then set exactly to it.
        bool isMax = false;
        float dlt = 0f;
        float size = JobcraftObject.Instance.scaleCamera.orthographicSize;
        float fixSize = size;
        if (size < 5) 
        {
            // Example: a size of 3 gives dlt=0.4, so the sizes shown are 3.4, 3.82, 4.261 and
            // 4.724. The next value, 5.21, breaks the loop, and the size is set to 5.
            dlt = (5 - size) / 5;
            fixSize = 5;
            isMax = false;
        } 
        else if (size > JobcraftDataManager.Instance.maxCamSize) 
        {
            dlt = (JobcraftDataManager.Instance.maxCamSize - size) / 5;
            fixSize = JobcraftDataManager.Instance.maxCamSize;
            isMax = true;
        } 
        else 
        {
            yield break;
        }

        while (true) 
        {
            size += dlt;
            dlt *= 1.05f;

            if ((!isMax && size > 5) || (isMax && size < JobcraftDataManager.Instance.maxCamSize)) 
            {
                break;
            }

            JobcraftObject.Instance.scaleCamera.orthographicSize = size;
            yield return 0;
        }

        JobcraftObject.Instance.scaleCamera.orthographicSize = fixSize;
    }

    // 터치 관련
    void Update()
    {
        if (!JobcraftDataManager.Instance.isCanSwipe || !GameUIManager.Instance.isCanSwipe)
        {
            return;
        }

        if (JobcraftDataManager.Instance.tutoData.isTutorial)
        {
            return;
        }

        // With no touches down, tapCount is reset so the next OnBeginDrag counts from 1 again.
        if (Input.touchCount == 0)
        {
            tapCount = 0;
        }
        //줌
        switch (pinchStatus) 
        {
            case PINCH_STATUS.UP:
                // Records the finger distance and resets lastScale to 1, so the first PINCH frame
                // applies the full ratio. Any FixZoom still running is stopped so it does not work
                // against the pinch.
                if (Input.touchCount > 1) 
                {
                    Touch touchZero = Input.GetTouch (0);
                    Touch touchOne = Input.GetTouch (1);

                    pinchLength = Vector2.Distance (touchZero.position, touchOne.position);
                    center = (touchZero.position + touchOne.position) * 0.5f;
                    center = convertCenter (center);
                    pinchStatusNext = PINCH_STATUS.PINCH;
                    isPinch = true;

                    lastScale = 1f;

                    StopCoroutine ("FixZoom");
                }
                break;
            case PINCH_STATUS.PINCH:
                // When a finger lifts, the machine returns to UP, and FixZoom pulls the size back
                // if the pinch left it outside 5 to maxCamSize.
                if (Input.touchCount < 2) 
                {
                    pinchStatusNext = PINCH_STATUS.UP;
                    isPinch = false;
                    StopCoroutine ("FixZoom");
                    StartCoroutine ("FixZoom");
                }
                break;
        }

        // The transition is applied before the second switch, so a pinch starts scaling in the
        // same frame it is detected.
        if (pinchStatusNext != PINCH_STATUS.NONE) 
        {
            pinchStatus = pinchStatusNext;
            pinchStatusNext = PINCH_STATUS.NONE;
        }

        switch (pinchStatus) 
        {
            case PINCH_STATUS.PINCH:

                Touch touchZero = Input.GetTouch (0);
                Touch touchOne = Input.GetTouch (1);

                float currentPinchValue = Vector2.Distance (touchZero.position, touchOne.position);

                // Dividing by ratio/lastScale applies only the change since the previous frame.
                // Example: the pinch starts at 100 px and the last frame had 120 (lastScale 1.2).
                // At 150 (ratio 1.5), a size of 5 becomes 5/(1.5/1.2)=4.
                float ratio = currentPinchValue / pinchLength;
                float per = JobcraftObject.Instance.scaleCamera.orthographicSize;
                // A ratio of 0, when the fingers touch, leaves the size unchanged.
                if (ratio != 0) 
                {
                    per /= ratio / lastScale;
                }
                // NaN, for example from 0/0 when pinchLength is 0, keeps the current size.
                // Otherwise the size is clamped to at least 3 and at most 1.25 times maxCamSize;
                // with a maxCamSize of 10 that is 12.5. FixZoom later brings it back into range.
                if (float.IsNaN (per) || per < 3) 
                {
                    if (float.IsNaN (per)) 
                    {
                        per = JobcraftObject.Instance.scaleCamera.orthographicSize;
                    } 
                    else 
                    {
                        per = 3;
                    }
                } 
                else if (per > JobcraftDataManager.Instance.maxCamSize + (JobcraftDataManager.Instance.maxCamSize / 4f)) 
                {
                    per = JobcraftDataManager.Instance.maxCamSize + (JobcraftDataManager.Instance.maxCamSize / 4f);
                }

                JobcraftObject.Instance.scaleCamera.orthographicSize = per;

                lastScale = ratio;

                break;
        }
    }
}
