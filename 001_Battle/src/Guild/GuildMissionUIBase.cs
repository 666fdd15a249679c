/*
 * Fills one row of the guild mission list from a MissionUIData: title, description, progress
 * gauge, reward name, count and icon, plus a receive button and an optional link button. Reward
 * details are looked up by mission type, either in the game data manager or in the mission master
 * cache. Pressing receive, or pressing the link button while the mission's status is 0, sends the
 * receive request. On success the row opens the result popup; when the request came from the link
 * button, a short completion effect plays first. The controller stored by Setup is passed on to
 * that popup so it can rebuild the guild list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using System;

namespace Guild
{
/// <summary>
/// ミッション画面
/// </summary>
public class GuildMissionUIBase : MonoBehaviourCustom
{
    public Text titleText;
    public Text detailText;

    public GameObject GaugeBase;
    public Text valueText;
    public Slider valueSlider;

    public LimitingDistanceClick getRewardButton;
    public LimitingDistanceClick urlButton;

    public Text urlText;
    public Text itemName;
    public Text numText;
    /// <summary>
    /// SetIcon expects this object to carry both a RawImage and an AssetIconLoader.
    /// </summary>
    public GameObject iconImage;
    public GameObject ComplateObj;
    private GameObject detailObj;
    private GuildMissionUIController ctrlMissionUI;

    public GameObject Disabled;

    /// <summary>
    /// Kept so that setting up the row again can dispose the old receive subscription before
    /// subscribing anew.
    /// </summary>
    private IDisposable rewardDis;

    /// <summary>
    /// Link button subscription, disposed and replaced in CtrlButton.
    /// </summary>
    private IDisposable urlDis;

    /// <summary>
    /// Caps the displayed count: 99999 shows "99999", while 100000 and above show "99999+".
    /// </summary>
    private string GetNumString(int num)
    {
        if (num >= 100000)
        {
            return "99999+";
        }
        return num.ToString();
    }

    /// <summary>
    /// Returns without touching the row when data is null. Otherwise this overload also hides the
    /// Disabled overlay and keeps the controller, which the link and reward popups use later.
    /// </summary>
    public void Setup(GuildMissionUIController ctrlUI, MissionUIData data, bool isNew = false)
    {
        if (data == null)
        {
            return;
        }


        var assetNum = GetMissionAssetNum(data);
        // Raw material rewards hide the count text; every other asset type shows the capped count.
        if (GetMissionAssetType(data) != (int)ASSET_TYPE.RAW_MATERIAL)
        {
            numText.text = GetNumString(assetNum).ToString();
        }
        else
        {
            numText.gameObject.SetActive(false);
        }

        Disabled.SetActive(false);
        ctrlMissionUI = ctrlUI;

        SetupValue(data);
        SetIcon(data);
        SetupRewardButton(data);
        CheckUrlButton(data);
    }


    /// <summary>
    /// Same row fill without a controller. Disabled is left as it is, and ctrlMissionUI keeps
    /// whatever an earlier call stored.
    /// </summary>
    public void Setup(MissionUIData data, bool isNew = false)
    {
        if (data == null)
        {
            return;
        }

        var assetNum = GetMissionAssetNum(data);
        if (GetMissionAssetType(data) != (int)ASSET_TYPE.RAW_MATERIAL)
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


    /// <summary>
    /// The link button starts hidden and is shown only for achievement types 43 and 44. For 43, the
    /// master record's value is used as the URL string. For 44, that value is a job id, and the URL
    /// is that job's tutorial_movie2 field.
    /// </summary>
    private void CheckUrlButton(MissionUIData data)
    {
        urlButton.gameObject.SetActive(false);
        if (data.AchievementType == 43)
        {
            CtrlButton(data.AchievementType, CacheManager.MissionMasterData[data.id.ToString()].value.ToString(), data, this.ctrlMissionUI);
        }
        else if (data.AchievementType == 44)
        {
            var jobID = CacheManager.MissionMasterData[data.id.ToString()].value;
            var url = CacheManager.JobMasterData[jobID].tutorial_movie2;
            CtrlButton(data.AchievementType, url, data, this.ctrlMissionUI);
        }
    }

    //設定
    public void SetIcon(MissionUIData data)
    {
        // An inactive row returns early and keeps its current icon. Otherwise the texture is
        // cleared, so the row shows no image until the loader sets the new one.
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }
        iconImage.GetComponent<RawImage>().texture = null;
        var loader = iconImage.GetComponent<AssetIconLoader>();

        loader.DownLoadRawImage(iconImage.GetComponent<RawImage>(), GetMissionAssetType(data), GetMissionAssetID(data));
    }

    private void SetupValue(MissionUIData data)
    {
        titleText.text = data.missionName;

        detailText.text = data.missionDescription;

        itemName.text = AssetString.GetAssetName((ASSET_TYPE)GetMissionAssetType(data), GetMissionAssetID(data));

        // Achievement types 43, 44, 35 and 32, and rows with an empty maxNum, show "num/1" with an
        // empty gauge. Otherwise num "3" with maxNum "10" gives "3/10" and a gauge of 0.3. A
        // maxNum of "0" gives a gauge of 0 instead of dividing by zero.
        if (!string.IsNullOrEmpty(data.maxNum) && data.AchievementType != 43 && data.AchievementType != 44 && data.AchievementType != 35 && data.AchievementType != 32)
        {
            valueText.text = data.num.ToString() + "/" + data.maxNum.ToString();
            valueSlider.value = data.maxNum.ToInt32() == 0 ? 0 : (float)data.num.ToInt32() / (float)data.maxNum.ToInt32();
        }
        else
        {
            valueText.text = data.num.ToString() + "/1";
            valueSlider.value = 0;
        }
    }

    private void SetupRewardButton(MissionUIData data)
    {
        // Status 0 hides the receive button, 1 shows and arms it, and 2 hides it and shows the
        // complete mark. Any other status leaves both as they were.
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

    /// <summary>
    /// A null button returns right after the old subscription is dropped. Otherwise the progress
    /// gauge is hidden while the button is shown.
    /// </summary>
    private void RewardButton(LimitingDistanceClick button, MissionUIData data)
    {
        //リワードの重複を防ぐためDisposeする
        if (rewardDis != null)
        {
            rewardDis.Dispose();
        }
        rewardDis = null;

        if (button == null)
        {
            return;
        }

        GaugeBase.SetActive(false);

        button.gameObject.SetActive(true);

        if (button.OnClick == null)
        {
            button.OnClick = new LimitingDistanceClick.LimitClick();
        }

        // First followed by Repeat takes one click that passes IsButtonPushOk, runs GetReward, and
        // then subscribes again. Every accepted click therefore sends a request, and rejected
        // clicks are dropped.
        rewardDis = button
            .OnClick
            .AsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .First()
            .Repeat()
            .Subscribe(
                _ =>
                {
                    GetReward(data);
                })
            .AddTo(this);
    }

    private void CtrlButton(int achievementType, string url, MissionUIData data, GuildMissionUIController ctrlMissionUI)
    {
        if (achievementType != 43 && achievementType != 44)
        {
            return;
        }
        // The previous subscription is disposed on re-setup, so the button keeps a single click
        // handler.
        urlButton.gameObject.SetActive(true);

        // The label shows the mission's schemeStr, not the URL that is opened.
        urlText.text = data.schemeStr;

        if (urlButton.OnClick == null)
        {
            urlButton.OnClick = new LimitingDistanceClick.LimitClick();
        }

        if (urlDis != null)
        {
            urlDis.Dispose();
        }
        urlDis = urlButton
            .OnClick
            .AsObservable()
            .Subscribe(
                _ =>
                {
                    // A non-empty URL opens on every click. The receive request is sent only while
                    // status is 0, and its callback plays the completion effect before the popup.
                    if (!string.IsNullOrEmpty(url))
                    {
                        Application.OpenURL(url);
                    }
                    if (data.status == 0)
                    {
                        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
                        StartCoroutine(GetRewardConnect(data.id, data.MissionType,
                                                (bonusFlg, isOver, message) =>
                                                {
                                                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                                                    // The popup text is the mission name with a fixed
                                                    // suffix line, followed by the server's receive
                                                    // message.
                                                    string rewardMessage = data.missionName + "の達成報酬\n";
                                                    rewardMessage += message;

                                                    StartCoroutine(MakeMissionComplete(data, rewardMessage));
                                                }
                                            ));
                    }
                })
            .AddTo(this);
    }

    /// <summary>
    /// The back key stays disabled for the whole request. It is enabled again when the request
    /// ends, and after an error the loading window is closed.
    /// </summary>
    public IEnumerator GetRewardConnect(long id, int type, Action<int, bool, string> endAction)
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        // Reward missions are also reported to AchievementManager before the request is sent.
        if (type == (int)MISSION_TYPE.REWARD)
        {
            AchievementManager.GetAchievement((int)id);
        }

        // The mtype sent to the server is remapped: DAILY_SP becomes DAILY, WEEKLY_SP becomes
        // WEEKLY, and both GUILD and GUILD_SP become WEEKLY_SP. For example, a GUILD mission with
        // id 12 is sent with WEEKLY_SP's number as mtype and "12" as mid. Other types are sent
        // unchanged.
        if (type == (int)MISSION_TYPE.DAILY_SP)
        {
            type = (int)MISSION_TYPE.DAILY;
        }
        else if (type == (int)MISSION_TYPE.WEEKLY_SP)
        {
            type = (int)MISSION_TYPE.WEEKLY;
        }
        else if (type == (int)MISSION_TYPE.GUILD || type == (int)MISSION_TYPE.GUILD_SP)
        {
            type = (int)MISSION_TYPE.WEEKLY_SP;
        }

        Dictionary<string, string> queryParams = new Dictionary<string, string>();
        queryParams.Add("mtype", type.ToString());
        queryParams.Add("mid", id.ToString());

        // The loop checks IsDone once per frame. The using block disposes the request when the
        // coroutine leaves it.
        using (var data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/mission/receive",
            queryParams
            ))
        {
            while (data.IsDone == false)
            {
                yield return 0;
            }

            // rate_flag and receive_message are optional and default to 0 and an empty string.
            // over_flag is read without a key check, and any value other than "0" counts as true.
            // On an error, endAction is never called, so no effect or popup follows.
            if (data.Error == null)
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                int rateFlg = 0;
                if (data.JsonData["data"].KeyExists("rate_flag"))
                {
                    rateFlg = data.JsonData["data"]["rate_flag"].ToInt32();
                }
                bool isOver = (data.JsonData["data"]["over_flag"].ToString() == "0") ? false : true;
                string message = String.Empty;
                if (data.JsonData["data"].KeyExists("receive_message"))
                {
                    message = data.JsonData["data"]["receive_message"].ToString();
                }
                endAction.Invoke(rateFlg, isOver, message);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
            else
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
        }
    }

    private IEnumerator MakeMissionComplete(MissionUIData data, string receiveText)
    {
        // Plays the completion sound and shows the effect on the UI canvas for 1.5 seconds, then
        // destroys it and opens the result popup. The effect prefab comes from GuildObjects, or
        // from MypageObject when the guild one is not set.
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobCraftComplete);

        var obj = UnityEngine.Object.Instantiate((Singleton<GuildObjects>.Instance.MissionCompEff == null) ? SingletonMonoBehaviour<MypageObject>.Instance.MissionCompEff : Singleton<GuildObjects>.Instance.MissionCompEff);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);

        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        yield return new WaitForSeconds(1.5f);

        Destroy(obj);
        obj = null;

        MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, receiveText, this.ctrlMissionUI, data);
    }

    public void MakeReceiveMissionReward(MISSION_TYPE type, string receiveText, GuildMissionUIController ctrlMissionUI, MissionUIData data)
    {
        // Uses the same fallback for the popup prefab. SetAsLastSibling draws the popup above the
        // other canvas children, and InitGuild gives it the controller that its button uses to
        // rebuild the guild list.
        GameObject popup = UnityEngine.Object.Instantiate((Singleton<GuildObjects>.Instance.MissionReceivePopup == null) ? SingletonMonoBehaviour<MypageObject>.Instance.MissionReceivePopup : Singleton<GuildObjects>.Instance.MissionReceivePopup);
        popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);

        Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
        popup.transform.SetAsLastSibling();
        var ctrl = popup.GetComponent<GuildMissionGetPopupController>();

        ctrl.InitGuild(ctrlMissionUI, data, receiveText);
    }


    /// <summary>
    /// Receive-button path: unlike the link button, it opens the result popup directly, without the
    /// completion effect.
    /// </summary>
    private void GetReward(MissionUIData data)
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        StartCoroutine(GetRewardConnect(data.id, data.MissionType,
                                (bonusFlg, isOver, message) =>
                                {
                                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                                    string rewardMessage = data.missionName + "の達成報酬\n";
                                    rewardMessage += message;

                                    MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, rewardMessage, this.ctrlMissionUI, data);
                                }
                            ));
    }

    /// <summary>
    /// Returns a display label for the mission type. The guild label comes from the server config,
    /// and any other type, EVENT included, yields an empty string.
    /// </summary>
    public string GetMissionType(MISSION_TYPE type)
    {
        string result = String.Empty;

        switch (type)
        {
            case MISSION_TYPE.DAILY:
            case MISSION_TYPE.DAILY_SP:
                result = "デイリー";
                break;
            case MISSION_TYPE.WEEKLY:
            case MISSION_TYPE.WEEKLY_SP:
                result = "ウィークリー";
                break;
            case MISSION_TYPE.REWARD:
                result = "リワード";
                break;
            case MISSION_TYPE.GUILD:
            case MISSION_TYPE.GUILD_SP:
                result = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name;
                break;
        }

        return result;
    }

    /// <summary>
    /// The three lookups below share one pattern. DAILY, WEEKLY and GUILD records are keyed by the
    /// mission id as a string, REWARD reads the mission master cache, and each SP type reads one
    /// shared record. Any other type returns 0. For example, a DAILY mission with id 7 reads
    /// DailyData["7"].
    /// </summary>
    public int GetMissionAssetType(MissionUIData data)
    {
        if (data.MissionType == (int)MISSION_TYPE.DAILY)
        {
            return Singleton<GameDataManager>.Instance.missionData.DailyData[data.id.ToString()].assetType;
        }
        else if (data.MissionType == (int)MISSION_TYPE.WEEKLY)
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklyData[data.id.ToString()].assetType;
        }
        else if (data.MissionType == (int)MISSION_TYPE.REWARD)
        {
            return CacheManager.MissionMasterData[data.id.ToString()].asset_type;
        }
        else if (data.MissionType == (int)MISSION_TYPE.DAILY_SP)
        {
            return Singleton<GameDataManager>.Instance.missionData.DailySpData.assetType;
        }
        else if (data.MissionType == (int)MISSION_TYPE.WEEKLY_SP)
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklySpData.assetType;
        }
        else if (data.MissionType == (int)MISSION_TYPE.GUILD)
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildMissionData[data.id.ToString()].assetType;
        }
        else if (data.MissionType == (int)MISSION_TYPE.GUILD_SP)
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildSpData.assetType;
        }
        return 0;
    }


    /// <summary>
    /// Returns the reward count with the same per-type lookup; REWARD uses the master record's
    /// asset_value.
    /// </summary>
    public int GetMissionAssetNum(MissionUIData data)
    {
        if (data.MissionType == (int)MISSION_TYPE.DAILY)
        {
            return Singleton<GameDataManager>.Instance.missionData.DailyData[data.id.ToString()].assetCount;
        }
        else if (data.MissionType == (int)MISSION_TYPE.WEEKLY)
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklyData[data.id.ToString()].assetCount;
        }
        else if (data.MissionType == (int)MISSION_TYPE.REWARD)
        {
            return CacheManager.MissionMasterData[data.id.ToString()].asset_value;
        }
        else if (data.MissionType == (int)MISSION_TYPE.DAILY_SP)
        {
            return Singleton<GameDataManager>.Instance.missionData.DailySpData.assetCount;
        }
        else if (data.MissionType == (int)MISSION_TYPE.WEEKLY_SP)
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklySpData.assetCount;
        }
        else if (data.MissionType == (int)MISSION_TYPE.GUILD)
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildMissionData[data.id.ToString()].assetCount;
        }
        else if (data.MissionType == (int)MISSION_TYPE.GUILD_SP)
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildSpData.assetCount;
        }
        return 0;
    }

    /// <summary>
    /// Returns the reward asset id with the same lookup; any type not listed, EVENT included,
    /// returns 0.
    /// </summary>
    public int GetMissionAssetID(MissionUIData data)
    {
        if (data.MissionType == (int)MISSION_TYPE.DAILY)
        {
            return Singleton<GameDataManager>.Instance.missionData.DailyData[data.id.ToString()].assetId;
        }
        if (data.MissionType == (int)MISSION_TYPE.WEEKLY)
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklyData[data.id.ToString()].assetId;
        }
        if (data.MissionType == (int)MISSION_TYPE.REWARD)
        {
            return CacheManager.MissionMasterData[data.id.ToString()].asset_id;
        }
        if (data.MissionType == (int)MISSION_TYPE.DAILY_SP)
        {
            return Singleton<GameDataManager>.Instance.missionData.DailySpData.assetId;
        }
        if (data.MissionType == (int)MISSION_TYPE.WEEKLY_SP)
        {
            return Singleton<GameDataManager>.Instance.missionData.WeeklySpData.assetId;
        }
        if (data.MissionType == (int)MISSION_TYPE.GUILD)
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildMissionData[data.id.ToString()].assetId;
        }
        if (data.MissionType == (int)MISSION_TYPE.GUILD_SP)
        {
            return Singleton<GameDataManager>.Instance.missionData.GuildSpData.assetId;
        }

        return 0;
    }
}
}
