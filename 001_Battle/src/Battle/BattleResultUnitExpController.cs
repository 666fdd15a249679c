/*
 * Drives the unit-experience part of the battle result screen. Up to three bonus popups play
 * first, in the order rare monster, fever time, then experience multiplier. Each unit's gauge is
 * then counted up frame by frame to its new level and exp, with level-up sounds, voices and
 * effects. After that, each unit's skill and ability check runs before the job-experience screen
 * object is created. All figures come from BattleResultDataController lists indexed by party slot,
 * and the same slot index is used for unitExpController, IsProductionEnd and unitNowLv. Phases are
 * chained through coroutines and end flags that the waiting coroutine polls once per frame, and
 * each phase registers its own tap handler with BattleResultSkipManager.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace Battle
{
    public class BattleResultUnitExpController : MonoBehaviour
    {
        public Animator animator;
        /// <summary>
        /// One panel per party slot; only the first partyUnitCnt entries are activated and driven,
        /// and the rest stay inactive.
        /// </summary>
        public BattleResultUnitExpObject[] unitExpController = new BattleResultUnitExpObject[4];

        public float UnitExpRisevalue = 1f; //ユニット経験値補正値
        /// <summary>
        /// End flags for the three bonus phases, set either by the production coroutine or by its
        /// skip coroutine, and polled by RareMonsterBonus, UnitExpBonus and FeverTimeBonus so the
        /// next phase only starts after the current one has ended.
        /// </summary>
        bool IsRareMonsterBonusEnd = false;
        bool IsExpBonusEnd = false;
        bool IsFeverTimeBonusEnd = false;
        /// <summary>
        /// Set per slot when that unit's gauge animation ends. UnitExpResultProductionAll waits
        /// until enough flags are true, and the skip handler uses them to pick which final UI call
        /// each panel gets.
        /// </summary>
        public bool[] IsProductionEnd = new bool[4];

        /// <summary>
        /// Level each slot's gauge has reached so far, updated on every level-up, so a skip in
        /// mid-count can hand the panel the level it is currently showing.
        /// </summary>
        private List<int> unitNowLv = new List<int>() { 0, 0, 0, 0 };

        /// <summary>
        /// Popup of the bonus phase being shown; each bonus production overwrites it and the
        /// matching skip coroutine animates it out and destroys it.
        /// </summary>
        private GameObject nowBonusPopup;
        /// <summary>
        /// Sound handle shared by the bonus phases: the count-ups store their counting sound here
        /// and the skip coroutines stop whatever it holds.
        /// </summary>
        CriAtomExPlayback nowPlayBack;

        public bool IsStopVoice = false;

        /// <summary>
        /// Read after every skill check has run; only when it and the tutorial manager's flag are
        /// both true is the skill tutorial guide shown.
        /// </summary>
        public bool isSkillUpGrade = false;

        /// <summary>
        /// Every gauge and level-up sound started in the unit gauge phase, so both the normal end
        /// and the skip can stop them; VoicePlayBackList holds the level-up voices, which only the
        /// skip stops one by one.
        /// </summary>
        private List<CriAtomExPlayback> PlayBackList = new List<CriAtomExPlayback>();
        private List<CriAtomExPlayback> VoicePlayBackList = new List<CriAtomExPlayback>();

        /// <summary>
        /// Read live from ubDataList on every access, so the party size always follows that list.
        /// </summary>
        private int partyUnitCnt
        {
            get
            {
                return Singleton<BattleResultDataController>.Instance.ubDataList.Count;
            }
                
            set
            {
                value = Singleton<BattleResultDataController>.Instance.ubDataList.Count;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            Init();
        }


        /// <summary>
        /// Shows the unit model camera and marks the result flow as being in the Unit stage, then
        /// activates and initialises one panel per slot; the gauge sequence starts only after every
        /// panel is initialised.
        /// </summary>
        void Init()
        {
            Singleton<BattleResultObject>.Instance.unitModelParent.GetComponent<BattleResultUnitModelParentObject>().UnitModelCamera.SetActive(true);

            Singleton<BattleResultDataManager>.Instance.SetResultStatus(BattleResultDataManager.ResultStatus.Unit);

            for (int i=0; i<partyUnitCnt; i++)
            {
                unitExpController[i].gameObject.SetActive(true);

                unitExpController[i].Init(i);
            }
            UnitExpResultProductionStart();
        }

        void UnitExpResultProductionStart()
        {
 
            StartCoroutine("UnitExpResultProductionAll");
        }

        /// <summary>
        /// Runs the three bonus phases one after another, each returning at once when its reward
        /// value is 0, then counts all unit gauges in parallel and moves on to the skill checks
        /// when every slot has finished.
        /// </summary>
        public IEnumerator UnitExpResultProductionAll()
        {

            yield return StartCoroutine(RareMonsterBonus());
            yield return StartCoroutine(FeverTimeBonus());
            yield return StartCoroutine(UnitExpBonus());

            yield return new WaitForSeconds(0.5f);
                  
            // From here a tap goes to the unit-gauge skip, replacing whatever handler the bonus
            // phases registered.
            Singleton<BattleResultSkipManager>.Instance.SetSkip(UnitExpResultSkip);
  
            for (int i=0; i<partyUnitCnt; i++)
            {
                // The slots count concurrently; this coroutine learns of their end only through
                // IsProductionEnd.
                StartCoroutine("UnitExpResultProduction", i);
            }

            CriAtomExPlayback playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.GaugeUp);
            PlayBackList.Add(playback);

            // Polls once per frame; the count runs over the whole four-slot array, so the loop
            // ends once at least partyUnitCnt flags are true.
            while (true)
            {
                yield return 0;

                int cnt = 0;

                for (int i = 0; i < IsProductionEnd.Length; i++)
                {
                    if (IsProductionEnd[i])
                    {
                        cnt++;
                    }
                }

                if (cnt >= partyUnitCnt)
                {
                    break;
                }
            }

            // Stops every gauge and level-up sound this phase started, then all SE; level-up
            // voices are not stopped here and may finish.
            for (int i = 0; i < PlayBackList.Count; i++)
            {
                PlayBackList[i].Stop();
            }
            
            Singleton<CriSoundManager>.Instance.StopAllSE();

            // Ends all coroutines on this component, including level-up effect coroutines started
            // for the panels. It must come before the skill check is started, or that check would
            // be stopped too.
            StopAllCoroutines();

            StartCoroutine("CheckSkillAndAbilty");
        }

        /// <summary>
        /// Tap handler for the gauge phase: silences every tracked sound and voice, drops pending
        /// level-up effects, halts all coroutines and puts each panel straight into its final
        /// state.
        /// </summary>
        private void UnitExpResultSkip()
        {
            for (int i = 0; i < PlayBackList.Count; i++)
            {
                PlayBackList[i].Stop();
            }
            for (int i = 0; i < VoicePlayBackList.Count; i++)
            {
                VoicePlayBackList[i].Stop();
            }
            
            Singleton<CriSoundManager>.Instance.StopAllSE();
            Singleton<CriSoundManager>.Instance.StopAllVoice();

            Singleton<BattleResultDataManager>.Instance.ClearLvUpEffDictionary();

            StopAllCoroutines();

            for (int i=0; i<partyUnitCnt; i++)
            {
                // A slot still counting is finished from the level it has shown so far, while a
                // slot that already ended gets the same final call its own coroutine made.
                if (!IsProductionEnd[i])
                {
                    unitExpController[i].SetLateSkipAfterUnitUI(i, unitNowLv[i]);
                }
                else
                {
                    unitExpController[i].SetAfterUnitUI(i);
                }
            }

            // Started after StopAllCoroutines, so it keeps running; the skill checks run the same
            // way whether the gauges finished or were skipped.
            StartCoroutine("CheckSkillAndAbilty");
        }


        /// <summary>
        /// Animates one slot's gauge from its ubDataList level and exp to the level and exp in its
        /// uaDataList entry. It adds one step per frame, the step grows every frame, and the level
        /// is raised each time the gauge passes the master-data threshold.
        /// </summary>
        IEnumerator UnitExpResultProduction(int i)
        {
            int nowLv = Singleton<BattleResultDataController>.Instance.ubDataList[i].level;
            unitNowLv[i]=nowLv;

            float nowExp = Singleton<BattleResultDataController>.Instance.ubDataList[i].exp;

            float maxExp = 0f;
            // The threshold for the current level comes from UnitExpMasterData keyed by the level
            // as a string; a level above the table's entry count gets 0.
            if (nowLv <= CacheManager.UnitExpMasterData.Count)
                maxExp = CacheManager.UnitExpMasterData[nowLv.ToString()].exp;
            else
                maxExp = 0f;

            float addExp = 0f;
            // Units owned by another user take their gain from their uaDataList entry. The local
            // user's units take expDataList[0], the value the bonus count-ups start from.
            if (Singleton<BattleResultDataController>.Instance.ubDataList[i].user_id != Singleton<UserDataController>.Instance.Id)
            {
                addExp = Singleton<BattleResultDataController>.Instance.uaDataList[i].getExp;
            }
            else
            {
                addExp = Singleton<BattleResultDataController>.Instance.expDataList[0];
            }

            //レベルアップに加算する経験値（レベルが上がると値を複数回用いるため）
            float calAddExp = addExp;

            //表示の経験値を増加させるための加算する経験値
            float nowAddExp = addExp;

            // Base step for the whole gain; see UpValueRate for the numbers.
            float upValue = UpValueRate(calAddExp);

            while (true)
            {
                // The step grows by the base step every frame, so after n frames the gauge has
                // gained base·n(n+1)/2. For example, 3600 exp at 60 fps has a base step of 2, and
                // the gauge covers it in 60 frames (2·60·61/2 = 3660).
                nowExp += upValue;
                calAddExp -= upValue;
                unitExpController[i].UpdateUnitUI(nowLv, nowExp, maxExp,
                    Singleton<BattleResultDataManager>.Instance.GetAddUnitExp_v2(i), 
                    nowExp / maxExp);

                upValue += UpValueRate(nowAddExp);

                // Ends once both level and exp have reached the uaDataList target. The shown exp
                // is then snapped to the exact target, since the growing step usually overshoots
                // it.
                if (nowLv >= Singleton<BattleResultDataController>.Instance.uaDataList[i].level &&
                      nowExp >= Singleton<BattleResultDataController>.Instance.uaDataList[i].exp)
                {
                    //実データとの差分調整
                    nowExp = Singleton<BattleResultDataController>.Instance.uaDataList[i].exp;
                    unitExpController[i].UpdateUnitUI(nowLv, nowExp, maxExp, 0f, nowExp / maxExp);
                    break;
                }
                else if (nowExp >= maxExp)
                {
                    //エフェクトを出したいのでレベルが上がった時にレベルを上げる
                    nowLv++;

                    // Recorded at once, so a skip during this count hands the panel the level
                    // already reached.
                    unitNowLv[i] = nowLv;

                    //経験値が溢れた分を加算
                    if (maxExp - nowExp > 0f)
                    {
                        calAddExp += (maxExp - nowExp);
                    }

                    // The gauge restarts at 0 for the new level, and the step is recomputed from
                    // the exp still left to add, so each new level's fill starts again from a
                    // small step.
                    nowExp = 0f;

                    nowAddExp = calAddExp;

                    upValue = UpValueRate(nowAddExp);

                    CriAtomExPlayback lvUpPlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.LevelUp);
                    PlayBackList.Add(lvUpPlayBack);

                    // Reaching the uaDataList max_level plays the level-max voice instead of the
                    // level-up voice; both are tracked so the skip can stop them.
                    if (nowLv >= Singleton<BattleResultDataController>.Instance.uaDataList[i].max_level)
                    {
                        CriAtomExPlayback voicePlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id, CriSoundModel.EtcVoice.LevelMax);
                        VoicePlayBackList.Add(voicePlayBack);
                    }
                    else
                    {
                        CriAtomExPlayback voicePlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice((int)Singleton<BattleResultDataController>.Instance.ubDataList[i].unit_id, CriSoundModel.EtcVoice.LevelUp);
                        VoicePlayBackList.Add(voicePlayBack);
                    }

                    // Threshold for the new level; at max level the panel is instead shown full
                    // (ratio 1) with no exp figures.
                    maxExp = CacheManager.UnitExpMasterData[nowLv.ToString()].exp;

                    if (nowLv < Singleton<BattleResultDataController>.Instance.uaDataList[i].max_level)
                    {
                        unitExpController[i].UpdateUnitUI(nowLv, nowExp, maxExp, 
                            Singleton<BattleResultDataManager>.Instance.GetAddUnitExp_v2(i),
                            nowExp / maxExp);
                    }
                    else
                        unitExpController[i].UpdateUnitUI(nowLv, 0f, 0f, 0f, 1f);

                    // The effect coroutine runs on this component, so StopAllCoroutines at the
                    // normal end or in the skip also halts it.
                    StartCoroutine(unitExpController[i].MakeLvUpEffect(i, nowLv));
                    
                    //レベルが上がって終了が同時の場合は終了
                    if (nowLv >= Singleton<BattleResultDataController>.Instance.uaDataList[i].level &&
                          nowExp >= Singleton<BattleResultDataController>.Instance.uaDataList[i].exp)
                    {
                        //実データとの差分調整
                        nowExp = Singleton<BattleResultDataController>.Instance.uaDataList[i].exp;
                        // Reached when the target exp at the new level is 0 or less, so the unit
                        // ends exactly on this level-up instead of adding another step next frame.
                        unitExpController[i].UpdateUnitUI(nowLv, nowExp, maxExp, 0f, nowExp / maxExp);
                        break;
                    }
                    if(nowLv >= Singleton<BattleResultDataController>.Instance.uaDataList[i].max_level)
                    {
                        // At max level the loop stops here even if the uaDataList exp was not met,
                        // leaving the full gauge set above.
                        break;
                    }
                }
                addExp -= upValue;

                yield return Waits.Wait;
            }

            // The same final panel state the skip gives an already finished slot; the flag is
            // raised only after it.
            unitExpController[i].SetAfterUnitUI(i);

            IsProductionEnd[i] = true;

        }

        /// <summary>
        /// Runs each slot's skill and ability check in turn, each finishing before the next starts.
        /// It then may show the skill tutorial, and finally makes the next tap go to NextResult.
        /// </summary>
        IEnumerator CheckSkillAndAbilty()
        {
            for (int i=0; i<partyUnitCnt;i++)
            {
                yield return StartCoroutine(unitExpController[i].CheckSkillAndAbility(i));
            }

            if(isSkillUpGrade && Singleton<TutorialManager>.Instance.IsSkillUpGradeFlg())
            {
                GameObject obj = Instantiate(Singleton<BattleResultObject>.Instance.SkillPopup);
                
                // GetComponentInChildren returns the popup's own Transform first, and iterating a
                // Transform visits its direct children. Every direct child of the popup is
                // therefore hidden before the tutorial guide is added under it, and the guide
                // stays visible.
                var tr = obj.GetComponentInChildren<Transform>();

                foreach (Transform child in tr)
                {
                    child.gameObject.SetActive(false);
                }

                GameObject popup = Instantiate(PhotonSingleton<BattleManager>.Instance.TutorialGuidePopup);
                popup.transform.SetParent(obj.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
                popup.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.SKILL_RESULT_GENERATION, null);
            }

            // Only after every check above has completed can a tap leave this screen.
            Singleton<BattleResultSkipManager>.Instance.SetSkip(NextResult);
        }

        //次の画面(JobExp)に遷移する
        public void NextResult()
        {
            StartCoroutine(NextResultCoroutine());
        }

        /// <summary>
        /// Starts every unit model's exit move, clears level-up effects and sounds, and sets the
        /// screen's exit animation flag. After 0.27 s the model parent is destroyed and the
        /// job-experience screen object is created. This object then destroys itself, which also
        /// ends any coroutines still running on it.
        /// </summary>
        IEnumerator NextResultCoroutine()
        {
            for (int i=0; i<partyUnitCnt; i++)
            {
                IEnumerator coroutine = unitExpController[i].OutUnitModelMove(i);
                StartCoroutine(coroutine);
            }

            Singleton<BattleResultDataManager>.Instance.ClearLvUpEffDictionary();

            Singleton<CriSoundManager>.Instance.StopAllSE();
            Singleton<CriSoundManager>.Instance.StopAllVoice();
            
            animator.SetBool("NextTapFlag", true);

            yield return new WaitForSeconds(0.27f);

            if (Singleton<BattleResultObject>.Instance.unitModelParent != null)
            {
                Destroy(Singleton<BattleResultObject>.Instance.unitModelParent);
            }

            // The next screen object is created through BattleResultManager before this object
            // removes itself.
            PhotonSingleton<BattleResultManager>.Instance.MakeObject(Singleton<BattleResultObject>.Instance.JobExp);
            Destroy(gameObject);
        }

        /// <summary>
        /// Base gauge step: amount / 30 / targetFrameRate, floored and never below 1. At 60 fps,
        /// 3600 gives 3600/30/60 = 2, and 900 gives 0.5, which is raised to 1. A negative
        /// targetFrameRate also yields 1.
        /// </summary>
        float UpValueRate(float addExp)
        {
            float step = 0f;

            step = addExp / 30f / Application.targetFrameRate;

            step = step < 1f ? 1f : Mathf.Floor(step);

            return step;
        }

        /// <summary>
        /// Skipped entirely when rewardEffectData.rare_monster is 0. Otherwise it starts the
        /// production by name, so the skip can stop it by name, and waits frame by frame for
        /// IsRareMonsterBonusEnd, which either the production or its skip sets.
        /// </summary>
        IEnumerator RareMonsterBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.rare_monster == 0)
                yield break;

            StartCoroutine("RareMonsterBonusProduction");
            while (!IsRareMonsterBonusEnd)
            {
                yield return 0;
            }
        }
        /// <summary>
        /// Shows the rare-monster popup with its icon and waits 1 s before accepting a skip. It
        /// then starts the popup's bonus animation, waits 1.5 s more and counts the exp figures up
        /// before removing the popup and raising the end flag.
        /// </summary>
        IEnumerator RareMonsterBonusProduction()
        {
            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.RareMonsterBonusPopup);
            CriAtomExPlayback PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ExpRareMonster);

            if (nowBonusPopup != null)
            {
                var com = nowBonusPopup.GetComponent<BattleResultUnitExpBonusPopupController>();
                com.SetMonsterIcon(Singleton<BattleResultDataController>.Instance.rewardEffectData.rare_monster_id);
            }

            yield return new WaitForSeconds(1f);

            Singleton<BattleResultSkipManager>.Instance.SetSkip(RareMonsterBonusSkip);

            if (nowBonusPopup != null)
            {
                var com = nowBonusPopup.GetComponent<BattleResultUnitExpBonusPopupController>();
                com.RareMonsterBonusInit();
            }

            yield return new WaitForSeconds(1.5f);

            yield return StartCoroutine("RareMonsterBonusAddUnitExpProduction");

            if (nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }

            IsRareMonsterBonusEnd = true;
            PlayBack.Stop();
        }

        /// <summary>
        /// Counts the shown gain from expDataList[0] up to expDataList[1] in integer steps that
        /// grow by the base step each frame, with the last step clipped so the count lands exactly
        /// on expDataList[1]. Example: 1000 to 2800 at 60 fps gives a base step of 1800/30/60 = 1;
        /// the counter adds 1, 2, 3 and so on, and finishes on frame 60 with a clipped step of 30.
        /// </summary>
        IEnumerator RareMonsterBonusAddUnitExpProduction()
        {
            int addExp = Singleton<BattleResultDataController>.Instance.expDataList[0];
            int getExp = Singleton<BattleResultDataController>.Instance.expDataList[1] - Singleton<BattleResultDataController>.Instance.expDataList[0];
            int up = getExp / 30 / Application.targetFrameRate < 1 ? 1 : getExp / 30 / Application.targetFrameRate;
            int upValue = up;
            nowPlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE
                (CriSoundModel.BattleSystemSE.CrystalCount);
            while (getExp > 0)
            {
                yield return Waits.Wait;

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

                for (int i=0; i<partyUnitCnt; i++)
                {
                    // Only units below their ubDataList max_level show the rare-monster gain.
                    if (Singleton<BattleResultDataController>.Instance.ubDataList[i].level < Singleton<BattleResultDataController>.Instance.ubDataList[i].max_level)
                    {
                        unitExpController[i].UpdateAddUnitExp(i, addExp);
                    }
                }
            }

            nowPlayBack.Stop();

            // Sets every eligible panel to expDataList[1] once more, which also covers a gain of 0
            // or less, where the loop never runs.
            for (int i = 0; i < partyUnitCnt; i++)
            {
                if (Singleton<BattleResultDataController>.Instance.ubDataList[i].level < Singleton<BattleResultDataController>.Instance.ubDataList[i].max_level)
                {
                    unitExpController[i].UpdateAddUnitExp(i, Singleton<BattleResultDataController>.Instance.expDataList[1]);
                }
            }
        }


        private void RareMonsterBonusSkip()
        {
            StartCoroutine("RareMonsterBonusSkipCoroutine");
        }
        /// <summary>
        /// Holds the popup in a local, so the Destroy after the 1 s tap-out animation hits this
        /// phase's popup even if nowBonusPopup changes meanwhile. The production keeps running
        /// during that second and is stopped only afterwards. The panels are then forced to
        /// expDataList[1] for the same units the count-up updates, and the end flag lets the next
        /// phase start.
        /// </summary>
        IEnumerator RareMonsterBonusSkipCoroutine()
        {
            GameObject skipPopup = nowBonusPopup;
            if (skipPopup != null)
            {
                skipPopup.GetComponent<BonusPopupObject>().animator.SetBool("TapSkipFlag", true);
                yield return new WaitForSeconds(1f);
                Destroy(skipPopup);
            }

            nowPlayBack.Stop();

            StopCoroutine("RareMonsterBonusAddUnitExpProduction");
            StopCoroutine("RareMonsterBonusProduction");

            for (int i=0; i<partyUnitCnt; i++)
            {
                if (Singleton<BattleResultDataController>.Instance.ubDataList[i].level < Singleton<BattleResultDataController>.Instance.ubDataList[i].max_level)
                {
                    unitExpController[i].UpdateAddUnitExp(i, Singleton<BattleResultDataController>.Instance.expDataList[1]);
                }
            }

            IsRareMonsterBonusEnd = true;
        }

        /// <summary>
        /// Same pattern as RareMonsterBonus, keyed on rewardEffectData.exp being non-zero.
        /// </summary>
        IEnumerator UnitExpBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.exp == 0)
                yield break;

            StartCoroutine("UnitExpBonusProduction");
            while (!IsExpBonusEnd)
            {
                yield return 0;
            }
        }
        IEnumerator UnitExpBonusProduction()
        {
            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.UnitExpBonusPopup);
            BonusPopupObject objCom = nowBonusPopup.GetComponent<BonusPopupObject>();
            // Shows rewardEffectData.exp as the multiplier, with yellow rich-text colouring around
            // the number.
            objCom.Text.text = "経験値<color=yellow>" +
                                Singleton<BattleResultDataController>.Instance.rewardEffectData.exp.ToString() + 
                                "倍</color>ボーナス！";
            // Stored in nowPlayBack, which the count-up below then overwrites with its own
            // counting sound.
            nowPlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ExpRareMonster);


            yield return new WaitForSeconds(1f);

            Singleton<BattleResultSkipManager>.Instance.SetSkip(UnitExpBonusSkip);

            if (nowBonusPopup != null)
            {
                var com = nowBonusPopup.GetComponent<BattleResultUnitExpBonusPopupController>();
                com.UnitExpBonusInit();
            }


            yield return new WaitForSeconds(1.5f);

            yield return StartCoroutine("UnitExpBonusAddUnitExpProduction");

            if(nowBonusPopup!=null)
            {
                Destroy(nowBonusPopup);
            }
            IsExpBonusEnd = true;
        }

        /// <summary>
        /// When both bonuses apply, this one follows the rare-monster bonus. Without a rare monster
        /// it counts expDataList[0] to [1], and with one it counts [1] to [2], using the same
        /// growing, clipped step as the rare-monster count-up. Unlike that count-up, it updates
        /// only the local user's units, matched by user_id.
        /// </summary>
        IEnumerator UnitExpBonusAddUnitExpProduction()
        {
            if(Singleton<BattleResultDataController>.Instance.rewardEffectData.rare_monster == 0)
            {
                int addExp = Singleton<BattleResultDataController>.Instance.expDataList[0];
                int getExp = Singleton<BattleResultDataController>.Instance.expDataList[1] - Singleton<BattleResultDataController>.Instance.expDataList[0];
                int up = getExp / 30 / Application.targetFrameRate < 1 ? 1 : getExp / 30 / Application.targetFrameRate;
                int upValue = up;
                nowPlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE
                    (CriSoundModel.BattleSystemSE.CrystalCount);
                while (getExp > 0)
                {
                    yield return Waits.Wait;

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

                    for (int i = 0; i < partyUnitCnt; i++)
                    {
                        if(Singleton<BattleResultDataController>.Instance.ubDataList[i].user_id == Singleton<UserDataController>.Instance.Id)
                        {
                            unitExpController[i].UpdateAddUnitExp(i, addExp);
                        }
                    }
                }

                nowPlayBack.Stop();


                for (int i = 0; i < partyUnitCnt; i++)
                {
                    if (Singleton<BattleResultDataController>.Instance.ubDataList[i].user_id == Singleton<UserDataController>.Instance.Id)
                    {
                        unitExpController[i].UpdateAddUnitExp(i, Singleton<BattleResultDataController>.Instance.expDataList[1]);
                    }
                }
            }
            else
            {
                int addExp = Singleton<BattleResultDataController>.Instance.expDataList[1];
                int getExp = Singleton<BattleResultDataController>.Instance.expDataList[2] - Singleton<BattleResultDataController>.Instance.expDataList[1];
                int up = getExp / 30 / Application.targetFrameRate < 1 ? 1 : getExp / 30 / Application.targetFrameRate;
                int upValue = up;
                nowPlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE
                    (CriSoundModel.BattleSystemSE.CrystalCount);
                while (getExp > 0)
                {
                    yield return Waits.Wait;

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

                    for (int i = 0; i < partyUnitCnt; i++)
                    {
                        if (Singleton<BattleResultDataController>.Instance.ubDataList[i].user_id == Singleton<UserDataController>.Instance.Id)
                        {
                            unitExpController[i].UpdateAddUnitExp(i, addExp);
                        }
                    }
                }

                nowPlayBack.Stop();


                for (int i = 0; i < partyUnitCnt; i++)
                {
                    if (Singleton<BattleResultDataController>.Instance.ubDataList[i].user_id == Singleton<UserDataController>.Instance.Id)
                    {
                        unitExpController[i].UpdateAddUnitExp(i, Singleton<BattleResultDataController>.Instance.expDataList[2]);
                    }
                }
            }
            // One more frame passes before control returns to UnitExpBonusProduction.
            yield return 0;
        }

        private void UnitExpBonusSkip()
        {
            StartCoroutine("UnitExpBonusSkipCoroutine");
        }
        /// <summary>
        /// Animates the popup out and destroys it after 1 s, then stops both coroutines. It sets
        /// the local user's panels to the value the count-up would have ended on: expDataList[1]
        /// without a rare monster, [2] with one.
        /// </summary>
        IEnumerator UnitExpBonusSkipCoroutine()
        {
            if(nowBonusPopup != null)
            {
                nowBonusPopup.GetComponent<BonusPopupObject>().animator.SetBool("TapSkipFlag", true);
                yield return new WaitForSeconds(1f);
                Destroy(nowBonusPopup);
            }

            nowPlayBack.Stop();

            StopCoroutine("UnitExpBonusProduction");
            StopCoroutine("UnitExpBonusAddUnitExpProduction");

            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.rare_monster == 0)
            {
                for (int i = 0; i < partyUnitCnt; i++)
                {
                    if (Singleton<BattleResultDataController>.Instance.ubDataList[i].user_id == Singleton<UserDataController>.Instance.Id)
                    {
                        unitExpController[i].UpdateAddUnitExp(i, Singleton<BattleResultDataController>.Instance.expDataList[1]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < partyUnitCnt; i++)
                {
                    if (Singleton<BattleResultDataController>.Instance.ubDataList[i].user_id == Singleton<UserDataController>.Instance.Id)
                    {
                        unitExpController[i].UpdateAddUnitExp(i, Singleton<BattleResultDataController>.Instance.expDataList[2]);
                    }
                }
            }

            IsExpBonusEnd = true;
        }

        /// <summary>
        /// Same pattern, keyed on rewardEffectData.fever_time; this phase only shows a popup and
        /// changes no exp figures.
        /// </summary>
        IEnumerator FeverTimeBonus()
        {
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.fever_time == 0)
                yield break;

            StartCoroutine("FeverTimeBonusProduction");
            while (!IsFeverTimeBonusEnd)
            {
                yield return 0;
            }
        }
        /// <summary>
        /// Builds the fever popup and places a FeverTimePre instance inside its FeverTimeParent,
        /// then fills in remain_fever_time and the fever rare monster's icon. After 1 s it accepts
        /// a skip, sets NextTapFlag on both animators and removes the popup 1.5 s later.
        /// </summary>
        IEnumerator FeverTimeBonusProduction()
        {

            nowBonusPopup = Instantiate(Singleton<BattleResultObject>.Instance.FeverTimeBonus);

            GameObject pre = Instantiate(Singleton<BattleResultDataManager>.Instance.FeverTimePre);
            pre.transform.SetParent(nowBonusPopup.GetComponent<BonusPopupObject>().FeverTimeParent.transform);

            Singleton<GameUIManager>.Instance.InitRectTransform(pre, Vector3.one);

            Transform[] child = pre.transform.GetComponentsInChildren<Transform>();

            // GetComponentsInChildren includes the root itself and, by default, skips inactive
            // objects, so the layer is set on the instance and its active descendants.
            foreach (Transform c in child)
            {
                c.gameObject.layer = 30;
            }

            nowBonusPopup.GetComponent<BonusPopupObject>().FeverTimePreAnimator = pre.GetComponent<Animator>();
            nowBonusPopup.GetComponent<BonusPopupObject>().Text.text = Singleton<BattleResultDataController>.Instance.rewardEffectData.remain_fever_time.ToString();
            // The icon path takes two lookups: fever_rare_monster keys MonsterMasterData, whose
            // base_id keys MonsterBaseMasterData, and that entry's id passed through Complete(4)
            // goes into the path.
            nowBonusPopup.GetComponent<BonusPopupObject>().RawImage.GetComponent<UIAssetLoadController>().
                Load("/Image/icon/Monster/mm" +
                    CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleResultDataController>.Instance.rewardEffectData.fever_rare_monster.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);

            CriAtomExPlayback PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.FeverTime);

            yield return new WaitForSeconds(1f);

            Singleton<BattleResultSkipManager>.Instance.SetSkip(FeverTimeBonusSkip);

            nowBonusPopup.GetComponent<BonusPopupObject>().animator.SetBool("NextTapFlag", true);

            if (nowBonusPopup.GetComponent<BonusPopupObject>().FeverTimePreAnimator != null)
            {
                nowBonusPopup.GetComponent<BonusPopupObject>().FeverTimePreAnimator.SetBool("NextTapFlag", true);
            }

            yield return new WaitForSeconds(1.5f);

            if (nowBonusPopup != null)
            {
                Destroy(nowBonusPopup);
            }
            IsFeverTimeBonusEnd = true;
            PlayBack.Stop();
        }
        private void FeverTimeBonusSkip()
        {
            StartCoroutine("FeverTimeBonusSkipCoroutine");
        }
        /// <summary>
        /// Plays the same NextTapFlag exit as the normal run, but stops the production after a 1 s
        /// wait rather than letting it run its 1.5 s, then raises the end flag so the exp bonus
        /// phase can start.
        /// </summary>
        IEnumerator FeverTimeBonusSkipCoroutine()
        {
            GameObject skipPopup = nowBonusPopup;
            if (skipPopup != null)
            {
                skipPopup.GetComponent<BonusPopupObject>().animator.SetBool("NextTapFlag", true);

                if (skipPopup.GetComponent<BonusPopupObject>().FeverTimePreAnimator != null)
                {
                    skipPopup.GetComponent<BonusPopupObject>().FeverTimePreAnimator.SetBool("NextTapFlag", true);
                }
                yield return new WaitForSeconds(1f);
                Destroy(skipPopup);
            }

            nowPlayBack.Stop();
            StopCoroutine("FeverTimeBonusProduction");

            IsFeverTimeBonusEnd = true;
        }
    }
}
