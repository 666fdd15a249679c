/*
 * Builds one ticket row per id under ticketContent, and each row gets the same category and
 * selection callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DrawCheckTicketSelectController : MonoBehaviourCustom {

	[SerializeField] private GameObject ticketContent = null;
    [SerializeField] private GameObject ticketBase = null;

	private List<int> ticketIds;
	private ItemCategory category;

	public void Init(List<int> _ticketIds, ItemCategory itemCategory, Action<UserItemData> selectAction) {
		ticketIds = _ticketIds;
		category = itemCategory;
		MakeTicketList (selectAction);
	}

	private void MakeTicketList(Action<UserItemData> selectAction) {
		for (int i = 0; i < ticketIds.Count; i++) {
			MakeTicketBase (ticketIds[i], selectAction);
		}
	}

	private void MakeTicketBase(int ticketId, Action<UserItemData> selectAction) {
		GameObject base_obj = (GameObject)Instantiate (ticketBase);
		base_obj.transform.SetParent (ticketContent.transform);
		// Resets the rect transform with scale one after parenting, so the row fits the list.
		GameUIManager.Instance.InitRectTransform (base_obj, Vector3.one);

		var ctrlTicket = base_obj.GetComponent <UseTicketBase> ();

		ctrlTicket.Init (ticketId, category, selectAction);
	}
}
