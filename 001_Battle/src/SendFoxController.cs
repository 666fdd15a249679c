/*
 * Turns a JSON array of id, key and value records into SendFoxData entries and then passes each
 * entry to the plugin call, giving the id twice followed by key and value. Null or non-array input
 * returns before the lock, so the previous list stays as it was and nothing is sent.
 */
using LitJson;
using System;
using System.Collections.Generic;

public class SendFoxController : SuperDataController
{
    private List<SendFoxData> Data;

    void Awake()
    {
        this.Data = new List<SendFoxData>();
    }

    public override void SetData(JsonData json)
    {
        if (json == null)
            return;

        if (!json.IsArray)
            return;

        lock (this.Data)
        {
            this.Data.Clear();

            for (int i = 0; i < json.Count; i++)
            {
                var md = new SendFoxData();
                md.Set(json[i]);
                Data.Add(md);
            }

            for (int i = 0; i < Data.Count; i++)
            {
                FoxPlugin.sendLtvWithParameter(Data[i].id, Data[i].id, Data[i].key, Data[i].value);
            }
            
        }
    }
}

public class SendFoxData : BaseGameData
{
    public int id;
    public string key;
    public string value;

    public void Set(JsonData json)
    {
        // id goes through ToString and Convert.ToInt32, so text that is not an integer throws.
        this.id = Convert.ToInt32(json["id"].ToString());
        this.key = json["key"].ToString();
        this.value = json["value"].ToString();
    }
}
