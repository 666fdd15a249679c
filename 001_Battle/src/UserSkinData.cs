/*
 * Maps an integer key to a list of integer ids, parsed from a JSON object whose values are arrays.
 * Data is cleared first, so a null or non-object payload leaves it empty.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserSkinData : SuperDataController
{
    public Dictionary<int,List<int>> Data { get; private set; }
    
    private void Awake()
    {
        Data = new Dictionary<int, List<int>>();
    }

    public override void SetData(JsonData json)
    {
        Data.Clear();
        if (json == null)
            return;

        lock (Data)
        {
            if (!json.IsObject)
                return;

            foreach (var jsonObj in json.GetDictionary())
            {
                int key = Convert.ToInt32(jsonObj.Key.ToString());
                List<int> list = new List<int>();
                foreach (var id in jsonObj.Value)
                {
                    list.Add(Convert.ToInt32(id.ToString()));
                }
                
                // Keys are parsed to int, so two JSON keys that parse to the same number collapse
                // into one entry, and the later list replaces the earlier one.
                if(Data.ContainsKey(key))
                    Data[key] = list;
                else
                    Data.Add(key, list);
            }
        }
    }
}
