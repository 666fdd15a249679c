/*
 * Pans and zooms a map view. A one-finger drag moves this object's RectTransform within limits. On
 * release it either glides with decaying inertia or springs back inside, and a two-finger pinch
 * changes the target camera's orthographic size. Awake scales the camera sizes by screen aspect,
 * and Start derives the pan limits from the resulting camera size, so Awake must run first. The
 * drag callbacks share the pointer dictionaries, MouseIds and tapCount with OnEndDrag and the
 * pause handler, which reset them. Update's pinch state sets isPinch and isLastPinch to suspend
 * and then re-anchor dragging.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SightSwipeDragUnit :  MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    /// <summary>
    /// Keyed by pointer id, these hold the object's world position and the world point under the
    /// pointer at the moment that pointer took control. OnDrag moves the object by the pointer's
    /// displacement from that stored point.
    /// </summary>
    private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();
    private Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();
    private Vector3 Offset;
    /// <summary>
    /// Camera size bounds that FixZoom eases back to after a pinch. Awake divides both by the
    /// aspect ratio. A pinch may go past them by zoomMaxLimit and zoomMinLimit.
    /// </summary>
    private float maxCameraOutSize = 3;
    private float maxCameraInSize = 1.8f;
    private bool isChangeMouse;
    private float zoomMaxLimit = 0.5f; //拡大する際のリミット
    private float zoomMinLimit = -0.5f; //兵力を見る際のリミット
    private int MapWidth = 1024;
    private int MapHeight = 1024;
    /// <summary>
    /// Divisor that decays the inertia delta in SlipMap, and growth factor for the spring-back step
    /// in Bound.
    /// </summary>
    public float slipAmount = 1.15f;
    public Camera TargetCamera;
    /// <summary>
    /// Ids of the pointers currently down, in the order they began. MouseIds[0] inherits the drag
    /// when the controlling pointer lifts while others stay down.
    /// </summary>
    private List<int> MouseIds = new List<int>();

    private RectTransform rt;
    public int tapCount = 0;
    private int CurrentPointerId = 0;
    private bool isPinch = false;
    private bool isLastPinch = false;
    /// <summary>
    /// m_cacheWidth and m_cacheHeight hard-clamp the position while dragging. They are looser than
    /// widthLimit and heightLimit, which bound inertia and the spring-back.
    /// </summary>
    private float m_cacheWidth;
    private float m_cacheHeight;
    private bool isSlip = false;
    private bool isDrag = false;
    private bool isBound = false;
    private float widthLimit;
    private float heightLimit;

    private Vector2 m_initPosition;
    public float DefaultCameraSize;

    void Awake()
    {
        // Aspect relative to 1.775, floored at 0.75. For example, 1024x768 gives 1.333/1.775 ≈
        // 0.751, so all three camera sizes grow by about 1.33. A 16:9 screen gives about 1.0 and
        // leaves them nearly unchanged.
        float ratio = (float)(Screen.width) / (float)(Screen.height) / 1.775f;
        if (ratio < 0.75f) ratio = 0.75f;

        DefaultCameraSize = DefaultCameraSize / ratio;
        maxCameraOutSize = maxCameraOutSize / ratio;
        maxCameraInSize = maxCameraInSize / ratio;

        TargetCamera.orthographicSize = DefaultCameraSize;

        // Saved so OnEnable can restore the starting pan each time the object is re-enabled.
        m_initPosition = GetComponent<RectTransform>().anchoredPosition;
    }

    void Start()
    {
        // MapWidth / 2 is integer division (512). With a camera size of 3 the rest limit is 512 -
        // (1024*3/6)/2 = 256. Dividing by 7 instead gives a drag limit of 512 - 219.4 ≈ 292.6. A
        // drag released between 256 and 292.6 therefore springs back.
        widthLimit =
            MapWidth / 2 - ((MapWidth * TargetCamera.orthographicSize) / 6) / 2; //アンカー中心を1/6の範囲にしているため６で割る余分な背景を詰める為可動範囲を半分にする
        heightLimit =
            MapHeight / 2 - ((MapHeight * TargetCamera.orthographicSize) / 6) / 2; //アンカー中心を1/6の範囲にしているため６で割る余分な背景を詰める為可動範囲を半分
        m_cacheWidth = MapWidth / 2 - ((MapWidth * TargetCamera.orthographicSize) / 7) / 2;
        m_cacheHeight = MapHeight / 2 - ((MapHeight * TargetCamera.orthographicSize) / 7) / 2;

        // Same aspect correction as Awake, applied to all four pan limits.
        float ratio1 = (float)(Screen.width) / (float)(Screen.height) / 1.775f;
        if (ratio1 < 0.75f) ratio1 = 0.75f;

        widthLimit = widthLimit / ratio1;
        heightLimit = heightLimit / ratio1;
        m_cacheWidth = m_cacheWidth / ratio1;
        m_cacheHeight = m_cacheHeight / ratio1;
    }

    void OnEnable()
    {
        // Awake runs before the first OnEnable, so DefaultCameraSize is already aspect-corrected
        // here.
        TargetCamera.orthographicSize = DefaultCameraSize;
        GetComponent<RectTransform>().anchoredPosition = m_initPosition;
    }

    public void OnBeginDrag(PointerEventData ped) //スワイプ処理コールバック
    {
        // Only the first pointer down starts a drag and records anchors. Later pointers are only
        // counted and queued in MouseIds.
        if (tapCount == 0)
        {
            if (OnMousePosition.ContainsKey(ped.pointerId) == false)
            {
                initDrag(ped);
                OnMousePosition.Add(ped.pointerId, rt.position);
                OffsetPosition.Add(ped.pointerId, Offset);
                CurrentPointerId = ped.pointerId;
            }
        }
        MouseIds.Add(ped.pointerId);
        tapCount += 1;
    }


    public void OnDrag(PointerEventData ped) //スワイプ時に呼び出されるコールバック
    {
        //マウスを取ってるかの生死確認
        if (isPinch)
        {
            // Dragging is suspended while a pinch is active, so two-finger movement only zooms.
            return;
        }
        // Pointers other than the controller are ignored, except after the controller lifted with
        // others still down (isChangeMouse). In that case the oldest remaining pointer re-anchors
        // at its own position and takes over, so the map does not jump toward the new finger.
        if (CurrentPointerId != ped.pointerId)
        {
            if (isChangeMouse == true)
            {
                if (ped.pointerId == MouseIds[0])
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
            else
            {
                return;
            }
        }
        // First drag event after a pinch began: re-anchor at the pointer's current spot. This
        // keeps finger movement made during the pinch from being applied to the map.
        if (isLastPinch == true)
        {
            rt = GetComponent<RectTransform>();
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
            OnMousePosition[CurrentPointerId] = rt.position;
            OffsetPosition[CurrentPointerId] = Offset;

            isLastPinch = false;
        }

        // Cleared on release and on pause, and set again only by initDrag.
        if (isDrag == false)
        {
            return;
        }

        Vector3 worldPoint;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out worldPoint))
        {
            // Position at grab plus the pointer's world-space movement since grab, which keeps the
            // grabbed point under the finger.
            rt.position = OnMousePosition[CurrentPointerId] + (worldPoint - OffsetPosition[CurrentPointerId]);
        }

        //判定
        isOverWidth();
        // Clamps to the looser drag limits after every move. OnEndDrag then checks the tighter
        // rest limits.
        isOverHeight();
    }

    /// <summary>
    /// Pulls x back into [-m_cacheWidth, m_cacheWidth] while leaving y as it is.
    /// </summary>
    private void isOverWidth()
    {
        if (m_cacheWidth < transform.localPosition.x)
        {
            //現在の座標を再代入する
            rt.anchoredPosition = new Vector2(m_cacheWidth, rt.anchoredPosition.y);
        }

        if (-m_cacheWidth > transform.localPosition.x)
        {
            rt.anchoredPosition = new Vector2(-m_cacheWidth, rt.anchoredPosition.y);
        }
    }

    /// <summary>
    /// Pulls y back into [-m_cacheHeight, m_cacheHeight] while leaving x as it is.
    /// </summary>
    private void isOverHeight()
    {
        Vector2 fixPoint = Vector2.zero;
        
        //UpperRight判定 
        if (-m_cacheHeight > transform.localPosition.y)
        {
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -m_cacheHeight);
        }

        if (m_cacheHeight < transform.localPosition.y)
        {
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, m_cacheHeight);
        }

        rt.position -= (Vector3) fixPoint;
    }

    public void OnEndDrag(PointerEventData ped) //スワイプ終了
    {
        tapCount -= 1;
        for (int i = 0; i < MouseIds.Count; i++)
        {
            if (MouseIds[i] == ped.pointerId)
            {
                MouseIds.RemoveAt(i);
                break;
            }
        }
        if (OnMousePosition.ContainsKey(ped.pointerId) == true)
        {
            OnMousePosition.Remove(ped.pointerId);
            OffsetPosition.Remove(ped.pointerId);
        }

        // Other fingers are still down, so instead of ending the gesture, hand control to
        // MouseIds[0] on its next OnDrag.
        if (MouseIds.Count != 0)
        {
            isChangeMouse = true;
            return;
        }

        isSlip = true;
        isDrag = false;

        StopCoroutine("SlipMap");
        StopCoroutine("Bound");

        // Last finger up. If the object is past the rest limits, Bound springs it back. Otherwise
        // the final frame's pointer delta becomes inertia for SlipMap. Both were stopped just
        // above, so only one runs.
        if (rt.localPosition.x > widthLimit || rt.localPosition.x < -widthLimit || rt.localPosition.y > heightLimit ||
            rt.localPosition.y < -heightLimit)
        {
            StartCoroutine("Bound");
        }
        else
        {
            StartCoroutine("SlipMap", ped.delta);
        }

        // Clears all pointer tracking so the next touch starts a fresh gesture with tapCount 0.
        tapCount = 0;
        MouseIds.Clear();
        OnMousePosition.Clear();
        OffsetPosition.Clear();
    }

    /// <summary>
    /// Used by OnBeginDrag and by the handover in OnDrag. It stores the world point under the
    /// pointer in Offset, cancels any glide or spring-back so neither fights the finger, and
    /// re-enables dragging.
    /// </summary>
    private void initDrag(PointerEventData ped)
    {
        rt = GetComponent<RectTransform>();
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
        StopCoroutine("SlipMap");
        StopCoroutine("Bound");
        isSlip = false;
        isDrag = true;
    }

    /// <summary>
    /// Each frame divides the delta by slipAmount and applies half of it, with each axis handled on
    /// its own. With slipAmount 1.15 and del.x 20, the first step is 17.39/2 ≈ 8.7 and the next
    /// 15.12/2 ≈ 7.6. After 27 frames |del.x| falls to 0.5 or less, or the axis stops earlier when
    /// pinned at ±widthLimit. The loop ends when both axes stop, or when a new drag or a pause
    /// clears isSlip.
    /// </summary>
    private IEnumerator SlipMap(Vector2 del) //慣性
    {
        bool isVar = false;
        bool isHor = false;

        while (isSlip)
        {
            del = new Vector2(del.x / slipAmount, del.y / slipAmount);

            if (isHor == false)
            {
                //x軸処理
                rt.localPosition = new Vector3(rt.localPosition.x + del.x / 2, rt.localPosition.y, 0);
                if (rt.localPosition.x >= widthLimit) //Right判定
                {
                    rt.localPosition = new Vector3(widthLimit, rt.localPosition.y, 0);
                    isHor = true;
                }
                else if (rt.localPosition.x <= -widthLimit) //Left判定
                {
                    rt.localPosition = new Vector3(-widthLimit, rt.localPosition.y, 0);
                    isHor = true;
                }
                else if (del.x <= 0.5f && del.x >= -0.5f) //慣性が　+-0.5ｍｍ以下にくるといれない様に
                {
                    isHor = true;
                }
            }

            if (isVar == false)
            {
                //y軸処理
                rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y + del.y / 2, 0);
                if (rt.localPosition.y >= heightLimit) //Top判定
                {
                    rt.localPosition = new Vector3(rt.localPosition.x, heightLimit, 0);
                    isVar = true;
                }
                else if (rt.localPosition.y <= -heightLimit) //Bottom判定
                {
                    rt.localPosition = new Vector3(rt.localPosition.x, -heightLimit, 0);
                    isVar = true;
                }
                else if (del.y <= 0.5f && del.y >= -0.5f) //慣性が　+-0.5ｍｍ以下にくるといれない様に
                {
                    isVar = true;
                }
            }


            if (isVar && isHor)
            {
                isSlip = false;
                break;
            }

            // Waits one frame between steps.
            yield return 0;
        }
    }

    /// <summary>
    /// Axes already inside the rest limits start as done. Each overshooting axis first moves a
    /// tenth of the overshoot, then each step grows by slipAmount, and the axis snaps exactly to
    /// the limit once crossed. For example, x = 300 against 256 overshoots by 44. Steps of 4.4,
    /// 5.06, 5.82, … total 48.7 on the seventh frame, where x is set to 256.
    /// </summary>
    private IEnumerator Bound() //バウンド処理 移動最大値外に入っていた場合最大値へ戻す
    {
        bool isVar = true;
        bool isHor = true;

        bool isVarMax = true;
        bool isHorMax = true;

        float fVar = 0;
        float fHor = 0;

        float cameraSize = TargetCamera.orthographicSize;
        if (cameraSize > maxCameraOutSize)
        {
            cameraSize = maxCameraOutSize;
        }
        else if (cameraSize < maxCameraInSize)
        {
            cameraSize = maxCameraInSize;
        }
            
        float width = widthLimit;
        float height = heightLimit;

        if (rt.localPosition.x > width) //Right判定
        {
            fHor = rt.localPosition.x - width;
            isHor = false;
        }
        else if (rt.localPosition.x < -width) //Left判定
        {
            // Left side: fHor is negative, so subtracting it moves right, and isHorMax = false
            // selects the left-edge stop below.
            fHor = width + rt.localPosition.x;
            isHor = false;
            isHorMax = false;
        }

        if (rt.localPosition.y > height) //Top判定
        {
            fVar = rt.localPosition.y - height;
            isVar = false;
        }
        else if (rt.localPosition.y < -height) //Bottom判定
        {
            fVar = height + rt.localPosition.y;
            isVar = false;
            isVarMax = false;
        }

        // The first step is one tenth of the overshoot; later steps grow by slipAmount.
        fVar /= 10;
        fHor /= 10;

        while (true)
        {
            if (isHor == false)
            {
                //x軸処理
                rt.localPosition = new Vector3(rt.localPosition.x - fHor, rt.localPosition.y, 0);
                if ((isHorMax) && rt.localPosition.x <= width) //Right判定
                {
                    rt.localPosition = new Vector3(width, rt.localPosition.y, 0);
                    isHor = true;
                }
                if ((isHorMax == false) && rt.localPosition.x >= -width) //Left判定
                {
                    rt.localPosition = new Vector3(-width, rt.localPosition.y, 0);
                    isHor = true;
                }
            }
            if (isVar == false)
            {
                //y軸処理
                rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y - fVar, 0);
                if ((isVarMax) && rt.localPosition.y <= height) //Top判定
                {
                    rt.localPosition = new Vector3(rt.localPosition.x, height, 0);
                    isVar = true;
                }
                if (rt.localPosition.y >= -height && isVarMax == false) //Bottom判定
                {
                    rt.localPosition = new Vector3(rt.localPosition.x, -height, 0);
                    isVar = true;
                }
            }
            fVar *= slipAmount;
            fHor *= slipAmount;

            if (isVar && isHor)
            {
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// UP waits for a second touch, and PINCH rescales the camera. NONE means no transition is
    /// pending.
    /// </summary>
    private enum PINCH_STATUS : int
    {
        NONE = -1,
        UP,
        PINCH,
    };
    PINCH_STATUS pinchStatus = PINCH_STATUS.UP;
    PINCH_STATUS pinchStatusNext = PINCH_STATUS.NONE;

    /// <summary>
    /// pinchLength is the finger distance at pinch start. lastScale holds the ratio already
    /// applied, so each frame applies only the change since the previous frame.
    /// </summary>
    float pinchLength;// 2つの指の距離
    float lastScale;
    Vector2 center;

    /// <summary>
    /// Runs after a pinch and eases the camera size back into [maxCameraInSize, maxCameraOutSize].
    /// The first step is a fifth of the excess, each later step is 5% larger, and the size then
    /// snaps to the bound. For example, 3.5 against a bound of 3 takes steps of 0.1, 0.105, 0.110,
    /// 0.116 and 0.122, crossing on the fifth frame. Inside the range it ends at once.
    /// </summary>
    IEnumerator FixZoom()
    {
        float value = 0;
        bool isMax = false;
        if (TargetCamera.orthographicSize > maxCameraOutSize)
        {
            value = -(TargetCamera.orthographicSize - maxCameraOutSize) / 5;
            isMax = true;
        }
        else if (TargetCamera.orthographicSize < maxCameraInSize)
        {
            value = -(TargetCamera.orthographicSize - maxCameraInSize) / 5;
        }
        else
        {
            yield break;
        }
        while (true)
        {
            TargetCamera.orthographicSize += value;
            value *= 1.05f;

            if ((isMax) && TargetCamera.orthographicSize <= maxCameraOutSize)
            {
                break;
            }
            if (isMax == false && TargetCamera.orthographicSize >= maxCameraInSize)
            {
                break;
            }
            yield return 0;
        }
        if (isMax)
        {
            TargetCamera.orthographicSize = maxCameraOutSize;
        }
        else
        {
            TargetCamera.orthographicSize = maxCameraInSize;
        }
    }

    void movePoint(Vector2 po)
    {
    }


    /// <summary>
    /// スクリーン座標をワールド座標に変換する
    /// </summary>
    /// <returns>ワールド座標(2次元)</returns>
    /// <param name="po">スクリーン座標</param>
    private Vector2 convertCenter(Vector2 po)
    {
        Vector3 center = TargetCamera.ScreenToWorldPoint(new Vector3(po.x, po.y, 0));
        return new Vector2(center.x, center.y);
    }

    void Update()
    {
        // 状態変化がある場合
        switch (pinchStatus)
        {
            case PINCH_STATUS.UP:
                // A second touch starts a pinch. It records the initial distance and midpoint and
                // suspends dragging. It also marks that the drag anchor must be refreshed
                // afterwards, and stops FixZoom so it cannot fight the fingers.
                if (Input.touchCount > 1)
                {
                    // 状態を記録
                    Touch touch0 = Input.GetTouch(0);
                    Touch touch1 = Input.GetTouch(1);

                    // ピンチ開始時の2つのタッチの距離と中心を記録
                    pinchLength = Vector2.Distance(touch0.position, touch1.position);
                    center = (touch0.position + touch1.position) * 0.5f;
                    center = convertCenter(center);

                    this.movePoint(center);

                    // ピンチ状態に移行
                    pinchStatusNext = PINCH_STATUS.PINCH;
                    isPinch = true;
                    isLastPinch = true;

                    lastScale = 1.0f;
                    StopCoroutine("FixZoom");
                }
                break;
            case PINCH_STATUS.PINCH:
                // Fewer than two touches ends the pinch and eases any out-of-range zoom back.
                if (Input.touchCount < 2)
                {
                    // ２つのタッチを両方離した時にUPへ移行
                    pinchStatusNext = PINCH_STATUS.UP;
                    isPinch = false;

                    StopCoroutine("FixZoom");
                    StartCoroutine("FixZoom");
                }
                break;
        }

        //状態変化を反映
        while (pinchStatusNext != PINCH_STATUS.NONE)
        {
            pinchStatus = pinchStatusNext;
            pinchStatusNext = PINCH_STATUS.NONE;
        }

        // 状態別の更新処理
        switch (pinchStatus)
        {
            case PINCH_STATUS.PINCH:
                Touch touch0 = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);

                float touchLength = Vector2.Distance(touch0.position, touch1.position);
                // scale is cumulative since pinch start, and dividing by scale/lastScale applies
                // only this frame's change. The size stays at start size / scale. For example,
                // fingers moving from 200 to 300 pixels apart give scale 1.5, and a size of 3
                // becomes 2, which zooms in.
                float scale = touchLength / pinchLength;
                TargetCamera.orthographicSize /= (scale / lastScale);

                // A pinch may go 0.5 past each FixZoom bound. The excess is eased back after
                // release.
                if (TargetCamera.orthographicSize < maxCameraInSize + zoomMinLimit)
                {
                    TargetCamera.orthographicSize = (maxCameraInSize + zoomMinLimit);
                }
                else if (TargetCamera.orthographicSize > maxCameraOutSize + zoomMaxLimit)
                {
                    TargetCamera.orthographicSize = maxCameraOutSize + zoomMaxLimit;
                }

                lastScale = scale;

                break;
        }
    }


    void OnApplicationPause(bool pauseStatus)
    {
        // On pause, stop inertia and dragging, spring back if out of the rest bounds, and forget
        // every pointer, so the interrupted gesture leaves no pointer state behind.
        if (pauseStatus == true)
        {
            isSlip = false;
            isDrag = false;
            StopCoroutine("SlipMap");
            StopCoroutine("Bound");

            // rt is assigned only when a drag begins, so it is null until the first drag.
            if (rt != null)
            {
                if (rt.localPosition.x > widthLimit || rt.localPosition.x < -widthLimit ||
                    rt.localPosition.y > heightLimit ||
                    rt.localPosition.y < -heightLimit)
                {
                    StartCoroutine("Bound");
                }
            }

            tapCount = 0;
            MouseIds.Clear();
            OnMousePosition.Clear();
            OffsetPosition.Clear();
        }
    }
}
