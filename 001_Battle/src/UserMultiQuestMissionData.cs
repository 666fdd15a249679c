/*
 * Stores the list of integer mission values for each multi-play quest key, as sent in a JSON
 * object of arrays. SetData rebuilds the map and GetData looks up a list by a numeric id.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UserMultiQuestMissionDataController : SuperDataController
{
    public Dictionary<string, List<int>> missionData { get; private set; }

    private void Awake()
    {
        missionData = new Dictionary<string, List<int>>();
    }

    public override void SetData(JsonData json)
    {
        if (json == null) return;

        missionData.Clear();

        lock (missionData)
        {
            if (json.IsObject)
            {
                foreach (var jsonObj in json.GetDictionary())
                {
                    var data = new List<int>();
                    missionData.Add(jsonObj.Key, data);
                    // Each value must be a JSON array. Its elements are converted in order, so an
                    // empty array gives an empty list.
                    for (int i = 0; i < jsonObj.Value.Count; i++)
                    {
                        missionData[jsonObj.Key].Add(jsonObj.Value[i].ToInt32());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches keys against the decimal text of id, so id 42 finds key "42". The stored list itself
    /// is returned, so changes made by the caller show up in missionData.
    /// </summary>
    public List<int> GetData(long id)
    {
        foreach (KeyValuePair<string, List<int>> item in missionData)
        {
            if (item.Key == id.ToString())
            {
                return item.Value;
            }
        }
        return null;
    }
}

public class UserMultiQuestMissionData : BaseGameData
{
    public long userId { get; private set; }
    public long missionId { get; private set; }
    public int status { get; private set; }

    public void Set(JsonData json)
    {
        userId = Convert.ToInt64(json["user_id"].ToString());
        missionId = Convert.ToInt64(json["mission_id"].ToString());
        status = Convert.ToInt32(json["status"].ToString());
    }
}
