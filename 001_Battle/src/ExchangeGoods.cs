/*
 * Holds one exchange offer read from a JSON object: an id, a price, a purchase limit, an optional
 * limit reset, five item slots that each have a type, id and value, and a remaining count. Set
 * copies each value by key and converts it to an int.
 */
using LitJson;
using UnityEngine;

public class ExchangeGoods
{
	public int id;

	public int price;

	public int limit;

	public int limitReset;

	public int item1Type;

	public int item1Id;

	public int item1Value;

	public int item2Type;

	public int item2Id;

	public int item2Value;

	public int item3Type;

	public int item3Id;

	public int item3Value;

	public int item4Type;

	public int item4Id;

	public int item4Value;

	public int item5Type;

	public int item5Id;

	public int item5Value;

	public int remaining;

	public void Set(JsonData json)
	{
		id = json["id"].ToInt32();
		price = json["price"].ToInt32();
		limit = json["purchase_limit"].ToInt32();
		// Only limit_reset is checked before it is read. When the key is absent, limitReset keeps
		// its earlier value, which is zero on a new instance. Every other key is read without a
		// check.
		if (json.KeyExists("limit_reset"))
		{
			limitReset = json["limit_reset"].ToInt32();
		}
		item1Type = json["item1_type"].ToInt32();
		item1Id = json["item1_id"].ToInt32();
		item1Value = json["item1_value"].ToInt32();
		item2Type = json["item2_type"].ToInt32();
		item2Id = json["item2_id"].ToInt32();
		item2Value = json["item2_value"].ToInt32();
		item3Type = json["item3_type"].ToInt32();
		item3Id = json["item3_id"].ToInt32();
		item3Value = json["item3_value"].ToInt32();
		item4Type = json["item4_type"].ToInt32();
		item4Id = json["item4_id"].ToInt32();
		item4Value = json["item4_value"].ToInt32();
		item5Type = json["item5_type"].ToInt32();
		item5Id = json["item5_id"].ToInt32();
		item5Value = json["item5_value"].ToInt32();
		remaining = json["remaining"].ToInt32();
	}
}
