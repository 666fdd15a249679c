/*
 * Overrides the mid-boss status rules for a training dummy. Hit sends each hit by skill type into
 * break, damage, status-change or heal handling and feeds the hits counter. CheckHp, Break, Raise
 * and ReflectTrainingSettings use the TrainingManager options to keep the dummy alive, switch
 * breaking on or off and set its layer. Raise refills HP and BP and updates the UI gauges.
 */
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// 訓練用(中ボス)のアクターステータス
    /// </summary>
    public class TrainerActorStatus : MidBossActorStatus
    {
        /// <summary>
        /// アクター被撃時
        /// </summary>
        /// <param name="hitParams"></param>
        public override bool Hit(HitParams hitParams)
        {

            // Ailment recovery by RecoveryDebuffID runs only for attackers that are not allies.
            if (hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Ally)
            {
                RecoveryStatusAilment(hitParams.Detail.RecoveryDebuffID);
            }
            hitParams.SkillParams.Attacker.Traits.SpecificTrait(actor, specific);
            // Traits and hate apply to every hit. Then skill type 0 or a heal-damage hit goes
            // through break and damage, types 1 and 3 change status, type 2 heals, and any other
            // type goes straight to ailment stacking.
            Hate(hitParams);
            //スキル種類「デフォルト」の場合
            if (hitParams.Detail.SkillType == 0 || hitParams.IsHitHealDamage)
            {
                Break(hitParams);
                // Under SuperArmor nothing reaches the hits counter, and damage is counted only
                // when it is positive.
                if (condition != Condition.SuperArmor)
                {
                    PhotonSingleton<HitsCounter>.Instance.Hit(0, 1);
                }
                //敵対生
                hitParams.SkillParams.Attacker.Traits.SpecificTrait(actor, specific);
                int damage = Damage(hitParams);
                if (0 < damage)
                {
                    if (condition != Condition.SuperArmor)
                    {
                        PhotonSingleton<HitsCounter>.Instance.Hit(damage, 1);
                    }
                }
                // The AI reacts to the hit unless the actor is in Break.
                if (condition != Condition.Break)
                {
                    actor.AI.Hit();
                }
            }
            //付与・解除系スキルの場合
            else if (hitParams.Detail.SkillType == 1 || hitParams.Detail.SkillType == 3)
            {
                StatusChange(hitParams);
            }
            //回復スキルの場合
            else if (hitParams.Detail.SkillType == 2)
            {
                Heal(hitParams);
            }
            // Ailment stacking runs after every branch, including unknown skill types.
            StackStatusAilment(hitParams);
            StackEnchantedStatusAilment(hitParams);
            return IsKnockback();
        }
        /// <summary>
        /// アクターの生存チェック
        /// </summary>
        protected override void CheckHp(bool isUltSkill)
        {
            //死亡状態でなければなにもしない
            if (!IsAlive)
            {
                // When IsAlive is false, HP is set to 1, so this check leaves the dummy at 1 HP
                // rather than ending it.
                remainHP = 1;
            }
        }
        /// <summary>
        /// ブレイク状態への移行
        /// </summary>
        /// <param name="hitParams"></param>
        protected override void Break(HitParams hitParams)
        {
            if (Singleton<TrainingManager>.Instance.EnableBreak)
            {
                base.Break(hitParams);
            }
            else
            {
                // With breaking off, each break attempt moves the dummy to WallEnemy unless
                // ThroughEnemy is set.
                if (!Singleton<TrainingManager>.Instance.ThroughEnemy)
                {
                    gameObject.layer = (int)LayerType.WallEnemy;
                }
            }
        }
        /// <summary>
        /// 状態のリセット
        /// </summary>
        override public void Raise()
        {
            ResetLayer();
            remainBP = BP;
            remainHP = HP;
            // Right after the refill, remainBP/BP is 1, so the break gauge is drawn full.
            Singleton<BattleUIController>.Instance.SetBreak(actor.photonView.viewID, (float)remainBP / BP);
            Singleton<BattleUIController>.Instance.SetHPRed(actor.photonView.viewID);
            if (Singleton<TrainingManager>.Instance.EnableBreak)
            {
                condition = Battle.Condition.SuperArmor;
            }
            else
            {
                condition = Battle.Condition.None;
            }
        }
        /// <summary>
        /// 訓練設定の反映
        /// </summary>
        public override void ReflectTrainingSettings()
        {
            if (Singleton<TrainingManager>.Instance.EnableBreak)
            {
                Singleton<BattleUIController>.Instance.SetBreakGaugeActive(photonView.viewID, true);
                condition = Battle.Condition.SuperArmor;
            }
            else
            {
                Singleton<BattleUIController>.Instance.SetBreakGaugeActive(photonView.viewID, false);
                condition = Battle.Condition.None;
            }
            if (Singleton<TrainingManager>.Instance.ThroughEnemy)
            {
                BaseLayer = LayerType.Enemy;
            }
            else
            {
                BaseLayer = LayerType.WallEnemy;
            }
            // An Enemy base layer is applied at once. WallEnemy is applied only when the actor is
            // not taking damage, so a hit in progress keeps its current layer.
            if (BaseLayer == LayerType.Enemy || !actor.IsDamaging())
            {
                gameObject.layer = (int)BaseLayer;
            }
        }
    }
}
