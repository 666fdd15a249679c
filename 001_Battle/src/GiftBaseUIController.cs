/*
 * Shows one gift row. SetData fills the name, message, count badge, expiry and icon from a
 * GiftData, then subscribes the get button for one accepted click. That click sets the parent
 * GiftUIController's shared isReceive flag and asks MypageConnectController to receive the gift
 * for the parent's current page. On success a GiftGetUIController popup appears, and its close
 * callback refreshes the parent list. On failure the parent refreshes at once. In both cases
 * isReceive is cleared only after the refresh, so the parent's other buttons stay blocked until
 * then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GiftBaseUIController : MonoBehaviourCustom {
	public Text nameText;
	public Text messageText;
	public Text limitText;
	public GameObject numObj;
	public Text numText;
	public RawImage iconImage;
	public Button getPresentButton;
	public LimitingDistanceClick getButton;
	/// <summary>
	/// Holds the subscription made by the latest SetData and is disposed on the next SetData, so a
	/// reused row keeps only one active click handler.
	/// </summary>
	private IDisposable getButtonDisposable;

	public GiftData data;
	public GiftUIController ctrlGiftUI;
	public GiftGetUIController ctrlGiftGetUI;

	private IEnumerator Start() {
		while (data == null || ctrlGiftUI == null) {
			yield return 0;
		}
    }

	private string GetDrawNumString(int num) {
		// Counts of 100000 or more show as "99999+", and smaller counts print in full.
		if (num >= 100000) {
			return "99999+";
		}
		return num.ToString();
	}

	public void SetData(GiftData gData) {
		this.data = gData;

		nameText.text = AssetString.GetAssetName(data.type, data.id, 1, true);
		messageText.text = data.message;

		this.numObj.SetActive(false);
		// The count badge appears only for more than one item and never for user icons.
		if(data.num > 1 && data.type != ASSET_TYPE.USER_ICON) {
			this.numObj.SetActive(true);
			this.numText.text = GetDrawNumString(data.num);
		}
		
		// expireTime must match this pattern exactly under the invariant culture or ParseExact
		// throws. A null or empty value leaves limitText unchanged.
		string format = "yyyy-MM-dd HH:mm:ss";
		if (!string.IsNullOrEmpty(data.expireTime)) {
			DateTime expireDatetime = DateTime.ParseExact (this.data.expireTime, format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
            this.limitText.text = "有効期限：" + expireDatetime.ToString ("yyyy.MM.dd HH:mm");
        }

		AssetIconLoader assetIconLoader = iconImage.gameObject.GetComponent<AssetIconLoader>();
		assetIconLoader.DownLoadRawImage(iconImage, (int)data.type, data.id, false);
		
		if(getButtonDisposable != null) {
			getButtonDisposable.Dispose();
		}
		// Creates the click event if it is missing, so the LimitingDistanceClick overload can
		// subscribe to it.
		getButton.OnClick = getButton.OnClick ?? new LimitingDistanceClick.LimitClick();

		// getPresentButton takes priority when assigned, and getButton is used only when it is
		// null.
		if (getPresentButton == null) {
			CtrlGetButton (getButton);
		} else {
			CtrlGetButton (getPresentButton);
		}
	}

	private void CtrlGetButton (Button button) {
		// Clicks are ignored while any receive is running, during multi-touch or while Escape is
		// held. First ends the subscription after one accepted click.
		getButtonDisposable = button.OnClickAsObservable ()
			.Where (_ => !ctrlGiftUI.isReceive && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First ()
			.Subscribe (_ => {
				ctrlGiftUI.isReceive = true;
				MypageConnectController ctrlConnect = MypageObject.Instance.gameObject.GetComponent<MypageConnectController>();
				StartCoroutine(ctrlConnect.GiftReceiveConnect(ctrlGiftUI.nowPage, data.presentId, (success, isOver, recieveText) => {
					if(success) {
						MakeGetGiftPopup(isOver, recieveText, ()=>{
							ctrlGiftUI.UpdateGiftContent();
							ctrlGiftUI.PageTextUpdate();
							ctrlGiftUI.UpdateAllGetButton();
							ctrlGiftUI.isReceive = false;
						});
					}else {
						ctrlGiftUI.UpdateGiftContent();
						ctrlGiftUI.PageTextUpdate();
						ctrlGiftUI.UpdateAllGetButton();
						ctrlGiftUI.isReceive = false;
					}
				}));
			});
	}

	/// <summary>
	/// Uses the same receive flow as the Button overload, driven by the LimitingDistanceClick
	/// event.
	/// </summary>
	private void CtrlGetButton (LimitingDistanceClick button) {
		getButtonDisposable = button.OnClick.AsObservable ()
			.Where (_ => !ctrlGiftUI.isReceive && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First ()
			.Subscribe (_ => {
				ctrlGiftUI.isReceive = true;
				MypageConnectController ctrlConnect = MypageObject.Instance.gameObject.GetComponent<MypageConnectController>();
				StartCoroutine(ctrlConnect.GiftReceiveConnect(ctrlGiftUI.nowPage, data.presentId, (success, isOver, recieveText) => {
					if(success) {
						MakeGetGiftPopup(isOver, recieveText, ()=>{
							ctrlGiftUI.UpdateGiftContent();
							ctrlGiftUI.PageTextUpdate();
							ctrlGiftUI.UpdateAllGetButton();
							ctrlGiftUI.isReceive = false;
						});
					}else {
						ctrlGiftUI.UpdateGiftContent();
						ctrlGiftUI.PageTextUpdate();
						ctrlGiftUI.UpdateAllGetButton();
						ctrlGiftUI.isReceive = false;
					}
				}));
			});
	}

	private void MakeGetGiftPopup(bool isOver, List<string> receiveText, Action endAction) {
		// Instantiates the receive popup under the shared UI canvas, centres it, and passes it the
		// result lines and the end action.
		GameObject popupObj = Instantiate(MypageObject.Instance.ReceivePopup) as GameObject;
        popupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popupObj, Vector3.one);
		popupObj.transform.localPosition = Vector3.zero;
        GiftGetUIController ctrlGet = popupObj.GetComponent<GiftGetUIController>();
		ctrlGet.MakeGetGiftPopup(isOver, receiveText, endAction);
	}
}
