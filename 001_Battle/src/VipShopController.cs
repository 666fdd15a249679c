/*
 * A VIP shop drawn with immediate-mode GUI in OnGUI. For a user who was not VIP at Start, a button
 * loads the VIP item list and then shows price buttons for the standard and deluxe items. Each
 * price button runs CheckAgeConnect, which on success chains into ChargeConnectV2. ChargeConnectV2
 * reports status to the server, runs the store purchase, posts the buy request and then calls a
 * response-free endAction whatever the result.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using System.Linq;

/// <summary>
/// VIP shop controller.
/// </summary>
public class VipShopController : MonoBehaviour {

    // VIP menu popup.
    [SerializeField]
    private GameObject vipMenuPopup;

    // VIP get popup.
    [SerializeField]
    private GameObject vipGetPopup;

    /// <summary>
    /// Not referenced by any method in this class.
    /// </summary>
    [SerializeField]
    private GameObject mileageShopPopup;

    // mile button.
    [SerializeField]
    private Button mileageBtn;

    // standard button.
    [SerializeField]
    private Button standardBtn;

    // deluxe button.
    [SerializeField]
    private Button deluxeBtn;

    // Is vip?
    private bool isNowVip = false;

    // Show vip shop.
    private bool isShowVipShop = false;

    // Clicked mypage button.
    private bool clickedMypageBtn = false;

    // VIP standard data.
    ChargeData standardData;

    // VIP delux data.
    ChargeData deluxeData;


	// Use this for initialization
	void Start ()
    {
        // Read once, so the "vip shop" button in OnGUI keeps showing after a purchase until the
        // component restarts.
        isNowVip = Singleton<GameDataManager>.Instance.userVipData.Data.isVip;
	}

    /// <summary>
    /// Draw UI.
    /// </summary>
    void OnGUI()
    {
        // OnGUI can run several times per frame, and a click starts a new ShowVipShop coroutine
        // each time the button reports a press.
        if (!isNowVip)
        {
            if (GUI.Button(new Rect(10, 80, 200, 30), "vip shop"))
            {
                StartCoroutine(ShowVipShop());
            }
        }

        // Set by ShowVipShop after the item list arrives. From then on the VIP flag is read live:
        // VIP users get RecievePresentGui and others get the price buttons.
        if (clickedMypageBtn)
        {
            if (Singleton<GameDataManager>.Instance.userVipData.Data.isVip)
            {
                RecievePresentGui();
            }
            else
            {
                VipShopGui();
            }
        }
    }

    /// <summary>
    /// Recieve present gui.
    /// </summary>
    void RecievePresentGui()
    {
    }

    /// <summary>
    /// Display VIP shop gui.
    /// </summary>
    void VipShopGui()
    {
        // Standard button.
        if (GUI.Button(new Rect(220, 10, 200, 30), standardData.price.ToString()))
        {
            // Each button label is the item's price. standardData and deluxeData are set before
            // clickedMypageBtn, so they exist when these buttons draw. The callbacks passed here
            // do nothing.
            StartCoroutine(CheckAgeConnect(standardData, () => {  }));
        }

        // Deluxe button.
        if (GUI.Button(new Rect(220, 45, 200, 30), deluxeData.price.ToString()))
        {
            StartCoroutine(CheckAgeConnect(deluxeData, () => {  }));
        }

        if (GUI.Button(new Rect(Screen.width - 210, 10, 200, 30), "close"))
        {
            // Only clears isShowVipShop; OnGUI keeps drawing based on clickedMypageBtn.
            isShowVipShop = false;
        }
    }

    /// <summary>
    /// Show vip shop.
    /// </summary>
    IEnumerator ShowVipShop()
    {
        // MakeVipItemList passes the item list to the callback. The first VIP_STANDARD and first
        // VIP_DELUXE entries are taken, and First throws if either type is missing, which leaves
        // clickedMypageBtn false.
        yield return StartCoroutine(Singleton<GameUIManager>.Instance.ctrlShop.MakeVipItemList((list) => 
        {
            standardData = list.Where((x) => x.itemType == ChargeData.ItemType.VIP_STANDARD).First();
            deluxeData = list.Where((x) => x.itemType == ChargeData.ItemType.VIP_DELUXE).First();
            clickedMypageBtn = true;
        }));
    }

    /// <summary>
    /// Checks the age connect.
    /// </summary>
    /// <returns>The age connect.</returns>
    /// <param name="data">Data.</param>
    /// <param name="endAction">End action.</param>
    private IEnumerator CheckAgeConnect(ChargeData data, Action endAction)
    {

        // Shows a loading window and sends pid to "api/purchase/check", polling once per frame.
        // With no error it starts ChargeConnectV2 with the same endAction; on error it calls
        // endAction directly.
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
                StartCoroutine(ChargeConnectV2(data, endAction));
            }
            else
            {
                endAction();
            }
        }
    }

    /// <summary>
    /// VIP Charge connect with purchase/buy API.
    /// </summary>
    /// <returns>The connect v2.</returns>
    /// <param name="data">Data.</param>
    /// <param name="endAction">End action.</param>
    public IEnumerator ChargeConnectV2(ChargeData data, Action endAction)
    {
        // Same request order as the popup version: status/set "1", store purchase, then status/set
        // "2" and "api/purchase/buy" on success or status/set "201" on failure.
        GMSingleton<GameManager>.Instance.isRunningCharge = true;
        Singleton<GameDataManager>.Instance.isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);


        Dictionary<string, string> setParams = new Dictionary<string, string>();
        // The starting tid is "0". If the status response carries "trunsaction_id", it is used as
        // tid in every later request; otherwise an empty string is sent.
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

        // Starts as a success with currency "JPY"; StartStorePurchase's callback replaces
        // storeData with the store's real result before the branch below.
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
            // Platform receipt fields are always added here: on iPhone signed_data and signature,
            // on Android signed_data as "receipt". Other platforms send none.
            if (Application.platform == RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.WindowsEditor)
            {
                queryParams.Add("signed_data", storeData.signed_data);
                queryParams.Add("signature", storeData.signature);
            }
            else if (Application.platform == RuntimePlatform.Android && Application.platform != RuntimePlatform.WindowsEditor)
            {
                queryParams.Add("receipt", storeData.signed_data);
            }


            setParams = new Dictionary<string, string>();
            setParams.Add("tid", trunsaction_id);
            setParams.Add("pid", storeData.id.ToString());
            setParams.Add("status", "2");
            setParams.Add("message", string.Empty);
            // The status "2" report is sent before the buy request, and its result is ignored.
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

                // A successful buy only triggers the analytics calls when isUseFox is set. The
                // response data is not passed on.
                if (download.Error == null)
                {
                    if (Singleton<Config>.Instance.isUseFox)
                    {
                        FoxPlugin.sendEventPurchase("jem_purchase", null, null, null, null, data.itemName, data.price, 1, storeData.countryCode);
                        FoxPlugin.sendLtvWithParameter(6865, 6863, "_price", data.price.ToString());
                    }
                }



            }
                
        }
        else
        {
            // On store failure, status "201" and the store's failed_message are reported, and the
            // buy request is skipped.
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
        // endAction runs on every path after the loading window is removed, including a store
        // failure or a buy error. isRunningCharge is cleared only after endAction returns.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        endAction();
        GMSingleton<GameManager>.Instance.isRunningCharge = false;

    }

	// Update is called once per frame
	void Update () {
	
	}
}
