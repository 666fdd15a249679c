/*
 * Keeps a list of integer mission IDs, written as a count followed by each value and read back in
 * the same order by appending to idList. CheckRewardMaster removes any ID whose string form is not
 * a key of the cached mission master data, stepping the index back after each removal so the
 * shifted element is still checked.
 */
using System;
using System.IO;
using System.Collections.Generic;

public class RewardMissionStorage : IStorageBaseClass
{
    public List<int> idList = new List<int>();

    public void save(BinaryWriter writer)
    {
        writer.Write(idList.Count);

        for (int i = 0; i < idList.Count; i++)
        {
            writer.Write(idList[i]);
        }
    }

    public void load(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            idList.Add(reader.ReadInt32());
        }
    }

    public void CheckRewardMaster()
    {
        for (int i = 0; i < idList.Count; i++)
        {
            if (!CacheManager.MissionMasterData.ContainsKey(idList[i].ToString()))
            {
                idList.RemoveAt(i);
                i--;
            }
        }
    }
}
