/*
 * Shows the login bonus screen. It lays out a row of daily bonus icons around today's entry and
 * slides the row one step left as an intro. The player can then swipe the row until a button press
 * scrolls back to today's icon, plays its combo effect and opens the reward popup. Init starts
 * everything: it sets the header text, starts MakeBonusList and, through CtrlButton, subscribes
 * the button after a short delay. The coroutines and the click handler share phaseType, and clicks
 * in any phase other than StartMove or BackMove do nothing. Closing the popup, or pressing the
 * back button, closes this screen and then calls endAction.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UniRx;

public class LoginBonusUIController : MonoBehaviourCustom
{
    [SerializeField]
    private GameObject biginnerTitleObj;

    [SerializeField]
    private GameObject biginnerLabelObj;

    [SerializeField]
    private Text biginnerLoginNumText;

    [SerializeField]
    private GameObject loginLabelObj;

    [SerializeField]
    private Text loginLabelText;

    [SerializeField]
    private GameObject underLabelObj;

    [SerializeField]
    private GameObject content;

    [SerializeField]
    private GameObject bonusPre;

    [SerializeField]
    private Button button;

    [SerializeField]
    private GameObject popupPre;

    [SerializeField]
    private Animator anim;

    /// <summary>
    /// Icon objects keyed by login_count, filled by MakeBonusBase from lowest to highest key;
    /// SetSwipeController hands this map to every BonusScrollController and takes its first and
    /// last entries as the scroll bounds.
    /// </summary>
    private Dictionary<int, GameObject> iconDic = new Dictionary<int, GameObject>();

    /// <summary>
    /// Horizontal spacing between neighbouring icons, and also the distance the row slides during
    /// the intro in MakeBonusList.
    /// </summary>
    private float BonusInterval = 214f;

    /// <summary>
    /// Progress of the screen; the click handler in CtrlButtonCoroutine acts only in StartMove and
    /// BackMove.
    /// </summary>
    private enum PhaseType
    {
        Start,
        StartMove,
        startMovePowarEnd,
        BackMove,
        BackMoving,
        CanGet
    }

    private LoginBonusUIController.PhaseType phaseType;

    public Transform nowSwipeTrans;

    /// <summary>
    /// Icon whose login_count equals masterId; BackStartPosition scrolls until it crosses x = 0 and
    /// BackMoveCoroutine triggers its combo effect.
    /// </summary>
    private BonusBase ctrlOpenBase;

    public GameObject ScrollAreaObj;

    private List<BonusBase> bonusBaseList = new List<BonusBase>();

    public LoginBonusUIController()
    {
    }

    /// <summary>
    /// In the beginner branch the number shown is masterId; otherwise it is comboNum.
    /// StartCoroutine runs MakeBonusList up to its first yield, so the icons already exist when
    /// Init returns, while the button only reacts from 0.3 s later.
    /// </summary>
    public void Init(int masterId, int comboNum, Action endAction)
    {
        this.phaseType = LoginBonusUIController.PhaseType.Start;
        this.bonusBaseList.Clear();
        LoginBonusDataModel item = CacheManager.LoginBonusMasterData[masterId.ToString()];
        if (item.beginner == 1)
        {
            this.SetBiginnerLoginText(masterId);
        }
        else
        {
            this.SetLoginText(masterId, comboNum);
        }
        base.StartCoroutine(this.MakeBonusList(masterId));
        this.CtrlButton(comboNum, masterId, endAction);
    }

    private void SetBiginnerLoginText(int comboNum)
    {
        this.biginnerTitleObj.SetActive(true);
        this.biginnerLabelObj.SetActive(true);
        this.biginnerLoginNumText.text = comboNum.ToString();
        this.loginLabelObj.SetActive(false);
        this.underLabelObj.SetActive(false);
    }

    private void SetLoginText(int loginCount, int comboNum)
    {
        this.biginnerTitleObj.SetActive(false);
        this.biginnerLabelObj.SetActive(false);
        this.loginLabelObj.SetActive(true);
        this.loginLabelText.text = comboNum.ToString();
        this.underLabelObj.SetActive(true);
    }

    /// <summary>
    /// Builds icons for days from masterId - 1 (never below 1) up to masterId + 6, capped at the
    /// master data count. Example: masterId 5 with 30 entries gives startNum 3, maxNum 11, loopNum
    /// 8, so keys 4 to 11; masterId 1 gives startNum 0 and keys 1 to 7.
    /// </summary>
    private IEnumerator MakeBonusList(int masterId)
    {
        int subNum = masterId;
        if (subNum > 2)
        {
            subNum = 2;
        }
        int startNum = masterId - subNum;
        int maxNum = masterId + 6;
        if (maxNum > CacheManager.LoginBonusMasterData.Count)
        {
            maxNum = CacheManager.LoginBonusMasterData.Count;
        }
        int loopNum = maxNum - startNum;
        ScrollRect scrollRect = this.content.transform.parent.GetComponent<ScrollRect>();
        ScrollCenterController scrollCenter = this.content.transform.parent.GetComponent<ScrollCenterController>();
        // The built-in scroll and centering components are turned off here and not turned back on
        // in this class; dragging goes through the BonusScrollController components set up later.
        scrollRect.enabled = false;
        scrollCenter.enabled = false;
        for (int i = 1; i <= loopNum; i++)
        {
            if (CacheManager.LoginBonusMasterData.Count < startNum + i)
            {
                break;
            }
            this.MakeBonusBase(masterId, CacheManager.LoginBonusMasterData[(startNum + i).ToString()]);
        }
        // The target is taken before the slide, so the snap below lands exactly one interval left
        // even when the frame loop is cut short.
        Vector3 moveEndPosition = this.content.transform.localPosition;
        moveEndPosition.x -= BonusInterval;
        this.phaseType = LoginBonusUIController.PhaseType.StartMove;
        yield return new WaitForSeconds(0.7f);
        int frame = 0;
        // Frame count for 0.7 s at the target frame rate; at 60 fps that is 42 frames of about
        // -5.1 units each. If it comes out 0 or less the loop is skipped and the snap below does
        // the whole move.
        int moveFrame = (int)((float)Application.targetFrameRate * 0.7f);
        float dlt = -BonusInterval / (float)moveFrame;
        while (frame < moveFrame)
        {
            // The phase is checked after each yielded frame, so a click that sets
            // startMovePowarEnd ends the slide on the next frame.
            yield return 0;
            if (this.phaseType == LoginBonusUIController.PhaseType.startMovePowarEnd)
            {
                break;
            }
            Vector3 pos = this.content.transform.localPosition;
            pos.x += dlt;
            this.content.transform.localPosition = pos;
            frame++;
        }
        // Per-icon controllers are disabled before the snap, then SetSwipeController configures
        // and enables them once the phase is BackMove.
        this.StartSwipeController();
        this.content.transform.localPosition = moveEndPosition;
        this.phaseType = LoginBonusUIController.PhaseType.BackMove;
        this.SetSwipeController();
    }

    /// <summary>
    /// Steps the row 50 units per frame in the direction that moves today's icon toward x = 0 and
    /// stops on the first frame its x has the other sign. It then sets the row to a fixed resting x
    /// of -685. A starting x of exactly 0 counts as positive, so the row moves left.
    /// </summary>
    private IEnumerator BackStartPosition()
    {
        Vector3 pos = this.content.transform.localPosition;
        bool isMinus = this.ctrlOpenBase.GetPosX() < 0f;
        float dlt = (!isMinus) ? -50f : 50f;
        for (;;)
        {
            yield return 0;
            pos = this.content.transform.localPosition;
            pos.x += dlt;
            this.content.transform.localPosition = pos;
            if (isMinus)
            {
                if (this.ctrlOpenBase.GetPosX() > 0f)
                {
                    break;
                }
            }
            else if (this.ctrlOpenBase.GetPosX() < 0f)
            {
                break;
            }
        }
        this.content.transform.localPosition = new Vector3(-685f, 0f, 0f);
    }

    /// <summary>
    /// Setting BackMoving first makes further clicks do nothing. Combo 1, 2 and 3 wait 2.2, 2.5 and
    /// 2.8 s before the popup; any other value keeps 2.2 s.
    /// </summary>
    private IEnumerator BackMoveCoroutine(int combo, Action makePopup)
    {
        this.phaseType = LoginBonusUIController.PhaseType.BackMoving;
        this.SetSwipeEnd();
        yield return base.StartCoroutine(this.BackStartPosition());
        this.ctrlOpenBase.ChangeRoranComboFlg(combo);
        float waitSecond = 2.2f;
        switch (combo)
        {
            case 1:
                waitSecond = 2.2f;
                break;
            case 2:
                waitSecond = 2.5f;
                break;
            case 3:
                waitSecond = 2.8f;
                break;
        }
        yield return new WaitForSeconds(waitSecond);
        // The popup appears only after the wait, and CanGet is set after makePopup returns.
        makePopup();
        this.phaseType = LoginBonusUIController.PhaseType.CanGet;
    }

    private void StartSwipeController()
    {
        foreach (GameObject gameObject in this.iconDic.Values)
        {
            BonusScrollController iconScroll = gameObject.GetComponent<BonusScrollController>();
            iconScroll.enabled = false;
        }
    }

    /// <summary>
    /// Gives the scroll-area controller and each icon's controller the same target, icon map and
    /// bounds, so a drag that starts on the background or on an icon moves the same content.
    /// leftObj and rightObj are the first and last entries enumerated from iconDic.
    /// </summary>
    private void SetSwipeController()
    {
        BonusScrollController areaScroll = this.ScrollAreaObj.GetComponent<BonusScrollController>();
        areaScroll.enabled = true;
        areaScroll.targetObj = this.content.transform.gameObject;
        areaScroll.targetWorldPos = Vector3.zero;
        areaScroll.bannerObjDic = this.iconDic;
        areaScroll.leftObj = this.iconDic.First((KeyValuePair<int, GameObject> x) => true).Value;
        areaScroll.rightObj = this.iconDic.Last((KeyValuePair<int, GameObject> x) => true).Value;
        areaScroll.ctrlLoginUI = this;
        foreach (GameObject gameObject in this.iconDic.Values)
        {
            BonusScrollController iconScroll = gameObject.GetComponent<BonusScrollController>();
            iconScroll.enabled = true;
            iconScroll.targetObj = this.content.transform.gameObject;
            iconScroll.targetWorldPos = Vector3.zero;
            iconScroll.bannerObjDic = this.iconDic;
            iconScroll.leftObj = this.iconDic.First((KeyValuePair<int, GameObject> x) => true).Value;
            iconScroll.rightObj = this.iconDic.Last((KeyValuePair<int, GameObject> x) => true).Value;
            iconScroll.ctrlLoginUI = this;
        }
    }

    /// <summary>
    /// Sets isEnd on the area controller and on each icon controller; the components themselves
    /// stay enabled.
    /// </summary>
    private void SetSwipeEnd()
    {
        BonusScrollController areaScroll = this.ScrollAreaObj.GetComponent<BonusScrollController>();
        areaScroll.isEnd = true;
        foreach (GameObject item in this.iconDic.Values)
        {
            BonusScrollController iconScroll = item.GetComponent<BonusScrollController>();
            iconScroll.isEnd = true;
        }
    }

    /// <summary>
    /// Places each icon by its offset from today: index = login_count - masterId + 3, x = 214 *
    /// index + 52. With masterId 5, day 4 sits at 480, day 5 at 694 and day 11 at 1978. iconDic.Add
    /// throws if the same login_count is added twice.
    /// </summary>
    private void MakeBonusBase(int masterId, LoginBonusDataModel data)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.bonusPre);
        gameObject.transform.SetParent(this.content.transform);
        float offsetX = 52f;
        int login_count = data.login_count;
        int index = login_count - masterId + 3;
        Vector3 localPosition = new Vector3(this.BonusInterval * (float)index + offsetX, 0f, 0f);
        gameObject.transform.localPosition = localPosition;
        gameObject.transform.localScale = Vector3.one;
        BonusBase bonusBase = gameObject.GetComponent<BonusBase>();
        bonusBase.Init(masterId, data);
        this.bonusBaseList.Add(bonusBase);
        if (data.login_count == masterId)
        {
            this.ctrlOpenBase = bonusBase;
        }
        this.iconDic.Add(data.login_count, gameObject);
    }

    private void CtrlButton(int comboNum, int masterId, Action endAction)
    {
        base.StartCoroutine(this.CtrlButtonCoroutine(comboNum, masterId, endAction));
    }

    /// <summary>
    /// The 0.3 s wait comes before subscribing, so clicks in that window are lost. AddTo ties the
    /// subscription to this object, and the handler captures comboNum, masterId and endAction for
    /// the popup.
    /// </summary>
    private IEnumerator CtrlButtonCoroutine(int comboNum, int masterId, Action endAction)
    {
        yield return new WaitForSeconds(0.3f);
        this.button.OnClickAsObservable().Subscribe(delegate(Unit _)
        {
            if (this.phaseType == LoginBonusUIController.PhaseType.StartMove)
            {
                this.phaseType = LoginBonusUIController.PhaseType.startMovePowarEnd;
            }
            else if (this.phaseType == LoginBonusUIController.PhaseType.BackMove)
            {
                base.StartCoroutine(this.BackMoveCoroutine(comboNum, delegate()
                {
                    this.MakePopup(comboNum, masterId, endAction);
                }));
                this.button.interactable = false;
                this.button.gameObject.SetActive(false);
                this.button.gameObject.SetActive(true);
            }
        }).AddTo(this);
    }

    /// <summary>
    /// Creates the reward popup on the game canvas with the master entry for masterId. The popup's
    /// own close callback and the back button both close this screen and then call endAction; the
    /// back button also closes the popup.
    /// </summary>
    public void MakePopup(int comboNum, int masterId, Action endAction)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.popupPre);
        gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
        BackButtonTarget backButtonTarget = gameObject.gameObject.AddComponent<BackButtonTarget>();
        LoginBonusDataModel loginBonusDataModel = CacheManager.LoginBonusMasterData[masterId.ToString()];
        GetBonusPopupController ctrlPop = gameObject.GetComponent<GetBonusPopupController>();
        ctrlPop.Init(comboNum, loginBonusDataModel, delegate()
        {
            this.Close();
            endAction();
        });
        Singleton<BackButtonManager>.Instance.SetEvent(backButtonTarget, delegate()
        {
            ctrlPop.Close();
            this.Close();
            endAction();
        }, SE_NAME.OK_SMALL, null);
    }

    /// <summary>
    /// Destruction is deferred to the callback that runs after the delete animation on anim.
    /// </summary>
    private void Close()
    {
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(this.anim, delegate()
        {
            UnityEngine.Object.Destroy(base.gameObject);
        });
    }
}
