/*
 * Holds the unit detail screen's state for one unit as a singleton: the user's unit record,
 * equipped accessories and weapons, the unit list's request, screen flags and skin lists.
 * GetSkillData splits the unit's skills into normal and special-attack tables keyed by character
 * ID and sets isSkillMax. GetSkillMaxRank and GetNeedLevel read the unlock master data for the
 * unit's rarity. GetUnitParameter builds attack, HP and agility from Data and AccessoryData, with
 * GetTraitIDs gathering trait IDs from unlocked abilities and accessory ranks. Data must be
 * assigned before any of these are called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Battle;
using UnityEngine.UI;
using System.Linq;

public class UnitDetailDataV2 : Singleton<UnitDetailDataV2>
{
	/// <summary>
	/// ユニットのセリフ再生用ハンドル
	/// </summary>
	public CriAtomExPlayback? UnitVoice;
	/// <summary>
	/// ユニットデータ種
	/// </summary>
	public UnitDataModel UnitData;
	/// <summary>
	/// ユーザーのユニットデータ
	/// </summary>
	public UserUnitData Data;
	//unitlistで使用するリクエスト
	public class Request
	{
		public Dictionary<long, UserUnitData> userUnit;
		public int CurrentEditUnitIndex { get; set; }
		public PartyData CurrentEditParty;
		public System.Action<Response> ChangeCallback;
		public System.Action<Response> RemoveCallback;
		/// <summary>
		/// Sets only the unit dictionary and party; CurrentEditUnitIndex stays 0 and both callbacks
		/// stay null until the caller assigns them.
		/// </summary>
		public Request(Dictionary<long, UserUnitData> _userUnit, PartyData _currentEditParty)
		{
			userUnit = _userUnit;
			CurrentEditParty = _currentEditParty;
		}
	}
	public class Response
	{
		public UserUnitData change;
		public UserUnitData priv;
		public Request request;
		/// <summary>
		/// Keeps the request it answers so a callback can reach its party and index; change and
		/// priv start null for the caller to fill.
		/// </summary>
		public Response(Request _request)
		{
			request = _request;
		}
	};

	/// <summary>
	/// ウェポンぶき
	/// </summary>
	public UserAccessoryData[] AccessoryData = new UserAccessoryData[2];
	/// <summary>
	/// メイン武器
	/// </summary>
	public UserWeaponData[] MainWeaponData = new UserWeaponData[1];
	/// <summary>
	/// サブ武器
	/// </summary>
	public UserWeaponData[] SubWeaponData = new UserWeaponData[2];
	public PartyData CurrentPartyData;
	public UnityEngine.Events.UnityAction<long> AccessoryAction;
	public UnityEngine.Events.UnityAction FadeAction;
	public System.Action MaltiUnitUpdata;

	//UnitDetailにて生成するモデルのカメラのリスト
	public List<Camera> OtherCameraList = new List<Camera>();

	public Image BackGround;
	public SpriteRenderer BackGroundSprite;
	public Texture2D BgTex;

	public bool IsMulti;
	public bool IsMyUnit;
	public bool isNotOwnUnit;
	public bool isMultiChange;
	public bool isMultiAdd;
	public bool isUnitList;
	public bool isSkillUpGradeTuto;
	public bool isUnitTop;
	public bool isSoloMulti;
	public int BackButtonCount;

	public Request request;
	public UnityEngine.Events.UnityAction<long> ChangeSkinCallback;

	public QuestComprehensionClass QuestComprehensionData;

	//スキンリスト
	public List<string> UnitSkinList = new List<string>();
	public List<int> UnitSkinIds = new List<int>();

	/// <summary>
	/// Rebuilds AttackCommand and SpAttackCommand from scratch for the current Data, so calling it
	/// again never piles up stale skills; each table maps character ID to skill key to Skill.
	/// </summary>
	public void GetSkillData()
	{
		AttackCommand.Clear();
		SpAttackCommand.Clear();

		var skillIDDic = ComboExtensions.GetSkillIDDic(Data);
		var ranks = ComboExtensions.GetSkillRankDic(Data);
		var skills = ComboExtensions.GetSkills(Data.unitDM.id, skillIDDic, ranks);
		foreach (var characterID in skills)
		{
			foreach (var command in characterID.Value)
			{
				bool isSPCommand;
				// A skill counts as special when the last entry of its Command sequence is
				// SpecialAttack; every other skill goes to the normal table.
				if (command.Value.Command[command.Value.Command.Count - 1] == Command.SpecialAttack)
				{
					isSPCommand = true;
				}
				else
				{
					isSPCommand = false;
				}

				if (isSPCommand)
				{
					if (SpAttackCommand.ContainsKey(characterID.Key))
					{
						SpAttackCommand[characterID.Key].Add(command.Key, command.Value);
					}
					else
					{
						var dic = new Dictionary<int, Skill>();
						dic.Add(command.Key, command.Value);
						SpAttackCommand.Add(characterID.Key, dic);
					}
				}
				else
				{
					if (AttackCommand.ContainsKey(characterID.Key))
					{
						AttackCommand[characterID.Key].Add(command.Key, command.Value);
					}
					else
					{
						var dic = new Dictionary<int, Skill>();
						dic.Add(command.Key, command.Value);
						AttackCommand.Add(characterID.Key, dic);
					}
				}
			}
		}
		// Marks whether any skill's rank is still below the cap that GetSkillMaxRank reads; for
		// example a cap of 5 with SkillRank 3 counts as not maxed.
		bool isMax=false;
		foreach (var item in AttackCommand)
		{
			foreach (var command in item.Value)
			{
				var isComp = GetSkillMaxRank(command.Value.Index, Data) > command.Value.SkillRank;
				if (isComp)
				{
					isSkillMax = false;
					isMax = true;
					// Leaves the whole method at the first normal skill below its cap, so
					// isSkillMax is false and the special-attack table is not checked.
					return;
				}
			}
		}
		foreach (var item in SpAttackCommand)
		{
			foreach (var command in item.Value)
			{
				var isComp = GetSkillMaxRank(command.Value.Index, Data) > command.Value.SkillRank;
				if (isComp)
				{
					isSkillMax = false;
					isMax = true;
					// Only leaves the inner loop; isMax is already true, so isSkillMax stays false
					// whatever the remaining characters hold.
					break;
				}
			}
		}
		// isSkillMax becomes true only when every skill in both tables is at or above its cap.
		if (!isMax)
		{
			isSkillMax = true;
		}
	}

	/// <summary>
	/// Reads the cap from the last entry of the rarity's unlock table, in the dictionary's
	/// enumeration order, taking the commandNN column matching the index (0 gives command01, 6
	/// gives command07); any other index or an empty table gives 0.
	/// </summary>
	public int GetSkillMaxRank(int commandIndex, UserUnitData uud)
	{
		int maxRank = 0;
		var unitunlockdata = CacheManager.UnitUnlockMasterData[uud.unitDM.rarity.ToString()];
		var data = new List<UnitUnlockDataModel>(unitunlockdata.Values);
		if (0 < data.Count)
		{
			switch (commandIndex)
			{
				case 0:
					maxRank = data[data.Count - 1].command01;
					break;
				case 1:
					maxRank = data[data.Count - 1].command02;
					break;
				case 2:
					maxRank = data[data.Count - 1].command03;
					break;
				case 3:
					maxRank = data[data.Count - 1].command04;
					break;
				case 4:
					maxRank = data[data.Count - 1].command05;
					break;
				case 5:
					maxRank = data[data.Count - 1].command06;
					break;
				case 6:
					maxRank = data[data.Count - 1].command07;
					break;
			}
		}
		return maxRank;
	}

	/// <summary>
	/// Returns the lv of the first unlock entry whose cap for this command exceeds rank, meaning
	/// the level at which rank + 1 opens; for example entries (lv 10, cap 2) and (lv 20, cap 3)
	/// with rank 2 give 20. It uses the singleton's Data rarity, not a passed unit, and returns 0
	/// when no entry qualifies or the index is outside 0 to 6.
	/// </summary>
	public int GetNeedLevel(int commandIndex, int rank)
	{
		var unitunlockdata = CacheManager.UnitUnlockMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unitDM.rarity.ToString()];
		UnitUnlockDataModel r = null;
		foreach (var item in unitunlockdata.Values)
		{
			var capAboveRank = false;
			switch (commandIndex)
			{
				case 0:
					if (item.command01 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 1:
					if (item.command02 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 2:
					if (item.command03 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 3:
					if (item.command04 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 4:
					if (item.command05 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 5:
					if (item.command06 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 6:
					if (item.command07 > rank)
					{
						capAboveRank = true;
					}
					break;
				default:
					break;
			}
			if (capAboveRank)
			{
				r = item;
				break;
			}
		}

		if (r == null)
		{
			return 0;
		}
		return r.lv;
	}

	/// <summary>
	/// Filled by GetSkillData: character ID, then skill key, then Skill, for skills not ending in
	/// SpecialAttack.
	/// </summary>
	public Dictionary<int, Dictionary<int, Skill>> AttackCommand = new Dictionary<int, Dictionary<int, Skill>>();
	public Dictionary<int, Dictionary<int, Skill>> SpAttackCommand = new Dictionary<int, Dictionary<int, Skill>>();
	/// <summary>
	/// Set by GetSkillData; true only when no skill in either table is below its rank cap.
	/// </summary>
	public bool isSkillMax;

	/// <summary>
	/// Looks up the upgrade cost for rank + 1 and checks up to three rune costs against the
	/// player's rune stock; a rune ID of 0 marks an unused slot. The upgrade is refused when a
	/// needed rune is absent or too few are held, for example 5 needed with 3 held.
	/// </summary>
	public bool isUpgradeEnable(int id,int rank)
	{
		var usdm = ComboExtensions.GetSkillUpgradeDataModel(id, rank + 1);
		if (usdm.upgrade_rune1 != 0)
		{
			if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(usdm.upgrade_rune1))
			{
				return false;
			}
			if (usdm.upgrade_rune_value1 > Singleton<GameDataManager>.Instance.runeData.Data[usdm.upgrade_rune1].num)
			{
				return false;
			}
		}
		if (usdm.upgrade_rune2 != 0)
		{
			if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(usdm.upgrade_rune2))
			{
				return false;
			}
			if (usdm.upgrade_rune_value2 > Singleton<GameDataManager>.Instance.runeData.Data[usdm.upgrade_rune2].num)
			{
				return false;
			}
		}
		{
			if (usdm.upgrade_rune3 != 0)
			{
				if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(usdm.upgrade_rune3))
				{
					return false;
				}
				if (usdm.upgrade_rune_value3 > Singleton<GameDataManager>.Instance.runeData.Data[usdm.upgrade_rune3].num)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Starts from the unit's base atk, hp and agi and applies each trait's enchantment. enchant_id
	/// 1, 2 and 3 pick attack, HP and agility; enchant_value1 0 adds enchant_value2 flat, while 1
	/// treats it as a percentage. Every percentage is taken from the base value, not compounded.
	/// </summary>
	public UnitParameter GetUnitParameter()
	{
		UserUnitData userUnit = Data;
		UserAccessoryData[] userAccessory = AccessoryData;
		UnitParameter tempParam = new UnitParameter();

		List<int> traitIDs = GetTraitIDs(userUnit, userAccessory);

		tempParam.Atk = userUnit.atk;
		tempParam.HP = userUnit.hp;
		tempParam.Agi = userUnit.agi;

		List<int> EnchAtkUpList = new List<int>();
		List<int> EnchHpUpList = new List<int>();
		List<int> EnchAgiUpList = new List<int>();
		List<int> EnchAtkDwList = new List<int>();
		List<int> EnchHpDwList = new List<int>();
		List<int> EnchAgiDwList = new List<int>();

		int enchantAtk = 0;
		int enchantHp = 0;
		int enchantAgi = 0;

		foreach (int traitID in traitIDs)
		{
			// Zero IDs come from empty ability or accessory magic slots and have no master entry.
			if (traitID == 0) continue;
			EnchantMasterDataModel data = CacheManager.EnchantMasterData[traitID.ToString()];
			if (data.enchant_id == 1)
			{
				if (data.enchant_value1 == 0)
				{
					enchantAtk += data.enchant_value2;
				}
				else if (data.enchant_value1 == 1)
				{
					// Above 100 raises the stat, below 100 lowers it, and exactly 100 is ignored.
					if (100 < data.enchant_value2)
					{
						EnchAtkUpList.Add(data.enchant_value2);
					}
					else if(data.enchant_value2 < 100)
					{
						EnchAtkDwList.Add(data.enchant_value2);
					}
				}
			}
			else if (data.enchant_id == 2)
			{
				if (data.enchant_value1 == 0)
				{
					enchantHp += data.enchant_value2;
				}
				else if (data.enchant_value1 == 1)
				{
					if (100 < data.enchant_value2)
					{
						EnchHpUpList.Add(data.enchant_value2);
					}
					else if (data.enchant_value2 < 100)
					{
						EnchHpDwList.Add(data.enchant_value2);
					}
				}
			}
			else if (data.enchant_id == 3)
			{
				if (data.enchant_value1 == 0)
				{
					enchantAgi += data.enchant_value2;
				}
				else if (data.enchant_value1 == 1)
				{
					if (100 < data.enchant_value2)
					{
						EnchAgiUpList.Add(data.enchant_value2);
					}
					else if (data.enchant_value2 < 100)
					{
						EnchAgiDwList.Add(data.enchant_value2);
					}
				}
			}
		}

		float atk=0;
		foreach (var item in EnchAtkUpList)
		{
			// Rises are summed as floats and truncated once; base 1000 with 120 and 110 adds 200 +
			// 100 = 300.
			atk += userUnit.atk * (item - 100) * 0.01f;
		}
		tempParam.Atk += (int)atk;
		tempParam.Atk += enchantAtk;
		foreach (var item in EnchAtkDwList)
		{
			// Each fall is truncated on its own; base 1000 with 80 subtracts 1000 − 800 = 200.
			tempParam.Atk -= (int)(userUnit.atk-(userUnit.atk * item * 0.01f));
		}

		float hp=0;
		foreach (var item in EnchHpUpList)
		{
			hp += userUnit.hp * (item - 100) * 0.01f;
		}
		tempParam.HP += (int)hp;
		tempParam.HP += enchantHp;
		foreach (var item in EnchHpDwList)
		{
			tempParam.HP -= (int)(userUnit.hp - (userUnit.hp * item * 0.01f));
		}

		float agi=0;
		foreach (var item in EnchAgiUpList)
		{
			agi += userUnit.agi * (item - 100) * 0.01f;
		}
		tempParam.Agi += (int)agi;
		tempParam.Agi += enchantAgi;
		foreach (var item in EnchAgiDwList)
		{
			tempParam.Agi -= (int)(userUnit.agi - (userUnit.agi * item * 0.01f));
		}

		// Flat negatives and falls can push a stat to zero or below, so each result is raised to
		// at least 1.
		if (tempParam.Atk <= 0) tempParam.Atk = 1;
		if (tempParam.HP <= 0) tempParam.HP = 1;
		if (tempParam.Agi <= 0) tempParam.Agi = 1;
		return tempParam;
	}

	//ステータス計算処理
	public List<int> GetTraitIDs(UserUnitData userUnit, UserAccessoryData[] userAccessory)
	{
		// Collects ability traits, then accessory magic IDs; the accessory array needs at least
		// two slots, and a null slot adds nothing. Duplicates and zero IDs are kept, and
		// GetUnitParameter skips the zeros.
		List<int> traitIDs = new List<int>();
		UserUnitData data = userUnit;
		UnitUnlockDataModel xUnlockData = data.GetUnitUnlock();
		// An ability slot counts only when both the unlock entry and the unit master hold a
		// nonzero value for it.
		if (xUnlockData.ability01 != 0 && data.unitDM.ability01 != 0)
			traitIDs.AddRange(data.GetAbilityTrait(data.unitDM.ability01));
		if (xUnlockData.ability02 != 0 && data.unitDM.ability02 != 0)
			traitIDs.AddRange(data.GetAbilityTrait(data.unitDM.ability02));
		if (xUnlockData.ability03 != 0 && data.unitDM.ability03 != 0)
			traitIDs.AddRange(data.GetAbilityTrait(data.unitDM.ability03));
		if (xUnlockData.ability04 != 0 && data.unitDM.ability04 != 0)
			traitIDs.AddRange(data.GetAbilityTrait(data.unitDM.ability04));
		if (userAccessory[0] != null)
		{
			UserAccessoryData xuad = userAccessory[0];
			// An accessory adds one magic ID per rank up to 5; rank 3 adds magic1, magic2 and
			// magic3.
			if (1 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic1);
			if (2 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic2);
			if (3 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic3);
			if (4 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic4);
			if (5 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic5);
		}
		if (userAccessory[1] != null)
		{
			UserAccessoryData xuad = userAccessory[1];
			if (1 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic1);
			if (2 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic2);
			if (3 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic3);
			if (4 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic4);
			if (5 <= xuad.rank)
				traitIDs.Add(xuad.accessoryDM.magic5);
		}
		return traitIDs;
	}

}
