/*
 * Turns a horizontal drag on this element into swipe callbacks. OnBeginDrag counts drags and, for
 * the first one, records the world-space touch point under its pointer id. OnDrag follows only
 * that tracked pointer, or adopts a second one when the count is two, and BannerMove compares the
 * current world x with the recorded start x to fire RightSwipeEvent or LeftSwipeEvent. OnEndDrag
 * and OnPointerExit lower the count and clear all stored positions for the tracked pointer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using System.Collections.Generic;

/// <summary>
/// ギャチャ用ピックアップスワイプ
/// </summary>
public class GachaPickupSwipe : MonoBehaviourCustom, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerExitHandler
{
	/// <summary>
	/// Rises on every begin-drag, but only falls when the tracked pointer ends or exits.
	/// </summary>
	public int tapCount = 0;		//重複タップ数を調べる
	int CurrentPointerId = 0;		//現在タップしているIdを取得

	/// <summary>
	/// Keyed by pointer id: this one holds the rect's world position, and OffsetPosition holds the
	/// touch point.
	/// </summary>
	Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();		//タップしているIdの位置を取得する
	Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();		//何かに触れた位置を取得する
	/// <summary>
	/// スワイプ成功してるかフラグ
	/// </summary>
	bool isSwipe = false;

	/// <summary>
	/// 滑る速さ
	/// </summary>
	public float slipAmount = 1.15f;

	/// <summary>
	/// 触った場所
	/// </summary>
	Vector3 Offset;
	/// <summary>
	/// 背景の矩形を取得
	/// </summary>
	RectTransform rt;

	/// <summary>
	/// 背景が動くポジション
	/// </summary>
	public Vector3 targetWorldPos;

    /// <summary>
    /// 右にスワイプしたときに発行するイベント
    /// </summary>
    public UnityAction RightSwipeEvent;

    /// <summary>
    /// 左にスワイプしたときに発行するイベント
    /// </summary>
    public UnityAction LeftSwipeEvent;

	// Use this for initialization
	void Start()
	{
		isSwipe = false;
	}

	/// <summary>
	/// 滑る初期化
	/// </summary>
	void initDrag(PointerEventData ped)
	{
		isSwipe = false;
		// rt is first assigned here, so BannerMove relies on a drag having started through
		// initDrag.
		rt = GetComponent<RectTransform>();
		// Offset is the screen touch projected into world space on the rect's plane.
		RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
		StopCoroutine("SlipMap");
	}

	/// <summary>
	/// 滑る
	/// </summary>
	/// <param name="ped"></param>
	public void OnBeginDrag(PointerEventData ped)
	{
		tapCount++;
		// Only the first of several simultaneous drags is tracked.
		if (tapCount == 1 && !OnMousePosition.ContainsKey(ped.pointerId))
		{
			initDrag(ped);
			OnMousePosition.Add(ped.pointerId, rt.position);
			OffsetPosition.Add(ped.pointerId, Offset);
			CurrentPointerId = ped.pointerId;
		}
	}

	/// <summary>
	/// ドラッグ中の処理
	/// </summary>
	/// <param name="ped"></param>
	public void OnDrag(PointerEventData ped)
	{
		//一指以外は反応させない
		if (CurrentPointerId != ped.pointerId)
		{
			// A second pointer is adopted when the count is two, but BannerMove does nothing while
			// tapCount is 2 or more.
			if (tapCount == 2 && !OnMousePosition.ContainsKey(ped.pointerId))
			{
				initDrag(ped);
				OnMousePosition.Add(ped.pointerId, rt.position);
				OffsetPosition.Add(ped.pointerId, Offset);
				CurrentPointerId = ped.pointerId;
			}
			else
				return;
		}

		BannerMove(ped);
	}

	/// <summary>
	/// 背景スクロール
	/// </summary>
	/// <param name="ped"></param>
	void BannerMove(PointerEventData ped)
	{
		Vector3 globalMousePos;
        if (tapCount < 2 &&
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out globalMousePos) &&
            OnMousePosition.ContainsKey(CurrentPointerId))
		{
			//横方向に指定ピクセルスライドする
			if (globalMousePos.x - OffsetPosition[CurrentPointerId].x == 0)
				return;

			//スワイプ成功してたら弾く
			if (isSwipe || !Singleton<GameUIManager>.Instance.IsButtonPushOk())
				return;

			// For example, a start x of 5 and a current x of 3 give -2, so isLeft is true and
			// RightSwipeEvent fires. Every drag frame with a non-zero difference fires again; the
			// controller's currentLoadPickup guard drops these calls while a transition runs.
			bool isLeft = globalMousePos.x - OffsetPosition[CurrentPointerId].x > 0 ? false : true;

			if( isLeft ){
				if( RightSwipeEvent != null ) RightSwipeEvent();
			}else{
				if( LeftSwipeEvent != null ) LeftSwipeEvent();
			}
		}
	}

	/// <summary>
	/// ドラッグしてる途中で指が離れたとき
	/// </summary>
	/// <param name="ped"></param>
	public void OnEndDrag(PointerEventData ped)
	{
		//マルチタップだったら弾く
		if (CurrentPointerId != ped.pointerId)
			return;
		// Kept from going below zero.
		if (tapCount > 0){
			tapCount--;
		}

		if (OnMousePosition.ContainsKey(ped.pointerId))
		{
			OnMousePosition.Remove(ped.pointerId);
			OffsetPosition.Remove(ped.pointerId);

			// Clearing both dictionaries drops every tracked position, so the next drag that
			// brings tapCount to 1 starts fresh.
			OnMousePosition.Clear();
			OffsetPosition.Clear();
		}
	}

	/// <summary>
	/// 指が離れたとき
	/// </summary>
	/// <param name="ped"></param>
	public void OnPointerExit(PointerEventData ped)
	{

		//マルチタップだったら弾く
		if (CurrentPointerId != ped.pointerId)
			return;
		// Leaving the rect ends tracking just like end-drag. If the same pointer exits and then
		// ends its drag, the count drops twice, but never below zero.
		if (tapCount > 0){
			tapCount--;
		}

		//以下タップしている中で外に飛び出した場合リセットする
		if (OnMousePosition.ContainsKey(ped.pointerId))
		{
			OnMousePosition.Remove(ped.pointerId);
			OffsetPosition.Remove(ped.pointerId);

			OnMousePosition.Clear();
			OffsetPosition.Clear();
		}
	}
}
