/*
 * Pans a UI board by pointer drag and zooms its orthographic camera with a two-finger pinch. The
 * first pointer to begin a drag anchors the board, and movement past soft edges is damped; if that
 * pointer ends while others remain, the first remaining pointer takes over. Releasing the last
 * pointer starts SlipMap, an inertial glide, or Bound, a spring back when the board is outside the
 * limits. Ending a pinch starts FixZoom to ease the camera size into range. Limits and flags are
 * shared through CtrlData of Singleton<SkillUpGradeControllerV3>, and coroutines are started by
 * name so they can be stopped by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SwipeSkillBoard : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    /// <summary>
    /// World point under the pointer at the moment the controlling pointer took over; it is copied
    /// into OffsetPosition as that drag's reference.
    /// </summary>
    private Vector3 Offset;

    /// <summary>
    /// Raised when a pointer ends while others remain, so that OnDrag hands control to MouseIds[0].
    /// </summary>
    private bool isChangeMouse = false;

    /// <summary>
    /// Decay divisor in SlipMap and growth factor in Bound. At 1.15, a glide's delta falls to about
    /// 87% each fixed step, while a spring-back step grows by 15%.
    /// </summary>
    public float slipAmount = 1.15f;

    /// <summary>
    /// True while a two-finger pinch is active; OnDrag ignores every drag event meanwhile.
    /// </summary>
    private bool isPinch;
    /// <summary>
    /// Set when a pinch starts, so the next OnDrag re-anchors at the board's current position
    /// instead of applying the finger's movement during the pinch.
    /// </summary>
    private bool isLastPinch;

    public bool isTapCheck;

    enum PINCH_STATUS
    {
        NONE = -1,      // ピンチ処理中じゃない
        UP = 0,       // ピンチ開始
        PINCH = 1,      // ピンチ処理中
    }

    /// <summary>
    /// Pending state written by the first switch in Update and applied before the second switch in
    /// the same frame.
    /// </summary>
    PINCH_STATUS pinchStatusNext = PINCH_STATUS.NONE;

    private RectTransform rt;
    /// <summary>
    /// Per pointer id, the board's world position when that pointer took control. OffsetPosition
    /// holds the pointer's world point from the same moment. Only the controlling pointer gets
    /// entries.
    /// </summary>
    private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();
    private Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();
    /// <summary>
    /// Keys are the pointer ids that have sent OnDrag and not yet ended; only the keys and the
    /// count are used. LateUpdate compares the count with tapCount.
    /// </summary>
    private Dictionary<int, int> MouseInputCount = new Dictionary<int, int>();
    /// <summary>
    /// Number of pointers whose drag has begun and not yet ended.
    /// </summary>
    public int tapCount;
    /// <summary>
    /// Active pointers in begin order; index 0 takes over when the controller ends.
    /// </summary>
    private List<int> MouseIds = new List<int>();
    private int CurrentPointerId;

    /// <summary>
    /// Overshoot ranges (MaxLimit minus Limit) that scale the rubber-band damping in OnDrag; both
    /// are recomputed on every OnBeginDrag.
    /// </summary>
    private float width;
    private float height;

    /// <summary>
    /// Soft edges beyond which drag movement is damped. They start at WidthLimit and HeightLimit,
    /// and after a pinch they widen to the board's current distance from centre.
    /// </summary>
    private float startX;
    private float startY;

    /// <summary>
    /// Defaults to UP, the enum's zero value, so Update watches for a second touch from the first
    /// frame.
    /// </summary>
    private PINCH_STATUS pinchStatus;
    /// <summary>
    /// pinchLength is the finger distance when the pinch began. lastScale is the previous frame's
    /// ratio to it, so each frame applies only the change since then.
    /// </summary>
    private float pinchLength;
    private float lastScale;
    private Vector2 center;
    private int fingerId1;
    private int fingerId2;

    /// <summary>
    /// Pausing abandons any drag: the flags are cleared and running motion stops. A board left
    /// outside the limits springs back, and all pointer tracking is emptied so pointers from before
    /// the pause do not stay counted.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isSlip = false;
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isDrag = false;
            isPinch = false;
            StopCoroutine("SlipMap");
            StopCoroutine("Bound");
            if (rt != null)
            {
                if (rt.localPosition.x > Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit ||
                    rt.localPosition.x < -Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit ||
                    rt.localPosition.y > Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit ||
                    rt.localPosition.y < -Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit)
                {
                    StartCoroutine("Bound");
                }
            }
            tapCount = 0;
            MouseIds.Clear();
            OnMousePosition.Clear();
            OffsetPosition.Clear();
            MouseInputCount.Clear();
        }
    }

    public void OnBeginDrag(PointerEventData ped)
    {
        // Computed before the isCanDrag check, so width and height are refreshed even when the
        // pointer is not tracked.
        width = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthMaxLimit - Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit;
        height = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightMaxLimit - Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit;
        // When CtrlData.isCanDrag is true, the pointer is neither anchored nor counted.
        if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isCanDrag)
        {
            return;
        }
        // Only the first pointer of a gesture anchors the board and resets the soft edges; later
        // pointers are only counted and queued in MouseIds.
        if (tapCount == 0 && !OnMousePosition.ContainsKey(ped.pointerId))
        {
            initDrag(ped);
            OnMousePosition.Add(ped.pointerId, rt.position);
            OffsetPosition.Add(ped.pointerId, Offset);
            CurrentPointerId = ped.pointerId;
            startX = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit;
            startY = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit;
        }
        MouseIds.Add(ped.pointerId);
        tapCount += 1;
    }

    public void OnDrag(PointerEventData ped)
    {
        // Registered before the early returns, so pointers ignored below still match tapCount in
        // LateUpdate.
        if (!MouseInputCount.ContainsKey(ped.pointerId))
        {
            MouseInputCount.Add(ped.pointerId, ped.pointerId);
        }
        if (isPinch == true || tapCount <= 0)
        {
            return;
        }
        // Pointers other than the controller are ignored, unless the controller has ended and this
        // is the first remaining pointer, which re-anchors and takes over.
        if (CurrentPointerId != ped.pointerId)
        {
            if (isChangeMouse && ped.pointerId == MouseIds[0])
            {
                initDrag(ped);
                OnMousePosition.Add(ped.pointerId, rt.position);
                OffsetPosition.Add(ped.pointerId, Offset);
                CurrentPointerId = ped.pointerId;
                isChangeMouse = false;
            }
            else
            {
                return;
            }
        }
        // First drag after a pinch: the anchor moves to the board's current position, and the soft
        // edges widen to the board's current offset, so damping starts from where the board
        // already sits.
        if (isLastPinch)
        {
            if (!OnMousePosition.ContainsKey(CurrentPointerId))
            {
                return;
            }
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
            OnMousePosition[CurrentPointerId] = rt.position;
            OffsetPosition[CurrentPointerId] = Offset;
            isLastPinch = false;
            startX = Mathf.Abs(rt.localPosition.x);
            startY = Mathf.Abs(rt.localPosition.y);
        }
        if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isDrag && OnMousePosition.ContainsKey(CurrentPointerId))
        {
            Vector3 localPointPosition;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out localPointPosition))
            {
                // The position is recomputed from the anchor on each event, so the damping below
                // never compounds across events.
                rt.position = OnMousePosition[CurrentPointerId] + (localPointPosition - OffsetPosition[CurrentPointerId]);
            }
            float boundAmount = 0;
            // Rubber band: the excess past startX is scaled by (1 - excess/width), with the ratio
            // capped at 0.5. For example, startX 100, width 200 and raw x 160 give excess 60,
            // ratio 0.3 and x = 142; an excess of 400 gives x = 300. The other three branches
            // mirror this.
            if (rt.localPosition.x > startX)
            {
                boundAmount = rt.localPosition.x - startX;
                float ratio = boundAmount / width;
                if (ratio > 0.5f)
                {
                    ratio = 0.5f;
                }
                rt.localPosition = new Vector3(startX + (boundAmount * (1 - ratio)), rt.localPosition.y, rt.localPosition.z);
            }
            else if (rt.localPosition.x < -startX)
            {
                boundAmount = -rt.localPosition.x - startX;
                float ratio = boundAmount / width;
                if (ratio > 0.5f)
                {
                    ratio = 0.5f;
                }
                rt.localPosition = new Vector3(-startX - (boundAmount * (1 - ratio)), rt.localPosition.y, rt.localPosition.z);
            }

            if (rt.localPosition.y > startY)
            {
                boundAmount = rt.localPosition.y - startY;
                float ratio = boundAmount / height;
                if (ratio > 0.5f)
                {
                    ratio = 0.5f;
                }
                rt.localPosition = new Vector3(rt.localPosition.x, startY + (boundAmount * (1 - ratio)), rt.localPosition.z);
            }
            else if (rt.localPosition.y < -startY)
            {
                boundAmount = -rt.localPosition.y - startY;
                float ratio = boundAmount / height;
                if (ratio > 0.5f)
                {
                    ratio = 0.5f;
                }
                rt.localPosition = new Vector3(rt.localPosition.x, -startY - (boundAmount * (1 - ratio)), rt.localPosition.z);
            }

            // The soft edges never stay below the configured limits; a larger value left by a
            // pinch remains until the next gesture's first OnBeginDrag resets it.
            if (startX < Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit || -startX > -Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit)
            {
                startX = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit;
            }
            if (startY < Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit || -startY > -Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit)
            {
                startY = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit;
            }
        }
    }

    public void OnEndDrag(PointerEventData ped)
    {
        // Removed before the rt check, so the LateUpdate count stays in step even when no drag was
        // anchored.
        if (MouseInputCount.ContainsKey(ped.pointerId))
        {
            MouseInputCount.Remove(ped.pointerId);
        }
        // rt is set only by initDrag or convertCenter; null means neither has run yet.
        if (rt == null) { return; }
        tapCount -= 1;
        for (int i = 0; i < MouseIds.Count; i++)
        {
            if (MouseIds[i] == ped.pointerId)
            {
                MouseIds.RemoveAt(i);
                break;
            }
        }
        if (OnMousePosition.ContainsKey(ped.pointerId))
        {
            OnMousePosition.Remove(ped.pointerId);
            OffsetPosition.Remove(ped.pointerId);
        }
        // Other pointers are still down, so control passes to MouseIds[0] on its next OnDrag and
        // the board does not glide yet.
        if (MouseIds.Count != 0)
        {
            isChangeMouse = true;
            return;
        }
        // MouseIds is empty here, so any anchor still stored means the tracking disagrees.
        // Everything is reset without starting a glide or bounce.
        if (OnMousePosition.Count != MouseIds.Count)
        {
            tapCount = 0;
            OnMousePosition.Clear();
            OffsetPosition.Clear();
            MouseIds.Clear();
            return;
        }
        // With isCanDrag set, this returns before the reset at the end, leaving tapCount and the
        // collections as they are.
        if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isCanDrag)
        {
            return;
        }
        else
        {
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isSlip = true;
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isDrag = false;
            StopCoroutine("SlipMap");
            StopCoroutine("Bound");
            // Outside the limits the board springs back; inside them it glides, using the
            // pointer's last per-frame delta in screen pixels.
            if (rt.localPosition.x > Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit ||
                rt.localPosition.x < -Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit ||
                rt.localPosition.y > Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit ||
                rt.localPosition.y < -Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit)
            {
                StartCoroutine("Bound");
            }
            else
            {
                StartCoroutine("SlipMap", ped.delta);
            }
        }
        tapCount = 0;
        MouseIds.Clear();
        OnMousePosition.Clear();
        OffsetPosition.Clear();
    }

    private void initDrag(PointerEventData ped)
    {
        // Stopping SlipMap and Bound first keeps a glide or bounce from moving the board under the
        // finger; isDrag then lets OnDrag move it.
        rt = GetComponent<RectTransform>();
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
        StopCoroutine("SlipMap");
        StopCoroutine("Bound");
        Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isSlip = false;
        Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isDrag = true;
    }

    IEnumerator SlipMap(Vector2 del)
    {
        bool isVar = false;
        bool isHor = false;

        // Ends when both axes settle, or when isSlip is cleared elsewhere, as initDrag and
        // OnApplicationPause do.
        while (Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isSlip)
        {

            // Each fixed step divides the delta by slipAmount and applies half of it. For example,
            // del.x 20 gives 17.39, 15.12 and so on, reaching ±0.5 after 27 steps and moving the
            // board about 65 units in all.
            del = new Vector2(del.x / slipAmount, del.y / slipAmount);

            // Each axis stops on its own, once it is clamped to ±limit or its delta falls within
            // ±0.5; that step's move is still applied first.
            if (!isHor)
            {
                rt.localPosition = new Vector3(rt.localPosition.x + (del.x / 2), rt.localPosition.y, 0);
                if (rt.localPosition.x >= Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit)
                {
                    rt.localPosition = new Vector3(Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit, rt.localPosition.y, 0);
                    isHor = true;
                }
                else if (rt.localPosition.x <= -Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit)
                {
                    rt.localPosition = new Vector3(-Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.WidthLimit, rt.localPosition.y, 0);
                    isHor = true;
                }
                else if (del.x <= 0.5f && del.x >= -0.5f)
                {
                        isHor = true;
                }
            }

            if (!isVar)
            {
                rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y + (del.y / 2), 0);
                if (rt.localPosition.y >= Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit)
                {
                    rt.localPosition = new Vector3(rt.localPosition.x, Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit, 0);
                    isVar = true;
                }
                else if (rt.localPosition.y <= -Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit)
                {
                    rt.localPosition = new Vector3(rt.localPosition.x, -Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.HeightLimit, 0);
                    isVar = true;
                }
                else if (del.y <= 0.5f && del.y >= -0.5f)
                {
                        isVar = true;
                }
            }

            if (isVar && isHor)
            {
                Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isSlip = false;
                break;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator Bound()
    {
        bool isVar = true;
        bool isHor = true;

        bool isVarMax = true;
        bool isHorMax = true;

        float fVar = 0;
        float fHor = 0;

        // The edges use the camera size clamped to [MaxCameraInSize, MaxCameraOutSize] and can
        // differ from WidthLimit and HeightLimit, which decide whether Bound starts. The height
        // term uses the fixed 640 where the width term uses DispWidth. For example, MapWidth 2000,
        // DispWidth 960 and size 5 give width = 1000 - 480 = 520.
        float cameraSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize;
        if (cameraSize > Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraOutSize)
        {
            cameraSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraOutSize;
        }
        else if (cameraSize < Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraInSize)
        {
            cameraSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraInSize;
        }
        float width = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MapWidth / 2 - ((Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.DispWidth * cameraSize / 5) / 2);
        float height = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MapHeight / 2 - ((640 * cameraSize / 5) / 2);

        // The overshoot is signed: positive past the right edge and negative past the left (width
        // + x), so subtracting it always moves the board inward. isHorMax records which edge is
        // the target.
        if (rt.localPosition.x > width)
        {
            fHor = rt.localPosition.x - width;
            isHor = false;
        }
        else if (rt.localPosition.x < -width)
        {
            fHor = width + rt.localPosition.x;
            isHor = false;
            isHorMax = false;
        }

        if (rt.localPosition.y > height)
        {
            fVar = rt.localPosition.y - height;
            isVar = false;
        }
        else if (rt.localPosition.y < -height)
        {
            fVar = height + rt.localPosition.y;
            isVar = false;
            isVarMax = false;
        }

        // The first step is a tenth of the overshoot, and each later step is slipAmount times the
        // previous one. For example, x 620 against width 520 gives steps 10, 11.5, 13.2, 15.2,
        // 17.5, 20.1 and 23.1; the edge is crossed on the seventh step and x snaps to 520.
        fVar /= 10;
        fHor /= 10;

        // An axis already inside its edge starts out done; if both are, the loop breaks on its
        // first pass without yielding.
        while (true)
        {

            if (!isHor)
            {
                rt.localPosition = new Vector3(rt.localPosition.x - fHor, rt.localPosition.y, 0);
                if (isHorMax)
                {
                    if (rt.localPosition.x <= width)
                    {
                        rt.localPosition = new Vector3(width, rt.localPosition.y, 0);
                        isHor = true;
                    }
                }
                else
                {
                    if (rt.localPosition.x >= -width)
                    {
                        rt.localPosition = new Vector3(-width, rt.localPosition.y, 0);
                        isHor = true;
                    }
                }
            }

            if (!isVar)
            {
                rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y - fVar, 0);
                if (isVarMax)
                {
                    if (rt.localPosition.y <= height)
                    {
                        rt.localPosition = new Vector3(rt.localPosition.x, height, 0);
                        isVar = true;
                    }
                }
                else
                {
                    if (rt.localPosition.y >= -height)
                    {
                        rt.localPosition = new Vector3(rt.localPosition.x, -height, 0);
                        isVar = true;
                    }
                }
            }
            fVar *= slipAmount;
            fHor *= slipAmount;

            if (isVar && isHor)
            {
                break;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    public void StopBoundCoroutine()
    {
        // Stops a spring back in progress, leaving the board wherever it was.
        StopCoroutine("Bound");
    }

    /// <summary>
    /// カメラの倍率調整コルーチン
    /// </summary>
    IEnumerator FixZoom()
    {
        // isZoom stays true for the whole run; if a new pinch stops this coroutine midway, Update
        // clears the flag.
        Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isZoom = true;

        float value = 0;
        // isMax means the size is above MaxCameraOutSize and shrinks toward it; otherwise the size
        // is below MaxCameraInSize and grows toward it. CurrentCameraSize is set to the target up
        // front.
        bool isMax = false;
        //調整値の設定
        if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize > Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraOutSize)
        {
            // The first step is a fifth of the gap, and each step grows by 5%. For example, size
            // 12 toward 10 goes 11.6, 11.18, 10.74, 10.28, 9.79 and then snaps to 10.
            value = -(Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize - Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraOutSize) / 5;
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.CurrentCameraSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraOutSize;
            isMax = true;
        }
        else if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize < Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraInSize)
        {
            value = -(Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize - Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraInSize) / 5;
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.CurrentCameraSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraInSize;
        }
        else
        {
            // Already within range: only the current size is recorded and isZoom is cleared
            // before leaving.
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.CurrentCameraSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize;
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isZoom = false;
            yield break;
        }

        while (true)
        {
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize += value;
            value *= 1.05f;
            if (isMax && Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize <= Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraOutSize
             || !isMax && Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize >= Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraInSize)
            {
                break;
            }
            yield return new WaitForFixedUpdate();
        }
        // The last step usually overshoots, so the size is snapped exactly onto the target.
        if (isMax)
        {
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraOutSize;
        }
        else
        {
            Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraInSize;
        }
        Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isZoom = false;
    }

    public void StopFixCoroutine()
    {
        // Lets other code cancel the zoom easing; isZoom is left as it was.
        StopCoroutine("FixZoom");
    }

    // UIの座標をワールド座標に変換
    Vector2 convertCenter(Vector2 po)
    {
        // Projects a screen point onto the board's plane through BoardCamera rather than the event
        // camera, fetching rt first if no drag has cached it yet.
        Vector3 worldPoint = new Vector3(po.x, po.y, 0);
        if (rt == null)
        {
            rt = GetComponent<RectTransform>();
        }
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, worldPoint, Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera, out worldPoint);
        return new Vector2(worldPoint.x, worldPoint.y);
    }

    void LateUpdate()
    {
        // Tracking resets whenever tapCount disagrees with the pointers that OnDrag has
        // registered, for example a pointer whose drag began without an OnDrag before this point.
        // MouseInputCount itself is not cleared here.
        if (MouseInputCount.Count != tapCount)
        {
            tapCount = 0;
            OnMousePosition.Clear();
            OffsetPosition.Clear();
            MouseIds.Clear();
            isChangeMouse = false;
        }
    }

    void Update()
    {
        // With swiping disabled, only the camera-size clamp runs, and no pinch is started or
        // tracked.
        if (!Singleton<GameUIManager>.Instance.isCanSwipe)
        {
            SetLimitCameraSize();
            return;
        }
        // ピンチ処理管理
        switch (pinchStatus)
        {
            case PINCH_STATUS.UP:
                {
                    // A pinch starts from the first two touches. Their ids, their distance and
                    // their screen midpoint (projected by convertCenter) become the baseline, and
                    // any FixZoom easing is cancelled so it does not fight the fingers.
                    if (Input.touchCount > 1)
                    {
                        Touch t1 = Input.GetTouch(0);
                        Touch t2 = Input.GetTouch(1);
                        fingerId1 = t1.fingerId;
                        fingerId2 = t2.fingerId;

                        pinchLength = Vector2.Distance(t1.position, t2.position);
                        center = (t1.position + t2.position) * 0.5f;
                        center = convertCenter(center);
                        pinchStatusNext = PINCH_STATUS.PINCH;
                        isPinch = true;
                        isLastPinch = true;
                        lastScale = 1f;
                        Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isZoom = false;
                        StopCoroutine("FixZoom");
                    }
                    break;
                }
            case PINCH_STATUS.PINCH:
                {
                    // Dropping below two touches ends the pinch and restarts FixZoom to ease the
                    // size back into [MaxCameraInSize, MaxCameraOutSize].
                    if (Input.touchCount < 2)
                    {
                        pinchStatusNext = PINCH_STATUS.UP;
                        isPinch = false;
                        StopCoroutine("FixZoom");
                        StartCoroutine("FixZoom");
                    }
                    break;
                }
        }
        // 処理フェーズの更新
        while (pinchStatusNext != PINCH_STATUS.NONE)
        {
            pinchStatus = pinchStatusNext;
            pinchStatusNext = PINCH_STATUS.NONE;
        }

        // ピンチ状態の処理
        switch (pinchStatus)
        {
            case PINCH_STATUS.PINCH:
                {
                    Touch t1 = Input.GetTouch(0);
                    Touch t2 = Input.GetTouch(1);
                    // 指が入れ替わったらピンチ処理を最初からやり直し
                    if (t1.fingerId != fingerId1 || t2.fingerId != fingerId2)
                    {
                        fingerId1 = t1.fingerId;
                        fingerId2 = t2.fingerId;
                        pinchLength = Vector2.Distance(t1.position, t2.position);
                        lastScale = 1f;
                    }

                    // 指の間の距離から拡大率を計算
                    float length = Vector2.Distance(t1.position, t2.position);
                    // scale is cumulative since the pinch began, while ratio is only this frame's
                    // change, so dividing by ratio leaves size = starting size / scale. For
                    // example, fingers 300 px apart moving to 330 and then 360 take size 10 to
                    // 9.09 and then 8.33; spreading the fingers shrinks the size.
                    float scale = length / pinchLength;
                    float ratio = scale / lastScale;

                    // At 220 px or less the size is held, but lastScale still updates, so
                    // reopening past 220 does not jump.
                    if (length > 220)
                    {
                        Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize /= ratio;
                    }
                    lastScale = scale;

                    SetLimitCameraSize();
                    break;
                }
        }
        // Runs on every swipe-enabled frame, pinching or not, so the size also stays in range
        // while FixZoom changes it.
        SetLimitCameraSize();
    }

    void SetLimitCameraSize()
    {
        if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera != null)
        {
            // Hard clamp of the camera size to [MaxCameraInSize + ZoomMinLimit, MaxCameraOutSize +
            // ZoomMaxLimit], the range pinching is held to; it does nothing while BoardCamera is
            // null.
            if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize < Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraInSize + Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.ZoomMinLimit)
            {
                Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraInSize + Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.ZoomMinLimit;
            }
            else if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize > Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraOutSize + Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.ZoomMaxLimit)
            {
                Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.BoardCamera.orthographicSize = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.MaxCameraOutSize + Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.ZoomMaxLimit;
            }
        }
    }
}
