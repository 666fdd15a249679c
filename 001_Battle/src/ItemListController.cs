/*
 * Fills a popup with one row for each item the user owns, and closes it through either the cancel
 * button or the back-button manager. Start begins building the rows and sets up both ways of
 * closing. Each way disables the back button, waits for the popup's close animation to set
 * PopupFlag to false, re-enables the back button and destroys the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ItemListController : MonoBehaviour
{
	public Button CancelBtn;

	public GameObject Content;

	public GameObject ListObject;

	public PopupObjects pObj;

	public void Start()
	{
		base.StartCoroutine(this.MakeList());
		(from x in this.CancelBtn.OnClickAsObservable()
		where Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		select x).Subscribe(delegate(Unit _)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			this.pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				// Only this cancel path removes the back event that is registered below.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}).AddTo(this);
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			this.pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}, null);
	}

	public IEnumerator MakeList()
	{
		int instanceCnt = 0;
		foreach (KeyValuePair<ItemCategory, List<UserItemData>> i in Singleton<GameDataManager>.Instance.userItemData.Data)
		{
			foreach (UserItemData j in i.Value)
			{
				// The counter is checked before each instantiation, so the coroutine builds six
				// rows and then waits one frame before the seventh. A large inventory is spread
				// over several frames.
				if (instanceCnt > 5)
				{
					yield return 0;
					instanceCnt = 0;
				}
				GameObject obj = UnityEngine.Object.Instantiate<GameObject>(this.ListObject);
				obj.transform.SetParent(this.Content.transform);
				RectTransform rt = obj.GetComponent<RectTransform>();
				// The transform is reset after SetParent so that each row takes the parent's
				// layout with zero offset and unit scale.
				rt.localPosition = Vector3.zero;
				rt.localScale = Vector3.one;
				rt.sizeDelta = Vector2.zero;
				ItemListObjectController com = obj.GetComponent<ItemListObjectController>();
				com.Init(j);
				instanceCnt++;
			}
		}
		yield break;
	}
}
