/*
 * Loads guild raid reward rows from a JSON array into a map keyed by dimension category id, then
 * by index, and answers two queries over it: fetching one row, or whether a category holds any row
 * with status 1. SetData fills the map that Awake creates.
 */
using System.Collections.Generic;
using LitJson;

public class UserGuildRaidRewardDataController : SuperDataController
{
    public Dictionary<int, Dictionary<int, UserGuildRaidRewardData>> Data { get; private set; }

    void Awake()
    {
        Data = new Dictionary<int, Dictionary<int, UserGuildRaidRewardData>>();
    }

    public override void SetData(JsonData json)
    {
        // A null payload keeps the previous rows, while a non-array payload leaves the map empty.
        if (json == null) { return; }
        Data.Clear();
        lock (Data)
        {
            if (json.IsArray)
            {
                for (int i = 0; i < json.Count; i++)
                {
                    var guildRaid = new UserGuildRaidRewardData();
                    guildRaid.Set(json[i]);
                    if (Data.ContainsKey(guildRaid.dimension_category_id))
                    {
                        // A repeated index within one category makes Dictionary.Add throw
                        // ArgumentException.
                        Data[guildRaid.dimension_category_id].Add(guildRaid.index, guildRaid);
                    }
                    else
                    {
                        var d = new Dictionary<int, UserGuildRaidRewardData>();
                        d.Add(guildRaid.index, guildRaid);
                        Data.Add(guildRaid.dimension_category_id, d);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null when either the category or the index is absent.
    /// </summary>
    public UserGuildRaidRewardData GetData(int id, int index)
    {
        if (!Data.ContainsKey(id) || !Data[id].ContainsKey(index))
        {
            return null;
        }
        return Data[id][index];
    }

    /// <summary>
    /// Scans the category's rows and returns true at the first status of 1; an unknown category
    /// returns false.
    /// </summary>
    public bool GetReceivePossibleFlag(int id)
    {
        if (!Data.ContainsKey(id))
        {
            return false;
        }
        foreach (KeyValuePair<int, UserGuildRaidRewardData> kvp in Data[id])
        {
            if (kvp.Value.status == 1)
            {
                return true;
            }
        }
        return false;
    }
}

public class UserGuildRaidRewardData : BaseGameData
{
    public UserGuildRaidRewardData() { }

    public long user_id { get; private set; }
    public int dimension_category_id { get; private set; }
    public int index { get; private set; }
    public int status { get; private set; }

    /// <summary>
    /// Every field is read through ToString and Convert, so a missing key or a non-numeric value
    /// throws.
    /// </summary>
    public void Set(JsonData json)
    {
        user_id = System.Convert.ToInt64(json["user_id"].ToString());
        dimension_category_id = System.Convert.ToInt32(json["dimension_category_id"].ToString());
        index = System.Convert.ToInt32(json["index"].ToString());
        status = System.Convert.ToInt32(json["status"].ToString());
    }
}
