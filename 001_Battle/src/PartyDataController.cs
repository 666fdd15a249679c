/*
 * Keeps the player's parties as a list rebuilt from a JSON array, with lookup by id, deep cloning
 * and pairwise in-place copying. SetData clears and refills Data under a lock on the list object,
 * so Awake must have created it first. A null or non-array payload leaves the current list
 * untouched.
 */
using LitJson;
using System.Collections.Generic;

public class PartyDataController : SuperDataController
{
    public List<PartyData> Data { get; private set; }

    void Awake()
    {
        this.Data = new List<PartyData>();
    }

    public override void SetData(JsonData json)
    {
        if (json == null)
            return;

        lock (this.Data)
        {
            if (!json.IsArray)
                return;

            this.Data.Clear();

            for (int i = 0; i < json.Count; i++)
            {
                var md = new PartyData();
                md.Set(json[i]);
                Data.Add(md);
            }
        }
    }

    public void CopyData(List<PartyData> data)
    {
        // Copies pairwise up to the shorter list; extra entries on either side are ignored, and a
        // null argument copies nothing.
        for (int i = 0; data != null && i < Data.Count && i < data.Count; i++)
        {
            Data[i].Copy(data[i]);
        }
    }

    public PartyData GetData(long id)
    {
        for (int i = 0; i < Data.Count; i++)
        {
            if (Data[i].id == id)
                return Data[i];
        }
        return null;
    }

    public List<PartyData> PartyDataClone()
    {
        var ret = new List<PartyData>();
        foreach (var data in Data)
        {
            ret.Add(data.Clone());
        }
        return ret;
    }

    /// <summary>
    /// Returns the zero-based position of the party in the GameDataManager singleton's partyData
    /// list, not in this instance's Data. An unknown ID also returns 0, the same result as the
    /// first party.
    /// </summary>
    public int GetPartyNum(long ID)
    {
        int num = 0;
        foreach (PartyData data in Singleton<GameDataManager>.Instance.partyData.Data)
        {
            if (data.id == ID)
            {
                return num;
            }
            num++;
        }

        return 0;
    }
}
