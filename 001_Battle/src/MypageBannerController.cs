/*
 * Builds a horizontal carousel of small banners and page icons from MypageData.bannerData and
 * slides it automatically, from the arrow buttons, and from BannerSwipe components. Init must run
 * first: it builds the banner objects, icons and arrows, then sets isInitEnd, which releases the
 * Start coroutine. Start then counts down slideFrame on every fixed update and starts a leftward
 * slide when it reaches zero. SlideSmallBanner holds isSlide for the whole animation, which blocks
 * overlapping slides and banner clicks. It then resets the countdown, so the auto-slide timer
 * restarts after every slide, manual ones included. Clicks go through SmallBannerButton to
 * BannerAction, which changes scene or opens an info popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

/// <summary>
/// マイページバナー
/// </summary>
public class MypageBannerController : MonoBehaviour
{
    [SerializeField]
    private GameObject SmallBannerList = null;        //小バナーのオブジェクト
    [SerializeField]
    private GameObject PageObj = null;                //ページアイコンのオブジェクト
    [SerializeField]
    private GameObject PickImageLeft = null;          //左ページめくりボタンのオブジェクト
    [SerializeField]
    private GameObject PickImageRight = null;         //右ページめくりボタンのオブジェクト
    [SerializeField]
    private GameObject windowBase = null;             //スワイプ判定用のオブジェクト
    private bool isInitEnd = false;                   //初期化が完了したか
    /// <summary>
    /// Set only for the length of SlideSmallBanner; banner click filters and both slide triggers
    /// check it.
    /// </summary>
    private bool isSlide = false;                     //現在スライド中かどうか
    /// <summary>
    /// Counts over smallObjList, which can hold twice as many entries as bannerData; ChangePageIcon
    /// maps it back with a modulo.
    /// </summary>
    private int bannerNum;                            //現在のバナー番号
    public float bannerSlideTime = 0.5f;              //バナースライドにかかる時間
    /// <summary>
    /// Counts WaitForFixedUpdate steps, not rendered frames.
    /// </summary>
    private int slideFrame = 150;                     //次のスライドまでのフレーム
    /// <summary>
    /// Also used as the horizontal spacing between banners and as the total distance of one slide.
    /// </summary>
    private float smallBannerSizeX = 470f;            //バナーの大きさ
    private List<GameObject> smallObjList = new List<GameObject>();  //小バナーのオブジェクトリスト
    private List<Image> pageIconList = new List<Image>();             //ページアイコンのオブジェクトリスト
    private IDisposable largeButtonDis = null;                        //ラージバナー押下イベント
    private MypagePopupController ctrlPopup = null;                   //ポップアップコントローラー

    /// <summary>
    /// 初期化待ち
    /// </summary>
    private IEnumerator Start()
    {
        // Polls once a frame until Init has finished, so the countdown never starts before
        // smallObjList is filled.
        while (!isInitEnd) { yield return 0; }
        ctrlPopup = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypagePopupController>();

        while (true)
        {
            yield return new WaitForFixedUpdate();
            slideFrame--;
            // slideFrame can keep falling below zero while a manual slide runs; the !isSlide check
            // defers the auto-slide until that slide has finished and reset the countdown.
            if (slideFrame <= 0 && !isSlide)
            {
                StartCoroutine(SlideSmallBanner(() =>
                {
                    slideFrame = 150;
                }));
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // Gives the swipe area a reference back to this controller so that swipes can start
        // slides.
        windowBase.GetComponent<BannerSwipe>().ctrlBanner = this;

        InitBanner();
        // Set last so that Start only proceeds once the banners and icons exist.
        isInitEnd = true;
    }

    /// <summary>
    /// バナー初期化
    /// </summary>
    private void InitBanner()
    {
        MakeSmallBanner(SmallBannerList);
        MakePageIcon(PageObj);
        InitPickImg();
    }

    /// <summary>
    /// ページめくりボタン初期化
    /// </summary>
    private void InitPickImg()
    {
        // A slide with fewer than two objects returns at once, so the arrows are hidden instead of
        // being wired up.
        if (smallObjList.Count < 2)
        {
            if (PickImageLeft != null) { PickImageLeft.SetActive(false); }
            if (PickImageRight != null) { PickImageRight.SetActive(false); }
            return;
        }

        var leftButton = PickImageLeft.GetComponent<Button>();
        var rightButton = PickImageRight.GetComponent<Button>();

        // The left arrow passes isRight true: the banners move right and bannerNum steps back to
        // the previous banner. AddTo ties each subscription to this component's GameObject.
        leftButton.OnClickAsObservable().Subscribe(_ =>
        {
            StartCoroutine(SlideSmallBanner(() => { }, true));
        }).AddTo(this);

        rightButton.OnClickAsObservable().Subscribe(_ =>
        {
            StartCoroutine(SlideSmallBanner(() => { }, false));
        }).AddTo(this);
    }

    /// <summary>
    /// 小バナーの生成
    /// </summary>
    /// <param name="parent"></param>
    private void MakeSmallBanner(GameObject parent)
    {
        // Each banner is created twice so there is always a neighbour on both sides to wrap
        // around. For example, 3 entries give 6 objects, A B C A B C. A single entry gives one
        // fixed object, and an empty list gives none.
        var loopMax = SingletonMonoBehaviour<MypageData>.Instance.bannerData.Count * 2;
        if (SingletonMonoBehaviour<MypageData>.Instance.bannerData.Count == 1)
        {
            loopMax = 1;
        }

        // The objects follow ascending priority, and i % Count repeats that sorted order for the
        // second copy.
        var data = SingletonMonoBehaviour<MypageData>.Instance.bannerData.OrderBy(x => x.priority).ToList();

        for (int i = 0; i < loopMax; i++)
        {
            MypageData.BannerData charData = data[i % SingletonMonoBehaviour<MypageData>.Instance.bannerData.Count];

            GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.SmallBanner);
            obj.transform.SetParent(parent.transform);

            // Every object after the first goes to sibling index 0, so the first, centred banner
            // stays the last sibling and draws on top.
            if (smallObjList.Count != 0)
            {
                obj.transform.SetSiblingIndex(0);
            }

            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            RectTransform trans = obj.GetComponentInParent<RectTransform>();
            Vector2 pos = trans.localPosition;

            // Object i sits at i × 470, except the last one, which goes to -470 so there is a
            // banner ready on the left. With 6 objects the x values are 0, 470, 940, 1410, 1880
            // and -470. smallObjList.Count equals i at this point.
            pos.x = loopMax == 1 ? 0 : (i == loopMax - 1 ? -smallBannerSizeX : smallBannerSizeX * smallObjList.Count);
            trans.anchoredPosition = pos;

            var children = obj.GetComponentsInChildren<Transform>();
            foreach (Transform childr in children)
            {
                if (childr.name == "BannerSmallImage")
                {
                    // Each banner image gets its own copy of the shared material.
                    childr.GetComponent<Image>().material = new Material(SingletonMonoBehaviour<MypageObject>.Instance.halfTexMat);
                    var path = GetBannerPath(charData, charData.type);

                    UIAssetLoadController uiLoader = childr.gameObject.AddComponent<UIAssetLoadController>();
                    uiLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
                    uiLoader.LoadMypageBanner(path, charData.hash);

                    SmallBannerButton(childr.GetComponent<Button>(), charData);
                    // Only the first child named BannerSmallImage is set up.
                    break;
                }
            }

            // A swipe component on every banner lets swipes that start on a banner slide the
            // carousel too.
            var swEvent = obj.AddComponent<BannerSwipe>();
            swEvent.ctrlBanner = this;
            smallObjList.Add(obj);
        }
    }

    /// <summary>
    /// バナーパスの取得
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private string GetBannerPath(MypageData.BannerData data, MypageData.BANNER_TYPE type)
    {
        string path = string.Empty;

        switch (type)
        {
            // data.number is a 1-based position in the enumeration order of collectEventData. If
            // nothing matches, eventId stays 1.
            case MypageData.BANNER_TYPE.EVENT:
                var cnt = 0;
                var eventId = 1;
                foreach (var eData in Singleton<GameDataManager>.Instance.eventData.collectEventData)
                {
                    cnt++;
                    if (cnt == data.number)
                    {
                        eventId = eData.Key;
                        break;
                    }
                }
                // An explicit bannerPath takes precedence; otherwise the ID is zero-padded to four
                // digits, so eventId 12 becomes be0012_big_tex.
                if (!string.IsNullOrEmpty(data.bannerPath))
                {
                    path = "/Image/Banner/" + data.bannerPath;
                }
                else
                {
                    path = "/Image/Banner/be" + eventId.ToString().PadLeft(4, '0') + "_big_tex";
                }
                break;

            case MypageData.BANNER_TYPE.GACHA:
                var gachaId = 1;
                // data.number selects gachaList[number - 1]; if no entry matches, gachaId stays 1.
                for (int i = 0; i < SingletonMonoBehaviour<MypageData>.Instance.gachaList.Count; i++)
                {
                    if (data.number == i + 1)
                    {
                        gachaId = SingletonMonoBehaviour<MypageData>.Instance.gachaList[i].id;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(data.bannerPath))
                {
                    path = "/Image/Banner/" + data.bannerPath;
                }
                else
                {
                    path = "/Image/Banner/bg" + gachaId.ToString().PadLeft(4, '0') + "_big_tex";
                }
                break;

            case MypageData.BANNER_TYPE.INFO:
                // INFO entries with number 0 use bannerPath as given; the others build the file
                // name from data.id. A type with no case returns an empty path.
                if (data.number == 0)
                {
                    path = "/Image/Banner/" + data.bannerPath;
                }
                else
                {
                    path = "/Image/Banner/bn" + data.id.ToString().PadLeft(4, '0') + "_big_tex";
                }
                break;
        }
        return path;
    }

    /// <summary>
    /// 小バナーのボタン設定
    /// </summary>
    /// <param name="button"></param>
    /// <param name="data"></param>
    private void SmallBannerButton(Button button, MypageData.BannerData data)
    {
        switch (data.type)
        {
            case MypageData.BANNER_TYPE.INFO:
                // With no URL, the INFO button is made non-interactable.
                if (string.IsNullOrEmpty(data.infoURL))
                {
                    button.interactable = false;
                }
                else
                {
                    // The filter drops clicks during a slide, during the tutorial, or when
                    // GameUIManager refuses button presses. First().Repeat() handles one accepted
                    // click and then subscribes again, so the button keeps responding.
                    button.OnClickAsObservable()
                        .Where(_ => { return !isSlide && !Singleton<GameUIManager>.Instance.IsTutoProduct && Singleton<GameUIManager>.Instance.IsButtonPushOk(); })
                        .First().Repeat()
                        .Subscribe(_ => { BannerAction(data); });
                }
                break;

            default:
                // Non-INFO banners with number 0 follow the same URL rule as INFO banners.
                if (data.number == 0)
                {
                    if (string.IsNullOrEmpty(data.infoURL))
                    {
                        button.interactable = false;
                    }
                    else
                    {
                        button.OnClickAsObservable()
                            .Where(_ => { return !isSlide && !Singleton<GameUIManager>.Instance.IsTutoProduct && Singleton<GameUIManager>.Instance.IsButtonPushOk(); })
                            .First().Repeat()
                            .Subscribe(_ => { BannerAction(data); });
                    }
                }
                else
                {
                    // Without Repeat, only the first accepted click on this banner reaches
                    // BannerAction.
                    button.OnClickAsObservable()
                        .Where(_ => { return !isSlide && !Singleton<GameUIManager>.Instance.IsTutoProduct && Singleton<GameUIManager>.Instance.IsButtonPushOk(); })
                        .First()
                        .Subscribe(_ => { BannerAction(data); });
                }
                break;
        }
    }

    /// <summary>
    /// バナー押下時の動作
    /// </summary>
    /// <param name="data"></param>
    private void BannerAction(MypageData.BannerData data)
    {
        if (data.type == MypageData.BANNER_TYPE.GACHA)
        {
            // Saves the matching gacha id into GachaPrefs before changing scene. If number matches
            // no entry, the stored value is left as it was.
            for (int i = 0; i < SingletonMonoBehaviour<MypageData>.Instance.gachaList.Count; i++)
            {
                if (data.number == i + 1)
                {
                    Singleton<GameDataManager>.Instance.prefsData.GachaPrefs.seletedGachaId = SingletonMonoBehaviour<MypageData>.Instance.gachaList[i].id;
                    break;
                }
            }
            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Gacha);
        }
        else if (data.type == MypageData.BANNER_TYPE.EVENT)
        {
            Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
        }
        else if (data.type == MypageData.BANNER_TYPE.INFO && data.number == 0)
        {
            ctrlPopup.MakeInfoPopup(data.infoURL, null);
        }
    }

    /// <summary>
    /// バナーのスライド処理
    /// </summary>
    /// <param name="endAction"></param>
    /// <param name="isRight"></param>
    /// <returns></returns>
    public IEnumerator SlideSmallBanner(Action endAction, bool isRight = false)
    {
        // Returns at once if a slide is already running or if there is nothing to slide to.
        if (isSlide || smallObjList.Count <= 1) { yield break; }
        isSlide = true;
        var frame = 20;
        // The banners move 470 / 20 = 23.5 units per fixed step: positive when isRight is true,
        // negative otherwise.
        var dlt = smallBannerSizeX / (frame * (isRight ? 1 : -1));

        bannerNum = bannerNum + (isRight ? -1 : 1);
        // C#'s % keeps the sign, so stepping back from 0 gives -1, which the next line wraps to
        // Count - 1.
        bannerNum = bannerNum % smallObjList.Count;
        if (bannerNum < 0) { bannerNum = smallObjList.Count - 1; }
        ChangePageIcon();

        if (isRight)
        {
            // Moves the object two places left of the new centre to -940 before the animation, so
            // it slides into the -470 slot. With 6 objects and the centre going from 0 to 5,
            // object 4 jumps from 1880 to -940.
            var changeIdx = (smallObjList.Count + bannerNum - 1) % smallObjList.Count;

            RectTransform changeSmallTrans = smallObjList[changeIdx].GetComponentInParent<RectTransform>();
            Vector2 changeSmallPos = changeSmallTrans.localPosition;

            changeSmallPos.x = -smallBannerSizeX * 2;
            changeSmallTrans.localPosition = changeSmallPos;
        }

        for (int i = 0; i < frame; i++)
        {
            yield return new WaitForFixedUpdate();
            for (int j = 0; j < smallObjList.Count; j++)
            {
                if (smallObjList[j] == null) { continue; }

                RectTransform trans = smallObjList[j].GetComponentInParent<RectTransform>();
                Vector2 pos = trans.localPosition;

                pos.x += dlt;
                // On a leftward slide, the object that reaches -940 jumps to the far right slot.
                // With 6 objects that is (6 - 2) × 470 = 1880, the slot just vacated.
                if (!isRight && pos.x <= -smallBannerSizeX * 2)
                {
                    pos.x = (smallObjList.Count - 2) * smallBannerSizeX;
                }
                else if (isRight && pos.x >= smallObjList.Count * smallBannerSizeX)
                {
                    pos.x = -smallBannerSizeX * 2;
                }

                trans.anchoredPosition = pos;
            }
        }

        var centerIndex = 0;
        var farX = float.MaxValue;

        for (int j = 0; j < smallObjList.Count; j++)
        {
            // Destroyed banners are dropped from the list here, and the loop index is adjusted to
            // match.
            if (smallObjList[j] == null)
            {
                smallObjList.RemoveAt(j);
                j--;
                continue;
            }
            // The centre banner is the object whose x is closest to 0; it is raised to the last
            // sibling so it draws on top.
            if (farX > Mathf.Abs(smallObjList[j].transform.localPosition.x))
            {
                farX = Mathf.Abs(smallObjList[j].transform.localPosition.x);
                centerIndex = j;
            }
        }

        if (smallObjList.Count > centerIndex && smallObjList[centerIndex] != null)
        {
            smallObjList[centerIndex].transform.SetSiblingIndex(smallObjList.Count - 1);
        }

        // Runs the caller's callback before the countdown reset and before isSlide is cleared.
        endAction();
        slideFrame = 150;
        isSlide = false;
    }

    /// <summary>
    /// ページ遷移アイコンの初期化
    /// </summary>
    /// <param name="parent"></param>
    private void MakePageIcon(GameObject parent)
    {
        // Creates one icon per bannerData entry, not one per duplicated banner object.
        var max = SingletonMonoBehaviour<MypageData>.Instance.bannerData.Count;
        for (int i = 0; i < max; i++)
        {
            GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.BannerPageIcon);
            obj.transform.SetParent(parent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

            obj.transform.localPosition = Vector3.zero;

            pageIconList.Add(obj.GetComponent<Image>());
        }
        ChangePageIcon();
    }

    /// <summary>
    /// ページ遷移アイコンの変更
    /// </summary>
    private void ChangePageIcon()
    {
        // Icons are left unchanged while a scene change is in progress.
        if (Singleton<GameSceneManager>.Instance.isChanging) { return; }

        for (int i = 0; i < pageIconList.Count; i++)
        {
            if (pageIconList[i] != null)
            {
                pageIconList[i].sprite = SingletonMonoBehaviour<MypageObject>.Instance.pageSprite[0];
            }
        }

        if (SingletonMonoBehaviour<MypageData>.Instance.bannerData.Count <= 0)
        {
            return;
        }

        // Maps the doubled banner index back to a data index. With 3 entries, bannerNum 4
        // highlights icon 1.
        var selNum = bannerNum % SingletonMonoBehaviour<MypageData>.Instance.bannerData.Count;

        if (pageIconList.Count > selNum)
        {
            pageIconList[selNum].sprite = SingletonMonoBehaviour<MypageObject>.Instance.pageSprite[1];
        }
    }
}
