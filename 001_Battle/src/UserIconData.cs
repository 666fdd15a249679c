/*
 * Reads one user icon record from JSON. user_id and icon_id are parsed through their string form
 * as 32-bit integers, and the timestamps stay strings.
 */
using LitJson;
using System;

public class UserIconData : BaseGameData
{
    public int user_id { get; private set; }
    public int icon_id { get; private set; }
    public string created_time { get; private set; }
    public string updated_time { get; private set; }

    public void Set(JsonData json)
    {
        user_id = Convert.ToInt32(json["user_id"].ToString());
        icon_id = Convert.ToInt32(json["icon_id"].ToString());
        created_time = json["created_time"].ToString();
        updated_time = json["updated_time"].ToString();
    }
}
