/*
 * Puts MultiRankingUserView rows into the base limited scroll, which reuses a fixed set of item
 * objects. Whenever the base asks for an item, updateItem fills it from DataList by index. Create
 * sets up the scroll on first use, and Set replaces the list and scrolls the content by
 * scrollValue items.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class MultiRankingScrollLimited : BaseScrollItemLimited {
	public List<MultiRankingUserView.Data> DataList;

	protected override void Awake () {
		base.Awake ();
		OnUpdateAction = updateItem;
	}

	public void Create(List<MultiRankingUserView.Data> dataList){
		this.DataList = dataList;

		MaxContains = DataList.Count;
		ScrollSetup ();
		scroll.InitPosition ();
	}

	public void Set(List<MultiRankingUserView.Data> dataList){
		Set (dataList, 0);
	}

	public void Set(List<MultiRankingUserView.Data> dataList, int scrollValue){
		this.DataList = dataList;
		MaxContains = DataList.Count;

		scroll.InitPosition (); // スクロール位置の初期化

		// コンポーネント内の改修でスクロール速度を早くするのとちらつき防止
		// 0の方は開始時位置に +1は次ページの初めとして
		RectTransform contentRectTrans = this.GetComponent<RectTransform>();
		// The content moves down by whole item heights. For example, scrollValue 3 with ItemScale
		// 120 gives a y position of 360.
		contentRectTrans.anchoredPosition = new Vector2(contentRectTrans.anchoredPosition.x, scrollValue * scroll.ItemScale);
	}

	void updateItem (int itemCount, GameObject target) {
		var item = target.GetComponent<MultiRankingUserView>();
		// An index past the end of the list leaves that item unchanged.
		MultiRankingUserView.Data data = itemCount < DataList.Count ? DataList[itemCount] : null;
		if (item == null || data == null) {
			return;
		}
		item.Set(data);
		item.Observe();
	}
	public void SetActiveObjects (bool isActive) {
		scroll.m_itemList.ForEach (x => x.gameObject.SetActive (isActive));
	}
}
