/*
 * Computes a unit's comprehensive point score and converts the part above a quest's minimum into
 * attack and defense buff values. GetPoint adds four parts: unit growth (light level, awakening,
 * skill upgrades, abilities), accessories, weapons, and stack abilities. Each part collects
 * enchant ids through ComboExtensions and scores them in GetEnchantPoint, which looks each id up
 * in CacheManager.EnchantMasterData and, when a QuestInfo is given, also counts enchants tied to
 * that quest. Equipped items are read by instance id from the GameDataManager singleton, and light
 * values come from CacheManager master tables. GetBuff subtracts the quest's minimum light from a
 * score and feeds the excess to GetBuffRevision, which is capped by the server config's
 * revision_max.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public static class ComprehensiveExtensions
{
	/// <summary>
	/// Bundles the quest context that GetEnchantPoint matches quest-conditional enchants against; a
	/// null QuestInfo means only the element-based enchants are scored.
	/// </summary>
	public class QuestInfo
	{
		public GameDataManager.QuestType QuestType;

		public GameDataManager.EventType EventType;

		/// <summary>
		/// Info1 is compared with enchant_value2 (or enchant_value3 for BATTLESTEP), and Info2 with
		/// enchant_value3 for the multi and event quest kinds; QUEST and BATTLESTEP read only
		/// Info1.
		/// </summary>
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

	/// <summary>
	/// Bit flags that select which parts GetPoint adds, combined with bitwise OR (for example UNIT
	/// | WEAPON = 5). ALL is 0, so callers cannot ask for an empty selection: passing 0 always
	/// selects every part.
	/// </summary>
	public enum PointOption
	{
		ALL = 0,
		UNIT = 1,
		ACCE = 2,
		WEAPON = 4
	}

	/// <summary>
	/// Bit flags for the parts of GetUnitPoint, with the same rule that ALL (0) is turned into
	/// every bit set.
	/// </summary>
	public enum UnitPointOption
	{
		ALL = 0,
		LEVEL = 1,
		AWAKE = 2,
		SKILL = 4,
		ABILITY = 8
	}

	/// <summary>
	/// Scores the unit with the gear it has equipped in GameDataManager and without quest context.
	/// Each selected part is added in turn, and the stack part is added last with the same option
	/// so that it covers the same parts.
	/// </summary>
	public static int GetPoint(this UserUnitData unitData, PointOption option = PointOption.ALL)
	{
		if (option == PointOption.ALL)
		{
			// -1 has every bit set, so each flag test below passes; without this remap ALL (0)
			// would match no flag and the result would be 0.
			option = (PointOption)(-1);
		}
		int point = 0;
		if ((option & PointOption.UNIT) != 0)
		{
			point += GetUnitPoint(unitData);
		}
		if ((option & PointOption.ACCE) != 0)
		{
			// An id of 0 or less marks an empty slot. A positive id is a user item instance id
			// used as the key into userAccessoryData.Data; an id that is not in that table throws.
			if (unitData.accessories_id > 0)
			{
				point += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id], unitData.unitDM.use_element);
			}
			if (unitData.accessories_id_2 > 0)
			{
				point += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2], unitData.unitDM.use_element);
			}
		}
		if ((option & PointOption.WEAPON) != 0)
		{
			// Main and sub weapon slots follow the same rule: a slot holding 0 or less is skipped,
			// and any other value is looked up in userWeaponData.Data.
			for (int i = 0; i < unitData.main_weapon_ids.Length; i++)
			{
				if (unitData.main_weapon_ids[i] <= 0)
				{
					continue;
				}
				point += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.main_weapon_ids[i]], unitData.unitDM.use_element);
			}
			for (int j = 0; j < unitData.sub_weapon_ids.Length; j++)
			{
				if (unitData.sub_weapon_ids[j] > 0)
				{
					point += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.sub_weapon_ids[j]], unitData.unitDM.use_element);
				}
			}
		}
		// GetStackPoint receives the already remapped option, so with ALL it takes its fast path
		// through GetStackAbilityAll.
		return point + GetStackPoint(unitData, null, option);
	}

	/// <summary>
	/// Same sum as the plain GetPoint, but the QuestInfo built from the arguments is passed to the
	/// ability, accessory, weapon and stack parts, so enchants that apply only to that quest or
	/// event are counted as well.
	/// </summary>
	public static int GetPoint(this UserUnitData unitData, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int questInfo1, int questInfo2, PointOption option = PointOption.ALL)
	{
		QuestInfo questInfo = new QuestInfo(questType, eventType, questInfo1, questInfo2);
		if (option == PointOption.ALL)
		{
			option = (PointOption)(-1);
		}
		int point = 0;
		if ((option & PointOption.UNIT) != 0)
		{
			point += GetUnitPoint(unitData, questInfo);
		}
		if ((option & PointOption.ACCE) != 0)
		{
			if (unitData.accessories_id > 0)
			{
				point += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id], unitData.unitDM.use_element, questInfo);
			}
			if (unitData.accessories_id_2 > 0)
			{
				point += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2], unitData.unitDM.use_element, questInfo);
			}
		}
		if ((option & PointOption.WEAPON) != 0)
		{
			for (int i = 0; i < unitData.main_weapon_ids.Length; i++)
			{
				if (unitData.main_weapon_ids[i] <= 0)
				{
					continue;
				}
				point += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.main_weapon_ids[i]], unitData.unitDM.use_element, questInfo);
			}
			for (int j = 0; j < unitData.sub_weapon_ids.Length; j++)
			{
				if (unitData.sub_weapon_ids[j] > 0)
				{
					point += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.sub_weapon_ids[j]], unitData.unitDM.use_element, questInfo);
				}
			}
		}
		return point + GetStackPoint(unitData, questInfo, option);
	}

	/// <summary>
	/// Looks the unit up by id and returns 0 when the user has no such unit, instead of throwing.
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
	/// Scores the unit against the item arrays passed in rather than the ones it has equipped. A
	/// null array or a null entry is skipped, so a caller can leave any slot or whole category
	/// empty.
	/// </summary>
	public static int GetPoint(this UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, PointOption option = PointOption.ALL)
	{
		if (option == PointOption.ALL)
		{
			option = (PointOption)(-1);
		}
		int point = 0;
		if ((option & PointOption.UNIT) != 0)
		{
			point += GetUnitPoint(unitData);
		}
		// Every non-null accessory in the array is scored, with no cap of two as in the
		// equipped-gear overload.
		if ((option & PointOption.ACCE) != 0 && accessoryData != null)
		{
			for (int i = 0; i < accessoryData.Length; i++)
			{
				if (accessoryData[i] != null)
				{
					point += GetAccePoint(accessoryData[i], unitData.unitDM.use_element);
				}
			}
		}
		if ((option & PointOption.WEAPON) != 0)
		{
			if (mainWeaponData != null)
			{
				for (int j = 0; j < mainWeaponData.Length; j++)
				{
					if (mainWeaponData[j] != null)
					{
						point += GetWeaponPoint(mainWeaponData[j], unitData.unitDM.use_element);
					}
				}
			}
			if (subWeaponData != null)
			{
				for (int k = 0; k < subWeaponData.Length; k++)
				{
					if (subWeaponData[k] != null)
					{
						point += GetWeaponPoint(subWeaponData[k], unitData.unitDM.use_element);
					}
				}
			}
		}
		// The same arrays go to the stack part, so stack abilities follow the given loadout too.
		return point + GetStackPoint(unitData, accessoryData, mainWeaponData, subWeaponData, null, option);
	}

	/// <summary>
	/// Quest-aware form of the array overload; the only difference is the QuestInfo passed to each
	/// part.
	/// </summary>
	public static int GetPoint(this UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int questInfo1, int questInfo2, PointOption option = PointOption.ALL)
	{
		QuestInfo questInfo = new QuestInfo(questType, eventType, questInfo1, questInfo2);
		if (option == PointOption.ALL)
		{
			option = (PointOption)(-1);
		}
		int point = 0;
		if ((option & PointOption.UNIT) != 0)
		{
			point += GetUnitPoint(unitData, questInfo);
		}
		if ((option & PointOption.ACCE) != 0 && accessoryData != null)
		{
			for (int i = 0; i < accessoryData.Length; i++)
			{
				if (accessoryData[i] != null)
				{
					point += GetAccePoint(accessoryData[i], unitData.unitDM.use_element, questInfo);
				}
			}
		}
		if ((option & PointOption.WEAPON) != 0)
		{
			if (mainWeaponData != null)
			{
				for (int j = 0; j < mainWeaponData.Length; j++)
				{
					if (mainWeaponData[j] != null)
					{
						point += GetWeaponPoint(mainWeaponData[j], unitData.unitDM.use_element, questInfo);
					}
				}
			}
			if (subWeaponData != null)
			{
				for (int k = 0; k < subWeaponData.Length; k++)
				{
					if (subWeaponData[k] != null)
					{
						point += GetWeaponPoint(subWeaponData[k], unitData.unitDM.use_element, questInfo);
					}
				}
			}
		}
		return point + GetStackPoint(unitData, accessoryData, mainWeaponData, subWeaponData, questInfo, option);
	}

	/// <summary>
	/// Scores the unit without enchant bonuses: light level, awakening and skill upgrades, plus
	/// each weapon's base light from the rarity table. Abilities and stack abilities are left out.
	/// </summary>
	public static int GetNoEnchantPoint(this int unitID)
	{
		UserUnitData unitData = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitID);
		if (unitData == null)
		{
			return 0;
		}
		int point = 0;
		point += GetNoEnchantUnitPoint(unitData);
		if (unitData.accessories_id > 0)
		{
			// Because noEnchant is true, GetAccePoint returns 0, so these accessory calls add
			// nothing to the total.
			point += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id], unitData.unitDM.use_element, null, noEnchant: true);
		}
		if (unitData.accessories_id_2 > 0)
		{
			point += GetAccePoint(Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2], unitData.unitDM.use_element, null, noEnchant: true);
		}
		for (int i = 0; i < unitData.main_weapon_ids.Length; i++)
		{
			if (unitData.main_weapon_ids[i] > 0)
			{
				point += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.main_weapon_ids[i]], unitData.unitDM.use_element, null, noEnchant: true);
			}
		}
		for (int j = 0; j < unitData.sub_weapon_ids.Length; j++)
		{
			if (unitData.sub_weapon_ids[j] > 0)
			{
				point += GetWeaponPoint(Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.sub_weapon_ids[j]], unitData.unitDM.use_element, null, noEnchant: true);
			}
		}
		return point;
	}

	/// <summary>
	/// Rebuilds another player's unit from party JSON and scores it without enchants. The party
	/// entry is found by matching both user_id and unit_id, and skill ids and ranks come from
	/// ComboExtensions for the same pair.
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
		List<ComboExtensions.IDAndRank> weapons = new List<ComboExtensions.IDAndRank>();
		List<int> weaponLevels = new List<int>();
		for (int i = 0; i < partyMembers.Count; i++)
		{
			// Entries that are not JSON objects are skipped, so null or scalar array items do not
			// throw.
			if (!partyMembers[i].IsObject)
			{
				continue;
			}
			// Ids are compared as strings, which matches both numeric and string JSON values with
			// the same text.
			if (partyMembers[i]["user_id"].ToString() == userID.ToString() && partyMembers[i]["unit_id"].ToString() == unitID.ToString())
			{
				level = partyMembers[i]["level"].ToInt32();
				awake = partyMembers[i]["awakening"].ToInt32();
				exp_light_lv = partyMembers[i]["exp_light_lv"].ToInt32();
				// The first accessory entry fills slot one, and each later entry overwrites slot
				// two; with three entries the last one ends up in slot two.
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
							ComboExtensions.IDAndRank mainWeapon = default(ComboExtensions.IDAndRank);
							mainWeapon.id = partyMembers[i]["weapon"]["main"][k]["weapon_id"].ToInt32();
							// weaponLevels is filled in step with weapons, so index m in both
							// lists describes the same weapon; adding to one list without the
							// other would misalign them.
							weaponLevels.Add(partyMembers[i]["weapon"]["main"][k]["level"].ToInt32());
							// Rank is stored as awakening + 1, and the IDAndRank overload of
							// GetWeaponPoint subtracts 1 again to key the light table by
							// awakening. For example, awakening 2 is stored as rank 3 and looked
							// up under key "2".
							mainWeapon.rank = partyMembers[i]["weapon"]["main"][k]["awakening"].ToInt32() + 1;
							weapons.Add(mainWeapon);
						}
					}
				}
				// A non-array sub entry skips straight to the next party member, after the main
				// weapons have already been collected.
				if (!partyMembers[i]["weapon"]["sub"].IsArray)
				{
					continue;
				}
				for (int l = 0; l < partyMembers[i]["weapon"]["sub"].Count; l++)
				{
					if (partyMembers[i]["weapon"]["sub"][l].IsObject)
					{
						ComboExtensions.IDAndRank subWeapon = default(ComboExtensions.IDAndRank);
						subWeapon.id = partyMembers[i]["weapon"]["sub"][l]["weapon_id"].ToInt32();
						weaponLevels.Add(partyMembers[i]["weapon"]["sub"][l]["level"].ToInt32());
						subWeapon.rank = partyMembers[i]["weapon"]["sub"][l]["awakening"].ToInt32() + 1;
						weapons.Add(subWeapon);
					}
				}
			}
		}
		int point = 0;
		// Awakening light comes from CacheManager by unit id and awake level, not from a
		// UserUnitData.
		point += GetNoEnchantUnitPoint(unitID, exp_light_lv, awake, skillIDList, skillRanks);
		if (accessory_id > 0)
		{
			point += GetAccePoint(accessory_id, accessory_rank, noEnchant: true);
		}
		if (accessory_id2 > 0)
		{
			point += GetAccePoint(accessory_id2, accessory_rank2, noEnchant: true);
		}
		for (int m = 0; m < weapons.Count; m++)
		{
			if (weapons[m].id > 0)
			{
				// The unit's element comes from UnitMasterData, because there is no UserUnitData
				// for another player's unit. A unit id missing from that table throws.
				point += GetWeaponPoint(weapons[m], weaponLevels[m], CacheManager.UnitMasterData[unitID.ToString()].use_element, null, noEnchant: true);
			}
		}
		return point;
	}

	/// <summary>
	/// Adds the growth parts selected by option: exp_light_lv as is, the awakening light level, the
	/// skill upgrade light levels, and the points from ability enchants.
	/// </summary>
	public static int GetUnitPoint(this UserUnitData userUnit, UnitPointOption option = UnitPointOption.ALL)
	{
		if (option == UnitPointOption.ALL)
		{
			option = (UnitPointOption)(-1);
		}
		int point = 0;
		if ((option & UnitPointOption.LEVEL) != 0)
		{
			point += userUnit.exp_light_lv;
		}
		if ((option & UnitPointOption.AWAKE) != 0)
		{
			point += GetUnitAwakePoint(userUnit);
		}
		if ((option & UnitPointOption.SKILL) != 0)
		{
			point += GetUnitSkillsUGPoint(userUnit);
		}
		if ((option & UnitPointOption.ABILITY) != 0)
		{
			point += GetAbilityPoint(userUnit);
		}
		return point;
	}

	/// <summary>
	/// Only the ability part depends on QuestInfo; level, awakening and skill light do not change
	/// with the quest.
	/// </summary>
	public static int GetUnitPoint(this UserUnitData userUnit, QuestInfo questInfo, UnitPointOption option = UnitPointOption.ALL)
	{
		if (option == UnitPointOption.ALL)
		{
			option = (UnitPointOption)(-1);
		}
		int point = 0;
		if ((option & UnitPointOption.LEVEL) != 0)
		{
			point += userUnit.exp_light_lv;
		}
		if ((option & UnitPointOption.AWAKE) != 0)
		{
			point += GetUnitAwakePoint(userUnit);
		}
		if ((option & UnitPointOption.SKILL) != 0)
		{
			point += GetUnitSkillsUGPoint(userUnit);
		}
		if ((option & UnitPointOption.ABILITY) != 0)
		{
			point += GetAbilityPoint(userUnit, questInfo);
		}
		return point;
	}

	/// <summary>
	/// Same as GetUnitPoint with LEVEL | AWAKE | SKILL, leaving out ability enchants.
	/// </summary>
	public static int GetNoEnchantUnitPoint(UserUnitData userUnit)
	{
		int point = 0;
		point += userUnit.exp_light_lv;
		point += GetUnitAwakePoint(userUnit);
		return point + GetUnitSkillsUGPoint(userUnit);
	}

	/// <summary>
	/// Parameter-based form for units known only from party JSON; skillIDs and skillRanks must have
	/// matching indices.
	/// </summary>
	public static int GetNoEnchantUnitPoint(int unit_id, int expLightLv, int awake, List<int> skillIDs, List<int> skillRanks)
	{
		int point = 0;
		point += expLightLv;
		point += GetUnitAwakePoint(unit_id, awake);
		return point + GetUnitSkillsUGPoint(skillIDs, skillRanks);
	}

	/// <summary>
	/// A unit with awake 0 gets nothing. Otherwise the light level of its current awakening data
	/// model is used, or 0 if that model is null.
	/// </summary>
	private static int GetUnitAwakePoint(UserUnitData userUnit)
	{
		if (userUnit.awake > 0 && userUnit.AwakeDM != null)
		{
			return userUnit.AwakeDM.light_lv;
		}
		return 0;
	}

	/// <summary>
	/// Only the unit id is checked with ContainsKey; an awake level missing under that unit throws.
	/// </summary>
	private static int GetUnitAwakePoint(int unit_id, int awake)
	{
		if (awake > 0 && CacheManager.UnitAwakeningMasterData.ContainsKey(unit_id.ToString()))
		{
			return CacheManager.UnitAwakeningMasterData[unit_id.ToString()][awake.ToString()].light_lv;
		}
		return 0;
	}

	/// <summary>
	/// Walks the unit's command slots by index. A slot with rank 0 scores nothing; any other rank
	/// adds that rank's light level from SkillUpgradeMasterData for the slot's skill.
	/// </summary>
	private static int GetUnitSkillsUGPoint(UserUnitData userUnit)
	{
		int point = 0;
		List<int> commandList = userUnit.commandList;
		Dictionary<string, UnitCommandDataModel> unitCommands = CacheManager.UnitCommandMasterData[userUnit.unitDM.id.ToString()];
		for (int i = 0; i < unitCommands.Count; i++)
		{
			if (commandList[i] != 0)
			{
				// A commandIndexList value of 0 means the slot still holds the base skill from the
				// unit's command master, keyed by slot index as a string; any other value resolves
				// the skill through GetCurrentSkillId.
				if (userUnit.commandIndexList[i] == 0)
				{
					point += CacheManager.SkillUpgradeMasterData[unitCommands[i.ToString()].skill_id.ToString()][commandList[i].ToString()].light_lv;
				}
				else
				{
					point += CacheManager.SkillUpgradeMasterData[userUnit.GetCurrentSkillId(i, userUnit.unitDM).ToString()][commandList[i].ToString()].light_lv;
				}
			}
		}
		return point;
	}

	/// <summary>
	/// Adds the upgrade light level for each skill with a nonzero rank. The upgrade table is keyed
	/// by the skill's base_id, so variants of one skill share the same upgrade rows.
	/// </summary>
	private static int GetUnitSkillsUGPoint(List<int> skillIDs, List<int> skillRanks)
	{
		int point = 0;
		for (int i = 0; i < skillIDs.Count; i++)
		{
			if (skillRanks[i] != 0)
			{
				point += CacheManager.SkillUpgradeMasterData[CacheManager.SkillMasterData[skillIDs[i].ToString()].base_id.ToString()][skillRanks[i].ToString()].light_lv;
			}
		}
		return point;
	}

	/// <summary>
	/// Ability enchant ids depend on the unit's level and awakening, so the same unit can score
	/// differently as it grows.
	/// </summary>
	private static int GetAbilityPoint(UserUnitData userUnit, QuestInfo questInfo = null)
	{
		List<int> list = new List<int>();
		ComboExtensions.GetUnitAbilityEnchantIDs(list, userUnit.unitDM, userUnit.level, userUnit.awake);
		return GetEnchantPoint(list, userUnit.unitDM.use_element, questInfo);
	}

	/// <summary>
	/// Scores the enchant ids the accessory grants at its rank. When noEnchant is true it returns 0
	/// without any lookup.
	/// </summary>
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
	/// Returns 0 for every input, so the JSON path in GetNoEnchantPoint adds no accessory points.
	/// </summary>
	public static int GetAccePoint(int id, int rank, bool noEnchant = false)
	{
		if (noEnchant)
		{
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Base light comes from a four-level table keyed by the weapon's rarity, awakening, level and
	/// event_ flag. Unless noEnchant is set, the points of the sub-skill enchants unlocked at
	/// upgrade_rank are added. The default unit_element of -1 matches only enchants with no element
	/// condition.
	/// </summary>
	public static int GetWeaponPoint(this UserWeaponData weaponData, int unit_element = -1, QuestInfo questInfo = null, bool noEnchant = false)
	{
		int point = 0;
		WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[weaponData.weapon_id.ToString()];
		// A weapon whose job is -1 scores 0 for both base light and enchants.
		if (weaponDataModel.job == -1)
		{
			return 0;
		}
		point = CacheManager.WeapnLightLvMasterData[weaponDataModel.rarity.ToString()][weaponData.awakening.ToString()][weaponData.level.ToString()][weaponDataModel.event_.ToString()].light_lv;
		if (noEnchant)
		{
			return point;
		}
		List<int> list = new List<int>();
		ComboExtensions.GetWeaponSubSkillEnchantIDs(list, weaponData.weapon_id, weaponData.upgrade_rank);
		return point + GetEnchantPoint(list, unit_element, questInfo);
	}

	/// <summary>
	/// Same calculation for a weapon known only by id, rank and level from party JSON.
	/// </summary>
	public static int GetWeaponPoint(ComboExtensions.IDAndRank weaponIDAndRank, int weaponLevels, int unit_element = -1, QuestInfo questInfo = null, bool noEnchant = false)
	{
		int point = 0;
		WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[weaponIDAndRank.id.ToString()];
		if (weaponDataModel.job == -1)
		{
			return 0;
		}
		// rank - 1 turns the stored awakening + 1 back into the awakening key used by the table.
		point = CacheManager.WeapnLightLvMasterData[weaponDataModel.rarity.ToString()][(weaponIDAndRank.rank - 1).ToString()][weaponLevels.ToString()][weaponDataModel.event_.ToString()].light_lv;
		if (noEnchant)
		{
			return point;
		}
		List<int> list = new List<int>();
		ComboExtensions.GetWeaponSubSkillEnchantIDs(list, weaponIDAndRank.id, weaponIDAndRank.rank);
		return point + GetEnchantPoint(list, unit_element, questInfo);
	}

	/// <summary>
	/// Base light only, with no enchants. Unlike the other overloads it checks the master table
	/// first and returns 0 for an unknown weapon id.
	/// </summary>
	public static int GetWeaponPoint(this int weaponID, int level, int awakening)
	{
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
	/// Scores the stack abilities built from the unit's equipped gear, using only the parts
	/// selected by option. Every nonzero ability1..ability3 id of each resulting stack is scored
	/// through GetEnchantPoint.
	/// </summary>
	private static int GetStackPoint(UserUnitData unitData, QuestInfo questInfo, PointOption option)
	{
		List<int> list = new List<int>();
		// With all three parts selected, GetStackAbilityAll builds the whole set at once.
		// Otherwise the set is built by hand below from the selected parts only.
		if ((option & PointOption.UNIT) != 0 && (option & PointOption.ACCE) != 0 && (option & PointOption.WEAPON) != 0)
		{
			List<ComboExtensions.StackAbility> dataList = ComboExtensions.GetStackAbilityAll(unitData).GetDataList(true);
			for (int i = 0; i < dataList.Count; i++)
			{
				// A stack entry without an ability model is skipped, and ability slots holding 0
				// are not added.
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
		List<int> enchantIDs = new List<int>();
		ComboExtensions.StackAbilityData stackAbilityData = new ComboExtensions.StackAbilityData();
		if ((option & PointOption.UNIT) != 0)
		{
			// Awakening adds its two stack ids with their counts, but only when the unit is
			// awakened and has an awakening data model.
			if (unitData.awake > 0 && unitData.AwakeDM != null)
			{
				stackAbilityData.AddData(unitData.AwakeDM.stack01_id, unitData.AwakeDM.stack01_number);
				stackAbilityData.AddData(unitData.AwakeDM.stack02_id, unitData.AwakeDM.stack02_number);
			}
			// Ability, accessory and sub-skill enchant ids go into enchantIDs only so that stack-up
			// enchants can be picked from them; they are not scored here, because GetPoint already
			// scores them.
			ComboExtensions.GetUnitAbilityEnchantIDs(enchantIDs, unitData.unitDM, unitData.level, unitData.awake);
		}
		if ((option & PointOption.ACCE) != 0)
		{
			if (unitData.accessories_id > 0)
			{
				ComboExtensions.GetAccessoryMagicIDs(enchantIDs, Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id].accessory_id, Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id].rank);
			}
			if (unitData.accessories_id_2 > 0)
			{
				ComboExtensions.GetAccessoryMagicIDs(enchantIDs, Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2].accessory_id, Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2].rank);
			}
		}
		if ((option & PointOption.WEAPON) != 0)
		{
			for (int j = 0; j < unitData.main_weapon_ids.Length; j++)
			{
				if (0 < unitData.main_weapon_ids[j])
				{
					UserWeaponData mainWeaponData = Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.main_weapon_ids[j]];
					if (mainWeaponData.weapon_id > 0)
					{
						if (CacheManager.WeaponMasterData[mainWeaponData.weapon_id.ToString()].stack_id != 0)
						{
							// A weapon's stack counts 1 + awakening, so a weapon at awakening 0
							// adds one stack.
							stackAbilityData.AddData(CacheManager.WeaponMasterData[mainWeaponData.weapon_id.ToString()].stack_id, 1 + mainWeaponData.awakening);
						}
						ComboExtensions.GetWeaponSubSkillEnchantIDs(enchantIDs, mainWeaponData.weapon_id, mainWeaponData.upgrade_rank);
					}
				}
			}
			for (int k = 0; k < unitData.sub_weapon_ids.Length; k++)
			{
				if (0 >= unitData.sub_weapon_ids[k])
				{
					continue;
				}
				UserWeaponData subWeaponData = Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.sub_weapon_ids[k]];
				if (subWeaponData.weapon_id > 0)
				{
					if (CacheManager.WeaponMasterData[subWeaponData.weapon_id.ToString()].stack_id != 0)
					{
						stackAbilityData.AddData(CacheManager.WeaponMasterData[subWeaponData.weapon_id.ToString()].stack_id, 1 + subWeaponData.awakening);
					}
					ComboExtensions.GetWeaponSubSkillEnchantIDs(enchantIDs, subWeaponData.weapon_id, subWeaponData.upgrade_rank);
				}
			}
		}
		// Applies the stack-up enchants found in enchantIDs to the gathered stacks before the
		// stacks are turned into ability lists; running it after GetDataList would leave those
		// boosts out.
		ComboExtensions.ReflectStackUpEnchant(stackAbilityData, ComboExtensions.GetStackUpEnchantIDs(enchantIDs), null);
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
	/// Same as the other GetStackPoint, but items come from the given arrays; null arrays, null
	/// entries and weapons with weapon_id 0 or less are skipped.
	/// </summary>
	private static int GetStackPoint(UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, QuestInfo questInfo, PointOption option)
	{
		List<int> list = new List<int>();
		if ((option & PointOption.UNIT) != 0 && (option & PointOption.ACCE) != 0 && (option & PointOption.WEAPON) != 0)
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
		List<int> enchantIDs = new List<int>();
		ComboExtensions.StackAbilityData stackAbilityData = new ComboExtensions.StackAbilityData();
		if ((option & PointOption.UNIT) != 0)
		{
			if (unitData.awake > 0 && unitData.AwakeDM != null)
			{
				stackAbilityData.AddData(unitData.AwakeDM.stack01_id, unitData.AwakeDM.stack01_number);
				stackAbilityData.AddData(unitData.AwakeDM.stack02_id, unitData.AwakeDM.stack02_number);
			}
			ComboExtensions.GetUnitAbilityEnchantIDs(enchantIDs, unitData.unitDM, unitData.level, unitData.awake);
		}
		// Every non-null accessory in the array contributes magic ids to enchantIDs, so stack-up
		// enchants from any of them are picked up.
		if ((option & PointOption.ACCE) != 0 && accessoryData != null)
		{
			for (int j = 0; j < accessoryData.Length; j++)
			{
				if (accessoryData[j] != null)
				{
					ComboExtensions.GetAccessoryMagicIDs(enchantIDs, accessoryData[j].accessory_id, accessoryData[j].rank);
				}
			}
		}
		if ((option & PointOption.WEAPON) != 0)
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
						ComboExtensions.GetWeaponSubSkillEnchantIDs(enchantIDs, mainWeaponData[k].weapon_id, mainWeaponData[k].upgrade_rank);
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
						ComboExtensions.GetWeaponSubSkillEnchantIDs(enchantIDs, subWeaponData[l].weapon_id, subWeaponData[l].upgrade_rank);
					}
				}
			}
		}
		ComboExtensions.ReflectStackUpEnchant(stackAbilityData, ComboExtensions.GetStackUpEnchantIDs(enchantIDs), null);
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
	/// Scores the unit's trait enchant ids against the given quest. Element enchants count as well,
	/// because GetEnchantPoint always checks them.
	/// </summary>
	public static int GetEnchantUpPoint(this UserUnitData unitData, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int questInfo1, int questInfo2, PointOption option = PointOption.ALL)
	{
		return GetEnchantPoint(ComboExtensions.GetTraitIDs(unitData.unitDM.id, adjustCrossUnit: true), unitData.unitDM.use_element, new QuestInfo(questType, eventType, questInfo1, questInfo2));
	}

	/// <summary>
	/// Same as above, with trait ids gathered from the given item arrays instead of the equipped
	/// gear.
	/// </summary>
	public static int GetEnchantUpPoint(this UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int questInfo1, int questInfo2, PointOption option = PointOption.ALL)
	{
		return GetEnchantPoint(ComboExtensions.GetTraitIDs(unitData, accessoryData, mainWeaponData, subWeaponData, adjustCrossUnit: true), unitData.unitDM.use_element, new QuestInfo(questType, eventType, questInfo1, questInfo2));
	}

	/// <summary>
	/// Adds enchant_value1 for each id whose enchant applies. Ids of 0 or less and ids missing from
	/// EnchantMasterData are skipped, and a null list scores 0. Each enchant type is checked in
	/// only one place, so an id is counted at most once.
	/// </summary>
	private static int GetEnchantPoint(List<int> IDs, int unit_element, QuestInfo questInfo)
	{
		int point = 0;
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
			if (enchantMasterDataModel.enchant_id == (int)EnchantExtensions.EnchantType.ComprehensiveUPElement)
			{
				// Element enchant: enchant_value2 of 0 applies to every unit; otherwise it must
				// equal unit_element, or unit_element must be 0. For example, value2 = 3 counts
				// for a unit of element 3 but not for element 2.
				if (enchantMasterDataModel.enchant_value2 == 0)
				{
					point += enchantMasterDataModel.enchant_value1;
				}
				else if (enchantMasterDataModel.enchant_value2 == unit_element || unit_element == 0)
				{
					point += enchantMasterDataModel.enchant_value1;
				}
			}
			// Without quest context only element enchants can score, so the quest switch is
			// skipped.
			if (questInfo == null)
			{
				continue;
			}
			switch (questInfo.QuestType)
			{
			case GameDataManager.QuestType.QUEST:
				if (enchantMasterDataModel.enchant_id != (int)EnchantExtensions.EnchantType.ComprehensiveUpStory)
				{
					break;
				}
				// For story quests, enchant_value2 of -1 applies to every quest; otherwise it must
				// equal Info1.
				if (enchantMasterDataModel.enchant_value2 == -1)
				{
					point += enchantMasterDataModel.enchant_value1;
				}
				else if (questInfo.Info1 == enchantMasterDataModel.enchant_value2)
				{
					point += enchantMasterDataModel.enchant_value1;
				}
				break;
			case GameDataManager.QuestType.BATTLESTEP:
				if (enchantMasterDataModel.enchant_id != (int)EnchantExtensions.EnchantType.ComprehensiveUpStory)
				{
					break;
				}
				// Battle steps use the same story enchant type but match Info1 against
				// enchant_value3 instead of enchant_value2.
				if (enchantMasterDataModel.enchant_value3 == -1)
				{
					point += enchantMasterDataModel.enchant_value1;
				}
				else if (questInfo.Info1 == enchantMasterDataModel.enchant_value3)
				{
					point += enchantMasterDataModel.enchant_value1;
				}
				break;
			case GameDataManager.QuestType.MULTIQUEST:
				if (enchantMasterDataModel.enchant_id != (int)EnchantExtensions.EnchantType.ComprehensiveUpMulti)
				{
					break;
				}
				// Two-level match, also used by the event branches below: value2 of -1 applies to
				// all; value2 equal to Info1 with value3 of -1 applies to every Info2; otherwise
				// both must match. For example, value2 = 5 and value3 = -1 count for Info1 = 5
				// with any Info2.
				if (enchantMasterDataModel.enchant_value2 == -1)
				{
					point += enchantMasterDataModel.enchant_value1;
				}
				else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == -1)
				{
					point += enchantMasterDataModel.enchant_value1;
				}
				else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == questInfo.Info2)
				{
					point += enchantMasterDataModel.enchant_value1;
				}
				break;
			// Event quests choose their enchant type by event kind; any event not listed uses
			// ComprehensiveUpEvent.
			case GameDataManager.QuestType.EVENTMULTIQUEST:
				switch (questInfo.EventType)
				{
				case GameDataManager.EventType.TrialTower:
					if (enchantMasterDataModel.enchant_id != (int)EnchantExtensions.EnchantType.ComprehensiveUpTower)
					{
						break;
					}
					if (enchantMasterDataModel.enchant_value2 == -1)
					{
						point += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == -1)
					{
						point += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == questInfo.Info2)
					{
						point += enchantMasterDataModel.enchant_value1;
					}
					break;
				case GameDataManager.EventType.GuildRaid:
					if (enchantMasterDataModel.enchant_id != (int)EnchantExtensions.EnchantType.ComprehensiveUpdimension)
					{
						break;
					}
					if (enchantMasterDataModel.enchant_value2 == -1)
					{
						point += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == -1)
					{
						point += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == questInfo.Info2)
					{
						point += enchantMasterDataModel.enchant_value1;
					}
					break;
				default:
					if (enchantMasterDataModel.enchant_id != (int)EnchantExtensions.EnchantType.ComprehensiveUpEvent)
					{
						break;
					}
					if (enchantMasterDataModel.enchant_value2 == -1)
					{
						point += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == -1)
					{
						point += enchantMasterDataModel.enchant_value1;
					}
					else if (enchantMasterDataModel.enchant_value2 == questInfo.Info1 && enchantMasterDataModel.enchant_value3 == questInfo.Info2)
					{
						point += enchantMasterDataModel.enchant_value1;
					}
					break;
				// Raid events score no quest-conditional enchants.
				case GameDataManager.EventType.Raid:
					break;
				}
				break;
			}
		}
		return point;
	}

	/// <summary>
	/// Converts a score into {attack, defense} buffs for a zone. The excess over minnimum_light is
	/// passed on. A nonzero buffPow overrides the divisor; otherwise the divisor is
	/// light_curve_coefficient raised to minnimum_light. The four overloads below do the same for
	/// the other quest data models.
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

	/// <summary>
	/// Returns {0, 0} when the score does not exceed the minimum. Otherwise the revision r gives
	/// attack = r * atkRate / (100 - r) and defense = r * defRate / 100, each truncated to two
	/// decimals. For example, r = 20 with both rates at 50 gives 12.5 and 10.
	/// </summary>
	public static float[] GetBuff(int overPoint, int needMinPoint, double baseCoefficient, double curve, int atkRate, int defRate)
	{
		if (overPoint <= 0)
		{
			return new float[2];
		}
		double buffRevision = GetBuffRevision(overPoint, baseCoefficient, curve, needMinPoint);
		float[] buff = new float[2];
		// The divisor shrinks as the revision grows, so attack rises faster than linearly while
		// defense stays linear in the revision.
		buff[0] = (float)ToRoundDown(buffRevision * (double)atkRate / (100.0 - buffRevision), 2);
		buff[1] = (float)ToRoundDown(buffRevision * (double)defRate / 100.0, 2);
		return buff;
	}

	/// <summary>
	/// Same as the curve form, but the divisor is the buffPow passed in directly.
	/// </summary>
	public static float[] GetBuff(int overPoint, double baseCoefficient, int atkRate, int defRate, double buffPow)
	{
		if (overPoint <= 0)
		{
			return new float[2];
		}
		double buffRevision = GetBuffRevision(overPoint, baseCoefficient, buffPow);
		float[] buff = new float[2];
		buff[0] = (float)ToRoundDown(buffRevision * (double)atkRate / (100.0 - buffRevision), 2);
		buff[1] = (float)ToRoundDown(buffRevision * (double)defRate / 100.0, 2);
		return buff;
	}

	/// <summary>
	/// Divisor is curve^needMinPoint. For example, curve 1.01 and a minimum of 100 give about
	/// 2.705, so quests with a higher minimum need more excess for the same revision.
	/// </summary>
	public static double GetBuffRevision(int overPoint, double baseCoefficient, double curve, int needMinPoint)
	{
		return GetBuffRevision(overPoint, baseCoefficient, Pow(curve, needMinPoint));
	}

	/// <summary>
	/// revision = overPoint * baseCoefficient / buffPow, capped at the server's revision_max. For
	/// example, 50 * 2.0 / 4 = 25, which becomes 20 if revision_max is 20.
	/// </summary>
	public static double GetBuffRevision(int overPoint, double baseCoefficient, double buffPow)
	{
		// A zero divisor returns 0 instead of dividing by zero.
		if (buffPow == 0.0)
		{
			return 0.0;
		}
		double revision = (double)overPoint * baseCoefficient / buffPow;
		if (revision > (double)Singleton<Config>.Instance.serverConfig.revision_max)
		{
			revision = Singleton<Config>.Instance.serverConfig.revision_max;
		}
		return revision;
	}

	/// <summary>
	/// Integer power by repeated squaring. Each set bit of y multiplies the current square into the
	/// result; for 1.5^3 the steps are result 1.5, x 2.25, then result 3.375.
	/// </summary>
	public static double Pow(this double x, int y)
	{
		// A negative base with a negative exponent returns 0.
		if (x < 0.0 && y < 0)
		{
			return 0.0;
		}
		double result = 1.0;
		while (y > 0)
		{
			if ((y & 1) == 1)
			{
				result *= x;
			}
			x *= x;
			y >>= 1;
		}
		return result;
	}

	/// <summary>
	/// Integer form of the same squaring loop, used by ToRoundDown to get 10^digits; Pow(10, 2)
	/// gives 100. Large results overflow int without any check.
	/// </summary>
	public static int Pow(int x, int y)
	{
		if (x < 0 && y < 0)
		{
			return 0;
		}
		int result = 1;
		while (y > 0)
		{
			if ((y & 1) == 1)
			{
				result *= x;
			}
			x *= x;
			y >>= 1;
		}
		return result;
	}

	/// <summary>
	/// Truncates toward zero at the given number of decimal digits: 1.239 becomes floor(123.9) /
	/// 100 = 1.23, and -1.239 becomes ceiling(-123.9) / 100 = -1.23.
	/// </summary>
	public static double ToRoundDown(this double val, int digits)
	{
		int scale = Pow(10, digits);
		if (val > 0.0)
		{
			return Math.Floor(val * (double)scale) / (double)scale;
		}
		return Math.Ceiling(val * (double)scale) / (double)scale;
	}

	/// <summary>
	/// Float form of ToRoundDown using Mathf, with the same truncation toward zero for both signs.
	/// </summary>
	public static float ToRoundDownF(this float val, int digits)
	{
		int scale = Pow(10, digits);
		if (val > 0f)
		{
			return Mathf.Floor(val * (float)scale) / (float)scale;
		}
		return Mathf.Ceil(val * (float)scale) / (float)scale;
	}
}
