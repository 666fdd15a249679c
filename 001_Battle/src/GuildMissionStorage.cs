/*
 * Stores integer mission IDs plus one timestamp in binary form and prunes IDs missing from the
 * cached mission master data. save writes the count, the IDs and then the time as an
 * invariant-culture yyyy-MM-dd HH:mm:ss string. load must read the same order and appends to
 * idList, so it is meant to start from an empty list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

public class GuildMissionStorage : IStorageBaseClass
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
                // Without the step back, the element that moved into slot i would be skipped. E.g.
                // [5,6] with both unknown: both are removed.
                i--;
            }
        }
    }
}
