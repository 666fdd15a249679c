/*
 * Turns horizontal drags on a board-change icon into a fractional board index on
 * ChangeBoardUIController.targetBoardId, lets that index glide and then snap to a whole number,
 * and handles a tap on the icon by opening that board or closing the window. The drag handlers
 * share tapCount, CurrentPointerId and the two per-pointer dictionaries, so only one finger moves
 * the index. OnEndDrag starts the SlipMap coroutine, which keeps running only while
 * JobcraftBoardMaker.swipBoardRt still points at this icon's RectTransform, as set by initDrag.
 * isDrag keeps the tap handler from firing during a drag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

public class ChangeBoardSwipe : MonoBehaviour ,IDragHandler,IEndDragHandler,IBeginDragHandler{
	/// <summary>
	/// World-space point where the drag began on the icon's plane, filled by initDrag and copied
	/// into OffsetPosition.
	/// </summary>
	Vector3 Offset = new Vector3();

	/// <summary>
	/// Icon position at drag start, keyed by pointer id; a key being present means that pointer is
	/// the tracked one.
	/// </summary>
	Dictionary<int,Vector3> OnMousePosition = new Dictionary<int,Vector3> ();
	/// <summary>
	/// Last world-space pointer point per pointer id; OnDrag replaces it on each event, so each
	/// move adds only the distance since the previous event.
	/// </summary>
	Dictionary<int,Vector3> OffsetPosition = new Dictionary <int,Vector3>();

	RectTransform rt;
	/// <summary>
	/// Number of drags in progress, raised in OnBeginDrag and lowered in OnEndDrag; at 2 or more,
	/// OnDrag stops moving the index.
	/// </summary>
	public int tapCount = 0;


	public float slipAmount = 1.15f;//慣性速度（スライド幅を割る数


	int CurrentPointerId = -1;//>>マルチタッチはじくために
	bool isDrag=false;//>>ドラッグフラグ
	bool isSlip = false;//>>スリップ=>慣性が終わるまでtrue,ドラッグでfalseになる

	public ChangeBoardUIController ctrlChangeBoardUI;

	public int boardId = -1;//ボードのid(server_data)
	float speedReg = 0.01f;//ドラッグ時のスピードを割る値

	JobcraftBoardMaker ctrlBoardMaker;
	JCButtonController ctrlCraftUI;

	void Start()
	{
		ctrlBoardMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker> ();

		ctrlCraftUI = SingletonMonoBehaviour<JobcraftObject>.Instance.SceneObjRoot.GetComponent<JCButtonController> ();

		LimitingDistanceClick ldcScript = gameObject.GetComponent<LimitingDistanceClick> ();
		
		if (ldcScript == null) {
			ldcScript = gameObject.AddComponent<LimitingDistanceClick> ();
		}
		//ジャンプボタン
		if (ldcScript.OnClick == null) {
			ldcScript.OnClick = new LimitingDistanceClick.LimitClick ();
		}
		
		// The Where filter drops clicks that arrive during a drag, and First ends the subscription
		// after the first accepted click, so each icon reacts to one tap only; AddTo ties the
		// subscription to this component's lifetime.
		ldcScript.OnClick.AsObservable ()
			.Where (_ => isDrag == false)
			.First ()
			.Subscribe (_ => {
			//-----アイコンを押したときの挙動。

			if (boardId == 0) {
				//戻る
				ctrlChangeBoardUI.CloseBoard ();
			} else {//ボード描画 サーバー通信はしない
				
				// SetSelectBoardType also writes the choice to storage before the board is rebuilt
				// with the current job type.
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectBoardType (boardId);
				ctrlBoardMaker.MakeBoard (boardId, SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType, () => {//職業選択したまま開く
				});
				ctrlChangeBoardUI.CloseBoard ();
				
				//----ジョブクラフト対策
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType (0);

				SingletonMonoBehaviour<JobcraftDataManager>.Instance.isSelectJobType = false;

				//----JobCraft02::guiltyダイアログを開く時にギフト受け取り演出が起動するので、そのまま送る
				//----ギフト受取時にも呼ばれるのでボタンが機能しない時はここに条件を付ける
				ctrlBoardMaker.GiftButtonOnOff(true,false);

				ctrlCraftUI.SetCancelButtonActive (false);
				ctrlCraftUI.ChangeButtonAnim ();
				ctrlCraftUI.TelopOff ();

			}
				
			})
			.AddTo (this);
	}

	void initDrag(PointerEventData ped){
		rt = GetComponent<RectTransform> ();//>>対象スクロール
		// Converts the press position to a world point on the icon's plane; later movement is
		// measured from this point.
		RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);

		ctrlBoardMaker.swipBoardRt = rt;//スワイプ対象のrt(インスペクタ確認用)

		// SlipMap was started by name, so stopping it by name cancels a glide left over from an
		// earlier swipe.
		StopCoroutine ("SlipMap");
		isSlip = false;
	}

	public void OnBeginDrag(PointerEventData ped) { 
		isDrag = true;
		tapCount++;

		// Only the first concurrent drag is registered here; a second finger can get its entry
		// later in OnDrag.
		if (tapCount ==1 && !OnMousePosition.ContainsKey (ped.pointerId)) {
			initDrag (ped);
			OnMousePosition.Add (ped.pointerId, rt.position);
			OffsetPosition.Add (ped.pointerId, Offset);
			CurrentPointerId = ped.pointerId;
		}
	}
	public void OnDrag(PointerEventData ped)
	{
		if (CurrentPointerId != ped.pointerId) {//すでに別のタップ処理があるなら
			// An unknown pointer becomes the tracked one only while exactly two drags are active
			// and it has no entry yet; any other unknown pointer is ignored.
			if (tapCount == 2 && !OnMousePosition.ContainsKey (ped.pointerId)) {
				initDrag (ped);
				OnMousePosition.Add (ped.pointerId, rt.position);
				OffsetPosition.Add (ped.pointerId, Offset);
				CurrentPointerId = ped.pointerId;
			} else {
				return;
			}
		}

		if (tapCount < 2) {//2本目以降のタッチは無視(バグ対応)
			Vector3 globalMousePos;
			if (RectTransformUtility.ScreenPointToWorldPointInRectangle (rt, ped.position, ped.pressEventCamera, out globalMousePos)) {
				if (OnMousePosition.ContainsKey (CurrentPointerId)) {
					// The index moves by the world-space x change times speedReg (0.01), so
					// dragging 50 units to the right raises targetBoardId by 0.5.
					ctrlChangeBoardUI.targetBoardId = ctrlChangeBoardUI.targetBoardId + (globalMousePos - OffsetPosition [CurrentPointerId]).x * speedReg;
					OffsetPosition [CurrentPointerId] = globalMousePos;
				}
			}
		}
	}

	public void OnEndDrag(PointerEventData ped)
	{
		tapCount--;

		if (OnMousePosition.ContainsKey (ped.pointerId)) {
			OnMousePosition.Remove (ped.pointerId);
			OffsetPosition.Remove (ped.pointerId);

			// Both dictionaries are emptied, not just this pointer's entry, so a finger that is
			// still down loses its tracking.
			OnMousePosition.Clear();
			OffsetPosition.Clear();
		}else {
			return;
		}
		isSlip = true;
		StopCoroutine ("SlipMap");
		// ped.delta is the pointer movement of the last event and serves as the starting glide
		// speed.
		StartCoroutine ("SlipMap",ped.delta);
		isDrag = false;//タップを透過させるために
	}

	IEnumerator SlipMap(Vector2 del){
		if (ctrlBoardMaker.swipBoardRt != rt) {
			yield break;//停止しているフラグがボードと一致しなければ停止する
		}

		bool isHor = false;
		while (isSlip) {
			if (ctrlBoardMaker.swipBoardRt != rt) {//停止しているフラグがボードと一致しなければ停止する
				yield break;}
			
			// Each frame the speed is divided by slipAmount (1.15) and half its x part, times
			// speedReg, is added. A 20-pixel flick falls to 0.5 or less after 27 frames and moves
			// the index about 0.65 in total.
			del.x = del.x / slipAmount;
			del.y = del.y / slipAmount;

			if (!isHor) {
					ctrlChangeBoardUI.targetBoardId = ctrlChangeBoardUI.targetBoardId + del.x / 2.0f * speedReg;

				// The frame whose speed enters the ±0.5 band still applies its step before the
				// loop ends.
				if (del.x <= 0.5f && del.x >= -0.5f) {
					isHor = true;
				}
			}
				
			if (isHor) {
					isSlip = false;
					break;
			}



			yield return 0;
		}
		// In the snap phase the goal is the rounded index, reached in equal steps over a tenth of
		// targetFrameRate frames. At 60 fps that is 6 frames, so 2.7 moves by 0.05 per frame to 3.
		int lastTargetId = Mathf.RoundToInt (ctrlChangeBoardUI.targetBoardId);
		float tFrame = Application.targetFrameRate * 0.1f;//ちゅーとりある含め5フレーム以下にする
		float dlt = (lastTargetId - ctrlChangeBoardUI.targetBoardId) / tFrame;

		int frame = 0;

		// When targetFrameRate is 0 or below, tFrame is not positive, this loop does not run and
		// the index keeps its unrounded value.
		while (frame < tFrame) {
			if (ctrlBoardMaker.swipBoardRt != rt) {//停止しているフラグがボードと一致しなければ停止する
				yield break;}
			yield return 0;

			ctrlChangeBoardUI.targetBoardId = ctrlChangeBoardUI.targetBoardId + dlt;
			frame++;
		}
	}

	/// <summary>
	/// 横に限界値を超えていて戻る必要があればfalse
	/// </summary>
	private bool IsHorizontalOver(RectTransform rect){
		//上限チェック
		if(!SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(SingletonMonoBehaviour<JobcraftDataManager>.Instance.rightObjKey))
		{return false;}
		//下限チェック
		if(!SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(SingletonMonoBehaviour<JobcraftDataManager>.Instance.leftObjKey))
		{return false;}
		
		// The right-most and left-most icons, as recorded by JobcraftObject.CheckPosition, serve
		// as the two edges.
		GameObject topObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[SingletonMonoBehaviour<JobcraftDataManager>.Instance.rightObjKey].iconObj;
		GameObject bottomObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[SingletonMonoBehaviour<JobcraftDataManager>.Instance.leftObjKey].iconObj;
		
		if(topObj == null || bottomObj == null){
			return false;
		}
		bool isOver = false;
		Vector2 overPos = Vector2.zero;
		// If the right-most icon is left of world x 0, or the left-most is right of it, its x is
		// added to overPos. Subtracting overPos moves rt so that edge returns to 0; a right-most
		// icon at -2 shifts rt by +2.
		if( topObj.transform.position.x < 0){
			overPos += new Vector2( topObj.transform.position.x,0);
			isOver = true;
		}
		if(bottomObj.transform.position.x > 0){
			overPos += new Vector2( bottomObj.transform.position.x,0);
			isOver = true;
		}
		
		//戻す
		rt.position -= (Vector3)overPos;
		
		// True when either edge was pushed back; false when no shift happened or an edge icon is
		// missing.
		return isOver;
	}

	

	/// <summary>
	/// 縦に限界値を超えていて戻る必要があればfalse
	/// </summary>
	private bool IsVerticalOver(RectTransform rect){
		//上限チェック
		if(!SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(SingletonMonoBehaviour<JobcraftDataManager>.Instance.highObjKey))
		{return false;}
		//下限チェック
		if(!SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(SingletonMonoBehaviour<JobcraftDataManager>.Instance.lowObjKey))
		{return false;}
		
		// Same steps as the horizontal check, on y, using the highest and lowest icons.
		GameObject topObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[SingletonMonoBehaviour<JobcraftDataManager>.Instance.highObjKey].iconObj;
		GameObject bottomObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[SingletonMonoBehaviour<JobcraftDataManager>.Instance.lowObjKey].iconObj;
		
		if(topObj == null || bottomObj == null){
			return false;
		}
		bool isOver = false;
		Vector2 overPos = Vector2.zero;
		if( topObj.transform.position.y < 0){
			overPos += new Vector2(0,  topObj.transform.position.y);
			isOver = true;
		}
		if(bottomObj.transform.position.y > 0){
			overPos += new Vector2(0,  bottomObj.transform.position.y);
			isOver = true;
		}
		
		//戻す
		rt.position -= (Vector3)overPos;
		
		return isOver;
	}
}
