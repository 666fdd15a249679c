/*
 * Persists reward ids as an Int32 count followed by each id, and prunes ids missing from the
 * mission master data.
 */
using System;
using System.IO;
using System.Collections.Generic;

public class RewardStorage : IStorageBaseClass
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
		// load appends to idList without clearing it first.
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			idList.Add(reader.ReadInt32());
		}
	}

	public void CheckMaster()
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
