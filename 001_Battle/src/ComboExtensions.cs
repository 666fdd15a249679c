using System;
using System.Collections.Generic;
using System.Linq;
using Battle;
using LitJson;

public static class ComboExtensions
{
	public struct IDAndRank
	{
		public int id;
		public int rank;
	}

	public class StackAbility
	{
		public class StackAbillityLevelData
		{
			public int index;
			public int stack;
			public List<int> enchantIdList = new List<int>();
		}

		public int ID;
		public int Stack;
		public int Level;
		public StackAbilityDataModel abilityDM;

		public StackAbility(int id)
		{
			ID = id;
		}

		/// <summary>
		/// Sorted by stack threshold, ascending. An id without a master entry gives an empty list.
		/// </summary>
		internal List<StackAbilityDataModel> GetLevelList()
		{
			Dictionary<string, StackAbilityDataModel> master;
			if (!CacheManager.StackAbilityMasterData.TryGetValue(ID.ToString(), out master)) return new List<StackAbilityDataModel>();
			return master.Values.OrderBy(x => x.stack).ToList();
		}

		/// <summary>
		/// Level counts the thresholds reached in ascending stack order and stops at the first one
		/// that is not met. With thresholds 1, 3, 5 and Stack 4, Level is 2 and abilityDM is the
		/// row for 3. With no master entry, Level is 0 and abilityDM is null.
		/// </summary>
		internal void Refresh()
		{
			List<StackAbilityDataModel> levels = GetLevelList();
			Level = 0;
			abilityDM = null;
			for (int i = 0; i < levels.Count && levels[i].stack <= Stack; i++)
			{
				Level = i + 1;
				abilityDM = levels[i];
			}
		}
	}

	public class StackAbilityData
	{
		private Dictionary<int, StackAbility> data = new Dictionary<int, StackAbility>();

		/// <summary>
		/// Ids &lt;= 0 and a stack of 0 are ignored, and a negative stack lowers the count. Level
		/// is recomputed after every add.
		/// </summary>
		public void AddData(int id, int stack)
		{
			if (id <= 0 || stack == 0) return;
			StackAbility ability;
			if (!data.TryGetValue(id, out ability))
			{
				ability = new StackAbility(id);
				data.Add(id, ability);
			}
			ability.Stack += stack;
			ability.Refresh();
		}

		public Dictionary<int, StackAbility> GetData()
		{
			return data;
		}

		public List<StackAbility> GetDataList(bool isSort = false)
		{
			List<StackAbility> list = new List<StackAbility>(data.Values);
			if (isSort) list.Sort(CompareStack);
			return list;
		}
	}

	/// <summary>
	/// Higher level sorts first, and ties go by ascending ID.
	/// </summary>
	public static int CompareStack(StackAbility a, StackAbility b)
	{
		return a.Level != b.Level ? b.Level - a.Level : a.ID - b.ID;
	}

	#region enchant ids
	/// <summary>
	/// The unlock row used is the one with the highest lv not above level. Slot i counts only if
	/// that row opens it. A nonzero awakening ability replaces the base ability in the same slot.
	/// </summary>
	public static void GetUnitAbilityEnchantIDs(List<int> list, UnitDataModel unitDM, int level, int awake)
	{
		Dictionary<string, UnitUnlockDataModel> unlocks;
		if (!CacheManager.UnitUnlockMasterData.TryGetValue(unitDM.rarity.ToString(), out unlocks)) return;
		UnitUnlockDataModel unlock = unlocks.Values.Where(x => x.lv <= level).OrderBy(x => x.lv).LastOrDefault();
		if (unlock == null) return;
		UnitAwakeningDataModel awakeDM = null;
		Dictionary<string, UnitAwakeningDataModel> awakenings;
		if (awake > 0 && CacheManager.UnitAwakeningMasterData.TryGetValue(unitDM.id.ToString(), out awakenings)) awakenings.TryGetValue(awake.ToString(), out awakeDM);
		int[] opened = { unlock.ability01, unlock.ability02, unlock.ability03, unlock.ability04 };
		int[] abilities = { unitDM.ability01, unitDM.ability02, unitDM.ability03, unitDM.ability04 };
		int[] awakeAbilities = awakeDM == null ? new int[4] : new[] { awakeDM.ability01, awakeDM.ability02, awakeDM.ability03, awakeDM.ability04 };
		for (int i = 0; i < 4; i++)
		{
			int abilityID = awakeAbilities[i] != 0 ? awakeAbilities[i] : abilities[i];
			AbilityDataModel ability;
			if (opened[i] == 0 || abilityID == 0 || !CacheManager.AbilityMasterData.TryGetValue(abilityID.ToString(), out ability)) continue;
			AddEnchantIDs(list, ability.ability1, ability.ability2, ability.ability3);
		}
	}

