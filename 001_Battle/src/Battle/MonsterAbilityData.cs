/*
 * Keeps the monster gimmick abilities of one actor, indexed by ability type and then by Kind, and
 * decides when each one turns active or inactive. AddData stores or upgrades an entry and
 * immediately runs the activation rules, most of which depend on whether the actor is in
 * SuperArmor. Later, AllInvalidGimmickAbility, Die and the break and hit methods switch entries
 * off and show effects through the actor's GimmickController. The remaining getters are queried in
 * combat to scale push power, damage, gravity, hit correction and break values. Many of them apply
 * only when the stage gimmick manager reports that the gimmick holds against the attacking unit.
 */
using System.Collections.Generic;

namespace Battle
{
    public class MonsterAbilityData
    {
        /// <summary>
        /// The outer key is the ability type and the inner key is Kind. Each type/Kind pair holds
        /// at most one entry, replaced under the rules in AddData.
        /// </summary>
        private Dictionary<MonsterGimmickAbility, Dictionary<int, MonsterAbility>> Data = new Dictionary<MonsterGimmickAbility, Dictionary<int, MonsterAbility>>();
        private Actor actor;
        private GimmickController gimmickController;

        /// <summary>
        /// The actor must not be null. Its GimmickControllerClass is captured once here and used
        /// for every later effect call.
        /// </summary>
        public MonsterAbilityData(Actor actor)
        {
            this.Data.Clear();
            this.actor = actor;
            this.gimmickController = actor.GimmickControllerClass;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes this object, so it does not deactivate
        /// any gimmick or hide any effect.
        /// </summary>
        ~MonsterAbilityData()
        {
            this.Data.Clear();
            this.gimmickController = null;
            this.actor = null;
        }

        //アビリティデータの追加
        public void AddData(MonsterAbility monsterAbility)
        {
            // firstTime stays true only when the type/Kind pair is new, and CheckActivation uses
            // it only for MinionAffordBreak.
            bool firstTime = true;
            // A new type gets its own inner dictionary; a new Kind of an existing type is added
            // beside the others.
            if (!this.Data.ContainsKey(monsterAbility.AbilityType))
            {
                Dictionary<int, MonsterAbility> st = new Dictionary<int, MonsterAbility>();
                st.Add(monsterAbility.Kind, monsterAbility);
                this.Data.Add(monsterAbility.AbilityType, st);
            }
            else if (!this.Data[monsterAbility.AbilityType].ContainsKey(monsterAbility.Kind))
            {
                this.Data[monsterAbility.AbilityType].Add(monsterAbility.Kind, monsterAbility);
            }
            else
            {
                firstTime = false;
                // An existing entry is replaced when Overwrite prefers the new values or when the
                // new AbilityLevel is higher. Otherwise the old entry stays, but activation is
                // still checked.
                if (Overwrite(this.Data[monsterAbility.AbilityType][monsterAbility.Kind],monsterAbility) || this.Data[monsterAbility.AbilityType][monsterAbility.Kind].AbilityLevel < monsterAbility.AbilityLevel)
                {
                    this.Data[monsterAbility.AbilityType][monsterAbility.Kind] = monsterAbility;
                }
            }

            //効果発動チェック
            CheckActivation(monsterAbility, firstTime);
        }

        //同種効果を上書き可能かチェックする
        private bool Overwrite(MonsterAbility a,MonsterAbility b)
        {
            // a is the stored entry, b the incoming one, and true means b replaces a.
            // PushDisabled, BreakBarrier, Reborn and Duplicate keep the smaller Value1 (stored 50,
            // incoming 30 gives a replacement). MinionAffordBreak, GravityUP, DamageBarrier,
            // Reflection and Prison keep the larger. RandomHate and unlisted types are never
            // replaced here.
            switch (a.AbilityType)
            {
                case MonsterGimmickAbility.RandomHate:
                    break;
                case MonsterGimmickAbility.PushDisabled:
                case MonsterGimmickAbility.BreakBarrier:
                    if (a.Value1 > b.Value1)
                    {
                        return true;
                    }
                    break;
                // A Value1 of 0 outranks every other value and, once stored, is never replaced by
                // this check. Between nonzero values, the larger wins.
                case MonsterGimmickAbility.HitCorrectionDisabled:
                    if (a.Value1 != 0)
                    {
                        if (b.Value1 == 0)
                        {
                            return true;
                        }
                        else if (a.Value1 < b.Value1)
                        {
                            return true;
                        }
                    }
                    break;
                case MonsterGimmickAbility.MinionAffordBreak:
                    if (a.Value1 < b.Value1)
                    {
                        return true;
                    }
                    break;
                case MonsterGimmickAbility.GravityUP:
                    if (a.Value1 < b.Value1)
                    {
                        return true;
                    }
                    break;
                case MonsterGimmickAbility.DamageBarrier:
                    if (a.Value1 < b.Value1)
                    {
                        return true;
                    }
                    break;
                case MonsterGimmickAbility.Reborn:
                case MonsterGimmickAbility.Duplicate:
                    if (a.Value1 > b.Value1)
                    {
                        return true;
                    }
                    break;
                case MonsterGimmickAbility.Reflection:
                case MonsterGimmickAbility.Prison:
                    if (a.Value1 < b.Value1)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        //効果発動チェック
        private void CheckActivation(MonsterAbility ability, bool firstTime = false)
        {
            // Receives the incoming ability, but ActiveGimmickAbility works on the stored entries
            // of the whole type, so every Kind of that type is activated together. Reborn,
            // Duplicate, Reflection, Prison and unlisted types are not activated here.
            switch (ability.AbilityType)
            {
                case MonsterGimmickAbility.GradeUpDebuff:
                    //状態異常を確率で上位の状態異常へと変換する
                    ActiveGimmickAbility(ability.AbilityType);
                    break;
                case MonsterGimmickAbility.PushDisabled:
                case MonsterGimmickAbility.BreakBarrier:
                    //打ち上げ無効、絶対防御を削る能力はスーパーアーマーで発動
                    if (this.actor.Status.Condition == Condition.SuperArmor)
                    {
                        ActiveGimmickAbility(ability.AbilityType);
                    }
                    break;
                case MonsterGimmickAbility.RandomHate:
                    //敵対ヘイトをターゲットチェンジに変換(スロウダウンの流用)
                    ActiveGimmickAbility(ability.AbilityType);
                    break;
                case MonsterGimmickAbility.HitCorrectionDisabled:
                    //スーパーアーマー時以外は補正切れ
                    if (this.actor.Status.Condition != Condition.SuperArmor)
                    {
                        ActiveGimmickAbility(ability.AbilityType);
                        // The actor is registered with the stage gimmick manager again each time
                        // this condition holds.
                        PhotonSingleton<BattleManager>.Instance.stageGimmickManager.SetHitCorrectionDisabledUnit(this.actor);
                    }
                    break;
                case MonsterGimmickAbility.MinionAffordBreak:
                    {
                        //擬似ブレイク増やす、スーパーアーマー時はブレイク怯み無効
                        ((EnemyActorStatus)(this.actor.Status)).SetGimmickBreak();
                        // SetGimmickBreak runs on every check, including each repeated AddData and
                        // AllActiveGimmickAbility pass. Activation needs SuperArmor and the actor
                        // not currently taking damage.
                        if (this.actor.Status.Condition == Condition.SuperArmor && !this.actor.IsDamaging())
                        {
                            ActiveGimmickAbility(ability.AbilityType);
                        }

                        // ResetZakoBreak runs only when the pair was added for the first time and
                        // the actor is not taking damage.
                        if (firstTime && !this.actor.IsDamaging())
                        {
                            ((EnemyActorStatus)(this.actor.Status)).ResetZakoBreak();
                        }
                        break;
                    }
                case MonsterGimmickAbility.GravityUP:
                    //重力増幅、スーパーアーマー時以外で発動
                    if (this.actor.Status.Condition != Condition.SuperArmor)
                    {
                        ActiveGimmickAbility(ability.AbilityType);
                    }
                    break;
                case MonsterGimmickAbility.DamageBarrier:
                    //スーパーアーマー時に発動
                    if (this.actor.Status.Condition == Condition.SuperArmor)
                    {
                        ActiveGimmickAbility(ability.AbilityType);
                    }
                    break;
                case MonsterGimmickAbility.Reborn:
                case MonsterGimmickAbility.Duplicate:
                case MonsterGimmickAbility.Reflection:
                case MonsterGimmickAbility.Prison:
                    //決まった時に発動、BASEとかに登録しておく
                    break;
            }
        }

        //効果無効チェック
        private void ChackInvalidation(MonsterAbility ability)
        {
            // Mirrors CheckActivation: a type is switched off when the actor's condition is the
            // opposite of the one that activates it. GradeUpDebuff, RandomHate and DamageBarrier
            // are kept.
            switch (ability.AbilityType)
            {
                case MonsterGimmickAbility.GradeUpDebuff:
                    //永続発動
                    break;
                case MonsterGimmickAbility.PushDisabled:
                case MonsterGimmickAbility.BreakBarrier:
                    //スーパーアーマー以外なら強制無効
                    if (this.actor.Status.Condition != Condition.SuperArmor)
                    {
                        InvalidGimmickAbility(ability.AbilityType);
                    }
                    break;
                case MonsterGimmickAbility.RandomHate:
                    //永続発動
                    break;
                case MonsterGimmickAbility.HitCorrectionDisabled:
                    //スーパーアーマー時は強制無効
                    if (this.actor.Status.Condition == Condition.SuperArmor)
                    {
                        InvalidGimmickAbility(ability.AbilityType);
                    }
                    break;
                case MonsterGimmickAbility.MinionAffordBreak:
                    //スーパーアーマー以外なら強制無効
                    if (this.actor.Status.Condition != Condition.SuperArmor)
                    {
                        InvalidGimmickAbility(ability.AbilityType);
                    }
                    break;
                case MonsterGimmickAbility.GravityUP:
                    //スーパーアーマー時は強制無効
                    if (this.actor.Status.Condition == Condition.SuperArmor)
                    {
                        InvalidGimmickAbility(ability.AbilityType);
                    }
                    break;
                case MonsterGimmickAbility.DamageBarrier:
                    //継続
                    break;
                case MonsterGimmickAbility.Reborn:
                case MonsterGimmickAbility.Duplicate:
                case MonsterGimmickAbility.Reflection:
                case MonsterGimmickAbility.Prison:
                    //何もしない
                    break;
            }
        }

        //死亡時挙動
        private void ChackDieEffect(MonsterAbility ability)
        {
            // On death, GradeUpDebuff, MinionAffordBreak, Reborn, Duplicate, Reflection and Prison
            // stay as they are, and the other six listed types are switched off.
            switch (ability.AbilityType)
            {
                case MonsterGimmickAbility.GradeUpDebuff:
                    //永続発動
                    break;
                case MonsterGimmickAbility.PushDisabled:
                case MonsterGimmickAbility.BreakBarrier:
                case MonsterGimmickAbility.RandomHate:
                case MonsterGimmickAbility.HitCorrectionDisabled:
                    //無効
                    InvalidGimmickAbility(ability.AbilityType);
                    break;
                case MonsterGimmickAbility.MinionAffordBreak:
                    //永続発動
                    break;
                case MonsterGimmickAbility.GravityUP:
                case MonsterGimmickAbility.DamageBarrier:
                    //無効
                    InvalidGimmickAbility(ability.AbilityType);
                    break;
                case MonsterGimmickAbility.Reborn:
                case MonsterGimmickAbility.Duplicate:
                case MonsterGimmickAbility.Reflection:
                case MonsterGimmickAbility.Prison:
                    //何もしない
                    break;
            }
        }

        //全てのギミック効果を発動させる
        public void AllActiveGimmickAbility()
        {
            // Runs CheckActivation for each stored entry with firstTime false, so ResetZakoBreak
            // is never reached from here. Because activation covers the whole type, later entries
            // of an already active type produce no new effect.
            foreach (var type in this.Data.Values)
            {
                foreach (var data in type.Values)
                {
                    CheckActivation(data);
                }
            }
        }

        //指定種類のギミック効果を発動させる
        public void ActiveGimmickAbility(MonsterGimmickAbility type)
        {
            // Only inactive entries change, so a second call does not replay the IN animation. The
            // effect object for a type/Kind pair is created the first time and reused afterwards.
            if (this.Data.ContainsKey(type))
            {
                foreach (var data in this.Data[type].Values)
                {
                    if (!data.GetActive())
                    {
                        data.SetActive(true);
                        
                        //発動エフェクト表示
                        if (!gimmickController.GetGimmickContainsKey(data.AbilityType, data.Kind))
                        {
                            gimmickController.SetGimmickObj(Singleton<BattleEffectManager>.Instance.GetGimmickEffect(data), this.actor.ModelTransform.gameObject, data.AbilityType, data.Kind);
                        }
                        gimmickController.PlayEffectAnimation(data.AbilityType, data.Kind, GimmickEffectController.GimmickAnima.IN);
                    }
                }
            }
        }

        //全てのギミック効果を無効にする
        public void AllInvalidGimmickAbility()
        {
            foreach (var type in this.Data.Values)
            {
                foreach (var data in type.Values)
                {
                    ChackInvalidation(data);
                }
            }
        }

        //指定種類のギミック効果を無効にする
        public void InvalidGimmickAbility(MonsterGimmickAbility type)
        {
            // Only active entries change. MinionAffordBreak shows the BREAK animation and every
            // other type shows INVALID.
            if (this.Data.ContainsKey(type))
            {
                foreach (var data in this.Data[type].Values)
                {
                    if (data.GetActive())
                    {
                        data.SetActive(false);

                        //無効化エフェクト表示
                        gimmickController.PlayEffectAnimation(data.AbilityType, data.Kind, type == MonsterGimmickAbility.MinionAffordBreak ? GimmickEffectController.GimmickAnima.BREAK : GimmickEffectController.GimmickAnima.INVALID);
                    }
                }
            }
        }

        //攻撃を受けた時にブレイク無効アビリティを無効化
        public void AttackBreakGimmickAbility(long userunitID)
        {
            // Only these five types can be broken by a hit; BreakBarrier, RandomHate,
            // GradeUpDebuff and the rest are untouched.
            BreakGimmickAbility(MonsterGimmickAbility.PushDisabled, userunitID);
            BreakGimmickAbility(MonsterGimmickAbility.HitCorrectionDisabled, userunitID);
            BreakGimmickAbility(MonsterGimmickAbility.MinionAffordBreak, userunitID);
            BreakGimmickAbility(MonsterGimmickAbility.DamageBarrier, userunitID);
            BreakGimmickAbility(MonsterGimmickAbility.GravityUP, userunitID);
        }

        //指定種類のブレイクギミック効果を解除してブレイク状態にする
        public void BreakGimmickAbility(MonsterGimmickAbility type, long userunitID)
        {
            // For each active entry, the stage gimmick manager's answer for this unit becomes the
            // new active flag. False breaks the entry and shows BREAK; true keeps it and shows
            // HIT, except that PushDisabled shows nothing.
            if (this.Data.ContainsKey(type))
            {
                foreach (var data in this.Data[type].Values)
                {
                    if (data.GetActive())
                    {
                        data.SetActive(PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetGimmickBreakAbility(data.AbilityType, data.Kind, data.AbilityLevel, userunitID));
                        if (!data.GetActive())
                        {
                            //ブレイクエフェクト表示
                            gimmickController.PlayEffectAnimation(data.AbilityType, data.Kind, GimmickEffectController.GimmickAnima.BREAK);
                            // The sound plays on the effect object, so it is skipped when no
                            // effect object exists.
                            if (gimmickController.GetEffectObj(data.AbilityType, data.Kind) != null)
                            {
                                Singleton<CriSoundManager>.Instance.PlayGimmickSE(gimmickController.GetEffectObj(data.AbilityType, data.Kind),(int) data.AbilityType);
                            }
                        }
                        else
                        {
                            if (type != MonsterGimmickAbility.PushDisabled)
                            {
                                //ブレイクできなかったエフェクト表示
                                gimmickController.PlayEffectAnimation(data.AbilityType, data.Kind, GimmickEffectController.GimmickAnima.HIT);
                            }
                        }
                    }
                }
            }
        }

        //指定種類のギミック効果がヒットに反応できるであれば反応させる
        public void HitGimmickAbility(MonsterGimmickAbility type, long userunitID)
        {
            // Works like BreakGimmickAbility, but switching an entry off shows nothing. HIT
            // appears only while the entry stays active, and inactive entries are never
            // reconsidered.
            if (this.Data.ContainsKey(type))
            {
                foreach (var data in this.Data[type].Values)
                {
                    if (data.GetActive())
                    {
                        data.SetActive(PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetGimmickBreakAbility(data.AbilityType, data.Kind, data.AbilityLevel, userunitID));
                        if (PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetGimmickBreakAbility(data.AbilityType, data.Kind, data.AbilityLevel, userunitID))
                        {
                            //ヒットエフェクト表示
                            gimmickController.PlayEffectAnimation(data.AbilityType, data.Kind, GimmickEffectController.GimmickAnima.HIT);
                        }
                    }
                }
            }
        }

        //GradeUpDebuffによって状態異常を上位にする(ブレイクが成功した時のみ上位になる)
        public StatusAilment ConversionStatusAilment(StatusAilment ailment, long userunitID)
        {
            // GradeUpDebuff entries are keyed by the ailment's integer value as Kind. The active
            // flag is not checked, only whether the stage gimmick manager returns true for this
            // unit and the entry's level.
            if (this.Data.ContainsKey(MonsterGimmickAbility.GradeUpDebuff) && this.Data[MonsterGimmickAbility.GradeUpDebuff].ContainsKey((int)ailment))
            {
                if (PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetGimmickBreakAbility(MonsterGimmickAbility.GradeUpDebuff, (int)ailment, this.Data[MonsterGimmickAbility.GradeUpDebuff][(int)ailment].AbilityLevel, userunitID))
                {
                    return GetConversionStatusAilment(ailment);
                }
            }
            return ailment;
        }

        //同等上位の状態異常を取得する
        private StatusAilment GetConversionStatusAilment(StatusAilment ailment)
        {
            // Ailments outside this table come back unchanged.
            switch (ailment)
            {
                case StatusAilment.Poison:
                    return StatusAilment.GradeUpPoison;
                case StatusAilment.Paralysis:
                    return StatusAilment.GradeUpParalysis;
                case StatusAilment.Freeze:
                    return StatusAilment.GradeUpFreeze;
                case StatusAilment.Burn:
                    return StatusAilment.GradeUpBurn;
                case StatusAilment.Feather:
                    return StatusAilment.GradeUpFeather;
                case StatusAilment.Curse:
                    return StatusAilment.GradeUpCurse;
                case StatusAilment.Silence:
                    return StatusAilment.GradeUpSilence;
                case StatusAilment.Blind:
                    return StatusAilment.GradeUpBlind;
                case StatusAilment.Death:
                    return StatusAilment.GradeUpDeath;
                case StatusAilment.Confusion:
                    return StatusAilment.GradeUpConfusion;
                case StatusAilment.Charm:
                    return StatusAilment.GradeUpCharm;
                default:
                    return ailment;
            }
        }

        //PushDisabledによってノックバック力を下げる
        public float GetPushPower(float power)
        {
            // Value1 is a percentage applied once per active entry, so several entries compound:
            // power 10 with 50 and 40 gives 10 × 0.5 × 0.4 = 2. Unlike the damage methods, this
            // does not check the attacking unit.
            if (this.Data.ContainsKey(MonsterGimmickAbility.PushDisabled))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.PushDisabled].Values)
                {
                    if (data.GetActive())
                    {
                        power = (power * data.Value1) / 100f;
                    }
                }
            }
            return power;
        }

