/*
 * Runs tutorial commands found in the adventure scenario text and drives the popups and movies
 * they open. The parsing routines share the scenario cursor ScenarioConut in AdventureController's
 * ctrlData. Each one steps the cursor back one character, then scans forward to the closing ']'
 * and reads each ",name=" parameter through GetInt. A popup command stores PopupId and PopupType,
 * and the wait command later passes them to SetEndAction. SetEndAction shows the matching popup;
 * when it closes, it runs and clears the pending PlayAction, copies isScenarioEnd into isTutoEnd
 * and hides TutoRoot. Movies opened from a popup close on their button, on the back button or when
 * playback ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;

/// <summary>
/// AdventureTutorialController.
/// </summary>
public class AdventureTutorialController : MonoBehaviourCustom
{
    /// <summary>
    /// 効果待ちか.
    /// </summary>
    public bool isWait = false;
    /// <summary>
    /// 魂の結晶のアニメーション.
    /// </summary>
    public bool isSoulAnim = false;

    /// <summary>
    /// ムービーコルーチン.
    /// </summary>
    private IEnumerator MovieCoroutine;

    /// <summary>
    /// 待機処理.
    /// </summary>
    public IEnumerator TutoWait()
    {
        // isWait stays true for the whole coroutine, including the time spent waiting on
        // isTutoWait, so other code can poll it to tell that a tutorial pause is in progress.
        isWait = true;
        // The scan below moves the cursor to the ']' that closes this command. If there is no ']',
        // it stops at the end of the text.
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut -= 1;
        // ]を探すまで進める
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
        }

        // isTutoWait is set before SetEndAction runs, so a PlayAction invoked at once by the
        // no-popup path already sees it as true. The loop then blocks, checking once per frame,
        // until the flag becomes false.
        Singleton<AdventureController>.Instance.ctrlData.isTutoWait = true;
        SetEndAction();

        while (Singleton<AdventureController>.Instance.ctrlData.isTutoWait)
        {
            yield return 0;
        }
        // After the wait, TutoRoot is shown again because SetEndAction's close paths hide it, and
        // skipping is switched off. PopupId and PopupType return to -1, so a later wait with no
        // new popup command takes SetEndAction's no-popup branch.
        Singleton<AdventureController>.Instance.ctrlObj.TutoRoot.SetActive(true);
        Singleton<AdventureController>.Instance.ctrlData.isSkip = false;
        isWait = false;
        Singleton<AdventureController>.Instance.ctrlData.PopupId = -1;
        Singleton<AdventureController>.Instance.ctrlData.PopupType = -1;
    }

    /// <summary>
    /// ポップアップの設定.
    /// </summary>
    public void SetPopup()
    {
        // Example: for ",id=1,type=0]", the first ',' collects the name "id" up to '=' and GetInt
        // gives setId = 1. The second ',' gives setType = 0, and the ']' ends the scan. Unknown
        // names are ignored, and a missing parameter leaves -1.
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut -= 1;
        int setId = -1;
        int setType = -1;
        // ,を探して保存するまで
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            // ,を探したら,引数の種類を使用して格納
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                // Collects the characters between ',' and '=' as the parameter name. The value
                // itself is read by GetInt from the shared cursor.
                string param_name = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param_name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
                }
                switch (param_name)
                {
                    case "id":
                        setId = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "type":
                        setType = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    default:
                        break;
                }
            }
            // Moves past the current character; after a parameter, it moves on from wherever
            // GetInt left the cursor.
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
        }
        // Values are stored only after the whole command is scanned. A command without id
        // therefore overwrites any earlier PopupId with -1.
        Singleton<AdventureController>.Instance.ctrlData.PopupId = setId;
        Singleton<AdventureController>.Instance.ctrlData.PopupType = setType;
    }

    /// <summary>
    /// シナリオの背景の設定.
    /// </summary>
    public void SetActiveBack()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut -= 1;
        // Defaults to true, so a command without enable shows TutoScreen. enable=0 hides it, and
        // any other integer shows it.
        bool IsActive = true;
        // ,を探して保存するまで
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            // ,を探したら,引数の種類を使用して格納
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param_name = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param_name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
                }
                switch (param_name)
                {
                    case "enable":
                        IsActive = Singleton<AdventureController>.Instance.GetInt() == 0 ? false : true;
                        break;
                    default:
                        break;
                }
            }
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
        }
        Singleton<AdventureController>.Instance.ctrlObj.TutoScreen.SetActive(IsActive);
    }

    /// <summary>
    /// AdventureTextCheck終了後に入れる処理.
    /// </summary>
    public void SetEndAction()
    {
        // The skip button is hidden on both paths, with or without a popup.
        Singleton<AdventureController>.Instance.ctrlButton.SkipButton.gameObject.SetActive(false);
        // PopupType -1 means no popup was requested, and the else branch then finishes the step at
        // once.
        if (Singleton<AdventureController>.Instance.ctrlData.PopupType != -1)
        {
            // Type 0 uses TutorialPopup02 and every other type uses TutorialPopup01.
            // SetPopupDetail fills in text and buttons only for types 0 and 1.
            GameObject PopupList = Singleton<AdventureController>.Instance.ctrlData.PopupType == 0 ? Instantiate(Singleton<AdventureController>.Instance.ctrlObj.TutorialPopup02) : Instantiate(Singleton<AdventureController>.Instance.ctrlObj.TutorialPopup01);
            PopupList.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.TutoRoot.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(PopupList, Vector3.one);

            PopupObjects PopupCom = PopupList.GetComponent<PopupObjects>();

            //　Androidのバックボタン終了設定.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                // The back button closes the popup. Back presses are disabled while closeAnim
                // waits for PopupFlag to turn false. Then the pending PlayAction runs once,
                // isTutoEnd takes the value of isScenarioEnd, TutoRoot is hidden and the popup is
                // destroyed.
                Singleton<BackButtonManager>.Instance.SetEneble(false);

                PopupCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.PlayAction != null)
                    {
                        // PlayAction is copied and cleared before it is invoked. This means it
                        // cannot run twice if another close path fires, and a new PlayAction
                        // assigned by the action itself is not wiped afterwards.
                        System.Action act = Singleton<AdventureController>.Instance.ctrlData.PlayAction;
                        Singleton<AdventureController>.Instance.ctrlData.PlayAction = null;
                        act();
                    }
                    Singleton<AdventureController>.Instance.ctrlData.isTutoEnd = Singleton<AdventureController>.Instance.ctrlData.isScenarioEnd;
                    Singleton<AdventureController>.Instance.ctrlObj.TutoRoot.SetActive(false);

                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(PopupList);
                });

            }, null);

            SetPopupDetail(PopupCom);
        }
        else
        {
            // With no popup, the same completion steps run at once within this call, before
            // TutoWait starts waiting.
            if (Singleton<AdventureController>.Instance.ctrlData.PlayAction != null)
            {
                System.Action act = Singleton<AdventureController>.Instance.ctrlData.PlayAction;
                Singleton<AdventureController>.Instance.ctrlData.PlayAction = null;
                act();
            }
            Singleton<AdventureController>.Instance.ctrlData.isTutoEnd = Singleton<AdventureController>.Instance.ctrlData.isScenarioEnd;
            Singleton<AdventureController>.Instance.ctrlObj.TutoRoot.SetActive(false);
        }
    }

    /// <summary>
    /// ポップアップの使い方説明.
    /// </summary>
    /// <param name="com">Popup.</param>
    private void SetPopupDetail(PopupObjects com)
    {
        // Type 0 is a yes/no prompt that offers an explanation movie. PopupId 0, 1 and 2 choose
        // the text, and any other id leaves the prefab's text as it is.
        if (Singleton<AdventureController>.Instance.ctrlData.PopupType == 0)
        {
            // 移動.
            if (Singleton<AdventureController>.Instance.ctrlData.PopupId == 0)
            {
                com.detailText.text = "「移動」の\n説明を見ますか？";
            }

            // 攻撃.
            else if (Singleton<AdventureController>.Instance.ctrlData.PopupId == 1)
            {
                com.detailText.text = "「攻撃」の\n説明を見ますか？";
            }

            // ボス.
            else if (Singleton<AdventureController>.Instance.ctrlData.PopupId == 2)
            {
                com.detailText.text = "「ボス」の\n説明を見ますか？";
            }

            // 「はい」の機能.
            com.positiveBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && Input.GetKey(KeyCode.Escape) == false)
                .First()
                .Repeat()
                .Subscribe(_ =>
                {
                    // The Where filter drops clicks while two or more touches are down or Escape
                    // is held. First followed by Repeat resubscribes after each click, so Yes can
                    // be pressed again to replay the movie. Movie ids start at 1, so PopupId 0
                    // plays movie 1.
                    MakeMovieObj(Singleton<AdventureController>.Instance.ctrlData.PopupId + 1, () =>
                    {
                        // 移動.
                        if (Singleton<AdventureController>.Instance.ctrlData.PopupId == 0)
                        {
                            com.detailText.text = "もう一度「移動」の\n説明を見ますか？";
                        }

                        // 攻撃.
                        else if (Singleton<AdventureController>.Instance.ctrlData.PopupId == 1)
                        {
                            com.detailText.text = "もう一度「攻撃」の\n説明を見ますか？";
                        }

                        // ボス.
                        else if (Singleton<AdventureController>.Instance.ctrlData.PopupId == 2)
                        {
                            com.detailText.text = "もう一度「ボス」の\n説明を見ますか？";
                        }
                    });
                });

            // 「いいえ」の機能.
            com.negativeBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && Input.GetKey(KeyCode.Escape) == false)
                .First()
                .Subscribe(_ =>
                {
                    // No is taken once, since it closes the popup, and back presses are disabled
                    // while the close animation runs.
                    Singleton<BackButtonManager>.Instance.SetEneble(false);

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        //　Androidのバックボタン終了設定.
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                        // The DeleteLastEvent call just above removes the back-button handler that
                        // SetEndAction registered for this popup, so the back button cannot close
                        // a popup that is already destroyed.
                        if (Singleton<AdventureController>.Instance.ctrlData.PlayAction != null)
                        {
                            System.Action act = Singleton<AdventureController>.Instance.ctrlData.PlayAction;
                            Singleton<AdventureController>.Instance.ctrlData.PlayAction = null;
                            act();
                        }
                        Singleton<BackButtonManager>.Instance.SetEneble(true);

                        // TutoRoot is hidden here, and TutoWait shows it again once isTutoWait
                        // clears.
                        Destroy(com.gameObject);
                        Singleton<AdventureController>.Instance.ctrlObj.TutoRoot.SetActive(false);
                        Singleton<AdventureController>.Instance.ctrlData.isTutoEnd = Singleton<AdventureController>.Instance.ctrlData.isScenarioEnd;
                    });
                });
        }
        else if (Singleton<AdventureController>.Instance.ctrlData.PopupType == 1)
        {
            // 仲間加入.
            if (Singleton<AdventureController>.Instance.ctrlData.PopupId == 0)
            {
                com.detailText.text = "セシルとノエルがパーティーに加わりました。\n味方キャラクターはオートで戦闘を行います。";
            }

            // クレリック.
            else if (Singleton<AdventureController>.Instance.ctrlData.PopupId == 1)
            {
                com.detailText.text = "タイプ：クレリックは味方を回復してくれます。\n危なくなったら回復してくれるのを待ちましょう。";
            }

            // アーチャー.
            else if (Singleton<AdventureController>.Instance.ctrlData.PopupId == 2)
            {
                com.detailText.text = "タイプ：アーチャーは遠距離から大ダメージを与えますが\n体力が低いので敵を近付かせないように守りましょう。";
            }

            // 「閉じる」の機能.
            com.positiveBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && Input.GetKey(KeyCode.Escape) == false)
                .First()
                .Subscribe(_ =>
                {
                    // Type 1 is a notice with a single close button. It is taken once and closes
                    // with the same sequence as No, including removing the back-button handler.
                    Singleton<BackButtonManager>.Instance.SetEneble(false);

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        //　Androidのバックボタン終了設定.
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                        if (Singleton<AdventureController>.Instance.ctrlData.PlayAction != null)
                        {
                            System.Action act = Singleton<AdventureController>.Instance.ctrlData.PlayAction;
                            Singleton<AdventureController>.Instance.ctrlData.PlayAction = null;
                            act();
                        }
                        Singleton<BackButtonManager>.Instance.SetEneble(true);

                        Destroy(com.gameObject);
                        Singleton<AdventureController>.Instance.ctrlObj.TutoRoot.SetActive(false);
                        Singleton<AdventureController>.Instance.ctrlData.isTutoEnd = Singleton<AdventureController>.Instance.ctrlData.isScenarioEnd;
                    });
                });
        }
    }

    /// <summary>
    /// ムービーを再生する.
    /// </summary>
    /// <param name="id">movie id</param>
    private void MakeMovieObj(int id, System.Action action)
    {
        //　既に再生してる場合は終了.
        if (Singleton<AdventureController>.Instance.ctrlObj.TutorialMovei != null)
        {
            // If a movie object already exists, nothing happens and action is not invoked, so the
            // prompt text stays unchanged.
            return;
        }
        GameObject obj = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.TutorialMoveiPre);
        obj.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.TutoRoot.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        // The prefab's first child must hold a "Button" child and a TutoMovieController, and both
        // are looked up from it.
        Transform child = obj.transform.GetChild(0);

        // Three paths close the movie: this button, the back-button handler below, and
        // CheckMovieEnd when playback ends. Each one destroys TutorialMovei, nulls it so another
        // movie can open, and invokes action. The button and back-button paths stop MovieCoroutine
        // first, so the end watcher cannot invoke action a second time.
        child.FindChild("Button").GetComponent<Button>().OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && Input.GetKey(KeyCode.Escape) == false)
            .First()
            .Subscribe(_ =>
        {
            // バックボタンイベントの削除
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            // The DeleteLastEvent above removes the back-button handler pushed later in this call,
            // which sits on top of the popup's own handler.
            if (MovieCoroutine != null)
            {
                StopCoroutine(MovieCoroutine);
            }
            Destroy(Singleton<AdventureController>.Instance.ctrlObj.TutorialMovei);
            Singleton<AdventureController>.Instance.ctrlObj.TutorialMovei = null;
            action();
        });

        // Androidのバックボタン終了設定.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            if (MovieCoroutine != null)
            {
                StopCoroutine(MovieCoroutine);
            }
            Destroy(Singleton<AdventureController>.Instance.ctrlObj.TutorialMovei);
            Singleton<AdventureController>.Instance.ctrlObj.TutorialMovei = null;
            action();
        }, null);
        TutoMovieController tutoComp = child.GetComponent<TutoMovieController>();
        tutoComp.isCPK = true;
        // MovieBinder is zero-based while id starts at 1, hence id - 1.
        tutoComp.Binder = Singleton<AdventureController>.Instance.ctrlData.MovieBinder[id - 1];
        string name = "ios";
        // IS_ANDROID is a constant true, so the platform tag is always "and".
        const bool IS_ANDROID= true;
        if (IS_ANDROID)
        {
            name = "and";
        }
        // Only CpkFileName changes with id; FilePath is the same for every movie.
        tutoComp.CpkFileName = "dt" + (id).Complete(4) + "_" + name + "_usm.usm";
        tutoComp.FilePath = "/Movie/op0001_usm.usm";
        tutoComp.Init(0);
        // The reference is stored after Init, so the early return above treats a movie as open
        // from this point on.
        Singleton<AdventureController>.Instance.ctrlObj.TutorialMovei = obj;

        // Any earlier end watcher is stopped, so only the watcher for this movie can fire action.
        if (MovieCoroutine != null)
        {
            StopCoroutine(MovieCoroutine);
        }
        MovieCoroutine = CheckMovieEnd(tutoComp, action);
        StartCoroutine(MovieCoroutine);
    }

    /// <summary>
    /// 動画が終わったらムービーオブジェクトを削除します.
    /// </summary>
    /// <returns>The movie end.</returns>
    /// <param name="ctrlMovie">Ctrl movie.</param>
    private IEnumerator CheckMovieEnd(TutoMovieController ctrlMovie, System.Action action)
    {
        // Polls each frame until the movie reports its end. It then removes this movie's
        // back-button handler and tears the movie down the same way the manual paths do.
        while (!ctrlMovie.IsPlayEnd())
        {
            yield return 0;
        }
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        Destroy(Singleton<AdventureController>.Instance.ctrlObj.TutorialMovei);
        Singleton<AdventureController>.Instance.ctrlObj.TutorialMovei = null;
        action();
    }

    /// <summary>
    /// 魂結晶のアニメーションの設定.
    /// </summary>
    public IEnumerator TutoSoulCrystal()
    {
        // isSoulAnim stays true from the start of parsing until the animation wait below ends, so
        // callers can poll it. Only anim_flag is recognised, and a missing flag counts as false.
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut -= 1;
        bool isAnim = false;
        isSoulAnim = true;
        // ,を探して保存するまで
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            // ,を探したら,引数の種類を使用して格納
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param_name = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param_name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
                }
                switch (param_name)
                {
                    case "anim_flag":
                        isAnim = Singleton<AdventureController>.Instance.GetInt() == 0 ? false : true;
                        break;
                    default:
                        break;
                }
            }
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut += 1;
        }
        // With anim_flag set, the crystal is created before TutoIconFocusFlag is raised, so the
        // focus animation has a crystal to show. The one-frame yield lets the Animator pick up the
        // value, and 0.8 s then covers the animation.
        if (isAnim)
        {
            Singleton<AdventureController>.Instance.ctrlInstance.InstanceSoulCrystal();
            Animator anim = Singleton<AdventureController>.Instance.ctrlObj.TutorialCrystalFocus.GetComponent<Animator>();
            anim.SetBool("TutoIconFocusFlag", isAnim);
            yield return 0;
            yield return new WaitForSeconds(0.8f);
            isSoulAnim = false;
        }
        else
        {
            // With anim_flag 0, the flag is lowered first. The crystal is destroyed only after one
            // frame plus 0.3 s, which leaves time for the closing animation before it is removed.
            Animator anim = Singleton<AdventureController>.Instance.ctrlObj.TutorialCrystalFocus.GetComponent<Animator>();
            anim.SetBool("TutoIconFocusFlag", isAnim);
            yield return 0;
            yield return new WaitForSeconds(0.3f);
            Singleton<AdventureController>.Instance.ctrlInstance.DestroySoulCrystal();
            isSoulAnim = false;
        }
    }
}