	/// <summary>
	/// Only the first rank magics are used, capped at five: rank 2 gives magic1 and magic2, and
	/// rank &lt;= 0 gives none.
	/// </summary>
	public static void GetAccessoryMagicIDs(List<int> list, int accessoryID, int rank)
	{
		AccessoryDataModel accessory;
		if (!CacheManager.AccessoryMasterData.TryGetValue(accessoryID.ToString(), out accessory)) return;
		int[] magics = { accessory.magic1, accessory.magic2, accessory.magic3, accessory.magic4, accessory.magic5 };
		for (int i = 0; i < magics.Length && i < rank; i++)
		{
			AddEnchantIDs(list, magics[i]);
		}
	}

	public static void GetWeaponSubSkillEnchantIDs(List<int> list, int weaponID, int rank)
	{
		WeaponSubSkillDataModel subSkill = GetWeaponSubSkill(weaponID, rank);
		if (subSkill != null) AddEnchantIDs(list, subSkill.ability1, subSkill.ability2, subSkill.ability3);
	}

	public static List<int> GetStackUpEnchantIDs(List<int> enchantIDs)
	{
		return enchantIDs.Where(x => GetEnchant(x) != null && GetEnchant(x).enchant_id == (int)EnchantExtensions.EnchantType.StackUP).ToList();
	}

	/// <summary>
	/// enchant_value1 is the stack id and enchant_value2 the amount added. reflectedIDs records
	/// every enchant that was applied.
	/// </summary>
	public static void ReflectStackUpEnchant(StackAbilityData stackData, List<int> stackUpIDs, List<int> reflectedIDs = null)
	{
		foreach (int id in stackUpIDs)
		{
			EnchantMasterDataModel enchant = GetEnchant(id);
			if (enchant == null) continue;
			stackData.AddData(enchant.enchant_value1, enchant.enchant_value2);
			if (reflectedIDs != null) reflectedIDs.Add(id);
		}
	}

	/// <summary>
	/// Zero and ids missing from the enchant master are skipped. Duplicates are kept, so the same
	/// id can appear more than once.
	/// </summary>
	private static void AddEnchantIDs(List<int> list, params int[] ids)
	{
		foreach (int id in ids)
		{
			if (id != 0 && CacheManager.EnchantMasterData.ContainsKey(id.ToString())) list.Add(id);
		}
	}

	private static EnchantMasterDataModel GetEnchant(int id)
	{
		EnchantMasterDataModel enchant;
		return CacheManager.EnchantMasterData.TryGetValue(id.ToString(), out enchant) ? enchant : null;
	}
	#endregion

	#region equipment of a unit
	/// <summary>
	/// Always two entries, one per accessory slot, with null for an empty or unknown slot.
	/// </summary>
	private static UserAccessoryData[] GetUserAccessories(UserUnitData unit)
	{
		var data = Singleton<GameDataManager>.Instance.userAccessoryData.Data;
		return new[] { unit.accessories_id, unit.accessories_id_2 }.Select(id => id > 0 && data.ContainsKey(id) ? data[id] : null).ToArray();
	}

	/// <summary>
	/// Null ids give an empty array. Unknown ids stay as null elements in their positions.
	/// </summary>
	private static UserWeaponData[] GetUserWeapons(long[] ids)
	{
		var data = Singleton<GameDataManager>.Instance.userWeaponData.Data;
		return (ids ?? new long[0]).Select(id => id > 0 && data.ContainsKey(id) ? data[id] : null).ToArray();
	}

