/*
 * Forwards the event system's pointer callbacks on this object to inspector-assigned UnityEvents,
 * so other components can react to begin drag, drag, end drag, scroll and potential-drag. A
 * pointer press records its screen position and this object, and end-drag is forwarded only while
 * isClick is false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//GachaMenu / Top / 各ユニット・武器ガチャ　子オブジェクトにアタッチ
/// <summary>
/// 引いたガチャオブジェクトにスクロール遷移がつくかどうか
/// </summary>
public class GachaBannerEvent : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler, IBeginDragHandler, IInitializePotentialDragHandler, IScrollHandler {
	/// <summary>
	/// スクロール系のイベントクラス
	/// </summary>
	[System.Serializable]
	public class PointerEvent : UnityEngine.Events.UnityEvent<PointerEventData> { }
	public PointerEvent onBeginDrag, onDrag, onEndDrag, onScroll, onInitializePotentialDrag;

	/// <summary>
	/// ドラッグのクリック判定からはじく距離
	/// </summary>
	public float ClickRange;

	public void OnDrag(PointerEventData eventData) {
		onDrag.Invoke(eventData);
	}

	public void OnInitializePotentialDrag(PointerEventData eventData) {
		onInitializePotentialDrag.Invoke(eventData);
	}

	public void OnEndDrag(PointerEventData eventData) {
		// End-drag is dropped while isClick is true; Update clears the flag to false every frame.
		if (isClick) return;
		onEndDrag.Invoke(eventData);
	}

	public void OnScroll(PointerEventData eventData) {
		onScroll.Invoke(eventData);
	}

	public void OnBeginDrag(PointerEventData eventData) {
		onBeginDrag.Invoke(eventData);
	}

	/// <summary>
	/// クリック、ドラッグの判定用
	/// どれほどスクロールしたらクリック判定を外すのか
	/// </summary>
	/// <param name="current">The current.</param>
	private bool outClickRange(Vector3 current, Vector3 press) {
		// Straight-line distance in screen units; press (0,0) and current (3,4) give 5, outside
		// when ClickRange is below 5.
		return (current - press).magnitude > ClickRange;
	}

	private Vector3 tapPosition;
	private GameObject PressObject;

	public void OnPointerDown(PointerEventData eventData) {
		// The Vector2 screen position becomes a Vector3 with z 0.
		tapPosition = eventData.position;
		PressObject = gameObject;
	}

	private bool isClick;

	void Update() {
		isClick = false;
	}
}
