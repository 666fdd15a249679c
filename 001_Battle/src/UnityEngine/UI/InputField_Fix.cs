using System.Text;

namespace UnityEngine.UI
{
	/// <summary>
	/// Replaces the whole case-insensitive hit with one '*' per character, so the text keeps its
	/// length.
	/// </summary>
	public class InputField_Fix : InputField
	{
		/// <summary>
		/// Checks text against every entry of CacheManager.NgWordMaster; without replace it returns
		/// at the first hit and leaves text unchanged.
		/// </summary>
		public bool SetNgWord(bool replace = false)
		{
			bool found = false;
			string result = text;
			foreach (string word in CacheManager.NgWordMaster)
			{
				if (string.IsNullOrEmpty(word) || result.IndexOf(word, System.StringComparison.OrdinalIgnoreCase) < 0) continue;
				found = true;
				if (!replace) return true;
				int index;
				while ((index = result.IndexOf(word, System.StringComparison.OrdinalIgnoreCase)) >= 0)
				{
					result = result.Substring(0, index) + new string('*', word.Length) + result.Substring(index + word.Length);
				}
			}
			if (found) text = result;
			return found;
		}

		public static char SurrogateRemove(char addedChar)
		{
			return char.IsSurrogate(addedChar) ? '\0' : addedChar;
		}

		public static string RemoveMultiByte(string value)
		{
			if (string.IsNullOrEmpty(value)) return value;
			StringBuilder builder = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (!char.IsSurrogate(c)) builder.Append(c);
			}
			return builder.ToString();
		}
	}
}