	private static UserUnitData GetUserUnit(int unitID)
	{
		return Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitID);
	}

	/// <summary>
	/// The order is unit abilities, accessories, main weapons, then sub weapons. A weapon's
	/// upgrade_rank is used as its sub skill rank.
	/// </summary>
	private static List<int> GetBaseEnchantIDs(UserUnitData unit, UserAccessoryData[] accessories, UserWeaponData[] mains, UserWeaponData[] subs)
	{
		List<int> list = new List<int>();
		GetUnitAbilityEnchantIDs(list, unit.unitDM, unit.level, unit.awake);
		foreach (UserAccessoryData accessory in accessories ?? new UserAccessoryData[0])
		{
			if (accessory != null) GetAccessoryMagicIDs(list, accessory.accessory_id, accessory.rank);
		}
		foreach (UserWeaponData weapon in (mains ?? new UserWeaponData[0]).Concat(subs ?? new UserWeaponData[0]))
		{
			if (weapon != null && weapon.weapon_id > 0) GetWeaponSubSkillEnchantIDs(list, weapon.weapon_id, weapon.upgrade_rank);
		}
		return list;
	}
	#endregion

	#region stack ability
	public static StackAbilityData GetStackAbility(UserUnitData unitData)
	{
		return GetStackAbility(unitData, GetUserWeapons(unitData.main_weapon_ids), GetUserWeapons(unitData.sub_weapon_ids));
	}

	/// <summary>
	/// Each weapon adds 1 + awakening to its stack_id. Two weapons sharing a stack with awakening 0
	/// and 2 give Stack 4. Awakening stacks count only when awake &gt; 0.
	/// </summary>
	public static StackAbilityData GetStackAbility(UserUnitData unitData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData)
	{
		StackAbilityData stackData = new StackAbilityData();
		if (unitData.awake > 0 && unitData.AwakeDM != null)
		{
			stackData.AddData(unitData.AwakeDM.stack01_id, unitData.AwakeDM.stack01_number);
			stackData.AddData(unitData.AwakeDM.stack02_id, unitData.AwakeDM.stack02_number);
		}
		foreach (UserWeaponData weapon in (mainWeaponData ?? new UserWeaponData[0]).Concat(subWeaponData ?? new UserWeaponData[0]))
		{
			WeaponDataModel weaponDM;
			if (weapon == null || !CacheManager.WeaponMasterData.TryGetValue(weapon.weapon_id.ToString(), out weaponDM)) continue;
			stackData.AddData(weaponDM.stack_id, 1 + weapon.awakening);
		}
		return stackData;
	}

	public static StackAbilityData GetStackAbilityAll(UserUnitData unitData)
	{
		return GetStackAbilityAll(unitData, GetUserAccessories(unitData), GetUserWeapons(unitData.main_weapon_ids), GetUserWeapons(unitData.sub_weapon_ids));
	}

	/// <summary>
	/// StackUP enchants are taken only from the base enchants (unit, accessories, weapon sub
	/// skills), never from stack ability levels, so a stack level cannot feed further stacks.
	/// </summary>
	public static StackAbilityData GetStackAbilityAll(UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData)
	{
		StackAbilityData stackData = GetStackAbility(unitData, mainWeaponData, subWeaponData);
		ReflectStackUpEnchant(stackData, GetStackUpEnchantIDs(GetBaseEnchantIDs(unitData, accessoryData, mainWeaponData, subWeaponData)));
		return stackData;
	}

	private static List<StackAbility.StackAbillityLevelData> GetStackLevelData(StackAbility ability)
	{
		List<StackAbilityDataModel> levels = ability.GetLevelList();
		List<StackAbility.StackAbillityLevelData> list = new List<StackAbility.StackAbillityLevelData>();
		for (int i = 0; i < levels.Count; i++)
		{
			var levelData = new StackAbility.StackAbillityLevelData { index = i + 1, stack = levels[i].stack };
			AddEnchantIDs(levelData.enchantIdList, levels[i].ability1, levels[i].ability2, levels[i].ability3);
			list.Add(levelData);
		}
		return list;
	}
	#endregion

	#region traits
	public static List<int> GetTraitIDs(this int unitID, bool adjustCrossUnit)
	{
		UserUnitData unit = GetUserUnit(unitID);
		if (unit == null) return new List<int>();
		return GetTraitIDs(unit, GetUserAccessories(unit), GetUserWeapons(unit.main_weapon_ids), GetUserWeapons(unit.sub_weapon_ids), adjustCrossUnit);
	}

	/// <summary>
	/// With adjustCrossUnit false only the base enchants are returned. With it true, the enchants
	/// of every reached stack level are appended.
	/// </summary>
	public static List<int> GetTraitIDs(UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, bool adjustCrossUnit)
	{
		List<int> list = GetBaseEnchantIDs(unitData, accessoryData, mainWeaponData, subWeaponData);
		if (!adjustCrossUnit) return list;
		foreach (StackAbility ability in GetStackAbilityAll(unitData, accessoryData, mainWeaponData, subWeaponData).GetDataList())
		{
			if (ability.abilityDM != null) AddEnchantIDs(list, ability.abilityDM.ability1, ability.abilityDM.ability2, ability.abilityDM.ability3);
		}
		return list;
	}

	public static List<int> GetTraitIDs(this int unitID, long userID, JsonData partyMembers)
	{
		JsonData member = FindMember(unitID, userID, partyMembers);
		if (member == null) return new List<int>();
		return GetTraitIDs(GetMemberUnit(unitID, member, true), GetMemberAccessories(member), GetMemberWeapons(member, "main"), GetMemberWeapons(member, "sub"), true);
	}

	public static Dictionary<int, Dictionary<int, EnchantMasterDataModel>> GetGimmickBreakTraits(this int unitID)
	{
		return GetGimmickBreakTraits(GetTraitIDs(unitID, true));
	}

	public static Dictionary<int, Dictionary<int, EnchantMasterDataModel>> GetGimmickBreakTraits(UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData)
	{
		return GetGimmickBreakTraits(GetTraitIDs(unitData, accessoryData, mainWeaponData, subWeaponData, true));
	}

	/// <summary>
	/// Grouped by enchant_value1, then enchant_value2. Each pair keeps the enchant with the largest
	/// enchant_value3, and on a tie the first one seen stays.
	/// </summary>
	private static Dictionary<int, Dictionary<int, EnchantMasterDataModel>> GetGimmickBreakTraits(List<int> traitIDs)
	{
		var result = new Dictionary<int, Dictionary<int, EnchantMasterDataModel>>();
		foreach (int id in traitIDs)
		{
			EnchantMasterDataModel enchant = GetEnchant(id);
			if (enchant == null || enchant.enchant_id != (int)EnchantExtensions.EnchantType.GimmickKiller) continue;
			if (!result.ContainsKey(enchant.enchant_value1)) result.Add(enchant.enchant_value1, new Dictionary<int, EnchantMasterDataModel>());
			var category = result[enchant.enchant_value1];
			if (!category.ContainsKey(enchant.enchant_value2) || category[enchant.enchant_value2].enchant_value3 < enchant.enchant_value3) category[enchant.enchant_value2] = enchant;
		}
		return result;
	}
	#endregion

	#region party member json
	/// <summary>
	/// user_id and unit_id are compared as strings, and entries that are not objects are skipped. A
	/// null party list finds nothing.
	/// </summary>
	private static JsonData FindMember(int unitID, long userID, JsonData partyMembers)
	{
		for (int i = 0; partyMembers != null && i < partyMembers.Count; i++)
		{
			JsonData member = partyMembers[i];
			if (member.IsObject && member["user_id"].ToString() == userID.ToString() && member["unit_id"].ToString() == unitID.ToString()) return member;
		}
		return null;
	}

	/// <summary>
	/// Keys command01 to command07 are read, and missing ones are skipped, so the lists hold only
	/// the commands present. A missing select index becomes 0. The awakening is read only when
	/// isAwake is set.
	/// </summary>
	private static UserUnitData GetMemberUnit(int unitID, JsonData member, bool isAwake)
	{
		List<int> indexList = new List<int>();
		List<string> rankList = new List<string>();
		for (int i = 1; i <= 7; i++)
		{
			string key = string.Format("command{0:D2}", i);
			if (!member.KeyExists(key)) continue;
			rankList.Add(member[key].ToString());
			string select = string.Format("select_command{0:D2}", i);
			indexList.Add(member.KeyExists(select) ? member[select].ToInt32() : 0);
		}
		int awake = isAwake && member.KeyExists("awakening") ? member["awakening"].ToInt32() : 0;
		int expLightLv = member.KeyExists("exp_light_lv") ? member["exp_light_lv"].ToInt32() : 0;
		return UserUnitData.SetNotUserUnit(unitID, member["level"].ToInt32(), 0, 0, indexList, rankList, expLightLv, awake);
	}

	private static UserAccessoryData[] GetMemberAccessories(JsonData member)
	{
		List<UserAccessoryData> list = new List<UserAccessoryData>();
		for (int i = 0; member.KeyExists("accessory") && member["accessory"].IsArray && i < member["accessory"].Count; i++)
		{
			list.Add(Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(member["accessory"][i]["accessory_id"].ToInt32(), member["accessory"][i]["rank"].ToInt32()));
		}
		return list.ToArray();
	}

	/// <summary>
	/// slot is "main" or "sub". A missing or non-array slot gives an empty array, and non-object
	/// entries are skipped.
	/// </summary>
	private static UserWeaponData[] GetMemberWeapons(JsonData member, string slot)
	{
		List<UserWeaponData> list = new List<UserWeaponData>();
		if (!member.KeyExists("weapon") || !member["weapon"].KeyExists(slot) || !member["weapon"][slot].IsArray) return list.ToArray();
		JsonData weapons = member["weapon"][slot];
		for (int i = 0; i < weapons.Count; i++)
		{
			if (weapons[i].IsObject) list.Add(UserWeaponData.SetOtherWeaponData(weapons[i]["weapon_id"].ToInt32(), weapons[i]["level"].ToInt32(), weapons[i]["awakening"].ToInt32()));
		}
		return list.ToArray();
	}
	#endregion

	#region parameter
	/// <summary>
	/// Integer math with truncation: (base + grow * (level - 1)) * (100 + rate * awakening) / 100.
	/// For hp 100, grow 10, level 5, rate 20 and awakening 2, this gives 140 * 140 / 100 = 196. An
	/// unknown weapon returns zero stats with its ids and Rank set.
	/// </summary>
	public static WeaponParameter GetWeaponParameter(this int weaponID, int level, int awakening)
	{
		WeaponParameter param = new WeaponParameter { WeaponID = weaponID, Level = level, Awakening = awakening, Rank = awakening + 1 };
		WeaponDataModel dm;
		if (!CacheManager.WeaponMasterData.TryGetValue(weaponID.ToString(), out dm)) return param;
		int grow = Math.Max(0, level - 1);
		param.HP = (dm.hp + dm.hp_grow * grow) * (100 + dm.hp_awakening_rate * awakening) / 100;
		param.Atk = (dm.atk + dm.atk_grow * grow) * (100 + dm.atk_awakening_rate * awakening) / 100;
		param.Agi = (dm.agi + dm.agi_grow * grow) * (100 + dm.agi_awakening_rate * awakening) / 100;
		param.MainSkillAvailableNum = awakening > 0 ? dm.awakening_mws_value : dm.normal_mws_value;
		return param;
	}

	public static UnitParameter GetUnitParameter(this int unitID)
	{
		UserUnitData unit = GetUserUnit(unitID);
		if (unit == null) return GetUnitParameter(CacheManager.UnitMasterData[unitID.ToString()]);
		var skins = Singleton<GameDataManager>.Instance.userSkinData.Data;
		return GetUnitParameter(unit, GetUserAccessories(unit), GetUserWeapons(unit.main_weapon_ids), GetUserWeapons(unit.sub_weapon_ids), skins.ContainsKey(unitID) ? skins[unitID] : null);
	}

	/// <summary>
	/// Weapon stats are added after CalcParameter, so trait and skin rates never scale them. Main
	/// weapons add full parameters, while sub weapons add only their sub_parameters.
	/// </summary>
	public static UnitParameter GetUnitParameter(this UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, List<int> skinIds)
	{
		UnitParameter param = CalcParameter(unitData, GetTraitIDs(unitData, accessoryData, mainWeaponData, subWeaponData, true), skinIds);
		foreach (UserWeaponData weapon in mainWeaponData ?? new UserWeaponData[0])
		{
			if (weapon != null && weapon.weapon_id > 0) param += weapon.weapon_id.GetWeaponParameter(weapon.level, weapon.awakening);
		}
		foreach (UserWeaponData weapon in subWeaponData ?? new UserWeaponData[0])
		{
			if (weapon != null && weapon.weapon_id > 0) param += weapon.weapon_id.GetWeaponParameter(weapon.level, weapon.awakening).sub_parameters;
		}
		return param;
	}

	/// <summary>
	/// A level 1 unit with awake 0, no equipment and no skins.
	/// </summary>
	public static UnitParameter GetUnitParameter(UnitDataModel unitDM)
	{
		UserUnitData unit = UserUnitData.SetNotUserUnit(unitDM.id, 1, 0, 0, new List<int>(), new List<string>());
		List<int> traitIDs = new List<int>();
		GetUnitAbilityEnchantIDs(traitIDs, unitDM, 1, 0);
		return CalcParameter(unit, traitIDs, null);
	}

	/// <summary>
	/// Only the member's base stats are used, with no traits, equipment or skins.
	/// </summary>
	public static UnitParameter GetBaseUnitParameter(long userID, int unitID, JsonData partyMembers, bool isAwake)
	{
		JsonData member = FindMember(unitID, userID, partyMembers);
		if (member == null) return GetUnitParameter(CacheManager.UnitMasterData[unitID.ToString()]);
		return new UnitParameter(GetMemberUnit(unitID, member, isAwake));
	}

	/// <summary>
	/// Only enchants with requirement_id 0 count. enchant_value1 0 adds enchant_value2 as a flat
	/// amount, and 1 adds (enchant_value2 - 100)% of the unit's own stat. Any other value adds
	/// nothing. For example, value2 120 on atk 500 gives +100. Rates always use the unit's base
	/// stat, so they do not compound. Each total is truncated and the result is floored at 1.
	/// </summary>
	private static UnitParameter CalcParameter(UserUnitData unit, List<int> traitIDs, List<int> skinIds)
	{
		UnitParameter param = new UnitParameter(unit);
		float atk = 0, hp = 0, agi = 0;
		foreach (int id in traitIDs)
		{
			EnchantMasterDataModel enchant = GetEnchant(id);
			if (enchant == null || enchant.requirement_id != 0) continue;
			float value = enchant.enchant_value1 == 0 ? enchant.enchant_value2 : enchant.enchant_value1 == 1 ? (enchant.enchant_value2 - 100) * 0.01f : 0f;
			bool isRate = enchant.enchant_value1 == 1;
			if (enchant.enchant_id == (int)EnchantExtensions.EnchantType.AffectingAtk) atk += isRate ? unit.atk * value : value;
			else if (enchant.enchant_id == (int)EnchantExtensions.EnchantType.AffectingHp) hp += isRate ? unit.hp * value : value;
			else if (enchant.enchant_id == (int)EnchantExtensions.EnchantType.AffectingAgi) agi += isRate ? unit.agi * value : value;
		}
		foreach (int skinID in skinIds ?? new List<int>())
		{
			SkinDataModel skin;
			if (!CacheManager.SkinMasterData.TryGetValue(skinID.ToString(), out skin)) continue;
			atk += skin.atk_type == 0 ? skin.atk : unit.atk * skin.atk * 0.01f;
			hp += skin.hp_type == 0 ? skin.hp : unit.hp * skin.hp * 0.01f;
			agi += skin.agi_type == 0 ? skin.agi : unit.agi * skin.agi * 0.01f;
		}
		param.Atk = Math.Max(1, param.Atk + (int)atk);
		param.HP = Math.Max(1, param.HP + (int)hp);
		param.Agi = Math.Max(1, param.Agi + (int)agi);
		return param;
	}
	#endregion

	#region skill
	public static Dictionary<int, Dictionary<int, int>> GetSkillIDDic(this UserUnitData unitData)
	{
		var result = new Dictionary<int, Dictionary<int, int>>();
		Dictionary<string, UnitCommandDataModel> commands = CacheManager.UnitCommandMasterData[unitData.unitDM.id.ToString()];
		// Stops at the first slot with no command master row, so later slots are dropped even if
		// ranks exist.
		for (int slot = 0; slot < unitData.commandRanks.Count && commands.ContainsKey(slot.ToString()); slot++)
		{
			result.Add(slot, new Dictionary<int, int>());
			int count = unitData.GetCommandLvs(unitData.commandRanks[slot]).Count;
			for (int index = 0; index < count; index++)
			{
				result[slot].Add(index, unitData.GetSkillId(slot, index, unitData.unitDM));
			}
		}
		return result;
	}

	public static Dictionary<int, Dictionary<int, int>> GetSkillRankDic(this UserUnitData unitData)
	{
		var result = new Dictionary<int, Dictionary<int, int>>();
		for (int slot = 0; slot < unitData.commandRanks.Count; slot++)
		{
			List<int> ranks = unitData.GetCommandLvs(unitData.commandRanks[slot]);
			result.Add(slot, new Dictionary<int, int>());
			for (int index = 0; index < ranks.Count; index++) result[slot].Add(index, ranks[index]);
		}
		return result;
	}

	public static Dictionary<int, Dictionary<int, Skill>> GetSkills(this int unitID, Dictionary<int, Dictionary<int, int>> skillIDDic, Dictionary<int, Dictionary<int, int>> skillRankDic)
	{
		var result = new Dictionary<int, Dictionary<int, Skill>>();
		foreach (var slot in skillIDDic)
		{
			result.Add(slot.Key, new Dictionary<int, Skill>());
			foreach (var index in slot.Value)
			{
				// GetSkillRankDic has no command master check, so it may hold slots this method
				// never visits. A missing rank becomes 0.
				int rank = skillRankDic.ContainsKey(slot.Key) && skillRankDic[slot.Key].ContainsKey(index.Key) ? skillRankDic[slot.Key][index.Key] : 0;
				result[slot.Key].Add(index.Key, GetSkill(unitID, index.Value, rank, slot.Key));
			}
		}
		return result;
	}

	public static List<Skill> GetSkills(this int unitID, List<int> skillIDList, List<int> skillRankList, List<int> skillIndexList)
	{
		List<Skill> list = new List<Skill>();
		for (int slot = 0; slot < skillIDList.Count; slot++)
		{
			// Slots with id 0 are skipped. skillRankList must be at least as long as skillIDList.
			if (skillIDList[slot] != 0) list.Add(BuildSkill(unitID, skillIDList[slot], skillRankList[slot], slot));
		}
		return list;
	}

	public static List<int> GetSkillIDList(this int unitID)
	{
		return GetSkillIDList(GetUserUnit(unitID));
	}

	public static List<int> GetSkillIDList(this int unitID, long userID, JsonData partyMembers)
	{
		JsonData member = FindMember(unitID, userID, partyMembers);
		return member == null ? new List<int>() : GetSkillIDList(GetMemberUnit(unitID, member, true));
	}

	/// <summary>
	/// Each slot reports the evolved id for its current rank when an upgrade row exists, and the
	/// base id otherwise.
	/// </summary>
	private static List<int> GetSkillIDList(UserUnitData unitData)
	{
		List<int> list = new List<int>();
		for (int slot = 0; unitData != null && slot < unitData.commandList.Count; slot++)
		{
			int baseID = unitData.GetCurrentSkillId(slot, unitData.unitDM);
			SkillUpgradeDataModel upgrade = GetSkillUpgradeDataModel(baseID, unitData.commandList[slot]);
			list.Add(upgrade != null ? upgrade.skill_evolve : baseID);
		}
		return list;
	}

	public static List<int> GetSkillRanks(this int unitID)
	{
		UserUnitData unit = GetUserUnit(unitID);
		return unit == null ? new List<int>() : new List<int>(unit.commandList);
	}

	public static List<int> GetSkillRanks(this int unitID, long userID, JsonData partyMembers)
	{
		JsonData member = FindMember(unitID, userID, partyMembers);
		return member == null ? new List<int>() : GetMemberUnit(unitID, member, true).commandList;
	}

	/// <summary>
	/// Unset ranks of 0 are raised to 1 for battle.
	/// </summary>
	public static List<int> GetSkillRanksInBattle(this int unitID)
	{
		return GetSkillRanks(unitID).Select(x => Math.Max(1, x)).ToList();
	}

	public static List<int> GetSkillIndex(this int unitID)
	{
		UserUnitData unit = GetUserUnit(unitID);
		return unit == null ? new List<int>() : new List<int>(unit.commandIndexList);
	}

	public static List<int> GetSkillIndex(this int unitID, long userID, JsonData partyMembers)
	{
		JsonData member = FindMember(unitID, userID, partyMembers);
		return member == null ? new List<int>() : GetMemberUnit(unitID, member, true).commandIndexList;
	}

	public static int GetSkillRank(this int unitID, int baseID)
	{
		UserUnitData unit = GetUserUnit(unitID);
		for (int slot = 0; unit != null && slot < unit.commandList.Count; slot++)
		{
			if (unit.GetCurrentSkillId(slot, unit.unitDM) == baseID) return unit.commandList[slot];
		}
		return 0;
	}

	/// <summary>
	/// A rank of 0 or less looks up the rank 1 row.
	/// </summary>
	public static SkillUpgradeDataModel GetSkillUpgradeDataModel(this int baseID, int rank)
	{
		Dictionary<string, SkillUpgradeDataModel> upgrades;
		SkillUpgradeDataModel upgrade;
		if (!CacheManager.SkillUpgradeMasterData.TryGetValue(baseID.ToString(), out upgrades)) return null;
		return upgrades.TryGetValue(Math.Max(1, rank).ToString(), out upgrade) ? upgrade : null;
	}

	public static Skill GetSkill(int unitID, int baseID, int rank, int index)
	{
		SkillUpgradeDataModel upgrade = GetSkillUpgradeDataModel(baseID, rank);
		return BuildSkill(unitID, upgrade != null ? upgrade.skill_evolve : baseID, rank, index);
	}

	/// <summary>
	/// Only upgrade type 1 scales damage, by value percent, and several such types multiply. Base
	/// dmg 200 with value 150 gives 300, truncated to int.
	/// </summary>
	public static int GetSkillDamage(this Skill skill, int rank)
	{
		double damage = CacheManager.SkillBaseMasterData[skill.SkillBaseID.ToString()].dmg;
		SkillUpgradeDataModel upgrade = GetSkillUpgradeDataModel(skill.SkillBaseID, rank);
		if (upgrade != null)
		{
			if (upgrade.upgrade_type1 == 1) damage *= upgrade.upgrade_value1 * 0.01;
			if (upgrade.upgrade_type2 == 1) damage *= upgrade.upgrade_value2 * 0.01;
			if (upgrade.upgrade_type3 == 1) damage *= upgrade.upgrade_value3 * 0.01;
		}
		return (int)damage;
	}

	private static Skill BuildSkill(int unitID, int skillID, int rank, int slot)
	{
		Skill skill = new Skill();
		SkillDataModel skillDM = CacheManager.SkillMasterData[skillID.ToString()];
		skill.SkillID = skillID;
		skill.SkillBaseID = skillDM.base_id;
		skill.SkillRank = rank;
		skill.Index = slot;
		skill.ButtonBranch = skillDM.button_branch;
		skill.Root = new BattleSkillParams(CacheManager.SkillBaseMasterData[skill.SkillBaseID.ToString()], skillID);
		skill.Details = new List<BattleSkillDetail>();
		Dictionary<string, SkillAtkDataModel> atks;
		if (CacheManager.SkillAtkMasterData.TryGetValue(skillID.ToString(), out atks))
		{
			foreach (SkillAtkDataModel atk in atks.Values) skill.Details.Add(new BattleSkillDetail(atk));
		}
		SkillUpgradeDataModel upgrade = GetSkillUpgradeDataModel(skill.SkillBaseID, rank);
		if (upgrade != null)
		{
			SetUpgrade(skill, upgrade.upgrade_type1, upgrade.upgrade_value1);
			SetUpgrade(skill, upgrade.upgrade_type2, upgrade.upgrade_value2);
			SetUpgrade(skill, upgrade.upgrade_type3, upgrade.upgrade_value3);
		}
		skill.Command = new List<Command>();
		Dictionary<string, UnitCommandDataModel> commands;
		if (CacheManager.UnitCommandMasterData.TryGetValue(unitID.ToString(), out commands) && commands.ContainsKey(slot.ToString()))
		{
			// Command values in the master are zero-based and are shifted by one into the enum.
			foreach (string command in commands[slot.ToString()].command.GetArgs()) skill.Command.Add((Command)(command.ToInt32() + 1));
		}
		skill.Job = skill.Root.Job;
		skill.SubRole = skill.Root.SubRole;
		return skill;
	}

	public static void SetUpgrade(this Skill skill, int upgradeType, int upgradeValue)
	{
		SkillUpGradeControllerV2.SetUpgrade(skill, upgradeType, upgradeValue);
	}

	public static string GetSkillAnimName(this int skillID)
	{
		return UnitAnimName.Action.ToString() + skillID;
	}

	public static string GetCastInAnimName(this int castAnimID)
	{
		return UnitAnimName.CastIn.ToString() + castAnimID;
	}

	public static string GetCastLoopAnimName(this int castAnimID)
	{
		return UnitAnimName.CastLoop.ToString() + castAnimID;
	}
	#endregion

	#region weapon
	private static WeaponSubSkillDataModel GetWeaponSubSkill(int weaponID, int rank)
	{
		WeaponDataModel weaponDM;
		Dictionary<string, WeaponSubSkillDataModel> subSkills;
		WeaponSubSkillDataModel subSkill;
		if (!CacheManager.WeaponMasterData.TryGetValue(weaponID.ToString(), out weaponDM) || !CacheManager.WeaponSubSkillMasterData.TryGetValue(weaponDM.sub_weapon_skill_id.ToString(), out subSkills)) return null;
		return subSkills.TryGetValue(rank.ToString(), out subSkill) ? subSkill : null;
	}

	/// <summary>
	/// SkillRank is awakening + 1 and keys the upgrade row directly, with no floor applied.
	/// </summary>
	public static Skill GetWeaponSkill(int weaponSkillID, int awakening)
	{
		Skill skill = new Skill();
		skill.IsWeaponSkill = true;
		skill.Root = new BattleSkillParams(CacheManager.WeaponMainSkillBaseMasterData[weaponSkillID.ToString()]);
		skill.SkillID = skill.Root.ID;
		skill.SkillBaseID = skill.Root.ID;
		skill.SkillRank = awakening + 1;
		skill.Job = skill.Root.Job;
		skill.SubRole = skill.Root.SubRole;
		skill.Command = new List<Command>();
		skill.Details = new List<BattleSkillDetail>();
		Dictionary<string, WeaponMainSkillAtkDataModel> atks;
		if (CacheManager.WeaponMainSkillAtkMasterData.TryGetValue(weaponSkillID.ToString(), out atks))
		{
			foreach (WeaponMainSkillAtkDataModel atk in atks.Values) skill.Details.Add(new BattleSkillDetail(atk));
		}
		Dictionary<string, WeaponMainSkillUpgradeDataModel> upgrades;
		WeaponMainSkillUpgradeDataModel upgrade;
		if (CacheManager.WeaponMainSkillUpgradeMasterData.TryGetValue(weaponSkillID.ToString(), out upgrades) && upgrades.TryGetValue(skill.SkillRank.ToString(), out upgrade))
		{
			SetUpgrade(skill, upgrade.upgrade_type1, upgrade.upgrade_value1);
			SetUpgrade(skill, upgrade.upgrade_type2, upgrade.upgrade_value2);
			SetUpgrade(skill, upgrade.upgrade_type3, upgrade.upgrade_value3);
		}
		return skill;
	}

	public static WeaponAllData GetWeaponAllData(this int weaponID, int level, int awakening)
	{
		WeaponDataModel weaponDM = CacheManager.WeaponMasterData[weaponID.ToString()];
		WeaponAllData data = new WeaponAllData();
		data.WeaponID = weaponID;
		data.WeaponName = weaponDM.name;
		data.parameters = weaponID.GetWeaponParameter(level, awakening);
		data.sub_parameters = data.parameters.sub_parameters;
		// The sub skill rank here is awakening + 1, while unit trait collection uses upgrade_rank.
		data.SubSkill = GetWeaponSubSkill(weaponID, awakening + 1);
		data.Comprehensive = ComprehensiveExtensions.GetWeaponPoint(weaponID, level, awakening);
		StackAbilityData stackData = new StackAbilityData();
		stackData.AddData(weaponDM.stack_id, 1 + awakening);
		// When stack_id <= 0, AddData stores nothing, so a fresh StackAbility at Level 0 is used
		// instead.
		data.ActiveStackAbility = stackData.GetData().ContainsKey(weaponDM.stack_id) ? stackData.GetData()[weaponDM.stack_id] : new StackAbility(weaponDM.stack_id);
		data.StackAbillityLevelData = GetStackLevelData(data.ActiveStackAbility);
		data.ActiveStackEnchantIDs = new List<int>();
		if (data.ActiveStackAbility.abilityDM != null) AddEnchantIDs(data.ActiveStackEnchantIDs, data.ActiveStackAbility.abilityDM.ability1, data.ActiveStackAbility.abilityDM.ability2, data.ActiveStackAbility.abilityDM.ability3);
		// On these early returns the main skill fields keep their defaults.
		if (weaponDM.main_weapon_skill_id <= 0 || !CacheManager.WeaponMainSkillBaseMasterData.ContainsKey(weaponDM.main_weapon_skill_id.ToString())) return data;
		data.MainSkill = GetWeaponSkill(weaponDM.main_weapon_skill_id, awakening);
		data.MainSkillName = data.MainSkill.Root.Name;
		data.MainSkillDamage = (int)data.MainSkill.Root.Damage;
		Dictionary<string, WeaponMainSkillAtkDataModel> atks;
		if (!CacheManager.WeaponMainSkillAtkMasterData.TryGetValue(weaponDM.main_weapon_skill_id.ToString(), out atks)) return data;
		// Element and status fields take the first nonzero value in dictionary order, while the
		// attack flags are ORed across all rows.
		foreach (WeaponMainSkillAtkDataModel atk in atks.Values)
		{
			if (data.AtkType == 0) data.AtkType = (AtkElement)atk.atk_type;
			if (data.ElementType == 0) data.ElementType = (Element)atk.element;
			if (data.Debuff == 0) data.Debuff = (StatusAilment)atk.debuff;
			if (data.Buff == 0) data.Buff = (StatusChanges)atk.buff;
			data.IsAirAtk |= atk.air > 0 ? 1 : 0;
			data.IsDownAtk |= atk.down_atk > 0 ? 1 : 0;
			data.IsBoundAtk |= atk.g_bound > 0 ? 1 : 0;
			data.IsDaisharinAtk |= atk.daisharin > 0 ? 1 : 0;
			data.IsKirimomiAtk |= atk.kirimomi > 0 ? 1 : 0;
			data.IsHaritsukeAtk |= atk.haritsuke > 0 ? 1 : 0;
			data.HugeKnockback |= atk.huge_knockback > 0 ? 1 : 0;
		}
		return data;
	}
	#endregion
}
