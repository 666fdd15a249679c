/*
 * Builds and animates the solo world map for the current area and difficulty. Start registers the
 * component with the solo data singleton and runs init. init works out the next facility from
 * master and user quest data, places battle and treasure steps, and starts one asset-bundle
 * coroutine per area icon: facilities, the event icon at child 0 and the experience icon at child
 * 9000. A loadingCount/loadedCount pair lets init wait for all of those loads before it draws
 * route lines, frames the camera and hands over to EndZoomCoroutine, which runs the unlock
 * productions and then a tutorial step or SetStart. Update keeps the experience icon's info panels
 * in step with the event timers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;

/// <summary>
/// Route state lives in the instance fields below and is filled during init. SetStart sets the four
/// route collections to null, so nothing that adds to them or reads them may run after it.
/// </summary>
public class SoloWorldController : MonoBehaviour
{
    //ワールドマップから本来必要な情報を引っ張ってくる
    public MapDataModel MapData;
    /// <summary>
    /// User route progress for MapData.root_id, or null when the user has no record for that route;
    /// init updates it together with MapData.
    /// </summary>
    private UserMapRoot MapRoot;

    /// <summary>
    /// While true, init waits after every icon has loaded and before it draws any line; nothing in
    /// this class sets it.
    /// </summary>
    public bool isUnitLoad;
    
    /// <summary>
    /// loadingCount is raised once per area icon whose asset load is started. loadedCount is raised
    /// when that icon has finished building, or when an area icon load has failed for good. init
    /// waits until the two are equal before it draws lines or reads FacilityDic.
    /// </summary>
    private int loadingCount = 0;
    private int loadedCount = 0;

    /// <summary>
    /// Null until Start runs; Update returns early while it is null.
    /// </summary>
    private Config configInastance = null;

    /// <summary>
    /// Area id captured once in Start; it keys the PlayerPrefs world-effect record and the user map
    /// root and map position lookups.
    /// </summary>
    private string AreaId = string.Empty;
    /// <summary>
    /// Difficulty as its integer value in string form, captured in Start and used in the same keys
    /// and lookups as AreaId.
    /// </summary>
    private string difficulty = string.Empty;

    /// <summary>
    /// Facility to highlight next. CheckNextIcon overwrites it with the facility of the qualifying
    /// story that has the highest unlock quest id; otherwise it keeps 1.
    /// </summary>
    private int nextFacilityId = 1;
    /// <summary>
    /// First facility type_id met in the area's map master data, set by GetMaxRootID; 0 means none
    /// has been seen yet.
    /// </summary>
    private int farstFacilityId = 0;
    /// <summary>
    /// Facility of the qualifying story met just before the last one in CheckNextIcon's scan; init
    /// skips the open-area check when it equals nextFacilityId.
    /// </summary>
    private int prevFacilityId = 1;
    /// <summary>
    /// Whether the next-facility marker still has to be placed; LoadArea clears it after calling
    /// NextIcon, so the marker is added at most once.
    /// </summary>
    private bool isNext = false;

    //World_Effect
    private Animator WorldEffectAnim = null;
    /// <summary>
    /// Unlock quest id of the story chosen in CheckNextIcon; init compares it with the PlayerPrefs
    /// record to decide whether the area-open effect is new.
    /// </summary>
    private int CurrentUnlockQuestId;
    /// <summary>
    /// Route whose steps and lines init hides and WorldEffectCoroutine then reveals one by one; 0
    /// means no route.
    /// </summary>
    private int CurrentRootId;
    /// <summary>
    /// Highest route id the user has reached, from GetMaxRootID; it is written to the world effect
    /// animator as DefaultActiveFlag.
    /// </summary>
    private int DefaultRootId;

    //ProductParameter
    private bool isAreaClear = false;
    /// <summary>
    /// Set when the next facility's unlock is newer than the stored record. It triggers
    /// WorldEffectCoroutine, and EndZoomCoroutine waits until that coroutine's final zoom clears
    /// it.
    /// </summary>
    private bool isOpenArea = false;
    /// <summary>
    /// True when the newly opened facility belongs to a route on which the user is still at step 1;
    /// it shifts the animator flags so that route's effect plays during the reveal.
    /// </summary>
    private bool isNewRoot = false;
    /// <summary>
    /// Set by CheckNextIcon when the next facility is the highest facility id among qualifying
    /// stories; only then does init hide the current route's lines for the reveal.
    /// </summary>
    private bool isNewFacility = false;
    /// <summary>
    /// Icon instance of nextFacilityId, set by LoadArea; camera framing and the last reveal hop use
    /// its parent's position.
    /// </summary>
    private GameObject NextAreaObj = null;
    /// <summary>
    /// Icon under which the player marker was created; when an area opens, the new-area marker is
    /// moved under it.
    /// </summary>
    private GameObject PrevAreaObj = null;
    /// <summary>
    /// Unclamped position of the player's starting map point, set by FocusFirstPosition; every
    /// framing computation measures from it.
    /// </summary>
    private Vector3 CurrentAreaPos = Vector3.zero;

    public enum LocationType
    {
        RELEASE_INFO = 0,
        STORY_RELEASE_INFO,
        TIME_LIMIT,
        APPEARANCE_INFO,
        REMAINING_INFO,
    }

    /// <summary>
    /// Child objects and texts of the experience info panel, resolved by name in SetLocationData
    /// the first time it is used.
    /// </summary>
    private GameObject ReleaseInfo = null;
    private GameObject StoryReleaseInfo = null;
    private GameObject TimeLimit = null;
    private GameObject AppearanceInfo = null;
    private GameObject RemainingInfo = null;

    private Text StoryValue;
    private Text TimeText;
    private Text RemainingTimeText;
    
    /// <summary>
    /// Steps of CurrentRootId keyed by root_no; init hides them so WorldEffectCoroutine can reveal
    /// them.
    /// </summary>
    private Dictionary<int, GameObject> RootStepDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// Route id mapped to a root_no-keyed table of every facility and step that takes part in a
    /// line; init sorts each route by root_no and joins consecutive entries.
    /// </summary>
    private Dictionary<int, Dictionary<int, LineData>> LineDic = new Dictionary<int, Dictionary<int, LineData>>();
    /// <summary>
    /// Facility type_id mapped to its PositionRoot child. Only successful LoadArea runs fill it,
    /// and the first line of each route looks up root_start_id here.
    /// </summary>
    private Dictionary<int, GameObject> FacilityDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// Lines of CurrentRootId hidden by init, in root_no order, so WorldEffectCoroutine can show
    /// line i together with step i.
    /// </summary>
    private List<GameObject> StepLineList = new List<GameObject>();

    /// <summary>
    /// One line endpoint: its place in the route and the object whose localPosition the line is
    /// drawn to.
    /// </summary>
    private class LineData
    {
        public int root_no;
        public int root_start_id;
        public GameObject line_obj;
    }

    /// <summary>
    /// Reads the area and difficulty before init starts, so the PlayerPrefs key and the lookups
    /// built there agree. Both animator flags start at 0 until init picks the route values.
    /// </summary>
    private void Start()
    {
        configInastance = Singleton<Config>.Instance;
        Singleton<Solo.SoloData>.Instance.ctrlWorld = this;
        AreaId = Singleton<Solo.SoloData>.Instance.CurrentAreaId.ToString();
        difficulty = ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString();
        WorldEffectAnim = gameObject.GetComponent<Animator>();
        WorldEffectAnim.SetInteger("DefaultActiveFlag", 0);
        WorldEffectAnim.SetInteger("ObjectAnimFlag", 0);

        StartCoroutine(init());
    }

    /// <summary>
    /// Polls the experience icon every frame once its info panel exists. With experience data of
    /// release_type 1 it waits for EndTicketOpen, then clears that data and shows either the
    /// appearance panel or the release and remaining panels. With no data but a nonzero release
    /// time, it switches to the appearance panel once CheckExperienceQuestTime is true.
    /// </summary>
    private void Update()
    {
        // Skipped until Start has run, during the experience production, in the tutorial, before
        // LoadExpArea has created RocationInfo, and while the server experience flag is off.
        if (configInastance == null || Singleton<Solo.SoloData>.Instance.isSoloExpProduct ||
            Singleton<GameDataManager>.Instance.userData.isTutorial ||
            Singleton<SoloObject>.Instance.RocationInfo == null || !configInastance.serverConfig.isExperienceFlag)
        {
            return;
        }

        if (Singleton<GameDataManager>.Instance.eventData.experienceData != null && Singleton<GameDataManager>.Instance.eventData.experienceData.release_type == 1)
        {
            if (EventTimeManager.EndTicketOpen())
            {
                AllResetActive();
                SetAppearanceInfo(false);
                SetTimeLimit(false);
                Singleton<GameDataManager>.Instance.eventData.ClearExperienceData();

                // Quest time still open: show the appearance panel. Otherwise show the release
                // countdown panels, with the icon set to EventFlag 0 and ReleaseLimit on.
                if (EventTimeManager.CheckExperienceQuestTime())
                {
                    SetAppearanceInfo(true);
                }
                else
                {
                    SetReleaseInfo(true);
                    SetRemainingInfo(true);

                    Animator anim = Singleton<SoloObject>.Instance.SoloExpIcon.GetComponent<Animator>();

                    if (anim == null)
                    {
                        return;
                    }

                    // Animator parameters are written only when they differ from the wanted value,
                    // so the same check in later frames leaves the animator untouched.
                    if (anim.GetInteger("EventFlag") != 0)
                    {
                        anim.SetInteger("EventFlag", 0);
                    }

                    if (!anim.GetBool("ReleaseLimit"))
                    {
                        anim.SetBool("ReleaseLimit", true);
                    }
                }
            }
        }
        else if (Singleton<GameDataManager>.Instance.experienceReleaseTime != 0 && Singleton<GameDataManager>.Instance.eventData.experienceData == null)
        {
            // No experience data but a release time is pending: once the quest time opens, switch
            // to the appearance panel and EventFlag 2.
            if (EventTimeManager.CheckExperienceQuestTime())
            {
                AllResetActive();
                SetAppearanceInfo(true);

                Animator anim = Singleton<SoloObject>.Instance.SoloExpIcon.GetComponent<Animator>();

                if (anim == null)
                {
                    return;
                }

                if (anim.GetInteger("EventFlag") != 2)
                {
                    anim.SetInteger("EventFlag", 2);
                }

                if (!anim.GetBool("ReleaseLimit"))
                {
                    anim.SetBool("ReleaseLimit", true);
                }
            }
        }
    }

    /// <summary>
    /// Builds the map in a fixed order: map size and collider, next-facility state, the
    /// world-effect record, step and icon creation, a wait for every icon load, route lines, layers
    /// and animator flags, tutorial setup, then camera framing and the first zoom. Each wait loop
    /// yields one frame at a time.
    /// </summary>
    private IEnumerator init()
    {
        SetAsspect();
       
        // AreaDic is refilled by LoadArea, which adds each facility the user has reached.
        Singleton<Solo.SoloData>.Instance.AreaDic.Clear();
        
        if (Singleton<SoloObject>.Instance.Player != null)
        {
            Destroy(Singleton<SoloObject>.Instance.Player);
        }
        
        // GetMaxRootID sets farstFacilityId, which the open-area check below uses. CheckNextIcon
        // sets nextFacilityId, prevFacilityId and CurrentUnlockQuestId, so both must run before
        // that check.
        DefaultRootId = GetMaxRootID();
        CheckNextIcon();
        RootStepDic.Clear();
        NextAreaObj = null;
        isNewRoot = false;
        CurrentRootId = 0;

        // The record key joins the user id, difficulty and area, so each combination keeps its own
        // last-shown unlock quest id.
        string UserId = Singleton<GameDataManager>.Instance.userData.Id.ToString();
        
        // With isRootOpenFlag the record is set one below the current unlock quest, which makes
        // the check further down treat the unlock as new and play the effect again.
        if (Singleton<Config>.Instance.isRootOpenFlag)
        {
            PlayerPrefs.SetInt(UserId + "WorldEffectD" + difficulty + "A" + AreaId, CurrentUnlockQuestId - 1);
        }
        
        // A missing record, or one above the current unlock quest, is set to the current id, so a
        // first visit stores the state without playing the effect. Example: no key and
        // CurrentUnlockQuestId 120 give a record of 120, and the later test 120 < 120 fails.
        if (!PlayerPrefs.HasKey(UserId + "WorldEffectD" + difficulty + "A" + AreaId) || 
            PlayerPrefs.GetInt(UserId + "WorldEffectD" + difficulty + "A" + AreaId) > CurrentUnlockQuestId)
        {
            PlayerPrefs.SetInt(UserId + "WorldEffectD" + difficulty + "A" + AreaId, CurrentUnlockQuestId);
        }
        
        // Nothing below can run until PositionRoot exists.
        while (Singleton<SoloObject>.Instance.PositionRoot == null)
        {
            yield return 0;
        }
        
        // Skipped when the next facility is the area's first facility or the same as the previous
        // one.
        if (nextFacilityId != prevFacilityId && nextFacilityId != farstFacilityId)
        {
            foreach (Transform child in Singleton<SoloObject>.Instance.PositionRoot)
            {
                // Child names are integer map ids; children whose id is not in this area's map
                // master data are ignored.
                if (!CacheManager.MapMasterData[Singleton<Solo.SoloData>.Instance.CurrentAreaId.ToString()].ContainsKey(int.Parse(child.name).ToString()))
                {
                    continue;
                }

                MapData = CacheManager.MapMasterData[Singleton<Solo.SoloData>.Instance.CurrentAreaId.ToString()][int.Parse(child.name).ToString()];
                 
                if (MapData.type != (int)Solo.SoloData.UNLOCK_STORY_TYPE.FACILITY)
                {
                    continue;
                }

                // Only the facility whose type_id matches nextFacilityId is checked, and the loop
                // stops there.
                if (MapData.type_id == nextFacilityId)
                {
                    // A record below the current unlock quest means this unlock has not been shown
                    // yet. The record is advanced so the effect plays only once, and isOpenArea
                    // starts the reveal.
                    if (PlayerPrefs.GetInt(UserId + "WorldEffectD" + difficulty + "A" + AreaId) < CurrentUnlockQuestId)
                    {
                        PlayerPrefs.SetInt(UserId + "WorldEffectD" + difficulty + "A" + AreaId, CurrentUnlockQuestId);
                        UserMapRoot MapRootData = Singleton<GameDataManager>.Instance.userMapRootData.GetData(AreaId, difficulty, MapData.root_id.ToString());
                        
                        if (MapRootData != null)
                        {
                            // A new facility on a route whose user progress is still at step 1
                            // also reveals that route's steps and lines.
                            if (MapRootData.rootNo == 1 && isNewFacility)
                            {
                                CurrentRootId = MapData.root_id;
                                isNewRoot = true;
                            }
                        }

                        isOpenArea = true;
                    }

                    break;
                }
            }
        }

        // Lowest root_no seen so far for battle and treasure steps on route 2 during the route
        // tutorial; 0 means none has been seen yet.
        int tutoBS = 0;
        int tutoTS = 0;

        // Every child name must parse as an integer, or int.Parse throws.
        foreach (Transform child in Singleton<SoloObject>.Instance.PositionRoot)
        {
            int id = int.Parse(child.name);

            // Child 0 is the event icon when events exist, and child 9000 is the experience icon
            // when that is allowed. Without those conditions, both fall through to the normal map
            // lookup.
            if (id == 0 && Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.Count != 0)
            {
                // loadingCount is raised before the coroutine starts, because a load that is
                // already done can finish and raise loadedCount inside StartCoroutine.
                loadingCount++;
                CheckEventAreaData(child);
                continue;
            }

            if (id == 9000 && !Singleton<GameDataManager>.Instance.userData.isTutorial && Singleton<Config>.Instance.serverConfig.isExperienceFlag)
            {
                loadingCount++;
                CheckExpAreaData(child);
                continue;
            }
            
            if (!CacheManager.MapMasterData[Singleton<Solo.SoloData>.Instance.CurrentAreaId.ToString()].ContainsKey(id.ToString()))
            {
                continue;
            }
            
            MapData = CacheManager.MapMasterData[Singleton<Solo.SoloData>.Instance.CurrentAreaId.ToString()][id.ToString()];
            // MapRoot is null when the user has no record for this route; the step helpers then
            // return null and no step is created.
            MapRoot = Singleton<GameDataManager>.Instance.userMapRootData.GetData(AreaId, difficulty, MapData.root_id.ToString());

            // Facilities load asynchronously, while battle and treasure steps are built at once
            // from prefabs.
            if (MapData.type == (int)Solo.SoloData.UNLOCK_STORY_TYPE.FACILITY)
            {
                loadingCount++;
                CheckAreaData(child);
            }
            else if (MapData.type == (int)Solo.SoloData.UNLOCK_STORY_TYPE.BATTLE)
            {
                // The step prefab depends on how far the user is along this route; see
                // CheckBattleStep.
                GameObject battle = CheckBattleStep(child);
                
                if (battle != null)
                {
                    AddLineDictionary(MapData.root_id, MapData.root_no, MapData.root_start_id, child.gameObject);
                    
                    // In the route tutorial, the battle step with the lowest root_no on route 2
                    // becomes the tutorial target.
                    if (Singleton<GameDataManager>.Instance.userData.tutoRoot == 1 && MapData.root_id == 2)
                    {
                        if (MapData.root_no < tutoBS || tutoBS == 0)
                        {
                            tutoBS = MapData.root_no;
                            Singleton<SoloObject>.Instance.TutorialBattleStep = battle;
                        }
                    }
                }

                // Steps of the route being revealed start hidden and are kept by root_no for
                // WorldEffectCoroutine.
                if (CurrentRootId == MapData.root_id)
                {
                    battle.SetActive(false);
                    RootStepDic.Add(MapData.root_no, battle);
                }
            }
            else if (MapData.type == (int)Solo.SoloData.UNLOCK_STORY_TYPE.TREASURE)
            {
                GameObject tresure = CheckTresureStep(child);
                
                if (tresure != null)
                {
                    AddLineDictionary(MapData.root_id, MapData.root_no, MapData.root_start_id, child.gameObject);
                    
                    // Same lowest-root_no choice as for battle steps, here for the tutorial
                    // treasure target.
                    if (Singleton<GameDataManager>.Instance.userData.tutoRoot == 1 && MapData.root_id == 2)
                    {
                        if (MapData.root_no < tutoTS || tutoTS == 0)
                        {
                            tutoTS = MapData.root_no;
                            Singleton<SoloObject>.Instance.TutorialTresureStep = tresure;
                        }
                    }
                }

                if (CurrentRootId == MapData.root_id)
                {
                    tresure.SetActive(false);
                    RootStepDic.Add(MapData.root_no, tresure);
                }
            }
        }

        // Each loader raises loadedCount when it finishes building its icon, and also when its
        // load fails without a retry. A timeout that is retried through the popup raises it from
        // the new coroutine instead.
        while (loadingCount != loadedCount)
        {
            yield return 0;
        }

        // Lines also wait for isUnitLoad to clear.
        while (isUnitLoad)
        {
            yield return 0;
        }
        
        // Draws each route: entries are sorted by root_no, the first is joined to the facility at
        // its root_start_id, and each later one to the entry before it. Example: steps with
        // root_no 1, 2 and 3 and start facility F give lines F–1, 1–2 and 2–3.
        foreach (var dic in LineDic)
        {
            List<LineData> DataList = new List<LineData>();
            foreach (var data in dic.Value)
            {
                DataList.Add(data.Value);
            }

            DataList.Sort(SortRootNo);

            for (int i = 0; i < DataList.Count; i++)
            {
                GameObject line = null;
                // The FacilityDic lookup throws if the start facility's icon failed to load,
                // because only successful LoadArea runs add to it.
                line = i == 0 ? 
                    MakeLine(FacilityDic[DataList[i].root_start_id].transform.localPosition, DataList[i].line_obj.transform.localPosition) :
                    MakeLine(DataList[i - 1].line_obj.transform.localPosition, DataList[i].line_obj.transform.localPosition);

                // Lines of the route being revealed start hidden, and their list order follows the
                // sorted root_no order.
                if (CurrentRootId == dic.Key && isNewFacility)
                {
                    line.SetActive(false);
                    StepLineList.Add(line);
                }
            }
        }

        // Waits for the background load to finish before the background objects are moved to
        // another layer.
        while (Singleton<Solo.SoloData>.Instance.isUnitBgLoad)
        {
            yield return 0;
        }

        // Every BgCanvas descendant, inactive ones included, is put on layer 8.
        Transform[] rayTrs = Singleton<SoloObject>.Instance.BgCanvas.GetComponentsInChildren<Transform>(true);

        foreach (var child in rayTrs)
        {
            child.gameObject.layer = 8;
        }

        // When an area opens, the new marker sits 100 units above the icon that holds the player.
        // For a new route the idle flag is one below DefaultRootId, and WorldEffectCoroutine later
        // sets ObjectAnimFlag to DefaultRootId to play that route's effect; otherwise both flags
        // show the reached state at once.
        if (isOpenArea)
        {
            Singleton<SoloObject>.Instance.NextNewIcon.transform.SetParent(PrevAreaObj.transform);
            Singleton<SoloObject>.Instance.NextNewIcon.GetComponent<RectTransform>().localPosition = new Vector3(0, 100, 0);
            
            if (isNewRoot)
            {
                WorldEffectAnim.SetInteger("DefaultActiveFlag", DefaultRootId - 1);
            }
            else
            {
                WorldEffectAnim.SetInteger("DefaultActiveFlag", DefaultRootId);
                WorldEffectAnim.SetInteger("ObjectAnimFlag", 0);
            }
        }
        else
        {
            WorldEffectAnim.SetInteger("ObjectAnimFlag", 0);
            WorldEffectAnim.SetInteger("DefaultActiveFlag", DefaultRootId);
        }

        // The loading window closes before tutorial setup and the scene fade.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        //チュートリアル中なら見つかったタイミングで生成してウエイトを貸す
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 13 || 
            Singleton<GameDataManager>.Instance.userData.Tutorial == 23 ||
            Singleton<GameDataManager>.Instance.userData.tutoRoot == 1 ||
            Singleton<GameDataManager>.Instance.userData.tutoArtifact == 1)
        {
            // At these tutorial stages the tutorial canvas is built here, and init waits until the
            // adventure data has loaded.
            Singleton<SoloInstance>.Instance.InstanceTutorialCanvas();
            Singleton<TutorialController>.Instance.Init();
            
            while (!Singleton<AdventureController>.Instance.ctrlAdvLoad.LoadComplete)
            {
                yield return 0;
            }
        }

        // During the tutorial the quick buttons, footer buttons, global buttons and back button
        // are disabled.
        if (Singleton<SoloManager>.Instance.IsTutorial())
        {
            Singleton<Solo.SoloData>.Instance.ctrlButton.QuickScenarioButton.interactable = false;
            Singleton<Solo.SoloData>.Instance.ctrlButton.QuickListButton.interactable = false;
            SingletonMonoBehaviour<FooderController>.Instance.DisableButtons();
            Singleton<GameDataManager>.Instance.userData.SetTutorialGlobalButton(false);
            Singleton<BackButtonManager>.Instance.SetEneble(false);
        }
        
        Singleton<Solo.SoloData>.Instance.isStartLoad = true;

        // The scene-in animation is skipped while an event adventure is playing.
        if (!Singleton<GameDataManager>.Instance.SoloEventData.isSoloEventAdv)
        {
            Singleton<GameSceneManager>.Instance.PlayIOAnim(true);
        }

        // Camera framing centres the view between the start point and the next facility and zooms
        // by their distance. When an area opens or the event production runs, the target is the
        // start point itself, so x and y are 0. A cleared area zooms fully out to the centre
        // instead.
        Vector3 NextAreaPos = isOpenArea || Singleton<Solo.SoloData>.Instance.isSoloEventProduct ? CurrentAreaPos :
            NextAreaObj.transform.parent.GetComponent<RectTransform>().localPosition;
        float x = isAreaClear && !Singleton<Solo.SoloData>.Instance.isSoloEventProduct ? 0 : Mathf.Abs(NextAreaPos.x - CurrentAreaPos.x);
        float y = isAreaClear && !Singleton<Solo.SoloData>.Instance.isSoloEventProduct ? 0 : Mathf.Abs(NextAreaPos.y - CurrentAreaPos.y);
        Vector3 nextPos = isAreaClear && !Singleton<Solo.SoloData>.Instance.isSoloEventProduct ? Vector3.zero : NextAreaPos;
        // A vertical gap above 1200 pushes the target further away by the excess. Example: a start
        // y of 0 and a target y of 1500 give difY 300 and a target y of 1800.
        float limitFocusPosY = 1200;

        if (y > limitFocusPosY)
        {
            float difY = y - limitFocusPosY;

            if (CurrentAreaPos.y < nextPos.y)
            {
                nextPos.y += difY;
            }
            else
            {
                nextPos.y -= difY;
            }
        }

        // Zoom is 1% of the distance, scaled by y/x when the gap is taller than it is wide.
        // Example: start (0,0) and target (300,400) give distance 500, so 5, then 5 × 400/300 ≈
        // 6.67, centred at (150,200). With x at 0 the factor is infinite, and the zoom clamp in
        // SetFirstView and WaitZoomUp turns it into MaxCameraOutSize.
        float Distance = Vector3.Distance(nextPos, CurrentAreaPos);
        Vector3 NextPos = (nextPos - CurrentAreaPos) / 2;
        NextPos = CurrentAreaPos + NextPos;
        Distance *= 0.01f;

        if (x < y)
        {
            Distance *= y / x;
        }

        // A cleared area overrides the result with the widest zoom on the map centre.
        if (isAreaClear && !Singleton<Solo.SoloData>.Instance.isSoloEventProduct)
        {
            Distance = Singleton<Solo.SoloData>.Instance.MaxCameraOutSize;
            NextPos = Vector3.zero;
        }

        // On the first view, or after a difficulty or world change, the camera jumps straight to
        // the framing.
        if (Singleton<GameDataManager>.Instance.isFirstViewMap || Singleton<Solo.SoloData>.Instance.isChangeDifficulty || Singleton<Solo.SoloData>.Instance.isChangeWorld)
        {
            SetFirstView(NextPos, Distance);
        }

        // CreateCollider here and DestroyCollider before the zoom bracket the transition waits
        // below.
        Singleton<SoloManager>.Instance.CreateCollider();
        Singleton<BackButtonManager>.Instance.SetCloneDate();

        // After a world change, the player marker is placed one frame later.
        if (Singleton<Solo.SoloData>.Instance.isChangeWorld)
        {
            yield return 0;
            Singleton<SoloInstance>.Instance.SetPlayerPosition();
        }
        
        while (Singleton<GameSceneManager>.Instance.isChanging)
        {
            yield return 0;
        }

        if (!Singleton<GameDataManager>.Instance.SoloEventData.isSoloEventAdv)
        {
            while (Singleton<GameUIManager>.Instance.isSceneFadeing)
            {
                yield return 0;
            }
        }
        
        Singleton<BackButtonManager>.Instance.SetPrevData();
        Singleton<SoloManager>.Instance.DestroyCollider();
        // The first zoom starts from the origin with isPullUp false; when it ends,
        // EndZoomCoroutine is started by name.
        StartCoroutine(WaitZoomUp(Vector3.zero, NextPos, Distance, () => 
        {
            StartCoroutine("EndZoomCoroutine");
        }, false));
    }

    /// <summary>
    /// Runs after the first zoom. It plays at most one of the area reveal, the event production or
    /// the experience production, waits for the reveal to finish, runs the hard-mode and new-area
    /// productions in that order, and then hands over to a tutorial step or SetStart. Tutorial
    /// stages 13 and 23 first wait for the adventure controller's isTutoWait.
    /// </summary>
    private IEnumerator EndZoomCoroutine()
    {
        if (isOpenArea)
        {
            Singleton<SoloManager>.Instance.CreateCollider();
            // WorldEffectCoroutine runs alongside this one; the loop below waits for its final
            // zoom to clear isOpenArea.
            StartCoroutine("WorldEffectCoroutine");
        }
        else if (Singleton<Solo.SoloData>.Instance.isSoloEventProduct)
        {
            // When both productions are flagged, MoveSoloEvent also runs the experience production
            // itself.
            Singleton<SoloManager>.Instance.CreateCollider();
            Singleton<GameUIManager>.Instance.isCanSwipe = false;
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(MoveSoloEvent());
        }
        else if (Singleton<Solo.SoloData>.Instance.isSoloExpProduct)
        {
            Singleton<SoloManager>.Instance.CreateCollider();
            Singleton<GameUIManager>.Instance.isCanSwipe = false;
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(MoveSoloExp(Vector3.zero));
        }

        while (isOpenArea)
        {
            yield return 0;
        }

        if (Singleton<Solo.SoloData>.Instance.isHardProduct)
        {
            yield return StartCoroutine(SetHardProduction());
        }

        if (Singleton<Solo.SoloData>.Instance.isAreaProduction)
        {
            yield return StartCoroutine(SetNewAreaProduction());
        }

        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 13)
        {
            while (!Singleton<AdventureController>.Instance.ctrlData.isTutoWait)
            {
                yield return 0;
            }

            Tutorial01Action();
        }
        else if (Singleton<GameDataManager>.Instance.userData.Tutorial == 23)
        {
            while (!Singleton<AdventureController>.Instance.ctrlData.isTutoWait)
            {
                yield return 0;
            }

            Tutorial02Action();
        }
        else if (Singleton<GameDataManager>.Instance.userData.Tutorial == 37)
        {
            Tutorial03Action();
        }
        else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 1)
        {
            ArtifactOpenAction();
        }
        else if (Singleton<GameDataManager>.Instance.userData.tutoRoot == 1)
        {
            RootOpenAction();
        }
        else
        {
            // With no tutorial step pending, route data is released and input restored.
            SetStart();
        }
    }

    /// <summary>
    /// Ends map setup: drops the route collections and clears the one-shot production flags. Unless
    /// an event adventure is running, it then re-enables swiping, removes the collider and
    /// registers the back-button action, which is disabled instead during the tutorial.
    /// Tutorial01Action also sets it as the adventure's PlayAction.
    /// </summary>
    public void SetStart()
    {
        // The route collections become null, so init, AddLineDictionary and WorldEffectCoroutine
        // must not run after this.
        LineDic.Clear(); LineDic = null;
        StepLineList.Clear(); StepLineList = null;
        RootStepDic.Clear(); RootStepDic = null;
        FacilityDic.Clear(); FacilityDic = null;

        Singleton<Solo.SoloData>.Instance.isSoloEventProduct = false;
        Singleton<Solo.SoloData>.Instance.isSoloExpProduct = false;
        Singleton<Solo.SoloData>.Instance.isChangeDifficulty = false;
        Singleton<Solo.SoloData>.Instance.isChangeWorld = false;

        Singleton<Solo.SoloData>.Instance.isHardProduct = false;
        Singleton<Solo.SoloData>.Instance.isAreaProduction = false;

        if (Singleton<GameDataManager>.Instance.SoloEventData.isSoloEventAdv)
        {
            return;
        }

        Singleton<GameUIManager>.Instance.isCanSwipe = true;
        Singleton<SoloManager>.Instance.DestroyCollider();

        if (Singleton<GameDataManager>.Instance.userData.isTutorial)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            return;
        }
        Singleton<BackButtonManager>.Instance.SetEvent(this, Singleton<Solo.SoloData>.Instance.CurrentAction, null);
    }

    /// <summary>
    /// Derives the map extents from the size of the WorldMapImage01 child, falling back to 2048 ×
    /// 2048. Example: a 2048 × 2048 image gives MapWidth 4096, MapHeight 3584 and MapOutWidth 4608,
    /// while MapOutHeight is always 4096. The map collider is sized to MapWidth × MapHeight.
    /// </summary>
    private void SetAsspect()
    {
        float width = 2048f;
        float height = 2048f;
        var area = gameObject.transform.FindChild("WorldMapImage01");
        if (area != null)
        {
            RectTransform rt = area.GetComponent<RectTransform>();
            width = rt.sizeDelta.x;
            height = rt.sizeDelta.y;
        }

        Singleton<Solo.SoloData>.Instance.MapWidth = (int)(width * 2);
        Singleton<Solo.SoloData>.Instance.MapHeight = (int)(height * 1.75f);
        Singleton<Solo.SoloData>.Instance.MapOutHeight = 4096;
        Singleton<Solo.SoloData>.Instance.MapOutWidth = (int)(width * 2.25f);
        Singleton<SoloInstance>.Instance.InstanceMapCollider(gameObject.transform, new Vector2(Singleton<Solo.SoloData>.Instance.MapWidth, Singleton<Solo.SoloData>.Instance.MapHeight));
    }

    /// <summary>
    /// 現在解放されている最大の拠点Idを取得
    /// </summary>
    /// <returns></returns>
    private int GetMaxRootID()
    {
        // Also records the first facility met as farstFacilityId, in the master dictionary's
        // enumeration order. A route counts as reached when the user has any root record for it,
        // and the result is 0 when no route is reached.
        int rootNo = 0;

        foreach (var facility in CacheManager.MapMasterData[Singleton<Solo.SoloData>.Instance.CurrentAreaId.ToString()])
        {
            if (facility.Value.type != (int)Solo.SoloData.UNLOCK_STORY_TYPE.FACILITY)
            {
                continue;
            }

            if (farstFacilityId == 0)
            {
                farstFacilityId = facility.Value.type_id;
            }

            UserMapRoot root = Singleton<GameDataManager>.Instance.userMapRootData.GetData(
                Singleton<Solo.SoloData>.Instance.CurrentAreaId.ToString(),
                ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString(),
                facility.Value.root_id.ToString());

            if (root != null)
            {
                if (rootNo < facility.Value.root_id)
                {
                    rootNo = facility.Value.root_id;
                }
            }
        }

        return rootNo;
    }

    /// <summary>
    /// Starts the facility icon load; init raises loadingCount before the call, and LoadArea raises
    /// loadedCount.
    /// </summary>
    private void CheckAreaData(Transform tr)
    {
        StartCoroutine(LoadArea(tr));
    }

    /// <summary>
    /// Starts the event icon load, counted the same way as facility loads.
    /// </summary>
    private void CheckEventAreaData(Transform tr)
    {
        StartCoroutine(LoadEventArea(tr));
    }

    /// <summary>
    /// Starts the experience icon load, counted the same way as facility loads.
    /// </summary>
    private void CheckExpAreaData(Transform tr)
    {
        StartCoroutine(LoadExpArea(tr));
    }

    /// <summary>
    /// Finds the next facility from the user's normal-story progress in this area. On normal
    /// difficulty, in an area other than the last one, it stops with isNext false. Otherwise every
    /// type 1 story with a started unlock quest is scanned, and the one with the highest
    /// unlock_quest_id sets nextFacilityId, CurrentUnlockQuestId and storyId. If the user has a
    /// nonzero status on that story's highest quest id, the area counts as cleared and no next
    /// marker is shown.
    /// </summary>
    private void CheckNextIcon()
    {
        int MinUnlockId = 0;
        int storyId = 1;
        int nextQuestId = 0;
        int prevSetNum = 0;
        int currentSetNum = 0;
        int farestSetNum = 0;

        if(Singleton<Solo.SoloData>.Instance.CurrentAreaId != Singleton<Solo.SoloData>.Instance.LastAreaId &&
            Singleton<Solo.SoloData>.Instance.Difficulty == Solo.SoloData.DIFFICULTY.NORMAL)
        {
            isNext = false;
            return;
        }
        
        isNext = true;

        foreach (var facilitys in CacheManager.FacilityMasterData[Singleton<Solo.SoloData>.Instance.CurrentAreaId.ToString()])
        {
            foreach (var stories in CacheManager.StoryMasterData[facilitys.Value.id.ToString()])
            {
                if (stories.Value.type != 1)
                {
                    continue;
                }

                UserQuestData userQuest = Singleton<GameDataManager>.Instance.userQuestData.GetData(
                    stories.Value.unlock_quest_id.ToString(),
                    ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString());

                // A story counts only when its unlock quest has a record with a nonzero status.
                if (userQuest == null || userQuest.status == 0)
                {
                    continue;
                }
                
                // prevFacilityId ends as the facility of the qualifying story met just before the
                // last one in enumeration order, which need not be the story chosen below.
                prevFacilityId = currentSetNum;
                currentSetNum = stories.Value.facility_id;
                
                if (farestSetNum < stories.Value.facility_id)
                {
                    farestSetNum = stories.Value.facility_id;
                }
                
                // Keeps the highest unlock quest id, and an equal id replaces the earlier pick.
                // Example: unlock ids 10, 30 and 20, in that order, leave 30.
                if (MinUnlockId > stories.Value.unlock_quest_id)
                {
                    continue;
                }

                MinUnlockId = stories.Value.unlock_quest_id;
                storyId = stories.Value.id;
                nextFacilityId = stories.Value.facility_id;
                CurrentUnlockQuestId = stories.Value.unlock_quest_id;
            }
        }

        // The story's last quest is the one with the largest id; with no qualifying story, storyId
        // stays 1.
        foreach (var quest in CacheManager.QuestMasterData[storyId.ToString()])
        {
            if (nextQuestId < quest.Value.id)
            {
                nextQuestId = quest.Value.id;
            }
        }

        UserQuestData next = Singleton<GameDataManager>.Instance.userQuestData.GetData(nextQuestId.ToString(),
                    ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString());

        if (next != null && next.status != 0)
        {
            isAreaClear = true;
            isNext = false;
            return;
        }

        // The chosen facility is at least the highest facility id among qualifying stories.
        // Example: qualifying facilities 1, 2 and 3 with the pick at 3 set the flag; a pick at 2
        // does not.
        if (nextFacilityId >= farestSetNum)
        {
            isNewFacility = true;
        }
    }

    /// <summary>
    /// エリアをロードして生成する
    /// </summary>
    /// <param name="tr">拠点の親トランスフォーム</param>
    /// <returns></returns>
    private IEnumerator LoadArea(Transform tr)
    {
        GameObject area = null;
        GameObject locationName = null;
        // MapData and MapRoot are copied before the first yield, because init moves both on to the
        // next child as soon as this coroutine yields.
        MapDataModel mapData = MapData;
        UserMapRoot mapRoot = MapRoot;
        // The bundle path is built from the facility type_id passed through Complete(4).
        using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(string.Format("/Map/Map_Icon/wl{0}_pre", MapData.type_id.Complete(4)), true))
        {
            while (!res.IsDone)
            { yield return 0; }

            // A load error or the first-load timeout flag cancels the pending load. On a timeout
            // the user picks either retry, which starts a new LoadArea that raises loadedCount
            // itself, or a return to the logo scene, and this run ends without counting. Any other
            // error counts as loaded with no icon, so FacilityDic gets no entry.
            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                
                if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
                    {
                        StartCoroutine(LoadArea(tr));
                        isEnd = true;
                    }, () =>
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                        isEnd = true;
                    });

                    while (!isEnd)
                    {
                        yield return 0;
                    }

                    yield break;
                }

                loadedCount++;
            }
            else
            {
                area = (GameObject)Instantiate(res.AssetBundle);

                // A null instance also counts as loaded, so init does not wait for it.
                if (area == null)
                {
                    loadedCount++;
                    yield break;
                }

                Animator AreaAnim = area.GetComponent<Animator>();
                GameObject IconObj = area.transform.FindChild("IconImage").gameObject;

                area.transform.SetParent(tr);
                Singleton<GameUIManager>.Instance.InitRectTransform(area, Vector3.one);

                // Registered before the reached check, so route lines can start from locked
                // facilities too.
                FacilityDic.Add(mapData.type_id, tr.gameObject);

                // The facility is reached when the user's progress on its route is at or past its
                // root_no. Reached icons get a button, a name label, the player marker and badges;
                // the others are greyed to half brightness.
                if (mapRoot != null && mapRoot.rootNo >= mapData.root_no)
                {
                    Singleton<Solo.SoloData>.Instance.AreaDic.Add(mapData.type_id, area);

                    SoloTownButton soloTown = area.AddComponent<SoloTownButton>();
                    soloTown.id = mapData.type_id;
                    soloTown.ldc = IconObj.AddComponent<LimitingDistanceClick>();

                    locationName = Instantiate(Singleton<SoloObject>.Instance.LocationNamePre);
                    locationName.GetComponent<Animator>().SetInteger("StepFlag", 1);
                    locationName.transform.SetParent(area.transform.GetChild(0));
                    RectTransform rtName = locationName.GetComponent<RectTransform>();
                    rtName.localPosition = new Vector3(0, -60, 0);
                    rtName.localScale = Vector3.one;

                    soloTown.text = locationName.transform.GetChild(0).GetComponent<Text>();

                    // The player marker goes on the facility that matches the user's saved map
                    // position for this area and difficulty.
                    UserMapPosition map = Singleton<GameDataManager>.Instance.userMapPosition.GetData(AreaId, difficulty);
                    if (map != null && mapData.id == map.mapId)
                    {
                        Singleton<SoloInstance>.Instance.CreatePlayerIcon(area.transform, tr, true, Vector3.zero);
                        PrevAreaObj = area;
                    }

                    AreaAnim.SetInteger("StepFlag", 1);
                    IconObj.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                    // A nonzero [1] adds the new icon; [0] is the quest id with the best rare
                    // monster rate, and that rate is shown on the rare badge.
                    int[] activeData = IsSetNewIcon(mapData);

                    if (activeData[1] != 0)
                    {
                        Singleton<SoloInstance>.Instance.InstanceNewIcon(area.transform);
                    }

                    if (activeData[0] != 0)
                    {
                        GameObject mRare = Singleton<SoloInstance>.Instance.InstanceRareMonster(area.transform);               
                        mRare.transform.FindChild("Image/Info/RateNumText").GetComponent<Text>().text = Singleton<GameDataManager>.Instance.eventData.rareMonsterData[activeData[0]].raremonster_rate.ToString();
                    }

                    // Complete when every quest of every counted story has status 2. Stories whose
                    // unlock quest has no user record are not counted, and stories with
                    // unlock_quest_id 0 always are. A facility with no counted stories counts as
                    // complete.
                    bool isComplete = true;

                    foreach (var story in CacheManager.StoryMasterData[mapData.type_id.ToString()])
                    {
                        if (story.Value.unlock_quest_id != 0)
                        {
                            if (Singleton<GameDataManager>.Instance.userQuestData.GetData(story.Value.unlock_quest_id.ToString(), ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()) == null)
                            {
                                continue;
                            }
                        }

                        foreach (var quest in CacheManager.QuestMasterData[story.Value.id.ToString()])
                        {
                            if (Singleton<GameDataManager>.Instance.userQuestData.GetData(quest.Value.id.ToString(), ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()) != null)
                            {
                                if (Singleton<GameDataManager>.Instance.userQuestData.GetData(quest.Value.id.ToString(), ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()).status == 2)
                                {
                                    continue;
                                }
                            }

                            isComplete = false;
                            break;
                        }

                        if (!isComplete)
                        {
                            break;
                        }
                    }

                    if (isComplete)
                    {
                        Singleton<SoloInstance>.Instance.InstanceComplete(area.transform);
                    }
                }
                else
                {
                    AreaAnim.SetInteger("StepFlag", 0);
                    IconObj.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                }

                // The facility joins its route's lines only once its own unlock quest has a
                // nonzero status.
                var stData = Singleton<GameDataManager>.Instance.userQuestData.GetData(mapData.unlock_quest_id.ToString(),
                        ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString());

                if (stData != null && stData.status > 0)
                {
                    AddLineDictionary(mapData.root_id, mapData.root_no, mapData.root_start_id, tr.gameObject);
                }

                // The next facility's icon becomes the framing target, and the next marker is
                // added to the first such icon only.
                if (nextFacilityId == mapData.type_id)
                {
                    NextAreaObj = area;
                    
                    if (isNext)
                    {
                        isNext = false;
                        Singleton<SoloInstance>.Instance.NextIcon(area);
                    }
                }

                loadedCount++;
            }
        }
    }

    /// <summary>
    /// Chooses the step prefab by comparing the user's progress rootNo with this step's root_no:
    /// equal gives the active battle step, a step behind the user is cleared, and a step ahead
    /// cannot be placed. Example: rootNo 3 makes root_no 2 cleared, 3 active and 4 not placeable.
    /// It returns null when the user has no record for the route.
    /// </summary>
    private GameObject CheckBattleStep(Transform tr)
    {
        if (MapRoot != null)
        {
            if (MapRoot.rootNo == MapData.root_no)
            {
                return Singleton<SoloInstance>.Instance.CreateStep(Singleton<SoloObject>.Instance.StepBattlePre, tr, Solo.SoloData.STEP_TYPE.BATTLE);
            }
            else if (MapRoot.rootNo > MapData.root_no)
            {
                return Singleton<SoloInstance>.Instance.CreateStep(Singleton<SoloObject>.Instance.StepClearedPre, tr, Solo.SoloData.STEP_TYPE.NONE);
            }
            else
            {
                return Singleton<SoloInstance>.Instance.CreateStep(Singleton<SoloObject>.Instance.StepDontPlacePre, tr, Solo.SoloData.STEP_TYPE.STEP_DONT_PLACE);
            }
        }

        return null;
    }

    /// <summary>
    /// Same comparison as CheckBattleStep, except that steps ahead of the user still use the
    /// treasure prefab, with the hidden-treasure type.
    /// </summary>
    private GameObject CheckTresureStep(Transform tr)
    {
        if (MapRoot != null)
        {
            if (MapRoot.rootNo == MapData.root_no)
            {
                return Singleton<SoloInstance>.Instance.CreateStep(Singleton<SoloObject>.Instance.StepTreasurePre, tr, Solo.SoloData.STEP_TYPE.TRESURE);
            }
            else if (MapRoot.rootNo > MapData.root_no)
            {
                return Singleton<SoloInstance>.Instance.CreateStep(Singleton<SoloObject>.Instance.StepClearedPre, tr, Solo.SoloData.STEP_TYPE.NONE);
            }
            else
            {
                return Singleton<SoloInstance>.Instance.CreateStep(Singleton<SoloObject>.Instance.StepTreasurePre, tr, Solo.SoloData.STEP_TYPE.HIDE_TRESURE);
            }
        }

        return null;
    }

    /// <summary>
    /// Loads the fixed event icon bundle onto child 0, with the same timeout, retry and counting
    /// rules as LoadArea. When solo events are released, the icon gets a button with id 0, the
    /// player marker if the saved map id is 0, and EventFlag 2, or 0 while the event production is
    /// still to animate it. Otherwise its EventFlag is 0.
    /// </summary>
    private IEnumerator LoadEventArea(Transform tr)
    {
        GameObject area = null;
        MapDataModel mapData = MapData;
        UserMapRoot mapRoot = MapRoot;

        using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Map/Map_Icon/wu0001_pre", true))
        {
            while (!res.IsDone)
            { yield return 0; }

            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();

                if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
                    {
                        StartCoroutine(LoadEventArea(tr));
                        isEnd = true;
                    }, () =>
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                        isEnd = true;
                    });

                    while (!isEnd)
                    {
                        yield return 0;
                    }

                    yield break;
                }

                loadedCount++;
            }
            else
            {
                area = (GameObject)Instantiate(res.AssetBundle);

                if (area == null)
                {
                    loadedCount++;
                    yield break;
                }

                // Stored on the shared object so MoveSoloEvent can pan to it and animate it.
                Singleton<SoloObject>.Instance.SoloEventIcon = area;

                Animator AreaAnim = area.GetComponent<Animator>();
                GameObject IconObj = area.transform.FindChild("IconImage").gameObject;

                area.transform.SetParent(tr);
                Singleton<GameUIManager>.Instance.InitRectTransform(area, Vector3.one);

                if (Singleton<GameDataManager>.Instance.userData.isReleaseSoloEvent)
                {
                    SoloTownButton soloTown = area.AddComponent<SoloTownButton>();
                    soloTown.id = 0;
                    soloTown.ldc = IconObj.AddComponent<LimitingDistanceClick>();
                    soloTown.isSoloEvent = true;

                    UserMapPosition map = Singleton<GameDataManager>.Instance.userMapPosition.GetData(AreaId, difficulty);
                    if (map != null && map.mapId == 0)
                    {
                        Singleton<SoloInstance>.Instance.CreatePlayerIcon(area.transform, tr, true, Vector3.zero);
                        PrevAreaObj = area;
                    }

                    AreaAnim.SetInteger("EventFlag", Singleton<Solo.SoloData>.Instance.isSoloEventProduct ? 0 : 2);

                    // During the production the new icon is created hidden, and
                    // ActiveSoloEventNewIcon shows it later.
                    if (IsSetEventNewIcon())
                    {
                        Singleton<SoloObject>.Instance.SoloEventNewIcon = Singleton<SoloInstance>.Instance.InstanceNewIcon(area.transform);

                        if (Singleton<Solo.SoloData>.Instance.isSoloEventProduct)
                        {
                            Singleton<SoloObject>.Instance.SoloEventNewIcon.SetActive(false);
                        }
                    }
                }
                else
                {
                    AreaAnim.SetInteger("EventFlag", 0);
                }

                loadedCount++;
            }
        }
    }

    /// <summary>
    /// Loads the experience icon onto child 9000 with the same load rules as LoadArea. On success
    /// it always attaches the info panel as RocationInfo, which lets Update and SetLocationData
    /// run.
    /// </summary>
    private IEnumerator LoadExpArea(Transform tr)
    {
        GameObject area = null;
        MapDataModel mapData = MapData;
        UserMapRoot mapRoot = MapRoot;

        using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Map/Map_Icon/wu0002_pre", true))
        {
            while (!res.IsDone)
            { yield return 0; }

            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();

                if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
                    {
                        StartCoroutine(LoadExpArea(tr));
                        isEnd = true;
                    }, () =>
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                        isEnd = true;
                    });

                    while (!isEnd)
                    {
                        yield return 0;
                    }

                    yield break;
                }

                loadedCount++;
            }
            else
            {
                area = (GameObject)Instantiate(res.AssetBundle);

                if (area == null)
                {
                    loadedCount++;
                    yield break;
                }

                Singleton<SoloObject>.Instance.SoloExpIcon = area;

                Animator AreaAnim = area.GetComponent<Animator>();
                // In this prefab the icon image is nested one level deeper, and the click limiter
                // goes on its parent.
                GameObject IconObj = area.transform.FindChild("u_roc002_obj/IconImage").gameObject;

                area.transform.SetParent(tr);
                Singleton<GameUIManager>.Instance.InitRectTransform(area, Vector3.one);

                GameObject obj = Instantiate(Singleton<SoloObject>.Instance.RocationInfoPre);
                obj.transform.SetParent(Singleton<SoloObject>.Instance.SoloExpIcon.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                Singleton<SoloObject>.Instance.RocationInfo = obj;

                if (Singleton<GameDataManager>.Instance.userData.isReleaseExperience)
                {
                    if (Singleton<GameDataManager>.Instance.userExperienceQuestDataController != null)
                    {
                        // A complete badge, raised 40 units, appears when every experience zone in
                        // master data has status 2 for the user.
                        bool isComplete = true;

                        foreach (var exp in CacheManager.ExperienceZoneMasterData)
                        {
                            if (Singleton<GameDataManager>.Instance.userExperienceQuestDataController.GetData(exp.Value.id) == null ||
                                Singleton<GameDataManager>.Instance.userExperienceQuestDataController.GetData(exp.Value.id).status != 2)
                            {
                                isComplete = false;
                                break;
                            }
                        }

                        if (isComplete)
                        {
                            GameObject comp = Singleton<SoloInstance>.Instance.InstanceComplete(area.transform);
                            comp.GetComponent<RectTransform>().transform.localPosition = new Vector3(0, 40, 0);
                        }
                    }

                    SoloTownButton soloTown = area.AddComponent<SoloTownButton>();
                    soloTown.id = 9000;
                    soloTown.ldc = IconObj.transform.parent.gameObject.AddComponent<LimitingDistanceClick>();
                    soloTown.isSoloExp = true;

                    UserMapPosition map = Singleton<GameDataManager>.Instance.userMapPosition.GetData(AreaId, difficulty);
                    if (map != null && map.mapId == 9000)
                    {
                        Singleton<SoloInstance>.Instance.CreatePlayerIcon(area.transform, tr, true, Vector3.zero);
                        PrevAreaObj = area;
                    }

                    // EventFlag is 0 during the experience production or outside quest time, and 2
                    // otherwise; ReleaseLimit is off only during the production.
                    AreaAnim.SetInteger("EventFlag", Singleton<Solo.SoloData>.Instance.isSoloExpProduct || 
                        !EventTimeManager.CheckExperienceQuestTime() ? 0 : 2);
                    
                    AreaAnim.SetBool("ReleaseLimit", Singleton<Solo.SoloData>.Instance.isSoloExpProduct ? false : true);

                    // Panel choice: during the production, story release info; with experience
                    // data of release_type 0, appearance; with other release types, appearance and
                    // time limit; with no data and no release time, appearance; with no data and a
                    // release time, release and remaining info.
                    if (Singleton<Solo.SoloData>.Instance.isSoloExpProduct)
                    {
                        AllResetActive();
                        SetStoryReleaseInfo(true);
                    }
                    else
                    {
                        if (Singleton<GameDataManager>.Instance.eventData.experienceData != null)
                        {
                            if(Singleton<GameDataManager>.Instance.eventData.experienceData.release_type == 0)
                            {
                                AllResetActive();
                                SetAppearanceInfo(true);
                            }
                            else
                            {
                                AllResetActive();
                                SetAppearanceInfo(true);
                                SetTimeLimit(true);
                            }
                        }
                        else
                        {
                            if (Singleton<GameDataManager>.Instance.experienceReleaseTime == 0)
                            {
                                AllResetActive();
                                SetAppearanceInfo(true);
                            }
                            else
                            {
                                AllResetActive();
                                SetReleaseInfo(true);
                                SetRemainingInfo(true);
                            }
                        }
                    }
                }
                else
                {
                    // Experience not released yet: a plain icon with only the story release info.
                    AreaAnim.SetInteger("EventFlag", 0);
                    AreaAnim.SetBool("ReleaseLimit", false);
                    AllResetActive();
                    SetStoryReleaseInfo(true);
                }

                loadedCount++;
            }
        }
    }

    /// <summary>
    /// Returns two values for a facility: [0] is the quest id with the highest rare monster rate,
    /// or 0 if none, and [1] is 1 when some unlocked story has a new quest to play. A story counts
    /// as unlocked when its unlock_quest_id is 0 or its record has status 1 or more. Type 1 stories
    /// are scanned first, which only matters for rate ties, where the first one found stays.
    /// </summary>
    private int[] IsSetNewIcon(MapDataModel data)
    {
        int[] active = new int[2];
        List<int> NormalIdList = new List<int>();
        List<int> HardIdList = new List<int>();

        foreach (var story in CacheManager.StoryMasterData[data.type_id.ToString()])
        {
            string questId = story.Value.unlock_quest_id.ToString();
            string difficulty = ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString();

            // && binds tighter than ||, so Data[...] is read only after GetData has found a
            // record.
            if (story.Value.unlock_quest_id == 0 || Singleton<GameDataManager>.Instance.userQuestData.GetData(questId, difficulty) != null &&
                Singleton<GameDataManager>.Instance.userQuestData.Data[difficulty][questId].status >= 1)
            {
                if (story.Value.type == 1)
                {
                    NormalIdList.Add(story.Value.id);
                }
                else
                {
                    HardIdList.Add(story.Value.id);
                }
            }
        }

        foreach (var id in NormalIdList)
        {
            // firstCheck ends as 1 when the scan stops at the first quest without a record and the
            // quest before it had a nonzero status, or there was none. Example: statuses 2, 2,
            // then no record give 1; 2, 0, then no record give 0; if every quest has a record, it
            // ends at 0, 2 or 3 and adds no icon.
            int firstCheck = 3;
            int lastCheck = -1;

            foreach (var quest in CacheManager.QuestMasterData[id.ToString()])
            {
                // The rare monster scan only reaches quests up to the first one without a record.
                if (Singleton<GameDataManager>.Instance.eventData.rareMonsterData.ContainsKey(quest.Value.id))
                {
                    if (active[0] == 0 ||
                        Singleton<GameDataManager>.Instance.eventData.rareMonsterData[quest.Value.id].raremonster_rate >
                        Singleton<GameDataManager>.Instance.eventData.rareMonsterData[active[0]].raremonster_rate)
                    {
                        active[0] = quest.Value.id;
                    }
                }

                if (Singleton<GameDataManager>.Instance.userQuestData.GetData(
                    quest.Value.id.ToString(),
                    ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()) == null)
                {
                    if (lastCheck == 0)
                    {
                        firstCheck = 0;
                    }
                    else
                    {
                        firstCheck = 1;
                    }

                    break;
                }

                if (firstCheck == 3 &&
                    Singleton<GameDataManager>.Instance.userQuestData.GetData(
                        quest.Value.id.ToString(),
                        ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()).status == 1)
                {
                    firstCheck = 2;
                }
                else if (firstCheck != 0)
                {
                    if (Singleton<GameDataManager>.Instance.userQuestData.GetData(
                            quest.Value.id.ToString(),
                            ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()).status == 0)
                    {
                        firstCheck = 0;
                    }
                }

                lastCheck = Singleton<GameDataManager>.Instance.userQuestData.GetData(
                    quest.Value.id.ToString(),
                    ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()).status;
            }

            if (active[1] == 0 && firstCheck == 1)
            {
                active[1] = 1;
            }
        }

        // Same scan for the stories that are not type 1.
        foreach (var id in HardIdList)
        {
            int firstCheck = 3;
            int lastCheck = -1;

            foreach (var quest in CacheManager.QuestMasterData[id.ToString()])
            {
                if (Singleton<GameDataManager>.Instance.eventData.rareMonsterData.ContainsKey(quest.Value.id))
                {
                    if (active[0] == 0 ||
                        Singleton<GameDataManager>.Instance.eventData.rareMonsterData[quest.Value.id].raremonster_rate >
                        Singleton<GameDataManager>.Instance.eventData.rareMonsterData[active[0]].raremonster_rate)
                    {
                        active[0] = quest.Value.id;
                    }
                }

                if (Singleton<GameDataManager>.Instance.userQuestData.GetData(
                    quest.Value.id.ToString(),
                    ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()) == null)
                {
                    if (lastCheck == 0)
                    {
                        firstCheck = 0;
                    }
                    else
                    {
                        firstCheck = 1;
                    }

                    break;
                }

                if (firstCheck == 3 &&
                    Singleton<GameDataManager>.Instance.userQuestData.GetData(
                        quest.Value.id.ToString(),
                        ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()).status == 1)
                {
                    firstCheck = 2;
                }
                else if (firstCheck != 0)
                {
                    if (Singleton<GameDataManager>.Instance.userQuestData.GetData(
                            quest.Value.id.ToString(),
                            ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()).status == 0)
                    {
                        firstCheck = 0;
                    }
                }

                lastCheck = Singleton<GameDataManager>.Instance.userQuestData.GetData(
                    quest.Value.id.ToString(),
                    ((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()).status;
            }

            if (active[1] == 0 && firstCheck == 1)
            {
                active[1] = 1;
            }
        }

        return active;
    }

    /// <summary>
    /// True when some collected event has a multi quest with no user record before its first quest
    /// of status 0; each event's scan stops at that status-0 quest.
    /// </summary>
    private bool IsSetEventNewIcon()
    {
        UserEventMultiQuestData multiQuest = null;

        foreach (var eventId in Singleton<GameDataManager>.Instance.eventData.collectSoloEventData)
        {
            foreach (var quest in CacheManager.EventMultiQuestMasterData[eventId.Value.event_id.ToString()])
            {
                multiQuest = Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(quest.Value.id);
                
                if (multiQuest == null)
                {
                    return true;
                }

                if (multiQuest.status == 0)
                {
                    break;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Hides all five experience info panels. Every setter first calls SetLocationData, so all of
    /// them need RocationInfo to exist.
    /// </summary>
    public void AllResetActive()
    {
        SetLocationData();
        ReleaseInfo.SetActive(false);
        StoryReleaseInfo.SetActive(false);
        TimeLimit.SetActive(false);
        AppearanceInfo.SetActive(false);
        RemainingInfo.SetActive(false);
    }

    public void SetReleaseInfo(bool isActive)
    {
        SetLocationData();
        ReleaseInfo.SetActive(isActive);
    }

    /// <summary>
    /// Also fills the story text from the server config's experience open timing.
    /// </summary>
    public void SetStoryReleaseInfo(bool isActive)
    {
        SetLocationData();
        StoryReleaseInfo.SetActive(isActive);
        StoryValue.text = Singleton<Config>.Instance.serverConfig.experienceOpenTiming;
    }

    /// <summary>
    /// Passes its text to EventTimeManager to show the quest start time; SetRemainingInfo does the
    /// same for the release time.
    /// </summary>
    public void SetTimeLimit(bool isActive)
    {
        SetLocationData();
        TimeLimit.SetActive(isActive);
        EventTimeManager.SetExperienceQuestTime(EventTimeManager.ExperienceSetTimeType.StartTime, TimeText.gameObject, TimeText);
    }

    public void SetAppearanceInfo(bool isActive)
    {
        SetLocationData();
        AppearanceInfo.SetActive(isActive);
    }

    public void SetRemainingInfo(bool isActive)
    {
        SetLocationData();
        RemainingInfo.SetActive(isActive);
        EventTimeManager.SetExperienceQuestTime(EventTimeManager.ExperienceSetTimeType.ReleaseTime, RemainingTimeText.gameObject, RemainingTimeText);
    }

    /// <summary>
    /// Resolves the panels and texts by child name, inactive children included. The search runs
    /// while ReleaseInfo is still null, so once that child is found, later calls reuse the cached
    /// references.
    /// </summary>
    public void SetLocationData()
    {
        Transform[] trs = Singleton<SoloObject>.Instance.RocationInfo.GetComponentsInChildren<Transform>(true);

        if (ReleaseInfo == null)
        {
            foreach (var tr in trs)
            {
                if (tr.name == "ReleaseInfo")
                {
                    ReleaseInfo = tr.gameObject;
                }
                else if (tr.name == "StoryReleaseInfo")
                {
                    StoryReleaseInfo = tr.gameObject;
                }
                else if (tr.name == "TimeLimit")
                {
                    TimeLimit = tr.gameObject;
                }
                else if (tr.name == "AppearanceInfo")
                {
                    AppearanceInfo = tr.gameObject;
                }
                else if (tr.name == "RemainingInfo")
                {
                    RemainingInfo = tr.gameObject;
                }
                else if (tr.name == "StoryValue")
                {
                    StoryValue = tr.GetComponent<Text>();
                }
                else if (tr.name == "TimeText")
                {
                    TimeText = tr.GetComponent<Text>();
                }
                else if (tr.name == "RemainingTimeText")
                {
                    RemainingTimeText = tr.GetComponent<Text>();
                }
            }
        }
    }

    /// <summary>
    /// Reveals a newly opened area with input held. It marks the new icon, pans the World from step
    /// to step of the revealed route at speed 5, showing each step and its line, and ends on the
    /// next facility's icon before zooming to frame it. The final zoom's callback restores input
    /// and clears isOpenArea and isNewRoot, which releases EndZoomCoroutine.
    /// </summary>
    private IEnumerator WorldEffectCoroutine()
    {
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        Singleton<Solo.SoloData>.Instance.ctrlButton.isButton = true;
        Vector3 CurrentPos = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>().localPosition;
        List<GameObject> stepVec = new List<GameObject>();

        // Steps are read by root_no from 1 to Count, so the revealed route's root_no values must
        // run consecutively from 1.
        for(int i = 0; i < RootStepDic.Count; i++)
        {
            stepVec.Add(RootStepDic[i + 1]);
        }

        //移動開始
        yield return new WaitForSeconds(0.25f);
        Singleton<SoloObject>.Instance.NextNewIcon.GetComponent<Animator>().SetInteger("StepFlag", 2);
        yield return new WaitForSeconds(1f);

        // Pairs with the DefaultActiveFlag that init set one lower, so the animator plays the step
        // up to the new route.
        if (isNewRoot)
        {
            WorldEffectAnim.SetInteger("ObjectAnimFlag", DefaultRootId);
        }

        // Count + 1 hops: one per hidden step and a last one to the next facility. The World moves
        // to the negative of a point's parent position, which brings that point to the centre.
        for (int i = 0; i < RootStepDic.Count + 1; i++)
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MapOpen);
            Vector3 NextPos = i ==  RootStepDic.Count ? -NextAreaObj.transform.parent.localPosition : -stepVec[i].transform.parent.localPosition;

            yield return StartCoroutine(MoveStepPos(CurrentPos, NextPos, 5f));
            
            if(i != RootStepDic.Count)
            {
                stepVec[i].SetActive(true);
                stepVec[i].GetComponent<Animator>().SetInteger("StepFlag", 0);
            }else{
                // The last hop adds the next marker on the new facility.
                Singleton<SoloInstance>.Instance.NextIcon(NextAreaObj);
            }

            // Line i is shown with step i, following their shared root_no order.
            if(StepLineList.Count > i)
            {
                StepLineList[i].SetActive(true);
            }

            yield return new WaitForSeconds(0.25f);
            CurrentPos = NextPos;
        }

        yield return new WaitForSeconds(1f);

        //追従クリア
        Vector3 NextAreaPos = NextAreaObj.transform.parent.GetComponent<RectTransform>().localPosition;
        // Same framing as in init, but with a lower limit of 700, and the event and experience
        // cases are not excluded here.
        float x = isAreaClear ? 0 : Mathf.Abs(NextAreaPos.x - CurrentAreaPos.x);
        float y = isAreaClear ? 0 : Mathf.Abs(NextAreaPos.y - CurrentAreaPos.y);
        Vector3 nextPos = isAreaClear ? Vector3.zero : NextAreaPos;
        float limitFocusPosY = 700;

        if (y > limitFocusPosY)
        {
            float difY = y - limitFocusPosY;

            if (CurrentAreaPos.y < nextPos.y)
            {
                nextPos.y += difY;
            }
            else
            {
                nextPos.y -= difY;
            }
        }

        float Distance = Vector3.Distance(nextPos, CurrentAreaPos);
        Vector3 NextPos2 = (nextPos - CurrentAreaPos) / 2;
        NextPos2 = CurrentAreaPos + NextPos2;
        Distance *= 0.01f;

        if (x < y)
        {
            Distance *= y / x;
        }

        // Cleared so that WaitZoomUp animates instead of returning at once.
        Singleton<GameDataManager>.Instance.isFirstViewMap = false;

        // Event or experience productions, when flagged, play before the final zoom.
        if (Singleton<Solo.SoloData>.Instance.isSoloEventProduct)
        {
            yield return StartCoroutine(MoveSoloEvent());
        }
        else if (Singleton<Solo.SoloData>.Instance.isSoloExpProduct)
        {
            yield return StartCoroutine(MoveSoloExp(Vector3.zero));
        }

        StartCoroutine(WaitZoomUp(Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>().localPosition,
            NextPos2, Distance, () =>
            {
                Singleton<GameUIManager>.Instance.isCanSwipe = true;
                Singleton<Solo.SoloData>.Instance.ctrlButton.isButton = false;
                isOpenArea = false;
                isNewRoot = false;
            }));
    }

    //追従ステップ移動
    //追従パネル移動
    private IEnumerator MoveStepPos(Vector3 CurrentPos, Vector3 NextPos, float speed)
    {
        // Pans the World in straight steps of speed units per fixed update until any axis passes
        // the target, then snaps to it. Example: a 500-unit move at speed 5 gives 100 steps of 5
        // units along the line. At least one step is taken before the first check.
        float distance = Vector3.Distance(NextPos, CurrentPos);
        speed = distance / speed;
        Vector3 DisPos = NextPos - CurrentPos;
        Vector3 DisSpeed = new Vector3(DisPos.x / speed, DisPos.y / speed, 0.0f);
        RectTransform rt = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>();
        while (true)
        {
            rt.localPosition += DisSpeed;

            if ((CurrentPos.x < NextPos.x && rt.localPosition.x > NextPos.x)
                || (CurrentPos.x > NextPos.x && rt.localPosition.x < NextPos.x)
                || (CurrentPos.y < NextPos.y && rt.localPosition.y > NextPos.y)
                || (CurrentPos.y > NextPos.y && rt.localPosition.y < NextPos.y))
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }

        rt.localPosition = NextPos;
    }

    /// <summary>
    /// Plays the event unlock. It returns at once when no events are collected; otherwise it pans
    /// to the event icon, releases the banner, sets EventFlag 1, starts the delayed banner and
    /// new-icon reveals, waits 5 seconds, sets EventFlag 2 and hides every banner.
    /// </summary>
    private IEnumerator MoveSoloEvent()
    {
        if (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.Count == 0)
        {
            yield break;
        }

        Vector3 CurrentPos = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>().localPosition;
        Vector3 NextPos = -Singleton<SoloObject>.Instance.SoloEventIcon.transform.parent.localPosition;

        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MapOpen);
        yield return StartCoroutine(MoveStepPos(CurrentPos, NextPos, 10f));

        yield return new WaitForSeconds(0.25f);

        // The loop stops after index 0, so only the first banner gets Release.
        for (int i = 0; i < Singleton<Solo.SoloData>.Instance.BannerAnimator.Count; i++)
        {
            Singleton<Solo.SoloData>.Instance.BannerAnimator[i].SetBool("Release", true);
            break;
        }

        Animator eventAnim = Singleton<SoloObject>.Instance.SoloEventIcon.GetComponent<Animator>();

        eventAnim.SetInteger("EventFlag", 1);
        StartCoroutine("ActiveSoloEventBannerIcon");
        StartCoroutine("ActiveSoloEventNewIcon");

        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobMapUnlock);
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.SoloEventRelease);
        yield return new WaitForSeconds(5.00f);

        eventAnim.SetInteger("EventFlag", 2);

        //バナー消失
        for (int i = 0; i < Singleton<Solo.SoloData>.Instance.BannerAnimator.Count; i++)
        {
            Singleton<Solo.SoloData>.Instance.BannerAnimator[i].gameObject.SetActive(false);
        }

        // When the experience production is also due it runs next, told to return to the original
        // position rather than to the event icon.
        if (Singleton<Solo.SoloData>.Instance.isSoloExpProduct)
        {
            yield return StartCoroutine(MoveSoloExp(CurrentPos));
        }

        // While an area reveal is running, the camera stays put for WorldEffectCoroutine's zoom;
        // otherwise it pans back.
        if (!isOpenArea)
        {
            yield return StartCoroutine(MoveStepPos(NextPos, CurrentPos, 10f));
        }
    }

    /// <summary>
    /// Shows the hidden event new icon 1.25 seconds after the unlock starts, and does nothing if no
    /// new icon was created.
    /// </summary>
    private IEnumerator ActiveSoloEventNewIcon()
    {
        if (Singleton<SoloObject>.Instance.SoloEventNewIcon == null)
        {
            yield break;
        }

        yield return new WaitForSeconds(1.25f);

        Singleton<SoloObject>.Instance.SoloEventNewIcon.SetActive(true);
    }

    /// <summary>
    /// After 1 second it shows the banner page icon and the banner, and calls NotActive when more
    /// than one event is collected.
    /// </summary>
    private IEnumerator ActiveSoloEventBannerIcon()
    {
        yield return new WaitForSeconds(1f);

        Singleton<Solo.SoloData>.Instance.CtrlBanner.ActivePageIcon(true);
        Singleton<Solo.SoloData>.Instance.CtrlBanner.ActiveBanner(true);

        if (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.Count > 1)
        {
            Singleton<Solo.SoloData>.Instance.CtrlBanner.NotActive(true);
        }
    }

    /// <summary>
    /// Pans to the experience icon and plays FirstOpenSoloExpProduction. Unless an area reveal is
    /// running, it then pans back to the start, or to pos when pos is not zero.
    /// </summary>
    private IEnumerator MoveSoloExp(Vector3 pos)
    {
        Vector3 CurrentPos = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>().localPosition;
        Vector3 NextPos = -Singleton<SoloObject>.Instance.SoloExpIcon.transform.parent.localPosition;

        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MapOpen);
        yield return StartCoroutine(MoveStepPos(CurrentPos, NextPos, 10f));

        yield return new WaitForSeconds(0.25f);

        yield return StartCoroutine(FirstOpenSoloExpProduction());

        if (!isOpenArea)
        {
            yield return StartCoroutine(MoveStepPos(NextPos, pos == Vector3.zero ? CurrentPos : pos, 10f));
        }
    }

    /// <summary>
    /// Started by name so StopSoloExpProductAction can stop it, since StopCoroutine with a string
    /// only stops coroutines started by that name.
    /// </summary>
    public void SetSoloExpProductAction()
    {
        StartCoroutine("SetSoloExpProductActionCoroutine");
    }

    public void StopSoloExpProductAction()
    {
        StopCoroutine("SetSoloExpProductActionCoroutine");
    }

    /// <summary>
    /// Blocks swiping, the back button and touches while the camera returns, then restores them in
    /// SetReturnCamera's callback.
    /// </summary>
    public void SetSoloExpCancelAction()
    {
        Singleton<SoloManager>.Instance.CreateCollider();
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<Solo.SoloData>.Instance.ctrlButton.SetReturnCamera(() =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Singleton<GameUIManager>.Instance.isCanSwipe = true;
            Singleton<SoloManager>.Instance.DestroyCollider();
        });
    }

    private IEnumerator SetSoloExpProductActionCoroutine()
    {
        yield return StartCoroutine(OpenSoloExpProduction());
    }

    /// <summary>
    /// Replays the experience unlock on the icon: EventFlag 1, then after 1 second the appearance
    /// panel, plus the time limit when ticket time applies and it is not ticket-count only, then
    /// after another second EventFlag 2 with ReleaseLimit on.
    /// </summary>
    private IEnumerator OpenSoloExpProduction()
    {
        Animator eventAnim = Singleton<SoloObject>.Instance.SoloExpIcon.GetComponent<Animator>();
        eventAnim.SetInteger("EventFlag", 1);
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MapOpen);
        yield return new WaitForSeconds(1.00f);

        AllResetActive();
        SetAppearanceInfo(true);

        if (EventTimeManager.CheckExperienceQuestTicketTime() && !EventTimeManager.CheckExperienceQuestTicketNumOnly())
        {
            SetTimeLimit(true);
        }

        yield return new WaitForSeconds(1.00f);

        eventAnim.SetInteger("EventFlag", 2);
        eventAnim.SetBool("ReleaseLimit", true);
    }

    /// <summary>
    /// First-time unlock on the icon over 5 seconds: EventFlag 1 with ReleaseLimit off, the
    /// appearance panel after 1 second, two sounds, then EventFlag 2 with ReleaseLimit on.
    /// </summary>
    private IEnumerator FirstOpenSoloExpProduction()
    {
        Animator eventAnim = Singleton<SoloObject>.Instance.SoloExpIcon.GetComponent<Animator>();
        eventAnim.SetInteger("EventFlag", 1);
        eventAnim.SetBool("ReleaseLimit", false);

        yield return new WaitForSeconds(1.00f);

        AllResetActive();
        SetAppearanceInfo(true);

        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobMapUnlock);
        yield return new WaitForSeconds(0.25f);

        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.SoloEventRelease);
        yield return new WaitForSeconds(3.75f);

        eventAnim.SetInteger("EventFlag", 2);
        eventAnim.SetBool("ReleaseLimit", true);
    }

    /// <summary>
    /// Shows the hard-mode release effect with input blocked and switches the degree display to the
    /// current difficulty. It then opens a hint popup with group 9999 and waits until that popup is
    /// destroyed before re-enabling the back button.
    /// </summary>
    private IEnumerator SetHardProduction()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        Singleton<SoloManager>.Instance.CreateCollider();

        yield return new WaitForSeconds(0.25f);
        Singleton<Solo.SoloData>.Instance.ctrlButton.HardReleaseObject.SetActive(true);
        yield return new WaitForSeconds(0.8f);

        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobMapUnlock);
        yield return new WaitForSeconds(0.2f);

        if(Singleton<Solo.SoloData>.Instance.Difficulty == Solo.SoloData.DIFFICULTY.HARD)
        {
            Singleton<Solo.SoloData>.Instance.ctrlButton.DegreeHard.SetActive(true);
            Singleton<Solo.SoloData>.Instance.ctrlButton.DegreeNormal.SetActive(false);
        }
        else
        {
            Singleton<Solo.SoloData>.Instance.ctrlButton.DegreeNormal.SetActive(true);
            Singleton<Solo.SoloData>.Instance.ctrlButton.DegreeHard.SetActive(false);
        }

        yield return new WaitForSeconds(1.5f);

        GameObject obj = Singleton<SoloInstance>.Instance.InstanceHintPopup();
        obj.GetComponent<HintController>().GroupId = 9999;

        // Unity's overloaded null check becomes true once the popup object is destroyed, which
        // ends the wait.
        while (obj != null)
        {
            yield return 0;
        }

        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Same pattern for a new area: shows the right button and the story release effect, then waits
    /// until the new-area guide is destroyed.
    /// </summary>
    private IEnumerator SetNewAreaProduction()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        Singleton<SoloManager>.Instance.CreateCollider();

        yield return new WaitForSeconds(0.25f);
        Singleton<Solo.SoloData>.Instance.ctrlButton.RightButton.gameObject.SetActive(true);
        Singleton<Solo.SoloData>.Instance.ctrlButton.StoryReleaseEff.SetActive(true);

        yield return new WaitForSeconds(0.25f);

        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobMapUnlock);
        yield return new WaitForSeconds(0.2f);

        GameObject obj = Singleton<SoloInstance>.Instance.InstanceTutorialGuide();
        Singleton<SoloObject>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.NEW_AREA, null);
        
        while (obj != null)
        {
            yield return 0;
        }

        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    //初回開始位置マップセット
    public void FocusFirstPosition(Transform PosTr)
    {
        // Keeps the unclamped point in CurrentAreaPos for the framing math, then clamps it to
        // ±widthLimit and ±heightLimit before placing the World. Example: with widthLimit 1000, an
        // x of 1300 is placed as 1000.
        RectTransform rt = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>();
        Vector3 pos = new Vector3(PosTr.localPosition.x, PosTr.localPosition.y, 0);
        CurrentAreaPos = pos;

        if (pos.x >= Singleton<Solo.SoloData>.Instance.widthLimit)
        {
            pos.x = Singleton<Solo.SoloData>.Instance.widthLimit;
        }
        else if (pos.x <= -Singleton<Solo.SoloData>.Instance.widthLimit)
        {
            pos.x = -Singleton<Solo.SoloData>.Instance.widthLimit;
        }

        if (pos.y >= Singleton<Solo.SoloData>.Instance.heightLimit)
        {
            pos.y = Singleton<Solo.SoloData>.Instance.heightLimit;
        }
        else if (pos.y <= -Singleton<Solo.SoloData>.Instance.heightLimit)
        {
            pos.y = -Singleton<Solo.SoloData>.Instance.heightLimit;
        }

        //消さないで
        if (Singleton<GameDataManager>.Instance.isFirstViewMap || Singleton<Solo.SoloData>.Instance.isChangeDifficulty || Singleton<Solo.SoloData>.Instance.isChangeWorld)
        {
            rt.localPosition = -pos;
        }
        else
        {
            rt.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Jumps straight to the framing. The zoom is clamped between MaxCameraInSize and
    /// MaxCameraOutSize, the World position is clamped so the view stays inside the map, and
    /// CurrentCameraSize is updated so later zooms start from it.
    /// </summary>
    private void SetFirstView(Vector3 FocusPos, float Distance)
    {
        float zoom = Distance;
        
        if (zoom >= Singleton<Solo.SoloData>.Instance.MaxCameraOutSize)
        {
            zoom = Singleton<Solo.SoloData>.Instance.MaxCameraOutSize;
        }
        else if (zoom <= Singleton<Solo.SoloData>.Instance.MaxCameraInSize)
        {
            zoom = Singleton<Solo.SoloData>.Instance.MaxCameraInSize;
        }

        // Half the map minus half the visible extent at this zoom; the height uses a fixed 640.
        // Example: MapHeight 3584 at zoom 5 gives 1792 − 320 = 1472. MapWidth / 2 is integer
        // division.
        float width = Singleton<Solo.SoloData>.Instance.MapWidth / 2 - Singleton<Solo.SoloData>.Instance.DispWidth * zoom / 5f / 2f;
        float height = Singleton<Solo.SoloData>.Instance.MapHeight / 2 - 640 * zoom / 5f / 2f;
        Vector3 currentPos = -FocusPos;

        if (currentPos.x >= width)
        {
            currentPos = new Vector3(width, currentPos.y, 0);
        }
        else if (currentPos.x <= -width)
        {
            currentPos = new Vector3(-width, currentPos.y, 0);
        }

        if (currentPos.y >= height)
        {
            currentPos = new Vector3(currentPos.x, height, 0);
        }
        else if (currentPos.y <= -height)
        {
            currentPos = new Vector3(currentPos.x, -height, 0);
        }

        Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>().localPosition = new Vector3(currentPos.x, currentPos.y, 0);
        Singleton<Solo.SoloData>.Instance.BgCamera.orthographicSize = zoom;
        Singleton<Solo.SoloData>.Instance.CurrentCameraSize = Singleton<Solo.SoloData>.Instance.BgCamera.orthographicSize;
    }

    /// <summary>
    /// Animates the World position and camera size over 1 second with ease-in-out, both clamped as
    /// in SetFirstView, then snaps to the end values, sets isFirstViewMap to true and runs action.
    /// If isFirstViewMap is already true, it runs action at once and animates nothing.
    /// </summary>
    private IEnumerator WaitZoomUp(Vector3 CurrentAreaPos, Vector3 FocusPos, float Distance, Action action, bool isPullUp = true)
    {
        if (Singleton<GameDataManager>.Instance.isFirstViewMap)
        {
            if (action != null)
            {
                action();
            }

            yield break;
        }

        Singleton<SoloManager>.Instance.CreateCollider();
        Singleton<Solo.SoloData>.Instance.isSlip = false;
        Singleton<Solo.SoloData>.Instance.ctrlButton.isButton = true;

        float moveTime = 1.0f;
        float zoom = Distance;
        if (zoom >= Singleton<Solo.SoloData>.Instance.MaxCameraOutSize)
        {
            zoom = Singleton<Solo.SoloData>.Instance.MaxCameraOutSize;
        }
        else if (zoom <= Singleton<Solo.SoloData>.Instance.MaxCameraInSize)
        {
            zoom = Singleton<Solo.SoloData>.Instance.MaxCameraInSize;
        }

        float width = Singleton<Solo.SoloData>.Instance.MapWidth / 2 - Singleton<Solo.SoloData>.Instance.DispWidth * zoom / 5f / 2f;
        float height = Singleton<Solo.SoloData>.Instance.MapHeight / 2 - 640 * zoom / 5f / 2f;
        Vector3 mPos = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>().localPosition;
        Vector3 currentPos = -FocusPos;

        if (currentPos.x >= width)
        {
            currentPos = new Vector3(width,currentPos.y,0);
        }
        else if (currentPos.x <= -width)
        {
            currentPos = new Vector3(-width,currentPos.y,0);
        }

        if (currentPos.y >= height)
        {
            currentPos = new Vector3(currentPos.x, height,0);
        }
        else if (currentPos.y <= -height)
        {
            currentPos = new Vector3(currentPos.x, -height, 0);
        }
        Vector3 disPos = currentPos - mPos;
        RectTransform rt = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>();

        float time = 0.0f;

        while (true)
        {
            time += Time.deltaTime;
            if (time >= moveTime)
            {
                break;
            }

            // The position starts from the CurrentAreaPos parameter, not from the World's present
            // position, while the overshoot checks below use the direction from the present
            // position.
            rt.localPosition = new Vector3(GetFloatInterpolation(time, moveTime, CurrentAreaPos.x, currentPos.x, 3),
                                                GetFloatInterpolation(time, moveTime, CurrentAreaPos.y, currentPos.y, 3), 0);
            Singleton<Solo.SoloData>.Instance.BgCamera.orthographicSize = GetFloatInterpolation(time,moveTime,Singleton<Solo.SoloData>.Instance.CurrentCameraSize,zoom,3);

            // With isPullUp true, the size is kept from going above the target; with false, it is
            // kept from going below it.
            if ((Singleton<Solo.SoloData>.Instance.BgCamera.orthographicSize < zoom && !isPullUp) ||
                (Singleton<Solo.SoloData>.Instance.BgCamera.orthographicSize > zoom && isPullUp))
            {
                Singleton<Solo.SoloData>.Instance.BgCamera.orthographicSize = zoom;
            }

            if ((rt.localPosition.x > currentPos.x && disPos.x > 0f) || (rt.localPosition.x < currentPos.x && disPos.x < 0f))
            {
                rt.localPosition = new Vector3(currentPos.x, rt.localPosition.y, 0);
            }
         
            if ((rt.localPosition.y > currentPos.y && disPos.y > 0f) || (rt.localPosition.y < currentPos.y && disPos.y < 0f))
            {
                rt.localPosition = new Vector3(rt.localPosition.x, currentPos.y, 0);
            }

            yield return new WaitForFixedUpdate();
        }

        Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>().localPosition = new Vector3(currentPos.x, currentPos.y, 0);
        Singleton<Solo.SoloData>.Instance.BgCamera.orthographicSize = zoom;
        Singleton<Solo.SoloData>.Instance.CurrentCameraSize = Singleton<Solo.SoloData>.Instance.BgCamera.orthographicSize;

        // One frame passes before the collider is removed and the buttons are re-enabled.
        yield return 0;
        Singleton<SoloManager>.Instance.DestroyCollider();
        Singleton<Solo.SoloData>.Instance.ctrlButton.isButton = false;
        Singleton<GameDataManager>.Instance.isFirstViewMap = true;

        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Blends A to B by elapsedTime / endTime, clamped to 0..1, through a curve chosen by easeType:
    /// 0 is linear, 1 ease-out, 2 ease-in, and any other value smoothstep. Example: at half time
    /// from 0 to 10 these give 5, 7.5, 2.5 and 5.
    /// </summary>
    public float GetFloatInterpolation(float elapsedTime, float endTime, float A, float B, int easeType)
    {
        float f = elapsedTime / endTime;

        if (f > 1.0f)
        {
            f = 1.0f;
        }
        else if (f < 0.0f)
        {
            f = 0.0f;
        }

        float t;

        if (easeType == 0)
        {
            t = f; // 線形
        }
        else if (easeType == 1)
        {
            // easeOut
            t = 2.0f * f - f * f;
        }
        else if (easeType == 2)
        {
            // easeIn
            t = f * f;
        }
        else
        {
            // easeIn-out
            t = f * f * (3.0f - 2.0f * f);
        }

        return A * (1.0f - t) + B * t;
    }

    /// <summary>
    /// ライン用にディクショナリーに登録
    /// </summary>
    /// <param name="rootId"></param>
    /// <param name="rootNo"></param>
    /// <param name="root_start_id"></param>
    /// <param name="obj"></param>
    private void AddLineDictionary(int rootId, int rootNo, int root_start_id, GameObject obj)
    {
        // Entries are grouped by route and keyed by root_no. Adding the same root_no twice for one
        // route throws, because Dictionary.Add rejects duplicate keys.
        LineData data = new LineData();
        data.root_start_id = root_start_id;
        data.line_obj = obj;
        data.root_no = rootNo;
            
        if (LineDic.ContainsKey(rootId))
        {
            LineDic[rootId].Add(rootNo, data);
        }
        else
        {
            Dictionary<int, LineData> dic = new Dictionary<int, LineData>();
            dic.Add(rootNo, data);
            LineDic.Add(rootId, dic);
        }
    }

    /// <summary>
    /// Places a line prefab at the midpoint, rotated to the Atan2 angle in degrees and made 30
    /// units longer than the gap. Example: (0,0) to (300,400) gives centre (150,200), an angle of
    /// about 53.13° and a width of 530.
    /// </summary>
    private GameObject MakeLine(Vector3 pos1, Vector3 pos2)
    {
        Vector3 dP = pos2 - pos1;

        Vector3 center = pos1 + (dP / 2);
        float angle = Mathf.Atan2(pos2.y - pos1.y, pos2.x - pos1.x) * 180 / Mathf.PI;

        GameObject obj = Instantiate(Singleton<SoloObject>.Instance.SoloLinePre);
        obj.transform.SetParent(Singleton<SoloObject>.Instance.LineObj.transform);
        obj.transform.localEulerAngles = new Vector3(0, 0, angle);
        obj.transform.localScale = Vector3.one;
        RectTransform ot = obj.GetComponent<RectTransform>();
        ot.localPosition = center;
        Vector2 s = ot.sizeDelta;
        s.x = Mathf.Sqrt(dP.x * dP.x + dP.y * dP.y) + 30f;
        ot.sizeDelta = s;

        return obj;
    }

    /// <summary>
    /// Orders line entries by ascending root_no for List.Sort.
    /// </summary>
    private int SortRootNo(LineData a, LineData b)
    {
        return a.root_no - b.root_no;
    }

    /// <summary>
    /// Shows a tutorial image popup. Closing it by its button or by the back key releases the
    /// adventure wait and sets SetStart as the next PlayAction. The button accepts only the first
    /// click made with fewer than two touches and Escape not held, and only the button path also
    /// removes the last back-button event.
    /// </summary>
    private void Tutorial01Action()
    {
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        Singleton<SoloManager>.Instance.CreateCollider();
        GameObject obj = Instantiate(Singleton<SoloObject>.Instance.TutorialImagePopup);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        PopupObjects com = obj.GetComponent<PopupObjects>();
        com.detailText.text = "チュートリアルの最後に\n新たな仲間が待ってるよ！";
        com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
                Destroy(obj);
                obj = null;
                Singleton<AdventureController>.Instance.ctrlData.PlayAction = SetStart;
            });
            
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
                    Destroy(obj);
                    obj = null;
                    Singleton<AdventureController>.Instance.ctrlData.PlayAction = SetStart;
                });

            }, null);

        obj.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/Tutorial/it0001_tex", LoadingController.LOAD_UI_SIZE.L64x64);
    }

    /// <summary>
    /// Releases the adventure wait and makes the unit-button tutorial the adventure's next action;
    /// ArtifactOpenAction does the same.
    /// </summary>
    private void Tutorial02Action()
    {
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        Singleton<SoloManager>.Instance.CreateCollider();
        Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
        Singleton<AdventureController>.Instance.ctrlData.PlayAction = TutorialUnitAction;
    }

    /// <summary>
    /// Shows the home tutorial popup; closing it by its button or by the back key leads to
    /// TutorialHomeAction.
    /// </summary>
    private void Tutorial03Action()
    {
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        GameObject obj = Instantiate(Singleton<SoloObject>.Instance.TutorialPopupPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        PopupObjects com = obj.GetComponent<PopupObjects>();
        com.detailText.text = "ロランたちの拠点が解放されました。\n「ホーム」ボタンからホームへ行ってみましょう。";
        com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(obj);
                obj = null;
                TutorialHomeAction();
            });

        });

        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(obj);
                    obj = null;
                    TutorialHomeAction();
                });

            }, null);
    }

    /// <summary>
    /// Releases the adventure wait and makes the route-step guide the adventure's next action.
    /// </summary>
    private void RootOpenAction()
    {
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        Singleton<SoloManager>.Instance.CreateCollider();
        Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
        Singleton<AdventureController>.Instance.ctrlData.PlayAction = TutorialRootOprenAction;
    }

    private void ArtifactOpenAction()
    {
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        Singleton<SoloManager>.Instance.CreateCollider();
        Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
        Singleton<AdventureController>.Instance.ctrlData.PlayAction = TutorialUnitAction;
    }

    /// <summary>
    /// Clones the footer home button onto a tutorial background at the same screen position, forces
    /// its images to opaque white and adds a pointer 72 units above it. A click saves the MYPAGE_1
    /// tutorial step, calls sendLtvWithParameter and changes to the Mypage scene, destroying the
    /// background afterwards.
    /// </summary>
    private void TutorialHomeAction()
    {
        GameObject tBG = Singleton<SoloInstance>.Instance.InstanceTutoBackGround();
        GameObject obj = Instantiate(SingletonMonoBehaviour<FooderController>.Instance.homeButton.gameObject);
        obj.transform.SetParent(tBG.transform);
        RectTransform rt = obj.GetComponent<RectTransform>();
        rt.position = SingletonMonoBehaviour<FooderController>.Instance.homeButton.GetComponent<RectTransform>().position;
        rt.localScale = Vector3.one;

        Transform[] trs = obj.GetComponentsInChildren<Transform>();
        foreach (var tr in trs)
        {
            Image image = tr.GetComponent<Image>();
            {
                if (image != null)
                {
                    image.color = new Color(1f, 1f, 1f, 1f);
                }
            }
        }

        GameObject tIcon = Instantiate(Singleton<SoloObject>.Instance.TutorialNextPre);
        tIcon.transform.SetParent(obj.transform);
        RectTransform tRT = tIcon.GetComponent<RectTransform>();
        tRT.localScale = Vector3.one;
        tRT.localPosition = new Vector3(0, 72, 0);

        Button button = obj.GetComponent<Button>();
        button.interactable = true;

        // First().Repeat() subscribes again after each click, so every click goes through this
        // handler.
        button.OnClickAsObservable().First().Repeat().Subscribe(_ =>
        {
            Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.MYPAGE_1, () => 
            {
                FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "16");
                SingletonMonoBehaviour<FooderController>.Instance.ChangeScene(button, SCENE_NAME.Mypage, () =>
                {
                    Destroy(tBG);
                    tBG = null;
                    SingletonMonoBehaviour<FooderController>.Instance.EnableButtons();
                });
            });
        });
    }

    /// <summary>
    /// Same highlighted clone, here for the unit button. At tutorial stage 23 a click sets stage
    /// 24, saves the LVUP step and changes to the unit scene; otherwise it saves the artifact
    /// tutorial as 2 and changes to the same scene.
    /// </summary>
    private void TutorialUnitAction()
    {
        GameObject tBG = Singleton<SoloInstance>.Instance.InstanceTutoBackGround();
        GameObject obj = Instantiate(SingletonMonoBehaviour<FooderController>.Instance.unitButton.gameObject);
        obj.transform.SetParent(tBG.transform);
        RectTransform rt = obj.GetComponent<RectTransform>();
        rt.position = SingletonMonoBehaviour<FooderController>.Instance.unitButton.GetComponent<RectTransform>().position;
        rt.localScale = Vector3.one;

        Transform[] trs = obj.GetComponentsInChildren<Transform>();
        foreach (var tr in trs)
        {
            Image image = tr.GetComponent<Image>();
            {
                if (image != null)
                {
                    image.color = new Color(1f, 1f, 1f, 1f);
                }
            }
        }

        GameObject tIcon = Singleton<SoloInstance>.Instance.InstanceTutorialCursol(2);
        tIcon.transform.SetParent(obj.transform);
        RectTransform tRT = tIcon.GetComponent<RectTransform>();
        tRT.localScale = Vector3.one;
        tRT.localPosition = new Vector3(0, 72, 0);

        Button button = obj.GetComponent<Button>();

        button.interactable = true;

        button.OnClickAsObservable().First().Repeat().Subscribe(_ =>
        {
            if (Singleton<GameDataManager>.Instance.userData.Tutorial == 23)
            {
                Singleton<TutorialManager>.Instance.SetNum(24);
                Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.LVUP, () =>
                {
                    FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "9");
                    SingletonMonoBehaviour<FooderController>.Instance.ChangeScene(button, SCENE_NAME.UnitV2, () =>
                    {
                        Destroy(tBG);
                        tBG = null;
                        SingletonMonoBehaviour<FooderController>.Instance.EnableButtons();
                    });
                });
            }
            else
            {
                Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ARTIFACT, 2, () => 
                {
                    SingletonMonoBehaviour<FooderController>.Instance.ChangeScene(button, SCENE_NAME.UnitV2, () =>
                    {
                        Destroy(tBG);
                        tBG = null;
                        SingletonMonoBehaviour<FooderController>.Instance.EnableButtons();
                    });
                });
            }
        });
    }

    /// <summary>
    /// Opens the route-step tutorial guide.
    /// </summary>
    private void TutorialRootOprenAction()
    {
        Singleton<SoloInstance>.Instance.InstanceTutorialGuide();
        Singleton<SoloObject>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.ROOT_STEP, null);
    }
}
