/*
 * Turns server gacha JSON (parsed with LitJson) into in-memory models and keeps them in a scene
 * singleton. SetGachaData rebuilds the whole catalogue: each list entry becomes a GachaDataModel
 * through SetData, which fills pickups, a two-level table of draw options and a campaign table,
 * using GetDetailData for every draw option. SetDrawData is called separately with a draw response
 * and replaces the drawn, added and incentive asset lists plus the incentive message.
 * GachaDataModel.Clone and GachaDetailModel.Clone produce copies whose draw options carry a chosen
 * isTicket value, and GachaTopDataModel pushes top-screen button texts through UniRx reactive
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using LitJson;
using UniRx;

public class GachaDataBase : SingletonMonoBehaviour<GachaDataBase>
{
    /// <summary>
    /// Keyed by gacha id and rebuilt by SetGachaData; a duplicate id in one response makes
    /// Dictionary.Add throw, so ids must be unique.
    /// </summary>
    public Dictionary<int, GachaDataModel> gachaData = new Dictionary<int, GachaDataModel>();
    /// <summary>
    /// These two lists split the same models as gachaData by weaponGachaFlg, in server order, and
    /// every parsed model lands in exactly one of them.
    /// </summary>
    public List<GachaDataModel> weaponGachaList = new List<GachaDataModel>();
    public List<GachaDataModel> scoutGachaList = new List<GachaDataModel>();
    public bool isCenterMoving;
    public int focusGachaId;
    /// <summary>
    /// Only SetDrawData writes these two values, so they describe the most recent draw response,
    /// not the catalogue.
    /// </summary>
    public bool exchangeRateFlg { get; private set; }
    public float exchangeRate { get; private set; }

    /// <summary>
    /// Assets of the latest draw result, replaced wholesale on each SetDrawData call.
    /// </summary>
    public List<DrawUnit> drawUnit = new List<DrawUnit>();
    public List<DrawUnit> addUnit = new List<DrawUnit>();
    public List<DrawUnit> incentiveList = new List<DrawUnit>();
    /// <summary>
    /// Reset to empty on each SetDrawData and filled only when the response has incentive_message.
    /// </summary>
    public string IncentiveMessage = string.Empty;

    public GachaTopDataModel gachaTopModel = new GachaTopDataModel();

    /// <summary>
    /// All three collections are cleared first, so when the payload yields no list the catalogue
    /// ends up empty rather than keeping old entries.
    /// </summary>
    public void SetGachaData(JsonData json)
    {
        gachaData.Clear();
        weaponGachaList.Clear();
        scoutGachaList.Clear();
        var data = json.GetList();

        if (data == null)
        {
            return;
        }

        for (var i = 0; i < data.Count; i++)
        {
            var jsonDic = data[i].GetDictionary();

            // Entries that are not objects are skipped without affecting the others.
            if (jsonDic == null)
            {
                continue;
            }

            var model = SetData(jsonDic);
            gachaData.Add(model.id, model);

            if (model.weaponGachaFlg)
            {
                weaponGachaList.Add(model);
            }
            else
            {
                scoutGachaList.Add(model);
            }
        }
    }

    /// <summary>
    /// Every key is optional, and an absent key leaves the field at its default, so a missing id
    /// gives id 0. Flags use two different tests: stepup_flag and weapon_gacha_flag are true only
    /// for the text "1", while both draw_compensation flags are true for anything except "0", so a
    /// value of "2" sets the latter but not the former.
    /// </summary>
    private GachaDataModel SetData(IDictionary<string, JsonData> jsonDic)
    {
        var model = new GachaDataModel();

        if (jsonDic.ContainsKey("id"))
        {
            model.id = Convert.ToInt32(jsonDic["id"].ToString());
        }

        if (jsonDic.ContainsKey("name"))
        {
            model.gachaName = jsonDic["name"].ToString();
        }

        if (jsonDic.ContainsKey("stepup_flag"))
        {
            model.stepFlg = jsonDic["stepup_flag"].ToString() == "1" ? true : false;
        }

        if (jsonDic.ContainsKey("end_flag"))
        {
            model.endFlg = jsonDic["end_flag"].ToInt32();
        }

        if (jsonDic.ContainsKey("weapon_gacha_flag"))
        {
            model.weaponGachaFlg = jsonDic["weapon_gacha_flag"].ToString() == "1" ? true : false;
        }

        if (jsonDic.ContainsKey("count_reset_type"))
        {
            model.resetType = jsonDic["count_reset_type"].ToString();
        }

        if (jsonDic.ContainsKey("count_reset_max"))
        {
            model.resetMax = jsonDic["count_reset_max"].ToString();
        }

        if (jsonDic.ContainsKey("count_reset_week"))
        {
            model.resetWeek = jsonDic["count_reset_week"].ToString();
        }

        if (jsonDic.ContainsKey("count_reset_day"))
        {
            model.resetDay = jsonDic["count_reset_day"].ToString();
        }

        if (jsonDic.ContainsKey("count_reset_time"))
        {
            model.resetTime = jsonDic["count_reset_time"].ToString();
        }
        if (jsonDic.ContainsKey("draw_compensation_once"))
        {
            model.isCompensationOnceEnd = (jsonDic["draw_compensation_once"].ToString() == "0") ? false : true;
        }
        if (jsonDic.ContainsKey("draw_compensation_tenth"))
        {
            model.isCompensationTenthEnd = (jsonDic["draw_compensation_tenth"].ToString() == "0") ? false : true;
        }
        if (jsonDic.ContainsKey("compensation_once_reset"))
        {
            model.compensationOnceResetTime = DateTimeConvert.FromString(jsonDic["compensation_once_reset"].ToString());
        }
        if (jsonDic.ContainsKey("compensation_tenth_reset"))
        {
            model.compensationTenthResetTime = DateTimeConvert.FromString(jsonDic["compensation_tenth_reset"].ToString());
        }

        if (jsonDic.ContainsKey("offer_url"))
        {
            model.URL = jsonDic["offer_url"].ToString();
        }

        if (jsonDic.ContainsKey("ticket_ids"))
        {
            var tIds = jsonDic["ticket_ids"].GetList();
            if (tIds != null)
            {
                foreach (var tId in tIds)
                {
                    model.ticketIds.Add(tId.ToInt32());
                }
            }
        }
        // Relies on weapon_gacha_flag having been read above: weapon gachas take pickups only from
        // draw_weapons and others only from draw_units, and the other key is ignored.
        if (model.weaponGachaFlg && jsonDic.ContainsKey("draw_weapons"))
        {
            setPickup(jsonDic["draw_weapons"].GetDictionary(), model, "weapon");
        }
        else if (!model.weaponGachaFlg && jsonDic.ContainsKey("draw_units"))
        {
            setPickup(jsonDic["draw_units"].GetDictionary(), model, "unit");
        }

        if (jsonDic.ContainsKey("details"))
        {
            SetDetailData(model.details, jsonDic["details"].GetDictionary());
        }

        if (jsonDic.ContainsKey("campaign"))
        {
            SetCampaignData(model.campaign, jsonDic["campaign"].GetDictionary());
        }

        return model;
    }

    /// <summary>
    /// The object's keys are rarity values as text and each value is a list of entries, so
    /// {"5":[{...},{...}]} yields two pickups with rarity 5. The type argument prefixes the field
    /// names, so "weapon" reads weapon_id, weapon_ad_banner and weapon_movie. Pickups are appended
    /// to the model's list, not replaced.
    /// </summary>
    private void setPickup(IDictionary<string, JsonData> jsonDic, GachaDataModel gachaData, string type)
    {
        foreach (var e in jsonDic)
        {
            foreach (var line in e.Value.GetList())
            {
                var data = new PickupDataModel();
                data.id = Convert.ToInt32(line[type + "_id"].ToString());
                data.rarity = Convert.ToInt32(e.Key);
                data.pickup = Convert.ToInt32(line["pickup"].ToString());
                data.ad_banner = Convert.ToInt32(line[type + "_ad_banner"].ToString());
                data.movieUrl = line[type + "_movie"].ToString();
                gachaData.pickups.Add(data);
            }
        }
    }

    /// <summary>
    /// Builds a two-level table, outer key then inner key then one draw option; GachaManager reads
    /// details["1"]["default"] and GetStepupDrawType tests for an outer key "2". A null object
    /// leaves the table untouched.
    /// </summary>
    private void SetDetailData(Dictionary<string, Dictionary<string, GachaDetailModel>> details, IDictionary<string, JsonData> jsonDic)
    {
        if (jsonDic == null)
        {
            return;
        }

        foreach (var key in jsonDic.Keys)
        {
            var d = new Dictionary<string, GachaDetailModel>();
            var data = jsonDic[key].GetDictionary();
            foreach (var dKey in data.Keys)
            {
                d.Add(dKey, GetDetailData(data[dKey].GetDictionary()));
            }

            details.Add(key, d);
        }
    }

    /// <summary>
    /// Like SetDetailData but one level deep: each campaign key maps directly to one draw option.
    /// </summary>
    private void SetCampaignData(Dictionary<string, GachaDetailModel> campaign, IDictionary<string, JsonData> jsonDic)
    {
        if (jsonDic == null)
        {
            return;
        }

        foreach (var key in jsonDic.Keys)
        {
            campaign.Add(key, GetDetailData(jsonDic[key].GetDictionary()));
        }
    }

    /// <summary>
    /// All keys are optional and default when absent; draw_type is cast straight to
    /// GachaDetailType, so a number with no matching member still becomes that value.
    /// </summary>
    private GachaDetailModel GetDetailData(IDictionary<string, JsonData> jsonDic)
    {
        var model = new GachaDetailModel();

        if (jsonDic.ContainsKey("gacha_id"))
        {
            model.gachaId = Convert.ToInt32(jsonDic["gacha_id"].ToString());
        }

        if (jsonDic.ContainsKey("draw_type"))
        {
            model.drawType = (GachaDetailType)Convert.ToInt32(jsonDic["draw_type"].ToString());
        }

        if (jsonDic.ContainsKey("challenge_count"))
        {
            model.challengeCount = Convert.ToInt32(jsonDic["challenge_count"].ToString());
        }

        if (jsonDic.ContainsKey("start_time"))
        {
            model.startTime = jsonDic["start_time"].ToString();
        }

        if (jsonDic.ContainsKey("end_time"))
        {
            model.endTime = jsonDic["end_time"].ToString();
        }

        if (jsonDic.ContainsKey("balloon_text"))
        {
            model.balloonText = jsonDic["balloon_text"].ToString();
        }

        if (jsonDic.ContainsKey("use_point"))
        {
            model.usePoint = Convert.ToInt32(jsonDic["use_point"].ToString());
        }

        if (jsonDic.ContainsKey("reset_flag"))
        {
            model.resetFlg = Convert.ToInt32(jsonDic["reset_flag"].ToString());
        }

        // Each lottery entry must carry all nine fields; special_flag is true only for "1", and
        // rows are added in list order.
        if (jsonDic.ContainsKey("lottery_list"))
        {
            for (var i = 0; i < jsonDic["lottery_list"].Count; i++)
            {
                var rarityModel = new GachaRarityModel();
                rarityModel.id = Convert.ToInt32(jsonDic["lottery_list"][i]["id"].ToString());
                rarityModel.index = Convert.ToInt32(jsonDic["lottery_list"][i]["index"].ToString());
                rarityModel.isSpecial = jsonDic["lottery_list"][i]["special_flag"].ToString() == "1" ? true : false;
                rarityModel.jobId = Convert.ToInt32(jsonDic["lottery_list"][i]["job_id"].ToString());
                rarityModel.rarity01Per = Convert.ToInt32(jsonDic["lottery_list"][i]["rarity01_per"].ToString());
                rarityModel.rarity02Per = Convert.ToInt32(jsonDic["lottery_list"][i]["rarity02_per"].ToString());
                rarityModel.rarity03Per = Convert.ToInt32(jsonDic["lottery_list"][i]["rarity03_per"].ToString());
                rarityModel.rarity04Per = Convert.ToInt32(jsonDic["lottery_list"][i]["rarity04_per"].ToString());
                rarityModel.rarity05Per = Convert.ToInt32(jsonDic["lottery_list"][i]["rarity05_per"].ToString());

                model.rarityList.Add(rarityModel);
            }
        }

        if (jsonDic.ContainsKey("exchange_rate"))
        {
            model.exchangeRate = jsonDic["exchange_rate"].ToSingle();
        }

        if (jsonDic.ContainsKey("confirm_value1"))
        {
            model.confVal1 = Convert.ToInt32(jsonDic["confirm_value1"].ToString());
        }

        if (jsonDic.ContainsKey("confirm_value2"))
        {
            model.confVal2 = Convert.ToInt32(jsonDic["confirm_value2"].ToString());
        }

        // Replaces the empty list created by the field initializer with a new one.
        if (jsonDic.ContainsKey("incentive_list"))
        {
            model.incentive = GetGachaIncentive(jsonDic["incentive_list"]);
        }

        return model;
    }

    public GachaDataModel CloneGachaData(GachaDataModel baseData, bool isTicket)
    {
        var model = new GachaDataModel();

        return model;
    }

    /// <summary>
    /// Maps each element's asset_type_id, asset_id and asset_count in list order; every element
    /// needs all three keys.
    /// </summary>
    public List<GachaIncentive> GetGachaIncentive(JsonData json)
    {
        var list = new List<GachaIncentive>();
        var json_data = json.GetList();
        for (var i = 0; i < json_data.Count; i++)
        {
            var data = new GachaIncentive();
            data.assetType = json_data[i]["asset_type_id"].ToInt32();
            data.assetId = json_data[i]["asset_id"].ToInt32();
            data.assetValue = json_data[i]["asset_count"].ToInt32();
            list.Add(data);
        }

        return list;
    }

    /// <summary>
    /// The rate comes from the caller, not from this JSON, and exchange_rate_flag is true for any
    /// nonzero number. The response must contain draw_assets, add_assets and incentive_assets,
    /// while incentive_message is optional.
    /// </summary>
    public void SetDrawData(float _exchangeRate, JsonData json)
    {
        exchangeRate = _exchangeRate;
        exchangeRateFlg = json["exchange_rate_flag"].ToInt32() == 0 ? false : true;
        SetDrawUnit(json["draw_assets"]);
        SetAddUnit(json["add_assets"]);
        SetIncentiveList(json["incentive_assets"]);
        setIncentiveMessage(json);
    }

    /// <summary>
    /// Clearing first means each call replaces the previous draw's list instead of adding to it.
    /// </summary>
    private void SetDrawUnit(JsonData json)
    {
        drawUnit.Clear();
        var gachaData = json.GetList();
        foreach (var e in gachaData)
        {
            var data = new DrawUnit();
            data.typeId = e["asset_type_id"].ToInt32();
            data.unitId = e["asset_id"].ToInt32();
            data.count = e["asset_count"].ToInt32();

            drawUnit.Add(data);
        }
    }

    /// <summary>
    /// Returns asset ids in draw order with duplicates kept, so drawing the same unit twice yields
    /// its id twice; asset type and count are dropped.
    /// </summary>
    public List<int> GetDrawUnitIdList()
    {
        var idList = new List<int>();
        for (var i = 0; i < drawUnit.Count; i++)
        {
            idList.Add(drawUnit[i].unitId);
        }

        return idList;
    }

    /// <summary>
    /// Same shape as SetDrawUnit, filling addUnit from the add_assets list.
    /// </summary>
    private void SetAddUnit(JsonData json)
    {
        addUnit.Clear();
        var gachaData = json.GetList();
        foreach (var e in gachaData)
        {
            var data = new DrawUnit();
            data.typeId = e["asset_type_id"].ToInt32();
            data.unitId = e["asset_id"].ToInt32();
            data.count = e["asset_count"].ToInt32();

            addUnit.Add(data);
        }
    }

    /// <summary>
    /// Same shape as SetDrawUnit, filling incentiveList from incentive_assets.
    /// </summary>
    private void SetIncentiveList(JsonData json)
    {
        incentiveList.Clear();
        var incentiveData = json.GetList();
        foreach (var e in incentiveData)
        {
            var data = new DrawUnit();
            data.typeId = e["asset_type_id"].ToInt32();
            data.unitId = e["asset_id"].ToInt32();
            data.count = e["asset_count"].ToInt32();

            incentiveList.Add(data);
        }
    }

    private void setIncentiveMessage(JsonData json)
    {
        // Cleared first so a response without incentive_message does not keep the previous draw's
        // text.
        IncentiveMessage = string.Empty;
        if (json.KeyExists("incentive_message"))
        {
            IncentiveMessage = json["incentive_message"].ToString();
        }
    }
}

/// <summary>
/// One reward entry, asset type, asset id and amount, as read by GetGachaIncentive.
/// </summary>
public class GachaIncentive
{
    public int assetType;
    public int assetId;
    public int assetValue;
}

/// <summary>
/// One lottery row of a draw option: five per-rarity integers read from rarity01_per to
/// rarity05_per, plus id, index, job id and a special flag.
/// </summary>
public class GachaRarityModel
{
    public int id;
    public int index;
    public int jobId;
    public bool isSpecial;
    public int rarity01Per;
    public int rarity02Per;
    public int rarity03Per;
    public int rarity04Per;
    public int rarity05Per;
}

/// <summary>
/// One way to draw a gacha, with its draw type, cost, period, lottery rows and incentives, filled
/// by GachaDataBase.GetDetailData.
/// </summary>
public class GachaDetailModel
{
    public int gachaId;
    public GachaDetailType drawType;
    /// <summary>
    /// Not read from JSON; only Clone and GetTicketModel set it.
    /// </summary>
    public bool isTicket;
    public int challengeCount;
    public string startTime;
    public string endTime;
    public string balloonText;
    public int usePoint;
    public int resetFlg;
    public List<GachaRarityModel> rarityList = new List<GachaRarityModel>();
    public float exchangeRate;
    public int confVal1;
    public int confVal2;
    public List<GachaIncentive> incentive = new List<GachaIncentive>();

    /// <summary>
    /// Creates new GachaRarityModel and GachaIncentive objects, so the copy's lists can be edited
    /// without touching this instance; isTicket comes from the argument, not from this instance.
    /// </summary>
    public GachaDetailModel Clone(bool isTicket)
    {
        var model = new GachaDetailModel();
        model.gachaId = gachaId;
        model.drawType = drawType;
        model.isTicket = isTicket;
        model.challengeCount = challengeCount;
        model.startTime = startTime;
        model.endTime = endTime;
        model.balloonText = balloonText;
        model.usePoint = usePoint;
        model.resetFlg = resetFlg;

        for (var i = 0; i < rarityList.Count; i++)
        {
            var data = new GachaRarityModel();
            data.id = rarityList[i].id;
            data.index = rarityList[i].index;
            data.jobId = rarityList[i].jobId;
            data.isSpecial = rarityList[i].isSpecial;
            data.rarity01Per = rarityList[i].rarity01Per;
            data.rarity02Per = rarityList[i].rarity02Per;
            data.rarity03Per = rarityList[i].rarity03Per;
            data.rarity04Per = rarityList[i].rarity04Per;
            data.rarity05Per = rarityList[i].rarity05Per;
            model.rarityList.Add(data);
        }
        model.exchangeRate = exchangeRate;
        model.confVal1 = confVal1;
        model.confVal2 = confVal2;

        for (var j = 0; j < incentive.Count; j++)
        {
            var incentiveModel = new GachaIncentive();
            incentiveModel.assetType = incentive[j].assetType;
            incentiveModel.assetId = incentive[j].assetId;
            incentiveModel.assetValue = incentive[j].assetValue;
            model.incentive.Add(incentiveModel);
        }

        return model;
    }

    /// <summary>
    /// The result carries only gachaId, drawType One and isTicket true; its lists are empty and
    /// every other field keeps its default.
    /// </summary>
    public static GachaDetailModel GetTicketModel(GachaDataModel gacha)
    {
        //ガチャチケットで引くときは１回以外不可能にする。
        return new GachaDetailModel() { gachaId = gacha.id, drawType = GachaDetailType.One, isTicket = true };
    }

    /// <summary>
    /// Returns empty outside the Gacha scene or when gachaId is not in the catalogue; otherwise one
    /// of two fixed labels, chosen by the owning gacha's weaponGachaFlg.
    /// </summary>
    public string GetGachaTypeText()
    {
        if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Gacha) return string.Empty;
        if (!SingletonMonoBehaviour<GachaDataBase>.Instance.gachaData.ContainsKey(gachaId)) return string.Empty;

        return SingletonMonoBehaviour<GachaDataBase>.Instance.gachaData[gachaId].weaponGachaFlg ? "ガチャ" : "スカウト";
    }
}

/// <summary>
/// One gacha as listed by the server; details holds its draw options and campaign its campaign
/// options, both keyed by text.
/// </summary>
public class GachaDataModel
{
    public int id;
    public string gachaName;
    public bool stepFlg;
    public int endFlg;
    public bool weaponGachaFlg;

    public string resetType;
    public string resetMax;
    public string resetWeek;
    public string resetDay;
    public string resetTime;
    public bool isCompensationOnceEnd;
    public bool isCompensationTenthEnd;
    public DateTime compensationOnceResetTime;
    public DateTime compensationTenthResetTime;
    public string URL;

    /// <summary>
    /// Ticket ids in server order; stays empty when ticket_ids is absent.
    /// </summary>
    public List<int> ticketIds = new List<int>();
    public List<PickupDataModel> pickups = new List<PickupDataModel>();
    public Dictionary<string, Dictionary<string, GachaDetailModel>> details = new Dictionary<string, Dictionary<string, GachaDetailModel>>();
    public Dictionary<string, GachaDetailModel> campaign = new Dictionary<string, GachaDetailModel>();

    /// <summary>
    /// ticketIds, details and campaign go into new collections, with new GachaDetailModel objects
    /// whose isTicket is the argument, but pickups gets a new list holding the same PickupDataModel
    /// objects, so editing a pickup through the copy changes the original.
    /// </summary>
    public GachaDataModel Clone(bool isTicket)
    {
        var model = new GachaDataModel();
        model.id = id;
        model.weaponGachaFlg = weaponGachaFlg;
        model.stepFlg = stepFlg;
        model.endFlg = endFlg;
        model.gachaName = gachaName;
        model.resetType = resetType;
        model.resetMax = resetMax;
        model.resetWeek = resetWeek;
        model.resetDay = resetDay;
        model.resetTime = resetTime;
        model.isCompensationOnceEnd = isCompensationOnceEnd;
        model.isCompensationTenthEnd = isCompensationTenthEnd;
        model.compensationOnceResetTime = compensationOnceResetTime;
        model.compensationTenthResetTime = compensationTenthResetTime;
        model.URL = URL;

        var newTicketIds = new List<int>();
        foreach (var id in ticketIds)
        {
            newTicketIds.Add(id);
        }

        model.ticketIds = newTicketIds;

        foreach (var pickup in pickups)
        {
            model.pickups.Add(pickup);
        }

        foreach (var stepKey in details.Keys)
        {
            var newStepUpData = new Dictionary<string, GachaDetailModel>();
            foreach (var detailKey in details[stepKey].Keys)
            {
                newStepUpData.Add(detailKey, details[stepKey][detailKey].Clone(isTicket));
            }

            model.details.Add(stepKey, newStepUpData);
        }

        foreach (var detailKey in campaign.Keys)
        {
            model.campaign.Add(detailKey, campaign[detailKey].Clone(isTicket));
        }

        return model;
    }

    /// <summary>
    /// Returns pickups whose pickup value is above zero, sorted by pickup ascending and then id
    /// ascending: entries (pickup 2, id 4), (1, 9), (1, 3) come back as (1, 3), (1, 9), (2, 4).
    /// </summary>
    public List<PickupDataModel> getPickups()
    {
        var res = pickups.FindAll(x => 0 < x.pickup);

        // PICKUPの情報が無い場合の処理。
        if (res.Count <= 0)
        {
            // With no flagged entry, the highest rarity is found by sorting a copy descending, and
            // every pickup of that rarity is returned ordered by id: rarities 3, 5, 5 with ids 8,
            // 12, 7 give ids 7 and 12.
            res = new List<PickupDataModel>(pickups);
            res.Sort((x, y) => y.rarity - x.rarity);
            res = pickups.FindAll(x => x.rarity == res[0].rarity);
            res.Sort((x, y) => x.id - y.id);
            return res;
        }

        res.Sort((x, y) => y.pickup == x.pickup ? x.id - y.id : x.pickup - y.pickup);
        return res;
    }

    /// <summary>
    /// Pickups with ad_banner above zero get a per-pickup text image whose folder and prefix depend
    /// on weaponGachaFlg, with the id zero-padded to four digits, so unit pickup 12 gives
    /// /Image/GachaUnitText/gu0012_tex. Otherwise the path depends only on this gacha.
    /// </summary>
    public string getPickupTexPath(PickupDataModel pickup)
    {
        var isADBanner = pickup.ad_banner > 0;
        if (isADBanner)
        {
            var format = weaponGachaFlg ? "/Image/GachaWeaponText/gw{0:D4}_tex" : "/Image/GachaUnitText/gu{0:D4}_tex";
            return string.Format(format, pickup.id);
        }

        string path;
        if (stepFlg)
        {
            // Step-up images cycle through three: the user's challenge count for this gacha's step
            // draw type is taken modulo 3 and shifted to 1-3, so count 4 gives suffix 0002 and no
            // user record gives 0001.
            var stepupDrawType = GetStepupDrawType();
            var userGacha = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData(id, stepupDrawType);
            var count = userGacha == null ? 0 : userGacha.challengeCount;
            count %= 3;
            path = string.Format("/Image/Gachabase/Step/gx{0:D4}_{1:D4}_tex", id, count + 1);
        }
        else
        {
            path = string.Format("/Image/Gachabase/gx{0:D4}_tex", id);
        }

        return path;
    }

    /// <summary>
    /// Returns -1 for non-step gachas; otherwise Step2 as an int when details has an outer key "2",
    /// and Step4 when it does not.
    /// </summary>
    public int GetStepupDrawType()
    {
        if (!stepFlg) return -1;

        var drawType = details.ContainsKey("2") ? GachaDetailType.Step2 : GachaDetailType.Step4;
        return (int)drawType;
    }
}

/// <summary>
/// One asset from a draw response: type id, asset id and count.
/// </summary>
public class DrawUnit
{
    public int typeId;
    public int unitId;
    public int count;
}

/// <summary>
/// One pickup entry as read by setPickup; rarity comes from the enclosing key, and ad_banner above
/// zero selects a banner text image.
/// </summary>
public class PickupDataModel
{
    public int id;
    public int rarity;
    public int pickup;
    public int ad_banner;
    public string movieUrl;
}

/// <summary>
/// Button texts live in reactive properties created in the constructor, so views can subscribe
/// before any data arrives.
/// </summary>
public class GachaTopDataModel
{
    public StringReactiveProperty itemShopButtonText;
    public StringReactiveProperty tearsExchangeButtonText;
    public StringReactiveProperty jemButtonText;

    public GachaTopDataModel()
    {
        itemShopButtonText = new StringReactiveProperty();
        tearsExchangeButtonText = new StringReactiveProperty();
        jemButtonText = new StringReactiveProperty();
    }

    /// <summary>
    /// Only keys present in the JSON are written; a missing key keeps the previous text.
    /// </summary>
    public void SetData(JsonData json)
    {
        if (json.KeyExists("shop_comment"))
        {
            itemShopButtonText.Value = json["shop_comment"].ToString();
        }

        if (json.KeyExists("tears_comment"))
        {
            tearsExchangeButtonText.Value = json["tears_comment"].ToString();
        }

        if (json.KeyExists("jem_comment"))
        {
            jemButtonText.Value = json["jem_comment"].ToString();
        }
    }
}
