/*
 * Turns a horizontal drag on a banner into one slide of the controller's strip, in the drag's
 * direction. It records each drag's world-space start point by pointer id. Only a single active
 * drag moves the strip, and each drag triggers at most one slide.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SoloBannerSwipe : MonoBehaviourCustom
	, IEventSystemHandler
	, IDragHandler
	, IEndDragHandler
	, IBeginDragHandler
{
	/// <summary>
	/// Number of drags in progress: begin adds one, end subtracts one.
	/// </summary>
	public	  int		tapCount;
	private   int		CurrentPointerId;
	private   bool		isSwipe = false;
	/// <summary>
	/// World-space point where the drag began, also stored per pointer in OffsetPosition.
	/// </summary>
	private	  Vector3	Offset;
	private	  RectTransform	  rt;

	private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();
	private Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();

	public float  slipAmount = 1.15f;

	public SoloBannerController ctrlBanner;

	void Start()
	{
		isSwipe = false;
	}

	void initDrag(PointerEventData ped)
	{
		isSwipe = false;
		rt = this.GetComponent<RectTransform>();
		RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
		StopCoroutine("SlipMap");
	}

	public void OnBeginDrag(PointerEventData ped)
	{
		tapCount++;

		// Only the first drag's pointer is tracked.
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
			// A second pointer is adopted only while exactly two drags are active and it is not
			// yet tracked.
			if (tapCount == 2 && !OnMousePosition.ContainsKey(ped.pointerId))
			{
				initDrag(ped);
				OnMousePosition.Add(ped.pointerId, rt.position);
				OffsetPosition.Add(ped.pointerId, Offset);
				CurrentPointerId = ped.pointerId;
			}
			else
			{
				return;
			}
		}
		BannerMove(ped);
	}

	void BannerMove(PointerEventData ped)
	{
		Vector3 globalMousePos;

		// With two or more drags active, moving does nothing.
		if (tapCount < 2)
		{
			if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out globalMousePos) && OnMousePosition.ContainsKey(CurrentPointerId))
			{
				// An exact zero x difference means there was no horizontal movement.
				if (globalMousePos.x - OffsetPosition[CurrentPointerId].x == default(float))
				{
					//変化なし
					return;
				}

				// Permits one slide per drag; initDrag clears the flag.
				if (isSwipe)
					return;

				if (!Singleton<GameUIManager>.Instance.IsButtonPushOk())
					return;

				// A positive difference is a drag to the right, which slides the strip right.
				bool isRight = globalMousePos.x - OffsetPosition[CurrentPointerId].x > 0f ? true : false;
				StartCoroutine(ctrlBanner.SlideSmallBanner(() => { }, isRight));

				isSwipe = true;
			}
		}
	}

	public void OnEndDrag(PointerEventData ped)
	{
		tapCount--;

		if (OnMousePosition.ContainsKey(ped.pointerId))
		{
			OnMousePosition.Remove(ped.pointerId);
			OffsetPosition.Remove(ped.pointerId);
			// Clears the entries for every pointer, not only the one that ended.
			OnMousePosition.Clear();
			OffsetPosition.Clear();
		}
	}
}
