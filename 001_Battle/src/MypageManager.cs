/*
 * Runs the My Page scene from entry to the first idle state. Start waits for the GameManager and
 * any scene change, then StartConnect runs the connect controller's download and afterwards calls
 * Init (full build) or SecondInit (re-initialises controllers on the UI already stored in
 * MypageObject). InitCoroutine builds the scene UI, runs the tutorial or popup setup and waits for
 * MypageData.isInfoEnd. It then works through a priority chain: pending gacha movies, unread event
 * stories, hint popups, the guild-join effect, the back-button exit prompt and finally balloons.
 * SetUnitSelect reads the now* quest fields to fill the shared unit-list data with gimmicks and
 * light bonuses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

//*********************
//  マイページの管理
//*********************
public class MypageManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Controllers are fetched with GetComponent, either from this GameObject (connect, balloon,
    /// popup, tutorial) or from the instantiated scene UI (button, banner, party); each stays null
    /// until the step that fetches it has run.
    /// </summary>
    private MypageButtonController ctrlButton;
    private MypageBalloonController ctrlBalloon;
    private MypageConnectController ctrlConnect;
    private MypageBannerController ctrlBanner;
    private MypagePartyController ctrlParty;
    private MypagePopupController ctrlPopup;
    private MypageTutorialController ctrlTuto;

    /// <summary>
    /// Set in InitCoroutine from CheckPrevEventListAdv. When true, the quest selection screen was
    /// reopened and the exit prompt was already registered, so InitCoroutine does not register it
    /// again.
    /// </summary>
    public bool isPrevEventListAdv;

    /// <summary>
    /// Tracks the movie made by MakeMovieObj so a second call returns early; CheckMovieEnd clears
    /// it once the movie has ended.
    /// </summary>
    private GameObject movieObj;
    private static Action hqt;

    //クエストギミック情報
    public int nowQestID;
    /// <summary>
    /// Quest and difficulty ids are turned into strings to key the CacheManager tables in
    /// SetUnitSelect; which id keys the outer level depends on the table.
    /// </summary>
    public int nowDifficultyID;
    /// <summary>
    /// Quest type and event type together choose which master tables SetUnitSelect reads; a Raid
    /// event reads none of them.
    /// </summary>
    public GameDataManager.QuestType nowQuestType;
    public GameDataManager.EventType nowEventType;
    //ギルドフラグ(エフェクト発動用)演出後に戻るためのリスト
    private List<Image> GuildEffectImageList = new List<Image>();

    ///<summary>
    /// 初期化
    ///</summary>
    IEnumerator Start()
    {
        // Input on the shared UI is switched off for the whole start-up.
        Singleton<GameUIManager>.Instance.IsButtonOn = false;

        // Creates the GameManager singleton and then polls it once per frame until IsStarted, so
        // the singletons used below are ready.
        GMSingleton<GameManager>.Instantiate();
        while (!GMSingleton<GameManager>.Instance.IsStarted)
            yield return 0;

        // Waits for any running scene transition to finish before touching scene UI.
        while (Singleton<GameSceneManager>.Instance.isChanging)
            yield return 0;

        yield return new WaitForSeconds(0.1f);

        // Header icons are loaded only when there was no previous scene (Invalid) or the player
        // came from Title; returning from other scenes keeps the loaded header.
        if (Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Invalid || Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Title)
            SingletonMonoBehaviour<HeaderController>.Instance.LoadHeaderIcon();

        // The UI back button stays hidden unless CheckPrevEventListAdv turns it on again later.
        Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);

        //生成エラー対応
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        // Empty end action with the default isStart = true, so the full Init path runs.
        StartConnect(() =>
        {
        });
    }

    ///<summary>
    /// 初期化
    ///</summary>
    public void StartConnect( Action endAction, bool isStart = true)
    {
        // isStart picks Init (builds the UI and runs the check chain) or SecondInit, which only
        // re-initialises controllers on MypageObject.SceneUIObj and so needs MakeUI to have run in
        // an earlier pass.
        if (isStart)
            StartCoroutine(StartConnectCoroutine( Init, endAction));
        else
            StartCoroutine(StartConnectCoroutine( SecondInit, endAction));
    }

    ///<summary>
    /// 初期化
    ///</summary>
    IEnumerator StartConnectCoroutine( Action downloadedAction, Action endAction)
    {
        // The download coroutine is awaited to completion and receives downloadedAction; endAction
        // and the isInMypage flag come only after it returns.
        ctrlConnect = this.gameObject.GetComponent<MypageConnectController>();
        yield return StartCoroutine(ctrlConnect.download(downloadedAction));
        // Init only starts InitCoroutine, so endAction can run while the page setup is still in
        // progress.
        endAction();
        
        SingletonMonoBehaviour<MypageData>.Instance.isInMypage = true;
    }
    ///<summary>
    /// 2回目以降の初期化
    ///</summary>
    void SecondInit()
    {
        // SceneUIObj is assigned at the end of MakeUI; SecondInit reuses that instance instead of
        // creating a new UI.
        ctrlButton = SingletonMonoBehaviour<MypageObject>.Instance.SceneUIObj.GetComponent<MypageButtonController>();
        ctrlButton.Init();
        ctrlParty = SingletonMonoBehaviour<MypageObject>.Instance.SceneUIObj.GetComponent<MypagePartyController>();
        ctrlParty.Init();
    }

    ///<summary>
    /// 初期化
    ///</summary>
    void Init()
    {
        // Init has to match an Action, so it starts the real setup as a coroutine; started by
        // name, it can be stopped with StopCoroutine("InitCoroutine").
        StartCoroutine("InitCoroutine");
    }

    ///<summary>
    /// 初期化
    ///</summary>
    IEnumerator InitCoroutine()
    {
        //チュートリアルメッセンジャー
        if (IsMypageTutorial())
        {
            // In the tutorial the tutorial controller is set up first, and the page waits until
            // the adventure loader reports LoadComplete before building anything else.
            ctrlTuto = this.gameObject.GetComponent<MypageTutorialController>();
            ctrlTuto.Init();

            while (!Singleton<AdventureController>.Instance.ctrlAdvLoad.LoadComplete)
                yield return 0;
        }

        //フッターの初期化
        //コレクションロック
        SingletonMonoBehaviour<FooderController>.Instance.CheckMultiLock();
        //ギルドロック
        SingletonMonoBehaviour<FooderController>.Instance.CheckGuildLock();

        //本入力の生成
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        // The loading window is removed before the IO animation plays and the UI is built.
        Singleton<GameSceneManager>.Instance.PlayIOAnim(true);

        //UIの生成
        MakeUI();

        // Checked after MakeUI because a positive result opens the quest selection object over the
        // freshly built page.
        isPrevEventListAdv = CheckPrevEventListAdv();

        //ポップアップの初期化
        ctrlPopup = this.gameObject.GetComponent<MypagePopupController>();
        // Tutorial ids 41 and 43 take the tutorial handoff, which is awaited; otherwise the
        // regular popups are initialised.
        if (IsMypageTutorial())
        {
            yield return StartCoroutine(InitTutorial());
        }
        else
        {
            ctrlPopup.Init();
        }

        // Polls each frame until MypageData reports that the info step has ended; the checks below
        // depend on that data.
        while (!SingletonMonoBehaviour<MypageData>.Instance.isInfoEnd)
            yield return 0;

        // Highest priority check: pending gacha movies switch to the Movie scene. yield break ends
        // setup, so neither the exit prompt nor the balloons are set up in this pass.
        if (CheckGachaProduction())
        {
            //ガチャ演出再生
            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Movie);
            // Ends the coroutine; the Movie scene takes over from here.
            yield break;
        }

        //未読エピソードチェック
        if (CheckEventAdventure())
        {
            //未読エピソードへ
            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Adventure);
            // Unread event stories switch to the Adventure scene, which also skips the remaining
            // steps.
            yield break;
        }

        //お知らせチェック
        if (CheckAnnounce())
        {
            // InstanceAnnounce shows hints one at a time and removes each id when its popup is
            // gone. With ids [4, 9], the popup for 4 closes, the list becomes [9] and a new popup
            // opens; when that closes the count reaches 0 and the wait below ends.
            StartCoroutine(InstanceAnnounce());
            //終了まで待つ
            while (Singleton<GameDataManager>.Instance.EventHintGroupIds.Count != 0)
                yield return 0;
        }

        //ギルド加入演出チェック
        if (CheckGuildSubscriptionEffect())
        {
            //クラフトの生産終了をまつ
            if (Singleton<UserDataController>.Instance.isJobcraftOpen)
                while (SingletonMonoBehaviour<MypageData>.Instance.isJobcraftOpenProduct)
                    yield return 0;

            //加入演出開始
            GameObject obj = InstanceGuildSubscriptionEffect();
            // A null result means the effect asset is missing, and the whole effect block is
            // skipped.
            if (obj != null)
            {
                // The back button stays disabled for the fixed three-second effect so it cannot be
                // interrupted.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.GuildSubscriptionEffect);
                yield return new WaitForSeconds(3f);
                //背景が消えないので参照先をリストで作って強制消去
                if (GuildEffectImageList != null)
                {
                    // Unloads the textures and sprites of the Images collected by
                    // InstanceGuildSubscriptionEffect before the effect object is destroyed.
                    foreach (var item in GuildEffectImageList)
                    {
                        // HasProperty guards GetTexture, because not every material has a _MainTex
                        // or _AlphaTex slot.
                        if (item.material.HasProperty("_MainTex"))
                        {
                            Resources.UnloadAsset(item.material.GetTexture("_MainTex"));
                        }

                        if (item.material.HasProperty("_AlphaTex"))
                        {
                            Resources.UnloadAsset(item.material.GetTexture("_AlphaTex"));
                        }
                        Resources.UnloadAsset(item.sprite);
                        item.sprite = null;
                    }
                }
                // After the effect is destroyed, back-button input is enabled again.
                Destroy(obj);
                obj = null;
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
        }

        // In the tutorial the exit prompt is wired through ctrlPopup.TutorialInit in InitTutorial
        // instead of being registered here.
        if (!IsMypageTutorial())
        {
            yield return new WaitForSeconds(0.4f);

            // When the quest selection screen was reopened, CheckPrevEventListAdv already
            // registered the exit prompt.
            if (!isPrevEventListAdv)
            {
                //アプリケーションを終了させるかどうか決める関数
                if (!Singleton<GameDataManager>.Instance.userData.isReleaseGuild ||
                    Singleton<GameDataManager>.Instance.userData.isReleaseGuildEffect)
                {
                    // Registered unless the guild is released but its release effect has not been
                    // shown yet.
                    CheckEndApplication();
                }
            }
        }

        //フキダシの初期化
        ctrlBalloon = this.gameObject.GetComponent<MypageBalloonController>();
        // Balloons are initialised last, only on paths that did not leave the scene.
        ctrlBalloon.Init();
    }

    ///<summary>
    /// 初期化
    ///</summary>
    IEnumerator InitTutorial()
    {
        //コライダーの生成
        GameObject instanceObj = Instantiate(Singleton<TutorialController>.Instance.TutorialCollider);
        // A full-canvas collider is parented to the main canvas for the roughly 0.5 seconds of
        // tutorial handoff, then destroyed at the end.
        instanceObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(instanceObj, Vector3.one);

        yield return new WaitForSeconds(0.4f);

        Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
        // Tutorial 41 continues into the gacha step. Tutorial 43 defers popup setup into
        // ctrlTuto.action and sets the adventure's next action to the tutorial end.
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 41)
        {
            Singleton<AdventureController>.Instance.ctrlData.PlayAction = ctrlTuto.NextTutorialGacha;
        }
        else
        {
            //ポップアップの初期化
            ctrlTuto.action = delegate
            {
                // The popup controller gets CheckEndApplication as its callback, so the exit
                // prompt is registered after the tutorial popups.
                ctrlPopup.TutorialInit(CheckEndApplication);
            };
            Singleton<AdventureController>.Instance.ctrlData.PlayAction = ctrlTuto.NextTutorialEnd;
        }
        // Short delay before the input-blocking collider is removed.
        yield return new WaitForSeconds(0.1f);

        Destroy(instanceObj);
        instanceObj = null;
    }

    ///<summary>
    /// 初期化(お試しプレイ用)
    ///</summary>
    IEnumerator InitTrialROM()
    {
        //本入力の生成
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        // Trial setup builds the UI without any download, check chain or popups.
        Singleton<GameSceneManager>.Instance.PlayIOAnim(true);

        //UIの生成
        MakeUI();

        // Sets isInfoEnd itself, so the wait loop below exits on its first check.
        Singleton<GameUIManager>.Instance.IsButtonOn = true;
        SingletonMonoBehaviour<MypageData>.Instance.isInfoEnd = true;

        while (!SingletonMonoBehaviour<MypageData>.Instance.isInfoEnd)
            yield return 0;
    }

    ///<summary>
    /// UIの生成
    ///</summary>
    private void MakeUI()
    {
        // Instantiates the scene UI prefab under CanvasUIRoot, resets its rect transform and
        // centres it at local zero.
        GameObject instanceObj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.SceneUI);
        instanceObj.transform.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.CanvasUIRoot.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(instanceObj, Vector3.one);
        instanceObj.transform.localPosition = Vector3.zero;

        // Button, banner and party controllers all live on the new UI instance and are initialised
        // in that order.
        ctrlButton = instanceObj.GetComponent<MypageButtonController>();
        ctrlButton.Init();

        ctrlBanner = instanceObj.GetComponent<MypageBannerController>();
        ctrlBanner.Init();

        ctrlParty = instanceObj.GetComponent<MypagePartyController>();
        ctrlParty.Init();
        // Stored so that SecondInit and other screens can find the same UI instance later.
        SingletonMonoBehaviour<MypageObject>.Instance.SceneUIObj = instanceObj;
    }

    ///<summary>
    /// 問い合わせの為にアプリケーションを終了させるかどうか決める関数
    ///</summary>
    void CheckEndApplication()
    {
        // Registers a back-button handler that opens a yes/no popup. Yes quits the application; No
        // calls this method again so a handler is registered for the next back press.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", "アプリケーションを終了しますか？", "はい", "いいえ",
                    () =>
                    {
                        Application.Quit();
                    },
                    () =>
                    {
                        CheckEndApplication();
                    });
                });
    }

    ///<summary>
    /// ガチャ演出が残ってるかのチェック
    ///</summary>
    private bool CheckGachaProduction()
    {
        // Gacha movies are never reported while the user is in the tutorial.
        if (!Singleton<GameDataManager>.Instance.userData.isTutorial)
        {
            if (Singleton<GameDataManager>.Instance.userMovieData.GachaMovieIds.Count != 0)
            {
                return true;
            }
        }
        return false;
    }

    ///<summary>
    /// あらすじ演出が残ってるかのチェック
    ///</summary>
    private bool CheckEventAdventure()
    {
        // EventStoryData is reset at every call, even when one of the gates below returns false.
        Singleton<GameDataManager>.Instance.EventStoryData = new GameDataManager.AdvStoryClass();

        // Gates shared with CheckAnnounce and CheckPrevEventListAdv: multi must be opened, the
        // footer product flag must be set when the server's unlockMultiFlg is on, jobcraft must
        // have an open flag, and no guild release effect may be pending.
        if (!Singleton<GameDataManager>.Instance.userData.isMultiOpening)
            return false;

        if (Singleton<Config>.Instance.serverConfig.unlockMultiFlg)
            if (!SingletonMonoBehaviour<FooderController>.Instance.isProductFlg)
                return false;

        if (Singleton<GameDataManager>.Instance.userData.isJobcraftOpen)
            if (Singleton<GameDataManager>.Instance.jobcraftData.GetOpenFlgType() == JobcraftFlgData.OpenFlgType.NoFlg)
                return false;

        // ギルド演出途中の場合は終了
        if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && !Singleton<GameDataManager>.Instance.userData.isReleaseGuildEffect)
            return false;

        // Collects event story ids that the user has no entry for. With EventAdventureIds [7, 3,
        // 5] and only 3 recorded, IdsList becomes [7, 5], sorted to [5, 7] with isPastStory set.
        foreach (int ids in Singleton<GameDataManager>.Instance.EventAdventureIds)
        {
            if (!Singleton<GameDataManager>.Instance.userEventAdventureData.Data.ContainsKey(ids))
            {
                Singleton<GameDataManager>.Instance.EventStoryData.IdsList.Add(ids);
            }
        }
        if (Singleton<GameDataManager>.Instance.EventStoryData.IdsList.Count != 0)
        {
            // Sorted ascending so the stories are played in id order.
            Singleton<GameDataManager>.Instance.EventStoryData.IdsList.Sort();
            Singleton<GameDataManager>.Instance.EventStoryData.isPastStory = true;
            return true;
        }
        return false;
    }

    ///<summary>
    /// お知らせチェック
    ///</summary>
    private bool CheckAnnounce()
    {
        // Uses the same gates as CheckEventAdventure, then reports true only when hint group ids
        // are waiting.
        if (!Singleton<GameDataManager>.Instance.userData.isMultiOpening)
            return false;

        if (Singleton<Config>.Instance.serverConfig.unlockMultiFlg)
            if (!SingletonMonoBehaviour<FooderController>.Instance.isProductFlg)
                return false;

        if (Singleton<GameDataManager>.Instance.userData.isJobcraftOpen)
            if (Singleton<GameDataManager>.Instance.jobcraftData.GetOpenFlgType() == JobcraftFlgData.OpenFlgType.NoFlg)
                return false;

        // ギルド演出途中の場合は終了
        if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && !Singleton<GameDataManager>.Instance.userData.isReleaseGuildEffect)
            return false;

        if (Singleton<GameDataManager>.Instance.EventHintGroupIds.Count != 0)
        {
            return true;
        }
        return false;
    }

    ///<summary>
    /// イベントのアドベンチャーから戻った場合のクエスト選択画面復帰チェック
    ///</summary>
    private bool CheckPrevEventListAdv()
    {
        // Applies only when the previous scene was Adventure.
        if (Singleton<GameSceneManager>.Instance.preSceneName != SCENE_NAME.Adventure)
            return false;

        if (!Singleton<GameDataManager>.Instance.userData.isMultiOpening)
            return false;

        if (Singleton<Config>.Instance.serverConfig.unlockMultiFlg)
            if (!SingletonMonoBehaviour<FooderController>.Instance.isProductFlg)
                return false;

        if (Singleton<GameDataManager>.Instance.userData.isJobcraftOpen)
            if (Singleton<GameDataManager>.Instance.jobcraftData.GetOpenFlgType() == JobcraftFlgData.OpenFlgType.NoFlg)
                return false;

        // ギルド演出途中の場合は終了
        if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && !Singleton<GameDataManager>.Instance.userData.isReleaseGuildEffect)
            return false;

        // Bails out while a login bonus is pending or its product flag is not set yet.
        if (Singleton<GameDataManager>.Instance.loginBonusData.bonusData != null || !Singleton<GameDataManager>.Instance.loginBonusData.GetProductFlg())
            return false;

        // Bails out while stories or hints are pending, since those come first in InitCoroutine.
        if (Singleton<GameDataManager>.Instance.EventAdventureIds.Count != 0 || Singleton<GameDataManager>.Instance.EventHintGroupIds.Count != 0)
            return false;

        // PlayerPrefs keys are prefixed with the user id; only ScenarioType 3, together with the
        // stored EventID and EventType, reopens the quest selection.
        if (PlayerPrefs.HasKey(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType"))
        {
            if (PlayerPrefs.GetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType") == 3)
            {
                int eventStoryId = PlayerPrefs.GetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventID");
                GameDataManager.EventType eventType = (GameDataManager.EventType)PlayerPrefs.GetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventType");

                // The event must pass both the raid-time and event-time checks.
                if (EventTimeManager.CheckRaidEventTime(eventStoryId, eventType) && EventTimeManager.CheckEventTime(eventStoryId, eventType))
                {
                    // Besides returning true, this shows the back button, registers the exit
                    // prompt and opens the quest selection with the stored event.
                    Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
                    CheckEndApplication();

                    GameObject instance = Singleton<MypageMultiDataManager>.Instance.MakeSceneObject(Singleton<MypageMultiObject>.Instance.SelectQuest);
                    instance.GetComponent<MypageMultiSelectQuestController>().Init(eventStoryId, eventType, true);
                    return true;
                }
            }
        }

        return false;
    }

    ///<summary>
    /// お知らせ内容
    ///</summary>
    IEnumerator InstanceAnnounce()
    {
        // Instantiates one hint popup on the main canvas for the first pending group id.
        GameObject instanceObj = (GameObject)Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.HintPopupPre);
        instanceObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(instanceObj, Vector3.one);
        instanceObj.GetComponent<HintController>().GroupId = Singleton<GameDataManager>.Instance.EventHintGroupIds[0];

        // A destroyed UnityEngine.Object compares equal to null, so this polls until the popup has
        // destroyed itself.
        while (instanceObj != null)
            yield return 0;

        // The id is removed only after its popup is gone, and the next popup chains through a new
        // coroutine.
        Singleton<GameDataManager>.Instance.EventHintGroupIds.RemoveAt(0);

        if (Singleton<GameDataManager>.Instance.EventHintGroupIds.Count != 0)
            StartCoroutine(InstanceAnnounce());
    }

    /// <summary>
    /// ギルド加入演出チェック
    /// </summary>
    /// <returns></returns>
    private bool CheckGuildSubscriptionEffect()
    {
        // Same gates as the checks above except the jobcraft gate; the effect runs only when
        // isGuildJoinRequest is set.
        if (!Singleton<GameDataManager>.Instance.userData.isMultiOpening)
            return false;

        if (Singleton<Config>.Instance.serverConfig.unlockMultiFlg)
            if (!SingletonMonoBehaviour<FooderController>.Instance.isProductFlg)
                return false;
        // ギルド演出途中の場合
        if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && !Singleton<GameDataManager>.Instance.userData.isReleaseGuildEffect)
            return false;

        if (Singleton<GameDataManager>.Instance.isGuildJoinRequest)
            return true;
        return false;
    }

    /// <summary>
    /// ギルド加入演出
    /// </summary>
    /// <returns></returns>
    private GameObject InstanceGuildSubscriptionEffect()
    {
        // A missing asset returns null, and the caller skips the effect.
        if (SingletonMonoBehaviour<MypageObject>.Instance.GuildSubscriptionEffectAsset == null)
            return null;

        GameObject instanceObj = (GameObject)Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.GuildSubscriptionEffectAsset);
        instanceObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(instanceObj, Vector3.one);

        // Includes inactive children. Each child named Text, BackGround, Base, Flash or Add adds
        // its Image to GuildEffectImageList for the later unload.
        Transform[] childImages = instanceObj.GetComponentsInChildren<Transform>(true);
        //透過
        foreach (Transform image in childImages)
        {
            if (image.name == "Text" || image.name == "BackGround" || image.name == "Base" || image.name == "Flash"  || image.name == "Add")
            {
                GuildEffectImageList.Add(image.GetComponent<Image>());
            }
        }
        return instanceObj;
    }

    /// <summary>
    /// 動画の生成
    /// </summary>
    private void MakeMovieObj()
    {
        // Only one movie instance is kept at a time.
        if (movieObj != null)
            return;

        GameObject instance = (GameObject)Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.TutoMovieDebug);
        instance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);     //サイズ調整

        TutoMovieController ctrlMovie = instance.GetComponent<TutoMovieController>();
        // The movie is started with argument 1, and CheckMovieEnd polls it until it ends.
        ctrlMovie.Init(1);

        StartCoroutine(CheckMovieEnd(ctrlMovie));

        movieObj = instance;
    }

    /// <summary>
    /// 動画の終了チェック
    /// </summary>
    private IEnumerator CheckMovieEnd(TutoMovieController ctrlMovie)
    {
        // Polls each frame until the movie reports that it has ended, then destroys it and clears
        // the field.
        while (!ctrlMovie.IsPlayEnd())
            yield return 0;

        Destroy(movieObj);
        movieObj = null;
    }

    /// <summary>
    /// マイページのチュートリアルかチェック trueでマイページチュートリアル
    ///
    /// Tutorial = 41 -> 12連ガチャ演出を見る
    /// Tutorial = 43 -> ライブモードチュートリアル
    /// </summary>
    private bool IsMypageTutorial()
    {
        // Only tutorial steps 41 and 43 count as the My Page tutorial.
        if(Singleton<GameDataManager>.Instance.userData.Tutorial == 41 || Singleton<GameDataManager>.Instance.userData.Tutorial == 43)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// クエスト編成準備画面の生成
    /// </summary>
    public GameObject MakePreparationQuest(int questId, int questDifficulty, GameDataManager.QuestType qType, GameDataManager.EventType eType, Action action)
    {
        // The preparation canvas is created without a parent and returned to the caller after
        // PreparationController.Init gets the quest arguments and callback.
        GameObject instanceObj = (GameObject)Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.PreparationCanvasPre);
        instanceObj.GetComponent<PreparationController>().Init(questId, questDifficulty, qType, eType, action);
        return instanceObj;
    }

    /// <summary>
    /// ユニットリストをマイページ専用に生成
    /// </summary>
    /// <param name="act"></param>
    /// <returns></returns>
    public IEnumerator SetUnitSelect(Action<long> act)
    {
        // The back button is disabled and a collider blocks input while the unit list is built.
        // Both are restored after the final 0.3-second wait.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        //コライダーの生成
        InstanceCollider();
        //フォーメーション生成
        InstanceUnitList();
        //ユニットリストの保存
        UnitListControllerV2.Request request = new UnitListControllerV2.Request(Singleton<GameDataManager>.Instance.userUnitData.Data, Singleton<GameDataManager>.Instance.partyData.Data[Singleton<GameDataManager>.Instance.partyData.GetPartyNum(Singleton<GameDataManager>.Instance.userData.CurrentPartyId)]);
        // Changing the party only ends the list. Removing a unit also clears
        // UnitMainV2Data.isUnitInit before ending it.
        request.ChangeCallback += (response) =>
        {
            Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
        };
        request.RemoveCallback += (response) =>
        {
            Singleton<UnitMainV2Data>.Instance.isUnitInit = false;
            Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
        };

        // Adds gimmicks from the matching master table: multi quests and guild raids are keyed by
        // quest id, other event types by difficulty id, and Raid adds none.
        switch (nowQuestType)
        {
            case GameDataManager.QuestType.MULTIQUEST:
                if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(nowQestID.ToString()))
                {
                    foreach (KeyValuePair<string, MultiQuestGimmickDataModel> gim in CacheManager.MultiQuestGimmickMasterData[nowQestID.ToString()])
                    {
                        QuestGimmickClass gimData = new QuestGimmickClass();
                        gimData.id = gim.Value.gimmick_id;
                        gimData.level = gim.Value.gimmick_lv;
                        Singleton<UnitListDataV2>.Instance.QuestGimmickList.Add(gimData);
                    }
                }
                break;
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                switch (nowEventType)
                {
                    case GameDataManager.EventType.Raid:
                        break;
                    case GameDataManager.EventType.GuildRaid:
                        if (CacheManager.DimensionGimmickMasterData.ContainsKey(nowQestID.ToString()))
                        {
                            foreach (KeyValuePair<string, DimensionGimmickDataModel> gim in CacheManager.DimensionGimmickMasterData[nowQestID.ToString()])
                            {
                                QuestGimmickClass gimData = new QuestGimmickClass();
                                gimData.id = gim.Value.gimmick_id;
                                gimData.level = gim.Value.gimmick_lv;
                                Singleton<UnitListDataV2>.Instance.QuestGimmickList.Add(gimData);
                            }
                        }
                        break;
                    default:
                        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(nowDifficultyID.ToString()))
                        {
                            foreach (KeyValuePair<string, EventQuestGimmickDataModel> gim in CacheManager.EventQuestGimmickMasterData[nowDifficultyID.ToString()])
                            {
                                QuestGimmickClass gimData = new QuestGimmickClass();
                                gimData.id = gim.Value.gimmick_id;
                                gimData.level = gim.Value.gimmick_lv;
                                Singleton<UnitListDataV2>.Instance.QuestGimmickList.Add(gimData);
                            }
                        }
                        break;
                }
                break;
        }

        // A new comprehension object is created for each call; quest types not handled below leave
        // it with its default values.
        Singleton<UnitListDataV2>.Instance.QuestComprehensionData = null;
        Singleton<UnitListDataV2>.Instance.QuestComprehensionData = new QuestComprehensionClass();
        switch (nowQuestType)
        {
            case GameDataManager.QuestType.MULTIQUEST:
                // The multi table is indexed [difficulty][quest], and both keys must exist before
                // this lookup.
                MultiQuestDataModel mulltiData = CacheManager.MultiQuestMasterData[nowDifficultyID.ToString()][nowQestID.ToString()];
                if (mulltiData != null)
                {
                    // Element ids and the bonus value are filled only when light_element_bonus is
                    // non-zero; otherwise element_ids is left unset.
                    if (mulltiData.light_element_bonus != 0)
                    {
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids = new List<int>();
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(mulltiData.bonus_element_id1);
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(mulltiData.bonus_element_id2);
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.bonus_value = mulltiData.light_element_bonus;
                    }
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.required_light = mulltiData.required_light;
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.minnimum_light = mulltiData.minnimum_light;
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_curve_coefficient = mulltiData.light_curve_coefficient;
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_base_coefficient = mulltiData.light_base_coefficient;
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_atk_enchant_value = mulltiData.light_atk_enchant_value;
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_def_enchant_value = mulltiData.light_def_enchant_value;
                    // enchant_value_2 and enchant_value_3 carry the difficulty id and quest id
                    // alongside the light values.
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_2 = nowDifficultyID;
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_3 = nowQestID;
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.quest_type = nowQuestType;
                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.event_type = nowEventType;
                }
                break;
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                switch (nowEventType)
                {
                    case GameDataManager.EventType.Raid:
                        break;
                    case GameDataManager.EventType.GuildRaid:
                        // The guild raid table is indexed [difficulty][quest], the same order as
                        // the multi table.
                        DimensionQuestDataModel guildData = CacheManager.DimensionQuestMasterData[nowDifficultyID.ToString()][nowQestID.ToString()];
                        if (guildData != null)
                        {
                            if (guildData.light_element_bonus != 0)
                            {
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids = new List<int>();
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(guildData.bonus_element_id1);
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(guildData.bonus_element_id2);
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.bonus_value = guildData.light_element_bonus;
                            }
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.required_light = guildData.required_light;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.minnimum_light = guildData.minnimum_light;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_curve_coefficient = guildData.light_curve_coefficient;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_base_coefficient = guildData.light_base_coefficient;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_atk_enchant_value = guildData.light_atk_enchant_value;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_def_enchant_value = guildData.light_def_enchant_value;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_2 = nowDifficultyID;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_3 = nowQestID;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.quest_type = nowQuestType;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.event_type = nowEventType;
                        }
                        break;
                    default:
                        // The event multi table is indexed the other way round,
                        // [quest][difficulty].
                        EventMultiQuestDataModel eventData = CacheManager.EventMultiQuestMasterData[nowQestID.ToString()][nowDifficultyID.ToString()];
                        if (eventData != null)
                        {
                            if (eventData.light_element_bonus != 0)
                            {
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids = new List<int>();
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(eventData.bonus_element_id1);
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(eventData.bonus_element_id2);
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.bonus_value = eventData.light_element_bonus;
                            }
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.required_light = eventData.required_light;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.minnimum_light = eventData.minnimum_light;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_curve_coefficient = eventData.light_curve_coefficient;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_base_coefficient = eventData.light_base_coefficient;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_atk_enchant_value = eventData.light_atk_enchant_value;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_def_enchant_value = eventData.light_def_enchant_value;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_2 = nowDifficultyID;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_3 = nowQestID;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.quest_type = nowQuestType;
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.event_type = nowEventType;
                        }
                        break;
                }
                break;
        }
        //フレンドボタン表示用
        Singleton<UnitListDataV2>.Instance.isSelectUnitLobby = true;
        //融合界面から戻って時要素一致ユニットの情報削除
        UnitSortV2.DeleteQuestComprehensionClass();
        //フォーメーション内容更新(攻撃対象のフラグ)
        Singleton<UnitListControllerV2>.Instance.type = UnitListControllerV2.ListType.SORTIE;
        // The request must be set before SetUnitList builds the list from it.
        Singleton<UnitListControllerV2>.Instance.SetUserUnitData(request);
        //ユニットリストの生成
        Singleton<UnitListControllerV2>.Instance.SetUnitList(true);

        // The end action and the sortie callback are replaced for this screen; act receives a long
        // when the sortie runs.
        Singleton<UnitListControllerV2>.Instance.EndAction = Singleton<UnitListControllerV2>.Instance.MypageGuildRaidUnitListEndAction;
        Singleton<UnitListControllerV2>.Instance.SortieGuildRaid = act;

        // CurrentPartyData is the same party that was passed into the request above.
        Singleton<UnitListDataV2>.Instance.CurrentPartyData = Singleton<GameDataManager>.Instance.partyData.Data[Singleton<GameDataManager>.Instance.partyData.GetPartyNum(Singleton<GameDataManager>.Instance.userData.CurrentPartyId)];

        yield return new WaitForSeconds(0.3f);
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        //コライダーの削除
        DestroyCollider();
    }

    /// <summary>
    /// コライダーの生成
    /// </summary>
    /// <returns></returns>
    public GameObject InstanceCollider()
    {
        // Any earlier collider is destroyed first, so MypageObject tracks only one.
        DestroyCollider();

        GameObject obj = (GameObject)Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.ColliderPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        SingletonMonoBehaviour<MypageObject>.Instance.Collider = obj;
        return obj;
    }

    /// <summary>
    /// コライダーの削除
    /// </summary>
    /// <returns></returns>
    public void DestroyCollider()
    {
        // Does nothing when no collider is tracked.
        if (SingletonMonoBehaviour<MypageObject>.Instance.Collider == null)
            return;
        Destroy(SingletonMonoBehaviour<MypageObject>.Instance.Collider);
        SingletonMonoBehaviour<MypageObject>.Instance.Collider = null;
    }

    /// <summary>
    /// ユニットリストの生成
    /// </summary>
    public GameObject InstanceUnitList()
    {
        //生成済みだったら削除
        DestroyUnitList();

        // Any earlier unit list is destroyed by DestroyUnitList before this one is created.
        GameObject obj = (GameObject)Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.UnitListPre);
        obj.transform.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.CanvasUIRoot.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        //ユニットリストのソートネームセット
        Singleton<UnitListControllerV2>.Instance.SetSortName();
        SingletonMonoBehaviour<MypageObject>.Instance.UnitList = obj;

        // The background Base is pushed to z 300 while the list is shown; DestroyUnitList puts it
        // back to 0.
        SetMyPageBackGroundBaseZPosition(300f);

        return obj;
    }

    /// <summary>
    /// ユニットリストの削除
    /// </summary>
    public void DestroyUnitList()
    {
        if (SingletonMonoBehaviour<MypageObject>.Instance.UnitList == null)
            return;

        // Resets the background depth before the list is destroyed.
        SetMyPageBackGroundBaseZPosition(0f);

        Destroy(SingletonMonoBehaviour<MypageObject>.Instance.UnitList);
        SingletonMonoBehaviour<MypageObject>.Instance.UnitList = null;
    }

    /// <summary>
    /// 背景のBaseのZ設定
    /// </summary>
    public void SetMyPageBackGroundBaseZPosition(float z)
    {
        if (SingletonMonoBehaviour<MypageObject>.Instance.BackGroundObj == null)
            return;

        // Without the includeInactive argument only active objects are returned, including the
        // background root itself.
        Transform[] childObj = SingletonMonoBehaviour<MypageObject>.Instance.BackGroundObj.transform.GetComponentsInChildren<Transform>();
        foreach (Transform child in childObj)
        {
            // Every active object named Base is moved, with its x and y reset to 0.
            if (child.name == "Base")
            {
                RectTransform rt = child.GetComponent<RectTransform>();
                rt.localPosition = new Vector3(0, 0, z);
            }
        }
    }

    /// <summary>
    /// Shows an "event ended" popup with two ways to close it: the positive button and the back
    /// button. Both wait for the close animation's PopupFlag to turn false, then re-enable input,
    /// run action if one was given and destroy the popup.
    /// </summary>
    public void InstanceEventEndPopup(Action action)
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        var popRect = pop.GetComponent<RectTransform>();
        popRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = "確認";
        com.detailText.text = "イベントが終了しました。";
        // First() takes only the first click, TakeUntilDestroy ends the stream with this manager,
        // and AddTo disposes the subscription with the popup.
        com.positiveBtn.OnClickAsObservable()
            .First()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                var backButton = Singleton<BackButtonManager>.Instance;
                // The button path removes the back-button event registered below so it cannot fire
                // after the popup closes.
                backButton.DeleteLastEvent();
                backButton.SetEneble(false);

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    backButton.SetEneble(true);

                    if (action != null)
                        action();

                    Destroy(pop);
                });
            }).AddTo(pop);

        // The back-button path closes the popup the same way and plays the OK_SMALL sound.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            var backButton = Singleton<BackButtonManager>.Instance;
            backButton.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                backButton.SetEneble(true);

                if (action != null)
                    action();

                Destroy(pop);
            });

        }, SE_NAME.OK_SMALL);
    }
}
