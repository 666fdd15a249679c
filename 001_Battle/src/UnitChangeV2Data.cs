/*
 * Holds state shared by the unit change screens and derives each party unit's skill tables from
 * master and user data. GetSkillData rebuilds everything for every unit found in any party. It
 * splits each unit's skills into normal and special attack tables keyed by unit id, then records
 * in SkillMaxData whether every skill is at its highest rank. GetSkillOneData and GetSkillMaxData
 * redo those two steps for a single unit and must be called in that order, since the max check
 * reads the tables. The remaining methods answer rank, level and rune cost questions from master
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

public class UnitChangeV2Data : Singleton<UnitChangeV2Data>
{
    public enum ButtonStateData : int
    {
        NONE = 0,
        DOWN = 1,
        UP = 2,
        DRAG = 3,
    }

    public enum UnitMode : int
    {
        NONE = 0,
        UNIT_SELECT = 1,
        UNIT_CHANGE = 2,
    }

    public ButtonStateData ButtonState;
    public bool isPlayerChange = false;
    public bool isFormationChange = false;
    public Vector3[] ModelWorldPos = new Vector3[4];
    public float[] ChangePositionX = new float[3];
    /// <summary>
    /// UnitChangeModelControllerV2.Init fills this per slot. Slots without a unit stay null.
    /// </summary>
    public UnitModelV2[] UnitModels = new UnitModelV2[4];
    /// <summary>
    /// Per unit id: true when every normal and special attack skill has reached the rank from
    /// GetSkillMaxRank, false otherwise.
    /// </summary>
    public Dictionary<long, bool> SkillMaxData = new Dictionary<long, bool>();
    public UnitMode Mode = UnitMode.NONE;
    public float UnitDiffY = 0.0f;
    /// <summary>
    /// Keyed by unit id, then by the group key from ComboExtensions.GetSkills, then by the skill
    /// key. It holds only skills whose last command is not SpecialAttack; UnitSpAttackCommand holds
    /// the others in the same shape.
    /// </summary>
    public Dictionary<long, Dictionary<int, Dictionary<int, Skill>>> UnitAttackCommand = new Dictionary<long, Dictionary<int, Dictionary<int, Skill>>>();
    public Dictionary<long, Dictionary<int, Dictionary<int, Skill>>> UnitSpAttackCommand = new Dictionary<long, Dictionary<int, Dictionary<int, Skill>>>();

    protected override void OnDestroy()
    {
        ModelWorldPos = null;
        ChangePositionX = null;
        UnitModels = null;


        base.OnDestroy();
    }

    public void GetSkillData()
    {
        // All three tables are rebuilt from scratch, so units that are no longer in any party lose
        // their entries.
        SkillMaxData.Clear();
        UnitAttackCommand.Clear();
        UnitSpAttackCommand.Clear();

        var uudList = new Dictionary<long, UserUnitData>();
        // Collects each distinct unit across all parties, not only the current one. Ids not found
        // in the user's unit data are skipped, and a unit that appears in several parties is added
        // once.
        foreach (var pd in Singleton<UnitMainV2Data>.Instance.CloneData)//編成ユニットリスト作る。
        {
            if (Singleton<GameDataManager>.Instance.userUnitData.Data.ContainsKey(pd.unit01_id))
            {
                if (!uudList.ContainsKey(pd.unit01_id))
                {
                    uudList.Add(pd.unit01_id, Singleton<GameDataManager>.Instance.userUnitData.Data[pd.unit01_id]);
                }
            }
            if (Singleton<GameDataManager>.Instance.userUnitData.Data.ContainsKey(pd.unit02_id))
            {
                if (!uudList.ContainsKey(pd.unit02_id))
                {
                    uudList.Add(pd.unit02_id, Singleton<GameDataManager>.Instance.userUnitData.Data[pd.unit02_id]);
                }
            }
            if (Singleton<GameDataManager>.Instance.userUnitData.Data.ContainsKey(pd.unit03_id))
            {
                if (!uudList.ContainsKey(pd.unit03_id))
                {
                    uudList.Add(pd.unit03_id, Singleton<GameDataManager>.Instance.userUnitData.Data[pd.unit03_id]);
                }
            }
            if (Singleton<GameDataManager>.Instance.userUnitData.Data.ContainsKey(pd.unit04_id))
            {
                if (!uudList.ContainsKey(pd.unit04_id))
                {
                    uudList.Add(pd.unit04_id, Singleton<GameDataManager>.Instance.userUnitData.Data[pd.unit04_id]);
                }
            }
        }

        foreach (KeyValuePair<long, UserUnitData> kpUUD in uudList)//ユニットIDと現在ランクロード
        {
            var skill = ComboExtensions.GetSkillIDDic(kpUUD.Value);
            var skillRank = ComboExtensions.GetSkillRankDic(kpUUD.Value);
            var dic = ComboExtensions.GetSkills(kpUUD.Value.unitDM.id, skill, skillRank);
            var attackSkilIndexDic = new Dictionary<int, Dictionary<int, Skill>>();
            var spAttackSkilIndexDic = new Dictionary<int, Dictionary<int, Skill>>();
            foreach (KeyValuePair<int, Dictionary<int, Skill>> dicKp in dic)
            {
                foreach (KeyValuePair<int, Skill> skillDicKp in dicKp.Value)
                {
                    bool isSpAttack = false;
                    // A skill counts as a special attack when the last entry of its command list
                    // is SpecialAttack. An empty list would make the index -1 and throw.
                    if (skillDicKp.Value.Command[skillDicKp.Value.Command.Count - 1] == Command.SpecialAttack)
                    {
                        isSpAttack = true;
                    }
                    else
                    {
                        isSpAttack = false;
                    }

                    if (isSpAttack)
                    {
                        // Skills keep their group key and skill key from the source table. The
                        // first skill in a group creates that group's inner dictionary.
                        if (spAttackSkilIndexDic.ContainsKey(dicKp.Key))
                        {
                            spAttackSkilIndexDic[dicKp.Key].Add(skillDicKp.Key, skillDicKp.Value);
                        }
                        else
                        {
                            var spSkilIDic = new Dictionary<int, Skill>();
                            spSkilIDic.Add(skillDicKp.Key, skillDicKp.Value);
                            spAttackSkilIndexDic.Add(dicKp.Key, spSkilIDic);
                        }
                    }
                    else
                    {
                        if (attackSkilIndexDic.ContainsKey(dicKp.Key))
                        {
                            attackSkilIndexDic[dicKp.Key].Add(skillDicKp.Key, skillDicKp.Value);
                        }
                        else
                        {
                            var skilIDic = new Dictionary<int, Skill>();
                            skilIDic.Add(skillDicKp.Key, skillDicKp.Value);
                            attackSkilIndexDic.Add(dicKp.Key, skilIDic);
                        }
                    }
                }
            }
            UnitAttackCommand.Add(kpUUD.Value.id, attackSkilIndexDic);
            UnitSpAttackCommand.Add(kpUUD.Value.id, spAttackSkilIndexDic);


            // Stops at the first normal skill below its max rank and records false. Only if none
            // is found are the special skills checked, and true is stored when all of them pass,
            // including for a unit with no skills. For example, a skill at rank 3 whose max is 5
            // gives false.
            bool isFin = false;
            foreach (KeyValuePair<int, Dictionary<int, Skill>> dicKp in attackSkilIndexDic)
            {
                foreach (KeyValuePair<int, Skill> skillDicKp in dicKp.Value)
                {
                    bool isMax = (GetSkillMaxRank(skillDicKp.Value.Index, kpUUD.Value) <= skillDicKp.Value.SkillRank);

                    if (!isMax)
                    {
                        SkillMaxData.Add(kpUUD.Value.id, false);
                        isFin = true;
                        break;
                    }
                }
                if (isFin) break;
            }
            if (isFin)
            {
                continue;
            }
            else
            {
                //SP挨拶
                foreach (KeyValuePair<int, Dictionary<int, Skill>> dicKp in spAttackSkilIndexDic)
                {
                    foreach (KeyValuePair<int, Skill> skillDicKp in dicKp.Value)
                    {
                        bool isMax = (GetSkillMaxRank(skillDicKp.Value.Index, kpUUD.Value) <= skillDicKp.Value.SkillRank);

                        if (!isMax)
                        {
                            SkillMaxData.Add(kpUUD.Value.id, false);
                            isFin = true;
                            break;
                        }
                    }
                    if (isFin) break;
                }
                if (!isFin)
                {
                    SkillMaxData.Add(kpUUD.Value.id, true);
                }
            }
        }
    }


    /// <summary>
    /// Reads the tables stored for uud.id by GetSkillData or GetSkillOneData, and throws if they
    /// have no entry for that id. Returns at the first skill found below its max rank.
    /// </summary>
    public void GetSkillMaxData(UserUnitData uud)
    {
        //攻撃コマンド
        var skill = ComboExtensions.GetSkillIDDic(uud);
        var skillRank = ComboExtensions.GetSkillRankDic(uud);
        var dic = ComboExtensions.GetSkills(uud.unitDM.id, skill, skillRank);

        //通常挨拶
        foreach (KeyValuePair<int, Dictionary<int, Skill>> dicKp in UnitAttackCommand[uud.id])
        {
            foreach (KeyValuePair<int, Skill> skillDicKp in dicKp.Value)
            {
                bool isMax = (GetSkillMaxRank(skillDicKp.Value.Index, uud) <= skillDicKp.Value.SkillRank);

                if (!isMax)
                {
                    // Adds false only when the unit has no entry yet.
                    if (!SkillMaxData.ContainsKey(uud.id)) SkillMaxData.Add(uud.id, false);

                    return;
                }
            }
        }
        //SP挨拶
        foreach (KeyValuePair<int, Dictionary<int, Skill>> dicKp in UnitSpAttackCommand[uud.id])
        {
            foreach (KeyValuePair<int, Skill> skillDicKp in dicKp.Value)
            {
                bool isMax = (GetSkillMaxRank(skillDicKp.Value.Index, uud) <= skillDicKp.Value.SkillRank);

                if (!isMax)
                {
                    if (!SkillMaxData.ContainsKey(uud.id)) SkillMaxData.Add(uud.id, false);

                    return;
                }
            }
        }
        // Every skill is at max rank, so the entry becomes true whether or not it already existed.
        if (!SkillMaxData.ContainsKey(uud.id)) SkillMaxData.Add(uud.id, true);
        else SkillMaxData[uud.id] = true;
    }

    /// <summary>
    /// Repeats GetSkillData's split for one unit and replaces its two table entries, leaving
    /// SkillMaxData untouched. Call GetSkillMaxData afterwards to refresh that flag.
    /// </summary>
    public void GetSkillOneData(UserUnitData uud)
    {
        var attackSkilIndexDic = new Dictionary<int, Dictionary<int, Skill>>();
        var spAttackSkilIndexDic = new Dictionary<int, Dictionary<int, Skill>>();

        //攻撃コマンド
        var skill = ComboExtensions.GetSkillIDDic(uud);
        var skillRank = ComboExtensions.GetSkillRankDic(uud);
        var dic = ComboExtensions.GetSkills(uud.unitDM.id, skill, skillRank);

        foreach (KeyValuePair<int, Dictionary<int, Skill>> dicKp in dic)
        {
            foreach (KeyValuePair<int, Skill> skillDicKp in dicKp.Value)
            {
                bool isSpAttack = false;
                if (skillDicKp.Value.Command[skillDicKp.Value.Command.Count - 1] == Command.SpecialAttack)
                {
                    isSpAttack = true;
                }
                else
                {
                    isSpAttack = false;
                }

                if (isSpAttack)
                {
                    if (spAttackSkilIndexDic.ContainsKey(dicKp.Key))
                    {
                        spAttackSkilIndexDic[dicKp.Key].Add(skillDicKp.Key, skillDicKp.Value);
                    }
                    else
                    {
                        var spSkilIDic = new Dictionary<int, Skill>();
                        spSkilIDic.Add(skillDicKp.Key, skillDicKp.Value);
                        spAttackSkilIndexDic.Add(dicKp.Key, spSkilIDic);
                    }
                }
                else
                {
                    if (attackSkilIndexDic.ContainsKey(dicKp.Key))
                    {
                        attackSkilIndexDic[dicKp.Key].Add(skillDicKp.Key, skillDicKp.Value);
                    }
                    else
                    {
                        var skilIDic = new Dictionary<int, Skill>();
                        skilIDic.Add(skillDicKp.Key, skillDicKp.Value);
                        attackSkilIndexDic.Add(dicKp.Key, skilIDic);
                    }
                }
            }
        }
        if (UnitAttackCommand.ContainsKey(uud.id)) UnitAttackCommand[uud.id] = attackSkilIndexDic;
        else UnitAttackCommand.Add(uud.id, attackSkilIndexDic);

        if (UnitSpAttackCommand.ContainsKey(uud.id)) UnitSpAttackCommand[uud.id] = spAttackSkilIndexDic;
        else UnitSpAttackCommand.Add(uud.id, spAttackSkilIndexDic);
    }

    /// <summary>
    /// The max rank of a command slot comes from the last unlock row for the unit's rarity, in the
    /// order Values enumerates them.
    /// </summary>
    public int GetSkillMaxRank(int commandIndex, UserUnitData uud)
    {
        int result = 0;

        // The unlock master is keyed by rarity as a string.
        var unitUnlockMaster = CacheManager.UnitUnlockMasterData[uud.unitDM.rarity.ToString()];

        var dmList = new List<UnitUnlockDataModel>(unitUnlockMaster.Values);

        if (dmList.Count > 0)
        {
            // Indexes 0 to 6 map to command01 to command07. Any other index, or an empty unlock
            // table, leaves the result at 0, which any rank of 0 or more meets, so such a skill
            // counts as maxed.
            switch (commandIndex)
            {
                case 0:
                    result = dmList[dmList.Count - 1].command01;
                    break;
                case 1:
                    result = dmList[dmList.Count - 1].command02;
                    break;
                case 2:
                    result = dmList[dmList.Count - 1].command03;
                    break;
                case 3:
                    result = dmList[dmList.Count - 1].command04;
                    break;
                case 4:
                    result = dmList[dmList.Count - 1].command05;
                    break;
                case 5:
                    result = dmList[dmList.Count - 1].command06;
                    break;
                case 6:
                    result = dmList[dmList.Count - 1].command07;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the lv of the first unlock row, in enumeration order, whose value for the command
    /// slot is greater than rank. For example, with rows lv 10 (command01 = 1) and lv 20 (command01
    /// = 2), index 0 and rank 1: the first row fails 1 &gt; 1, the second passes, so 20 is
    /// returned.
    /// </summary>
    public int GetNeedLevel(int commandIndex, int rank, UserUnitData uud)
    {
        var unitUnlockMaster = CacheManager.UnitUnlockMasterData[uud.unitDM.rarity.ToString()];
        UnitUnlockDataModel uudm = null;

        foreach (UnitUnlockDataModel dm in unitUnlockMaster.Values)
        {
            bool isFin = false;
            switch (commandIndex)
            {
                case 0:
                    if (dm.command01 > rank)
                    {
                        isFin = true;
                    }
                    break;
                case 1:
                    if (dm.command02 > rank)
                    {
                        isFin = true;
                    }
                    break;
                case 2:
                    if (dm.command03 > rank)
                    {
                        isFin = true;
                    }
                    break;
                case 3:
                    if (dm.command04 > rank)
                    {
                        isFin = true;
                    }
                    break;
                case 4:
                    if (dm.command05 > rank)
                    {
                        isFin = true;
                    }
                    break;
                case 5:
                    if (dm.command06 > rank)
                    {
                        isFin = true;
                    }
                    break;
                case 6:
                    if (dm.command07 > rank)
                    {
                        isFin = true;
                    }
                    break;
            }

            if (isFin)
            {
                uudm = dm;
                break;
            }
        }

        // Returns 0 when no row exceeds the rank, which is also the case for an index outside 0 to
        // 6, since no case then matches.
        if (uudm == null) return 0;

        return uudm.lv;
    }

    /// <summary>
    /// Checks the cost of going from rank to rank + 1. Each of the three rune slots with a non-zero
    /// id must be owned in at least the required amount, and a slot with id 0 is ignored. A rune
    /// missing from runeData, or one in short supply (say 3 owned against 5 needed), returns false
    /// at once.
    /// </summary>
    public bool isUpgradeEnable(int id, int rank)
    {
        var skillUpgradeDM = ComboExtensions.GetSkillUpgradeDataModel(id, rank + 1);

        if (skillUpgradeDM.upgrade_rune1 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(skillUpgradeDM.upgrade_rune1))
            {
                return false;
            }
            else if (skillUpgradeDM.upgrade_rune_value1 > Singleton<GameDataManager>.Instance.runeData.Data[skillUpgradeDM.upgrade_rune1].num)
            {
                return false;
            }
        }

        if (skillUpgradeDM.upgrade_rune2 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(skillUpgradeDM.upgrade_rune2))
            {
                return false;
            }
            else if (skillUpgradeDM.upgrade_rune_value2 > Singleton<GameDataManager>.Instance.runeData.Data[skillUpgradeDM.upgrade_rune2].num)
            {
                return false;
            }
        }

        if (skillUpgradeDM.upgrade_rune3 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(skillUpgradeDM.upgrade_rune3))
            {
                return false;
            }
            else if (skillUpgradeDM.upgrade_rune_value3 > Singleton<GameDataManager>.Instance.runeData.Data[skillUpgradeDM.upgrade_rune3].num)
            {
                return false;
            }
        }

        return true;
    }
}
