/*
 * Fills an item popup from shop goods data: the item name, then one text row for each
 * comma-separated part of the comment. Closing by the close button or by the back button plays the
 * close animation before the popup is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;

public class AssortmentPopupController : MonoBehaviour {

	public GameObject TextObj;
	public Text ItemNameText;
	public GameObject Content;
	public PopupObjects popUpObjs;

	public void Init(ItemShopGoods data)
	{
		ItemNameText.text = data.itemName;

		//テキストオブジェクトを生成してAddChild
		//まずはcommnetをカンマで分割
		string[] comments = data.comment.Split(new char[] {','});
		foreach (var item in comments) {
			GameObject txtObj = Instantiate (TextObj) as GameObject;
			txtObj.transform.SetParent (Content.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(txtObj);
			txtObj.GetComponent<Text> ().text = item;
		}

		// Only this close-button path calls DeleteLastEvent. The back-button handler registered
		// below does not.
		popUpObjs.negativeBtn
			.OnClickAsObservable()
			.Where(x => (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				//閉じるボタンに　戻るボタンのイベントを削除させる
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();

				// Back handling stays switched off while the animation waits for PopupFlag to
				// become false. It is switched on again only after the popup is destroyed.
				popUpObjs.closeAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
					GameObject.Destroy(gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			})
			.AddTo (this);

		//戻るボタンに渡す
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popUpObjs.closeAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
				GameObject.Destroy(gameObject);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});

	}
}
