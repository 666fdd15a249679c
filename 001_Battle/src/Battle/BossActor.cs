/*
 * Shows the third tutorial battle's job skill and ult popups, driven from the boss's physics-step
 * update. The first time the boss plays its Down animation in the JobSkill tutorial state, this
 * code does several things: it idles the allies, clears live effects, adds the dark back window,
 * moves the player's actor into job skill range and opens the skill popup. After the manager's job
 * skill flag has been cleared and the boss is up again, the ult step is armed. The next Down then
 * opens the ult popup. Three private flags make each popup fire once per boss. SetUnitCircle
 * attaches the boss circle to the model.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Battle
{
    public class BossActor : EnemyActor
    {
        /// <summary>ジョブスキルチュートリアル表示フラグ</summary>
        bool isViewJobSkillPopup = false;

        /// <summary>ウルトチュートリアル表示フラグ</summary>
        bool isViewUltPopup = false;

        /// <summary>ウルトチュートリアル準備完了フラグ</summary>
        bool isUltTutorialReady = false;

        protected override void FixedUpdate()
        {
            // The base enemy update runs first on every step, tutorial or not, and the tutorial
            // checks come after it.
            base.FixedUpdate();

            if (BattleTutorialManager.Instance.IsTutorialBattle3())
            {
                // ジョブスキルチュートリアルの表示
                if (!isViewJobSkillPopup && BattleTutorialManager.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.JobSkill &&
                    GetCurrentAnimName() == UnitAnimName.Down)
                {
                    // 1回だけ実行
                    isViewJobSkillPopup = true;

                    // Nothing in this class clears this manager flag, but the check below waits
                    // for it to be false before arming the ult step. That is how the second popup
                    // is held until the job skill tutorial ends.
                    BattleTutorialManager.Instance.IsBattle3JobSkillTutorial = true;

                    // 攻撃役控えのアニメーションIdle状態
                    foreach (Actor ally in BattleSyncDataManager.Instance.GetAllyActors())
                        ally.Idle(true);

                    // エフェクトの初期化
                    BattleEffectManager.Instance.ClearAliveEffects();

                    // 半透明黒フィルター生成
                    TutorialController.Instance.InstanseBackWindow();

                    // HACK : ジョブスキル範囲攻撃前に移動
                    ((AllyActor)BattleManager.Instance.MyActor).ApproachJobSkillRange();

                    // The adventure wait flag is cleared just before each popup is created. The
                    // ult branch and BossActorStatus.CheckTutorialBreak use the same order.
                    AdventureController.Instance.ctrlData.isTutoWait = false;
                    TutorialController.Instance.InstanceTutorialPopup(TutorialController.PopupType.SKILL, BattleMasterDataManager.Instance.TutorialPopupImages[TutorialController.PopupType.SKILL]);
                }

                // The boss must have left Down before the ult step is armed, so the ult popup
                // cannot fire during the same down that showed the skill popup. Trace: boss is
                // down and the skill popup shows; the flag is cleared later; the boss stands up,
                // so the step is ready; the boss goes down again and the ult popup shows.
                if (!BattleTutorialManager.Instance.IsBattle3JobSkillTutorial && isViewJobSkillPopup && GetCurrentAnimName() != UnitAnimName.Down)
                    isUltTutorialReady = true;

                if (isUltTutorialReady && !isViewUltPopup && GetCurrentAnimName() == UnitAnimName.Down)
                {
                    // 1回だけ実行
                    isViewUltPopup = true;

                    BattleTutorialManager.Instance.IsBattle3UltTutorial = true;

                    // 攻撃役控えのアニメーションIdle状態
                    foreach (Actor ally in BattleSyncDataManager.Instance.GetAllyActors())
                        ally.Idle(true);

                    // エフェクトの初期化
                    BattleEffectManager.Instance.ClearAliveEffects();

                    AdventureController.Instance.ctrlData.isTutoWait = false;
                    // The ult popup also receives Battle3Ult. Here the back window is created
                    // after the popup, the reverse of the job skill branch.
                    TutorialController.Instance.InstanceTutorialPopup(TutorialController.PopupType.ULT, BattleMasterDataManager.Instance.TutorialPopupImages[TutorialController.PopupType.ULT],
                                                                      BattleTutorialManager.Instance.Battle3Ult);
                    TutorialController.Instance.InstanseBackWindow();
                }
            }
        }

        /// <summary>
        /// ユニットCircle設定
        /// </summary>
        public override void SetUnitCircle()
        {
            // Setting transform.parent keeps the world transform, so the scale is then forced to
            // one relative to ModelTransform. The controller is marked as an enemy circle.
            GameObject unitCircle = Instantiate(BattleEffectManager.Instance.BossCirclePrefab);
            unitCircle.transform.parent = ModelTransform;
            unitCircle.transform.localScale = Vector3.one;
            circleController = unitCircle.AddComponent<UnitCircleController>();
            circleController.IsEnemyCircle = true;
        }
    }
}
