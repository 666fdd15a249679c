/*
 * Switches a shop screen between an item tab and a unit and costume tab. Subscribe is the outside
 * entry point and ignores a request for the category already shown. The two tab buttons call
 * changeShop and changeUnitShop, which switch without that check. The unit tab clears the shared
 * Grid, fetches its goods asynchronously and passes them to UnitShopController only when they
 * arrive. The item tab disables the unit controller and initializes the stamina shop controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class GachaShopController : MonoBehaviour {

	[SerializeField]
	private StaminaShopPopupController ShopController;
	[SerializeField]
	private UnitShopController UnitShopController;

	//ガチャのタブを切り替える
	[SerializeField]
	private List<GameObject> TabActiveObjects;
	[SerializeField]
	private Button ItemShopButton;
	[SerializeField]
	private Button UnitShopButton;
	[SerializeField]
	private GameObject Grid;
	[SerializeField]
	private Text TitleText;

	public enum Category {
		None,
		Shop,
		UnitSkin,
	}
	/// <summary>
	/// Starts as None, so the first Subscribe call always goes ahead whichever category it asks
	/// for.
	/// </summary>
	private GachaShopController.Category currentCategory;

	void Start(){
		ItemShopButton.OnClickAsObservable ()
			.Subscribe (_ => {
				changeShop ();
			});

		UnitShopButton.OnClickAsObservable ()
			.Subscribe (_ => {
				changeUnitShop ();
			});

		Singleton<BackButtonManager>.Instance.SetEvent (this, ShopController.Close);
	}

	public void Subscribe(Category category)
	{
		if (category == currentCategory)
		{
			return;
		}

		currentCategory = category;
		setActiveCategory (category);
		setActiveButton (category);

		TitleText.text = category == Category.Shop ? "アイテムショップ" : "ユニット・衣装ショップ";

		if(category == Category.Shop)
		{
			UnitShopController.Disable ();
			ShopController.Init ();
		}
		else
		{
			// The whole screen stays hidden until the unit goods observable emits, and it is shown
			// again just before the goods are handed over.
			gameObject.SetActive (false);
			UnitShopController.GetUnitShopGoods ()
				.Subscribe (model => {
					gameObject.SetActive(true);
					UnitShopController.Subscribe (model);
				});

			clearGrid();
			ShopController.CtrlButton ();
		}
	}

	//アイテムショップに移動する関数
	private void changeShop() {
		currentCategory = Category.Shop;
		setActiveCategory (currentCategory);
		setActiveButton (currentCategory);
		TitleText.text = "アイテムショップ";
		UnitShopController.Disable ();
		ShopController.Init ();
	}

	//ユニットショップに移動する関数
	private void changeUnitShop() {
		currentCategory = Category.UnitSkin;
		clearGrid ();
		setActiveButton (currentCategory);
		TitleText.text = "ユニット・衣装ショップ";
		UnitShopController.GetUnitShopGoods ()
			.Subscribe (model => {
				// Unlike Subscribe, this path leaves the screen visible and turns on the tab
				// objects only when the goods arrive.
				setActiveCategory(currentCategory);
				UnitShopController.Subscribe (model);
			});
	}

	private void setActiveCategory(Category category) {
		// Tab objects are visible only for UnitSkin; Shop and None both hide them.
		bool frag = category == Category.UnitSkin;
		for (var i = 0; i < TabActiveObjects.Count; i++) {
			TabActiveObjects[i].SetActive(frag);
		}
	}

	private void setActiveButton(Category category) {
		// Each tab shows the button that leads to the other tab, and None hides both buttons.
		ItemShopButton.gameObject.SetActive (category == Category.UnitSkin);
		UnitShopButton.gameObject.SetActive (category == Category.Shop);
	}

	private void clearGrid() {
		var childs = Grid.transform.GetComponentsInChildren<Transform> ();
		for (int i = 0; i < childs.Length; i++) {
			// GetComponentsInChildren also returns the Grid's own Transform, which must be skipped
			// or the Grid itself would be destroyed.
			if (childs [i] == Grid.transform) {
				continue;
			}

			Destroy (childs[i].gameObject);
		}


		RectTransform gridRect = Grid.GetComponent<RectTransform>();
		// Moves the content back to its origin and stops any scrolling, so the next set of entries
		// starts from the beginning.
		gridRect.anchoredPosition = Vector2.zero;

		ScrollRect scrollRect = Grid.transform.parent.GetComponent<ScrollRect>();
		if (scrollRect != null) {
			scrollRect.velocity = Vector2.zero;
		}
	}
}
