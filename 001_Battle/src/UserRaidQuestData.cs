/*
 * Tracks the user's raid quest statuses from a JSON object that maps quest id strings to status
 * strings. Records are stored under the raw key, and GetData finds one by comparing its parsed
 * quest id.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserRaidQuestDataController : SuperDataController
{
    public Dictionary<string, UserRaidQuestData> Data { get; private set; }

    private void Awake()
    {
        Data = new Dictionary<string, UserRaidQuestData>();
    }

    public override void SetData(JsonData json)
    {
        // The return comes before Clear, so a null payload keeps the previous records, while a
        // non-object payload leaves Data empty.
        if (json == null) return;
        Data.Clear();

        lock (Data)
        {
            if (json.IsObject)
            {
                foreach (var jsonObj in json.GetDictionary())
                {
                    var data = new UserRaidQuestData();
                    data.SetJson(jsonObj.Key, jsonObj.Value.ToString());
                    Data.Add(jsonObj.Key, data);
                }
            }
        }
    }

    /// <summary>
    /// Scans the values in order and returns the first match or null.
    /// </summary>
    public UserRaidQuestData GetData(long id)
    {
        foreach (KeyValuePair<string, UserRaidQuestData> item in Data)
        {
            if (item.Value.questId == id)
            {
                return item.Value;
            }
        }
        return null;
    }
}

public class UserRaidQuestData : BaseGameData
{
    public long questId { get; private set; }
    public int status { get; private set; }

    public void Set(JsonData json)
    {
        questId = Convert.ToInt64(json["quest_id"].ToString());
        status = Convert.ToInt32(json["status"].ToString());
    }

    /// <summary>
    /// Both strings go through ToInt32, so the quest id is held as a long but parsed with the int
    /// conversion.
    /// </summary>
    public void SetJson(string questIdStr,string statusStr)
    {
        questId = questIdStr.ToInt32();
        status = statusStr.ToInt32();
    }
}
