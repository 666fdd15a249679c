/*
 * A confirmation popup for exchanging a point icon. SetConfifmationPop stores the exchange
 * callback and fills the labels with the item name, image and value, the exchange count, the
 * current holding and the holding after the exchange. Awake sets up three ways to close the popup:
 * the close button, the confirm button and the back-button event. All three share the click flag,
 * so only the first one to fire plays the "PopupFlag" close animation. The confirm path runs the
 * stored callback after that animation ends and before the popup is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using System;

/// <summary>
/// PtIcon確認用ポップアップ
/// </summary>
public class ConfirmationPop : MonoBehaviour
{

	/// <summary> 閉じるボタン </summary>
	public Button Btn01;

	/// <summary> 決定ボタン </summary>
	public Button Btn02;

	/// <summary> アニメーター </summary>
	public OnEventWaitAnimator waitAnimator;

	/// <summary> 交換するPtIconの名前 </summary>
	public Text ItemName;

	/// <summary> 交換するPtIconの個数 </summary>
	public Text ExchangeNum;


	/// <summary> 交換するPtIconのIcon画像 </summary>
	public RawImage ItemImage;

	/// <summary> 交換するPtIconの価値 </summary>
	public Text ItemValue;

	/// <summary> 交換前のもっているPtIcon数</summary>
	public Text HaveNum;

	/// <summary> 交換後の保持しているPtIcon数 </summary>
	public Text AfterNum;

	/// <summary> 交換ボタン押したあとの処理 </summary>
	private Action action;

	/// <summary> クリックしたとき用フラグ </summary>
	bool click;

	private void Awake()
	{
		// Shared guard for the three close paths. The first path sets it, and the others then
		// return early, so the animation and Destroy run only once.
		click = false;
		Btn01.OnClickAsObservable().Where((Func<UniRx.Unit, bool>)((x)
			=>
		{
			// Ignores a click while two or more touches are down or Escape is held. After First(),
			// each button handles a single accepted click and then completes.
			return UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape);
		})).First().Subscribe(_ =>
		{
			if (click)
				return;
			click = true;
			// Clears the back-button event before the button-driven close. The back-button handler
			// below does not make this call.
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			waitAnimator.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(gameObject);
				});
		}).AddTo(gameObject);

		Btn02.OnClickAsObservable().Where((Func<UniRx.Unit, bool>)((x)
			=>
		{
			return UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape);
		})).First().Subscribe(_ =>
		{
			if (click)
				return;
			click = true;
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			waitAnimator.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
					// The callback runs only once the close animation has finished, and before
					// Destroy. It is null if SetConfifmationPop was never called.
					if (action != null)
						action();
					Destroy(gameObject);
			});
		}).AddTo(gameObject);

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			if(click)
				return;
			click = true;
			waitAnimator.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Destroy(gameObject);
			});
		});
	}

	/// <summary>
	///  確認ポップアップの表示設定
	/// </summary>
	/// <param name="data">値をセットするのに使う</param>
	/// <param name="exchangeNum">値をセットするのに使う</param>
	/// <param name="action">処理</param>
	public void SetConfifmationPop(EventPointDataModel data, int exchangeNum, Action action)
	{
		this.action = action;
		ItemValue.text = "×" + data.item_value.ToString();
		ExchangeNum.text = exchangeNum.ToString() + "個";
		ItemName.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(data.item_type, data.item_id);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ItemImage, data.item_type, data.item_id);
		// Both labels read the same holding, looked up by event_id and then by request_item_id.
		HaveNum.text = Singleton<GameDataManager>.Instance.userEventItemData.Data[data.event_id][data.request_item_id].num.ToString();
		// This is holding − points × count, with the product computed in long. For example,
		// holding 500, points 30 and count 4 gives 500 − 120 = 380.
		AfterNum.text = (Singleton<GameDataManager>.Instance.userEventItemData.Data[data.event_id][data.request_item_id].num - (long)data.points * exchangeNum).ToString();
	}
}
