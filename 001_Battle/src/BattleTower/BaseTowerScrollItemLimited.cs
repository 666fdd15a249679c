/*
 * Limits a TowerInfiniteScroll list to MaxContains visible items. Awake caches the scroll, and
 * ScrollSetup runs its Setup. OnPostSetupItems, part of IInfiniteScrollSetup, hooks OnUpdateItem,
 * makes the parent ScrollRect unrestricted, sets the content height to ItemScale × MaxContains,
 * then invokes OnPostSetupAction. OnUpdateItem hides indices outside 0 to MaxContains−1 and passes
 * the others to OnUpdateAction.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BattleTower {
	/// <summary>
	/// 表示数に制限を持った、スクロールアイテムのベース。
	/// ゲージをタップで選択したり、選択した色を変更したりするのに使用する。
	/// </summary>
	[RequireComponent (typeof(TowerInfiniteScroll))]
	public class BaseTowerScrollItemLimited : UIBehaviour, IInfiniteScrollSetup {
		/// <summary>
		/// 最大表示数。
		/// </summary>
		public int MaxContains = 0;

		//表示する要素が変わった時に呼びだされる
		public UnityAction<int, GameObject> OnUpdateAction;
		//設定された時に呼び出される
		public UnityAction OnPostSetupAction;

		#region protected変数

		//TowerInfiniteScroll
		protected TowerInfiniteScroll scroll = null;

		#endregion

		#region MonoBehaviour

		//表示領域の設定
		protected override void Awake ()
		{
			scroll = GetComponent<TowerInfiniteScroll> ();
		}

		#endregion

		
		protected  void ScrollSetup ()
		{
			scroll.Setup ();
		}

		public virtual void OnPostSetupItems ()
		{
			//スクロール更新のHooking設定
			var scroll = GetComponent<TowerInfiniteScroll> ();
			scroll.onUpdateItem.AddListener (OnUpdateItem);

			//スクロールのスワイプ設定
			GetComponentInParent<ScrollRect> ().movementType = ScrollRect.MovementType.Unrestricted;

			//スクロールのサイズ設定
			var rect = GetComponent<RectTransform> ();
			//最大表示数分のアイテムを表示できる
			var areaSize = rect.sizeDelta;
			// For example, ItemScale 100 and MaxContains 5 give a height of 500; MaxContains 0
			// gives 0.
			areaSize.y = scroll.ItemScale * MaxContains;
			rect.sizeDelta = areaSize;

			//コールバックを呼ぶ
			if (OnPostSetupAction != null) {
				OnPostSetupAction.Invoke ();
			}
		}

		public virtual void OnUpdateItem (int itemCount, GameObject obj)
		{
			//表示範囲外の要素であれば非表示
			if (itemCount < 0 || itemCount >= MaxContains) {
				
				// With MaxContains 0, every item is hidden.
				obj.SetActive (false);

			} else {
				//余計なオブジェクトを保持したくないので、表示してから設定する
				obj.SetActive (true);
			
				//更新時アクション
				if (OnUpdateAction != null) {
					OnUpdateAction.Invoke (itemCount, obj);
				}
			}
		}

	}
}
