/*
 * Replaces Data with the icons from a JSON array, keyed by icon_id. Null or non-array input
 * returns before Clear, so the previous contents stay.
 */
using LitJson;
using System.Collections.Generic;

public class UserIconDataController : SuperDataController
{
    public Dictionary<int, UserIconData> Data { get; private set; }

    void Awake()
    {
        Data = new Dictionary<int, UserIconData>();
    }

    public override void SetData(JsonData json)
    {
        if (json == null)
        {
            return;
        }

        lock (Data)
        {
            if (!json.IsArray)
            {
                return;
            }

            Data.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                var data = new UserIconData();
                data.Set(json[i]);

                // A repeated icon_id in the array makes Add throw, which leaves Data only partly
                // filled.
                Data.Add(data.icon_id, data);
            }
        }
    }
}
