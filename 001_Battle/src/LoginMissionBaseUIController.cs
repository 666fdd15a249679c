/*
 * Fills one login-mission row from a MissionUIData: the reward count, icon, title, description and
 * progress, then either a claim button, a completed marker or a link button. Setup stores the
 * callback and then calls SetupValue, SetIcon, SetupRewardButton and CheckUrlButton in that order.
 * The claim button and the link button each keep one UniRx subscription, in rewardDis and urlDis,
 * and each is disposed before a new one is made. A claim goes through
 * MypageConnectController.GetRewardConnect; when it calls back, the row closes the loading window,
 * opens the reward popup and invokes receivedAction. Link missions show a 1.5-second effect before
 * the popup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class LoginMissionBaseUIController : MonoBehaviourCustom
{

    [SerializeField] public Text titleText = null;
    [SerializeField] public Text detailText = null;
    [SerializeField] public GameObject GaugeBase = null;
    [SerializeField] public Text valueText = null;
    [SerializeField] public Slider valueSlider = null;
    [SerializeField] public LimitingDistanceClick getRewardButton = null;
    [SerializeField] public LimitingDistanceClick urlButton = null;
    [SerializeField] public Text urlText = null;
    [SerializeField] public Text itemName = null;
    [SerializeField] public Text numText = null;
    [SerializeField] public GameObject iconImage = null;
    [SerializeField] public GameObject ComplateObj = null;

    /// <summary>
    /// Callback stored by Setup and invoked after the reward popup opens, directly by GetReward and
    /// after the effect by MakeMissionComplete; both check it for null first.
    /// </summary>
    Action receivedAction;
    /// <summary>
    /// Claim button subscription, disposed by RewardButton before it subscribes again so one row
    /// never holds two live claim handlers.
    /// </summary>
    IDisposable rewardDis = null;
    /// <summary>
    /// Link button subscription, dropped and replaced by CheckUrlButton on every Setup in the same
    /// way.
    /// </summary>
    IDisposable urlDis = null;

	public LoginMissionBaseUIController()
	{
	}

	
    /// <summary>
    /// Caps the shown count: 99999 shows "99999", while 100000 or 123456 both show "99999+".
    /// </summary>
    private string GetNumString(int num)
    {
        if (num >= 100000)
        {
            return "99999+"; 
        }
        return num.ToString();
    }

    public void Setup(MissionUIData data, Action _receivedAction, bool isNew = false)
    {
        // With null data nothing changes, not even receivedAction, so the previous setup stays on
        // screen.
        if (data == null)
        {
            return;
        }

        receivedAction = _receivedAction;

        int assetNum = SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetNum(data);

        // Friend rewards hide the count label instead of filling it; every other asset type shows
        // the capped number from GetNumString.
        if (SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data) != (int)ASSET_TYPE.FRIEND)
        {
            numText.text = GetNumString(assetNum).ToString();
        }
        else
        {
            numText.gameObject.SetActive(false);
        }

        SetupValue(data);
        SetIcon(data);
        SetupRewardButton(data);

        // The link button is handled last; it is reset and then shown only for the two link
        // achievement types.
        CheckUrlButton(data);
    }




    /// <summary>
    /// The link button is hidden and its old handler dropped first, so a row reused for a mission
    /// without a link ends with no button and no handler.
    /// </summary>
    private void CheckUrlButton(MissionUIData data)
    {
        urlButton.gameObject.SetActive(false);
        if (urlDis != null)
        {
            urlDis.Dispose();
        }
        urlDis = null;

        // twitter
        if (data.AchievementType == (int)ACHIEVEMENT_TYPE.TWITTER)
        {
            // For ACHIEVEMENT_TYPE.TWITTER, the mission master entry keyed by the mission id
            // string holds the URL itself in its value field.
            string url = CacheManager.MissionMasterData[data.id.ToString()].value.ToString();

            CtrlButton(data.AchievementType, url, data);
        }


        // チュートリアル２動画見るボタン
        if (data.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN)
        {
            // For TUTORIAL2BTN the same value field holds a job master key instead, and the URL is
            // that job's tutorial_movie2 entry.
            string id = CacheManager.MissionMasterData[data.id.ToString()].value;
            string url = CacheManager.JobMasterData[id].tutorial_movie2;

            CtrlButton(data.AchievementType, url, data);
        }

    }


	/// <summary>
	/// 報酬のアイコンを設定
	/// </summary>
    public void SetIcon(MissionUIData data)
    {
        // An inactive row keeps whatever texture it had; the load is only started while the object
        // is active in the hierarchy.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // The texture is cleared before the load so the previous mission's icon is not left on the
        // image.
        iconImage.GetComponent<RawImage>().texture = null;
        AssetIconLoader iconLoader = iconImage.GetComponent<AssetIconLoader>();

        iconLoader.DownLoadRawImage(
            iconImage.GetComponent<RawImage>(),
            SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data),
            SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetID(data),
            false
            );
    }

    private void SetupValue(MissionUIData data)
    {
        titleText.text = data.missionName;

        detailText.text = data.missionDescription;

		// アイテムの種類から名前を取得
		string assetName = AssetString.GetAssetName((ASSET_TYPE)SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data), SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetID(data));
		itemName.text = assetName;

        // Progress shows as num/maxNum only when maxNum is set and the achievement type is none of
        // the four listed. Example: num "3", maxNum "10" gives "3/10" and a slider of 0.3; a
        // maxNum of "0" gives 0 rather than dividing by zero.
        if (!string.IsNullOrEmpty(data.maxNum) && 
            data.AchievementType != (int)ACHIEVEMENT_TYPE.TWITTER &&
            data.AchievementType != (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN &&
            data.AchievementType != (int)ACHIEVEMENT_TYPE.TUTORIAL && 
            data.AchievementType != (int)ACHIEVEMENT_TYPE.SUZUKI_TALK)
        {
            valueText.text = data.num.ToString() + "/" + data.maxNum.ToString();
            valueSlider.value = data.maxNum.ToInt32() == 0 ? 0.0f : (float)data.num.ToInt32() / (float)data.maxNum.ToInt32();
        }
        else
        {   
			// Excluded types and a missing maxNum fall back to num over a fixed 1 with an empty
			// gauge, for example "0/1".
			valueText.text = data.num.ToString() + "/1";
            valueSlider.value = 0;

        }

    }



    private void SetupRewardButton(MissionUIData data)
    {
        // Status 0 hides the claim button, 1 makes it claimable and 2 hides it and shows the
        // completed marker; any other value leaves both as they were.
        if (data.status == 0)
        {
            getRewardButton.gameObject.SetActive(false);
        }
        else if (data.status == 1)
        {
            RewardButton(getRewardButton, data);
        }
        else if (data.status == 2)
        {
            getRewardButton.gameObject.SetActive(false);
            ComplateObj.SetActive(true);
        }

    }


    private void RewardButton(LimitingDistanceClick button, MissionUIData data)
    {
        // The old subscription is dropped before the null check, so even a null button leaves no
        // stale handler.
        if (rewardDis != null)
        {
            rewardDis.Dispose();
        }
        rewardDis = null;

        if (button == null)
        {
            return;
        }

        // A claimable row swaps the progress gauge for the claim button.
        GaugeBase.SetActive(false);
        button.gameObject.SetActive(true);
        // OnClick is created when missing so that AsObservable has an event to observe.
        if (button.OnClick == null)
        {
            button.OnClick = new LimitingDistanceClick.LimitClick();
        }

        // Clicks are ignored during a scene change, with two or more touches, or while Escape is
        // held. First ends the sequence at each accepted click, and Repeat subscribes again. AddTo
        // ties the subscription to this component's lifetime.
        rewardDis = button.OnClick.AsObservable().Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
        {
            GetReward(data);
            return; 
        }).AddTo(this);


    }

    /// <summary>
    /// Both cases wire the link button in the same way and differ only in where url came from; any
    /// other type returns without showing the button.
    /// </summary>
    private void CtrlButton(int achievementType, string url, MissionUIData data)
    {
        // twitter
        switch (achievementType)
        {
            case (int)ACHIEVEMENT_TYPE.TWITTER:
                urlButton.gameObject.SetActive(true);
                urlText.text = data.schemeStr;

                if (urlButton.OnClick == null)
                {
                    urlButton.OnClick = new LimitingDistanceClick.LimitClick();
                }

                urlDis = urlButton.OnClick.AsObservable().Subscribe(_ =>
                {
                    // A null or empty URL skips opening a page, but the claim below still runs.
                    if (!string.IsNullOrEmpty(url))
                    {
                        Application.OpenURL(url);
                    }
                    
                    // The claim runs only while the captured data has status 0, the same status
                    // for which SetupRewardButton hides the claim button; data is the object
                    // passed at setup time.
                    if (data.status == 0)
                    {
                        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
                        
                        MypageConnectController ctrlConnect = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageConnectController>();

                        // Only message from the response is used. The popup text is the mission
                        // name, a fixed suffix and a newline, then message.
                        StartCoroutine(ctrlConnect.GetRewardConnect(data.id, data.MissionType, (int bonusFlg, bool isOver, string message) => {

                            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                            // 報酬受け取り演出を出す
                            string receiveText = data.missionName + "の達成報酬\n";
                            receiveText += message;

                            // Link missions get the completion effect before the popup, while
                            // GetReward opens the popup straight away.
                            StartCoroutine(MakeMissionComplete(data, receiveText));
                        }));
                    }

                }).AddTo(this);

                break;

            case (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN:
                urlButton.gameObject.SetActive(true);
                urlText.text = data.schemeStr;

                if (urlButton.OnClick == null)
                {
                    urlButton.OnClick = new LimitingDistanceClick.LimitClick();
                }

                urlDis = urlButton.OnClick.AsObservable().Subscribe(_ =>
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        Application.OpenURL(url);
                    }

                    if (data.status == 0)
                    {
                        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

                        MypageConnectController ctrlConnect = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageConnectController>();

                        StartCoroutine(ctrlConnect.GetRewardConnect(data.id, data.MissionType, (int bonusFlg, bool isOver, string message) => {

                            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                            // 報酬受け取り演出を出す
                            string receiveText = data.missionName + "の達成報酬\n";
                            receiveText += message;

                            StartCoroutine(MakeMissionComplete(data, receiveText));
                        }));
                    }

                }).AddTo(this);

                break;

            default:
                return;
        }
    }

    /// <summary>
    /// Plays a system sound and shows the completion effect on the UI canvas for 1.5 seconds. It
    /// then destroys the effect, opens the reward popup with no mission controller and calls
    /// receivedAction. This runs as a coroutine on this component, so if the row is disabled or
    /// destroyed during the wait, the popup and the callback do not follow.
    /// </summary>
    IEnumerator MakeMissionComplete(MissionUIData data, string receiveText)
    {

        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobCraftComplete);

        GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MissionCompEff);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, UnityEngine.Vector3.one);


        yield return new WaitForSeconds(1.5f);

        Destroy(obj);
        obj = null;

        MypagePopupController ctrlPopup = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypagePopupController>();

        ctrlPopup.MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, receiveText, null, data);

        if (receivedAction != null)
        {
            receivedAction();
        }
    }

    /// <summary>
    /// popup
    /// </summary>
    private void GetReward(MissionUIData data)
    {
        // The loading window stays up until GetRewardConnect calls back. The callback closes it,
        // opens the reward popup at once without the completion effect, and then invokes
        // receivedAction.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        MypageConnectController ctrlConnect = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageConnectController>();

        StartCoroutine(ctrlConnect.GetRewardConnect(data.id, data.MissionType, (int bonusFlg, bool isOver, string message) => {

            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

            // 報酬受け取り演出を出す
            MypagePopupController ctrlPopup = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypagePopupController>();

            string receiveText = data.missionName + "の達成報酬\n";
            receiveText += message;

            ctrlPopup.MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, receiveText, null, data);

            // 再セットアップ
            if (receivedAction != null)
            {
                receivedAction();
            }

        }));

    }

}
