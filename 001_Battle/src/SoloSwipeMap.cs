/*
 * Lets the player drag, fling and pinch-zoom a map RectTransform, reading limits, camera, mode and
 * the isDrag, isSlip and isZoom flags from the SoloData singleton. The drag handlers anchor the
 * map to the first pointer, hand control to the oldest remaining pointer when that one lifts, and
 * damp movement past the limits. The end handler then starts either the SlipMap momentum coroutine
 * or the Bound coroutine, which pulls an overshooting map back. Update runs a two-touch pinch
 * state machine that scales the background camera's orthographic size, clamps it every frame, and
 * on release starts FixZoom to ease it back into range, while LateUpdate wipes pointer tracking
 * whenever the live-drag count and tapCount disagree.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using Solo;

/// <summary>
/// Needs a RectTransform on the same object; rt is fetched lazily in initDrag or convertCenter, so
/// OnEndDrag treats a null rt as nothing to finish.
/// </summary>
public class SoloSwipeMap : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    //
    //  変数宣言
    //
    private Vector3 Offset;                      //  計算用
    /// <summary>
    /// Set when a non-last pointer lifts, letting MouseIds[0] take over the drag on its next
    /// OnDrag.
    /// </summary>
    private bool isChangeMouse;            //  押下ボタンチェンジ
    /// <summary>
    /// True from pinch start until fewer than two touches remain; OnDrag ignores every event
    /// meanwhile.
    /// </summary>
    private bool isPinch;                  //  ピンチ中
    /// <summary>
    /// Set at pinch start and cleared by the first anchored OnDrag afterwards, which re-anchors at
    /// the map's current position so the zoom causes no jump.
    /// </summary>
    private bool isLastPinch;              //  ラストピンチ時

    public bool isTapCheck;                //  タップ中
    private RectTransform rt;                    //  重ねる画像
    /// <summary>
    /// Pointers that began a drag and have not ended; LateUpdate compares it with MouseInputCount.
    /// </summary>
    public int tapCount = 0;                //  タップした回数
    /// <summary>
    /// Only this pointer moves the map; other pointers are counted but ignored.
    /// </summary>
    private int CurrentPointerId;                //  イベントを発生させたボタン
    /// <summary>
    /// Per pointer, the map's world position at anchor time, paired with the pointer's entry in
    /// OffsetPosition.
    /// </summary>
    private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();    //  イベントが有効なアイテム
    private Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();    //  イベントが有効なアイテムのオフセット位置
    /// <summary>
    /// One entry per pointer from its first OnDrag until its OnEndDrag; only the number of keys is
    /// used.
    /// </summary>
    private Dictionary<int, int> MouseInputCount = new Dictionary<int, int>();    //  FrameごとにOnDragされている数をカウント
    /// <summary>
    /// Pointers in begin order, so index 0 is the oldest one still down.
    /// </summary>
    private List<int> MouseIds = new List<int>();    //  イベントが有効なボタンのID
    /// <summary>
    /// Room past the limits, used to scale damping; a zero value makes per infinite, which the 0.5
    /// cap turns into plain halving.
    /// </summary>
    private float width = 0, height = 0;	//	押せる幅
    /// <summary>
    /// Half-extent of the undamped zone; starts at the limits and may be widened after a pinch.
    /// </summary>
    private float startX, startY;

    //  スワイプ滑らかさ補正
    public float slipAmount = 1.15f;

    //  OnBeginDrag処理中にOnDrag されないようにする処理
    private enum PINCH_STATUS {
        NONE = -1,
    	UP,
        PINCH,
    };
    /// <summary>
    /// pinchStatusNext is NONE except between the two state checks in Update, where it carries the
    /// transition to apply.
    /// </summary>
    private PINCH_STATUS pinchStatus   = PINCH_STATUS.UP;
    private PINCH_STATUS pinchStatusNext = PINCH_STATUS.NONE;

    // ピンチ管理者
    private float pinchLength = 0f;
    /// <summary>
    /// Scale relative to pinchLength at the previous frame, so each frame zooms only by the change
    /// since then.
    /// </summary>
    private float lastScale = 1f;
    private Vector2 center;
    /// <summary>
    /// -1 until the first pinch; compared on each pinch frame to detect that the first two touches
    /// changed.
    /// </summary>
    private int fingerId1 = -1;
    private int fingerId2 = -1;

	//	アプリが起動中断した時
	void OnApplicationPause(bool pauseStatus)
	{
		//アプリを中断した時
		if (pauseStatus == true)
		{
            Singleton<SoloData>.Instance.isSlip = false;
            Singleton<SoloData>.Instance.isDrag = false;
            //  ギャラリーから帰って来た時はスワイプが残っているのでスワイプループとピンチ拡縮を停止させる
            base.StopCoroutine("SlipMap");
            isPinch = false;
            base.StopCoroutine("Bound");
            //  ギャラリーから帰って来た時本来の位置を超えていたら戻す
            if (rt != null && (rt.localPosition.x > Singleton<SoloData>.Instance.widthLimit
                || rt.localPosition.x < -Singleton<SoloData>.Instance.widthLimit
                || rt.localPosition.y > Singleton<SoloData>.Instance.heightLimit
                || rt.localPosition.y < -Singleton<SoloData>.Instance.heightLimit))
            {
                base.StartCoroutine("Bound");
            }

            // Held pointers are forgotten so tracking starts empty on resume.
            tapCount = 0;
            MouseIds.Clear();
            OnMousePosition.Clear();
            OffsetPosition.Clear();
            MouseInputCount.Clear();
        }
	}

    //
    //  ドラッグ開始
    //
    public void OnBeginDrag(PointerEventData ped)
    {
        //  スワイプで移動出来る幅を制限
        width = Singleton<SoloData>.Instance.widthMaxLimit - Singleton<SoloData>.Instance.widthLimit;
        height = Singleton<SoloData>.Instance.heightMaxLimit - Singleton<SoloData>.Instance.heightLimit;
        //
        //  エンド、トレジャーでは起動しない
        //
        if (Singleton<SoloData>.Instance.ctrlButton.isButton || Singleton<SoloData>.Instance.mode != SoloData.MODE.TOP)
        {
            // Returning here leaves tapCount unchanged while later OnDrag calls still register the
            // pointer in MouseInputCount, so LateUpdate sees the mismatch and resets.
            return;
        }
        else
        { }

        //
        //  ドラッグ時に行う処理
        //
        if (tapCount == 0 && !OnMousePosition.ContainsKey(ped.pointerId))
        {
            // Only the first pointer anchors the map; later pointers just join MouseIds and wait
            // to take over.
            initDrag(ped);  
            OnMousePosition.Add(ped.pointerId, rt.position);
            OffsetPosition.Add(ped.pointerId, Offset);
            CurrentPointerId = ped.pointerId;

            // A fresh drag resets the undamped zone to the limits.
            startX = Singleton<SoloData>.Instance.widthLimit;
            startY = Singleton<SoloData>.Instance.heightLimit;
        }
        else
        {
        }
        MouseIds.Add(ped.pointerId);    //  今押したボタン処理の許可
        ++tapCount;
    }

    //
    //  ドラッグ中
    //
    public void OnDrag(PointerEventData ped)
    {
        //  FrameごとにOnDragで取得したボタンの数
        if(!MouseInputCount.ContainsKey(ped.pointerId))
        {
            MouseInputCount.Add(ped.pointerId, ped.pointerId);
        }

        // Drags are ignored during a pinch and when no begin was counted.
        if (!isPinch && tapCount > 0)
        {
            //
            //  マウス移動処理
            //
            //
            //  イベントが有効なボタンかチェック
            //
            if (CurrentPointerId != ped.pointerId)
            {
                //  ドラッグアンドドロップ中に一度押したら次押したボタンを有効にする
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
            else
            {}

            //
            //  ピンチ処理
            //
            if (isLastPinch)
            {
                //  ここに入る場合はOnMousePosition中にCurrentPointerIdが入り込むが、正常に動かせているので対策をしない
                if (OnMousePosition.ContainsKey(CurrentPointerId))
                {
                    RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
                    OnMousePosition[CurrentPointerId] = rt.position;
                    OffsetPosition[CurrentPointerId] = Offset;
                }
                else
                {
                    // Leaves isLastPinch set so the re-anchor is tried again on a later event.
                    return;
                }
                isLastPinch = false;

                // Using the current distance from the centre as the zone keeps a map that zooming
                // left past the limit from being pulled by the damping.
                startX = Mathf.Abs(rt.localPosition.x);
                startY = Mathf.Abs(rt.localPosition.y);
            }
            else
            {}

            //
            //	移動処理
            //
            if (!Singleton<SoloData>.Instance.ctrlButton.isButton && Singleton<SoloData>.Instance.isDrag && OnMousePosition.ContainsKey(CurrentPointerId))
            {
                //  マウスカーソルの前の位置を取得
                Vector3 pos;
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out pos))
                {
                    // Anchor position plus pointer travel keeps the grabbed point under the
                    // finger; it is recomputed from the anchor on each call, so the damping below
                    // never compounds.
                    rt.position = OnMousePosition[CurrentPointerId] + (pos - OffsetPosition[CurrentPointerId]);
                }
                else
                {}

                //
                //	制限を超えた場合は超えた分を減衰させて動かせるようにする
                //
                float dett = 0;
                // Overshoot past the zone is scaled by 1 - per, where per is overshoot over width
                // capped at 0.5. Example: startX 300 and width 200, a raw x of 340 gives per 0.2
                // and x 332; a raw x of 400 gives per 0.5 and x 350, and beyond that the map moves
                // at half speed.
                if (rt.localPosition.x > startX)
                {
                    dett = rt.localPosition.x - startX;
                    float per = dett / width;
                    per = per > 0.5f ? 0.5f : per;
                    rt.localPosition = new Vector3(startX + (dett * (1 - per)), rt.localPosition.y, rt.localPosition.z);
                }
                else if (rt.localPosition.x < -startX)
                {
                    dett = -rt.localPosition.x - startX;
                    float per = dett / width;
                    per = per > 0.5f ? 0.5f : per;
                    rt.localPosition = new Vector3(-startX - (dett * (1 - per)), rt.localPosition.y, rt.localPosition.z);
                }
                else
                {}

                if (rt.localPosition.y > startY)
                {
                    dett = rt.localPosition.y - startY;
                    float per = dett / height;
                    per = per > 0.5f ? 0.5f : per;
                    rt.localPosition = new Vector3(rt.localPosition.x, startY + (dett * (1 - per)), rt.localPosition.z);

                }
                else if (rt.localPosition.y < -startY)
                {
                    dett = -rt.localPosition.y - startY;
                    float per = dett / height;
                    per = per > 0.5f ? 0.5f : per;
                    rt.localPosition = new Vector3(rt.localPosition.x, -startY - (dett * (1 - per)), rt.localPosition.z);
                }
                else
                {}

                // Both tests reduce to startX < widthLimit, so startX is raised back to the limit
                // but kept when a pinch left it wider; the same holds for startY below.
                if (startX < Singleton<SoloData>.Instance.widthLimit || -startX > -Singleton<SoloData>.Instance.widthLimit)
                {
                    startX = Singleton<SoloData>.Instance.widthLimit;
                }
                else
                {}
                if (startY < Singleton<SoloData>.Instance.heightLimit || -startY > -Singleton<SoloData>.Instance.heightLimit)
                {
                    startY = Singleton<SoloData>.Instance.heightLimit;
                }
                else
                {}
            }
            else
            {}
        }
        else
        {
        }
    }

    //
    //  ドラッグ終了
    //
    public void OnEndDrag(PointerEventData ped)
    {
        //  FrameごとにOnDragで取得したボタンの数から除外
        if (MouseInputCount.ContainsKey(ped.pointerId) == true)
        {
            MouseInputCount.Remove(ped.pointerId);
        }
        else
        {}

        //  おそらくシーン移行中
        if (rt == null)
        {
            return;
        }

        //
        //  タッチしていた管理データを削除し、最後に離したボタンならば処理終了
        //
        --tapCount;
        for (int i = 0; i < MouseIds.Count; ++i)
        {
            if (MouseIds[i] == ped.pointerId)
            {
                MouseIds.RemoveAt(i);
                break;
            }
            else
            {}
        }

        // Only an anchored pointer has entries here.
        if(OnMousePosition.ContainsKey(ped.pointerId))
        {
            OnMousePosition.Remove(ped.pointerId);
            OffsetPosition.Remove(ped.pointerId);
        }
        else
        {}


        // Another finger is still down, so the map stays where it is and the oldest remaining
        // pointer takes over.
        if (MouseIds.Count != 0)
        {
            //  ドラッグアンドドロップ中に一度押したら次押したボタンを有効にする
            isChangeMouse = true;
            return;
        }
        else if(OnMousePosition.Count != MouseIds.Count)
        {
            tapCount = 0;
            OnMousePosition.Clear();
            OffsetPosition.Clear();
            MouseIds.Clear();
            return;
        }
        else
        {}

        //
        //  エンド、トレジャーでは起動しない
        //
        if (Singleton<SoloData>.Instance.ctrlButton.isButton || Singleton<SoloData>.Instance.mode != SoloData.MODE.TOP)
        {
            return;
        }
        else
        { }

        //
        //  端まで行ってないならスワイプ処理起動
        //  端まで行ってたら戻り処理起動
        //
        Singleton<SoloData>.Instance.isSlip = true;
        Singleton<SoloData>.Instance.isDrag = false;
        base.StopCoroutine("SlipMap");
        base.StopCoroutine("Bound");
        if (rt.localPosition.x > Singleton<SoloData>.Instance.widthLimit
            || rt.localPosition.x < -Singleton<SoloData>.Instance.widthLimit
            || rt.localPosition.y > Singleton<SoloData>.Instance.heightLimit
            || rt.localPosition.y < -Singleton<SoloData>.Instance.heightLimit)
        {
            base.StartCoroutine("Bound");
        }
        else
        {
            // The last event's delta becomes the fling velocity.
            base.StartCoroutine("SlipMap", ped.delta);
        }

        // All tracking is cleared here; MouseInputCount was already trimmed above.
        tapCount        = 0;
        MouseIds.Clear();
        OnMousePosition.Clear();
        OffsetPosition.Clear();
    }

    //  スワイプ開始する際に必要な値をセットする
    private void initDrag(PointerEventData ped)
    {
        rt = GetComponent<RectTransform>();
        // Records where the pointer meets the map's plane in world space; OnDrag subtracts this
        // from later points.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);

        // Stopping momentum and bounce here lets a new touch catch a moving map.
        base.StopCoroutine("SlipMap");
        base.StopCoroutine("Bound");
        Singleton<SoloData>.Instance.isSlip = false;
        Singleton<SoloData>.Instance.isDrag = true;
    }

    //  スワイプ処理
    private IEnumerator SlipMap(Vector2 del)
    {
        // Each fixed step divides the velocity by slipAmount and moves half of it per axis; an
        // axis stops when it reaches plus or minus the limit (clamped there) or its velocity is
        // within 0.5, and the loop ends when both have stopped or isSlip is cleared. Example:
        // del.x 40 with slipAmount 1.15 moves 17.4, then 15.1, and so on, stopping after 32 steps
        // if no limit is hit. Every write sets z to 0.
        bool isVar = false;
        bool isHor = false;

        while (Singleton<SoloData>.Instance.isSlip)
        {
            //  丁度いいスワイプスピードに補正
            del = new Vector2(del.x/slipAmount, del.y/slipAmount);
            if (!isHor)
            {
                //  X移動処理
                rt.localPosition = new Vector3(rt.localPosition.x + (del.x/2.0f), rt.localPosition.y, 0);
                if(rt.localPosition.x >= Singleton<SoloData>.Instance.widthLimit)
                {
                    rt.localPosition = new Vector3(Singleton<SoloData>.Instance.widthLimit, rt.localPosition.y, 0);
                    isHor = true;
                }
                else if(rt.localPosition.x <= -Singleton<SoloData>.Instance.widthLimit)
                {
                    rt.localPosition = new Vector3(-(Singleton<SoloData>.Instance.widthLimit), rt.localPosition.y, 0);
                    isHor = true;
                }
                else
                {
                    // The speed test comes after the move, so the last small step is still
                    // applied.
                    if(del.x <= 0.5f && del.x >= -0.5f)
                    {
                        isHor = true;
                    }
                }
            }

            //  Y移動処理
            if (!isVar)
            {
                rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y + (del.y/2.0f), 0);
                if (rt.localPosition.y >= Singleton<SoloData>.Instance.heightLimit)
                {
                    rt.localPosition = new Vector3(rt.localPosition.x, Singleton<SoloData>.Instance.heightLimit, 0);
                    isVar = true;
                }
                else if (rt.localPosition.y <= -Singleton<SoloData>.Instance.heightLimit)
                {
                    rt.localPosition = new Vector3(rt.localPosition.x, -Singleton<SoloData>.Instance.heightLimit, 0);
                    isVar = true;
                }
                else
                {
                    if (del.y <= 0.5f && del.y >= -0.5f)
                    {
                        isVar = true;
                    }
                }
            }

            //  XとYの移動幅がほとんど無ければ停止
            if (isVar && isHor)
            {
                Singleton<SoloData>.Instance.isSlip = false;
                break;
            }

            yield return new WaitForFixedUpdate();
        }

        yield break;
    }

    //  位置と移動幅が境界線を超えたら戻す処理
    private IEnumerator Bound()
    {
        // The flags start true, meaning settled; an axis past its bound is marked unsettled, and
        // on the negative side its Max flag is cleared too.
        bool isVar = true;
        bool isHor = true;
        bool isVarMax = true;
        bool isHorMax = true;

        float fVar = 0;
        float fHor = 0;

        // Camera size is clamped to the range FixZoom settles into before the bounds are computed.
        float cameraSize = Singleton<SoloData>.Instance.BgCamera.orthographicSize;
        if (cameraSize > Singleton<SoloData>.Instance.MaxCameraOutSize)
        {
            cameraSize = Singleton<SoloData>.Instance.MaxCameraOutSize;
        }
        else if(cameraSize < Singleton<SoloData>.Instance.MaxCameraInSize)
        {
            cameraSize = Singleton<SoloData>.Instance.MaxCameraInSize;
        }
        else
        {}

        // 移動可能の横座標
        float width = Singleton<SoloData>.Instance.MapWidth / 2 - Singleton<SoloData>.Instance.DispWidth * cameraSize / 5f / 2f;
        float height = Singleton<SoloData>.Instance.MapHeight / 2 - 640f * cameraSize / 5f / 2f;
        // ずれ補正値の正負判定
        if(rt.localPosition.x > width)
        {
            fHor = rt.localPosition.x - width;
            isHor = false;
        }
        else if(rt.localPosition.x < -width)
        {
            // On the negative side the overshoot is negative, so subtracting it moves the map back
            // toward the centre.
            fHor = width + rt.localPosition.x;
            isHor = false;
            isHorMax = false;
        }
        if (rt.localPosition.y > height)
        {
            fVar = rt.localPosition.y - height;
            isVar = false;
        }
        else if(rt.localPosition.y < -height)
        {
            fVar = height + rt.localPosition.y;
            isVar = false;
            isVarMax = false;
        }
        // The first step is a tenth of the overshoot, growing by slipAmount each fixed step, and
        // the position snaps to the bound once crossed. Example: overshoot 100 with slipAmount
        // 1.15 gives steps 10, 11.5, 13.2, 15.2, 17.5 and 20.1, totalling 87.5, and the seventh
        // step crosses and snaps.
        fVar /= 10;
        fHor /= 10;

        // If nothing overshoots, the first pass breaks at once without moving.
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
                    else
                    {}
                }
                else if (!isHorMax)
                {
                    if (rt.localPosition.x >= -width)
                    {
                        rt.localPosition = new Vector3(-width, rt.localPosition.y, 0);
                        isHor = true;
                    }
                    else
                    {}
                }
                else
                {}
            }
            else
            {}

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
                    else
                    {}
                }
                else if (rt.localPosition.y >= -height && !isVarMax)
                {
                    rt.localPosition = new Vector3(rt.localPosition.x, -height, 0);
                    isVar = true;
                }
                else
                {}
            }
            else
            {}

            fVar *= slipAmount;
            fHor *= slipAmount;

            if (isVar && isHor)
            {
                break;
            }
            else
            {}

            yield return new WaitForFixedUpdate();
        }

        yield break;
    }

    //  ランキング回数１回のときに起きる処理
    //  最後のスワイプ移動がやや長い時にランキングタブを停止させることが出来ないため
    public void StopBoundCoroutine()
    {
        // Stops only the Bound started by name; a running SlipMap keeps going.
        base.StopCoroutine("Bound");
    }

    //  カメラ位置がマップマウス範囲内ならズームの制限をスムーズに戻す処理
    private IEnumerator FixZoom()
    {
        // isZoom is set while the zoom eases back and cleared when it ends.
        Singleton<SoloData>.Instance.isZoom = true;

        // value is a fifth of the excess, signed toward the range, growing 1.05 times per fixed
        // step before a final snap to the edge. Example: size 12 with MaxCameraOutSize 10 steps by
        // -0.4, -0.42, -0.44, -0.46 and -0.49 to reach 9.79 after five steps, then snaps to 10.
        float value = 0;
        bool isMax = false;

        if (Singleton<SoloData>.Instance.BgCamera.orthographicSize > Singleton<SoloData>.Instance.MaxCameraOutSize)
        {
            value = -(Singleton<SoloData>.Instance.BgCamera.orthographicSize - Singleton<SoloData>.Instance.MaxCameraOutSize) / 5;
            // CurrentCameraSize takes the target before easing starts.
            Singleton<SoloData>.Instance.CurrentCameraSize = Singleton<SoloData>.Instance.MaxCameraOutSize;
            isMax = true;
        }
        else if (Singleton<SoloData>.Instance.BgCamera.orthographicSize < Singleton<SoloData>.Instance.MaxCameraInSize)
        {
            value = -(Singleton<SoloData>.Instance.BgCamera.orthographicSize - Singleton<SoloData>.Instance.MaxCameraInSize) / 5;
            Singleton<SoloData>.Instance.CurrentCameraSize = Singleton<SoloData>.Instance.MaxCameraInSize;
        }
        else
        {
            // Inside the range nothing eases; the current size is recorded and the flag cleared at
            // once.
            Singleton<SoloData>.Instance.CurrentCameraSize = Singleton<SoloData>.Instance.BgCamera.orthographicSize;
            Singleton<SoloData>.Instance.isZoom = false;
            yield break;
        }

        while (true)
        {
            Singleton<SoloData>.Instance.BgCamera.orthographicSize += value;
            value *= 1.05f;

            if ((isMax && Singleton<SoloData>.Instance.BgCamera.orthographicSize <= Singleton<SoloData>.Instance.MaxCameraOutSize)
                || (!isMax && Singleton<SoloData>.Instance.BgCamera.orthographicSize >= Singleton<SoloData>.Instance.MaxCameraInSize))
            {
                break;
            }
            else
            {}

            yield return new WaitForFixedUpdate();
        }

        if (isMax)
        {
            Singleton<SoloData>.Instance.BgCamera.orthographicSize = Singleton<SoloData>.Instance.MaxCameraOutSize;
        }
        else
        {
            Singleton<SoloData>.Instance.BgCamera.orthographicSize = Singleton<SoloData>.Instance.MaxCameraInSize;
        }

        Singleton<SoloData>.Instance.isZoom = false;
    }

    //  ランキング回数１回で地面ロードのガイドが出る時に停止させる
    public void StopFixCoroutine()
    {
        base.StopCoroutine("FixZoom");
    }

    private void movePoint(Vector2 po)
    {
    }


    //
    //  カーソルの位置をカメラから見た位置に変更する
    //
    private Vector2 convertCenter(Vector2 po)
    {
        Vector3 pos = new Vector3(po.x, po.y, 0);
        if (rt == null)
        {
            rt = GetComponent<RectTransform>();
        }
        else
        {}

        // Converts the screen point to a world point on the map's plane as seen through BgCamera.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, pos, Singleton<SoloData>.Instance.BgCamera, out pos);

        return new Vector2(pos.x, pos.y);
    }

    void LateUpdate()
    {
        //  カウンター数が数に合っていない時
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
        //  ボタン操作中、TOP以外、スワイプ不可の時はズーム制限のみ行う
        if (Singleton<SoloData>.Instance.ctrlButton.isButton || Singleton<SoloData>.Instance.mode != SoloData.MODE.TOP || !Singleton<GameUIManager>.Instance.isCanSwipe)
        {
            SetLimitCameraSize();
            return;
        }
        else
        {}

        switch(pinchStatus)
        {
            case PINCH_STATUS.UP:
                // A pinch starts on the first frame with two or more touches; only touches 0 and 1
                // are used.
                if(Input.touchCount > 1)
                {
                    var t0 = Input.GetTouch(0);
                    var t1 = Input.GetTouch(1);

                    fingerId1 = t0.fingerId;
                    fingerId2 = t1.fingerId;

                    pinchLength = Vector2.Distance(t0.position, t1.position);

                    center = (t0.position + t1.position) * 0.5f;

                    center = convertCenter(center);

                    movePoint(center);

                    pinchStatusNext = PINCH_STATUS.PINCH;

                    isPinch         = true;

                    isLastPinch     = true;

                    lastScale = 1;

                    Singleton<SoloData>.Instance.isZoom = false;
                    // A pending ease-back is cancelled so it does not fight the fingers.
                    base.StopCoroutine("FixZoom");
                }
                break;

            case PINCH_STATUS.PINCH:
                if(Input.touchCount < 2)
                {
                    pinchStatusNext = PINCH_STATUS.UP;
                    isPinch = false;
                    // Stopping first leaves only one FixZoom running, restarted from the current
                    // size.
                    base.StopCoroutine("FixZoom");
                    base.StartCoroutine("FixZoom");
                }
                break;
        }

        // pinchStatusNext becomes NONE inside the loop, so the loop runs at most once and the new
        // state applies this same frame; on a pinch's first frame scale and lastScale are both 1,
        // so no zoom happens yet.
        while(pinchStatusNext != PINCH_STATUS.NONE)
        {
            pinchStatus = pinchStatusNext;
            pinchStatusNext = PINCH_STATUS.NONE;
        }

        switch(pinchStatus)
        {
            case PINCH_STATUS.PINCH:

                var t0 = Input.GetTouch(0);
                var t1 = Input.GetTouch(1);

                // When the first two touches are different fingers, the baseline resets so the
                // zoom does not jump.
                if(t0.fingerId != fingerId1 || t1.fingerId != fingerId2)
                {
                    fingerId1 = t0.fingerId; fingerId2 = t1.fingerId;
                    pinchLength = Vector2.Distance(t0.position, t1.position);
                    lastScale = 1;
                }

                float currentLength = Vector2.Distance(t0.position, t1.position);
                // length is the distance ratio since last frame, and dividing the size by it zooms
                // in as the fingers spread. Example: distances of 300 at start, 330 last frame and
                // 363 now give a length of 1.1, taking size 10 to 9.09.
                float scale = currentLength / pinchLength;
                float length = scale / lastScale;
                // Below 220 pixels no zoom is applied, but lastScale still advances, so that
                // change is dropped rather than deferred.
                if(currentLength > 220)
                {
                    Singleton<SoloData>.Instance.BgCamera.orthographicSize /= length;
                }
                lastScale = scale;

                SetLimitCameraSize();
                break;
        }

        SetLimitCameraSize();
    }

    private void SetLimitCameraSize()
    {
        // Clamps size to MaxCameraInSize + ZoomMinLimit through MaxCameraOutSize + ZoomMaxLimit,
        // limits offset from the range FixZoom eases back to; skipped while BgCamera is null.
        if (Singleton<SoloData>.Instance.BgCamera != null)
        {
            if (Singleton<SoloData>.Instance.BgCamera.orthographicSize < Singleton<SoloData>.Instance.MaxCameraInSize + Singleton<SoloData>.Instance.ZoomMinLimit)
            {
                Singleton<SoloData>.Instance.BgCamera.orthographicSize = Singleton<SoloData>.Instance.MaxCameraInSize + Singleton<SoloData>.Instance.ZoomMinLimit;
            }
            else if (Singleton<SoloData>.Instance.BgCamera.orthographicSize > Singleton<SoloData>.Instance.MaxCameraOutSize + Singleton<SoloData>.Instance.ZoomMaxLimit)
            {
                Singleton<SoloData>.Instance.BgCamera.orthographicSize = Singleton<SoloData>.Instance.MaxCameraOutSize + Singleton<SoloData>.Instance.ZoomMaxLimit;
            }
        }
        else
        { }
    }
}
