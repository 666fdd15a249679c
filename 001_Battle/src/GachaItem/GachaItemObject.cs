/*
 * Holds the UI parts and asset type and id for one dropped asset on a gacha result screen, and
 * connects its detail button to a popup for that asset type. SetDetailPopBtn reads the normal
 * result controller and GuildSetDetailPopBtn reads guildController; the two methods otherwise
 * differ only in how they open the weapon popup. MyAssetType, MyAssetID and the matching
 * controller must be set before either method is called. Clicks are ignored until the controller
 * reports isAllProductionEnd, while two or more touches are down, or while Escape is held. UniRx
 * AddTo ties each subscription to this object, so they are disposed when it is destroyed.
 */
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace GachaItem
{
	public class GachaItemObject : MonoBehaviour {
		#region UI

		public RawImage DropItem;
		public GameObject DropItemRoot; 
		public GameObject Engram; 
		public GameObject Tear;
		public Text TearText; 
		public Button DetailPopupBtn; 
		public Text NumText; 

		#endregion
		public int MyAssetType;
		public int MyAssetID;
		public int MyAddAssetType;
		public int MyAddAssetID;
		/// <summary>
		/// SetDetailPopBtn reads only controller and GuildSetDetailPopBtn reads only
		/// guildController, so just the one matching the method being called has to be assigned.
		/// </summary>
		public GachaItemResultController controller;
		public Guild.GuildTreasureResultController guildController;

		/// <summary>
		/// Only rune, accessory, kizuna, item, player icon and guild weapon types get a clickable
		/// detail button.
		/// </summary>
		public void SetDetailPopBtn(){
			// ドロップした素材の詳細見れるようにする
			if ( MyAssetType == (int)TYPE.RUNE ||  MyAssetType == (int)TYPE.ACCESSORY 
				|| MyAssetType == (int)TYPE.KIZUNA ||MyAssetType == (int)TYPE.ITEM || MyAssetType == (int)TYPE.PLAYERICON || MyAssetType == (int)TYPE.GUILDWEAPONS) {
				// The filter drops clicks until every result animation has ended, during
				// multi-touch, and while Escape is held.
				DetailPopupBtn.OnClickAsObservable()
				.Where(_ => controller.isAllProductionEnd && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
					.Subscribe (_ => { // 各素材のprefabを代入
						switch (MyAssetType) {
						case (int)TYPE.NONE: 

							break;

						case (int)TYPE.ITEM: 
							// Item popup: it is placed under the result controller and filled from
							// itemData, which is indexed by MyAssetID.
							GameObject iPop = Instantiate (controller.ItemPopup) as GameObject;
							iPop.GetComponent<RectTransform> ().SetParent (controller.gameObject.transform);
							Singleton<GameUIManager>.Instance.InitRectTransform (iPop, Vector3.one);
								iPop.GetComponent<IconPopup> ().titleText.text = Singleton<GameDataManager>.Instance.itemData.itemData [MyAssetID].name;
								iPop.GetComponent<IconPopup> ().detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData [MyAssetID].comment;
								// The icon id is zero-padded to four digits, so id 12 loads
								// "/Image/icon/Item/ci0012_tex".
								iPop.GetComponent<IconPopup> ().iconLoader.Load( string.Format ("/Image/icon/Item/ci{0:D4}_tex", MyAssetID));
							// OK button: disables the back button, removes the last back event,
							// and once the close animation sets PopupFlag to false it enables the
							// back button again and destroys the popup.
							iPop.GetComponent<IconPopup> ().positiveBtn.OnClickAsObservable ()
							.Subscribe (b => {
									Singleton<BackButtonManager>.Instance.SetEneble(false);
									Singleton<BackButtonManager>.Instance.DeleteLastEvent();
									iPop.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
										Singleton<BackButtonManager>.Instance.SetEneble(true);
										Destroy(iPop);
									});
							})
							.AddTo (this);
							// Registers the same close as the back-button action; unlike the OK
							// path, this one does not remove the last back event itself.
							Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
								Singleton<BackButtonManager>.Instance.SetEneble(false);
								iPop.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
									Singleton<BackButtonManager>.Instance.SetEneble(true);
									Destroy(iPop);
								});
							});
							break;

						case (int)TYPE.RUNE: 
							// Rune and accessory popups are opened by helpers given the prefab,
							// the parent and the asset id.
							RuneExtension.OpenRunePopup (controller.RunePopup, controller.gameObject.transform, MyAssetID);
							break;

						case (int)TYPE.ACCESSORY: 
							AccessoryExtension.OpenAccePop (controller.AccePopup, controller.gameObject.transform, MyAssetID);
							break;

						case (int)TYPE.ZENY: 
							break;

						case (int)TYPE.SOSHE: 
						
							break;

						case (int)TYPE.KIZUNA: 
							// The kizuna popup is opened with no asset id.
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(controller.EventItemPopup, controller.gameObject.transform);
							break;

						case (int)TYPE.MEDAL: 

							break;

						case (int)TYPE.SOURCE: 

							break;

						case (int)TYPE.PLAYERICON:
						// Player icon popup: name and comment come from IconsMasterData, which is
						// keyed by the id as a string.
						GameObject uPop = Instantiate (controller.UserIconPopup) as GameObject;
						uPop.GetComponent<RectTransform> ().SetParent (controller.gameObject.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform (uPop, Vector3.one);
							uPop.GetComponent<PlayerIconPopup> ().titleText.text = CacheManager.IconsMasterData [MyAssetID.ToString ()].name;
							uPop.GetComponent<PlayerIconPopup> ().detailText.text = CacheManager.IconsMasterData [MyAssetID.ToString ()].comment;
							// The same four-digit padding applies, so id 7 loads "pe0007_tex" from
							// the User2 folder.
							uPop.GetComponent<PlayerIconPopup>().iconLoader.Load( string.Format ("/Image/icon/User2/pe{0:D4}_tex", MyAssetID));
							uPop.GetComponent<PlayerIconPopup> ().positiveBtn.OnClickAsObservable ()
							.Subscribe( c => { Singleton<BackButtonManager>.Instance.SetEneble(false);
												Singleton<BackButtonManager>.Instance.DeleteLastEvent();
												uPop.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
													Singleton<BackButtonManager>.Instance.SetEneble(true);
													Destroy(uPop);
												});})
							.AddTo (this);
							// The back-button close is registered with SE_NAME.OK_SMALL as an
							// extra argument, which the item case does not pass.
							Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
								Singleton<BackButtonManager>.Instance.SetEneble(false);
								uPop.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
									Singleton<BackButtonManager>.Instance.SetEneble(true);
									Destroy(uPop);
								});
							}, SE_NAME.OK_SMALL);
							break;
						

						case (int)TYPE.UNIT: 

							break;
							case (int)TYPE.GUILDWEAPONS:
							// Guild weapons open the popup built from controller.WeaponDetail.
							SetGachaWeaponDetail(MyAssetID);
							break;

						default: 
							break;
						}
				})
				.AddTo (this);
			} else {
				// Disabling the Button component keeps the detail button from reacting to clicks
				// at all.
				DetailPopupBtn.enabled = false;
			}
		}		
		/// <summary>
		/// Guild result version: the same filter and switch, but it reads
		/// guildController.isAllProductionEnd and the guild controller's prefabs and parent.
		/// </summary>
		public void GuildSetDetailPopBtn(){
			// ドロップした素材の詳細見れるようにする
			if (MyAssetType == (int)TYPE.RUNE ||  MyAssetType == (int)TYPE.ACCESSORY 
				|| MyAssetType == (int)TYPE.KIZUNA ||MyAssetType == (int)TYPE.ITEM || MyAssetType == (int)TYPE.PLAYERICON 
				|| MyAssetType == (int)TYPE.GUILDWEAPONS) {
				// The click filter matches SetDetailPopBtn, but it checks the guild controller's
				// production flag.
				DetailPopupBtn.OnClickAsObservable()
				.Where(_ => guildController.isAllProductionEnd && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
					.Subscribe (_ => { // 各素材のprefabを代入
						switch (MyAssetType) {
						case (int)TYPE.NONE: 

							break;

						case (int)TYPE.ITEM: 
							GameObject iPop = Instantiate (guildController.ItemPopup) as GameObject;
							iPop.GetComponent<RectTransform> ().SetParent (guildController.gameObject.transform);
							Singleton<GameUIManager>.Instance.InitRectTransform (iPop, Vector3.one);
							iPop.GetComponent<IconPopup> ().titleText.text = Singleton<GameDataManager>.Instance.itemData.itemData [MyAssetID].name;
							iPop.GetComponent<IconPopup> ().detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData [MyAssetID].comment;
							iPop.GetComponent<IconPopup> ().iconLoader.Load( string.Format ("/Image/icon/Item/ci{0:D4}_tex", MyAssetID));
							iPop.GetComponent<IconPopup> ().positiveBtn.OnClickAsObservable ()
							.Subscribe (b => {
									Singleton<BackButtonManager>.Instance.SetEneble(false);
									Singleton<BackButtonManager>.Instance.DeleteLastEvent();
									iPop.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
										Singleton<BackButtonManager>.Instance.SetEneble(true);
										Destroy(iPop);
									});
							})
							.AddTo (this);
							Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
								Singleton<BackButtonManager>.Instance.SetEneble(false);
								iPop.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
									Singleton<BackButtonManager>.Instance.SetEneble(true);
									Destroy(iPop);
								});
							});
							break;

						case (int)TYPE.RUNE: 
							RuneExtension.OpenRunePopup (guildController.RunePopup, guildController.gameObject.transform, MyAssetID);
							break;

						case (int)TYPE.ACCESSORY: 
							AccessoryExtension.OpenAccePop (guildController.AccePopup, guildController.gameObject.transform, MyAssetID);
							break;

						case (int)TYPE.ZENY: 
							break;

						case (int)TYPE.SOSHE: 

							break;

						case (int)TYPE.KIZUNA: 
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(guildController.EventItemPopup, guildController.gameObject.transform);
							break;

						case (int)TYPE.MEDAL: 

							break;

						case (int)TYPE.SOURCE: 

							break;

						case (int)TYPE.PLAYERICON: 
						GameObject uPop = Instantiate (guildController.UserIconPopup) as GameObject;
						uPop.GetComponent<RectTransform> ().SetParent (guildController.gameObject.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform (uPop, Vector3.one);
							uPop.GetComponent<PlayerIconPopup>().titleText.text = CacheManager.IconsMasterData[ MyAssetID.ToString ()].name;
							uPop.GetComponent<PlayerIconPopup>().detailText.text = CacheManager.IconsMasterData[ MyAssetID.ToString ()].comment;
							uPop.GetComponent<PlayerIconPopup>().iconLoader.Load( string.Format ("/Image/icon/User2/pe{0:D4}_tex", MyAssetID));
							uPop.GetComponent<PlayerIconPopup> ().positiveBtn.OnClickAsObservable ()
							.Subscribe( c => { Singleton<BackButtonManager>.Instance.SetEneble(false);
												Singleton<BackButtonManager>.Instance.DeleteLastEvent();
												uPop.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
													Singleton<BackButtonManager>.Instance.SetEneble(true);
													Destroy(uPop);
												});})
							.AddTo (this);
							Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
								Singleton<BackButtonManager>.Instance.SetEneble(false);
								uPop.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
									Singleton<BackButtonManager>.Instance.SetEneble(true);
									Destroy(uPop);
								});
							}, SE_NAME.OK_SMALL);
							break;

						case (int)TYPE.UNIT: 

							break;

						case (int)TYPE.GUILDWEAPONS:
							// Uses SetWeaponDetail, which takes its prefab from guildController.
							SetWeaponDetail(MyAssetID);
							break;

						default: 
							break;
						}
				})
				.AddTo (this);
			} else {
				DetailPopupBtn.enabled = false;
			}
		}		
		/// <summary>
		/// Unlike the other popups, the weapon detail goes under the canvas content layer, not the
		/// result controller, and is filled from WeaponMasterData keyed by the id string.
		/// </summary>
		private void SetWeaponDetail(int id) {
			GameObject wPop = Instantiate (guildController.WeaponDetail) as GameObject;
			wPop.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController> ().contentLayer.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform (wPop, Vector3.one);
			WeaponDetailPopupController ctrl = wPop.GetComponent<WeaponDetailPopupController>();

			ctrl.InitResultWeapon (CacheManager.WeaponMasterData[id.ToString()]);

		}
		/// <summary>
		/// Same as SetWeaponDetail but takes the prefab from the normal result controller.
		/// </summary>
		private void SetGachaWeaponDetail(int id) {
			GameObject wPop = Instantiate (controller.WeaponDetail) as GameObject;
			wPop.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController> ().contentLayer.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform (wPop, Vector3.one);
			WeaponDetailPopupController ctrl = wPop.GetComponent<WeaponDetailPopupController>();

			ctrl.InitResultWeapon (CacheManager.WeaponMasterData[id.ToString()]);

		}
	}
}
