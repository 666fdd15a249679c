/*
 * Turns comma-separated BBS quest arguments into a BBSQuestData and a display label by looking the
 * quest up in the cached master tables. GetBBSQuestData parses the fields, asks IsFree for the
 * free flag and GetQuestName for the name, and GetBBSLinkLabelName formats the label from that
 * result. The lookup key and key order depend on the quest type and, for event multi quests, on
 * the event type. A quest missing from the tables gets NotFoundName, which GetBBSLinkLabelName and
 * the link button compare against.
 */
using System;

/// <summary>
/// BBS相手クエスト情報
/// </summary>
public class BBSLinkQuestInfo : MonoBehaviourCustom
{
	/// <summary>
	/// Compared by value elsewhere to detect an unknown quest, so the label and this field must
	/// stay identical.
	/// </summary>
	public static string NotFoundName = "不明なクエストです";

	/// <summary>
	/// bbs引数クエストデータ
	/// </summary>
	public static BBSQuestData GetBBSQuestData(string url)
	{
		// Expects at least five fields: quest id, quest type, difficulty id, event type, story id;
		// with fewer, the array indexing throws.
		string[] urlArr = url.Split(new char[] { ',' });
		int questID = (urlArr[0]).ToInt32();
		GameDataManager.QuestType queston_type = (GameDataManager.QuestType)(urlArr[1]).ToInt32();
		int difficult_id = (urlArr[2]).ToInt32();
		GameDataManager.EventType eventType = (GameDataManager.EventType)(urlArr[3]).ToInt32();
		int story_id = (urlArr[4]).ToInt32();

		// Example: "101,1,2,0,5" gives quest 101, quest type cast from 1, difficulty 2, event type
		// cast from 0 and story 5.
		var result = new BBSQuestData()
		{
			questType = queston_type,
			eventType = eventType,
			isFreeBattle = IsFree(questID, queston_type, difficult_id, eventType, story_id),
			questName = GetQuestName(questID, queston_type, difficult_id, eventType, story_id),
		};

		return result;

	}

	/// <summary>
	/// bbs表示する文章
	/// </summary>
	public static string GetBBSLinkLabelName(BBSQuestData data)
	{
		// The label is the prefix from ChatString.GetBBSQuestType, then "フリー:" for free quests or
		// ":" otherwise, then the quest name.
		string result = ChatString.GetBBSQuestType(data) + (data.isFreeBattle ? "フリー:" : ":") + data.questName;
		// An unknown quest shows only the not-found text, without the prefix.
		if (data.questName == NotFoundName)
		{
			result = NotFoundName;
		}
		return result;
	}

	/// <summary>
	/// フリークエスト判定
	/// </summary>
	private static bool IsFree(int quest_id, GameDataManager.QuestType quest_type, int difficultyID, GameDataManager.EventType eventType, int story_id)
	{
		// Only QUEST-type quests can be free; every other type returns false.
		if (quest_type == GameDataManager.QuestType.QUEST)
		{
			foreach (var param in CacheManager.StoryMasterData.Values)
			{
				// Uses the first story table group holding the story id; free means its type is
				// not 1, and a story found nowhere is not free.
				if (param.ContainsKey(story_id.ToString()))
				{
					return !(param[story_id.ToString()].type == 1);
				}
			}
		}

		return false;

	}

	/// <summary>
	/// BBS引数から場所名取得
	/// </summary>
	private static string GetLocationName(int quest_id, GameDataManager.QuestType quest_type, int difficultyID, GameDataManager.EventType eventType, int story_id, ref bool isFree)
	{
		string locationName = string.Empty;
		switch (quest_type)
		{
			case GameDataManager.QuestType.QUEST:
				{
					// Defaults used when the story id is absent from every group, which then reads
					// facility 1 and counts as not free.
					int categoryType = 1;
					int facilityID = 1;

					foreach (var param in CacheManager.StoryMasterData.Values)
					{
						if (param.ContainsKey(story_id.ToString()))
						{
							categoryType = param[story_id.ToString()].type;
							facilityID = param[story_id.ToString()].facility_id;
							break;
						}
					}

					foreach (var param in CacheManager.FacilityMasterData.Values)
					{
						if (param.ContainsKey(facilityID.ToString()))
						{
							locationName = param[facilityID.ToString()].name;
							break;
						}
					}

					isFree = categoryType != 1;
				}
				break;

			case GameDataManager.QuestType.BATTLESTEP:
				// Unlike GetQuestName, this and the following branches index the tables without
				// checking the keys first.
				locationName = CacheManager.BgLocationMasterData[CacheManager.BattleStepDifficultyMasterData[difficultyID.ToString()][quest_id.ToString()].bg_id.ToString()].name;
				isFree = false;
				break;

			case GameDataManager.QuestType.MULTIQUEST:
				locationName = CacheManager.BgLocationMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][quest_id.ToString()].bg_id.ToString()].name;
				isFree = false;
				break;

