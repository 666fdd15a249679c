/*
 * Keeps the user's raid event points, parsed from a JSON array of records with an event id and a
 * point total. Each record is stored under the decimal text of its event id, and GetData returns a
 * record by numeric event id.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserRaidEventDataController : SuperDataController
{
    public Dictionary<string, UserRaidEventData> Data{ get; private set;}

    private void Awake()
    {
        Data = new Dictionary<string, UserRaidEventData>();
    }

    public override void SetData(JsonData json)
    {
        // A null payload keeps the old data, while a non-array payload leaves it empty.
        if (json == null) return;
        Data.Clear();

        lock (Data)
        {
            if (json.IsArray)
            {
                for (int i = 0; i < json.Count; i++)
                {
                    var data = new UserRaidEventData();
                    data.Set(json[i]);
                    // A repeated event_id makes Add throw partway through the array.
                    Data.Add(data.eventId.ToString(), data);
                }
            }
        }
    }

    /// <summary>
    /// Scans the values in order and returns the first record with a matching eventId, or null.
    /// </summary>
    public UserRaidEventData GetData(long id)
    {
        foreach (KeyValuePair<string, UserRaidEventData> item in Data)
        {
            if (item.Value.eventId == id)
            {
                return item.Value;
            }
        }
        return null;
    }

}

public class UserRaidEventData : BaseGameData
{
    public long eventId { get; private set; }
    public long point { get; private set; }

    public void Set(JsonData json)
    {
        eventId = Convert.ToInt64(json["event_id"].ToString());
        point = Convert.ToInt64(json["point"].ToString());
    }
}
