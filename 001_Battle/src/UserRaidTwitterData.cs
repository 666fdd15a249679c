/*
 * Holds the user's raid records keyed by time_index, parsed from a JSON array of objects. The
 * controller derives from MonoBehaviourCustom and initialises Data at construction, so SetData
 * does not depend on Awake.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserRaidTwitterDataController : MonoBehaviourCustom
{
    public Dictionary<int, UserRaidTwitterData> Data = new Dictionary<int, UserRaidTwitterData>();

    public void SetData(JsonData json)
    {
        if (json == null) return;
        Data.Clear();

        lock (Data)
        {
            if (json.IsArray)
            {
                for (int i = 0; i < json.Count; i++)
                {
                    var data = new UserRaidTwitterData();
                    data.Set(json[i]);
                    // When two records share a time_index, the first one in the array is kept and
                    // later ones are dropped.
                    if(!Data.ContainsKey(data.timeIndex))
                        Data.Add(data.timeIndex, data);
                }
            }
        }
    }

}

public sealed class UserRaidTwitterData
{
    public int userId;
    public int eventId;
    public int raidFlg;
    public string date;
    public int timeIndex;
    public string createTime;
    public string updateTime;
    
    public void Set(JsonData json)
    {
        userId = Convert.ToInt32(json["user_id"].ToString());
        eventId = Convert.ToInt32(json["event_id"].ToString());
        // raid_flag goes through the JsonData ToInt32 extension directly, while the other numeric
        // fields go through their string form. The date and time fields stay as raw strings.
        raidFlg = json["raid_flag"].ToInt32();
        date = json["date"].ToString();
        timeIndex = Convert.ToInt32(json["time_index"].ToString());
        createTime = json["created_time"].ToString();
        updateTime = json["updated_time"].ToString();
    }
}
