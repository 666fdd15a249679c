/*
 * Shows what a set product contains. Init fills in the name, description and icon, writes five
 * item lines as asset name × quantity, and then wires the close button. A close click hands the
 * animator to the popup manager with a callback that destroys the popup.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ShopSetPopupController : MonoBehaviourCustom
{
	[SerializeField]
	private Text setNameText;

	[SerializeField]
	private Text item1Text;
	[SerializeField]
	private Text item2Text;
	[SerializeField]
	private Text item3Text;
	[SerializeField]
	private Text item4Text;
	[SerializeField]
	private Text item5Text;

	[SerializeField]
	private Text descriptionText;

	[SerializeField]
	private RawImage iconImg;


	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Animator anim;

	public void Init(ItemShopGoods goodsData)
	{
		setNameText.text = goodsData.itemName;
		descriptionText.text = goodsData.description;

		//アイコン
		AssetIconLoader ctrl = iconImg.gameObject.GetComponent<AssetIconLoader>();
		ctrl.DownLoadRawImage( iconImg, 50, goodsData.id, false );

		// All five lines are built the same way from slot fields 1 to 5, casting the stored asset
		// type to ASSET_TYPE. Every line is written whether or not its slot holds an item.
		item1Text.text = AssetString.GetAssetName( (ASSET_TYPE)goodsData.assetType1, goodsData.item1Id, 0, true ) + "×" + goodsData.item1Value;
		item2Text.text = AssetString.GetAssetName( (ASSET_TYPE)goodsData.assetType2, goodsData.item2Id, 0, true ) + "×" + goodsData.item2Value;
		item3Text.text = AssetString.GetAssetName( (ASSET_TYPE)goodsData.assetType3, goodsData.item3Id, 0, true ) + "×" + goodsData.item3Value;
		item4Text.text = AssetString.GetAssetName( (ASSET_TYPE)goodsData.assetType4, goodsData.item4Id, 0, true ) + "×" + goodsData.item4Value;
		item5Text.text = AssetString.GetAssetName( (ASSET_TYPE)goodsData.assetType5, goodsData.item5Id, 0, true ) + "×" + goodsData.item5Value;

		CtrlCloseButton();
	}


	private void CtrlCloseButton()
	{
		// There is no First() here, so every click before destruction asks the popup manager to
		// close again.
		closeButton.OnClickAsObservable()
			.Subscribe( _ => Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim( anim,() => Close() ) )
			.AddTo( this );
	}

	private void Close()
	{
		Destroy( gameObject );
	}
}
