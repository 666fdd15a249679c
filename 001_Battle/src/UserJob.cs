/*
 * Replaces Data with the job records from a JSON array, keyed by job_id. Null or non-array input
 * returns before Clear and keeps the old entries; a repeated job_id makes Add throw.
 */
using LitJson;
using System.Collections.Generic;

public class UserJob : SuperDataController
{
    public Dictionary<int, UserJobData> Data { get; private set; }

    void Awake()
    {
        Data = new Dictionary<int, UserJobData>();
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
                var data = new UserJobData();
                data.Set(json[i]);

                Data.Add(data.job_id, data);
            }
        }
    }
}
