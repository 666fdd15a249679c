/*
 * Boss status logic. On the SetParams RPC it reads the monster master rows, scales HP, break gauge
 * and attack by difficulty percentages, and registers abilities, burst data, the boss gauge UI and
 * mission data for this boss index. Hit sends each incoming hit by skill type to break and damage,
 * status change or heal. It holds back new ailments once HP is at the burst threshold with the
 * burst skill ready. FixedUpdate counts active fixed steps and fires each kind of rage (duration,
 * low HP) at most once; CheckBreakRage does the same for break count. Rage state is only set from
 * the master client. In tutorial battle 3, CheckHp puts floors under remaining HP so the scripted
 * ult steps can happen.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// ボスユニットステータスクラス
    /// </summary>
    public class BossActorStatus : MidBossActorStatus
    {
        /// <summary>ブレイク数</summary>
        protected int BreakCount;

        /// <summary>経過時間</summary>
        protected int lifeTime;

        /// <summary>HP１５％以下開始時にRAGE発動済みフラグ</summary>
        protected bool isRagedDying;

        /// <summary>経過時間RAGE発動済みフラグ</summary>
        protected bool isRagedDuration;

        /// <summary>ブレイクRAGE発動済みフラグ</summary>
        protected bool isRagedBreak;

        /// <summary>ウルトチュートリアル中に撃破フラグ</summary>
        bool isHitTutorialUlt = false;

        /// <summary>HP＝0になる前のフラグ</summary>
        bool oldIsAlive = true;

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        protected override void Setup()
        {
            // Bosses start in SuperArmor. Hit and IsSupplyOrbOnDamage test this condition to skip
            // hit counts and orbs.
            actorType = ActorType.Boss;
            condition = Condition.SuperArmor;
        }

        /// <summary>
        /// ユニットステータスセットRPC
        /// </summary>
        /// <param name="unitID">ユニットID</param>
        [PunRPC]
        protected override void SetParamsRPC(int unitID, int bossIndex)
        {
            this.unitID = unitID;
            // BossIndex is one-based: an incoming 0 becomes 1. Ability and burst entries with id 0
            // apply to every boss, and the others match a single index.
            BossIndex = bossIndex + 1;

            MonsterDataModel monsterData = CacheManager.MonsterMasterData[unitID.ToString()];
            unitBaseID = monsterData.base_id;
            MonsterBaseDataModel monsterBaseData = CacheManager.MonsterBaseMasterData[unitBaseID.ToString()];

            // Every matching ability entry is added, so a boss gets the shared entries plus its
            // own.
            for (int i = 0; i < BattleMasterDataManager.Instance.MonsterAbilityList.Count; i++)
            {
                if (BattleMasterDataManager.Instance.MonsterAbilityList[i].BossID == 0 ||
                        BattleMasterDataManager.Instance.MonsterAbilityList[i].BossID == BossIndex)
                {
                    actor.BossMonsterAbilityClass.SetBossAbility(BattleMasterDataManager.Instance.MonsterAbilityList[i]);
                }
            }
            // マテリアルのセットはアクターで行っているのでスキップ
            
            unitName = monsterBaseData.name;
            race = (Race)monsterBaseData.category;
            
            // The product is computed in long before dividing by 100, so large HP values do not
            // overflow during scaling. Example: 30,000,000 × 120 = 3,600,000,000, divided by 100
            // gives 36,000,000. The config flags below then override the result.
            hp = (int)(monsterData.hp * (long)BattleMasterDataManager.Instance.DifficultyModulus.BossHp / 100);
            if (BattleConfig.Instance.MaxEnemyHP)
                hp = 1000000000;

            // Remaining HP starts full. MinEnemyHP leaves max HP alone but starts the boss at 1.
            remainHP = hp;
            if (BattleConfig.Instance.MinEnemyHP)
                remainHP = 1;

            // The cast wraps only the product, and the division is integer. Example: break gauge
            // 333 × 50 = 16,650, divided by 100 gives 166.
            bp = (int)(monsterData.break_gauge * BattleMasterDataManager.Instance.DifficultyModulus.BossBreak) / 100;
            if (BattleConfig.Instance.EasyBreak)
                bp = 1;
            remainBP = bp;

            atk = (int)(monsterData.atk * BattleMasterDataManager.Instance.DifficultyModulus.BossAtk) / 100;
            
            agi = monsterData.agi;
            gravity = monsterData.gravity;
            mass = monsterData.mass;
            barrier = (int)monsterData.barrier;
            forceKnockbackResist = (int)monsterData.hk_resist;
            absorbResist = (int)monsterData.absorb_resist;

            ai = monsterData.monster_ai_id;
            poisonDamage = monsterData.poison;

            IsFloatingUnit = monsterData.floating == 1;
            IsPushedUnit = monsterData.collision_flag == 0;

            useElement1 = monsterData.use_element1;
            useElement2 = monsterData.use_element2;
            useDebuff1 = monsterData.use_debuff1;
            useDebuff2 = monsterData.use_debuff2;

            weakElement1 = monsterData.weak_element1;
            weakElement2 = monsterData.weak_element2;

            // through 0 puts the boss on WallEnemy and any other value on Enemy. The layer is
            // applied to the GameObject just below.
            if (monsterData.through == 0)
            {
                BaseLayer = LayerType.WallEnemy;
            }
            else
            {
                //MEMO: Layerが同じだと透過しない
                BaseLayer = LayerType.Enemy;
            }

            gameObject.layer = (int)BaseLayer;

            // ボスの初期生成
            BattleUIController.Instance.SetBossGagueUI(actor.photonView.viewID, IsRaidBoss);

            // HACK: 出現時にコールするにはこのタイミングが一番適している
            BattleUIController.Instance.SetBossName(actor.photonView.viewID, unitName);
            // The gauge, name and mission data are all keyed by the actor's PhotonView id.
            BattleMissionDataManager.Instance.SetBossData(actor.photonView.viewID);

            // ボス部位追加
            SetParts();

            // ボスバースト加算値
            for (int i = 0; i < BattleMasterDataManager.Instance.BurstList.Count; i++)
            {
                if (BattleMasterDataManager.Instance.BurstList[i].boss_id == BossIndex ||
                        BattleMasterDataManager.Instance.BurstList[i].boss_id == 0)
                {
                    // Each matching burst entry gets the boss's max HP, which it uses for its
                    // threshold. The actor link is only set when at least one burst entry exists.
                    actor.BossBurstClass.SetBurstData(BattleMasterDataManager.Instance.BurstList[i], (int)HP);
                }
            }
            if (BattleMasterDataManager.Instance.BurstList.Count > 0)
            {
                actor.BossBurstClass.SetActor(actor);
            }
        }

        public override bool Hit(HitParams hitParams)
        {
            // Hits from attackers that are not allies can cure an ailment through the detail's
            // RecoveryDebuffID.
            if (hitParams.SkillParams.Attacker.Status.ActorType != ActorType.Ally)
            {
                RecoveryStatusAilment(hitParams.Detail.RecoveryDebuffID);
            }

            // 敵の特殊スキルチェック
            hitParams.SkillParams.Attacker.Traits.SpecificTrait(this.actor, specific, false);

            Hate(hitParams);

            // Skill type 0, or a heal that deals damage, goes through break and damage. Types 1
            // and 3 change status, and type 2 heals. Any other type only reaches the ailment
            // stacking and the knockback result.
            if (hitParams.Detail.SkillType == 0 || hitParams.IsHitHealDamage)
            {
                Break(hitParams);
                // Outside SuperArmor, a collision adds zero damage but a hit weight from the
                // ability correction for the attacker's unit.
                if (Condition != Condition.SuperArmor)
                {
                    // ボスのブレイク中に衝突したときは特殊ヒット数は入らない
                    PhotonSingleton<HitsCounter>.Instance.Hit(0, actor.MonsterAbilityClass.GetHitCorrectionValue(hitParams.SkillParams.Attacker.Status.UserunitID));
                }


                // ブレイク時の確率増加に使用
                hitParams.SkillParams.Attacker.Traits.SpecificTrait(this.actor, specific, false);

                // ダメージ計算
                int damage = Damage(hitParams);
                // Damage counts toward the hit counter only when positive and not in SuperArmor.
                if (0 < damage && Condition != Condition.SuperArmor)
                {
                    // スーパーアーマー攻撃はヒット数加算しない
                    PhotonSingleton<HitsCounter>.Instance.Hit(damage, 1);
                }
                // The AI is told about the hit unless the boss is in Break.
                if (Condition != Condition.Break)
                {
                    actor.AI.Hit();
                }

            }
            else if (hitParams.Detail.SkillType == 1 || hitParams.Detail.SkillType == 3)
            {
                // 状態異常ヒット
                StatusChange(hitParams);
            }
            else if (hitParams.Detail.SkillType == 2)
            {
                // 回復攻撃
                Heal(hitParams);
            }
            

            // バーストスキル発動前でHPバー1段以下なら、状態異常を付与しない。状態異常が付与されてしまうと、上記のバーストゲージの条件を満たさなくなってしまうので。
            if (actor.BossBurstClass.BurstHP() < remainHP || !actor.Skill.ChackBurstSkill())
            {
                // Ailments are skipped only when both hold: remaining HP is at or below the burst
                // threshold, and the burst skill check passes. Example: threshold 10,000,
                // remaining 8,000, burst ready gives no new ailments.
                StackStatusAilment(hitParams);
                StackEnchantedStatusAilment(hitParams);
            }

            // The return value tells the caller whether this hit knocks the boss back.
            return IsKnockback();
        }

        protected override void CheckBreakRage()
        {
            // A break_rage_value of 0 disables break rage. BreakCount only rises until rage fires.
            // With a value of 3, the third call makes the count 3 and triggers rage.
            if (0 < actor.AI.BaseAI.break_rage_value && !isRagedBreak)
            {
                if (actor.AI.BaseAI.break_rage_value <= (BreakCount += 1))
                {
                    isRagedBreak = true;
                    Rage((int)actor.AI.BaseAI.break_rage_time);
                }
            }
        }

        /// <summary>
        /// During SuperArmor a living boss drops no orbs. A dead boss still rolls the chance.
        /// </summary>
        protected override bool IsSupplyOrbOnDamage()
        {
            // ボスのブレイク中に攻撃時はオーブは出ない
            if (this.Condition == Condition.SuperArmor && IsAlive) return false;

            // 無限コンボ対策
            if (0 < actor.UltHitCount)
                return Random.value <= (0.2f * Mathf.Pow(0.5f, actor.UltHitCount)); // 確率は 0.2 * 0.5 ^ ヒット数
            else
                return Random.value <= 0.2f;
        }

        [PunRPC]
        protected override void SetStatusAilmentRPC(short shortStatusAilment, int debuffTime, int Count)
        {
            base.SetStatusAilmentRPC(shortStatusAilment, debuffTime, Count);
            // The mission manager records the debuff after the base class has applied it.
            BattleMissionDataManager.Instance.SetBossDebuff((StatusAilment)shortStatusAilment);
        }

        protected override void CheckHp(bool isUltSkill)
        {
            // oldIsAlive makes the RPC go out only on the alive-to-dead step of an ult hit, not on
            // later calls.
            if (!IsAlive && oldIsAlive && isUltSkill)
            {
                photonView.RPC("SyncBossDownByUltRPC", PhotonTargets.All);
            }
            oldIsAlive = IsAlive;

            // チュートリアル戦闘の場合
            if (isUltSkill && BattleTutorialManager.Instance.IsTutorialBattle3())
            {
                // In the tutorial, each ult hit removes an extra 5% of max HP. Example: with HP
                // 100,000, another 5,000 is removed.
                remainHP = (int)remainHP - (int)((int)HP * 0.05f);

                if (BattleTutorialManager.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.RolanUlt ||
                    BattleTutorialManager.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.CecilUltStandBy ||
                    BattleTutorialManager.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.CecilUltReady)
                {
                    // In the three scripted ult states, a ratio below 5 resets remaining HP to 5%
                    // of max, which is 5,000 of 100,000.
                    if (HpRatio < 5F)
                        remainHP = (int)((int)HP * 0.05f);
                }
            }

            // The first ult hit sets this flag a few lines below, and every later call returns
            // here. From then on, non-ult hits no longer have the 10% floor. The ult logic above
            // still runs on every ult hit.
            if (isHitTutorialUlt) return;

            if (isUltSkill)
                isHitTutorialUlt = true;

            // チュートリアル戦闘の場合
            if (!isUltSkill && BattleTutorialManager.Instance.IsTutorialBattle3())
            {
                // Before any ult has hit, other attacks cannot push a tutorial boss below a ratio
                // of 10. Remaining HP is reset to 10% of max.
                if (HpRatio < 10F)
                    remainHP = (int)((int)HP * 0.1f);
            }
        }

        [PunRPC]
        protected void SyncBossDownByUltRPC()
        {
            // Sent to all clients, so every mission manager sees the ult kill.
            BattleMissionDataManager.Instance.IsBossDownByUlt = true;
        }

        protected override void PlayDeathEffect()
        {
            PhotonSingleton<CameraManager>.Instance.KillBossEffect(actor);
            BattleEffectManager.Instance.PlayDeathBossEffect(actor);
        }

        protected override void CheckTutorialBreak()
        {
            if (BattleTutorialManager.Instance.IsTutorialBattle3() && BattleTutorialManager.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.Break)
            {
                AdventureController.Instance.ctrlData.isTutoWait = false;
                TutorialController.Instance.InstanceTutorialPopup(TutorialController.PopupType.BREAK, BattleMasterDataManager.Instance.TutorialPopupImages[TutorialController.PopupType.BREAK],
                    BattleTutorialManager.Instance.ProgressTutorialBattle3);
                // A time scale of 0 stops scaled time while the break popup is open.
                // ProgressTutorialBattle3 is handed to the popup.
                Time.timeScale = 0;
            }
     
        }

        /// <summary>
        /// Dead bosses never rage, and on clients that are not the master this call does nothing.
        /// </summary>
        protected void Rage(int rageTime)
        {
            if (!IsAlive) return;
            if (PhotonNetwork.isMasterClient)
            {
                SetRageBoss(rageTime);
            }
        }

        /// <summary>
        /// ボスゲージ表示用RPC
        /// </summary>
        /// <param name="rageTime"></param>
        [PunRPC]
        protected void RageRPC(int rageTime)
        {
        }

        /// <summary>
        /// Sets the Rage state and waits rageTime yields of Waits.Wait. It then returns to Dying if
        /// the HP ratio is at or below DyingHpPer, and to Normal otherwise.
        /// </summary>
        protected IEnumerator RageCoroutine(int rageTime)
        {
            state = State.Rage;
            actor.Rage();

            for(int i = 0; i < rageTime; i++)
            {
                yield return Waits.Wait;
            }
            if (HpRatio <= BattleModulus.DyingHpPer)
                state = State.Dying;
            else
                state = State.Normal;
            actor.ResetRage();
        }

        protected override void FixedUpdate()
        {
            // Nothing runs outside battle, during an ult, without AI data, or after death.
            // lifeTime therefore counts only active fixed steps.
            if (!PhotonSingleton<BattleManager>.Instance.InBattle || PhotonSingleton<BattleManager>.Instance.InUlt) return;
            if (actor.AI == null || actor.AI.BaseAI == null) return;
            if (!IsAlive) return;
            if (!isRagedDuration && 0 < actor.AI.BaseAI.duration_rage_value)
            {
                // The post-increment compares the old value. With a duration_rage_value of 600,
                // rage starts on the 602nd counted step, when lifeTime was 601.
                if (actor.AI.BaseAI.duration_rage_value < lifeTime++)
                {
                    isRagedDuration = true;
                    Rage((int)actor.AI.BaseAI.duration_rage_time);
                }
            }
            // A dying_rage_value of 0 disables this rage. It cannot start during Break, and it
            // fires once when the HP ratio drops to the value.
            if (!isRagedDying && actor.AI.BaseAI.dying_rage_value != 0 && Condition != Condition.Break && HpRatio <= actor.AI.BaseAI.dying_rage_value)
            {
                isRagedDying = true;
                Rage((int)actor.AI.BaseAI.dying_rage_time);
            }

            if (PhotonSingleton<BattleManager>.Instance.InBattle && !PhotonSingleton<BattleManager>.Instance.InUlt && actor.Skill.ChackBurstSkill())
            {
                // Only the master client starts a burst, once the burst skill is ready and
                // remaining HP is at or below the burst threshold.
                if (PhotonNetwork.isMasterClient && actor.BossBurstClass.BurstHP() >= remainHP)
                {
                    actor.Burst();
                }
            }
        }

    }
}
