/*
 * Turns a vertical drag on a UI banner into one step of a BannerController carousel. The first
 * pointer to begin a drag records its press point. Its first drag movement with a nonzero vertical
 * difference from that point calls NextBanner when higher and PrevBanner when lower. tapCount
 * counts drags in progress, and movement is ignored while it is 2 or more. isSwipe allows only one
 * step per drag, and ending the drag or the tracked pointer leaving clears the stored points.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Collections.Generic;

// ドラック向き変更用
public class GachaBannerSwipe :  MonoBehaviourCustom, IPointerExitHandler, IDragHandler, IEndDragHandler, IBeginDragHandler {

    // スライド加速率(多きすぎるとスワイプがずれる)
    public float								slipAmount=1.15f;
    /// <summary>
    /// Holds rt.position at drag start, keyed by pointerId; the swipe logic only checks whether a
    /// pointer has an entry here.
    /// </summary>
    private Dictionary<int,Vector3> OnMousePosition = new Dictionary<int, Vector3>();										//  スタート時のマウス座標
    /// <summary>
    /// World-space press point per pointerId; BannerMove measures vertical movement against its y.
    /// </summary>
    private Dictionary<int,Vector3> OffsetPosition = new Dictionary<int, Vector3>();

	/// <summary>
	/// Raised in OnBeginDrag and lowered on end or exit; BannerMove acts only while it is below 2.
	/// </summary>
	public int tapCount;																		  		// マウスタップ判定
	private int CurrentPointerId;

    /// <summary>
    /// Set after the first step and cleared in Start and initDrag, so each drag moves the banner at
    /// most once.
    /// </summary>
    private bool isSwipe;                                                                               //  連続スワイプ対策フラグ

	private Vector3 						Offset;														//  タップ位置とオブジェクト中心の差分
	private RectTransform rt;

    public BannerController gachaBannerController = null;

    public Vector3 targetWorldPos;

    void Start()
    {
        isSwipe = false;
    }

    // ドラッグの初期化
    void initDrag(PointerEventData ped){
		isSwipe = false;
		rt = gameObject.GetComponent<RectTransform> ();
		// Offset receives the press point projected onto the banner's plane, the baseline for the
		// vertical difference.
		RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position,ped.pressEventCamera,out Offset);
		StopCoroutine ("SlipMap");
	}

	// クリックを始めたとき
	public void OnBeginDrag(PointerEventData ped){
		tapCount ++;
		// Only the first concurrent drag registers; the ContainsKey check also keeps Add from
		// throwing on a duplicate pointerId.
		if ((tapCount == 1) && (! OnMousePosition.ContainsKey (ped.pointerId))) {
			initDrag (ped);
		
			OnMousePosition.Add (ped.pointerId, rt.position);
			OffsetPosition.Add (ped.pointerId, Offset);
			CurrentPointerId = ped.pointerId;
		}
	}

	// ドラッグ!
	public void OnDrag(PointerEventData ped){

		if (CurrentPointerId != ped.pointerId) {
			if ((tapCount == 2) && ( ! OnMousePosition.ContainsKey (ped.pointerId))) {
				initDrag (ped);
			
				OnMousePosition.Add (ped.pointerId, rt.position);
				OffsetPosition.Add (ped.pointerId, Offset);
				CurrentPointerId = ped.pointerId;
			} else {
				return;
			}
		} 

        BannerMove(ped);
	}

    private void BannerMove(PointerEventData ped)
    {
		// With one drag active, tapCount is 1 and the swipe is evaluated; a second finger raises
		// it to 2 and stops stepping.
		if(tapCount < 2){
			Vector3 localPos = Vector3.zero;
			if (RectTransformUtility.ScreenPointToWorldPointInRectangle (rt, ped.position, ped.pressEventCamera, out localPos)) {
				if( OnMousePosition.ContainsKey (CurrentPointerId)){
					// Zero vertical change picks no direction, e.g. start y 3.0 and current y 3.0
					// returns without a step.
					if(localPos.y - OffsetPosition[CurrentPointerId].y == 0){
						return;
					}
					if(isSwipe || ! Singleton<GameUIManager>.Instance.IsButtonPushOk()){
						return ;
					}
					// Example: start y 1.2 and current y 1.5 give 0.3 > 0, so NextBanner; current
					// y 0.9 gives -0.3, so PrevBanner.
					bool top = localPos.y - OffsetPosition[CurrentPointerId].y > 0 ? true : false;
					isSwipe = true;

					if(top){
						gachaBannerController.NextBanner();
					}else{
						gachaBannerController.PrevBanner();
					}
				}

				return;
			}
		}
    }

    // ドラッグおわり
    public void OnEndDrag(PointerEventData ped){
		// The count drops before the pointer check, so any ending drag lowers it, but only the
		// tracked pointer clears the stored points.
		if(tapCount > 0)tapCount --;
		if (CurrentPointerId != ped.pointerId) {
			return;
		}

		if (OnMousePosition.ContainsKey (ped.pointerId)) {
			OnMousePosition.Remove (ped.pointerId);
			OffsetPosition.Remove (ped.pointerId);
			// Clear after Remove also drops entries left by any other pointer.
			OnMousePosition.Clear ();
			OffsetPosition.Clear ();
		}
	}

    // ドラッグおわり
    public void OnPointerExit(PointerEventData ped){
		if (CurrentPointerId != ped.pointerId) {
			return;
		}

		// Unlike OnEndDrag, the count drops here only for the tracked pointer.
		if(tapCount > 0)tapCount --;
		if (OnMousePosition.ContainsKey (ped.pointerId)) {
			OnMousePosition.Remove (ped.pointerId);
			OffsetPosition.Remove (ped.pointerId);
			OnMousePosition.Clear ();
			OffsetPosition.Clear ();
		}
	}
}
