/*
 * Holds one shop entry read from a LitJson object. SetData copies fixed keys into fields,
 * including five item slots with a type, an id and an amount each. It converts the start and end
 * times from Unix time strings into DateTime.
 */
using System;
using LitJson;

public class ItemShopGoods
{
    public int id;
    public string itemName;
    public string comment;
    public string description;
    public int mrLowerLimit;
    public int mrUpperLimit;
    public int price;
    public int purchase_limit;
    public int assetType1;
    public int item1Id;
    public int item1Value;
    public int assetType2;
    public int item2Id;
    public int item2Value;
    public int assetType3;
    public int item3Id;
    public int item3Value;
    public int assetType4;
    public int item4Id;
    public int item4Value;
    public int assetType5;
    public int item5Id;
    public int item5Value;
    public int remaining;
    public DateTime startTime;
    public DateTime endTime;
  
    public void SetData(JsonData json)
    {
        id = json["id"].ToInt32();
        itemName = json["item_name"].ToString();
        // Only comment has a fallback, a fixed Japanese placeholder; every other key is read
        // without an existence check.
        comment = json.KeyExists("comment") ? json["comment"].ToString() : "アイテムの説明が入る";
        description = json["description"].ToString();
        mrLowerLimit = json["mr_lower_limit"].ToInt32();
        mrUpperLimit = json["mr_upper_limit"].ToInt32();
        price = json["price"].ToInt32();
        purchase_limit = json["purchase_limit"].ToInt32();

        // A type given as "0" is stored as 2, and any other value is converted as is, e.g. "3"
        // stays 3; the same rule applies to all five slots.
        assetType1 = (json["item1_type"].ToString() == "0") ? 2 : json["item1_type"].ToInt32();
        item1Id = json["item1_id"].ToInt32();
        item1Value = json["item1_value"].ToInt32();
        assetType2 = (json["item2_type"].ToString() == "0") ? 2 : json["item2_type"].ToInt32(); ;
        item2Id = json["item2_id"].ToInt32();
        item2Value = json["item2_value"].ToInt32();
        assetType3 = (json["item3_type"].ToString() == "0") ? 2 : json["item3_type"].ToInt32(); ;
        item3Id = json["item3_id"].ToInt32();
        item3Value = json["item3_value"].ToInt32();
        assetType4 = (json["item4_type"].ToString() == "0") ? 2 : json["item4_type"].ToInt32(); ;
        item4Id = json["item4_id"].ToInt32();
        item4Value = json["item4_value"].ToInt32();
        assetType5 = (json["item5_type"].ToString() == "0") ? 2 : json["item5_type"].ToInt32();
        item5Id = json["item5_id"].ToInt32();
        item5Value = json["item5_value"].ToInt32();
        remaining = json["remaining"].ToInt32();

        // Both times arrive as strings of Unix seconds and go through GetDateTime.
        startTime = GetDateTime(json["start_time"].ToString());
        endTime = GetDateTime(json["end_time"].ToString());
    }

    private DateTime GetDateTime(string time)
    {
        // Convert.ToInt64 throws on text that is not a whole number, so a malformed time aborts
        // SetData partway, with the earlier fields already set.
        var unixTime = Convert.ToInt64(time);
        return DateTimeConvert.FromUnixTime(unixTime);
    }
}
