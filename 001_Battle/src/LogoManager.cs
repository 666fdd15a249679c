/*
 * Runs the startup logo sequence, then checks the server and chooses between the title screen and
 * login. Awake records the screen size and initializes the cache. Start waits for GameManager to
 * start, then runs CtrlLogo, which shows two logos one after the other, fades out the backdrop and
 * runs CheckServer before CheckTitle. The shared isEnd flag links each logo fade to its wait loop,
 * and the skip button sets it too. CheckServer must finish first, because it applies the server's
 * graphics settings and sets the server path that CheckTitle reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

public class LogoManager : MonoBehaviourCustom
{
    const string baseUrl = "api/user/login";

    /// <summary>
    /// Kept so the skip handler can stop the running fade; set to null once skipped.
    /// </summary>
    IEnumerator DorbetorLogoCoroutine;
    IEnumerator PHLogoCoroutine;
    /// <summary>
    /// スキップボタン
    /// </summary>
    public Button SkipButton;
    /// <summary>
    /// 終了フラグ
    /// </summary>
    bool isEnd = false;

    void Awake()
    {
		Application.targetFrameRate = 30;
        // Stores the screen size on the first run, so FirstGraphicsSetting halves this saved size
        // rather than a current size that may already be halved.
        if (!PlayerPrefs.HasKey("screenWidth") || !PlayerPrefs.HasKey("screenHeight"))
        {
            PlayerPrefs.SetInt("screenWidth", Screen.width);
            PlayerPrefs.SetInt("screenHeight", Screen.height);
        }

        // A saved zero for either side is replaced with the current size, and the resolution is
        // applied again at 30 Hz.
        if (!PlayerPrefs.HasKey("screenWidth") || !PlayerPrefs.HasKey("screenHeight") || PlayerPrefs.GetInt("screenWidth") == 0 || PlayerPrefs.GetInt("screenHeight") == 0)
        {
            PlayerPrefs.SetInt("screenWidth", Screen.width);
            PlayerPrefs.SetInt("screenHeight", Screen.height);
            Screen.SetResolution(Screen.width, Screen.height, true, 30);
        }

        if (Singleton<Config>.Instance.isUseFox)
        {
            FoxAwake();
        }

        CacheManager.Initialize();
    }

    void FoxAwake()
    {
        //fox開始
        FoxPlugin.sendStartSession();
        string url = "http://app-adforce.jp/ad/p/r?_site=SITE_ID&_article=ARTICLE_ID&_link=LINK_ID&_image=IMAGE_ID";
        FoxPlugin.sendConversion(url);
    }

    IEnumerator Start()
    {
        while (!GMSingleton<GameManager>.Instance.IsStarted)
        {
            yield return 0;
        }
        // Only the presence of the AndroidUpdata key matters here, not its value.
        if (PlayerPrefs.HasKey("AndroidUpdata"))
        {
            Storage.DeleteAndroidDirectory();
        }

        StartCoroutine(CtrlLogo());
    }

    IEnumerator CtrlLogo()
    {
        // Subscribed before the first fade starts, so a skip can land during either logo.
        SetSkip();

        //ロゴ表示
        DorbetorLogoCoroutine = Singleton<GameUIManager>.Instance.FadeIOSet(SingletonMonoBehaviour<LogoObjects>.Instance.DorbetorLogo, Color.white, 1f, 1f, 1f, () =>
        {
            isEnd = true;
        });

        StartCoroutine(DorbetorLogoCoroutine);

        // Polled each frame; set by the fade's completion callback or by a skip.
        while (isEnd != true)
        {
            yield return 0;
        }
        // Reset so the second logo's wait does not pass at once on the value left by the first.
        isEnd = false;

        //ロゴ表示
        PHLogoCoroutine = Singleton<GameUIManager>.Instance.FadeIOSet(SingletonMonoBehaviour<LogoObjects>.Instance.PhLogo, Color.white, 1f, 1f, 1f, () =>
        {
            isEnd = true;
        });

        StartCoroutine(PHLogoCoroutine);

        while (isEnd != true)
        {
            yield return 0;
        }

        isEnd = false;

        //黒背景表示
        yield return StartCoroutine(Singleton<GameUIManager>.Instance.FadeIO(false, SingletonMonoBehaviour<LogoObjects>.Instance.Back, Color.white, 1f));
        SingletonMonoBehaviour<LogoObjects>.Instance.Back.SetActive(false);

        // The loading window stays up through CheckServer; CheckTitle removes it only on the login
        // path.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        yield return StartCoroutine(CheckServer());
        yield return StartCoroutine(CheckTitle());
    }

    void SetSkip()
    {
        // Only clicks with fewer than two touches and no Escape key held count. A skip stops each
        // logo coroutine still referenced, hides its logo and sets isEnd so CtrlLogo moves on. A
        // skip during the first logo leaves the second logo to play normally.
        SkipButton.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
        {
            if (DorbetorLogoCoroutine != null)
            {
                StopCoroutine(DorbetorLogoCoroutine);
                DorbetorLogoCoroutine = null;
                SingletonMonoBehaviour<LogoObjects>.Instance.DorbetorLogo.SetActive(false);
                isEnd = true;
            }
            if (PHLogoCoroutine != null)
            {
                StopCoroutine(PHLogoCoroutine);
                PHLogoCoroutine = null;
                SingletonMonoBehaviour<LogoObjects>.Instance.PhLogo.SetActive(false);
                isEnd = true;
            }
        }).AddTo(this);
    }

    /// <summary>
    /// Applies four 0/1 flags from the server data: hit_effect, damage_label and screen_half become
    /// booleans that are true only for 1, while graphic_half is stored as its raw number.
    /// </summary>
    void FirstGraphicsSetting(JsonData json)
    {
        Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive = ZalviNixExtensions.ToInt32(json["hit_effect"]) == 1 ? true : false;
        Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel = ZalviNixExtensions.ToInt32(json["damage_label"]) == 1 ? true : false;
        Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.Save();
        Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf = ZalviNixExtensions.ToInt32(json["screen_half"]) == 1 ? true : false;
        Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.Save();
        PlayerPrefs.SetInt("GraphicsHalfQuality", ZalviNixExtensions.ToInt32(json["graphic_half"]));
        PlayerPrefs.Save();

        // Halves the saved size with integer division when the pref is above 0, e.g. 1920x1081
        // becomes 960x540; otherwise restores the full saved size.
        if (PlayerPrefs.GetInt("isScreenQualityHalf", 0) > 0)
        {
            int width = (PlayerPrefs.GetInt("screenWidth")/2);
            int height = (PlayerPrefs.GetInt("screenHeight")/2);
            Screen.SetResolution(width, height, true, 30);
        }
        else
        {
            Screen.SetResolution(PlayerPrefs.GetInt("screenWidth"), PlayerPrefs.GetInt("screenHeight"), true, 30);
        }
    }

    bool CheckGraphicsHalf(JsonData json)
    {
        if (ZalviNixExtensions.ToInt32(json["init_light_weight"]) == 1)
        {
            return true;
        }
        return false;
    }

    IEnumerator WaitGraphicsSetting(JsonData json)
    {
        //黒背景で待つ
        GameObject BlackWindow = Instantiate(SingletonMonoBehaviour<LogoObjects>.Instance.Back);
        Button btn = BlackWindow.GetComponent<Button>();
        if (btn != null)
        {
            // Disabling the copy's button means a tap on the cover does nothing.
            btn.enabled = false;
        }
        BlackWindow.SetActive(true);
        BlackWindow.name = "Black";
        RawImage image = BlackWindow.GetComponent<RawImage>();
        image.color = Color.black;
        RectTransform rt = BlackWindow.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.transform.SetAsLastSibling();
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        FirstGraphicsSetting(json);

        yield return new WaitForSeconds(0.3f);
        Destroy(BlackWindow);
    }

    IEnumerator CheckServer()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        yield return 0;
        string url = "https://web.game.example/combo/web/api/check/app?appv=" + Singleton<GameDataManager>.Instance.appData.GetVersion();
        // After first-run setup, the current settings go to the server as parameters; before that,
        // the request carries none.
        if (PlayerPrefs.GetInt("Initialize_GraphicsQuality", 0) == 1)
        {
            param.Add("screen_half", PlayerPrefs.GetInt("isScreenQualityHalf", 0).ToString());
            param.Add("graphic_half", PlayerPrefs.GetInt("GraphicsHalfQuality", 0).ToString());
            param.Add("hit_effect", Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive ? "1" : "0");
            param.Add("damage_label", Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel ? "1" : "0");
        }

        using (var nr = Singleton<NetworkManager>.Instance.Download(url, param, true, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
            // The returned data is applied on every launch, not only the first.
            yield return StartCoroutine(WaitGraphicsSetting(nr.JsonData["data"]));
            // First run only: when init_light_weight is 1, the graphics-quality popup runs before
            // the flag is set, so later launches skip this branch.
            if (PlayerPrefs.GetInt("Initialize_GraphicsQuality", 0) == 0)
            {
                //SetGraphicsQualityを呼ばれた場合は既にInitfalizeされている
                if (CheckGraphicsHalf(nr.JsonData["data"]))
                {
                    yield return StartCoroutine(Singleton<GameUIManager>.Instance.ctrlPopup.ChangeGraphicsQuality());
                }
                PlayerPrefs.SetInt("Initialize_GraphicsQuality", 1);
            }
            // Comes before every GetServerProgramPath call in this class, all of which follow this
            // line.
            Singleton<GameDataManager>.Instance.SetServerPath(nr.JsonData["data"]);

            Singleton<GameMasterManager>.Instance.SetLocalVersionData();

            if (!Singleton<Config>.Instance.ProductionEnvironment)
            {
                // Outside production, a change of server since the last run clears the development
                // cache; on the first run there is no saved key, so nothing is cleared.
                if (PlayerPrefs.HasKey("LastConnectServer") && PlayerPrefs.GetString("LastConnectServer") != Singleton<GameDataManager>.Instance.GetServerProgramPath())
                {
                    //サーバが違うためローカルをクリア
                    yield return StartCoroutine(GMSingleton<GameManager>.Instance.DevelopmentCacheClear());
                }
                PlayerPrefs.SetString("LastConnectServer", Singleton<GameDataManager>.Instance.GetServerProgramPath());
            }
        }
    }

    IEnumerator CheckTitle()
    {
        using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + baseUrl, null, true, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            bool isMenuLogOut = Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isMenuLogOut;
            // Goes to the title scene when the server's title flag is 1 or a menu logout was
            // recorded, clearing the logout flag so it acts only once; otherwise removes the
            // loading window and starts the login.
            if (ZalviNixExtensions.ToInt32(nr.JsonData["data"]["title"]) == 1 || isMenuLogOut)
            {
                Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isMenuLogOut = false;
                Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.Save();
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Title);
            }
            else
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                StartCoroutine(GMSingleton<GameManager>.Instance.Login());
            }
        }
    }
}
