/*
 * Builds an endless scroller from the children of a ScrollRect's content. initBanner collects the
 * children into Banner. Unless a ScrollCenterController is present, it also lays them out in a row
 * or column centered on the panel; otherwise it only copies that controller's Pitch. Each frame,
 * Update rebuilds the list if the child count changed. With more than one item, ButtonUpdate
 * counts the items that scrolled past either edge, and PanelInit moves that many items from one
 * end of the line to the other, which relies on Banner staying ordered along the scroll axis.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent (typeof(ScrollRect))]
public class ScrollInfiniteController : MonoBehaviour
{
	private Vector2 _BannerSize;
	public Vector2 BannerSize	{
		get { return _BannerSize; }
		set { _BannerSize = value; }
	}

	private Vector2 _ButtonSize;
	public Vector2 ButtonSize	{
		get { return _ButtonSize; }
		set { _ButtonSize = value; }
	}
	//ベクトル
	[SerializeField]
	private float _Pitch;
	public float Pitch	{
		get { return _Pitch; }
		set { _Pitch = value; }
	}
	//各パーツ
	[SerializeField]
	private List<GameObject> Banner = new List<GameObject>();

	/// <summary>
	/// Index of the middle item, by integer division: 5 items give 2, and 4 items give 2 as well.
	/// </summary>
	private long ItemLengthHalf;

	private RectTransform PanelRect;

	private ScrollRect ScrollObj;

	private Vector2 SETScrollpos;

	private Vector2 MovePosition;

	private int totalShift;

	private int pendingShift;

	void Awake(){ 
		initBanner();
	}

	public void initBanner(){ 
		ScrollObj = this.gameObject.GetComponent<ScrollRect> ();
		GameObject Panel = ScrollObj.content.gameObject;
		PanelRect = Panel.GetComponent<RectTransform> ();
		int cnt = 0;
		foreach (Transform child in Panel.transform){
			GameObject c = child.gameObject;
			Banner.Add(c);
			RectTransform r = c.GetComponent<RectTransform> ();
			// Each pass overwrites ButtonSize, so every item is sized and spaced after the last
			// child.
			ButtonSize = r.sizeDelta;
		}
		ItemLengthHalf = Banner.Count / 2;
		if (!GetComponent<ScrollCenterController>()) {
			PanelRect.localScale = Vector3.one;
			PanelRect.localPosition = Vector3.zero;
			PanelRect.sizeDelta = new Vector2 (BannerSize.x * 2, BannerSize.y);
			if (ScrollObj.horizontal) {
				foreach (GameObject c in Banner) {
					RectTransform r = c.GetComponent<RectTransform> ();
					r.SetParent (PanelRect);
					r.localScale = Vector3.one;
					// Centers the row on the panel origin: with 5 items and a step of 110
					// (ButtonSize.x + Pitch), cnt 0 to 4 gives x = -220, -110, 0, 110, 220.
					r.localPosition = new Vector3 ((ButtonSize.x + Pitch) * cnt - (ButtonSize.x + Pitch) * ItemLengthHalf, 0f, 0f);
					r.sizeDelta = ButtonSize;
					cnt++;
				}
			} else {
				foreach (GameObject c in Banner) {
					RectTransform r = c.GetComponent<RectTransform> ();
					r.SetParent (PanelRect);
					r.localScale = Vector3.one;
					r.localPosition = new Vector3 (0f, (ButtonSize.y + Pitch) * cnt - (ButtonSize.y + Pitch) * ItemLengthHalf, 0f);
					r.sizeDelta = ButtonSize;
					cnt++;
				}
			}
		} else {
			ScrollCenterController controller = GetComponent<ScrollCenterController> ();
			Pitch = controller.Pitch;
		}
		ScrollObj.movementType = ScrollRect.MovementType.Unrestricted;
		
	}

	void Update(){ 
		ScrollItem();
		if (Banner.Count>1) {
		ScrollUpdate ();
		}
	}

	void ScrollUpdate(){ 
		
		ButtonUpdate ();
	}

	void ScrollItem(){ 
		
		// A child added or removed under the content breaks the order and spacing, so the list is
		// emptied and rebuilt; clearing first keeps initBanner from adding the same children
		// twice.
		if (PanelRect.gameObject.transform.childCount != Banner.Count) {
			Banner.Clear ();
			initBanner ();
		}
		
	}

	void ButtonUpdate(){ 
		//ドラッグ方向に対し、常に一番後ろの座標を取得し、再配置を実行します
		float step = ScrollObj.horizontal ? ButtonSize.x + Pitch : ButtonSize.y + Pitch;
		// Half a step beyond the outermost item of the centered layout: 5 items at step 110 give
		// 110 * 2 + 55 = 275.
		float position = step * ItemLengthHalf + step / 2f;
		//rに代入されているのはアイテム参照です
		foreach (GameObject c in Banner) {
			RectTransform r = c.GetComponent<RectTransform> ();

			// Adds the panel offset so the test uses where the item sits in the viewport, not
			// inside the panel.
			float itemPos = ScrollObj.horizontal ? PanelRect.localPosition.x + r.localPosition.x : PanelRect.localPosition.y + r.localPosition.y;

			//マイナス方向にドラッグされていた場合
			if (itemPos > position) {
				// Each tile past the edge adds one shift in the opposite direction; the axis
				// checked follows the scroll direction.
				pendingShift--;
			}
			//プラス方向にドラッグされていた場合
			if (itemPos < -(position)) {
				pendingShift++;
			}

		}
		PanelInit ();
	}

	private void PanelInit(){
		if (pendingShift != 0){	
			//バナー全体をずらす
			if (pendingShift > 0) {
				// A positive count means items fell off the negative edge, and BannerScrollUp
				// moves them to the positive end; BannerScrollDown does the reverse.
				BannerScrollUp ();
			} else {
				BannerScrollDown ();
			}
			// totalShift keeps the running total of shifts.
			totalShift += pendingShift;
			pendingShift = 0;
		}
	}

	void BannerScrollUp(){ 
		// Runs pendingShift times, and each pass places the front item one step past the current
		// last item, so Banner stays ordered.
		for (int cnt = 1; pendingShift >= cnt; cnt++) {
			//先頭のバナーを末尾へ移動する
			GameObject temp = Banner [0];
			Banner.RemoveAt (0);
			Vector3 last = Banner[Banner.Count-1].transform.localPosition;
			temp.transform.localPosition = ScrollObj.horizontal ? new Vector3 (last.x + ButtonSize.x + Pitch, 0f, 0f) : new Vector3 (0f, last.y + ButtonSize.y + Pitch, 0f);
			Banner.Add (temp);
		}
	}

	void BannerScrollDown(){ 
		// Mirror of BannerScrollUp: runs -pendingShift times, moving the last item one step before
		// the current first.
		for (int cnt = -1; pendingShift <= cnt; cnt--) {
			GameObject temp = Banner [Banner.Count - 1];
			Banner.RemoveAt (Banner.Count - 1);
			Vector3 first = Banner[0].transform.localPosition;
			temp.transform.localPosition = ScrollObj.horizontal ? new Vector3 (first.x - (ButtonSize.x + Pitch), 0f, 0f) : new Vector3 (0f, first.y - (ButtonSize.y + Pitch), 0f);
			Banner.Insert (0, temp);
		}
	}
}
