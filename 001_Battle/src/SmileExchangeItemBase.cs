/*
 * Sets up one row of the smile exchange list. It fills the name, price, quantity and
 * remaining-count labels from a SmileExchangeGoods entry, loads the row's icons and wires the
 * exchange button. Init must run before SetIconImg or SetSmileIcon, because both read the stored
 * goods. Pressing an enabled button opens a quantity popup; when that popup reports completion,
 * the parent popup's Init is called again with the stored exchange id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
public class SmileExchangeItemBase : MonoBehaviourCustom {
	[SerializeField]
	private Text ticketNameText;	//チケット名称
	[SerializeField]
	private Text priceText;			//価格ラベル
	[SerializeField]
	private Text numText;			//優勝チケット：数
	[SerializeField]
	private Text remaindText;		//残り交換可能数
	[SerializeField]
	private GameObject exchangeLimitObj;	//交換回数制限
	[SerializeField]
	private Text resetTimeText;		//リセット時間
	[SerializeField]
	private LimitingDistanceClick button;
	[SerializeField]
	private GameObject iconObj;
	private SmileExchangePopup ctrlPopup;	//親コントローラー
	private SmileExchangeGoods tdata;	//交換するもの

	[SerializeField]
	private GameObject numSetPopupPre;	//個数選択
	[SerializeField]
	private GameObject smileIconObj;

	private Transform popupParentObject;
	private int smileExchangeId;
	/// <summary>
	/// A limitReset of 0 hides the reset label, and 1, 2 and 3 choose the daily, weekly and monthly
	/// text. Any other value leaves the label unchanged.
	/// </summary>
	private void SetResetLabel(){
		if(tdata.limitReset == 0){
			resetTimeText.gameObject.SetActive(false);
		}else if(tdata.limitReset == 1){
			resetTimeText.text = "毎日リセット";
		}else if(tdata.limitReset == 2){
			resetTimeText.text = "毎週リセット";
		}else if(tdata.limitReset == 3){
			resetTimeText.text = "毎月リセット";
		}
	}
	public void Init(SmileExchangePopup _ctrlPopup, SmileExchangeGoods _tdata, int _sid, Transform popupParent){
		smileExchangeId = _sid;
		tdata = _tdata;
		ctrlPopup = _ctrlPopup;
		ticketNameText.text = AssetString.GetAssetName((ASSET_TYPE)tdata.item1Type,tdata.item1Id,1);
		//ユニットチケットは、ユニット名を追加
		if(tdata.item1Type == 7){//アイテム：ユニットチケット
			ticketNameText.text = CacheManager.UnitMasterData[tdata.item1Id.ToString()].nickname + AssetString.GetAssetName((ASSET_TYPE)tdata.item1Type,tdata.item1Id,1);
		}
		priceText.text = "x" + tdata.price.ToString();
		numText.text = "x" + tdata.item1Value;
		// For example, a limit of 5 with remaining 0 shows 0 in red, and CtrlButton then disables
		// the button.
		if(tdata.limit != 0){	//交換回数制限有り
			remaindText.text = tdata.remaining.ToString();
			SetResetLabel();
			if(tdata.remaining == 0){ //上限まで交換したら文字を赤くする
				remaindText.color = Color.red;
			}
		}else{	//交換回数制限なし
			exchangeLimitObj.SetActive(false);
			resetTimeText.gameObject.SetActive(false);
		}

		// The button state is decided once here, from the smile balance at that moment. It changes
		// only if Init runs again.
		CtrlButton(tdata.id,ticketNameText.text,tdata.item1Value,tdata.price);
		popupParentObject = popupParent;
	}
	public void SetIconImg(){
		AssetIconLoader iconLoader = iconObj.GetComponent<AssetIconLoader>();
		iconLoader.DownLoadRawImage(iconObj.GetComponent<RawImage>(), tdata.item1Type, tdata.item1Id, false);
	}
	public void SetSmileIcon(){
		AssetIconLoader iconLoader = smileIconObj.GetComponent<AssetIconLoader>();
		iconLoader.DownLoadRawImage(smileIconObj.GetComponent<RawImage>(), 51, 1, false);//51:スマイルアセットid
	}
	void CtrlButton(int id,string itemName,int num,int price){
		// The balance defaults to 0 when the user has no smile item record, so any positive price
		// disables the button.
		int smilePt = 0;
		if (Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.VipPoint, (int)VipPoint.Smile) != null) {
			smilePt = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.VipPoint, (int)VipPoint.Smile).num;
		}

		// Both disabling branches return before subscribing, so a disabled row never gets a click
		// handler.
		if(tdata.limit != 0 && tdata.remaining == 0){
			button.Interactible = false;
			return;
		}
		//交換回数が0 or 金額不足で交換不可		
		if(smilePt < price){
			button.Interactible = false;
			return;
		}

		if(button.OnClick == null){
			button.OnClick = new LimitingDistanceClick.LimitClick();
		}
		bool isPushed = false;
		// Clicks pass only while the UI manager allows button presses. smilePt and price are the
		// values captured at setup.
		button.OnClick.AsObservable().Where(_ =>
			!isPushed && Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>{//交換金額が足りていれば交換予定確認
			if(smilePt >= price){
				MakeNumCheckPopup(price);
			}else{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認",
					"スマイルが足りません。",null, true);
			}
		}).AddTo(this);
	}
	private void MakeNumCheckPopup(int price)
	{
		GameObject obj = Instantiate(numSetPopupPre) as GameObject;
		// Falls back to the UI canvas when no popup parent was given.
		if(popupParentObject == null){
			popupParentObject = Singleton<GameUIManager>.Instance.Canvas.transform;
		}
		obj.transform.SetParent(popupParentObject);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		SmileExchangeNum02Popup ctrlPopup = obj.GetComponent<SmileExchangeNum02Popup>();
		// Opens the quantity popup starting at 1. The callback uses the field ctrlPopup, not the
		// local variable of the same name.
		ctrlPopup.Init(tdata,1,()=>{
			this.ctrlPopup.Init(smileExchangeId);
		});
	}
}
