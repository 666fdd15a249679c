/*
 * Keeps the guild raid dimension list and answers whether the raid is open and whether a
 * notification balloon should show. SetDimensionData replaces the data and resets the footer
 * balloon cache. IsOpenGuildRaid needs loaded data and the Config server flag. IsFooterBalloon
 * computes its answer once and returns the cached value until the next SetDimensionData, while
 * IsGuildRaidBalloon recomputes on every call. Both look for a dimension with a receivable reward
 * and for a quest whose unlock type is PRODUCT, iterating the dictionary held by GameDataManager's
 * guildRaidData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// ギルドレイド設定データ
/// </summary>
public class GuildRaidDataController : MonoBehaviour
{
    /// <summary>
    /// Keyed by dimension_id; replaced with a new dictionary, not cleared, on each SetDimensionData
    /// call.
    /// </summary>
    public Dictionary<int, DimensionData> dimensionData = new Dictionary<int, DimensionData>();
    /// <summary>
    /// Takes the id of the first array element; it keeps its previous value when the input is null,
    /// not an array, or empty.
    /// </summary>
    public int dimensionId;

    Config ConfigInstance;
    /// <summary>
    /// Set once IsFooterBalloon has run its checks; cleared by SetDimensionData so that the next
    /// call checks again.
    /// </summary>
    private bool isCheckBalloon = false;
    /// <summary>
    /// Cached footer result, returned by IsFooterBalloon until the next SetDimensionData.
    /// </summary>
    private bool isPrevBalloon = false;

	/// <summary>
	/// 設定
	/// </summary>
	/// <param name="json"></param>
    public void SetDimensionData(JsonData json)
    {
        // The reset runs before the input check, so even null or non-array input empties the data
        // and clears the balloon cache.
        dimensionData = new Dictionary<int, DimensionData>();
        // Config is captured only here, so before the first SetDimensionData call IsOpenGuildRaid
        // sees a null ConfigInstance and returns false.
        ConfigInstance = Singleton<Config>.Instance;
        isCheckBalloon = false;
        isPrevBalloon = false;
#region INIT
        if (json == null || !json.IsArray)
        {
            return;
        }
#endregion
        lock (dimensionData)
        {
            for (var i = 0; i < json.Count; i++)
            {
                var ddata = new DimensionData();
                ddata.Set(json[i]);
                // Add throws on a repeated dimension_id, leaving the dimensions read so far in
                // place.
                dimensionData.Add(ddata.dimension_id, ddata);
#region INIT
                if (i == 0)
                {
                    dimensionId = ddata.dimension_id;
                }
#endregion
            }
        }
    }

	/// <summary>
	/// 解放済み
	/// </summary>
	/// <returns>boolean</returns>
    public bool IsOpenGuildRaid()
    {
        // Example: three dimensions loaded but dimension_open_flag false gives false; all three
        // conditions must pass to return true.
        if ((dimensionData.Count == 0) || (ConfigInstance == null) || (!ConfigInstance.serverConfig.dimension_open_flag))
        {
            return false;
        }
        return true;
    }

	/// <summary>
	/// フッターバルーン
	/// </summary>
	/// <returns>boolean</returns>
    public bool IsFooterBalloon()
    {
        // After the first call, both checks are skipped and the cached value is returned, even if
        // reward or quest state has changed since.
        if(isCheckBalloon == false)
        {
            isCheckBalloon = true;
            if(dimensionData != null && IsOpenGuildRaid())
            {

                foreach (KeyValuePair<int, DimensionData> pair in Singleton<GameDataManager>.Instance.guildRaidData.dimensionData)
                {
                    // The first dimension with a receivable reward ends the search and caches
                    // true.
                    if (Singleton<GameDataManager>.Instance.userGuildRaidRewardData.GetReceivePossibleFlag(pair.Value.dimension_id))
                    {
                        isPrevBalloon = true;
                        return true;
                    }
                }
            }
            //クエストチェック
            if (CacheManager.DimensionQuestMasterData != null && Singleton<GameDataManager>.Instance.userGuildRaidQuestData != null && Singleton<GameDataManager>.Instance.userGuildData != null && Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0)
            {
                foreach (var guildRaidQuestDictionary in CacheManager.DimensionQuestMasterData)
                {
                    foreach (var guildRaidQuest in guildRaidQuestDictionary.Value)
                    {

                        // The guild's user_num is passed with each quest's dimension and id; the
                        // first PRODUCT result caches true and returns.
                        if(Singleton<GameDataManager>.Instance.userGuildRaidQuestData.CheckUnlockType(guildRaidQuest.Value.dimension_id, guildRaidQuest.Value.id, Singleton<GameDataManager>.Instance.userGuildData.Data.user_num) == UserGuildRaidQuestDataController.UnLockType.PRODUCT)
                        {
                            isPrevBalloon = true;
                            return true;
                        }

                    }
                }
            }
        }
        // When neither check finds a match, this is false, since SetDimensionData reset it.
        return isPrevBalloon;
    }

    /// <summary>
    /// ギルドレイドバルーン
    /// </summary>
    /// <returns>boolean</returns>
    public bool IsGuildRaidBalloon()
    {
        // Unlike the footer check, a closed raid returns false here before either check, and no
        // result is cached.
        if (!IsOpenGuildRaid())
        {
            return false;
        }
        if (dimensionData != null)
        {

            foreach (KeyValuePair<int, DimensionData> pair in Singleton<GameDataManager>.Instance.guildRaidData.dimensionData)
            {
                if (Singleton<GameDataManager>.Instance.userGuildRaidRewardData.GetReceivePossibleFlag(pair.Value.dimension_id))
                {
                    return true;
                }
            }
        }
        //クエストチェック
        if (CacheManager.DimensionQuestMasterData != null && Singleton<GameDataManager>.Instance.userGuildRaidQuestData != null && Singleton<GameDataManager>.Instance.userGuildData != null && Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0)
        {
            foreach (var guildRaidQuestDictionary in CacheManager.DimensionQuestMasterData)
            {
                foreach (var guildRaidQuest in guildRaidQuestDictionary.Value)
                {
                    // Same quest test as the footer check; the first PRODUCT match returns true.
                    if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.CheckUnlockType(guildRaidQuest.Value.dimension_id, guildRaidQuest.Value.id, Singleton<GameDataManager>.Instance.userGuildData.Data.user_num) == UserGuildRaidQuestDataController.UnLockType.PRODUCT)
                    {
                        return true;
                    }

                }
            }
        }
        return false;
    }
}
