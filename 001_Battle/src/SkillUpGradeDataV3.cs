/*
 * Holds the state of a skill upgrade screen for one unit: the unit's data, nested dictionaries of
 * scene objects, skill and selection bookkeeping, and the limits and flags used for dragging and
 * zooming a board camera. GetSkillData reads the unit's skill ids and ranks and splits the
 * resulting skills into special-attack and normal-attack tables. GetNeedLevel and GetSkillMaxRank
 * read the unlock master rows for the unit's rarity. isUpgradeEnable compares the rune costs of
 * the next rank with the player's rune stock. UnitData has to be assigned before any of these
 * methods run, because each one reads it or the skill it names.
 */
using UnityEngine;
using System.Collections.Generic;

using Battle;

/// <summary>
/// SkillUpGradeDataV3 : 非アニメーションで動作するスキル強化ソースコード
/// </summary>
public class SkillUpGradeDataV3 : MonoBehaviour
{
    /// <summary>
    /// GetSkillData, GetNeedLevel and GetSkillMaxRank all dereference this (unitDM.id or
    /// unitDM.rarity), so it must be set before they are called.
    /// </summary>
    public UserUnitData UnitData;
    // 基礎スキルを解放したキャラかどうか
    public bool isUnitTop;
    // スキル画面から開かれたか、キャラ詳細からかどうか
    public bool isDetail;
    // チュートリアルからかどうか
    public bool isTutorial;
    /// <summary>
    // キャラクター/エフェクトアニメータ
    /// </summary>
    public Animator ContentAnim;
    public Animation UnitAnim;
    /// <summary>
    /// スキルオブジェクトキー (Command, Rank, CommandIndex)
    /// </summary>
    public Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>> SkillObjDic = new Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>> SkillLineDic = new Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>> BoardSkillObjDic = new Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>>();
    public Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>> BoardSkillLineDic = new Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>>();
    public Dictionary<int, Dictionary<int, GameObject>> BranchBaseDic = new Dictionary<int, Dictionary<int, GameObject>>();
    /// <summary>
    /// Filled only by GetSkillData. It holds the skills whose final command is not SpecialAttack,
    /// keyed first by the outer key of the GetSkills result and then by the skill key.
    /// </summary>
    public Dictionary<int, Dictionary<int, Skill>> AttackCommandDic = new Dictionary<int, Dictionary<int, Skill>>();
    /// <summary>
    /// Filled only by GetSkillData with the skills whose final command is SpecialAttack, using the
    /// same two-level keying as AttackCommandDic.
    /// </summary>
    public Dictionary<int, Dictionary<int, Skill>> SpAttackCommandDic = new Dictionary<int, Dictionary<int, Skill>>();
    public int SynthesisSkillPower;
    public int AllSynthesisSkillPower;
    public bool isSpAtk;
    public int PrevSkillRank;
    public int CurrentSkillRank;
    public int PrevSkillId;
    public int CurrentSkillId;
    public int PrevCommandId;
    public int CurrentCommandId;
    public int CurrentSkillIndex;
    public int CurrentSkillMaxRank;
    public AtkElement CurrentAttackElement;
    public Element CurrentElement;
    public StatusAilment CurrentStatusAilment;
    public StatusChanges CurrentStatusChange;
    public AtkElement PrevAttackElement;
    public Element PrevElement;
    public StatusAilment PrevStatusAilment;
    public StatusChanges PrevStatusChange;
    public Skill PrevSkill;
    public Skill CurrentSkill;
    
    /// <summary>
    /// The 24 values form four blocks of six (ATK, SP, NEW_ATK, NEW_SP) with bases 0, 6, 12 and 18.
    /// Each block lists the same six states in the same order, so SP_FREED_LV3 = 6 + 4 = 10 and
    /// NEW_ATK_FREED_LV3 = 12 + 4 = 16.
    /// </summary>
    public enum SkillIconType
    {
	    ATK_CANT_OPEN = 0,
	    ATK_NOT_OPEN = 1,
	    ATK_NOT_OPEN_LV4 = 2,
	    ATK_FREED_LV2 = 3,
	    ATK_FREED_LV3 = 4,
	    ATK_FREED_LV4 = 5,
	    SP_CANT_OPEN = 6,
	    SP_NOT_OPEN = 7,
	    SP_NOT_OPEN_LV4 = 8,
	    SP_FREED_LV2 = 9,
	    SP_FREED_LV3 = 10,
	    SP_FREED_LV4 = 11,
	    NEW_ATK_CANT_OPEN = 12,
	    NEW_ATK_NOT_OPEN = 13,
	    NEW_ATK_NOT_OPEN_LV4 = 14,
	    NEW_ATK_FREED_LV2 = 15,
	    NEW_ATK_FREED_LV3 = 16,
	    NEW_ATK_FREED_LV4 = 17,
	    NEW_SP_CANT_OPEN = 18,
	    NEW_SP_NOT_OPEN = 19,
	    NEW_SP_NOT_OPEN_LV4 = 20,
	    NEW_SP_FREED_LV2 = 21,
	    NEW_SP_FREED_LV3 = 22,
	    NEW_SP_FREED_LV4 = 23,
    }

