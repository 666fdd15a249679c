/*
 * Turns each board icon into a drag handle for the whole icon row (swipeObj). A drag moves the row
 * sideways with one pointer. On release the row either springs back from past an end (Bound), or
 * coasts and then settles the icon nearest x = 0 at the centre (SlipMap2), and then enables that
 * board's button. A click instead selects a board or closes the panel. The coroutines stop once
 * another icon's drag has set swipBoardRt, so only the last dragged icon moves the row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UniRx;

public class ChangeBoardIconSwipe : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler 
{
	/// <summary>
	/// Keyed by pointer id, this holds the row's world position when that pointer began dragging;
	/// OffsetPosition holds the world point under the pointer at that moment.
	/// </summary>
	Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();
	Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();
	Vector3 Offset;
	RectTransform rt;
	/// <summary>
	/// Counts pointers dragging this icon; the row follows a pointer only while this is below 2.
	/// </summary>
	public int tapCount;
	public GameObject swipeObj;
	public ChangeBoardUIController ctrlChangeBoardUI;
	public int boardId;
	public GameObject rightObj;
	public GameObject leftObj;
	int CurrentPointerId;
	public bool isDrag;
	public bool isSlip;
	public float slipAmount = 1.15f;
	public Dictionary<int,GameObject> boardIconObjDic = new Dictionary<int,GameObject>();

	JobcraftBoardMaker ctrlBoardMaker;
	JCButtonController ctrlCraftUI;

	void Start()
	{
		ctrlBoardMaker = JobcraftObject.Instance.Controller.GetComponent<JobcraftBoardMaker>();
		ctrlCraftUI = JobcraftObject.Instance.SceneObjRoot.GetComponent<JCButtonController>();
		LimitingDistanceClick click = this.gameObject.GetComponent<LimitingDistanceClick>();
		if( click == null ){
			click = this.gameObject.AddComponent<LimitingDistanceClick>();
		}
		var se = this.gameObject.AddComponent<CriButtonSoundPlayer>();
		se.seName = SE_NAME.OK_SMALL;

		if( click.OnClick == null ){
			click.OnClick = new LimitingDistanceClick.LimitClick();
		}

		// Only the first accepted click is handled, and none while two or more touches are down or
		// Escape is held; board id 0 closes the panel without selecting a board.
		click.OnClick.AsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				if(boardId == 0)
				{
					ctrlChangeBoardUI.CloseBoard();
				}
				else
				{
					JobcraftDataManager.Instance.SetSelectBoardType(boardId);
					ctrlBoardMaker.MakeBoard(boardId, JobcraftDataManager.Instance.selectJobType, () =>{});
					ctrlChangeBoardUI.CloseBoard();
					JobcraftDataManager.Instance.SetSelectJobType(0);
					JobcraftDataManager.Instance.isSelectJobType = false;
					ctrlBoardMaker.GiftButtonOnOff(true);
					ctrlCraftUI.SetCancelButtonActive(false);
					ctrlCraftUI.ChangeButtonAnim();
					ctrlCraftUI.TelopOff();
				}
			})
			.AddTo(this);
	}
	private void initDrag(PointerEventData ped)
	{
		rt = swipeObj.GetComponent<RectTransform>();
		RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
		ctrlChangeBoardUI.swipBoardRt = transform;

		// Stopping by name matches the name-started coroutines in OnEndDrag, so a new drag cancels
		// any coasting or bounce.
		StopCoroutine("SlipMap2");
		StopCoroutine("Bound");
		isSlip = false;
	}

	//DragStart
	public void OnBeginDrag (PointerEventData ped) 
	{
		isDrag = true;
		tapCount++;
		if(tapCount == 1 && !OnMousePosition.ContainsKey(ped.pointerId))
		{
			initDrag(ped);
			OnMousePosition.Add(ped.pointerId, rt.position);
			OffsetPosition.Add(ped.pointerId, Offset);
			CurrentPointerId = ped.pointerId;

		}
		else
		{
		}
	}

		public void OnDrag (PointerEventData ped) 
	{
		isDrag = true;
		// Another pointer takes over tracking only when exactly two are down; other pointers are
		// ignored.
		if(CurrentPointerId != ped.pointerId)
		{
			if(tapCount == 2 && !OnMousePosition.ContainsKey(ped.pointerId))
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

		Vector3 localPoint;
		if (tapCount < 2 && RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out localPoint))
		{
			if(OnMousePosition.ContainsKey(CurrentPointerId))
			{
				Vector3 posVec = rt.position;
				// Only x follows the pointer: the start x plus how far the pointer has moved in
				// world space since the drag began.
				posVec.x = OnMousePosition[CurrentPointerId].x + (localPoint.x - OffsetPosition[CurrentPointerId].x);
				rt.position = posVec;
			}
		}
		IsHorizontalOver(rt);
	}

	public void OnEndDrag (PointerEventData ped) 
	{
		tapCount--;
		if(OnMousePosition.ContainsKey(ped.pointerId))
		{
			OnMousePosition.Remove(ped.pointerId);
			OffsetPosition.Remove(ped.pointerId);
			// Both tables are emptied, so any other finger still down stops being tracked too.
			OnMousePosition.Clear();
			OffsetPosition.Clear();
		}
		else
		{
			return;
		}

		isSlip = true;

		if(rightObj.transform.position.x < 0 || leftObj.transform.position.x > 0)
		{
			StopCoroutine("Bound");
			StartCoroutine("Bound");
		}
		else
		{
			StopCoroutine("SlipMap2");
			StartCoroutine("SlipMap2",ped.delta);
		}
		isDrag = false;
	}

	private IEnumerator SlipMap2(Vector2 del)
	{
		//CBボードに入っていない限り処理を停止
		if(ctrlChangeBoardUI.swipBoardRt != this.transform)
		{
			yield break;
		}

		var isStop = false;
		while(isSlip)
		{
			//CBボードに入っていない限り処理を停止
			if(ctrlChangeBoardUI.swipBoardRt != this.transform)
			{
				yield break;
			}

			//スライドの速度を減算
			del = new Vector2(del.x/slipAmount, del.y/slipAmount);

			//スワイプをイージング
			if(!isStop)
			{
				rt.localPosition = new Vector3(rt.localPosition.x + del.x/2, rt.localPosition.y, 0);
				isStop = IsHorizontalOver(rt);
				if(del.x <= 0.5f && del.x >= -0.5f){
					isStop = true;
				}
			}

			//スワイプをやめる
			if(isStop)
			{
				isSlip = false;
				break;
			}

			yield return 0;
		}

		//最小値を探索
		var minVec = float.MaxValue;
		var dltX = 0.0f;
		Transform tmpTrans = null;
		foreach(var obj in boardIconObjDic.Values)
		{
			if(minVec > Mathf.Abs(obj.transform.position.x))
			{
				minVec = Mathf.Abs(obj.transform.position.x);
				// The nearest icon is pulled toward the centre over up to 15 frames, with each
				// step 1.15 times the last. The steps add up to about 3.2 times its offset, so it
				// passes zero and CheckLastSrip snaps it back.
				dltX = obj.transform.position.x / 15;
				tmpTrans = obj.transform; 
			}
		}

		//スワイプ最後の滑り処理
		var nowVec = rt.transform.position;
		for(int i = 0; i < 15; i++)
		{
			//CBボードに入っていない限り処理を停止
			if(ctrlChangeBoardUI.swipBoardRt != this.transform)
			{
				yield break;
			}

			yield return 0;

			//移動量の設定
			nowVec.x -= dltX;
			dltX *= 1.15f;
			rt.transform.position = nowVec;

			//端なら処理を止める
			IsHorizontalOver(rt);

			if(CheckLastSrip(dltX, tmpTrans)) break;
		}

		// The icon's object name is read as the board id.
		ctrlChangeBoardUI.SetButtonInteractable(ZalviNixExtensions.ToInt32(tmpTrans.name));
	}

	//範囲外かどうか
	private IEnumerator Bound()
	{
		var dltX = 0.0f;
		bool isHor = false;
		bool isRight = false;

		if(rightObj.transform.position.x < 0) {
			dltX = rightObj.transform.position.x;
			isRight = true;
		}
		if(leftObj.transform.position.x > 0) {
			dltX = leftObj.transform.position.x;
			isRight = false;
		}

		// The step starts at a tenth of the overshoot and grows by slipAmount each frame until the
		// end crosses zero. A right end at -3 moves the row 0.3, then 0.345, and so on. If both
		// ends are past zero, the left end is used.
		dltX = dltX / 10;

		while(true)
		{
		rt.position = new Vector3(rt.position.x - dltX, rt.position.y, rt.position.z);
			dltX *= slipAmount;
			if(!isHor)
			{

				if(isRight)
				{
					if(rightObj.transform.position.x > 0) {
						isHor = true;
					}
				}
				if(!isRight)
				{
					if(leftObj.transform.position.x < 0) {
						isHor = true;
					}
				}
			}
			if(isHor)
			{
				break;
			}
			
			yield return 0;
		}

		if(isRight)
		{
			ctrlChangeBoardUI.SetButtonInteractable(ZalviNixExtensions.ToInt32(rightObj.name));
		}
		else
		{
			ctrlChangeBoardUI.SetButtonInteractable(ZalviNixExtensions.ToInt32(leftObj.name));
		}
		isSlip = false;
			
	}

	//範囲内か
	bool IsHorizontalOver(RectTransform rect)
	{
		var isSlip = false;
		Vector2 dltX = Vector2.zero;
		Vector3 expland = Vector2.zero;
		
		// Each call pulls the row back by 80% of the overshoot: a right end at -5 moves the row 4
		// to the right.
		var div = 1.25f;
		if(rightObj.transform.position.x < 0) {
			dltX = new Vector2(rightObj.transform.position.x / div, 0);
		}
		if(leftObj.transform.position.x > 0) {
			dltX = new Vector2(leftObj.transform.position.x / div, 0);
		}
		rt.position -= (expland + (Vector3)dltX);
		
		return isSlip;
	}

	//スワイプ最後の滑り処理が端ならtrue
	bool CheckLastSrip(float dlt,Transform trans)
	{
		var isSlip = false;
		Vector2 dltX = Vector2.zero;
		
		// dlt has the sign of the centred icon's starting offset, so a crossing is an offset of
		// the opposite sign; that offset is then removed, which leaves the icon exactly at x = 0.
		if(dlt > 0) {
			if(trans.position.x < 0) {
				dltX += new Vector2(trans.position.x, 0);
				isSlip = true;
			}
		} else if(dlt < 0) {
			if(trans.position.x > 0) {
				dltX += new Vector2(trans.position.x, 0);
				isSlip = true;
			}
		}

		rt.position -= (Vector3)dltX;

		return isSlip;
	}
}
