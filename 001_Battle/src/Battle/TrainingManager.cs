/*
 * Runs the training mode. A set of option flags is stored per login id in PlayerPrefs and loaded
 * in Awake. ResetPosition puts the match back to a starting state: it clears skill use, recasts,
 * BGM, ult state, effects and training UI, then ResetActorPosition places enemies and allies for
 * the chosen InitialPosition and resets the camera. StartTrainingUltVoice marks every ally as
 * having already voiced "ult gauge max" while the battle-start voice plays, and a coroutine clears
 * the mark once that voice ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static CriSoundModel;

namespace Battle
{
    public class TrainingManager : Singleton<TrainingManager>
    {
        /// <summary>
        /// The public flags and InitialPosition are the saved training settings. Their initial
        /// values become the fallbacks in LoadTrainingSetting when no key has been saved.
        /// </summary>
        public bool EnableRecast = true;
        public bool FullUltGauge;
        public bool EnableBreak;
        public bool ActiveAllyAI = true;
        public bool ThroughEnemy = true;
        public InitialPositions InitialPosition;

        /// <summary>
        /// Added to each ally's player number, so an ally's distance from the enemy is playerNumber
        /// + 1.5.
        /// </summary>
        private const float enemySpace = 1.5f;
        private int num;
        /// <summary>
        /// Enemy x coordinate indexed by (int)InitialPositions: Center 0, Right 14, Left -14. The
        /// enum order must match this array.
        /// </summary>
        private float[] enemyPosi = { 0f, 14f, -14f };
        /// <summary>
        /// Z depths for allies other than the local player, taken from index 1 upward. Index 0 is
        /// never read because num starts at 1.
        /// </summary>
        private int[] playerPositionZ = { 0, 1040, 1080, 1120 };
        /// <summary>
        /// Scratch value that ResetActorPosition rebuilds for each ally before assigning it.
        /// </summary>
        private Vector3 position;

        public enum InitialPositions
        {
            Center,
            Right,
            Left,
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void Awake()
        {
            // Settings are read as soon as the component wakes, so the login id from
            // GameDataManager must already be available at that point.
            LoadTrainingSetting();
        }

        /// <summary>ウルトゲージ最大時のボイスを再生済み扱いにし、バトル開始ボイスの終了後に戻す</summary>
        public void StartTrainingUltVoice(int view_id)
        {
            // Only needed when the ult gauge starts full.
            if (!FullUltGauge)
            {
                return;
            }
            ICollection<Actor> allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            foreach (Actor ally in allys)
            {
                ((AllyActor)ally).isVoicedUltGaugeMax = true;
            }
            // The flag is set first, then cleared from the coroutine once the battle-start voice
            // for view_id has finished.
            StartCoroutine(StartBattleVoiceEnd(view_id));
        }

        private IEnumerator StartBattleVoiceEnd(int view_id)
        {
            // Waits one frame-end before polling, then checks every Waits.Wait until the
            // BattleStart voice for view_id stops.
            yield return new WaitForEndOfFrame(); //バトルスタートへの移行のために少し時間を置く
            while (Singleton<CriSoundManager>.Instance.isPlayingVoice(view_id, BattleVoice.BattleStart)) //バトルスタートのボイスが終わるまで抜けない
            {
                yield return Waits.Wait;
            }
            ICollection<Actor> allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            foreach (Actor ally in allys)
            {
                ((AllyActor)ally).isVoicedUltGaugeMax = false;
            }
        }

        /// <summary>
        /// 全てのプレイヤキャラクター、敵キャラクターを初期位置に戻す
        /// </summary>
        public void ResetPosition()
        {
            ICollection<Actor> allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            Singleton<BattleEffectManager>.Instance.TurretAllEventInvalidation();
            foreach (Actor ally in allys)
            {
                if (ally != null)
                {
                    ally.AnimationEventController.CurrentColor = Colors.DefaultColor;
                }
                // Every ally's weapon-skill use count and skill recasts are reset, not only those
                // of the local player.
                ally.Status.ResetUsedWeaponSkillNum();
                ally.Skill.RecastAll();

                // 自分がキャラクターを操作しているときのみ、UIを調整
                if (ally == PhotonSingleton<BattleManager>.Instance.MyActor && PhotonSingleton<BattleManager>.Instance.MyActor.Status.WeaponSkillID != 0)
                {
                    Singleton<BattleUIController>.Instance.SetWeaponCount(ally.Status.CanWeaponSkillNum);
                }
            }

            // BGMを初期化
            Singleton<CriSoundManager>.Instance.FadeBGM(false);

            // ウルト状態を解除して、ゲームスピードをリセット
            if (PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                PhotonSingleton<BattleManager>.Instance.InUlt = false;
                PhotonSingleton<UltManager>.Instance.TrainingInit();
            }
            Singleton<CriSoundManager>.Instance.ResetTrainingUnitVoice();

            // エフェクトを削除
            Singleton<BattleEffectManager>.Instance.ClearAliveEffects();

            // トレーニング用UIを戻す
            Singleton<BattleUIController>.Instance.TrainingHitsCountReset();
            Singleton<BattleUIController>.Instance.ResetTargetIconRotation();
            Singleton<BattleUIController>.Instance.SetRangerStartUp(false);

            // アクターを配置
            ResetActorPosition(InitialPosition);

            // 振動停止
            PhotonSingleton<CameraManager>.Instance.StopShake();
        }

        /// <summary>
        /// Enemies are handled first, then allies. Each actor has its AI restarted, coroutines
        /// stopped, status reset and is forced to idle before it is moved.
        /// </summary>
        private void ResetActorPosition(InitialPositions initposi)
        {
            ICollection<Actor> enemys = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors();
            foreach (Actor enemy in enemys)
            {
                ((TrainerActor)enemy).TrainingResetisInvincible();
                enemy.ReflectTrainingSettings();
                enemy.StopAllCoroutines();
                enemy.TrainingResetUnitStatus();
                enemy.GetComponent<ActorAnimation>().StopAllCoroutinesOnDamage();
                enemy.AI.StopAI();
                enemy.AI.StartAI();
                enemy.Idle(true);
                // Only x changes; the enemy keeps its current z.
                enemy.transform.position = new Vector3(enemyPosi[(int)initposi], 0, enemy.transform.position.z);
                // Flip is called only when the current facing differs from the target. Enemies end
                // up facing right at Left and facing left at Center or Right.
                if (enemy.IsFacingLeft() && initposi == InitialPositions.Left)
                {
                    enemy.Flip(true);
                }
                else if (!enemy.IsFacingLeft() && initposi != InitialPositions.Left)
                {
                    enemy.Flip(true);
                }
            }

            ICollection<Actor> allys = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();

            // Reset on every call so that the non-local allies take z values 1040, 1080 and 1120
            // in the order they are enumerated.
            num = 1;
            foreach (Actor ally in allys)
            {
                ally.gameObject.GetComponent<ActorAnimation>().ResetAiming();
                ally.GetComponent<ActorAnimation>().StopAllCoroutinesOnDamage();
                ally.AI.StopAI();
                ally.AI.StartAI();
                ally.Idle(true);
                ally.AnimationEventController.Stop();
                ally.AnimationEventController.StopAir();
                ally.ReflectTrainingSettings();
                ally.CancelChargeOrCast();
                ally.StopAllCoroutines();
                ally.TrainingResetUnitStatus();
                ally.Status.ResetLayer();

                // 色、枝の初期化
                ally.AnimationEventController.StopChangeColor();
                ally.Effects.ResetColor();
                ally.BranchID = 0;
                ally.ResetBrancFireballObj();
                ally.AnimationEventController.InitArbitraryBranchAnimation(0);

                // At Left, allies stand to the right of the enemy; otherwise they stand to its
                // left. For example, Right with player number 2 gives 14 - (2 + 1.5) = 10.5, and
                // Left with player number 0 gives -14 + 1.5 = -12.5.
                if (initposi == InitialPositions.Left)
                {
                    position = new Vector3(enemyPosi[(int)initposi] + (PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[ally.photonView.viewID] + enemySpace), 0, ally.transform.position.z);
                }
                else
                {
                    position = new Vector3(enemyPosi[(int)initposi] + (PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[ally.photonView.viewID] + enemySpace) * -1, 0, ally.transform.position.z);
                }
                // Allies face the opposite way from the enemy, so the two sides face each other:
                // left at Left, right otherwise.
                if (ally.IsFacingLeft() && initposi != InitialPositions.Left)
                {
                    ally.Flip(true);
                }
                else if (!ally.IsFacingLeft() && initposi == InitialPositions.Left)
                {
                    ally.Flip(true);
                }

                // The local player's actor is kept at z 0, in front of the other allies.
                if (ally == PhotonSingleton<BattleManager>.Instance.MyActor)
                {
                    position.z = 0;
                }
                else
                {
                    position.z = playerPositionZ[num++];
                }
                ally.transform.position = position;

                // Ult charge is shown as a truncated percentage of UltRecastTime. For example, a
                // charge of 30 with a recast time of 60 gives 50.
                Singleton<BattleUIController>.Instance.SetUltSliderValue(ally.photonView.viewID, (int)((float)ally.CurrentUltCharge / (float)ally.UltRecastTime * 100));
            }

            PhotonSingleton<CameraManager>.Instance.TrainingCameraResetPosition();
        }

        /// <summary>
        /// Keys are the login id with the setting name appended, so each account keeps its own
        /// settings. Booleans are stored as their ToString text ("True" or "False").
        /// </summary>
        public void SaveTrainingSetting()
        {
            string loginId = Singleton<GameDataManager>.Instance.GetLoginId();
            PlayerPrefs.SetString(loginId + "EnableRecast", EnableRecast.ToString());
            PlayerPrefs.SetString(loginId + "FullUltGauge", FullUltGauge.ToString());
            PlayerPrefs.SetString(loginId + "EnableBreak", EnableBreak.ToString());
            PlayerPrefs.SetString(loginId + "ActiveAllyAI", ActiveAllyAI.ToString());
            PlayerPrefs.SetInt(loginId + "InitialPosition", (int)InitialPosition);
            PlayerPrefs.SetString(loginId + "ThroughEnemy", ThroughEnemy.ToString());
            // Writes the values to disk now rather than waiting for a later save.
            PlayerPrefs.Save();
        }

        public void LoadTrainingSetting()
        {
            string loginId = Singleton<GameDataManager>.Instance.GetLoginId();
            // Each setting falls back to the field's current value when its key is absent. Stored
            // text is parsed back with Convert.ToBoolean.
            EnableRecast = System.Convert.ToBoolean(PlayerPrefs.GetString(loginId + "EnableRecast", EnableRecast.ToString()));
            FullUltGauge = System.Convert.ToBoolean(PlayerPrefs.GetString(loginId + "FullUltGauge", FullUltGauge.ToString()));
            EnableBreak = System.Convert.ToBoolean(PlayerPrefs.GetString(loginId + "EnableBreak", EnableBreak.ToString()));
            ActiveAllyAI = System.Convert.ToBoolean(PlayerPrefs.GetString(loginId + "ActiveAllyAI", ActiveAllyAI.ToString()));
            // The stored int is cast straight back to the enum.
            InitialPosition = (InitialPositions)PlayerPrefs.GetInt(loginId + "InitialPosition", (int)InitialPosition);
            ThroughEnemy = System.Convert.ToBoolean(PlayerPrefs.GetString(loginId + "ThroughEnemy", ThroughEnemy.ToString()));
        }

        //セーブした環境設定を削除
        public void DeleteTrainingSetting()
        {
            // Only the saved keys are removed. The in-memory fields keep their current values
            // until LoadTrainingSetting runs again.
            string loginId = Singleton<GameDataManager>.Instance.GetLoginId();
            if (PlayerPrefs.HasKey(loginId + "EnableRecast"))
            {
                PlayerPrefs.DeleteKey(loginId + "EnableRecast");
            }

            if (PlayerPrefs.HasKey(loginId + "FullUltGauge"))
            {
                PlayerPrefs.DeleteKey(loginId + "FullUltGauge");
            }

            if (PlayerPrefs.HasKey(loginId + "EnableBreak"))
            {
                PlayerPrefs.DeleteKey(loginId + "EnableBreak");
            }

            if (PlayerPrefs.HasKey(loginId + "ActiveAllyAI"))
            {
                PlayerPrefs.DeleteKey(loginId + "ActiveAllyAI");
            }

            if (PlayerPrefs.HasKey(loginId + "InitialPosition"))
            {
                PlayerPrefs.DeleteKey(loginId + "InitialPosition");
            }

            if (PlayerPrefs.HasKey(loginId + "ThroughEnemy"))
            {
                PlayerPrefs.DeleteKey(loginId + "ThroughEnemy");
            }
        }
    } // end of class
}
