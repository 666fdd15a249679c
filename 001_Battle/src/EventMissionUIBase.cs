/*
 * Drives one row in the event mission list. Init reads the cached master entry for the mission,
 * shows the reward amount, progress, status icon and reward icon, and then picks which button to
 * show from the mission status. Unachieved and received missions get a detail button that opens an
 * EventMissionDetailUIController popup. Achieved missions get a reward button that calls the
 * receive API through GetRewardConnect and then spawns the reward popup. Init stores the owning
 * EventMissionUIController in ctrlMissionUI and passes it on to both popups, and the button
 * subscriptions are kept in detailDis and rewardDis so that a repeated setup replaces its
 * handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using UniRx;

public class EventMissionUIBase : MonoBehaviourCustom
{
    public Text titleText;
    public GameObject AchievementObj;
    public Text valueText;
    public Slider valueSlider;
    public LimitingDistanceClick detailRewardButton;
    public LimitingDistanceClick getRewardButton;
    public Text numText;
    public GameObject iconImage;
    public GameObject newIcon;
    public GameObject AchievementIcon;
    public GameObject ComplateObj;

    [SerializeField]
    GameObject MissionReceivePopup;

    [SerializeField]
    GameObject MissionDetailPopup;


    /// <summary>
    /// Caps the shown amount: 100000 or more prints "99999+", and anything lower prints as is, so
    /// 1500 prints "1500".
    /// </summary>
    string GetNumString(int num)
    {
        if(num >= 100000)
        {
            return "99999+";
        }

        return num.ToString();
    }

    public void Init(EventMissionUIController ctrlUI, MissionUIData data)
    {
        // A null entry, which GetMissionData returns for a negative status, leaves the row unset.
        if (data == null)
            return;
        var masterData = CacheManager.EventMissionMasterData[data.id.ToString()];
        int value = masterData.asset_value;
        if (masterData.asset_type != (int)ASSET_TYPE.USER_ICON)
            numText.text = GetNumString(value).ToString();
        else
            numText.gameObject.SetActive(false);
        // Stored before SetupButton so the button handlers and the popups receive the list
        // controller.
        ctrlMissionUI = ctrlUI;
        SetupValue (data);
        CheckStatusForIcon(data.status);
        SetIcon(data, masterData);
        SetupButton(data);
    }

    void SetupValue(MissionUIData data)
    {
        titleText.text = data.missionName;

        // Only missions that have a maximum and are outside the four listed types show the count
        // and the slider; a maxNum of "0" gives an empty slider instead of a division by zero.
        if (!string.IsNullOrEmpty(data.maxNum)
            && data.AchievementType != GlobalDefine.AchievementMissionType.ADDICT_FRIENT
            && data.AchievementType != GlobalDefine.AchievementMissionType.SEARCH_FRIENT
            && data.AchievementType != GlobalDefine.AchievementMissionType.LINEGIFT_EVENT
            && data.AchievementType != (int)ACHIEVEMENT_TYPE.SUZUKI_TALK)
        {
            valueText.text = data.num.ToString() + "/" + data.maxNum.ToString();
            valueSlider.value = (data.maxNum.ToInt32() != 0)? ((float)data.num.ToInt32() / (float)data.maxNum.ToInt32()) : 0;
        }
        else
        {
            valueText.gameObject.SetActive(false);
            valueSlider.gameObject.SetActive(false);
            AchievementObj.SetActive(false);
        }
    }

    void CheckStatusForIcon(int status)
    {
        // The icon is reset first so a row set up again with another status does not keep it;
        // ACHIEVEMENT and RECEIVED both show it.
        AchievementIcon.SetActive(false);
        if (status == (int)MISSION_STATUS.ACHIEVEMENT)
        {
            AchievementIcon.SetActive(true);
        }
        else if (status == (int)MISSION_STATUS.RECEIVED)
        {
            AchievementIcon.SetActive(true);
        }

        if (newIcon != null)
            newIcon.SetActive (false);
    }

    public void SetIcon(MissionUIData data, EventMissionDataModel master)
	{
		// A row that is inactive in the hierarchy keeps its current texture and loads nothing.
		if (!gameObject.activeInHierarchy) 
			return;
		// The texture is cleared before the download so the previous icon is not shown while the
		// new one loads.
		iconImage.GetComponent<RawImage> ().texture = null;
		AssetIconLoader loader = iconImage.GetComponent<AssetIconLoader>();
		loader.DownLoadRawImage(iconImage.GetComponent<RawImage>(), master.asset_type, master.asset_id);
	}


	void SetupButton(MissionUIData data)
	{
        // All buttons and the completed marker are hidden first, and each status branch turns on
        // only what it needs; any other status shows none of them.
        detailRewardButton.gameObject.SetActive(false);
        getRewardButton.gameObject.SetActive(false);
        ComplateObj.SetActive(false);

		if (data.status == (int)MISSION_STATUS.NOT_ACHIEVEMENT)
		{
            DetailButton(detailRewardButton, data);
        }
		else if (data.status == (int)MISSION_STATUS.ACHIEVEMENT)
		{
           RewardButton(getRewardButton, data);
		}
		else if (data.status == (int)MISSION_STATUS.RECEIVED)
		{
            // RECEIVED rows keep a detail button and also show the completed marker.
            detailRewardButton.gameObject.SetActive(true);
            DetailButton(detailRewardButton, data);
            getRewardButton.gameObject.SetActive(false);
            ComplateObj.SetActive(true);
		}
	}

    System.IDisposable detailDis;
    System.IDisposable rewardDis;
    private void DetailButton(LimitingDistanceClick button, MissionUIData data)
    {
        // Disposing the previous subscription keeps a second setup from stacking another handler
        // on the same button.
        if (detailDis != null)
        {
            detailDis.Dispose();
        }
        detailDis = null;

        if (button == null)
            return;
        button.gameObject.SetActive(true);
        // OnClick is created when it is missing so the subscription below has an event to observe.
        if (button.OnClick == null)
            button.OnClick = new LimitingDistanceClick.LimitClick();
        detailDis = button.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
        {
            MakeMissionDetail(data);
        }).AddTo(this);
    }

    private void RewardButton(LimitingDistanceClick button, MissionUIData data)
    {
        if (rewardDis != null)
        {
            rewardDis.Dispose();
        }
        rewardDis = null;

        if (button == null)
            return;
        button.gameObject.SetActive(true);
        if (button.OnClick == null)
            button.OnClick = new LimitingDistanceClick.LimitClick();
        // First().Repeat() takes one click and then subscribes again, so each click that passes
        // the filter calls GetReward.
        rewardDis = button.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
        {
            GetReward(data);
        }).AddTo(this);
    }

    GameObject detailObj;
    void MakeMissionDetail(MissionUIData data)
    {
        // Only one detail popup is kept per row: an open one is destroyed before the next one is
        // made.
        if (detailObj != null)
        {
            Destroy(detailObj);
            detailObj = null;
        }

        var obj = Instantiate (MissionDetailPopup);
        obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj);
		obj.transform.SetAsLastSibling ();

		var ctrl = obj.GetComponent<EventMissionDetailUIController>();
        ctrl.Init(data, ctrlMissionUI);

        detailObj = obj;
        newIcon.SetActive(false);
    }
    EventMissionUIController ctrlMissionUI;
    void GetReward(MissionUIData data)
    {
        // This loading window is closed by the success callback, or inside GetRewardConnect when
        // the request fails.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        StartCoroutine(GetRewardConnect(data.id, data.MissionType, (bonusFlg, isOver, message) =>
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                string text = data.missionName + "の達成報酬\n";
                if (!isOver)
                {
                    text += message;
                }
                else
                {
                    text += message;
                }

                MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, text, ctrlMissionUI, data);

            }));
    }

    /// <summary>
    /// Get the mission reward.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="type">MISSION_TYPE</param>
    public IEnumerator GetRewardConnect(long id, int type, System.Action<int, bool, string> endAction)
    {
        // The back button stays disabled while the request runs and is re-enabled after the using
        // block.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        type = 3;
        Dictionary<string, string> queryParams = new Dictionary<string, string>();
        queryParams.Add("mtype", type.ToString());
        queryParams.Add("mid", id.ToString());
        using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/mission/receive", queryParams))
        {
            while (!data.IsDone)
            {
                yield return 0;
            }
            if (data.Error == null)
            {
                int rateFlg = 0;
                if (data.JsonData["data"].KeyExists("rate_flag"))
                {
                    rateFlg = data.JsonData["data"]["rate_flag"].ToInt32();
                }

                // over_flag must be present, and any value other than "0" is treated as over;
                // rate_flag and receive_message default to 0 and an empty string when absent.
                bool isOver = data.JsonData["data"]["over_flag"].ToString() == "0" ? false : true;

                string message = string.Empty;
                if (data.JsonData["data"].KeyExists("receive_message"))
                {
                    message = data.JsonData["data"]["receive_message"].ToString();
                }
                endAction (rateFlg, isOver, message);
            }
            else
            {
                // endAction is not called on error, so the loading window opened by GetReward is
                // closed here.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    public void MakeReceiveMissionReward(MISSION_TYPE type, string receiveText, EventMissionUIController ctrlMissionUI, MissionUIData data)
	{
		// The reward popup is parented to the canvas root and moved last so it draws on top;
		// ctrlMissionUI and data are handed on to its InitEvent.
		var obj = Instantiate (MissionReceivePopup);
        obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj);
		obj.transform.SetAsLastSibling ();

		var ctrl = obj.GetComponent<MissionGetPopupController> ();
		ctrl.InitEvent(ctrlMissionUI, data, receiveText);
	}
}
