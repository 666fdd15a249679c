// Stand-in for the Noah offer-wall/reward SDK (NoahUnity.Noah) and its scene handler: no device, so no offer, banner or widget is shown and nothing is rewarded.
using System;
using System.Collections;
using UnityEngine;

namespace NoahUnity
{
	public class Noah
	{
		public enum Orientation { Unspecified, Portrait, LANDSCAPE }
		public enum ResultState { INTERNAL_ERROR, NETWORK_ERROR, QUIT_WIDGET_PAGE }
		public static Noah Instance { get; } = new Noah();

		public string GetNoahID() => null;
		public bool GetOfferFlag() => false;
		public void SetGUID(string id, Action<Hashtable> callback) { }
		public void Offer(string guid) { }
		public void Offer(string guid, Orientation orientation, Action<Hashtable> callback) { }
		public void Widget(string guid, Orientation orientation, Action<Hashtable> callback) { }
		public void CloseBanner() { }
		public static ResultState ConvertResultState(int result) => Enum.IsDefined(typeof(ResultState), result) ? (ResultState)result : ResultState.INTERNAL_ERROR;
	}
}

public class ComboNoahHandler : MonoBehaviour
{
	public void ShowBanner() { }
	public void SetGuid(string guid) { NoahUnity.Noah.Instance.SetGUID(guid, null); }
}
