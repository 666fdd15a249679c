/*
 * Works out, for every unit in the user unit data, whether all of its skills have reached the cap
 * its rarity allows, and stores the answer in SkillMaxData by unit id. GetSkillData drives this.
 * It gets each unit's skills from ComboExtensions.GetSkills and asks GetSkillMaxRank for each cap
 * from the unlock master table. Shared list-screen state sits alongside as public fields on the
 * singleton: the formation, party, gimmick list and gimmick icon and effect lookups.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class UnitListDataV2 : Singleton<UnitListDataV2>
{
	public int FormationIndex;

	public int CurrentFormationIndex;

	public PartyData CurrentPartyData;

	public UserUnitData CurrentUnitData;

	public Text SortInfoText;

	public System.Action MaltiUnitUpdata;

	/// <summary>
	/// Unit id to true when every skill is at its cap, false once any skill is below it.
	/// </summary>
	public Dictionary<long, bool> SkillMaxData = new Dictionary<long, bool>();

	public bool isGimmickSort = false;

	public List<QuestGimmickClass> QuestGimmickList = new List<QuestGimmickClass>();

	public QuestComprehensionClass QuestComprehensionData = new QuestComprehensionClass();

	public bool isSelectUnitLobby = false;

	public Dictionary<int, GimmickIconController> GimmickIconList = new Dictionary<int, GimmickIconController>();

	public Dictionary<int, GameObject> GimmickEffectList = new Dictionary<int, GameObject>();

	/// <summary>
	/// Clearing first lets Add rebuild the map, but Add throws if a unit id appears twice in the
	/// data. A unit with no skills ends up true, because no skill is found below its cap.
	/// </summary>
	public void GetSkillData()
	{
		SkillMaxData.Clear();
		foreach (var d in Singleton<GameDataManager>.Instance.userUnitData.Data)
		{
			Dictionary<int, Dictionary<int, Battle.Skill>> activeSkillData = new Dictionary<int, Dictionary<int, Battle.Skill>>();
			Dictionary<int, Dictionary<int, Battle.Skill>> buffSkillData = new Dictionary<int, Dictionary<int, Battle.Skill>>();
			var skillIDDic = d.Value.GetSkillIDDic();
			var skillRanks = d.Value.GetSkillRankDic();
			var skillList = ComboExtensions.GetSkills(d.Value.unitDM.id, skillIDDic, skillRanks);
			foreach (var s01 in skillList)
			{
				foreach (var s02 in s01.Value)
				{
					bool isBuffCheck = false;
					// A last command of SpecialAttack sends the skill to the buff group, which is
					// checked only after the active group passes. This index needs at least one
					// command per skill.
					if (s02.Value.Command[s02.Value.Command.Count - 1] == Command.SpecialAttack)
					{
                        isBuffCheck = true;
                    }
					else
					{
						isBuffCheck = false;
					}
					if (isBuffCheck)
					{
						if (buffSkillData.ContainsKey(s01.Key))
						{
							buffSkillData[s01.Key].Add(s02.Key, s02.Value);
						}
						else
						{
							Dictionary<int, Battle.Skill> dict = new Dictionary<int, Battle.Skill>();
							dict.Add(s02.Key, s02.Value);
							buffSkillData.Add(s01.Key, dict);
						}
					}
					else
					{
						if (activeSkillData.ContainsKey(s01.Key))
						{
							activeSkillData[s01.Key].Add(s02.Key, s02.Value);
						}
						else
						{
							Dictionary<int, Battle.Skill> dict = new Dictionary<int, Battle.Skill>();
							dict.Add(s02.Key, s02.Value);
							activeSkillData.Add(s01.Key, dict);
						}
					}
				}
			}

			// Set when a skill below its cap is found; it ends both loops and skips the buff
			// check, so the unit is stored once as false.
			bool isFlag = false;
			foreach (var s00 in activeSkillData)
			{
				foreach (var s01 in s00.Value)
				{
					// Index picks both the cap and the current rank. For example, cap 10 with rank
					// 10 counts as maxed, but rank 9 does not.
					bool isSkillMax = GetSkillMaxRank(s01.Value.Index, d.Value) <= d.Value.commandList[s01.Value.Index];

					if (!isSkillMax)
					{
						SkillMaxData.Add(d.Value.id, false);
						isFlag = true;
						break;
					}

				}
				if (isFlag)
				{
					break;
				}
			}
			if (isFlag)
			{
				continue;
			}
			else
			{
				foreach (var s00 in buffSkillData)
				{
					foreach (var s01 in s00.Value)
					{
						bool isSkillMax = GetSkillMaxRank(s01.Value.Index, d.Value) <= d.Value.commandList[s01.Value.Index];

						if (!isSkillMax)
						{
							SkillMaxData.Add(d.Value.id, false);
							isFlag = true;
							break;
						}
					}
					if (isFlag)
					{
						break;
					}
				}
				if (!isFlag)
				{
					SkillMaxData.Add(d.Value.id, true);
				}
			}
		}
	}

	/// <summary>
	/// For each command slot, gets skill_evolve from the upgrade row for the slot's rank, with
	/// string keys. Rank 0 reads row "1", so ranks 0 and 1 give the same id.
	/// </summary>
	private List<int> GetSkillIDList(UserUnitData data)
	{
		var skillIds = new List<int>();
		var commandInfo = CacheManager.UnitCommandMasterData[data.unitDM.id.ToString()];
		var commandRankList = data.commandList;
		for (var i = 0; i < commandInfo.Count; ++i)
		{
			if (commandRankList[i] == 0)
				skillIds.Add(CacheManager.SkillUpgradeMasterData[commandInfo[i.ToString()].skill_id.ToString()]["1"].skill_evolve);
			else
				skillIds.Add(CacheManager.SkillUpgradeMasterData[commandInfo[i.ToString()].skill_id.ToString()][commandRankList[i].ToString()].skill_evolve);
		}

		return skillIds;
	}

	/// <summary>
	/// Uses each command entry's key, parsed as an int, to index commandList, so the order follows
	/// the table's enumeration.
	/// </summary>
	private List<int> GetSkillRanks(UserUnitData data)
	{
		var list = new List<int>();
		var commandInfo = CacheManager.UnitCommandMasterData[data.unitDM.id.ToString()];
		var commandRankList = data.commandList;
		foreach (var command in commandInfo)
		{
			list.Add(commandRankList[command.Key.ToInt32()]);
		}

		return list;
	}

	/// <summary>
	/// Takes the last row, in enumeration order, of the unlock table for the unit's rarity. Index 0
	/// maps to command01 and index 6 to command07. An empty table or an index outside 0–6 returns
	/// 0, so any rank of 0 or more then counts as maxed.
	/// </summary>
	private int GetSkillMaxRank(int commandIndex, UserUnitData uud)
	{
		int result = 0;
		var playerUnitDataInfo = CacheManager.UnitUnlockMasterData[uud.unitDM.rarity.ToString()];
		var unlockLevel = new List<UnitUnlockDataModel>(playerUnitDataInfo.Values);
		if (unlockLevel.Count > 0)
		{
			switch (commandIndex)
			{
				case 0:
					result = unlockLevel[unlockLevel.Count - 1].command01;
					break;
				case 1:
					result = unlockLevel[unlockLevel.Count - 1].command02;
					break;
				case 2:
					result = unlockLevel[unlockLevel.Count - 1].command03;
					break;
				case 3:
					result = unlockLevel[unlockLevel.Count - 1].command04;
					break;
				case 4:
					result = unlockLevel[unlockLevel.Count - 1].command05;
					break;
				case 5:
					result = unlockLevel[unlockLevel.Count - 1].command06;
					break;
				case 6:
					result = unlockLevel[unlockLevel.Count - 1].command07;
					break;
			}
		}

		return result;
	}
}
