/*
 * Turns the player's weapons into sortable entries, orders them for each weapon screen, and stores
 * each screen's sort choice and job filter in PlayerPrefs under one key per WeaponScene. Entries
 * come from a data source: all owned weapons, a filtered list from userWeaponData, or master data
 * alone. Each entry pairs the owned record with its master row and computed parameters. CommonSort
 * and SortFromUnitDetail run JobSort first, then sort the kept and the filtered-out groups
 * separately with WeaponSortProcess and append the filtered group at the end. The return helpers
 * then project the sorted Result list into ids, records, master rows or limit flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class WeaponSort
{
	/// <summary>
	/// Sort entry that also carries per-screen flags; isLimit is what the sorting helpers set when
	/// they push an entry to the end of the list.
	/// </summary>
	public class Result : WeaponSortData
	{
		public bool isLimit;

		public bool isNotRemove;

		/// <summary>
		/// Copies every WeaponSortData field from the given entry and starts unlimited.
		/// </summary>
		public Result(WeaponSortData data)
		{
			base.Copy(data);
			isLimit = false;
		}
	}

	/// <summary>
	/// Stores the chosen sort type as an int under a key for the given screen; a scene not listed
	/// here stores nothing.
	/// </summary>
	public static void SaveSortDefaultType(WeaponSortType sortType, WeaponScene weaponScene)
	{
		switch (weaponScene)
		{
		case WeaponScene.Equip:
			PlayerPrefs.SetInt("WeaponSortEquipDefault", (int)sortType);
			break;
		case WeaponScene.Strength:
			PlayerPrefs.SetInt("WeaponSortStrengthDefault", (int)sortType);
			break;
		case WeaponScene.StrengthMaterial:
			PlayerPrefs.SetInt("WeaponSortStrengthMaterialDefault", (int)sortType);
			break;
		case WeaponScene.Exchange:
			PlayerPrefs.SetInt("WeaponSortExchangeDefault", (int)sortType);
			break;
		case WeaponScene.ExchangeMaterial:
			PlayerPrefs.SetInt("WeaponSortExchangeMaterialDefault", (int)sortType);
			break;
		case WeaponScene.Sell:
			PlayerPrefs.SetInt("WeaponSortSellDefault", (int)sortType);
			break;
		}
	}

	/// <summary>
	/// Reads the stored sort type for a screen. When nothing is stored, StrengthMaterial falls back
	/// to 0 and every other listed scene to 1; an unlisted scene also returns 1.
	/// </summary>
	public static int LoadSortDefaultType(WeaponScene weaponScene)
	{
		int result = 1;
		switch (weaponScene)
		{
		case WeaponScene.Equip:
			result = PlayerPrefs.GetInt("WeaponSortEquipDefault", 1);
			break;
		case WeaponScene.Strength:
			result = PlayerPrefs.GetInt("WeaponSortStrengthDefault", 1);
			break;
		case WeaponScene.StrengthMaterial:
			result = PlayerPrefs.GetInt("WeaponSortStrengthMaterialDefault", 0);
			break;
		case WeaponScene.Exchange:
			result = PlayerPrefs.GetInt("WeaponSortExchangeDefault", 1);
			break;
		case WeaponScene.ExchangeMaterial:
			result = PlayerPrefs.GetInt("WeaponSortExchangeMaterialDefault", 1);
			break;
		case WeaponScene.Sell:
			result = PlayerPrefs.GetInt("WeaponSortSellDefault", 1);
			break;
		}
		return result;
	}

	/// <summary>
	/// Removes the stored sort type so the next load returns the fallback value again.
	/// </summary>
	public static void DeleteSortDefaultType(WeaponScene weaponScene)
	{
		switch (weaponScene)
		{
		case WeaponScene.Equip:
			PlayerPrefs.DeleteKey("WeaponSortEquipDefault");
			break;
		case WeaponScene.Strength:
			PlayerPrefs.DeleteKey("WeaponSortStrengthDefault");
			break;
		case WeaponScene.StrengthMaterial:
			PlayerPrefs.DeleteKey("WeaponSortStrengthMaterialDefault");
			break;
		case WeaponScene.Exchange:
			PlayerPrefs.DeleteKey("WeaponSortExchangeDefault");
			break;
		case WeaponScene.ExchangeMaterial:
			PlayerPrefs.DeleteKey("WeaponSortExchangeMaterialDefault");
			break;
		case WeaponScene.Sell:
			PlayerPrefs.DeleteKey("WeaponSortSellDefault");
			break;
		}
	}

	/// <summary>
	/// Saves only the dictionary's bool values as a comma-joined string such as "True,False,True",
	/// in the dictionary's enumeration order. Keys are not written, so whatever reads it back must
	/// rely on the same key order. An empty dictionary saves an empty string.
	/// </summary>
	public static void SaveJobSort(Dictionary<WeaponJob, bool> jobSortDic, WeaponScene weaponScene)
	{
		string empty = string.Empty;
		foreach (bool value in jobSortDic.Values)
		{
			// The first value is written without a leading comma; bool.ToString is never empty, so
			// every later value gets one.
			empty = ((!(empty == string.Empty)) ? (empty + "," + value.ToString()) : value.ToString());
		}
		switch (weaponScene)
		{
		case WeaponScene.Equip:
			PlayerPrefs.SetString("WeaponEquipJobSort", empty);
			break;
		case WeaponScene.Strength:
			PlayerPrefs.SetString("WeaponStrengthJobSort", empty);
			break;
		case WeaponScene.StrengthMaterial:
			PlayerPrefs.SetString("WeaponStrengthMaterialJobSort", empty);
			break;
		case WeaponScene.Exchange:
			PlayerPrefs.SetString("WeaponExchangeJobSort", empty);
			break;
		case WeaponScene.ExchangeMaterial:
			PlayerPrefs.SetString("WeaponExchangeMaterialJobSort", empty);
			break;
		case WeaponScene.Sell:
			PlayerPrefs.SetString("WeaponSellJobSort", empty);
			break;
		}
	}

	/// <summary>
	/// Returns the raw saved string, or an empty string when the key is absent or the scene is not
	/// listed; splitting it back into flags is up to the caller.
	/// </summary>
	public static string LoadJobSort(WeaponScene weaponScene)
	{
		string result = string.Empty;
		switch (weaponScene)
		{
		case WeaponScene.Equip:
			if (PlayerPrefs.HasKey("WeaponEquipJobSort"))
			{
				result = PlayerPrefs.GetString("WeaponEquipJobSort");
			}
			break;
		case WeaponScene.Strength:
			if (PlayerPrefs.HasKey("WeaponStrengthJobSort"))
			{
				result = PlayerPrefs.GetString("WeaponStrengthJobSort");
			}
			break;
		case WeaponScene.StrengthMaterial:
			if (PlayerPrefs.HasKey("WeaponStrengthMaterialJobSort"))
			{
				result = PlayerPrefs.GetString("WeaponStrengthMaterialJobSort");
			}
			break;
		case WeaponScene.Exchange:
			if (PlayerPrefs.HasKey("WeaponExchangeJobSort"))
			{
				result = PlayerPrefs.GetString("WeaponExchangeJobSort");
			}
			break;
		case WeaponScene.ExchangeMaterial:
			if (PlayerPrefs.HasKey("WeaponExchangeMaterialJobSort"))
			{
				result = PlayerPrefs.GetString("WeaponExchangeMaterialJobSort");
			}
			break;
		case WeaponScene.Sell:
			if (PlayerPrefs.HasKey("WeaponSellJobSort"))
			{
				result = PlayerPrefs.GetString("WeaponSellJobSort");
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// The HasKey check means deleting a key that was never saved does nothing.
	/// </summary>
	public static void DeleteJobSort(WeaponScene weaponScene)
	{
		switch (weaponScene)
		{
		case WeaponScene.Equip:
			if (PlayerPrefs.HasKey("WeaponEquipJobSort"))
			{
				PlayerPrefs.DeleteKey("WeaponEquipJobSort");
			}
			break;
		case WeaponScene.Strength:
			if (PlayerPrefs.HasKey("WeaponStrengthJobSort"))
			{
				PlayerPrefs.DeleteKey("WeaponStrengthJobSort");
			}
			break;
		case WeaponScene.StrengthMaterial:
			if (PlayerPrefs.HasKey("WeaponStrengthMaterialJobSort"))
			{
				PlayerPrefs.DeleteKey("WeaponStrengthMaterialJobSort");
			}
			break;
		case WeaponScene.Exchange:
			if (PlayerPrefs.HasKey("WeaponExchangeJobSort"))
			{
				PlayerPrefs.DeleteKey("WeaponExchangeJobSort");
			}
			break;
		case WeaponScene.ExchangeMaterial:
			if (PlayerPrefs.HasKey("WeaponExchangeMaterialJobSort"))
			{
				PlayerPrefs.DeleteKey("WeaponExchangeMaterialJobSort");
			}
			break;
		case WeaponScene.Sell:
			if (PlayerPrefs.HasKey("WeaponSellJobSort"))
			{
				PlayerPrefs.DeleteKey("WeaponSellJobSort");
			}
			break;
		}
	}

	/// <summary>
	/// Does the same per-weapon setup as GetWeaponSortData for every owned weapon, but collects
	/// none of the entries.
	/// </summary>
	public static void setWeaponSortData()
	{
		foreach (KeyValuePair<long, UserWeaponData> datum in Singleton<GameDataManager>.Instance.userWeaponData.Data)
		{
			WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[datum.Value.weapon_id.ToString()];
			WeaponParameter weaponCalcParam = datum.Value.weapon_id.GetWeaponParameter(datum.Value.level, datum.Value.awakening);
			WeaponSortData weaponSortData = new WeaponSortData();
			weaponSortData.setData(datum.Value, weaponDataModel, weaponCalcParam);
		}
	}

	/// <summary>
	/// Builds one entry per owned weapon. The master row is looked up by the weapon id as a string,
	/// and parameters are computed from that weapon's level and awakening.
	/// </summary>
	public static List<WeaponSortData> GetWeaponSortData()
	{
		List<WeaponSortData> list = new List<WeaponSortData>();
		foreach (KeyValuePair<long, UserWeaponData> datum in Singleton<GameDataManager>.Instance.userWeaponData.Data)
		{
			WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[datum.Value.weapon_id.ToString()];
			WeaponParameter weaponCalcParam = datum.Value.weapon_id.GetWeaponParameter(datum.Value.level, datum.Value.awakening);
			WeaponSortData weaponSortData = new WeaponSortData();
			weaponSortData.setData(datum.Value, weaponDataModel, weaponCalcParam);
			list.Add(weaponSortData);
		}
		return list;
	}

	/// <summary>
	/// Same construction as GetWeaponSortData, limited to the weapons that EquipWeaponDataList
	/// returns for this unit and equip slot type.
	/// </summary>
	public static List<WeaponSortData> GetEquipWeaponSortData(UserUnitData uuData, EquipWeaponType type)
	{
		List<WeaponSortData> list = new List<WeaponSortData>();
		foreach (KeyValuePair<long, UserWeaponData> item in Singleton<GameDataManager>.Instance.userWeaponData.EquipWeaponDataList(uuData, type))
		{
			WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[item.Value.weapon_id.ToString()];
			WeaponParameter weaponCalcParam = item.Value.weapon_id.GetWeaponParameter(item.Value.level, item.Value.awakening);
			WeaponSortData weaponSortData = new WeaponSortData();
			weaponSortData.setData(item.Value, weaponDataModel, weaponCalcParam);
			list.Add(weaponSortData);
		}
		return list;
	}

	/// <summary>
	/// Same construction, over the weapons that StrengBaseWeaponDataList returns.
	/// </summary>
	public static List<WeaponSortData> GetStrengBaseWeaponSortData()
	{
		List<WeaponSortData> list = new List<WeaponSortData>();
		foreach (KeyValuePair<long, UserWeaponData> item in Singleton<GameDataManager>.Instance.userWeaponData.StrengBaseWeaponDataList())
		{
			WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[item.Value.weapon_id.ToString()];
			WeaponParameter weaponCalcParam = item.Value.weapon_id.GetWeaponParameter(item.Value.level, item.Value.awakening);
			WeaponSortData weaponSortData = new WeaponSortData();
			weaponSortData.setData(item.Value, weaponDataModel, weaponCalcParam);
			list.Add(weaponSortData);
		}
		return list;
	}

	/// <summary>
	/// Same construction over a caller-supplied dictionary, so it works without the player's stored
	/// weapon data.
	/// </summary>
	public static List<WeaponSortData> GetTestData(Dictionary<long, UserWeaponData> dic)
	{
		List<WeaponSortData> list = new List<WeaponSortData>();
		foreach (KeyValuePair<long, UserWeaponData> item in dic)
		{
			WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[item.Value.weapon_id.ToString()];
			WeaponParameter weaponCalcParam = item.Value.weapon_id.GetWeaponParameter(item.Value.level, item.Value.awakening);
			WeaponSortData weaponSortData = new WeaponSortData();
			weaponSortData.setData(item.Value, weaponDataModel, weaponCalcParam);
			list.Add(weaponSortData);
		}
		return list;
	}

	/// <summary>
	/// Same construction over ExceptMyWeaponDataList for the given weapon.
	/// </summary>
	public static List<WeaponSortData> GetExceptMyWeaponDataList(UserWeaponData uwData)
	{
		List<WeaponSortData> list = new List<WeaponSortData>();
		foreach (KeyValuePair<long, UserWeaponData> item in Singleton<GameDataManager>.Instance.userWeaponData.ExceptMyWeaponDataList(uwData))
		{
			WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[item.Value.weapon_id.ToString()];
			WeaponParameter weaponCalcParam = item.Value.weapon_id.GetWeaponParameter(item.Value.level, item.Value.awakening);
			WeaponSortData weaponSortData = new WeaponSortData();
			weaponSortData.setData(item.Value, weaponDataModel, weaponCalcParam);
			list.Add(weaponSortData);
		}
		return list;
	}

	/// <summary>
	/// Builds entries from master rows alone. Each entry gets a freshly constructed UserWeaponData
	/// and a default WeaponParameter, so there is no owned level or computed stat. The rarity and
	/// stat comparators have separate branches for entries whose user id or parameter WeaponID is
	/// 0, and those branches compare master values.
	/// </summary>
	public static List<WeaponSortData> GetExchangeHopeWeaponDataList()
	{
		List<WeaponSortData> list = new List<WeaponSortData>();
		foreach (WeaponDataModel weaponDataModel in Singleton<GameDataManager>.Instance.userWeaponData.ExchangeHopeWeaponDataList())
		{
			WeaponSortData weaponSortData = new WeaponSortData();
			UserWeaponData uWData = new UserWeaponData();
			weaponSortData.setData(uWData, weaponDataModel, default(WeaponParameter));
			list.Add(weaponSortData);
		}
		return list;
	}

	/// <summary>
	/// Same construction over the owned weapons that ExchangeWeaponDataList returns for the given
	/// master model.
	/// </summary>
	public static List<WeaponSortData> GetExchangeWeaponDataList(WeaponDataModel wdModel)
	{
		List<WeaponSortData> list = new List<WeaponSortData>();
		foreach (KeyValuePair<long, UserWeaponData> item in Singleton<GameDataManager>.Instance.userWeaponData.ExchangeWeaponDataList(wdModel))
		{
			WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[item.Value.weapon_id.ToString()];
			WeaponParameter weaponCalcParam = item.Value.weapon_id.GetWeaponParameter(item.Value.level, item.Value.awakening);
			WeaponSortData weaponSortData = new WeaponSortData();
			weaponSortData.setData(item.Value, weaponDataModel, weaponCalcParam);
			list.Add(weaponSortData);
		}
		return list;
	}

	/// <summary>
	/// Keys the result by owned-weapon id. Dictionary.Add throws on a repeated id, so each Result
	/// must carry a distinct record.
	/// </summary>
	public static Dictionary<long, UserWeaponData> returnUserWeaponSortData(List<Result> sortResult)
	{
		Dictionary<long, UserWeaponData> dictionary = new Dictionary<long, UserWeaponData>();
		foreach (Result item in sortResult)
		{
			dictionary.Add(item.uwData.id, item.uwData);
		}
		return dictionary;
	}

	/// <summary>
	/// Keeps the sorted order, with limited entries wherever the sort placed them.
	/// </summary>
	public static List<UserWeaponData> returnUserWeaponSortDataList(List<Result> sortResult)
	{
		List<UserWeaponData> list = new List<UserWeaponData>();
		foreach (Result item in sortResult)
		{
			list.Add(item.uwData);
		}
		return list;
	}

	public static List<WeaponDataModel> returnWeaponDataSortDataList(List<Result> sortResult)
	{
		List<WeaponDataModel> list = new List<WeaponDataModel>();
		foreach (Result item in sortResult)
		{
			list.Add(item.weaponDM);
		}
		return list;
	}

	/// <summary>
	/// Returns one flag per entry, at the same index as the entry in sortResult, so it lines up
	/// with the other projections of the same list.
	/// </summary>
	public static List<bool> returnRefineDisabled(List<Result> sortResult)
	{
		List<bool> list = new List<bool>();
		foreach (Result item in sortResult)
		{
			list.Add(item.isLimit);
		}
		return list;
	}

	/// <summary>
	/// Splits entries into kept and limited and appends the limited group after the kept one; order
	/// inside each group is preserved. With Base, an entry whose master job is -1 is dropped from
	/// the output entirely. An entry with awakening 4 or more at or above its rarity's max level is
	/// limited. With Material, an entry equipped on a unit is limited. For example, with Base, [A
	/// normal, B maxed, C normal] becomes [A, C, B]. Kept entries keep whatever flags they already
	/// had.
	/// </summary>
	public static List<Result> returnDevideWeaponDataSortDataList(List<Result> sortResult, WeaponStrengthFocusType type)
	{
		List<Result> keptList = new List<Result>();
		List<Result> limitedList = new List<Result>();
		foreach (Result item in sortResult)
		{
			if (type == WeaponStrengthFocusType.Base)
			{
				if (CacheManager.WeaponMasterData[item.uwData.weapon_id.ToString()].job == -1)
				{
					continue;
				}
				// Max level comes from the rarity table, keyed by the master row's rarity as a
				// string.
				if (item.uwData.awakening >= 4 && item.uwData.level >= CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[item.uwData.weapon_id.ToString()].rarity.ToString()].maxlv)
				{
					item.isLimit = true;
					// The flag is also written onto the shared UserWeaponData record, so the
					// change is seen everywhere that record is held.
					item.uwData.refine_disabled = true;
					limitedList.Add(item);
					continue;
				}
			}
			// For Base this condition is always false, so Base entries that pass the checks above
			// fall through to the kept list.
			if (type == WeaponStrengthFocusType.Material && item.uwData.GetEquipUnitUniqueID() != 0)
			{
				item.isLimit = true;
				item.uwData.refine_disabled = true;
				limitedList.Add(item);
			}
			else
			{
				keptList.Add(item);
			}
		}
		foreach (Result item in limitedList)
		{
			keptList.Add(item);
		}
		return keptList;
	}

	/// <summary>
	/// Sorts the list in place by the chosen comparator; EQUIP instead rebuilds the list. A sort
	/// type not listed leaves the order unchanged. List.Sort is not stable, so every comparator
	/// breaks ties down to the master id.
	/// </summary>
	public static void WeaponSortProcess(WeaponSortType wsType, List<WeaponSortData> weaponSortData)
	{
		switch (wsType)
		{
		case WeaponSortType.RARITY_ASC:
			weaponSortData.Sort(sortRarityAsc);
			break;
		case WeaponSortType.RARITY:
			weaponSortData.Sort(sortRarity);
			break;
		case WeaponSortType.LEBEL:
			weaponSortData.Sort(sortLevel);
			break;
		case WeaponSortType.ATK:
			weaponSortData.Sort(sortAtk);
			break;
		case WeaponSortType.HP:
			weaponSortData.Sort(sortHp);
			break;
		case WeaponSortType.AGL:
			weaponSortData.Sort(sortAgi);
			break;
		case WeaponSortType.EQUIP:
			EquipSort(weaponSortData);
			break;
		case WeaponSortType.GET:
			weaponSortData.Sort(sortGetOrder);
			break;
		case WeaponSortType.NAME_ASC:
			weaponSortData.Sort(NameUpper);
			break;
		case WeaponSortType.NAME_DESC:
			weaponSortData.Sort(NameDown);
			break;
		case WeaponSortType.POINT_ASC:
			weaponSortData.Sort(PointUpper);
			break;
		case WeaponSortType.POINT_DESC:
			weaponSortData.Sort(PointDown);
			break;
		case WeaponSortType.JOB:
			weaponSortData.Sort(sortJob);
			break;
		}
	}

	/// <summary>
	/// Orders by weapon point with the higher point first: points 120 and 90 return 90 - 120 = -30,
	/// so the 120 entry comes first. Ties go to higher rarity, then higher computed level, then
	/// lower master id. Points come from the computed parameter's level and awakening, not from the
	/// stored record.
	/// </summary>
	public static int PointUpper(WeaponSortData x, WeaponSortData y)
	{
		if (x.weaponDM.id.GetWeaponPoint(x.weaponParam.Level, x.weaponParam.Awakening) == y.weaponDM.id.GetWeaponPoint(y.weaponParam.Level, y.weaponParam.Awakening))
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				if (x.weaponParam.Level == y.weaponParam.Level)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.weaponParam.Level - x.weaponParam.Level;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		return y.weaponDM.id.GetWeaponPoint(y.weaponParam.Level, y.weaponParam.Awakening) - x.weaponDM.id.GetWeaponPoint(x.weaponParam.Level, x.weaponParam.Awakening);
	}

	/// <summary>
	/// Same ties as PointUpper, but the point difference is reversed, so lower points come first.
	/// </summary>
	public static int PointDown(WeaponSortData x, WeaponSortData y)
	{
		if (x.weaponDM.id.GetWeaponPoint(x.weaponParam.Level, x.weaponParam.Awakening) == y.weaponDM.id.GetWeaponPoint(y.weaponParam.Level, y.weaponParam.Awakening))
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				if (x.weaponParam.Level == y.weaponParam.Level)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.weaponParam.Level - x.weaponParam.Level;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		return x.weaponDM.id.GetWeaponPoint(x.weaponParam.Level, x.weaponParam.Awakening) - y.weaponDM.id.GetWeaponPoint(y.weaponParam.Level, y.weaponParam.Awakening);
	}

	/// <summary>
	/// Orders by the kana name in ascending string.Compare order, which uses the current culture.
	/// Equal names go to higher rarity, then higher computed level, then lower master id.
	/// </summary>
	public static int NameUpper(WeaponSortData x, WeaponSortData y)
	{
		if (x.weaponDM.name_kana == y.weaponDM.name_kana)
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				if (x.weaponParam.Level == y.weaponParam.Level)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.weaponParam.Level - x.weaponParam.Level;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		return string.Compare(x.weaponDM.name_kana, y.weaponDM.name_kana);
	}

	/// <summary>
	/// Reverses only the name comparison; the tie-breaks keep the same direction as NameUpper.
	/// </summary>
	public static int NameDown(WeaponSortData x, WeaponSortData y)
	{
		if (x.weaponDM.name_kana == y.weaponDM.name_kana)
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				if (x.weaponParam.Level == y.weaponParam.Level)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.weaponParam.Level - x.weaponParam.Level;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		return string.Compare(y.weaponDM.name_kana, x.weaponDM.name_kana);
	}

	/// <summary>
	/// Changes the caller's dictionary. Each group flag is set to true when either of its two
	/// individual jobs is on; for example, Swordman off and Thief on makes LightWarrior on. All is
	/// then forced on. Reading the ten individual keys throws if any is missing. After that, every
	/// entry whose master job equals the int value of a key that is off moves from wsList to
	/// outJobList. Jobs with no key stay.
	/// </summary>
	public static void JobSort(Dictionary<WeaponJob, bool> jobSortDic, ref List<Result> wsList, ref List<Result> outJobList)
	{
		jobSortDic[WeaponJob.LightWarrior] = jobSortDic[WeaponJob.Swordman] || jobSortDic[WeaponJob.Thief];
		jobSortDic[WeaponJob.HeavyWarrior] = jobSortDic[WeaponJob.Warrior] || jobSortDic[WeaponJob.Berserker];
		jobSortDic[WeaponJob.Shield] = jobSortDic[WeaponJob.Shielder] || jobSortDic[WeaponJob.Tanker];
		jobSortDic[WeaponJob.Ranged] = jobSortDic[WeaponJob.Archer] || jobSortDic[WeaponJob.Ranger];
		jobSortDic[WeaponJob.Magicians] = jobSortDic[WeaponJob.Magician] || jobSortDic[WeaponJob.Healer];
		jobSortDic[WeaponJob.All] = true;
		foreach (KeyValuePair<WeaponJob, bool> jobSort in jobSortDic)
		{
			// Each iteration gets its own copy for the two predicates to compare against.
			KeyValuePair<WeaponJob, bool> buf = jobSort;
			if (!buf.Value)
			{
				outJobList.AddRange(new List<Result>(wsList.FindAll((Result x) => (int)buf.Key == x.weaponDM.job)));
				wsList.RemoveAll((Result x) => (int)buf.Key == x.weaponDM.job);
			}
		}
	}

	/// <summary>
	/// Loops over a copy because wsList shrinks inside the loop. When a weapon has awakening 4 or
	/// more and is at or above its rarity's max level, every entry with the same master id moves to
	/// outList, including copies that are not maxed. Later copies then find nothing left to move,
	/// so nothing is added twice. Weapons with job -1 or exchange_flag 1 are never moved.
	/// </summary>
	public static void OutOfMaxWeapon(ref List<Result> wsList, ref List<Result> outList)
	{
		foreach (Result ws3 in new List<Result>(wsList))
		{
			Result ws = ws3;
			if (CacheManager.WeaponMasterData[ws.uwData.weapon_id.ToString()].job == -1 || CacheManager.WeaponMasterData[ws.uwData.weapon_id.ToString()].exchange_flag == 1)
			{
				continue;
			}
			if (ws.uwData.awakening >= 4)
			{
				if (ws.uwData.level >= CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[ws.uwData.weapon_id.ToString()].rarity.ToString()].maxlv)
				{
					outList.AddRange(new List<Result>(wsList.FindAll((Result x) => ws.weaponDM.id == x.weaponDM.id)));
					wsList.RemoveAll((Result x) => ws.weaponDM.id == x.weaponDM.id);
				}
			}
		}
	}

	/// <summary>
	/// Pipeline: the job filter splits the list, then kept entries are cleared of limit and
	/// refine-disabled flags and sorted. Filtered entries get both flags set, are sorted with the
	/// same type, and are appended after the kept ones. The ref list is replaced by the combined
	/// result, and jobSortDic comes back with its group flags rewritten by JobSort.
	/// </summary>
	public static List<Result> CommonSort(int sortType, Dictionary<WeaponJob, bool> jobSortDic, ref List<Result> result)
	{
		List<Result> outJobList = new List<Result>();
		JobSort(jobSortDic, ref result, ref outJobList);
		result.ForEach(delegate(Result x)
		{
			x.isLimit = false;
			x.uwData.refine_disabled = false;
		});
		// WeaponSortProcess takes base-type entries. Casting back to Result works because sorting
		// and EquipSort only reorder the same objects.
		List<WeaponSortData> sortDataList = result.ConvertAll<WeaponSortData>((Result x) => x);
		WeaponSortProcess((WeaponSortType)sortType, sortDataList);
		result = sortDataList.ConvertAll((WeaponSortData x) => (Result)x);
		outJobList.ForEach(delegate(Result x)
		{
			x.isLimit = true;
			x.uwData.refine_disabled = true;
		});
		sortDataList = outJobList.ConvertAll<WeaponSortData>((Result x) => x);
		WeaponSortProcess((WeaponSortType)sortType, sortDataList);
		outJobList = sortDataList.ConvertAll((WeaponSortData x) => (Result)x);
		result.AddRange(outJobList);
		return result;
	}

	/// <summary>
	/// Same pipeline as CommonSort with two differences: kept entries keep their existing flags,
	/// and filtered entries only get isLimit, so their refine_disabled value is left as it was.
	/// </summary>
	public static List<Result> SortFromUnitDetail(int sortType, Dictionary<WeaponJob, bool> jobSortDic, ref List<Result> result)
	{
		List<Result> outJobList = new List<Result>();
		JobSort(jobSortDic, ref result, ref outJobList);
		List<WeaponSortData> sortDataList = result.ConvertAll<WeaponSortData>((Result x) => x);
		WeaponSortProcess((WeaponSortType)sortType, sortDataList);
		result = sortDataList.ConvertAll((WeaponSortData x) => (Result)x);
		outJobList.ForEach(delegate(Result x)
		{
			x.isLimit = true;
		});
		sortDataList = outJobList.ConvertAll<WeaponSortData>((Result x) => x);
		WeaponSortProcess((WeaponSortType)sortType, sortDataList);
		outJobList = sortDataList.ConvertAll((WeaponSortData x) => (Result)x);
		result.AddRange(outJobList);
		return result;
	}

	/// <summary>
	/// When both entries have a nonzero owned id, the order is rarity ascending, then higher stored
	/// level, then lower master id. If either id is 0, level is skipped and only rarity ascending
	/// and master id are used.
	/// </summary>
	private static int sortRarityAsc(WeaponSortData x, WeaponSortData y)
	{
		if (x.uwData.id != 0 && y.uwData.id != 0)
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				if (x.uwData.level == y.uwData.level)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.uwData.level - x.uwData.level;
			}
			return x.weaponDM.rarity - y.weaponDM.rarity;
		}
		if (x.weaponDM.rarity == y.weaponDM.rarity)
		{
			return x.weaponDM.id - y.weaponDM.id;
		}
		return x.weaponDM.rarity - y.weaponDM.rarity;
	}

	/// <summary>
	/// Same structure as sortRarityAsc with rarity descending.
	/// </summary>
	private static int sortRarity(WeaponSortData x, WeaponSortData y)
	{
		if (x.uwData.id != 0 && y.uwData.id != 0)
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				if (x.uwData.level == y.uwData.level)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.uwData.level - x.uwData.level;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		if (x.weaponDM.rarity == y.weaponDM.rarity)
		{
			return x.weaponDM.id - y.weaponDM.id;
		}
		return y.weaponDM.rarity - x.weaponDM.rarity;
	}

	/// <summary>
	/// Uses the stored level with no owned-id check: higher level first, then higher rarity, then
	/// lower master id.
	/// </summary>
	private static int sortLevel(WeaponSortData x, WeaponSortData y)
	{
		if (x.uwData.level == y.uwData.level)
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				return x.weaponDM.id - y.weaponDM.id;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		return y.uwData.level - x.uwData.level;
	}

	/// <summary>
	/// Three tiers. If both entries are owned, the order is computed attack descending, then
	/// rarity, then stored level, then master id. Otherwise, if both have computed parameters, it
	/// is computed attack, then rarity, then id. Otherwise it falls back to master attack. A pair
	/// with mixed tiers is compared at the first tier both entries share.
	/// </summary>
	private static int sortAtk(WeaponSortData x, WeaponSortData y)
	{
		if (x.uwData.id != 0 && y.uwData.id != 0)
		{
			if (x.weaponParam.Atk == y.weaponParam.Atk)
			{
				if (x.weaponDM.rarity == y.weaponDM.rarity)
				{
					if (x.uwData.level == y.uwData.level)
					{
						return x.weaponDM.id - y.weaponDM.id;
					}
					return y.uwData.level - x.uwData.level;
				}
				return y.weaponDM.rarity - x.weaponDM.rarity;
			}
			return y.weaponParam.Atk - x.weaponParam.Atk;
		}
		if (x.weaponParam.WeaponID != 0 && y.weaponParam.WeaponID != 0)
		{
			if (x.weaponParam.Atk == y.weaponParam.Atk)
			{
				if (x.weaponDM.rarity == y.weaponDM.rarity)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.weaponDM.rarity - x.weaponDM.rarity;
			}
			return y.weaponParam.Atk - x.weaponParam.Atk;
		}
		if (x.weaponDM.atk == y.weaponDM.atk)
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				return x.weaponDM.id - y.weaponDM.id;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		return y.weaponDM.atk - x.weaponDM.atk;
	}

	/// <summary>
	/// Same three tiers as sortAtk, comparing HP.
	/// </summary>
	private static int sortHp(WeaponSortData x, WeaponSortData y)
	{
		if (x.uwData.id != 0 && y.uwData.id != 0)
		{
			if (x.weaponParam.HP == y.weaponParam.HP)
			{
				if (x.weaponDM.rarity == y.weaponDM.rarity)
				{
					if (x.uwData.level == y.uwData.level)
					{
						return x.weaponDM.id - y.weaponDM.id;
					}
					return y.uwData.level - x.uwData.level;
				}
				return y.weaponDM.rarity - x.weaponDM.rarity;
			}
			return y.weaponParam.HP - x.weaponParam.HP;
		}
		if (x.weaponParam.WeaponID != 0 && y.weaponParam.WeaponID != 0)
		{
			if (x.weaponParam.HP == y.weaponParam.HP)
			{
				if (x.weaponDM.rarity == y.weaponDM.rarity)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.weaponDM.rarity - x.weaponDM.rarity;
			}
			return y.weaponParam.HP - x.weaponParam.HP;
		}
		if (x.weaponDM.hp == y.weaponDM.hp)
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				return x.weaponDM.id - y.weaponDM.id;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		return y.weaponDM.hp - x.weaponDM.hp;
	}

	/// <summary>
	/// Same three tiers as sortAtk, comparing agility.
	/// </summary>
	private static int sortAgi(WeaponSortData x, WeaponSortData y)
	{
		if (x.uwData.id != 0 && y.uwData.id != 0)
		{
			if (x.weaponParam.Agi == y.weaponParam.Agi)
			{
				if (x.weaponDM.rarity == y.weaponDM.rarity)
				{
					if (x.uwData.level == y.uwData.level)
					{
						return x.weaponDM.id - y.weaponDM.id;
					}
					return y.uwData.level - x.uwData.level;
				}
				return y.weaponDM.rarity - x.weaponDM.rarity;
			}
			return y.weaponParam.Agi - x.weaponParam.Agi;
		}
		if (x.weaponParam.WeaponID != 0 && y.weaponParam.WeaponID != 0)
		{
			if (x.weaponParam.Agi == y.weaponParam.Agi)
			{
				if (x.weaponDM.rarity == y.weaponDM.rarity)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.weaponDM.rarity - x.weaponDM.rarity;
			}
			return y.weaponParam.Agi - x.weaponParam.Agi;
		}
		if (x.weaponDM.agi == y.weaponDM.agi)
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				return x.weaponDM.id - y.weaponDM.id;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		return y.weaponDM.agi - x.weaponDM.agi;
	}

	/// <summary>
	/// Puts equipped weapons first and the rest after, each group ordered by sortRarity. Only index
	/// 0 of each unit's main and sub weapon id arrays is checked. Id 0 means an empty slot and is
	/// skipped, and a sub id already in the list is not added again.
	/// </summary>
	private static void EquipSort(List<WeaponSortData> uwData)
	{
		List<long> equippedIds = (from x in Singleton<GameDataManager>.Instance.userUnitData.Data
			where x.Value.main_weapon_ids[0] != 0
			select x.Value.main_weapon_ids[0]).ToList();
		equippedIds.AddRange(from x in Singleton<GameDataManager>.Instance.userUnitData.Data
			where x.Value.sub_weapon_ids[0] != 0 && !equippedIds.Contains(x.Value.sub_weapon_ids[0])
			select x.Value.sub_weapon_ids[0]);
		// Membership is by owned-weapon id, so master-only entries with id 0 never count as
		// equipped.
		List<WeaponSortData> equippedList = uwData.FindAll((WeaponSortData x) => equippedIds.Contains(x.uwData.id));
		List<WeaponSortData> unequippedList = uwData.FindAll((WeaponSortData x) => !equippedIds.Contains(x.uwData.id));
		equippedList.Sort(sortRarity);
		unequippedList.Sort(sortRarity);
		uwData.Clear();
		uwData.AddRange(equippedList);
		uwData.AddRange(unequippedList);
	}

	/// <summary>
	/// Larger owned ids come first. CompareTo on the long ids avoids squeezing their difference
	/// into an int.
	/// </summary>
	private static int sortGetOrder(WeaponSortData x, WeaponSortData y)
	{
		return y.uwData.id.CompareTo(x.uwData.id);
	}

	/// <summary>
	/// Higher job value first, then higher rarity, then higher stored level, then lower master id.
	/// </summary>
	private static int sortJob(WeaponSortData x, WeaponSortData y)
	{
		if (x.weaponDM.job == y.weaponDM.job)
		{
			if (x.weaponDM.rarity == y.weaponDM.rarity)
			{
				if (x.uwData.level == y.uwData.level)
				{
					return x.weaponDM.id - y.weaponDM.id;
				}
				return y.uwData.level - x.uwData.level;
			}
			return y.weaponDM.rarity - x.weaponDM.rarity;
		}
		return y.weaponDM.job - x.weaponDM.job;
	}

	/// <summary>
	/// Maps the ten individual jobs one to one; any other value, including unknown ids, becomes
	/// WeaponJob.All.
	/// </summary>
	public static WeaponJob GetWeaponJob(int job_id)
	{
		Job job = (Job)job_id;
		WeaponJob result = WeaponJob.All;
		switch (job)
		{
		case Job.Swordman:
			result = WeaponJob.Swordman;
			break;
		case Job.Thief:
			result = WeaponJob.Thief;
			break;
		case Job.Warrior:
			result = WeaponJob.Warrior;
			break;
		case Job.Berserker:
			result = WeaponJob.Berserker;
			break;
		case Job.Tanker:
			result = WeaponJob.Tanker;
			break;
		case Job.Shielder:
			result = WeaponJob.Shielder;
			break;
		case Job.Archer:
			result = WeaponJob.Archer;
			break;
		case Job.Ranger:
			result = WeaponJob.Ranger;
			break;
		case Job.Magician:
			result = WeaponJob.Magician;
			break;
		case Job.Healer:
			result = WeaponJob.Healer;
			break;
		}
		return result;
	}

	/// <summary>
	/// Inverse of GetWeaponJob for the ten individual jobs; group values and All map to Job.None.
	/// </summary>
	public static Job GetJob(WeaponJob wj)
	{
		Job result = Job.None;
		switch (wj)
		{
		case WeaponJob.Swordman:
			result = Job.Swordman;
			break;
		case WeaponJob.Thief:
			result = Job.Thief;
			break;
		case WeaponJob.Warrior:
			result = Job.Warrior;
			break;
		case WeaponJob.Berserker:
			result = Job.Berserker;
			break;
		case WeaponJob.Tanker:
			result = Job.Tanker;
			break;
		case WeaponJob.Shielder:
			result = Job.Shielder;
			break;
		case WeaponJob.Archer:
			result = Job.Archer;
			break;
		case WeaponJob.Ranger:
			result = Job.Ranger;
			break;
		case WeaponJob.Magician:
			result = Job.Magician;
			break;
		case WeaponJob.Healer:
			result = Job.Healer;
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns the display label for a sort type, or an empty string for a value not listed. The
	/// RARITY_ASC label contains a line break.
	/// </summary>
	public static string GetSortName(int sortType)
	{
		string result = string.Empty;
		switch ((WeaponSortType)sortType)
		{
		case WeaponSortType.RARITY_ASC:
			result = "レアリティ\n昇順";
			break;
		case WeaponSortType.RARITY:
			result = "レア度";
			break;
		case WeaponSortType.LEBEL:
			result = "レベル";
			break;
		case WeaponSortType.ATK:
			result = "攻撃力";
			break;
		case WeaponSortType.HP:
			result = "体力";
			break;
		case WeaponSortType.AGL:
			result = "素早さ";
			break;
		case WeaponSortType.EQUIP:
			result = "装備中";
			break;
		case WeaponSortType.GET:
			result = "入手順";
			break;
		case WeaponSortType.NAME_ASC:
			result = "名前(昇順)";
			break;
		case WeaponSortType.NAME_DESC:
			result = "名前(降順)";
			break;
		case WeaponSortType.POINT_ASC:
			result = "総合力(昇順)";
			break;
		case WeaponSortType.POINT_DESC:
			result = "総合力(降順)";
			break;
		case WeaponSortType.JOB:
			result = "職種";
			break;
		}
		return result;
	}
}
