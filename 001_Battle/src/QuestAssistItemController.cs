/*
 * Manages the battle screen's assist item slots: auto battle, item drop and exp drop, each shown
 * as a button or, once an item is set, as an icon. Awake shows or hides each button from the
 * server config's solo or multi flags. Start wires click streams: the auto-battle button opens a
 * use-confirmation popup, the drop and exp buttons open a list-select popup, and a click on an
 * icon clears that slot's item. Confirming with stock calls SetUseItemState or
 * SetUseAssistItemState, which swap button for icon and record the item id; with no stock a popup
 * offers the item shop. SetLockItemFlag applies an integer lock level that hides or restores
 * slots, clears ids and rebuilds any open list popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class QuestAssistItemController : Singleton<QuestAssistItemController>
{
	/// <summary>
	/// Runs in Awake, before any Start, so buttons turned off by the server config are already
	/// hidden when Start subscribes to their clicks.
	/// </summary>
	private void Awake()
	{
		this.SetActiveButton();
	}

	private void Start()
	{
		this.SetAssistButton();
	}

	/// <summary>
	/// Each of the three buttons is optional and a null reference is skipped. Only isSolo picks the
	/// solo or multi set of config flags, so it must hold its final value by Awake, since this runs
	/// just once.
	/// </summary>
	private void SetActiveButton()
	{
		if (!this.isSolo)
		{
			if (this.AddJobButton != null)
			{
				this.AddJobButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isMultiAutoActive);
			}
			if (this.AddItemButton != null)
			{
				this.AddItemButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isMultiDropActive);
			}
			if (this.AddSoulButton != null)
			{
				this.AddSoulButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isMultiExpActive);
			}
		}
		else
		{
			if (this.AddJobButton != null)
			{
				this.AddJobButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isSoloAutoActive);
			}
			if (this.AddItemButton != null)
			{
				this.AddItemButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isSoloDropActive);
			}
			if (this.AddSoulButton != null)
			{
				this.AddSoulButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isSoloExpActive);
			}
		}
	}

	private void SetAssistButton()
	{
		// detail is declared outside the click handlers and set inside them at click time, so the
		// text uses the item name as it stands when the button is pressed.
		string detail;
		string title = "補助アイテム使用確認";
		if (this.AddJobButton != null)
		{
			// Clicks pass only with fewer than two touches and Escape not held. First followed by
			// Repeat takes one click and then subscribes again, so the handler runs on every click
			// that passes.
			this.AddJobButton.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Repeat<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
			{
				// A true result from CheckPlayerReady stops every assist action; the same check
				// opens each click handler below.
				if (new LobbyString().CheckPlayerReady(null))
				{
					return;
				}
				// Nothing happens while an auto-battle item is already set; that item is cancelled
				// through AddJobIcon instead.
				if (this.IsUseAutoBattleItem)
				{
					return;
				}
				// The item data is looked up with the AUTO_BATTLE enum value cast to int as the
				// key.
				ItemData itemData = Singleton<GameDataManager>.Instance.itemData.itemData[(int)ItemType.AUTO_BATTLE];
				detail = itemData.name + "を1個消費することで\n次のバトル中に\nオートバトルを使用可能にします。";
				this.CreateAssistPopup(title, detail, ItemType.AUTO_BATTLE, itemData, null);
			});
		}
		// A click on the icon of an active auto-battle item cancels it and shows the button again;
		// with no item set the click does nothing.
		if (this.AddJobIcon != null)
		{
			this.AddJobIcon.GetComponent<Button>().OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Repeat<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
			{
				if (new LobbyString().CheckPlayerReady(null))
				{
					return;
				}
				if (this.IsUseAutoBattleItem)
				{
					this.SetUseItemState(ItemType.AUTO_BATTLE, false);
				}
			});
		}
		if (this.AddItemButton != null)
		{
			this.AddItemButton.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Repeat<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
			{
				if (new LobbyString().CheckPlayerReady(null))
				{
					return;
				}
				// A nonzero DropItemItemId means a drop item is already chosen, so no list opens.
				if (this.DropItemItemId != 0)
				{
					return;
				}
				// The popup is kept in AssistPopup so the next InstanceItemDropPopup call can
				// destroy it and SetLockItemFlag can rebuild its list.
				this.AssistPopup = this.InstanceItemDropPopup(ItemCategory.ItemDrop);
			});
		}
		if (this.AddItemIcon != null)
		{
			this.AddItemIcon.GetComponent<Button>().OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Repeat<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
			{
				if (new LobbyString().CheckPlayerReady(null))
				{
					return;
				}
				// Clears the chosen drop item through SetUseAssistItemState with isUse false,
				// which shows the button again and sets the id to 0.
				if (this.DropItemItemId != 0)
				{
					this.SetUseAssistItemState(this.DropItemItemId, false);
				}
			});
		}
		if (this.AddSoulButton != null)
		{
			this.AddSoulButton.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Repeat<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
			{
				if (new LobbyString().CheckPlayerReady(null))
				{
					return;
				}
				// Same rule as the drop button: no list opens while an exp item is set.
				if (this.SoulDropItemId != 0)
				{
					return;
				}
				this.AssistPopup = this.InstanceItemDropPopup(ItemCategory.ExpDrop);
			});
		}
		if (this.AddSoulIcon != null)
		{
			this.AddSoulIcon.GetComponent<Button>().OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Repeat<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
			{
				if (new LobbyString().CheckPlayerReady(null))
				{
					return;
				}
				if (this.SoulDropItemId != 0)
				{
					// Clears the exp item the same way, by the id stored in SoulDropItemId.
					this.SetUseAssistItemState(this.SoulDropItemId, false);
				}
			});
		}
	}

	/// <summary>
	/// Builds a use-confirmation popup for one of four item types, each mapped to a category for
	/// the stock lookup. Any other type leaves userItemData null, so the count shows 0 and
	/// confirming leads to the no-item popup. The stock entry is looked up once here and captured
	/// by the handlers below.
	/// </summary>
	public void CreateAssistPopup(string title, string detail, ItemType type, ItemData data, Action EndAction = null)
	{
		this.UsePopup = UnityEngine.Object.Instantiate<GameObject>(this.AddItemUsePopupPre);
		// The popup is parented under the game UI canvas, then InitRectTransform sets its layout
		// at scale one.
		this.UsePopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(this.UsePopup, Vector3.one);
		this.UseCom = this.UsePopup.GetComponent<PopupObjects>();
		UserItemData userItemData = null;
		if (type == ItemType.AUTO_BATTLE)
		{
			userItemData = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.AutoBsttle, (int)type);
		}
		else if (type == ItemType.ITEM_DROP)
		{
			userItemData = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.ItemDrop, (int)type);
		}
		else if (type == ItemType.SOUL_DROP)
		{
			userItemData = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.ExpDrop, (int)type);
		}
		else if (type == ItemType.ITEM_DROP_FIVEFOLD)
		{
			userItemData = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.ItemDrop, (int)type);
		}
		if (userItemData != null)
		{
			this.UseCom.numText.text = userItemData.num.ToString();
		}
		else
		{
			this.UseCom.numText.text = "0";
		}
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.UseCom.rawImage, 2, data.id, false);
		// First without Repeat handles only the first click that passes, since the popup is
		// destroyed once it closes.
		this.UseCom.positiveBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
		{
			// Back input is switched off while the close animation plays and switched on again in
			// the callback.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// EndAction runs before the close animation and only with stock above zero; with num 0
			// it is skipped and the no-item popup follows instead.
			if (EndAction != null && userItemData != null && userItemData.num > 0)
			{
				EndAction();
			}
			// The remaining steps run in the WaitBooleanEndEvent callback for PopupFlag false, so
			// the popup is destroyed only at that point.
			this.UseCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				// Removes the back-button event that SetEvent registers at the end of this method.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				if (userItemData != null && userItemData.num > 0)
				{
					if (EndAction != null)
					{
						// When an EndAction was given, one more back-button event is removed than
						// on the path without it.
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					}
					MonoBehaviourCustom.Destroy(this.UsePopup);
					this.UsePopup = null;
					// Marks the item as in use. SetUseItemState acts only on AUTO_BATTLE, so
					// confirming any other type changes no slot.
					this.SetUseItemState(type, true);
				}
				else
				{
					MonoBehaviourCustom.Destroy(this.UsePopup);
					this.UsePopup = null;
					// With no stock, confirming names the item in the no-item popup.
					this.CreateNoItemPopup(data.name);
				}
			});
		});
		// Cancel closes and destroys the popup without using the item.
		this.UseCom.negativeBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			this.UseCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(this.UsePopup);
				this.UsePopup = null;
			});
		});
		this.UseCom.titleText.text = title;
		this.UseCom.detailText.text = detail;
		// The back button closes the popup like cancel, but this path calls no DeleteLastEvent;
		// the second delegate passed to SetEvent is empty.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			this.UseCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(this.UsePopup);
				this.UsePopup = null;
			});
		}, delegate
		{
		});
	}

	/// <summary>
	/// Same flow as CreateAssistPopup, but stock is looked up by the item's own category_id and id.
	/// A confirmed use goes to SetUseAssistItemState with data.id, so this works for any drop or
	/// exp item chosen by id.
	/// </summary>
	public void InstanceAssistPopup(string title, string detail, ItemData data, Action EndAction = null)
	{
		this.UsePopup = UnityEngine.Object.Instantiate<GameObject>(this.AddItemUsePopupPre);
		this.UsePopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(this.UsePopup, Vector3.one);
		this.UseCom = this.UsePopup.GetComponent<PopupObjects>();
		UserItemData userItemData = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData((ItemCategory)data.category_id, data.id);
		if (userItemData != null)
		{
			this.UseCom.numText.text = userItemData.num.ToString();
		}
		else
		{
			this.UseCom.numText.text = "0";
		}
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.UseCom.rawImage, 2, data.id, false);
		this.UseCom.positiveBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			if (EndAction != null && userItemData != null && userItemData.num > 0)
			{
				EndAction();
			}
			this.UseCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				if (userItemData != null && userItemData.num > 0)
				{
					if (EndAction != null)
					{
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					}
					MonoBehaviourCustom.Destroy(this.UsePopup);
					this.UsePopup = null;
					// Swaps the drop or exp slot from button to icon and stores data.id, based on
					// the item's category.
					this.SetUseAssistItemState(data.id, true);
				}
				else
				{
					MonoBehaviourCustom.Destroy(this.UsePopup);
					this.UsePopup = null;
					this.CreateNoItemPopup(data.name);
				}
			});
		});
		this.UseCom.negativeBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			this.UseCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(this.UsePopup);
				this.UsePopup = null;
			});
		});
		this.UseCom.titleText.text = title;
		this.UseCom.detailText.text = detail;
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			this.UseCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(this.UsePopup);
				this.UsePopup = null;
			});
		}, delegate
		{
		});
	}

	/// <summary>
	/// Only one list popup exists at a time: any earlier AssistPopup is destroyed first. The
	/// category sets one mode flag on the list controller. This class calls it only with ItemDrop
	/// and ExpDrop, so the AutoBsttle branch is not reached from here.
	/// </summary>
	private GameObject InstanceItemDropPopup(ItemCategory category)
	{
		if (this.AssistPopup != null)
		{
			MonoBehaviourCustom.Destroy(this.AssistPopup);
			this.AssistPopup = null;
		}
		GameObject popup = UnityEngine.Object.Instantiate<GameObject>(this.DropItemPopupPre);
		popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
		PopupItemListSelectController itemListSelect = popup.GetComponent<PopupItemListSelectController>();
		if (category == ItemCategory.AutoBsttle)
		{
			itemListSelect.isAuto = true;
		}
		else if (category == ItemCategory.ExpDrop)
		{
			itemListSelect.isExp = true;
		}
		else if (category == ItemCategory.ItemDrop)
		{
			itemListSelect.isItemDrop = true;
		}
		// The current lock level is copied in; SetLockItemFlag copies later changes to a popup
		// that is still open.
		itemListSelect.LockItemFlag = this.LockItemFlag;
		return popup;
	}

	/// <summary>
	/// Loaded by name from Resources. Positive closes the popup and then opens the item shop;
	/// negative and back only close it.
	/// </summary>
	private void CreateNoItemPopup(string itemName)
	{
		GameObject popup = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Popup02Medium"));
		popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
		PopupObjects PopupObjects = popup.GetComponent<PopupObjects>();
		PopupObjects.positiveBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			PopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(popup);
				// popup is the captured local, so setting it to null affects only these handlers.
				popup = null;
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeItemShopPopup();
			});
		});
		PopupObjects.negativeBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First<UniRx.Unit>().Subscribe(delegate(UniRx.Unit _)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			PopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(popup);
				popup = null;
			});
		});
		PopupObjects.titleText.text = "確認";
		PopupObjects.detailText.text = itemName + "を所持していません。\n\nアイテムショップを開きますか？";
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			PopupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(popup);
				popup = null;
			});
		}, delegate
		{
		});
	}

	/// <summary>
	/// Only AUTO_BATTLE is handled and any other type changes nothing. AddJobButton and AddJobIcon
	/// must both be assigned here, unlike SetActiveButton, which skips nulls.
	/// </summary>
	public void SetUseItemState(ItemType type, bool isUse)
	{
		if (type == ItemType.AUTO_BATTLE)
		{
			this.AddJobButton.gameObject.SetActive(!isUse);
			this.AddJobIcon.SetActive(isUse);
			this.IsUseAutoBattleItem = isUse;
			if (isUse)
			{
				// AutoBattleItemId stores the enum value itself as an int, and 0 when cleared.
				this.AutoBattleItemId = (int)type;
			}
			else
			{
				this.AutoBattleItemId = 0;
			}
		}
	}

	/// <summary>
	/// The slot is chosen by the item's category_id: ExpDrop drives the exp slot, ItemDrop the drop
	/// slot, and other categories change nothing. The id must be a key in itemData.
	/// </summary>
	public void SetUseAssistItemState(int id, bool isUse)
	{
		ItemData itemData = Singleton<GameDataManager>.Instance.itemData.itemData[id];
		ItemCategory itemCategoryId = (ItemCategory)itemData.category_id;
		if (itemCategoryId == ItemCategory.ExpDrop)
		{
			this.AddSoulButton.gameObject.SetActive(!isUse);
			this.AddSoulIcon.SetActive(isUse);
			if (isUse)
			{
				// Integer division of value1 by 100: 300 shows 3, and 250 also rounds down to 2.
				int rate = itemData.value1 / 100;
				// Lock levels 4 and 5 hide the whole exp slot, but the rate and id are still
				// stored below.
				if (this.LockItemFlag == 5 || this.LockItemFlag == 4)
				{
					this.AddSoulButton.gameObject.SetActive(false);
					this.AddSoulIcon.SetActive(false);
				}
				this.SoulDropRate.text = rate.ToString();
				this.SoulDropItemId = id;
			}
			else
			{
				this.SoulDropItemId = 0;
			}
		}
		else if (itemCategoryId == ItemCategory.ItemDrop)
		{
			this.AddItemButton.gameObject.SetActive(!isUse);
			this.AddItemIcon.SetActive(isUse);
			if (isUse)
			{
				int rate = itemData.value1 / 100;
				// Lock levels 2 and 5 hide the whole drop slot, but the rate and id are still
				// stored below.
				if (this.LockItemFlag == 5 || this.LockItemFlag == 2)
				{
					this.AddItemButton.gameObject.SetActive(false);
					this.AddItemIcon.SetActive(false);
				}
				this.ItemDropRate.text = rate.ToString();
				this.DropItemItemId = id;
			}
			else
			{
				this.DropItemItemId = 0;
			}
		}
	}

	/// <summary>
	/// Stores the lock level, refreshes any open list popup, then adjusts the slots. Levels 0, 1
	/// and 3 bring back hidden buttons that have no item set, 2 turns off the drop slot, 4 the exp
	/// slot, and 5 both. Any other value only updates the field and the popup.
	/// </summary>
	public void SetLockItemFlag(int lockFlag)
	{
		this.LockItemFlag = lockFlag;
		if (this.AssistPopup != null)
		{
			PopupItemListSelectController itemListSelect = this.AssistPopup.GetComponent<PopupItemListSelectController>();
			// Old list entries under Parent are destroyed and the list is rebuilt for the popup's
			// mode; a popup in neither mode only gets the new level.
			foreach (Transform child in itemListSelect.Parent)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
			itemListSelect.LockItemFlag = this.LockItemFlag;
			if (itemListSelect.isItemDrop)
			{
				itemListSelect.InitItemDrop();
			}
			else if (itemListSelect.isExp)
			{
				itemListSelect.InitExp();
			}
		}
		if (lockFlag == 0 || lockFlag == 1 || lockFlag == 3)
		{
			if (!this.isSolo)
			{
				// A button comes back only when it is hidden and no item is set, using the same
				// config flag as SetActiveButton.
				if (!this.AddSoulButton.gameObject.activeInHierarchy && this.AddSoulButton != null && this.SoulDropItemId == 0)
				{
					this.AddSoulButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isMultiExpActive);
				}
			}
			else if (!this.AddSoulButton.gameObject.activeInHierarchy && this.AddSoulButton != null && this.SoulDropItemId == 0)
			{
				this.AddSoulButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isSoloExpActive);
			}
			if (!this.isSolo)
			{
				if (!this.AddItemButton.gameObject.activeInHierarchy && this.AddItemButton != null && this.DropItemItemId == 0)
				{
					this.AddItemButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isMultiDropActive);
				}
			}
			else if (!this.AddItemButton.gameObject.activeInHierarchy && this.AddItemButton != null && this.DropItemItemId == 0)
			{
				this.AddItemButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isSoloDropActive);
			}
			// Under level 1, a chosen drop item whose value1 is not 200 is removed: the button
			// returns per config, the icon hides and the id becomes 0. For example, value1 300 is
			// cleared and 200 is kept. If the id is not a key in itemData, the block is skipped.
			if (lockFlag == 1 && Singleton<GameDataManager>.Instance.itemData.itemData.ContainsKey(this.DropItemItemId) && Singleton<GameDataManager>.Instance.itemData.itemData[this.DropItemItemId].value1 != 200)
			{
				if (!this.isSolo)
				{
					this.AddItemButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isMultiDropActive);
				}
				else
				{
					this.AddItemButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isSoloDropActive);
				}
				this.AddItemIcon.SetActive(false);
				this.DropItemItemId = 0;
			}
			else if (lockFlag == 3 && Singleton<GameDataManager>.Instance.itemData.itemData.ContainsKey(this.SoulDropItemId) && Singleton<GameDataManager>.Instance.itemData.itemData[this.SoulDropItemId].value1 != 200)
			{
				// Under level 3 the same applies to the exp slot: an exp item whose value1 is not
				// 200 is removed and the button returns per config.
				if (!this.isSolo)
				{
					this.AddSoulButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isMultiExpActive);
				}
				else
				{
					this.AddSoulButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isSoloExpActive);
				}
				this.AddSoulIcon.SetActive(false);
				this.SoulDropItemId = 0;
			}
		}
		else if (lockFlag == 2)
		{
			if (!this.isSolo)
			{
				if (!this.AddSoulButton.gameObject.activeInHierarchy && this.AddSoulButton != null && this.SoulDropItemId == 0)
				{
					this.AddSoulButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isMultiExpActive);
				}
			}
			else if (!this.AddSoulButton.gameObject.activeInHierarchy && this.AddSoulButton != null && this.SoulDropItemId == 0)
			{
				this.AddSoulButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isSoloExpActive);
			}
			// Level 2 turns the drop slot off whatever the config says and clears any chosen drop
			// item.
			this.AddItemButton.gameObject.SetActive(false);
			this.AddItemIcon.SetActive(false);
			this.DropItemItemId = 0;
		}
		else if (lockFlag == 4)
		{
			if (!this.isSolo)
			{
				if (!this.AddItemButton.gameObject.activeInHierarchy && this.AddItemButton != null && this.DropItemItemId == 0)
				{
					this.AddItemButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isMultiDropActive);
				}
			}
			else if (!this.AddItemButton.gameObject.activeInHierarchy && this.AddItemButton != null && this.DropItemItemId == 0)
			{
				this.AddItemButton.gameObject.SetActive(Singleton<Config>.Instance.serverConfig.isSoloDropActive);
			}
			// Level 4 turns the exp slot off and clears any chosen exp item, after restoring the
			// drop button if it is allowed.
			this.AddSoulButton.gameObject.SetActive(false);
			this.AddSoulIcon.SetActive(false);
			this.SoulDropItemId = 0;
		}
		else if (lockFlag == 5)
		{
			// Level 5 turns off both drop and exp slots and clears both ids.
			this.AddItemButton.gameObject.SetActive(false);
			this.AddItemIcon.SetActive(false);
			this.AddSoulButton.gameObject.SetActive(false);
			this.AddSoulIcon.SetActive(false);
			this.DropItemItemId = 0;
			this.SoulDropItemId = 0;
		}
	}

	/// <summary>
	/// Set only by SetUseItemState; while true, the auto-battle button does nothing and a click on
	/// the icon cancels the item.
	/// </summary>
	public bool IsUseAutoBattleItem;

	public bool IsUseItemDropItem;

	public bool IsUseItemDropItemFivefold;

	public bool IsUseSoulDropItem;

	/// <summary>
	/// Lock level; SetLockItemFlag handles values 0 to 5. It is also read by SetUseAssistItemState
	/// and copied into list popups.
	/// </summary>
	public int LockItemFlag;

	public int AutoBattleItemId;

	/// <summary>
	/// 0 means no drop item is chosen; otherwise it holds an itemData key set by
	/// SetUseAssistItemState.
	/// </summary>
	public int DropItemItemId;

	/// <summary>
	/// 0 means no exp item is chosen; otherwise it holds an itemData key.
	/// </summary>
	public int SoulDropItemId;

	public Button AddJobButton;

	public Button AddItemButton;

	public Button AddSoulButton;

	public Text ItemDropRate;

	public Text SoulDropRate;

	public GameObject AddJobIcon;

	public GameObject AddItemIcon;

	public GameObject AddSoulIcon;

	public Text JobExpTime;

	public Text ItemDropTime;

	public Text SoulDropTime;

	/// <summary>
	/// The current confirmation popup, with UseCom as its PopupObjects; each new confirmation popup
	/// overwrites both.
	/// </summary>
	private GameObject UsePopup;

	private PopupObjects UseCom;

	/// <summary>
	/// Picks the solo or multi config flags in SetActiveButton and SetLockItemFlag.
	/// </summary>
	public bool isSolo;

	public bool isCantUseDropItemFivefold;

	public GameObject AddItemUsePopupPre;

	public GameObject DropItemPopupPre;

	/// <summary>
	/// The current list-select popup from InstanceItemDropPopup, which SetLockItemFlag refreshes.
	/// </summary>
	private GameObject AssistPopup;
}
