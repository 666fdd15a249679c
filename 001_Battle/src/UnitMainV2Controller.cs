/*
 * Runs the party unit screen. Init stores PartyDataClone's result in UnitMainV2Data.CloneData,
 * rebinds the footer buttons, builds the unit-change view and starts the focus animation. It also
 * starts a tutorial guide when the user's tutorial values match. Each focus change (SetUnitCamera,
 * UnitSelect, UnitSelectInit, SetUnitFomationCamera) first refills shared start/target
 * dictionaries and timers, then starts coroutines that interpolate the four unit cameras, model
 * positions and tanzaku positions step by step. Because those coroutines share these fields, a
 * running animation must be stopped before they are refilled. Leaving the screen or starting a
 * quest compares CloneData with the live party list and posts the parties to api/party/save when
 * they differ, then changes scene or runs QuestAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Battle;
using Solo;
using UniRx;
using UniRx.Triggers;
using System;

/*
 * ============================================
 * MainクラスからCreateオブジェクトコントロール
 * Unitの制御
 * ============================================ 
 */
public class UnitMainV2Controller : Singleton<UnitMainV2Controller>
{
    #region property
    /// <summary>
    /// Every animation coroutine reuses this one wait object as its per-step yield, so no wait
    /// object is allocated on each step; the loops resume after each fixed update and add
    /// Time.deltaTime to their timers.
    /// </summary>
    private WaitForFixedUpdate wait = new WaitForFixedUpdate();
    /// <summary>
    /// Length in seconds of the tanzaku slide. Both tanzaku coroutines stop interpolating once time
    /// reaches it and then snap every tanzaku to NextPosList. Only SetUnitFomationCameraCoroutine
    /// writes it, and it writes the same 0.3.
    /// </summary>
    private float end_time = 0.3f;
    /// <summary>
    /// Elapsed seconds of the current tanzaku slide. The focus setup methods reset it to 0 and the
    /// tanzaku coroutines add to it. Two tanzaku coroutines running together would each add their
    /// delta and reach end_time in half the time, which is why StopUnitCameraCoroutine runs before
    /// every new setup.
    /// </summary>
    private float time;
    /// <summary>
    /// Start and target world position of the focused unit's camera. The model coroutines
    /// interpolate between them using the focused slot's model timer, then snap to NextPos when
    /// that slot finishes.
    /// </summary>
    private Vector3 CurrentPos;
    private Vector3 NextPos;
    /// <summary>
    /// Start and target orthographic size of the focused camera, interpolated and snapped on the
    /// same timer as CurrentPos and NextPos.
    /// </summary>
    private float CurrentSize;
    private float NextSize;

    /// <summary>
    /// Start positions of cameras that are leaving or staying out of focus, keyed by slot index.
    /// SetUnitCameraCoroutine stores only the previous focus slot, while the selection and
    /// formation setups store all four, which matches the keys each following coroutine reads.
    /// </summary>
    private Dictionary<int, Vector3> PrevCurrentPos = new Dictionary<int, Vector3>();
    /// <summary>
    /// Target position for cameras out of focus. Every setup resets it to (0, 1, 0), the same
    /// neutral framing that SetUnitFomationCameraCoroutine uses for the focused camera.
    /// </summary>
    private Vector3 PrevNextPos = new Vector3(0.0f, 1.0f, 0.0f);
    /// <summary>
    /// Start orthographic sizes of cameras out of focus, keyed and filled exactly like
    /// PrevCurrentPos.
    /// </summary>
    private Dictionary<int, float> PrevCurrentSize = new Dictionary<int, float>();

    /// <summary>
    /// Slot that held focus before the latest change. It decides which camera gets depth + 4 and,
    /// in InitCameraModelCoroutine, the only unfocused camera that animates back.
    /// </summary>
    private int prevFocusUnitIndex;
    /// <summary>
    /// Target orthographic size for cameras out of focus; every setup sets it to 5.
    /// </summary>
    private float PrevNextSize;

    /// <summary>
    /// Start and target localPosition of each tanzaku object in PartyUnitDic, keyed by slot 0 to 3.
    /// The tanzaku coroutines loop over CurrentPosList's keys, so if no branch fills it, no tanzaku
    /// moves.
    /// </summary>
    private Dictionary<int, Vector3> CurrentPosList = new Dictionary<int, Vector3>();
    private Dictionary<int, Vector3> NextPosList = new Dictionary<int, Vector3>();
    /// <summary>
    /// Start and target RectTransform positions of the unit models, read and written through
    /// UnitMove[i]. Outside the formation setup, the focused slot's target is
    /// UnitMovePositionList[0] lowered by UnitDiffY.
    /// </summary>
    private Dictionary<int, Vector3> CurrentModelPosList = new Dictionary<int, Vector3>();
    private Dictionary<int, Vector3> NextModelPosList = new Dictionary<int, Vector3>();

    /// <summary>
    /// Elapsed time and duration of each slot's model move. A slot finishes when its elapsed time
    /// reaches its duration, independently of the other three.
    /// </summary>
    private Dictionary<int, float> model_start_time = new Dictionary<int, float>();
    private Dictionary<int, float> model_end_time = new Dictionary<int, float>();

    /// <summary>
    /// Loading indicator for the job icon. It is created on the first load and afterwards only
    /// shown and hidden.
    /// </summary>
    private GameObject jobLoadingIcon;

    /// <summary>
    /// Result of the latest IsPartyChange call. GetChangeFlag and StorySaveParty read this cached
    /// value without comparing again.
    /// </summary>
    private bool ChangeFlag;
    /// <summary>
    /// Set false before the empty-party popup opens and true only by its positive button.
    /// ChangeQuestAction therefore goes on after the popup closes only when the user confirmed.
    /// </summary>
    private bool isQuestStart;
    public bool isRomHardMode;
    #endregion

    #region method
    /**
     * <summary>初期化</summary>
     * <param name="Parent">親オブジェクト</param>
     */
    public void Init(GameObject Parent)
    {
        // CloneData is cleared and reassigned from PartyDataClone, so ChangeFlagCompare later
        // measures differences against the party list as it is when the screen opens.
        Singleton<UnitMainV2Data>.Instance.CloneData.Clear();
        Singleton<UnitMainV2Data>.Instance.CloneData = Singleton<GameDataManager>.Instance.partyData.PartyDataClone();
        // CurrentPartyId must be stored before GetPartyNum runs, because GetPartyNum searches the
        // party list for this id. For example, ids [11, 15, 20] with current id 15 give
        // CurrentPartyNum 1.
        Singleton<UnitMainV2Data>.Instance.CurrentPartyId = Singleton<GameDataManager>.Instance.userData.CurrentPartyId;
        Singleton<UnitMainV2Data>.Instance.CurrentPartyNum = GetPartyNum();

        // The parent object is stored on UnitMainV2Object before SetUnitChange builds the view.
        Singleton<UnitMainV2Object>.Instance.Parent = Parent;
        Singleton<GameDataManager>.Instance.isChangeUnit = true;
        // Footer buttons are rebound before the view is built, so a scene change from this screen
        // goes through ChangeSceneAction and its save check.
        SetChangeSceneEvent();
        // Creates the view, initialises its controller and starts the focus camera animation, in
        // that order.
        SetUnitChange();
        // Only the first matching branch can start a guide. The tutoArtifact values 3 and 4 start
        // nothing, yet they still keep the skill-upgrade and unit guides from starting; only value
        // 2 starts the artifact guide.
        if(Singleton<GameDataManager>.Instance.userData.Tutorial == 24 && Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
        {
            // The guide coroutine waits for any scene fade before it creates the guide, so calling
            // it during the fade is allowed.
            StartCoroutine("SetUnitTutorial", TutorialGuideController.GuideType.SOUL_CRYSTAL_1);
        }
        else if(Singleton<GameDataManager>.Instance.userData.tutoArtifact >= 2 && Singleton<GameDataManager>.Instance.userData.tutoArtifact <= 4)
        {
            if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2)
                StartCoroutine("SetUnitTutorial", TutorialGuideController.GuideType.ARTIFACT_1);

        }
        else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2 &&
            Singleton<UnitV2.UnitV2Data>.Instance.isSkillUpGradeTutorial)
        {
            SetSkillUpGradeTutorial();
        }
        else if (Singleton<GameDataManager>.Instance.userData.isUnitTuto && Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
        {
            StartCoroutine("SetUnitTutorial", TutorialGuideController.GuideType.UNIT);
        }

    }

    /// <summary>
    /// Starts the skill-upgrade guide through the same coroutine as the other guides, so it also
    /// waits for the scene fade first.
    /// </summary>
    public void SetSkillUpGradeTutorial()
    {
        StartCoroutine("SetUnitTutorial", TutorialGuideController.GuideType.SKILL_UPGRADE);
    }
    /// <summary>
    /// Stops every coroutine that reads or writes the shared animation fields. Stopping by name
    /// works only because these coroutines are started with string names.
    /// SetUnitFomationCameraCoroutine and LoadJobMiniImage are not stopped here.
    /// </summary>
    public void StopUnitCameraCoroutine()
    {
        StopCoroutine("SetUnitCameraCoroutine");
        StopCoroutine("InitCameraModelCoroutine");
        StopCoroutine("InitCameraTanzakuCoroutine");
        StopCoroutine("UnitSelectModelCoroutine");
        StopCoroutine("UnitSelectTanzakuCoroutine");
    }
    /**
     * <summary>カメラ制御</summary>
     */
    public void SetUnitCamera()
    {
        // UnitData is cleared first, so it stays null when the coroutine exits early or when the
        // focused slot holds no model.
        Singleton<UnitMainV2Data>.Instance.UnitData = null;
        StopUnitCameraCoroutine();
        // Started by name so that StopUnitCameraCoroutine can stop it when another focus change
        // arrives.
        StartCoroutine("SetUnitCameraCoroutine");
    }

