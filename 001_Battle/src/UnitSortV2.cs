/*
 * Orders a player's unit list for a unit selection screen and keeps the player's chosen sort and
 * filter settings in PlayerPrefs. Sort dispatches a SortType to one of the comparison methods, and
 * most of those fall back to a shared strength score and then to JobUpper when their main key
 * ties. Two pieces of static state shape every call: QuestComprehensionData switches scoring to
 * quest-specific points with an element bonus, and isSelectUnitLobby picks between the lobby and
 * normal PlayerPrefs keys. SetQuestComprehensionClass should be called before sorting or loading
 * settings, and DeleteQuestComprehensionClass resets both back to defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitSortV2
{
	/// <summary>
	/// A unit copied from UserUnitData with an extra isOutUnit flag, which stays false unless a
	/// caller sets it, since nothing in this class writes it.
	/// </summary>
	public class Result : UserUnitData
	{
		public bool isOutUnit;

		public Result(UserUnitData userUnit)
		{
			base.Copy(userUnit);
		}
	}

	/// <summary>
	/// SaveSortDefaultType stores these values as their int position, so reordering or inserting
	/// members changes the meaning of settings already saved.
	/// </summary>
	public enum SortType
	{
		COMPREHENSIVE,
		PARTY,
		RANK,
		LEVEL,
		HP,
		ATK,
		AGL,
		GET,
		NAME_UP,
		NAME_DOWN
	}

	/// <summary>
	/// When null, every comparison uses the unit's general score; when set, scores come from the
	/// quest-specific GetPoint overload plus any element bonus.
	/// </summary>
	private static QuestComprehensionClass QuestComprehensionData;

	/// <summary>
	/// Selects which PlayerPrefs keys the Load, Save and Delete methods below read and write.
	/// </summary>
	private static bool isSelectUnitLobby;

	public static void SetQuestComprehensionClass(QuestComprehensionClass data, bool _isSelectUnitLobby)
	{
		QuestComprehensionData = data;
		isSelectUnitLobby = _isSelectUnitLobby;
	}

	/// <summary>
	/// Removes the three lobby keys stored under the current user's id prefix and then clears both
	/// static fields, so later sorts use the general score and later settings calls use the
	/// non-lobby keys.
	/// </summary>
	public static void DeleteQuestComprehensionClass()
	{
		if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitPriorityJobFlags_Lobby"))
		{
			PlayerPrefs.DeleteKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitPriorityJobFlags_Lobby");
		}
		if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitPriorityElementFlags_Lobby"))
		{
			PlayerPrefs.DeleteKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitPriorityElementFlags_Lobby");
		}
		if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault_Lobby"))
		{
			PlayerPrefs.DeleteKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault_Lobby");
		}
		QuestComprehensionData = null;
		isSelectUnitLobby = false;
	}

	/// <summary>
	/// Reorders the given list in place; a type with no matching branch leaves the list untouched.
	/// </summary>
	public static void Sort(SortType type, List<UserUnitData> userUnit, PartyData party)
	{
		if (type == SortType.PARTY)
		{
			// PartySort mutates this same list object through Remove and InsertRange, so the
			// caller's list is reordered even though only the local reference is passed by ref.
			PartySort(ref userUnit, party);
		}
		else if (type == SortType.COMPREHENSIVE)
		{
			userUnit.Sort(ComprehensiveUpper);
		}
		else if (type == SortType.RANK)
		{
			userUnit.Sort(RarityUpper);
		}
		else if (type == SortType.LEVEL)
		{
			userUnit.Sort(LevelUpper);
		}
		else if (type == SortType.HP)
		{
			userUnit.Sort(HpUpper);
		}
		else if (type == SortType.ATK)
		{
			userUnit.Sort(ATKUpper);
		}
		else if (type == SortType.AGL)
		{
			userUnit.Sort(AGLUpper);
		}
		else if (type == SortType.GET)
		{
			userUnit.Sort(GetUpper);
		}
		else if (type == SortType.NAME_UP)
		{
			userUnit.Sort(NameUpper);
		}
		else if (type == SortType.NAME_DOWN)
		{
			userUnit.Sort(NameDown);
		}
	}

	/// <summary>
	/// The Results are built from the list after it has been sorted, so they keep the sorted order.
	/// </summary>
	public static List<Result> SortToResult(SortType type, List<UserUnitData> userUnit, PartyData party)
	{
		Sort(type, userUnit, party);
		return userUnit.ConvertAll((UserUnitData x) => new Result(x));
	}

	/// <summary>
	/// Moves each unit whose id matches one of the four party slots into a separate list, sorts
	/// both groups by ComprehensiveUpper and puts the party group first. For example, with 3 of 10
	/// units in the party, the result is those 3 in score order followed by the other 7 in score
	/// order. A slot whose id matches no unit is skipped.
	/// </summary>
	public static void PartySort(ref List<UserUnitData> userUnit, PartyData party)
	{
		List<UserUnitData> list = new List<UserUnitData>();
		UserUnitData userUnitData = null;
		if ((userUnitData = userUnit.Find((UserUnitData a) => a.id == party.unit01_id)) != null)
		{
			list.Add(userUnitData);
			userUnit.Remove(userUnitData);
		}
		if ((userUnitData = userUnit.Find((UserUnitData a) => a.id == party.unit02_id)) != null)
		{
			list.Add(userUnitData);
			userUnit.Remove(userUnitData);
		}
		if ((userUnitData = userUnit.Find((UserUnitData a) => a.id == party.unit03_id)) != null)
		{
			list.Add(userUnitData);
			userUnit.Remove(userUnitData);
		}
		if ((userUnitData = userUnit.Find((UserUnitData a) => a.id == party.unit04_id)) != null)
		{
			list.Add(userUnitData);
			userUnit.Remove(userUnitData);
		}
		list.Sort((UserUnitData a, UserUnitData b) => ComprehensiveUpper(a, b));
		userUnit.Sort((UserUnitData a, UserUnitData b) => ComprehensiveUpper(a, b));
		userUnit.InsertRange(0, list);
	}

	/// <summary>
	/// Ascending by name using string.Compare; units with the same name are ordered by rarity high
	/// to low, then level high to low, then master id ascending.
	/// </summary>
	public static int NameUpper(UserUnitData a, UserUnitData b)
	{
		if (a.unitDM.name == b.unitDM.name)
		{
			if (a.unitDM.rarity == b.unitDM.rarity)
			{
				if (a.level == b.level)
				{
					return a.unitDM.id - b.unitDM.id;
				}
				return b.level - a.level;
			}
			return b.unitDM.rarity - a.unitDM.rarity;
		}
		return string.Compare(a.unitDM.name, b.unitDM.name);
	}

	/// <summary>
	/// Same tie-breaking as NameUpper; only the name comparison is reversed, so same-name units
	/// keep rarity-high-first order in both directions.
	/// </summary>
	public static int NameDown(UserUnitData a, UserUnitData b)
	{
		if (a.unitDM.name == b.unitDM.name)
		{
			if (a.unitDM.rarity == b.unitDM.rarity)
			{
				if (a.level == b.level)
				{
					return a.unitDM.id - b.unitDM.id;
				}
				return b.level - a.level;
			}
			return b.unitDM.rarity - a.unitDM.rarity;
		}
		return string.Compare(b.unitDM.name, a.unitDM.name);
	}

	/// <summary>
	/// Sorts by strength score, highest first, because the result is pointB - pointA. For example,
	/// a=480 and b=500 returns 20, so b comes first. Equal scores fall back to rarity high to low,
	/// then level high to low, then JobUpper.
	/// </summary>
	public static int ComprehensiveUpper(UserUnitData a, UserUnitData b)
	{
		int pointA = 0;
		int pointB = 0;
		if (QuestComprehensionData == null)
		{
			pointA = a.GetPoint(ComprehensiveExtensions.PointOption.ALL);
			pointB = b.GetPoint(ComprehensiveExtensions.PointOption.ALL);
		}
		else
		{
			pointA = a.GetPoint(QuestComprehensionData.quest_type, QuestComprehensionData.event_type, QuestComprehensionData.enchant_value_2, QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
			pointB = b.GetPoint(QuestComprehensionData.quest_type, QuestComprehensionData.event_type, QuestComprehensionData.enchant_value_2, QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
			// The element bonus is added only when a list exists and the bonus is nonzero. For
			// example, with bonus 100, unit a at 480 with a listed element becomes 580 and is
			// placed before unit b at 500.
			if (QuestComprehensionData.element_ids != null && QuestComprehensionData.bonus_value != 0)
			{
				if (QuestComprehensionData.element_ids.Contains(a.unitDM.use_element))
				{
					pointA += QuestComprehensionData.bonus_value;
				}
				if (QuestComprehensionData.element_ids.Contains(b.unitDM.use_element))
				{
					pointB += QuestComprehensionData.bonus_value;
				}
			}
		}
		if (pointA == pointB)
		{
			if (a.unitDM.rarity == b.unitDM.rarity)
			{
				if (a.level == b.level)
				{
					return JobUpper(a, b);
				}
				return b.level - a.level;
			}
			return b.unitDM.rarity - a.unitDM.rarity;
		}
		return pointB - pointA;
	}

	/// <summary>
	/// Rarity high to low first; within the same rarity, the score computed the same way as in
	/// ComprehensiveUpper decides, then level high to low, then JobUpper.
	/// </summary>
	public static int RarityUpper(UserUnitData a, UserUnitData b)
	{
		int pointA = 0;
		int pointB = 0;
		if (QuestComprehensionData == null)
		{
			pointA = a.GetPoint(ComprehensiveExtensions.PointOption.ALL);
			pointB = b.GetPoint(ComprehensiveExtensions.PointOption.ALL);
		}
		else
		{
			pointA = a.GetPoint(QuestComprehensionData.quest_type, QuestComprehensionData.event_type, QuestComprehensionData.enchant_value_2, QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
			pointB = b.GetPoint(QuestComprehensionData.quest_type, QuestComprehensionData.event_type, QuestComprehensionData.enchant_value_2, QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
			if (QuestComprehensionData.element_ids != null && QuestComprehensionData.bonus_value != 0)
			{
				if (QuestComprehensionData.element_ids.Contains(a.unitDM.use_element))
				{
					pointA += QuestComprehensionData.bonus_value;
				}
				if (QuestComprehensionData.element_ids.Contains(b.unitDM.use_element))
				{
					pointB += QuestComprehensionData.bonus_value;
				}
			}
		}
		if (a.unitDM.rarity == b.unitDM.rarity)
		{
			if (pointA == pointB)
			{
				if (a.level == b.level)
				{
					return JobUpper(a, b);
				}
				return b.level - a.level;
			}
			return pointB - pointA;
		}
		return b.unitDM.rarity - a.unitDM.rarity;
	}

	/// <summary>
	/// Final tie-breaker shared by the score-based comparisons: job_id ascending, then master id
	/// ascending, so two different master units never compare equal.
	/// </summary>
	private static int JobUpper(UserUnitData a, UserUnitData b)
	{
		if (a.unitDM.job_id == b.unitDM.job_id)
		{
			return a.unitDM.id - b.unitDM.id;
		}
		return a.unitDM.job_id - b.unitDM.job_id;
	}

	/// <summary>
	/// Level high to low first, then score high to low, then rarity high to low, then JobUpper.
	/// </summary>
	public static int LevelUpper(UserUnitData a, UserUnitData b)
	{
		int pointA = 0;
		int pointB = 0;
		if (QuestComprehensionData == null)
		{
			pointA = a.GetPoint(ComprehensiveExtensions.PointOption.ALL);
			pointB = b.GetPoint(ComprehensiveExtensions.PointOption.ALL);
		}
		else
		{
			pointA = a.GetPoint(QuestComprehensionData.quest_type, QuestComprehensionData.event_type, QuestComprehensionData.enchant_value_2, QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
			pointB = b.GetPoint(QuestComprehensionData.quest_type, QuestComprehensionData.event_type, QuestComprehensionData.enchant_value_2, QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
			if (QuestComprehensionData.element_ids != null && QuestComprehensionData.bonus_value != 0)
			{
				if (QuestComprehensionData.element_ids.Contains(a.unitDM.use_element))
				{
					pointA += QuestComprehensionData.bonus_value;
				}
				if (QuestComprehensionData.element_ids.Contains(b.unitDM.use_element))
				{
					pointB += QuestComprehensionData.bonus_value;
				}
			}
		}
		if (a.level == b.level)
		{
			if (pointA == pointB)
			{
				if (a.unitDM.rarity == b.unitDM.rarity)
				{
					return JobUpper(a, b);
				}
				return b.unitDM.rarity - a.unitDM.rarity;
			}
			return pointB - pointA;
		}
		return b.level - a.level;
	}

	/// <summary>
	/// HP high to low; equal HP falls back to the full ComprehensiveUpper ordering, and the same
	/// pattern holds for ATKUpper and AGLUpper.
	/// </summary>
	public static int HpUpper(UserUnitData a, UserUnitData b)
	{
		if (a.hp == b.hp)
		{
			return ComprehensiveUpper(a, b);
		}
		return b.hp - a.hp;
	}

	public static int ATKUpper(UserUnitData a, UserUnitData b)
	{
		if (a.atk == b.atk)
		{
			return ComprehensiveUpper(a, b);
		}
		return b.atk - a.atk;
	}

	public static int AGLUpper(UserUnitData a, UserUnitData b)
	{
		if (a.agi == b.agi)
		{
			return ComprehensiveUpper(a, b);
		}
		return b.agi - a.agi;
	}

	/// <summary>
	/// Orders by the per-user unit id, larger first, rather than the master id that the other
	/// tie-breakers use.
	/// </summary>
	public static int GetUpper(UserUnitData a, UserUnitData b)
	{
		return (int)(b.id - a.id);
	}

	/// <summary>
	/// Returns the saved SortType as an int from a key prefixed with the current user's id; when
	/// the key is absent both branches give 0, which is COMPREHENSIVE.
	/// </summary>
	public static int LoadSortDefaultType()
	{
		if (isSelectUnitLobby)
		{
			if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault_Lobby"))
			{
				return PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault_Lobby");
			}
			return PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault_Lobby", 0);
		}
		if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault2"))
		{
			return PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault2");
		}
		return PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault2", 0);
	}

	/// <summary>
	/// Writes to the lobby or the normal per-user key depending on isSelectUnitLobby, mirroring
	/// LoadSortDefaultType.
	/// </summary>
	public static void SaveSortDefaultType(SortType sortType)
	{
		if (isSelectUnitLobby)
		{
			PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault_Lobby", (int)sortType);
		}
		else
		{
			PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault2", (int)sortType);
		}
	}

	public static void DeleteSortDefaultType()
	{
		if (isSelectUnitLobby)
		{
			PlayerPrefs.DeleteKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault_Lobby");
		}
		else
		{
			PlayerPrefs.DeleteKey(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "UnitSortDefault2");
		}
	}

	/// <summary>
	/// These flag keys have no user id prefix, so every account on the device shares them. -1 is
	/// returned when nothing has been saved, so callers can tell that apart from a stored value of
	/// 0.
	/// </summary>
	public static int LoadPriorityJob()
	{
		if (isSelectUnitLobby)
		{
			if (PlayerPrefs.HasKey("UnitPriorityJobFlags_Lobby"))
			{
				return PlayerPrefs.GetInt("UnitPriorityJobFlags_Lobby");
			}
			return -1;
		}
		if (PlayerPrefs.HasKey("UnitPriorityJobFlags"))
		{
			return PlayerPrefs.GetInt("UnitPriorityJobFlags");
		}
		return -1;
	}

	public static void SavePriorityJob(int jobFlags)
	{
		if (isSelectUnitLobby)
		{
			PlayerPrefs.SetInt("UnitPriorityJobFlags_Lobby", jobFlags);
		}
		else
		{
			PlayerPrefs.SetInt("UnitPriorityJobFlags", jobFlags);
		}
	}

	/// <summary>
	/// Checks for the key before deleting it, so calling this when nothing was saved does nothing.
	/// </summary>
	public static void DeletePriorityJob()
	{
		if (isSelectUnitLobby)
		{
			if (PlayerPrefs.HasKey("UnitPriorityJobFlags_Lobby"))
			{
				PlayerPrefs.DeleteKey("UnitPriorityJobFlags_Lobby");
			}
		}
		else if (PlayerPrefs.HasKey("UnitPriorityJobFlags"))
		{
			PlayerPrefs.DeleteKey("UnitPriorityJobFlags");
		}
	}

	/// <summary>
	/// Same pattern as LoadPriorityJob: keys without a user prefix, with -1 meaning no saved
	/// element flags.
	/// </summary>
	public static int LoadPriorityElement()
	{
		if (isSelectUnitLobby)
		{
			if (PlayerPrefs.HasKey("UnitPriorityElementFlags_Lobby"))
			{
				return PlayerPrefs.GetInt("UnitPriorityElementFlags_Lobby");
			}
			return -1;
		}
		if (PlayerPrefs.HasKey("UnitPriorityElementFlags"))
		{
			return PlayerPrefs.GetInt("UnitPriorityElementFlags");
		}
		return -1;
	}

	/// <summary>
	/// Stores the element flags as given; -1 is the value LoadPriorityElement returns for an absent
	/// key, so saving -1 makes it indistinguishable from nothing saved.
	/// </summary>
	public static void SavePriorityElement(int elementFlags)
	{
		if (isSelectUnitLobby)
		{
			PlayerPrefs.SetInt("UnitPriorityElementFlags_Lobby", elementFlags);
		}
		else
		{
			PlayerPrefs.SetInt("UnitPriorityElementFlags", elementFlags);
		}
	}

	/// <summary>
	/// Removes only the key for the current mode, lobby or normal, and leaves the other mode's
	/// setting in place.
	/// </summary>
	public static void DeletePriorityElement()
	{
		if (isSelectUnitLobby)
		{
			if (PlayerPrefs.HasKey("UnitPriorityElementFlags_Lobby"))
			{
				PlayerPrefs.DeleteKey("UnitPriorityElementFlags_Lobby");
			}
		}
		else if (PlayerPrefs.HasKey("UnitPriorityElementFlags"))
		{
			PlayerPrefs.DeleteKey("UnitPriorityElementFlags");
		}
	}
}
