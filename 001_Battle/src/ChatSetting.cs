/*
 * Saves and loads chat settings and stored chat messages. ChatSetting writes its five lists with a
 * BinaryWriter, and load reads them back in the same order, so the two methods must stay in step.
 * MessageStorageData keeps eight parallel lists in which index i across all of them is one
 * message. It can write those messages as tab-separated text lines with a Base64 body, write them
 * ahead of an existing text file's lines, parse that text back, or use a separate binary form.
 */
using System.Collections.Generic;
using System;
using System.IO;

/// <summary>
/// Friend and group ids are kept apart from their push flags, and each list is saved with its own
/// count, so nothing ties the lengths of an id list and its flag list together.
/// </summary>
public class ChatSetting : IStorageBaseClass{
	public List<string> friendIdList = new List<string>();
	public List<bool> friendPushOn = new List<bool>();
	public List<string> groupIdList = new List<string>();
	public List<bool> groupPushOn = new List<bool>();
  	public List<bool> groupInvitePushOn = new List<bool>(); 

	/// <summary>
	/// Each list is written as an int32 count followed by its items, in the order friendIdList,
	/// friendPushOn, groupIdList, groupPushOn, groupInvitePushOn. Strings use BinaryWriter's
	/// length-prefixed encoding and bools take one byte each.
	/// </summary>
	public void save(BinaryWriter writer)
	{
		int i;
		writer.Write(friendIdList.Count);
		for (i = 0; i < this.friendIdList.Count; i ++)
		{
			writer.Write(friendIdList[i]);
		}
		
		writer.Write(friendPushOn.Count);
		for(i = 0; i < this.friendPushOn.Count; i ++)
		{
			writer.Write(friendPushOn[i]);
		}
			
		writer.Write(groupIdList.Count);
		for (i = 0; i < this.groupIdList.Count; i ++)
		{
			writer.Write(groupIdList[i]);
		}
		
		writer.Write(groupPushOn.Count);
		for(i = 0; i < this.groupPushOn.Count; i ++)
		{
			writer.Write(groupPushOn[i]);
		}
       
        writer.Write(groupInvitePushOn.Count);
		for (i = 0; i < groupInvitePushOn.Count; i++)
        {
           writer.Write(groupInvitePushOn[i]);
        }
	}

	/// <summary>
	/// Items are appended, so loading into a non-empty instance adds duplicates. The last block,
	/// groupInvitePushOn, is read after groupPushOn.
	/// </summary>
	public void load(BinaryReader reader)
	{
		int length = reader.ReadInt32();
		for(int i = 0; i < length; i ++)
		{
			this.friendIdList.Add(reader.ReadString());
		}

		length = reader.ReadInt32();
		for (int i = 0; i < length; i ++)
		{
			this.friendPushOn.Add(reader.ReadBoolean());
		}

		length = reader.ReadInt32();
		for (int i = 0; i < length; i ++)
		{
			this.groupIdList.Add(reader.ReadString());
		}
		
		length = reader.ReadInt32();
		for (int i = 0; i < length; i ++)
		{
			this.groupPushOn.Add(reader.ReadBoolean());
		}

		length = reader.ReadInt32();
		for (int i = 0; i < length; i ++)
		{
			this.groupInvitePushOn.Add(reader.ReadBoolean());
		}
		
	}
}


/// <summary>
/// Every list must hold at least type.Count items, because the writers index all eight lists with
/// the same i and take type's count as the record count.
/// </summary>
public class MessageStorageData : IStorageBaseClass
{
	public List<int> type = new List<int>();
	public List<string> num = new List<string>();
	public List<string> id = new List<string>();
	public List<string> senderId = new List<string>();
	public List<string> friendId = new List<string>();
	public List<string> message = new List<string>();
	public List<string> createTime = new List<string>();
	public List<string> updatedTime = new List<string>();

