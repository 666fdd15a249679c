/*
 * Fills one reward cell on the battle result screen: the icon is requested through the game
 * manager's icon loader and the count label is set from the item data. The TotalDropItem overload
 * only sets labels. The DimensionGetItemData overload also wires the detail button to a popup
 * chosen by asset type, or disables the button for other types.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Battle
{
	public class BattleResultGetItemIconController : MonoBehaviour {
		public RawImage ItemIcon;
		public Text ItemNum;
		public GameObject Tear;
		public Text TearText;
		public Button DetailPopupBtn;
		
		public void Init(TotalDropItem itemData){
			GameManager gameManager = GMSingleton<GameManager>.Instance;
			gameManager.IconLoader.DownLoadRawImage(ItemIcon, itemData.asset_type_id, itemData.asset_id);
			switch (itemData.asset_type_id) {
				case 7:
					
					// Asset type 7 with an attached extra asset whose type id differs from this
					// item's asset id shows the Tear badge with the extra asset's count and blanks
					// the normal count.
					if (itemData.addAssetsItem != null && itemData.addAssetsItem.asset_type_id != itemData.asset_id) {
						Tear.SetActive(true);
						ItemNum.text = string.Empty;
						TearText.text = itemData.addAssetsItem.asset_count.ToString();
					} else {
						ItemNum.text = "×" + itemData.asset_count.ToString();
					}
					break;
				default:
					ItemNum.text = "×" + itemData.asset_count.ToString();
					break;
			}
		}
		
		public void Init(DimensionGetItemData itemData){
			GameManager gameManager = GMSingleton<GameManager>.Instance;
			gameManager.IconLoader.DownLoadRawImage(ItemIcon, itemData.asset_type_id, itemData.asset_id);
			ItemNum.text = "×" + itemData.asset_count.ToString();
			
			// Only these five asset types get a detail popup, and the handler below switches on
			// the same values, so adding a type means editing both.
			if (itemData.asset_type_id == 3 || itemData.asset_type_id == 4 || itemData.asset_type_id == 9 || itemData.asset_type_id == 12 || itemData.asset_type_id == 16) {
				// Clicks with two or more touches, or while Escape is held, are filtered out;
				// AddTo ends the subscription when this component is destroyed.
				DetailPopupBtn.OnClickAsObservable()
					.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					.Subscribe(_ => {
						switch (itemData.asset_type_id) {
							case 3:
								Singleton<BattleResultObject>.Instance.RunePopup.OpenRunePopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform, itemData.asset_id);
								break;
							case 4:
								Singleton<BattleResultObject>.Instance.AccePopup.OpenAccePop(Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform, itemData.asset_id);
								break;
							case 9:
								Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleResultObject>.Instance.EventItemPopup, Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform);
								break;
							case 12:
								SetWeaponDetail(itemData.asset_id);
								break;
							case 16:
								GameObject itemPop = Instantiate(Singleton<BattleResultObject>.Instance.AwakeItemPopup);
								itemPop.transform.SetParent(Singleton<BattleResultObject>.Instance.resultPopupCanvas.transform);
								Singleton<GameUIManager>.Instance.InitRectTransform(itemPop, Vector3.one);
								itemPop.GetComponent<AwakeItemPopup>().SetData(itemData.asset_id);
								break;
						}
					})
					.AddTo(this);
			} else {
				DetailPopupBtn.enabled = false;
			}
		}
		
		/// <summary>
		/// Spawns the weapon detail popup as a sibling of ResultBase and fills it from the cached
		/// weapon master entry keyed by the id's string form.
		/// </summary>
		private void SetWeaponDetail(int id) {
			GameObject detailPop = Instantiate(Singleton<BattleResultObject>.Instance.WeaponDetail);
			detailPop.transform.SetParent(Singleton<BattleResultObject>.Instance.ResultBase.transform.parent);
			Singleton<GameUIManager>.Instance.InitRectTransform(detailPop, Vector3.one);
			WeaponDetailPopupController detailCtrlPopup = detailPop.GetComponent<WeaponDetailPopupController>();
			detailCtrlPopup.InitResultWeapon(CacheManager.WeaponMasterData[id.ToString()]);
		}
	}
}
