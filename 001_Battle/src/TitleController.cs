/*
 * Runs the title screen: it plays or skips the intro, plays the title voice once, wires the title
 * buttons, and hands off to the game manager's login when start is tapped. Start picks between two
 * paths. If the opening flag is set, it jumps straight to the looping title animation. Otherwise
 * it waits for the intro or for a skip tap. Init then sets up first-login versus returning-player
 * buttons, an optional platform sign-in, and the back-button quit prompt. Shared flags tie the
 * handlers together: isDown blocks overlapping taps, isStart and isApplicationQuit gate the quit
 * prompt, and isAskedGooglePlayLogin decides when Update writes the sign-in state to preferences.
 * A graphics quality popup edits saved quality, resolution and battle effect settings, and may
 * clear downloaded data and contact the server before a change is applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class TitleController : MonoBehaviourCustom
{
    /// <summary>
    /// Init shows TapToStart with the user policy panel on a first login, and TapToStart_02
    /// otherwise; only the visible one gets a start handler.
    /// </summary>
    public Button TapToStart;
    public Button TapToStart_02;
    public Button TakeOverButton;
    public Button CacheClearButton;
    public Button UserPolicyButton;
    public Button TrialRomTapToStart;
    public Button QualitySettingButton;
    public GameObject UserPoricy;
    public Button GoogleLoginBtn;
    public Image GoogleLoginImage;
    /// <summary>
    /// Update picks the sprite by sign-in state: index 0 when signed out, index 1 when signed in.
    /// </summary>
    public Sprite[] GoogleLoginSprites = new Sprite[2];
    public Button GoogleAchieveBtn;
    public Button TitleInAnimSkipBtn;
    public Texture2D BlackTex;

    public Image Logo1;
    public Image Logo2;
    public TitleOpMovieController OpMovieController;

    /// <summary>
    /// Cleared only on the returning-player path; while it stays true, Update leaves the
    /// achievement button's visibility alone.
    /// </summary>
    private bool isFirst = true;
    /// <summary>
    /// Set while a tap is being handled, and every start and menu click filter drops clicks while
    /// it is true; after a start tap it is never reset, so the other filtered buttons stay dead
    /// during the transition.
    /// </summary>
    private bool isDown = false;
    /// <summary>
    /// Guards PlayVoice so the voice plays once, whether the timer or the skip button gets there
    /// first.
    /// </summary>
    private bool isVoice = false;
    /// <summary>
    /// Set by GoMyPage; once true, the back-button quit prompt no longer appears.
    /// </summary>
    private bool isStart = false;
    /// <summary>
    /// Becomes true only when the startup sign-in attempt finishes or is skipped; until then the
    /// back-button handler does nothing.
    /// </summary>
    private bool isApplicationQuit = false;

    public Animator LogoAnimator;
    public GameObject SceneFade;

    /// <summary>
    /// Holds the running WaitPlayVoice enumerator so the skip handler can stop that same instance.
    /// </summary>
    private IEnumerator coroutine;
    public Animator titleAnim;

    /// <summary>
    /// Set when the startup sign-in step has settled; from then on Update writes the live sign-in
    /// state to the "askingGoogleLogin" preference every frame.
    /// </summary>
    private bool isAskedGooglePlayLogin = false;

    public GameObject ImageQualityPrefab;

    void Awake()
    {
        // Awake runs before Start, which clears isTitleOpening, so this check still sees the
        // incoming value; it puts both animators in their loop states and covers the cut with a
        // short fade.
        if (!Singleton<GameDataManager>.Instance.isTitleOpening) { return; }
        StartCoroutine(FadeOut());
        titleAnim.SetBool("TapSkipFlag", true);
        SingletonMonoBehaviour<TitleObjects>.Instance.TitleBGAnim.SetBool("TapSkipFlag", true);
        SingletonMonoBehaviour<TitleObjects>.Instance.TitleBGAnim.Play("title_anim_loop");
        titleAnim.Play("Title_Loop");
        LogoAnimator.gameObject.SetActive(true);
        LogoAnimator.Play("LogoLoop");
    }

    void Start()
    {
        // Opening path: the movie timer starts at once, and the flag is cleared so the next visit
        // plays the intro and voice sequence in the else branch.
        if (Singleton<GameDataManager>.Instance.isTitleOpening)
        {
            OpMovieController.SetState(TitleOpMovieController.State.StartTime);
            Singleton<GameDataManager>.Instance.isTitleOpening = false;
        }
        else
        {
            // The enumerator is kept in a field so the skip handler below can stop this exact
            // coroutine.
            coroutine = WaitPlayVoice();
            StartCoroutine(coroutine);
            // One-shot skip: it forces both animators past the intro, cancels the pending timer,
            // and does at once what WaitPlayVoice would do after 9.4 s.
            TitleInAnimSkipBtn.OnClickAsObservable().First()
                .Subscribe(_ =>
                {
                    titleAnim.SetBool("TapSkipFlag", true);
                    SingletonMonoBehaviour<TitleObjects>.Instance.TitleBGAnim.SetBool("TapSkipFlag", true);
                    if (coroutine != null)
                    {
                        StopCoroutine(coroutine);
                    }
                    PlayVoice();
                    OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                })
                .AddTo(this);
        }

        Singleton<CriSoundManager>.Instance.PlaySceneBGM(SCENE_NAME.Title.GetSceneName());
        CtrlTitle();
    }

    private IEnumerator FadeOut()
    {
        // The fade is put under the global menu's root and moved to last sibling so it draws above
        // the title; it is destroyed after a fixed 0.35 s whatever its animation state.
        var fade = Instantiate(SceneFade);
        fade.transform.SetParent(SingletonMonoBehaviour<GlobalMenuController>.Instance.transform.root);
        fade.transform.SetAsLastSibling();
        Singleton<GameUIManager>.Instance.InitRectTransform(fade, Vector3.one);
        fade.GetComponent<Animator>().SetBool("SceneAnimFlag", true);
        fade.GetComponent<Animator>().Play("SceneFadeIn");
        yield return new WaitForSeconds(0.35f);
        Destroy(fade);
    }
    IEnumerator WaitPlayVoice()
    {
        // If the skip button already played the voice, the coroutine exits without restarting the
        // movie timer a second time.
        yield return new WaitForSeconds(9.4f);
        if (isVoice)
        {
            yield break;
        }
        PlayVoice();
        OpMovieController.SetState(TitleOpMovieController.State.StartTime);
    }

    private void PlayVoice()
    {
        if (isVoice)
        {
            return;
        }
        isVoice = true;
        Singleton<CriSoundManager>.Instance.PlaySystemSE("tc0001", "tc0001");
    }

    private void CtrlTitle()
    {
        Init();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Init()
    {
        // The key is the login id with "CheckTitleFirstLogin" appended; a missing key or a stored
        // 0 both count as a first login.
        if ((!PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId() + "CheckTitleFirstLogin"))
            || (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId() + "CheckTitleFirstLogin")
            && PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId() + "CheckTitleFirstLogin") == 0))
        {
            TapToStart.gameObject.SetActive(true);
            TapToStart_02.gameObject.SetActive(false);
            UserPoricy.SetActive(true);

            // The filter drops taps with two or more touches or while Escape is held, and First
            // makes the start one-shot, so GoMyPage and the login run only once.
            TapToStart.OnClickAsObservable()
                .Where(x => (!isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isDown))
                .First()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    OpMovieController.SetState(TitleOpMovieController.State.Disable);
                    isDown = true;
                    TapToStart.enabled = false;
                    StartCoroutine(GoMyPage());
                });
        }
        else
        {
            isFirst = false;
            TapToStart.gameObject.SetActive(false);
            TapToStart_02.gameObject.SetActive(true);
            UserPoricy.SetActive(false);

            TapToStart_02.OnClickAsObservable()
                .Where(x => (!isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isDown))
                .First()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    OpMovieController.SetState(TitleOpMovieController.State.Disable);
                    isDown = true;
                    TapToStart_02.enabled = false;
                    StartCoroutine(GoMyPage());
                })
                .AddTo(this);

            // Wired only for returning players; Update shows or hides this button by sign-in
            // state.
            GoogleAchieveBtn.OnClickAsObservable()
                .Where(x => (!Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    Social.ShowAchievementsUI();
                });
        }

        // The sign-in preference has three states: absent (never asked), 1 and 0. It is written as
        // 0 before authenticating, so the key exists on the next launch even if this attempt
        // fails, and success changes it to 1.
        if (!PlayerPrefs.HasKey("askingGoogleLogin"))
        {
            PlayerPrefs.SetInt("askingGoogleLogin", 0);
            OpMovieController.SetState(TitleOpMovieController.State.Disable);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            PlayGamesPlatform.Activate();
            // While the attempt runs, the movie is disabled and a loading window is shown. The
            // callback undoes both and sets the two flags that enable the quit prompt and Update's
            // preference writes.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    AchievementManager.CheckAchievement();
                    PlayerPrefs.SetInt("askingGoogleLogin", 1);
                }
                else
                {
                }
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                isAskedGooglePlayLogin = true;
                isApplicationQuit = true;
            });
        }
        else if (PlayerPrefs.GetInt("askingGoogleLogin") == 1 && !Social.localUser.authenticated)
        {
            OpMovieController.SetState(TitleOpMovieController.State.Disable);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    AchievementManager.CheckAchievement();
                }
                else
                {
                }
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                isAskedGooglePlayLogin = true;
                isApplicationQuit = true;
            });
        }
        else
        {
            // A stored 0 or an existing session means no attempt, so the quit prompt and
            // preference mirroring are enabled at once.
            isAskedGooglePlayLogin = true;
            isApplicationQuit = true;
        }

        GoogleLoginBtn.gameObject.SetActive(true);
        // The button toggles: it signs out an authenticated user and otherwise authenticates. Once
        // isAskedGooglePlayLogin is set, Update saves the result, so a sign-out here leads to the
        // stored-0 branch on the next launch.
        GoogleLoginBtn.OnClickAsObservable()
            .Where(x => (!Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                OpMovieController.SetState(TitleOpMovieController.State.Disable);
                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

                if (Social.localUser.authenticated)
                {
                    ((PlayGamesPlatform)Social.Active).SignOut();
                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                    OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                }
                else
                {
                    PlayGamesPlatform.Activate();
                    Social.localUser.Authenticate((bool success) =>
                    {
                        if (success)
                        {
                            AchievementManager.CheckAchievement();
                        }
                        else
                        {
                        }
                        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                        OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                    });
                }

            });


        // These buttons set isDown only around a synchronous call, so it blocks only re-entry
        // during that call. They lack First and can be pressed again after their popup closes.
        TakeOverButton.OnClickAsObservable()
            .Where(x => (!isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isDown))
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                OpMovieController.SetState(TitleOpMovieController.State.Disable);
                isDown = true;
                MakeTakeOver();
                isDown = false;
            })
            .AddTo(this);

        CacheClearButton.OnClickAsObservable()
            .Where(x => (!isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isDown))
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                OpMovieController.SetState(TitleOpMovieController.State.Disable);
                isDown = true;
                MakeCacheClear();
                isDown = false;
            })
            .AddTo(this);

        UserPolicyButton.OnClickAsObservable()
            .Where(x => (!isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isDown))
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                isDown = true;
                MakeUserPolicy();
                isDown = false;
            })
            .AddTo(this);

        // Unlike the others, this handler does not set isDown.
        QualitySettingButton.OnClickAsObservable()
            .Where(x => (!isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isDown))
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                OpMovieController.SetState(TitleOpMovieController.State.Disable);
                OpenGraphicsQuality();
            })
            .AddTo(this);

        CheckEndApplication();
    }

    private void CheckEndApplication()
    {
        // Registers the back-button handler for the title. The quit prompt appears only before
        // start has been tapped and after the sign-in step has settled.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            if (!isStart && isApplicationQuit)
            {
                OpMovieController.SetState(TitleOpMovieController.State.Disable);
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", "アプリケーションを終了しますか？", "はい", "いいえ",
                    () =>
                    {
                        Application.Quit();
                    },
                    () =>
                    {
                        // Choosing the second button registers this handler again and restarts the
                        // movie timer.
                        CheckEndApplication();
                        OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                    });
            }
        }, null);
    }

    void Update()
    {
        // Polled every frame, so a sign-in or sign-out from any handler shows up on the next frame
        // without explicit refresh calls.
        if (Social.localUser.authenticated)
        {
            if (!isFirst)
            {
                GoogleAchieveBtn.gameObject.SetActive(true);
            }
            GoogleLoginImage.sprite = GoogleLoginSprites[1];

            if (isAskedGooglePlayLogin)
            {
                PlayerPrefs.SetInt("askingGoogleLogin", 1);
            }
        }
        else
        {
            if (!isFirst)
            {
                GoogleAchieveBtn.gameObject.SetActive(false);
            }
            GoogleLoginImage.sprite = GoogleLoginSprites[0];

            if (isAskedGooglePlayLogin)
            {
                PlayerPrefs.SetInt("askingGoogleLogin", 0);
            }
        }
    }

    IEnumerator TrialRomInit()
    {
        // Waits 1.4 s before the one-shot start handler is attached, so earlier taps on that
        // button do nothing.
        yield return new WaitForSeconds(1.4f);

        TrialRomTapToStart.OnClickAsObservable()
            .First()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                StartCoroutine(TrialRomGoMyPage());
            });
    }

    void MakeTakeOver()
    {
        // The prefab goes under the UI controller's content layer with zero local position and
        // sizeDelta, so it takes the size of its anchor rectangle.
        GameObject obj = Instantiate(
            SingletonMonoBehaviour<TitleObjects>.Instance.TakeOverPref) as GameObject;

        obj.GetComponent<RectTransform>().SetSiblingIndex(0);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

        TakeOverManager com = obj.GetComponent<TakeOverManager>();
        // The take-over screen calls this on cancel to restart the movie timer that the click
        // handler disabled.
        com.cancelCallback = () =>
        {
            OpMovieController.SetState(TitleOpMovieController.State.StartTime);
        };
    }


    void MakeCacheClear()
    {
        GameObject obj = Instantiate(
            SingletonMonoBehaviour<TitleObjects>.Instance.CacheClearPref) as GameObject;

        obj.GetComponent<RectTransform>().SetSiblingIndex(0);
        // Parented to the canvas itself, not the content layer used for the take-over screen.
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

        PopupObjects com = obj.GetComponent<PopupObjects>();
        com.titleText.text = "キャッシュクリア";
        com.detailText.text = "キャッシュを削除しますか？\n削除後はコンテンツの再ダウンロード\nが発生します。（Wi-Fi推奨）\n削除すると端末内容量が増える場合や、\nゲーム進行不能の問題が解消される場合があります。";

        // Each choice is one-shot and ends when the other button is clicked, so only the first
        // choice acts. AddTo(obj) ties both subscriptions to the popup's lifetime.
        com.positiveBtn.OnClickAsObservable()
            .First()
            .TakeUntil(com.negativeBtn.OnClickAsObservable())
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                // Removes the back-button event registered at the end of this method before the
                // clear starts.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                StartCoroutine(CacheClear(obj, com.closeAnim));
            })
            .AddTo(obj);

        com.negativeBtn.OnClickAsObservable()
            .First()
            .TakeUntil(com.positiveBtn.OnClickAsObservable())
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                // The back button is disabled while the close animation runs and re-enabled only
                // after the popup is destroyed, so a back press cannot act on the closing popup.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(obj);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
                OpMovieController.SetState(TitleOpMovieController.State.StartTime);
            })
            .AddTo(obj);

        // A back press works like the negative button, but without disabling the back button
        // during the close animation.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(obj);
                    OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                });
        }, () =>
        {
            return;
        });
    }

    IEnumerator CacheClear(GameObject obj, OnEventWaitAnimator closeAnim)
    {
        // The movie is switched to NotFile before the game manager's cache clear runs. This
        // coroutine does not restart the movie timer afterwards.
        OpMovieController.SetState(TitleOpMovieController.State.NotFile);
        yield return StartCoroutine(GMSingleton<GameManager>.Instance.TitleCacheClear());
        closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
            Destroy(obj);
        });
    }

    void MakeUserPolicy()
    {
        Singleton<UserPolicyManager>.Instance.SetUserPolicy();
    }

    IEnumerator TrialRomGoMyPage()
    {
        titleAnim.SetBool("TitletapFlag", true);
        yield return new WaitForSeconds(0.8f);
        StartCoroutine(GMSingleton<GameManager>.Instance.Login());

    }

    IEnumerator GoMyPage()
    {
        // Setting isStart first keeps the quit prompt from appearing during the transition.
        isStart = true;
        NoahUnity.Noah.Instance.CloseBanner();
        titleAnim.SetBool("TitleFlag", false);
        // Waits 0.8 s for the title animation, then waits for a 1.5 s black fade on a new overlay.
        // The login coroutine is started without being waited on.
        yield return new WaitForSeconds(0.8f);
        yield return StartCoroutine(Singleton<GameUIManager>.Instance.FadeIO(true, MakeBlackFade(), Color.black, 1.5f));

        StartCoroutine(GMSingleton<GameManager>.Instance.Login());
    }
    GameObject MakeBlackFade()
    {
        GameObject obj = Instantiate(
            SingletonMonoBehaviour<TitleObjects>.Instance.BlackFade) as GameObject;

        // Placed like the take-over screen so the fade covers the content layer; the caller passes
        // it to FadeIO.
        RectTransform rt = obj.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = Vector3.zero;
        return obj;
    }

    #region 画質設定

    public void OpenGraphicsQuality()
    {
        StartCoroutine(openGraphicsQuality());
    }


    private IEnumerator openGraphicsQuality()
    {
        // The popup goes under the footer's root transform, not the canvas used by the other
        // popups.
        GameObject obj = Instantiate(ImageQualityPrefab) as GameObject;
        initObject(obj, SingletonMonoBehaviour<FooderController>.Instance.transform.root);

        // Eight toggles in on/off pairs: 0/1 graphics full/half, 2/3 screen full/half, 4/5 hit
        // effect on/off, 6/7 damage label animation on/off. For example, GraphicsHalfQuality 1
        // sets index 1, and isScreenQualityHalf true sets index 3 and clears index 2.
        List<bool> initToggleList = new List<bool>() { false, false, false, false, false, false, false, false };
        initToggleList[PlayerPrefs.GetInt("GraphicsHalfQuality", 0)] = true;
        initToggleList[2] = !Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf;
        initToggleList[3] = Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf;
        initToggleList[4] = Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive;
        initToggleList[5] = !Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive;
        initToggleList[6] = Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel;
        initToggleList[7] = !Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel;

        TogglePopup popup = obj.GetComponent<TogglePopup>();
        popup.InitCheck(initToggleList);
        // The listeners are added after InitCheck. Each plays the tap sound only when the value
        // differs from the last one recorded, then records it, so the list tracks what the popup
        // shows.
        popup.ToggleObjectList[0].toggle.onValueChanged.AddListener(x =>
        {
            if (initToggleList[0] != x)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
            }
            initToggleList[0] = x;
        });
        popup.ToggleObjectList[1].toggle.onValueChanged.AddListener(x =>
        {
            if (initToggleList[1] != x)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
            }
            initToggleList[1] = x;
        });
        popup.ToggleObjectList[2].toggle.onValueChanged.AddListener(x =>
        {
            if (initToggleList[2] != x)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
            }
            initToggleList[2] = x;
        });
        popup.ToggleObjectList[3].toggle.onValueChanged.AddListener(x =>
        {
            if (initToggleList[3] != x)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
            }
            initToggleList[3] = x;
        });
        popup.ToggleObjectList[4].toggle.onValueChanged.AddListener(x =>
        {
            if (initToggleList[4] != x)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
            }
            initToggleList[4] = x;
        });
        popup.ToggleObjectList[5].toggle.onValueChanged.AddListener(x =>
        {
            if (initToggleList[5] != x)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
            }
            initToggleList[5] = x;
        });
        popup.ToggleObjectList[6].toggle.onValueChanged.AddListener(x =>
        {
            if (initToggleList[6] != x)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
            }
            initToggleList[6] = x;
        });
        popup.ToggleObjectList[7].toggle.onValueChanged.AddListener(x =>
        {
            if (initToggleList[7] != x)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0008");
            }
            initToggleList[7] = x;
        });


        // Waits one frame, then clears the popup's button events and installs its own decide and
        // close actions.
        yield return 0;

        popup.ButtonEvent.AllEventClear();
        popup.ButtonEvent.Set(
         new List<UnityEngine.Events.UnityAction>() {
                () => {
                        // If the toggle for the saved graphics setting is no longer on, the
                        // graphics quality changed. That path needs confirmation because it
                        // deletes downloaded data.
                        if (!popup.ToggleObjectList[PlayerPrefs.GetInt("GraphicsHalfQuality", 0)].toggle.isOn)
                        {
                            OpenGraphicsQualityChangePopup(
                                    () => {
                                            // On confirmation, all asset bundles and master
                                            // storage are cleared and the local version data is
                                            // reset before the new settings are saved.
                                            Singleton<AssetBundleManager>.Instance.DeleteAllAssetBundle();
                                            Singleton<GameMasterManager>.Instance.StorageClear();
                                            Singleton<GameMasterManager>.Instance.SetLocalVersionData();

                                            // Toggle 0 on saves 0 (full); anything else saves 1
                                            // (half).
                                            PlayerPrefs.SetInt("GraphicsHalfQuality", popup.ToggleObjectList[0].toggle.isOn ? 0 : 1);

                                            // The comparison is made before the saved flag is
                                            // overwritten, because it needs the old value to
                                            // decide whether the resolution must be reapplied
                                            // after the server call.
                                            bool ScreenChange = popup.ToggleObjectList[3].toggle.isOn != Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf;
                                            Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf = popup.ToggleObjectList[3].toggle.isOn;
                                            Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.Save();

                                            StartCoroutine(changeQuality(() => {
                                                  if (ScreenChange)
                                                  {
                                                      StartCoroutine(changeScreenQuality());
                                                  }
                                                  popup.Close();
                                                  OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                                              }));
                                          },
                                    () => {
                                    return;
                                        // 何もしない
                                    }
                                );
                        }
                        else if(popup.ToggleObjectList[3].toggle.isOn != Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf)
                        {
                            Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.isScreenQualityHalf = popup.ToggleObjectList[3].toggle.isOn;
                            Singleton<GameDataManager>.Instance.prefsData.OtherPrefs.Save();
                            popup.Close();
                            StartCoroutine(changeScreenQuality());
                            OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                        }
                        else
                        {
                            popup.Close();
                            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                            OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                        }
                        // The battle settings are saved on every decide, in all three branches. On
                        // the graphics path they are saved before the confirmation popup is
                        // answered.
                        Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive = popup.ToggleObjectList[4].toggle.isOn;
                        Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel = popup.ToggleObjectList[6].toggle.isOn;
                        Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.Save();
                    },
                    // 決定
                () => {
                        // Closing saves nothing and restores the movie timer.
                        popup.Close();
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        OpMovieController.SetState(TitleOpMovieController.State.StartTime);
                        return;
                },
                    // 閉じる
        });
    }

    private void OpenGraphicsQualityChangePopup(UnityEngine.Events.UnityAction positiveAction, UnityEngine.Events.UnityAction negativeAction)
    {
        // Loaded from Resources by name and centred on the canvas.
        GameObject obj = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
        RectTransform rt = obj.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        PopupObjects com = obj.GetComponent<PopupObjects>();
        com.titleText.text = "確認";
        com.detailText.text = "画質設定が変更されました\n※もう一度DLが始まりますので\nWiFi環境での設定変更を推奨しております。";

        //進む
        Button posi = com.positiveBtn;
        if (posi != null)
        {
            posi.OnClickAsObservable()
            .Where(x => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First()
            .Subscribe(_ => {
                // Confirming sets IsGoBackLogo and clears the whole back-button list, not just the
                // last event, before the close animation runs the positive action.
                Singleton<GameSceneManager>.Instance.IsGoBackLogo = true;
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    positiveAction();
                    Destroy(obj);
                });
            });
        }

        //戻る
        Button napo = com.negativeBtn;
        if (napo != null)
        {
            napo.OnClickAsObservable()
                .Where(x => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
                .First()
                .Subscribe(_ =>
                {
                    // Cancelling removes only this popup's back event, then runs the negative
                    // action after the close animation.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                        negativeAction();
                        Destroy(obj);
                    });
                });
        }

        //最終ボタン
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                negativeAction();
                Destroy(obj);
            });
        }, SE_NAME.CANCEL, null);
    }

    private IEnumerator changeQuality(UnityEngine.Events.UnityAction callback)
    {
        // A loading window stays on top of the canvas for the whole request.
        GameObject LoadingWindow = (GameObject)Instantiate(Resources.Load("ConnectingSmall"));
        RectTransform rt = LoadingWindow.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.transform.SetAsLastSibling();
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector3.zero;

        // The current quality and battle settings go out as request parameters, with the app
        // version in the query, and each flag is sent as "0" or "1".
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("screen_half", PlayerPrefs.GetInt("isScreenQualityHalf", 0).ToString());
        param.Add("graphic_half", PlayerPrefs.GetInt("GraphicsHalfQuality", 0).ToString());
        param.Add("hit_effect", Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isHitEffectActive ? "1" : "0");
        param.Add("damage_label", Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel ? "1" : "0");


        string url = "https://api.game.example/combo/web/api/check/app?appv=" + Singleton<GameDataManager>.Instance.appData.GetVersion();
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(url, param, true, true, null, true))
        {

            // Polls every frame until the response is done; the server path is then taken from the
            // response's "data" field. The using block disposes of the response before the loading
            // window is removed and the callback runs.
            while (!nr.IsDone) { yield return 0; }
            Singleton<GameDataManager>.Instance.SetServerPath(nr.JsonData["data"]);

        }
        Destroy(LoadingWindow);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// 画質関連の変更処理と関数実行までのタイムラグ
    /// </summary>
    /// <returns></returns>
    private IEnumerator changeScreenQuality()
    {

        // A black overlay from BlackTex hides the screen while the resolution changes.
        GameObject LoadingWindow = Instantiate(SingletonMonoBehaviour<TitleObjects>.Instance.BlackFade) as GameObject;
        RawImage image = LoadingWindow.GetComponent<RawImage>();
        image.texture = BlackTex;

        RectTransform rt = LoadingWindow.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.transform.SetAsLastSibling();
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector3.zero;

        // The first time this runs, the current screen size is saved as a baseline. Later halvings
        // start from that saved size, not from a resolution that was already halved.
        if (!PlayerPrefs.HasKey("screenWidth") || !PlayerPrefs.HasKey("screenHeight"))
        {
            PlayerPrefs.SetInt("screenWidth", Screen.width);
            PlayerPrefs.SetInt("screenHeight", Screen.height);
        }

        // A missing or zero saved size is replaced by the current size, which is then applied at
        // full resolution.
        if (!PlayerPrefs.HasKey("screenWidth") || !PlayerPrefs.HasKey("screenHeight")
           || PlayerPrefs.GetInt("screenWidth") == 0 || PlayerPrefs.GetInt("screenHeight") == 0)
        {
            PlayerPrefs.SetInt("screenWidth", Screen.width);
            PlayerPrefs.SetInt("screenHeight", Screen.height);
            Screen.SetResolution(Screen.width, Screen.height, true, 30);
        }
        else if (PlayerPrefs.GetInt("isScreenQualityHalf", 0) > 0)
        {
            // Half quality halves the saved baseline with integer division; for example, 1920x1080
            // gives 960x540 and 1081 gives 540. The last argument is the preferred refresh rate,
            // 30 in every branch.
            int width = PlayerPrefs.GetInt("screenWidth") / 2;
            int height = PlayerPrefs.GetInt("screenHeight") / 2;
            Screen.SetResolution(width, height, true, 30);
        }
        else
        {
            Screen.SetResolution(PlayerPrefs.GetInt("screenWidth"), PlayerPrefs.GetInt("screenHeight"), true, 30);
        }

        // The overlay stays up for 0.3 s after the resolution call before it is removed.
        yield return new WaitForSeconds(0.3f);

        Destroy(LoadingWindow);
    }

    private void initObject(GameObject target, Transform parent)
    {
        RectTransform rt = target.GetComponent<RectTransform>();
        rt.SetParent(parent);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        // anchoredPosition and sizeDelta are zeroed as well as localPosition, so the object sits
        // exactly on its anchors.
        rt.anchoredPosition = Vector2.zero;
        rt.sizeDelta = Vector2.zero;

    }
    #endregion
}
