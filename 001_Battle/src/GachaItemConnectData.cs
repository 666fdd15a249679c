/*
 * Fetches the reward table for event or guild treasure chests from the server and keeps the
 * response's "data" node in GachaItemJsonData for callers to read once the success callback runs.
 * Both load coroutines write that one shared field, so a later load replaces what an earlier one
 * stored. The small classes below each copy named integer keys out of one JsonData entry into
 * public fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class GachaItemConnectData : Singleton<GachaItemConnectData>
{
    /// <summary>
    /// Relative endpoints; each is appended to GetServerProgramPath() to build the full request
    /// address.
    /// </summary>
    private const string url = "api/event/treasure/battle";
    private const string guildTreasureUrl = "api/guild/treasure/battle";

    /// <summary>
    /// Holds the "data" node of the last successful load; during a load, and after a failed one, it
    /// is an empty JsonData rather than older results.
    /// </summary>
    public JsonData GachaItemJsonData;

    /// <summary>
    /// 宝箱に排出される報酬の情報を取得.
    /// </summary>
    public IEnumerator Load(Dictionary<string, string> QueryParams, System.Action action ,System.Action errAction )
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        // Reset before the request so callers never read the previous load's rewards while this
        // one runs.
        GachaItemJsonData = null;
        //ガチャのデータを格納しておくオブジェクト
        GachaItemJsonData = new JsonData();

        //取得完了までスルー
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + url, QueryParams, true, true, null, true))
        {
            // Polls once per physics step; nothing here advances unless the coroutine is iterated,
            // for example by StartCoroutine.
            while (!res.IsDone)
            {
                yield return new WaitForFixedUpdate();
            }

            // The field is set before the success callback, so the callback can read
            // GachaItemJsonData directly; the loading window is removed only after either callback
            // returns.
            if ( res.Error == null )
            {
                GachaItemJsonData = res.JsonData["data"];
                action.Invoke();
            }
            else
            {
                errAction.Invoke();
            }

            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }
    }

    /// <summary>
    /// ギルド宝箱に排出される報酬の情報を取得.
    /// </summary>
    public IEnumerator LoadGuildTreasure(Dictionary<string, string> QueryParams, System.Action action, System.Action errAction)
    {
        // Same flow as Load, against the guild treasure endpoint and into the same field.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        GachaItemJsonData = null;
        //ガチャのデータを格納しておくオブジェクト
        GachaItemJsonData = new JsonData();

        //取得完了までスルー
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildTreasureUrl, QueryParams, true, true, null, true))
        {
            while (!res.IsDone)
            {
                yield return new WaitForFixedUpdate();
            }

            if (res.Error == null)
            {
                GachaItemJsonData = res.JsonData["data"];
                action.Invoke();
            }
            else
            {
                errAction.Invoke();
            }

            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }
    }
}

public class TreasureBattleGachaItemData
{
    public int skillid;
    public int hit;
    public int enemy_id;
    public int event_item_id;
    public int drop_point;

    /// <summary>
    /// Reads all five keys from a single entry; the caller picks which entry to pass.
    /// </summary>
    public void Set(JsonData json)
    {
        skillid = json["skillid"].ToInt32();
        hit = json["hit"].ToInt32();
        enemy_id = json["enemy_id"].ToInt32();
        event_item_id = json["event_item_id"].ToInt32();
        drop_point = json["drop_point"].ToInt32();
    }
}
public class AddEventPointData
{
    public int event_item_id;
    public int count;

    public void Set(JsonData json)
    {
        event_item_id = json["event_item_id"].ToInt32();
        count = json["count"].ToInt32();
    }
}

public class DrawAssetsData
{
    public int asset_type_id;
    public int asset_id;
    public int asset_count;
    public int box_type;

    /// <summary>
    /// Carries the same three asset keys as AddAssetsData plus box_type.
    /// </summary>
    public void Set(JsonData json)
    {
        asset_type_id = json["asset_type_id"].ToInt32();
        asset_id = json["asset_id"].ToInt32();
        asset_count = json["asset_count"].ToInt32();
        box_type = json["box_type"].ToInt32();
    }
}
public class AddAssetsData
{
    public int asset_type_id;
    public int asset_id;
    public int asset_count;

    public void Set(JsonData json)
    {
        asset_type_id = json["asset_type_id"].ToInt32();
        asset_id = json["asset_id"].ToInt32();
        asset_count = json["asset_count"].ToInt32();
    }
}
