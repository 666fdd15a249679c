/*
 * Reads one owned-item record from JSON, converting each number through its string form. category
 * comes from the "category_id" key, and UserItemDataController later casts it to ItemCategory to
 * group items.
 */
using LitJson;
using System;

public class UserItemData : BaseGameData
{
    public long userId { get; private set; }
    public int itemId { get; private set; }
    public int category { get; private set; }
    public int num { get; private set; }
    public string created_time { get; private set; }
    public string updated_time { get; private set; }

    public void Set(JsonData json)
    {
        userId = Convert.ToInt64(json["user_id"].ToString());
        itemId = Convert.ToInt32(json["item_id"].ToString());
        num = Convert.ToInt32(json["num"].ToString());
        created_time = json["created_time"].ToString();
        updated_time = json["updated_time"].ToString();
        category = Convert.ToInt32(json["category_id"].ToString());
    }
}
