/*
 * Builds and runs the currency shop popup: it places the shop prefab under a chosen canvas,
 * fetches the purchase items and banner settings from the server, and then fills a scroll list
 * with one button per normal item. The side popups for the trade-law page, the smile box
 * explanation page and the currency breakdown hang off the shop. They share the parentCanvasObj,
 * webObj and com fields. The isAnimEnd and isChargePushOk flags gate many click handlers, so those
 * handlers do nothing while a popup is closing. StartStorePurchase waits on the ComboIAB listener
 * and returns the filled purchase data through a callback, and MakeItemData seeds that listener
 * with id-to-identifier pairs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.IO;
using UniRx;


/// <summary>
/// チャージ画面の管理
/// </summary>
public class ShopController : MonoBehaviourCustom
{
	#region URL

	private const string baseUrl = "api/option/terms";

	#endregion

	/// <summary>
	/// Root of the open shop popup, or null when no shop is shown. MakeShopUICoroutine destroys any
	/// earlier instance before it makes a new one, and both close paths clear this field after
	/// destroying the shop.
	/// </summary>
	private GameObject shopObj;
	/// <summary>
	/// The currency breakdown popup. The info button's click filter needs this to be null, so the
	/// button cannot stack a second breakdown popup over an open one.
	/// </summary>
	private GameObject chargeInfoObj;
	/// <summary>
	/// Animator on the breakdown popup's Root child. The close coroutine sets its PopupFlag to
	/// false.
	/// </summary>
	private Animator chargeInfoAnim;
	/// <summary>
	/// Web view object shared by the trade-law and smile box popups. The LawConnect coroutine that
	/// ran last owns it, and either close method destroys it.
	/// </summary>
	private GameObject webObj;
	/// <summary>
	/// Manager of the shared web view. Either close method refreshes it before clearing it.
	/// </summary>
	private WebViewManager com;
	/// <summary>
	/// Set in MakeItemData from a scene lookup by name.
	/// </summary>
	private GameObject iabObj;
	/// <summary>
	/// Found by name during shop setup and used in MakeBaseButtonList, so the shop prefab must
	/// contain a child named SmileBoxBanner.
	/// </summary>
	private GameObject vipBanner;
	/// <summary>
	/// Read from the purchase list response. Zero leaves the banner image unloaded and the banner
	/// without a click handler.
	/// </summary>
	private int smile_banner_id = 0;
	/// <summary>
	/// Animator on the shop's Root child. When it is present, both close paths wait for its
	/// PopupFlag to turn false before they destroy the shop.
	/// </summary>
	private OnEventWaitAnimator shopPopupAnimator;

    /// <summary>
    /// Keys 1, 2 and 3 hold the smiles exchange, standard box and deluxe box ids from the last
    /// purchase list response. The dictionary is cleared on each fetch, so a missing key means that
    /// the server omitted the field.
    /// </summary>
    public Dictionary<int,int> vipBannerIds { get; private set; }
    //mov:No2447 親キャンバス保持用
    public GameObject parentCanvasObj { get; private set; }

	/// <summary>
	/// Inverted sense: this is false while the shop is open and idle, and true while a close is
	/// running. Most click filters here need it to be false.
	/// </summary>
	public bool isAnimEnd = true;

	public GameObject EmptyPopupPre;

    /// <summary>
    /// Prefab for the VIP menu, which opens from the smile box banner.
    /// </summary>
    [SerializeField]
    private GameObject vipPopup;

	//mov:No4063 マンションチャレンジ、限られし者のダンジョン、ポイントチャレンジ、ミニイベントチョコレートパニックからの遷移はキャンセルボタンでひとつ前に戻す
    public System.Action BattleEndAction;

	#region POPUP

	/// <summary>
	/// Prefab reused for the currency breakdown popup. MakeCheckChargeInfoPopup rewrites its title
	/// and body text.
	/// </summary>
	public GameObject BirthdayCheck;
	/// <summary>
	/// Shop popup prefab. Its children are matched by name in MakeShopUICoroutine.
	/// </summary>
	public GameObject ChargePointShop;
	/// <summary>
	/// Prefab for one item button. It is initialized through its ChargePointBase component.
	/// </summary>
	public GameObject ChargePointShopBase;
	public GameObject StaminaItem;
	/// <summary>
	/// Frame prefab for both web view popups. It is expected to hold CloseBtn, Root and WebViewArea
	/// children.
	/// </summary>
	public GameObject webViewPref;
	/// <summary>
	/// The trade-law frame popup. The trade-law button's filter needs this to be null, so only one
	/// of these popups is open at a time.
	/// </summary>
	private GameObject LawObj;
	private OnEventWaitAnimator lawWaitAnim;
	/// <summary>
	/// The smile box explanation frame popup. It is gated the same way as LawObj.
	/// </summary>
	private GameObject SmileLawObj;
	private OnEventWaitAnimator smileLawWaitAnim;
	/// <summary>
	/// Prefab with the WebViewManager that shows the page inside the frame's WebViewArea.
	/// </summary>
	public GameObject WebObject;

	#endregion

	/// <summary>
	/// StartStorePurchase instantiates this only when the scene has no object named ComboIAB.
	/// </summary>
	public GameObject comboIABObj;

	/// <summary>
	/// Filled from smile_explanation_title and smile_explanation_content. A response that omits
	/// these keys leaves the earlier values in place.
	/// </summary>
	public string vipExplainTitle = string.Empty;
	public string vipExplainContent = string.Empty;
	//2016/05/27 追加
	private string explainSmileBoxUrl = string.Empty;

	/// <summary>
	/// MakeItemData rebuilds this on each successful fetch. A failed fetch keeps the earlier items.
	/// </summary>
	private List<ChargeData> itemDataList = new List<ChargeData>();

	/// <summary>
	/// False only during the 0.3 second close of the currency breakdown popup. The smile box
	/// banner's click filter needs it to be true.
	/// </summary>
	public bool isChargePushOk = true;

    #region 空ポップアップ作成

    /// <summary>
    /// 各画面から呼び出される空ポップアップ作成処理
    /// </summary>
    public void MakeEmptyPopup(Action endAction = null, GameObject _parentCanvas = null)
	{

        //nullならメインキャンバス
        if(_parentCanvas == null)
        {
            // A null canvas falls back to the main canvas. The chosen canvas is kept for the
            // popups that open later.
            parentCanvasObj = Singleton<GameUIManager>.Instance.Canvas;
        }
        else
        {
            parentCanvasObj  = _parentCanvas;
        }

        // The empty popup is placed under the chosen canvas and reset to unit scale before its
        // controller receives callbacks.
        var obj = Instantiate(EmptyPopupPre);
        obj.transform.SetParent(parentCanvasObj.transform);

        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		var controller = obj.GetComponent<JemEmptyPopupController>();
        // The first callback opens the real shop with the same endAction and canvas. The second
        // callback only runs endAction, if one was given.
        controller.Init(() => MakeShopUI(endAction, parentCanvasObj), () => { if (endAction != null) {endAction(); }});
	}
		
	#endregion

	#region IAB
    /// <summary>
    /// Coroutine that fills data and always ends by passing it to _action after at least one frame.
    /// With debugPurchase on, data is marked successful and the store is not contacted. With
    /// debugPurchase off and UseGoogleIAB off, data goes back unchanged.
    /// </summary>
    public IEnumerator StartStorePurchase(StorePurchaseData data, Action<StorePurchaseData> _action)
    {
        if(!Singleton<Config>.Instance.debugPurchase)
        {
            if (Singleton<Config>.Instance.UseGoogleIAB)
            {
                // Reset first, so that success reflects only the result that this purchase copies
                // back.
                data.isSuccessed = false;
                // Reuses the listener object already in the scene, and instantiates a new one only
                // if none exists.
                var comboIABObje = GameObject.Find("ComboIAB");

                if(comboIABObje == null)
                    comboIABObje = Instantiate(comboIABObj);

                // The country code is read before any wait, so it reflects the listener's state at
                // the moment of the call.
                data.countryCode = comboIABObje.GetComponent<ComboIABEventListener>().countryCode;

                // Waits for any billing that is already in progress to finish before this purchase
                // starts.
                while (comboIABObje.GetComponent<ComboIABEventListener>().isInBilling)
                    yield return 0;

                //課金開始
                StartCoroutine(comboIABObje.GetComponent<ComboIABEventListener>().PurchaseProcuct(data.id));

                // PurchaseProcuct runs as its own coroutine. This loop polls once per frame until
                // the listener reports that its transmission is over, and then the listener's
                // results are copied into data.
                while (comboIABObje.GetComponent<ComboIABEventListener>().isInTransmission)
                    yield return 0;

                data.signature = comboIABObje.GetComponent<ComboIABEventListener>().signature;
                data.signed_data = comboIABObje.GetComponent<ComboIABEventListener>().oJson;
                data.failed_message = comboIABObje.GetComponent<ComboIABEventListener>().failed_message;
                data.isSuccessed = comboIABObje.GetComponent<ComboIABEventListener>().isSuccess;
            }
        }
        else
            data.isSuccessed = true;//debugPurchase=true だと購入成功扱いになる

        // One more frame passes before the callback, in every branch.
        yield return 0;

        _action(data);
		
    }

    #endregion

    #region チャージ画面
    /// <summary>
    /// メインシーン加算時のチャージUI生成
    /// </summary>
    /// <param name="endAction">開放時に行うアクション</param>
    /// <param name="parentCanvas">親キャンバス</param>
    public void MakeShopUI(Action endAction = null, GameObject parentCanvas = null)
    {
        // A null canvas means the main canvas. The choice is kept in parentCanvasObj for the side
        // popups.
        if(parentCanvas == null)
        {
            parentCanvasObj = Singleton<GameUIManager>.Instance.Canvas;
        }
        else
        {
            parentCanvasObj = parentCanvas;
        }
		//mov:No4063 マンションチャレンジ、限られし者のダンジョン、ポイントチャレンジ、ミニイベントチョコレートパニックからの遷移はキャンセルボタンでひとつ前に戻す
		//err:戦闘終了後に機能するように訂正
		BattleEndAction = endAction;
        // BattleEndAction keeps the latest endAction for outside callers. The coroutine gets its
        // own copy for the close button and the back key.
        StartCoroutine(MakeShopUICoroutine(endAction, parentCanvasObj));
    }

    /// <summary>
    /// Order matters here: reset the shop, build the prefab, bind its named children, fetch the
    /// server data, build the buttons, and only then register the back key and clear isConnect.
    /// </summary>
    IEnumerator MakeShopUICoroutine(Action endAction, GameObject parentCanvas)
    {
        if (shopObj != null)
        {
            // Only one shop exists at a time, so a second call replaces the first.
            Destroy(shopObj);
        }
        shopObj = null;

        // Swiping is blocked while the shop is up. ClosePopup turns it back on.
        Singleton<GameUIManager>.Instance.isCanSwipe = false;
        // False marks the shop as open and idle, which the click filters need.
        isAnimEnd = false;

        // Cleared here in case an earlier breakdown close left it false.
        isChargePushOk = true;

        var obj = Instantiate(ChargePointShop);
        obj.transform.SetParent(parentCanvasObj.transform);

        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        //mov:No2447 親キャンバス変更
        var targetMono = obj.AddComponent<BackButtonTarget>();

        // Kept so that both close paths can destroy the shop later.
        shopObj = obj;

        GameObject buttonParent = null;//ボタンのペアレント

        //子オブジェクトのセットアップ
        var children = obj.GetComponentsInChildren<Transform>(true);
        // The walk includes inactive children and matches them by name, so these names are part of
        // the prefab's contract. A child whose name matches nothing is ignored.
        foreach (var child in children)
        {
            // The button container is the Content object whose parent is ScrollView. It must
            // exist, because MakeBaseButtonList parents every item button to it.
            if (child.name == "Content" && child.parent.name == "ScrollView")
            {
                buttonParent = child.gameObject;
            }
            //アニメーション
            else if (child.name == "Root")
            {
                shopPopupAnimator = child.GetComponent<OnEventWaitAnimator>();
            }
            //ジェム数HAVE
            else if (child.name == "HaveValueText")
            {
                // The total is free plus paid, summed as a long. For example, 30 free and 120 paid
                // shows 150.
                long num = Singleton<UserDataController>.Instance.PurchaseFree + Singleton<UserDataController>.Instance.PurchasePaid;

                child.GetComponent<Text>().text = num.ToString();
            }
            //ジェム数無料
            else if (child.name == "FreeValueText")
            {
                long num = Singleton<UserDataController>.Instance.PurchaseFree;

                child.GetComponent<Text>().text = num.ToString();
            }
            //ジェム数有料
            else if (child.name == "PayValueText")
            {
                long num = Singleton<UserDataController>.Instance.PurchasePaid;

                child.GetComponent<Text>().text = num.ToString();
            }
            //タブのセットアップ
            //ジェム情報
            else if (child.name == "ChargePointInfoBtn")
            {
                // These header buttons get their handlers now, but they respond only once
                // isAnimEnd is false.
                ChargeInfoButton(child.gameObject);
            }
            //購入規約
            else if (child.name == "TokusyohoBtn")
            {
                SCTButton(child.gameObject);
            }
            //無料石ｱﾌﾟﾘ
            else if (child.name == "GetfreeBtn")
            {
                NoahButton(child.gameObject);
            }
            //閉じる
            else if (child.name == "CloseBtn")
            {
                var closeButton = child.GetComponent<Button>();

                // First makes the close button act once. The Where filter drops multi-touch taps
                // and any tap made while Escape is held.
                closeButton.OnClickAsObservable()
                    .Where(_ => isAnimEnd == false && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                    .First()
                    .Subscribe(_ =>
                    {
                        //nullなら通常クローズ
                        if (endAction == null)
                        {
                            // With no endAction, the shop closes plainly. Otherwise endAction runs
                            // as part of the close.
                            ClosePopup();
                        }
                        else
                        {
                            EndActionClosePopupEndAction(endAction);
                        }

                    });
            }
            else if(child.name == "BannerArea")
            {
                // The banner area is hidden whenever it is found. The smile box banner is shown or
                // hidden separately in MakeBaseButtonList.
                child.gameObject.SetActive(false);
            }
            else if(child.name == "SmileBoxBanner")
            {
                // Kept for MakeBaseButtonList, which shows or hides it after the fetch.
                vipBanner = child.gameObject;
            }

        }

		// Items must be fetched before the buttons are built, because MakeBaseButtonList reads
		// itemDataList and the banner fields that this call fills.
		yield return StartCoroutine(ShopStartConnect());

        MakeBaseButtonList(buttonParent, endAction, parentCanvas);

        //nullなら通常クローズ
        if (endAction == null)
        {
            //mov:No2447 親キャンバス変更
            Singleton<BackButtonManager>.Instance.SetEvent(targetMono,
                                                           () => ClosePopup());
        }
        else
        {
            //mov:No2447 親キャンバス変更
            Singleton<BackButtonManager>.Instance.SetEvent(targetMono,
                                                            () =>
                                                            {
                                                                EndActionClosePopupEndAction(endAction);
                                                            });
        }

        // ShopStartConnect sets isConnect but does not clear it, so it is cleared here once the
        // shop is built.
        Singleton<GameDataManager>.Instance.isConnect = false;
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void ClosePopup()
    {
		// Setting this true blocks the shop's click filters until the teardown finishes.
		isAnimEnd = true;

        if (shopPopupAnimator != null)
        {
            // The back key is disabled during the animation and turned back on in the callback.
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            // Destroys the shop only after the PopupFlag false state ends. Without an animator,
            // the shop is torn down at once and the back key state is left as it is.
            shopPopupAnimator.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(shopObj);
                shopObj = null;
                isAnimEnd = false;
                Singleton<GameUIManager>.Instance.isCanSwipe = true;
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        }
        else
        {
			Destroy(shopObj);
			shopObj = null;
			isAnimEnd = false;
			Singleton<GameUIManager>.Instance.isCanSwipe = true;
        }
    }

    /// <summary>
    /// 閉じるが押されたときに行うEndAction
    /// </summary>
    private void EndActionClosePopupEndAction(Action endAction)
    {
        // Same flow as ClosePopup, except that endAction runs before the shop is destroyed and
        // swiping is not turned back on here.
        isAnimEnd = true;

        if (shopPopupAnimator != null)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            shopPopupAnimator.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                endAction();
                Destroy(shopObj);
                shopObj = null;
                isAnimEnd = false;
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        }
        else
        {
            endAction();
            Destroy(shopObj);
            shopObj = null;
            isAnimEnd = false;
        }
    }

    /// <summary>
    /// NOAHボタン
    /// </summary>
    private void NoahButton(GameObject obj)
    {
        //対象外なら
        if (NoahUnity.Noah.Instance.GetOfferFlag() == false || Singleton<Config>.Instance.serverConfig.noahFlg == false)
        {
            // The free-currency button is hidden unless both the offer flag and the server's
            // noahFlg are set.
            obj.SetActive(false);

            return;
        }

        var button = obj.GetComponent<Button>();

        button.OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Sends the user id as a string. AddTo ties the subscription to this component's
                // lifetime.
                NoahUnity.Noah.Instance.Offer(Singleton<UserDataController>.Instance.Id.ToString(), NoahUnity.Noah.Orientation.Unspecified, null);
            })
            .AddTo(this);
    }

    /// <summary>
    /// 特商ボタン
    /// </summary>
    public void SCTButton(GameObject obj)
    {  
        var button = obj.GetComponent<Button>();

        // First followed by Repeat subscribes again after each accepted click, so the button keeps
        // working. The LawObj null check stops a second popup while one is open.
        button.OnClickAsObservable()
			.Where(_ => isAnimEnd == false && LawObj == null && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))//mov:No3702 表示が開いている時や処理中に反応しないように
            .First()
            .Repeat()//別の場所と共有window閉じたあと復帰する
            .Subscribe(_ =>
            {
                MakeTorihikiPopup();
            });
    }

    /// <summary>
    /// スマイルボックス説明ボタン
    /// </summary>
    public void ExplainSmileBoxButton(GameObject obj)
    {
        var button = obj.GetComponent<Button>();

        // Same First-then-Repeat pattern as SCTButton, gated on SmileLawObj being null.
        button.OnClickAsObservable()
            .Where(_ => isAnimEnd == false && SmileLawObj == null && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Repeat()
            .Subscribe(_ =>
            {
                MakeExplainSmileBoxPopup();
            });
    }

    /// <summary>
    /// 取引法ポップアップ作成
    /// </summary>
    private void MakeTorihikiPopup()
    {
        // Any earlier trade-law popup is destroyed before a new one is made.
        if (LawObj != null)
        {
            Destroy(LawObj);
            LawObj = null;
        }

        // Marked as connecting until CloseTorihiki clears the flag.
        Singleton<GameDataManager>.Instance.isConnect = true;

        LawObj = Instantiate(webViewPref);

        //nullならメインキャンバス
        if (parentCanvasObj == null)
        {
            // Falls back to the main canvas when no shop has set one.
            parentCanvasObj = Singleton<GameUIManager>.Instance.Canvas;
        }

        LawObj.transform.SetParent(parentCanvasObj.transform);

        Singleton<GameUIManager>.Instance.InitRectTransform(LawObj, Vector3.one);

        GameObject webViewArea = null;
        Button closeButton = null;

        //子オブジェクトのセットアップ
        var children = LawObj.GetComponentsInChildren<Transform>(true);
        // Binds the close button, the animator and the area that sizes the web view.
        foreach (var child in children)
        {
            if (child.name == "CloseBtn")
            {
                closeButton = child.GetComponent<Button>();
            }
            else if (child.name == "Root")
            {
                lawWaitAnim = child.GetComponent<OnEventWaitAnimator>();
            }
            else if (child.name == "WebViewArea")
            {
                webViewArea = child.gameObject;
            }
        }

        // The web view is built in a coroutine. TorihikiButton wires the close button only once
        // that coroutine has finished.
        StartCoroutine(LawConnect(closeButton, webViewArea, TorihikiButton));

        var targetMono = LawObj.AddComponent<BackButtonTarget>();
        // The back key closes through the same method as the close button.
        Singleton<BackButtonManager>.Instance.SetEvent(targetMono, () => CloseTorihiki());
    }

    /// <summary>
    /// スマイルボックス説明ポップアップ作成
    /// </summary>
    private void MakeExplainSmileBoxPopup()
    {
        if (SmileLawObj != null)
        {
            Destroy(SmileLawObj);
            SmileLawObj = null;
        }

        // Marked as connecting until CloseExplainSmileBox clears the flag.
        Singleton<GameDataManager>.Instance.isConnect = true;

        // Uses the same frame prefab as the trade-law popup, but has its own field and animator.
        SmileLawObj = Instantiate(webViewPref);

        //nullならメインキャンバス
        if (parentCanvasObj == null)
        {
            parentCanvasObj = Singleton<GameUIManager>.Instance.Canvas;
        }

        SmileLawObj.transform.SetParent(parentCanvasObj.transform);

        Singleton<GameUIManager>.Instance.InitRectTransform(SmileLawObj, Vector3.one);

        GameObject webViewArea = null;
        Button closeButton = null;

        //子オブジェクトのセットアップ
        var children = SmileLawObj.GetComponentsInChildren<Transform>(true);
        foreach (var child in children)
        {
            if (child.name == "CloseBtn")
            {
                closeButton = child.GetComponent<Button>();
            }
            else if (child.name == "Root")
            {
                smileLawWaitAnim = child.GetComponent<OnEventWaitAnimator>();
            }
            else if (child.name == "WebViewArea")
            {
                webViewArea = child.gameObject;
            }
        }

        // Loads explainSmileBoxUrl as it was left by the last purchase list response that carried
        // smile_information_url.
        StartCoroutine(ExplainSmileBoxLawConnect(closeButton, webViewArea, ExplainSmileBoxButton));

        var targetMono = SmileLawObj.AddComponent<BackButtonTarget>();
        Singleton<BackButtonManager>.Instance.SetEvent(targetMono, () => CloseExplainSmileBox());
    }

    /// <summary>
    /// 取引法閉じるボタン
    /// </summary>
    private void TorihikiButton(Button button)
    {
        // First makes this close act once. A new frame and a new button come with each open.
        button.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                CloseTorihiki();
            });
    }

    /// <summary>
    /// スマイルボックス説明閉じるボタン
    /// </summary>
    private void ExplainSmileBoxButton(Button button)
    {
        button.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                CloseExplainSmileBox();
            });
    }

    /// <summary>
    /// 取引法閉じる
    /// </summary>
    void CloseTorihiki()
    {
        // The shared web view is refreshed and destroyed at once, while the frame may still be
        // animating out.
        if (com != null)
            com.Reflesh();
        com = null;
        Destroy(webObj);
        webObj = null;

        if (lawWaitAnim != null)
        {
            lawWaitAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                // The frame is destroyed only after its PopupFlag false state ends, when an
                // animator was found.
                Destroy(LawObj);
                LawObj = null;
            });
        }
        else
        {
            Destroy(LawObj);
            LawObj = null;
        }            



        // isConnect is cleared at once, not after the animation.
        Singleton<GameDataManager>.Instance.isConnect = false;
    }
    /// <summary>
    /// Mirrors CloseTorihiki for the smile box popup. Both methods act on the shared webObj and
    /// com, so closing either one tears down the web view that was made last.
    /// </summary>
    void CloseExplainSmileBox()
    {
        if (com != null)
            com.Reflesh();
        com = null;
        Destroy(webObj);
        webObj = null;

        if (smileLawWaitAnim != null)
        {
            smileLawWaitAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(SmileLawObj);
                SmileLawObj = null;
            });
        }
        else
        {
            Destroy(SmileLawObj);
            SmileLawObj = null;
        }


        Singleton<GameDataManager>.Instance.isConnect = false;
    }

    /// <summary>
    /// ジェム情報
    /// </summary>
    private void ChargeInfoButton(GameObject obj)
    {
        var button = obj.GetComponent<Button>();

        // Same First-then-Repeat pattern as SCTButton, gated on chargeInfoObj being null.
        button.OnClickAsObservable()
			.Where(_ => isAnimEnd == false && chargeInfoObj == null && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))//mov:No3702 表示が開いている時や処理中に反応しないように
			.First()
			.Repeat()//別の場所と共有window閉じたあと復帰する
            .Subscribe(_ =>
            {
                MakeCheckChargeInfoPopup();
            });
    }

    /// <summary>
    /// ChargePointボタン作成
    /// </summary>
    /// <param name="parent">作成ボタンの親</param>
    private void MakeBaseButtonList(GameObject parent, Action endAction, GameObject parentCanvas)
    {
        //SmileBox
        if(Singleton<Config>.Instance.serverConfig.smile_box_flag == 0)
        {
            // A smile_box_flag of zero hides the banner. Any other value shows it.
            vipBanner.SetActive(false);
        }
        else
        {
            // BannerImage, and later BlackPanel, must exist directly under the banner for
            // FindChild.
            var bannerImage = vipBanner.transform.FindChild("BannerImage").gameObject;
            vipBanner.SetActive(true);
            var image = bannerImage.GetComponent<RawImage>();
            image.texture = null;
            // The material is copied, so this banner no longer uses the material instance it
            // shared.
            image.material = new Material(image.material);

            // An id of zero or below skips the image load and leaves the banner with no click
            // handler.
            if(smile_banner_id > 0)
            {
                var file = "/Image/VIP/BOXGemPopBanner/bx" + smile_banner_id.Complete(4) + "_gem_tex";

                bannerImage.GetComponent<UIAssetLoadController>().Load(file);


                // VIP users see the banner dimmed to half brightness under BlackPanel, with no
                // click handler. Other users see it at full color and can open the VIP menu.
                if(Singleton<GameDataManager>.Instance.userVipData.IsVip())
                {
                    StartCoroutine(WaitForLoad(image, new Color(0.5f, 0.5f, 0.5f, 1f)));
                    vipBanner.transform.FindChild("BlackPanel").gameObject.SetActive(true);
                }
                else
                {
                    StartCoroutine(WaitForLoad(image, new Color(1f, 1f, 1f, 1f)));
                    vipBanner.transform.FindChild("BlackPanel").gameObject.SetActive(false);

                    var bannerButton = bannerImage.GetComponent<Button>();

                    // There is no First here, so each accepted click opens a new VIP popup.
                    // isChargePushOk blocks clicks while the breakdown popup is closing.
                    bannerButton.OnClickAsObservable()
                                .Where(_ => isAnimEnd == false && isChargePushOk == true && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                .Subscribe(_ =>
                {
                    var popup = Instantiate(vipPopup);
                    popup.transform.SetParent(parentCanvas.transform);

                    Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

                    // First throws unless itemDataList holds at least one VIP_STANDARD item and
                    // one VIP_DELUXE item.
                    var standardVip = itemDataList.Where(x => x.itemType == ChargeData.ItemType.VIP_STANDARD).First();
                    var deluxeVip = itemDataList.Where(x => x.itemType == ChargeData.ItemType.VIP_DELUXE).First();

                    var controller = popup.GetComponent<VipMenuPopupController>();

                    controller.SetData(standardVip,deluxeVip);
                    // Passes the shop's endAction and canvas on to the VIP popup's close handling.
                    controller.SetCloseActionToMakeShopUI(true,endAction,parentCanvas);

                }).AddTo(this);
                }
            }

        }

        // Only NORMAL items get buttons. The index passed is the item's position in the full
        // list, not a count of the buttons shown.
        for (int i = 0; i < itemDataList.Count; i++)
        {

            if(itemDataList[i].itemType == ChargeData.ItemType.NORMAL)//IAPだけ表示
            {
                MakeBaseButton(i, parent, itemDataList[i], false);
            }

        }

        //完全に任意な項目はタイプ０で作る
        if(NoahUnity.Noah.Instance.GetOfferFlag() && Singleton<Config>.Instance.serverConfig.noahFlg)
        {
            // The free-currency entry is added last, with index 0 and no item data, under the same
            // two flags that show the header's free button.
            MakeBaseButton(0, parent, null, true);
        }
    }

    /// <summary>
    /// Keeps the image fully transparent until the asset loader assigns a texture, then applies the
    /// tint that was passed in. The loop checks once per frame.
    /// </summary>
    private IEnumerator WaitForLoad(RawImage rawImage, Color color)
    {
        rawImage.color = new Color(1, 1, 1, 0);

        //nullじゃないことを確認してから
        while (rawImage.texture == null)
            yield return 0;
                                    
        rawImage.color = color;
    }

    /// <summary>
    /// Creates one item button under parent and hands it the index, the item data, this controller
    /// and the free flag.
    /// </summary>
    private void MakeBaseButton(int num, GameObject parent, ChargeData data, bool isFree)
    {
        GameObject obj = Instantiate(ChargePointShopBase);
        obj.transform.SetParent(parent.transform);

        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        ChargePointBase info = obj.GetComponent<ChargePointBase>();

        info.Init(num, data, this, isFree);
    }

    /// <summary>
    /// 年齢チェック処理がすでに行われたかどうか
    /// </summary>
    /// <returns>true：されている false：されていない</returns>
    private bool IsAgeCheckEnd()
    {
        // Loads the record stored under ShopData into a new object, so the result is whatever
        // Storage.Load leaves in isCheckEnd.
        ShopData data = new ShopData();

        Storage.Load(data, "ShopData");

        return data.isCheckEnd;
    }

    /// <summary>
    /// ポップアップで年齢チェック処理を行ったか
    /// </summary>
    private void SetAgeCheckEnd()
    {
		// Overwrites the stored record with isCheckEnd set to true.
		Storage.Save(new ShopData { isCheckEnd = true }, "ShopData");
    }

    #endregion

    #region データ取得
    /// <summary>
    /// ポイント購入時のサーバー接続
    /// </summary>
    /// <returns>返し値なし</returns>
    IEnumerator ShopStartConnect()
    {
        // Shows a small loading window. It is removed at the end whether or not the request
        // failed.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        Singleton<GameDataManager>.Instance.isConnect = true;

        //mov:No3088 リストを毎回クリアする

        if(vipBannerIds == null )
            vipBannerIds = new Dictionary<int, int>();

        // Cleared before the request, so a failed fetch leaves the dictionary empty instead of
        // holding old ids.
        vipBannerIds.Clear();

        using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/list"))
        {
            // Polls once per frame until the download completes.
            while (!data.IsDone)
            {
                yield return 0;
            }

            // On error nothing is parsed: itemDataList keeps the earlier items, and the string and
            // banner fields keep their earlier values.
            if (data.Error == null)
            {
                MakeItemData(data.JsonData["data"]["purchaseItems"]);

                if(data.JsonData["data"].KeyExists("smiles_exchange_id"))//smilesに変更
                {
                    // Ids are parsed from their string form, so a value that is not numeric throws
                    // FormatException.
                    vipBannerIds.Add(1, Convert.ToInt32(data.JsonData["data"]["smiles_exchange_id"].ToString()));
                }
                if(data.JsonData["data"].KeyExists("standard_lucky_box_Id"))
                {
                    vipBannerIds.Add(2, Convert.ToInt32(data.JsonData["data"]["standard_lucky_box_Id"].ToString()));                    
                }
                if(data.JsonData["data"].KeyExists("deluxe_lucky_box_Id"))
                {
                    vipBannerIds.Add(3, Convert.ToInt32(data.JsonData["data"]["deluxe_lucky_box_Id"].ToString()));                    
                }
                if(data.JsonData["data"].KeyExists("smile_banner_id"))//No4856
                {
                    smile_banner_id = Convert.ToInt32(data.JsonData["data"]["smile_banner_id"].ToString());
                }
                if(data.JsonData["data"].KeyExists("smile_explanation_title"))//No4856
                {
                    vipExplainTitle = data.JsonData["data"]["smile_explanation_title"].ToString();
                }
                if(data.JsonData["data"].KeyExists("smile_explanation_content"))//No4856
                {
                    vipExplainContent = data.JsonData["data"]["smile_explanation_content"].ToString();
                }
                if (data.JsonData["data"].KeyExists("smile_information_url"))//No4856追加修正
                {
                    explainSmileBoxUrl = data.JsonData["data"]["smile_information_url"].ToString();
                }
			}
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// チャージ情報をローカルからの取得
    /// </summary>
    /// <returns></returns>
    public IEnumerator LocalShopStartConnect()
    {
        // Reads a fixed local file. Unlike the server response, this file is expected to have
        // purchaseItems at the root, not under data.
        string url = "file://C:/Json/Purchase.json";

        using (var data = Singleton<NetworkManager>.Instance.DownloadLocal(url))
        {
            while (!data.IsDone)
            {
                yield return 0;
            }

            if (data.Error == null)
            {
                JsonData json = JsonMapper.ToObject(data.Text);

                MakeItemData(json["purchaseItems"]);
            }
        }
    }

    /// <summary>
    /// 購入情報データの作成
    /// </summary>
    private void MakeItemData(JsonData json)
    {

        // The list is rebuilt from scratch on each call.
        itemDataList.Clear();

        var dic = new Dictionary<long, string>();

        for (int i = 0; i < json.Count; i++)
        {
            ChargeData data = new ChargeData();

            data.id = Convert.ToInt64(json[i]["purchase_item_data_id"].ToString());
            data.identifier = json[i]["item_identifier"].ToString();
            data.itemName = json[i]["name"].ToString();
            data.symbol = json[i]["currency_symbol"].ToString();
            // The price is parsed as a double and then truncated. For example, "120.9" becomes
            // 120.
            data.price = (int)Convert.ToDouble(json[i]["price"].ToString());
            data.assetTypeId = Convert.ToInt64(json[i]["asset_type_id"].ToString());
            data.assetId = Convert.ToInt64(json[i]["asset_id"].ToString());
            data.assetCount = json[i]["asset_count"].ToInt32();
            // A missing discount or incentive key gives null.
            data.discount = json[i].KeyExists("discount") ? MakeDiscountData(json[i]["discount"]) : null;
            data.incentives = json[i].KeyExists("incentive") ? MakeIncentiveData(json[i]["incentive"]) : null;
            // item_type maps directly onto the ItemType enum by its number.
            data.itemType = (ChargeData.ItemType)Convert.ToInt32(json[i]["item_type"].ToString());

            // remaining and remain_count default to zero when they are absent.
            data.specialBuyRemainCtn = json[i].KeyExists("remaining") ? Convert.ToInt32(json[i]["remaining"].ToString()) : 0;
            data.specialBuyableCnt =  json[i].KeyExists("remain_count") ? Convert.ToInt32(json[i]["remain_count"].ToString()) : 0;

            // An item counts as special only when remaining is above zero. For example, 3 gives
            // true and 0 gives false.
            data.isSpecialItem = data.specialBuyRemainCtn > 0 ? true : false;

            itemDataList.Add(data);
            // Dictionary.Add throws if two items share a purchase_item_data_id.
            dic.Add(data.id, data.identifier);
        }

        // A ComboIAB object must already exist in the scene, because this method does not create
        // one the way StartStorePurchase does.
        iabObj = GameObject.Find("ComboIAB");
        // Gives the listener the id and store identifier of each item.
        iabObj.GetComponent<ComboIABEventListener>().InitItemList(dic);
    }

    /// <summary>
    /// Returns null for a null node. Otherwise each listed field must be present, and the dates are
    /// kept as raw strings.
    /// </summary>
    private Discount MakeDiscountData(JsonData json)
    {
        //データがnull場合はnull
        if (json == null) { return null; }

        return new Discount
        {
            purchase_discount_id = json["purchase_discount_id"].ToInt32(),
            purchase_item_data_id = json["purchase_item_data_id"].ToInt32(),
            name = json["name"].ToString(),
            asset_type_id = json["asset_type_id"].ToInt32(),
            asset_id = json["asset_id"].ToInt32(),
            asset_count = json["asset_count"].ToInt32(),
            effective_from = json["effective_from"].ToString(),
            effective_to = json["effective_to"].ToString(),
            created_time = json["created_time"].ToString(),
            created_admin_id = json["created_admin_id"].ToInt32(),
            updated_time = json["updated_time"].ToString(),
            updated_admin_id = json["updated_admin_id"].ToInt32()
        };
    }

    //mendm:サーバー側にJsonDateがnullで返してきた場合はnullを返す
    private Incentives MakeIncentiveData(JsonData json)
    {
        //データがnull場合はnull
        if (json == null) { return null; }

        // Each field except present and remain_count must exist. The four date values go through
        // DateTimeConvert.FromString.
        var data = new Incentives();

        data.id = json["incentive_type_id"].ToInt32();
        data.incentiveName = json["name"].ToString();
        data.identifier = json["identifier"].ToString();
        data.startDate = DateTimeConvert.FromString(json["start_date"].ToString());
        data.endDate = DateTimeConvert.FromString(json["end_date"].ToString());
        data.presentMessage = json["present_message"].ToString();
        data.limitCount = json["user_receive_limit_count"].ToInt32();
        data.limitWeek = json["user_receive_limit_week"].ToInt32();
        data.limitDay = json["user_receive_limit_day"].ToInt32();
        data.limitTime = DateTimeConvert.FromString(json["user_receive_limit_time"].ToString());
        data.limitType = json["user_receive_limit_type"].ToInt32();
        data.distributeLimit = json["distribute_limit"].ToInt32();
        data.description = json["description_for_client"].ToString();



        //mov:交換回数を登録
        //remain_countに購入可能回数が格納されているか確認を行い格納されていたら、残り購入可能回数に格納
        //格納されてなかったら、受取上限回数を格納
        data.remaindCount = json.KeyExists("remain_count") ? json["remain_count"].ToInt32() : json["user_receive_limit_count"].ToInt32();

        //存在するかのチェックを行う
        if (json["present"] != null)
        {
            //アセットの登録
            var list = json["present"].GetList();
            // Each entry in present adds one IncentiveAsset with its type, id and count.
            foreach (var jsonAsset in list)
            {
                IncentiveAsset asset = new IncentiveAsset();

                asset.typeId = jsonAsset["asset_type_id"].ToInt32();
                asset.id = jsonAsset["asset_id"].ToInt32();
                asset.count = jsonAsset["asset_count"].ToInt32();

                data.assets.Add(asset);
            }
        }

        return data;
    }

    #endregion

	#region 年齢チェック
	public void MakeAgeCheck(string summary, string message)
	{
		// Uses the AgeCheckController on this same GameObject, under the shop's canvas or else the
		// main canvas.
		var ageCheckModule = base.gameObject.GetComponent<AgeCheckController>();

        //nullならメインキャンバス
        if (parentCanvasObj == null)
        {
            parentCanvasObj = Singleton<GameUIManager>.Instance.Canvas;
        }

        ageCheckModule.MakeAgeCheck(summary, message, parentCanvasObj);
	}
	#endregion

	#region 取引法ポップアップ
	/// <summary>
	/// Creates the web view, sizes it to the popup's WebViewArea, loads the trade-law page, and
	/// then after one frame calls endAction to wire the close button.
	/// </summary>
	IEnumerator LawConnect(Button button, GameObject webViewArea, Action<Button> endAction)
	{
		webObj = Instantiate(WebObject);
		webObj.transform.position = Vector3.zero;
        com = webObj.GetComponent<WebViewManager>();

		string url = GMSingleton<GameManager>.Instance.Network.GetWebviewUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/web_view/toku");

        //大きさ
		var webViewAreaRect = webViewArea.GetComponent<RectTransform>();
		// Insets are measured against the root RectTransform of the area, which is the canvas the
		// popup sits on.
		var popupCanvas = webViewArea.transform.root.GetComponent<RectTransform>();

		// The four edge insets come from the area's size and local position inside that canvas.
		int top = Singleton<GameUIManager>.Instance.GetHeightSize(true, webViewAreaRect.sizeDelta.y, webViewAreaRect.localPosition.y, popupCanvas);
		int bot = Singleton<GameUIManager>.Instance.GetHeightSize(false, webViewAreaRect.sizeDelta.y, webViewAreaRect.localPosition.y, popupCanvas);
		int left = Singleton<GameUIManager>.Instance.GetWidthSize(true,webViewAreaRect.sizeDelta.x, webViewAreaRect.localPosition.x, popupCanvas);
		int right = Singleton<GameUIManager>.Instance.GetWidthSize(false,webViewAreaRect.sizeDelta.x, webViewAreaRect.localPosition.x, popupCanvas);



        com.WebSet(url, top, bot, left, right);

		// One frame passes before the close button is wired.
		yield return 0;

        endAction(button);
    }
	/// <summary>
	/// Same as LawConnect, except that the page is explainSmileBoxUrl from the last fetch.
	/// </summary>
	IEnumerator ExplainSmileBoxLawConnect(Button button, GameObject webViewArea, Action<Button> endAction)
	{
		webObj = Instantiate(WebObject);
		webObj.transform.position = Vector3.zero;
        com = webObj.GetComponent<WebViewManager>();

		string url = explainSmileBoxUrl;

        //大きさ
		var webViewAreaRect = webViewArea.GetComponent<RectTransform>();
		var popupCanvas = webViewArea.transform.root.GetComponent<RectTransform>();

		int top = Singleton<GameUIManager>.Instance.GetHeightSize(true, webViewAreaRect.sizeDelta.y, webViewAreaRect.localPosition.y, popupCanvas);
		int bot = Singleton<GameUIManager>.Instance.GetHeightSize(false, webViewAreaRect.sizeDelta.y, webViewAreaRect.localPosition.y, popupCanvas);
		int left = Singleton<GameUIManager>.Instance.GetWidthSize(true,webViewAreaRect.sizeDelta.x, webViewAreaRect.localPosition.x, popupCanvas);
		int right = Singleton<GameUIManager>.Instance.GetWidthSize(false,webViewAreaRect.sizeDelta.x, webViewAreaRect.localPosition.x, popupCanvas);



        com.WebSet(url, top, bot, left, right);

		yield return 0;

        endAction(button);
    }
    #endregion

    #region ジェム取得情報ポップアップ
    public void MakeCheckChargeInfoPopup()
    {
        // Any open breakdown popup is replaced.
        if (chargeInfoObj != null)
        {
            Destroy(chargeInfoObj);
            chargeInfoObj = null;
        }
        //nullなら
        if(parentCanvasObj == null)
        {
            parentCanvasObj = Singleton<GameUIManager>.Instance.Canvas;
        }

        var obj = Instantiate(BirthdayCheck);
        obj.transform.SetParent(parentCanvasObj.transform);

        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        //mov:No2447 親キャンバスの変更
        var targetMono = obj.AddComponent<BackButtonTarget>();
        chargeInfoObj = obj;

        //子オブジェクトのセットアップ
		var children = obj.GetComponentsInChildren<Transform>();
        // This walk skips inactive children, unlike the shop's setup walk.
        foreach (var child in children)
        {
            //タイトル
            if (child.name == "TitleText")
            {
                var text = child.GetComponent<Text>();
                text.text = "ジェム情報";
            }
            //内容（ジェム数）
            else if (child.name == "Text" && child.parent.name == "Content")
            {
                // Only the Text directly under Content gets the breakdown body, and its font size
                // is forced to 26.
                var text = child.GetComponent<Text>();
                text.fontSize = 26;
                text.text = "あなたが現在、所持しているジェムの内訳です。\n\n"
                             + "・購入したジェムの数：" + Singleton<UserDataController>.Instance.PurchasePaid.ToString() + "\n"
                             + "・無料配布されたジェムの数：" + Singleton<UserDataController>.Instance.PurchaseFree.ToString() + "\n\n"
                             + "反映には時間がかかるときがありますので、予めご了承ください";
            }
            //フェードOut
            else if (child.name == "Root")
            {
                chargeInfoAnim = child.GetComponent<Animator>();
            }
            //閉じるボタン
            else if (child.name == "BtnRoot")
            {
                // The close handler sits on the BtnRoot button.
                CheckChargeInfoButton(child.GetComponent<Button>());
            }
        }

        // The back key uses the same close path as the button.
        Singleton<BackButtonManager>.Instance.SetEvent(targetMono,
                                            () => CloseCheckChargeInfo());
    }

    private void CheckChargeInfoButton(Button button)
    {
        // Fires once. The popup is recreated with a new button each time it opens.
        button.OnClickAsObservable()
            .Where(_ => isAnimEnd == false && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                CloseCheckChargeInfo();
            });
    }

    void CloseCheckChargeInfo()
    {
        StartCoroutine(CloseCheckChargeInfoCoroutine());
    }

    /// <summary>
    /// Closes on a fixed 0.3 second timer rather than an animation event. All input through the
    /// event system is off during the wait.
    /// </summary>
    IEnumerator CloseCheckChargeInfoCoroutine()
    {
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

        isAnimEnd = true;
        // Blocks banner clicks, and isAnimEnd blocks the other gated shop buttons, until the popup
        // is gone.
        isChargePushOk = false;

        if (chargeInfoAnim != null)
        {
            chargeInfoAnim.SetBool("PopupFlag", false);
        }

        yield return new WaitForSeconds(0.3f);

        Destroy(chargeInfoObj);
        chargeInfoObj = null;
        isChargePushOk = true;
        isAnimEnd = false;

        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
    }

    #endregion

    #region VIP

    /// <summary>
    /// Fetches the items the same way the shop does, then passes the itemDataList object itself. A
    /// later fetch therefore changes the list that the caller holds.
    /// </summary>
    public IEnumerator MakeVipItemList(Action<List<ChargeData>> endAction)
    {
        yield return StartCoroutine(ShopStartConnect());

        endAction(itemDataList);
    }

    //本当はStorePurchaseDataクラスのようなものを用意すべきなんだろうけど、チケットの時間がないので
    public IEnumerator GetVipExchangeItemList(string sid,Action<JsonData> action)
    {
        // Posts sid to the smiles list endpoint and passes the response's data node to action. On
        // error, action is never called, but the loading window is still removed.
        var param = new Dictionary<string,string>();

        param.Add("sid", sid);
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/shop/smiles/list",param))
        {
            while (!data.IsDone)
            {
                yield return 0;
            }

            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

            if (data.Error == null)
            {
                action(data.JsonData["data"]);
            }
        }
    }

    #endregion

    /// <summary>
    /// ショップメニューシーンが使うデータ群
    /// </summary>
    public sealed class ShopData : IStorageBaseClass
    {
        /// <summary>
        /// 年齢チェックが終わっているか
        /// </summary>
        public bool isCheckEnd;

        //保存
        public void save(BinaryWriter writer)
        {
            // Stores a single bool. Load must read it back in the same order.
            writer.Write(isCheckEnd);
        }

        //読み込み
        public void load(BinaryReader reader)
        {
            isCheckEnd = reader.ReadBoolean();
        }
    }
}
