/*
 * Holds the user's quest map statuses, parsed from a JSON array of records with user, map,
 * difficulty and status fields. SetData groups them into a two-level dictionary keyed first by the
 * decimal text of the difficulty and then by that of the map id. GetData reads one record back
 * using those strings.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserQuestMapDataController : SuperDataController
{
    public Dictionary<string, Dictionary<string,UserQuestMapData>> Data{ get; private set;}

    private void Awake()
    {
        Data = new Dictionary<string, Dictionary<string, UserQuestMapData>>();
    }

    public override void SetData(JsonData json)
    {
        if (json == null) return;
        Data.Clear();
        lock (Data)
        {
            // Data is already cleared at this point, so a non-array payload leaves it empty.
            if (!json.IsArray)
                return;
            for (int i = 0; i < json.Count; i++)
            {
                var data = new UserQuestMapData();
                data.Set(json[i]);

                // For example, a record with difficulty 2 and map 15 is stored at Data["2"]["15"].
                if(!Data.ContainsKey(data.difficulty.ToString()))
                {
                    var tmpList = new Dictionary<string,UserQuestMapData>();
                    tmpList.Add(data.mapId.ToString(),data);
                    Data.Add(data.difficulty.ToString(),tmpList);
                }
                else
                {
                    // A repeated map id within the same difficulty makes Add throw, which leaves
                    // Data holding only the records that came before it.
                    Data[data.difficulty.ToString()].Add(data.mapId.ToString(),data);
                }
            }

        }
    }

    /// <summary>
    /// Walks both levels in turn instead of indexing. The result matches a direct keyed lookup and
    /// is null when the entry is absent.
    /// </summary>
    public UserQuestMapData GetData(string id,string diffiulty)
    {
        foreach (KeyValuePair<string,Dictionary<string, UserQuestMapData>> questList in Data)
        {
            if(questList.Key == diffiulty)
            {
                foreach(KeyValuePair<string, UserQuestMapData> quest in questList.Value)
                {
                    if(quest.Key == id)
                        return quest.Value;
                }
            }
        }
        return null;
    }
}

public class UserQuestMapData : BaseGameData
{
    public long userId { get; private set; }
    public long mapId { get; private set; }
    public int difficulty { get; private set; }
    public int status { get; private set; }

    public void Set(JsonData json)
    {
        userId = Convert.ToInt64(json["user_id"].ToString());
        mapId = Convert.ToInt64(json["map_id"].ToString());
        difficulty = Convert.ToInt32(json["difficulty"].ToString());
        status = Convert.ToInt32(json["status"].ToString());
    }
}
