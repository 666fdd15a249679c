/*
 * Plays the multi rank part of the battle result: an optional first-clear bonus count-up, then a
 * frame-by-frame gauge fill from the pre-battle rank and points to the stored post-battle ones,
 * then any quest-release popups before the skip button is handed to the lobby return. Start runs
 * Init, which prepares BattleResultMultiRankObject and starts MultiRankProduction. Each stage
 * registers its own skip handler with BattleResultSkipManager. The skip handlers jump the UI to
 * its final values and lead into ReleaseProduction, whose releaseFlag lets the release popups
 * start once. Sound handles are kept in fields so that skips can stop them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Battle
{
    public class BattleResultMultiRankController : MonoBehaviour
    {
        public BattleResultMultiRankObject multiRankObject;
        /// <summary>
        /// Set true when the first-clear bonus stage ends, either by FirstClearBonusProduction or
        /// by the skip coroutine; FirstClearBonus polls it each frame before the gauge stage may
        /// start.
        /// </summary>
        private bool IsFirstClearBonus = false;
        /// <summary>
        /// Bonus popup instance shared by FirstClearBonusProduction and
        /// FirstClearBonusSkipCoroutine, so either one can animate or destroy it.
        /// </summary>
        private GameObject nowBonusPopup;

        public float MultiRankRiseValue = 1f;

        /// <summary>
        /// Sound handle of the first-clear stage; the add-exp coroutine and the first-clear skip
        /// stop it.
        /// </summary>
        private CriAtomExPlayback nowPlayBack;

        /// <summary>
        /// Gauge sound handles that MultiRankProductionSkip stops one by one.
        /// </summary>
        private List<CriAtomExPlayback> PlayBackList = new List<CriAtomExPlayback>();

        /// <summary>
        /// Set by ReleaseProduction; any later ReleaseProduction or MultiRankProductionSkip call
        /// then returns at once, so the release popups are not started twice.
        /// </summary>
        private bool releaseFlag = false;

        private void Start()
        {
            Init();
        }

        private void Init()
        {
            Singleton<BattleResultDataManager>.Instance.SetResultStatus(BattleResultDataManager.ResultStatus.Multi);
            // Builds the rank prefab and shows the pre-battle rank and points before the animation
            // begins.
            multiRankObject.Init();
            MultiRankProductionStart();
        }

        private void MultiRankProductionStart()
        {
            StartCoroutine("MultiRankProduction");
        }


        private IEnumerator MultiRankProduction()
        {
            // Waits for the first-clear bonus stage, which returns at once when first_clear is 0,
            // before the skip button is pointed at the gauge skip.
            yield return StartCoroutine(FirstClearBonus());
            Singleton<BattleResultSkipManager>.Instance.SetSkip(MultiRankProductionSkip);
            yield return new WaitForSeconds(0.5f);
            var nowLv = Singleton<BattleResultDataManager>.Instance.bMultiData.rank;
            float nowExp = Singleton<BattleResultDataManager>.Instance.bMultiData.exp;
            var maxExp = 0f;
            // Points needed to leave the current rank, from the rank master keyed by the rank as a
            // string; a rank beyond the master's entry count gets 0.
            if (nowLv <= CacheManager.MultiRankMasterData.Count)
            {
                maxExp = (float)CacheManager.MultiRankMasterData[nowLv.ToString()].point;
            }
            else
            {
                maxExp = 0;
            }

            // Entry 0 of multiExpDataList is counted here; the labels show entry 1 instead when
            // first_clear is non-zero.
            var addExp = Singleton<BattleResultDataController>.Instance.multiExpDataList[0];
            
            float calAddExp = (float)addExp;
            // Initial per-frame step; see UpValueRate for how it is sized.
            var upValue = UpValueRate(calAddExp);
            var playBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.GaugeUp);
            PlayBackList.Add(playBack);

            // One pass per frame; the step grows each pass by UpValueRate of the points still
            // left, so the fill speeds up. Example: 9000 points at 60 fps give a first step of 5,
            // then 9 (5 plus floor(8995 / 1800)). Unless a skip stops the coroutine, the loop ends
            // at one of its two breaks: reaching the stored rank and points, or reaching the
            // master's last rank.
            while (true)
            {
                // 現在ポイント計算
                nowExp += upValue;

                // 付与経験値計算
                calAddExp -= upValue;
                upValue += UpValueRate(calAddExp);


                // 自身のランクと現在のポイントを上げ止めている値まで加算した場合
                if (nowLv == Singleton<GameDataManager>.Instance.userData.MultiRankId && nowExp >= Singleton<GameDataManager>.Instance.userData.Multi_rank_point)
                {
                    // 現在ポイント計算を止める
                    nowExp = Singleton<GameDataManager>.Instance.userData.Multi_rank_point;
                    // 付与経験値計算を止める
                    calAddExp = 0;
                    // UI更新
                    if (Singleton<BattleResultDataController>.Instance.rewardEffectData.first_clear == 0)
                    {
                        // The final add-points label uses entry 1 of multiExpDataList when
                        // first_clear is non-zero and entry 0 otherwise.
                        multiRankObject.UpdateUI(nowLv, nowExp, maxExp, Singleton<BattleResultDataController>.Instance.multiExpDataList[0]);
                    }
                    else
                    {
                        multiRankObject.UpdateUI(nowLv, nowExp, maxExp, Singleton<BattleResultDataController>.Instance.multiExpDataList[1]);
                    }

                    break;
                }
                else
                {
                    // While the count runs, the add-points label shows GetAddMultiRankPoint rather
                    // than a list entry.
                    multiRankObject.UpdateUI(nowLv, nowExp, maxExp, Singleton<BattleResultDataManager>.Instance.GetAddMultiRankPoint());
                }



                // Rank up: points restart at 0 and any overshoot is dropped. The step is
                // recomputed from the remaining points, so each new rank's fill starts slow again.
                if (nowExp >= maxExp)
                {
                    // The gauge sound stops during the rank-up effect, and a new handle is started
                    // after it.
                    playBack.Stop();
                    Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MultiRankUp);

                    nowLv++;
                    nowExp = 0;
                    maxExp = (float)CacheManager.MultiRankMasterData[nowLv.ToString()].point;
                    // 次のレベルとの差を見て計算を
                    upValue = UpValueRate(calAddExp);

                    // ランクアップ演出
                    if (Singleton<BattleResultDataController>.Instance.rewardEffectData.first_clear == 0)
                    {
                        multiRankObject.UpdateUI(nowLv, nowExp, maxExp, Singleton<BattleResultDataController>.Instance.multiExpDataList[0]);
                    }
                    else
                    {
                        multiRankObject.UpdateUI(nowLv, nowExp, maxExp, Singleton<BattleResultDataController>.Instance.multiExpDataList[1]);
                    }

                    // Waits out the 2.5 seconds of ActiveRankUpEffect before counting continues.
                    yield return StartCoroutine(multiRankObject.ActiveRankUpEffect());
                    // Once the rank reaches the master's entry count, the loop ends here instead
                    // of reading a further rank's points on the next rank up.
                    if (nowLv >= CacheManager.MultiRankMasterData.Count)
                    {
                        break;
                    }

                    // 次のレベルでの加算開始
                    playBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.GaugeUp);
                }
                // yield return 0 resumes on the next frame, so each pass takes one frame.
                yield return 0;
            }
            
            // Normal end: the labels and gauge are set from userData, so the final display does
            // not depend on the counted values.
            playBack.Stop();
            multiRankObject.SetAfterMultiRankUI();
            ReleaseProduction();
        }


        /// <summary>
        /// Skip handler for the gauge stage. StopAllCoroutines ends every coroutine running on this
        /// component, including MultiRankProduction, and the UI then jumps to the after state.
        /// </summary>
        private void MultiRankProductionSkip()
        {
            // Returns when release has already begun, for example on a skip tap after the gauge
            // finished by itself.
            if (releaseFlag)
            {
                return;
            }

            StopAllCoroutines();
            for (int i = 0; i < PlayBackList.Count; i++)
            {
                PlayBackList[i].Stop();
            }

            Singleton<CriSoundManager>.Instance.StopAllSE();
            multiRankObject.SetAfterMultiRankUI();
            ReleaseProduction();
        }

        /// <summary>
        /// Entry to the release stage, reached from the normal end of the gauge or from its skip.
        /// </summary>
        private void ReleaseProduction()
        {
            if (releaseFlag)
            {
                return;
            }

            releaseFlag = true;
            StartCoroutine(ReleaseProductionCoroutine());
        }

        private void NextResult()
        {
            // Lobby return, bound to the skip button as the last step of release.
            StartCoroutine(PhotonSingleton<BattleResultManager>.Instance.WaitBackBattleLobby(false));
        }

        /// <summary>
        /// Shows the event quest popup and then the promotion popup, each only when its check
        /// passes. Skip is bound to NextResult only afterwards, so leaving needs one more tap.
        /// </summary>
        private IEnumerator ReleaseProductionCoroutine()
        {
            yield return StartCoroutine(WaitReleaseMultiEventQuestProduct());
            yield return StartCoroutine(WaitReleasePromotionQuestProduct());
            Singleton<BattleResultSkipManager>.Instance.SetSkip(NextResult);
        }

        /// <summary>
        /// イベントクエストに挑むを待つ
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitReleaseMultiEventQuestProduct()
        {
            if (Singleton<BattleResultDataManager>.Instance.CheckReleaseMultiEventQuest())
            {
                // Hides a rank-up effect that may still be showing before the popup covers it.
                multiRankObject.DeActiveRankUpEffect();

                var isWait = true;
                // The popup is parented to ResultBase, and its local position, scale and size
                // delta are reset.
                var pop = Instantiate(Singleton<BattleResultObject>.Instance.ReleaseMultiEventQuest);
                var rt = pop.GetComponent<RectTransform>();
                rt.SetParent(Singleton<BattleResultObject>.Instance.ResultBase.transform);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.sizeDelta = Vector3.zero;
                
                var com = pop.GetComponent<BattleResultReleaseMultiEventObjects>();
                // com.Init wires the close handlers and returns. isWait clears only when a close
                // path invokes this callback, so this coroutine waits on the player's tap, not on
                // Init.
                StartCoroutine(com.Init(() =>
                {
                    isWait = false;
                }));

                while (isWait)
                {
                    yield return 0;
                }
            }
        }

        /// <summary>
        /// 昇格クエストを会得の待ち
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitReleasePromotionQuestProduct()
        {
            if (Singleton<BattleResultDataManager>.Instance.CheckReleasePromotionQuest())
            {
                multiRankObject.DeActiveRankUpEffect();

                // The opening sound keeps playing until the tap handler stops it.
                var play = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MRRaiseQuestOpen);

                var isWait = true;
                var pop = Instantiate(Singleton<BattleResultObject>.Instance.ReleasePromotion);
                var com = pop.GetComponent<BattleResultReleasePromotionQuestPopupObject>();

                var str = Singleton<BattleResultDataController>.Instance.ReleasePromotionQuestData.name;
                // Writes the quest name one character per text slot; characters beyond the
                // TextObjects count are dropped.
                for (int i = 0; i < str.Length; i++)
                {
                    if (i >= com.TextObjects.Length)
                        break;

                    com.Text[i].text = str[i].ToString();
                    com.TextObjects[i].SetActive(true);
                }

                // The tap prompt animates after two seconds, and the click subscription is made
                // after that wait, so earlier taps are not observed.
                yield return new WaitForSeconds(2f);

                com.Anim.SetBool("NextTap", true);

                // Clicks count only with fewer than two touches and Escape not held; AddTo(pop)
                // disposes the subscription together with the popup.
                com.NextTap.OnClickAsObservable()
                    .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                    .Subscribe(_ =>
                    {
                        com.Anim.SetBool("TapSkipFlag", true);
                        play.Stop();
                        if (pop != null)
                        {
                            Destroy(pop);
                        }

                        isWait = false;
                    })
                    .AddTo(pop);

                while (isWait)
                {
                    yield return 0;
                }

                // Unity's overloaded null check reports a destroyed component as null, so the flag
                // is set only while the popup still exists.
                if (com != null)
                {
                    com.Anim.SetBool("NextTapFlag", true);
                }

                yield return new WaitForSeconds(0.27f);
            }
        }


        /// <summary>
        /// 加算するポイントの割合を調整した値を返す
        /// </summary>
        private float UpValueRate(float addExp)
        {
            // フレームレートと時間と付与ポイントで計算  
            var up = 0f;
            // A constant step of this size would spread addExp over 30 × targetFrameRate frames,
            // which is thirty seconds. Example: 9000 points at 60 fps give 5, and 900 points give
            // 0.5, which becomes 1. The result is floored and held at 1 or more, which also covers
            // zero or negative points and a negative targetFrameRate.
            up = ((float)addExp) / 30 / (Application.targetFrameRate);
            up = up < 1 ? 1 : Mathf.Floor(up);
            return up;
        }



        #region 初回クリアボーナス関係

        /// <summary>
        /// Returns at once when first_clear is 0. Otherwise it starts the production and waits for
        /// IsFirstClearBonus, which the skip path can also set.
        /// </summary>
        private IEnumerator FirstClearBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.first_clear == 0)
            {
                yield break;
            }
            // Started by name so FirstClearBonusSkipCoroutine can stop it with
            // StopCoroutine(string), which Unity supports only for coroutines started by name.
            StartCoroutine("FirstClearBonusProduction");

            while (!IsFirstClearBonus)
            {
                yield return 0;
            }

            yield break;
        }
        private IEnumerator FirstClearBonusProduction()
        {
            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.FirstClearBonusPopup);

            if (nowBonusPopup != null)
            {
                var com = nowBonusPopup.GetComponent<BattleResultFirstClearMRBonusPopupController>();
                // Shows the quest master's first_clear_bonus value on the popup.
                com.MRValueText.text = Singleton<BattleResultDataManager>.Instance.GetMultiQuestMasterData().first_clear_bonus.ToString();
            }




            nowPlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MultiRankSoulCrystal);
            yield return new WaitForSeconds(2.5f);

            // Skip is bound to FirstClearBonusSkip only after the 2.5-second intro.
            Singleton<BattleResultSkipManager>.Instance.SetSkip(FirstClearBonusSkip);
            yield return StartCoroutine("FirstClearBonusAddExpProduction");

            if (nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }

            IsFirstClearBonus = true;

            yield break;
        }

        /// <summary>
        /// Counts the add-points label from entry 0 to entry 1 of multiExpDataList in steps that
        /// grow linearly. up = difference / 30 / targetFrameRate in integer division, with a
        /// minimum of 1, and the k-th step is k × up. Example: a difference of 3600 at 60 fps gives
        /// up = 2; 59 steps add 3540, and the 60th adds the last 60. A difference of 0 or less
        /// skips the loop and sets entry 1 directly.
        /// </summary>
        private IEnumerator FirstClearBonusAddExpProduction()
        {
            // 加算ポイントがなかったら
            if (Singleton<BattleResultDataManager>.Instance.GetAddMultiRankPoint() == 0)
            {
                yield break;
            }

            // 初期値
            long addExp = Singleton<BattleResultDataController>.Instance.multiExpDataList[0];
            // 加算する差分
            long getExp = Singleton<BattleResultDataController>.Instance.multiExpDataList[1] - Singleton<BattleResultDataController>.Instance.multiExpDataList[0];

            nowPlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.CrystalCount);
            
            long up = getExp / 30 / (Application.targetFrameRate) < 1 ? 1 : getExp / 30 / (Application.targetFrameRate);
            long upValue = up;
            while (getExp > 0)
            {
                yield return Waits.Wait;
                // The last step adds only the remainder, so the label lands on entry 1.
                if (getExp - upValue < 0)
                {
                    addExp += getExp;
                    getExp = 0;
                }
                else
                {
                    getExp -= upValue;
                    addExp += upValue;
                }

                upValue += up;
                multiRankObject.UpdateAddExpUI(addExp);

            }

            nowPlayBack.Stop();
            multiRankObject.UpdateAddExpUI(Singleton<BattleResultDataController>.Instance.multiExpDataList[1]);
        }

        /// <summary>
        /// 初回クリアスキップ発行
        /// </summary>
        private void FirstClearBonusSkip()
        {
            // Runs as a coroutine because the popup's exit animation is given one second before
            // cleanup.
            StartCoroutine("FirstClearBonusSkipCoroutine");
        }

        /// <summary>
        /// スキップの処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator FirstClearBonusSkipCoroutine()
        {
            // During the one-second wait the count-up coroutine keeps running; it and the
            // production are stopped afterwards. The production then no longer sets
            // IsFirstClearBonus, so this coroutine sets it to release FirstClearBonus.
            if (nowBonusPopup != null)
            {
                nowBonusPopup.GetComponent<BonusPopupObject>().animator.SetBool("TapSkipFlag", true);
                yield return new WaitForSeconds(1f);
                Destroy(nowBonusPopup);
            }
            nowPlayBack.Stop();
            StopCoroutine("FirstClearBonusProduction");
            StopCoroutine("FirstClearBonusAddExpProduction");
            multiRankObject.UpdateAddExpUI(Singleton<BattleResultDataController>.Instance.multiExpDataList[1]);
            IsFirstClearBonus = true;
        }
        #endregion
    }
}
