/*
 * Drives the VIP reward button. Init wires the click handler and picks which status panel to show,
 * and Update repeats that choice every frame along with the countdown texts. A non-VIP user inside
 * the continuation window sees the updateable panel. A VIP user sees either the receivable panel
 * or the already-received panel, each with a remaining count; the already-received panel also
 * shows the time left until dayEndTime. A click posts to the VIP receive API for VIP users and
 * opens a get or already-got popup from the JSON reply; for non-VIP users it loads the shop list
 * and opens a menu popup with the standard and deluxe charge items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using LitJson;

public class SmileBoxButtonController : MonoBehaviourCustom
{
    [SerializeField]
    Button button;
    [SerializeField]
    Text valueText;
    [SerializeField]
    Text timeText;

    [SerializeField]
    GameObject receivableUI;
    [SerializeField]
    Text receivableLimitText;
    
    [SerializeField]
    GameObject alreadyUI;
    [SerializeField]
    Text alreadyLimitText;
    [SerializeField]
    Text alreadyTimeText;

    [SerializeField]
    GameObject updateableUI;
    [SerializeField]
    Text updateableDayText;

    [SerializeField]
    GameObject vipMenuPopupPre;
    [SerializeField]
    GameObject vipGetPopupPre;
    [SerializeField]
    GameObject vipAlreadyGetPopupPre;
    [SerializeField]
    Animator PipiAnim;
    [SerializeField]
    List<Image> btnIamegs = new List<Image>();
    /// <summary>
    /// When false, SetBtnColor ignores its argument and tints every image in btnIamegs grey.
    /// </summary>
    public bool isBtnInteract = true;
    DateTime startTime;
    bool isStarted = false;

    long dayEndTimestamp;
    int continuableDay;

    //規定額のVIPデータ
    public ChargeData standardData { get; private set; }

    //デラックスの額のVIPデータ
    public ChargeData deluxeData { get; private set; }

    //イニシャライズ
    public void Init ()
    {
        // The click subscription is added here, so each extra Init call adds another handler for
        // the same click.
        CtrlSmileBox();
        SelectShowUI();
    }

	// Update is called once per frame
	void Update () {
        // Panels, tint and the animator flag are recomputed every frame, so changes to the VIP
        // data show without another call.
        RenewDatas();

        if ( !Singleton<GameDataManager>.Instance.userVipData.IsVip() )
        {
            if (Singleton<GameDataManager>.Instance.userVipData.IsUpdatable())
            {
                updateableDayText.text = "あと" + Singleton<GameDataManager>.Instance.userVipData.GetRemainUpdatableTime();
            }
        }
        else
        {
            if ( Singleton<GameDataManager>.Instance.userVipData.IsTodayRecieved() )
            {
                SetRemainTimeText(alreadyTimeText);
            }
        }
	}

    void RenewDatas()
    {
        //起算値から一日分を計算
        dayEndTimestamp = Singleton<GameDataManager>.Instance.userVipData.Data.dayEndTime;

        // A past day end is moved forward by one day (86400 seconds) only once. For example, an
        // end of 1000 with a current time of 90000 gives 87400, which is still in the past.
        if ( dayEndTimestamp < Singleton<GameDataManager>.Instance.GetCurrentUnixTime() )
        {
            dayEndTimestamp += 86400;
        }
        SelectShowUI();
    }

    /// <summary>
    /// Everything is reset first, so repeated calls leave just one panel, or none, visible.
    /// </summary>
    void SelectShowUI()
    {
        //初期化
        updateableUI.SetActive(false);
        receivableUI.SetActive(false);
        alreadyUI.SetActive(false);
        PipiAnim.SetBool("SmileBoxBtnFlag", true);
        SetBtnColor(new Color(1f,1f,1f,1f));
        
        //まだVIPじゃない
        if ( !Singleton<GameDataManager>.Instance.userVipData.IsVip())
        {
            //更新する可能性のあるVIP
            if ( Singleton<GameDataManager>.Instance.userVipData.IsUpdatable() )
            {
                long nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();
                long endTime = Singleton<GameDataManager>.Instance.userVipData.Data.continueEndTime;
                //更新チャンスのあるVIP
                if (nowTime < endTime)
                {
                    updateableUI.SetActive(true);
                }
            }           
        }
        //VIPの人
        else
        {
            //ボタンを選択
            if ( Singleton<GameDataManager>.Instance.userVipData.IsTodayRecieved())
            {
                //受け取り済み
                SetBtnColor(new Color(0.5f, 0.5f, 0.5f, 1f));
                alreadyUI.SetActive(true);
                PipiAnim.SetBool("SmileBoxBtnFlag", false);
                // The remaining count is 25 minus bonusIndex, so a bonusIndex of 3 shows 残り22回;
                // the value is not clamped.
                int remainCount = 25 - Singleton<GameDataManager>.Instance.userVipData.Data.bonusIndex;
                alreadyLimitText.text = "残り" + remainCount.ToString() + "回";
                SetRemainTimeText(alreadyTimeText);
            }
            else
            {
                //受け取れる
                receivableUI.SetActive(true);
                int remainCount = 25 - Singleton<GameDataManager>.Instance.userVipData.Data.bonusIndex;
                receivableLimitText.text = "残り" + remainCount.ToString() + "回";
            }
        }
    }

    public void SetBtnColor(Color color)
    {
        if ( !isBtnInteract )
        {
            color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        foreach (Image item in btnIamegs)
        {
            item.color = color;
        }
    }

    private void SetRemainTimeText(Text timeText)
    {
        long nowTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();
        long dayEndTime = Singleton<GameDataManager>.Instance.userVipData.Data.dayEndTime;
        long remainTimetotal = dayEndTime - nowTime;
        // The remaining seconds are cast to int and split into hours and minutes, so 5430 gives 1
        // and 30. Leftover seconds are dropped, and a past dayEndTime gives negative parts.
        int nowH = (int)remainTimetotal / 60 / 60;
        int nowM = ((int)remainTimetotal - (nowH * 60 * 60)) / 60;

        timeText.text = nowH.Complete(2) + ":" + nowM.Complete(2);
    }

    void SetUpdateableUI()
    {
        
    }

    void CtrlText ()
    {

    }

    void CtrlSmileBox()
    {
        button.gameObject.SetActive(true);
        // Clicks pass only while IsButtonPushOk allows them, and AddTo disposes the subscription
        // when this object is destroyed.
        button.OnClickAsObservable()
        .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
        .Subscribe(_ => MakeSmileBox())
        .AddTo(this);
    }

    void MakeSmileBox()
    {
        if ( Singleton<GameDataManager>.Instance.userVipData.IsVip() )
        {
            //受け取りずみだったら
            if (Singleton<GameDataManager>.Instance.userVipData.IsTodayRecieved())
            {
                // Even after today's receive, the API is called again, and its reply fills the
                // already-received popup with tommorow_assets.
                StartCoroutine(GetBonus((data) =>
                {
                    GameObject vipAlreadyGetPopup = Instantiate(vipAlreadyGetPopupPre);
                    vipAlreadyGetPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(vipAlreadyGetPopup, Vector3.one);
                    // smiles_exchange_id must be present and numeric, or Convert.ToInt32 throws
                    // inside the callback.
                    int presentID = System.Convert.ToInt32(data["data"]["smiles_exchange_id"].ToString());
                    VipGetPopupController getPopupController = vipAlreadyGetPopup.GetComponent<VipGetPopupController>();
                    getPopupController.SetRemainText();
                    // balloon is optional in the reply; the popup's balloon is set only when the
                    // key exists.
                    if ( data["data"].KeyExists("balloon") )
                    {
                        getPopupController.SetPipiBalloon(data["data"]["balloon"].ToString());
                    }
                    getPopupController.SetData(presentID, data["data"]["tommorow_assets"]);
                }));
            }
            //受け取っていなかったら
            else
            {
                StartCoroutine(GetBonus((data) =>
                {
                    GameObject vipGetPopup = Instantiate(vipGetPopupPre);
                    vipGetPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(vipGetPopup, Vector3.one);
                    int presentID = System.Convert.ToInt32(data["data"]["smiles_exchange_id"].ToString());
                    VipGetPopupController getPopupController = vipGetPopup.GetComponent<VipGetPopupController>();
                    getPopupController.SetRemainText();
                    getPopupController.SetPipiTex();
                    if ( data["data"].KeyExists("balloon") )
                    {
                        getPopupController.SetPipiBalloon(data["data"]["balloon"].ToString());
                    }
                    getPopupController.SetData(presentID, data["data"]["today_assets"]);
                    // Refreshes the panels at once so the button shows the received state.
                    SelectShowUI();
                }));
            }
        }
        else
        {
            // Non-VIP users get the purchase menu, which is created only after the shop list has
            // set standardData and deluxeData.
            StartCoroutine(GetVipShopList(() =>
            {
                GameObject vipMenuPopup = Instantiate(vipMenuPopupPre);
                vipMenuPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(vipMenuPopup, Vector3.one);
                VipMenuPopupController menuPopupController = vipMenuPopup.GetComponent<VipMenuPopupController>();
                menuPopupController.SetData(standardData, deluxeData);
            }));
        }
    }

    IEnumerator GetBonus( Action<JsonData> action )
    {
        // The loading window closes as soon as the request finishes, whether it failed or not. The
        // callback runs only when Error is null, so a failed request opens no popup.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        // using disposes the response when the coroutine leaves this block.
        using (var response = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/vip/receive", null, true, true, null, true))
        {
            while (!response.IsDone)
            {
                yield return 0;
            }
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

            if (response.Error == null)
            {
                action.Invoke(response.JsonData);
            }
        }
    }

    /// <summary>
    /// サーバーから商品リストの取得
    /// </summary>
    /// <returns></returns>
    IEnumerator GetVipShopList( Action action )
    {
        yield return StartCoroutine( Singleton<GameUIManager>.Instance.ctrlShop.MakeVipItemList( (list) =>
        {
            // First throws InvalidOperationException if either VIP item type is missing, and the
            // menu callback is then not invoked.
            Singleton<GameDataManager>.Instance.isConnect = false;
            standardData = list.Where(x => x.itemType == ChargeData.ItemType.VIP_STANDARD).First();
            deluxeData = list.Where(x => x.itemType == ChargeData.ItemType.VIP_DELUXE).First();
            action.Invoke();
        }));
    }
}
