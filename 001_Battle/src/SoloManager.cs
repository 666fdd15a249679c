/*
 * Builds and drives the solo map screen. Start resets SoloData.isStartLoad and sets the unlock
 * flags through AwakeInit. It then fetches the solo list and sends one production request per flag
 * that is set, and only after that starts init. init creates the UI from the SoloPre prefab and
 * restores the saved search settings. It then waits for the unit background, and SetWorld loads
 * the area map through SoloAssetBundleController. Most state lives in the SoloData and SoloObject
 * singletons, which these methods fill step by step, so later steps read what earlier ones stored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Solo;
using System.Collections.Generic;

public class SoloManager : Singleton<SoloManager>
{
    /// <summary>
    /// When set, Start first runs GameManager.DebugStart to completion and marks the current scene
    /// as Solo before any request is sent.
    /// </summary>
    public bool isStart;
    public bool isStory;

    /// <summary>
    /// Each request runs the same way: show a small Connect loading window, call Download, poll
    /// IsDone once per frame, and close the window only when Error is null. The four production
    /// requests run only for flags that AwakeInit has just computed, so AwakeInit must come first.
    /// init is started and not awaited, so Start ends while the map is still loading.
    /// </summary>
    private IEnumerator Start()
    {
        // isStartLoad is cleared here so the wait on it inside init's event-scenario branch lasts
        // until other code sets it again.
        Singleton<SoloData>.Instance.isStartLoad = false;

        AwakeInit();

        if (isStart)
        {
            yield return StartCoroutine(GMSingleton<GameManager>.Instance.DebugStart());
            Singleton<GameSceneManager>.Instance.nowSceneName = SCENE_NAME.Solo;
        }

        // The solo list request sends no parameters. Its response is not read here; only its error
        // state decides whether the loading window is closed.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/event/solo/list", null, true, true))
        {
            while (!data.IsDone)
            {
                yield return 0;
            }
            if (data.Error == null)
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        // The event and experience production requests always send val "1". The hard and area
        // requests instead send a world id as val.
        if (Singleton<SoloData>.Instance.isSoloEventProduct)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("val", "1");
            using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/solo_event_production/set", param, true, true))
            {
                while (!data.IsDone)
                {
                    yield return 0;
                }
                if (data.Error == null)
                {
                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                }
            }
        }

        if (Singleton<SoloData>.Instance.isSoloExpProduct)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("val", "1");
            using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/experience_production/set", param, true, true))
            {
                while (!data.IsDone)
                {
                    yield return 0;
                }
                if (data.Error == null)
                {
                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                }
            }
        }

        if (Singleton<SoloData>.Instance.isHardProduct)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            Dictionary<string, string> param = new Dictionary<string, string>();
            // The hard request sends CurrentWorldId, which is the same world AwakeInit used to
            // test hard unlocking.
            param.Add("val", Singleton<GameDataManager>.Instance.userData.CurrentWorldId.ToString());
            using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/hard_production_area/set", param, true, true))
            {
                while (!data.IsDone)
                {
                    yield return 0;
                }
                if (data.Error == null)
                {
                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                }
            }
        }

        if (Singleton<SoloData>.Instance.isAreaProduction)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            Dictionary<string, string> param = new Dictionary<string, string>();
            // The area request sends LastWorldId, the value AwakeInit compared with
            // releaseAreaProduction.
            param.Add("val", Singleton<GameDataManager>.Instance.userData.LastWorldId.ToString());
            using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/area_production/set", param, true, true))
            {
                while (!data.IsDone)
                {
                    yield return 0;
                }
                if (data.Error == null)
                {
                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                }
            }
        }

        // This Load-type window stays open when Start ends. SetWorld opens another one later.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

        yield return 0;

        // init runs as its own coroutine, so nothing after this line waits for the map to finish
        // loading.
        StartCoroutine(init());

        yield return 0;
    }

    /// <summary>
    /// 起動時初期設定
    /// </summary>
    private void AwakeInit()
    {
        // The camera starts zoomed out farther when isFirstViewMap is false. For example,
        // MaxCameraOutSize 10 and ZoomMaxLimit 2 give an orthographic size of 12, and 10
        // otherwise.
        if (Singleton<GameDataManager>.Instance.isFirstViewMap == false)
        {
            Singleton<SoloData>.Instance.CurrentCameraSize = Singleton<SoloData>.Instance.MaxCameraOutSize + Singleton<SoloData>.Instance.ZoomMaxLimit;
        }
        else
        {
            Singleton<SoloData>.Instance.CurrentCameraSize = Singleton<SoloData>.Instance.MaxCameraOutSize;
        }

        Singleton<SoloData>.Instance.BgCamera.orthographicSize = Singleton<SoloData>.Instance.CurrentCameraSize;

        // A production flag is true only when the feature is released, its production has not been
        // marked released, and the server or event data allows it.
        if ((Singleton<GameDataManager>.Instance.userData.isReleaseSoloEvent) &&
            (!Singleton<GameDataManager>.Instance.userData.isReleaseSoloEventProduction) &&
            (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData != null)
            )
        {
            Singleton<SoloData>.Instance.isSoloEventProduct = true;
        }
        else
        {
            Singleton<SoloData>.Instance.isSoloEventProduct = false;
        }

        if ((Singleton<GameDataManager>.Instance.userData.isReleaseExperience) &&
            (!Singleton<GameDataManager>.Instance.userData.isReleaseExperienceProduction) &&
            (Singleton<Config>.Instance.serverConfig.isExperienceFlag == true)
            )
        {
            Singleton<SoloData>.Instance.isSoloExpProduct = true;
        }
        else
        {
            Singleton<SoloData>.Instance.isSoloExpProduct = false;
        }

        // The && chain short-circuits, so unlockHardAreaFlag is indexed by CurrentWorldId only
        // after the first three conditions hold.
        if ((Singleton<GameDataManager>.Instance.userData.GetReleaseHard(Singleton<GameDataManager>.Instance.userData.CurrentWorldId)) &&
            (!Singleton<GameDataManager>.Instance.userData.GetReleaseHardProduction(Singleton<GameDataManager>.Instance.userData.CurrentWorldId)) &&
            (Singleton<Config>.Instance.serverConfig.isUnlockHardFlag == true) &&
            (Singleton<Config>.Instance.serverConfig.unlockHardAreaFlag[Singleton<GameDataManager>.Instance.userData.CurrentWorldId] == true)
            )
        {
            Singleton<SoloData>.Instance.isHardProduct = true;
        }
        else
        {
            Singleton<SoloData>.Instance.isHardProduct = false;
        }

        // This flag is only ever set to true here, never cleared. When LastWorldId does not exceed
        // releaseAreaProduction, it keeps whatever value SoloData already held.
        if (Singleton<GameDataManager>.Instance.userData.LastWorldId > Singleton<GameDataManager>.Instance.userData.releaseAreaProduction)
        {
            Singleton<SoloData>.Instance.isAreaProduction = true;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <returns>The init.</returns>
    private IEnumerator init()
    {
        // Clearing isUnitBgLoad first means that the wait loop below is held only by LoadUnitBg
        // setting the flag.
        Singleton<SoloData>.Instance.isUnitBgLoad = false;
        Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Solo);

        //初回設定
        SetSoloEventBanner();
        // SetSoloEventBanner must run before CreateSolo, because CreateSolo chooses between
        // CtrlBanner.Init and DisableBanner from the MaxBannerCount it fills.
        CreateSolo();
        Singleton<SoloData>.Instance.AreaDic = new Dictionary<int, GameObject>();

        // The search settings below are read from PlayerPrefs under keys made of the user Id
        // followed by a fixed name, so each user keeps their own. Defaults when a key is missing:
        // the user's CurrentDifficulty, STORY, ALL, level 0 and the text "----".
        Singleton<SoloData>.Instance.mode = SoloData.MODE.TOP;

        //難易度情報の取得
        Singleton<SoloData>.Instance.Difficulty = PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchDifficulty") ? (SoloData.DIFFICULTY)PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchDifficulty") : (SoloData.DIFFICULTY)Singleton<GameDataManager>.Instance.userData.CurrentDifficulty;
        //検索地点
        Singleton<SoloData>.Instance.SarchStory = PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchStory") ? (SoloData.SARCH_STORY)PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchStory") : SoloData.SARCH_STORY.STORY;
        //クリア可不可
        Singleton<SoloData>.Instance.SarchClear = PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchClear") ? (SoloData.SARCH_CLEAR)PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchClear") : SoloData.SARCH_CLEAR.ALL;
        //Lv条件
        Singleton<SoloData>.Instance.SarchLv = PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchLv") ? PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchLv") : 0;
        //名称検索
        Singleton<SoloData>.Instance.SarchText = PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchText") ? PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.userData.Id + "SoloSarchText") : "----";
        Singleton<SoloData>.Instance.isList = false;


        // These ids come from UserDataController, not from GameDataManager.userData, which
        // AwakeInit and the production requests used.
        Singleton<SoloData>.Instance.CurrentAreaId = Singleton<UserDataController>.Instance.CurrentWorldId;
        Singleton<SoloData>.Instance.LastAreaId = Singleton<UserDataController>.Instance.LastWorldId;

        Singleton<SoloData>.Instance.LoadHintData();
        Singleton<SoloData>.Instance.LoadBattleHintData();
        Singleton<SoloData>.Instance.LoadExpHintData();

        // LoadUnitBg sets isUnitBgLoad to true before its first yield, so this wait loop sees the
        // flag set. It clears the flag when the load hands back its result, texture or not.
        StartCoroutine(LoadUnitBg());
        while (Singleton<SoloData>.Instance.isUnitBgLoad)
        {
            yield return 0;
        }

        // The event branch runs only when an event scenario is pending and its id is among the
        // collected solo events. It switches the area to the event's area before building the map.
        if ((Singleton<GameDataManager>.Instance.SoloEventData.isSoloEventAdv) && Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.ContainsKey(Singleton<GameDataManager>.Instance.SoloEventData.currentEventId))
        {
            Singleton<SoloData>.Instance.CurrentAreaId = Singleton<GameDataManager>.Instance.SoloEventData.currentAreaId;
            SetWorld();
            Singleton<SoloData>.Instance.ctrlButton.InitButtonController();

            // The scenario is set only after isStartLoad has been set again elsewhere, since Start
            // cleared it.
            while (!Singleton<SoloData>.Instance.isStartLoad)
            {
                yield return 0;
            }

            Singleton<SoloQuickScenarioController>.Instance.SetEventScenario(Singleton<GameDataManager>.Instance.SoloEventData.currentEventId);

            // This waits until the scenario clears isSoloEventAdv, then plays the in/out animation
            // and waits for the scene fade to finish before enabling swipe.
            while (Singleton<GameDataManager>.Instance.SoloEventData.isSoloEventAdv)
            {
                yield return 0;
            }

            Singleton<GameSceneManager>.Instance.PlayIOAnim(true);
            while (Singleton<GameUIManager>.Instance.isSceneFadeing)
            {
                yield return 0;
            }
            Singleton<GameUIManager>.Instance.isCanSwipe = true;

            // This removes any full-screen collider made by CreateCollider, which may not exist;
            // DestroyCollider does nothing in that case.
            Singleton<SoloManager>.Instance.DestroyCollider();
        }
        else
        {
            // The pending-scenario flag is cleared even when its event id is not among the
            // collected events, so a stale scenario is dropped.
            Singleton<GameDataManager>.Instance.SoloEventData.isSoloEventAdv = false;
            SetWorld();
            Singleton<SoloData>.Instance.ctrlButton.InitButtonController();
        }
    }

    /// <summary>
    /// ソロオブジェクトの生成
    /// </summary>
    private void CreateSolo()
    {
        // The prefab is parented under SoloUICanvas with zero offsets and unit scale, so its
        // RectTransform matches its anchors inside the canvas.
        GameObject obj = (GameObject)GameObject.Instantiate(Singleton<SoloObject>.Instance.SoloPre);
        obj.transform.SetParent(Singleton<SoloObject>.Instance.SoloUICanvas.transform);
        RectTransform rectTrm = obj.GetComponent<RectTransform>();
        rectTrm.localPosition = Vector3.zero;
        rectTrm.localScale = Vector3.one;
        rectTrm.offsetMin = Vector2.zero;
        rectTrm.offsetMax = Vector2.zero;

        // The references copied below let SoloObject and the button controller reach parts of the
        // new instance without searching for them later.
        SoloContentObject ContentObj = obj.GetComponent<SoloContentObject>();
        Singleton<SoloObject>.Instance.Root = obj;
        Singleton<SoloObject>.Instance.QuestListContent = ContentObj.QuestListContent;
        Singleton<SoloObject>.Instance.QuestListTabBackButton = ContentObj.QuestListTabBackBtn;
        Singleton<SoloObject>.Instance.SarchErrorObject = ContentObj.SarchErrorObject;
        Singleton<SoloObject>.Instance.SoloEventBannerList = ContentObj.SoloEventBannerList;
        Singleton<SoloObject>.Instance.EventPage = ContentObj.EventPage;

        Singleton<SoloData>.Instance.ctrlButton.QuickScenarioButton = ContentObj.QuickScenarioButton;
        Singleton<SoloData>.Instance.ctrlButton.QuickListButton = ContentObj.QuestListTabBtn;
        Singleton<SoloData>.Instance.ctrlButton.DegreeButton = ContentObj.DegreeButton;
        Singleton<SoloData>.Instance.ctrlButton.DegreeNormal = ContentObj.DegreeNormal;
        Singleton<SoloData>.Instance.ctrlButton.DegreeHard = ContentObj.DegreeHard;
        Singleton<SoloData>.Instance.ctrlButton.HardReleaseObject = ContentObj.HardReleaseObject;
        Singleton<SoloData>.Instance.ctrlButton.StoryReleaseEff = ContentObj.StoryReleaseEff;
        Singleton<SoloData>.Instance.ctrlButton.RightButton = ContentObj.RightButton;
        Singleton<SoloData>.Instance.ctrlButton.LeftButton = ContentObj.LeftButton;
        Singleton<SoloData>.Instance.ctrlButton.SarchButton = ContentObj.SarchButton;
        Singleton<SoloData>.Instance.ctrlButton.WorldNameText = ContentObj.WorldName;

        Singleton<SoloData>.Instance.ctrlButton.QuickListAnim = ContentObj.QuestList;
        Singleton<SoloData>.Instance.ctrlButton.QuestListDegreeButton = ContentObj.QuestListDegreeButton;
        Singleton<SoloData>.Instance.ctrlButton.QuestListLeftButton = ContentObj.QuestListLeftButton;
        Singleton<SoloData>.Instance.ctrlButton.QuestListRightButton = ContentObj.QuestListRightButton;
        Singleton<SoloData>.Instance.ctrlButton.DegreeText = ContentObj.DegreeText;

        Singleton<SoloData>.Instance.CtrlBanner = ContentObj.CtrlBanner;

        // A count of zero means SetSoloEventBanner found no event with a file, so the banner is
        // disabled and hidden instead of initialised.
        if (Singleton<SoloData>.Instance.MaxBannerCount != 0)
        {
            Singleton<SoloData>.Instance.CtrlBanner.Init();
        }
        else
        {
            Singleton<SoloData>.Instance.CtrlBanner.DisableBanner();
            Singleton<SoloData>.Instance.CtrlBanner.NotActive(false);
        }
    }

    /// <summary>
    /// ソロイベントバナー表示
    /// </summary>
    private void SetSoloEventBanner()
    {
        // Count and list are reset so that repeated calls do not add up. Events whose file is null
        // or empty are skipped.
        Singleton<SoloData>.Instance.MaxBannerCount = 0;
        Singleton<SoloData>.Instance.SoloEventData.Clear();

        foreach (var vals in Singleton<GameDataManager>.Instance.eventData.collectSoloEventData)
        {
            if (vals.Value.file == null || vals.Value.file == string.Empty)
            {
                continue;
            }

            Singleton<SoloData>.Instance.MaxBannerCount++;
            Singleton<SoloData>.Instance.SoloEventData.Add(vals);

            // While solo events are not released, the loop stops after the first event with a
            // file. For example, three such events give a MaxBannerCount of 1, not 3.
            if (!Singleton<GameDataManager>.Instance.userData.isReleaseSoloEvent)
            {
                break;
            }
        }
    }

    /// <summary>
    /// ワールドセット
    /// </summary>
    public void SetWorld()
    {
        // SetWorld can be called again to switch areas. LoadWorld destroys the previous map before
        // loading the one for CurrentAreaId, so CurrentAreaId must be set before calling.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        //最終クエストの取得
        Singleton<SoloData>.Instance.CurrentLastMainQuestId = GetLastMainQuestID();

        if (Singleton<Config>.Instance.serverConfig.isUnlockHardFlag)
        {
            // The difficulty button appears only once the last main quest of the area has a
            // normal-mode record whose status is not NONE.
            Singleton<SoloData>.Instance.ctrlButton.DegreeButton.gameObject.SetActive(GetDegree());
        }
        else
        {
            Singleton<SoloData>.Instance.ctrlButton.DegreeButton.gameObject.SetActive(false);
        }

        // While a hard production is pending, both difficulty markers are hidden regardless of the
        // degree button's state.
        if (Singleton<SoloData>.Instance.isHardProduct)
        {
            Singleton<SoloData>.Instance.ctrlButton.DegreeNormal.SetActive(false);
            Singleton<SoloData>.Instance.ctrlButton.DegreeHard.SetActive(false);
        }

        // LoadWorld is started and not awaited, so SetWorld returns before the map exists.
        StartCoroutine(LoadWorld());
    }

    private IEnumerator LoadWorld()
    {
        // The old map is destroyed and the reference cleared, so a failed load leaves World null
        // rather than pointing at the destroyed object.
        if (Singleton<SoloObject>.Instance.World != null)
        {
            Destroy(Singleton<SoloObject>.Instance.World);
            Singleton<SoloObject>.Instance.World = null;
        }

        // The callback stores whatever it receives in World, including null. A null result stops
        // here, and LoadWorldPosition is never called.
        yield return StartCoroutine(Singleton<SoloAssetBundleController>.Instance.AssetLoadBG(Singleton<SoloData>.Instance.CurrentAreaId, (go) =>
        {
            Singleton<SoloObject>.Instance.World = go;

            if (Singleton<SoloObject>.Instance.World == null)
            {
                return;
            }

            Singleton<SoloObject>.Instance.World.transform.SetParent(Singleton<SoloObject>.Instance.BgCanvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(Singleton<SoloObject>.Instance.World, Vector3.one);

            // As first sibling, the map is drawn behind the other children of BgCanvas.
            Singleton<SoloObject>.Instance.World.transform.SetAsFirstSibling();

            Singleton<SoloObject>.Instance.World.AddComponent<SoloSwipeMap>();
            Singleton<SoloObject>.Instance.World.AddComponent<SoloWorldController>();

            // The position layer is loaded only after World is parented, because everything it
            // creates is parented under World.
            LoadWorldPosition();
        }));
    }

    /// <summary>
    /// The line objects and the position prefab both go under World, and the position prefab is
    /// moved to the last sibling so it draws above the map and lines. If the asset is null, nothing
    /// is created and PositionRoot keeps its previous value.
    /// </summary>
    private void LoadWorldPosition()
    {
        GameObject mapPos = null;
        StartCoroutine(Singleton<SoloAssetBundleController>.Instance.AssetLoadBGPosition(Singleton<SoloData>.Instance.CurrentAreaId, (go) =>
        {
            mapPos = go;

            if (mapPos == null)
            {
                return;
            }

            Singleton<SoloObject>.Instance.LineObj = Singleton<SoloInstance>.Instance.InstanceLineObjects();
            Singleton<SoloObject>.Instance.LineObj.transform.SetParent(Singleton<SoloObject>.Instance.World.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(Singleton<SoloObject>.Instance.LineObj, Vector3.one);

            mapPos.transform.SetParent(Singleton<SoloObject>.Instance.World.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(mapPos, Vector3.one);
            mapPos.transform.SetAsLastSibling();
            // GetComponentInChildren checks the object itself first, so this yields mapPos's own
            // Transform.
            Singleton<SoloObject>.Instance.PositionRoot = mapPos.GetComponentInChildren<Transform>();
        }));
    }

    /// <summary>
    /// マテリアルの再連結
    /// </summary>
    /// <param name="children"></param>
    private void ReflexiveMaterial(Transform children)
    {
        // This walks depth-first over all descendants of the given transform but not the transform
        // itself. For each Image found, it assigns the shader that Shader.Find returns for the
        // material's current shader name.
        foreach (Transform childChildObj in children)
        {
            Image img = childChildObj.GetComponent<Image>();

            if (img != null)
            {
                img.material.shader = Shader.Find(img.material.shader.name);
            }

            ReflexiveMaterial(childChildObj);
        }
    }

    /// <summary>
    /// 背景のロード
    /// </summary>
    /// <returns>The unit background.</returns>
    IEnumerator LoadUnitBg()
    {
        // The flag is set before the first yield, which init's wait loop depends on. The callback
        // clears it whether or not a texture arrived.
        Singleton<SoloData>.Instance.isUnitBgLoad = true;
        Texture2D tex = null;
        yield return StartCoroutine(Singleton<SoloAssetBundleController>.Instance.AssetLoadBgUnit((go) =>
        {
            tex = go;
            Singleton<SoloData>.Instance.isUnitBgLoad = false;

            // With no texture, UnitBgSprite is left unchanged. Otherwise the sprite covers the
            // whole texture with its pivot at the centre.
            if (tex == null)
            {
                return;
            }

            //スプライトに変換
            Singleton<SoloData>.Instance.UnitBgSprite = Sprite.Create(tex, new Rect(0, 0, (float)tex.width, (float)tex.height), new Vector2(0.5f, 0.5f));
        }));
    }

    /// <summary>
    /// Any earlier collider is destroyed first, so only one screen collider exists at a time. The
    /// new one is placed under the GameUIManager canvas, not the solo canvas.
    /// </summary>
    public void CreateCollider()
    {
        if (Singleton<SoloObject>.Instance.ColliderScreen != null)
        {
            Destroy(Singleton<SoloObject>.Instance.ColliderScreen);
            Singleton<SoloObject>.Instance.ColliderScreen = null;
        }
        Singleton<SoloObject>.Instance.ColliderScreen = (GameObject)GameObject.Instantiate(Singleton<SoloObject>.Instance.SoloScreenColliderPre);
        Singleton<SoloObject>.Instance.ColliderScreen.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(Singleton<SoloObject>.Instance.ColliderScreen, Vector3.one);
    }

    /// <summary>
    /// This can be called again safely because it checks for null and clears the reference after
    /// destroying.
    /// </summary>
    public void DestroyCollider()
    {
        if (Singleton<SoloObject>.Instance.ColliderScreen != null)
        {
            Destroy(Singleton<SoloObject>.Instance.ColliderScreen);
            Singleton<SoloObject>.Instance.ColliderScreen = null;
        }
    }

    /// <summary>
    /// 最終クエストIDを返す
    /// </summary>
    /// <returns>The last main quest I.</returns>
    public int GetLastMainQuestID()
    {
        // The highest NORMAL-type story id is found across all facilities of CurrentAreaId, and
        // then the highest quest id within that story. For example, stories 101 (NORMAL), 102
        // (other) and 103 (NORMAL) give story 103, and its quests 1031 and 1032 give 1032.
        int id = 0;
        int storyId = 0;
        //施設検索
        foreach (var fm in CacheManager.FacilityMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()])
        {
            //ストーリー検索
            foreach (var sm in CacheManager.StoryMasterData[fm.Value.id.ToString()])
            {
                //メインストーリー以外
                if (sm.Value.type != (int)SoloData.CONTENTS.NORMAL)
                    continue;

                if (storyId < sm.Value.id)
                {
                    storyId = sm.Value.id;
                }
            }
        }

        // When no NORMAL story exists, storyId stays 0 and the quest lookup uses the key "0".
        foreach (var qm in CacheManager.QuestMasterData[storyId.ToString()])
        {
            if (id < qm.Value.id)
            {
                id = qm.Value.id;
            }
        }

        return id;
    }

    /// <summary>
    /// 難易度解放フラグ
    /// </summary>
    /// <returns><c>true</c>, if degree was gotten, <c>false</c> otherwise.</returns>
    public bool GetDegree()
    {
        // A missing record or a status of NONE both count as locked.
        if (Singleton<GameDataManager>.Instance.userQuestData.GetData(Singleton<SoloData>.Instance.CurrentLastMainQuestId.ToString(), ((int)SoloData.DIFFICULTY.NORMAL).ToString()) != null &&
            Singleton<GameDataManager>.Instance.userQuestData.GetData(Singleton<SoloData>.Instance.CurrentLastMainQuestId.ToString(), ((int)SoloData.DIFFICULTY.NORMAL).ToString()).status != (int)SoloData.QUEST_STAUTS.NONE)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// チュートリアル保険
    /// </summary>
    /// <returns><c>true</c>, if tutorial was ised, <c>false</c> otherwise.</returns>
    public bool IsTutorial()
    {
        // Returns true only when the tutorial progress equals one of the three listed values.
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 13 ||
            Singleton<GameDataManager>.Instance.userData.Tutorial == 26 ||
            Singleton<GameDataManager>.Instance.userData.Tutorial == 37)
        {
            return true;
        }

        return false;
    }
}
