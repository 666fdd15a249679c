using System.Collections.Generic;
using UnityEngine;

// Text table read once from the Localize text resource, one "key<TAB>text" pair a line; an unknown key comes back as itself.
public static class Localize
{
	private static Dictionary<string, string> table;

	public static string Get(string key)
	{
		if (table == null)
		{
			table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load<TextAsset>("Localize");
			if (asset != null)
			{
				foreach (string line in asset.text.Split('\n'))
				{
					string[] pair = line.TrimEnd('\r').Split('\t');
					if (pair.Length >= 2) table[pair[0]] = pair[1];
				}
			}
		}
		string text;
		return table.TryGetValue(key, out text) ? text : key;
	}
}
