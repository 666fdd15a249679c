// Stand-in for the ComboIAB in-app billing plug-in: the store answers unpaid, so every purchase ends without success and nothing is granted.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComboIABEventListener : MonoBehaviour
{
	readonly Dictionary<long, string> items = new Dictionary<long, string>();
	public string countryCode = "";
	public bool isInBilling;
	public bool isInTransmission;
	public bool isSuccess;
	public string signature = "";
	public string oJson = "";
	public string failed_message = "";

	public void InitItemList(Dictionary<long, string> itemList)
	{
		items.Clear();
		foreach (var kv in itemList) items[kv.Key] = kv.Value;
	}

	public IEnumerator PurchaseProcuct(long id)
	{
		isInBilling = isInTransmission = true;
		isSuccess = false;
		signature = oJson = "";
		yield return null;
		failed_message = items.ContainsKey(id) ? "billing unavailable" : "unknown item";
		isInBilling = isInTransmission = false;
	}
}
