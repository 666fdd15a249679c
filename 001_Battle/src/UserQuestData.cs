/*
 * Holds the user's quest statuses grouped by difficulty. They are parsed from a JSON object whose
 * keys are difficulties and whose values are objects that map quest ids to statuses. SetData
 * builds a two-level dictionary, with difficulty as the outer key and quest id as the inner key,
 * both kept as the JSON key strings, and GetData reads one record back.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserQuestDataController : SuperDataController
{
    public Dictionary<string, Dictionary<string, UserQuestData>> Data { get; private set; }

    private void Awake()
    {
        Data = new Dictionary<string, Dictionary<string, UserQuestData>>();
    }

    public override void SetData(JsonData json)
    {
        // The return comes before Clear, so a null payload keeps the previous data.
        if (json == null) return;

        Data.Clear();

        lock (Data)
        {
            if (json.IsObject)
            {
                foreach (var jsonObjDifficulty in json.GetDictionary())
                {
                    foreach (var jsonQuestId in jsonObjDifficulty.Value.GetDictionary())
                    {
                        var data = new UserQuestData();
                        // Example: {"1":{"100":"2"}} yields Data["1"]["100"] with difficulty 1,
                        // questId 100 and status 2.
                        data.SetJson(jsonObjDifficulty.Key,jsonQuestId.Key, jsonQuestId.Value.ToString());
                        // The first quest of a difficulty creates its inner dictionary and later
                        // quests add to it, so a difficulty whose object is empty gets no entry.
                        if(!Data.ContainsKey(jsonObjDifficulty.Key))
                        {
                            var tmpList = new Dictionary<string, UserQuestData>();
                            tmpList.Add(jsonQuestId.Key,data);
                            Data.Add(jsonObjDifficulty.Key,tmpList);
                        }
                        else
                        {
                            Data[jsonObjDifficulty.Key].Add(jsonQuestId.Key,data);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes the quest id first and the difficulty second, the reverse of the SetJson order, and
    /// returns null when either level is missing.
    /// </summary>
    public UserQuestData GetData(string id,string diffiulty)
    {
        if(!Data.ContainsKey(diffiulty))
            return null;
        if (!Data[diffiulty].ContainsKey(id))
        {
            return null;
        }
        return Data[diffiulty][id];
    }
}

public class UserQuestData : BaseGameData
{
    public long questId { get; private set; }
    public int difficulty { get; private set; }
    public int status { get; private set; }

    public void Set(JsonData json)
    {
        questId = Convert.ToInt64(json["quest_id"].ToString());
        status = Convert.ToInt32(json["status"].ToString());
        difficulty = Convert.ToInt32(json["difficulty"].ToString());
    }

    public void SetJson(string difficultyStr,string questIdStr,string statusStr)
    {
        questId = questIdStr.ToInt32();
        status = statusStr.ToInt32();
        difficulty = difficultyStr.ToInt32();
    }
}
