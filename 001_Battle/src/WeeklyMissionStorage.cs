/*
 * Persists a weekly list of integer mission IDs and one timestamp in binary form, and removes IDs
 * that the cached mission master data lacks. save writes the count, each ID, then the time as an
 * invariant-culture yyyy-MM-dd HH:mm:ss string. load reads back in that order and appends to
 * idList instead of clearing it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

public class WeeklyMissionStorage : IStorageBaseClass
{
    private string date;
    public DateTime dateTime;
    public List<int> idList = new List<int>();

    public void save(BinaryWriter writer)
    {
        writer.Write(idList.Count);

        for (int i = 0; i < idList.Count; i++)
        {
            writer.Write(idList[i]);
        }

        string format = "yyyy-MM-dd HH:mm:ss";
        date = dateTime.ToString(format, CultureInfo.InvariantCulture);
        writer.Write(date);
    }

    public void load(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            idList.Add(reader.ReadInt32());
        }

        date = reader.ReadString();
        dateTime = DateTimeConvert.FromString(date);
    }

    public void CheckRewardMaster()
    {
        for (int i = 0; i < idList.Count; i++)
        {
            if (!CacheManager.MissionMasterData.ContainsKey(idList[i].ToString()))
            {
                idList.RemoveAt(i);
                // Stepping back rechecks the element that shifted into slot i. E.g. [5,6] with
                // both unknown: 5 is removed at i=0, i returns to 0, and 6 is removed.
                i--;
            }
        }
    }
}
