/*
 * Builds lookup tables of UserHintData from server JSON, with one setter per table, and each
 * setter replaces its table's contents. The single-level tables map a JSON key to a hint.
 * QuestHintData and EventData are two-level: group key, then hint key. SetData also rebuilds the
 * shared GameDataManager.EventHintGroupIds list from EventData's group keys, so that list changes
 * together with EventData. Every setter clears its table first, so null or non-object input leaves
 * the table empty, and each setter locks the table object it fills while parsing.
 */
using LitJson;
using System.Collections.Generic;

public class UserHintDataController : SuperDataController
{
    public Dictionary<string, UserHintData> MultiData { get; private set; }

    public Dictionary<string, UserHintData> HardHintData { get; private set; }

    public Dictionary<string, UserHintData> GuildReleaseHintData { get; private set; }

    public Dictionary<string, UserHintData> GuildTopHintData { get; private set; }

    public Dictionary<string, Dictionary<string, UserHintData>> QuestHintData { get; private set; }

    public Dictionary<string, Dictionary<string, UserHintData>> EventData { get; private set; }

    /// <summary>
    /// Creates all six tables once, so readers never see null; the setters refill these same
    /// instances rather than replacing them.
    /// </summary>
    void Awake()
    {
        EventData              = new Dictionary<string, Dictionary<string, UserHintData>>();
        MultiData              = new Dictionary<string, UserHintData>();
        HardHintData           = new Dictionary<string, UserHintData>();
        QuestHintData          = new Dictionary<string, Dictionary<string, UserHintData>>();
        GuildReleaseHintData   = new Dictionary<string, UserHintData>();
        GuildTopHintData       = new Dictionary<string, UserHintData>();
    }

    public override void SetData(JsonData json)
    {
        // Both clears run before the null check, so null input leaves EventData and the group id
        // list empty.
        EventData.Clear();
        Singleton<GameDataManager>.Instance.EventHintGroupIds.Clear();

        if (json == null)
        {
            return;
        }

        lock(EventData) 
        {
            if (!json.IsObject)
            {
                return;
            }

            var dic = json.GetDictionary();
            // A new list replaces the one just cleared, so code still holding the old list
            // reference sees it empty rather than filled with the new ids.
            Singleton<GameDataManager>.Instance.EventHintGroupIds = new List<int>();
            foreach(var val1 in dic)
            {
                // Each group value must itself be a JSON object; its entries become that group's
                // inner dictionary.
                var sec_dic = val1.Value.GetDictionary();
                foreach(var val2 in sec_dic)
                {
                    UserHintData userData = new UserHintData();
                    userData.Set(val2.Value);

                    if(!EventData.ContainsKey(val1.Key))
                    {
                        Dictionary<string, UserHintData> add_data = new Dictionary<string, UserHintData>();
                        add_data.Add(val2.Key, userData);

                        EventData.Add(val1.Key, add_data);
                    }
                    else
                    {
                        // If a hint key repeats inside a group, the first hint is kept and the
                        // later one is dropped.
                        if(!EventData[val1.Key].ContainsKey(val2.Key))
                        {
                            EventData[val1.Key].Add(val2.Key, userData);
                        }
                    }
                }

                // Each group key is converted with ToInt32 and recorded once, after that group's
                // hints are stored.
                Singleton<GameDataManager>.Instance.EventHintGroupIds.Add(val1.Key.ToInt32());
            }

            // Sorting makes the ids ascending whatever the JSON order; for example, groups "12",
            // "3" and "7" give [3, 7, 12].
            Singleton<GameDataManager>.Instance.EventHintGroupIds.Sort();
        }
    }

    /// <summary>
    /// Rebuilds MultiData as a flat key-to-hint map. SetGuildReleaseData, SetGuildTopData and
    /// SetHardHintData follow the same steps for their own tables.
    /// </summary>
    public void SetMultiData(JsonData json)
    {
        MultiData.Clear();

        if(json == null)
        {
            return;
        }

        lock(MultiData)
        {
            if(!json.IsObject)
            {
                return;
            }

            foreach(var val in json.GetDictionary())
            {
                UserHintData userData = new UserHintData();
                userData.Set(val.Value);

                MultiData.Add(val.Key, userData);
            }
        }
    }

    public void SetGuildReleaseData(JsonData json)
    {
        GuildReleaseHintData.Clear();

        if (json == null)
        {
            return;
        }

        lock (GuildReleaseHintData)
        {
            if (!json.IsObject)
            {
                return;
            }

            foreach (var val in json.GetDictionary())
            {
                UserHintData userData = new UserHintData();
                userData.Set(val.Value);

                GuildReleaseHintData.Add(val.Key, userData);
            }
        }
    }

    public void SetGuildTopData(JsonData json)
    {
        GuildTopHintData.Clear();

        if (json == null)
        {
            return;
        }

        lock (GuildTopHintData)
        {
            if (!json.IsObject)
            {
                return;
            }

            foreach (var val in json.GetDictionary())
            {
                UserHintData userData = new UserHintData();
                userData.Set(val.Value);

                GuildTopHintData.Add(val.Key, userData);
            }
        }
    }

    public void SetHardHintData(JsonData json)
    {
        HardHintData.Clear();

        if (json == null)
        {
            return;
        }

        lock (HardHintData)
        {
            if (!json.IsObject)
            {
                return;
            }

            foreach (var val in json.GetDictionary())
            {
                UserHintData userData = new UserHintData();
                userData.Set(val.Value);

                HardHintData.Add(val.Key, userData);
            }
        }
    }

    /// <summary>
    /// Uses the same two-level fill as SetData, but targets QuestHintData and leaves the event
    /// group id list untouched.
    /// </summary>
    public void SetQuestHintData(JsonData json)
    {
        QuestHintData.Clear();

        if (json == null)
        {
            return;
        }

        lock (QuestHintData)
        {
            if (!json.IsObject)
            {
                return;
            }

            var dic = json.GetDictionary();
            foreach (var val1 in dic)
            {
                var sec_dic = val1.Value.GetDictionary();
                foreach (var val2 in sec_dic)
                {
                    UserHintData userData = new UserHintData();
                    userData.Set(val2.Value);

                    if (!QuestHintData.ContainsKey(val1.Key))
                    {
                        Dictionary<string, UserHintData> add_data = new Dictionary<string, UserHintData>();
                        add_data.Add(val2.Key, userData);

                        QuestHintData.Add(val1.Key, add_data);
                    }
                    else
                    {
                        // As in SetData, a repeated hint key within a quest group keeps the first
                        // hint.
                        if (!QuestHintData[val1.Key].ContainsKey(val2.Key))
                        {
                            QuestHintData[val1.Key].Add(val2.Key, userData);
                        }
                    }
                }
            }
        }
    }
}
