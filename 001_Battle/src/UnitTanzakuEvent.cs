/*
 * Lets a list item that also handles long taps pass drag gestures to the enclosing ScrollRect and
 * ScrollCenterController, which Start finds among its parents. Dragging the item therefore scrolls
 * the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UnitTanzakuEvent : LongTap, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IBeginDragHandler
{
	//ユニット短冊に付与して使用するクラス
	//スクロールビューにドラッグをリレーするクラスをセットで使用することを想定

	public ScrollRect				mScrollRect;
	public ScrollCenterController	mScrollCenterController;

	void Start()
	{
		//親のスクロールビューを検索して設定
		mScrollRect = GetComponentInParent<ScrollRect>();
		mScrollCenterController = GetComponentInParent<ScrollCenterController>();
	}

	public void OnDrag(PointerEventData eventData)
	{
		if( mScrollRect != null )
		{
			mScrollRect.OnDrag(eventData);
		}
		if( mScrollCenterController != null )
		{
			mScrollCenterController.OnDrag(eventData);
		}
	}

	/// <summary>
	/// Begin-drag and potential-drag events go only to the ScrollRect; the null checks skip any
	/// missing parent.
	/// </summary>
	public void OnBeginDrag (PointerEventData eventData)
	{
		if( mScrollRect != null )
		{
			mScrollRect.OnBeginDrag(eventData);
		}
    }

	public void OnEndDrag(PointerEventData eventData)
	{
		if( mScrollRect != null )
		{
			mScrollRect.OnEndDrag(eventData);
		}
		if( mScrollCenterController != null )
		{
			mScrollCenterController.OnEndDrag(eventData);
		}
	}

	public void OnInitializePotentialDrag(PointerEventData eventData)
	{
		if( mScrollRect != null )
		{
			mScrollRect.OnInitializePotentialDrag(eventData);
		}
	}
}
