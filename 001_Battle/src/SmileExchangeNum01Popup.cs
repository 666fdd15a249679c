/*
 * Lets the player pick how many of one exchange item to buy, then hands that number to the
 * confirmation popup. The quantity is held as three decimal digits and starts at 1. Each button
 * press changes a digit with carry or borrow, clamps the total through CheckNextNum or
 * CheckMinusNum, and only then redraws the digits and the point cost in ChangeNeedNumText. The
 * upper bound is the smaller of the affordable count and the remaining purchases, or the
 * affordable count alone when the item has no limit.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SmileExchangeNum01Popup : MonoBehaviourCustom
{
	[SerializeField] GameObject iconObj;
	[SerializeField] Text itemName;
	[SerializeField] Text priceText;
	[SerializeField] Text remaindNumText;
	[SerializeField] GameObject remaindSub1Text;
	[SerializeField] GameObject remaindSub2Text;
	[SerializeField] Text haveNumText;
	[SerializeField] Text needNumText;
	[SerializeField] Button hundredPlusButton;
	[SerializeField] Button tenPlusButton;
	[SerializeField] Button onePlusButton;
	[SerializeField] Button hundredMinusButton;
	[SerializeField] Button tenMinusButton;
	[SerializeField] Button oneMinusButton;
	[SerializeField] Text PossibleValueText;
	[SerializeField] Text hundredNumText;
	[SerializeField] Text tenNumText;
	[SerializeField] Text oneNumText;
	[SerializeField] Button okButton;
	[SerializeField] Button cancelButton;
	[SerializeField] Animator anim;
	[SerializeField] GameObject lastCheckPopupPre;

	private int oneNum = 1;
	private int hundredNum = 0;
	private int tenNum = 0;
	private int maxNum = 1;

	private SmileExchangeGoods data = null;
	private Action endAction = null;

	public void Init(SmileExchangeGoods _data, Action _endAction)
	{
		data = _data;
		endAction = _endAction;

		int havPoint = 0;
		if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.VipPoint, 21) != null) havPoint = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.VipPoint, 21).num;

		// Integer division rounds down: 250 points at price 30 gives 8. A price of 0 would divide
		// by zero, so the cap falls back to 1.
		maxNum = data.price != 0 ? havPoint / data.price : 1;

		//アイテム情報を代入
		var iconObjScr = iconObj.GetComponent<AssetIconLoader>();
		iconObjScr.DownLoadRawImage(iconObj.GetComponent<RawImage>(), data.item1Type, data.item1Id);
		itemName.text = AssetString.GetAssetName( (ASSET_TYPE)data.item1Type, data.item1Id);
		priceText.text = data.price.ToString();

		if( data.limit != 0 ){	// 制限在り
			PossibleValueText.text = data.remaining.ToString();
			remaindNumText.text = data.remaining.ToString();
		} else {				// 制限なし
			PossibleValueText.text = "∞";
			remaindNumText.text = "制限なし";
			remaindSub1Text.SetActive( false );
			remaindSub2Text.SetActive( false );
		}

		haveNumText.text = havPoint.ToString();
		ChangeNeedNumText();

		oneNumText.text = "1";

		// Order matters: CheckNextNum inside CtrlNumPlusButton enables the minus buttons, and
		// CtrlNumMinusButton disables them again afterwards because the starting quantity of 1
		// cannot go lower.
		CtrlButton();
		CtrlNumPlusButton();
		CtrlNumMinusButton();
	}

	private void ChangeNeedNumText() {
		int sum = hundredNum * 100 + tenNum * 10 + oneNum;
		// A zero total comes from clamping to a cap of 0, as when the held points are below the
		// price or no purchases remain. The ones digit is forced back to 1, so the cost is shown
		// for one item.
		if (sum == 0) {
			oneNum = 1;
			sum = 1;
		}

		int need = data.price * sum;
		needNumText.text = need.ToString();

		oneNumText.text = oneNum.ToString();
		tenNumText.text = tenNum.ToString();
		hundredNumText.text = hundredNum.ToString();
	}

	private void CheckNextNum()
	{
		int sum = hundredNum * 100 + tenNum * 10 + oneNum;

		// Picks the cap: the affordable count when it is below the remaining stock or the item is
		// unlimited, otherwise the remaining stock. At the cap the total is split back into
		// digits, so 137 clamped to 8 gives 0, 0, 8, and the plus buttons are disabled.
		if (maxNum < data.remaining || data.limit == 0 ) {
			if (sum >= maxNum) {
				sum = maxNum;

				hundredNum = sum / 100;
				tenNum = (sum - hundredNum * 100) / 10;
				oneNum = sum % 10;

				hundredPlusButton.interactable = false;
				tenPlusButton.interactable = false;
				onePlusButton.interactable = false;
			}
		}
		else {
			if (sum >= data.remaining) {
				sum = data.remaining;

				hundredNum = sum / 100;
				tenNum = (sum - hundredNum * 100) / 10;
				oneNum = sum % 10;

				hundredPlusButton.interactable = false;
				tenPlusButton.interactable = false;
				onePlusButton.interactable = false;
			}
		}

		// Minus buttons are re-enabled after every plus press, whatever the resulting total.
		hundredMinusButton.interactable = true;
		tenMinusButton.interactable = true;
		oneMinusButton.interactable = true;
	}

	private void CheckMinusNum() {
		int sum = hundredNum * 100 + tenNum * 10 + oneNum;

		// At 1 or less no minus step is allowed. Any minus press leaves the total at or below
		// where it was, so plus is re-enabled.
		if (sum <= 1) {
			hundredMinusButton.interactable = false;
			tenMinusButton.interactable = false;
			oneMinusButton.interactable = false;
		}
		hundredPlusButton.interactable = true;
		tenPlusButton.interactable = true;
		onePlusButton.interactable = true;
	}

	private void CtrlNumPlusButton() {
		CheckNextNum();

		hundredPlusButton.OnClickAsObservable().Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk ())
			.Subscribe(_=>
			{
				hundredNum ++;

				// Past 9 hundreds the value saturates at 999 rather than wrapping; CheckNextNum
				// then clamps it to the cap.
				if (hundredNum > 9) {
					hundredNum = 9;

					tenNum = 9;
					oneNum = 9;
				}

				CheckNextNum();
				ChangeNeedNumText();
			})
			.AddTo(this);
		tenPlusButton.OnClickAsObservable().Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk ())
			.Subscribe(_=>
			{
				tenNum ++;

				// Ten tens carry into the hundreds, e.g. 095 becomes 105.
				if (tenNum > 9) {
					hundredNum ++;
					tenNum = 0;
				}

				CheckNextNum();
				ChangeNeedNumText();
			})
			.AddTo(this);
		onePlusButton.OnClickAsObservable().Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk ())
			.Subscribe(_=>
			{
				oneNum ++;

				// A ones carry may ripple into the hundreds, e.g. 099 becomes 100.
				if (oneNum > 9) {
					tenNum ++;
					if (tenNum > 9) {
						hundredNum ++;
						tenNum = 0;
					}
					oneNum = 0;
				}

				CheckNextNum();
				ChangeNeedNumText();
			})
			.AddTo(this);
	}

	private void CtrlNumMinusButton() {
		hundredMinusButton.OnClickAsObservable().Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk ())
			.Subscribe(_=>
			{
				hundredNum --;

				if (hundredNum < 0) {
					hundredNum = 0;
					tenNum = 0;
					oneNum = 1;
				}

				CheckMinusNum();
				ChangeNeedNumText();
			})
			.AddTo(this);
		tenMinusButton.OnClickAsObservable().Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk ())
			.Subscribe(_=>
			{
				tenNum --;

				// Borrows from the hundreds, so 105 becomes 095. With no hundreds the quantity
				// resets to 1, so 5 minus ten becomes 1.
				if (tenNum < 0) {
					if (hundredNum > 0) {
						hundredNum--;
						tenNum = 9;
					}
					else {
						tenNum = 0;
						oneNum = 1;
					}
				}

				CheckMinusNum();
				ChangeNeedNumText();
			})
			.AddTo(this);
		oneMinusButton.OnClickAsObservable().Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk ())
			.Subscribe(_=>
			{
				oneNum --;

				// Borrows through the tens and hundreds: 10 becomes 9 and 100 becomes 99. With
				// every digit at 0, the ones digit becomes 1.
				if (oneNum < 0) {
					if (tenNum > 0 || hundredNum > 0) {
						tenNum--;
						if (tenNum < 0) {
							if (hundredNum > 0) {
								hundredNum--;
								tenNum = 9;
								oneNum = 9;
							}
							else {
								tenNum = 0;
								oneNum = 1;
							}
						}
						else {
							oneNum = 9;
						}
					}
					else {
						oneNum = 1;
					}
				}

				CheckMinusNum();
				ChangeNeedNumText();
			})
			.AddTo(this);

		hundredMinusButton.interactable = false;
		tenMinusButton.interactable = false;
		oneMinusButton.interactable = false;
	}

	private void CtrlButton()
	{
		// ボタン設定
		cancelButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk() )
			.Subscribe(_ =>
			{
				// Cancel plays the close animation and destroys this popup without creating the
				// confirmation popup.
				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim( anim, ()=>
					{
						Destroy(this.gameObject);
					});
			} )
			.AddTo( this );

		okButton.OnClickAsObservable().Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ => {
				// The confirmation popup is created before this one starts closing, while the
				// digits are still current. endAction is handed on so that it runs from there.
				MakeLastCheckPopup();
				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim( anim, ()=>
					{
						Destroy(this.gameObject);
					});
			})
			.AddTo( this );
	}

	private void MakeLastCheckPopup() {
		var obj = Instantiate( lastCheckPopupPre ) as GameObject;
		obj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		int sumNum = hundredNum * 100 + tenNum * 10 + oneNum;
		var comScr = obj.GetComponent<SmileExchangeNum02Popup>();
		comScr.Init( data, sumNum, endAction );
	}
}
