/*
 * Runs the startup loading screen. A coroutine started in Awake has GameMasterManager download or
 * update master data, install sound and movie packages and warm up shaders. Meanwhile a per-frame
 * subscription turns the loading counters into a progress bar and percentage. The isMasterLoadEnd
 * flag switches the formula from master-only counts to master plus asset counts once the first
 * phase ends and the counters are reset. On a first install the player must press a Next button
 * before moving on, while a tip carousel with left and right buttons runs alongside. At the end
 * the master data is dropped and GameManager.CheckFlg is started.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using System;

public class LoadingManager : Singleton<LoadingManager>
{
    /// <summary>
    /// Set in Init and read by the progress and quit subscriptions, so it must be assigned before
    /// they run.
    /// </summary>
    GameManager GM
    {
        get;
        set;
    }

    public GameObject[] TipsList;
    public GameObject Content;
    public Slider slider;
    public Text ProgressText;
    public GameObject LoadingLarge, LoadingMedium;
    public Slider MediumSlider;
    public Text MediumProgressText;
    public Button PickImageRight, PickImageLeft;
    public Text FullText, ValueText;
    /// <summary>
    /// Index of the tip being shown. It is shared by the first-load carousel and by Pick.
    /// </summary>
    private int TexNum;

    public Texture[] TrialRomTips = new Texture[7];
    public RawImage TrialRomTipsImage;


    public Button FirstLoadPickImageRight, FirstLoadPickImageLeft;
    public Text FirstValueText, FirstFullText;
    public Image FirstTipsImage;
    public Sprite[] FirstTips = new Sprite[5];

    public Button NextBtn;

    public GameObject LoadingObj;
    public GameObject NextBtnObj;

    /// <summary>
    /// Displayed phase number. It starts at 1 and is bumped once, after the master phase.
    /// </summary>
    public int nowLoadingCount = 1;
    public Text NowLoadingCountText;

    private CompositeDisposable eventResources = new CompositeDisposable();

    /// <summary>
    /// False during the master phase and true from the asset phase on. It selects the progress
    /// formula in Init's update subscription.
    /// </summary>
    bool isMasterLoadEnd = false;

    void Awake()
    {        
        // TexNum starts at 0, so the first tip is labelled "1" of FirstTips.Length.
        FirstValueText.text = (TexNum + 1).ToString();
        FirstFullText.text = FirstTips.Length.ToString();
        FirstTipsImage.sprite = FirstTips[TexNum];
        Singleton<GameUIManager>.Instance.DeleteSceneFadeObj();
        Init();
        // Init runs before the coroutine, so GM and the progress subscription exist before any
        // counter changes.
        StartCoroutine(DownLoadStart());
    }

    void Init()
    {
        GM = GameManager.Instance;

        NowLoadingCountText.text = nowLoadingCount.ToString();

        // On application quit, queued requests are cancelled and event resources released.
        // TakeUntilDestroy drops this handler once the object is destroyed.
        MainThreadDispatcher.OnApplicationQuitAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(e =>
            {
                UniJsonQueue.Instance.CancelAll();
                GM.GameMaster.DisposeEventResources();
                eventResources.Dispose();
            });

        this.UpdateAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(e =>
                {
                    if (isMasterLoadEnd)
                    {
                        // For example, 3 master and 2 asset items done out of 8 gives 0.625 on the
                        // slider and "62.50％".
                        slider.value = ((GM.GameMaster.loadingCompCount + GM.GameMaster.assetLoadingCompCount)) / (float)GM.GameMaster.loadingCount;
                        var sliderValue = ((GM.GameMaster.loadingCompCount + GM.GameMaster.assetLoadingCompCount)) / (float)GM.GameMaster.loadingCount * 100;
                        // The text is capped at 100 when completions overshoot the count. The
                        // slider needs no cap, since Unity's Slider clamps its value to its range.
                        if (sliderValue >= 100f)
                        {
                            sliderValue = 100f;
                        }
                        ProgressText.text = System.Math.Round(sliderValue, 2, MidpointRounding.ToEven).ToString("0.00") + "％";
                    }
                    else
                    {
                        // In the master phase only master completions count; for example, 4 of 10
                        // gives 0.4 and "40.00％".
                        slider.value = (GM.GameMaster.loadingCompCount) / (float)GM.GameMaster.loadingCount;
                        var sliderValue = (GM.GameMaster.loadingCompCount) / (float)GM.GameMaster.loadingCount * 100;
                        if (sliderValue >= 100f)
                        {
                            sliderValue = 100f;
                        }
                        ProgressText.text = System.Math.Round(sliderValue, 2, MidpointRounding.ToEven).ToString("0.00") + "％";
                    }
                });

        FirstLoadPickImageRight.OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Stepping right wraps around: with 5 tips, index 4 goes back to 0.
                TexNum++;
                TexNum = TexNum % FirstTips.Length;
                FirstPick();
            })
            .AddTo(this);

        FirstLoadPickImageLeft.OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Stepping left from index 0 wraps to the last tip.
                TexNum--;
                if (TexNum < 0)
                {
                    TexNum = FirstTips.Length - 1;
                }
                TexNum = TexNum % FirstTips.Length;
                FirstPick();
            })
            .AddTo(this);
    }

    void FirstPick()
    {
        FirstValueText.text = (TexNum + 1).ToString();
        FirstTipsImage.sprite = FirstTips[TexNum];
    }    

    /// <summary>
    /// Shows the trial tip at TexNum, so TexNum must also fit within TrialRomTips.
    /// </summary>
    void Pick()
    {
        ValueText.text = (TexNum + 1).ToString();
        TrialRomTipsImage.texture = TrialRomTips[TexNum];
    }

    IEnumerator DownLoadStart()
    {
        // isBigLoad stays true for the whole sequence and is cleared on its last line.
        GameManager.Instance.isBigLoad = true;
        bool isFirst = false;

        //ローカルマスターリストの数読み込みでインクリメント
        GameMasterManager.Instance.IncrementLocalCheckListCount();

        // A stored master version of 0 marks a first install. That takes the first-download path
        // and later requires the Next button.
        if (GameMasterManager.Instance.GetMasterVersion() == 0)
        {
            isFirst = true;
            yield return StartCoroutine(GameMasterManager.Instance.FirstDownLoading(GameMasterManager.Instance.masterData));
        }
        else
        {
            yield return StartCoroutine(GameMasterManager.Instance.UpdateLocalData(GameMasterManager.Instance.masterData));
        }

        //ローカルマスターリストの読み込みを行う
        yield return StartCoroutine(GameMasterManager.Instance.LoadLocalCheckList());

        // Polls once per physics step until every counted master item has completed.
        while (true)
        {
            yield return new WaitForFixedUpdate();
            if (GameMasterManager.Instance.loadingCompCount >= GameMasterManager.Instance.loadingCount)
            {
                break;
            }
        }
        nowLoadingCount++;
        NowLoadingCountText.text = nowLoadingCount.ToString();

        //ロードカウントのリセット
        GameMasterManager.Instance.ResetLoadingCount();


        //マスターロード終了までの待機
        isMasterLoadEnd = true;

        // SetVersion has not run yet, so on a first install the version still reads 0 here. The
        // asset count is added only after the master wait loop.
        if (GameMasterManager.Instance.GetMasterVersion() == 0)
        {
            //初回起動時ループ終了後のため
            GameMasterManager.Instance.IncrementAssetCount();
        }
        // Sound and movie counts are added before InstallCpk, so the second wait loop includes
        // them.
        GameMasterManager.Instance.IncrementSoundFileCount();
        GameMasterManager.Instance.IncrementMovieFileCount();
        yield return StartCoroutine(GameMasterManager.Instance.InstallCpk());

        // After ResetLoadingCount, this waits until master and asset completions together reach
        // the new loadingCount.
        while (true)
        {
            yield return new WaitForFixedUpdate();
            if (GameMasterManager.Instance.loadingCompCount + GameMasterManager.Instance.assetLoadingCompCount >= GameMasterManager.Instance.loadingCount)
            {
                break;
            }
        }

        // Versions are stored from masterData here, before it is cleared below. Once stored, later
        // launches no longer take the first-install path.
        GameMasterManager.Instance.SetVersion(GameMasterManager.Instance.masterData["data"]["masterVer"].ToInt32(), GameMasterManager.Instance.masterData["data"]["assetVer"].ToInt32(), GameMasterManager.Instance.masterData["data"]["shaderVer"].ToInt32()
            , GameMasterManager.Instance.masterData["data"]["soundVer"].ToInt32(), GameMasterManager.Instance.masterData["data"]["movieVer"].ToInt32());
        if (isFirst)
        {
            // First() takes only one click, and the button is disabled inside the handler. The
            // loop yields one frame at a time until isNext is set.
            bool isNext = false;
            LoadingObj.SetActive(false);
            NextBtnObj.SetActive(true);
            NextBtn.OnClickAsObservable()
                        .First()
                        .Subscribe(_ =>
                        {
                            isNext = true;
                            NextBtn.interactable = false;
                        })
                        .AddTo(this);
            while (!isNext)
            {
                yield return 0;
            }
        }

        //シーン遷移ボタンを押してシーン遷移でアニメーションをさせるためここに記述
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        // Shader warmup runs after the small connect window is shown and before the frame rate is
        // set.
        yield return StartCoroutine(GameMasterManager.Instance.WarmupShader());

        Application.targetFrameRate = 30;
        // masterData is cleared and nulled only after SetVersion has read it; nothing below may
        // use it.
        GameMasterManager.Instance.masterData.Clear();
        GameMasterManager.Instance.masterData = null;
        GameMasterManager.Instance.DisposeEventResources();

        StartCoroutine(GameManager.Instance.CheckFlg());

        GMSingleton<GameManager>.Instance.isBigLoad = false;
    }

    /// <summary>
    /// Alternative loading flow. It installs no packages or movies, and on a first install it shows
    /// no Next button.
    /// </summary>
    IEnumerator TrialRomDownLoadStart()
    {
        //ローカルマスターリストの数読み込みでインクリメント
        if (GameMasterManager.Instance.GetMasterVersion() == 0)
        {
            GameMasterManager.Instance.IncrementSoundFileCount();
            GameMasterManager.Instance.FirstDownLoading(GameMasterManager.Instance.masterData);
        }
        else
        {
            // Updating is chosen when the tables entry is a non-empty object or any master, asset,
            // shader or sound version is newer than the stored one. For example, a masterVer of 12
            // against a stored 11 forces it. Otherwise the local master is loaded.
            if ((GameMasterManager.Instance.masterData["data"]["tables"].IsObject && GameMasterManager.Instance.masterData["data"]["tables"].Count != 0)
                || GameMasterManager.Instance.masterData["data"]["masterVer"].ToInt32() > GameMasterManager.Instance.GetMasterVersion()
                || GameMasterManager.Instance.masterData["data"]["assetVer"].ToInt32() > GameMasterManager.Instance.GetAssetVersion()
                || GameMasterManager.Instance.masterData["data"]["shaderVer"].ToInt32() > GameMasterManager.Instance.GetShaderVersion()
                || GameMasterManager.Instance.masterData["data"]["soundVer"].ToInt32() > GameMasterManager.Instance.GetSoundVersion())
            {
                GameMasterManager.Instance.IncrementSoundFileCount();
                GameMasterManager.Instance.UpdateLocalData(GameMasterManager.Instance.masterData);
            }
            else
            {
                GameMasterManager.Instance.LoadLocalMaster();
            }
        }

        //マスターロード終了までの待機
        while (true)
        {
            yield return new WaitForFixedUpdate();
            if (GameMasterManager.Instance.loadingCompCount >= GameMasterManager.Instance.loadingCount)
            {
                break;
            }
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        yield return StartCoroutine(GameMasterManager.Instance.WarmupShader());

        // The movie version is stored as 0 in this flow.
        GameMasterManager.Instance.SetVersion(GameMasterManager.Instance.masterData["data"]["masterVer"].ToInt32(), GameMasterManager.Instance.masterData["data"]["assetVer"].ToInt32()
            , GameMasterManager.Instance.masterData["data"]["shaderVer"].ToInt32(), GameMasterManager.Instance.masterData["data"]["soundVer"].ToInt32(), 0);

        GameMasterManager.Instance.masterData.Clear();
        GameMasterManager.Instance.masterData = null;
        GameMasterManager.Instance.DisposeEventResources();
        StartCoroutine(GameManager.Instance.CheckFlg());
    }
}