        /// <summary>
        /// Same as the float version, but integer division after each step drops fractions: 7 with
        /// 50 gives 350 / 100 = 3.
        /// </summary>
        public int GetPushPower(int power)
        {
            if (this.Data.ContainsKey(MonsterGimmickAbility.PushDisabled))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.PushDisabled].Values)
                {
                    if (data.GetActive())
                    {
                        power = (power * data.Value1) / 100;
                    }
                }
            }
            return power;
        }

        /// <summary>
        /// Uses Value2 as the percentage, and only for active entries the stage gimmick manager
        /// reports as holding against this unit. For example, 1000 damage with Value2 20 gives 200.
        /// </summary>
        public int GetPushDisabledDamage(int damage, long userunitID)
        {
            if (this.Data.ContainsKey(MonsterGimmickAbility.PushDisabled))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.PushDisabled].Values)
                {
                    if (data.GetActive() && PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetGimmickBreakAbility(data.AbilityType, data.Kind, data.AbilityLevel, userunitID))
                    {
                        damage = (damage * data.Value2) / 100;
                    }
                }
            }
            return damage;
        }

        /// <summary>
        /// Ignores the active flag. When the stage gimmick manager reports a changed default
        /// gravity for a Kind and level, that entry's Value1 is read as a percentage, and the last
        /// such entry wins. Value1 150 gives 1.5; no match or a non-positive value gives 1.
        /// </summary>
        public float DefaultGravity()
        {
            float gravity = 1f;
            float gravityUp = 0f;
            if (this.Data.ContainsKey(MonsterGimmickAbility.GravityUP))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.GravityUP].Values)
                {
                    //通常の重力が変化するかどうかステージレベル毎のデータを参照し変化している場合は変更する
                    if (PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetDefaultGravity(data.Kind,data.AbilityLevel))
                    {
                        gravityUp = data.Value1 / 100f;
                    }
                }
            }
            if (gravityUp > 0f)
            {
                return gravity * gravityUp;
            }
            return gravity;
        }

        /// <summary>
        /// Active, holding entries are summed rather than compounded: Value1 100 and 50 make 150,
        /// so a stack of 10 becomes 15. A sum of 0 or less leaves the stack unchanged.
        /// </summary>
        public int GetGravityUP(int gravityStack, long userunitID)
        {
            int gravityUP = 0;
            if (this.Data.ContainsKey(MonsterGimmickAbility.GravityUP))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.GravityUP].Values)
                {
                    if (data.GetActive() && PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetGimmickBreakAbility(data.AbilityType, data.Kind, data.AbilityLevel, userunitID))
                    {
                        gravityUP += data.Value1;
                    }
                }
            }
            if (gravityUP <= 0)
            {
                return gravityStack;
            }
            return (gravityStack * gravityUP) / 100;
        }

        /// <summary>
        /// Starts at 1 and takes the largest Value1 among active, holding entries, but a Value1 of
        /// 0 overrides all others and stays. Values 3 and 5 give 5, values 5 and 0 give 0, and no
        /// match gives 1.
        /// </summary>
        public int GetHitCorrectionValue(long userunitID)
        {
            int hitCorrectionValue = 1;
            if (this.Data.ContainsKey(MonsterGimmickAbility.HitCorrectionDisabled))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.HitCorrectionDisabled].Values)
                {
                    if (data.GetActive() && PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetGimmickBreakAbility(data.AbilityType, data.Kind, data.AbilityLevel, userunitID))
                    {
                        if (hitCorrectionValue != 0 && hitCorrectionValue < data.Value1)
                        {
                            hitCorrectionValue = data.Value1;
                        }
                        else if (data.Value1 == 0)
                        {
                            hitCorrectionValue = data.Value1;
                        }
                    }
                }
            }
            return hitCorrectionValue;
        }

        /// <summary>
        /// Takes the largest Value1 among all MinionAffordBreak entries, active or not, as a
        /// percentage: Break 30 with 150 gives 45. Without a positive value, Break is returned
        /// unchanged.
        /// </summary>
        public int GetBreakValue(int Break)
        {
            int addBreakVal = 0;
            if (this.Data.ContainsKey(MonsterGimmickAbility.MinionAffordBreak))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.MinionAffordBreak].Values)
                {
                    if (addBreakVal < data.Value1)
                    {
                        addBreakVal = data.Value1;
                    }
                }
            }
            if (addBreakVal > 0)
            {
                return (Break * addBreakVal) / 100;
            }
            return Break;
        }

        /// <summary>
        /// Becomes true as soon as one entry does not hold against the unit according to the stage
        /// gimmick manager. The active flag is ignored, and with no entries the result is false.
        /// </summary>
        public bool GetEnemyBreak(long userunitID)
        {
            bool retBreak = false;
            if (this.Data.ContainsKey(MonsterGimmickAbility.MinionAffordBreak))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.MinionAffordBreak].Values)
                {
                    // Reassigned for each entry until one yields true, which ends the loop.
                    retBreak =! PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetGimmickBreakAbility(data.AbilityType, data.Kind, data.AbilityLevel, userunitID);
                    if (retBreak)
                    {
                        break;
                    }
                }
            }
            return retBreak;
        }

        /// <summary>
        /// Each active, holding entry zeroes damage that does not exceed its Value1 and passes
        /// larger damage unchanged. With Value1 500, a hit of 500 becomes 0 and 501 stays 501; once
        /// zeroed, damage stays 0 for later entries.
        /// </summary>
        public int GetDamageBarrierValue(int Damage, long userunitID)
        {
            if (this.Data.ContainsKey(MonsterGimmickAbility.DamageBarrier))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.DamageBarrier].Values)
                {
                    if (data.GetActive() && PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetGimmickBreakAbility(data.AbilityType, data.Kind, data.AbilityLevel, userunitID))
                    {
                        Damage = Damage > data.Value1 ? Damage : 0;
                    }
                }
            }
            return Damage;
        }

        //指定のデータを取得
        public MonsterAbility GetData(MonsterGimmickAbility type, int kind)
        {
            // Returns null when either the type or the Kind is missing.
            if (this.Data.ContainsKey(type) && this.Data[type].ContainsKey(kind))
            {
                return this.Data[type][kind];
            }
            return null;
        }

        //指定の効果が獲得しているかチェック
        public bool CheckAbility(MonsterGimmickAbility type, int kind)
        {
            if (this.Data.ContainsKey(type) && this.Data[type].ContainsKey(kind))
            {
                return true;
            }
            return false;
        }

        //指定の効果が獲得しているかチェック
        public bool CheckAbility(MonsterGimmickAbility type)
        {
            if (this.Data.ContainsKey(type))
            {
                foreach (var data in this.Data[type].Values)
                {
                    if (data != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //指定の効果が獲得しているかつ発動済みかチェック
        public bool CheckAbilityActive(MonsterGimmickAbility type, int kind)
        {
            if (this.Data.ContainsKey(type) && this.Data[type].ContainsKey(kind))
            {
                return this.Data[type][kind].GetActive();
            }
            return false;
        }

        //指定の効果が獲得しているかつ発動済みかチェック
        public bool CheckAbilityActive(MonsterGimmickAbility type)
        {
            // True when any Kind of the type is active.
            if (this.Data.ContainsKey(type))
            {
                foreach (var data in this.Data[type].Values)
                {
                    if (data.GetActive())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //未発動のギミック効果のギミックIDをカンマ区切りで返す
        public string GetNoActiveGimmick()
        {
            // Lists the GimmickID of each inactive entry in dictionary enumeration order, for
            // example "12,15". Returns an empty string when every entry is active or none exist.
            string noActiveGimmick = string.Empty;
            bool first = true;
            foreach (var type in this.Data)
            {
                foreach (var data in type.Value.Values)
                {
                    if (!data.GetActive())
                    {
                        if (first)
                        {
                            noActiveGimmick = data.GimmickID.ToString();
                            first = false;
                        }
                        else
                        {
                            noActiveGimmick += "," + data.GimmickID.ToString();
                        }
                    }
                }
            }
            return noActiveGimmick;
        }

        //発動済みのギミックだったものを無効にする
        public void SetReconnectGimmick(string[] gimmickData)
        {
            // Matches each GimmickID's ToString exactly against the given strings, and switches
            // off only entries that are currently active, showing INVALID. gimmickData must not be
            // null, because the List constructor throws on null.
            List<string> gimmickList = new List<string>(gimmickData);
            foreach (var type in this.Data)
            {
                foreach (var data in type.Value.Values)
                {
                    if (data.GetActive() && gimmickList.Contains(data.GimmickID.ToString()))
                    {
                        data.SetActive(false);
                        //無効化エフェクト表示
                        gimmickController.PlayEffectAnimation(data.AbilityType, data.Kind, GimmickEffectController.GimmickAnima.INVALID);
                    }
                }
            }
        }

        //MinionAffordBreakの情報を取得
        public MonsterAbility MinionAffordBreak()
        {
            // Returns the first entry in enumeration order when several Kinds exist, or null when
            // the type is absent.
            if (this.Data.ContainsKey(MonsterGimmickAbility.MinionAffordBreak))
            {
                foreach (var data in this.Data[MonsterGimmickAbility.MinionAffordBreak].Values)
                {
                    return data;
                }
            }
            return null;
        }

        //死亡時の処理
        public void Die()
        {
            // Applies the death rules of ChackDieEffect to every stored entry.
            foreach (var type in this.Data.Values)
            {
                foreach (var data in type.Values)
                {
                    ChackDieEffect(data);
                }
            }
        }
    }
}
