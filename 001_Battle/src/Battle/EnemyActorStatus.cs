/*
 * Holds one enemy's battle stats and turns incoming hits into hate, damage, break-gauge loss, part
 * durability and status-ailment stacks. SetParamsRPC loads the base values from the monster master
 * data and then calls SetParts, which builds the per-part dictionary keyed by part id. The
 * weak/strong element checks, GetDamage, Break and CheckPartsDurability all look parts up in that
 * dictionary, and part id 1 supplies the whole unit's ailment resists. Hit picks a path by skill
 * type. Results go out as Photon RPCs to PhotonTargets.All, and each client applies them to its
 * own copy, updating the UI, mission counters and orb drops. The break gauge is also capped by a
 * gimmick gauge that SetGimmickBreak sets and ResetZakoBreak refills.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Battle
{
    /// <summary>
    /// 敵全般のステータス.
    /// </summary>
    public class EnemyActorStatus : ActorStatus
    {
        /// <summary>
        /// Set from the monster master row's base_id in SetParamsRPC. Its string form is the key
        /// into both the base master data and the parts master data, so it must be set before
        /// SetParts runs.
        /// </summary>
        [SerializeField]
        protected ObscuredInt unitBaseID = 0; //!< ユニットベースID.
        
        /// <summary>
        /// Cap and refill value for the break gauge under the minion break gimmick. SetGimmickBreak
        /// sets it and never leaves it below 1. It is the divisor of the gauge ratio shown in the
        /// UI.
        /// </summary>
        [SerializeField]
        private ObscuredInt gimmickBP = 0; //!< ギミック用のゲージ.

        /// <summary>
        /// Copied from part 1's rust resist in SetParts. Read by SetStatusAilmentResist and by the
        /// rust bonus in Break.
        /// </summary>
        [SerializeField]
        protected ObscuredInt rustResist = 0; //!< 錆耐性.

        //--------------------
        protected ObscuredInt poisonDamage = 0; //!< 毒ダメージ.

        /// <summary>
        /// Debuff ids copied from the monster master row. Read only through the properties below.
        /// </summary>
        protected ObscuredInt useDebuff1 = 0; //!< 使用デバフ1.
        protected ObscuredInt useDebuff2 = 0; //!< 使用デバフ2.

        /// <summary>
        /// Weak elements copied from master data. IsWeakElement does not read these; it judges by
        /// each part's ElementResists values instead.
        /// </summary>
        protected ObscuredInt weakElement1 = 0; //!< 弱点属性1.
        protected ObscuredInt weakElement2 = 0; //!< 弱点属性2.

        /// <summary>
        /// Part id to per-part stats, filled by SetParts. Dictionary.Add throws on a duplicate key,
        /// so SetParts expects this to be empty and each parts_id to be unique.
        /// </summary>
        protected IDictionary<int, EnemyParts> partsDictionary = new Dictionary<int, EnemyParts>();


        //--------------------
        #region プロパティ

        public ObscuredInt UnitBaseID
        {
            get { return unitBaseID; }
        }

        /// <summary>
        /// Effective agility. It is recomputed from base agi only while a speed-changing state is
        /// active; otherwise base agi is returned untouched.
        /// </summary>
        public override ObscuredInt Agi
        {
            get
            {
                // Rage and MoveSpeedBoost share one +50% bonus, so having both does not stack it.
                // AgiBoost adds a separate term on top.
                if( (State.Rage == this.state) ||
                    (true == HasStatusChange( StatusChanges.AgiBoost)) ||
                    (true == HasStatusChange( StatusChanges.MoveSpeedBoost)) )
                {
                    // 値を再計算.
                    changedAgi = agi;

                    // 暴走バフ.
                    if( (State.Rage == this.state) ||
                        true == HasStatusChange(StatusChanges.MoveSpeedBoost))
                    {
                        // Adds half of base agi, truncated. For example, agi 40 becomes 40 + 20 =
                        // 60.
                        changedAgi += (ObscuredInt)(int)((int)agi * 0.5f);
                    }

                    // 俊敏リンク.
                    if (true == HasStatusChange(StatusChanges.AgiBoost))
                    {
                        // The AgiBoost buff value is a percentage of base agi, so only the part
                        // above 100% is added. With agi 40 and buff 150: 40 * 1.5 - 40 = +20.
                        // Together with rage that gives 40 + 20 + 20 = 80.
                        changedAgi += (ObscuredInt)(int)((int)agi * GetBuffValue(StatusChanges.AgiBoost) * 0.01f - (int)agi);
                    }

                    // The result is also kept in the inherited changedAgi field.
                    return changedAgi;
                }
                return agi;
            }
        }

        /// <summary>
        /// ギミック用のブレイクゲージ.
        /// </summary>
        private ObscuredInt GimmickBP
        {
            get { return gimmickBP; }
        }

        public ObscuredInt RustResist
        {
            get { return rustResist; }
        }

        public ObscuredInt PoisonDamage
        {
            get
            {
                return poisonDamage;
            }
        }

        public ObscuredInt UseDebuff1
        {
            get
            {
                return useDebuff1;
            }
        }

        public ObscuredInt UseDebuff2
        {
            get
            {
                return useDebuff2;
            }
        }

        public ObscuredInt WeakElement1
        {
            get
            {
                return weakElement1;
            }
        }

        public ObscuredInt WeakElement2
        {
            get
            {
                return weakElement2;
            }
        }

        #endregion
        // プロパティ

        //--------------------
        // デフォルト設定
        protected override void Setup()
        {
            // Defaults applied before the master data is loaded: enemy layer, Minion actor type
            // and no condition.
            this.BaseLayer = LayerType.Enemy;

            actorType = Battle.ActorType.Minion;
            condition = Battle.Condition.None;
        }

        /// <summary>
        /// 敵情報をセット.
        /// </summary>
        /// <param name="unitID">ユニットID.</param>
        [PunRPC]
        protected override void SetParamsRPC( int unitID, int bossIndex )
        {
            // ユニットIDセット
            this.unitID = unitID;

            // マスターデータの取得.
            MonsterDataModel monsterModel = CacheManager.MonsterMasterData[this.unitID.ToString()];
            // The unit row gives base_id, and base_id in turn keys the base row that supplies name
            // and race.
            unitBaseID = monsterModel.base_id;
            MonsterBaseDataModel monsterModelBase = CacheManager.MonsterBaseMasterData[this.unitBaseID.ToString()];

            // 名前セット.
            unitName = monsterModelBase.name;

            // 種族セット.
            race = (Race)monsterModelBase.category;

            // ステータスセット.
            // 入力されている値は%.
            hp = (int)(monsterModel.hp * Singleton<BattleMasterDataManager>.Instance.DifficultyModulus.MinionHp) / 100;

            // デバッグ用.
            if (Singleton<BattleConfig>.Instance.MaxEnemyHP) {
                // The BattleConfig debug switch replaces the difficulty-scaled HP computed just
                // above.
                hp = 1000000000;
            }

            // Current HP starts full. The MinEnemyHP switch below then drops current HP to 1 while
            // leaving max HP intact.
            remainHP = hp;

            // デバッグ用.
            if (Singleton<BattleConfig>.Instance.MinEnemyHP)
            {
                remainHP = 1;
            }

            // Break gauge maximum from master data. The EasyBreak switch can reduce it to 1, and
            // remainBP is then filled to this value.
            bp = monsterModel.break_gauge;

            // デバッグ用.
            if (Singleton<BattleConfig>.Instance.EasyBreak)
            {
                bp = 1;
            }

            // 値調整
            remainBP = bp;

            // Attack is scaled by the difficulty percentage and truncated. For example, atk 200
            // with MinionAtk 120 gives 200 * 120 / 100 = 240.
            atk = (int)(monsterModel.atk * Singleton<BattleMasterDataManager>.Instance.DifficultyModulus.MinionAtk) / 100;
            agi = monsterModel.agi;
            gravity = monsterModel.gravity;
            mass = monsterModel.mass;
            barrier = monsterModel.barrier;
            forceKnockbackResist = monsterModel.hk_resist;
            absorbResist = monsterModel.absorb_resist;
            ai = monsterModel.monster_ai_id;
            poisonDamage = monsterModel.poison;

            // A floating value of 1 marks an airborne unit; any other value means grounded.
            IsFloatingUnit = (1 == monsterModel.floating); // 空中フラグ.
            // The unit can be pushed only when collision_flag is 0.
            IsPushedUnit = (0 == monsterModel.collision_flag); // 衝突判定あり.

            // The useElement fields are inherited from ActorStatus.
            useElement1 = monsterModel.use_element1;
            useElement2 = monsterModel.use_element2;

            useDebuff1 = monsterModel.use_debuff1;
            useDebuff2 = monsterModel.use_debuff2;

            weakElement1 = monsterModel.weak_element1;
            weakElement2 = monsterModel.weak_element2;

            // 部位情報セット.
            SetParts();

            // ステータスUIを設定する.
            Singleton<BattleUIController>.Instance.SetStatusGauge(
                StatusGaugeController.StatusGaugeType.Zako,
                gameObject, actor.photonView.viewID);
        }


        /// <summary>
        /// 部位情報セット.
        /// </summary>
        protected virtual void SetParts()
        {
            // マスターデータの取得.
            Dictionary<string, MonsterPartsDataModel> monsterPartsModel
                = CacheManager.MonsterPartsMasterData[this.UnitBaseID.ToString()];

            // One EnemyParts is built per parts master row for this base id.
            foreach (KeyValuePair<string, MonsterPartsDataModel> partsData in monsterPartsModel)
            {
                // ステータスセット (マスターデータ→ここでセット).
                EnemyParts enemyParts = new EnemyParts();
                // Durability is a percentage of max HP, so this needs HP set first. For example,
                // HP 5000 with hitpoint 20 gives 1000.
                enemyParts.PartsDurability = (int)((int)HP * partsData.Value.hitpoint * 0.01f);

                // デバッグ用.
                if (Singleton<BattleConfig>.Instance.EasyPartsBreak)
                {
                    // Debug switch: every part breaks on its first damaging hit of a matching
                    // attack type.
                    enemyParts.PartsDurability = 1;
                }

                // A weakness of 1 or more makes the part a weakpoint; a value of exactly 2 also
                // limits it to back attacks.
                enemyParts.IsWeakpoint = (1 <= partsData.Value.weakness);
                enemyParts.IsOnlyBackAttack = (partsData.Value.weakness == 2);
                // Master percentages become multipliers. For example, damage 150 becomes 1.5,
                // which GetDamage applies, and break_ feeds BreakCoefficient for Break.
                enemyParts.DamageCoefficient = partsData.Value.damage * 0.01f;
                enemyParts.BreakCoefficient = partsData.Value.break_ * 0.01f;

                // レジスト
                MonsterResistDataModel monsterResistModel = CacheManager.MonsterResistMasterData[partsData.Value.id.ToString()];
                // The resist row is keyed by the part row's id, not by parts_id. Its four
                // attack-type entries are what GetDamage indexes with the hit's AtkElement.
                enemyParts.AtkElementResists.Add(AtkElement.Slash, monsterResistModel.slash_resist);
                enemyParts.AtkElementResists.Add(AtkElement.Smash, monsterResistModel.smash_resist);
                enemyParts.AtkElementResists.Add(AtkElement.Shot, monsterResistModel.shot_resist);
                enemyParts.AtkElementResists.Add(AtkElement.Magic, monsterResistModel.sorcery_resist);

                // Element.None is given 0 so that non-elemental hits can still index
                // ElementResists in GetDamage and the element checks without a missing-key error.
                enemyParts.ElementResists.Add(Element.None, 0);
                enemyParts.ElementResists.Add(Element.Fire, monsterResistModel.fire_resist);
                enemyParts.ElementResists.Add(Element.Water, monsterResistModel.water_resist);
                enemyParts.ElementResists.Add(Element.Earth, monsterResistModel.earth_resist);
                enemyParts.ElementResists.Add(Element.Light, monsterResistModel.light_resist);
                enemyParts.ElementResists.Add(Element.Dark, monsterResistModel.dark_resist);

                // Only these three ailments get entries. SetStatusAilmentResist also takes its
                // values from the fields copied from part 1, not from this dictionary.
                enemyParts.StatusAilmentResists.Add(StatusAilment.Poison, monsterResistModel.poison_resist);
                enemyParts.StatusAilmentResists.Add(StatusAilment.Paralysis, monsterResistModel.paralysis_resist);
                enemyParts.StatusAilmentResists.Add(StatusAilment.Rust, monsterResistModel.rust_resist);

                // A code that IsBreakableAtkElement later reads to decide which attack types may
                // break this part.
                enemyParts.BreakableAtkElement = monsterResistModel.break_flag;

                // Keyed by parts_id, which is the id that hits carry in HitParams.PartsID.
                partsDictionary.Add(partsData.Value.parts_id, enemyParts);
            }

            // Part 1 is the body (CheckPartsDurability treats id 1 that way), and its resists
            // become the whole unit's ailment resists. The indexer throws if the master data has
            // no part 1.
            poisonResist = partsDictionary[1].StatusAilmentResists[StatusAilment.Poison];
            paralysisResist = partsDictionary[1].StatusAilmentResists[StatusAilment.Paralysis];
            rustResist = partsDictionary[1].StatusAilmentResists[StatusAilment.Rust];
        }

        /// <summary>
        /// 弱点部位の部位IDを返す. 
        /// </summary>
        /// <returns>弱点部位の部位ID.</returns>
        public List<int> GetWeakpoints()
        {
            // Collects every part flagged as a weakpoint, in dictionary enumeration order; the
            // list is empty when there are none.
            List<int> weakpoints = new List<int>();
            foreach (KeyValuePair<int, EnemyParts> parts in partsDictionary)
            {
                if (parts.Value.IsWeakpoint)
                {
                    weakpoints.Add(parts.Key);
                }
            }
            return weakpoints;
        }

        /// <summary>
        /// 部位の属性が弱点属性に該当するかチェックする.
        /// </summary>
        /// <param name="element">属性レジストID.</param>
        /// <param name="partsID">部位ID.</param>
        /// <returns>判定結果. <c>true</c> 弱点属性; 
        /// また、パーツIDが存在しなかったらfalseを返す. 
        /// そうでない場合, <c>false</c>.</returns>
        public override bool IsWeakElement(Element element, int partsID)
        {
            // An unknown part id counts as not weak rather than throwing.
            if (!partsDictionary.ContainsKey(partsID))
            {
                return false;
            }
            // A resist of -30 or lower counts as weak: -30 is weak, -29 is neutral. NoticeDamage
            // uses this to show the critical-style label.
            return partsDictionary[partsID].ElementResists[element] <= -30;
        }

        /// <summary>
        /// 部位の属性が耐性属性に該当するかチェックする.
        /// </summary>
        /// <param name="element">属性レジストID.</param>
        /// <param name="partsID">部位ID.</param>
        /// <returns>判定結果. <c>true</c> 耐性属性; 
        /// また、パーツIDが存在しなかったらfalseを返す. 
        /// そうでない場合, <c>false</c>.</returns>
        public override bool IsStrongElement(Element element, int partsID)
        {
            if (!partsDictionary.ContainsKey(partsID))
            {
                return false;
            }
            // A resist of 30 or higher counts as resistant. Values from -29 to 29 are neither weak
            // nor strong, and those hits use the normal label.
            return 30 <= partsDictionary[partsID].ElementResists[element];
        }

        /// <summary>
        /// 部位は弱点部位であるかチェックする.
        /// </summary>
        /// <param name="partsID">部位ID.</param>
        /// <returns>判定結果. <c>true</c> 弱点部位である;
        /// また、パーツIDが存在しなかったらfalseを返す. 
        /// そうでない場合, <c>false</c>.</returns>
        public override bool IsWeakpoint(int partsID)
        {
            if (!partsDictionary.ContainsKey(partsID))
            {
                return false;
            }
            // Unknown ids return false, matching the other part checks.
            return partsDictionary[partsID].IsWeakpoint;
        }

        /// <summary>
        /// 部位は後方攻撃時のみダメージを受けるか判定する.
        /// </summary>
        /// <param name="partsID">部位ID.</param>
        /// <returns>判定結果. <c>true</c> 後方時のみダメージを受ける;
        /// また、パーツIDが存在しなかったらfalseを返す. 
        /// そうでない場合, <c>false</c>.</returns>
        public override bool IsOnlyBackAttack(int partsID)
        {
            if (!partsDictionary.ContainsKey(partsID))
            {
                return false;
            }
            // True only for parts whose master weakness value was exactly 2.
            return partsDictionary[partsID].IsOnlyBackAttack;
        }

        /// <summary>
        /// このユニットは複数の部位を持っているかどうか判定する.
        /// </summary>
        /// <returns>複数の部位を持っているかどうかの判定結果.</returns>
        public override bool ExistsMultipleParts()
        {
            // Counts entries including the body, so a body-only unit returns false.
            return 1 < partsDictionary.Count;
        }

        /// <summary>
        /// ヒットさせる.
        /// </summary>
        /// <param name="hitParams"> 派生先 ActionParams. </param>
        /// <returns> ノックバックするかどうか. </returns>
        public override bool Hit(HitParams hitParams)
        {
            // 被回復デバフを解除.
            if (hitParams.SkillParams.Attacker.Status.ActorType != ActorType.Ally)
            {
                // A heal-blocking debuff is removed only by hits from non-Ally attackers, meaning
                // skills from the enemy side.
                RecoveryStatusAilment(hitParams.Detail.RecoveryDebuffID);
            }
            // 特殊相性.
            hitParams.SkillParams.Attacker.Traits.SpecificTrait(actor, specific);

            // --- ヘイト計算 ---
            Hate(hitParams);

            // --- ダメージ計算 ---
            // ダメージ.
            if (0 == hitParams.Detail.SkillType || hitParams.IsHitHealDamage)
            {
                // 加速装置
                if (actor.MonsterAbilityClass.CheckAbility(MonsterGimmickAbility.MinionAffordBreak))
                {
                    // With the minion break gimmick active, damaging hits also wear down the break
                    // gauge, and this happens before damage is applied.
                    Break(hitParams);
                }

                // ダメージ計算
                Damage(hitParams);
            }
            // ステータス変化.
            else if (1 == hitParams.Detail.SkillType)
            {
                // Skill type 1 only changes status, then continues to ailment stacking and the
                // knockback check.
                StatusChange(hitParams);
            }
            // 回復.
            else if (2 == hitParams.Detail.SkillType)
            {
                // Heal skills apply their heal and then their status changes.
                Heal(hitParams);
                StatusChange(hitParams);
            }
            // ヘイトリセット.
            else if (3 == hitParams.Detail.SkillType)
            {
                // Type 3 applies its status change and returns false at once, skipping ailment
                // stacking and knockback.
                StatusChange(hitParams);
                return false;// ここでreturn.
            }

            // 状態異常蓄積.
            StackStatusAilment(hitParams);
            StackEnchantedStatusAilment(hitParams);

            // Only the types that do not return early reach this point; knockback is refused while
            // in SuperArmor.
            return (IsKnockback());
        }

        /// <summary>
        /// HPチェック.
        /// </summary>
        /// <param name="isUltSkill"> 必殺技かどうか. </param>
        protected override void CheckHp( bool isUltSkill )
        {
            // Only tutorial battle 1 does anything here: each stage puts a floor under remaining
            // HP so the scripted sequence cannot be skipped by killing the enemy early.
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1())
            {
                switch (Singleton<BattleTutorialManager>.Instance.Battle1State)
                {
                    case BattleTutorialManager.TutorialBattle1State.Attack:
                        // HpRatio is compared as a percentage. With HP 1000 in the Attack stage
                        // and HpRatio at 85, remaining HP is raised back to 900.
                        if (90 <= HpRatio)
                        {
                            return;
                        }
                        remainHP = (ObscuredInt)(int)(HP * 0.9f);
                        break;
                    // The following stages apply the same floor at 70%, 50% and 30% of max HP.
                    case BattleTutorialManager.TutorialBattle1State.SpecialAttack1:
                        if (70 <= HpRatio)
                        {
                            return;
                        }
                        remainHP = (ObscuredInt)(int)(HP * 0.7f);
                        break;
                    case BattleTutorialManager.TutorialBattle1State.SpecialAttack2:
                        if (50 <= HpRatio)
                        {
                            return;
                        }
                        remainHP = (ObscuredInt)(int)(HP * 0.5f);
                        break;
                    case BattleTutorialManager.TutorialBattle1State.SpecialAttack3:
                        if (30 <= HpRatio)
                        {
                            return;
                        }
                        remainHP = (ObscuredInt)(int)(HP * 0.3f);
                        break;
                    // Any other tutorial stage leaves HP unchanged.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// オーブドロップ.
        /// </summary>
        protected override void DropOrbOnDamage()
        {
            // Only the owner of the photonView rolls the drop, and never during an ultimate. Every
            // client receives the Notice RPC and calls this, but only one client goes on to send
            // the drop RPC.
            if (!photonView.isMine || true == PhotonSingleton<BattleManager>.Instance.InUlt || !IsSupplyOrbOnDamage())
            {
                return;
            }

            // オーブドロップ.
            photonView.RPC("DropOrbOnDamageRPC", PhotonTargets.All);
        }

        /// <summary>
        /// オーブドロップ.
        /// </summary>
        [PunRPC]
        protected void DropOrbOnDamageRPC()
        {
            // オーブドロップ.
            Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.Orb, this.transform.position, 1);
        }

        protected virtual bool IsSupplyOrbOnDamage()
        {
            // スーパーアーマー中にやられてたら無効.
            if ((Condition.SuperArmor == Condition) && IsAlive)
            {
                // Hits taken in SuperArmor while still alive give no orb.
                return false;
            }

            int ultHitCount = actor.UltHitCount;
            if (0 < ultHitCount)
            {
                // The base 10% chance halves for each ultimate hit counted on the actor. For
                // example, 2 hits give 0.1 * 0.25 = 2.5%.
                return (0.1f * Mathf.Pow(0.5f, ultHitCount) >= Random.value);
            }
            // With no ultimate hits counted, the chance is a flat 10%.
            return (0.1f >= Random.value);
        }

        /// <summary>
        /// ダメージを知らせる.
        /// </summary>
        /// <param name="hitParams">ヒット情報.</param>
        /// <param name="dmg">ダメージ.</param>
        protected override void NoticeDamage(HitParams hitParams, int dmg)
        {
            // The weak check runs first, so a weak hit never shows the fumble label. Unknown part
            // ids fail both checks and fall through to the normal label.
            if (IsWeakElement(hitParams.Detail.Element, hitParams.PartsID))
            {
                // Sent to all clients, so every client shows the label and updates its mission
                // data with the same damage.
                photonView.RPC("NoticeWeakpointDamageRPC", PhotonTargets.All, dmg);
            }
            else if (IsStrongElement(hitParams.Detail.Element, hitParams.PartsID))
            {
                // Strong-element hits show the fumble-style label through NoticeFumbleDamageRPC.
                photonView.RPC("NoticeFumbleDamageRPC", PhotonTargets.All, dmg);
            }
            else
            {
                // Every other hit shows the normal damage label.
                photonView.RPC("NoticeDamageRPC", PhotonTargets.All, dmg);
            }
        }

        /// <summary>
        /// 通常攻撃情報伝達.
        /// </summary>
        /// <param name="dmg">ダメージ.</param>
        [PunRPC]
        protected void NoticeDamageRPC(int dmg)
        {
            // ダメージ表記.
            Singleton<BattleUIController>.Instance.SetNomalDamageLabel(dmg, transform.position);

            // オーブドロップ.
            DropOrbOnDamage();

            //--- ミッション判定用の値セット. ---.
            Singleton<BattleMissionDataManager>.Instance.Hit(dmg, actor.photonView.viewID);
            //--------------------.
        }

        /// <summary>
        /// 弱点攻撃情報伝達.
        /// </summary>
        /// <param name="dmg">ダメージ.</param>
        [PunRPC]
        protected void NoticeWeakpointDamageRPC(int dmg)
        {
            // ダメージ表記.
            Singleton<BattleUIController>.Instance.SetCriticalDamageLabel(dmg, transform.position);

            // オーブドロップ.
            DropOrbOnDamage();

            //--- ミッション判定用の値セット. ---.
            Singleton<BattleMissionDataManager>.Instance.Hit(dmg, actor.photonView.viewID);
            //--------------------.
        }

        /// <summary>
        /// The same as the other Notice RPCs but with the fumble label, used for hits on a resisted
        /// element.
        /// </summary>
        [PunRPC]
        protected void NoticeFumbleDamageRPC(int dmg)
        {
            // ダメージ表記.
            Singleton<BattleUIController>.Instance.SetFumbleDamageLabel(dmg, transform.position);

            // オーブドロップ.
            DropOrbOnDamage();

            //--- ミッション判定用の値セット. ---.
            Singleton<BattleMissionDataManager>.Instance.Hit(dmg, actor.photonView.viewID);
            //--------------------.
        }

        /// <summary>
        /// Runs on every client after the base class has applied the synced HP. It then handles
        /// death-only work and refreshes the HP UI.
        /// </summary>
        [PunRPC]
        protected override void SyncRemainHpRPC( int remainHP, int dmg, int partsID, short element, int viewID )
        {
            // The base call must come first so that IsAlive below reflects the new HP.
            base.SyncRemainHpRPC(remainHP, dmg, partsID, element, viewID);

            // HPが0以下になったら.
            if (!IsAlive)
            {
                // 死亡時すり抜けるようにLayerを変更する.
                gameObject.layer = 11;
                // Lets the monster ability component react to death.
                actor.MonsterAbilityClass.Die();

                // Stops the continue-timer display only once every enemy is dead.
                if (PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemyDied())
                {
                    // コンティニュー経過時間UI(HUD)の停止.

                    Singleton<BattleUIController>.Instance.CountStop();
                }

                // Only bosses listed in the parts-break info get records. On death each ally
                // records part id 1 for the current wave.
                if (true == Singleton<BattleMasterDataManager>.Instance.BossPartsBreakInfos.ContainsKey(((EnemyActor)actor).DropInfoKey))
                {
                    ICollection<Actor> allyActors = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
                    foreach (Actor allyActor in allyActors)
                    {
                        ((AllyActor)allyActor).SetPartsBreakData(
                            PhotonSingleton<BattleManager>.Instance.CurrentWave,
                            Singleton<BattleMasterDataManager>.Instance.BossPartsBreakInfos[((EnemyActor)actor).DropInfoKey].BossName, 1);
                    }
                }
            }
            // Runs on every sync, dead or alive, so the gauge always matches the synced HP.
            SetHPUI();
        }

        /// <summary>
        /// 死亡時エフェクトを再生する.
        /// </summary>
        protected override void PlayDeathEffect()
        {
            Singleton<BattleEffectManager>.Instance.PlayDeathEnemyEffect(actor);
        }

        /// <summary>
        /// HP表示.
        /// </summary>
        protected virtual void SetHPUI()
        {
            // スーパーアーマー持ち用.
            if ((Condition.SuperArmor == Condition))
            {
                // In SuperArmor the UI end flag decides whether SetHP gets the extra false
                // argument.
                if (Singleton<BattleUIController>.Instance.GetEndFlag(actor.photonView.viewID))
                {
                    Singleton<BattleUIController>.Instance.SetHP( actor.photonView.viewID, RemainHP, HpRatio, false);
                }
                else
                {
                    Singleton<BattleUIController>.Instance.SetHP( actor.photonView.viewID, RemainHP, HpRatio);
                }
            }
            else
            {
                Singleton<BattleUIController>.Instance.SetHP( actor.photonView.viewID, RemainHP, HpRatio);
            }
        }

        /// <summary>
        /// Recomputes the stored resist for one ailment from the fields copied in SetParts. Bind is
        /// left untouched.
        /// </summary>
        protected override void SetStatusAilmentResist(StatusAilment statusAilment)
        {
            float resist = 0f;

            if (statusAilment == StatusAilment.Bind)
            {
                // Bind returns before the stack entry is touched, so its existing resist stays as
                // it was.
                return;
            }
            else if (statusAilment == StatusAilment.Poison)
            {
                resist = poisonResist;
            }
            else if (statusAilment == StatusAilment.Paralysis)
            {
                resist = paralysisResist;
            }
            else if (statusAilment == StatusAilment.Rust)
            {
                resist = rustResist;
            }

            // Ailments not listed above get a base resist of 0.
            statusAilmentStacks[(short)statusAilment].BaseResist = resist;
            // Resist is a percentage added to 1000. For example, 20 gives round(1000 * 1.2) =
            // 1200, -50 gives 500, and 0 gives 1000.
            statusAilmentStacks[(short)statusAilment].Resist = Mathf.RoundToInt(1000f * (1f + resist * 0.01f));
        }

        /// <summary>
        /// ヘイト.
        /// </summary>
        /// <param name="hitParams">内容.</param>
        protected override void Hate(HitParams hitParams)
        {
            // Dead or broken enemies gain no hate.
            if (!IsAlive || Condition.Break == Condition)
            {
                return;
            }

            // ベースとなるヘイト値.
            int baseHate = Mathf.CeilToInt(hitParams.SkillParams.Skill.Root.Hate * hitParams.Detail.HateValue * 0.01f);

            // 計算用ヘイト値.
            int hateValue = baseHate;

            // 挑発.
            if (hitParams.SkillParams.Skill.Root.ID == 10005)
            {
                // For the skill whose root ID is 10005, the attacker's Taunt trait adds extra hate
                // derived from baseHate.
                hateValue += hitParams.SkillParams.Attacker.Traits.Taunt(baseHate);
            }

            // ソードダンス.
            hateValue += hitParams.SkillParams.Attacker.Traits.GetHate(hitParams.SkillParams.Skill.Index, baseHate);

            // ヘイト調整特性.
            hateValue = specific.GetHate(hateValue);

            // The final hate is added to the shared hate table under this enemy's and the
            // attacker's view ids. For example, root Hate 30 with detail HateValue 50 gives a
            // baseHate of ceil(15) = 15 before the trait and specific adjustments.
            PhotonSingleton<BattleSyncDataManager>.Instance.AddHate(photonView.viewID, hitParams.SkillParams.Attacker.photonView.viewID, hateValue);
        }

        /// <summary>
        /// ノックバックするかどうか.
        /// </summary>
        protected override bool IsKnockback()
        {
            // Every condition except SuperArmor allows knockback.
            return (Condition.SuperArmor != Condition);
        }

        /// <summary>
        /// 基本総ダメージ計算.
        /// </summary>
        /// <param name="skill">スキルデータ.</param>
        /// <returns>基本総ダメージ.</returns>
        protected override float GetBaseTotalDamage(Skill skill)
        {
            // -----------------.
            // [破壊パーツによるスキル倍率変更効果]
            // ・破壊パーツが指定されていて、パーツ破壊時であるなら 攻撃力ベースを減衰させる.
            // -----------------.
            if (0 < skill.Root.BreakParts && actor.Effects.IsPartsBroken(skill.Root.BreakParts) && skill.Root.ChangeDamage != 0)
            {
                // When the skill's linked part is broken, ChangeDamage rescales this skill's base
                // damage as a percentage. For example, base 1000 with ChangeDamage 50 gives 500. A
                // ChangeDamage of 0 skips the rescale instead of zeroing damage.
                return base.GetBaseTotalDamage(skill) * skill.Root.ChangeDamage * 0.01f;
            }

            return base.GetBaseTotalDamage(skill);
        }

        /// <summary>
        /// ダメージ算出.
        /// </summary>
        /// <param name="hitParams">ヒット時パラメータ.</param>
        /// <returns>ダメージ.</returns>
        protected override int GetDamage( HitParams hitParams )
        {
            // Damage passes through these steps in order: specific adjustment, additive attacker
            // boosts, element trait bonus, negative then positive part resists, assist bonus,
            // barrier, part coefficient, comprehensive bonus, skill and hit multipliers, then
            // ability hooks.
            float dmg = hitParams.SkillParams.TotalDmg;
            // HitParams.PartsID must exist in partsDictionary; this indexer throws on unknown ids.
            EnemyParts parts = partsDictionary[hitParams.PartsID];
            Actor attacker = hitParams.SkillParams.Attacker;
            if (attacker == null)
            {
                return 0;
            }
            AtkElement atkElement = hitParams.Detail.AtkElement;
            Element element = hitParams.Detail.Element;

            // The defender's specific traits adjust raw total damage before any attacker boosts.
            dmg = specific.GetDamage((int)dmg);

            // Boosts are summed as percentage points above 100 and then applied once. AtkBoost 120
            // with FireBoost 130 gives 20 + 30 = 50, so the damage multiplier is 1.5, not 1.2 *
            // 1.3.
            float boostCalc = 0;
            // 通常攻撃増加.
            if( attacker.Status.HasStatusChange( StatusChanges.AtkBoost))
            {
                boostCalc += (attacker.Status.GetBuffValue(StatusChanges.AtkBoost) - 100);
            }

            // Only the boost matching the hit's element applies; Element.None gets no element
            // boost.
            switch (element)
            {
                // 属性攻撃増加.
                case Element.Fire:
                    if(attacker.Status.HasStatusChange( StatusChanges.FireBoost))
                    {
                        boostCalc += (attacker.Status.GetBuffValue(StatusChanges.FireBoost) - 100);
                    }
                    break;
                case Element.Water:
                    if (attacker.Status.HasStatusChange( StatusChanges.WaterBoost))
                    {
                        boostCalc += (attacker.Status.GetBuffValue(StatusChanges.WaterBoost) - 100);
                    }
                    break;
                case Element.Earth:
                    if (attacker.Status.HasStatusChange( StatusChanges.EarthBoost))
                    {
                        boostCalc += (attacker.Status.GetBuffValue(StatusChanges.EarthBoost) - 100);
                    }
                    break;
                case Element.Light:
                    if (attacker.Status.HasStatusChange( StatusChanges.LightBoost))
                    {
                        boostCalc += (attacker.Status.GetBuffValue(StatusChanges.LightBoost) - 100);
                    }
                    break;
                case Element.Dark:
                    if (attacker.Status.HasStatusChange( StatusChanges.DarkBoost))
                    {
                        boostCalc += (attacker.Status.GetBuffValue(StatusChanges.DarkBoost) - 100);
                    }
                    break;
            }
            dmg = dmg + (dmg * boostCalc * 0.01f);

            // 特攻.
            if (0 != (int)element)
            {
                // 属性固定ダメージ.
                dmg += attacker.Traits.GetElementAtk(element, hitParams.SkillParams.TotalDmg);
            }

            // 攻撃属性効果加算.
            if (parts.AtkElementResists[atkElement] < 0)
            {
                // A negative resist adds damage: -40 gives dmg * 1.4.
                dmg += (dmg * (-1 * (parts.AtkElementResists[atkElement] * 0.01f)));
            }

            // 元素耐性効果加算.
            if (parts.ElementResists[element] < 0)
            {
                // The element resist adds the same way, compounding on the result above.
                // Attack-type -40 and element -20 give 1.4 * 1.2 = 1.68.
                dmg += (dmg * (-1 * (parts.ElementResists[element] * 0.01f)));
            }

            // 攻撃属性効果計算.
            if (0 < parts.AtkElementResists[atkElement])
            {
                // Positive resists are applied only after both bonuses. Attack-type -40 with
                // element 25 gives 1.4 * 0.75 = 1.05.
                dmg *= (1f - parts.AtkElementResists[atkElement] * 0.01f);
            }

            // 元素耐性効果計算.
            if (0 < parts.ElementResists[element])
            {
                // A positive element resist of 25 keeps 75% of the damage.
                dmg *= (1f - parts.ElementResists[element] * 0.01f);
            }

            // バトルアシストボーナス.
            dmg = (int)(dmg * PhotonSingleton<HitsCounter>.Instance.DamageBonus);

            // エネミーバリア発生フレーム倍率 (0 倍可).
            if( Condition.SuperArmor == Condition)
            {
                // In SuperArmor, Barrier is the percentage of damage let through. Barrier 30 keeps
                // 30%, and 0 blocks all damage.
                dmg = (int)(dmg * Barrier * 0.01f);
            }

           // 部位計算用.
            dmg *= parts.DamageCoefficient;

            // --------------------.

            // 機神覚醒LvMAX時、機神知覚天井が無効ならダメージ増加.
            if ( null != Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo
                && 0 < Singleton<BattleMasterDataManager>.Instance.ComprehensiveInfo.NeedPoint
                && 0 < attacker.Status.OverComprehensive)
            {
                // ComprehensiveAtkRate is a percentage bonus. A rate of 20 on 500 damage adds 100.
                dmg += attacker.Status.ComprehensiveAtkRate * dmg / 100;
            }

            // ダメージにスキル倍率とヒット数倍率をかける.
            dmg = (dmg * hitParams.SkillParams.Skill.Root.Damage * (hitParams.Detail.DamageValue * 0.01f));

            // Back hits outside an ultimate go through the ability's push-disabled damage hook,
            // with the attacker's UserunitID passed along.
            if (hitParams.Isback && !PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                dmg = actor.MonsterAbilityClass.GetPushDisabledDamage((int)dmg, (long)hitParams.SkillParams.Attacker.Status.UserunitID);
            }

            // The ability's damage barrier is applied last to every hit, after truncation to int.
            dmg = actor.MonsterAbilityClass.GetDamageBarrierValue((int)dmg, (long)hitParams.SkillParams.Attacker.Status.UserunitID);

            // The final float is truncated toward zero.
            return (int)dmg;
        }


        /// <summary>
        /// 部位破壊をチェック.
        /// </summary>
        /// <param name="hitParams">ヒット情報.</param>
        /// <param name="dmg">ダメージ.</param>
        protected override void CheckPartsDurability(HitParams hitParams, int dmg)
        {
            // The body (part 1) has no durability tracking, and dead enemies skip the part checks.
            if (!IsAlive || 1 == hitParams.PartsID)
            {
                return; // 本体にダメージ.
            }

            EnemyParts parts = partsDictionary[hitParams.PartsID];

            // 存在しないなら破壊判定チェック無し
            if (parts.PartsDurability <= 0)
            {
                // Parts already at 0 are skipped, so a broken part never sends another break RPC
                // from here.
                return;
            }

            // Damage is subtracted directly from durability. For example, 300 durability hit for
            // 500 drops to -200.
            parts.PartsDurability -= dmg;
            if (parts.PartsDurability <= 0)
            {
                // A part breaks only to an allowed attack type. Otherwise durability is held at 1,
                // so the part stays one matching hit away from breaking.
                if (IsBreakableAtkElement(parts.BreakableAtkElement, hitParams.Detail.AtkElement))
                    {
                        parts.PartsDurability = 0;
                        // 破壊通知等ここに.
                        PhotonSingleton<BattleSyncDataManager>.Instance.PlayRandomAliveUnitVoice(CriSoundModel.BattleVoice.PartsBreak);
                    }
                    else
                    {
                        parts.PartsDurability = 1;
                    }
                }
            // Sent for every damaging hit on an unbroken non-body part, carrying the new
            // durability so that all clients overwrite their own copy.
            photonView.RPC("PartsBreakRPC", PhotonTargets.All, (short)hitParams.PartsID, parts.PartsDurability);
        }

        /// <summary>
        /// 敵データの「ブレイク属性」でアタックエレメント判定.
        /// </summary>
        /// <param name="breakableAtkElement">破壊可能なアタックエレメント.</param>
        /// <param name="atkElement">アタックエレメントタイプ.</param>
        /// <returns></returns>
        protected bool IsBreakableAtkElement(int breakableAtkElement,AtkElement atkElement)
        {
            // Debug switch: any attack type may break parts.
            if (Singleton<BattleConfig>.Instance.EasyPartsBreak)
            {
                return true;
            }

            // Codes 1 to 4 each allow one attack type, 5 allows all of them, and 0 or any unknown
            // code allows none.
            switch (breakableAtkElement)
            {
                case 0:
                    return false;
                case 1:
                    return (atkElement == AtkElement.Slash);
                case 2:
                    return (atkElement == AtkElement.Smash);
                case 3:
                    return (atkElement == AtkElement.Shot);
                case 4:
                    return (atkElement == AtkElement.Magic);
                case 5:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 部位破壊 を呼ぶ.
        /// </summary>
        /// <param name="sPartsID">壊れた部位.</param>
        [PunRPC]
        protected void PartsBreakRPC( short sPartsID, int partsDurability)
        {
            // The durability received from the sender replaces the local value on every client.
            int partsID = sPartsID;
            EnemyParts parts = partsDictionary[partsID];
            parts.PartsDurability = partsDurability;

            if (parts.PartsDurability <= 0)
            {
                // The break animation and part-break skills run only when the received durability
                // is 0 or less.
                actor.Effects.PlayPartsBreakAnimation(partsID); // 破壊演出.
                actor.Skill.PartsBreak(partsID); // 部位破壊に関連したスキル.

                // ボス部位破壊通知.
                if (Singleton<BattleMasterDataManager>.Instance.BossPartsBreakInfos.ContainsKey(((EnemyActor)actor).DropInfoKey))
                {
                    // 自ユニットを取得
                    Actor userUnit = PhotonSingleton<BattleManager>.Instance.MyActor;
                    // With no local player actor, only the record is skipped; the animation and
                    // skills have already run.
                    if (userUnit == null)
                    {
                        return;
                    }

                    // 部位破壊データを設定
                    ((AllyActor)userUnit).SetPartsBreakData(
                        PhotonSingleton<BattleManager>.Instance.CurrentWave,
                        Singleton<BattleMasterDataManager>.Instance.BossPartsBreakInfos[((EnemyActor)actor).DropInfoKey].BossName,
                        partsID
                        );
                }
            }
        }

        /// <summary>
        /// 出現リセット.
        /// </summary>
        public override void Raise()
        {
            // The base reset runs first, then the minion break gimmick gauge is refilled and the
            // HP gauge is set red.
            base.Raise();

            // 加速装置.
            if (actor.MonsterAbilityClass.CheckAbility(MonsterGimmickAbility.MinionAffordBreak))
            {
                ResetZakoBreak();
            }

            // HP赤UI.
            Singleton<BattleUIController>.Instance.SetHPRed(actor.photonView.viewID);
        }

        /// <summary>
        /// ブレイクゲージをリセット.
        /// </summary>
        public void ResetZakoBreak()
        {
            // Refills the gauge to the gimmick cap, so SetGimmickBreak must have run first. The
            // ratio below is then 1; for example, 30 of 60 would show as 0.5.
            remainBP = GimmickBP;
            // SuperArmor turns off knockback, scales damage by Barrier, blocks orb drops while
            // alive, and lets Break proceed because the condition is no longer None.
            condition = Battle.Condition.SuperArmor;            
            actor.MonsterAbilityClass.ActiveGimmickAbility(MonsterGimmickAbility.MinionAffordBreak);

            // 加速装置ゲージ表示オン.
            Singleton<BattleUIController>.Instance.SetZakoBreakGaugeActive(actor.photonView.viewID, true);
            // ブレイクゲージ割合計算+表示.
            Singleton<BattleUIController>.Instance.SetBreak(
                actor.photonView.viewID,
                (float)(int)this.remainBP / (int)GimmickBP
                );
        }

        [PunRPC]
        protected override void PlayDeadVoiceRPC()
        {
            // Plays the enemy death voice for this view id and unit id on the client that runs the
            // RPC.
            Singleton<CriSoundManager>.Instance.PlayMonsterVoice(photonView.viewID, UnitID, CriSoundModel.EnemyVoice.Dead);
        }

        /// <summary>
        /// フレーム破壊.
        /// </summary>
        /// <param name="hitParams"></param>
        protected override void Break( HitParams hitParams )
        {
            // Break does nothing with no condition, when already broken, or for hits whose
            // DamageValue is 0.
            if (Condition.None == Condition ||
                Condition.Break == Condition ||
                0 == hitParams.Detail.DamageValue)
            {
                return;
            }

            // breakPer is a fraction taken from the attacker's raise parameters.
            float breakRate = Singleton<BattleMasterDataManager>.Instance.GetRaiseParam(hitParams.SkillParams.Attacker.UserID, hitParams.SkillParams.Attacker.Status.UnitID).breakPer;
            // Example: root Break 40 with detail BreakValue 50 gives ceil(20) = 20. Later bonuses
            // are computed from this base, not from the running total.
            int baseBreak = Mathf.CeilToInt(
                    hitParams.SkillParams.Skill.Root.Break
                    * hitParams.Detail.BreakValue * 0.01f);
            int breakValue = baseBreak;

            if (breakRate != 0f)
            {
                // A breakRate of 0.5 adds ceil(20 * 0.5) = 10.
                breakValue += Mathf.CeilToInt(baseBreak * breakRate);
            }

            //特性.
            if (hitParams.SkillParams.Attacker != null)
            {
                // The attacker's traits add a skill-specific amount based on baseBreak.
                breakValue += hitParams.SkillParams.Attacker.Traits.GetBreak(hitParams.SkillParams.Skill.Index, baseBreak);
            }

            // 錆状態ならブレイク蓄積量増加.
            if (HasStatusAilment(StatusAilment.Rust))
            {
                // Under rust, the bonus is RustyBreakModulus percent of the base, reduced by rust
                // resist. With a modulus of 50 and resist 20: 50 * 0.8 * 0.01 = 0.4, so base 20
                // gains 8.
                breakValue += Mathf.CeilToInt(baseBreak * ((BattleModulus.RustyBreakModulus * (1f + (int)RustResist * 0.01f * -1f) * 0.01f)));
            }

            // ブレイク上昇系統バフ効果.
            float retio = 1f;

            // 暴走バフ.
            if (hitParams.SkillParams.Attacker.Status.HasStatusChange(StatusChanges.NewBerserk))
            {
                // NewBerserk doubles the ratio and then applies the attacker's Berserk trait
                // multiplier.
                retio *= 2f;
                retio *= hitParams.SkillParams.Attacker.Traits.Berserk();
            }

            // ブレイク上昇バフ.
            if (hitParams.SkillParams.Attacker.Status.HasStatusChange(StatusChanges.BreakBoost))
            {
                // BreakBoost multiplies on top of that. A value of 150 with berserk gives 2 *
                // trait * 1.5.
                retio *= hitParams.SkillParams.Attacker.Status.GetBuffValue(StatusChanges.BreakBoost) * 0.01f;
            }

            // Truncated before the part coefficient; the part coefficient result is truncated
            // again.
            breakValue = (int)(retio * breakValue);

            // 部位補正.
            breakValue = (int)(breakValue * partsDictionary[hitParams.PartsID].BreakCoefficient);

            // ブレイク調整特性.
            breakValue = specific.GetBreak(breakValue);

            // ブレイク蓄積量が0以下の場合.
            if (breakValue < 1)
            {
                // Every hit that reaches this point removes at least 1 from the gauge.
                breakValue = 1;
            }

            // When the ability grants an instant break for this attacker, the whole remaining
            // gauge is consumed and reported as breakValue.
            if (actor.MonsterAbilityClass.GetEnemyBreak(hitParams.SkillParams.Attacker.Status.UserunitID))
            {
                breakValue = (int)remainBP;
                remainBP = 0;
            }
            else
            {
                // This local result is sent in the RPC below; BreakRPC then reconciles it on every
                // client.
                remainBP = remainBP - breakValue;
            }

            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle3())
            {
                if ((Singleton<BattleTutorialManager>.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.RolanAttack)
                        || Singleton<BattleTutorialManager>.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.DodgeEnemyAttack)
                {
                    // In the listed tutorial 3 stages the gauge cannot fall below 80% of BP. For
                    // example, with BP 100 it stays at 80 or above.
                    if ((int)remainBP < (int)(BP * 0.8f))
                    {
                        remainBP = (ObscuredInt)(int)(BP * 0.8f);
                    }
                }
            }

            // ダメージ通知.
            photonView.RPC("BreakRPC", PhotonTargets.All, (int)remainBP, breakValue, BurstNum);
        }

        /// <summary>
        /// Resends the current gauge state with a breakValue of 0. Bosses always resend; minions
        /// resend only when they have a gimmick gauge, after first resending their gimmick setup.
        /// </summary>
        public void ReconnenctBossBreak()
        {
            if ( 0 < GimmickBP || Battle.ActorType.Minion != actor.Status.ActorType)
            {
                if (Battle.ActorType.Minion == actor.Status.ActorType)
                {
                    MonsterAbility mAbility = actor.MonsterAbilityClass.MinionAffordBreak();
                    if (null == mAbility)
                    {
                        // A minion without the break gimmick ability resends nothing.
                        return;
                    }
                    photonView.RPC("SetGimmickRPC", PhotonTargets.All, mAbility.GimmickID, mAbility.BossID, mAbility.AbilityLevel);
                }

                photonView.RPC("BreakRPC", PhotonTargets.All, (int)remainBP, 0, BurstNum);
            }
        }

        /// <summary>
        /// フレーム破壊情報を伝達.
        /// </summary>
        /// <param name="remainBP"></param>
        /// <param name="breakValue"></param>
        /// <param name="burstNum"></param>
        [PunRPC]
        protected virtual void BreakRPC(int remainBP, int breakValue, int burstNum)
        {
            // A broken enemy ignores gauge updates and stays at 0, unless the game is
            // reconnecting.
            if (Condition.Break == Condition && !PhotonSingleton<BattleManager>.Instance.IsReconnecting)
            {
                this.remainBP = 0;
                return;
            }

            // RPCs carrying an older burst count than the local one are stale and are ignored.
            if (burstNum < BurstNum)
            {
                return;
            }

            // If the local gauge is already below the sent value, only this hit's breakValue is
            // subtracted, so an update computed from an older, higher gauge does not raise it
            // back. Local 40 with sent 50 and breakValue 10 gives 30; local 60 with sent 50 takes
            // 50.
            if (this.remainBP < remainBP)
            {
                this.remainBP = this.remainBP - breakValue;
            }
            else
            {
                this.remainBP = remainBP;
            }

            // ブレイク状態か.
            if ((int)RemainBP <= 0)
            {
                // Reaching 0 enters Break and clears the hit counters used in defence and by the
                // AI.
                this.remainBP = 0;
                condition = Battle.Condition.Break;
                actor.HitCountInDefence = 0;
                actor.AI.ResetHitCount();

                // ブレイク時はすり抜けるようにLayerを変更する.
                gameObject.layer = 11;

                // エフェクト
                Singleton<BattleEffectManager>.Instance.PlayBreakEffect(this.transform.position, actor.IsFacingLeft());

                // フレーム破壊回数.
                Singleton<BattleMissionDataManager>.Instance.BreakCount++;
                
                // Only a boss break triggers the BossBreak trait, and only for alive allies owned
                // by this client.
                if(ActorType.Boss == ActorType)
                {
                    // ▼ 特性「ブライト・デイブレーク」.
                    foreach (Actor allyActor in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                    {
                        // 状態チェック.
                        if (allyActor.photonView.isMine && allyActor.Status.IsAlive)
                        {
                            // フレーム破壊時.
                            allyActor.Traits.BossBreak();
                        }
                    }
                }

                // ギミック値.
                actor.MonsterAbilityClass.AllActiveGimmickAbility();
                // On break, every gimmick ability is first activated and then invalidated.
                actor.MonsterAbilityClass.AllInvalidGimmickAbility();
            }
            // 加速装置判定.
            else if (((int)GimmickBP) < ((int)RemainBP))
            {
                // A gauge above GimmickBP is cut down to that cap.
                this.remainBP = GimmickBP;
            }

            // 加速装置ゲージ表示オン.
            Singleton<BattleUIController>.Instance.SetZakoBreakGaugeActive(actor.photonView.viewID, true);

            // ブレイクゲージ設定.
            Singleton<BattleUIController>.Instance.SetBreak(actor.photonView.viewID, (float)(int)this.remainBP / (int)GimmickBP);
        }

        /// <summary>
        /// Must run before ResetZakoBreak or BreakRPC, because both divide by GimmickBP.
        /// </summary>
        public void SetGimmickBreak()
        {
            // The ability derives the gimmick gauge from BP. A result of 0 becomes 1, so the
            // gauge-ratio divisor is never zero.
            gimmickBP = actor.MonsterAbilityClass.GetBreakValue((int)BP) == 0 ? (ObscuredInt)1 : (ObscuredInt)actor.MonsterAbilityClass.GetBreakValue((int)BP);
        }
    }
}
