/*
 * Confirmation popup shown before a gacha draw. Init hides every section and picks one of three
 * modes: gem confirmation, paid-gem confirmation for the compensation case, or ticket selection,
 * where picking a ticket swaps in a ticket confirmation. OK closes the popup and starts a weapon
 * or scout draw according to the gacha's weaponGachaFlg. NO and the back button close it with the
 * global back button disabled until the close animation ends. Each button handler is a UniRx
 * subscription limited by First and tied to this object's lifetime through AddTo.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class DrawCheckPopup : MonoBehaviourCustom {

	[SerializeField] private Text titleText = null;		// タイトル

	[SerializeField] private GameObject ticketSelectObj = null;		// チケットを選ぶ時のオブジェクト

	[SerializeField] private Text jemCheckText = null;		// ジェムを消費する時
	[SerializeField] private GameObject jemCheckObj = null;

	[SerializeField] private Text ticketCheckText = null;		// チケット消費する時
	[SerializeField] private GameObject ticketCheckObj = null;

	[SerializeField] private GameObject buttonObj = null;		// OK, NOボタン
	[SerializeField] private Button okButton = null;
	[SerializeField] private Button noButton = null;
	[SerializeField] private Button closeButton = null;				// 戻る

	[SerializeField] private Animator anim = null;

	/// <summary>
	/// Ticket ids that are passed on to the selection list.
	/// </summary>
	private List<int> ticketIds = null;
	private GachaDetailModel data;	// 消費データ

	public void Init(List<int> _ticketIds, GachaDetailModel _data, bool isCompensation) {
		data = _data;
		ticketIds = _ticketIds;
		CheckDetailType (isCompensation);
		CtrlCloseButton ();
	}

	/// <summary>
	/// Hides every section so that each mode turns on only its own; OpenTicketCheck calls it again
	/// to swap selection for confirmation.
	/// </summary>
	private void ObjOff () {
		closeButton.gameObject.SetActive (false);
		buttonObj.SetActive (false);
		ticketSelectObj.SetActive (false);
		jemCheckObj.SetActive (false);
		ticketCheckObj.SetActive (false);
	}

	private void CheckDetailType (bool isCompensation) {
		ObjOff();

		if (!isCompensation) {
			if (!data.isTicket) {
				SetGachaCheck ();
			} else {
				SelectTicket ();
			}
		} else {
			SetGachaCheckCompensation ();
		}

	}

	private void SetGachaCheckCompensation () {
		titleText.text = data.GetGachaTypeText () + "確認";

		jemCheckObj.SetActive (true);
		buttonObj.SetActive (true);

		// PayOne means one draw; any other type is shown as ten. The text also lists the free and
		// paid gem balances.
		int repeat = data.drawType == GachaDetailType.PayOne ? 1 : 10;
		jemCheckText.text = "有償ジェム" + data.usePoint + "個消費して\n" + data.GetGachaTypeText () + "を" + repeat + "回しますか?" +
			"\n\n" + "所持ジェム" + "\t" + "無償×" + UserDataController.Instance.PurchaseFree + "\n" +
			"\t\t" + "有償×" + UserDataController.Instance.PurchasePaid;

		CtrlButton (data);
	}

	private void SetGachaCheck () {
		titleText.text = data.GetGachaTypeText () + "確認";

		jemCheckObj.SetActive (true);
		buttonObj.SetActive (true);

		// One means one draw; any other type is shown as ten.
		int repeat = data.drawType == GachaDetailType.One ? 1 : 10;
		jemCheckText.text = "ジェム" + data.usePoint + "個消費して\n" + data.GetGachaTypeText () + "を" + repeat + "回しますか?";

		CtrlButton (data);
	}

	private void SelectTicket () {
		titleText.text = "チケット選択";
		closeButton.gameObject.SetActive (true);

		ticketSelectObj.SetActive (true);
		var ctrlTicketSelect = ticketSelectObj.GetComponent <DrawCheckTicketSelectController> ();
		var category = GachaCategory.Scout;
		// Falls back to the scout category when the gacha id is not in gachaData.
		if (GachaDataBase.Instance.gachaData.ContainsKey (data.gachaId)) {
			category = GachaDataBase.Instance.gachaData [data.gachaId].weaponGachaFlg ? GachaCategory.Weapon : GachaCategory.Scout;
		}
		var category_2 = category == GachaCategory.Scout ? ItemCategory.TICKET_GACHASCOUT : ItemCategory.WEAPON_GACHA_TICKET;
		// Choosing a ticket calls OpenTicketCheck with that item.
		ctrlTicketSelect.Init(ticketIds, category_2, OpenTicketCheck);
	}

	private void OpenTicketCheck (UserItemData item) {
		ObjOff ();

		titleText.text = data.GetGachaTypeText () + "確認";
		ticketCheckObj.SetActive (true);
		buttonObj.SetActive (true);

		var ctrlTicketCheck = ticketCheckObj.GetComponent <DrawCheckTicketCheckController> ();
		ctrlTicketCheck.Init(data, item);

		CtrlTicketButton (item.itemId, data);
	}

	private void CtrlButton (GachaDetailModel data) {
		// The Where filter only passes while isGachaEnd is true, and First limits the handler to
		// one click.
		bool isGachaEnd = true;
		okButton.OnClickAsObservable().Where(_ => { bool IsSelectAllGachaEnd = true; return isGachaEnd == IsSelectAllGachaEnd; }).First().Subscribe(_ => {
			isGachaEnd = false;

			// The popup starts its close animation before the draw begins; the callback checks the
			// object still exists before destroying it.
			GameUIManager.Instance.ctrlPopup.DeletePopupAfterAnim (anim, () => {
				if (base.gameObject != null) {
					Destroy (base.gameObject);
				}
			});

			// Requires data.gachaId to be in gachaData, because the indexer throws on a missing
			// key.
			if (GachaDataBase.Instance.gachaData [data.gachaId].weaponGachaFlg) {
				// A ticket id of 0 is passed for draws that cost gems.
				WeaponGachaController.Instance.StartGacha (0, data, () => { isGachaEnd = true; }, false);
			} else {
				GachaController.Instance.StartProduction (0, data, () => { isGachaEnd = true; }, false);
			}
		}).AddTo(this);

		noButton.OnClickAsObservable().First().Subscribe(_ => { 
			Close ();
		}).AddTo(this);
	}

	private void CtrlTicketButton (int ticketId, GachaDetailModel data) {
		bool isGachaEnd = true;

		// Same flow as CtrlButton, except that the chosen ticket's item id is passed to the draw.
		okButton.OnClickAsObservable().Where(_ => { bool IsSelectAllGachaEnd = true; return isGachaEnd == IsSelectAllGachaEnd; }).First().Subscribe(_ => {
			isGachaEnd = false;

			GameUIManager.Instance.ctrlPopup.DeletePopupAfterAnim (anim, () => {
				if (base.gameObject != null) {
					Destroy (base.gameObject);
				}
			});

			if (GachaDataBase.Instance.gachaData [data.gachaId].weaponGachaFlg) {
				WeaponGachaController.Instance.StartGacha (ticketId, data, () => { isGachaEnd = true; }, false);
			} else {
				GachaController.Instance.StartProduction (ticketId, data, () => { isGachaEnd = true; }, false);
			}
		}).AddTo(this);

		noButton.OnClickAsObservable().First().Subscribe(_ => { 
			Close ();
		}).AddTo(this);
	}

	private void CtrlCloseButton () {
		closeButton.OnClickAsObservable().First().Subscribe(_ => {
			Close ();
		}
		).AddTo (this);
	}

	public void Close () {
		// The back button is re-enabled only in the animation callback, so it cannot be pressed
		// during the close.
		BackButtonManager.Instance.SetEneble (false);
		GameUIManager.Instance.ctrlPopup.DeletePopupAfterAnim (anim, () => {
			BackButtonManager.Instance.SetEneble (true);
			if (base.gameObject != null) {
				Destroy (base.gameObject);
			}
		});
	}
}