    /// <summary>
    /// 横幅
    /// </summary>
    public float DispWidth
    {
        get
        {
            // Keeps a reference height of 640 and scales the width by the screen's aspect ratio.
            // On a 1920x1080 screen this gives 640 * 1.777… ≈ 1137.8.
            return 640f * ((float)Screen.width / Screen.height);
        }
    }
    public Vector3 PointPosition;
    public bool isSlip = false;
    public bool isDrag = false;
    public bool isZoom = false;
    public bool isCanDrag = false;
    public float WidthLimit;
    public float HeightLimit;
    public float WidthMaxLimit;
    public float HeightMaxLimit;
    public float MapWidth = 0.0f;
    public float MapHeight = 0.0f;
    public float MaxCameraOutSize;
    public float MaxCameraInSize;
    public float CurrentCameraSize;
    public float MapOutWidth = 0.0f;
    public float MapOutHeight = 0.0f;
    public float ZoomMinLimit;
    public float ZoomMaxLimit;

    public Camera BoardCamera;

    /// <summary>
    /// 現在のスキル強化に使用しているキャラクタデータを取得します。
    /// </summary>
    public void GetSkillData()
    {
        // Clearing first makes each call a full rebuild. Without it, Dictionary.Add would throw on
        // the second call when it met keys already present.
        AttackCommandDic.Clear();
        SpAttackCommandDic.Clear();

        var skillIDDic = ComboExtensions.GetSkillIDDic(UnitData);
        var skillRankDic = ComboExtensions.GetSkillRankDic(UnitData);

        // Outer keys come from the GetSkills result. Each inner dictionary is already keyed
        // uniquely, so after the clears above, none of the Add calls below can hit a duplicate
        // key.
        var skillDic = ComboExtensions.GetSkills(UnitData.unitDM.id, skillIDDic, skillRankDic);
        foreach (KeyValuePair<int, Dictionary<int, Skill>> item in skillDic)
        {
            foreach (KeyValuePair<int, Skill> skill in item.Value)
            {
                var active = false;
                // Only the last entry of the skill's command sequence decides the table. Command
                // must therefore hold at least one entry, or the index Count - 1 is -1.
                if (skill.Value.Command[skill.Value.Command.Count - 1] == Command.SpecialAttack)   // 奥義
                    active = true;
                else
                    active = false;
                if (active)
                {
                    // The inner dictionary is created the first time an outer key is seen and
                    // reused for every later skill under the same key.
                    if (SpAttackCommandDic.ContainsKey(item.Key))
                    {
                        SpAttackCommandDic[item.Key].Add(skill.Key, skill.Value);
                    }
                    else
                    {
                        var addItem = new Dictionary<int, Skill>();
                        addItem.Add(skill.Key, skill.Value);
                        SpAttackCommandDic.Add(item.Key, addItem);
                    }
                }
                else
                {
                    if (AttackCommandDic.ContainsKey(item.Key))
                    {
                        AttackCommandDic[item.Key].Add(skill.Key, skill.Value);
                    }
                    else
                    {
                        var addItem = new Dictionary<int, Skill>();
                        addItem.Add(skill.Key, skill.Value);
                        AttackCommandDic.Add(item.Key, addItem);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// スキルの次のランクを開放するのに必要なレベルを取得します。
    /// </summary>
    /// <returns>必要レベル（該当なしの場合は0）</returns>
	public int GetNeedLevel(int commandIndex, int rank)
    {
        // スキル開放Lvを取得
        var unitUnlockDicInfo = CacheManager.UnitUnlockMasterData[UnitData.unitDM.rarity.ToString()];  // スキル解放マスター            
        UnitUnlockDataModel unitUnlockDM = null;
        // Rows are scanned in the enumeration order of the master values, and the first row whose
        // column for this command index exceeds rank wins. For example, with command01 values 1,
        // 2, 3 at lv 10, 20, 30 and rank 1, the first row fails (1 > 1 is false) and the second
        // matches, so the method returns 20.
        foreach (var unlockDM in unitUnlockDicInfo.Values)
        {
            var freed = false;
            // Indexes 0 to 6 map to columns command01 to command07. Any other index leaves freed
            // false on every row.
            switch (commandIndex)
            {
                case 0:
                    if (unlockDM.command01 > rank)
                        freed = true;
                    break;
                case 1:
                    if (unlockDM.command02 > rank)
                        freed = true;
                    break;
                case 2:
                    if (unlockDM.command03 > rank)
                        freed = true;
                    break;
                case 3:
                    if (unlockDM.command04 > rank)
                        freed = true;
                    break;
                case 4:
                    if (unlockDM.command05 > rank)
                        freed = true;
                    break;
                case 5:
                    if (unlockDM.command06 > rank)
                        freed = true;
                    break;
                case 6:
                    if (unlockDM.command07 > rank)
                        freed = true;
                    break;

            }
            if (freed)
            {
                unitUnlockDM = unlockDM;
                break;
            }
        }
        // Returns 0 both when no row allows a rank above the given one and when commandIndex is
        // outside 0 to 6.
        if (unitUnlockDM == null) 
            return 0;

            return unitUnlockDM.lv;
    }

    /// <summary>
    /// Checks the cost of moving from rank to rank + 1. Each of the three rune slots whose id is
    /// nonzero requires the player's runeData to contain that rune with num at least the slot's
    /// value. If all three ids are 0, it returns true.
    /// </summary>
    public bool isUpgradeEnable(int id, int rank)
    {
        var skillUpDM = ComboExtensions.GetSkillUpgradeDataModel(id, rank + 1); // スキル強化マスター

        // With upgrade_rune_value1 = 5 and a held num of 4, the comparison 5 > 4 is true and the
        // method returns false. A held num of exactly 5 passes.
        if (skillUpDM.upgrade_rune1 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(skillUpDM.upgrade_rune1))
                return false;
            if (skillUpDM.upgrade_rune_value1 > Singleton<GameDataManager>.Instance.runeData.Data[skillUpDM.upgrade_rune1].num)
                return false;
        }
        if (skillUpDM.upgrade_rune2 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(skillUpDM.upgrade_rune2))
                return false;
            if (skillUpDM.upgrade_rune_value2 > Singleton<GameDataManager>.Instance.runeData.Data[skillUpDM.upgrade_rune2].num)
                return false;
        }
        if (skillUpDM.upgrade_rune3 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(skillUpDM.upgrade_rune3))
                return false;
            if (skillUpDM.upgrade_rune_value3 > Singleton<GameDataManager>.Instance.runeData.Data[skillUpDM.upgrade_rune3].num)
                return false;
        }
        return true;
    }
    
    /// <summary>
    /// スキルの最大ランクを取得する
    /// </summary>
    /// <returns>最大ランク</returns>
	public int GetSkillMaxRank(int commandIndex)
    {
        // Stays 0 when the rarity has no unlock rows or commandIndex is outside 0 to 6.
        var maxRank = 0;

        // スキル開放Lvを取得
        var unitUnlockDicInfo = CacheManager.UnitUnlockMasterData[UnitData.unitDM.rarity.ToString()];  // スキル解放マスター
        // Copying the values into a list lets the last row be picked by index. The cap is that
        // row's column for the command index, taken in the same enumeration order that
        // GetNeedLevel scans.
        var unitUnlockList = new List<UnitUnlockDataModel>(unitUnlockDicInfo.Values);
        if (unitUnlockList.Count > 0)
        {
            switch (commandIndex)
            {
                case 0:
                    maxRank = unitUnlockList[unitUnlockList.Count - 1].command01;
                    break;
                case 1:
                    maxRank = unitUnlockList[unitUnlockList.Count - 1].command02;
                    break;
                case 2:
                    maxRank = unitUnlockList[unitUnlockList.Count - 1].command03;
                    break;
                case 3:
                    maxRank = unitUnlockList[unitUnlockList.Count - 1].command04;
                    break;
                case 4:
                    maxRank = unitUnlockList[unitUnlockList.Count - 1].command05;
                    break;
                case 5:
                    maxRank = unitUnlockList[unitUnlockList.Count - 1].command06;
                    break;
                case 6:
                    maxRank = unitUnlockList[unitUnlockList.Count - 1].command07;
                    break;
            }
        }
        return maxRank;
    }
}
