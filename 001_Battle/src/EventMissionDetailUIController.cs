/*
 * Builds a popup that shows one event mission's reward, progress and optional bonus rate, using
 * the cached event mission master entry and the MissionUIData passed to Init. Init fills the texts
 * and hides the progress area for missions without a count. It then applies the bonus rate, wires
 * the close button and, for the two friend mission types, wires a link button. Pressing that link
 * button opens a URL and, while the mission is still unclaimed, runs GetRewardConnect inside
 * RunThen. The success callback closes this popup and spawns the reward popup, while the finish
 * callback clears the loading window when no success arrived.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

public class EventMissionDetailUIController : MonoBehaviour
{
    public Text typeText;
    public Text titleText;
    public Text rewardNameText;
    public Text rewardNumText;
    public Text rewardUnitText;
    public Text descriptText;
    public GameObject AchievementObj;
    public Text valueText;
    public Slider valueSlider;
    public Button closeButton;
    public Button twitterButton;
    public Text twitterText;
    public GameObject campaneObj;
    public Text campaneRateText;
    public GameObject normalObj;
    public Text normalNumText;
    public GameObject iconImage;
    public Animator anim;

    [SerializeField]
    GameObject MissionReceivePopup;

    // 外部の生データ情報でUIを組み立てるパターン
    public void Init(MissionUIData data, EventMissionUIController ctrlMissionUI)
    {
        // The master entry is looked up by the mission id as a string, so a missing id throws here
        // before anything is shown.
        var masterData = CacheManager.EventMissionMasterData[data.id.ToString()];
        AssetIconLoader loader = iconImage.GetComponent<AssetIconLoader>();
        loader.DownLoadRawImage(iconImage.GetComponent<RawImage>(), masterData.asset_type, masterData.asset_id);


        titleText.text = data.missionName;
        descriptText.text = data.missionDescription;

        int value = masterData.asset_value;
        string unit = AssetString.GetAssetNameUnit((ASSET_TYPE)masterData.asset_type);

        rewardNameText.text = AssetString.GetAssetName((ASSET_TYPE)masterData.asset_type, masterData.asset_id);
        // This is the base reward text, for example asset_value 100 followed by its unit;
        // SetCampane may overwrite it, so it has to be set first.
        rewardNumText.text = value.ToString() + unit;

        // Progress is shown only when a maximum exists and the mission is not one of the four
        // listed types; otherwise the value text, the slider and the achievement area are hidden.
        if (!string.IsNullOrEmpty(data.maxNum) && data.AchievementType != GlobalDefine.AchievementMissionType.ADDICT_FRIENT
            && data.AchievementType != GlobalDefine.AchievementMissionType.SEARCH_FRIENT 
            && data.AchievementType != GlobalDefine.AchievementMissionType.LINEGIFT_EVENT
            && data.AchievementType != (int)ACHIEVEMENT_TYPE.SUZUKI_TALK
            )
        {
            valueText.text = data.num.ToString() + "/" + data.maxNum.ToString();
            // The slider fill is num divided by maxNum, so "3" and "4" give 0.75; a maximum of 0
            // gives 0 instead of dividing by zero.
            valueSlider.value = (data.maxNum.ToInt32() != 0) ? ((float)data.num.ToInt32() / (float)data.maxNum.ToInt32()) : 0;
        }
        else
        {
            valueText.gameObject.SetActive(false);
            valueSlider.gameObject.SetActive(false);
            AchievementObj.SetActive(false);
        }

        SetCampane(data.dairyRate, value, unit);

        CtrlCloseButton();

		// Only MissionType 0 gets the link button. For ADDICT_FRIENT the URL is the master value,
		// and for SEARCH_FRIENT it is the tutorial_movie2 of the job whose id is that master
		// value.
		if (data.MissionType == 0) 
		{
            if (data.AchievementType == GlobalDefine.AchievementMissionType.ADDICT_FRIENT)
            {
                CtrlButton(data.AchievementType, CacheManager.EventMissionMasterData[data.id.ToString()].value.ToString(), data, ctrlMissionUI);
            }
            else if (data.AchievementType == GlobalDefine.AchievementMissionType.SEARCH_FRIENT)
            {
                string jobId = CacheManager.EventMissionMasterData[data.id.ToString()].value;
                CtrlButton(data.AchievementType, CacheManager.JobMasterData[jobId].tutorial_movie2, data, ctrlMissionUI);
            }
		}

        // Registers ClosePopup with the back button manager so the device back key closes this
        // popup.
        Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup);
    }

	private void SetCampane(float rate, int num, string unit)
	{
		// A rate above 1 shows the base amount and the rate, then rewrites the reward text with
		// the boosted amount truncated to an int: 100 at rate 1.5 gives 150, and 7 at 1.5 gives
		// 10.
		if (rate > 1f) 
		{
            campaneObj.SetActive (true);
			normalObj.SetActive (true);
			campaneRateText.text = rate.ToString ();
			normalNumText.text = num.ToString ();
			rewardNumText.text = ((int)((float)num * rate)).ToString () + unit;
			rewardNumText.color = new Color32 (255, 200, 23, 255);
		} 
		else 
		{
            campaneObj.SetActive (false);
			normalObj.SetActive (false);
		}
	}

    private void CtrlButton(int achievementType, string url, MissionUIData data, EventMissionUIController ctrlMissionUI)
    {
        if (achievementType != GlobalDefine.AchievementMissionType.ADDICT_FRIENT &&
            achievementType != GlobalDefine.AchievementMissionType.SEARCH_FRIENT)
            return;

        valueSlider.gameObject.SetActive(false);
        twitterButton.gameObject.SetActive(true);
        twitterText.text = data.schemeStr;

        // Both lambdas below capture this flag. It blocks further clicks while a claim request is
        // in flight and tells the finish callback whether the success path already ran.
        bool isConnecting = false;
        twitterButton.OnClickAsObservable().Where(_ => !isConnecting).Subscribe(_ =>
        {
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
            // 達成していない場合、TwitterのURLを開いた直後に達成済みとして報酬を受取る
            if (data.status == 0)
            {
                isConnecting = true;
				Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

                // RunThen runs the request and then the finish callback, so the second lambda sees
                // isConnecting still true only when GetRewardConnect ended without calling its
                // success action, as on a network error.
                StartCoroutine(RunThen(GetRewardConnect(data.id, data.MissionType, (bonusFlg, isOver, message) =>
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
                        text += "<color=orange>" + "\nアーティファクトの所持数オーバー\n分解を行い数を減らしてください。" + "</color>";
                    }
                    // The detail popup starts closing before the reward popup is created on top.
                    ClosePopup();

                    MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, text, ctrlMissionUI, data);
                    isConnecting = false;
                }), () =>
                {
                    // Closes the loading window when the request ended without a response.
                    if (isConnecting)
                    {
                        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                        isConnecting = false;
                    }
                }));
            }
        }).AddTo(this);
    }

    private IEnumerator RunThen(IEnumerator routine, System.Action onFinish)
    {
        // Waits for the nested coroutine to end before calling onFinish.
        yield return StartCoroutine(routine);
        onFinish();
    }

    public IEnumerator GetRewardConnect(long id, int type, System.Action<int, bool, string> endAction)
    {
        // The back button stays disabled for the whole request and is re-enabled after the using
        // block, whether or not the request failed.
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        Dictionary<string, string> queryParams = new Dictionary<string, string>();
        queryParams.Add("mtype", type.ToString());
        queryParams.Add("mid", id.ToString());
        using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/mission/receive", queryParams))
        {
            // Polls once per frame until the download finishes.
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

                // over_flag is read without a key check, and any value other than "0" counts as
                // over the limit; rate_flag and receive_message are optional and default to 0 and
                // an empty string.
                bool isOver = data.JsonData["data"]["over_flag"].ToString() == "0" ? false : true;

                string message = string.Empty;
                if (data.JsonData["data"].KeyExists("receive_message"))
                {
                    message = data.JsonData["data"]["receive_message"].ToString();
                }
                // endAction is called only on success; on error nothing is reported back to the
                // caller.
                endAction (rateFlg, isOver,  message);
            }
        }

        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    public void MakeReceiveMissionReward(MISSION_TYPE type, string receiveText, EventMissionUIController ctrlMissionUI, MissionUIData data)
	{
		var obj = Instantiate (MissionReceivePopup);
        obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj);
		// As the last sibling under the canvas, the reward popup draws above the other UI.
		obj.transform.SetAsLastSibling ();

		var ctrl = obj.GetComponent<MissionGetPopupController> ();
        ctrl.InitEvent(ctrlMissionUI, data, receiveText);
	}

    private void CtrlCloseButton()
	{
		// Clicks with two or more touches, or while Escape is held, are ignored, and First() lets
		// this button close the popup only once.
		closeButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_=>
		{
            ClosePopup();
        }).AddTo(this);
	}

    void ClosePopup()
    {
        // Destroy runs in the callback after the close animation, not at once.
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, ()=>
		{
            Destroy(gameObject);
        });
    }
}
