/*
 * Stores id and ts strings as two separate lists, each written as an int32 count followed by its
 * items. load reads them back in the same order and appends them to the current contents.
 */
using System.Collections.Generic;
using System.IO;

public class MessageTsData : IStorageBaseClass
{
	public List<string> id = new List<string>();
	public List<string> ts = new List<string>();
	
	public void save(BinaryWriter writer)
	{
		writer.Write(id.Count);
		for (int i = 0; i < id.Count; i++)
		{
			writer.Write(id[i]);
		}
		
		writer.Write(ts.Count);
		for (int i = 0; i < ts.Count; i++)
		{
			writer.Write(ts[i]);

		}
	}
	
	public void load(BinaryReader reader)
	{
		int num = reader.ReadInt32();
		for (int i = 0; i < num; i++)
		{
			this.id.Add(reader.ReadString());
		}
		
		num = reader.ReadInt32();
		for (int i = 0; i < num; i++)
		{
			this.ts.Add(reader.ReadString());
		}
	}
}
