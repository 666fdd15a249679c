/*
 * Shows the detail popup for one mission: icon, mission type, title, reward name and amount with
 * unit, progress, description and any campaign multiplier. For achievement missions of the two
 * link types, it also shows a link button. Setup fills the fields and wires the close button and
 * the back button to ClosePopup. ClosePopup plays the close animation through the GameUIManager
 * popup controller and then destroys the popup. A link click at status 0 claims the reward, closes
 * this popup and opens the reward popup with the list controller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;


public class MissionDetailUIController : MonoBehaviourCustom {

    [SerializeField] public Text typeText = null;
    [SerializeField] public Text titleText = null;
    [SerializeField] public Text rewardNameText = null;
    [SerializeField] public Text rewardNumText = null;
	[SerializeField] public Text rewardUnitText = null;
    [SerializeField] public Text descriptText = null;

	[SerializeField] public GameObject AchievementObj = null;
	[SerializeField] public Text valueText = null;
	[SerializeField] public Slider valueSlider = null;


	[SerializeField] public Button closeButton = null;

    [SerializeField] public Button twitterButton = null;
    [SerializeField] public Text twitterText = null;

	[SerializeField] public GameObject campaneObj = null;
	[SerializeField] public Text campaneRateText = null;

	[SerializeField] public GameObject normalObj = null;
	[SerializeField] public Text normalNumText = null;

	[SerializeField] public GameObject iconImage = null;

	/// <summary>
	/// Animator handed to DeletePopupAfterAnim so the popup is destroyed only after its close
	/// animation.
	/// </summary>
	[SerializeField] public Animator anim;

	public void Setup(MissionUIData data, MissionUIController ctrlMissionUI)
	{
		// The icon load starts at once; unlike the list rows, the texture is not cleared first.
		AssetIconLoader iconLoader = iconImage.GetComponent<AssetIconLoader>();
		iconLoader.DownLoadRawImage(
			iconImage.GetComponent<RawImage>(),
			SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data),
			SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetID(data),
			false
			);

		typeText.text = SingletonMonoBehaviour<MypageData>.Instance.GetMissionType((MISSION_TYPE)data.MissionType);
		titleText.text = data.missionName;

		int assetNum = SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetNum(data);
		string unit = AssetString.GetAssetNameUnit((ASSET_TYPE)SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data));


		// アイテムの種類から名前を取得
		string assetName = AssetString.GetAssetName((ASSET_TYPE)SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data), SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetID(data), 1, true);
		rewardNameText.text = assetName;

		// Base amount with its unit, for example 15 and the unit string; SetCampane overwrites it
		// when a multiplier applies.
		rewardNumText.text = assetNum.ToString() + unit;

        if (!string.IsNullOrEmpty(data.maxNum) && 
            data.AchievementType != (int)ACHIEVEMENT_TYPE.TWITTER &&
            data.AchievementType != (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN &&
            data.AchievementType != (int)ACHIEVEMENT_TYPE.TUTORIAL && 
            data.AchievementType != (int)ACHIEVEMENT_TYPE.SUZUKI_TALK)
        {
			valueText.text = data.num.ToString() + "/" + data.maxNum.ToString();
            // Example: num "4", maxNum "8" gives "4/8" and 0.5; a maxNum of "0" gives 0.
            valueSlider.value = data.maxNum.ToInt32() != 0 ? (float)data.num.ToInt32() / (float)data.maxNum.ToInt32() : 0;
		}
		else
		{
			// Without a progress value, the text, the slider and the whole achievement block are
			// hidden.
			valueText.gameObject.SetActive(false);
			valueSlider.gameObject.SetActive(false);

			AchievementObj.SetActive(false);
		}

		descriptText.text = data.missionDescription;

		SetCampane(data.dairyRate, assetNum, unit);


        // The close button is wired on every Setup, and each call adds one more handler.
        CtrlCloseButton();

        // Link buttons are only set up for achievement missions, even if another mission type
        // carries a link achievement type.
        if (data.MissionType == (int)MISSION_TYPE.ACHIEVEMENT)
        {
            // twitter
            if (data.AchievementType == (int)ACHIEVEMENT_TYPE.TWITTER)
            {
                string url = CacheManager.MissionMasterData[data.id.ToString()].value.ToString();

                CtrlButton(data.AchievementType, url, data, ctrlMissionUI);
            }

			// チュートリアル２動画見るボタン
			if (data.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN)
			{
				string id = CacheManager.MissionMasterData[data.id.ToString()].value;
				string url = CacheManager.JobMasterData[id].tutorial_movie2;

				CtrlButton(data.AchievementType, url, data, ctrlMissionUI);
			}

        }

        // バックボタン処理設定
        Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup, null);

    }

	/// <summary>
	/// Only a rate above 1 counts as a campaign: both blocks are shown, the rate and the base
	/// amount are written, and the reward amount is replaced and recoloured. A rate of 1 or less
	/// hides both blocks and keeps the base amount.
	/// </summary>
	void SetCampane (float rate, int num, string unit)
	{
		if (rate > 1)
		{
			campaneObj.SetActive(true);
            normalObj.SetActive(true);

			campaneRateText.text = rate.ToString();

            normalNumText.text = num.ToString();

			// Truncated toward zero: num 15 with rate 1.5 gives 22.5, shown as 22 followed by the
			// unit.
			rewardNumText.text = ((int)(num * rate)).ToString() + unit;
			rewardNumText.color = new Color32(255, 200, 23, 255);
		}
		else
		{
			campaneObj.SetActive(false);
            normalObj.SetActive(false);
        }
	}

    /// <summary>
    /// Both cases hide the progress slider and show the shared link button, differing only in where
    /// url came from. Subscriptions end with this component through AddTo.
    /// </summary>
    private void CtrlButton(int achievementType, string url, MissionUIData data, MissionUIController ctrlMissionUI)
    {
        // twitter
        switch (achievementType)
        {
            case (int)ACHIEVEMENT_TYPE.TWITTER:
                valueSlider.gameObject.SetActive(false);

                twitterButton.gameObject.SetActive(true);
                twitterText.text = data.schemeStr;

                twitterButton.OnClickAsObservable().Subscribe(_ =>
                {
                    // A null or empty URL opens nothing, but the claim below still runs.
                    if (!string.IsNullOrEmpty(url))
                    {
                        Application.OpenURL(url);
                    }

                    // The claim runs only when the status captured at setup is 0.
                    if (data.status == 0)
                    {
                        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

                        MypageConnectController ctrlConnect = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageConnectController>();

                        StartCoroutine(ctrlConnect.GetRewardConnect(data.id, data.MissionType, (int bonusFlg, bool isOver, string message) => {

                            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                            // 報酬受け取り演出を出す
                            MypagePopupController ctrlPopup = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypagePopupController>();
                            
                            string receiveText = data.missionName + "の達成報酬\n";
                            receiveText += message;

                            // This popup starts closing before the reward popup opens, so the
                            // reward popup is not opened behind a detail popup that is about to be
                            // destroyed.
                            ClosePopup();
                            ctrlPopup.MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, receiveText, ctrlMissionUI, data);
                        }));
                    }
                }).AddTo(this);

                break;

			// Same flow as the TWITTER case, with the tutorial movie URL from the job master.
			case (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN:
				valueSlider.gameObject.SetActive(false);

				twitterButton.gameObject.SetActive(true);
				twitterText.text = data.schemeStr;

				twitterButton.OnClickAsObservable().Subscribe(_ =>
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
							MypagePopupController ctrlPopup = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypagePopupController>();

							string receiveText = data.missionName + "の達成報酬\n";
							receiveText += message;

							// Closes this popup before opening the reward popup, as in the TWITTER
							// case.
							ClosePopup();
							ctrlPopup.MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, receiveText, ctrlMissionUI, data);
						}));
					}
				}).AddTo(this);

				break;

			default:
                return;
        };

    }
    
    /// <summary>
    /// Clicks with two or more touches or while Escape is held are ignored. First lets only the
    /// first accepted click through, so the popup closes once.
    /// </summary>
    private void CtrlCloseButton()
    {
        closeButton.OnClickAsObservable().Where(_ => UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
        {
            ClosePopup();

        }).AddTo(this);
    }

	/// <summary>
	/// Reached from the close button, the back button and a successful link claim. The popup's
	/// GameObject is destroyed only when the close animation callback runs.
	/// </summary>
	private void ClosePopup()
    {
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
			MonoBehaviourCustom.Destroy(gameObject);
		});
    }
}
