/*
 * Tracks the user's multi-play quest statuses, built from a JSON object that maps quest id strings
 * to status values. SetData rebuilds the dictionary keyed by the raw JSON key, and GetData finds a
 * record by its numeric quest id.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserMultiQuestDataController : SuperDataController
{
    public Dictionary<string, UserMultiQuestData> Data { get; private set; }

    private void Awake()
    {
        Data = new Dictionary<string, UserMultiQuestData>();
    }

    public override void SetData(JsonData json)
    {
        // A null payload returns before Clear, so the previous data is kept.
        if (json == null) return;
        Data.Clear();

        lock (Data)
        {
            if (json.IsObject)
            {
                foreach (var jsonObj in json.GetDictionary())
                {
                    var data = new UserMultiQuestData();
                    data.SetJson(jsonObj.Key, jsonObj.Value.ToString());
                    Data.Add(jsonObj.Key, data);
                }
            }
        }
    }

    /// <summary>
    /// Scans every entry instead of using the string key and returns the first record whose parsed
    /// questId equals id, or null.
    /// </summary>
    public UserMultiQuestData GetData(long id)
    {
        foreach (KeyValuePair<string, UserMultiQuestData> item in Data)
        {
            if (item.Value.questId == id)
            {
                return item.Value;
            }
        }
        return null;
    }
}

public class UserMultiQuestData : BaseGameData
{
    public long questId { get; private set; }
    public int status { get; private set; }

    public void Set(JsonData json)
    {
        questId = Convert.ToInt64(json["quest_id"].ToString());
        status = Convert.ToInt32(json["status"].ToString());
    }

    public void SetJson(string questIdStr,string statusStr)
    {
        questId = questIdStr.ToInt32();
        status = statusStr.ToInt32();
    }
}
