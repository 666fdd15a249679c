/*
 * Lets the player drag a board-selection strip sideways and picks a board when it is tapped. Drag
 * callbacks move the strip along x and pull it back while an end marker has crossed x = 0. On
 * release, the Bound coroutine springs an overshot strip back, and otherwise SlipMap1 coasts it to
 * a stop and snaps the nearest icon to the centre. Both coroutines stop once another strip takes
 * ctrlChangeBoardUI.swipBoardRt. A tap that is not part of a drag either closes the board UI or
 * builds the chosen board and clears the job selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

public class ChangeBoardSwipeV2 : MonoBehaviour, IEventSystemHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
	private Vector3 Offset;

	private RectTransform rt;

	public GameObject rightObj;

	public GameObject leftObj;

	public ChangeBoardUIController ctrlChangeBoardUI;

	public int boardId;

	public int tapCount;

	private int CurrentPointerId;

	public bool isDrag;

	public bool isSlip;

	private JobcraftBoardMaker ctrlBoardMaker;

	private JCButtonController ctrlCraftUI;

	/// <summary>
	/// Maps a pointer id to the strip's world position when that pointer started tracking;
	/// OffsetPosition holds the world point under the pointer at that moment. Both are emptied
	/// together when a tracked drag ends.
	/// </summary>
	private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();

	private Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();

	/// <summary>
	/// Icons the strip can snap to after coasting; SlipMap1 picks the one whose world x is closest
	/// to 0.
	/// </summary>
	public Dictionary<int, GameObject> boardIconObjDic = new Dictionary<int, GameObject>();

	/// <summary>
	/// SlipMap1 divides the release speed by this every frame, while Bound multiplies its step by
	/// it every frame.
	/// </summary>
	public float slipAmount = 1.15f;

	private void Start()
    {
		ctrlBoardMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker>();
		ctrlCraftUI = SingletonMonoBehaviour<JobcraftObject>.Instance.SceneObjRoot.GetComponent<JCButtonController>();
		LimitingDistanceClick limitingDistanceClick = base.gameObject.GetComponent<LimitingDistanceClick>();
		if (limitingDistanceClick == null)
		{
			limitingDistanceClick = base.gameObject.AddComponent<LimitingDistanceClick>();
		}
		if (limitingDistanceClick.OnClick == null)
		{
			limitingDistanceClick.OnClick = new LimitingDistanceClick.LimitClick();
		}
		Color white = Color.white;
		white.a = 0f;
		limitingDistanceClick.NormalColor = white;
		limitingDistanceClick.PressColor = white;
		// The Where filter drops clicks that arrive while a drag is in progress. First() ends the
		// subscription after the first such click, so the handler runs at most once per component.
		limitingDistanceClick.OnClick.AsObservable().Where((UniRx.Unit _) => !isDrag).First().Subscribe(delegate (UniRx.Unit _)
		{
			if (boardId == 0)
			{
				ctrlChangeBoardUI.CloseBoard();
			}
			else
			{
				// MakeBoard reads selectJobType before SetSelectJobType(0) clears it, so the new
				// board is built with the job type that was selected before the tap.
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectBoardType(boardId);
				ctrlBoardMaker.MakeBoard(boardId, SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType, delegate
				{
				});
				ctrlChangeBoardUI.CloseBoard();
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType(0);
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.isSelectJobType = false;
				ctrlBoardMaker.GiftButtonOnOff(true);
				ctrlCraftUI.SetCancelButtonActive(false);
				ctrlCraftUI.ChangeButtonAnim();
				ctrlCraftUI.TelopOff();
			}
		}).AddTo(this);
	}

	/// <summary>
	/// Records the world point under the pointer and registers this strip in swipBoardRt, which
	/// makes any coroutine on another strip exit. Stopping by name also halts this strip's own
	/// coast or bounce, so a new touch catches a moving strip.
	/// </summary>
	private void initDrag(PointerEventData ped)
	{
		rt = GetComponent<RectTransform>();
		RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
		ctrlChangeBoardUI.swipBoardRt = base.transform;
		StopCoroutine("SlipMap1");
		StopCoroutine("Bound");
		isSlip = false;
	}

	public void OnBeginDrag(PointerEventData ped)
	{
		isDrag = true;
		// tapCount counts the drags in progress on this strip. Only the first pointer starts
		// tracking here; a second pointer is handled in OnDrag.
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
		isDrag = true;
		// A pointer that is not being tracked takes over only when exactly two drags are active.
		// Any other pointer is ignored.
		if (CurrentPointerId != ped.pointerId)
		{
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
		Vector3 worldPosition;
		// The strip moves only while fewer than two drags are active. New x = start x + (current
		// world point − initial world point); for example, a start at 0 and a finger moved from 2
		// to 5 gives x = 3.
		if (tapCount < 2 && RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out worldPosition) && OnMousePosition.ContainsKey(CurrentPointerId))
		{
			Vector3 position = rt.position;
			position.x = (OnMousePosition[CurrentPointerId] + (worldPosition - OffsetPosition[CurrentPointerId])).x;
			rt.position = position;
		}
		// Applied on every drag frame, so an overshot end marker pulls the strip partly back and
		// the drag feels resistant.
		IsHorizontalOver(rt);
	}

	public void OnEndDrag(PointerEventData ped)
	{
		tapCount--;
		// A pointer that was never tracked returns early, so neither coroutine starts and isDrag
		// stays as it is.
		if (OnMousePosition.ContainsKey(ped.pointerId))
		{
			OnMousePosition.Remove(ped.pointerId);
			OffsetPosition.Remove(ped.pointerId);
			OnMousePosition.Clear();
			OffsetPosition.Clear();
		}
		else
		{
			return;
		}
		isSlip = true;
		// An end marker past the centre means the strip has overshot, so it bounces back.
		// Otherwise it coasts using the pointer's last frame delta.
		if (rightObj.transform.position.x < 0f || leftObj.transform.position.x > 0f)
		{
			StopCoroutine("Bound");
			StartCoroutine("Bound");
		}
		else
		{
			StopCoroutine("SlipMap1");
			StartCoroutine("SlipMap1", ped.delta);
		}
		isDrag = false;
	}

	private IEnumerator SlipMap1(Vector2 del)
	{
		if (ctrlChangeBoardUI.swipBoardRt != base.transform)
		{
			yield break;
		}
		bool isStop = false;
		while (isSlip)
		{
			if (ctrlChangeBoardUI.swipBoardRt != base.transform)
			{
				yield break;
			}
			// Each frame the speed is divided by slipAmount and the strip moves half of it. With
			// del.x = 30, the speed reaches 0.45 on frame 30, which is inside ±0.5, and that ends
			// the loop.
			del = new Vector2(del.x / slipAmount, del.y / slipAmount);
			if (!isStop)
			{
				rt.localPosition = new Vector3(rt.localPosition.x + del.x / 2f, rt.localPosition.y, 0f);
				isStop = IsHorizontalOver(rt);
				if (del.x <= 0.5f && del.x >= -0.5f)
				{
					isStop = true;
				}
			}
			if (isStop)
			{
				isSlip = false;
				break;
			}
			yield return 0;
		}
		float nearestDistance = float.MaxValue;
		float dlt = 0f;
		Transform nearestIcon = null;
		foreach (GameObject current in boardIconObjDic.Values)
		{
			if (nearestDistance > Mathf.Abs(current.transform.position.x))
			{
				nearestDistance = Mathf.Abs(current.transform.position.x);
				// The step starts at 1/15 of the icon's offset and grows by 1.15 each frame. For
				// an icon at x = 3 the steps are 0.2, 0.23, 0.26 and so on, and together they pass
				// 3 on the ninth step. CheckLastSrip then removes the excess.
				dlt = current.transform.position.x / 15f;
				nearestIcon = current.transform;
			}
		}
		Vector3 boardPos = rt.transform.position;
		for (int i = 0; i < 15; i++)
		{
			if (ctrlChangeBoardUI.swipBoardRt != base.transform)
			{
				yield break;
			}
			yield return 0;
			boardPos.x -= dlt;
			dlt *= 1.15f;
			rt.transform.position = boardPos;
			IsHorizontalOver(rt);
			if (CheckLastSrip(dlt, nearestIcon))
			{
				break;
			}
		}
		// Icon names must parse as integers, since they are used as board ids. If boardIconObjDic
		// is empty, nearestIcon stays null here.
		ctrlChangeBoardUI.SetButtonInteractable(nearestIcon.name.ToInt32());
	}

	private IEnumerator Bound()
	{
		// If both markers have crossed, the leftObj branch runs last and decides the direction.
		float dltX = 0f;
		bool isHor = false;
		bool isRight = false;
        if (rightObj.transform.position.x < 0f)
        {
            dltX = rightObj.transform.position.x;
            isRight = true;
        }
        if (leftObj.transform.position.x > 0f)
        {
            dltX = leftObj.transform.position.x;
            isRight = false;
        }
        // For rightObj at −4, the step is −0.4. The strip moves right 0.4, then 0.46, growing by
        // slipAmount each frame until rightObj is back at x > 0.
        dltX /= 10f;
		while (true)
		{
			rt.position = new Vector3(rt.position.x - dltX, rt.position.y, rt.position.z);
			dltX *= slipAmount;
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
			if (isHor)
			{
				break;
			}
			yield return 0;
		}
		if (isRight)
		{
			ctrlChangeBoardUI.SetButtonInteractable(rightObj.name.ToInt32());
		}
		else
		{
			ctrlChangeBoardUI.SetButtonInteractable(leftObj.name.ToInt32());
		}
        isSlip = false;
	}

	private bool IsHorizontalOver(RectTransform rect)
	{
		bool result = false;
		Vector2 b = Vector2.zero;
		Vector2 b2 = Vector2.zero;
		float overDivisor = 1.25f;
		if (rightObj.transform.position.x < 0f)
		{
			// Pulls the strip back by the overshoot divided by 1.25; for rightObj at −2, the strip
			// moves right by 1.6.
			b = new Vector2(rightObj.transform.position.x / overDivisor, 0f);
		}
		if (leftObj.transform.position.x > 0f)
		{
			b = new Vector2(leftObj.transform.position.x / overDivisor, 0f);
		}
		rt.position = rt.position - ((Vector3)b2 + (Vector3)b);
		return result;
	}

	private bool CheckLastSrip(float dlt, Transform trans)
	{
		bool result = false;
		Vector2 b = Vector2.zero;
		// When the icon has passed x = 0 in the direction of travel (for example, moving left and
		// the icon now below 0), the strip shifts by the icon's x offset. The method returns true
		// so the snap loop stops.
		if (dlt > 0f)
		{
			if (trans.position.x < 0f)
			{
				b += new Vector2(trans.position.x, 0f);
				result = true;
			}
		}
		else if (dlt < 0f && trans.position.x > 0f)
		{
			b += new Vector2(trans.position.x, 0f);
			result = true;
		}
		rt.position = rt.position - (Vector3)b;
		return result;
	}
}
