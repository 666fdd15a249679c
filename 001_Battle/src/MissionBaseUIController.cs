/*
 * Fills one row of the mission list from a MissionUIData, with the same layout and claim and link
 * flow as the login-mission row. Instead of a callback, it keeps a MissionUIController and passes
 * it to the reward popup so that popup can act on the list. There are two Setup overloads: only
 * the one that takes the controller stores it and hides the Disabled overlay. Claim and link
 * clicks keep one subscription each in rewardDis and urlDis, and both are replaced on every setup.
 * MakeMissionDetail can open a detail popup for the row and keeps only the latest one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class MissionBaseUIController : MonoBehaviourCustom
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
    /// Last detail popup made by MakeMissionDetail; it is destroyed before a new one opens, so a
    /// row has at most one.
    /// </summary>
    GameObject detailObj = null;
    /// <summary>
    /// List controller handed to the reward and detail popups; only the Setup overload that takes
    /// it assigns it.
    /// </summary>
    MissionUIController ctrlMissionUI;

    /// <summary>
    /// Overlay hidden by the controller-taking Setup; the other overload leaves it as it is.
    /// </summary>
    [SerializeField] public GameObject Disabled = null;

    IDisposable rewardDis = null;
    IDisposable urlDis = null;

	/// <summary>
	/// Same cap as the login row: 100000 and above show "99999+", and anything lower shows its
	/// digits.
	/// </summary>
	private string GetNumString(int num)
	 {
	 	if (num >= 100000)
	 	{
	 		return "99999+";
	 	}
	 	return num.ToString();
	 }

	public void Setup(MissionUIController ctrlUI, MissionUIData data, bool isNew = false)
    {
        // Null data returns before the controller is stored, so ctrlMissionUI keeps its earlier
        // value.
        if (data == null)
		{
			return;
		}

        int assetNum = SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetNum(data);

        // Friend rewards hide the count label; other asset types show the capped number.
        if (SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data) != (int)ASSET_TYPE.FRIEND)
        {
				numText.text = GetNumString(assetNum).ToString();
        }
        else
        {
            numText.gameObject.SetActive(false);
        }

        Disabled.SetActive(false);

        // The controller is stored before CheckUrlButton runs, because that method passes this
        // field on to the link handlers.
        ctrlMissionUI = ctrlUI;

		SetupValue(data);
		SetIcon(data);
		SetupRewardButton(data);

        CheckUrlButton(data);
    }

	/// <summary>
	/// Leaves ctrlMissionUI and Disabled untouched, so popups opened later get whatever controller
	/// an earlier call stored, or null on a new row.
	/// </summary>
	public void Setup(MissionUIData data, bool isNew = false)
	{
		if (data == null)
		{
			return;
		}

		int assetNum = SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetNum(data);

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

		CheckUrlButton(data);
	}

    private void CheckUrlButton(MissionUIData data)
    {
        // Drops the previous link subscription, so a row set up again reacts only once per click.
        if (urlDis != null)
        {
            urlDis.Dispose();
        }
        urlDis = null;

        urlButton.gameObject.SetActive(false);

        // twitter
        if (data.AchievementType == (int)ACHIEVEMENT_TYPE.TWITTER)
        {
            // The mission master value is the URL for this type.
            string url = CacheManager.MissionMasterData[data.id.ToString()].value.ToString();

            CtrlButton(data.AchievementType, url, data, this.ctrlMissionUI);
        }


		// チュートリアル２動画見るボタン
		if (data.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN)
		{
			// Here the mission master value is a job master key, and the URL comes from that job's
			// tutorial_movie2.
			string id = CacheManager.MissionMasterData[data.id.ToString()].value;
			string url = CacheManager.JobMasterData[id].tutorial_movie2;

			CtrlButton(data.AchievementType, url, data, this.ctrlMissionUI);
		}

	}


	/// <summary>
	/// 報酬のアイコンを設定
	/// </summary>
	public void SetIcon(MissionUIData data)
	{
        // An inactive row skips the icon load and keeps its old texture.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // The old texture is cleared before the load so a reused row does not show the previous
        // mission's icon.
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

        // Example: num "7", maxNum "20" gives "7/20" and a slider of 0.35; a maxNum of "0" leaves
        // the slider at 0.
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
			// A missing maxNum or an excluded achievement type shows num over 1 with an empty
			// gauge.
			valueText.text = data.num.ToString() + "/1";
            valueSlider.value = 0;
		}

	}
    

        
    private void SetupRewardButton(MissionUIData data)
	{
		// Status 0 hides the claim button, 1 shows it, and 2 hides it and shows the completed
		// marker; other values change nothing.
		if (data.status == 0)
		{
			getRewardButton.gameObject.SetActive(false);
		}
		else if (data.status == 1)
		{
			RewardButton (getRewardButton, data);
		}
		else if (data.status == 2)
		{
			getRewardButton.gameObject.SetActive(false);
            ComplateObj.SetActive(true);
		}
	
	}


	private void RewardButton(LimitingDistanceClick button, MissionUIData data)
	{
        // The subscription is disposed before the null check, so a null button still clears the
        // old handler.
        if (rewardDis != null)
        {
            rewardDis.Dispose();
        }
        rewardDis = null;

        if (button == null) {
			return;
		}

		// A claimable row shows the button in place of the gauge.
		GaugeBase.SetActive(false);
		button.gameObject.SetActive(true);
		if (button.OnClick == null) {
			button.OnClick = new LimitingDistanceClick.LimitClick ();
		}
		
		// Whether a click counts is decided by GameUIManager.IsButtonPushOk. Each accepted click
		// completes the sequence, Repeat subscribes again, and AddTo ends it with this component.
		rewardDis = button.OnClick.AsObservable ().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First ().Repeat ().Subscribe (_ => {
			GetReward(data);
			return; 
		}).AddTo (this);
       

	}

    /// <summary>
    /// The ctrlMissionUI parameter hides the field of the same name; CheckUrlButton passes the
    /// field's current value. The TWITTER and TUTORIAL2BTN cases differ only in where url came
    /// from.
    /// </summary>
    private void CtrlButton(int achievementType, string url, MissionUIData data, MissionUIController ctrlMissionUI)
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
                    // A null or empty URL opens nothing, but the claim below can still run.
                    if (!string.IsNullOrEmpty(url))
                    {
                        Application.OpenURL(url);
                    }

                    // The claim is only made while the status captured at setup is 0, when the
                    // claim button is hidden.
                    if (data.status == 0)
                    {
                        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

                        MypageConnectController ctrlConnect = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageConnectController>();

                        StartCoroutine(ctrlConnect.GetRewardConnect(data.id, data.MissionType, (int bonusFlg, bool isOver, string message) => {

                            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                            // 報酬受け取り演出を出す
                            string receiveText = data.missionName + "の達成報酬\n";
                            receiveText += message;

                            // The reward popup waits for the completion effect coroutine.
                            StartCoroutine(MakeMissionComplete(data, receiveText));
                        }));
                    }

                }).AddTo(this);
                
                break;

            // チュートリアル２動画見るボタン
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
    /// Plays the completion sound and effect for 1.5 seconds, then opens the reward popup with
    /// ctrlMissionUI. If the row is disabled or destroyed during the wait, the popup does not open.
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

        ctrlPopup.MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, receiveText, ctrlMissionUI, data);
    }

    /// <summary>
    /// Any earlier detail popup from this row is destroyed before the new one is made.
    /// </summary>
    private void MakeMissionDetail(MissionUIData data)
    {
        if (detailObj != null)
        {
            Destroy(detailObj);
            detailObj = null;
        }

        GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MissionDetailPopup);

        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, UnityEngine.Vector3.one);

        // Moved to the last sibling so it draws above everything else on the canvas.
        obj.transform.SetAsLastSibling();

        MissionDetailUIController ctrlDetail = obj.GetComponent<MissionDetailUIController>();
        // The detail popup gets the same list controller as the row; it is null if Setup was never
        // given one.
        ctrlDetail.Setup(data, ctrlMissionUI);

        detailObj = obj;
    }





   
    /// <summary>
    /// popup
    /// </summary>
    private void GetReward(MissionUIData data)
    {
        // The loading window stays until the server call returns. The reward popup then opens
        // straight away with ctrlMissionUI, without the completion effect.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        MypageConnectController ctrlConnect = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageConnectController>();

        StartCoroutine(ctrlConnect.GetRewardConnect (data.id, data.MissionType, (int bonusFlg, bool isOver, string message) => {

			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();

			// 報酬受け取り演出を出す
			MypagePopupController ctrlPopup = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypagePopupController>();
            
			string receiveText = data.missionName + "の達成報酬\n";
			receiveText += message;

			ctrlPopup.MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, receiveText, ctrlMissionUI, data);
		}));

	}

}
