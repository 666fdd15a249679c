/*
 * Lays out rows inside a ScrollRect's content and, each frame, moves rows that pass beyond an edge
 * to the opposite end, so a small pool of row objects can stand in for a longer BBSBaseData list.
 * The data overload of initBanner does the setup. It either adopts content's existing children or
 * destroys the pool and instantiates rows from a prefab. It then binds each row to an entry
 * through BBSListBaseController.SetData and positions the rows. Update then lets ButtonUpdate
 * count rows past a threshold into pendingShift. PanelInit applies that count through
 * BannerScrollUp or BannerScrollDown, which in vertical mode also rebind the moved row to the
 * neighbouring Data index. One initBanner overload must run first, because ScrollObj and PanelRect
 * are assigned only there.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

namespace BBS {
	[RequireComponent (typeof(ScrollRect))]
	public class BBSScrollInfiniteController : MonoBehaviour {
		/// <summary>
		/// One pooled row. num is its position or Data index, obj is the row object, and set is its
		/// binder, which is left null when the row has no BBSListBaseController.
		/// </summary>
		private struct BBS_Item  {
			public int num;
			public GameObject obj;
			public UnityAction<BBSBaseData> set;
		}
		/// <summary>
		/// Integer half of Banner.Count, used to centre rows on zero; for example, 5 rows give 2.
		/// </summary>
		private long ItemLengthHalf; //要素の数の半分
		private RectTransform PanelRect;//スクロール変数
		private ScrollRect ScrollObj;//partsに紐ずくオブジェクト
		private Vector2 SETScrollpos = new Vector2(0,0);//バナーが停止する瞬間のスクロールの値
		private Vector2 MovePosition = new Vector2(0,0);//バナー移動の横軸の距離調整
		/// <summary>
		/// Running sum of every shift PanelInit has applied.
		/// </summary>
		private int totalShift = 0;
		/// <summary>
		/// Net row count found past the threshold in the current frame. It is positive when rows
		/// passed the low or left end and negative for the high or right end.
		/// </summary>
		private int pendingShift = 0;
		private List<BBSBaseData> Data;
		/// <summary>
		/// When true, Update calls ScrollItem every frame to resync Banner with the content's
		/// children.
		/// </summary>
		public bool UpdateFlag;
		         
		private Vector2 _BannerSize = new Vector2();
		/// <summary>
		/// Viewport size. The data overload takes it from the ScrollRect's own RectTransform.
		/// </summary>
		public Vector2 BannerSize {
			get {
				return _BannerSize;
			}
			set {
				_BannerSize = value;
			}
		}
		         
		private Vector2 _ButtonSize = new Vector2();
		/// <summary>
		/// Size of one row. It is overwritten by each row processed, so all rows are treated as the
		/// same size as the last one.
		/// </summary>
		public Vector2 ButtonSize {
			get {
				return _ButtonSize;
			}
			set {
				_ButtonSize = value;
			}
		}

		[SerializeField]
		private float _Pitch = 0;
		/// <summary>
		/// Gap between rows. It is replaced by ScrollCenterController.Pitch whenever that component
		/// is present.
		/// </summary>
		public float Pitch {
			get {
				return _Pitch;
			}
			set {
				_Pitch = value;
			}
		}

		//*******リスト登録/
		[SerializeField]
		private List<BBS_Item> Banner = new List<BBS_Item>();
		/// <summary>
		/// Copied to ScrollRect.movementType. Unrestricted also changes the threshold in
		/// ButtonUpdate and disables the content-edge stops when rows are recycled.
		/// </summary>
		public ScrollRect.MovementType Movetype;
		//*******リスト登録

		[SerializeField]
		private int MaxItem;
		private void Awake() {
		}
		         
		         
		/// <summary>
		/// Re-lays out the current Banner without binding data. The content is made twice the
		/// viewport width, and each row sits at step times (num minus ItemLengthHalf). For example,
		/// 5 rows with width 100 and Pitch 10 land at -220, -110, 0, 110 and 220. With a
		/// ScrollCenterController present, positioning is left to it and only Pitch is copied.
		/// </summary>
		public void initBanner() {
			ScrollObj = this.gameObject.GetComponent<ScrollRect>();//paertに紐ずくスクロール情報iを取得
			var ScrollChildObj = ScrollObj.content.gameObject;//partsが持つスクロールバーの子供を取得
			PanelRect = ScrollChildObj.GetComponent<RectTransform>();//―スクロールバーのRECTTransformを取得
			int num = 0;//表示番号
			ItemLengthHalf = (Banner.Count / 2);//表示できる横画像数の半分の数
			// リストの中央を表示
			if ( ! this.GetComponent<ScrollCenterController>()) {
				PanelRect.localScale = Vector3.one;
				PanelRect.localPosition = Vector3.zero;
				PanelRect.sizeDelta = new Vector2( BannerSize.x * 2, BannerSize.y );//－スクロールの大きさを決定
				if(ScrollObj.horizontal)
				{
					foreach (var item in Banner)
					{
						var buttonObj = item.obj;
						var buttonRect = buttonObj.GetComponent<RectTransform>();
						buttonRect.SetParent(PanelRect);
						buttonRect.localScale = Vector3.one;
						buttonRect.localPosition = new Vector3((ButtonSize.x + Pitch) * num - ((ButtonSize.x + Pitch) * ItemLengthHalf), 0, 0);
						buttonRect.sizeDelta = ButtonSize;

						num++;
					}
				}else{
					foreach (var item in Banner)
					{
						var buttonObj = item.obj;
						var buttonRect = buttonObj.GetComponent<RectTransform>();
						buttonRect.SetParent(PanelRect);
						buttonRect.localScale = Vector3.one;
						buttonRect.localPosition = new Vector3(0, (ButtonSize.y + Pitch) * num - ((ButtonSize.y + Pitch) * ItemLengthHalf), 0);
						buttonRect.sizeDelta = ButtonSize;

						num++;
					}
				}
			} else {
				ScrollCenterController scroll = this.GetComponent<ScrollCenterController>();//partsが持つスクロールバーの子供を取得
				Pitch = scroll.Pitch;
			}

			ScrollObj.movementType = Movetype;
		}

		//新しく生成
		public void initBanner(List<BBSBaseData> Data,GameObject Prefab,bool isInstantiate) {
			// Data is kept so the vertical recycling code can later rebind rows to neighbouring
			// entries.
			this.Data = Data;
			ScrollObj = this.gameObject.GetComponent<ScrollRect>();//paertに紐ずくスクロール情報iを取得
			var ScrollChildObj = ScrollObj.content.gameObject;//partsが持つスクロールバーの子供を取得
			PanelRect = ScrollChildObj.GetComponent<RectTransform>();//―スクロールバーのRECTTransformを取得
			BannerSize = ScrollObj.GetComponent<RectTransform>().sizeDelta;
			int num = 0;//表示番号
			// Every existing content child becomes a row, and those with a binder get Data at the
			// same index, so Data needs at least as many entries as such children.
			if ( ! isInstantiate) {
				Banner.Clear ();
				foreach (Transform n in ScrollChildObj.transform) {
					var list = new BBS_Item ();
					list.obj = n.gameObject;
					list.num = num;
					if (list.obj.GetComponent<BBSListBaseController> () != null) {
						list.set = list.obj.GetComponent<BBSListBaseController> ().SetData;
					}
					if (list.set != null) {
						list.set (Data [num]);
					}
					Banner.Add (list);
					var rect = list.obj.GetComponent<RectTransform> ();
					ButtonSize = rect.sizeDelta;
					num++;
				}
			} else {
				// Old rows are destroyed before new ones are made. Then one row per entry is
				// created until MaxItem is reached; for example, 40 entries with MaxItem 12 give
				// 12 rows bound to Data[0] through Data[11].
				foreach (var v in Banner) {
					if (v.obj != null) Destroy (v.obj);
				}
				Banner.Clear ();
				foreach (var item in Data) {
					if (Banner.Count >= MaxItem)
						break;
					var list = new BBS_Item ();
					list.obj = Instantiate (Prefab, Vector3.zero, Quaternion.identity) as GameObject;
					list.obj.transform.SetParent (ScrollChildObj.transform);
					list.obj.transform.localScale = Vector3.one;
					list.obj.transform.localPosition = Vector3.zero;
					list.num = num;
					if (list.obj.GetComponent<BBSListBaseController> () != null) {
						list.set = list.obj.GetComponent<BBSListBaseController> ().SetData;
					}
					if (list.set != null) {
						list.set (item);
					}
					Banner.Add (list);
					ButtonSize = list.obj.GetComponent<RectTransform> ().sizeDelta;
					num++;
				}
			}
			num = 0;
			ItemLengthHalf = (Banner.Count / 2);//表示できる横画像数の半分の数

			// リストの中央を表示
			if(!this.GetComponent<ScrollCenterController>())
			{
				PanelRect.localScale = Vector3.one;
				PanelRect.localPosition = Vector3.zero;
				// This overwrites the zero position set just above, leaving the content offset
				// left by Pitch.
				PanelRect.localPosition = new Vector3(-Pitch,0,0);

				PanelRect.sizeDelta = new Vector2( BannerSize.x, BannerSize.y );
				if(ScrollObj.horizontal)
				{
					foreach (var item in Banner)
					{
						var buttonObj = item.obj;
						var buttonRect = buttonObj.GetComponent<RectTransform>();
						buttonRect.SetParent(PanelRect);
						buttonRect.localScale = Vector3.one;
						buttonRect.localPosition = new Vector3((ButtonSize.x + Pitch) * num - ((ButtonSize.x + Pitch) * ItemLengthHalf), 0, 0);
						buttonRect.sizeDelta = ButtonSize;

						num++;
					}
				}else{
					// Vertical content height is the larger of the viewport height and the stacked
					// height of every Data entry minus one trailing gap. This lets the scroll
					// range cover the whole list, not just the pool; for example, 30 entries with
					// row height 100 and Pitch 10 give 3290.
					PanelRect.sizeDelta = new Vector2( BannerSize.x , BannerSize.y > (ButtonSize.y+Pitch) * Data.Count -Pitch ? BannerSize.y : (ButtonSize.y + Pitch) * Data.Count - Pitch);

					// Moves the content so its top edge lines up with the viewport's top edge.
					PanelRect.localPosition = new Vector3(-Pitch,PanelRect.sizeDelta.y / -2 + BannerSize.y / 2,0);
					foreach (var item in Banner)
					{
						var buttonObj = item.obj;
						var buttonRect = buttonObj.GetComponent<RectTransform>();
						buttonRect.SetParent(PanelRect);
						buttonRect.localScale = Vector3.one;
						// Each row's centre sits num steps below the content top, less half a row.
						// With a height of 3290, row height 100 and Pitch 10, row 0 lands at 1595
						// and row 1 at 1485.
						buttonRect.localPosition = new Vector3(0, -(ButtonSize.y + Pitch) * num - ButtonSize.y / 2 + PanelRect.sizeDelta.y / 2, 0);
						buttonRect.sizeDelta = ButtonSize;

						num++;
					}
				}
			}else{
				ScrollCenterController scroll = this.GetComponent<ScrollCenterController>();//partsが持つスクロールバーの子供を取得
				Pitch = scroll.Pitch;
			}

			ScrollObj.movementType = Movetype;
		}
		
		         
		// Update is called once per frame
		void Update () {
			// This runs before the shift check, so a rebuilt pool is laid out before rows are
			// tested against the threshold.
			if (UpdateFlag)
				ScrollItem ();
			// Recycling needs at least two rows, because a moved row is placed relative to another
			// row.
			if ( Banner.Count > 1 ) {
				ScrollUpdate ();
			}
		}

		private void ScrollUpdate(){
			ButtonUpdate ();
		}

		private void ScrollItem(){
			// When the content's child count differs from the pool, Banner is rebuilt from the
			// children in order and re-laid out. In that case num becomes the child's position,
			// not a Data index.
			int length = this.PanelRect.gameObject.transform.childCount;
			if (length != Banner.Count) {
				Banner.Clear();
				foreach (Transform n in PanelRect) {
					var list = new BBS_Item ();
					list.obj = n.gameObject;
					list.num = Banner.Count;
					var ctrl = list.obj.GetComponent<BBSListBaseController> ();
					if (ctrl != null) list.set = ctrl.SetData;
					Banner.Add (list);
				}
				initBanner();
			}
		}



		/// <summary>
		/// vec is the distance from centre beyond which a row counts as off the end. With
		/// Unrestricted it is half the pool length plus half a step; for example, 5 rows with a
		/// step of 110 give 2×110+55 = 275. Otherwise it is half the content width when horizontal,
		/// or half the viewport height plus half the pooled stack when vertical.
		/// </summary>
		private void ButtonUpdate() {
			float vec = 0;
			if (Movetype == ScrollRect.MovementType.Unrestricted) {
				if (ScrollObj.horizontal) {
					vec = (ButtonSize.x + Pitch) * ItemLengthHalf + (ButtonSize.x + Pitch) / 2;
				} else {
					vec = (ButtonSize.y + Pitch) * ItemLengthHalf + (ButtonSize.y + Pitch) / 2;
				}
			}else{
				if (ScrollObj.horizontal) {
					vec = PanelRect.sizeDelta.x / 2;
				} else {
					vec = BannerSize.y / 2 + (ButtonSize.y + Pitch) * Banner.Count / 2;
				}
			}
			int num = 0;
			foreach (var item in Banner) {
				var obj = item.obj;
				var rect = obj.GetComponent<RectTransform> ();
				float x;
				if (ScrollObj.horizontal) {
					// Position in the ScrollRect's frame is the content offset plus the row's own
					// offset.
					x = PanelRect.localPosition.x + rect.localPosition.x;
				}else{
					x = PanelRect.localPosition.y + rect.localPosition.y;
				}
				// A row past +vec counts -1 and a row past -vec counts +1, so rows off opposite
				// ends cancel out.
				if (x > vec) {

					pendingShift--;
				}
				if (x < -vec) {
					pendingShift++;
				}
				num++;
			}
			PanelInit ();
		}
		
		/// <summary>
		/// Applies the frame's net shift once, adds it to totalShift and clears it, so the next
		/// frame starts counting from zero.
		/// </summary>
		private void PanelInit () {
			if ( pendingShift != 0 ) {
				if(pendingShift > 0)
				{
					BannerScrollUp();
				}else{
					BannerScrollDown();
				}
				totalShift += pendingShift;
				pendingShift = 0;
			}
		}

		/// <summary>
		/// ボタンリストを上に移動
		/// </summary>
		private void BannerScrollUp() {
			// Moves one row per pass, up to pendingShift passes, and stops early at a bound. In
			// vertical mode it stops when the top row already shows Data[0] or, unless
			// Unrestricted, when another row would rise past the content top.
			for(int i = 1; pendingShift >= i; i++)
			{
				if(ScrollObj.horizontal)
				{
					if (Banner[Banner.Count-1].obj.transform.localPosition.x > PanelRect.sizeDelta.x  && Movetype != ScrollRect.MovementType.Unrestricted) {
						return;
					}
				}else{
					if ((Banner[0].obj.transform.localPosition.y + (ButtonSize.y + Pitch) > PanelRect.sizeDelta.y / 2 && Movetype != ScrollRect.MovementType.Unrestricted) || Banner[0].num <= 0) {
						return;
					}
				}

				if (ScrollObj.horizontal) {
					// The leftmost row moves one step to the right of the rightmost row. It is not
					// rebound, so its content travels with it.
					var temp = Banner [0];
					Banner.RemoveAt (0);
					temp.obj.transform.localPosition = new Vector3 (Banner [Banner.Count - 1].obj.transform.localPosition.x + ButtonSize.x + Pitch, 0, 0);
					Banner.Add (temp);
				}else{
					// The bottom row moves one step above the top row and shows the previous
					// entry; for example, a top row with num 7 makes the moved row show Data[6].
					var temp = Banner [Banner.Count - 1];
					Banner.RemoveAt (Banner.Count - 1);
					temp.obj.transform.localPosition = new Vector3 (0, Banner [0].obj.transform.localPosition.y + (ButtonSize.y + Pitch), 0);
					temp.num = Banner[0].num - 1;
					temp.set(Data[temp.num]);
					Banner.Insert(0,temp);
				}
			}
		}
		
		private void BannerScrollDown() {
			// Mirror of BannerScrollUp, running up to minus pendingShift passes. In vertical mode
			// it stops when the bottom row already shows the last Data entry or, unless
			// Unrestricted, when another row would drop past the content bottom.
			for(int i = -1; pendingShift <= i; i--)
			{
				if (ScrollObj.horizontal) {
					if (Banner [0].obj.transform.localPosition.x < -PanelRect.sizeDelta.x  && Movetype != ScrollRect.MovementType.Unrestricted) {
						return;
					}
				}else{
					if ((Banner[Banner.Count - 1].obj.transform.localPosition.y - (ButtonSize.y +Pitch) < -PanelRect.sizeDelta.y / 2 && Movetype != ScrollRect.MovementType.Unrestricted) || Banner[Banner.Count - 1].num >= Data.Count - 1) {
						return;
					}
				}
				if (ScrollObj.horizontal) {
					// The rightmost row moves one step to the left of the leftmost row, without
					// rebinding.
					var temp = Banner [Banner.Count - 1];
					Banner.RemoveAt (Banner.Count - 1);
					temp.obj.transform.localPosition = new Vector3 (Banner [0].obj.transform.localPosition.x - (ButtonSize.x + Pitch), 0, 0);
					Banner.Insert (0, temp);
				}else{
					var temp = Banner [0];
					Banner.RemoveAt (0);
					temp.obj.transform.localPosition = new Vector3 (0, Banner [Banner.Count - 1].obj.transform.localPosition.y - (ButtonSize.y + Pitch), 0);
					// The recycled item shows the entry just after the current last one; the
					// bound test above keeps it within the Data count.
					temp.num = Banner[Banner.Count - 1].num + 1;
					temp.set(Data[temp.num]);
					Banner.Add (temp);
				}

			}
		}

		public int GetItemCount() {
			return Banner.Count;
		}

		/// <summary>
		/// Destroys every pooled row object and empties the pool. Data and the content's size and
		/// position are left as they are.
		/// </summary>
		public void DestroyBanner() {
			foreach (var v in Banner) {
				Destroy (v.obj);
			}
			Banner.Clear ();
		}
	}
}
