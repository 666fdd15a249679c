/*
 * Runs a two-step birth-date check on the shop screen: a notice popup whose OK button opens an
 * input popup with year and month pickers. The input popup's OK sends the chosen year and month to
 * the server, and the server's summary and message are shown in a result popup built from the same
 * notice prefab. MakeAgeCheck must run first, because it stores the parent canvas and the
 * ShopController that every later step uses. Popup children are found by GameObject name. While a
 * popup is closing, ShopController.isAnimEnd is set true and isChargePushOk false, and both are
 * restored once it is destroyed. The cancel, input-OK and result-OK buttons ignore clicks while
 * isAnimEnd is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using UniRx;


/// <summary>
/// 生年月日確認画面
/// </summary>
public class AgeCheckController : MonoBehaviourCustom
{
    /// <summary>年齢確認オブジェクト</summary>
    [SerializeField]
    public GameObject BirthdayCheck;
    /// <summary>年齢確認入力オブジェクト</summary>
    [SerializeField]
    public GameObject BirthdayInput;
    /// <summary>年　ドラムロールオブジェクト</summary>
    [SerializeField]
    public GameObject YearDramRollPre;
    /// <summary>月　ドラムロールオブジェクト</summary>
    [SerializeField]
    public GameObject MonthDramRollPre;
    /// <summary>スワイプ中のオブジェクト</summary>
    public Transform swipeTrans;

    /// <summary>年齢確認画面オブジェクト</summary>
    private GameObject ageCheckObj;
    /// <summary>年齢確認画面アニメーター</summary>
    private Animator ageCheckAnim;
    /// <summary>年齢確認入力画面オブジェクト</summary>
    private GameObject ageInputObj;
    /// <summary>ドラムロールリストのオブジェクト</summary>
    private GameObject yearDramObj;
    /// <summary>ドラムロールリストのオブジェクト</summary>
    private GameObject monthDramObj;
    /// <summary>年確認用テキスト</summary>
    private Text yearText;
    /// <summary>月確認用テキスト</summary>
    private Text monthText;
    /// <summary>ショップのコントローラ</summary>
    private ShopController ctrlShop;
    /// <summary>生年月日確認オブジェクトのアニメーター</summary>
    private OnEventWaitAnimator ageInputAnimator;
    /// <summary>親キャンバスオブジェクト</summary>
    private GameObject parentCanvasObj;
    /// <summary>選択された年</summary>
    private int selectYear = 1995;
    /// <summary>選択された月</summary>
    private int selectMonth = 1;
    /// <summary>生年月日確認に押されたかどうか</summary>
    private bool isAgeCheckPushOk = true;


    /// <summary>
    /// 年齢確認画面生成
    /// </summary>
    /// <param name="summary">概要</param>
    /// <param name="message">詳細</param>
    /// <param name="parentCanvas">親キャンバスオブジェクト</param>
    public void MakeAgeCheck(string summary, string message, GameObject parentCanvas)
    {
        // ctrlShop comes from this same GameObject, and every close routine writes its flags
        // without a null check, so a ShopController must sit beside this component.
        this.parentCanvasObj = parentCanvas;
        this.ctrlShop = this.gameObject.GetComponent<ShopController>();

        //年齢確認画面生成
        var agecheckObj = Instantiate(this.BirthdayCheck) as GameObject;
        agecheckObj.transform.SetParent(this.parentCanvasObj.transform);
        GameUIManager.Instance.InitRectTransform(agecheckObj, Vector3.one);
        // BackButtonTarget marks this popup for BackButtonManager, which gets its handlers in the
        // SetEvent call after the loop.
        BackButtonTarget backbtnTarget = agecheckObj.AddComponent<BackButtonTarget>();
        this.ageCheckObj = agecheckObj;

        //テキスト更新
        var ageCheckTrans = agecheckObj.GetComponentsInChildren<Transform>();
        // Each descendant is matched by name alone, so a prefab whose children are named
        // differently leaves that field unset. For example, without a "Root" child, ageCheckAnim
        // stays null and the close coroutine skips the animation but still waits its 0.3 seconds.
        foreach (var t in ageCheckTrans)
        {
            if (t.name == "TitleText")
            {
                var text = t.GetComponent<Text>();
                text.text = summary;
            }
            else if (t.name == "Text" && t.parent.name == "Content")
            {
                var text = t.GetComponent<Text>();
                // The font size is forced to 26 only on this notice popup; the result popup built
                // in MakeAgeCheckEndPopup keeps the prefab's size.
                text.fontSize = 26;
                text.text = message;
            }
            else if (t.name == "Root")
            {
                this.ageCheckAnim = t.GetComponent<Animator>();
            }
            else if (t.name == "BtnRoot")
            {
                this.AgeCheckOkButton(t.GetComponent<Button>());
            }
        }
        // The back key only closes the notice; unlike the OK button, it does not open the input
        // popup.
        BackButtonManager.Instance.SetEvent(backbtnTarget, () =>
        {
            //戻る処理
            this.CloseAgeCheckPopup();
        }, SE_NAME.OK_SMALL);
    }

    /// <summary>
    /// 年齢確認画面OKボタン
    /// </summary>
    /// <param name="button">ボタンオブジェクト</param>
    private void AgeCheckOkButton(Button button)
    {
        // The Where filter drops clicks made with two or more touches or while Escape is held.
        // First then ends the subscription after one accepted click, so this button acts once per
        // popup instance.
        button
            .OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                // The close runs as a coroutine, so the input popup is created in the same frame
                // while the notice is still animating out.
                this.CloseAgeCheckPopup();
                //「生年月日入力画面」を生成
                this.MakeAgeInput();
            });
    }

    /// <summary>
    /// 年齢確認画面を閉じる
    /// </summary>
    private void CloseAgeCheckPopup()
    {
        this.StartCoroutine(this.CloseAgeCheckCoroutine());
    }

    /// <summary>
    /// 年齢確認画面を閉じるコルーチン
    /// </summary>
    private IEnumerator CloseAgeCheckCoroutine()
    {
        // These flags stay set until the popup is destroyed, and the other buttons' Where clauses
        // reject clicks while isAnimEnd is true.
        this.ctrlShop.isAnimEnd = true;
        this.ctrlShop.isChargePushOk = false;
        //年齢確認画面を閉じるアニメーション
        if (this.ageCheckAnim != null)
        {
            this.ageCheckAnim.SetBool("PopupFlag", false);
        }

        //アニメーション分待機
        yield return new WaitForSeconds(0.3f);

        Destroy(this.ageCheckObj);
        this.ageCheckObj = null;
        this.ctrlShop.isChargePushOk = true;
        this.ctrlShop.isAnimEnd = false;
    }

    /// <summary>
    /// 生年月日入力画面を作成
    /// </summary>
    private void MakeAgeInput()
    {
        //生年月日入力画面生成
        var ageinputObj = Instantiate(this.BirthdayInput) as GameObject;
        ageinputObj.transform.SetParent(this.parentCanvasObj.transform);
        GameUIManager.Instance.InitRectTransform(ageinputObj, Vector3.one);
        BackButtonTarget backbtnTarget = ageinputObj.AddComponent<BackButtonTarget>();
        this.ageInputObj = ageinputObj;

        //テキスト更新
        var ageInputTrans = ageinputObj.GetComponentsInChildren<Transform>(true);
        foreach (var t in ageInputTrans)
        {
            // Unnamed objects are skipped before the name tests.
            if (t.name == string.Empty)
            {
                continue;
            }
            
            if (t.name == "Root")
            {
                this.ageInputAnimator = t.GetComponent<OnEventWaitAnimator>();
            }
            else if (t.name == "BtnRoot1")
            {
                this.OKAgeInput(t.GetComponent<Button>());
            }
            else if (t.name == "BtnRoot2")
            {
                this.CancelAgeInput(t.GetComponent<Button>());
            }
            else if (t.name == "DialBtn")
            {
                // The year and month dials share the name "DialBtn", so their parent's name
                // decides which picker the button opens.
                if (t.parent.name == "YearBase")
                {
                    this.DrumOpenButton(true, t.GetComponent<Button>());
                }
                else if (t.parent.name == "MonthBase")
                {
                    this.DrumOpenButton(false, t.GetComponent<Button>());
                }
            }
            else if (t.name == "YearText")
            {
                this.yearText = t.GetComponent<Text>();
            }
            else if (t.name == "MonthText")
            {
                this.monthText = t.GetComponent<Text>();
            }
            else if (t.name == "DramRollYear")
            {
                this.yearDramObj = t.gameObject;
            }
            else if (t.name == "DramRollMonth")
            {
                this.monthDramObj = t.gameObject;
            }
        }
        
        // SetEvent gets two callbacks here: the first closes the input popup, and the second runs
        // CloseAgeCheckPopup, which destroys whatever ageCheckObj currently references.
        BackButtonManager.Instance.SetEvent(backbtnTarget, () =>
        {
            this.CloseAgeInput();
        }, () =>
        {
            this.CloseAgeCheckPopup();
        });
    }

    /// <summary>
    /// ドラムロールを開くボタンに対してタッチ判定を行う
    /// </summary>
    /// <param name="isYear">年ならtrue</param>
    /// <param name="button">ボタンオブジェクト</param>
    private void DrumOpenButton(bool isYear, Button button)
    {
        // Repeat re-subscribes after each accepted click, so the dial can be pressed again and
        // again, unlike the one-shot OK buttons. Each press instantiates a new picker.
        button
            .OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Repeat()
            .Subscribe(_ =>
            {
                //ドラムロールを表示
                if (isYear)
                {
                    this.StartCoroutine(this.MakeBirthYearRoll());
                }
                else
                {
                    this.StartCoroutine(this.MakeBirthMonthRoll());
                }
            });
    }

    /// <summary>
    /// ドラムロールの生成
    /// </summary>
    /// <param name="parent">親オブジェクト</param>
    /// <param name="isYear">年ならtrue</param>
    private void MakeDrumRoll(GameObject parent, bool isYear)
    {
        var parentTrans = parent.GetComponentsInChildren<Transform>(true);
        foreach (var t in parentTrans)
        {
            if (t.name == "Content" && isYear)
            {
                continue;
            }
        }
    }

    /// <summary>
    /// 生年月日確認　～生年月日（年）選択
    /// </summary>
    private IEnumerator MakeBirthYearRoll()
    {
        // The picker is seeded with the current selectYear (1995 until the user picks), so it
        // reopens at the last choice. YearSetAction is called back when the user confirms.
        var obj = Instantiate(this.YearDramRollPre) as GameObject;
        obj.transform.SetParent(this.parentCanvasObj.transform);
        GameUIManager.Instance.InitRectTransform(obj, Vector3.one);
        var ctrlYearDram = obj.GetComponent<YearDramRollController>();
        //決定ボタン押下時の処理を登録
        ctrlYearDram.Setup(this.selectYear, this.YearSetAction);

        // The coroutine only waits one frame and ends; all the work happens before the yield.
        yield return 0;
    }

    /// <summary>
    /// 決定ボタン押下時の処理
    /// </summary>
    /// <param name="year">入力された年</param>
    private void YearSetAction(int year)
    {
        // yearDramObj is assigned in MakeAgeInput from the child named "DramRollYear", so a picker
        // must only be opened from the input popup.
        this.yearDramObj.SetActive(false);
        this.selectYear = year;
        if (this.yearText != null)
        {
            // For example, year 1990 shows as "1990年".
            this.yearText.text = year.ToString() + "年";
        }
    }

    /// <summary>
    /// 「生年月日（月）選択」
    /// </summary>
    private IEnumerator MakeBirthMonthRoll()
    {
        // Same flow as the year picker, seeded with selectMonth, which starts at 1.
        var obj = Instantiate(this.MonthDramRollPre) as GameObject;
        obj.transform.SetParent(this.parentCanvasObj.transform);
        GameUIManager.Instance.InitRectTransform(obj, Vector3.one);
        var ctrlYearDram = obj.GetComponent<MonthDramRollController>();
        //決定ボタン押下時の処理を登録
        ctrlYearDram.Setup(this.selectMonth, this.MonthSetAction);

        yield return 0;
    }

    /// <summary>
    /// 決定ボタン押下時の処理
    /// </summary>
    /// <param name="month">入力された月</param>
    private void MonthSetAction(int month)
    {
        // monthDramObj comes from the "DramRollMonth" child found in MakeAgeInput.
        this.monthDramObj.SetActive(false);
        this.selectMonth = month;
        if (this.monthText != null)
        {
            // For example, month 4 shows as "4月".
            this.monthText.text = month.ToString() + "月";
        }
    }

    /// <summary>
    /// 年齢確認画面CANCELボタン
    /// </summary>
    /// <param name="button">ボタンオブジェクト</param>
    private void CancelAgeInput(Button button)
    {
        // Besides the touch and Escape checks, clicks are ignored while isAnimEnd is true, that
        // is, while a popup close is in progress. First leaves the button inert after one accepted
        // click.
        button
            .OnClickAsObservable()
            .Where(_ => !this.ctrlShop.isAnimEnd && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                //年齢確認入力画面閉じる
                this.CloseAgeInput();
            });
    }

    /// <summary>
    /// 年齢確認入力画面を閉じる
    /// </summary>
    private void CloseAgeInput()
    {
        // Uses the same flag protocol as CloseAgeCheckCoroutine, but the end of the close is
        // signalled by the animator rather than by a fixed wait.
        this.ctrlShop.isAnimEnd = true;
        this.ctrlShop.isChargePushOk = false;
        //年齢確認画面を閉じるアニメーション
        if (this.ageInputAnimator != null)
        {
            // Destroying the popup and restoring the flags happen only when OnEventWaitAnimator
            // invokes this callback, so the flags stay set until then.
            this.ageInputAnimator.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(this.ageInputObj);
                this.ageInputObj = null;
                this.ctrlShop.isChargePushOk = true;
                this.ctrlShop.isAnimEnd = false;
            });
        }
        else
        {
            // With no animator, the popup is destroyed and the flags are restored at once, in the
            // same frame.
            Destroy(this.ageInputObj);
            this.ageInputObj = null;
            this.ctrlShop.isChargePushOk = true;
            this.ctrlShop.isAnimEnd = false;
        }
    }
    
    /// <summary>
    /// 年齢確認画面OKボタン
    /// </summary>
    /// <param name="button">ボタンオブジェクト</param>
    private void OKAgeInput(Button button)
    {
        // isAgeCheckPushOk is an extra guard: it is cleared on the first accepted click and set
        // back only when AgeCheckConnect calls its end action.
        button
            .OnClickAsObservable()
            .Where(_ => !this.ctrlShop.isAnimEnd && this.isAgeCheckPushOk && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                // The guard is cleared before the input check, so it stays false until
                // AgeCheckConnect's end action runs.
                this.isAgeCheckPushOk = false;
                //未入力などの処理
                if (this.IsAgeInputOk())
                {
                    //年齢確認入力画面を閉じる
                    this.CloseAgeInput();
                    // The request coroutine runs on this component, not on the input popup, so it
                    // keeps going after CloseAgeInput destroys that popup.
                    this.StartCoroutine(
                        this.AgeCheckConnect(
                            this.selectYear,
                            this.selectMonth,
                            () =>
                            {
                                //年齢確認画面作成
                                this.isAgeCheckPushOk = true;
                            }
                            )
                        );
                }
            });
    }

    /// <summary>
    /// 生年月日入力　選択OKボタン送信
    /// </summary>
    /// <param name="year">生年</param>
    /// <param name="month">生月</param>
    /// <param name="endAction">終了時の処理</param>
    private IEnumerator AgeCheckConnect(int year, int month, System.Action endAction)
    {
        //ローディング表示開始
        GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        // isConnect is cleared only in CloseAgeCheckEndPopupCoroutine, after the result popup has
        // closed.
        GameDataManager.Instance.isConnect = true;
        // The day is fixed at 01 and numbers are not zero-padded; for example, year 1995 and month
        // 1 give "1995-1-01".
        var queryParams = new Dictionary<string, string>()
        {
            { "date", year.ToString() + "-" + month.ToString() + "-01" }
        };
        // The using block disposes the download handle when the block exits, after the response
        // has been read.
        using (var data = NetworkManager.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + "api/purchase/birthday/set", queryParams, true, true))
        {
            // Polls once per frame until the request completes.
            while (!data.IsDone) { yield return 0; }
            // On an error, no result popup is made, but the loading window is still removed and
            // endAction still runs below.
            if (data.Error == null)
            {
                // Looks up the AgeCheckController on this GameObject and shows the summary and
                // message fields found under the response's "data" object.
                var ctrlAgeCheck = this.gameObject.GetComponent<AgeCheckController>();
                //年齢確認画面作成
                ctrlAgeCheck.MakeAgeCheckEndPopup(data.JsonData["data"]["summary"].ToString(), data.JsonData["data"]["message"].ToString());
            }
        }

        // Runs on both success and error, after the download handle has been disposed.
        GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
        // endAction sets isAgeCheckPushOk back to true.
        endAction();
    }


    /// <summary>
    /// 年齢入力空白チェック
    /// </summary>
    /// <returns>問題なければtrue</returns>
    private bool IsAgeInputOk()
    {
        //未入力でもOKとする
        return true;
    }

    /// <summary>
    /// 年齢確認画面を作る(結果報告画面用)
    /// </summary>
    /// <param name="summary">概要</param>
    /// <param name="message">詳細</param>
    public void MakeAgeCheckEndPopup(string summary, string message)
    {
        //年齢確認画面生成
        var agecheckObj = Instantiate(this.BirthdayCheck) as GameObject;
        // Reuses the notice prefab and overwrites ageCheckObj and ageCheckAnim. It relies on
        // parentCanvasObj set earlier by MakeAgeCheck.
        agecheckObj.transform.SetParent(this.parentCanvasObj.transform);
        GameUIManager.Instance.InitRectTransform(agecheckObj, Vector3.one);
        BackButtonTarget backbtnTarget = agecheckObj.AddComponent<BackButtonTarget>();
        this.ageCheckObj = agecheckObj;

        //テキスト更新
        var ageCheckTrans = agecheckObj.GetComponentsInChildren<Transform>();
        foreach (var t in ageCheckTrans)
        {
            if (t.name == "TitleText")
            {
                var text = t.GetComponent<Text>();
                text.text = summary;
            }
            else if (t.name == "Text" && t.parent.name == "Content")
            {
                var text = t.GetComponent<Text>();
                text.text = message;
            }
            else if (t.name == "Root")
            {
                this.ageCheckAnim = t.GetComponent<Animator>();
            }
            else if (t.name == "BtnRoot")
            {
                // Here the OK button only closes this popup; it does not open the input screen.
                this.AgeCheckEndButton(t.GetComponent<Button>());
            }
        }

        // The back key closes this result popup, and the second callback runs CloseAgeInput.
        BackButtonManager.Instance.SetEvent(backbtnTarget, () =>
        {
            //戻る処理
            this.CloseAgeCheckEndPopup();
        }, () =>
        {
            this.CloseAgeInput();
        });
    }

    /// <summary>
    /// 年齢確認画面OKボタン(結果報告画面用)
    /// </summary>
    /// <param name="button">ボタンオブジェクト</param>
    private void AgeCheckEndButton(Button button)
    {
        // Clicks are ignored while isAnimEnd is true; First makes the button act once.
        button
            .OnClickAsObservable()
            .Where(_ => !this.ctrlShop.isAnimEnd && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ => this.CloseAgeCheckEndPopup());
    }

    /// <summary>
    /// 年齢確認画面を閉じる(結果報告画面用)
    /// </summary>
    private void CloseAgeCheckEndPopup()
    {
        this.StartCoroutine(this.CloseAgeCheckEndPopupCoroutine());
    }

    /// <summary>
    /// 年齢確認画面を閉じるコルーチン(結果報告画面用)
    /// </summary>
    private IEnumerator CloseAgeCheckEndPopupCoroutine()
    {
        this.ctrlShop.isAnimEnd = true;
        this.ctrlShop.isChargePushOk = false;
        //年齢確認画面を閉じるアニメーション
        if (this.ageCheckAnim != null)
        {
            // Unlike CloseAgeCheckCoroutine, the 0.3 second wait happens only when an animator was
            // found; otherwise the popup is destroyed at once.
            this.ageCheckAnim.SetBool("PopupFlag", false);

            //アニメーション分待機
            yield return new WaitForSeconds(0.3f);
            Destroy(this.ageCheckObj);
            this.ageCheckObj = null;
        }
        else
        {
            Destroy(this.ageCheckObj);
            this.ageCheckObj = null;
        }

        this.ctrlShop.isChargePushOk = true;
        this.ctrlShop.isAnimEnd = false;

        // Clears the isConnect flag that AgeCheckConnect set before its request.
        GameDataManager.Instance.isConnect = false;
    }
}
