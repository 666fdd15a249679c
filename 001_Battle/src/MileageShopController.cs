/*
 * Fetches the mileage shop item list from the server into a map keyed by numeric item id, and
 * sends an exchange request for one item. Both coroutines show a small connect loading window,
 * poll the response each frame until it is done, and remove the window before reading the result.
 * MileageItem turns one JSON entry of the list into fields, parsing only price as an integer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

#pragma warning disable 162, 649

public class MileageShopController : MonoBehaviour
{
	/// <summary>
	/// Filled only by GetList. Keys are the item ids parsed from each entry's id string.
	/// </summary>
	Dictionary <int, MileageItem> mileageItems;

	public bool showMileageShop = false; 
	Vector2 scrollPosition = Vector2.zero;

	/// <summary>
	/// Must run as a coroutine. The map is cleared before the request, so after a network error it
	/// is left empty rather than keeping the previous list.
	/// </summary>
	IEnumerator GetList () {

		if(mileageItems == null){
			mileageItems = new Dictionary<int, MileageItem>();
		}
		mileageItems.Clear();	

		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		using(NetworkManager.NetworkResponse d = Singleton<NetworkManager>.Instance.Download(
		Singleton<GameDataManager>.Instance.GetServerProgramPath () + "api/shop/list", null, true, true)){
		// Yielding 0 resumes on the next frame, so the loading window stays up until the response
		// finishes.
		while(!d.IsDone){yield return 0;}
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

			if(d.Error == null){
				JsonData json = d.JsonData["data"]["shopItems"];

				for (int i = 0; i < json.Count; i++) {
					MileageItem item = new MileageItem();
					item.SetData(json[i]);
					// int.Parse throws on a non-numeric id, and Dictionary.Add throws if two
					// entries share an id. Either one stops the loop, leaving the remaining
					// entries unread.
					mileageItems.Add(int.Parse(item.id), item);
				}
		}
		}
	}

	IEnumerator BuyItem(string id){

		Dictionary <string, string> param = new Dictionary <string, string> ();
		// The item id is sent as the mid form field.
		param.Add("mid",id);

		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		using(NetworkManager.NetworkResponse d = Singleton<NetworkManager>.Instance.Download(
		Singleton<GameDataManager>.Instance.GetServerProgramPath () + "api/shop/mileage/exchange", param, true, true)){
		while(!d.IsDone){yield return 0;}
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

			if(d.Error == null){
			}
		}
	}
}

class MileageItem{
	public string id;
	public string mr_lower_limit;
	public string mr_upper_limit;
	public string start_time;
	public string end_time;
	public int price;
	public string item_name;
	public string comment;
	public string description;
	public string purchase_limit;
	public string item1_type;
	public string item1_id;
	public string item1_value;
	public string item2_type;
	public string item2_id;
	public string item2_value;
	public string item3_type;
	public string item3_id;
	public string item3_value;
	public string item4_type;
	public string item4_id;
	public string item4_value;
	public string item5_type;
	public string item5_id;
	public string item5_value;
	public string remaining;

	/// <summary>
	/// Only price is converted, with Convert.ToInt32, so a non-integer price throws.
	/// Numeric-looking fields such as remaining and the limits stay as text.
	/// </summary>
	public void SetData(JsonData json){
		id = json["id"].ToString();
		mr_lower_limit = json["mr_lower_limit"].ToString();
		mr_upper_limit = json["mr_upper_limit"].ToString();
		start_time = json["start_time"].ToString();
		end_time = json["end_time"].ToString();
		price = System.Convert.ToInt32(json["price"].ToString());
		item_name = json["item_name"].ToString();
		comment = json["comment"].ToString();
		description = json["description"].ToString();
		purchase_limit = json["purchase_limit"].ToString();
		item1_type = json["item1_type"].ToString();
		item1_id = json["item1_id"].ToString();
		item1_value = json["item1_value"].ToString();
		item2_type = json["item2_type"].ToString();
		item2_id = json["item2_id"].ToString();
		item2_value = json["item2_value"].ToString();
		item3_type = json["item3_type"].ToString();
		item3_id = json["item3_id"].ToString();
		item3_value = json["item3_value"].ToString();
		item4_type = json["item4_type"].ToString();
		item4_id = json["item4_id"].ToString();
		item4_value = json["item4_value"].ToString();
		item5_type = json["item5_type"].ToString();
		item5_id = json["item5_id"].ToString();
		item5_value = json["item5_value"].ToString();
		remaining = json["remaining"].ToString();
	}
}
