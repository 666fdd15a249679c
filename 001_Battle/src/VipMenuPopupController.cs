/*
 * Shows the VIP purchase menu. It has three banners (smile exchange, standard and deluxe), with
 * textures loaded from paths built from the shop controller's vipBannerIds, plus a countdown
 * notice while the user's VIP course can still be updated. The creator should call SetData and
 * SetCloseActionToMakeShopUI before Start runs Init, because the banner clicks read standardData
 * and deluxeData, and the purchase flow uses canvasTransform and closeAction. Clicking standard or
 * deluxe runs CheckAgeConnect, then a confirm popup, then ChargeConnectV2, which talks to the
 * server and the store and passes the buy response to a callback that closes this menu and opens
 * result popups.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

/// <summary>
/// VIPメニューポップアップ 
/// </summary>
public class VipMenuPopupController : MonoBehaviour
{
    /// <summary>if you don't want to go next popup</summary>
    [SerializeField]
    private Button CancelBtn;

    /// <summary>bottom 2 buttons popup</summary>
    [SerializeField]
    private PopupObjects popUpObjects;

    /// <summary>smile exchange banner</summary>
    [SerializeField]
    private GameObject smileExchangeBanner;

    /// <summary>standard banner</summary>
    [SerializeField]
    private GameObject standardBanner;

    /// <summary>deluxe banner</summary>
    [SerializeField]
    private GameObject deluxeBanner;

    /// <summary>confirm popup</summary>
    [SerializeField]
    private GameObject conformPopup;

    /// <summary>getpopup</summary>
    [SerializeField]
    private GameObject getPopup;

    /// <summary>
    /// Shown only while the user's course is updatable, and hidden by Update once that window ends.
    /// </summary>
    [SerializeField]
    private GameObject continueLimit;

    /// <summary>
    /// Filled with the remaining updatable time in Init and refreshed every frame in Update while
    /// continueLimit is active.
    /// </summary>
    [SerializeField]
    private Text continueLimitText;

    /// <summary>after paying popup for update</summary>
    [SerializeField]
    private GameObject payGetContinuedPopup;

    /// <summary>after paying popup</summary>
    [SerializeField]
    private GameObject payGetPopup;

    /// <summary>after click on ticket banner, show exchange popup</summary>
    [SerializeField]
    private GameObject exchangePopup;

    /// <summary>close this popup</summary>
    [SerializeField]
    private Animator closePopupAnim;

    /// <summary>
    /// Handed to ctrlShop.SCTButton at the end of Init, which sets the button up.
    /// </summary>
    [SerializeField]
    private GameObject tokushohoBtn;

    /// <summary>
    /// Not referenced by any method in this class.
    /// </summary>
    [SerializeField]
    private GameObject tokushohoPopup;

    /// <summary>
    /// Shown with the current course's bonusName only when the VIP course is updatable at Init
    /// time.
    /// </summary>
    [SerializeField]
    private GameObject beforeCourse;
    [SerializeField]
    private Text beforeCourseText;

    [SerializeField]
    private GameObject explainSmileBtn;

    //standard commerce's data
    private ChargeData standardData;

    //deluxe commerce's data
    private ChargeData deluxeData;

    //manage banner asset path
    private string bannerPath;

    //ticket commerce's data id
    private int smileExchangeId;

    /// <summary>
    /// isShowUpdatable records whether the course was updatable when Init ran; isBannerChanged
    /// makes the banner swap in Update happen at most once.
    /// </summary>
    private bool isShowUpdatable = false;
    private bool isBannerChanged = false;

    /// <summary>
    /// Parent for every popup this class instantiates. It stays null unless
    /// SetCloseActionToMakeShopUI was called, and then the GameUIManager canvas is used instead.
    /// </summary>
    private Transform canvasTransform;

    /// <summary>action when close this popup</summary>
    private Action closeAction;


    /// <summary>
    /// Init runs here rather than in Awake, so setters called right after Instantiate have already
    /// stored their data.
    /// </summary>
    private void Start()
    {
        Init();
    }

    /// <summary>init</summary>
    private void Init()
    {
        // While updatable, show the current course name and the countdown; SetBanner also switches
        // to the "_up_tex" banner variants in this state.
        if (Singleton<GameDataManager>.Instance.userVipData.IsUpdatable())
        {
            beforeCourse.SetActive(true);
            beforeCourseText.text = Singleton<GameDataManager>.Instance.userVipData.Data.bonusName;
            isShowUpdatable = true;
            continueLimit.SetActive(true);
            // The message embeds GetRemainUpdatableTime(); Update rebuilds the same string each
            // frame so the countdown stays current.
            continueLimitText.text = "あと" + Singleton<GameDataManager>.Instance.userVipData.GetRemainUpdatableTime() + "以内に更新で\nスマイル２倍！";
        }
        else
        {
            beforeCourse.SetActive(false);
            isShowUpdatable = false;
            continueLimit.SetActive(false);
        }

        // Also sets smileExchangeId, which the exchange banner and the result popups read later.
        SetBanner();

        // Clicks are dropped while two or more touches are active or while Escape is held down.
        CancelBtn.OnClickAsObservable()
               .Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
               .Subscribe(_ => 
               {
                   // Removes this menu's back-button event before closing, so the stale handler
                   // registered below is not left on the stack.
                   Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                   Close();
                   if (closeAction != null)
                   {
                       closeAction();
                   }
               })
               .AddTo(this);

        // The device back button closes the menu and runs closeAction, just like CancelBtn.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => 
                    {
                        Close();
                        if (closeAction != null)
                        {
                            closeAction();
                        }
                    }, null);

        //click exchange turn banner
        smileExchangeBanner.GetComponent<Button>()
                       .OnClickAsObservable()
                       .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
                       .Subscribe(_ => 
                       {
                           // Opens the exchange popup for the id chosen in SetBanner, without any
                           // server check.
                           ShowExchangePopup();
                       })
                       .AddTo(this);

        // The standard and deluxe banners first run the purchase check request. The confirm popup
        // opens only if that request returns no error.
        standardBanner.GetComponent<Button>()
                      .OnClickAsObservable()
                      .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
                      .Subscribe(_ =>
                      {
                          StartCoroutine(CheckAgeConnect(standardData, () => { ShowSmileInfoPopup(standardData); } ));
                      })
                      .AddTo(this);

        deluxeBanner.GetComponent<Button>()
                    .OnClickAsObservable()
                    .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
                    .Subscribe(_ =>
                    {
                        StartCoroutine(CheckAgeConnect(deluxeData, () => { ShowSmileInfoPopup(deluxeData); } ));
                    })
                    .AddTo(this);
         
                      
        // isAnimEnd stays false while this menu is open; Close sets it back to true.
        Singleton<GameUIManager>.Instance.ctrlShop.isAnimEnd = false;
        Singleton<GameUIManager>.Instance.ctrlShop.SCTButton(tokushohoBtn);
        Singleton<GameUIManager>.Instance.ctrlShop.ExplainSmileBoxButton(explainSmileBtn);
    }

    /// <summary>
    /// Handles the updatable window ending while the menu is open. The condition needs the course
    /// to have been updatable at Init, to no longer be updatable, and no swap to have happened yet;
    /// then the banners reload with the "_tex" variants and the countdown is hidden.
    /// </summary>
    private void Update()
    {
        if( (!isBannerChanged) && isShowUpdatable && !Singleton<GameDataManager>.Instance.userVipData.IsUpdatable() ){
            SetBanner();
            smileExchangeBanner.GetComponent<UIAssetLoadController>().DestroyAssetLoadObj();
            standardBanner.GetComponent<UIAssetLoadController>().DestroyAssetLoadObj();
            deluxeBanner.GetComponent<UIAssetLoadController>().DestroyAssetLoadObj();
            continueLimit.SetActive(false);
            isBannerChanged = true;
        }
        // Runs every frame while the countdown is visible. Once the block above hides it, this
        // refresh stops.
        if (continueLimit.GetActive())
        {
            continueLimitText.text = "あと" + Singleton<GameDataManager>.Instance.userVipData.GetRemainUpdatableTime() + "以内に更新で\nスマイル２倍！";
        }
    }

    /// <summary>create exchange popup</summary>
    private void ShowExchangePopup()
    {
        // The popup is placed under canvasTransform, or under the GameUIManager canvas when
        // canvasTransform is null, and its RectTransform is initialised at unit scale.
        var obj = Instantiate(exchangePopup);
        obj.transform.SetParent(canvasTransform == null ? Singleton<GameUIManager>.Instance.Canvas.transform : canvasTransform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        obj.GetComponent<SmileExchangePopup>().Init(smileExchangeId);
    }

    /// <summary>show vip inf popup</summary>
    /// <param name="data">vip data </param>
    private void ShowSmileInfoPopup(ChargeData data)
    {
        // The confirm popup's title and body come from the shop controller's vipExplainTitle and
        // vipExplainContent.
        var obj = Instantiate(conformPopup);
        obj.transform.SetParent(canvasTransform == null ? Singleton<GameUIManager>.Instance.Canvas.transform : canvasTransform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        obj.GetComponent<PopupObjects>().titleText.text = Singleton<GameUIManager>.Instance.ctrlShop.vipExplainTitle;
        obj.GetComponent<PopupObjects>().detailText.text = Singleton<GameUIManager>.Instance.ctrlShop.vipExplainContent;

        // The back button on the confirm popup plays its close animation ("PopupFlag" set to
        // false) and destroys it, without starting a purchase.
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                obj.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => { GameObject.Destroy(obj); });
            }, null);

        // Confirming removes the confirm popup's back-button event, animates the popup closed and
        // starts the purchase for the chosen ChargeData.
        obj.GetComponent<PopupObjects>().positiveBtn.OnClickAsObservable()
            .Where(__ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(__ => {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                obj.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => { GameObject.Destroy(obj); });
                StartCoroutine(ChargeConnectV2(data, (JsonData json) => 
                {
                    // Runs only when the buy request succeeds. This menu is closed first, and then
                    // the result popups are built from the response data.
                    Close();
                    // A response with a non-empty "continue_assets" shows the continued-reward
                    // popup first; its close button then opens the regular popup with
                    // "vip_assets". Otherwise only the regular popup appears.
                    if (json.KeyExists("continue_assets") && json["continue_assets"].Count != 0)
                    {
                        var objContinue = Instantiate(payGetContinuedPopup);
                        objContinue.transform.SetParent(canvasTransform == null ? Singleton<GameUIManager>.Instance.Canvas.transform : canvasTransform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(objContinue, Vector3.one);
                        objContinue.GetComponent<VipGetPopupController>().SetCloseBtnAction(() =>
                        {
                            var objClose = Instantiate(payGetPopup);
                            objClose.transform.SetParent(canvasTransform == null ? Singleton<GameUIManager>.Instance.Canvas.transform : canvasTransform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(objClose, Vector3.one);
                            // The popup that closes this second popup is the one that gets
                            // closeAction, so the shop rebuild or end action runs after the player
                            // dismisses the rewards.
                            objClose.GetComponent<VipGetPopupController>().SetTitleToFirstBonus();
                            if (json.KeyExists("balloon"))
                            {
                                objClose.GetComponent<VipGetPopupController>().SetPipiBalloon(json["balloon"].ToString());
                            }
                            objClose.GetComponent<VipGetPopupController>().SetData(smileExchangeId, json["vip_assets"]);
                            if (closeAction != null)
                            {
                                objClose.GetComponent<VipGetPopupController>().SetShopActionAfterClose(closeAction);
                            }
                        });
                        // The optional "balloon" text is shown on whichever popup is currently
                        // being opened.
                        if (json.KeyExists("balloon"))
                        {
                            objContinue.GetComponent<VipGetPopupController>().SetPipiBalloon(json["balloon"].ToString());
                        }
                        // The continued popup shows "continue_assets"; the "vip_assets" shown
                        // later come from the same captured json.
                        objContinue.GetComponent<VipGetPopupController>().SetData(smileExchangeId, json["continue_assets"]);

                    }
                    else
                    {
                        // Path without continue assets: one result popup showing "vip_assets",
                        // which also takes closeAction.
                        GameObject objEnd = Instantiate(payGetPopup);
                        objEnd.transform.SetParent(canvasTransform == null ? Singleton<GameUIManager>.Instance.Canvas.transform : canvasTransform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(objEnd, Vector3.one);
                        objEnd.GetComponent<VipGetPopupController>().SetTitleToFirstBonus();
                        if (json.KeyExists("balloon"))
                        {
                            objEnd.GetComponent<VipGetPopupController>().SetPipiBalloon(json["balloon"].ToString());
                        }
                        objEnd.GetComponent<VipGetPopupController>().SetData(smileExchangeId, json["vip_assets"]);
                        if (closeAction != null)
                        {
                            objEnd.GetComponent<VipGetPopupController>().SetShopActionAfterClose(closeAction);
                        }
                    }
                    
                }));
            });
    }


    /// <summary>from menu set data</summary>
    /// <param name="standard"> standard commerce's data</param>
    /// <param name="deluxe"> deluxe commerce's data</param>
    public void SetData(ChargeData standard, ChargeData deluxe)
    {
        // Stored only; the banner click handlers read these values, so they must be set before a
        // click happens.
        standardData = standard;
        deluxeData = deluxe;
    }

    /// <summary>set action when close this popup, close</summary>
    /// <param name="needRemakeShop">if true, this action create new vip shop when close</param>
    public void SetCloseActionToMakeShopUI(bool needRemakeShop, Action endAction, GameObject parentCanvas)
    {
        // parentCanvas is dereferenced right away, so it must not be null. endAction may be null.
        canvasTransform = parentCanvas.transform;
        if (needRemakeShop)
        {
            // With needRemakeShop, closing runs endAction and then asks ctrlShop.MakeShopUI to
            // rebuild the shop on the same canvas with the same endAction.
            closeAction = () => 
            {
                if (endAction != null)
                {
                    endAction();
                }
                Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(endAction, parentCanvas);
            };
        } 
        else
        {
            closeAction = () => 
            {
                if (endAction != null)
                {
                    endAction();
                }
            };
        }
    }

    /// <summary>
    /// Gives each banner its own Material copy, then loads the textures. vipBannerIds index 1
    /// drives the exchange banner and sets smileExchangeId, index 2 the standard banner, and index
    /// 3 the deluxe banner.
    /// </summary>
    public void SetBanner()
    {
        RawImage mat = smileExchangeBanner.GetComponent<RawImage>();
        // Replacing the material with a new instance keeps later changes to one banner from
        // affecting others that share the original material.
        mat.material = new Material(mat.material);
        RawImage standard = standardBanner.GetComponent<RawImage>();
        standard.material = new Material(standard.material);
        RawImage deluxe = deluxeBanner.GetComponent<RawImage>();
        deluxe.material = new Material(deluxe.material);

        string path = "/Image/VIP/ExchangeBanner/bv" + Singleton<GameUIManager>.Instance.ctrlShop.vipBannerIds[1].Complete(4) + "_big_tex";
        smileExchangeId = Singleton<GameUIManager>.Instance.ctrlShop.vipBannerIds[1];
        smileExchangeBanner.GetComponent<UIAssetLoadController>().Load(path, false, true);

        // Box banner suffix: for example, while updatable the standard path becomes
        // "/Image/VIP/BOXBanner/bx" + vipBannerIds[2].Complete(4) + "_up_tex", and "_tex"
        // otherwise.
        string timeLimit = "_tex";
        if (Singleton<GameDataManager>.Instance.userVipData.IsUpdatable())
        {
            timeLimit = "_up_tex";
        }

        path = "/Image/VIP/BOXBanner/bx" + Singleton<GameUIManager>.Instance.ctrlShop.vipBannerIds[2].Complete(4) + timeLimit;
        standardBanner.GetComponent<UIAssetLoadController>().Load(path, false, true);

        path = "/Image/VIP/BOXBanner/bx" + Singleton<GameUIManager>.Instance.ctrlShop.vipBannerIds[3].Complete(4) + timeLimit;
        deluxeBanner.GetComponent<UIAssetLoadController>().Load(path, false, true);
    }

    /// <summary>
    /// Marks the shop animation as ended, then destroys this object once closePopupAnim finishes.
    /// closeAction is not run here; each caller runs it.
    /// </summary>
    public void Close()
    {
        Singleton<GameUIManager>.Instance.ctrlShop.isAnimEnd = true;
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(closePopupAnim, () =>
        {
            GameObject.Destroy(this.gameObject);

        });
    }


    /// <summary>
    /// Shows a small loading window, sends pid to "api/purchase/check" and polls once per frame
    /// until the download is done. endAction runs only when Error is null; on error the window is
    /// removed and nothing else happens.
    /// </summary>
    private IEnumerator CheckAgeConnect(ChargeData data, Action endAction)
    {

        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Singleton<GameDataManager>.Instance.isConnect = true;
        Dictionary<string, string> queryParams = new Dictionary<string, string>();
        queryParams.Add("pid", data.id.ToString());
        using (var download = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/check", queryParams))
        {
            while (!download.IsDone)
            {
                yield return 0;
            }

            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            if (download.Error == null)
            {
                endAction();
            }
        }
    }

    /// <summary>
    /// Purchase sequence: status/set with status "1", then the store purchase, then either
    /// status/set "2" plus "api/purchase/buy" on success, or status/set "201" on failure. endAction
    /// receives the buy response's "data" node and is called only when buy succeeds.
    /// </summary>
    public IEnumerator ChargeConnectV2(ChargeData data, Action<JsonData> endAction)
    {
        GMSingleton<GameManager>.Instance.isRunningCharge = true;
        Singleton<GameDataManager>.Instance.isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);


        Dictionary<string, string> setParams = new Dictionary<string, string>();
        // The first status/set uses tid "0". If the response carries "trunsaction_id", later
        // requests send it; otherwise they send an empty string.
        setParams.Add("tid", "0");
        setParams.Add("pid", data.id.ToString());
        setParams.Add("status", "1");
        setParams.Add("message", string.Empty);
        string trunsaction_id = string.Empty;
        using (var download = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/status/set", setParams))
        {
            while (!download.IsDone)
            {
                yield return 0;
            }

            if (download.Error == null && download.JsonData["data"].KeyExists("trunsaction_id"))
            {
                trunsaction_id = download.JsonData["data"]["trunsaction_id"].ToString();
            }
        }

        // storeData starts with isSuccessed true, the product id and "JPY"; the StartStorePurchase
        // callback replaces the whole object with the store's result.
        StorePurchaseData storeData = new StorePurchaseData();
        storeData.id = data.id;
        storeData.isSuccessed = true;
        storeData.countryCode = "JPY";
        yield return StartCoroutine(Singleton<GameUIManager>.Instance.ctrlShop.StartStorePurchase(storeData, (_store_data) =>
        {
            storeData = _store_data;
        }));


        if (storeData.isSuccessed)
        {
            Dictionary<string, string> queryParams = new Dictionary<string, string>();
            queryParams.Add("pid", storeData.id.ToString());
            queryParams.Add("tid", trunsaction_id);
            queryParams.Add("status", "2");
                                                
            // Receipt fields are skipped when debugPurchase is set. On iPhone, signed_data and
            // signature are sent; on Android, signed_data is sent as "receipt".
            if(!Singleton<Config>.Instance.debugPurchase)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.WindowsEditor)
                {
                    queryParams.Add("signed_data", storeData.signed_data);
                    queryParams.Add("signature", storeData.signature);
                }
                else if (Application.platform == RuntimePlatform.Android && Application.platform != RuntimePlatform.WindowsEditor)
                {
                    queryParams.Add("receipt", storeData.signed_data);
                }
            }
            


            // The status "2" report runs before the buy request, and its result does not change
            // the flow.
            setParams = new Dictionary<string, string>();
            setParams.Add("tid", trunsaction_id);
            setParams.Add("pid", storeData.id.ToString());
            setParams.Add("status", "2");
            setParams.Add("message", string.Empty);
            using (var download = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/status/set", setParams))
            {
                while (!download.IsDone)
                {
                    yield return 0;
                }
                if (download.Error == null)
                {
                }
            }

            using (var download = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/buy", queryParams))
            {
                
                while (!download.IsDone)
                {
                    yield return 0;
                }

                if (download.Error == null)
                {
                    
                    // The callback runs before the analytics calls, and it closes this menu and
                    // opens the result popups.
                    endAction.Invoke(download.JsonData["data"]);
                    if (Singleton<Config>.Instance.isUseFox)
                    {
                        // When isUseFox is set, the purchase event and the LTV call report this
                        // item's name and price.
                        FoxPlugin.sendEventPurchase("jem_purchase", null, null, null, null, data.itemName, data.price, 1, storeData.countryCode);
                        FoxPlugin.sendLtvWithParameter(6865, 6863, "_price", data.price.ToString());
                    }
                }



            }

        }
        else
        {
            // A failed store purchase reports status "201" with the store's failed_message. No
            // callback runs, so the menu stays open.
            Dictionary<string, string> failedParams = new Dictionary<string, string>();
            failedParams.Add("tid", trunsaction_id);
            failedParams.Add("pid", storeData.id.ToString());
            failedParams.Add("status", "201");
            failedParams.Add("message", storeData.failed_message);
            using (var download = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/status/set", failedParams))
            {
                
                while (!download.IsDone)
                {
                    yield return 0;
                }

                if (download.Error == null)
                {

                }
            }
        }
        // Reached on both branches, so the loading window is removed and isRunningCharge is
        // cleared whatever the result.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        GMSingleton<GameManager>.Instance.isRunningCharge = false;

    }
}
