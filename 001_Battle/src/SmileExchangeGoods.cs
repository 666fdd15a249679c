/*
 * Holds one row of the exchange list parsed from server JSON: an id, a point price, a purchase
 * limit with its remaining count, and five reward slots of type, id and value. SmileExchangePopup
 * builds one per array entry and keys them by id. The quantity and confirmation popups read the
 * price, limit, remaining count and only the first reward slot.
 */
using UnityEngine;

public class SmileExchangeGoods {
	public int id = 0;
	public int price = 0;
	/// <summary>
	/// Zero means no purchase limit; the quantity popup then ignores remaining and shows an
	/// unlimited count.
	/// </summary>
	public int limit = 0;
	public int limitReset = 0;
	public int item1Type = 0;
	public int item1Id = 0;
	public int item1Value = 0;
	public int item2Type = 0;
	public int item2Id = 0;
	public int item2Value = 0;
	public int item3Type = 0;
	public int item3Id = 0;
	public int item3Value = 0;
	public int item4Type = 0;
	public int item4Id = 0;
	public int item4Value = 0;
	public int item5Type = 0;
	public int item5Id = 0;
	public int item5Value = 0;
	public int remaining = 0;
	
	public void Set(LitJson.JsonData json) {
		id = ZalviNixExtensions.ToInt32(json["id"]);
		price = ZalviNixExtensions.ToInt32(json["price"]);
		limit = ZalviNixExtensions.ToInt32(json["purchase_limit"]);
		// Only this key is optional; when it is absent, limitReset keeps its earlier value, which
		// is 0 on a fresh instance.
		if( json.KeyExists( "limit_reset" ) ) { limitReset = ZalviNixExtensions.ToInt32(json["limit_reset"]); }
		item1Type = ZalviNixExtensions.ToInt32(json["item1_type"]);
		item1Id = ZalviNixExtensions.ToInt32(json["item1_id"]);
		item1Value = ZalviNixExtensions.ToInt32(json["item1_value"]);
		item2Type = ZalviNixExtensions.ToInt32(json["item2_type"]);
		item2Id = ZalviNixExtensions.ToInt32(json["item2_id"]);
		item2Value = ZalviNixExtensions.ToInt32(json["item2_value"]);
		item3Type = ZalviNixExtensions.ToInt32(json["item3_type"]);
		item3Id = ZalviNixExtensions.ToInt32(json["item3_id"]);
		item3Value = ZalviNixExtensions.ToInt32(json["item3_value"]);
		item4Type = ZalviNixExtensions.ToInt32(json["item4_type"]);
		item4Id = ZalviNixExtensions.ToInt32(json["item4_id"]);
		item4Value = ZalviNixExtensions.ToInt32(json["item4_value"]);
		item5Type = ZalviNixExtensions.ToInt32(json["item5_type"]);
		item5Id = ZalviNixExtensions.ToInt32(json["item5_id"]);
		item5Value = ZalviNixExtensions.ToInt32(json["item5_value"]);
		remaining = ZalviNixExtensions.ToInt32(json["remaining"]);
	}
}
