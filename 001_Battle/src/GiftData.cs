/*
 * Maps one present-box JSON entry onto read-only properties. These are the box id, message, asset
 * type, id and count, reason and status codes, order number, unit level and break limit, and an
 * optional expiry. Each numeric field is parsed from its value's text with Convert.ToInt32, so
 * numbers sent as strings are accepted.
 */
using System;
using LitJson;

public class GiftData : BaseGameData
{
    public string presentId { get; private set; }
    public string message { get; private set; }
    public ASSET_TYPE type { get; private set; }
    public int id { get; private set; }
    public int num { get; private set; }
    public int reasonCode { get; private set; }
    public int statusCode { get; private set; }
    public string orderNumber { get; private set; }
    public int unitLv { get; private set; }
    public int unitBreakLimit { get; private set; }
    public string expireTime { get; private set; }

    public void Set(JsonData json)
    {
        presentId = json["present_box_id"].ToString();
        message = json["message"].ToString();
        // The parsed integer is cast to ASSET_TYPE, and a C# enum cast keeps any integer, whether
        // or not it names a member.
        type = (ASSET_TYPE)Convert.ToInt32(json["asset_type_id"].ToString());
        id = Convert.ToInt32(json["asset_id"].ToString());
        num = Convert.ToInt32(json["asset_count"].ToString());
        reasonCode = Convert.ToInt32(json["reason_code"].ToString());
        statusCode = Convert.ToInt32(json["status_code"].ToString());
        orderNumber = json["order_number"].ToString();
        unitLv = Convert.ToInt32(json["unit_param_level"].ToString());
        unitBreakLimit = Convert.ToInt32(json["unit_param_break_limit"].ToString());
        // expire_time is the only optional key here; when it is absent, expireTime is string.Empty
        // rather than null.
        expireTime = json.KeyExists("expire_time") ? json["expire_time"].ToString() : string.Empty;
    }
}
