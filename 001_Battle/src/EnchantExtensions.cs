/*
 * Builds the list of enchantment entries shown for a unit and turns enchantment master rows into
 * Japanese display text. GetUnitEnchantList collects enchantment IDs from traits, abilities,
 * accessories, weapons and stack effects, taken either from the player's stored equipment or from
 * arrays passed in. A private overload then groups rows by an effect key and a target-and-trigger
 * key, sums each group into one UnitEnchantDetail, hides weaker duplicates and sorts the result.
 * SetEnchantData runs each row through the value, sign and text helpers, and range checks
 * throughout depend on the numeric order of the enums.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class EnchantExtensions
{
    #region 対象エンチャント
    /// <summary>endchant_target_id
    /// 攻撃や必殺等のスキルの敵から被ダメージが軽減される効果で、対象を切り分ける
    /// </summary>
    public enum EnchantTarget
    {
        /// <summary>
        /// Stored as enchant_target_id. GetTargetAndTriggerKey adds it as the ones digit of the
        /// trigger key, so these six values (0 to 5) never carry into the requirement_id*10 part.
        /// </summary>
        Me,                 // 使用者
        Hit,                // ヒットした相手
        Allies,             // 味方
        Enemies,            // 敵
        AlliesInAreaShield, // エリアシールドの範囲内の味方
        EnemyInAreaShield   // エリアシールドの範囲内の敵
    }
    #endregion

    #region 発動条件エンチャント
    /// <summary>requirement_id
    /// エンチャントの発動条件
    /// </summary>
    public enum EnchantTrigger
    {
        // Page1
        /// <summary>
        /// 常に
        /// </summary>
        Always,
        /// <summary>
        /// [requirement_value1]の体力%以上
        /// </summary>
        HpOver,
        /// <summary>
        /// [requirement_value1]の体力%以下
        /// </summary>
        HpFewer,
        /// <summary>
        /// ボスがBREAKした時
        /// </summary>
        BossBreak,
        /// <summary>
        /// [requirement_value1]のコンボ以上
        /// </summary>
        ComboOver,
        /// <summary>
        /// [requirement_value1]のコンボ以下
        /// </summary>
        ComboFewer,
        /// <summary>
        /// フェンサーの特殊
        /// </summary>
        CastKiriage,
        /// <summary>
        /// ローグの特殊
        /// </summary>
        CastDodge,
        /// <summary>
        /// 回避に成功した時
        /// </summary>
        SuccessDodge,
        /// <summary>
        /// ウォーリアーの特殊
        /// </summary>
        CastTornado,
        /// <summary>
        /// バーサーカーの特殊
        /// </summary>
        CastBerserk,
        /// <summary>
        /// ディフェンダーの特殊
        /// </summary>
        CastAreaShield,
        /// <summary>
        /// ランサーの特殊
        /// </summary>
        CastTaunt,
        /// <summary>
        /// アーチャーの特殊
        /// </summary>
        CastSnipe,
        /// <summary>
        /// レンジャーの特殊
        /// </summary>
        CastFootholdTrap,
        /// <summary>
        /// 特殊「トラップ」の効果がヒットした時
        /// </summary>
        HitFootholdTrap,
        /// <summary>
        /// マジシャンの特殊
        /// </summary>
        CastConcentrate,
        /// <summary>
        /// クレリックの特殊
        /// </summary>
        CastTargetHeal,

        // Page2
        /// <summary>
        /// [敵を倒した時
        /// </summary>
        KillEnemy,
        /// <summary>
        /// クレリックの特殊の効果がヒットした時
        /// </summary>
        HitTargetHeal,
        /// <summary>
        /// ウォーリアーの特殊の効果がヒットした時
        /// </summary>
        HitTornado,
        /// <summary>
        /// ランサーの特殊の効果がヒットした時
        /// </summary>
        HitTaunt,
        /// <summary>
        /// アーチャーの特殊発動中
        /// </summary>
        ActivatingSnipe,
        /// <summary>
        /// アーチャーの特殊を解除した時
        /// </summary>
        CancelSnipe,
        /// <summary>
        /// 戦闘開始時
        /// </summary>
        WaveFirst,
        /// <summary>
        /// 各WAVE開始時
        /// </summary>
        WaveStart,
        /// <summary>
        /// BOSSのwave開始時
        /// </summary>
        BossWave,

        // Page3
        /// <summary>
        /// [requirement_value1]の体力%以上になった時
        /// </summary>
        HpOverJustOnce,
        /// <summary>
        /// [requirement_value1]の体力%以下になった時
        /// </summary>
        HpFewerJustOnce,
        /// <summary>
        /// [requirement_value1]のコンボ以上になった時
        /// </summary>
        ComboOverJustOnce,
        /// <summary>
        /// [requirement_value1]のコンボ以下になった時
        /// </summary>
        ComboFewerJustOnce,
        /// <summary>
        /// [requirement_value1]の敵に対して
        /// </summary>
        SpecificMonster,
        /// <summary>
        /// [requirement_value1]の種別の敵に対して
        /// </summary>
        SpecificMonsterType,
        /// <summary>
        /// [requirement_value1]の属性の攻撃を使う敵に対して
        /// </summary>
        SpecificUseElement,
        /// <summary>
        /// [requirement_value1]の状態異常を使う敵に対して
        /// </summary>
        SpecificUseDebuff,
        /// <summary>
        /// [requirement_value1]の属性が弱のの敵に対して
        /// </summary>
        SpecificWeakElement,
        /// <summary>
        /// [requirement_value1]の状態異常状態の敵に対して
        /// </summary>
        SpecificDebuff,
        /// <summary>
        /// 怒り状態の敵に対して
        /// </summary>
        SpecificRageEnemy,
        /// <summary>
        /// BREAK状態のBOSS敵に対して
        /// </summary>
        SpecificBreakBoss,
        /// <summary>
        /// BREAK状態ではないBOSS敵に対して
        /// </summary>
        SpecificNotBreakBoss
    }
    #endregion

    /// <summary>
    /// コマンド（全てのスキル
    /// </summary>
    public enum EnchantCommand
    {
        /// <summary>
        /// Negative members are group selections and 0 to 6 are single commands. GetKey treats a
        /// negative enchant_value1 as Abs(value)*1000, so All (-1) adds 1000 and Atk (-2) adds
        /// 2000, while command3 adds 300.
        /// </summary>
        All = -1,
        Atk = -2,
        SpecialAtk = -3,
        JobAction = -4,
        /// <summary>通常攻撃1段目</summary>
        command0 = 0,
        /// <summary>通常攻撃2段目</summary>
        command1 = 1,
        /// <summary>通常攻撃3段目</summary>
        command2 = 2,
        /// <summary>必殺技</summary>
        command3 = 3,
        /// <summary>必殺技（追撃1段目</summary>
        command4 = 4,
        /// <summary>必殺技（追撃2段目</summary>
        command5 = 5,
        /// <summary>必殺技（追撃3段目</summary>
        command6 = 6,
    }

    /// <summary>
    /// 行動
    /// </summary>
    public enum EnchantAction
    {
        /// <summary>
        /// Read from enchant_value1 of the Cancel* and FlipAction types. GetActionName and
        /// GetActionNameFlipCancel turn it into a label; FlipAction shows "エラー" for the
        /// movement-only members.
        /// </summary>
        None,
        Move,
        Atk,
        SpecialAtk,
        JobAction,
        Step,
        Backstep,
        Ult,
        AtkOtherThanUlt,
        AllAtk,
        StepOrBackStep,
        All
    }

    /// <summary>
    /// Read from enchant_value3 of CooldownReduced rows. GetKey adds value3*100, so each command
    /// group gets its own aggregate, and GetCDCommandName names it.
    /// </summary>
    public enum EnchantCDCommand
    {
        SpAtkAndJobAction,
        SpecialAtk,
        JobAction
    }

    /// <summary>
    /// エンチャントの内容
    /// </summary>
    public enum EnchantType
    {
        /// <summary>
        /// The numeric order of these members carries behavior. Methods test ranges such as
        /// AffectingAtk..AffectingBreakValue and compare against raw numbers: 38 is Gain, the first
        /// type that needs trigger and target text, and 41 is GetBuff. Inserting or reordering
        /// members shifts every one of those checks.
        /// </summary>
        None,

        // 対応する...value1,2,3 / それぞれ何を表しているのか
        AffectingAtk,                       // 攻撃, enchant_value2: 上昇率
        AffectingHp,                        // HP, enchant_value2: 上昇率
        AffectingAgi,                       // 素早さ, enchant_value2: 上昇率
        AffectingKnockbackResist,           // ノックバック耐性, enchant_value2: 上昇率
        AffectingStatusAilmentResist,       // 状態異常耐性, enchant_value1: 属性, enchant_value3: 上昇率
        AffectingElementAtk,                // 属性攻撃力, enchant_value1: 属性, enchant_value3: 上昇率
        AffectingElementResist,             // 属性耐性, enchant_value1: 属性, enchant_value3: 上昇率
        AffectingBreakValue,                // ブレイク値, enchant_value1: 攻撃, enchant_value3: 上昇率(100%)
        AffectingRecast,                    // リキャストタイム, enchant_value1: 攻撃, enchant_value3: 軽減率(0.1 = 3f)
        AffectingCastTime,                  // キャストタイム, enchant_value1: 攻撃, enchant_valeu3: 軽減率(0.1 = 3f)
        AffectingChargeTime,                // 溜め時間, enchant_value1: 攻撃, enchant_valeu3: 軽減率(0.1 = 3f)
        AffectingHeal,                      // 回復量, enchant_value1: 上昇率
        AffectingBuffValue,                 // バフ効果, enchant_value1: 攻撃, enchant_value2: 上昇率
        AffectingBuffTime,                  // バフ効果時間, enchant_value1: 攻撃, enchant_value2: 上昇秒数
        AffectingHateValue,                 // 敵視値, enchant_value1: 攻撃, enchant_value2: 上昇率
        AffectingStatusAilmentStack,        // 状態異常蓄積値, enchant_value1: 属性, enchant_value2: 上昇率
        AffectingUltGauge,                  // 奥義ゲージ, enchant_value1: 上昇率
        AffectingHpRestore,                 // 被回復量, enchant_value1: 上昇率
        CancelAtk,                          // 通常攻撃キャンセル, enchant_value1: 行動
        CancelSpecialAtk,                   // 必殺キャンセル, enchant_value1: 行動
        CancelJobSkill,                     // 職業キャンセル, enchant_value1: 行動
        CancelBackstep,                     // バックステップキャンセル, enchant_value1: 行動
        CancelCast,                         // 詠唱キャンセル, enchant_value1: 行動
        CancelCharge,                       // 溜めキャンセル, enchant_value1: 行動
        FlipAction,                         // 方向転換, enchant_value1: 行動
        CancelSpecialAtkAtAtkOnce,          // コンボ繋ぎ中限定での必殺キャンセル
        Kiriage,                            // フェンサーの特殊, enchant_value1: 上昇率
        Dodge,                              // ローグの特殊, enchant_value1: 上昇秒数
        Tornado,                            // ウォーリアーの特殊, enchant_value1: 上昇率
        Berserk,                            // バーサーカーの特殊, enchant_value1: 上昇率
        AreaShield,                         // ディフェンサーの特殊, enchant_value1: 軽減率
        Taunt,                              // ランサーの特殊, enchant_value1: 上昇率
        Snipe,                              // アーチャーの特殊, enchant_value1: 上昇率
        FootholdTrap,                       // レンジャーの特殊, enchant_value1: 上昇率
        Concentrate,                        // マジシャンの特殊, enchanet_value1: 上昇秒数
        TargetHeal,                         // クレリックの特殊, enchant_value1: 上昇率
        ExpBonus,                           // 獲得EXP・SC, enchant_value1: 上昇率

        /// <summary>
        /// Gain is the first type numbered 38. IsAlways, IsNecessaryTriggerAndTarget and
        /// GetTargetAndTriggerKey all treat ids at or above it as conditional and targeted.
        /// </summary>
        Gain,                               // UnitBonusExtensions参照, enchant_value1: 回復対象, enchant_value2: 上昇率
        UltCharge,                          // 奥義ゲージ付与, enchant_value2: 上昇率
        CooldownReduced,                    // クールタイム減少, enchant_value2: 減少値(3f = 0.1)
        GetBuff,                            // バフ, enchant_value1: 種別, enchant_value2: 上昇率, enchant_value3: 継続時間
        GetDebuff,                          // デバフ, enchant_value1: 種別, enchant_value3: 継続時間

        // Page 4
        //--対象ダメージアップ系
        /// <summary>
        /// 対象限定の与ダメNアップ系
        /// enchant_value1: O(上,1(下), enchant_value2: 攻撃単体(C_ID)
        /// </summary>
        SpecificAffectingDamage,
        /// <summary>
        /// 対象限定のBREAK削り能力N上げ下げ系
        /// enchant_value1: O(上,1(下), enchant_value2: 攻撃単体(C_ID)
        /// </summary>
        SpecificAffectingBreak,
        /// <summary>
        /// 対象限定の被ダメージN軽減系
        /// enchant_value1: 上げ下げ(今回の場合＋→－)
        /// </summary>
        SpecificAffectingDamageCut,
        /// <summary>
        /// 対象限定の敵視N上げ下げ系
        /// </summary>
        SpecificAffectingHate,

        //--ギミックキラー系
        /// <summary>
        /// ギミックキラー系, enchant_value1: 0(もっちゃん→守護者
        /// </summary>
        GimmickKiller,

        //--総合力上昇系
        ComprehensiveUPElement,         // 総合力アップ(属性), enchant_value1: 対象属性
        ComprehensiveUpStory,           // 総合力アップ(ストーリー), enchant_value1: 対象上昇値, enchant_value2: 対象エリア, enchant_value3: 対象バトルステップ
        ComprehensiveUpEvent,           // 総合力アップ(イベント), enchant_value1: 対象上昇値, enchant_value2: 対象イベント, enchant_value3: 対象マルチクエスト
        ComprehensiveUpMulti,           // 総合力アップ(マルチ), enchant_value1: 対象上昇値, enchant_value2: 対象難易度, enchant_value3: 対象クエスト
        ComprehensiveUpTower,           // 総合力アップ(塔), enchant_value1: 対象上昇値, enchant_value2: 対象階層, enchant_value3: 対象ガチャID
        ComprehensiveUpdimension,       // 総合力アップ(次元), enchant_value1: 対象上昇値, enchant_value2: 対象クエスト群, enchant_value3: 対象クエスト

        //--スタック増加系
        StackUP,         // スタック増加, value1:スタックテーブルのID, value2:スタック数
    }

    #region ユニットのエンチャントリストを取得する
    /// <summary>
    /// ユニットのエンチャントリストを取得する
    /// </summary>
    /// <param name="unitData"></param>
    /// <returns></returns>
    public static List<UnitEnchantDetail> GetUnitEnchantList
        (UserUnitData unitData, UserAccessoryData[] accessoryData = null, UserWeaponData[] mainWeaponData = null, UserWeaponData[] subWeaponData = null, bool isOther = false)
    {
        List<UnitEnchantDetail> retList = new List<UnitEnchantDetail>();

        // Only the IDs in traits become entries in the final list. The four from* lists are used
        // only afterwards, to mark in GrantTriggerFlags which sources granted each ID.
        List<int> traits = new List<int>();
        List<int> fromAbilityIDs = new List<int>();
        List<int> fromAccessoryIDs = new List<int>();
        List<int> fromWeaponIDs = new List<int>();
        List<int> fromStackIDs = new List<int>();

        // One IDAndRank variable is refilled for every accessory and weapon before each Add.
        ComboExtensions.IDAndRank data = new ComboExtensions.IDAndRank();
        List<ComboExtensions.IDAndRank> accessoryDataList = new List<ComboExtensions.IDAndRank>();
        List<ComboExtensions.IDAndRank> weaponDataList = new List<ComboExtensions.IDAndRank>();

        // A stored unit (non-zero id) that is not flagged isOther reads its equipment from
        // GameDataManager. Any other call uses the arrays passed in, which may be null or contain
        // null slots.
        if (unitData.id != 0 && !isOther)
        {
            #region 使用状態(UserUnitDataと挙動が若干違う
            // 隊長スキルで上がるエンチャントを含んでいる(enchant_id == 1に限るのなら関係ない？
            traits = ComboExtensions.GetTraitIDs(unitData.unitDM.id, true);

            // エンチャントスキルとアビリティスキルは独自取得

            // アクセサリー
            if (unitData.accessories_id > 0)
            {
                // accessories_id and accessories_id_2 are user-owned accessory keys; a value of 0
                // or below means the slot is empty and is skipped.
                var info = Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id];

                data.id = info.accessory_id;
                data.rank = info.rank;

                accessoryDataList.Add(data);
            }
            if (unitData.accessories_id_2 > 0)
            {
                var info = Singleton<GameDataManager>.Instance.userAccessoryData.Data[unitData.accessories_id_2];

                data.id = info.accessory_id;
                data.rank = info.rank;

                accessoryDataList.Add(data);
            }

            // メイン武器
            for (int i = 0; i < unitData.main_weapon_ids.Length; ++i)
            {
                if (unitData.main_weapon_ids[i] > 0)
                {
                    // Only slots with a positive weapon key are looked up, and the weapon's
                    // upgrade_rank serves as the rank used later by GetWeaponSubSkillEnchantIDs.
                    var info = Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.main_weapon_ids[i]];

                    data.id = info.weapon_id;
                    data.rank = info.upgrade_rank;

                    weaponDataList.Add(data);
                }
            }

            // サブ武器
            for (int i = 0; i < unitData.sub_weapon_ids.Length; ++i)
            {
                if (unitData.sub_weapon_ids[i] > 0)
                {
                    var info = Singleton<GameDataManager>.Instance.userWeaponData.Data[unitData.sub_weapon_ids[i]];

                    data.id = info.weapon_id;
                    data.rank = info.upgrade_rank;

                    weaponDataList.Add(data);
                }
            }

            //得られているスタック効果を取得する
            ComboExtensions.StackAbilityData abilityStackData = ComboExtensions.GetStackAbility(unitData);
            //スタック獲得効果の取得
            ComboExtensions.ReflectStackUpEnchant(abilityStackData, ComboExtensions.GetStackUpEnchantIDs(ComboExtensions.GetTraitIDs(unitData.unitDM.id, false)));
            //歯抜けのリストから使うIDだけを取得しなおす
            List<ComboExtensions.StackAbility> abilityList = abilityStackData.GetDataList();
            // GetDataList can return entries for stack effects the unit does not hold. Only
            // entries with an abilityDM contribute, and each of their three ability slots is added
            // when non-zero, so one stack effect can give up to three IDs.
            for (int i = 0; i < abilityList.Count; i++)
            {
                //分かりにくいですが、abilityDM=nullは所持していないスタック効果と言うことです
                if (abilityList[i].abilityDM != null)
                {
                    if(abilityList[i].abilityDM.ability1 != 0)
                        fromStackIDs.Add(abilityList[i].abilityDM.ability1);
                    if (abilityList[i].abilityDM.ability2 != 0)
                        fromStackIDs.Add(abilityList[i].abilityDM.ability2);
                    if (abilityList[i].abilityDM.ability3 != 0)
                        fromStackIDs.Add(abilityList[i].abilityDM.ability3);
                }
            }
            #endregion
        }
        else
        {
            #region 非使用状態(編成画面やボスクエ前画面など
            // Same trait lookup as the stored path, but built from the passed arrays, so a loadout
            // being edited can be shown before it is saved.
            traits = ComboExtensions.GetTraitIDs(unitData, accessoryData, mainWeaponData, subWeaponData, true);

            #region アクセサリーパーツ
            // A null array means no accessories are considered; null elements are skipped one by
            // one.
            if (accessoryData != null)
            {
                for (int i = 0; i < accessoryData.Length; ++i)
                {
                    // 未所持スロットを飛ばす
                    if (accessoryData[i] == null) continue;

                    data.id = accessoryData[i].accessory_id;
                    data.rank = accessoryData[i].rank;

                    accessoryDataList.Add(data);
                }
            }
            #endregion

            #region 武器パーツ
            // メイン武器
            if (mainWeaponData != null)
            {
                for (int i = 0; i < mainWeaponData.Length; ++i)
                {
                    // 未所持スロットを飛ばす
                    if (mainWeaponData[i] == null) continue;
                    // Unlike accessories, weapon slots also need a positive weapon_id, so a
                    // placeholder weapon object with id 0 adds nothing.
                    if (mainWeaponData[i].weapon_id <= 0) continue;

                    data.id = mainWeaponData[i].weapon_id;
                    data.rank = mainWeaponData[i].upgrade_rank;

                    weaponDataList.Add(data);
                }
            }

            // サブ武器
            if (subWeaponData != null)
            {
                for (int i = 0; i < subWeaponData.Length; ++i)
                {
                    // 未所持スロットを飛ばす
                    if (subWeaponData[i] == null) continue;
                    if (subWeaponData[i].weapon_id <= 0) continue;

                    data.id = subWeaponData[i].weapon_id;
                    data.rank = subWeaponData[i].upgrade_rank;

                    weaponDataList.Add(data);
                }
            }
            #endregion

            //得られているスタック効果を取得する
            ComboExtensions.StackAbilityData abilityStackData = ComboExtensions.GetStackAbility(unitData, mainWeaponData, subWeaponData);
            //スタック獲得効果の取得
            ComboExtensions.ReflectStackUpEnchant(abilityStackData, ComboExtensions.GetStackUpEnchantIDs(ComboExtensions.GetTraitIDs(unitData, accessoryData, mainWeaponData, subWeaponData, false)));
            //歯抜けのリストから使うIDだけを取得しなおす
            List<ComboExtensions.StackAbility> abilityList = abilityStackData.GetDataList();
            // Mirrors the stored-path loop: only held stack effects (non-null abilityDM) add their
            // non-zero ability IDs.
            for (int i = 0; i < abilityList.Count; i++)
            {
                //分かりにくいですが、abilityDM=nullは所持していないスタック効果と言うことです
                if (abilityList[i].abilityDM != null)
                {
                    if (abilityList[i].abilityDM.ability1 != 0)
                        fromStackIDs.Add(abilityList[i].abilityDM.ability1);
                    if (abilityList[i].abilityDM.ability2 != 0)
                        fromStackIDs.Add(abilityList[i].abilityDM.ability2);
                    if (abilityList[i].abilityDM.ability3 != 0)
                        fromStackIDs.Add(abilityList[i].abilityDM.ability3);
                }
            }
            #endregion
        }


        #region アビリティスキル
        // Lv1限定
        // ---使用状態か非使用状態でパラメータが取り回せるので、UnitExtensionと同様に使用状態での取得を主とする---
        ComboExtensions.GetUnitAbilityEnchantIDs
            (fromAbilityIDs, unitData.unitDM, unitData.level, unitData.awake);
        #endregion

        #region アクセサリースキル
        // Each accessory's ID and rank decide which magic IDs are appended to fromAccessoryIDs;
        // the list is shared across iterations, so duplicates from two accessories both remain.
        for (int i = 0; i < accessoryDataList.Count; ++i)
        {
            ComboExtensions.GetAccessoryMagicIDs
                (fromAccessoryIDs, accessoryDataList[i].id, accessoryDataList[i].rank);
        }
        #endregion

        #region ウエポンスキル
        for (int i = 0; i < weaponDataList.Count; ++i)
        {
            // Weapon sub-skill IDs for main and sub weapons go into one list, since weaponDataList
            // already merges both slot kinds.
            ComboExtensions.GetWeaponSubSkillEnchantIDs
                (fromWeaponIDs, weaponDataList[i].id, weaponDataList[i].rank);
        }
        #endregion



        // retList is replaced here by the aggregated, sorted list, so the list created at the top
        // of the method is never returned.
        retList = GetUnitEnchantList(traits, fromAbilityIDs, fromAccessoryIDs, fromWeaponIDs, fromStackIDs);
        // Runs after aggregation because SetEnchantData always sets IsMatchElement to true; this
        // pass corrects it for elemental attack entries.
        SetMatchElement(retList, unitData); // HOTFIX
        return retList;
    }
    /// <summary>
    /// typeごとにエンチャント効果を精算してリストに格納する
    /// </summary>
    /// <param name="EnchanIDs">隊長スキル</param>
    /// <param name="abilityEnchanIDs">アビリティスキル</param>
    /// <param name="accesoryEnchanIDs">アクセサリースキル</param>
    /// <param name="weaponEnchanIDs">ウエポンスキル</param>
    /// <param name="stackEnchanIDs">スタック効果</param>
    /// <returns></returns>
    private static List<UnitEnchantDetail> GetUnitEnchantList
        (List<int> EnchanIDs, List<int> abilityEnchanIDs, List<int> accesoryEnchanIDs, List<int> weaponEnchanIDs, List<int> stackEnchanIDs)
    {
        // Outer key comes from GetKey (effect type plus its distinguishing value), inner key from
        // GetTargetAndTriggerKey. Rows with equal keys at both levels are merged into one
        // UnitEnchantDetail.
        Dictionary<int, Dictionary<int, UnitEnchantDetail>> setUpDic = new Dictionary<int, Dictionary<int, UnitEnchantDetail>>();
        List<UnitEnchantDetail> retList = new List<UnitEnchantDetail>();

        #region 各効果ごとに合算してリストに格納する
        EnchantMasterDataModel enchantData = null;
        int key = 0;
        int TargetAndTrigegerKey = 0;
        bool isDisable = false;
        // isDisable is reset per row and set by CheckHigherTrigger and CheckHigherEnchant, which
        // can also mark existing entries hidden as a side effect. The row is then stored with that
        // flag.
        foreach (int id in EnchanIDs)
        {
            // The master table is keyed by the ID's string form, so each ID in EnchanIDs must
            // exist there.
            enchantData = CacheManager.EnchantMasterData[id.ToString()];

            // Example: an AffectingElementAtk row (6) with enchant_value1 1 and flat values gives
            // key 106, and a percent row with value2 1 gives -106. The two therefore sum
            // separately.
            key = GetKey(enchantData);
            TargetAndTrigegerKey = GetTargetAndTriggerKey(enchantData);
            isDisable = false;

            // A new outer key gets an inner dictionary already holding an empty detail for this
            // trigger key. The trigger comparison is skipped, since nothing else exists under that
            // effect yet.
            if (!setUpDic.ContainsKey(key))
            {
                Dictionary<int, UnitEnchantDetail> data = new Dictionary<int, UnitEnchantDetail>();
                data.Add(TargetAndTrigegerKey, new UnitEnchantDetail());

                setUpDic.Add(key, data);
            }
            else
            {
                // Only an already-known effect key can have sibling entries with other HP or combo
                // thresholds to compare against.
                CheckHigherTrigger(enchantData, setUpDic[key], ref isDisable);
            }

            // A new trigger key under an existing effect starts a fresh detail. An existing one
            // accumulates in SetEnchantData.
            if (!setUpDic[key].ContainsKey(TargetAndTrigegerKey))
            {
                setUpDic[key].Add(TargetAndTrigegerKey, new UnitEnchantDetail());
            }
            else if (enchantData.enchant_id == (int)EnchantType.GimmickKiller && enchantData.enchant_value3 <= setUpDic[key][TargetAndTrigegerKey].TotalEnchantValue)
            {
                // A GimmickKiller row whose value3 does not exceed the total already stored for
                // the same keys is dropped entirely, so repeated copies never raise or relabel it.
                continue;
            }

            // Runs for every row, including the first of a key. It looks across all effect keys
            // for the same trigger key, so buffs and debuffs whose GetKey differs can still be
            // compared.
            CheckHigherEnchant(enchantData, TargetAndTrigegerKey, setUpDic, ref isDisable);

            // The detail is written back into the dictionary so that the accumulated total, text
            // and source list carry over to the next row with the same keys.
            setUpDic[key][TargetAndTrigegerKey] = SetEnchantData(setUpDic[key][TargetAndTrigegerKey], enchantData, abilityEnchanIDs, accesoryEnchanIDs, weaponEnchanIDs, stackEnchanIDs, isDisable);
        }
        #endregion

        #region Dicの値のみを格納する
        // Each inner dictionary contributes all its details, so one effect can yield several
        // entries, one per distinct target and trigger.
        foreach (Dictionary<int, UnitEnchantDetail> data in setUpDic.Values)
        {
            retList.AddRange(new List<UnitEnchantDetail>(data.Values));
        }
        #endregion

        #region ソートする
        // List.Sort is not stable, so entries that EnchantSort ranks equal have no guaranteed
        // relative order.
        retList.Sort(EnchantSort);
        #endregion

        setUpDic.Clear();
        return retList;
    }
    #endregion

    #region private method
    /// <summary>
    /// エンチャント値をデータに設定する
    /// </summary>
    /// <param name="baseData"></param>
    /// <param name="newData"></param>
    /// <returns></returns>
    private static UnitEnchantDetail SetEnchantData(UnitEnchantDetail baseData, EnchantMasterDataModel newData, List<int> abilityEnchanIDs, List<int> accesoryEnchanIDs, List<int> weaponEnchanIDs, List<int> stackEnchanIDs, bool isDisable)
    {
        // 取得Flagのセット
        if (abilityEnchanIDs.Contains(newData.id) && !baseData.CheckGrantFlag(UnitEnchantDetail.GrantTriggerType.Ability))
            baseData.GrantTriggerFlags += 1;
        // Each source adds a distinct power of two (ability 1, accessory 2, weapon 4, stack 8),
        // guarded by the matching CheckGrantFlag test. One ID found in several source lists sets
        // several flags.
        if (accesoryEnchanIDs.Contains(newData.id) && !baseData.CheckGrantFlag(UnitEnchantDetail.GrantTriggerType.Accessory))
            baseData.GrantTriggerFlags += 2;
        if (weaponEnchanIDs.Contains(newData.id) && !baseData.CheckGrantFlag(UnitEnchantDetail.GrantTriggerType.Weapon))
            baseData.GrantTriggerFlags += 4;
        if (stackEnchanIDs.Contains(newData.id) && !baseData.CheckGrantFlag(UnitEnchantDetail.GrantTriggerType.Stack))
            baseData.GrantTriggerFlags += 8;

        // Snapshot taken before GetCalcEnchantValue changes TotalEnchantValue through its ref
        // parameter, so the text refresh below can tell whether the sum moved.
        int originValue = baseData.TotalEnchantValue;

        // 共通値の設定
        baseData.EnchantTypeID = newData.enchant_id;
        // Types below Gain (38) have no trigger, so they always count as always-on; otherwise only
        // requirement_id 0 (EnchantTrigger.Always) does.
        baseData.IsAlways = baseData.EnchantTypeID < 38 || newData.requirement_id == 0;

        // 固有値の設定
        baseData.EnchantStrValue = EnchantExtensions.GetCalcEnchantValue(newData, ref baseData.TotalEnchantValue);
        // Sign rules differ by type: for cooldown and cast types a negative value is the
        // favourable one, so IsPositive is not simply value >= 0.
        baseData.IsPositive = EnchantExtensions.CheckPositive(newData, baseData.EnchantStrValue);
        baseData.ValueText = EnchantExtensions.GetEnchantValueText(newData, baseData.EnchantStrValue);

        // Front and back text are rebuilt only for the first row or when the sum changed. Texts
        // that depend on the total (Gain, SpecificAffectingHate) therefore follow the latest sum,
        // while a later row with the same total keeps the earlier wording.
        if (string.IsNullOrEmpty(baseData.FrontText) || originValue != baseData.TotalEnchantValue)
        {
            string[] texts = EnchantExtensions.GetEnchantText(newData, baseData.TotalEnchantValue);
            baseData.FrontText = texts[0];
            baseData.BackText = texts[1];
        }

        // プラス辺で使った際に、%表示では「+100%」「+100.00秒」となるため、ここで「+」を付与
        if (0 < baseData.EnchantStrValue && string.IsNullOrEmpty(baseData.BackText) && !string.IsNullOrEmpty(baseData.ValueText) && baseData.EnchantTypeID != (int)EnchantType.GetBuff)
            baseData.ValueText = "+" + baseData.ValueText;

        // Set to true for every type here; SetMatchElement later overrides it for
        // AffectingElementAtk entries.
        baseData.IsMatchElement = true;
        baseData.IsDisableView = isDisable;

        // データの元ネタ登録(必要ないかも
        baseData.EnchantData.Add(newData);

        return baseData;
    }
    #endregion

    /// <summary>
    /// [0] に前より   [1] に後ろ より
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static string[] GetEnchantText(EnchantMasterDataModel data, int totalValue)
    {
        // Index 0 precedes the numeric value and index 1 follows it; both are computed from the
        // current summed total.
        string[] retText = new string[2];
        retText[0] = GetEnchantFrontText(data, totalValue);
        retText[1] = GetEnchantBackText(data, totalValue);
        return retText;
    }

    #region 対象テキスト
    private static string GetEnchantFrontText(EnchantMasterDataModel data, int totalValue)
    {
        string retText = string.Empty;

        // Trigger and target text are always computed but used only when
        // IsNecessaryTriggerAndTarget allows. Example: HpOver with requirement_value1 1 and value2
        // 50, target Me, type UltCharge gives "体力が50％以上の時、自身の奥義ゲージ".
        string trigger      = GetTriggerText(data);
        string target       = GetTargetText(data);
        string typeText     = GetEnchantTypeText(data, totalValue);

        if (!IsNecessaryTriggerAndTarget(data))
        {
            retText = typeText;
        }
        else
        {
            retText = trigger + target + typeText;
        }

        return retText;
    }

    /// <summary>
    /// 発動条件と対象が必要なタイプか
    /// </summary>
    /// <returns></returns>
    private static bool IsNecessaryTriggerAndTarget(EnchantMasterDataModel data)
    {
        // 38 is Gain in EnchantType, so every type before it renders with its type text alone.
        if (data.enchant_id < 38)
            return false;

        // GimmickKiller through StackUP are at or above 38 but still skip trigger and target,
        // because their text stands alone (for GimmickKiller, the row's comment text).
        if ((int)EnchantType.GimmickKiller <= data.enchant_id && data.enchant_id <= (int)EnchantType.StackUP)
            return false;

        return true;
    }

    /// <summary>
    /// 要テキスト back
    /// </summary>
    /// <param name="data"></param>
    /// <param name="totalValue"></param>
    /// <returns></returns>
    private static string GetEnchantBackText(EnchantMasterDataModel data, int totalValue)
    {
        // Only these types have a trailing word. Everything else returns empty, which lets
        // SetEnchantData add a "+" to positive values.
        EnchantType type = (EnchantType)data.enchant_id;

        if (type == EnchantType.Gain)           return GetGainBackText(data, totalValue);
        if (type == EnchantType.GetBuff)        return GetBuffBackText(data);
        // Damage and break variants always read 上昇 regardless of sign; their sign appears in the
        // value text instead.
        if (type == EnchantType.SpecificAffectingDamage || type == EnchantType.SpecificAffectingBreak) return "上昇";
        if (type == EnchantType.SpecificAffectingDamageCut) return "カット";
        if (type == EnchantType.SpecificAffectingHate)      return GetSpecificBackText(data, totalValue);

        if (type == EnchantType.StackUP) return "獲得";
            

        return string.Empty;
    }

    /// <summary>
    /// 発動条件テキスト
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string GetTriggerText(EnchantMasterDataModel data)
    {
        // The cast is not range-checked, so a requirement_id outside the enum falls through to the
        // empty string after the switch.
        switch ((EnchantTrigger)data.requirement_id)
        {
            case EnchantTrigger.Always: return string.Empty;
            // For HP triggers requirement_value1 is a mode (0 flat, non-zero percent) and
            // requirement_value2 is the threshold. The combo triggers below use requirement_value1
            // as the count itself.
            case EnchantTrigger.HpOver: return "体力が" + GetValueOrPercentOfTrigger(data) + "以上の時、";
            case EnchantTrigger.HpFewer: return "体力が" + GetValueOrPercentOfTrigger(data) + "以下の時、";
            case EnchantTrigger.BossBreak: return "ボスがBREAKした時、";
            case EnchantTrigger.ComboOver: return data.requirement_value1.ToString() + "コンボ以上の時、";
            case EnchantTrigger.ComboFewer: return data.requirement_value1.ToString() + "コンボ以下の時、";
            case EnchantTrigger.CastKiriage: return "特殊使用時、";
            case EnchantTrigger.CastDodge: return "特殊使用時、";
            case EnchantTrigger.SuccessDodge: return "回避に成功した時、";
            case EnchantTrigger.CastTornado: return "特殊使用時、";
            case EnchantTrigger.CastBerserk: return "特殊使用時、";
            case EnchantTrigger.CastAreaShield: return "特殊使用時、";
            case EnchantTrigger.CastTaunt: return "特殊使用時、";
            case EnchantTrigger.CastSnipe: return "スナイプモード発動時、";
            case EnchantTrigger.CastFootholdTrap: return "特殊「トラップ」設置時、";
            case EnchantTrigger.HitFootholdTrap: return "特殊「トラップ」ヒット時、";
            case EnchantTrigger.CastConcentrate: return "特殊使用時、";
            case EnchantTrigger.CastTargetHeal: return "特殊使用時、";
            case EnchantTrigger.KillEnemy: return "敵を倒した時、";
            case EnchantTrigger.HitTargetHeal: return "「ターゲットヒール」がヒットした時、";
            case EnchantTrigger.HitTornado: return "「トルネード」がヒットした時、";
            case EnchantTrigger.HitTaunt: return "「タウント」がヒットした時、";
            // Ends with 常に rather than a comma because the effect lasts for the whole Snipe mode
            // rather than firing once.
            case EnchantTrigger.ActivatingSnipe: return "「スナイプモード」発動中、常に";
            case EnchantTrigger.CancelSnipe: return "「スナイプモード」を解除した時、";
            case EnchantTrigger.WaveFirst: return "戦闘開始時、";
            case EnchantTrigger.WaveStart: return "各ＷＡＶＥ開始時、";
            case EnchantTrigger.BossWave: return "ボスＷＡＶＥ開始時、";
            case EnchantTrigger.HpOverJustOnce: return "体力が" + GetValueOrPercentOfTrigger(data) + "以上になった時、一度だけ";
            case EnchantTrigger.HpFewerJustOnce: return "体力が" + GetValueOrPercentOfTrigger(data) + "以下になった時、一度だけ";
            case EnchantTrigger.ComboOverJustOnce: return data.requirement_value1.ToString() + "コンボ以上の時、一度だけ";
            case EnchantTrigger.ComboFewerJustOnce: return data.requirement_value1.ToString() + "コンボ以下の時、一度だけ";
            // The ContainsKey guard gives 『』 with an empty name when the monster ID is absent,
            // instead of failing the lookup.
            case EnchantTrigger.SpecificMonster: return "対象限定：『" + (CacheManager.MonsterBaseMasterData.ContainsKey(data.requirement_value1.ToString()) ? CacheManager.MonsterBaseMasterData[data.requirement_value1.ToString()].name : string.Empty) + "』";
            case EnchantTrigger.SpecificMonsterType: return "対象限定：『" + (CacheManager.MonsterCategoryMasterData.ContainsKey(data.requirement_value1.ToString()) ? CacheManager.MonsterCategoryMasterData[data.requirement_value1.ToString()].name : string.Empty) + "種』";
            case EnchantTrigger.SpecificUseElement: return "対象限定：『" + GetElementName(data.requirement_value1) + "属性を使用する敵』";
            case EnchantTrigger.SpecificUseDebuff: return "対象限定：『" + GetDebuffName(data.requirement_value1) + "を使用する敵』";
            case EnchantTrigger.SpecificWeakElement: return "対象限定：『" + GetElementName(data.requirement_value1) + "属性が弱点の敵』";
            case EnchantTrigger.SpecificDebuff: return "対象限定：『" + GetDebuffName(data.requirement_value1) + "状態の敵』";
            case EnchantTrigger.SpecificRageEnemy: return "対象限定：『怒り状態の敵』";
            case EnchantTrigger.SpecificBreakBoss: return "対象限定：『BREAK中の敵』";
            case EnchantTrigger.SpecificNotBreakBoss: return "対象限定：『非BREAK中の敵』";
        }

        return string.Empty;
    }
    /// <summary>
    /// トリガーに付与されている数値が0ならvalue2を返し、それ以外であれば%付きでvalue2を返す
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string GetValueOrPercentOfTrigger(EnchantMasterDataModel data)
    {
        // Example: requirement_value1 0 and value2 3000 gives "3000"; value1 1 and value2 50 gives
        // "50％".
        if (data.requirement_value1 == 0)
            return data.requirement_value2.ToString();

        return data.requirement_value2.ToString() + "％";
    }

    /// <summary>
    /// 対象テキスト
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string GetTargetText(EnchantMasterDataModel data)
    {
        // Any enchant_target_id outside 0 to 5 yields an empty target, so the sentence runs
        // straight from trigger to type text.
        switch ((EnchantTarget)data.enchant_target_id)
        {
            case EnchantTarget.Me: return "自身";
            case EnchantTarget.Hit: return "ヒットした相手";
            case EnchantTarget.Allies: return "味方全員";
            case EnchantTarget.Enemies: return "敵全員";
            case EnchantTarget.AlliesInAreaShield: return "「エリアシールド」の範囲内の味方";
            case EnchantTarget.EnemyInAreaShield: return "「エリアシールド」の範囲内の敵";
        }

        return string.Empty;
    }

    /// <summary>
    /// タイプ テキスト
    /// </summary>
    /// <param name="data"></param>
    /// <param name="totalValue"></param>
    /// <returns></returns>
    private static string GetEnchantTypeText(EnchantMasterDataModel data, int totalValue)
    {
        // Texts from Gain onward start with "の", "に" or "が" because they attach to the target noun
        // from GetTargetText.
        switch ((EnchantType)data.enchant_id)
        {
            case EnchantType.None: return string.Empty;
            case EnchantType.AffectingAtk: return "攻撃力";
            case EnchantType.AffectingHp: return "体力";
            case EnchantType.AffectingAgi: return "素早さ";
            case EnchantType.AffectingKnockbackResist: return "のけぞり耐性値";
            case EnchantType.AffectingStatusAilmentResist: return GetDebuffName(data.enchant_value1) + "の耐性";
            case EnchantType.AffectingElementAtk: return GetElementName(data.enchant_value1) + "属性スキルの威力";
            case EnchantType.AffectingElementResist: return GetElementName(data.enchant_value1) + "属性耐性";
            // Three command-name helpers exist because each stat allows a different subset. BREAK
            // and hate accept any command, recast excludes normal attacks, and cast, charge and
            // buff types allow special attacks only; disallowed commands render as "エラー".
            case EnchantType.AffectingBreakValue: return GetCommandName(data.enchant_value1) + "のBREAK削り値";
            case EnchantType.AffectingRecast: return GetCommandNameNoAtk(data.enchant_value1) + "のクールタイム";
            case EnchantType.AffectingCastTime: return GetCommandNameSpAtkOnly(data.enchant_value1) + "の詠唱時間";
            case EnchantType.AffectingChargeTime: return GetCommandNameSpAtkOnly(data.enchant_value1) + "の溜め時間";
            case EnchantType.AffectingHeal: return "回復量";
            case EnchantType.AffectingBuffValue: return GetCommandNameSpAtkOnly(data.enchant_value1) + "のバフ効果量";
            case EnchantType.AffectingBuffTime: return GetCommandNameSpAtkOnly(data.enchant_value1) + "のバフ効果時間";
            case EnchantType.AffectingHateValue: return GetCommandName(data.enchant_value1) + "時に敵に狙われる確率";
            case EnchantType.AffectingStatusAilmentStack: return GetDebuffName(data.enchant_value1) + "のスキルがヒットした際の蓄積値";
            case EnchantType.AffectingUltGauge: return "奥義ゲージの上昇率";
            case EnchantType.AffectingHpRestore: return "被回復量";
            // enchant_value1 is an EnchantAction naming the action that may cancel. For example, 5
            // (Step) gives "攻撃の終わり際をミニダッシュでキャンセル可能".
            case EnchantType.CancelAtk: return "攻撃の終わり際を" + GetActionName(data.enchant_value1) + "でキャンセル可能";
            case EnchantType.CancelSpecialAtk: return "必殺の終わり際を" + GetActionName(data.enchant_value1) + "でキャンセル可能";
            case EnchantType.CancelJobSkill: return "特殊の終わり際を" + GetActionName(data.enchant_value1) + "でキャンセル可能";
            case EnchantType.CancelBackstep: return "バックステップの終わり際を" + GetActionName(data.enchant_value1) + "でキャンセル可能";
            case EnchantType.CancelCast: return "詠唱を" + GetActionName(data.enchant_value1) + "でキャンセル可能";
            case EnchantType.CancelCharge: return "溜めを" + GetActionName(data.enchant_value1) + "でキャンセル可能";
            case EnchantType.FlipAction: return GetActionNameFlipCancel(data.enchant_value1) + "の最初に振り向くことができる";
            case EnchantType.CancelSpecialAtkAtAtkOnce: return "コンボ中に一度だけ必殺を攻撃でキャンセルできる";
            case EnchantType.Kiriage: return "フェンサーの特殊「クリティカルアッパー」のふっ飛ばし率";
            case EnchantType.Dodge: return "ローグの特殊「回避」のクールタイム";
            case EnchantType.Tornado: return "ウォーリアーの特殊「トルネード」の吸い込み力";
            case EnchantType.Berserk: return "バーサーカーの特殊「バーサーク」時のBREAK削り量";
            case EnchantType.AreaShield: return "ディフェンダーの特殊「エリアシールド」のダメージ軽減量";
            case EnchantType.Taunt: return "ランサーの特殊「タウント」発動時、敵に狙われる確率";
            case EnchantType.Snipe: return "アーチャーの特殊「スナイプモード」の、ターゲットマーカーの移動速度";
            case EnchantType.FootholdTrap: return "レンジャーの特殊「トラップ」の、設置から自動消滅までの時間";
            case EnchantType.Concentrate: return "マジシャンの特殊「コンセントレート」の、効果時間";
            case EnchantType.TargetHeal: return "クレリックの特殊「ターゲットヒール」の回復量";
            case EnchantType.ExpBonus: return "獲得EXPとソウルクリスタル獲得量";
            case EnchantType.Gain: return GetGainFrontText(data, totalValue);
            case EnchantType.UltCharge: return "の奥義ゲージ";
            // CooldownReduced keeps its command group in enchant_value3, matching the value3*100
            // part of its GetKey.
            case EnchantType.CooldownReduced: return "の" + GetCDCommandName(data.enchant_value3) + "のクールタイム";
            case EnchantType.GetBuff: return GetBuffFrontText(data);
            case EnchantType.GetDebuff: return GetDebuffText(data);
            case EnchantType.SpecificAffectingDamage: return "の与えるダメージが";
            case EnchantType.SpecificAffectingBreak: return "のBREAK削り能力が";
            case EnchantType.SpecificAffectingDamageCut: return "が対象から受けるダメージを";
            case EnchantType.SpecificAffectingHate: return "が対象から狙われる確率が";
            // GimmickKiller text comes straight from the master row's comment, and
            // IsViewEnchantValue hides its number.
            case EnchantType.GimmickKiller: return data.enchant_comment;
            // This type reads its element from enchant_value2, the same field GetKey multiplies by
            // 1000 to separate elements.
            case EnchantType.ComprehensiveUPElement: return GetComprehensiveElementText(data.enchant_value2) + "属性のユニットの総合力";
            case EnchantType.ComprehensiveUpStory: return "ストーリー内の" + GetSoloQuestText(data) + "に挑戦する際、総合力";
            case EnchantType.ComprehensiveUpEvent: return GetEventQuestText(data) + "に挑戦する際、総合力";
            case EnchantType.ComprehensiveUpMulti: return "マルチクエスト内の、" + GetMultiQuestText(data) + "に挑戦する際、総合力";
            case EnchantType.ComprehensiveUpTower: return GetTowerQuestText(data) + "に挑戦する際、総合力";
            case EnchantType.ComprehensiveUpdimension: return GetDimensionQuestText(data) + "に挑戦する際、総合力";
            // enchant_value1 selects the stack table row whose name is shown; StackMasterData must
            // contain that ID.
            case EnchantType.StackUP: return CacheManager.StackMasterData[data.enchant_value1.ToString()].stack_name + "を";
        }

        return string.Empty;
    }

    #endregion

    #region 文字列取得
    /// <summary>
    /// デバフIDから文字列を取得する
    /// </summary>
    /// <param name="debuffID"></param>
    /// <returns></returns>
    public static string GetDebuffName(this int debuffID)
    {
        // Declared as an extension on int, so callers can also write id.GetDebuffName(). Unknown
        // IDs return an empty string, not an error label.
        switch ((StatusAilment)debuffID)
        {
            case StatusAilment.None: return string.Empty;
            case StatusAilment.Poison: return "毒";
            case StatusAilment.Paralysis: return "麻痺";
            case StatusAilment.Freeze: return "氷結";
            case StatusAilment.Burn: return "火傷";
            case StatusAilment.Feather: return "浮遊";
            case StatusAilment.Curse: return "呪い";
            case StatusAilment.Silence: return "沈黙";
            case StatusAilment.Bind: return "移動不可";
            case StatusAilment.Rust: return "腐食";
            case StatusAilment.Blind: return "暗闇";
            case StatusAilment.Death: return "即死";
            case StatusAilment.Confusion: return "混乱";
            case StatusAilment.Charm: return "魅了";
            case StatusAilment.GradeUpPoison: return "強毒";
            case StatusAilment.GradeUpParalysis: return "強麻痺";
            case StatusAilment.GradeUpFreeze: return "強氷結";
            case StatusAilment.GradeUpBurn: return "強火傷";
            case StatusAilment.GradeUpFeather: return "強浮遊";
            case StatusAilment.GradeUpCurse: return "強呪い";
            case StatusAilment.GradeUpSilence: return "強沈黙";
            case StatusAilment.GradeUpBlind: return "強暗闇";
            case StatusAilment.GradeUpDeath: return "強即死";
            case StatusAilment.GradeUpConfusion: return "強混乱";
            case StatusAilment.GradeUpCharm: return "強魅了";
        }

        return string.Empty;
    }
    /// <summary>
    /// 属性IDから文字列を取得する
    /// </summary>
    /// <param name="elementID"></param>
    /// <returns></returns>
    public static string GetElementName(int elementID)
    {
        // Element.None gives 無, while IDs outside the enum give an empty string.
        switch ((Element)elementID)
        {
            case Element.None: return "無";
            case Element.Fire: return "火";
            case Element.Water: return "水";
            case Element.Earth: return "地";
            case Element.Light: return "光";
            case Element.Dark: return "闇";
        }

        return string.Empty;
    }

    /// <summary>
    /// 総合力アップで対象となる属性名を取得する
    /// </summary>
    /// <param name="elementID"></param>
    /// <returns></returns>
    public static string GetComprehensiveElementText(int elementID)
    {
        // 0 means every element and gives 全. Any other ID is paired with 無属性, so an ID of 1 reads
        // "無属性と" plus that element's name.
        if (elementID == 0)
            return "全";

        return "無属性と" + GetElementName(elementID);
    }

    /// <summary>
    /// コマンド名称
    /// </summary>
    /// <param name="command"></param>
    /// <returns></returns>
    private static string GetCommandName(int command)
    {
        // Negative command IDs map to groups and 0 to 6 to individual steps. Numbering differs
        // between groups: command0..2 show as 攻撃1..3 and command3..6 as 必殺0..3.
        switch ((EnchantCommand)command)
        {
            case EnchantCommand.All: return "全てのスキル";
            case EnchantCommand.Atk: return "攻撃";
            case EnchantCommand.SpecialAtk: return "必殺";
            case EnchantCommand.JobAction: return "特殊";
            case EnchantCommand.command0: return "攻撃1";
            case EnchantCommand.command1: return "攻撃2";
            case EnchantCommand.command2: return "攻撃3";
            case EnchantCommand.command3: return "必殺0";
            case EnchantCommand.command4: return "必殺1";
            case EnchantCommand.command5: return "必殺2";
            case EnchantCommand.command6: return "必殺3";
        }

        return string.Empty;
    }
    /// <summary>
    /// Used for recast: normal-attack commands show "エラー" and All shows "必殺と特殊".
    /// </summary>
    private static string GetCommandNameNoAtk(int command)
    {
        switch ((EnchantCommand)command)
        {
            case EnchantCommand.All: return "必殺と特殊";
            case EnchantCommand.Atk: return "エラー";
            case EnchantCommand.SpecialAtk: return "必殺";
            case EnchantCommand.JobAction: return "特殊";
            case EnchantCommand.command0: return "エラー";
            case EnchantCommand.command1: return "エラー";
            case EnchantCommand.command2: return "エラー";
            case EnchantCommand.command3: return "必殺0";
            case EnchantCommand.command4: return "必殺1";
            case EnchantCommand.command5: return "必殺2";
            case EnchantCommand.command6: return "必殺3";
        }

        return string.Empty;
    }
    /// <summary>
    /// Used for cast, charge and buff texts: only special-attack commands get a name, and All
    /// narrows to 必殺.
    /// </summary>
    private static string GetCommandNameSpAtkOnly(int command)
    {
        switch ((EnchantCommand)command)
        {
            case EnchantCommand.All: return "必殺";
            case EnchantCommand.Atk: return "エラー";
            case EnchantCommand.SpecialAtk: return "必殺";
            case EnchantCommand.JobAction: return "エラー";
            case EnchantCommand.command0: return "エラー";
            case EnchantCommand.command1: return "エラー";
            case EnchantCommand.command2: return "エラー";
            case EnchantCommand.command3: return "必殺0";
            case EnchantCommand.command4: return "必殺1";
            case EnchantCommand.command5: return "必殺2";
            case EnchantCommand.command6: return "必殺3";
        }

        return string.Empty;
    }

    private static string GetActionName(int actionID)
    {
        switch ((EnchantAction)actionID)
        {
            case EnchantAction.None: return string.Empty;
            case EnchantAction.Move: return "移動";
            case EnchantAction.Atk: return "攻撃";
            case EnchantAction.SpecialAtk: return "必殺";
            case EnchantAction.JobAction: return "特殊";
            case EnchantAction.Step: return "ミニダッシュ";
            case EnchantAction.Backstep: return "バックステップ";
            case EnchantAction.Ult: return "奥義";
            case EnchantAction.AtkOtherThanUlt: return "攻撃・必殺・特殊";
            case EnchantAction.AllAtk: return "攻撃・必殺・特殊・奥義";
            case EnchantAction.StepOrBackStep: return "ミニダッシュ・バックステップ";
            case EnchantAction.All: return "全ての行動";
        }

        return string.Empty;
    }
    /// <summary>
    /// Turning at the start applies only to attack-type actions, so movement members show "エラー" and
    /// All or AllAtk collapse to 攻撃・必殺・特殊.
    /// </summary>
    private static string GetActionNameFlipCancel(int actionID)
    {
        switch ((EnchantAction)actionID)
        {
            case EnchantAction.None: return string.Empty;
            case EnchantAction.Move: return "エラー";
            case EnchantAction.Atk: return "攻撃";
            case EnchantAction.SpecialAtk: return "必殺";
            case EnchantAction.JobAction: return "特殊";
            case EnchantAction.Step: return "エラー";
            case EnchantAction.Backstep: return "エラー";
            case EnchantAction.Ult: return "エラー";
            case EnchantAction.AtkOtherThanUlt: return "攻撃・必殺・特殊";
            case EnchantAction.AllAtk: return "攻撃・必殺・特殊";
            case EnchantAction.StepOrBackStep: return "エラー";
            case EnchantAction.All: return "攻撃・必殺・特殊";
        }

        return string.Empty;
    }


    // 総合力エンチャントのテキスト
    #region クエスト取得個別処理
    private static string GetSoloQuestText(EnchantMasterDataModel data)
    {
        // enchant_value2 is a quest ID or -1 for all, and enchant_value3 a battle step ID or -1
        // for all. Any other value, or an ID with no match, leaves that part empty.
        string quest = string.Empty;
        string battleStep = string.Empty;
        string binder = "と";

        // value2 ... -1 = 全クエストを指定 / 0 = バグ?  / それ以外はBATTLE_ID

        if (data.enchant_value2 == -1)
        {
            quest = "全てのクエスト";
        }
        else if (data.enchant_value2 > 0)
        {
            // Quest master data is nested by group. The outer loop stops as soon as a name was
            // found, and the inner break ends the scan of the current group.
            foreach (Dictionary<string, QuestDataModel> questDM in CacheManager.QuestMasterData.Values)
            {
                if (!string.IsNullOrEmpty(quest))
                    break;

                foreach (QuestDataModel model in questDM.Values)
                {
                    if (data.enchant_value2 == model.id)
                    {
                        quest = model.name;
                        break;
                    }
                }
            }
        }

        // value3 ... -1 = 全バトルステップを指定 / 0 = バグ?  / それ以外はBATTLE_STEP_ID

        if (data.enchant_value3 == -1)
        {
            battleStep = "全てのバトルステップ";
        }
        else if (data.enchant_value3 > 0)
        {
            // Matches on battle_step_id rather than the row's own key, so the first group holding
            // that step provides the name.
            foreach (Dictionary<string, BattleStepDifficultyDataModel> batStepDM in CacheManager.BattleStepDifficultyMasterData.Values)
            {
                if (!string.IsNullOrEmpty(battleStep))
                    break;

                foreach (BattleStepDifficultyDataModel model in batStepDM.Values)
                {
                    if (data.enchant_value3 == model.battle_step_id)
                    {
                        battleStep = model.name;
                        break;
                    }
                }
            }
        }

        // どれか空があった場合、「と」を使わない
        if (string.IsNullOrEmpty(quest) || string.IsNullOrEmpty(battleStep))
            binder = string.Empty;

        // Example: value2 -1 and value3 -1 give "全てのクエストと全てのバトルステップ"; if the step is not found,
        // only the quest name is returned.
        return quest + binder + battleStep;
    }

    private static string GetEventQuestText(EnchantMasterDataModel data)
    {
        string eventName    = string.Empty;
        string questName    = string.Empty;

        // value2 ... -1 = 1OID指定 / 0 = バグ?  / それ以外はEVENT_ID
        if (data.enchant_value2 == -1)
        {
            // -1 ends early, so value3 is never read for the all-events case.
            return "全ての期間限定イベント";
        }
        else if (data.enchant_value2 > 0)
        {
            eventName = CacheManager.EventMasterData[data.enchant_value2.ToString()].name;
        }

        if (data.enchant_value3 == -1)
        {
            questName = "全てのクエスト";
        }
        else if (data.enchant_value3 > 0)
        {
            // The event quest table is indexed first by the event ID in value2 and then by the
            // quest ID in value3, so both must exist. A value2 of 0 with a positive value3 would
            // index the table with "0".
            questName = CacheManager.EventMultiQuestMasterData[data.enchant_value2.ToString()][data.enchant_value3.ToString()].name;
        }

        // With value2 0 the event name is empty and the result begins with "内の".
        return eventName + "内の" + questName;
    }

    private static string GetMultiQuestText(EnchantMasterDataModel data)
    {
        // value3 -1 means all quests, narrowed by value2: -1 for every rank, or a rank category ID
        // for all quests up to that rank.
        if (data.enchant_value3 == -1)
        {
            // 全クエストの場合
            if (data.enchant_value2 == -1)
            {
                return "全てのクエスト";
            }
            // ランク以下の全クエスト
            else if (data.enchant_value2 > 0)
            {
                return CacheManager.MultiRankCateoryMasterData[data.enchant_value2.ToString()].name + "までの全てのクエスト";
            }
        }
        else if (data.enchant_value3 > 0)
        {
            // Returns the first quest anywhere in the nested table whose id equals value3.
            foreach(Dictionary<string, MultiQuestDataModel> multiQuestDM in CacheManager.MultiQuestMasterData.Values)
            {
                foreach(MultiQuestDataModel model in multiQuestDM.Values)
                {
                    if(data.enchant_value3 == model.id)
                    {
                        return model.name;
                    }
                }
            }
        }

        // Reached when value3 is 0, when value3 is -1 with value2 0, or when no quest id matched.
        return "エラー";
    }

    private static string GetTowerQuestText(EnchantMasterDataModel data)
    {
        string towerName  = string.Empty;
        string floor = string.Empty;

        // value2 ... -1 = 全層 / 0 = バグ?  / それ以外はEVENT_ID
        if (data.enchant_value2 == -1)
        {
            // Same layout as the event text, with value2 naming the tower's event and value3 a
            // floor taken from the event quest table.
            return "エレメンタルタワー内の全ての階層";
        }
        else if (data.enchant_value2 > 0)
        {
            towerName = CacheManager.EventMasterData[data.enchant_value2.ToString()].name;
        }

        // value3 ... -1 = 全クエストを指定 / 0 = バグ?  / それ以外はMULTI_QUEST_ID
        if (data.enchant_value3 == -1)
        {
            floor = "全ての階層";
        }
        else if (data.enchant_value3 > 0)
        {
            floor = CacheManager.EventMultiQuestMasterData[data.enchant_value2.ToString()][data.enchant_value3.ToString()].name;
        }

        return towerName + "内の" + floor;
    }

    private static string GetDimensionQuestText(EnchantMasterDataModel data)
    {
        string dimensionName = string.Empty;
        string floor = string.Empty;

        // value2 ... -1 = 1OID指定 / 0 = バグ?  / それ以外はEVENT_ID
        if (data.enchant_value2 == -1)
        {
            return "次元の門内の全ての層";
        }
        else if (data.enchant_value2 > 0)
        {
            // Dimension texts use their own category and quest tables, but the same -1 rules and
            // the same value2-then-value3 indexing.
            dimensionName = CacheManager.DimensionCategoryMasterData[data.enchant_value2.ToString()].name;
        }

        // value3 ... -1 = 全クエストを指定 / 0 = バグ?  / それ以外はMULTI_QUEST_ID
        if (data.enchant_value3 == -1)
        {
            floor = "全ての層";
        }
        else if (data.enchant_value3 > 0)
        {
            floor = CacheManager.DimensionQuestMasterData[data.enchant_value2.ToString()][data.enchant_value3.ToString()].name;
        }

        return dimensionName + "内の" + floor;
    }
    #endregion

    /// <summary>
    /// 回復テキスト front
    /// </summary>
    /// <param name="data"></param>
    /// <param name="totalValue"></param>
    /// <returns></returns>
    private static string GetGainFrontText(EnchantMasterDataModel data, int totalValue)
    {
        // value1 0 means a flat amount, so no basis is named; otherwise 1 selects max HP and any
        // other non-zero value current HP.
        if (data.enchant_value1 == 0)
            return "の体力を";

        string condition = (data.enchant_value1 == 1) ? "最大体力" : "現在体力";
        // For percent Gain the total is centred on 100, so a total of 110 reads as restoring and
        // 90 as losing. The particle switches from を to が for the loss phrasing.
        if (totalValue - 100 >= 0)
            return "の体力を" + condition + "の";

        return "の体力が" + condition + "の";
    }
    /// <summary>
    /// 回復テキスト back
    /// </summary>
    /// <param name="data"></param>
    /// <param name="totalValue"></param>
    /// <returns></returns>
    private static string GetGainBackText(EnchantMasterDataModel data, int totalValue)
    {
        // Flat Gain is centred on 0, so the sign of the sum alone picks 回復 or 減少. Percent Gain
        // below uses 100 as the pivot.
        if (data.enchant_value1 == 0)
        {
            if (totalValue >= 0)
                return "回復";

            return "減少";
        }


        if (totalValue - 100 >= 0)
            return "回復";

        return "減少";
    }
    /// <summary>
    /// バフテキスト front
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string GetBuffFrontText(EnchantMasterDataModel data)
    {
        // enchant_value1 of a GetBuff row is a StatusChanges ID. Statuses whose text ends in 付与
        // form a complete phrase, while the others end mid-sentence and expect a value and a back
        // text.
        switch ((StatusChanges)data.enchant_value1)
        {
            case StatusChanges.None                  :  return string.Empty;
            case StatusChanges.AgiBoost              :  return "に素早さが";
            case StatusChanges.Haste                 :  return "のクールタイムを";
            case StatusChanges.Invincible            :  return "に無敵の強化効果を付与";
            case StatusChanges.FireBoost             :  return "に火属性の技の威力が";
            case StatusChanges.WaterBoost            :  return "に水属性の技の威力が";
            case StatusChanges.EarthBoost            :  return "に地属性の技の威力が";
            case StatusChanges.LightBoost            :  return "に光属性の技の威力が";
            case StatusChanges.DarkBoost             :  return "に闇属性の技の威力が";
            case StatusChanges.FireResist            :  return "の火属性耐性を";
            case StatusChanges.WaterResist           :  return "の水属性耐性を";
            case StatusChanges.EarthResist           :  return "の地属性耐性を";
            case StatusChanges.LightResist           :  return "の光属性耐性を";
            case StatusChanges.DarkResist            :  return "の闇属性耐性を";
            case StatusChanges.EnchantPoison         :  return "に毒武器化の強化効果を付与";
            case StatusChanges.EnchantParalysis      :  return "に麻痺武器化の強化効果を付与";
            case StatusChanges.EnchantRust           :  return "に腐食武器化の強化効果を付与";
            case StatusChanges.Regenerate            :  return "にリジェネの強化効果を付与　効果量:";
            case StatusChanges.Rage                  :  return string.Empty;
            case StatusChanges.Berserk               :  return "にのけぞり無効の強化効果を付与";
            case StatusChanges.Shield                :  return "にシールドの強化効果を付与";
            case StatusChanges.Concentrate           :  return "にコンセントレートの強化効果を付与";
            case StatusChanges.ResistPoison          :  return "に毒無効の強化効果を付与";
            case StatusChanges.ResistParalysis       :  return "に麻痺無効の強化効果を付与";
            case StatusChanges.ResistFreeze          :  return "に氷結無効の強化効果を付与";
            case StatusChanges.ResistBurn            :  return "に火傷無効の強化効果を付与";
            case StatusChanges.ResistFeather         :  return "に浮遊無効の強化効果を付与";
            case StatusChanges.ResistCurse           :  return "に呪い無効の強化効果を付与";
            case StatusChanges.ResistSilence         :  return "に沈黙無効の強化効果を付与";
            case StatusChanges.AtkBoost              :  return "に攻撃力が";
            case StatusChanges.CutDamage             :  return "に被ダメージを";
            case StatusChanges.BreakBoost            :  return "にBREAK削り能力が";
            case StatusChanges.Guts                  :  return "に大ダメージを受けても、HP1で生き残る強化効果を付与";
            case StatusChanges.NoCoolDown            :  return "に必殺のクールダウンがゼロになる強化効果を付与";
            case StatusChanges.CastBoost             :  return "に詠唱時間を";
            case StatusChanges.MoveSpeedBoost        :  return "にモーションが早くなる強化効果を付与";
            case StatusChanges.NewBerserk            :  return "にバーサークの強化効果を付与";
            case StatusChanges.ResistBlind           :  return "に暗闇無効の強化効果を付与";
            case StatusChanges.ResistDeath           :  return "に即死無効の強化効果を付与";
            case StatusChanges.ResistConfusion       :  return "に混乱無効の強化効果を付与";
            case StatusChanges.ResistCharm           :  return "に魅了無効の強化効果を付与";
        }

        return string.Empty;
    }
    /// <summary>
    /// バフテキスト back
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string GetBuffBackText(EnchantMasterDataModel data)
    {
        StatusChanges type = (StatusChanges)data.enchant_value1;
        // FireBoost..DarkResist is a range in StatusChanges order, covering both the elemental
        // power boosts and the elemental resistances.
        if (type == StatusChanges.AgiBoost || (StatusChanges.FireBoost <= type && type <= StatusChanges.DarkResist) || type == StatusChanges.AtkBoost)    return "上昇する強化効果を付与";
        if (type == StatusChanges.Haste)        return "低減する強化効果を付与";
        if (type == StatusChanges.CutDamage)    return "カットする強化効果を付与";
        if (type == StatusChanges.BreakBoost)   return "上昇する強化効果を付与";
        if (type == StatusChanges.CastBoost)    return "カットする強化効果を付与";

        return string.Empty;
    }
    /// <summary>
    /// デバフテキスト
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string GetDebuffText(EnchantMasterDataModel data)
    {
        // enchant_value1 of a GetDebuff row is a StatusAilment ID, so an unknown ID yields just
        // "を付与".
        return GetDebuffName(data.enchant_value1) + "を付与";
    }
    /// <summary>
    /// 使うCD名
    /// </summary>
    /// <param name="cdCommandID"></param>
    /// <returns></returns>
    private static string GetCDCommandName(int cdCommandID)
    {
        // 0, 1 and 2 map to the three groups; any other value gives an empty name inside the
        // cooldown sentence.
        switch ((EnchantCDCommand)cdCommandID)
        {
            case EnchantCDCommand.SpAtkAndJobAction: return "特殊と必殺";
            case EnchantCDCommand.SpecialAtk: return "必殺";
            case EnchantCDCommand.JobAction: return "特殊";
        }

        return string.Empty;
    }
    /// <summary>
    /// 対象限定テキスト back 
    /// </summary>
    /// <param name="data"></param>
    /// <param name="totalValue"></param>
    /// <returns></returns>
    private static string GetSpecificBackText(EnchantMasterDataModel data, int totalValue)
    {
        // Percent hate values are centred on 100 and flat ones on 0, so a percent total of 80
        // reads 減少 and a flat total of -5 also reads 減少.
        if(IsPerValue(data))
        {
            if (totalValue >= 100) return "上昇";
            else return "減少";
        }
        else
        {
            if (totalValue >= 0) return "上昇";
            else return "減少";
        }
    }
    #endregion

    #region 値関連
    /// <summary>
    /// thisで申請された値がパーセント起算かどうか
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static bool IsPerValue(EnchantMasterDataModel data)
    {
        // Returns whether a row's value is a percentage centred on 100 rather than a flat amount.
        // The field holding the switch depends on the type, and the result also flips the sign of
        // GetKey.
        EnchantType type = (EnchantType)data.enchant_id;
        // For AffectingAtk..AffectingKnockbackResist, enchant_value1 is the percent switch (1 =
        // percent).
        if (EnchantType.AffectingAtk <= type && type <= EnchantType.AffectingKnockbackResist && data.enchant_value1 == 1) return true;
        // For these types value1 already holds an element or command, so value2 is the percent
        // switch and value3 the amount.
        if (EnchantType.AffectingStatusAilmentResist <= type && type <= EnchantType.AffectingChargeTime && data.enchant_value2 == 1) return true;
        if (type == EnchantType.AffectingHeal) return true;
        // Buff value through HP restore, and every job special below, are always treated as
        // percentages.
        if (EnchantType.AffectingBuffValue <= type && type <= EnchantType.AffectingHpRestore) return true;
        if (EnchantType.Kiriage <= type && type <= EnchantType.TargetHeal) return true;
        if (type == EnchantType.Gain && data.enchant_value1 >= 1) return true;
        // Covers UltCharge and CooldownReduced; Gain is handled by the line above with value1 >=
        // 1.
        if (EnchantType.UltCharge <= type && type <= EnchantType.CooldownReduced && data.enchant_value1 == 1) return true;

        // For buffs the StatusChanges ID decides: speed and haste, elemental boosts, attack
        // through damage cut, break boost and cast boost are percentages. Other statuses are flat
        // values or carry no value.
        if (type == EnchantType.GetBuff)
        {
            StatusChanges statusType = (StatusChanges)data.enchant_value1;
            if (StatusChanges.AgiBoost <= statusType && statusType <= StatusChanges.Haste) return true;
            if (StatusChanges.FireBoost <= statusType && statusType <= StatusChanges.DarkBoost) return true;
            if (StatusChanges.AtkBoost <= statusType && statusType <= StatusChanges.CutDamage) return true;
            if (statusType == StatusChanges.BreakBoost) return true;
            if (statusType == StatusChanges.CastBoost) return true;
        }
        else if (EnchantType.SpecificAffectingDamage <= type && type <= EnchantType.SpecificAffectingHate && data.enchant_value1 == 1) return true;

        return false;
    }

    /// <summary>
    /// thisで申請されたエンチャントの値を取り出す
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static int GetEnchantValue(EnchantMasterDataModel data)
    {
        // Picks which enchant_value field holds the amount for each type; the field differs
        // because the others hold an element, command, action or target.
        EnchantType type = (EnchantType)data.enchant_id;

        if (EnchantType.AffectingAtk <= type && type <= EnchantType.AffectingKnockbackResist) return data.enchant_value2;
        if (EnchantType.AffectingStatusAilmentResist <= type && type <= EnchantType.AffectingChargeTime) return data.enchant_value3;
        if (type == EnchantType.AffectingHeal) return data.enchant_value1;
        if (EnchantType.AffectingBuffValue <= type && type <= EnchantType.AffectingStatusAilmentStack) return data.enchant_value2;
        if (EnchantType.AffectingUltGauge <= type && type <= EnchantType.AffectingHpRestore) return data.enchant_value1;
        if (EnchantType.Kiriage <= type && type <= EnchantType.FootholdTrap) return data.enchant_value1;
        if (EnchantType.Concentrate <= type && type <= EnchantType.TargetHeal) return data.enchant_value1;
        if (type == EnchantType.ExpBonus) return data.enchant_value1;

        // Gain, UltCharge and CooldownReduced keep the amount in value2.
        if (EnchantType.Gain <= type && type <= EnchantType.CooldownReduced) return data.enchant_value2;
        if (EnchantType.GetBuff <= type && type <= EnchantType.GetDebuff) return data.enchant_value3;
        if (EnchantType.SpecificAffectingDamage <= type && type <= EnchantType.SpecificAffectingHate) return data.enchant_value2;
        if (type == EnchantType.GimmickKiller) return data.enchant_value3;
        if (EnchantType.ComprehensiveUPElement <= type && type <= EnchantType.ComprehensiveUpdimension) return data.enchant_value1;
        if (type == EnchantType.StackUP) return data.enchant_value2;

        return 0;
    }

    /// <summary>
    /// エンチャントの値を計算直前の状態へと変更する
    /// </summary>
    /// <param name="data"></param>
    /// <param name="totalEnchantValue"></param>
    /// <returns></returns>
    private static float GetCalcEnchantValue(EnchantMasterDataModel data, ref int totalEnchantValue)
    {
        // Adds this row to the running total through the ref parameter and returns the display
        // figure for the new total. Percent rows are summed as offsets from 100.
        EnchantType type = (EnchantType)data.enchant_id;
        int enchantValue = EnchantExtensions.GetEnchantValue(data);

        // データベースエラーなのかプログラムエラーなのですが、やる気がたりないのでここで対処
        if (IsPerValue(data) && totalEnchantValue == 0)
        {
            totalEnchantValue = 100;
        }

        // A GetBuff row for StatusChanges 17 with no amount is treated as 30.
        if (type == EnchantType.GetBuff && data.enchant_value1 == 17 && enchantValue == 0)
        {
            enchantValue = 30;
        }

        // 連結案件の為ここだけは個別対応
        if (type == EnchantType.GetBuff || type == EnchantType.GetDebuff)
            totalEnchantValue = enchantValue;
        else
            totalEnchantValue = totalEnchantValue + (IsPerValue(data)? (enchantValue - 100) : enchantValue);

        //--以下TotalValue値に足し算したあとの値となる
        if (EnchantType.AffectingAtk <= type && type <= EnchantType.AffectingBreakValue)
        {
            // Returns the offset for percent rows (130 gives 30) and the raw sum for flat rows
            // (500 stays 500).
            return (IsPerValue(data) ? (totalEnchantValue - 100) : totalEnchantValue);
        }
        if (EnchantType.AffectingRecast <= type && type <= EnchantType.AffectingChargeTime)
        {
            // Flat recast, cast and charge values are divided by 30. Example: 15 becomes 0.5,
            // later shown as "0.50秒".
            return (IsPerValue(data)? (totalEnchantValue - 100) : totalEnchantValue / 30.0f);
        }
        if (EnchantType.AffectingHeal <= type && type <= EnchantType.AffectingHpRestore)
        {
            // Heal through HP restore are always percent, so a total of 115 returns 15.
            return (totalEnchantValue - 100);
        }
        if (EnchantType.Kiriage <= type && type <= EnchantType.TargetHeal)
        {
            // Dodge is negated so that shortening reads as negative. Example: a total of 80
            // returns 20 and 120 returns -20, which CheckPositive counts as favourable.
            return (type == EnchantType.Dodge? -1 * (totalEnchantValue - 100) : totalEnchantValue - 100);
        }
        if (type == EnchantType.ExpBonus)
        {
            return totalEnchantValue;
        }
        // Covers Gain and UltCharge. Example: percent Gain with a total of 110 returns 10, and
        // flat Gain returns the sum unchanged.
        if (EnchantType.Gain <= type && type <= EnchantType.UltCharge)
        {
            return (IsPerValue(data) ? (totalEnchantValue - 100) : totalEnchantValue);
        }
        // Same 30 divisor as the recast group for flat values.
        if (type == EnchantType.CooldownReduced)
        {
            return (IsPerValue(data) ? (totalEnchantValue - 100) : totalEnchantValue / 30.0f);
        }
        if (EnchantType.GetBuff <= type && type <= EnchantType.GetDebuff)
        {
            return GetBuffDebufValue(data, totalEnchantValue);
        }
        if (EnchantType.SpecificAffectingDamage <= type && type <= EnchantType.SpecificAffectingBreak)
        {
            return (IsPerValue(data) ? (totalEnchantValue - 100): totalEnchantValue);
        }
        if (type == EnchantType.SpecificAffectingDamageCut)
        {
            // Damage cut is negated, so a percent total of 80 returns 20 and a flat total of 10
            // returns -10. The sign is then judged by CheckPositive.
            return (IsPerValue(data) ? (-1 * (totalEnchantValue - 100)) : -1 * totalEnchantValue);
        }
        if (type == EnchantType.SpecificAffectingHate)
        {
            return GetAffectingHateValue(data, totalEnchantValue);
        }
        if (type == EnchantType.GimmickKiller)
        {
            // Returns this row's own amount rather than the sum; the aggregator separately drops
            // GimmickKiller rows that do not exceed the stored total.
            return enchantValue;
        }
        if (EnchantType.ComprehensiveUPElement <= type && type <= EnchantType.ComprehensiveUpdimension)
        {
            return (totalEnchantValue);
        }
        if (type == EnchantType.StackUP)
            return (totalEnchantValue);

        return 0;
    }

    /// <summary>
    /// 合算した値をテキストへと変換する
    /// </summary>
    /// <param name="data"></param>
    /// <param name="enchantValue"></param>
    /// <returns></returns>
    private static string GetEnchantValueText(EnchantMasterDataModel data, float enchantValue)
    {
        // 表示されないのなら空文字
        if (!IsViewEnchantValue(data)) return string.Empty;

        string retText = enchantValue.ToString();
        EnchantType type = (EnchantType)data.enchant_id;
        // Resistance types always show ％, even when their IsPerValue switch is off.
        if (EnchantType.AffectingAtk <= type && type <= EnchantType.AffectingBreakValue)
        {
            return (IsPerValue(data) || type == EnchantType.AffectingStatusAilmentResist || type == EnchantType.AffectingElementResist ? retText + "％" : retText);
        }
        if (EnchantType.AffectingRecast <= type && type <= EnchantType.AffectingChargeTime)
        {
            // Percent rows show the offset with ％; flat rows show seconds with two decimals, so
            // 0.5 becomes "0.50秒".
            return (IsPerValue(data) ? retText + "％" : enchantValue.ToString("F2") + "秒");
        }
        if (EnchantType.AffectingHeal <= type && type <= EnchantType.AffectingHpRestore)
        {
            return retText + "％";
        }
        if (EnchantType.Kiriage <= type && type <= EnchantType.ExpBonus)
        {
            return retText + "％";
        }
        if (type == EnchantType.Gain)
        {
            // Gain drops the minus sign because its back text (回復 or 減少) already gives the
            // direction.
            return IsPerValue(data) ? retText.Replace("-", string.Empty) + "％" : retText.Replace("-", string.Empty);
        }
        if (type == EnchantType.UltCharge)
        {
            return IsPerValue(data) ? retText + "％" : retText;
        }
        if (type == EnchantType.CooldownReduced)
        {
            return (IsPerValue(data) ? retText + "％" : enchantValue.ToString("F2") + "秒");
        }
        if (EnchantType.GetBuff <= type && type <= EnchantType.GetDebuff)
        {
            // Buff and debuff figures are magnitudes from GetBuffDebufValue, so they always get ％.
            return retText + "％";
        }
        if (EnchantType.SpecificAffectingDamage <= type && type <= EnchantType.SpecificAffectingHate)
        {
            return (IsPerValue(data) ? retText + "％" : retText);
        }
        if (EnchantType.ComprehensiveUPElement <= type && type <= EnchantType.ComprehensiveUpdimension)
        {
            return retText;
        }
        // StackUP shows a count of stacks.
        if (type == EnchantType.StackUP)
            return retText + "個";

        return string.Empty;
    }

    private static bool IsViewEnchantValue(EnchantMasterDataModel data)
    {
        EnchantType type = (EnchantType)data.enchant_id;
        // The cancel types and CancelSpecialAtkAtAtkOnce describe abilities without amounts.
        if (EnchantType.CancelAtk <= type && type <= EnchantType.CancelSpecialAtkAtAtkOnce)
        {
            return false;
        }
        if (EnchantType.GetBuff <= type && type <= EnchantType.GetDebuff)
        {
            return IsViewBuffDebuffValue(data);
        }
        if (type == EnchantType.GimmickKiller)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// バフかデバフの内容が表示されるかどうか
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static bool IsViewBuffDebuffValue(EnchantMasterDataModel data)
    {
        // 41 is GetBuff in EnchantType. The checks are StatusChanges ranges in enum order. Debuffs
        // skip this block, so their value is always shown.
        if (data.enchant_id == 41)
        {
            StatusChanges type = (StatusChanges)data.enchant_value1;
            if (type == StatusChanges.Invincible) return false;
            // Hides values for the weapon-enchant and similar statuses below AtkBoost, but keeps
            // Regenerate, whose front text ends in "効果量:" and needs the number.
            if (StatusChanges.EnchantPoison <= type && type < StatusChanges.AtkBoost && type != StatusChanges.Regenerate) return false;
            if (StatusChanges.Guts <= type && type <= StatusChanges.NoCoolDown) return false;
            if (type == StatusChanges.MoveSpeedBoost) return false;
            if (StatusChanges.NewBerserk <= type && type <= StatusChanges.ResistConfusion) return false;
            return true;
        }
        return true;
    }

    /// <summary>
    /// バフかデバフの合算計算をここで行う
    /// </summary>
    /// <param name="data"></param>
    /// <param name="totalEnchantValue"></param>
    /// <returns></returns>
    private static int GetBuffDebufValue(EnchantMasterDataModel data, int totalEnchantValue)
    {
        // Elemental resist buffs show the raw total, and Regenerate shows 30 when the total is 0.
        // Everything else shows the distance from 100: 130 and 70 both give 30.
        if (data.enchant_id == 41)
        {
            StatusChanges type = (StatusChanges)data.enchant_value1;
            if (StatusChanges.FireResist <= type && type <= StatusChanges.DarkResist) return totalEnchantValue;
            if (type == StatusChanges.Regenerate)
                return (totalEnchantValue == 0 ? 30 : totalEnchantValue);
            else return (totalEnchantValue - 100 >= 0 ? totalEnchantValue - 100 : -1 * (totalEnchantValue - 100));
        }
        else return (totalEnchantValue - 100 >= 0 ? totalEnchantValue - 100 : -1 * (totalEnchantValue - 100));
    }

    /// <summary>
    /// 敵視値の上昇下昇の数値一本化
    /// </summary>
    /// <param name="data"></param>
    /// <param name="enchantValue"></param>
    /// <returns></returns>
    private static float GetAffectingHateValue(EnchantMasterDataModel data, int enchantValue)
    {
        // Returns the distance from 100 for percent rows, so 80 and 120 both give 20;
        // GetSpecificBackText supplies 上昇 or 減少.
        if (IsPerValue(data))
        {
            return (enchantValue - 100 >= 0 ? enchantValue - 100 : -1 * (enchantValue - 100));
        }

        return enchantValue;
    }
    #endregion

    #region その他
    /// <summary>
    /// 効果が上昇を示しているかどうか
    /// </summary>
    /// <param name="data"></param>
    /// <param name="enchantValue"></param>
    /// <returns></returns>
    private static bool CheckPositive(EnchantMasterDataModel data, float enchantValue)
    {
        // Hate changes always count as positive. For recast, cast, charge, Dodge and
        // CooldownReduced a negative value counts as favourable, and for everything else zero or
        // above does.
        EnchantType type = (EnchantType)data.enchant_id;
        if (type == EnchantType.AffectingHateValue || type == EnchantType.SpecificAffectingHate) { return true; }
        if (EnchantType.AffectingRecast <= type && type <= EnchantType.AffectingChargeTime) { return enchantValue < 0; }
        if (type == EnchantType.Dodge) { return enchantValue < 0; }
        if (type == EnchantType.CooldownReduced) { return enchantValue < 0; }

        return enchantValue >= 0;
    }

    /// <summary>
    /// 集計用のキーを作成して返す
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static int GetKey(EnchantMasterDataModel data)
    {
        // Builds the outer aggregation key: the enchant type plus a multiple of its distinguishing
        // field, negated for percent rows. Rows differing in element, command, action or percent
        // mode are kept in separate entries.
        int key = data.enchant_id;
        EnchantType type = (EnchantType)data.enchant_id;

        if (EnchantType.AffectingStatusAilmentResist <= type && type <= EnchantType.FlipAction)
        {
            // Heal, ult gauge and HP restore have their amount in value1, so value1 does not split
            // their key.
            if (type != EnchantType.AffectingHeal && type != EnchantType.AffectingUltGauge && type != EnchantType.AffectingHpRestore)
            {
                // 0 gets its own offset of 10000 so it cannot collide with positive values (×100)
                // or negative group commands (Abs ×1000). Example: AffectingBreakValue (8) with
                // value1 -1 gives 1008, and with 3 gives 308.
                if (data.enchant_value1 == 0)
                {
                    key += 10000;
                }
                else
                {
                    key += data.enchant_value1 > 0 ? data.enchant_value1 * 100 : Mathf.Abs(data.enchant_value1) * 1000;
                }
            }
        }
        else if ((int)EnchantType.AffectingBuffValue <= data.enchant_id && data.enchant_id <= (int)EnchantType.AffectingStatusAilmentStack)
        {
            if (data.enchant_value1 == 0)
            {
                key += 10000;
            }
            else
            {
                key += data.enchant_value1 > 0 ? data.enchant_value1 * 100 : Mathf.Abs(data.enchant_value1) * 1000;
            }
        }
        else if (EnchantType.CancelAtk <= type && type <= EnchantType.FlipAction)
        {
            if (data.enchant_value1 == 0)
            {
                key += 10000;
            }
            else
            {
                key += data.enchant_value1 > 0 ? data.enchant_value1 * 100 : Mathf.Abs(data.enchant_value1) * 1000;
            }
        }
        else if (type == EnchantType.CooldownReduced)
        {
            // Splits CooldownReduced by its command group in value3, e.g. group 2 adds 200.
            key += data.enchant_value3 * 100;
        }
        else if (EnchantType.GetBuff <= type && type <= EnchantType.GetDebuff)
        {
            // buffの場合は発動場所
            key += data.enchant_value1 * 100;
            // debuffの場合は解除者ID
            key += data.enchant_value3 * 10000;
        }
        else if (type == EnchantType.GimmickKiller)
        {
            // ギミックキラーは種類別
            key += data.enchant_value1 * 100;
            // 血統も追加
            key += data.enchant_value2 * 10000;
        }
        else if (type == EnchantType.ComprehensiveUPElement)
        {
            key += data.enchant_value2 * 1000;
        }
        else if (EnchantType.ComprehensiveUpStory <= type && type <= EnchantType.ComprehensiveUpdimension)
        {
            // value2 and value3 are spread by 100 and 1000000 so area or event and quest or floor
            // IDs stay apart; very large IDs make the int product overflow.
            key += data.enchant_value2 * 100;
            key += data.enchant_value3 * 1000000;
        }
        else if (type == EnchantType.StackUP)
        {
            key += data.enchant_value1 * 100;
        }

        // Negation keeps percent and flat rows of the same type and field apart; EnchantSort later
        // orders flat before percent.
        key *= (IsPerValue(data) ? -1 : 1);

        return key;
    }

    /// <summary>
    /// 集計用のキーを作成して返す
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static int GetTargetAndTriggerKey(EnchantMasterDataModel data)
    {
        // Types below Gain share key 0, so they always merge by effect key alone. From Gain on,
        // target, trigger type and both requirement values are packed. Example: target Me (0),
        // HpOver (1), value1 0 and value2 50 gives 500010.
        int key = 0;
        EnchantType type = (EnchantType)data.enchant_id;

        if ((int)type >= 38)
        {
            key += data.enchant_target_id;
            key += data.requirement_id * 10;
            key += data.requirement_value1 * 1000;
            key += data.requirement_value2 * 10000;
        }
        return key;
    }

    /// <summary>
    /// 属性による補正がかかっているかどうか
    /// </summary>
    /// <param name="enchantList"></param>
    /// <param name="unitData"></param>
    private static void SetMatchElement(List<UnitEnchantDetail> enchantList, UserUnitData unitData)
    {
        // Non-elemental entries are reset to matching with NotMatchElement -1. AffectingElementAtk
        // entries compare their first merged row's element with the unit's use_element, and
        // element 0 matches every unit.
        for (int i = 0; i < enchantList.Count; i++)
        {
            if (enchantList[i].EnchantTypeID != (int)EnchantType.AffectingElementAtk)
            {
                enchantList[i].IsMatchElement = true;
                enchantList[i].NotMatchElement = -1;
                continue;
            }

            if (unitData.unitDM.use_element == enchantList[i].EnchantData[0].enchant_value1 ||
                enchantList[i].EnchantData[0].enchant_value1 == 0)
            {
                enchantList[i].IsMatchElement = true;
                enchantList[i].NotMatchElement = -1;
            }
            else
            {
                // NotMatchElement keeps the element that did not match; -1 is used for matched
                // entries.
                enchantList[i].IsMatchElement = false;
                enchantList[i].NotMatchElement = enchantList[i].EnchantData[0].enchant_value1;
            }
        }
    }

    /// <summary>
    /// Among GetBuff or GetDebuff entries with HP or combo triggers, keeps only the easiest
    /// threshold visible. Existing entries under the same effect key may be hidden, and isDisable
    /// reports whether the incoming row should be.
    /// </summary>
    private static void CheckHigherTrigger(EnchantMasterDataModel data, Dictionary<int, UnitEnchantDetail> dic, ref bool isDisable)
    {
        EnchantType type = (EnchantType)data.enchant_id;
        if (type != EnchantType.GetBuff && type != EnchantType.GetDebuff)
        {
            return;
        }

        EnchantTrigger trigger = (EnchantTrigger)data.requirement_id;
        if (trigger == EnchantTrigger.HpOver ||
            trigger == EnchantTrigger.HpFewer)
        {
            // Entries already hidden are skipped, so they never hide anything else.
            foreach (var model in dic.Values)
            {
                if (model.IsDisableView)
                {
                    continue;
                }


                for (int i = 0; i < model.EnchantData.Count; i++)
                {
                    // Thresholds compare only when both use the same flat or percent mode.
                    if (model.EnchantData[i].requirement_value1 == data.requirement_value1)
                    {
                        if (trigger == EnchantTrigger.HpOver && model.EnchantData[i].requirement_id == (int)EnchantTrigger.HpOver)
                        {
                            // For HpOver the lower threshold stays visible. Example: existing 80
                            // and new 50 hide the existing one; existing 50 and new 80 hide the
                            // new one. Equal thresholds hide neither.
                            model.IsDisableView = model.EnchantData[i].requirement_value2 > data.requirement_value2;
                            if (!isDisable)
                            {
                                isDisable = model.EnchantData[i].requirement_value2 < data.requirement_value2;
                            }
                        }
                        else if (trigger == EnchantTrigger.HpFewer && model.EnchantData[i].requirement_id == (int)EnchantTrigger.HpFewer)
                        {
                            // For HpFewer the higher threshold stays visible.
                            model.IsDisableView = model.EnchantData[i].requirement_value2 < data.requirement_value2;
                            if (!isDisable)
                            {
                                isDisable = model.EnchantData[i].requirement_value2 > data.requirement_value2;
                            }
                        }
                    }
                }
            }
        }
        else if (trigger == EnchantTrigger.ComboOver ||
                trigger == EnchantTrigger.ComboFewer)
        {
            foreach (var model in dic.Values)
            {
                if (model.IsDisableView)
                {
                    continue;
                }

                for (int i = 0; i < model.EnchantData.Count; i++)
                {
                    if (trigger == EnchantTrigger.ComboOver && model.EnchantData[i].requirement_id == (int)EnchantTrigger.ComboOver)
                    {
                        // For ComboOver the lower combo count stays visible, and for ComboFewer
                        // below the higher one.
                        model.IsDisableView = model.EnchantData[i].requirement_value1 > data.requirement_value1;

                        if (!isDisable)
                        {
                            isDisable = model.EnchantData[i].requirement_value1 < data.requirement_value1;
                        }
                    }
                    else if (trigger == EnchantTrigger.ComboFewer && model.EnchantData[i].requirement_id == (int)EnchantTrigger.ComboFewer)
                    {
                        model.IsDisableView = model.EnchantData[i].requirement_value1 < data.requirement_value1;
                        if (!isDisable)
                        {
                            isDisable = model.EnchantData[i].requirement_value1 > data.requirement_value1;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For GetBuff, GetDebuff and GimmickKiller, compares the incoming row against entries of the
    /// same type and trigger key under any effect key. It keeps the stronger value3 visible.
    /// </summary>
    private static void CheckHigherEnchant(EnchantMasterDataModel data, int targetAndTriggerKey, Dictionary<int, Dictionary<int, UnitEnchantDetail>> dic, ref bool isDisable)
    {
        EnchantType type = (EnchantType)data.enchant_id;
        if (type != EnchantType.GetBuff && type != EnchantType.GetDebuff && type != EnchantType.GimmickKiller)
        {
            return;
        }

        foreach (var model in dic.Values)
        {
            foreach (var entry in model)
            {
                if (entry.Key != targetAndTriggerKey)
                {
                    continue;
                }

                if (entry.Value.EnchantTypeID != data.enchant_id)
                {
                    continue;
                }

                for (int i = 0; i < entry.Value.EnchantData.Count; i++)
                {
                    // Only rows with the same buff, debuff or gimmick kind in value1 compete;
                    // GimmickKiller also needs the same value2.
                    if (entry.Value.EnchantData[i].enchant_value1 != data.enchant_value1)
                    {
                        continue;
                    }

                    if (type == EnchantType.GimmickKiller && entry.Value.EnchantData[i].enchant_value2 != data.enchant_value2)
                    {
                        continue;
                    }

                    if (type == EnchantType.GetBuff && (data.enchant_value1 == (int)StatusChanges.Haste ||
                                                        data.enchant_value1 == (int)StatusChanges.CutDamage ||
                                                        data.enchant_value1 == (int)StatusChanges.CastBoost))
                    {
                        // For Haste, CutDamage and CastBoost the smaller value3 stays visible;
                        // their value is read as a distance below 100, so 70 shows as 30.
                        entry.Value.IsDisableView = entry.Value.EnchantData[i].enchant_value3 > data.enchant_value3;
                        if (!isDisable)
                        {
                            isDisable = entry.Value.EnchantData[i].enchant_value3 < data.enchant_value3;
                        }
                        continue;
                    }

                    // For other kinds the larger value3 stays visible. Existing entries are
                    // reassigned on each matching row, so a later comparison can also make one
                    // visible again.
                    entry.Value.IsDisableView = entry.Value.EnchantData[i].enchant_value3 < data.enchant_value3;
                    if (!isDisable)
                    {
                        isDisable = entry.Value.EnchantData[i].enchant_value3 > data.enchant_value3;
                    }
                }
            }
        }
    }

    /// <summary>
    /// optional: enchant_value 1
    /// enchant_id 補正割合・・・1,2,3,4,5,6,7,8  
    /// enchant_id 時間差・・・・9,10,11
    /// enchant_id 補正        
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private static int EnchantSort(UnitEnchantDetail a, UnitEnchantDetail b)
    {
        // Orders entries by type ID. Within one type, flat entries come before percent ones, and
        // then entries are ordered by their first row's value1, such as element or command.
        if (a.EnchantTypeID == b.EnchantTypeID &&
            !a.Equals(b))
        {
            if (IsPerValue(a.EnchantData[0]) != IsPerValue(b.EnchantData[0]))
            {
                if (IsPerValue(a.EnchantData[0]))
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // The int difference is small for these IDs, so subtraction gives the sign the
                // comparison needs.
                return (a.EnchantData[0].enchant_value1 - b.EnchantData[0].enchant_value1);
            }
        }

        return (a.EnchantTypeID - b.EnchantTypeID);
    }
    #endregion
}
