/*
 * Drives the result screen of a dimension quest. Start places the treasure object taken from
 * BattleResultDataManager, and Init fills in the clear time, the clear reward and the mission
 * rows. MissionProduction then animates each achieved mission in turn, unless the skip handler
 * MissionProductionSkip cuts it short and sets the same end state at once. Both paths then check
 * mission_treasure_flag and clear_treasure_flag, where 2 means the already-collected text is shown
 * and 1 means a reward popup opens. From there the screen shows a notice, the mission reward popup
 * (MissionClear), the clear reward popup, or goes straight on. Every path ends in
 * NextUnitExpResult, preceded by the excess-item popup when over_flag is 1, with the result canvas
 * raycaster off while a popup is up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UniRx;

namespace Battle
{
    public class BattleResultDimensionMissionItemController : MonoBehaviourCustom
    {
        /// <summary>
        /// Seconds waited after each achieved mission's animation in MissionProduction; missions
        /// not achieved add no wait.
        /// </summary>
        private const float missionProductionTime = 1f;
        public UnityEngine.GameObject TreasurePreParent;
        /// <summary>
        /// MissionNameText, MissionCheckIcon and MissionAnimator are indexed by mission position,
        /// so the mission loops need at most three missions for the quest.
        /// </summary>
        public Text[] MissionNameText = new Text[3];
        public GameObject[] MissionCheckIcon = new GameObject[3];
        public UnityEngine.UI.Text ClearTimeText;
        public UnityEngine.Animator[] MissionAnimator = new Animator[3];
        public UnityEngine.UI.RawImage ClearRewardRawImage;
        public UnityEngine.UI.Text ClearRewardValueText;
        public Animator animator;
        public GameObject MissionRewardEndObj;
        public Text MissionRewardEndText;
        public GameObject ClearRewardEndObj;
        public Text ClearRewardEndText;

        /// <summary>
        /// Holds the reward popup currently opened by this screen; MissionClear runs its sequence
        /// only while this is null.
        /// </summary>
        private GameObject rewardPopup;
        /// <summary>
        /// Set when the mission animation finishes or is skipped; once true, MissionProductionSkip
        /// returns at once, so the follow-up branch runs only once from either path.
        /// </summary>
        private bool isMissionSkip;
        private bool isMissionProEnd;
        private GameObject nowBonusPopup;
        private CriAtomExPlayback PlayBack;
        public bool isAllSkipProductionEnd;
        /// <summary>
        /// Guards NextUnitExpResult so the lobby return starts once, even though several popup
        /// callbacks and the back button can reach it.
        /// </summary>
        private bool IsEnd = false;

        /// <summary>
        /// Animator on the placed treasure object; its OpenFlag is set when the clear treasure is
        /// opened or was already collected.
        /// </summary>
        private Animator ClearTreasureAnimator;

        private void Start()
        {
            // The source reference is cleared right after use, so the treasure object is taken
            // once; Init needs ClearTreasureAnimator, which is set only here, and so must run
            // after this.
            var obj = Instantiate(Singleton<BattleResultDataManager>.Instance.DimensionTreasurePre);
            Singleton<BattleResultDataManager>.Instance.DimensionTreasurePre = null;
            obj.transform.SetParent(TreasurePreParent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
            ClearTreasureAnimator = obj.GetComponent<Animator>();
            Init();
        }

        public void Init()
        {
            // Whole minutes come from integer division, and seconds are cut to hundredths and
            // taken modulo 60; e.g. 125.678 gives 2 → "02", then floor(12567.8)/100 = 125.67, % 60
            // = 5.67 → "05.67", so "02:05.67".
            ClearTimeText.text = (string.Format("{0:D2}", (int)(Singleton<BattleUIController>.Instance.GetCountTime() / 60)) + ":" + string.Format("{0:00.00}",
                (Mathf.Floor(Singleton<BattleUIController>.Instance.GetCountTime() * 100) / 100) % 60.00f));

            // Clear treasure already collected (flag 2): the count label is hidden, the treasure
            // is shown opened and the already-collected text is displayed instead of a value.
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_flag == 2)
            {
                ClearRewardValueText.transform.parent.gameObject.SetActive(false);
                ClearTreasureAnimator.SetBool("OpenFlag", true);
                ClearRewardEndObj.SetActive(true);
                ClearRewardEndText.text = Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_already_get_text;
            }
            else
            {
                ClearRewardValueText.text = "×" + Singleton<BattleResultDataController>.Instance.DimensionClearTreasure.treasure_value;
            }

            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.mission_treasure_flag == 2)
            {
                MissionRewardEndObj.SetActive(true);
                MissionRewardEndText.text = Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_already_get_text;
            }

            // Walks this quest's mission master entries in order, with i as the position; missions
            // whose MissionAchievementDictionary entry is true get AchievementFlag 2 up front, and
            // MissionProduction later sets 1 for those CheckMissionAchievement reports.
            int i = 0;
            foreach (var mission in CacheManager.DimensionMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetDimensionQuestMasterData().id.ToString()])
            {
                if (Singleton<BattleResultDataManager>.Instance.MissionAchievementDictionary[i])
                {
                    MissionAnimator[i].SetInteger("AchievementFlag",2);
                }

                MissionNameText[i].text = mission.Value.summery;
                i++;
            }
            MissionStart();
        }

        private void MissionStart()
        {
            // The skip handler is registered before the animation starts, and the coroutine is
            // started by name because StopCoroutine with a string only stops coroutines started
            // with that string.
            Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
            Singleton<BattleResultSkipManager>.Instance.SetSkip(MissionProductionSkip);
            StartCoroutine("MissionProduction");
        }

        public IEnumerator MissionProduction()
        {
            // Half a second passes before the first mission animates; e.g. with missions 0 and 2
            // achieved, the branch below is reached after 0.5 + 1 + 1 = 2.5 seconds.
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < CacheManager.DimensionMissionMasterData[Singleton<BattleResultDataManager>.Instance.GetDimensionQuestMasterData().id.ToString()].Count; i++)
            {
                if (Singleton<BattleResultDataManager>.Instance.CheckMissionAchievement(i))
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MissionClear);
                    MissionAnimator[i].SetInteger("AchievementFlag", 1);
                    yield return new WaitForSeconds(missionProductionTime);
                }
            }
            // Marks the animation as done so a later skip request does nothing.
            isMissionSkip = true;

            // Both rewards already collected: a single notice is shown, and its button leads on to
            // the excess-item popup or straight to NextUnitExpResult.
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.mission_treasure_flag == 2 && Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_flag == 2)
            {
                MakeOneButtonPopup("確認", Singleton<BattleResultDataController>.Instance.rewardEffectData.all_treasure_already_get_message,
                    () =>
                    {
                        Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                        if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                        {
                            Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas,Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                        }
                        else
                        {
                            NextUnitExpResult();
                        }
                    });
            }
            else if (Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_flag == 2)
            {
                // The clear treasure is collected but mission rewards remain (flag 1), so the
                // mission reward sequence still runs; otherwise only the clear-treasure notice is
                // shown.
                if (Singleton<BattleResultDataController>.Instance.rewardEffectData.mission_treasure_flag == 1)
                {
                    StartCoroutine("MissionClear");
                }
                else
                {
                    MakeOneButtonPopup("確認", Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_already_get_message,
                        () =>
                        {
                            Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                            if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                            {
                                Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas, Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                            }
                            else
                            {
                                NextUnitExpResult();
                            }
                        });
                }
            }
            //ミッションを何個かクリアしていたら、ミッション報酬があるので、取得しに行く
            else if (Singleton<BattleResultDataController>.Instance.rewardEffectData.mission_treasure_flag == 1)
            {
                StartCoroutine("MissionClear");
            }
            else if (Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_flag == 1)
            {
                // Only the clear reward is pending: instead of opening now, the popup is
                // registered as the next skip action, so it opens when BattleResultSkipManager
                // next invokes it.
                Singleton<BattleResultSkipManager>.Instance.SetSkip(() =>
                {
                    Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = false;
                    rewardPopup = Instantiate(Singleton<BattleResultObject>.Instance.DimensionRewardPopup);
                    rewardPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(rewardPopup, Vector3.one);
                    // The treasure is shown opened as the clear reward popup appears; that popup's
                    // end action restores the raycaster and continues.
                    ClearTreasureAnimator.SetBool("OpenFlag", true);
                    rewardPopup.GetComponent<BattleResultDimensionClearRewardPopupController>().Init(() =>
                    {
                        Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                        if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                        {
                            Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas, Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                        }
                        else
                        {
                            NextUnitExpResult();
                        }
                    });
                });
            }
            else
            {
                // No reward to show: input is restored and the flow moves on directly.
                Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas, Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                }
                else
                {
                    NextUnitExpResult();
                }
            }
        }

        /// <summary>
        /// Plays the mission reward sequence: an achievement popup with the quest name shows for
        /// 0.6 seconds, then closes and is destroyed 0.27 seconds later, and the mission clear
        /// popup opens. When that popup finishes, the clear reward popup follows if
        /// clear_treasure_flag is 1, otherwise the flow moves on. Nothing happens if rewardPopup is
        /// already set.
        /// </summary>
        private IEnumerator MissionClear()
        {
            isMissionSkip = true;
            isMissionProEnd = true;
            if (rewardPopup == null)
            {
                // Input on the result canvas stays off until a later callback turns it back on.
                Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = false;
                rewardPopup = Instantiate(Singleton<BattleResultObject>.Instance.AchievementPopup);
                rewardPopup.GetComponent<BonusPopupObject>().Text.text = Singleton<BattleResultDataManager>.Instance.GetDimensionQuestMasterData().name;
                // The quest name is written into the popup and its bonus text is hidden.
                rewardPopup.GetComponent<BonusPopupObject>().BonusTextObj.SetActive(false);
                PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RewardRoomMaster);
                yield return new WaitForSeconds(0.6f);

                // Clearing ResultPopupFlag starts the close animation; the 0.27 second wait lets
                // it play before the popup is destroyed.
                rewardPopup.GetComponent<BonusPopupObject>().animator.SetBool("ResultPopupFlag", false);
                yield return new WaitForSeconds(0.27f);
                if(rewardPopup != null)
                {
                    Destroy(rewardPopup);
                    rewardPopup = null;
                }

                rewardPopup = Instantiate(Singleton<BattleResultObject>.Instance.DimensionRewardPopup);
                rewardPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(rewardPopup, Vector3.one);

                // The mission clear popup keeps this action and hands it to its item popup, so the
                // next step runs only after the item popup ends.
                rewardPopup.GetComponent<BattleResultDimensionMissionClearPopupController>().Init(() =>
                {
                    if (Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_flag == 1)
                    {
                        Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = false;
                        rewardPopup = Instantiate(Singleton<BattleResultObject>.Instance.DimensionRewardPopup);
                        rewardPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(rewardPopup, Vector3.one);
                        // The clear treasure opens in the same step that its reward popup is
                        // created.
                        ClearTreasureAnimator.SetBool("OpenFlag", true);
                        rewardPopup.GetComponent<BattleResultDimensionClearRewardPopupController>().Init(() =>
                        {
                            Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                            if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                            {
                                Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas, Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                            }
                            else
                            {
                                NextUnitExpResult();
                            }
                        });
                    }
                    else
                    {
                        Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                        if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                        {
                            Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas, Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                        }
                        else
                        {
                            NextUnitExpResult();
                        }
                    }

                });
            }
        }

        /// <summary>
        /// Skip handler for the mission animation. If the animation has already ended it does
        /// nothing. Otherwise it stops both coroutines, sets every mission that
        /// userGuildRaidMissionData flags as 1 to AchievementFlag 1 at once, and runs the same
        /// follow-up branch as the end of MissionProduction.
        /// </summary>
        private void MissionProductionSkip()
        {
            if (isMissionSkip)
            {
                return;
            }
            isMissionSkip = true;
            StopCoroutine("MissionProduction");
            StopCoroutine("MissionClear");
            // A null result leaves the mission animators as they are; the follow-up branch below
            // still runs.
            var achievementFlags = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(Singleton<BattleResultDataManager>.Instance.GetDimensionQuestMasterData().id);
            if (achievementFlags != null)
            {
                // Flags are read by position; e.g. [1, 0, 1] sets missions 0 and 2 to their
                // achieved state.
                for (int i = 0; i < achievementFlags.Count; i++)
                {
                    if (achievementFlags[i] == 1)
                    {
                        MissionAnimator[i].GetComponent<Animator>().SetInteger("AchievementFlag", 1);
                    }
                }
            }

            // Same decision as at the end of MissionProduction, based on the two treasure flags
            // and then over_flag.
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.mission_treasure_flag == 2 && Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_flag == 2)
            {
                MakeOneButtonPopup("確認", Singleton<BattleResultDataController>.Instance.rewardEffectData.all_treasure_already_get_message,
                    () =>
                    {
                        Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                        if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                        {
                            Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas, Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                        }
                        else
                        {
                            NextUnitExpResult();
                        }
                    });
            }
            else if (Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_flag == 2)
            {
                if (Singleton<BattleResultDataController>.Instance.rewardEffectData.mission_treasure_flag == 1)
                {
                    StartCoroutine("MissionClear");
                }
                else
                {
                    MakeOneButtonPopup("確認", Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_already_get_message,
                        () =>
                        {
                            Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                            if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                            {
                                Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas, Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                            }
                            else
                            {
                                NextUnitExpResult();
                            }
                        });
                }
            }
            //ミッションを何個かクリアしていたら、ミッション報酬があるので、取得しに行く
            else if (Singleton<BattleResultDataController>.Instance.rewardEffectData.mission_treasure_flag == 1)
            {
                StartCoroutine("MissionClear");
            }
            else if (Singleton<BattleResultDataController>.Instance.rewardEffectData.clear_treasure_flag == 1)
            {
                // As in MissionProduction, a pending clear reward waits for the next skip action
                // instead of opening at once.
                Singleton<BattleResultSkipManager>.Instance.SetSkip(() =>
                {
                    Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = false;
                    rewardPopup = Instantiate(Singleton<BattleResultObject>.Instance.DimensionRewardPopup);
                    rewardPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(rewardPopup, Vector3.one);

                    rewardPopup.GetComponent<BattleResultDimensionClearRewardPopupController>().Init(() =>
                    {
                        Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                        if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                        {
                            Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas, Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                        }
                        else
                        {
                            NextUnitExpResult();
                        }
                    });
                });
            }
            else
            {
                Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = true;
                if (Singleton<BattleResultDataController>.Instance.over_flag == 1)
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeExcessItemPopup(Singleton<BattleResultObject>.Instance.resultPopupCanvas, Singleton<BattleResultDataController>.Instance.OverMessageData.title, Singleton<BattleResultDataController>.Instance.OverMessageData.detail, NextUnitExpResult);
                }
                else
                {
                    NextUnitExpResult();
                }
            }
        }

        /// <summary>
        /// Runs once: later calls return on IsEnd. It hides the skip button and starts
        /// WaitBackBattleLobby(false) as a coroutine of this component, so it runs only while this
        /// object stays active.
        /// </summary>
        private void NextUnitExpResult()
        {
            if (IsEnd) return;
            Singleton<BattleResultSkipManager>.Instance.Skip.gameObject.SetActive(false);
            IsEnd = true;
            StartCoroutine(PhotonSingleton<BattleResultManager>.Instance.WaitBackBattleLobby(false));
        }

        /// <summary>
        /// Destroys the popup canvas if there is one and plays the NextTapFlag transition for 0.27
        /// seconds. It then has BattleResultManager create the UnitExp object and destroys this
        /// screen.
        /// </summary>
        private IEnumerator NextUnitExpResultCoroutine()
        {
            if (Singleton<BattleResultObject>.Instance.resultPopupCanvas != null)
            {
                Destroy(Singleton<BattleResultObject>.Instance.resultPopupCanvas);
            }

            animator.SetBool("NextTapFlag", true);
            yield return new WaitForSeconds(0.27f);

            PhotonSingleton<BattleResultManager>.Instance.MakeObject(Singleton<BattleResultObject>.Instance.UnitExp);
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Builds a one-button popup from the Popup01Medium resource on the main canvas and turns
        /// the result canvas raycaster off. The button and the back key both close it the same way:
        /// they disable the back button, wait for PopupFlag's close animation, then run action,
        /// destroy the popup and re-enable the back button. Callers turn the raycaster back on
        /// inside action.
        /// </summary>
        private GameObject MakeOneButtonPopup(string title, string detail, System.Action action)
        {
            Singleton<BattleResultObject>.Instance.ResultCanvas.GetComponent<GraphicRaycaster>().enabled = false;
            GameObject popup = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
            popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

            PopupObjects com = popup.GetComponent<PopupObjects>();
            com.titleText.text = title;
            com.detailText.text = detail;
            // Taps are accepted only with fewer than two touches and Escape not held. AddTo(this)
            // ties the subscription to this component's lifetime.
            com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                // The button path also drops the back event registered below, so that event cannot
                // fire again once the popup is closing.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    if (action != null) action();
                    Destroy(popup);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // The back key path closes the popup through the same close animation and action as
            // the button.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    if (action != null) action();
                    Destroy(popup);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
            return popup;
        }
    }
}
