/*
 * Holds the user's gacha movie records, rebuilt from a JSON object whose keys are movie ids and
 * whose values are statuses, along with a separate flat list of ids filled from a JSON array. The
 * dictionary is created in Awake, so SetData must not run before it. The id list exists from
 * construction.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserMovieDataController : SuperDataController
{
    public Dictionary<int, UserGachaMovie> GachaMovieData{ get; private set;}

    private void Awake()
    {
        GachaMovieData = new Dictionary<int, UserGachaMovie>();
    }

    public List<int> GachaMovieIds = new List<int>();

    public override void SetData(JsonData json)
    {
        // Clearing comes before the null check, so a null payload leaves the dictionary empty
        // rather than keeping earlier records.
        GachaMovieData.Clear();
        if (json == null) return;
        lock (GachaMovieData)
        {
            if (!json.IsObject)
                return;

                foreach (var jsonObj in json.GetDictionary())
                {
                    var data = new UserGachaMovie();
                    data.SetJson(jsonObj.Key, jsonObj.Value.ToString());
                    // Keys are parsed to int, so if two keys parse to the same id, the first one
                    // enumerated is kept and the rest are dropped.
                    if(!GachaMovieData.ContainsKey(data.id))
                        GachaMovieData.Add(data.id,data);
                }

        }
    }

    public void SetListData(JsonData json)
    {
        GachaMovieIds.Clear();
        if (json == null) return;
        lock (GachaMovieIds)
        {
            for (int i = 0; i < json.Count; i++)
            {
                // Each array element is read through its string form, in array order, so duplicate
                // ids are kept.
                GachaMovieIds.Add(Convert.ToInt32(json[i].ToString()));
            }
        }
    }

    public class UserGachaMovie:BaseGameData
    {
        public int id { get; private set; }
        public int status { get; private set; }

        public void Set(JsonData json)
        {
            id = Convert.ToInt32(json.ToString());
            status = Convert.ToInt32(json.ToString());
        }

        public void SetJson(string idStr,string statusStr)
        {
            id = idStr.ToInt32();
            status = statusStr.ToInt32();
        }
    }
}
