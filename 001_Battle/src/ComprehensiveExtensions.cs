using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public static class ComprehensiveExtensions
{
	public class QuestInfo
	{
		public GameDataManager.QuestType QuestType;

		public GameDataManager.EventType EventType;

		public int Info1;

		public int Info2;

		public QuestInfo(GameDataManager.QuestType questType, GameDataManager.EventType eventType, int questInfo1, int questInfo2)
		{
			QuestType = questType;
			EventType = eventType;
			Info1 = questInfo1;
			Info2 = questInfo2;
		}
	}

	public enum PointOption
	{
		ALL = 0,
		UNIT = 1,
		ACCE = 2,
		WEAPON = 4
	}

	public enum UnitPointOption
	{
		ALL = 0,
		LEVEL = 1,
		AWAKE = 2,
		SKILL = 4,
		ABILITY = 8
	}

	public static int GetPoint(this UserUnitData unitData, PointOption option = PointOption.ALL)
	{
		if (option == PointOption.ALL)
		{
			// Substitutes an all-bits mask for ALL (0), so every "& flag" test below passes,
			// including any flag added to the enum later.
			option = (PointOption)(-1);
		}
		int num = 0;
		// Bit 1 selects the unit's own points; the odd "(true ? 1u : 0u)" is just the constant 1.
		if (((uint)option & (true ? 1u : 0u)) != 0)
		{
			num += GetUnitPoint(unitData);
		}
		if (((uint)option & 2u) != 0)
		{
			if (unitData.accessories_id > 0)
			{
				// Accessory and weapon ids here are keys into the user's owned-item tables, not
				// master ids; a positive id missing from the table throws KeyNotFoundException.
				num += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id], unitData.unitDM.use_element);
			}
			if (unitData.accessories_id_2 > 0)
			{
				num += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2], unitData.unitDM.use_element);
			}
		}
		if (((uint)option & 4u) != 0)
		{
			for (int i = 0; i < unitData.main_weapon_ids.Length; i++)
			{
				if (unitData.main_weapon_ids[i] <= 0)
				{
					continue;
				}
				num += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.main_weapon_ids[i]], unitData.unitDM.use_element);
			}
			for (int j = 0; j < unitData.sub_weapon_ids.Length; j++)
			{
				if (unitData.sub_weapon_ids[j] > 0)
				{
					num += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.sub_weapon_ids[j]], unitData.unitDM.use_element);
				}
			}
		}
		// Stack bonuses come last because they depend on which parts were included: the full set
		// takes the combined path, any subset rebuilds stacks from the selected parts only.
		return num + GetStackPoint(unitData, null, option);
	}

	/// <summary>
	/// Same as the plain overload, but enchant lookups also add quest-specific bonuses matched
	/// against the quest type, event type and the two info values.
	/// </summary>
	public static int GetPoint(this UserUnitData unitData, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int questInfo1, int questInfo2, PointOption option = PointOption.ALL)
	{
		QuestInfo questInfo3 = new QuestInfo(questType, eventType, questInfo1, questInfo2);
		if (option == PointOption.ALL)
		{
			option = (PointOption)(-1);
		}
		int num = 0;
		if (((uint)option & (true ? 1u : 0u)) != 0)
		{
			num += GetUnitPoint(unitData, questInfo3);
		}
		if (((uint)option & 2u) != 0)
		{
			if (unitData.accessories_id > 0)
			{
				num += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id], unitData.unitDM.use_element, questInfo3);
			}
			if (unitData.accessories_id_2 > 0)
			{
				num += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2], unitData.unitDM.use_element, questInfo3);
			}
		}
		if (((uint)option & 4u) != 0)
		{
			for (int i = 0; i < unitData.main_weapon_ids.Length; i++)
			{
				if (unitData.main_weapon_ids[i] <= 0)
				{
					continue;
				}
				num += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.main_weapon_ids[i]], unitData.unitDM.use_element, questInfo3);
			}
			for (int j = 0; j < unitData.sub_weapon_ids.Length; j++)
			{
				if (unitData.sub_weapon_ids[j] > 0)
				{
					num += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.sub_weapon_ids[j]], unitData.unitDM.use_element, questInfo3);
				}
			}
		}
		return num + GetStackPoint(unitData, questInfo3, option);
	}

	/// <summary>
	/// Returns 0 when the unit id is not in the user's unit data, rather than throwing.
	/// </summary>
	public static int GetPoint(this int unitID, PointOption option = PointOption.ALL)
	{
		UserUnitData unitData = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitID);
		if (unitData == null)
		{
			return 0;
		}
		return GetPoint(unitData, option);
	}

	/// <summary>
	/// Scores a unit with a caller-supplied loadout instead of the one stored on the unit; null
	/// arrays and null entries are skipped, so a partial loadout still works.
	/// </summary>
	public static int GetPoint(this UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, PointOption option = PointOption.ALL)
	{
		if (option == PointOption.ALL)
		{
			option = (PointOption)(-1);
		}
		int num = 0;
		if (((uint)option & (true ? 1u : 0u)) != 0)
		{
			num += GetUnitPoint(unitData);
		}
		// Unlike the stored-loadout overload, every entry in the array counts, not just two slots.
		if (((uint)option & 2u) != 0 && accessoryData != null)
		{
			for (int i = 0; i < accessoryData.Length; i++)
			{
				if (accessoryData[i] != null)
				{
					num += GetAccePoint(accessoryData[i], unitData.unitDM.use_element);
				}
			}
		}
		if (((uint)option & 4u) != 0)
		{
			if (mainWeaponData != null)
			{
				for (int j = 0; j < mainWeaponData.Length; j++)
				{
					if (mainWeaponData[j] != null)
					{
						num += GetWeaponPoint(mainWeaponData[j], unitData.unitDM.use_element);
					}
				}
			}
			if (subWeaponData != null)
			{
				for (int k = 0; k < subWeaponData.Length; k++)
				{
					if (subWeaponData[k] != null)
					{
						num += GetWeaponPoint(subWeaponData[k], unitData.unitDM.use_element);
					}
				}
			}
		}
		return num + GetStackPoint(unitData, accessoryData, mainWeaponData, subWeaponData, null, option);
	}

	public static int GetPoint(this UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int questInfo1, int questInfo2, PointOption option = PointOption.ALL)
	{
		QuestInfo questInfo3 = new QuestInfo(questType, eventType, questInfo1, questInfo2);
		if (option == PointOption.ALL)
		{
			option = (PointOption)(-1);
		}
		int num = 0;
		if (((uint)option & (true ? 1u : 0u)) != 0)
		{
			num += GetUnitPoint(unitData, questInfo3);
		}
		if (((uint)option & 2u) != 0 && accessoryData != null)
		{
			for (int i = 0; i < accessoryData.Length; i++)
			{
				if (accessoryData[i] != null)
				{
					num += GetAccePoint(accessoryData[i], unitData.unitDM.use_element, questInfo3);
				}
			}
		}
		if (((uint)option & 4u) != 0)
		{
			if (mainWeaponData != null)
			{
				for (int j = 0; j < mainWeaponData.Length; j++)
				{
					if (mainWeaponData[j] != null)
					{
						num += GetWeaponPoint(mainWeaponData[j], unitData.unitDM.use_element, questInfo3);
					}
				}
			}
			if (subWeaponData != null)
			{
				for (int k = 0; k < subWeaponData.Length; k++)
				{
					if (subWeaponData[k] != null)
					{
						num += GetWeaponPoint(subWeaponData[k], unitData.unitDM.use_element, questInfo3);
					}
				}
			}
		}
		return num + GetStackPoint(unitData, accessoryData, mainWeaponData, subWeaponData, questInfo3, option);
	}

	/// <summary>
	/// Excludes every enchant-derived source: abilities, accessory enchants, weapon sub-skill
	/// enchants and stack bonuses. Accessories therefore contribute 0 and weapons only their base
	/// table value.
	/// </summary>
	public static int GetNoEnchantPoint(this int unitID)
	{
		UserUnitData unitData = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitID);
		if (unitData == null)
		{
			return 0;
		}
		int num = 0;
		num += GetNoEnchantUnitPoint(unitData);
		if (unitData.accessories_id > 0)
		{
			num += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id], unitData.unitDM.use_element, null, noEnchant: true);
		}
		if (unitData.accessories_id_2 > 0)
		{
			num += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2], unitData.unitDM.use_element, null, noEnchant: true);
		}
		for (int i = 0; i < unitData.main_weapon_ids.Length; i++)
		{
			if (unitData.main_weapon_ids[i] > 0)
			{
				num += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.main_weapon_ids[i]], unitData.unitDM.use_element, null, noEnchant: true);
			}
		}
		for (int j = 0; j < unitData.sub_weapon_ids.Length; j++)
		{
			if (unitData.sub_weapon_ids[j] > 0)
			{
				num += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.sub_weapon_ids[j]], unitData.unitDM.use_element, null, noEnchant: true);
			}
		}
		return num;
	}

	/// <summary>
	/// Rebuilds the no-enchant score from another player's party JSON. Fields left at 0 when no
	/// entry matches both ids, so an unknown unit scores only its skills.
	/// </summary>
	public static int GetNoEnchantPoint(this int unitID, long userID, JsonData partyMembers)
	{
		int level = 0;
		int awake = 0;
		int exp_light_lv = 0;
		List<int> skillIDList = ComboExtensions.GetSkillIDList(unitID, userID, partyMembers);
		List<int> skillRanks = ComboExtensions.GetSkillRanks(unitID, userID, partyMembers);
		int accessory_id = 0;
		int accessory_rank = 0;
		int accessory_id2 = 0;
		int accessory_rank2 = 0;
		List<ComboExtensions.IDAndRank> list = new List<ComboExtensions.IDAndRank>();
		List<int> list2 = new List<int>();
		for (int i = 0; i < partyMembers.Count; i++)
		{
			if (!partyMembers[i].IsObject)
			{
				continue;
			}
			// Ids are compared as strings, so JSON numbers and numeric strings both match.
			if (partyMembers[i]["user_id"].ToString() == userID.ToString() && partyMembers[i]["unit_id"].ToString() == unitID.ToString())
			{
				level = partyMembers[i]["level"].ToInt32();
				awake = partyMembers[i]["awakening"].ToInt32();
				exp_light_lv = partyMembers[i]["exp_light_lv"].ToInt32();
				// The first accessory entry fills slot one; every later entry overwrites slot two,
				// so only the last of three or more survives.
				for (int j = 0; j < partyMembers[i]["accessory"].Count; j++)
				{
					if (j == 0)
					{
						accessory_id = partyMembers[i]["accessory"][j]["accessory_id"].ToInt32();
						accessory_rank = partyMembers[i]["accessory"][j]["rank"].ToInt32();
					}
					else
					{
						accessory_id2 = partyMembers[i]["accessory"][j]["accessory_id"].ToInt32();
						accessory_rank2 = partyMembers[i]["accessory"][j]["rank"].ToInt32();
					}
				}
				if (partyMembers[i]["weapon"]["main"].IsArray)
				{
					for (int k = 0; k < partyMembers[i]["weapon"]["main"].Count; k++)
					{
						if (partyMembers[i]["weapon"]["main"][k].IsObject)
						{
							ComboExtensions.IDAndRank item = default(ComboExtensions.IDAndRank);
							item.id = partyMembers[i]["weapon"]["main"][k]["weapon_id"].ToInt32();
							// Levels are kept in a parallel list indexed the same as the id/rank
							// list; both are appended only together so the indices stay aligned.
							list2.Add(partyMembers[i]["weapon"]["main"][k]["level"].ToInt32());
							// Rank is stored one-based (awakening 0 becomes rank 1); the weapon
							// scorer subtracts 1 again before the table lookup.
							item.rank = partyMembers[i]["weapon"]["main"][k]["awakening"].ToInt32() + 1;
							list.Add(item);
						}
					}
				}
				// A non-array "sub" ends this member's processing, but main weapons already
				// collected are kept.
				if (!partyMembers[i]["weapon"]["sub"].IsArray)
				{
					continue;
				}
				for (int l = 0; l < partyMembers[i]["weapon"]["sub"].Count; l++)
				{
					if (partyMembers[i]["weapon"]["sub"][l].IsObject)
					{
						ComboExtensions.IDAndRank item2 = default(ComboExtensions.IDAndRank);
						item2.id = partyMembers[i]["weapon"]["sub"][l]["weapon_id"].ToInt32();
						list2.Add(partyMembers[i]["weapon"]["sub"][l]["level"].ToInt32());
						item2.rank = partyMembers[i]["weapon"]["sub"][l]["awakening"].ToInt32() + 1;
						list.Add(item2);
					}
				}
			}
		}
		int num = 0;
		// The "level" read from the JSON is not used here; exp_light_lv is what enters the score.
		num += GetNoEnchantUnitPoint(unitID, exp_light_lv, awake, skillIDList, skillRanks);
		if (accessory_id > 0)
		{
			num += GetAccePoint(accessory_id, accessory_rank, noEnchant: true);
		}
		if (accessory_id2 > 0)
		{
			num += GetAccePoint(accessory_id2, accessory_rank2, noEnchant: true);
		}
		for (int m = 0; m < list.Count; m++)
		{
			if (list[m].id > 0)
			{
				// The unit's element comes from master data because no UserUnitData exists for
				// another player's unit.
				num += GetWeaponPoint(list[m], list2[m], CacheManager.UnitMasterData[unitID.ToString()].use_element, null, noEnchant: true);
			}
		}
		return num;
	}

	/// <summary>
	/// UnitPointOption works like PointOption: ALL (0) becomes all bits, and LEVEL, AWAKE, SKILL
	/// and ABILITY add independent parts.
	/// </summary>
	public static int GetUnitPoint(this UserUnitData userUnit, UnitPointOption option = UnitPointOption.ALL)
	{
		if (option == UnitPointOption.ALL)
		{
			option = (UnitPointOption)(-1);
		}
		int num = 0;
		if (((uint)option & (true ? 1u : 0u)) != 0)
		{
			num += userUnit.exp_light_lv;
		}
		if (((uint)option & 2u) != 0)
		{
			num += GetUnitAwakePoint(userUnit);
		}
		if (((uint)option & 4u) != 0)
		{
			num += GetUnitSkillsUGPoint(userUnit);
		}
		if (((uint)option & 8u) != 0)
		{
			num += GetAbilityPoint(userUnit);
		}
		return num;
	}

	/// <summary>
	/// Only the ability part takes quest info; level, awakening and skill points do not vary by
	/// quest.
	/// </summary>
	public static int GetUnitPoint(this UserUnitData userUnit, QuestInfo questInfo, UnitPointOption option = UnitPointOption.ALL)
	{
		if (option == UnitPointOption.ALL)
		{
			option = (UnitPointOption)(-1);
		}
		int num = 0;
		if (((uint)option & (true ? 1u : 0u)) != 0)
		{
			num += userUnit.exp_light_lv;
		}
		if (((uint)option & 2u) != 0)
		{
			num += GetUnitAwakePoint(userUnit);
		}
		if (((uint)option & 4u) != 0)
		{
			num += GetUnitSkillsUGPoint(userUnit);
		}
		if (((uint)option & 8u) != 0)
		{
			num += GetAbilityPoint(userUnit, questInfo);
		}
		return num;
	}

	/// <summary>
	/// Level, awakening and skill upgrades only; abilities are left out because they score through
	/// enchants.
	/// </summary>
	public static int GetNoEnchantUnitPoint(UserUnitData userUnit)
	{
		int num = 0;
		num += userUnit.exp_light_lv;
		num += GetUnitAwakePoint(userUnit);
		return num + GetUnitSkillsUGPoint(userUnit);
	}

	public static int GetNoEnchantUnitPoint(int unit_id, int expLightLv, int awake, List<int> skillIDs, List<int> skillRanks)
	{
		int num = 0;
		num += expLightLv;
		num += GetUnitAwakePoint(unit_id, awake);
		return num + GetUnitSkillsUGPoint(skillIDs, skillRanks);
	}

	private static int GetUnitAwakePoint(UserUnitData userUnit)
	{
		// Awakening 0 contributes nothing even if awakening data is present.
		if (userUnit.awake > 0 && userUnit.AwakeDM != null)
		{
			return userUnit.AwakeDM.light_lv;
		}
		return 0;
	}

	private static int GetUnitAwakePoint(int unit_id, int awake)
	{
		// The unit must exist in the awakening table, but a missing awakening level inside it
		// still throws.
		if (awake > 0 && CacheManager.UnitAwakeningMasterData.ContainsKey(unit_id.ToString()))
		{
			return CacheManager.UnitAwakeningMasterData[unit_id.ToString()][awake.ToString()].light_lv;
		}
		return 0;
	}

	private static int GetUnitSkillsUGPoint(UserUnitData userUnit)
	{
		int num = 0;
		List<int> commandList = userUnit.commandList;
		Dictionary<string, UnitCommandDataModel> dictionary = CacheManager.UnitCommandMasterData[userUnit.unitDM.id.ToString()];
		// Iterates over the unit's command master entries; commandList and commandIndexList must
		// be at least that long, and the dictionary keys must be "0", "1", ... in order.
		for (int i = 0; i < dictionary.Count; i++)
		{
			// A rank of 0 means the skill is not upgraded and adds nothing.
			if (commandList[i] != 0)
			{
				// Index 0 means the base skill from master data; any other index resolves the
				// currently selected skill variant first.
				if (userUnit.commandIndexList[i] == 0)
				{
					num += CacheManager.SkillUpgradeMasterData[dictionary[i.ToString()].skill_id.ToString()][commandList[i].ToString()].light_lv;
				}
				else
				{
					num += CacheManager.SkillUpgradeMasterData[userUnit.GetCurrentSkillId(i, userUnit.unitDM).ToString()][commandList[i].ToString()].light_lv;
				}
			}
		}
		return num;
	}

	private static int GetUnitSkillsUGPoint(List<int> skillIDs, List<int> skillRanks)
	{
		int num = 0;
		for (int i = 0; i < skillIDs.Count; i++)
		{
			if (skillRanks[i] != 0)
			{
				// Upgrade data is keyed by the skill's base id, so variants share one upgrade
				// table. skillRanks must be at least as long as skillIDs.
				num += CacheManager.SkillUpgradeMasterData[CacheManager.SkillMasterData[skillIDs[i].ToString()].base_id.ToString()][skillRanks[i].ToString()].light_lv;
			}
		}
		return num;
	}

	private static int GetAbilityPoint(UserUnitData userUnit, QuestInfo questInfo = null)
	{
		List<int> list = new List<int>();
		ComboExtensions.GetUnitAbilityEnchantIDs(list, userUnit.unitDM, userUnit.level, userUnit.awake);
		return GetEnchantPoint(list, userUnit.unitDM.use_element, questInfo);
	}

	public static int GetAccePoint(UserAccessoryData acceData, int unit_element, QuestInfo questInfo = null, bool noEnchant = false)
	{
		if (noEnchant)
		{
			return 0;
		}
		List<int> list = new List<int>();
		ComboExtensions.GetAccessoryMagicIDs(list, acceData.accessory_id, acceData.rank);
		return GetEnchantPoint(list, unit_element, questInfo);
	}

	/// <summary>
	/// Always returns 0 whatever the arguments.
	/// </summary>
	public static int GetAccePoint(int id, int rank, bool noEnchant = false)
	{
		if (noEnchant)
		{
			return 0;
		}
		return 0;
	}

	public static int GetWeaponPoint(this UserWeaponData weaponData, int unit_element = -1, QuestInfo questInfo = null, bool noEnchant = false)
	{
		int num = 0;
		WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[weaponData.weapon_id.ToString()];
		// Weapons whose job is -1 score 0 and skip enchants entirely.
		if (weaponDataModel.job == -1)
		{
			return 0;
		}
		// Base value comes from a four-level table keyed by rarity, awakening, level and event
		// flag, all as strings; any missing combination throws.
		num = CacheManager.WeapnLightLvMasterData[weaponDataModel.rarity.ToString()][weaponData.awakening.ToString()][weaponData.level.ToString()][weaponDataModel.event_.ToString()].light_lv;
		if (noEnchant)
		{
			return num;
		}
		List<int> list = new List<int>();
		ComboExtensions.GetWeaponSubSkillEnchantIDs(list, weaponData.weapon_id, weaponData.upgrade_rank);
		return num + GetEnchantPoint(list, unit_element, questInfo);
	}

	public static int GetWeaponPoint(ComboExtensions.IDAndRank weaponIDAndRank, int weaponLevels, int unit_element = -1, QuestInfo questInfo = null, bool noEnchant = false)
	{
		int num = 0;
		WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[weaponIDAndRank.id.ToString()];
		if (weaponDataModel.job == -1)
		{
			return 0;
		}
		// rank - 1 turns the one-based rank from the party JSON back into the awakening key, yet
		// the same one-based rank is passed unchanged to the enchant lookup below.
		num = CacheManager.WeapnLightLvMasterData[weaponDataModel.rarity.ToString()][(weaponIDAndRank.rank - 1).ToString()][weaponLevels.ToString()][weaponDataModel.event_.ToString()].light_lv;
		if (noEnchant)
		{
			return num;
		}
		List<int> list = new List<int>();
		ComboExtensions.GetWeaponSubSkillEnchantIDs(list, weaponIDAndRank.id, weaponIDAndRank.rank);
		return num + GetEnchantPoint(list, unit_element, questInfo);
	}

	/// <summary>
	/// Base weapon value only, with no enchants; an unknown weapon id returns 0 instead of
	/// throwing.
	/// </summary>
	public static int GetWeaponPoint(this int weaponID, int level, int awakening)
	{
		int num = 0;
		if (!CacheManager.WeaponMasterData.ContainsKey(weaponID.ToString()))
		{
			return 0;
		}
		WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[weaponID.ToString()];
		if (weaponDataModel.job == -1)
		{
			return 0;
		}
		return CacheManager.WeapnLightLvMasterData[weaponDataModel.rarity.ToString()][awakening.ToString()][level.ToString()][weaponDataModel.event_.ToString()].light_lv;
	}

	/// <summary>
	/// Only the full set (unit, accessories and weapons all selected) uses GetStackAbilityAll; for
	/// any subset, stack sources are gathered by hand from the selected parts.
	/// </summary>
	private static int GetStackPoint(UserUnitData unitData, QuestInfo questInfo, PointOption option)
	{
		List<int> list = new List<int>();
		if (((uint)option & (true ? 1u : 0u)) != 0 && ((uint)option & 2u) != 0 && ((uint)option & 4u) != 0)
		{
			List<ComboExtensions.StackAbility> dataList = ComboExtensions.GetStackAbilityAll(unitData).GetDataList(true);
			for (int i = 0; i < dataList.Count; i++)
			{
				if (dataList[i].abilityDM == null)
				{
					continue;
				}
				if (dataList[i].abilityDM.ability1 != 0)
				{
					list.Add(dataList[i].abilityDM.ability1);
				}
				if (dataList[i].abilityDM.ability2 != 0)
				{
					list.Add(dataList[i].abilityDM.ability2);
				}
				if (dataList[i].abilityDM.ability3 != 0)
				{
					list.Add(dataList[i].abilityDM.ability3);
				}
			}
			return GetEnchantPoint(list, unitData.unitDM.use_element, questInfo);
		}
		List<int> list2 = new List<int>();
		ComboExtensions.StackAbilityData stackAbilityData = new ComboExtensions.StackAbilityData();
		if (((uint)option & (true ? 1u : 0u)) != 0)
		{
			if (unitData.awake > 0 && unitData.AwakeDM != null)
			{
				// Awakening always feeds two stack slots; what AddData does with a zero id is not
				// checked here.
				stackAbilityData.AddData(unitData.AwakeDM.stack01_id, unitData.AwakeDM.stack01_number);
				stackAbilityData.AddData(unitData.AwakeDM.stack02_id, unitData.AwakeDM.stack02_number);
			}
			// Ability, accessory and sub-skill enchant ids go into list2 only so that stack-up
			// enchants can be picked from them; they are not scored here, because GetPoint already
			// scores them.
			ComboExtensions.GetUnitAbilityEnchantIDs(list2, unitData.unitDM, unitData.level, unitData.awake);
		}
		if (((uint)option & 2u) != 0)
		{
			if (unitData.accessories_id > 0)
			{
				ComboExtensions.GetAccessoryMagicIDs(list2, Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id].accessory_id, Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id].rank);
			}
			if (unitData.accessories_id_2 > 0)
			{
				ComboExtensions.GetAccessoryMagicIDs(list2, Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2].accessory_id, Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2].rank);
			}
		}
		if (((uint)option & 4u) != 0)
		{
			for (int j = 0; j < unitData.main_weapon_ids.Length; j++)
			{
				if (0 < unitData.main_weapon_ids[j])
				{
					UserWeaponData userWeaponData = Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.main_weapon_ids[j]];
					if (userWeaponData.weapon_id > 0)
					{
						if (CacheManager.WeaponMasterData[userWeaponData.weapon_id.ToString()].stack_id != 0)
						{
							// A weapon adds 1 + awakening stacks, so awakening 2 adds 3.
							stackAbilityData.AddData(CacheManager.WeaponMasterData[userWeaponData.weapon_id.ToString()].stack_id, 1 + userWeaponData.awakening);
						}
						ComboExtensions.GetWeaponSubSkillEnchantIDs(list2, userWeaponData.weapon_id, userWeaponData.upgrade_rank);
					}
				}
			}
			for (int k = 0; k < unitData.sub_weapon_ids.Length; k++)
			{
				if (0 >= unitData.sub_weapon_ids[k])
				{
					continue;
				}
				UserWeaponData userWeaponData2 = Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.sub_weapon_ids[k]];
				if (userWeaponData2.weapon_id > 0)
				{
					if (CacheManager.WeaponMasterData[userWeaponData2.weapon_id.ToString()].stack_id != 0)
					{
						stackAbilityData.AddData(CacheManager.WeaponMasterData[userWeaponData2.weapon_id.ToString()].stack_id, 1 + userWeaponData2.awakening);
					}
					ComboExtensions.GetWeaponSubSkillEnchantIDs(list2, userWeaponData2.weapon_id, userWeaponData2.upgrade_rank);
				}
			}
		}
		// Stack-up enchants must be applied after every stack source is added, or the raised stack
		// counts would be read too early.
		ComboExtensions.ReflectStackUpEnchant(stackAbilityData, ComboExtensions.GetStackUpEnchantIDs(list2), null);
		List<ComboExtensions.StackAbility> dataList2 = stackAbilityData.GetDataList(true);
		for (int l = 0; l < dataList2.Count; l++)
		{
			if (dataList2[l].abilityDM == null)
			{
				continue;
			}
			if (dataList2[l].abilityDM.ability1 != 0)
			{
				list.Add(dataList2[l].abilityDM.ability1);
			}
			if (dataList2[l].abilityDM.ability2 != 0)
			{
				list.Add(dataList2[l].abilityDM.ability2);
			}
			if (dataList2[l].abilityDM.ability3 != 0)
			{
				list.Add(dataList2[l].abilityDM.ability3);
			}
		}
		return GetEnchantPoint(list, unitData.unitDM.use_element, questInfo);
	}

	/// <summary>
	/// Loadout-array version of the stack computation above; null arrays and entries are skipped.
	/// </summary>
	private static int GetStackPoint(UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, QuestInfo questInfo, PointOption option)
	{
		List<int> list = new List<int>();
		if (((uint)option & (true ? 1u : 0u)) != 0 && ((uint)option & 2u) != 0 && ((uint)option & 4u) != 0)
		{
			List<ComboExtensions.StackAbility> dataList = ComboExtensions.GetStackAbilityAll(unitData, accessoryData, mainWeaponData, subWeaponData).GetDataList(true);
			for (int i = 0; i < dataList.Count; i++)
			{
				if (dataList[i].abilityDM == null)
				{
					continue;
				}
				if (dataList[i].abilityDM.ability1 != 0)
				{
					list.Add(dataList[i].abilityDM.ability1);
				}
				if (dataList[i].abilityDM.ability2 != 0)
				{
					list.Add(dataList[i].abilityDM.ability2);
				}
				if (dataList[i].abilityDM.ability3 != 0)
				{
					list.Add(dataList[i].abilityDM.ability3);
				}
			}
			return GetEnchantPoint(list, unitData.unitDM.use_element, questInfo);
		}
		List<int> list2 = new List<int>();
		ComboExtensions.StackAbilityData stackAbilityData = new ComboExtensions.StackAbilityData();
		if (((uint)option & (true ? 1u : 0u)) != 0)
		{
			if (unitData.awake > 0 && unitData.AwakeDM != null)
			{
				stackAbilityData.AddData(unitData.AwakeDM.stack01_id, unitData.AwakeDM.stack01_number);
				stackAbilityData.AddData(unitData.AwakeDM.stack02_id, unitData.AwakeDM.stack02_number);
			}
			ComboExtensions.GetUnitAbilityEnchantIDs(list2, unitData.unitDM, unitData.level, unitData.awake);
		}
		if (((uint)option & 2u) != 0 && accessoryData != null)
		{
			for (int j = 0; j < accessoryData.Length; j++)
			{
				if (accessoryData[j] != null)
				{
					ComboExtensions.GetAccessoryMagicIDs(list2, accessoryData[j].accessory_id, accessoryData[j].rank);
				}
			}
		}
		if (((uint)option & 4u) != 0)
		{
			if (mainWeaponData != null)
			{
				for (int k = 0; k < mainWeaponData.Length; k++)
				{
					if (mainWeaponData[k] != null && mainWeaponData[k].weapon_id > 0)
					{
						if (CacheManager.WeaponMasterData[mainWeaponData[k].weapon_id.ToString()].stack_id != 0)
						{
							stackAbilityData.AddData(CacheManager.WeaponMasterData[mainWeaponData[k].weapon_id.ToString()].stack_id, 1 + mainWeaponData[k].awakening);
						}
						ComboExtensions.GetWeaponSubSkillEnchantIDs(list2, mainWeaponData[k].weapon_id, mainWeaponData[k].upgrade_rank);
					}
				}
			}
			if (subWeaponData != null)
			{
				for (int l = 0; l < subWeaponData.Length; l++)
				{
					if (subWeaponData[l] != null && subWeaponData[l].weapon_id > 0)
					{
						if (CacheManager.WeaponMasterData[subWeaponData[l].weapon_id.ToString()].stack_id != 0)
						{
							stackAbilityData.AddData(CacheManager.WeaponMasterData[subWeaponData[l].weapon_id.ToString()].stack_id, 1 + subWeaponData[l].awakening);
						}
						ComboExtensions.GetWeaponSubSkillEnchantIDs(list2, subWeaponData[l].weapon_id, subWeaponData[l].upgrade_rank);
					}
				}
			}
		}
		ComboExtensions.ReflectStackUpEnchant(stackAbilityData, ComboExtensions.GetStackUpEnchantIDs(list2), null);
		List<ComboExtensions.StackAbility> dataList2 = stackAbilityData.GetDataList(true);
		for (int m = 0; m < dataList2.Count; m++)
		{
			if (dataList2[m].abilityDM == null)
			{
				continue;
			}
			if (dataList2[m].abilityDM.ability1 != 0)
			{
				list.Add(dataList2[m].abilityDM.ability1);
			}
			if (dataList2[m].abilityDM.ability2 != 0)
			{
				list.Add(dataList2[m].abilityDM.ability2);
			}
			if (dataList2[m].abilityDM.ability3 != 0)
			{
				list.Add(dataList2[m].abilityDM.ability3);
			}
		}
		return GetEnchantPoint(list, unitData.unitDM.use_element, questInfo);
	}

	/// <summary>
	/// Counts only quest-dependent bonuses on the unit's traits. The option parameter is not used.
	/// </summary>
	public static int GetEnchantUpPoint(this UserUnitData unitData, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int questInfo1, int questInfo2, PointOption option = PointOption.ALL)
	{
		return GetEnchantPoint(ComboExtensions.GetTraitIDs(unitData.unitDM.id, adjustCrossUnit: true), unitData.unitDM.use_element, new QuestInfo(questType, eventType, questInfo1, questInfo2));
	}

	public static int GetEnchantUpPoint(this UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int questInfo1, int questInfo2, PointOption option = PointOption.ALL)
	{
		return GetEnchantPoint(ComboExtensions.GetTraitIDs(unitData, accessoryData, mainWeaponData, subWeaponData, adjustCrossUnit: true), unitData.unitDM.use_element, new QuestInfo(questType, eventType, questInfo1, questInfo2));
	}

	/// <summary>
	/// Sums enchant values from ids. Ids of 0 or less and ids missing from master data are skipped,
	/// and null input gives 0.
	/// </summary>
	private static int GetEnchantPoint(List<int> IDs, int unit_element, QuestInfo questInfo)
	{
		int num = 0;
		if (IDs == null)
		{
			return 0;
		}
		for (int i = 0; i < IDs.Count; i++)
		{
			if (IDs[i] <= 0 || !CacheManager.EnchantMasterData.ContainsKey(IDs[i].ToString()))
			{
				continue;
			}
			EnchantMasterDataModel enchantMasterDataModel = CacheManager.EnchantMasterData[IDs[i].ToString()];
			// Enchant 48 is the general bonus: enchant_value2 of 0 applies to any element,
			// otherwise it must match the unit's element. A unit element of 0 matches every
			// element.
			if (enchantMasterDataModel.enchant_id == 48)
			{
				if (enchantMasterDataModel.enchant_value2 == 0)
				{
					num += enchantMasterDataModel.enchant_value1;
				}
				else if (enchantMasterDataModel.enchant_value2 == unit_element || unit_element == 0)
				{
					num += enchantMasterDataModel.enchant_value1;
				}
			}
			if (questInfo == null)
			{
				continue;
			}
			switch (questInfo.QuestType)
			{
			case GameDataManager.QuestType.QUEST:
				// In the quest branches, -1 in the compared field means it applies to all quests
				// of that type; otherwise Info1 must match.
				if (enchantMasterDataModel.enchant_id != 49)
				{
					break;
				}
				if (enchantMasterDataModel.enchant_value2 == -1)
				{
					num += enchantMasterDataModel.enchant_value1;
				}
				else if (questInfo.Info1 == enchantMasterDataModel.enchant_value2)
				{
					num += enchantMasterDataModel.enchant_value1;
				}
				break;
			case GameDataManager.QuestType.BATTLESTEP:
				if (enchantMasterDataModel.enchant_id != 49)
				{
					break;
				}
				// Battle steps match Info1 against enchant_value3 rather than enchant_value2.
				if (enchantMasterDataModel.enchant_value3 == -1)
				{
					num += enchantMasterDataModel.enchant_value1;
				}
				else if (questInfo.Info1 == enchantMasterDataModel.enchant_value3)
				{
					num += enchantMasterDataModel.enchant_value1;
				}
				break;
			case GameDataManager.QuestType.MULTIQUEST:
				if (enchantMasterDataModel.enchant_id != 51)
				{
					break;
				}
				if (enchantMasterDataModel.enchant_value2 == -1)
				{
					num += enchantMasterDataModel.enchant_value1;
				}
				else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == -1)
				{
					num += enchantMasterDataModel.enchant_value1;
				}
				else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == questInfo.Info2)
				{
					num += enchantMasterDataModel.enchant_value1;
				}
				break;
			case GameDataManager.QuestType.EVENTMULTIQUEST:
				switch (questInfo.EventType)
				{
				case GameDataManager.EventType.TrialTower:
					if (enchantMasterDataModel.enchant_id != 52)
					{
						break;
					}
					if (enchantMasterDataModel.enchant_value2 == -1)
					{
						num += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == -1)
					{
						num += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == questInfo.Info2)
					{
						num += enchantMasterDataModel.enchant_value1;
					}
					break;
				case GameDataManager.EventType.GuildRaid:
					if (enchantMasterDataModel.enchant_id != 53)
					{
						break;
					}
					if (enchantMasterDataModel.enchant_value2 == -1)
					{
						num += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == -1)
					{
						num += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == questInfo.Info2)
					{
						num += enchantMasterDataModel.enchant_value1;
					}
					break;
				// Events other than TrialTower, GuildRaid and Raid use enchant 50; Raid gets no
				// quest bonus.
				default:
					if (enchantMasterDataModel.enchant_id != 50)
					{
						break;
					}
					if (enchantMasterDataModel.enchant_value2 == -1)
					{
						num += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == -1)
					{
						num += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == questInfo.Info2)
					{
						num += enchantMasterDataModel.enchant_value1;
					}
					break;
				case GameDataManager.EventType.Raid:
					break;
				}
				break;
			}
		}
		return num;
	}

	/// <summary>
	/// A nonzero buffPow replaces the curve^minimum divisor with a fixed one; only power above the
	/// quest minimum counts.
	/// </summary>
	public static float[] GetBuff(this int point, ZoneDataModel questData, double buffPow = 0.0)
	{
		if (buffPow != 0.0)
		{
			return GetBuff(point - questData.minnimum_light, questData.light_base_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value, buffPow);
		}
		return GetBuff(point - questData.minnimum_light, questData.minnimum_light, questData.light_base_coefficient, questData.light_curve_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value);
	}

	public static float[] GetBuff(this int point, BattleStepDifficultyDataModel questData, double buffPow = 0.0)
	{
		if (buffPow != 0.0)
		{
			return GetBuff(point - questData.minnimum_light, questData.light_base_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value, buffPow);
		}
		return GetBuff(point - questData.minnimum_light, questData.minnimum_light, questData.light_base_coefficient, questData.light_curve_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value);
	}

	public static float[] GetBuff(this int point, MultiQuestDataModel questData, double buffPow = 0.0)
	{
		if (buffPow != 0.0)
		{
			return GetBuff(point - questData.minnimum_light, questData.light_base_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value, buffPow);
		}
		return GetBuff(point - questData.minnimum_light, questData.minnimum_light, questData.light_base_coefficient, questData.light_curve_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value);
	}

	public static float[] GetBuff(this int point, EventMultiQuestDataModel questData, double buffPow = 0.0)
	{
		if (buffPow != 0.0)
		{
			return GetBuff(point - questData.minnimum_light, questData.light_base_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value, buffPow);
		}
		return GetBuff(point - questData.minnimum_light, questData.minnimum_light, questData.light_base_coefficient, questData.light_curve_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value);
	}

	public static float[] GetBuff(this int point, DimensionQuestDataModel questData, double buffPow = 0.0)
	{
		if (buffPow != 0.0)
		{
			return GetBuff(point - questData.minnimum_light, questData.light_base_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value, buffPow);
		}
		return GetBuff(point - questData.minnimum_light, questData.minnimum_light, questData.light_base_coefficient, questData.light_curve_coefficient, questData.light_atk_enchant_value, questData.light_def_enchant_value);
	}

	public static float[] GetBuff(int overPoint, int needMinPoint, double baseCoefficient, double curve, int atkRate, int defRate)
	{
		// At or below the minimum there is no buff; both values are 0.
		if (overPoint <= 0)
		{
			return new float[2];
		}
		double buffRevision = GetBuffRevision(overPoint, baseCoefficient, curve, needMinPoint);
		float[] array = new float[2];
		// Attack grows faster than linearly, as r*atk/(100-r). For r=20 and atk=50: 1000/80 =
		// 12.5. Defense grows linearly: 20*50/100 = 10.
		array[0] = (float)ToRoundDown(buffRevision * (double)atkRate / (100.0 - buffRevision), 2);
		array[1] = (float)ToRoundDown(buffRevision * (double)defRate / 100.0, 2);
		return array;
	}

	public static float[] GetBuff(int overPoint, double baseCoefficient, int atkRate, int defRate, double buffPow)
	{
		if (overPoint <= 0)
		{
			return new float[2];
		}
		double buffRevision = GetBuffRevision(overPoint, baseCoefficient, buffPow);
		float[] array = new float[2];
		array[0] = (float)ToRoundDown(buffRevision * (double)atkRate / (100.0 - buffRevision), 2);
		array[1] = (float)ToRoundDown(buffRevision * (double)defRate / 100.0, 2);
		return array;
	}

	public static double GetBuffRevision(int overPoint, double baseCoefficient, double curve, int needMinPoint)
	{
		return GetBuffRevision(overPoint, baseCoefficient, Pow(curve, needMinPoint));
	}

	public static double GetBuffRevision(int overPoint, double baseCoefficient, double buffPow)
	{
		// A zero divisor gives no buff instead of dividing by zero.
		if (buffPow == 0.0)
		{
			return 0.0;
		}
		// Example: over=200, base=0.5, pow=10 gives 10, then capped at revision_max from the
		// server.
		double num = (double)overPoint * baseCoefficient / buffPow;
		if (num > (double)Singleton<Config>.Instance.serverConfig.revision_max)
		{
			num = Singleton<Config>.Instance.serverConfig.revision_max;
		}
		return num;
	}

	/// <summary>
	/// Integer-exponent power by repeated squaring. A negative y gives 1, except that a negative x
	/// with a negative y gives 0. Example: 2^5 is 2*16 = 32.
	/// </summary>
	public static double Pow(this double x, int y)
	{
		if (x < 0.0 && y < 0)
		{
			return 0.0;
		}
		double num = 1.0;
		while (y > 0)
		{
			if ((y & 1) == 1)
			{
				num *= x;
			}
			x *= x;
			y >>= 1;
		}
		return num;
	}

	/// <summary>
	/// Integer version; no overflow check, so large results wrap.
	/// </summary>
	public static int Pow(int x, int y)
	{
		if (x < 0 && y < 0)
		{
			return 0;
		}
		int num = 1;
		while (y > 0)
		{
			if ((y & 1) == 1)
			{
				num *= x;
			}
			x *= x;
			y >>= 1;
		}
		return num;
	}

	/// <summary>
	/// Truncates toward zero to the given number of digits: 1.239 becomes 1.23 and -1.239 becomes
	/// -1.23.
	/// </summary>
	public static double ToRoundDown(this double val, int digits)
	{
		int num = Pow(10, digits);
		if (val > 0.0)
		{
			return Math.Floor(val * (double)num) / (double)num;
		}
		return Math.Ceiling(val * (double)num) / (double)num;
	}

	public static float ToRoundDownF(this float val, int digits)
	{
		int num = Pow(10, digits);
		if (val > 0f)
		{
			return Mathf.Floor(val * (float)num) / (float)num;
		}
		return Mathf.Ceil(val * (float)num) / (float)num;
	}
}
