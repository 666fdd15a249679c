/*
 * Adjusts an enemy actor for training mode. ReflectTrainingSettings pushes the training options
 * into Status and skill recast, but only while the battle manager is in training mode.
 * TrainingResetisInvincible clears the actor's hit state and restores it through Status.Raise.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Battle
{
    /// <summary>
    /// 訓練用(敵、中ボス)アクター
    /// </summary>
    public class TrainerActor : EnemyActor
    {
        /// <summary>
        /// 訓練設定の反映
        /// </summary>
        public override void ReflectTrainingSettings()
        {
            if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
            {
                Status.ReflectTrainingSettings();
                // When recast is disabled in training, RecastAll is called every time the settings
                // are reflected.
                if (!Singleton<TrainingManager>.Instance.EnableRecast)
                {
                    Skill.RecastAll();
                }
            }
        }

        /// <summary>
        /// 無敵状態を解除
        /// </summary>
        public void TrainingResetisInvincible()
        {
            // Clears the flags, the gravity stack and every attacker ID list for both skill and
            // weapon hits, dropping entries from earlier hits, then stops the raise and color
            // effects.
            isInvincible = false;
            IsHaritsuke = false;
            GravityStack = 0.0f;
            Status.Raise();
            actorMovement.StopAllCoroutinesOnDamage();
            eyy.Clear();
            GroundBoundAttackerIDs.Clear();
            SpinAttackerIDs.Clear();
            HaritsukeAttackerIDs.Clear();

            WeaponGroundBoundAttackerIDs.Clear();
            WeaponSpinAttackerIDs.Clear();
            WeaponHaritsukeAttackerIDs.Clear();
            Effects.StopRaise();
            AnimationEventController.StopChangeColor();
            Effects.ResetColor();
        }
    }
}
