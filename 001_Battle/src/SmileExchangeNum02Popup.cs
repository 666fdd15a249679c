/*
 * Confirms an exchange: shows the total reward amount and the points before and after, then on OK
 * sends the exchange request and shows the server's message. The OK and cancel handlers both
 * remove the back-button event registered in CtrlButton before closing. ExchangeSmileItem closes
 * this popup once the request ends, whether or not it succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SmileExchangeNum02Popup : MonoBehaviourCustom
{
	[SerializeField] Text itemNameText;
	[SerializeField] Text itemNumText;
	[SerializeField] Text beforeHaveNumText;
	[SerializeField] Text afterHaveNumText;
	[SerializeField] GameObject iconObj;
	[SerializeField] Button okButton;
	[SerializeField] Button cancelButton;
	[SerializeField] Animator anim;
	[SerializeField] GameObject smileIconObj01;
	[SerializeField] GameObject smileIconObj02;

	private SmileExchangeGoods data = null;
	private Action endAction = null;

	public void Init(SmileExchangeGoods _data, int itemNum, Action _endAction)
	{
		data = _data;
		endAction = _endAction;

		//アイテム情報を代入
		var iconObjScr = iconObj.GetComponent<AssetIconLoader>();
		iconObjScr.DownLoadRawImage(iconObj.GetComponent<RawImage>(), data.item1Type, data.item1Id);
		itemNameText.text = AssetString.GetAssetName((ASSET_TYPE)_data.item1Type, _data.item1Id);
		// The amount shown is the chosen quantity times the first reward slot's value, e.g. 8
		// exchanges of a 5-item reward shows 40.
		itemNumText.text = ( itemNum * data.item1Value ).ToString() + "個";

		//必要数値情報を代入
		int havePoint = 0;
		if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.VipPoint, 21) != null) havePoint = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.VipPoint, 21).num;
		beforeHaveNumText.text = havePoint.ToString();
		// Points left after paying: 250 held, price 30 and quantity 8 leave 10.
		int needNum = havePoint - _data.price * itemNum;
		afterHaveNumText.text = needNum.ToString();

		//ボタン設定
		CtrlButton(itemNum);

		SetSmileIcon();
	}

	public void SetSmileIcon()
	{
		var comScr = smileIconObj01.GetComponent<AssetIconLoader>();
		comScr.DownLoadRawImage(smileIconObj01.GetComponent<RawImage>(), 51, 1);
		comScr = smileIconObj02.GetComponent<AssetIconLoader>();
		comScr.DownLoadRawImage(smileIconObj02.GetComponent<RawImage>(), 51, 1);
	}

	private void CtrlButton(int itemNum)
	{
		// ボタン設定
        #region 【Android】戻るボタンが押された時の処理を指定する
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
            {
                Destroy(this.gameObject);
            });
        });
        #endregion

		cancelButton.OnClickAsObservable().Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
                #region 【Android】戻るボタンが押された時の処理を削除
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                #endregion

				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim( anim, ()=>
					{
						Destroy(this.gameObject);
					});
			} )
			.AddTo( this );

		okButton.OnClickAsObservable().Where(_=> Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ => {
                #region 【Android】戻るボタンが押された時の処理を削除
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                #endregion

				// The success callback runs only when the request has no error; the second
				// callback always runs afterwards and closes this popup.
				StartCoroutine( ExchangeSmileItem( data.id, itemNum, (string message) => { MakeResultPopup(message); }, ()=>
				                                  {
					Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim( anim, ()=>
						{
							Destroy(this.gameObject);
						});
				}) );
			} )
			.AddTo( this );
	}

	/// <summary>
	/// The endAction parameter here is the closing lambda from CtrlButton and hides the field of
	/// the same name, which MakeResultPopup uses instead.
	/// </summary>
	private IEnumerator ExchangeSmileItem(int id, int num, Action<string> successAction, Action endAction) {
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Connect );
		
		Dictionary<string,string> queryParams = new Dictionary<string, string>();
		queryParams.Add ("exchange_id", id.ToString());
		queryParams.Add ("num", num.ToString());
		using (var response = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/shop/smiles/exchange", queryParams))
		{
			// Polls once per frame until the download finishes.
			while( !response.IsDone ) { yield return 0; }
			if( response.Error == null )
			{
				successAction(
					response.JsonData["data"]["message"].ToString()
					);
			}
		}
		
		// Reached on success and on error alike, so the loading window is removed either way.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		if( endAction != null ) {
			endAction();
		}
	}

	private void MakeResultPopup(string message) {
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("交換完了", message, ()=>
		                                                               {
			// The result popup's button runs the endAction passed into Init. The popup is given
			// this popup's parent transform rather than this object, which is destroyed once the
			// request ends.
			endAction();
		}, true, this.gameObject.transform.parent);
	}
}
