/*
 * Runs the battle countdown. TimeStart reads the speed-clear time for the current quest, then
 * TimeStartCoroutine counts Elapsed up to EndTime. Along the way it pauses during the ultimate or
 * lose state, turns a clock hand, fills two sliders, updates the text through SetTime and asks
 * BattleManager to sync every ten seconds. TimeStop and TimeResumption pause and resume the stored
 * coroutine, a separate tutorial coroutine only counts up, and on the master client Update plays a
 * one-minute voice once. At the end the hand is parked, the time reads 0 and the optional callback
 * runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Battle {
    public class TimeCount : MonoBehaviour
    {
        /// <summary>
        /// 最大時間
        /// </summary>
        private const float MaxTime = 5999f;

        public Slider LimitGauge;
        public Slider SpeedCover;
        public GameObject M_hand;
        public GameObject Limit_hand;
        public Text SpeedTimeText;
        public Text TimeText;
        public Text TimeText60;
        public Text TimeText30;
        public MeshRenderer Mesh;
        public Texture[] ColorTexture;
        public Texture[] AlphaTexture;

        private Animator timerAnimator;
        private UnityEngine.Events.UnityAction Action;
        /// <summary>
        /// Takes the values 0, 1 and 2 as the text moves from minutes, to under a minute, to 30
        /// seconds or less; it is also sent to the Animator's LimitFlag.
        /// </summary>
        private int animaFlag;
        private IEnumerator timeCoroutine;
        /// <summary>
        /// EndTime is the countdown length in seconds and Elapsed the seconds counted so far; the
        /// remaining time is their difference.
        /// </summary>
        private float EndTime;
        private float Elapsed;
        private float AngleDelimit;
        /// <summary>
        /// Seconds from the start within which the speed-clear display is shown.
        /// </summary>
        private int SpeedClearTime;
        private  bool isVoiced;

        void Start()
        {
            timerAnimator = GetComponent<Animator>();
        }
        /// <summary>
        /// タイマー作動(コルーチン)
        /// </summary>
        private IEnumerator TimeStartCoroutine()
        {
            //スピードクリアの表示角度修正
            LimitGauge.value = (47.5f + 96f * ((EndTime - SpeedClearTime) / EndTime)) / 360f;
            // count holds the ten-second block of the starting Elapsed, so starting at 25 s does
            // not trigger a sync at once.
            int count = (int)Elapsed / 10;
            while (EndTime > Elapsed)
            {
                // While the ultimate or lose state lasts, frames pass without adding to Elapsed,
                // so the clock freezes.
                while (PhotonSingleton<BattleManager>.Instance.InUlt)
                {
                    yield return new WaitForEndOfFrame();
                }
                while (PhotonSingleton<BattleManager>.Instance.InLose)
                {
                    yield return new WaitForEndOfFrame();
                }

                var time = EndTime - Elapsed;
                SetTime((int)time);
                // The hand maps remaining / EndTime onto 47.5 to 143.5 degrees, and each slider
                // value is that angle over 360. The speed-clear mark above uses the same formula:
                // EndTime 600 and SpeedClearTime 180 give 47.5 + 96 * 0.7 = 114.7 degrees, about
                // 0.319.
                M_hand.transform.localRotation = Quaternion.Euler(0, 0, 47.5f + 96f * (time / EndTime));
                SpeedCover.value = M_hand.transform.localRotation.eulerAngles.z / 360f;

                //リミットオーバー エフェクト色処理
                if (SpeedClearTime < (int)Elapsed)
                {
                    // Once more whole seconds than SpeedClearTime have passed, the limit gauge
                    // follows the hand instead of marking the speed-clear point.
                    LimitGauge.value = M_hand.transform.localRotation.eulerAngles.z / 360f;
                }
                yield return new WaitForEndOfFrame();
                Elapsed += Time.deltaTime;
                // Syncs when Elapsed enters a new ten-second block, skipping block 0; for example,
                // going from 19.98 to 20.01 moves count from 1 to 2.
                if (count != (int)Elapsed / 10 && 0 < (int)Elapsed / 10)
                {
                    count = (int)Elapsed / 10;
                    PhotonSingleton<BattleManager>.Instance.SyncTimeCount();
                }
            }
            // The hand is parked at 50 degrees, both sliders follow it, and the text is forced to
            // 0.
            M_hand.transform.localRotation = Quaternion.Euler(0, 0, 50f);
            LimitGauge.value = M_hand.transform.localRotation.eulerAngles.z / 360f;
            SpeedCover.value = M_hand.transform.localRotation.eulerAngles.z / 360f;
            SetTime(0);
            if (Action != null)
            {
                Action();
            }
            // With the field cleared, TimeResumption restarts nothing after the countdown ends.
            timeCoroutine = null;
        }

        /// <summary>
        /// Picks the text by the remaining whole seconds: above 60 it shows m:ss, while 31 to 60
        /// and 30 or less each show plain seconds in their own text.
        /// </summary>
        private void SetTime(int time)
        {
            //1分以上　スピードクリア以内なら時分表示
            if (time > 60)
            {

                // SpeedTimeText is used while fewer than SpeedClearTime seconds have passed. With
                // EndTime 600 and SpeedClearTime 180, 500 seconds left shows it, and 400 left
                // switches to TimeText.
                if (time > (int)EndTime - SpeedClearTime)
                {
                    if (!SpeedTimeText.gameObject.GetActive())
                    {
                        SpeedTimeText.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (!TimeText.gameObject.GetActive())
                    {
                        TimeText.gameObject.SetActive(true);
                    }
                    if (SpeedTimeText.gameObject.GetActive())
                    {
                        SpeedTimeText.gameObject.SetActive(false);
                    }
                }
                var minute = time / 60;
                var second = time % 60;
                // Seconds are padded to two digits, so 125 reads 2:05; both texts are kept current
                // so either one can be shown.
                TimeText.text = minute + ":" + second.ToString().PadLeft(2, '0');
                SpeedTimeText.text = minute + ":" + second.ToString().PadLeft(2, '0');
            }
            //1分以内
            else if (time > 30)
            {
                // Each stage switch runs once because animaFlag only rises; a remaining time of
                // exactly 60 already lands in this branch.
                if (animaFlag == 0)
                {
                    animaFlag = 1;
                    timerAnimator.SetInteger("LimitFlag", animaFlag);
                    SpeedTimeText.gameObject.SetActive(false);
                    TimeText.gameObject.SetActive(false);
                    TimeText60.gameObject.SetActive(true);
                }
                TimeText60.text = time.ToString();
            }
            //30秒以内
            else
            {
                // Using <= 1 lets the text jump straight here from stage 0 when the countdown
                // starts with 30 seconds or less.
                if (animaFlag <= 1)
                {
                    animaFlag = 2;
                    timerAnimator.SetInteger("LimitFlag", animaFlag);
                    SpeedTimeText.gameObject.SetActive(false);
                    TimeText.gameObject.SetActive(false);
                    TimeText60.gameObject.SetActive(false);
                    TimeText30.gameObject.SetActive(true);
                }
                TimeText30.text = time.ToString();
            }
        }
        /// <summary>
        /// Returns at once on an inactive object. Otherwise it stores the callback and resets
        /// Elapsed, the stage and the Animator, then starts either a running countdown or the
        /// training display.
        /// </summary>
        public void TimeStart(int endtime, float starttime = 0f, UnityEngine.Events.UnityAction Action = null)
        {
            if (!this.gameObject.GetActive())
            {
                return;
            }
            TimeText.gameObject.SetActive(false);
            TimeText60.gameObject.SetActive(false);
            TimeText30.gameObject.SetActive(false);
            EndTime = endtime;
            // SpeedClearTime comes from the master table for the quest type. The event multi table
            // is indexed by quest id before difficulty, the reverse of the quest, battle step and
            // multi tables. A quest type not listed here leaves the previous value.
            switch (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType)
            {
                case (int)GameDataManager.QuestType.QUEST:
                    SpeedClearTime = CacheManager.ZoneMasterData[PhotonSingleton<BattleManager>.Instance.CurrentQuestData.difficulty.ToString()][PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questId.ToString()].speedclear;
                    break;
                case (int)GameDataManager.QuestType.BATTLESTEP:
                    SpeedClearTime = CacheManager.BattleStepDifficultyMasterData[PhotonSingleton<BattleManager>.Instance.CurrentQuestData.difficulty.ToString()][PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questId.ToString()].speedclear;
                    break;
                case (int)GameDataManager.QuestType.MULTIQUEST:
                    SpeedClearTime = CacheManager.MultiQuestMasterData[PhotonSingleton<BattleManager>.Instance.CurrentQuestData.difficulty.ToString()][PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questId.ToString()].speedclear;
                    break;
                case (int)GameDataManager.QuestType.EVENTMULTIQUEST:
                    if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.eventType == (int)GameDataManager.EventType.TrialTower)
                    {
                        // Trial Tower and Raid events set no speed-clear window.
                        SpeedClearTime = 0;
                    }
                    else if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.eventType == (int)GameDataManager.EventType.Raid)
                    {
                        SpeedClearTime = 0;
                    }
                    else
                    {
                        SpeedClearTime = CacheManager.EventMultiQuestMasterData[PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questId.ToString()][PhotonSingleton<BattleManager>.Instance.CurrentQuestData.difficulty.ToString()].speedclear;
                    }
                    break;
                case (int)GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    SpeedClearTime = CacheManager.ExperienceZoneMasterData[PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questId.ToString()].speedclear;
                    break;
            }
            Elapsed = starttime;
            animaFlag = 0;
            this.Action = Action;
            timerAnimator.SetInteger("LimitFlag", animaFlag);
            //トレーニングではない場合
            if (!PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
            {
                //コルーチンを開始させる
                if (timeCoroutine != null)
                {
                    // A running countdown is stopped first so two coroutines never drive the same
                    // fields.
                    StopCoroutine(timeCoroutine);
                }
                timeCoroutine = TimeStartCoroutine();
                StartCoroutine(timeCoroutine);

                this.SetMaterialTexture( (int)EndTime );
            }
            //トレーニングの場合は、他の表示
            else
            {
                // Training hides the hand and the gauge and starts no coroutine.
                M_hand.gameObject.SetActive(false);
                LimitGauge.gameObject.SetActive(false);
                SetMaterialTexture( 0 );
            }
        }

        /// <summary>
        /// Sets the material colour. For more than 60 seconds it also picks a texture pair by whole
        /// minutes and stretches the main texture horizontally by minutes / 10. For example, 300 s
        /// gives 5 minutes, pair 1 and scale 0.5, while 900 s gives pair 0 and scale 1.5; both
        /// texture arrays need at least two entries.
        /// </summary>
        public void SetMaterialTexture(int time)
        {
            var mat = Mesh.materials[0];
            if (time <= 60)
            {
                mat.SetColor("_Color", new Color32(156, 149, 149, 255));
                return;
            }
            else
            {
                mat.SetColor("_Color", new Color32(156, 149, 149, 255));
            }

            var minute = time / 60;

            float x = minute / (float)10;

            if (minute >= 10)
            {
                mat.SetTexture("_MainTex", ColorTexture[0]);
                mat.SetTexture("_AlphaTex", AlphaTexture[0]);
            }
            else
            {
                mat.SetTexture("_MainTex", ColorTexture[1]);
                mat.SetTexture("_AlphaTex", AlphaTexture[1]);
            }
            mat.SetTextureScale("_MainTex", new Vector2(x, 1));
        }

        #region チュートリアル用
        /// <summary>
        /// タイマー作動(チュートリアル用)
        /// </summary>
        public void TutorialTimeStart()
        {
            // The tutorial timer counts Elapsed up from 0 with the hand fixed at 120 degrees.
            Elapsed = 0f;
            if (timeCoroutine != null)
            {
                StopCoroutine(timeCoroutine);
            }
            timeCoroutine = TutorialTimeStartCoroutine();
            StartCoroutine(timeCoroutine);
        }

        /// <summary>
        /// タイマー作動(チュートリアル用コルーチン)
        /// </summary>
        private IEnumerator TutorialTimeStartCoroutine()
        {
            while (true)
            {
                while (PhotonSingleton<BattleManager>.Instance.InUlt)
                {
                    yield return new WaitForEndOfFrame();
                }
                while (PhotonSingleton<BattleManager>.Instance.InLose)
                {
                    yield return new WaitForEndOfFrame();
                }

                M_hand.transform.localRotation = Quaternion.Euler(0, 0, 120f);
                LimitGauge.value = M_hand.transform.localRotation.eulerAngles.z / 360f;
                SpeedCover.value = M_hand.transform.localRotation.eulerAngles.z / 360f;
                yield return new WaitForEndOfFrame();
                Elapsed += Time.deltaTime;
                // Clamped to MaxTime as the loop ends, so GetTime reports no more than that in the
                // tutorial.
                if (Elapsed > MaxTime)
                {
                    Elapsed = MaxTime;
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// タイマー停止
        /// </summary>
        public void TimeStop()
        {
            // The coroutine reference is kept so TimeResumption can hand the same enumerator back,
            // and the count carries on from the current Elapsed.
            timerAnimator.speed = 0;
            if (timeCoroutine != null)
            {
                StopCoroutine(timeCoroutine);
            }
        }

        /// <summary>
        /// タイマー再開
        /// </summary>
        public void TimeResumption()
        {
            if (!this.gameObject.GetActive())
            {
                return;
            }
            timerAnimator.speed = 1;
            if (timeCoroutine != null)
            {
                StartCoroutine(timeCoroutine);
            }
        }

        /// <summary>
        /// 現在のカウントゲームの経過時間を取得
        /// </summary>
        public float GetTime()
        {
            return Elapsed;
        }

        void Update()
        {
            // The one-minute voice is decided only on the master client.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            // Fires once, when 60 seconds or less remain while a timer coroutine is stored.
            // Tutorial values 4, 20 and 29 skip the voice but still set the flag.
            if (this.timeCoroutine != null && EndTime - Elapsed <= 60.0f && !this.isVoiced)
            {
                this.isVoiced = true;

                if (Singleton<GameDataManager>.Instance.userData.Tutorial != 4 && Singleton<GameDataManager>.Instance.userData.Tutorial != 20 && Singleton<GameDataManager>.Instance.userData.Tutorial != 29)
                {
                    PhotonSingleton<BattleSyncDataManager>.Instance.PlayRandomAliveUnitVoice(CriSoundModel.BattleVoice.TimeUpOneMinute);
                }
            }
        }
    }
}
