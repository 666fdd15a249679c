using System.Collections.Generic;
using LitJson;

namespace BBS
{
	public class BBSDataController : SuperDataController
	{
		public Dictionary<long, BBSBaseData> Data = new Dictionary<long, BBSBaseData>();
		public Dictionary<char, char> ConvData = new Dictionary<char, char>();
		public int continue_flag;

		private void Awake()
		{
			// The full-width space becomes an ASCII space.
			ConvData['　'] = ' ';
			for (char c = '！'; c <= '～'; c++)
			{
				// Shifts each full-width character down by 0xFEE0, so '！' (0xFF01) becomes '!'
				// (0x21) and '～' (0xFF5E) becomes '~' (0x7E).
				ConvData[c] = (char)(c - 0xFEE0);
			}
		}

		public override void SetData(JsonData json)
		{
			// SetData replaces everything, while AddData merges by id, so a repeated id keeps only
			// the last entry read.
			Data.Clear();
			AddData(json);
		}

		public void AddData(JsonData json)
		{
			if (json == null || !json.KeyExists("data")) return;
			JsonData data = json["data"];
			// When the key is absent, continue_flag keeps its previous value.
			if (data.KeyExists("continue_flag")) continue_flag = data["continue_flag"].ToInt32();
			if (!data.KeyExists("bbs") || data["bbs"] == null || !data["bbs"].IsArray) return;
			for (int i = 0; i < data["bbs"].Count; i++)
			{
				BBSBaseData bbs = new BBSBaseData();
				bbs.Set(data["bbs"][i]);
				Data[bbs.id] = bbs;
			}
		}

		public List<KeyValuePair<long, BBSBaseData>> GetKeyValuePairData()
		{
			// The result is a copy, so sorting or filtering it leaves Data unchanged.
			return new List<KeyValuePair<long, BBSBaseData>>(Data);
		}

		public List<KeyValuePair<long, BBSBaseData>> GetSortData(BBSSortType type)
		{
			List<KeyValuePair<long, BBSBaseData>> list = GetKeyValuePairData();
			BBSDataSortManager.Sort(type, list);
			return list;
		}

		public List<KeyValuePair<long, BBSBaseData>> Search(string word)
		{
			List<KeyValuePair<long, BBSBaseData>> list = GetKeyValuePairData();
			if (!string.IsNullOrEmpty(word))
			{
				// An entry stays if its title or its content contains the word, with a
				// case-sensitive match. A null or empty word keeps everything.
				list.RemoveAll(x => (x.Value.title == null || !x.Value.title.Contains(word)) && (x.Value.content == null || !x.Value.content.Contains(word)));
			}
			return list;
		}

		private static bool IsSingleByte(char c)
		{
			// Characters below 129 and the listed ranges count as 1 byte; every other character
			// counts as 2.
			return c < 129 || c == 63728 || (c >= 65377 && c < 65440) || (c >= 63729 && c < 63732);
		}

		public static int GetByteSize(string str)
		{
			int size = 0;
			foreach (char c in str) size += IsSingleByte(c) ? 1 : 2;
			return size;
		}

		/// <summary>
		/// Returns how many leading characters fit within maxByte. For "ab" followed by a 2-byte
		/// character and a maxByte of 3, the sizes run 1, 2, 4, so the result is 2.
		/// </summary>
		public static int GetSubstringNum(string str, int maxByte)
		{
			int size = 0;
			for (int i = 0; i < str.Length; i++)
			{
				size += IsSingleByte(str[i]) ? 1 : 2;
				if (size > maxByte) return i;
			}
			return str.Length;
		}

		public static int GetCharByteCount(string str, bool isMultiByte)
		{
			int count = 0;
			foreach (char c in str)
			{
				// With isMultiByte true this counts the 2-byte characters; with false it counts
				// the 1-byte ones.
				if (IsSingleByte(c) != isMultiByte) count++;
			}
			return count;
		}

		public static string GetContentCategryName(ContentCategory category)
		{
			switch (category)
			{
			case ContentCategory.Question:
				return "質問";
			default:
				// Every category other than Question gets this name.
				return "攻略";
			}
		}
	}
}
