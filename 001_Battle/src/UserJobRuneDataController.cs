/*
 * Replaces Data with the runes from a JSON array, keyed by rune_id. Null or non-array input
 * returns before Clear, so old entries remain.
 */
using LitJson;
using System.Collections.Generic;

public class UserJobRuneDataController : SuperDataController
{
    public Dictionary<int, UserJobRuneData> Data { get; private set; }

    void Awake()
    {
        Data = new Dictionary<int, UserJobRuneData>();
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
                var data = new UserJobRuneData();
                data.Set(json[i]);

                // A repeated rune_id in the array makes Add throw.
                Data.Add(data.rune_id, data);
            }
        }
    }
}