    /**
     * <summary>コルーチン制御</summary>
     */
    private IEnumerator SetUnitCameraCoroutine()
    {
        // Outside UNIT_SELECT mode the coroutine ends at once and nothing is animated; UnitData is
        // already null from SetUnitCamera.
        if (Singleton<UnitChangeV2Data>.Instance.Mode != UnitChangeV2Data.UnitMode.UNIT_SELECT)
        {
            yield break;
        }
        // Waits while the scene fade runs. yield return 0 resumes on the next frame, so camera
        // start values are read only after the fade.
        while (Singleton<GameUIManager>.Instance.isSceneFadeing)
        {
            yield return 0;
        }
        // Focus and previous focus both start at 0. The first-entry leader search below can move
        // the focus but leaves prevFocusUnitIndex at 0.
        Singleton<UnitMainV2Data>.Instance.FocusUnitIndex = 0;
        prevFocusUnitIndex = 0;

        // On the first entry the focus goes to the first non-null model marked isLeader. Null
        // slots are skipped, and if no model is a leader the focus stays on slot 0. isUnitInit
        // then makes later entries restore LastFocusUnitIndex instead.
        if (!Singleton<UnitMainV2Data>.Instance.isUnitInit)
        {
            for (int i = 0; i < Singleton<UnitChangeV2Data>.Instance.UnitModels.Length; ++i)
            {
                if (Singleton<UnitChangeV2Data>.Instance.UnitModels[i] == null)
                {
                    continue;
                }
                if (Singleton<UnitChangeV2Data>.Instance.UnitModels[i].isLeader)
                {
                    prevFocusUnitIndex =
                        Singleton<UnitMainV2Data>.Instance.FocusUnitIndex;
                    Singleton<UnitMainV2Data>.Instance.FocusUnitIndex = i;
                    break;
                }
            }
            // LastFocusUnitIndex is seeded with the chosen slot, so a later return to this screen
            // starts from the leader.
            Singleton<UnitMainV2Data>.Instance.LastFocusUnitIndex =
                Singleton<UnitMainV2Data>.Instance.FocusUnitIndex;
            Singleton<UnitMainV2Data>.Instance.isUnitInit = true;
        }
        else
        {
            // Later entries return to the last focused slot. If that slot's model is now null, the
            // leader search runs again, and the empty slot becomes prevFocusUnitIndex.
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex =
                Singleton<UnitMainV2Data>.Instance.LastFocusUnitIndex;
            if(Singleton<UnitChangeV2Data>.Instance.UnitModels[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex] == null)
            {
                for (int i = 0; i < Singleton<UnitChangeV2Data>.Instance.UnitModels.Length; ++i)
                {
                    if (Singleton<UnitChangeV2Data>.Instance.UnitModels[i] == null)
                    {
                        continue;
                    }
                    if (Singleton<UnitChangeV2Data>.Instance.UnitModels[i].isLeader)
                    {
                        prevFocusUnitIndex =
                            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex;
                        Singleton<UnitMainV2Data>.Instance.FocusUnitIndex = i;
                        break;
                    }
                }
                Singleton<UnitMainV2Data>.Instance.LastFocusUnitIndex =
                Singleton<UnitMainV2Data>.Instance.FocusUnitIndex;
            }
         
        }

        // Restarts the shared tanzaku timer for InitCameraTanzakuCoroutine.
        time = 0.0f;
        CurrentPos = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].transform.position;
        // The focus target is offset by 1 on y: FocusPosX 2 and FocusPosY 0.5 give (2, 1.5, 0).
        NextPos = new Vector3(
            Singleton<UnitMainV2Data>.Instance.FocusPosX, 1.0f + Singleton<UnitMainV2Data>.Instance.FocusPosY, 0.0f);
        CurrentSize = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].orthographicSize;
        NextSize = Singleton<UnitMainV2Data>.Instance.CameraSize;

        // Only the previous focus slot's camera is recorded, because InitCameraModelCoroutine
        // animates only that unfocused camera. The dictionaries are cleared first because Add
        // throws on a key that is already present.
        PrevCurrentPos.Clear();
        PrevCurrentSize.Clear();
        PrevCurrentPos.Add(prevFocusUnitIndex, 
            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[prevFocusUnitIndex].transform.position);
        PrevNextPos = new Vector3(0.0f, 1.0f, 0.0f);
        PrevCurrentSize.Add(prevFocusUnitIndex, 
            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[prevFocusUnitIndex].orthographicSize);
        // Cameras out of focus end at size 5, the same size the formation setup uses for every
        // camera.
        PrevNextSize = 5.0f;

        // All per-slot dictionaries are emptied before refilling. Dictionary.Add throws
        // ArgumentException on a duplicate key, and the coroutines index these dictionaries by
        // slot.
        CurrentPosList.Clear();
        NextPosList.Clear();
        CurrentModelPosList.Clear();
        NextModelPosList.Clear();
        model_start_time.Clear();
        model_end_time.Clear();
        // Slots before the focused one move one position to the right, the focused slot moves to
        // position 0, and later slots keep their positions. With focus 2, slot 0 goes to position
        // 1, slot 1 to 2, slot 2 to 0, and slot 3 stays at 3. The same mapping applies to both
        // tanzaku and model targets.
        if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 0)
        {
            for (int i = 0; i < 4; ++i)
            {
                // After a formation change, start positions are read from PartyUnitDicClone.
                // isFormationChange is cleared at the end of this coroutine, so only this first
                // animation reads the clone dictionary.
                CurrentPosList.Add(i, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                    Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[i].transform.localPosition :
                    Singleton<UnitMainV2Data>.Instance.PartyUnitDic[i].transform.localPosition);
                // The model's current RectTransform position is the start of its move, so a model
                // still moving from an earlier animation continues from where it stopped.
                CurrentModelPosList.Add(i, 
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].GetRectTransformPosition());
                NextPosList.Add(i, 
                    Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[i]);
                if (i == 0)
                {
                    // The model placed at position 0 is lowered by UnitDiffY; tanzaku targets
                    // carry no such offset.
                    NextModelPosList.Add(i, new Vector3(
                       Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i].x,
                       Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                       Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i].z));
                }
                else
                {
                    NextModelPosList.Add(i, 
                        Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i]);
                }     
            }
        }
        else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 1 && prevFocusUnitIndex != 1)
        {
            CurrentPosList.Add(0, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[0].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[0].transform.localPosition);
            CurrentModelPosList.Add(0, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].GetRectTransformPosition());
            // Focus 1 swaps slots 0 and 1: slot 0 takes tanzaku and model position 1, and slot 1
            // takes position 0 with the UnitDiffY offset.
            NextPosList.Add(0, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[1]);
            NextModelPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[1]);

            CurrentPosList.Add(1, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[1].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[1].transform.localPosition);
            CurrentModelPosList.Add(1, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].GetRectTransformPosition());
            NextPosList.Add(1, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[0]);
            NextModelPosList.Add(1, new Vector3(
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].x,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].z));

            CurrentPosList.Add(2, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[2].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[2].transform.localPosition);
            CurrentModelPosList.Add(2, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].GetRectTransformPosition());
            NextPosList.Add(2, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[2]);
            NextModelPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[2]);

            CurrentPosList.Add(3, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[3].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[3].transform.localPosition);
            CurrentModelPosList.Add(3, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].GetRectTransformPosition());
            NextPosList.Add(3, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[3]);
            NextModelPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[3]);
        }
        else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 2 && prevFocusUnitIndex != 2)
        {
            CurrentPosList.Add(0, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[0].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[0].transform.localPosition);
            CurrentModelPosList.Add(0, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].GetRectTransformPosition());
            // Focus 2 rotates the first three slots: 0 goes to 1, 1 goes to 2 and 2 goes to 0,
            // while slot 3 stays.
            NextPosList.Add(0, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[1]);
            NextModelPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[1]);

            CurrentPosList.Add(1, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[1].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[1].transform.localPosition);
            CurrentModelPosList.Add(1, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].GetRectTransformPosition());
            NextPosList.Add(1, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[2]);
            NextModelPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[2]);

            CurrentPosList.Add(2, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[2].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[2].transform.localPosition);
            CurrentModelPosList.Add(2, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].GetRectTransformPosition());
            NextPosList.Add(2, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[0]);
            NextModelPosList.Add(2, new Vector3(
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].x,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].z));

            CurrentPosList.Add(3, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[3].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[3].transform.localPosition);
            CurrentModelPosList.Add(3, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].GetRectTransformPosition());
            NextPosList.Add(3, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[3]);
            NextModelPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[3]);
        }
        else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 3 && prevFocusUnitIndex != 3)
        {
            CurrentPosList.Add(0, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[0].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[0].transform.localPosition);
            CurrentModelPosList.Add(0, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].GetRectTransformPosition());
            // Focus 3 rotates all four slots: 0 goes to 1, 1 goes to 2, 2 goes to 3 and 3 goes to
            // 0.
            NextPosList.Add(0, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[1]);
            NextModelPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[1]);

            CurrentPosList.Add(1, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[1].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[1].transform.localPosition);
            CurrentModelPosList.Add(1, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].GetRectTransformPosition());
            NextPosList.Add(1, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[2]);
            NextModelPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[2]);

            CurrentPosList.Add(2, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[2].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[2].transform.localPosition);
            CurrentModelPosList.Add(2, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].GetRectTransformPosition());
            NextPosList.Add(2, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[3]);
            NextModelPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[3]);

            CurrentPosList.Add(3, Singleton<UnitChangeV2Data>.Instance.isFormationChange ?
                Singleton<UnitMainV2Data>.Instance.PartyUnitDicClone[3].transform.localPosition :
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[3].transform.localPosition);
            CurrentModelPosList.Add(3, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].GetRectTransformPosition());
            NextPosList.Add(3, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[0]);
            NextModelPosList.Add(3, new Vector3(
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].x,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].z));
        }
        // The leader button is disabled when the focused slot already holds the leader. This line
        // expects a non-null UnitModels entry at the focus index.
        if (Singleton<UnitChangeV2Data>.Instance.
            UnitModels[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].isLeader)
        {
            Singleton<UnitV2Object>.Instance.LeaderBtn.interactable = false;
        }
        else
        {
            Singleton<UnitV2Object>.Instance.LeaderBtn.interactable = true;
        }

        // Name texts, job icon, UnitData and the level, skill and awake indicators are refreshed
        // only when the focused slot has a model. With an empty slot the earlier texts stay and
        // UnitData remains null.
        if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[Singleton<UnitMainV2Data>.Instance.
            FocusUnitIndex].UnitModel != null)
        {
            UserUnitData data =
                Singleton<GameDataManager>.Instance.userUnitData.GetData(
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[Singleton<UnitMainV2Data>.Instance.
                        FocusUnitIndex].UnitModel.GetComponent<UnitModelV2>().id
                );

            // UnitTanzakuFlag is true only on the focused tanzaku; the loop below sets it false on
            // the other three.
            Singleton<UnitMainV2Data>.Instance.PartyUnitDic[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].
                GetComponent<Animator>().SetBool("UnitTanzakuFlag", true);
            Singleton<UnitV2Object>.Instance.NameText01.text = data.unitDM.nickname;
            Singleton<UnitV2Object>.Instance.NameText02.text = data.unitDM.name;

            // Any job icon load still running is stopped first, so an earlier, slower load cannot
            // overwrite the new unit's icon.
            StopCoroutine("LoadJobMiniImage");
            StartCoroutine("LoadJobMiniImage", "/Image/icon/job_mini/jo" + data.unitDM.job_id.Complete(4) + "_mini_tex");
            Singleton<UnitMainV2Data>.Instance.UnitData = data;
            // The three indicator setters all take the same UserUnitData fetched by the focused
            // model's id.
            SetLvUpButtonState(data);
            SetSkillBallon(data);
            SetAwakeLvState(data);
        }
        // Camera depths order the four views: focus at cameraDepth + 5, previous focus at + 4, and
        // the rest at + (3 - i). With a base of 10, slots 0 to 3 otherwise get 13, 12, 11 and 10.
        // Higher depth renders later, so the focused view draws on top and the leaving view just
        // below it.
        for (int i = 0; i < 4; ++i)
        {
            if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex != i)
            {
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[i].GetComponent<Animator>().SetBool("UnitTanzakuFlag", false);
                if (prevFocusUnitIndex == i)
                {
                    Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = 
                        Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 4;
                }
                else
                {
                    Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = 
                        Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + (3 - i);
                }
            }
            else
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = 
                    Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 5;
            }

            model_start_time.Add(i, 0.0f);
            // A model's duration is its x distance, truncated to 5 decimals, divided by
            // UnitMoveSpeed; from x 120 to x 0 at speed 400 gives 0.3 s. When the focus is slot 0,
            // that slot gets a fixed 0.3 s instead, because its timer also drives the focused
            // camera, and a zero distance would make the camera jump in one step.
            model_end_time.Add(i, Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 0 && i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex ? 
                0.3f : Convert.ToSingle(Math.Abs(ToRoundDown(CurrentModelPosList[i].x, 5) - ToRoundDown(NextModelPosList[i].x, 5)) / Singleton<UnitMainV2Data>.Instance.UnitMoveSpeed));
        }
        // While tutoArtifact is 3 or 4, the scene animators are left untouched.
        if(Singleton<GameDataManager>.Instance.userData.tutoArtifact != 3 && Singleton<GameDataManager>.Instance.userData.tutoArtifact != 4)
        {
            Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", true);
            Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetTrigger("FadeReset");
            Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", true);
        }
        // Cleared here so that later focus changes read start positions from PartyUnitDic.
        Singleton<UnitChangeV2Data>.Instance.isFormationChange = false;
        // Both coroutines run side by side. The model coroutine uses per-slot timers, and the
        // tanzaku coroutine uses the shared time and end_time.
        StartCoroutine("InitCameraModelCoroutine");
        StartCoroutine("InitCameraTanzakuCoroutine");

    }

    /**
     * <summary>コルーチン制御</summary>
     */
    private IEnumerator InitCameraModelCoroutine()
    {
        // flgs[i] records that slot i has reached its end, so its final snap runs once, and the
        // loop ends when all four are set.
        bool[] flgs = new bool[4];
        while (true)
        {
            // Ends as soon as the UnitChangeV2 object is gone, so no writes reach cameras or
            // models of a torn-down view.
            if (Singleton<UnitMainV2Object>.Instance.UnitChangeV2 == null)
            {
                yield break;
            }
       
            for (int i = 0; i < 4; ++i)
            {
                // The timer keeps growing after a slot has finished; only flgs decides whether the
                // finishing step still has to run.
                model_start_time[i] += Time.deltaTime;
                if (model_start_time[i] >= model_end_time[i])
                {
                    if (!flgs[i])
                    {
                        // On finishing, the model is unflipped, set to Idle, and its camera
                        // returned to base depth. If this slot is focused, the next branch raises
                        // the depth to + 5 and snaps its camera to the exact targets.
                        if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
                        {
                            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Idle");
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + (3 - i);
                        }
                        if (i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex)
                        {                      
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].transform.position = NextPos;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].orthographicSize = NextSize;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 5;
                        }
                        // Snapping to the target removes whatever gap the last interpolated step
                        // left.
                        Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].SetRectTransformPosition(NextModelPosList[i]);
                    }
                    flgs[i] = true;
                }
                else
                {
                    // Only the focused camera and the previous focus camera move; the other two
                    // cameras keep their position and size in this coroutine.
                    if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == i)
                    {
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].transform.position = Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(model_start_time[i], model_end_time[i], CurrentPos, NextPos, 3);
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].orthographicSize = Singleton<UnitChangeControllerV2>.Instance.GetFloatInterpolation(model_start_time[i], model_end_time[i], CurrentSize, NextSize,3);
                    }
                    else if(i == prevFocusUnitIndex)
                    {
                        // The previous focus camera returns toward (0, 1, 0) at size 5 on its own
                        // slot's timer, and it is not snapped there when it finishes.
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[prevFocusUnitIndex].transform.position = Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(model_start_time[i], model_end_time[i], PrevCurrentPos[prevFocusUnitIndex], PrevNextPos, 3);
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[prevFocusUnitIndex].orthographicSize = Singleton<UnitChangeControllerV2>.Instance.GetFloatInterpolation(model_start_time[i], model_end_time[i], PrevCurrentSize[prevFocusUnitIndex], PrevNextSize, 3);
                    }

                    // Each model is interpolated on its own timer, so slots with short distances
                    // arrive first.
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].SetRectTransformPosition(Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(model_start_time[i], model_end_time[i], CurrentModelPosList[i], NextModelPosList[i], 3));
                    if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
                    {
                        // Facing is updated every step, but only when the focus actually changed.
                        // With x truncated to 5 decimals, a model moving left (start x greater
                        // than target) is flipped with scale x = -1 and runs, equal x means Idle,
                        // and moving right runs unflipped. For example, 0.000004 and 0.000001 both
                        // truncate to 0 and count as equal.
                        if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex != prevFocusUnitIndex)
                        {
                            if (ToRoundDown(CurrentModelPosList[i].x, 5) > ToRoundDown(NextModelPosList[i].x, 5))
                            {
                                Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                                Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Run");
                            }
                            else if (ToRoundDown(CurrentModelPosList[i].x, 5) == ToRoundDown(NextModelPosList[i].x, 5))
                            {
                                Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                                Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Idle");
                            }
                            else
                            {
                                Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                                Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Run");
                            }
                        }
                    }
                }
            }

            // The coroutine ends only when all four slots have finished, so the longest move sets
            // its total length.
            if (flgs[0] && flgs[1] && flgs[2] && flgs[3])
            {
                yield break;
            }

            // Waits for the next fixed update before taking the next step.
            yield return wait;
        }
    }

    /**
     * <summary>コルーチン制御</summary>
     */
    private IEnumerator InitCameraTanzakuCoroutine()
    {
        while (true)
        {
            if (Singleton<UnitMainV2Object>.Instance.UnitChangeV2 == null)
            {
                yield break;
            }
            // Once time reaches end_time, the loop exits and the snap below places every tanzaku
            // on its exact target.
            time += Time.deltaTime;
            if (time >= end_time)
            {
                break;
            }
            foreach (KeyValuePair<int, Vector3> dic in CurrentPosList)
            {
                // Slots missing from PartyUnitDic are skipped here and in the final snap, so a
                // partial dictionary does not throw.
                if (!Singleton<UnitMainV2Data>.Instance.PartyUnitDic.ContainsKey(dic.Key))
                {
                    continue;
                }
                // Every tanzaku shares one timer, so all of them arrive together after end_time.
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[dic.Key].transform.localPosition 
                    = Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(time, end_time, 
                    CurrentPosList[dic.Key], NextPosList[dic.Key], 3);
            }
            yield return wait;
        }

        foreach (KeyValuePair<int, Vector3> dic in CurrentPosList)
        {
            if (!Singleton<UnitMainV2Data>.Instance.PartyUnitDic.ContainsKey(dic.Key))
            {
                continue;
            }
            Singleton<UnitMainV2Data>.Instance.PartyUnitDic[dic.Key].transform.localPosition 
                = NextPosList[dic.Key];
        }
    }

    /// <summary>
    /// Unlike UnitSelect, this runs even when idx is already the focus. It does not update
    /// LastFocusUnitIndex and does not fire the FocusChange triggers.
    /// </summary>
    public void UnitSelectInit(int idx)
    {
        StopUnitCameraCoroutine();
        UnitSelectInitCoroutine(idx);
    }
    /// <summary>
    /// 左右先を切り替えた時の移動の初期位置セット
    /// </summary>
    /// <param name="idx"></param>
    private void UnitSelectInitCoroutine(int idx)
    {
        // The old focus becomes prevFocusUnitIndex before the new index is written, because the
        // depth and animation choices below depend on both.
        prevFocusUnitIndex = Singleton<UnitMainV2Data>.Instance.FocusUnitIndex;
        Singleton<UnitMainV2Data>.Instance.FocusUnitIndex = idx;

        // Camera start values are read after the running coroutines were stopped, so a camera
        // caught mid-move starts from where it stopped.
        time = 0.0f;
        CurrentPos = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].transform.position;
        NextPos = new Vector3(
            Singleton<UnitMainV2Data>.Instance.FocusPosX, 1.0f + Singleton<UnitMainV2Data>.Instance.FocusPosY, 0.0f);
        CurrentSize = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].orthographicSize;
        NextSize = Singleton<UnitMainV2Data>.Instance.CameraSize;

        // Cameras out of focus head back to (0, 1, 0) at size 5.
        PrevNextPos = new Vector3(0.0f, 1.0f, 0.0f);
        PrevNextSize = 5.0f;

        PrevCurrentPos.Clear();
        PrevCurrentSize.Clear();
        CurrentPosList.Clear();
        NextPosList.Clear();
        CurrentModelPosList.Clear();
        NextModelPosList.Clear();
        model_start_time.Clear();
        model_end_time.Clear();
        // All four cameras' positions and sizes are recorded, because UnitSelectModelCoroutine
        // animates every unfocused camera back, not just the previous focus.
        for (int i = 0; i < 4; ++i)
        {
            PrevCurrentPos.Add(i,
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].transform.position);
            PrevCurrentSize.Add(i,
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].orthographicSize);
            if (i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex)
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth =
                    Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 5;
            }
            else if (i == prevFocusUnitIndex)
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth =
                    Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 4;
            }
            else
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth =
                    Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + (3 - i);
            }
        }
        // Uses the same reordering as SetUnitCameraCoroutine, but start positions always come from
        // PartyUnitDic, and there is no previous-focus condition, so the lists are filled even
        // when idx equals the current focus.
        if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 0)
        {
            for (int i = 0; i < 4; ++i)
            {
                CurrentPosList.Add(i, 
                    Singleton<UnitMainV2Data>.Instance.PartyUnitDic[i].transform.localPosition);
                CurrentModelPosList.Add(i, 
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].GetRectTransformPosition());
                NextPosList.Add(i, 
                    Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[i]);
                if (i == 0)
                {
                    NextModelPosList.Add(i, new Vector3(
                       Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i].x,
                       Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                       Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i].z));
                }
                else
                {
                    NextModelPosList.Add(i, 
                        Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i]);
                }
            }
        }
        else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 1)
        {
            CurrentPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[0].transform.localPosition);
            CurrentModelPosList.Add(0, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].GetRectTransformPosition());
            NextPosList.Add(0, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[1]);
            NextModelPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[1]);

            CurrentPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[1].transform.localPosition);
            CurrentModelPosList.Add(1, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].GetRectTransformPosition());
            NextPosList.Add(1, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[0]);
            NextModelPosList.Add(1, new Vector3(
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].x,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].z));

            CurrentPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[2].transform.localPosition);
            CurrentModelPosList.Add(2, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].GetRectTransformPosition());
            NextPosList.Add(2, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[2]);
            NextModelPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[2]);

            CurrentPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[3].transform.localPosition);
            CurrentModelPosList.Add(3, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].GetRectTransformPosition());
            NextPosList.Add(3, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[3]);
            NextModelPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[3]);
        }
        else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 2)
        {
            CurrentPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[0].transform.localPosition);
            CurrentModelPosList.Add(0, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].GetRectTransformPosition());
            NextPosList.Add(0, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[1]);
            NextModelPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[1]);

            CurrentPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[1].transform.localPosition);
            CurrentModelPosList.Add(1, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].GetRectTransformPosition());
            NextPosList.Add(1, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[2]);
            NextModelPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[2]);

            CurrentPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[2].transform.localPosition);
            CurrentModelPosList.Add(2, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].GetRectTransformPosition());
            NextPosList.Add(2, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[0]);
            NextModelPosList.Add(2, new Vector3(
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].x,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].z));

            CurrentPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[3].transform.localPosition);
            CurrentModelPosList.Add(3, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].GetRectTransformPosition());
            NextPosList.Add(3, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[3]);
            NextModelPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[3]);
        }
        else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 3)
        {
            CurrentPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[0].transform.localPosition);
            CurrentModelPosList.Add(0, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].GetRectTransformPosition());
            NextPosList.Add(0, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[1]);
            NextModelPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[1]);

            CurrentPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[1].transform.localPosition);
            CurrentModelPosList.Add(1, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].GetRectTransformPosition());
            NextPosList.Add(1, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[2]);
            NextModelPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[2]);

            CurrentPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[2].transform.localPosition);
            CurrentModelPosList.Add(2, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].GetRectTransformPosition());
            NextPosList.Add(2, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[3]);
            NextModelPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[3]);

            CurrentPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[3].transform.localPosition);
            CurrentModelPosList.Add(3, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].GetRectTransformPosition());
            NextPosList.Add(3, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[0]);
            NextModelPosList.Add(3, new Vector3(
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].x,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].z));
        }

        for (int i = 0; i < 4; ++i)
        {
            model_start_time.Add(i, 0.0f);
            // With focus 0 the focused slot gets a fixed 0.3 s, and the other slots take distance
            // over UnitMoveSpeed, as in SetUnitCameraCoroutine.
            model_end_time.Add(i, Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 0 && i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex ? 
                0.3f : Convert.ToSingle(Math.Abs(ToRoundDown(CurrentModelPosList[i].x, 5) - ToRoundDown(NextModelPosList[i].x,5)) / Singleton<UnitMainV2Data>.Instance.UnitMoveSpeed));

            //短冊用可動
            if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == i &&
                  Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
            {
                UserUnitData data =
                    Singleton<GameDataManager>.Instance.userUnitData.GetData(
                        Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().id
                    );
                // The focused tanzaku's flag is set and its unit's texts, job icon and indicators
                // are refreshed, the same way as in SetUnitCameraCoroutine.
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[i].GetComponent<Animator>().SetBool("UnitTanzakuFlag", true);
                Singleton<UnitV2Object>.Instance.NameText01.text = data.unitDM.nickname;
                Singleton<UnitV2Object>.Instance.NameText02.text = data.unitDM.name;

                StopCoroutine("LoadJobMiniImage");
                StartCoroutine("LoadJobMiniImage", "/Image/icon/job_mini/jo" + data.unitDM.job_id.Complete(4) + "_mini_tex");
                Singleton<UnitMainV2Data>.Instance.UnitData = data;

                SetLvUpButtonState(data);
                SetSkillBallon(data);
                SetAwakeLvState(data);
            }
            else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex != i)
            {
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[i].GetComponent<Animator>().SetBool("UnitTanzakuFlag", false);
            }

            // Facing is set once here from the truncated x values. UnitSelectModelCoroutine does
            // not change it until the slot finishes and is reset to scale one and Idle.
            if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
            {
                if (ToRoundDown(CurrentModelPosList[i].x, 5) > ToRoundDown(NextModelPosList[i].x, 5)) 
                {
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Run");
                }
                else if (ToRoundDown(CurrentModelPosList[i].x, 5) == ToRoundDown(NextModelPosList[i].x, 5))
                {
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Idle");
                }
                else
                {
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Run");
                }
            }
        }
        // Expects a non-null UnitModels entry at the new focus index, as in the other setups.
        if (Singleton<UnitChangeV2Data>.Instance.
            UnitModels[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].isLeader)
        {
            Singleton<UnitV2Object>.Instance.LeaderBtn.interactable = false;
        }
        else
        {
            Singleton<UnitV2Object>.Instance.LeaderBtn.interactable = true;
        }
        // Starts the same two coroutines that UnitSelect starts.
        StartCoroutine("UnitSelectModelCoroutine");
        StartCoroutine("UnitSelectTanzakuCoroutine");
    }

    /// <summary>
    /// 右左押下時のユニットデータ抜き取り
    /// 短冊
    /// 移動用
    /// </summary>
    /// <param name="idx"></param>
    public void UnitSelect(int idx)
    {
        // Selecting the slot that already has focus does nothing, so any running animation
        // continues undisturbed.
        if (idx == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex)
        {
            return;
        }
        StopUnitCameraCoroutine();
        UnitSelectCoroutine(idx);
    }

    /// <summary>
    /// 右左押下時のユニットデータ抜き取り
    /// </summary>
    /// <param name="idx"></param>
    private void UnitSelectCoroutine(int idx)
    {
        // LastFocusUnitIndex follows every selection, so a later SetUnitCameraCoroutine returns to
        // this slot.
        prevFocusUnitIndex = Singleton<UnitMainV2Data>.Instance.FocusUnitIndex;
        Singleton<UnitMainV2Data>.Instance.FocusUnitIndex = idx;
        Singleton<UnitMainV2Data>.Instance.LastFocusUnitIndex =
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex;

        time = 0.0f;
        CurrentPos = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].transform.position;
        NextPos = new Vector3(
            Singleton<UnitMainV2Data>.Instance.FocusPosX, 1.0f + Singleton<UnitMainV2Data>.Instance.FocusPosY, 0.0f);
        CurrentSize = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].orthographicSize;
        NextSize = Singleton<UnitMainV2Data>.Instance.CameraSize;

        // Cameras out of focus head back to (0, 1, 0) at size 5.
        PrevNextPos = new Vector3(0.0f, 1.0f, 0.0f);
        PrevNextSize = 5.0f;

        PrevCurrentPos.Clear();
        PrevCurrentSize.Clear();
        CurrentPosList.Clear();
        NextPosList.Clear();
        CurrentModelPosList.Clear();
        NextModelPosList.Clear();
        model_start_time.Clear();
        model_end_time.Clear();
        // All four cameras are recorded and their depths set: focus + 5, previous focus + 4,
        // others + (3 - i).
        for (int i = 0; i < 4; ++i)
        {
            PrevCurrentPos.Add(i, 
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].transform.position);
            PrevCurrentSize.Add(i, 
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].orthographicSize);
            if (i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex)
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = 
                    Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 5;
            }
            else if(i == prevFocusUnitIndex)
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth =
                    Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 4;
            }
            else
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = 
                    Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + (3 - i);
            }
        }
        // UnitSelect's guard makes prevFocusUnitIndex differ from idx here, so for idx 0 to 3
        // exactly one branch fills the lists.
        if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 0 && prevFocusUnitIndex != 0)
        {
            for (int i = 0; i < 4; ++i)
            {
                CurrentPosList.Add(i, 
                    Singleton<UnitMainV2Data>.Instance.PartyUnitDic[i].transform.localPosition);
                CurrentModelPosList.Add(i, 
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].GetRectTransformPosition());
                NextPosList.Add(i, 
                    Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[i]);
                if (i == 0)
                {
                    NextModelPosList.Add(i, new Vector3(
                       Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i].x,
                       Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                       Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i].z));
                }
                else
                {
                    NextModelPosList.Add(i, 
                        Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i]);
                }
            }
        }
        else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 1 && prevFocusUnitIndex != 1)
        {
            CurrentPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[0].transform.localPosition);
            CurrentModelPosList.Add(0, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].GetRectTransformPosition());
            NextPosList.Add(0, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[1]);
            NextModelPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[1]);

            CurrentPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[1].transform.localPosition);
            CurrentModelPosList.Add(1, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].GetRectTransformPosition());
            NextPosList.Add(1, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[0]);
            NextModelPosList.Add(1, new Vector3(
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].x,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].z));

            CurrentPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[2].transform.localPosition);
            CurrentModelPosList.Add(2, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].GetRectTransformPosition());
            NextPosList.Add(2, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[2]);
            NextModelPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[2]);

            CurrentPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[3].transform.localPosition);
            CurrentModelPosList.Add(3, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].GetRectTransformPosition());
            NextPosList.Add(3, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[3]);
            NextModelPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[3]);
        }
        else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 2 && prevFocusUnitIndex != 2)
        {
            CurrentPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[0].transform.localPosition);
            CurrentModelPosList.Add(0, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].GetRectTransformPosition());
            NextPosList.Add(0, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[1]);
            NextModelPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[1]);

            CurrentPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[1].transform.localPosition);
            CurrentModelPosList.Add(1, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].GetRectTransformPosition());
            NextPosList.Add(1, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[2]);
            NextModelPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[2]);

            CurrentPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[2].transform.localPosition);
            CurrentModelPosList.Add(2, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].GetRectTransformPosition());
            NextPosList.Add(2, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[0]);
            NextModelPosList.Add(2, new Vector3(
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].x,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].z));

            CurrentPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[3].transform.localPosition);
            CurrentModelPosList.Add(3, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].GetRectTransformPosition());
            NextPosList.Add(3, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[3]);
            NextModelPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[3]);
        }
        else if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 3 && prevFocusUnitIndex != 3)
        {
            CurrentPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[0].transform.localPosition);
            CurrentModelPosList.Add(0, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].GetRectTransformPosition());
            NextPosList.Add(0, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[1]);
            NextModelPosList.Add(0, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[1]);

            CurrentPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[1].transform.localPosition);
            CurrentModelPosList.Add(1, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].GetRectTransformPosition());
            NextPosList.Add(1, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[2]);
            NextModelPosList.Add(1, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[2]);

            CurrentPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[2].transform.localPosition);
            CurrentModelPosList.Add(2, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].GetRectTransformPosition());
            NextPosList.Add(2, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[3]);
            NextModelPosList.Add(2, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[3]);

            CurrentPosList.Add(3, 
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[3].transform.localPosition);
            CurrentModelPosList.Add(3, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].GetRectTransformPosition());
            NextPosList.Add(3, Singleton<UnitMainV2Data>.Instance.UnitTanzakuPositionList[0]);
            NextModelPosList.Add(3, new Vector3(
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].x,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].y - Singleton<UnitChangeV2Data>.Instance.UnitDiffY,
                    Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[0].z));
        }
        for (int i = 0; i < 4; ++i)
        {
            model_start_time.Add(i, 0.0f);
            // There is no fixed duration here. Every slot, including the focused one, takes its x
            // distance over UnitMoveSpeed, so a slot whose model does not move in x finishes, and
            // its camera snaps, on the first step.
            model_end_time.Add(i, Convert.ToSingle(Math.Abs(ToRoundDown(CurrentModelPosList[i].x, 5) - ToRoundDown(NextModelPosList[i].x, 5)) / Singleton<UnitMainV2Data>.Instance.UnitMoveSpeed));
            if (Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == i &&
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
            {
                UserUnitData data =
                    Singleton<GameDataManager>.Instance.userUnitData.GetData(
                        Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().id
                    );

                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[i].GetComponent<Animator>().SetBool("UnitTanzakuFlag", true);
                Singleton<UnitV2Object>.Instance.NameText01.text = data.unitDM.nickname;
                Singleton<UnitV2Object>.Instance.NameText02.text = data.unitDM.name;

                StopCoroutine("LoadJobMiniImage");
                StartCoroutine("LoadJobMiniImage", "/Image/icon/job_mini/jo" + data.unitDM.job_id.Complete(4) + "_mini_tex");

                Singleton<UnitMainV2Data>.Instance.UnitData = data;

                SetLvUpButtonState(data);
                SetSkillBallon(data);
                SetAwakeLvState(data);
            }
            else if (prevFocusUnitIndex == i && Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
            {
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[i].GetComponent<Animator>().SetBool("UnitTanzakuFlag", false);
            }

            // Facing is set once here from the truncated x values; the model coroutine resets it
            // only when the slot finishes.
            if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
            {
                if (ToRoundDown(CurrentModelPosList[i].x, 5) > ToRoundDown(NextModelPosList[i].x, 5))
                {
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Run");
                }
                else if (ToRoundDown(CurrentModelPosList[i].x, 5) == ToRoundDown(NextModelPosList[i].x, 5))
                {
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Idle");
                }
                else
                {
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Run");
                }
            }
        }
        if (Singleton<UnitChangeV2Data>.Instance.
            UnitModels[Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].isLeader)
        {
            Singleton<UnitV2Object>.Instance.LeaderBtn.interactable = false;
        }
        else
        {
            Singleton<UnitV2Object>.Instance.LeaderBtn.interactable = true;
        }
        // FocusChange fires on both animators; UnitSelectInit omits these triggers.
        Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetTrigger("FocusChange");
        Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetTrigger("FocusChange");
        StartCoroutine("UnitSelectModelCoroutine");
        StartCoroutine("UnitSelectTanzakuCoroutine");
    }

    /// <summary>
    /// Unlike InitCameraModelCoroutine, every unfocused camera animates toward PrevNextPos and
    /// snaps to it at the end. Model facing is not refreshed while moving.
    /// </summary>
    private IEnumerator UnitSelectModelCoroutine()
    {
        bool[] flgs = new bool[4];
        while (true)
        {
            if (Singleton<UnitMainV2Object>.Instance.UnitChangeV2 == null)
            {
                yield break;
            }
            for (int i = 0; i < 4; ++i)
            {
                model_start_time[i] += Time.deltaTime;
                if (model_start_time[i] >= model_end_time[i])
                {
                    if (!flgs[i])
                    {
                        if (i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex)
                        {
                            // The focused camera snaps to its exact target and top depth when its
                            // slot's timer runs out.
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].transform.position = NextPos;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].orthographicSize = NextSize;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 5;
                        }
                        else
                        {
                            // Cameras out of focus end at (0, 1, 0), size 5 and base depth + (3 -
                            // i), so the previous focus loses its + 4 depth here.
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].transform.position = PrevNextPos;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].orthographicSize = PrevNextSize;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + (3 - i);
                        }

                        Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].SetRectTransformPosition(NextModelPosList[i]);
                        if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
                        {
                            // Finishing also unflips the model and sets it to Idle, replacing the
                            // Run state set by the setup.
                            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Idle");
                        }
                    }
                    flgs[i] = true;
                }
                else
                {
                    if (i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex)
                    {
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].transform.position = Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(model_start_time[i], model_end_time[i], CurrentPos, NextPos, 3);
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].orthographicSize = Singleton<UnitChangeControllerV2>.Instance.GetFloatInterpolation(model_start_time[i], model_end_time[i], CurrentSize, NextSize,3);
                    }
                    else
                    {
                        // PrevCurrentPos holds all four slots here, because the selection setups
                        // fill it for every index.
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].transform.position = Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(model_start_time[i], model_end_time[i], PrevCurrentPos[i], PrevNextPos, 3);
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].orthographicSize = Singleton<UnitChangeControllerV2>.Instance.GetFloatInterpolation(model_start_time[i], model_end_time[i], PrevCurrentSize[i], PrevNextSize, 3);
                    }
                    // Each model is interpolated on its own timer between its stored start and
                    // target.
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].SetRectTransformPosition(Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(model_start_time[i], model_end_time[i], CurrentModelPosList[i], NextModelPosList[i], 3));
                }
            }

            // The coroutine ends only after all four slots have finished.
            if (flgs[0] && flgs[1] && flgs[2] && flgs[3])
            {
                yield break;
            }

            yield return wait;
        }
    }

    /// <summary>
    /// Runs the same slide as InitCameraTanzakuCoroutine but without the ContainsKey check, so
    /// every key of CurrentPosList must exist in PartyUnitDic.
    /// </summary>
    private IEnumerator UnitSelectTanzakuCoroutine()
    {
        while (true)
        {
            if (Singleton<UnitMainV2Object>.Instance.UnitChangeV2 == null)
            {
                yield break;
            }
            time += Time.deltaTime;
            if (time >= end_time)
            {
                break;
            }
            foreach (KeyValuePair<int, Vector3> dic in CurrentPosList)
            {
                Singleton<UnitMainV2Data>.Instance.PartyUnitDic[dic.Key].transform.localPosition =
                    Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(time, end_time,
                    CurrentPosList[dic.Key], NextPosList[dic.Key], 3);
            }
            yield return wait;
        }

        // The final snap puts each tanzaku exactly on its target after the last interpolated step.
        foreach (KeyValuePair<int, Vector3> dic in CurrentPosList)
        {
            Singleton<UnitMainV2Data>.Instance.PartyUnitDic[dic.Key].transform.localPosition =
                NextPosList[dic.Key];
        }
    }

    /// <summary>
    /// Only the model coroutines are stopped. This setup clears and refills the model dictionaries
    /// but leaves the tanzaku lists and time untouched, so a tanzaku slide in progress finishes
    /// normally.
    /// </summary>
    public void SetUnitFomationCamera()
    {
        StopCoroutine("InitCameraModelCoroutine");
        StopCoroutine("UnitSelectModelCoroutine");
        StartCoroutine("SetUnitFomationCameraCoroutine");
    }

    /**
     * <summary>コルーチン制御</summary>
     */
    private IEnumerator SetUnitFomationCameraCoroutine()
    {
        // Runs only in UNIT_CHANGE mode; in any other mode nothing changes.
        if (Singleton<UnitChangeV2Data>.Instance.Mode != UnitChangeV2Data.UnitMode.UNIT_CHANGE)
        {
            yield break;
        }

        // The back button is disabled and unit colliders are created for the length of the move;
        // both are undone when all four slots finish.
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
        // The current focus is stored as LastFocusUnitIndex, so returning to selection restores
        // it, and then the focus is forced to slot 0.
        Singleton<UnitMainV2Data>.Instance.LastFocusUnitIndex =
                Singleton<UnitMainV2Data>.Instance.FocusUnitIndex;
        Singleton<UnitMainV2Data>.Instance.FocusUnitIndex = 0;

        // end_time is set to 0.3 again, although no tanzaku slide is started here.
        end_time = 0.3f;
        CurrentPos = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].transform.position;
        // The focused camera targets the same (0, 1, 0) and size 5 as the unfocused ones, so all
        // four cameras end on the same neutral framing.
        NextPos = new Vector3(
            0.0f, 1.0f, 0.0f);
        CurrentSize = Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].orthographicSize;
        NextSize = 5.0f;

        PrevCurrentPos.Clear();
        PrevNextPos = new Vector3(0.0f, 1.0f, 0.0f);
        PrevCurrentSize.Clear();
        PrevNextSize = 5.0f;

        // Only the model and camera dictionaries are reset; CurrentPosList and NextPosList keep
        // the values of the last tanzaku slide.
        CurrentModelPosList.Clear();
        NextModelPosList.Clear();
        model_start_time.Clear();
        model_end_time.Clear();

        //スタート時は全ての引数がリセットされる

        //カメラ変数
        for (int i = 0; i < 4; ++i)
        {
            PrevCurrentPos.Add(i,
               Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].transform.position);
            PrevCurrentSize.Add(i,
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].orthographicSize);
            CurrentModelPosList.Add(i, 
                Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].GetRectTransformPosition());
            // Models go straight to UnitMovePositionList[i], with no reordering and no UnitDiffY
            // offset.
            NextModelPosList.Add(i, 
                Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i]);
            model_start_time.Add(i, 0.0f);
            // FocusUnitIndex is 0 here, so slot 0 always gets 0.3 s, and the other slots take
            // distance over UnitMoveSpeed.
            model_end_time.Add(i, Singleton<UnitMainV2Data>.Instance.FocusUnitIndex == 0 && i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex ? 
                0.3f : Convert.ToSingle(Math.Abs(ToRoundDown(CurrentModelPosList[i].x, 5) - ToRoundDown(NextModelPosList[i].x, 5)) / Singleton<UnitMainV2Data>.Instance.UnitMoveSpeed));
            if (i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex)
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = 
                    Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 5;
            }
            else if (i == prevFocusUnitIndex)
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth =
                   Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 4;
            }
            else
            {
                Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = 
                    Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + (3 - i);
            }
        }

        //モデル変数
        for (int i = 0; i < 4; ++i)
        {
            // Facing is set once from the truncated x values, as in the selection setups.
            if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
            {
                if (ToRoundDown(CurrentModelPosList[i].x, 5) > ToRoundDown(NextModelPosList[i].x, 5)) 
                {
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Run");
                }
                else if (ToRoundDown(CurrentModelPosList[i].x, 5) == ToRoundDown(NextModelPosList[i].x, 5))
                {
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Idle");
                }
                else
                {
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Run");
                }
            }
        }

        // The leader button is enabled whichever unit leads.
        Singleton<UnitV2Object>.Instance.LeaderBtn.interactable = true;

        // The per-step loop runs inside this coroutine, with the same finish and interpolation
        // rules as UnitSelectModelCoroutine.
        bool[] flgs = new bool[4];
        while (true)
        {
            if (Singleton<UnitMainV2Object>.Instance.UnitChangeV2 == null)
            {
                yield break;
            }

            for (int i = 0; i < 4; ++i)
            {
                model_start_time[i] += Time.deltaTime;
                if (model_start_time[i] >= model_end_time[i])
                {
                    if (!flgs[i])
                    {
                        if (i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex)
                        {
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
                                Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].transform.position = NextPos;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
                                Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].orthographicSize = NextSize;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + 5;
                        }
                        else
                        {
                            // Cameras out of focus snap to (0, 1, 0), size 5 and base depth when
                            // their slot finishes.
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].transform.position = PrevNextPos;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].orthographicSize = PrevNextSize;
                            Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].depth = Singleton<UnitChangeModelControllerV2>.Instance.cameraDepth + (3 - i);
                        }

                        Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].SetRectTransformPosition(NextModelPosList[i]);
                        if (Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel != null)
                        {
                            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.transform.localScale = Vector3.one;
                            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().SetUnitAnimation("Idle");
                        }
                    }
                    flgs[i] = true;
                }
                else
                {
                    if (i == Singleton<UnitMainV2Data>.Instance.FocusUnitIndex)
                    {
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
                            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].transform.position =
                            Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(model_start_time[i], model_end_time[i], CurrentPos, NextPos, 3);
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[
                            Singleton<UnitMainV2Data>.Instance.FocusUnitIndex].orthographicSize =
                            Singleton<UnitChangeControllerV2>.Instance.GetFloatInterpolation(model_start_time[i], model_end_time[i], CurrentSize, NextSize,3);
                    }
                    else
                    {
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].transform.position = Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(model_start_time[i], model_end_time[i], PrevCurrentPos[i], PrevNextPos, 3);
                        Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i].orthographicSize = Singleton<UnitChangeControllerV2>.Instance.GetFloatInterpolation(model_start_time[i], model_end_time[i], PrevCurrentSize[i], PrevNextSize, 3);
                    }

                    // Each model is interpolated toward its unreordered formation position on its
                    // own timer.
                    Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].SetRectTransformPosition(
                        Singleton<UnitChangeControllerV2>.Instance.GetVecInterpolation(model_start_time[i], model_end_time[i], CurrentModelPosList[i], NextModelPosList[i], 3));
                    
                }
            }

            // When all four slots are done, the back button is enabled again before the colliders
            // are removed.
            if (flgs[0] && flgs[1] && flgs[2] && flgs[3])
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<UnitV2Instance>.Instance.DestroyCollider();//完了したらやって上げる
                yield break;
            }
            yield return wait;
        }
    }

    /*-----------------------------共通-----------------------------*/
    /**
     * <summary>データ読み込み</summary>
     */
    private IEnumerator LoadJobMiniImage(string path)
    {
        // Without a LoadController no load happens, and the current job icon is left as it is.
        if (Singleton<UnitV2Object>.Instance.LoadController == null)
        {
            yield break;
        }
        // The first call creates the indicator under the LoadController; later calls only
        // reactivate it.
        if (jobLoadingIcon == null)
        {
            jobLoadingIcon = Singleton<UnitV2Object>.Instance.LoadController
                .MakeAssetLoadingObjDontDestroyAtNotActive(Singleton<UnitV2Object>.Instance.LoadController.LoadUIsize,
                    Singleton<UnitV2Object>.Instance.LoadController.transform);
        }
        else
        {
            jobLoadingIcon.SetActive(true);
        }

        // The job icon is hidden while the bundle loads. It becomes visible again only when the
        // load ends without an error, so after an error it stays hidden.
        Singleton<UnitV2Object>.Instance.JobIcon.enabled = false;
        // The using block disposes the response once the texture has been taken, on both outcomes.
        using (NetworkManager.NetworkResponse response
            = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            // Polls once per frame until the request reports done.
            while (!response.IsDone)
            {
                yield return null;
            }
            if (response.Error == null)
            {
                Singleton<UnitV2Object>.Instance.JobIcon.texture =
                    response.AssetBundle as Texture2D;
                Singleton<UnitV2Object>.Instance.JobIcon.enabled = true;
            }
        }
        // The indicator is hidden on both outcomes.
        jobLoadingIcon.SetActive(false);
    }
    /// <summary>
    /// Truncates toward zero at iDigits decimals: positive values use Floor, and zero and negative
    /// values use Ceiling. With 5 digits, 1.234567 becomes 1.23456 and -1.234567 becomes -1.23456.
    /// The model code uses it so that x comparisons and durations ignore differences below 0.00001.
    /// </summary>
    public double ToRoundDown(double dValue, int iDigits)
    {
        double dCoef = System.Math.Pow(10, iDigits);

        return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef :
                            System.Math.Ceiling(dValue * dCoef) / dCoef;
    }

    /**
     * <summary>スキル覚醒バルーンセット</summary>
     */
    public void SetSkillBallon(UserUnitData data)
    {
        //全てのスキルがマックスだったらチェック表示
        if (Singleton<UnitChangeV2Data>.Instance.SkillMaxData.ContainsKey(data.id) &&
            Singleton<UnitChangeV2Data>.Instance.SkillMaxData[data.id])
        {
            // The complete badge is shown and the balloon hidden when SkillMaxData marks this
            // unit. The count below sets the balloon again, so the final SetActive decides.
            Singleton<UnitV2Object>.Instance.SkillCompleteObj.SetActive(true);
            Singleton<UnitV2Object>.Instance.Balloon.SetActive(false);
        }
        else
        {
            Singleton<UnitV2Object>.Instance.SkillCompleteObj.SetActive(false);
        }
        // Number of skills that can be upgraded now, summed over normal and special attack skills.
        int val = 0;
        //ユニットデータを全部与える
        Singleton<UnitChangeV2Data>.Instance.GetSkillOneData(data);
        // Both command tables are looked up by data.id after GetSkillOneData(data) runs; an id
        // absent from either table throws KeyNotFoundException.
        foreach (KeyValuePair<int, Dictionary<int, Battle.Skill>> dic            
            in Singleton<UnitChangeV2Data>.Instance.UnitAttackCommand[data.id])
        {
            foreach (KeyValuePair<int, Battle.Skill> skillDic in dic.Value)
            {
                // A skill counts only if it is equipped (rank above 0), its needed level is not
                // above the unit's level, its rank is below the maximum, isUpgradeEnable allows
                // it, and the unit-skill balloon preference is on. For example, rank 2 of max 5
                // with need level 30 at unit level 40, and upgrade allowed, is counted.
                bool skillNothing = skillDic.Value.SkillRank <= 0;//つけてないスキルに対して
                bool skillLessThanNeedLevel = Singleton<UnitChangeV2Data>.Instance.
                        GetNeedLevel(skillDic.Value.Index, skillDic.Value.SkillRank, data) > data.level;//レベルに達しているか
                bool isSkillMax =  Singleton<UnitChangeV2Data>.Instance.
                        GetSkillMaxRank(skillDic.Value.Index, data) <= skillDic.Value.SkillRank;//アップグレード可能かどうか

                // isUpgradeEnable is called only for skills below max rank. Its base_id comes from
                // SkillMasterData keyed by the skill id string, so a skill id missing there
                // throws.
                bool isUpgrade_ = !isSkillMax ?
                    Singleton<UnitChangeV2Data>.Instance.
                        isUpgradeEnable(CacheManager.SkillMasterData[skillDic.Value.SkillID.ToString()].base_id, skillDic.Value.SkillRank) : false;

                // With the preference off no skill is counted, so the balloon stays hidden.
                bool skill_Permission = Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isUnitSkill;
                if (isUpgrade_ && !skillNothing && !skillLessThanNeedLevel &&
                    !isSkillMax && skill_Permission)
                {
                    val += 1;
                }
            }
        }
        // Special attack skills are checked with the same five conditions and added to the same
        // total.
        foreach (KeyValuePair<int, Dictionary<int, Battle.Skill>> dic
            in Singleton<UnitChangeV2Data>.Instance.UnitSpAttackCommand[data.id])
        {
            foreach (KeyValuePair<int, Battle.Skill> skillDic in dic.Value)
            {
                bool skillNothing = skillDic.Value.SkillRank <= 0;
                bool skillLessThanNeedLevel = Singleton<UnitChangeV2Data>.Instance.
                        GetNeedLevel(skillDic.Value.Index, skillDic.Value.SkillRank, data) > data.level;
                bool isSkillMax = Singleton<UnitChangeV2Data>.Instance.
                        GetSkillMaxRank(skillDic.Value.Index, data) <= skillDic.Value.SkillRank;

                bool isUpgrade_ = !isSkillMax ?
                    Singleton<UnitChangeV2Data>.Instance.
                        isUpgradeEnable(CacheManager.SkillMasterData[skillDic.Value.SkillID.ToString()].base_id, skillDic.Value.SkillRank) : false;

                bool skill_Permission = Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isUnitSkill;
                if (isUpgrade_ && !skillNothing && !skillLessThanNeedLevel &&
                    !isSkillMax && skill_Permission)
                {
                    val += 1;
                }
            }
        }

        // The balloon shows the combined count; for example, 2 normal and 1 special upgradable
        // skills display "3".
        if (val == 0)
        {
            Singleton<UnitV2Object>.Instance.Balloon.SetActive(false);
        }
        else
        {
            Singleton<UnitV2Object>.Instance.Balloon.SetActive(true);
            Singleton<UnitV2Object>.Instance.ValueText.text = val.ToString();
        }
    }

    /**
     * <summary>レベル上限解放セット</summary>
     */
    public void SetLvUpButtonState(UserUnitData data)
    {
        // The button is enabled first and disabled only in the last case. Below max_lv both badges
        // hide. At max_lv with limit_over_num not equal to the rarity's limit_break_value, the
        // limit-over badge shows. At max_lv with that value reached, the button is disabled and
        // the max badge shows. For example, level 50 of 50 with limit_over_num 2 against 4 shows
        // limit-over.
        Singleton<UnitV2Object>.Instance.LvUpBtn.interactable = true;
        if (data.level != data.max_lv)
        {
            Singleton<UnitV2Object>.Instance.LimitOverObj.SetActive(false);
            Singleton<UnitV2Object>.Instance.LvMaxObj.SetActive(false);
            return;
        }
        // The rarity master is looked up by the unit's rarity as a string, so a rarity missing
        // from RarityMasterData throws.
        if (data.limit_over_num !=
            CacheManager.RarityMasterData[data.unitDM.rarity.ToString()].limit_break_value)
        {
            Singleton<UnitV2Object>.Instance.LimitOverObj.SetActive(true);
            Singleton<UnitV2Object>.Instance.LvMaxObj.SetActive(false);
            return;
        }
        Singleton<UnitV2Object>.Instance.LvUpBtn.interactable = false;
        Singleton<UnitV2Object>.Instance.LimitOverObj.SetActive(false);
        Singleton<UnitV2Object>.Instance.LvMaxObj.SetActive(true);
    }

    /**
     * <summary>覚醒上限セット</summary>
     */
    public void SetAwakeLvState(UserUnitData data)
    {
        // Checked in order: a missing unit master entry, awakening turned off, or no awakening
        // table locks the button. No entry for awake + 1 shows max. A next step without
        // super_awakening_flag enables the button. A super step enables it only when the unit
        // master allows super awakening, and otherwise shows max.
        if (!CacheManager.UnitMasterData.ContainsKey(data.unit_id.ToString()))
        {
            Singleton<UnitV2Object>.Instance.AwakeBtn.interactable = false;
            Singleton<UnitV2Object>.Instance.AwakeMaxObj.SetActive(false);
            Singleton<UnitV2Object>.Instance.LockAwakeObj.SetActive(true);
            return;
        }
        if (CacheManager.UnitMasterData[data.unit_id.ToString()].awakening_flag == 0 ||
            !CacheManager.UnitAwakeningMasterData.ContainsKey(data.unit_id.ToString()))
        {
            Singleton<UnitV2Object>.Instance.AwakeBtn.interactable = false;
            Singleton<UnitV2Object>.Instance.AwakeMaxObj.SetActive(false);
            Singleton<UnitV2Object>.Instance.LockAwakeObj.SetActive(true);
            return;
        }
        // For awake level 3 the next step is key "4"; when that key is absent, the unit has passed
        // its last listed step.
        if (!CacheManager.UnitAwakeningMasterData[data.unit_id.ToString()]
            .ContainsKey((data.awake + 1).ToString()))
        {
            Singleton<UnitV2Object>.Instance.AwakeBtn.interactable = false;
            Singleton<UnitV2Object>.Instance.AwakeMaxObj.SetActive(true);
            Singleton<UnitV2Object>.Instance.LockAwakeObj.SetActive(false);
            return;
        }
        if (CacheManager.UnitAwakeningMasterData[data.unit_id.ToString()][(data.awake + 1).ToString()]
            .super_awakening_flag == 0)
        {
            Singleton<UnitV2Object>.Instance.AwakeBtn.interactable = true;
            Singleton<UnitV2Object>.Instance.AwakeMaxObj.SetActive(false);
            Singleton<UnitV2Object>.Instance.LockAwakeObj.SetActive(false);
            return;
        }
        // The next step is a super awakening; it stays available only when the unit's own
        // super_awakening_flag is non-zero.
        if (CacheManager.UnitMasterData[data.unit_id.ToString()].super_awakening_flag != 0)
        {
            Singleton<UnitV2Object>.Instance.AwakeBtn.interactable = true;
            Singleton<UnitV2Object>.Instance.AwakeMaxObj.SetActive(false);
            Singleton<UnitV2Object>.Instance.LockAwakeObj.SetActive(false);
            return;
        }
        Singleton<UnitV2Object>.Instance.AwakeBtn.interactable = false;
        Singleton<UnitV2Object>.Instance.AwakeMaxObj.SetActive(true);
        Singleton<UnitV2Object>.Instance.LockAwakeObj.SetActive(false);
    }

    /// <summary>
    /// The back button state is stored and a unit collider created while the fade runs. Both are
    /// restored before the guide is created and initialised with the given type.
    /// </summary>
    private IEnumerator SetUnitTutorial(TutorialGuideController.GuideType type)
    {
        Singleton<BackButtonManager>.Instance.SetCloneDate();
        Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
        while (Singleton<GameUIManager>.Instance.isSceneFadeing)
        {
            yield return 0;
        }
        Singleton<BackButtonManager>.Instance.SetPrevData();
        Singleton<UnitV2Instance>.Instance.DestroyCollider();
        Singleton<UnitMainV2Object>.Instance.TutorialGuide =
           Singleton<UnitMainV2Instance>.Instance.InstanceTutorialUnit();
        Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(type);

    }

    /// <summary>
    /// Runs view creation, controller Init and then SetUnitCamera. The camera coroutine reads
    /// UnitCamera and UnitMove entries, so it is started last.
    /// </summary>
    public void SetUnitChange()
    {
        Singleton<UnitMainV2Instance>.Instance.CreateUnitChange();
        Singleton<UnitChangeControllerV2>.Instance.Init();
        SetUnitCamera();
    }

    /// <summary>
    /// スタート時に選択しているパーティがイベントの
    /// パーティのパーティリストで何番目か取得する
    /// </summary>
    private int GetPartyNum()
    {
        // Returns the position of CurrentPartyId in partyData.Data. When the id is not found it
        // returns 0, the same result as a match on the first party.
        int num = 0;
        foreach (PartyData data in Singleton<GameDataManager>.Instance.partyData.Data)
        {
            if (data.id == Singleton<UnitMainV2Data>.Instance.CurrentPartyId)
            {
                return num;
            }
            num++;
        }
        return 0;
    }

    /// <summary>
    /// パーティ変更判定（クエストスタート後ではないとき）
    /// 先頭固定の判定を含めない
    /// </summary>
    private bool ChangeFlagCompare()
    {
        //現在選択中のパーティデータが違う時
        if (Singleton<GameDataManager>.Instance.partyData.Data
            [Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].id !=
            Singleton<GameDataManager>.Instance.userData.CurrentPartyId)
        {
            // A different selected party counts as a change: the id of the live party at
            // CurrentPartyNum is compared with userData.CurrentPartyId.
            return true;
        }
        //パーティデータの全チェック
        for (int i = 0; i < Singleton<GameDataManager>.Instance.partyData.Data.Count; ++i)
        {
            //リーダーIndex
            if (Singleton<UnitMainV2Data>.Instance.CloneData[i].leaderIndex !=
                Singleton<GameDataManager>.Instance.partyData.Data[i].leaderIndex)
            {
                // Each party is compared field by field up to partyData.Data.Count, returning true
                // at the first difference. CloneData needs at least that many entries.
                return true;
            }
            //パーティ名
            if (Singleton<UnitMainV2Data>.Instance.CloneData[i].partyName !=
                Singleton<GameDataManager>.Instance.partyData.Data[i].partyName)
            {
                return true;
            }
            //パーティユニットID
            if (Singleton<UnitMainV2Data>.Instance.CloneData[i].unit01_id !=
                Singleton<GameDataManager>.Instance.partyData.Data[i].unit01_id)
            {
                return true;
            }
            if (Singleton<UnitMainV2Data>.Instance.CloneData[i].unit02_id !=
                Singleton<GameDataManager>.Instance.partyData.Data[i].unit02_id)
            {
                return true;
            }
            if (Singleton<UnitMainV2Data>.Instance.CloneData[i].unit03_id !=
                Singleton<GameDataManager>.Instance.partyData.Data[i].unit03_id)
            {
                return true;
            }
            if (Singleton<UnitMainV2Data>.Instance.CloneData[i].unit04_id !=
                Singleton<GameDataManager>.Instance.partyData.Data[i].unit04_id)
            {
                return true;
            }
        }
        //すべて違いがなかったらfalseを返す
        return false;
    }

    /**
     * <summary>パーティ変更判定（クエストスタート後ではないとき）</summary>
     * <summary>先頭固定の判定を行う</summary>
     */
    public bool IsPartyChange()
    {
        // Recomputes and caches the flag. ChangeSceneAction and ChangeQuestAction call this before
        // deciding whether to post; StorySaveParty uses the cached value.
        ChangeFlag =  ChangeFlagCompare();
        return ChangeFlag;
    }

    /**
     * <summary>クエストスタート判定と同時の取得</summary>
     */
    public bool GetChangeFlag()
    {
        // Returns the value cached by the last IsPartyChange without comparing again.
        return ChangeFlag;
    }

    /*-----------------------------共通-----------------------------*/
    /*-----------------------------コールバック設定*-----------------------------*/
    /**
     * <summary>コールバック制御</summary>
     */
    private void SetChangeSceneEvent()
    {
        // The footer is cleared before each button is rebound. A binding passes a click only when
        // IsButtonPushOk allows it. First completes after one accepted click and Repeat subscribes
        // again, so the binding keeps working after each click. The subscriptions are stored in
        // the footer's dispose fields.
        FooderController footer = SingletonMonoBehaviour<FooderController>.Instance;

        footer.Clear();

        // ホームボタン へ移動
        footer.homeDispose = footer.homeButton.OnClickAsObservable().
            Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().
            Subscribe(_ =>
            {
                // Each button starts the same ChangeSceneAction with its own button and target
                // scene, so the save check applies to every footer destination, including UnitV2
                // itself.
                StartCoroutine(ChangeSceneAction(footer.homeButton, SCENE_NAME.Mypage));
            }
        );

        // ストーリーボタン へ移動
        footer.storyDispose = footer.storyButton.OnClickAsObservable().
            Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().
            Subscribe(_ =>
            {
                StartCoroutine(ChangeSceneAction(footer.storyButton, SCENE_NAME.Solo));
            }
        );

        // マルチボタン へ移動
        footer.multiDispose = footer.multiButton.OnClickAsObservable().
            Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().
            Subscribe(_ =>
            {
                StartCoroutine(ChangeSceneAction(footer.multiButton, SCENE_NAME.MultiLoby));
            }
        );

        // ユニットボタン へ移動
        footer.unitDispose = footer.unitButton.OnClickAsObservable().
            Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().
            Subscribe(_ =>
            {
                StartCoroutine(ChangeSceneAction(footer.unitButton, SCENE_NAME.UnitV2));
            }
        );

        // ガチャボタン へ移動
        footer.gachaDispose = footer.gachaButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().
            Subscribe(_ =>
            {
                StartCoroutine(ChangeSceneAction(footer.gachaButton, SCENE_NAME.Gacha));
            }
        );

        // その他ボタン へ移動
        footer.otherDispose = footer.otherButton.OnClickAsObservable().
            Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().
            Subscribe(_ =>
            {
                StartCoroutine(ChangeSceneAction(footer.otherButton, SCENE_NAME.Other));
            }
        );

        // ギルドボタン へ移動
        footer.guildDispose = footer.guildButton.OnClickAsObservable().
            Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().
            Subscribe(_ =>
            {
                StartCoroutine(ChangeSceneAction(footer.guildButton, SCENE_NAME.Guild));
            }
        );
    }

    /// <summary>
    /// Saves the party list first when IsPartyChange reports a change, then resets the footer and
    /// switches scene. Without a change it switches at once.
    /// </summary>
    public IEnumerator ChangeSceneAction(Button button, SCENE_NAME sceneName)
    {
        FooderController footer = SingletonMonoBehaviour<FooderController>.Instance;
        // The fever time info is destroyed before the save check, on both paths.
        Singleton<UnitMainV2Instance>.Instance.DestroyFeverTimeInfo();
        if (IsPartyChange())
        {
            Singleton<GameUIManager>.Instance.ctrlLoading
                .MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // The form body comes from SetPartyChange at the moment Download is called, so it
            // holds CloneData as it is then.
            string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.
                Instance.GetServerProgramPath() + "api/party/save");
            using (NetworkManager.NetworkResponse response
                = Singleton<NetworkManager>.Instance.Download(Url, SetPartyChange()))
            {
                while (!response.IsDone)
                {
                    yield return null;
                }
                // On a request error the coroutine ends here without changing scene.
                if (response.Error != null)
                {
                    // 失敗時の処理
                    yield break;
                }
                footer.Clear();
                footer.Init();
                // The back button list is cleared only on the save path, after a successful save.
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                footer.ChangeScene(button, sceneName);
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
        }
        else
        {
            footer.Clear();
            footer.Init();
            footer.ChangeScene(button, sceneName);
        }
    }

    /// <summary>
    /// Runs the same save as ChangeSceneAction but without a scene change. Afterwards CloneData,
    /// CurrentPartyId and CurrentPartyNum are reassigned from live data, so the next IsPartyChange
    /// compares against the current live list.
    /// </summary>
    public IEnumerator ChangeSceneAction()
    {
        Singleton<UnitMainV2Instance>.Instance.DestroyFeverTimeInfo();
        if (IsPartyChange())
        {
            Singleton<GameUIManager>.Instance.ctrlLoading
                .MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.
                Instance.GetServerProgramPath() + "api/party/save");
            using (NetworkManager.NetworkResponse response 
                = Singleton<NetworkManager>.Instance.Download(Url, SetPartyChange()))
            {
                while (!response.IsDone)
                {
                    yield return null;
                }
                if (response.Error != null)
                {
                    // 失敗時の処理
                    yield break;
                }
                // On success the loading window closes and the back button is enabled before the
                // comparison base is refreshed.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<UnitMainV2Data>.Instance.CloneData.Clear();
                Singleton<UnitMainV2Data>.Instance.CloneData = Singleton<GameDataManager>.Instance.partyData.PartyDataClone();
                Singleton<UnitMainV2Data>.Instance.CurrentPartyId = Singleton<GameDataManager>.Instance.userData.CurrentPartyId;
                Singleton<UnitMainV2Data>.Instance.CurrentPartyNum = GetPartyNum();
            }
        }
        else
        {
            // Without a change the comparison base is still refreshed, in the same order as Init:
            // CloneData, then CurrentPartyId, then CurrentPartyNum.
            Singleton<UnitMainV2Data>.Instance.CloneData.Clear();
            Singleton<UnitMainV2Data>.Instance.CloneData = Singleton<GameDataManager>.Instance.partyData.PartyDataClone();
            Singleton<UnitMainV2Data>.Instance.CurrentPartyId = Singleton<GameDataManager>.Instance.userData.CurrentPartyId;
            Singleton<UnitMainV2Data>.Instance.CurrentPartyNum = GetPartyNum();
        }
    }

    /// <summary>
    /// パーティに誰もいない時true
    /// </summary>
    /// <returns></returns>
    private bool IsAlertEmptyParty()
    {
        // During the tutorial no alert is raised.
        if (Singleton<GameDataManager>.Instance.userData.isTutorial)
        {
            return false;
        }
        PartyData data = Singleton<UnitMainV2Data>.Instance.CloneData[
            Singleton<UnitMainV2Data>.Instance.CurrentPartyNum];
        // Returns true when any one of the four slots has id 0, not only when all four are empty.
        if (data.unit01_id == 0 || data.unit02_id == 0 || data.unit03_id == 0 || data.unit04_id == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 確認ウィンドウのインスタンス化
    /// </summary>
    /// <returns></returns>
    private GameObject InstanceAlertPopup()
    {
        // The popup prefab is loaded from Resources, placed under the UI canvas and filled with
        // the confirmation text.
        GameObject instance = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
        instance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);
        PopupObjects obj = instance.GetComponent<PopupObjects>();
        obj.titleText.text = "出撃確認";
        obj.detailText.text = "パーティに空きがあります。" + "\n" + "このままクエストを開始してもよろしいですか？";
        // Positive clicks pass only with fewer than two touches and Escape not held, and First
        // lets only one click through. Only this handler sets isQuestStart before destroying the
        // popup.
        obj.positiveBtn.OnClickAsObservable().
            Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().
            Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    isQuestStart = true;
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(instance);
                    instance = null;
                });
            }
        );
        // The negative button closes the popup the same way without setting isQuestStart.
        obj.negativeBtn.OnClickAsObservable().
            Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().
            Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(instance);
                    instance = null;
                });
            }
        );
        // The back button also closes the popup without setting isQuestStart; unlike the two
        // buttons, it does not call DeleteLastEvent.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(instance);
                instance = null;
            });
        }, () => { });
        // Setting instance to null in the callbacks changes only the captured local. The caller
        // sees the popup as gone because Unity's == reports a destroyed object as null.
        return instance;
    }

    /// <summary>
    /// アクション時にパーティの変更を更新する
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, string> SetPartyChange()
    {
        // current_id comes from the live party at CurrentPartyNum, while each parties[i] entry
        // comes from CloneData in list order. For example, party 0 adds parties[0][id],
        // parties[0][name], parties[0][leader_index] and parties[0][unit01_id] to
        // parties[0][unit04_id].
        Dictionary<string, string> Post = new Dictionary<string, string>();
        Post.Add("current_id",
            Singleton<GameDataManager>.Instance.partyData.Data[
                Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].id.ToString());
        int i = 0;
        foreach (PartyData data in Singleton<UnitMainV2Data>.Instance.CloneData)
        {
            Post.Add("parties[" + i.ToString() + "][id]", data.id.ToString());
            Post.Add("parties[" + i.ToString() + "][name]", data.partyName);
            Post.Add("parties[" + i.ToString() + "][leader_index]", data.leaderIndex.ToString());
            Post.Add("parties[" + i.ToString() + "][unit01_id]", data.unit01_id.ToString());
            Post.Add("parties[" + i.ToString() + "][unit02_id]", data.unit02_id.ToString());
            Post.Add("parties[" + i.ToString() + "][unit03_id]", data.unit03_id.ToString());
            Post.Add("parties[" + i.ToString() + "][unit04_id]", data.unit04_id.ToString());
            i++;
        }
        return Post;
    }

    public IEnumerator ChangeQuestAction()
    {

        // When the party has an empty slot, the popup blocks the coroutine until it is destroyed,
        // and the quest continues only if the positive button set isQuestStart.
        if (IsAlertEmptyParty())
        {
            isQuestStart = false;
            GameObject obj = InstanceAlertPopup();
            while (obj != null)
            {
                yield return 0;
            }
            if (!isQuestStart)
            {
                yield break;
            }
        }
        // In the Solo scene, an expired solo event or an expired experience quest shows its popup
        // and stops the start.
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Solo)
        {
            if (Singleton<SoloData>.Instance.isSoloEvent && !EventTimeManager.CheckEventTime(Singleton<SoloData>.Instance.CurrentStoryId,
                        GameDataManager.EventType.SoloEvent))
            {
                //イベントの時間終了ポップアップ
                Singleton<SoloInstance>.Instance.MakeEventEndPopup(Singleton<SoloData>.Instance.ctrlButton.DestroyEventUI);
                yield break;
            }
            if (Singleton<SoloData>.Instance.isSoloExp && !EventTimeManager.CheckExperienceQuestTime())
            {
                //経験値の時間終了ポップアップ
                Singleton<SoloInstance>.Instance.MakeExpEndPopup(null);
                yield break;
            }
        }
        else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.MultiLoby)
        {
            // In MultiLoby, quests that are not MULTIQUEST are checked by event type. Raid and
            // SmallRaid check CheckRaidEventTime first and then CheckEventTime, and each failure
            // shows its popup with SoloMultiAction as the callback. Other event types check
            // CheckEventTime only.
            if (Singleton<LobbyManager>.Instance.soloMultiQuestType != GameDataManager.QuestType.MULTIQUEST)
            {
                switch (Singleton<LobbyManager>.Instance.soloMultiEventType)
                {
                    case GameDataManager.EventType.Raid:
                        bool isReward = EventTimeManager.CheckRaidEventTime(Singleton<
                            LobbyManager>.Instance.soloMultiQuestId, Singleton<LobbyManager>.
                            Instance.soloMultiEventType);
                        if (!isReward)
                        {
                            //イベントクエストの時間終了ポップアップ
                            Singleton<LobbyManager>.Instance.MakeEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction();
                            });
                            yield break;
                        }
                        bool isQuest = EventTimeManager.CheckEventTime(Singleton<
                            LobbyManager>.Instance.soloMultiQuestId, Singleton<
                            LobbyManager>.Instance.soloMultiEventType);
                        if (!isQuest)
                        {
                            //報酬の時間終了ポップアップ
                            Singleton<LobbyManager>.Instance.MakeRaidEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction();
                            });
                            yield break;
                        }
                        break;
                    case GameDataManager.EventType.SmallRaid:
                        bool isReward_ = EventTimeManager.CheckRaidEventTime(Singleton<
                            LobbyManager>.Instance.soloMultiQuestId, Singleton<LobbyManager>.
                            Instance.soloMultiEventType);
                        if (!isReward_)
                        {
                            //イベントクエストの時間終了ポップアップ
                            Singleton<LobbyManager>.Instance.MakeEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction();
                            });
                            yield break;
                        }
                        bool isQuest_ = EventTimeManager.CheckEventTime(Singleton<
                            LobbyManager>.Instance.soloMultiQuestId, Singleton<
                            LobbyManager>.Instance.soloMultiEventType);
                        if (!isQuest_)
                        {
                            //報酬の時間終了ポップアップ
                            Singleton<LobbyManager>.Instance.MakeSmallRaidEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction();
                            });
                            yield break;
                        }
                        break;
                    default:
                        bool isQuest__ = EventTimeManager.CheckEventTime(Singleton<
                            LobbyManager>.Instance.soloMultiQuestId, Singleton<
                            LobbyManager>.Instance.soloMultiEventType);
                        if (!isQuest__)
                        {
                            //イベントクエストの時間終了ポップアップ
                            Singleton<LobbyManager>.Instance.MakeEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction();
                            });
                            yield break;
                        }
                        break;
                }
            }
        }
        else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage)
        {
            // Mypage repeats the MultiLoby checks, using MypageData for the quest values and
            // MypageObject for the popups.
            if (SingletonMonoBehaviour<MypageData>.Instance.soloMultiQuestType != GameDataManager.QuestType.MULTIQUEST)
            {
                switch (SingletonMonoBehaviour<MypageData>.Instance.soloMultiEventType)
                {
                    case GameDataManager.EventType.Raid:
                        bool isReward = EventTimeManager.CheckRaidEventTime(SingletonMonoBehaviour<
                            MypageData>.Instance.soloMultiQuestId, SingletonMonoBehaviour<MypageData>.
                            Instance.soloMultiEventType);
                        if (!isReward)
                        {
                            //イベントクエストの時間終了ポップアップ
                            SingletonMonoBehaviour<MypageObject>.Instance.MakeEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction.Invoke();
                            });
                            yield break;
                        }
                        bool isQuest = EventTimeManager.CheckEventTime(SingletonMonoBehaviour<
                            MypageData>.Instance.soloMultiQuestId, SingletonMonoBehaviour<
                            MypageData>.Instance.soloMultiEventType);
                        if (!isQuest)
                        {
                            //報酬の時間終了ポップアップ
                            SingletonMonoBehaviour<MypageObject>.Instance.MakeRaidEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction();
                            });
                            yield break;
                        }
                        break;
                    case GameDataManager.EventType.SmallRaid:
                        bool isReward_ = EventTimeManager.CheckRaidEventTime(SingletonMonoBehaviour<
                            MypageData>.Instance.soloMultiQuestId, SingletonMonoBehaviour<MypageData>.
                            Instance.soloMultiEventType);
                        if (!isReward_)
                        {
                            //イベントクエストの時間終了ポップアップ
                            SingletonMonoBehaviour<MypageObject>.Instance.MakeEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction();
                            });
                            yield break;
                        }
                        bool isQuest_ = EventTimeManager.CheckEventTime(SingletonMonoBehaviour<
                            MypageData>.Instance.soloMultiQuestId, SingletonMonoBehaviour<
                            MypageData>.Instance.soloMultiEventType);
                        if (!isQuest_)
                        {
                            //報酬の時間終了ポップアップ
                            SingletonMonoBehaviour<MypageObject>.Instance.MakeSmallRaidEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction();
                            });
                            yield break;
                        }
                        break;
                    default:
                        bool isQuest__ = EventTimeManager.CheckEventTime(SingletonMonoBehaviour<
                            MypageData>.Instance.soloMultiQuestId, SingletonMonoBehaviour<
                            MypageData>.Instance.soloMultiEventType);
                        if (!isQuest__)
                        {
                            //イベントクエストの時間終了ポップアップ
                            SingletonMonoBehaviour<MypageObject>.Instance.MakeEventEndPopup(() =>
                            {
                                Singleton<UnitMainV2Data>.Instance.SoloMultiAction();
                            });
                            yield break;
                        }
                        break;
                }
            }
        }


        // After all checks pass, the party list is saved if it changed, and then QuestAction runs.
        // On a save error QuestAction is not run.
        FooderController footer = SingletonMonoBehaviour<FooderController>.Instance;

        if (IsPartyChange())
        {
            Singleton<GameUIManager>.Instance.ctrlLoading
                .MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.
                Instance.GetServerProgramPath() + "api/party/save");
            using (NetworkManager.NetworkResponse response
                = Singleton<NetworkManager>.Instance.Download(Url, SetPartyChange()))
            {
                while (!response.IsDone)
                {
                    yield return null;
                }
                if (response.Error != null)
                {
                    // 失敗時の処理
                    yield break;
                }
                footer.Clear();
                footer.Init();
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                // QuestAction runs only after the footer is reset and the loading window closed.
                Singleton<UnitMainV2Data>.Instance.QuestAction();
            }
        }
        else
        {
            footer.Clear();
            footer.Init();
            Singleton<UnitMainV2Data>.Instance.QuestAction();
        }
    }

    /// <summary>
    /// クエストスタート時のパーティ更新
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, string> SetQuestPartyChange(Dictionary<string, string> Post)
    {
        // Adds the same fields as SetPartyChange to the caller's dictionary. Add throws if the
        // caller already set any of these keys.
        Post.Add("current_id",
            Singleton<GameDataManager>.Instance.partyData.Data[
                Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].id.ToString());
        int i = 0;
        foreach (PartyData data in Singleton<UnitMainV2Data>.Instance.CloneData)
        {
            Post.Add("parties[" + i.ToString() + "][id]", data.id.ToString());
            Post.Add("parties[" + i.ToString() + "][name]", data.partyName);
            Post.Add("parties[" + i.ToString() + "][leader_index]", data.leaderIndex.ToString());
            Post.Add("parties[" + i.ToString() + "][unit01_id]", data.unit01_id.ToString());
            Post.Add("parties[" + i.ToString() + "][unit02_id]", data.unit02_id.ToString());
            Post.Add("parties[" + i.ToString() + "][unit03_id]", data.unit03_id.ToString());
            Post.Add("parties[" + i.ToString() + "][unit04_id]", data.unit04_id.ToString());
            i++;
        }
        return Post;
    }

    /// <summary>
    /// ソロイベント専用
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, string> SetSoloEventChange(Dictionary<string, string> Post)
    {
        // All four members use unit ids from the live party at CurrentPartyNum and the user's own
        // Id.
        Post.Add("members[0][id]",
            Singleton<GameDataManager>.Instance.partyData.Data[
                Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit01_id.ToString());
        Post.Add("members[0][user_id]",
            Singleton<GameDataManager>.Instance.userData.Id.ToString());
        Post.Add("members[1][id]",
            Singleton<GameDataManager>.Instance.partyData.Data[
                Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit02_id.ToString());
        Post.Add("members[1][user_id]",
            Singleton<GameDataManager>.Instance.userData.Id.ToString());
        Post.Add("members[2][id]",
            Singleton<GameDataManager>.Instance.partyData.Data[
                Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit03_id.ToString());
        Post.Add("members[2][user_id]",
            Singleton<GameDataManager>.Instance.userData.Id.ToString());
        Post.Add("members[3][id]",
            Singleton<GameDataManager>.Instance.partyData.Data[
                Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].unit04_id.ToString());
        Post.Add("members[3][user_id]",
            Singleton<GameDataManager>.Instance.userData.Id.ToString());
        // pidx is leaderIndex minus 1; for example, leaderIndex 1 gives "0".
        Post.Add("pidx",
            (Singleton<GameDataManager>.Instance.partyData.Data[
                Singleton<UnitMainV2Data>.Instance.CurrentPartyNum].leaderIndex -1).ToString());
        return Post;
    }

    /// <summary>
    /// ストーリーボタン押下時
    /// </summary>
    /// <returns></returns>
    public IEnumerator StorySaveParty()
    {
        // Uses the flag cached by the last IsPartyChange without recomputing. The footer is reset
        // before the save, and the flag is cleared once the request finishes.
        FooderController footer = SingletonMonoBehaviour<FooderController>.Instance;
        footer.Clear();
        footer.Init();
        if (ChangeFlag)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading
            .MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.
                Instance.GetServerProgramPath() + "api/party/save");
            using (NetworkManager.NetworkResponse response
                = Singleton<NetworkManager>.Instance.Download(Url, SetPartyChange()))
            {
                while (!response.IsDone)
                {
                    yield return 0;
                }
            }
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            ChangeFlag = false;
        }
    }

    // ソロ攻略 一人称ページ チュートリアル時、パーティ位置チェック
    public void TutorialPartyCheck()
    {
        // チュートリアル以外なら即終了
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 26)
        {
            // Runs only when the Tutorial value is 26. Check_Exit is true when at least one
            // tutorial party object exists. With neither present, the guide root, popup and back
            // event are created; with exactly one present, only the guide root is activated; with
            // both present, nothing happens.
            bool Check_Exit = (Singleton<SoloObject>.Instance.TutorialParty01 != null) || (Singleton<SoloObject>.Instance.TutorialParty02 != null);
            if (!Check_Exit)
            {
                Singleton<SoloTutorialController>.Instance.Root.SetActive(true);

                Singleton<BackButtonManager>.Instance.SetEneble(true);
                GameObject instance = (GameObject)Instantiate(Singleton<SoloObject>.Instance.TutorialPopupPre);
                instance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);
                PopupObjects obj = instance.GetComponent<PopupObjects>();
                obj.icon.gameObject.SetActive(true);
                obj.detailText.text = "操作キャラはリーダー変更でチェンジできます。" + "\n" + "（チュートリアル後に変更可能です。）";

                // The last registered back event is removed before this popup registers its own
                // below.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                // Both the positive button and the back event close the popup, show the tutorial
                // button and set TutorialArrowFlag to 2; only the positive path also removes the
                // back event itself.
                obj.positiveBtn.OnClickAsObservable().First().Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<SoloTutorialController>.Instance.Button.SetActive(true);

                        Singleton<SoloObject>.Instance.TutorialCursol.GetComponent<Animator>().SetInteger("TutorialArrowFlag", 2);

                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Destroy(instance);
                        instance = null;
                    });
                });

                Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {

                        Singleton<SoloTutorialController>.Instance.Button.SetActive(true);

                        Singleton<SoloObject>.Instance.TutorialCursol.GetComponent<Animator>().SetInteger("TutorialArrowFlag", 2);

                        Destroy(instance);
                        instance = null;
                    });
                });
            }
            else if (Singleton<SoloObject>.Instance.TutorialParty01 == null || Singleton<SoloObject>.Instance.TutorialParty02 == null)
            {
                Singleton<SoloTutorialController>.Instance.Root.SetActive(true);
            }
        }
    }
  
    /*-----------------------------コールバック設定*-----------------------------*/
    #endregion
}
