/*
 * Keeps the user's raid event reward statuses, parsed from a JSON array and keyed by integer
 * reward id. GetData finds a record by that id.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserRaidEventRewardDataController : SuperDataController
{
    public Dictionary<int, UserRaidEventRewardData> Data { get; private set; }

    private void Awake()
    {
        Data = new Dictionary<int, UserRaidEventRewardData>();
    }

    public override void SetData(JsonData json)
    {
        // A null payload keeps the old records, while a non-array payload leaves Data empty.
        if (json == null) return;
        Data.Clear();

        lock (Data)
        {
            if (json.IsArray)
            {
                for (int i = 0; i < json.Count; i++)
                {
                    var data = new UserRaidEventRewardData();
                    data.Set(json[i]);
                    // A repeated reward_id makes Add throw, which stops the load with only the
                    // earlier records stored.
                    Data.Add(data.reward_id, data);
                }
            }
        }
    }

    /// <summary>
    /// Compares the int reward_id against a long by widening and scans instead of indexing. An id
    /// outside the int range never matches and yields null.
    /// </summary>
    public UserRaidEventRewardData GetData(long id)
    {
        foreach (KeyValuePair<int, UserRaidEventRewardData> item in Data)
        {
            if (item.Value.reward_id == id)
            {
                return item.Value;
            }
        }
        return null;
    }

}

public class UserRaidEventRewardData : BaseGameData
{
    public int reward_id { get; private set; }
    public int status { get; private set; }
    
    public void Set(JsonData json)
    {
        reward_id = Convert.ToInt32(json["reward_id"].ToString());
        status = Convert.ToInt32(json["status"].ToString());
    }
}