			case GameDataManager.QuestType.EVENTMULTIQUEST:
				// Raid and event multi tables are keyed by quest id then difficulty, while guild
				// raid tables are keyed by difficulty then quest id.
				if (eventType == GameDataManager.EventType.Raid)
				{
					locationName = CacheManager.BgLocationMasterData[CacheManager.RaidQuestMasterData[quest_id.ToString()][difficultyID.ToString()].bg_id.ToString()].name;
				}
				else if (eventType == GameDataManager.EventType.GuildRaid)
				{
					locationName = CacheManager.BgLocationMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][quest_id.ToString()].bg_id.ToString()].name;
				}
				else
				{
					locationName = CacheManager.BgLocationMasterData[CacheManager.EventMultiQuestMasterData[quest_id.ToString()][difficultyID.ToString()].bg_id.ToString()].name;
				}

				isFree = false;
				break;

			case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
				locationName = CacheManager.BgLocationMasterData[CacheManager.ExperienceZoneMasterData[quest_id.ToString()].bg_id.ToString()].name;
				isFree = false;
				break;
		}

		// A quest type not matched above returns an empty name and leaves isFree as passed in.
		return locationName;
	}

	/// <summary>
	/// BBS引数からクエスト名を取得
	/// </summary>
	private static string GetQuestName(int quest_id, GameDataManager.QuestType quest_type, int difficultyID, GameDataManager.EventType eventType, int story_id)
	{
		// Stays the not-found name unless a branch finds both key levels.
		string questName = NotFoundName;
		switch (quest_type)
		{
			case GameDataManager.QuestType.QUEST:
				// QUEST names are keyed by story id then quest id, not by difficulty.
				if (CacheManager.QuestMasterData.ContainsKey(story_id.ToString()) && CacheManager.QuestMasterData[story_id.ToString()].ContainsKey(quest_id.ToString()))
				{
					questName = CacheManager.QuestMasterData[story_id.ToString()][quest_id.ToString()].name;
				}
				break;

			case GameDataManager.QuestType.BATTLESTEP:
				if (CacheManager.BattleStepDifficultyMasterData.ContainsKey(difficultyID.ToString()) && CacheManager.BattleStepDifficultyMasterData[difficultyID.ToString()].ContainsKey(quest_id.ToString()))
				{
					questName = CacheManager.BattleStepDifficultyMasterData[difficultyID.ToString()][quest_id.ToString()].name;
				}
				break;

			case GameDataManager.QuestType.MULTIQUEST:
				if (CacheManager.MultiQuestMasterData.ContainsKey(difficultyID.ToString()) && CacheManager.MultiQuestMasterData[difficultyID.ToString()].ContainsKey(quest_id.ToString()))
				{
					questName = CacheManager.MultiQuestMasterData[difficultyID.ToString()][quest_id.ToString()].name;
				}
				break;

			case GameDataManager.QuestType.EVENTMULTIQUEST:
				// Raid and event multi lookups use quest id as the outer key; guild raid uses
				// difficulty as the outer key.
				if (eventType == GameDataManager.EventType.Raid)
				{
					if (CacheManager.RaidQuestMasterData.ContainsKey(quest_id.ToString()) && CacheManager.RaidQuestMasterData[quest_id.ToString()].ContainsKey(difficultyID.ToString()))
					{
						questName = CacheManager.RaidQuestMasterData[quest_id.ToString()][difficultyID.ToString()].name;
					}
				}
				else if (eventType == GameDataManager.EventType.GuildRaid)
				{
					if (CacheManager.DimensionQuestMasterData.ContainsKey(difficultyID.ToString()) && CacheManager.DimensionQuestMasterData[difficultyID.ToString()].ContainsKey(quest_id.ToString()))
					{
						questName = CacheManager.DimensionQuestMasterData[difficultyID.ToString()][quest_id.ToString()].name;
					}
				}
				else
				{
					if (CacheManager.EventMultiQuestMasterData.ContainsKey(quest_id.ToString()) && CacheManager.EventMultiQuestMasterData[quest_id.ToString()].ContainsKey(difficultyID.ToString()))
					{
						questName = CacheManager.EventMultiQuestMasterData[quest_id.ToString()][difficultyID.ToString()].name;
					}
				}
				break;

			case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
				// Experience-zone names need only the quest id; difficulty and story are ignored.
				if (CacheManager.ExperienceZoneMasterData.ContainsKey(quest_id.ToString()))
				{
					questName = CacheManager.ExperienceZoneMasterData[quest_id.ToString()].name;
				}
				break;
		}

		return questName;

	}

}

/// <summary>
/// 必要なクエストデータ
/// </summary>
public class BBSQuestData
{
	/// <summary>
	/// Filled by GetBBSQuestData; questName holds NotFoundName when the lookup fails.
	/// </summary>
	public GameDataManager.QuestType questType;
	public GameDataManager.EventType eventType;
	public string questName;
	public bool isFreeBattle;
}
