// Stand-in for the F.O.X (Force Operation X) ad-tracking SDK: no tracking service, so each event is only written to the log.
using UnityEngine;

public static class FoxPlugin
{
	public static void sendStartSession() { Debug.Log("FoxPlugin.sendStartSession"); }
	public static void sendConversion(string url) { Debug.Log("FoxPlugin.sendConversion " + url); }
	public static void sendLtvWithParameter(int cvId, int adId, string key, string value) { Debug.Log("FoxPlugin.sendLtv " + cvId + " " + adId + " " + key + "=" + value); }
	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
		Debug.Log("FoxPlugin.sendEventPurchase " + eventName + " " + itemName + " " + price + " " + currency);
	}
}
