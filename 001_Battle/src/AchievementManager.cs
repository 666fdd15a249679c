using System.Collections.Generic;
using UnityEngine;

public static class AchievementManager
{
	/// <summary>
	/// All IDs are kept under this one key as a single comma-joined string, so an ID that contains
	/// a comma would read back as two IDs.
	/// </summary>
	const string prefsKey = "AchievementIds";

	static List<string> LoadIds()
	{
		string str = PlayerPrefs.GetString(prefsKey, string.Empty);
		return string.IsNullOrEmpty(str) ? new List<string>() : new List<string>(str.Split(','));
	}

	public static void GetAchievement(int id)
	{
		List<string> ids = LoadIds();
		if (!ids.Contains(id.ToString()))
		{
			ids.Add(id.ToString());
			PlayerPrefs.SetString(prefsKey, string.Join(",", ids.ToArray()));
		}
		// The ID is reported even when it was already stored, so calling this again reports it
		// again.
		Report(id.ToString());
	}

	public static void CheckAchievement()
	{
		foreach (string id in LoadIds()) Report(id);
	}

	static void Report(string id)
	{
		// While the user is not signed in nothing is sent, and nothing records the miss;
		// CheckAchievement sends every stored ID again. Progress 100.0 marks the achievement
		// complete, and the result of the report is ignored.
		if (Social.localUser.authenticated) Social.ReportProgress(id, 100.0, success => { });
	}
}
