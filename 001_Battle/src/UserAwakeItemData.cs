/*
 * Reads one awake-item record from a LitJson object by converting each number through its string
 * form. user_id is parsed as a 64-bit value, and both timestamps are kept as raw strings.
 */
using LitJson;
using System;

public class UserAwakeItemData : BaseGameData
{
    public long userId { get; private set; }
    public int itemId { get; private set; }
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
    }
}
