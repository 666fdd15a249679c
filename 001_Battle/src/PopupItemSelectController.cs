/*
 * Drives a pop-up that offers two or three consumable items and lets the player pick one. Start
 * chooses one of three modes from the inspector flags (stamina items, drop-boost items, or
 * experience-quest unlocks), fills the slot names, counts and icons, and, for the last two modes,
 * wires the use, cancel and back-button handlers. Update then rewrites the counts every frame, so
 * they follow changes made elsewhere. The experience-quest mode opens a second confirmation pop-up
 * and, on confirm, runs a coroutine that calls the server. Every close path disables the shared
 * BackButtonManager while the close animation runs and re-enables it once the object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupItemSelectController : MonoBehaviour
{
	public Button CancelButton;
	public OnEventWaitAnimator closeAnim;
	/// <summary>
	/// Slot arrays are indexed by slot position: slot 0 and slot 1 are the two items, and slot 2 is
	/// the gem option, which is used only where a third slot exists.
	/// </summary>
	public GameObject[] ItemBases = new GameObject[3];
	public RawImage[] ItemImages = new RawImage[3];
	public Image[] HaveItemBase = new Image[3];
	public GameObject[] UseButton = new GameObject[3];
	public GameObject ScrollContent;
	public Text[] HaveItemValueText = new Text[3];
	public Text[] ItemNameText = new Text[2];
	public Text[] ItemDetailText = new Text[3];
	public GameObject[] DisableFilter = new GameObject[3];
	public GameObject StaminaItemBtn;
	public GameObject CheckPopup;
	public GameObject ItemDropFivefoldFilter;
	/// <summary>
	/// Mode flags read once in Start. If both are set, isItemDrop takes precedence, and if neither
	/// is set the pop-up runs in stamina mode.
	/// </summary>
	public bool isItemDrop;
	public bool isSoloExp;

	private void Start()
	{
		if (isItemDrop)
		{
			InitItemDrop();
		}
		else if (isSoloExp)
		{
			InitSoloExp();
		}
		else
		{
			InitStamina();
		}
	}

	/// <summary>
	/// Refreshes counts each frame rather than only at init, so a count changed while the pop-up is
	/// open still shows. In both non-drop modes, slot 2 shows the gem total, which is paid plus
	/// free, so 3 paid and 7 free displays 10.
	/// </summary>
	private void Update()
	{
		if (!isItemDrop)
		{
			if (!isSoloExp)
			{
				HaveItemValueText[2].text = (Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree).ToString();
			}
			else
			{
				HaveItemValueText[2].text = (Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree).ToString();
			}
		}
		else
		{
			// In drop mode a missing user record shows 0. Unlike InitStamina, a record with a
			// negative num is shown as it is.
			UserItemData userItemData = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.ItemDrop, (int)ItemType.ITEM_DROP);
			UserItemData userItemData2 = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.ItemDrop, (int)ItemType.ITEM_DROP_FIVEFOLD);
			HaveItemValueText[0].text = ((userItemData != null) ? userItemData.num.ToString() : "0");
			HaveItemValueText[1].text = ((userItemData2 != null) ? userItemData2.num.ToString() : "0");
		}
	}

	/// <summary>
	/// Only fills texts and icons and wires no button handlers. Counts and icons put stamina item 2
	/// in slot 0 and item 1 in slot 1, and each slot's filter is shown when that item is absent or
	/// its count is at most zero.
	/// </summary>
	private void InitStamina()
	{
		// Slot i takes its name from itemData entry i + 1, so slot 0 uses entry 1 and slot 1 uses
		// entry 2.
		for (int i = 0; i < 2; i++)
		{
			ItemNameText[i].text = Singleton<GameDataManager>.Instance.itemData.itemData[i + 1].name;
		}
		UserItemData userItemData = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.StaminaItem, 1);
		UserItemData userItemData2 = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.StaminaItem, 2);
		DisableFilter[0].SetActive(userItemData2 == null || userItemData2.num <= 0);
		DisableFilter[1].SetActive(userItemData == null || userItemData.num <= 0);
		HaveItemValueText[1].text = ((userItemData != null && userItemData.num > 0) ? userItemData.num.ToString() : "0");
		HaveItemValueText[0].text = ((userItemData2 != null && userItemData2.num > 0) ? userItemData2.num.ToString() : "0");
		SetItemIcons();
	}

	/// <summary>
	/// The slot order here matches the reversed count order in InitStamina: slot 0 loads the icon
	/// for id 2 and slot 1 the icon for id 1.
	/// </summary>
	private void SetItemIcons()
	{
		ItemImages[0].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Item/ci" + 2.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
		ItemImages[1].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Item/ci" + 1.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
	}

	private void InitItemDrop()
	{
		UserItemData userItemData = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.ItemDrop, (int)ItemType.ITEM_DROP);
		UserItemData userItemData2 = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.ItemDrop, (int)ItemType.ITEM_DROP_FIVEFOLD);
		ItemNameText[0].text = Singleton<GameDataManager>.Instance.itemData.itemData[(int)ItemType.ITEM_DROP].name;
		ItemNameText[1].text = Singleton<GameDataManager>.Instance.itemData.itemData[(int)ItemType.ITEM_DROP_FIVEFOLD].name;
		HaveItemValueText[0].text = ((userItemData != null) ? userItemData.num.ToString() : "0");
		HaveItemValueText[1].text = ((userItemData2 != null) ? userItemData2.num.ToString() : "0");
		SetDropItemIcons();
		SetDropItemButtons();
	}

	private void SetDropItemIcons()
	{
		ItemImages[0].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Item/ci" + 14.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
		ItemImages[1].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Item/ci" + 18.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
	}

	private void SetDropItemButtons()
	{
		// Covers the fivefold slot whenever QuestAssistItemController reports the fivefold drop
		// item cannot be used. The doubling slot has no such filter.
		ItemDropFivefoldFilter.SetActive(Singleton<QuestAssistItemController>.Instance.isCantUseDropItemFivefold);
		string title = "補助アイテム使用確認";
		
		// First() followed by Repeat() takes one click that passes the filter, then resubscribes,
		// so every qualifying click is handled. Clicks are ignored while two or more touches are
		// active or while Escape is held.
		UseButton[0].GetComponent<Button>().onClick.AsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Repeat()
			.Subscribe(delegate
			{
				ItemData item = Singleton<GameDataManager>.Instance.itemData.itemData[(int)ItemType.ITEM_DROP];
				string detail = item.name + "を1つ使って、\nドロップアイテムを2倍にしますか？";
				// The confirmation and the item use belong to QuestAssistItemController. This
				// pop-up only supplies the callback that plays its own close animation and
				// destroys it afterwards.
				Singleton<QuestAssistItemController>.Instance.CreateAssistPopup(title, detail, ItemType.ITEM_DROP, item, delegate
				{
					closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						UnityEngine.Object.Destroy(base.gameObject);
					});
				});
			});
		UseButton[1].GetComponent<Button>().onClick.AsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Repeat()
			.Subscribe(delegate
			{
				ItemData item = Singleton<GameDataManager>.Instance.itemData.itemData[(int)ItemType.ITEM_DROP_FIVEFOLD];
				string detail = item.name + "を1つ使って、\nドロップアイテムを5倍にしますか？";
				Singleton<QuestAssistItemController>.Instance.CreateAssistPopup(title, detail, ItemType.ITEM_DROP_FIVEFOLD, item, delegate
				{
					closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						UnityEngine.Object.Destroy(base.gameObject);
					});
				});
			});
		// The cancel handler has no Repeat, so it fires once. It removes the back-button event
		// that SetEvent registered below before closing, keeping the BackButtonManager stack in
		// step.
		CancelButton.OnClickAsObservable().Where((UniRx.Unit __) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					UnityEngine.Object.Destroy(base.gameObject);
				});
			});
		// Registers the hardware back action for this pop-up with an empty second callback. This
		// path closes the pop-up without calling DeleteLastEvent, unlike the cancel button.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}, delegate
		{
		});
	}

	/// <summary>
	/// Experience-quest mode uses three slots: two tickets and a gem payment. Only the two ticket
	/// slots get a disable filter when their count is missing or at most zero, so the gem slot
	/// stays clickable and the gem check is left to ReleaseSoloQuestPopup.
	/// </summary>
	private void InitSoloExp()
	{
		UserItemData userItemData = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.ItemDrop, (int)ItemType.EXP_QUEST_TICKET_NUMBER);
		UserItemData userItemData2 = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.ItemDrop, (int)ItemType.EXP_QUEST_TICKET_TIME);
		ItemNameText[0].text = Singleton<GameDataManager>.Instance.itemData.itemData[(int)ItemType.EXP_QUEST_TICKET_NUMBER].name;
		ItemNameText[1].text = Singleton<GameDataManager>.Instance.itemData.itemData[(int)ItemType.EXP_QUEST_TICKET_TIME].name;
		HaveItemValueText[0].text = ((userItemData != null) ? userItemData.num.ToString() : "0");
		HaveItemValueText[1].text = ((userItemData2 != null) ? userItemData2.num.ToString() : "0");
		// Written here as well as in Update, so the gem total is already set before the first
		// Update.
		HaveItemValueText[2].text = (Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree).ToString();
		ItemDetailText[0].text = "経験値クエストを\n１回だけ解放します。";
		ItemDetailText[1].text = "経験値クエストを\n15分だけ解放します。";
		ItemDetailText[2].text = "経験値クエストを\n15分だけ解放します。";
		DisableFilter[0].SetActive(userItemData == null || userItemData.num <= 0);
		DisableFilter[1].SetActive(userItemData2 == null || userItemData2.num <= 0);
		SetSoloExpIcons();
		SetSoloExpButtons();
	}

	private void SetSoloExpIcons()
	{
		ItemImages[0].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Item/ci" + 19.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
		ItemImages[1].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Item/ci" + 20.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
	}

	private void SetSoloExpButtons()
	{
		string title = "補助アイテム使用確認";
		
		// The two ticket buttons hand ReleaseSoloQuestPopup a callback that closes this pop-up.
		// That method calls its callback only in the not-enough-gems branch, which applies to
		// ItemType.NONE alone, so a confirmed ticket use closes just the confirmation pop-up.
		UseButton[0].GetComponent<Button>().onClick.AsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Repeat()
			.Subscribe(delegate
			{
				ItemData item = Singleton<GameDataManager>.Instance.itemData.itemData[(int)ItemType.EXP_QUEST_TICKET_NUMBER];
				string detail = item.name + "を使用して\n1回分を解放しますか？\n<color=red>（このチケットはクエストクリア時に消費されます）</color>";
				ReleaseSoloQuestPopup(title, detail, ItemType.EXP_QUEST_TICKET_NUMBER, item, delegate
				{
					closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						UnityEngine.Object.Destroy(base.gameObject);
					});
				});
			});
		UseButton[1].GetComponent<Button>().onClick.AsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Repeat()
			.Subscribe(delegate
			{
				ItemData item = Singleton<GameDataManager>.Instance.itemData.itemData[(int)ItemType.EXP_QUEST_TICKET_TIME];
				string detail = item.name + "を使用して\n15分解放しますか？\n<color=red>（このチケットは使用と同時に消費されます）</color>";
				ReleaseSoloQuestPopup(title, detail, ItemType.EXP_QUEST_TICKET_TIME, item, delegate
				{
					closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						UnityEngine.Object.Destroy(base.gameObject);
					});
				});
			});
		// Passes ItemType.NONE, which marks a gem payment for ReleaseSoloQuestPopup. The item at
		// index 18 is used only for the icon id, and the callback opens the not-enough-gems
		// pop-up.
		UseButton[2].GetComponent<Button>().onClick.AsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Repeat()
			.Subscribe(delegate
			{
				ItemData itemData = Singleton<GameDataManager>.Instance.itemData.itemData[18];
				string detail = "ジェムを10個して\n15分解放しますか？\n<color=red>（ジェムは使用と同時に消費されます）</color>";
				ReleaseSoloQuestPopup(title, detail, ItemType.NONE, itemData, delegate
				{
					MakeNotMoneyPopup();
				});
			});
		CancelButton.OnClickAsObservable().Where((UniRx.Unit __) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					UnityEngine.Object.Destroy(base.gameObject);
				});
			});
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}, delegate
		{
		});
	}

	/// <summary>
	/// Coroutine that sends the ticket's enum value as item_id and polls IsDone once per frame
	/// until the response arrives. On success it clears isConnect, removes the loading window and
	/// runs endAction. On error it skips all three. After the using block the back button is
	/// re-enabled in both cases.
	/// </summary>
	private IEnumerator ConnectSoloExpTicket(ItemType type, Action endAction)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		QueryParams.Add("item_id", ((int)type).ToString());
		// Set before the request starts, and reset to false only on a successful response.
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/item/event/release", QueryParams, true, true, null, true))
		{
			while (!data.IsDone)
			{
				yield return 0;
			}
			if (data.Error == null)
			{
				Singleton<GameDataManager>.Instance.isConnect = false;
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				if (endAction != null)
				{
					endAction();
				}
			}
		}
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	/// <summary>
	/// Same sequence as ConnectSoloExpTicket, but it calls the purchase endpoint with no query
	/// parameters, because the gem payment needs no item id.
	/// </summary>
	private IEnumerator ConnectSoloExpJem(Action endAction)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/item/purchase/release", null, true, true, null, true))
		{
			while (!data.IsDone)
			{
				yield return 0;
			}
			if (data.Error == null)
			{
				Singleton<GameDataManager>.Instance.isConnect = false;
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				if (endAction != null)
				{
					endAction();
				}
			}
		}
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	/// <summary>
	/// Builds the confirmation pop-up under the UI canvas. The positive button branches on type:
	/// NONE with fewer than 10 gems closes the pop-up and calls EndAction, NONE with at least 10
	/// gems starts ConnectSoloExpJem, and either ticket type starts ConnectSoloExpTicket. Any other
	/// type does nothing. For example, 4 paid and 5 free gems total 9, so the first branch runs.
	/// </summary>
	public void ReleaseSoloQuestPopup(string title, string detail, ItemType type, ItemData iData, Action EndAction = null)
	{
		// The popup local is captured by every closure below, so setting it to null after Destroy
		// affects all of them.
		GameObject popup = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Popup02Medium"));
		popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
		PopupObjects popupObj = popup.GetComponent<PopupObjects>();
		// The icon is looked up by iData.id. This is why the gem button still passes an ItemData
		// even though no item is consumed.
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(popupObj.rawImage, 2, iData.id, false);
		popupObj.positiveBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Subscribe(delegate
			{
				// EndAction is called without a null check, so a caller that passes type NONE must
				// supply it.
				if (type == ItemType.NONE && Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree < 10)
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						UnityEngine.Object.Destroy(popup);
						popup = null;
						EndAction();
					});
				}
				else if (type == ItemType.NONE)
				{
					IEnumerator releaseByGems = ConnectSoloExpJem(delegate
					{
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
						{
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							UnityEngine.Object.Destroy(popup);
							popup = null;
						});
					});
					// The coroutine runs on this controller, so it stops if this controller's
					// GameObject is destroyed before the response arrives.
					StartCoroutine(releaseByGems);
				}
				else if (type == ItemType.EXP_QUEST_TICKET_NUMBER || type == ItemType.EXP_QUEST_TICKET_TIME)
				{
					IEnumerator releaseByTicket = ConnectSoloExpTicket(type, delegate
					{
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
						{
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							UnityEngine.Object.Destroy(popup);
							popup = null;
						});
					});
					StartCoroutine(releaseByTicket);
				}
			});
		popupObj.negativeBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					UnityEngine.Object.Destroy(popup);
					popup = null;
				});
			});
		popupObj.titleText.text = title;
		popupObj.detailText.text = detail;
		// Registered after the buttons are wired. This back action closes only the confirmation
		// pop-up and leaves the selector underneath open.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				UnityEngine.Object.Destroy(popup);
				popup = null;
			});
		}, delegate
		{
		});
	}

	/// <summary>
	/// Shows a yes/no pop-up for the not-enough-gems case. Yes closes it and opens the shop UI, and
	/// no closes it. Both buttons remove the back-button event before destroying the pop-up, while
	/// the back action only destroys it.
	/// </summary>
	public void MakeNotMoneyPopup()
	{
		GameObject popup = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Popup02Medium"));
		popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
		PopupObjects popupObj = popup.GetComponent<PopupObjects>();
		Button positiveBtn = popupObj.positiveBtn;
		Button negativeBtn = popupObj.negativeBtn;
		popupObj.positiveText.text = "はい";
		popupObj.negativeText.text = "いいえ";
		positiveBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					UnityEngine.Object.Destroy(popup);
					// The shop opens only after the close animation finishes and the pop-up is
					// destroyed, so the two pop-ups are never on screen together.
					Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(delegate
					{
					}, null);
				});
			});
		negativeBtn.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					UnityEngine.Object.Destroy(popup);
				});
			});
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				UnityEngine.Object.Destroy(popup);
			});
		}, delegate
		{
		});
		// The texts are set after the handlers are wired. Nothing awaits between these steps, so
		// the order makes no visible difference within this call.
		popupObj.titleText.text = "ジェム不足";
		popupObj.detailText.text = "ジェムが足りません。\nジェムを購入しますか？";
	}
}
