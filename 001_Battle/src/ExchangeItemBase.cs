/*
 * One row of the exchange list, showing the item name, price, amount, the remaining count for
 * limited items and their reset period. The button is left disabled with no handler when a limited
 * item has no exchanges left or the balance is below the price. Otherwise a click opens a quantity
 * popup whose completion callback calls the parent popup's Init. SetIconImg loads the icon
 * separately when it is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

public class ExchangeItemBase : MonoBehaviourCustom {
	[SerializeField] private Text ticketNameText = null;	// チケットの名前
	[SerializeField] private Text priceText = null;			// 消費金額
	[SerializeField] private Text numText = null;			// 所持数
	[SerializeField] private Text remaindText = null;		// 交換残数
	[SerializeField] private GameObject exchangeLimitObj = null;		// 交換残数のOBJ
	[SerializeField] private Text resetTimeText = null;		// リセット時間
	[SerializeField] private LimitingDistanceClick button = null;			// 消費ボタン
	[SerializeField] private GameObject iconObj = null;
	private FairyTearExchangePopup ctrlPopup = null;

	private ExchangeGoods tdata = null;

	[SerializeField] private GameObject numSetPopupPre = null;

	public void Init(FairyTearExchangePopup _ctrlPopup, ExchangeGoods _tdata) {
		tdata = _tdata;
		ctrlPopup = _ctrlPopup;

		// The displayed name comes from the first item's type and id, and it is also reused as the
		// name passed to CtrlButton.
		ticketNameText.text = AssetString.GetAssetName ((ASSET_TYPE)tdata.item1Type, tdata.item1Id, 1, false);

		priceText.text = "x" + tdata.price.ToString ();
		numText.text = "x" + tdata.item1Value;

		// 限定交換じゃないかどうか
		if (tdata.limit != 0) {
			remaindText.text = tdata.remaining.ToString ();

			// 交換可能かどうか
			if (tdata.remaining == 0) {
				remaindText.color = Color.red;
			}
			SetResetLabel ();
		} else {
			exchangeLimitObj.SetActive (false);
			resetTimeText.gameObject.SetActive (false);
		}
		// ボタンの制御
		CtrlButton (tdata.id, ticketNameText.text, tdata.item1Value, tdata.price);
	}

	private void SetResetLabel () {
		// 0 hides the label; 1, 2 and 3 set daily, weekly and monthly text; any other value leaves
		// the label unchanged.
		if (tdata.limitReset == 0) {
			resetTimeText.gameObject.SetActive (false);
		} else if (tdata.limitReset == 1) {
			resetTimeText.text = "毎日リセット";
		} else if (tdata.limitReset == 2) {
			resetTimeText.text = "毎週リセット";
		} else if (tdata.limitReset == 3) {
			resetTimeText.text = "毎月リセット";
		}
	}

	/// <summary>
	/// アイコンの張り付け
	/// </summary>
	public void SetIconImg () {
		AssetIconLoader iconLoader = iconObj.GetComponent<AssetIconLoader> ();
		iconLoader.DownLoadRawImage (iconObj.GetComponent<RawImage> (), tdata.item1Type, tdata.item1Id, false);
	}

	private void CtrlButton (int id, string itemName, int num, int price) {
		bool isPushed = false;

		// 交換限定品の場合
		if (tdata.limit != 0) {
			// 交換回数の残数がなかったら交換出来ない
			if (tdata.remaining == 0) {
				button.Interactible = false;
				return;
			}
		}

		// 交換するのに妖精の涙が足りているかの確認
		if (Singleton<UserDataController>.Instance.BreakLimitItem < price) {
			button.Interactible = false;
			return;
		}

		// Creates the click event if it is missing, so AsObservable has something to wrap.
		if (button.OnClick == null) {
			button.OnClick = new LimitingDistanceClick.LimitClick ();
		}

		// Clicks pass only while GameUIManager.IsButtonPushOk allows them.
		button.OnClick.AsObservable().Where(_ => { bool isButtonEnable = !isPushed && GameUIManager.Instance.IsButtonPushOk(); return isButtonEnable; }).Subscribe(_ => {
			// The balance is checked again at click time, since it can change after Init; if it is
			// short, a one-button notice is shown instead.
			if (Singleton<UserDataController>.Instance.BreakLimitItem >= price) {
				MakeNumCheckPopup (price);
			} else {
				GameUIManager.Instance.ctrlPopup.MakeOneButtonPopup ("確認", "妖精の涙が足りません。", null, true, null);
			}
		}).AddTo(this);
	}

	/// <summary>
	/// 数指定ポップアップ生成
	/// </summary>
	/// <param name="price">交換価格</param>
	private void MakeNumCheckPopup (int price) {
		var obj = (GameObject)Instantiate (numSetPopupPre);
		// The popup is parented to the UI canvas rather than to this row, and its rect transform
		// is reset with scale one.
		obj.transform.SetParent (GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform (obj, Vector3.one);

		var ctrlNumPop = obj.GetComponent<GachaExchangeNum01Popup> ();
		ctrlNumPop.Init (
			tdata,
			() => { ctrlPopup.Init(); }
		);
	}
}
