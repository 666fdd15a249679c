/*
 * Runs the coroutines that call the server's mypage, present, mission, web-view and guild-request
 * endpoints, and copies the parsed JSON into the MypageData singleton. Each network coroutine
 * starts a NetworkManager download and yields one frame at a time until IsDone. It reads JsonData
 * only when Error is null, and the using block disposes the response. download is the main entry:
 * it fills the gift count, gacha list, banners and backgrounds in that order, then may check guild
 * requests, and waits for MypageAssetLoader before calling endAction. The gift and mission
 * coroutines disable the back button while a request is in flight and return results through
 * callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Holds no fields, so all state lives in the singletons it writes to. Callers run its public
/// methods as coroutines through StartCoroutine or yield.
/// </summary>
public class MypageConnectController : MonoBehaviour
{
    /// <summary>
    /// Loads the mypage with flag 0; ChangeDateConnect sends flag 1 and skips gacha, background and
    /// raid parsing. endAction runs even when the request fails, because the Error == null check
    /// guards only the parsing.
    /// </summary>
    public IEnumerator download(System.Action endAction)
    {
        var QueryParams = new Dictionary<string, string>();
        QueryParams.Add("flag", "0");
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/mypage",
            QueryParams, true, true, null, true))
        {
            // yield return 0 resumes the coroutine on the next frame, so this loop checks IsDone
            // once per frame.
            while(!data.IsDone)
            {
                yield return 0;
            }
            if(data.Error == null)
            {
                CheckGiftCount(data.JsonData);

                CheckLoginCount(data.JsonData);

                CheckChangeDate(data.JsonData);

                CheckMission();

                // Must run before CheckBanner, because a GACHA banner is kept only when
                // gachaList.Count has reached the banner's number.
                CheckGachaId(data.JsonData);

                CheckBanner(data.JsonData);

                CheckBgData(data.JsonData);

                // raid_results is optional. When it is absent, MypageData.raidResult keeps
                // whatever value it already had.
                if(data.JsonData["data"].KeyExists("raid_results"))
                {
                    SingletonMonoBehaviour<MypageData>.Instance.SetRaidResult(data.JsonData["data"]["raid_results"]);
                }
            }
        }
        // Runs after the mypage response has been disposed and whether or not that request
        // succeeded. The guild-check response is never read.
        if(Singleton<GameDataManager>.Instance.isGuildJoinRequest)
        {
            yield return StartCoroutine(GuildRequestCheck());
        }
        // The lambda captures isAssetEnd, so the wait loop below ends only once Init invokes this
        // callback. endAction is reached only after that.
        bool isAssetEnd = false;
        SingletonMonoBehaviour<MypageAssetLoader>.Instance.Init(() =>
        {
            isAssetEnd = true;
            return;
        });
        while(!isAssetEnd)
        {
            yield return 0;
        }
        endAction();
    }

    /// <summary>
    /// Refreshes only the gift count and the banners. CheckBanner appends to bannerData, so banners
    /// from an earlier download stay in the list next to the new ones.
    /// </summary>
    public IEnumerator ChangeDateConnect(System.Action endAction)
    {
        // 日跨ぎ専用Connect
        var QueryParams = new Dictionary<string, string>();
        QueryParams.Add("flag", "1");
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/mypage",
            QueryParams, true, true, null, true))
        {
            while(!data.IsDone)
            {
                yield return 0;
            }
            if(data.Error == null)
            {
                CheckGiftCount(data.JsonData);
                CheckLoginCount(data.JsonData);
                CheckMission();

                CheckBanner(data.JsonData);
            }
        }
        endAction();
    }

    /// <summary>
    /// Sends no query parameters and ignores the response. It has no callback, so a caller that
    /// needs to wait must yield on the coroutine.
    /// </summary>
    public IEnumerator LoginReset()
    {
        // ログイン管理のフラグを削除
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/mypage/delete",
            null, true, true, null, true))
        {
            while(!data.IsDone)
            {
                yield return 0;
            }
        }
    }

    /// <summary>
    /// The page number is sent as a decimal string. SetGiftData rebuilds MypageData.giftData from
    /// the response. endAction runs before the back button is re-enabled, on success and on error
    /// alike.
    /// </summary>
    public IEnumerator GiftConnect(int nowPage, System.Action endAction)
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        var queryParams = new Dictionary<string, string>();
        queryParams.Add("page", nowPage.ToString());

        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/present/list",
            queryParams, true, true, null, true))
        {
            while(!data.IsDone)
            {
                yield return 0;
            }
            if(data.Error == null)
            {
                SingletonMonoBehaviour<MypageData>.Instance.SetGiftData(data.JsonData);
            }
        }
        endAction();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// The callback receives: whether returnCode is "0", whether over_flag is anything other than
    /// "0", and the receive texts. On error the texts argument is null.
    /// </summary>
    public IEnumerator GiftReceiveConnect(int nowPage, string presentId, System.Action<bool, bool, List<string>> endAction)
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        var queryParams = new Dictionary<string, string>();
        queryParams.Add("pid", presentId);
        queryParams.Add("page", nowPage.ToString());
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/present/receive",
            queryParams, true, true, null, true))
        {
            while(!data.IsDone)
            {
                yield return 0;
            }
            if(data.Error == null)
            {
                SingletonMonoBehaviour<MypageData>.Instance.SetGiftData(data.JsonData);

                List<string> receiveTexts = new List<string>();
                // receive_text may come as an array or as a single value, and both become a list.
                // For example, ["a","b"] gives two entries and "a" gives one.
                if(data.JsonData["data"]["receive_text"].IsArray)
                {
                    for(int i = 0; i < data.JsonData["data"]["receive_text"].Count; ++i)
                    {
                        receiveTexts.Add(data.JsonData["data"]["receive_text"][i].ToString());
                    }
                }
                else
                {
                    receiveTexts.Add(data.JsonData["data"]["receive_text"].ToString());
                }

                // The double negation makes returnCodeFlg true exactly when returnCode's string
                // form is "0". Any other code, such as "1", gives false.
                var returnCodeFlg = !(data.JsonData["returnCode"].ToString() != "0");
                // Any over_flag other than "0", such as "1" or "2", sets isOver to true.
                var isOver = !(data.JsonData["data"]["over_flag"].ToString() == "0");

                endAction(returnCodeFlg, isOver, receiveTexts);
            }
            else
            {
                bool returnCodeFlg = false;
                // On error, JsonData may be null or may lack returnCode. In either case the
                // callback reports false.
                if(data.JsonData != null && data.JsonData.KeyExists("returnCode"))
                {
                    returnCodeFlg = !(data.JsonData["returnCode"].ToString() != "0");
                }
                endAction(returnCodeFlg, false, null);
            }
        }
        // The loading window opened at the start is destroyed only after endAction has run.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }
    /// <summary>
    /// The caller builds the query parameters. The parsing matches GiftReceiveConnect, and the
    /// second callback flag also comes from over_flag.
    /// </summary>
    public IEnumerator AllGiftReceiveConnect(Dictionary<string, string> queryParams, System.Action<bool, bool, List<string>> endAction)
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/present/multi_receive",
            queryParams, true, true, null, true))
        {
            while(!data.IsDone)
            {
                yield return 0;
            }
            if(data.Error == null)
            {
                SingletonMonoBehaviour<MypageData>.Instance.SetGiftData(data.JsonData);

                List<string> receiveTexts = new List<string>();
                if(data.JsonData["data"]["receive_text"].IsArray)
                {
                    for(int i = 0; i < data.JsonData["data"]["receive_text"].Count; ++i)
                    {
                        receiveTexts.Add(data.JsonData["data"]["receive_text"][i].ToString());
                    }
                }
                else
                {
                    receiveTexts.Add(data.JsonData["data"]["receive_text"].ToString());
                }

                var returnCodeFlg = !(data.JsonData["returnCode"].ToString() != "0");
                var isGet = !(data.JsonData["data"]["over_flag"].ToString() == "0");

                endAction(returnCodeFlg, isGet, receiveTexts);
            }
            else
            {
                bool returnCodeFlg = false;
                if(data.JsonData != null && data.JsonData.KeyExists("returnCode"))
                {
                    returnCodeFlg = !(data.JsonData["returnCode"].ToString() != "0");
                }
                endAction(returnCodeFlg, false, null);
            }
        }
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }
    /// <summary>
    /// For type 0, the achievement for this id is reported locally before the request is sent,
    /// whatever the server later returns.
    /// </summary>
    public IEnumerator GetRewardConnect(long id, int type, System.Action<int, bool, string> endAction)
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        if(type == 0)
        {
            AchievementManager.GetAchievement((int)id);
        }

        // Maps the caller's type to the mtype sent to the server: 3 becomes 1, 4 becomes 2, and 6
        // and 7 both become 4. Other values pass through unchanged; for example 0 stays 0 and 5
        // stays 5.
        switch(type)
        {
        case 3:
            type = 1;
            break;
        case 4:
            type = 2;
            break;
        case 6:
        case 7:
            type = 4;
            break;
        }

        var queryParams = new Dictionary<string, string>();
        queryParams.Add("mtype", type.ToString());
        queryParams.Add("mid", id.ToString());
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/mission/receive",
            queryParams, true, true, null, true))
        {
            while(!data.IsDone)
            {
                yield return 0;
            }
            // On error, endAction is never called; the loading window is closed and back enabled.
            if(data.Error == null)
            {
                // データ処理
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                // rate_flag is optional, and the callback receives 0 when it is missing.
                int rateFlg = 0;
                if(data.JsonData["data"].KeyExists("rate_flag"))
                {
                    rateFlg = ZalviNixExtensions.ToInt32(data.JsonData["data"]["rate_flag"]);
                }
                var isOver = !(data.JsonData["data"]["over_flag"].ToString() == "0");

                // receive_message is optional, and the callback receives an empty string when it
                // is missing.
                string message = string.Empty;
                if(data.JsonData["data"].KeyExists("receive_message"))
                {
                    message = data.JsonData["data"]["receive_message"].ToString();
                }

                endAction(rateFlg, isOver, message);
                // Runs after the callback, so anything the callback opens sees the back button
                // still disabled.
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
            else
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
        }
    }
    /// <summary>
    /// Builds the information top-page URL through GameManager's network GetUrl and passes it to
    /// WebSet with the four margins. It waits one frame, not for the page load, before calling
    /// endAction.
    /// </summary>
    public IEnumerator GetInfoHTML(WebViewManager com, int top, int bot, int left, int right, System.Action endAction)
    {

        var url = GMSingleton<GameManager>.Instance.Network.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath()
            + "api/web_view/information/top", null, true);
        com.WebSet(url, top, bot, left, right);

        yield return 0;
        endAction();
    }

    private void CheckChangeDate(JsonData json)
    {
        if(json == null || json.IsObject == false)
        {
            return;
        }
        if(!json.KeyExists("data"))
        {
            return;
        }
    }

    /// <summary>
    /// Reads data.mypage_data.present_count. Unlike the other parsers here, it makes no KeyExists
    /// check before indexing.
    /// </summary>
    private void CheckGiftCount(JsonData json)
    {
        SingletonMonoBehaviour<MypageData>.Instance.GiftNum = ZalviNixExtensions.ToInt32(json["data"]["mypage_data"]["present_count"]);
    }

    private void CheckLoginCount(JsonData json)
    {
    }

    private void CheckMission()
    {

    }

    /// <summary>
    /// Decides whether a non-event banner is shown. EVENT needs at least number collect events,
    /// GACHA needs at least number entries in gachaList, INFO always passes, and any other type
    /// fails. For example, number 3 with two gachas returns false.
    /// </summary>
    private bool CheckDataCount(MypageData.BannerData data)
    {
        switch(data.type)
        {
        case MypageData.BANNER_TYPE.EVENT:
            if(Singleton<GameDataManager>.Instance.eventData.collectEventData.Count >= data.number)
            {
                return true;
            }
            break;
        case MypageData.BANNER_TYPE.GACHA:
            if(SingletonMonoBehaviour<MypageData>.Instance.gachaList.Count >= data.number)
            {
                return true;
            }
            break;
        case MypageData.BANNER_TYPE.INFO:
            return true;
        default:
            break;
        }
        return false;
    }

    /// <summary>
    /// Turns each banner_data entry into a BannerData and appends the ones that pass to
    /// MypageData.bannerData. The list is never cleared here.
    /// </summary>
    private void CheckBanner(JsonData json)
    {
        if(!json["data"].KeyExists("banner_data"))
        {
            return;
        }

        JsonData newData = (JsonData)json["data"]["banner_data"];
        for(int i = 0; i < newData.Count; ++i)
        {
            MypageData.BannerData data = new MypageData.BannerData();
            data.id = ZalviNixExtensions.ToInt32(newData[i]["id"]);
            data.priority = ZalviNixExtensions.ToInt32(newData[i]["priority"]);
            data.type = (MypageData.BANNER_TYPE)ZalviNixExtensions.ToInt32(newData[i]["type"]);
            data.number = ZalviNixExtensions.ToInt32(newData[i]["number"]);
            data.bannerPath = newData[i]["banner_file"].ToString();
            data.infoURL = newData[i]["info_url"].ToString();
            // The GraphicsHalfQuality preference picks which hash key is read: 0 reads
            // android_hash and 1 reads android_half_hash. Any other value, or a missing key,
            // leaves hash null.
            int qualityType = PlayerPrefs.GetInt("GraphicsHalfQuality", 0);
            if(qualityType == 0)
            {
                if(newData[i].KeyExists("android_hash"))
                {
                    data.hash = newData[i]["android_hash"].ToString();
                }
            }
            else if(qualityType == 1)
            {
                if(newData[i].KeyExists("android_half_hash"))
                {
                    data.hash = newData[i]["android_half_hash"].ToString();
                }
            }
            // EVENT banners skip CheckDataCount. They are added only when the server config
            // unlocks multiplayer, the user's multiplayer is open, and MultiRankId is at least
            // EventMRLimit.
            if(data.type == MypageData.BANNER_TYPE.EVENT)
            {
                if(Singleton<Config>.Instance.serverConfig.unlockMultiFlg
                    && Singleton<UserDataController>.Instance.isMultiOpening && Singleton<UserDataController>.Instance.MultiRankId >= Singleton<Config>.Instance.serverConfig.EventMRLimit)
                {
                    SingletonMonoBehaviour<MypageData>.Instance.bannerData.Add(data);
                }
            }
            else if(CheckDataCount(data))
            {
                SingletonMonoBehaviour<MypageData>.Instance.bannerData.Add(data);
            }
        }
    }

    private void CheckTrialBanner()
    {
        MypageData.BannerData data = new MypageData.BannerData();
        data.id = 1;
        data.priority = 1;
        data.type = MypageData.BANNER_TYPE.INFO;
        data.number = 0;
        data.bannerPath = "bn0001_big_tex.ab";
        data.infoURL = string.Empty;
        SingletonMonoBehaviour<MypageData>.Instance.bannerData.Add(data);
    }

    /// <summary>
    /// Appends one GachaData per gacha_data entry to MypageData.gachaList. Nothing here clears the
    /// list first.
    /// </summary>
    private void CheckGachaId(JsonData json)
    {
        if(!json["data"].KeyExists("gacha_data"))
        {
            return;
        }

        JsonData newData = (JsonData)json["data"]["gacha_data"];
        for(int i = 0; i < newData.Count; ++i)
        {
            MypageData.GachaData data = new MypageData.GachaData();
            data.id = ZalviNixExtensions.ToInt32(newData[i]["id"]);
            // Any nonzero tutorial or stepup_flag counts as true. end_flag, by contrast, is kept
            // as a raw int.
            data.isTutorial = (ZalviNixExtensions.ToInt32(newData[i]["tutorial"]) == 0) ? false : true;
            data.isStepup = (ZalviNixExtensions.ToInt32(newData[i]["stepup_flag"]) == 0) ? false : true;
            data.isEndFlg = ZalviNixExtensions.ToInt32(newData[i]["end_flag"]);
            data.priority = ZalviNixExtensions.ToInt32(newData[i]["priority"]);
            data.name = newData[i]["name"].ToString();
            data.countResetType = ZalviNixExtensions.ToInt32(newData[i]["count_reset_type"]);
            data.countResetMax = ZalviNixExtensions.ToInt32(newData[i]["count_reset_max"]);
            data.countResetWeek = ZalviNixExtensions.ToInt32(newData[i]["count_reset_week"]);
            data.countResetDay = ZalviNixExtensions.ToInt32(newData[i]["count_reset_day"]);
            data.countResetTime = newData[i]["count_reset_time"].ToString();
            // step_count is optional; without it, stepCount keeps its default of 0.
            if(newData[i].KeyExists("step_count"))
            {
                data.stepCount = ZalviNixExtensions.ToInt32(newData[i]["step_count"]);
            }

            data.ticketIds = new List<int>();
            // ticket_ids arrives as one comma-separated string. For example, "101,102" becomes the
            // list [101, 102].
            string[] ids = newData[i]["ticket_ids"].ToString().Split(new char[] { ',' });
            for(int j = 0; j < ids.Length; ++j)
            {
                data.ticketIds.Add(ZalviNixExtensions.ToInt32(ids[j]));
            }

            SingletonMonoBehaviour<MypageData>.Instance.gachaList.Add(data);
        }
    }


    /// <summary>
    /// Clears BgDic only when bg_data is present, then keeps one entry per BgType, the one with the
    /// smallest priority.
    /// </summary>
    private void CheckBgData(JsonData json)
    {
        if(!json["data"].KeyExists("bg_data"))
        {
            return;
        }
        SingletonMonoBehaviour<MypageData>.Instance.BgDic.Clear();
        for(int i = 0; i < json["data"]["bg_data"].Count; ++i)
        {
            var data = new MypageData.BgData();
            data.id = ZalviNixExtensions.ToInt32(json["data"]["bg_data"][i]["id"]);
            data.bg_id = ZalviNixExtensions.ToInt32(json["data"]["bg_data"][i]["bg_id"]);
            data.priority = ZalviNixExtensions.ToInt32(json["data"]["bg_data"][i]["priority"]);
            data.type = (MypageData.BgType)ZalviNixExtensions.ToInt32(json["data"]["bg_data"][i]["type"]);
            // A type not seen yet is added as is. A later entry replaces it only when its priority
            // is strictly smaller. For example, RAID entries with priority 5 and then 2 leave 2,
            // and with equal priorities the first entry stays.
            if(!SingletonMonoBehaviour<MypageData>.Instance.BgDic.ContainsKey(data.type))
            {
                SingletonMonoBehaviour<MypageData>.Instance.BgDic.Add(data.type, data);
            }
            else if(SingletonMonoBehaviour<MypageData>.Instance.BgDic[data.type].priority > data.priority)
            {
                SingletonMonoBehaviour<MypageData>.Instance.BgDic[data.type] = data;
            }
        }
    }

    /// <summary>
    /// Sends the guild request check and only waits for it to finish. The response is neither read
    /// nor passed on.
    /// </summary>
    private IEnumerator GuildRequestCheck()
    {
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/guild/request/check",
            null, true, true, null, true))
        {
            while(!data.IsDone)
            {
                yield return 0;
            }
        }
    }
}
