/*
 * Keeps the data for one unit's detail screen and builds that screen's objects.
 * OtherUnitDetailData holds the shown unit (Data), its accessories, the request and response
 * callbacks, and references to UI pieces. From master tables in CacheManager it works out several
 * values: it splits equipped skills into normal and special commands and decides isSkillMax, finds
 * skill rank caps and required levels, checks rune stock for an upgrade, and totals Atk/HP/Agi
 * from ability and accessory enchants. OtherUnitDetailInstance creates and destroys prefab
 * instances and records each one in a field of CtrlObject. Its Destroy methods null that field,
 * and OnDestroy releases several of these instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Battle;

/// <summary>
/// ユニット詳細のパラメータクラス
/// </summary>
public class OtherUnitDetailData : MonoBehaviour
{

    //  ユニットボイス再生
    public CriAtomExPlayback? UnitVoice = new CriAtomExPlayback?();

    //  ユニットデータ情報
    public UserAccessoryData[] AccessoryData = new UserAccessoryData[2];
    public UnitDataModel      UnitData;

    /// <summary>
    /// GetSkillData, GetSkillIDList, GetSkillRanks, GetNeedLevel and GetUnitParameter all read this
    /// unit without a null check, so it must be assigned before any of them is called.
    /// </summary>
    public UserUnitData       Data;

    public UserWeaponData[]   MainWeaponData = new UserWeaponData[1];

    public UserWeaponData[]   SubWeaponData = new UserWeaponData[2];
    public PartyData CurrentPartyData;

    //  リクエストパラメータ
    public class Request
    {
        /// <summary>
        /// Only the unit dictionary and the party are set here. CurrentEditUnitIndex and both
        /// callbacks are assigned separately by whoever builds the request.
        /// </summary>
        public Request(Dictionary<long, UserUnitData> userUnit, PartyData currentEditParty)
        {
            this.userUnit = userUnit;
            this.CurrentEditParty = currentEditParty;
        }
        //  ユニットデータリスト
        public Dictionary<long , UserUnitData>       userUnit;

        public PartyData      CurrentEditParty;
        public int            CurrentEditUnitIndex          { get; set; }
        public Action<Response>                      ChangeCallback;
        public Action<Response>                      RemoveCallback;
    }
    public Request request;

    /// <summary>
    /// Passed to ChangeCallback or RemoveCallback. It pairs the originating request with the two
    /// unit records change and priv, which the code that fills it sets after construction.
    /// </summary>
    public class Response
    {
        public Response(Request request)
        {
            this.request = request;
        }
        public Request       request;
        public UserUnitData  change;
        public UserUnitData  priv;
    }

    //  武器と装着アクセか切り替わった場合発火
    public UnityEngine.Events.UnityAction<long>  AccessoryAction;

    //  黒フィルターを呼び出す
    public UnityEngine.Events.UnityAction        FadeAction;

    //  OtherCameraListにカメラを入れる
    public List<Camera>                          OtherCameraList = new List<Camera>();

    //  背景用
    public Image               BackGround;
    public SpriteRenderer      BackGroundSprite;
    public Texture2D           BgTex;
    public Button              BackButton;
    public Animator            BackButtonAnim;

    //  アクションを格納する
    public Action              BackButtonAction;

    //  マルチアビリティ更新用
    public Action       MaltiUnitUpdata;

    //  このクラスで使用するユニットの画像IDの一覧
    public List<int>    UnitSkinIds = new List<int>();

    //  スキルアイコンデータ生成用
    public bool               isSkillMax;
    public bool               IsMulti;
    public bool               IsMyUnit;
    public bool               IsChat;
    public bool               IsChatMyUnit;
    public bool               isNotOwnUnit;
    public bool               isMultiChange;
    public bool               isMultiAdd;
    public bool               isUnitList;
    public bool               isSkillUpGradeTuto;
    public bool               isUnitTop;
    public bool               isSoloMulti;
    /// <summary>
    /// Filled by GetSkillData. The outer key is the group key returned by GetSkills and the inner
    /// key is the skill's own key, so a group can hold several skills.
    /// </summary>
    public Dictionary<int, Dictionary<int, Skill>> AttackCommand = new Dictionary<int, Dictionary<int, Skill>>();
    public Dictionary<int, Dictionary<int, Skill>> SpAttackCommand = new Dictionary<int, Dictionary<int, Skill>>();
    /// <summary>
    /// スキルデータの取得
    /// </summary>
    public void GetSkillData()
    {
        // Both maps are cleared so each call rebuilds them from scratch. Without this, re-adding
        // the same skill key to an existing group would make Dictionary.Add throw.
        this.AttackCommand.Clear();
        this.SpAttackCommand.Clear();
        //装備しているスキルのID
        var _skillIDDic = Data.GetSkillIDDic();
        //装備しているスキルのランク
        var _skillRankDic = Data.GetSkillRankDic();

        //装備しているスキルのデータ
        var _skills = Data.unitDM.id.GetSkills(_skillIDDic, _skillRankDic);

        // Each skill goes to exactly one map, chosen by its last Command entry, and keeps the
        // group key it had in the GetSkills result.
        foreach (var skillProp in _skills)
        {
            foreach (var skill in skillProp.Value)
            {
                var isSpCommand = false;
                // This reads the final element, so a skill with an empty Command list gives index
                // -1 and throws ArgumentOutOfRangeException.
                if (skill.Value.Command[skill.Value.Command.Count - 1] == Command.SpecialAttack)
                {
                    isSpCommand = true;
                }
                else
                {
                    isSpCommand = false;
                }

                if (isSpCommand)
                {
                    if (this.SpAttackCommand.ContainsKey(skillProp.Key))
                    {
                        // Dictionary.Add throws if the same skill key appears twice within one
                        // group.
                        this.SpAttackCommand[skillProp.Key].Add(skill.Key, skill.Value);
                    }
                    else
                    {
                        var subDictionary = new Dictionary<int, Skill>();
                        subDictionary.Add(skill.Key, skill.Value);
                        this.SpAttackCommand.Add(skillProp.Key, subDictionary);
                    }
                }
                else
                {
                    if (this.AttackCommand.ContainsKey(skillProp.Key))
                    {
                        this.AttackCommand[skillProp.Key].Add(skill.Key, skill.Value);
                    }
                    else
                    {
                        var subDictionary = new Dictionary<int, Skill>();
                        subDictionary.Add(skill.Key, skill.Value);
                        this.AttackCommand.Add(skillProp.Key, subDictionary);
                    }
                }
            }
        }

        // isSkillMax becomes false, and the method returns at once, on the first command whose cap
        // exceeds its current rank. For example, a cap of 5 with a current rank of 3 stops the
        // scan.
        var _skillMaxFalg = false;
        foreach (var attack in this.AttackCommand)
        {
            foreach (var command in attack.Value)
            {
                // Index is used both for the master cap lookup and as the position in
                // Data.commandList, which holds the unit's current rank for that command slot.
                var _maxRank = GetSkillMaxRank(command.Value.Index, this.Data);
                if (_maxRank > Data.commandList[command.Value.Index])
                {
                    this.isSkillMax = false;
                    _skillMaxFalg = true;
                    return;
                }
            }
        }

        foreach (var attack in this.SpAttackCommand)
        {
            foreach (var command in attack.Value)
            {
                var _maxRank = GetSkillMaxRank(command.Value.Index, this.Data);
                if (_maxRank > Data.commandList[command.Value.Index])
                {
                    this.isSkillMax = false;
                    _skillMaxFalg = true;
                    return;
                }
            }
        }

        // Execution reaches here only when no command in either map was below its cap. That
        // includes the case of no skills at all, which also sets isSkillMax to true.
        if (!_skillMaxFalg)
        {
            this.isSkillMax = true;
        }
    }

    /// <summary>
    /// スキルの最大ランクを取得
    /// </summary>
    public int GetSkillMaxRank(int commandIndex, UserUnitData uud)
    {
        var rank = 0;
        // The unlock table is keyed by rarity. The last entry in Values enumeration order is
        // treated as the final stage, and its commandNN field gives the cap. Indexes 0 to 6 map to
        // command01 to command07. Any other index, or an empty table, returns 0.
        var unitUnlockList = CacheManager.UnitUnlockMasterData[uud.unitDM.rarity.ToString()];
        var _lastUnlockData = new List<UnitUnlockDataModel>(unitUnlockList.Values);

        if (_lastUnlockData.Count > 0)
        {
            switch (commandIndex)
            {
                case 0: rank = _lastUnlockData[_lastUnlockData.Count - 1].command01; break;
                case 1: rank = _lastUnlockData[_lastUnlockData.Count - 1].command02; break;
                case 2: rank = _lastUnlockData[_lastUnlockData.Count - 1].command03; break;
                case 3: rank = _lastUnlockData[_lastUnlockData.Count - 1].command04; break;
                case 4: rank = _lastUnlockData[_lastUnlockData.Count - 1].command05; break;
                case 5: rank = _lastUnlockData[_lastUnlockData.Count - 1].command06; break;
                case 6: rank = _lastUnlockData[_lastUnlockData.Count - 1].command07; break;
            }
        }
        return rank;
    }

    /// <summary>
    /// スキルのIDリストを取得する
    /// </summary>
    List<int> GetSkillIDList()
    {
        var ret = new List<int>();
        // For each slot i from 0, the method looks up the upgrade row by the slot's skill_id and
        // the current rank, then takes skill_evolve. A rank of 0 uses row "1", so an unlearned
        // slot still yields its base skill. Slot keys are expected to be "0" to "n-1", and
        // commandList must have at least as many entries.
        var unitCommandList = CacheManager.UnitCommandMasterData[this.Data.unitDM.id.ToString()];
        var commandList = Data.commandList;

        for (int i = 0; i < unitCommandList.Count; i++)
        {
            if (commandList[i] == 0)
            {
                var _skillId = CacheManager.SkillUpgradeMasterData[unitCommandList[i.ToString()].skill_id.ToString()]["1"].skill_evolve;
                ret.Add(_skillId);
            }
            else
            {
                var _skillId = CacheManager.SkillUpgradeMasterData[unitCommandList[i.ToString()].skill_id.ToString()][commandList[i].ToString()].skill_evolve;
                ret.Add(_skillId);
            }
        }

        return ret;
    }

    /// <summary>
    /// スキルのランクを取得する
    /// </summary>
    List<int> GetSkillRanks()
    {
        var ret = new List<int>();
        var unitCommandList = CacheManager.UnitCommandMasterData[this.Data.unitDM.id.ToString()];
        var commandList = Data.commandList;

        foreach (var command in unitCommandList)
        {
            // Keys are converted to int to index commandList. The result follows dictionary
            // enumeration order, not numeric slot order.
            var _index = command.Key.ToInt32();
            var _skillRank = commandList[_index];

            ret.Add(_skillRank);
        }

        return ret;
    }

    /// <summary>
    /// 指定されたスキルのアップグレードに必要なレベルを取得する
    /// </summary>
    public int GetNeedLevel(int commandIndex, int rank)
    {
        // Rows are scanned in enumeration order, and the first row whose cap for this command
        // exceeds rank decides the level. Example: rows with lv 10/cap 1, lv 20/cap 2 and lv
        // 30/cap 3, with rank 1, give 20.
        var unitUnlockList = CacheManager.UnitUnlockMasterData[this.Data.unitDM.rarity.ToString()];
        UnitUnlockDataModel _unitUnlock = null;

        foreach (var unitUnlock in unitUnlockList.Values)
        {
            var _flag = false;
            switch (commandIndex)
            {
                case 0:

                    if (unitUnlock.command01 > rank)
                    {
                        _flag = true;
                    }

                    break;

                case 1:

                    if (unitUnlock.command02 > rank)
                    {
                        _flag = true;
                    }

                    break;

                case 2:

                    if (unitUnlock.command03 > rank)
                    {
                        _flag = true;
                    }

                    break;

                case 3:

                    if (unitUnlock.command04 > rank)
                    {
                        _flag = true;
                    }

                    break;

                case 4:

                    if (unitUnlock.command05 > rank)
                    {
                        _flag = true;
                    }

                    break;

                case 5:

                    if (unitUnlock.command06 > rank)
                    {
                        _flag = true;
                    }

                    break;

                case 6:

                    if (unitUnlock.command07 > rank)
                    {
                        _flag = true;
                    }

                    break;
            }

            if (_flag)
            {
                _unitUnlock = unitUnlock;
                break;
            }
        }

        // No row allows a rank higher than the given one, or commandIndex was outside 0 to 6 so no
        // flag was ever set.
        if (_unitUnlock == null)
        {
            return 0;
        }

        return _unitUnlock.lv;
    }

    /// <summary>
    /// 指定されたスキルのアップグレードに必要なアイテムを所持しているかどうかを取得する
    /// </summary>
    public bool isUpgradeEnable(int id, int rank)
    {
        // The cost being checked is for reaching the next rank, hence rank + 1. Each of the three
        // rune slots is skipped when its id is 0. Otherwise the player must own that rune with at
        // least the required count. For example, a requirement of 5 against 3 owned returns false.
        var skillUpgrade = id.GetSkillUpgradeDataModel(rank + 1);

        //アイテム情報が存在するかどうか
        if (skillUpgrade.upgrade_rune1 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(skillUpgrade.upgrade_rune1))
            {
                return false;
            }

            if (skillUpgrade.upgrade_rune_value1 > Singleton<GameDataManager>.Instance.runeData.Data[skillUpgrade.upgrade_rune1].num)
            {
                return false;
            }
        }

        //アイテム情報が存在するかどうか
        if (skillUpgrade.upgrade_rune2 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(skillUpgrade.upgrade_rune2))
            {
                return false;
            }

            if (skillUpgrade.upgrade_rune_value2 > Singleton<GameDataManager>.Instance.runeData.Data[skillUpgrade.upgrade_rune2].num)
            {
                return false;
            }
        }

        //アイテム情報が存在するかどうか
        if (skillUpgrade.upgrade_rune3 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(skillUpgrade.upgrade_rune3))
            {
                return false;
            }

            if (skillUpgrade.upgrade_rune_value3 > Singleton<GameDataManager>.Instance.runeData.Data[skillUpgrade.upgrade_rune3].num)
            {
                return false;
            }
        }

        // Every used rune slot is both owned and stocked in sufficient number.
        return true;
    }

    /// <summary>
    /// ユニットパラメータ取得
    /// </summary>
    public UnitParameter GetUnitParameter()
    {
        // Starts from the base atk/hp/agi. enchant_id 1, 2 and 3 select Atk, HP and Agi.
        // enchant_value1 0 means a flat amount of enchant_value2. enchant_value1 1 means
        // enchant_value2 is a percentage of the base, and exactly 100 is ignored. Accessory slots
        // come from AccessoryData[0] and [1].
        var unit = Data;
        var accessoryData = AccessoryData;

        //　初期化
        var unitParameter = new UnitParameter();

        //　魔法IDを取得
        var magicIds = GetTraitIDs(unit, accessoryData);

        //  各ステータスの初期値取得
        unitParameter.Atk = unit.atk;
        unitParameter.HP = unit.hp;
        unitParameter.Agi = unit.agi;

        var increaseAtkRatioList = new List<int>();
        var increaseHpRatioList = new List<int>();
        var increaseAgiRatioList = new List<int>();

        var decreaseAtkRatioList = new List<int>();
        var decreaseHpRatioList = new List<int>();
        var decreaseAgiRatioList = new List<int>();

        var targetAtkValue = 0;
        var targetHpValue = 0;
        var targetAgiValue = 0;

        //　魔法の値を検索
        foreach (var magicId in magicIds)
        {
            // GetTraitIDs adds accessory magic slots without checking them, so a 0 there is
            // skipped instead of being looked up in EnchantMasterData.
            if (magicId == 0)
            {
                continue;
            }

            var enchant = CacheManager.EnchantMasterData[magicId.ToString()];

            //  ATKの場合は上下をチェックする
            if (enchant.enchant_id == 1)
            {
                if (enchant.enchant_value1 == 0)
                {
                    targetAtkValue += enchant.enchant_value2;
                }
                else if (enchant.enchant_value1 == 1)
                {
                    //  倍率が高い場合は乗算のリストに格納
                    if (100 < enchant.enchant_value2)
                    {
                        increaseAtkRatioList.Add(enchant.enchant_value2);
                    }
                    //  1未満の場合は減算のリストに格納
                    else if (enchant.enchant_value2 < 100)
                    {
                        decreaseAtkRatioList.Add(enchant.enchant_value2);
                    }
                }
            }
            //  HPの場合は上下をチェックする
            else if (enchant.enchant_id == 2)
            {
                if (enchant.enchant_value1 == 0)
                {
                    targetHpValue += enchant.enchant_value2;
                }
                else if (enchant.enchant_value1 == 1)
                {
                    //  倍率が高い場合は乗算のリストに格納
                    if (100 < enchant.enchant_value2)
                    {
                        increaseHpRatioList.Add(enchant.enchant_value2);
                    }
                    //  1未満の場合は減算のリストに格納
                    else if (enchant.enchant_value2 < 100)
                    {
                        decreaseHpRatioList.Add(enchant.enchant_value2);
                    }
                }
            }
            //  AGIの場合は上下をチェックする
            else if (enchant.enchant_id == 3)
            {
                if (enchant.enchant_value1 == 0)
                {
                    targetAgiValue += enchant.enchant_value2;
                }
                else if (enchant.enchant_value1 == 1)
                {
                    //  倍率が高い場合は乗算のリストに格納
                    if (100 < enchant.enchant_value2)
                    {
                        increaseAgiRatioList.Add(enchant.enchant_value2);
                    }
                    //  1未満の場合は減算のリストに格納
                    else if (enchant.enchant_value2 < 100)
                    {
                        decreaseAgiRatioList.Add(enchant.enchant_value2);
                    }
                }
            }
        }

        //  乗算のものから順に処理していく
        var _atkValue = 0f;
        // Each increase is a percentage of the base, not of the running total, and the sum is
        // truncated once. Example: base 200 with 150 and 120 adds 100 + 40 = 140.
        foreach (var ratio in increaseAtkRatioList)
        {
            _atkValue += unit.atk * (ratio - 100) * 0.01f;
        }

        unitParameter.Atk += (int)_atkValue;

        //  固定値を加算する
        unitParameter.Atk += targetAtkValue;
        //  減算のものを処理する
        foreach (var ratio in decreaseAtkRatioList)
        {
            // Decreases apply after increases and flat values, each one taken from the base and
            // truncated separately. Example: base 200, +150%, flat +10 and an 80% entry give 200 +
            // 100 + 10 - 40 = 270.
            unitParameter.Atk -= (int)(unit.atk - (unit.atk * ratio * 0.01f));
        }

        //  乗算のものから順に処理していく
        var _hpValue = 0f;
        foreach (var ratio in increaseHpRatioList)
        {
            _hpValue += unit.hp * (ratio - 100) * 0.01f;
        }

        unitParameter.HP += (int)_hpValue;

        //  固定値を加算する
        unitParameter.HP += targetHpValue;

        //  減算のものを処理する
        foreach (var ratio in decreaseHpRatioList)
        {
            unitParameter.HP -= (int)(unit.hp - (unit.hp * ratio * 0.01f));
        }

        //  乗算のものから順に処理していく
        var _agiValue = 0f;
        foreach (var ratio in increaseAgiRatioList)
        {
            _agiValue += unit.agi * (ratio - 100) * 0.01f;
        }

        unitParameter.Agi += (int)_agiValue;

        //  固定値を加算する
        unitParameter.Agi += targetAgiValue;

        //  減算のものを処理する
        foreach (var ratio in decreaseAgiRatioList)
        {
            unitParameter.Agi -= (int)(unit.agi - (unit.agi * ratio * 0.01f));
        }

        //  最終下限チェック
        if (unitParameter.Atk <= 0)
        {
            unitParameter.Atk = 1;
        }

        if (unitParameter.HP <= 0)
        {
            unitParameter.HP = 1;
        }

        if (unitParameter.Agi <= 0)
        {
            unitParameter.Agi = 1;
        }

        return unitParameter;
    }

    /// <summary>
    /// 魔法IDリストを取得する
    /// </summary>
    public List<int> GetTraitIDs(UserUnitData userUnit, UserAccessoryData[] userAccessory)
    {
        // The four ability slots count only when both the unit's unlock row and the unit master
        // have a non-zero value. Each such slot contributes every trait that GetAbilityTrait
        // returns.
        var ret = new List<int>();
        var uud = userUnit;

        //  ユニットの魔法Idを取得する
        var unlock = uud.GetUnitUnlock();

        //  ユニット
        if (unlock.ability01 != 0 && uud.unitDM.ability01 != 0)
        {
            ret.AddRange(uud.GetAbilityTrait(uud.unitDM.ability01));
        }

        if (unlock.ability02 != 0 && uud.unitDM.ability02 != 0)
        {
            ret.AddRange(uud.GetAbilityTrait(uud.unitDM.ability02));
        }

        if (unlock.ability03 != 0 && uud.unitDM.ability03 != 0)
        {
            ret.AddRange(uud.GetAbilityTrait(uud.unitDM.ability03));
        }

        if (unlock.ability04 != 0 && uud.unitDM.ability04 != 0)
        {
            ret.AddRange(uud.GetAbilityTrait(uud.unitDM.ability04));
        }

        //  アクセサリー
        if (0 < uud.accessories_id && userAccessory[0] != null)
        {
            var ua = userAccessory[0];

            if (1 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic1);
            }
            if (2 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic2);
            }
            if (3 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic3);
            }
            if (4 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic4);
            }
            if (5 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic5);
            }
        }

        //  アクセサリー2
        if (0 < uud.accessories_id_2 && userAccessory[1] != null)
        {
            var ua = userAccessory[1];

            if (1 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic1);
            }
            if (2 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic2);
            }
            if (3 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic3);
            }
            if (4 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic4);
            }
            if (5 <= ua.rank)
            {
                ret.Add(ua.accessoryDM.magic5);
            }
        }

        return ret;
    }
}

/// <summary>
/// ユニット詳細のオブジェクトクラス
/// </summary>
public class OtherUnitDetailInstance : MonoBehaviour
{
    /// <summary>
    /// Holds the prefabs (the …Pre fields) and the live instances. Every method here reads and
    /// writes it, including OnDestroy, so it must be assigned before the first call.
    /// </summary>
    public OtherUnitDetailObject CtrlObject;

    /// <summary>
    /// デストロイ
    /// </summary>
    public void OnDestroy()
    {
        // Releases the skill detail, camera, sight unit, back story, collider, ability popup and
        // effect list. UnitDetailMain, BreakLimit, VoiceMain, UnitLvUpCanvas and AccessoryMain are
        // released only through their own Destroy methods.
        DestroySkillDetail();
        DestroyUnitDetailCamera();
        DestroySightUnit();
        DestroyBackStory();
        DestroyUnitDetailCollider();
        DestroyAbilityPopup();
        DestroyEffectList();
    }

    /// <summary>
    /// コライダーを生成する
    /// </summary>
    public GameObject InstanceUnitDetailCollider()
    {
        // The previous collider is destroyed first, so only one exists at a time. This one is
        // parented to the GameUIManager canvas rather than RootObject.
        DestroyUnitDetailCollider();
        var unitDetailCollider = (GameObject)Instantiate(CtrlObject.UnitDetailColliderPre);
        unitDetailCollider.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(unitDetailCollider, Vector3.one);
        CtrlObject.UnitDetailCollider = unitDetailCollider;
        return unitDetailCollider;
    }

    /// <summary>
    /// コライダーを削除する
    /// </summary>
    public void DestroyUnitDetailCollider()
    {
        // The null check plus clearing the field make each Destroy method safe to call repeatedly,
        // including again from OnDestroy.
        if (CtrlObject.UnitDetailCollider == null)
        {
            return;
        }
        Destroy(CtrlObject.UnitDetailCollider);
        CtrlObject.UnitDetailCollider = null;
    }

    /// <summary>
    /// Unlike the collider, the previous camera is not destroyed here. Calling twice overwrites the
    /// field, and DestroyUnitDetailCamera then reaches only the latest camera. It has no parent, so
    /// the zero position is in world space.
    /// </summary>
    public GameObject InstanceUnitDetailCamera()
    {
        var unitDetailCamera = (GameObject)Instantiate(CtrlObject.UnitDetailCameraPre);
        unitDetailCamera.transform.localPosition = Vector3.zero;
        unitDetailCamera.transform.localScale = Vector3.one;
        CtrlObject.UnitDetailCamera = unitDetailCamera;
        return unitDetailCamera;
    }

    public void DestroyUnitDetailCamera()
    {
        if (CtrlObject.UnitDetailCamera == null)
        {
            return;
        }
        Destroy(CtrlObject.UnitDetailCamera);
        CtrlObject.UnitDetailCamera = null;
    }

    /// <summary>
    /// ユニット詳細画面を生成する
    /// </summary>
    public GameObject InstanceUnitDetailMain()
    {

        // Parented under RootObject. InstanceVoiceList later attaches to this object, so the main
        // screen must exist first.
        var unitDetailMain = (GameObject)Instantiate(CtrlObject.UnitDetailMainPre);
        unitDetailMain.transform.SetParent(CtrlObject.RootObject.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(unitDetailMain, Vector3.one);
        CtrlObject.UnitDetailMain = unitDetailMain;

        return unitDetailMain;
    }

    /// <summary>
    /// ユニット詳細画面を削除
    /// </summary>
    public void DestroyUnitDetailMain()
    {
        if (CtrlObject.UnitDetailMain == null)
        {
            return;
        }
        Destroy(CtrlObject.UnitDetailMain);
        CtrlObject.UnitDetailMain = null;
    }

    public void InstanceSightUnit()
    {
        // Spawned at the world origin with no rotation and no parent, outside the UI hierarchy.
        var unit = (GameObject)Instantiate(CtrlObject.SightUnitPre, Vector3.zero, Quaternion.identity);
        CtrlObject.SightUnit = unit;
    }

    public void DestroySightUnit()
    {
        if (CtrlObject.SightUnit == null)
        {
            return;
        }

        Destroy(CtrlObject.SightUnit);
        CtrlObject.SightUnit = null;
    }

    /// <summary>
    /// 裏ストーリー画面を生成する
    /// </summary>
    public void InstanceBackStory()
    {
        // Placed under PopupRootObject, as are the break limit screen, ability popup and accessory
        // screen.
        var backStory = (GameObject)Instantiate(CtrlObject.BackStoryPre);
        backStory.transform.SetParent(CtrlObject.PopupRootObject.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(backStory, Vector3.one);
        CtrlObject.BackStory = backStory;
    }

    /// <summary>
    /// 裏ストーリー画面を削除
    /// </summary>
    public void DestroyBackStory()
    {
        if (CtrlObject.BackStory == null)
        {
            return;
        }
        Destroy(CtrlObject.BackStory);
        CtrlObject.BackStory = null;
    }

    /// <summary>
    /// 限界突破画面を生成する
    /// </summary>
    public void InstanceBreakLimit()
    {
        var backStory = (GameObject)Instantiate(CtrlObject.BreakLimitPre);
        backStory.transform.SetParent(CtrlObject.PopupRootObject.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(backStory, Vector3.one);
        CtrlObject.BreakLimit = backStory;
    }

    /// <summary>
    /// 限界突破画面を削除
    /// </summary>
    public void DestroyBreakLimit()
    {
        if (CtrlObject.BreakLimit == null)
        {
            return;
        }
        Destroy(CtrlObject.BreakLimit);
        CtrlObject.BreakLimit = null;
    }

    /// <summary>
    ///ボイスリストを生成する
    /// </summary>
    public GameObject InstanceVoiceList()
    {
        var voiceList = (GameObject)Instantiate(CtrlObject.VoiceMainPre);
        // The voice list is a child of UnitDetailMain, so destroying the main screen destroys it
        // too. Unity's overloaded == null then lets DestroyVoiceList return early.
        voiceList.transform.SetParent(CtrlObject.UnitDetailMain.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(voiceList, Vector3.one);
        CtrlObject.VoiceMain = voiceList;
        return voiceList;
    }

    /// <summary>
    ///　ボイスリストを削除する
    /// </summary>
    public void DestroyVoiceList()
    {
        if (CtrlObject.VoiceMain == null)
        {
            return;
        }
        Destroy(CtrlObject.VoiceMain);
        CtrlObject.VoiceMain = null;
    }

    /// <summary>
    /// ステータス表示画面を生成する
    /// </summary>
    public GameObject InstanceUnitLvUp()
    {
        // Neither the level-up canvas nor the skill detail is given a parent, so both sit at the
        // scene root.
        var unitStatus = (GameObject)Instantiate(CtrlObject.UnitLvUpCanvasPre);
        CtrlObject.UnitLvUpCanvas = unitStatus;
        return unitStatus;
    }

    /// <summary>
    /// ステータス表示画面を削除する
    /// </summary>
    public void DestroyUnitLvUp()
    {
        if (CtrlObject.UnitLvUpCanvas == null)
        {
            return;
        }
        Destroy(CtrlObject.UnitLvUpCanvas);
        CtrlObject.UnitLvUpCanvas = null;
    }

    /// <summary>
    /// スキル詳細を生成する
    /// </summary>
    public GameObject InstanceSkillDetail()
    {
        var obj = (GameObject)Instantiate(CtrlObject.SkillDetailMainPre);
        CtrlObject.SkillDetailMain = obj;
        return obj;
    }

    /// <summary>
    /// スキル詳細を削除する
    /// </summary>
    public void DestroySkillDetail()
    {
        if (CtrlObject.SkillDetailMain == null)
        {
            return;
        }
        Destroy(CtrlObject.SkillDetailMain);
        CtrlObject.SkillDetailMain = null;
    }

    // 魔法アイコンの作成
    public GameObject InstanceEffectList()
    {
        // 一旦削除
        DestroyEffectList();

        // InstanceEffectList and InstanceStackList both store into EffectList and destroy whatever
        // is there first. Only one of the two lists exists at a time.
        var obj = (GameObject)Instantiate(CtrlObject.EffectListPre);
        obj.transform.SetParent(CtrlObject.RootObject.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        CtrlObject.EffectList = obj;
        return obj;
    }

    // スタック表示アイコン作成
    public GameObject InstanceStackList()
    {
        // 一旦削除
        DestroyEffectList();

        var obj = (GameObject)Instantiate(CtrlObject.StackListPre);
        obj.transform.SetParent(CtrlObject.RootObject.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        CtrlObject.EffectList = obj;
        return obj;
    }

    // スタックアイコンの生成
    public GameObject InstanceStackIcon(Transform parent)
    {
        // Stack icons are not recorded in CtrlObject. They go away only with the given parent or
        // by the caller's own Destroy.
        var obj = (GameObject)Instantiate(CtrlObject.StackIconPre);
        obj.transform.SetParent(parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        return obj;
    }

    // 魔法アイコンの削除
    public void DestroyEffectList()
    {
        if (CtrlObject.EffectList == null)
        {
            return;
        }
        Destroy(CtrlObject.EffectList);
        CtrlObject.EffectList = null;
    }

    /// <summary>
    /// アビリティ詳細を生成する
    /// </summary>
    public GameObject InstanceAbilityPopup()
    {
        var abilityDetail = (GameObject)Instantiate(CtrlObject.AbilityPopupPre);
        abilityDetail.transform.SetParent(CtrlObject.PopupRootObject.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(abilityDetail, Vector3.one);
        CtrlObject.AbilityPopup = abilityDetail;
        return abilityDetail;
    }

    /// <summary>
    /// アビリティ詳細を削除する
    /// </summary>
    public void DestroyAbilityPopup()
    {
        if (CtrlObject.AbilityPopup == null)
        {
            return;
        }
        Destroy(CtrlObject.AbilityPopup);
        CtrlObject.AbilityPopup = null;
    }

    /// <summary>
    /// アクセサリー画面を生成する
    /// </summary>
    public void InstanceAccessoryMain()
    {
        // If an accessory screen already exists the call does nothing, whereas the other popup
        // creators add a new instance and overwrite their field.
        if (CtrlObject.AccessoryMain != null)
        {
            return;
        }
        var accessory = (GameObject)Instantiate(CtrlObject.AccessoryMainPre);
        accessory.transform.SetParent(CtrlObject.PopupRootObject.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(accessory, Vector3.one);
        CtrlObject.AccessoryMain = accessory;
    }

    /// <summary>
    /// アクセサリー画面を削除
    /// </summary>
    public void DestroyAccessoryMain()
    {
        if (CtrlObject.AccessoryMain == null)
        {
            return;
        }
        Destroy(CtrlObject.AccessoryMain);
        CtrlObject.AccessoryMain = null;
    }

}