	/// <summary>
	/// Writes one line per message with the fields in the order type, num, id, senderId, friendId,
	/// message, createTime, updatedTime, separated by tabs. The body is Base64 of its UTF-8 bytes,
	/// so a tab or newline inside it cannot break the line format; for example "hi" becomes "aGk=".
	/// </summary>
	public void SaveAppendText(StreamWriter writer)
	{
		System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

		for(int i = 0; i < type.Count; i ++){
			string str = string.Empty;
			str += type[i].ToString() + "\t";
			str += num[i].ToString() + "\t";
			str += id[i].ToString() + "\t";
			str += senderId[i].ToString() + "\t";
			str += friendId[i].ToString() + "\t";

			var buff1 = message[i];
			buff1 = System.Convert.ToBase64String(enc.GetBytes(buff1));
			
			str += buff1.ToString() + "\t";
			str += createTime[i].ToString() + "\t";
			str += updatedTime[i].ToString() + string.Empty;
			
			writer.WriteLine(str);
		}
	}

	/// <summary>
	/// Builds the same lines as SaveAppendText, then copies every line of reader to writer, so the
	/// output is the new messages followed by all of the existing lines.
	/// </summary>
	public void AppendFirstLine(StreamReader reader,StreamWriter writer){
		string readStr;
		long count = 0;
		System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

		List<string> strList = new List<string>();
		for(int i = 0; i < type.Count; i ++){
			string str = string.Empty;
			str += type[i].ToString() + "\t";
			str += num[i].ToString() + "\t";
			str += id[i].ToString() + "\t";
			str += senderId[i].ToString() + "\t";
			str += friendId[i].ToString() + "\t";

			var buff1 = message[i];
			buff1 = System.Convert.ToBase64String(enc.GetBytes(buff1));
			
			str += buff1.ToString() + "\t";
			str += createTime[i].ToString() + "\t";
			str += updatedTime[i].ToString() + string.Empty;
			strList.Add(str);
		}
		// With an empty reader the loop never runs, so the new messages are written after it.
		while(reader.Peek() >= 0){
			readStr = reader.ReadLine();
			// The count check makes the new lines go out once, just before the first existing
			// line.
			if(count == 0){
				strList.ForEach(x => {
					writer.WriteLine(x);
					}
				);
			}
			writer.WriteLine(readStr);
			count++;
		}
		if(count == 0){
			strList.ForEach(x => {
				writer.WriteLine(x);
				}
			);
		}
	}


	/// <summary>
	/// The argument is the whole text, not a reader. It is split on each character of
	/// Environment.NewLine, so with "\r\n" every line break also produces an empty entry, which the
	/// empty check skips. Each line needs at least eight tab-separated fields, and the sixth must
	/// be valid Base64. Parsed records are appended to the current lists.
	/// </summary>
	public void LoadText(string reader)
	{

		System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
		string line = System.Environment.NewLine;
		string[] lines = reader.Split(line.ToCharArray());

		foreach (var v in lines) {
			if(string.IsNullOrEmpty(v)){
				continue;
			}
			string[] strs = v.Split('\t');
			this.type.Add(strs[0].ToInt32());
			this.num.Add(strs[1]);
			this.id.Add(strs[2]);
			this.senderId.Add(strs[3]);
			this.friendId.Add(strs[4]);

			var buff1 = strs[5];
			buff1 = enc.GetString(System.Convert.FromBase64String(buff1));
			this.message.Add(buff1);
			this.createTime.Add(strs[6]);
			this.updatedTime.Add(strs[7]);
		}

	}



	/// <summary>
	/// The binary form writes one count, then all eight fields per record, and stores the message
	/// as a plain string, not Base64 as the text form does.
	/// </summary>
	public void save(BinaryWriter writer)
	{
		writer.Write(type.Count);
		for (int i = 0; i < type.Count; i++)
		{
			writer.Write(type[i]);
			writer.Write(num[i]);
			writer.Write(id[i]);
			writer.Write(senderId[i]);
			writer.Write(friendId[i]);
			writer.Write(message[i]);
			writer.Write(createTime[i]);
			writer.Write(updatedTime[i]);
		}
	}


	public void load(BinaryReader reader)
	{
		// This local num hides the list field of the same name, which is why the field is reached
		// as this.num.
		int num = reader.ReadInt32();
		for (int i = 0; i < num; i ++)
		{
			this.type.Add(reader.ReadInt32());
			this.num.Add(reader.ReadString());
			this.id.Add(reader.ReadString());
			this.senderId.Add(reader.ReadString());
			this.friendId.Add(reader.ReadString());
			this.message.Add(reader.ReadString());
			this.createTime.Add(reader.ReadString());
			this.updatedTime.Add(reader.ReadString());
		}
	}
}
