/*
 * Keeps a guild's per-quest clear status for each raid category in two nested maps, QuarterData
 * from SetData and SeasonData from SetSeasonData, both keyed raid id, then quest id, then status.
 * CheckUnlockType combines those maps with the guild's released-quest list, the cached quest
 * master data and the raid's production list to put one quest into an UnLockType.
 * RequiredConditions and RequiredConditionsAll walk the same branches to build colored condition
 * lines for display. Each of the three rebuilds a hard_flag to floor index of the raid's master
 * quests on every call. Awake must run before either setter or check, because it creates both maps
 * and caches the singletons.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Both maps are replaced wholesale by their setters and only read by the three query methods, so
/// their statuses always reflect the most recent server payload.
/// </summary>
public class UserGuildRaidQuestDataController : SuperDataController {

    /// <summary>
    /// Filled by SetData: raid (dimension category) id to quest id to status; a status above 0 is
    /// counted as a clear, and a bare key also drives the OPEN shortcut in CheckUnlockType.
    /// </summary>
    public Dictionary<int, Dictionary<int, UserGuildRaidQuestData>> QuarterData;
    /// <summary>
    /// Filled by SetSeasonData with the same layout; the checks consult it first and fall back to
    /// QuarterData when no season clear is recorded.
    /// </summary>
    public Dictionary<int, Dictionary<int, UserGuildRaidQuestData>> SeasonData;

    /// <summary>
    /// Cached in Awake and read for the guild data, its released-quest lists and the raid
    /// production lists.
    /// </summary>
    GameDataManager gameDataManager;
    /// <summary>
    /// Cached in Awake; CheckUnlockType returns NONE while this is null, though the server flag
    /// itself is read through Singleton&lt;Config&gt;.Instance.
    /// </summary>
    Config configInstance;

    /// <summary>
    /// Results of CheckUnlockType: CLOSE without a guild, NONE for an unknown quest or missing
    /// Config, EMPTY_POINT when the quest is not in the guild's release list, NOT_CLEAR when a
    /// floor gate fails, PRODUCT when gates pass but the quest is not in the production list, OPEN
    /// otherwise.
    /// </summary>
    public enum UnLockType
    {
        CLOSE,
        EMPTY_POINT,
        NOT_CLEAR,
        OPEN,
        PRODUCT,
        NONE
    }
    
    /// <summary>
    /// Both maps must exist before SetData, SetSeasonData or any check runs, since none of them
    /// null-check the maps.
    /// </summary>
    void Awake()
    {
        QuarterData = new Dictionary<int, Dictionary<int, UserGuildRaidQuestData>>();
        SeasonData = new Dictionary<int, Dictionary<int, UserGuildRaidQuestData>>();
        gameDataManager = Singleton<GameDataManager>.Instance;
        configInstance = Singleton<Config>.Instance;
    }

    /// <summary>
    /// Expects an object of category-id keys, each holding an object of quest-id keys with integer
    /// statuses; {"5":{"12":1,"13":0}} gives QuarterData[5] = {12: status 1, 13: status 0}.
    /// </summary>
    public override void SetData(JsonData json)
    {
        // Clearing before the IsObject test means a non-object payload leaves QuarterData empty
        // rather than keeping the previous contents.
        QuarterData.Clear();
        if (!json.IsObject)
        {
            return;
        }

        lock (QuarterData)
        {
            // Keys are parsed with Convert.ToInt32, so a non-numeric key throws FormatException,
            // and two keys that parse to the same number (such as "5" and "05") make
            // Dictionary.Add throw ArgumentException.
            foreach(KeyValuePair<string, JsonData> kvp1 in json.GetDictionary())
            {
                foreach(KeyValuePair<string, JsonData> kvp2 in kvp1.Value.GetDictionary())
                {
                    // The category id is reparsed for every inner entry but stays the same for the
                    // whole inner loop.
                    int dimensionCategoryId = System.Convert.ToInt32(kvp1.Key.ToString());
                    int dimensionQuestId = System.Convert.ToInt32(kvp2.Key.ToString());
                    int status = System.Convert.ToInt32(kvp2.Value.ToString());
                    UserGuildRaidQuestData data = new UserGuildRaidQuestData();
                    data.SetJson(status);
                    // The first quest seen for a category creates its inner map; later quests of
                    // that category are added into it.
                    if (QuarterData.ContainsKey(dimensionCategoryId))
                    {
                        QuarterData[dimensionCategoryId].Add(dimensionQuestId, data);
                    }
                    else
                    {
                        Dictionary<int, UserGuildRaidQuestData> dataDictionary = new Dictionary<int, UserGuildRaidQuestData>();
                        dataDictionary.Add(dimensionQuestId, data);
                        QuarterData.Add(dimensionCategoryId, dataDictionary);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same payload shape and parsing rules as SetData, but fills SeasonData; it is a separate
    /// entry point, so callers must invoke it themselves with the season payload.
    /// </summary>
    public void SetSeasonData(JsonData json)
    {
        // As in SetData, the map is emptied even when the payload turns out not to be an object.
        SeasonData.Clear();
        if(!json.IsObject)
        {
            return;
        }

        lock(SeasonData)
        {
            foreach (KeyValuePair<string, JsonData> kvp1 in json.GetDictionary())
            {
                foreach (KeyValuePair<string, JsonData> kvp2 in kvp1.Value.GetDictionary())
                {
                    int dimensionCategoryId = System.Convert.ToInt32(kvp1.Key.ToString());
                    int dimensionQuestId = System.Convert.ToInt32(kvp2.Key.ToString());
                    int status = System.Convert.ToInt32(kvp2.Value.ToString());
                    UserGuildRaidQuestData data = new UserGuildRaidQuestData();
                    data.SetJson(status);
                    if (SeasonData.ContainsKey(dimensionCategoryId))
                    {
                        SeasonData[dimensionCategoryId].Add(dimensionQuestId, data);
                    }
                    else
                    {
                        Dictionary<int, UserGuildRaidQuestData> dataDictionary = new Dictionary<int, UserGuildRaidQuestData>();
                        dataDictionary.Add(dimensionQuestId, data);
                        SeasonData.Add(dimensionCategoryId, dataDictionary);
                    }
                }
            }
        }
    }

    /// <summary>
    /// guild_member_num does not take part in the result. Every early return happens before any
    /// master lookup that could throw, except those reached after the master-data guard, which
    /// assume the quest's floor layout is complete.
    /// </summary>
    public UnLockType CheckUnlockType(int raid_id, int quest_id, int guild_member_num)
    {
        // A missing guild, or one whose id is 0, is reported as CLOSE before any master or status
        // data is read.
        if (gameDataManager.userGuildData == null || gameDataManager.userGuildData.Data.id == 0)
        {
            return UnLockType.CLOSE;
        }
        // Master data is keyed by the string form of the ids, so raid 5 and quest 12 are looked up
        // as "5" and "12"; a miss on either returns NONE.
        if (!CacheManager.DimensionQuestMasterData.ContainsKey(raid_id.ToString()) || !CacheManager.DimensionQuestMasterData[raid_id.ToString()].ContainsKey(quest_id.ToString()) || configInstance == null)
        {
            return UnLockType.NONE;
        }
        DimensionQuestDataModel quest_data = CacheManager.DimensionQuestMasterData[raid_id.ToString()][quest_id.ToString()];

        // A quest with any QuarterData entry, even status 0, that also appears in the guild's
        // release list for this raid is OPEN without checking floors.
        if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(quest_id) && gameDataManager.userGuildData.Data.guild_quest_release.ContainsKey(raid_id) && gameDataManager.userGuildData.Data.guild_quest_release[raid_id].Contains(quest_id))
        {
            return UnLockType.OPEN;
        }
        else
        {
            // Only the hard-mode gate below can clear this; the previous-floor checks then turn a
            // false value into NOT_CLEAR.
            bool plevUnlock = true;
            // Regroups the raid's master quests by hard_flag, then floor. Entries {id 101, hard 0,
            // floor 1}, {id 102, hard 0, floor 2} and {id 201, hard 1, floor 1} give {0:{1:101,
            // 2:102}, 1:{1:201}}; two quests sharing a hard_flag and floor make Add throw
            // ArgumentException.
            Dictionary<int, Dictionary<int, DimensionQuestDataModel>> dimension_data = new Dictionary<int, Dictionary<int, DimensionQuestDataModel>>();
            foreach (KeyValuePair<string, DimensionQuestDataModel> kvp in CacheManager.DimensionQuestMasterData[raid_id.ToString()])
            {
                if (dimension_data.ContainsKey(kvp.Value.hard_flag))
                {
                    dimension_data[kvp.Value.hard_flag].Add(kvp.Value.floor, kvp.Value);
                }
                else
                {
                    Dictionary<int, DimensionQuestDataModel> singleData = new Dictionary<int, DimensionQuestDataModel>();
                    singleData.Add(kvp.Value.floor, kvp.Value);
                    dimension_data.Add(kvp.Value.hard_flag, singleData);
                }
            }

            // The quest must be in the guild's release list for this raid, found through its
            // hard_flag and floor slot; otherwise the method falls through to EMPTY_POINT at the
            // end.
            if (gameDataManager.userGuildData.Data.guild_quest_release.ContainsKey(raid_id) && gameDataManager.userGuildData.Data.guild_quest_release[raid_id].Contains(dimension_data[quest_data.hard_flag][quest_data.floor].id))
            {
                // With the server flag on, a hard quest (hard_flag 1) is gated by the normal quest
                // (hard_flag 0) on the same floor. That floor must exist in dimension_data[0], or
                // the indexer throws KeyNotFoundException.
                if (quest_data.hard_flag == 1 && dimension_data.ContainsKey(0) && Singleton<Config>.Instance.serverConfig.dimension_hard_release_flag)
                {
                    // A season clear of the normal counterpart counts, but if that counterpart
                    // names an unlock_floor, the normal quest on that floor also needs a quarter
                    // clear.
                    if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && SeasonData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                    {
                        if (dimension_data[0][quest_data.floor].unlock_floor != 0)
                        {
                            // For a normal counterpart with unlock_floor 2, this reads
                            // QuarterData[raid_id][dimension_data[0][2].id] and needs a status
                            // above 0.
                            if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id) && QuarterData[raid_id][dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id].status > 0)
                            {
                                // Floor 1 has no previous floor to test, so the result is settled
                                // here: OPEN when the quest is in the raid's production list,
                                // PRODUCT otherwise. guildRaidData.dimensionData must contain
                                // raid_id.
                                if (quest_data.floor == 1)
                                {
                                    if (gameDataManager.guildRaidData.dimensionData[raid_id].quest_production_list.Contains(quest_id))
                                    {
                                        return UnLockType.OPEN;
                                    }
                                    return UnLockType.PRODUCT;
                                }
                                plevUnlock = true;
                            }
                            else
                            {
                                plevUnlock = false;
                            }
                        }
                        else
                        {
                            if (quest_data.floor == 1)
                            {
                                if (gameDataManager.guildRaidData.dimensionData[raid_id].quest_production_list.Contains(quest_id))
                                {
                                    return UnLockType.OPEN;
                                }
                                return UnLockType.PRODUCT;
                            }
                            plevUnlock = true;
                        }
                    }
                    else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && QuarterData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                    {
                        if (quest_data.floor == 1)
                        {
                            if (gameDataManager.guildRaidData.dimensionData[raid_id].quest_production_list.Contains(quest_id))
                            {
                                return UnLockType.OPEN;
                            }
                            return UnLockType.PRODUCT;
                        }
                        plevUnlock = true;
                    }
                    else
                    {
                        // Failing the hard gate does not return at once; the previous-floor checks
                        // below turn it into NOT_CLEAR.
                        plevUnlock = false;
                    }
                }
                // Looks one floor down in the same difficulty; a floor-3 normal quest checks
                // dimension_data[0][2].
                if (dimension_data.ContainsKey(quest_data.hard_flag) && dimension_data[quest_data.hard_flag].ContainsKey(quest_data.floor - 1))
                {
                    if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && SeasonData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                    {
                        // On a season clear of floor N-1 with unlock_floor 0, the result comes
                        // from plevUnlock and the production list.
                        if (quest_data.unlock_floor != 0)
                        {
                            // With unlock_floor 1, the quest at dimension_data[hard_flag][1] needs
                            // a quarter status above 0 as well as the season clear of the floor
                            // below.
                            if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id].status > 0)
                            {
                                if (plevUnlock)
                                {
                                    if(gameDataManager.guildRaidData.dimensionData[raid_id].quest_production_list.Contains(quest_id))
                                    {
                                        return UnLockType.OPEN;
                                    }
                                    return UnLockType.PRODUCT;
                                }
                                return UnLockType.NOT_CLEAR;
                            }
                            else
                            {
                                return UnLockType.NOT_CLEAR;
                            }
                        }
                        else
                        {
                            if (!plevUnlock)
                            {
                                return UnLockType.NOT_CLEAR;
                            }
                            if (gameDataManager.guildRaidData.dimensionData[raid_id].quest_production_list.Contains(quest_id))
                            {
                                return UnLockType.OPEN;
                            }
                            return UnLockType.PRODUCT;
                        }
                    }
                    else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                    {
                        if (plevUnlock)
                        {
                            if (gameDataManager.guildRaidData.dimensionData[raid_id].quest_production_list.Contains(quest_id))
                            {
                                return UnLockType.OPEN;
                            }
                            return UnLockType.PRODUCT;
                        }
                        return UnLockType.NOT_CLEAR;
                    }
                    else
                    {
                        return UnLockType.NOT_CLEAR;
                    }
                }
                else if (quest_data.floor == 1 && plevUnlock)
                {
                    if (gameDataManager.guildRaidData.dimensionData[raid_id].quest_production_list.Contains(quest_id))
                    {
                        return UnLockType.OPEN;
                    }
                    return UnLockType.PRODUCT;
                }
                // Reached for a floor above 1 whose lower floor is missing from the index, or for
                // floor 1 after a failed hard gate.
                return UnLockType.NOT_CLEAR;
            }
            // The quest is not in the guild's release list for this raid, or the raid has no
            // release list at all.
            return UnLockType.EMPTY_POINT;
        }
    }

    /// <summary>
    /// Builds newline-joined rich-text condition lines. It returns an empty string wherever the
    /// branches mirrored from CheckUnlockType would reach OPEN or PRODUCT, and a fixed message when
    /// there is no guild. Unlike CheckUnlockType it has no master-data guard, so an unknown raid or
    /// quest throws KeyNotFoundException.
    /// </summary>
    public string RequiredConditions(int raid_id, int quest_id)
    {
        if (gameDataManager.userGuildData == null || gameDataManager.userGuildData.Data.id == 0)
        {
            return "ユニオン未加入";
        }
        List<string> conditonList = new List<string>();
        DimensionQuestDataModel quest_data = CacheManager.DimensionQuestMasterData[raid_id.ToString()][quest_id.ToString()];
        bool plevUnlock = true;

        // The same OPEN shortcut as in CheckUnlockType yields an empty string, meaning nothing is
        // left to show.
        if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(quest_id) && gameDataManager.userGuildData.Data.guild_quest_release.ContainsKey(raid_id) && gameDataManager.userGuildData.Data.guild_quest_release[raid_id].Contains(quest_id))
        {
            return string.Empty;
        }
        else
        {
            Dictionary<int, Dictionary<int, DimensionQuestDataModel>> dimension_data = new Dictionary<int, Dictionary<int, DimensionQuestDataModel>>();
            foreach (KeyValuePair<string, DimensionQuestDataModel> kvp in CacheManager.DimensionQuestMasterData[raid_id.ToString()])
            {
                if (dimension_data.ContainsKey(kvp.Value.hard_flag))
                {
                    dimension_data[kvp.Value.hard_flag].Add(kvp.Value.floor, kvp.Value);
                }
                else
                {
                    Dictionary<int, DimensionQuestDataModel> singleData = new Dictionary<int, DimensionQuestDataModel>();
                    singleData.Add(kvp.Value.floor, kvp.Value);
                    dimension_data.Add(kvp.Value.hard_flag, singleData);
                }
            }

            // Released quests tint the point line green (#00ff3c); the else branch builds the same
            // text tinted #ff3c00.
            if (gameDataManager.userGuildData.Data.guild_quest_release.ContainsKey(raid_id) && gameDataManager.userGuildData.Data.guild_quest_release[raid_id].Contains(dimension_data[quest_data.hard_flag][quest_data.floor].id))
            {
                // The text joins the name of the raid category's unlock item with unlock_point;
                // the guild-member alternative is appended only when unlock_member is non-zero.
                string plev = "・<color=#00ff3c>" + CacheManager.DimensionKeyMasterData[CacheManager.DimensionCategoryMasterData[raid_id.ToString()].unlockitem_id.ToString()].name + quest_data.unlock_point.ToString() + "達成</color>";
                if(quest_data.unlock_member != 0)
                {
                    plev += "<color=#00ff3c>またはユニオンメンバー" + quest_data.unlock_member.ToString() + "人達成</color>";
                }
                // The point line is listed only for a non-zero unlock_point, so a quest with
                // unlock_member set but unlock_point 0 shows no point line.
                if(quest_data.unlock_point != 0)
                {
                    conditonList.Add(plev);
                }

                // Mirrors the hard-mode gate of CheckUnlockType. A satisfied condition adds a
                // green line naming the gating normal quest; a failed one adds a red line and
                // clears plevUnlock.
                if (quest_data.hard_flag == 1 && dimension_data.ContainsKey(0) && Singleton<Config>.Instance.serverConfig.dimension_hard_release_flag)
                {
                    if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && SeasonData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                    {
                        if (dimension_data[0][quest_data.floor].unlock_floor != 0)
                        {
                            if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id) && QuarterData[raid_id][dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id].status > 0)
                            {
                                // Here CheckUnlockType would return OPEN or PRODUCT, so the empty
                                // string is returned without consulting the production list.
                                if(quest_data.floor == 1)
                                {
                                    return string.Empty;
                                }
                                // The listed quest is the normal quest on the counterpart's
                                // unlock_floor, not the counterpart itself.
                                conditonList.Add("・<color=#00ff3c>" + dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].name + "をクリア</color>");
                            }
                            else
                            {
                                plevUnlock = false;
                                conditonList.Add("・<color=#ff3c00>" + dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].name + "をクリア</color>");
                            }
                        }
                        else
                        {
                            if (quest_data.floor == 1)
                            {
                                return string.Empty;
                            }
                            conditonList.Add("・<color=#00ff3c>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                        }
                    }
                    else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && QuarterData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                    {
                        if (quest_data.floor == 1)
                        {
                            return string.Empty;
                        }
                        conditonList.Add("・<color=#00ff3c>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                    }
                    else
                    {
                        plevUnlock = false;
                        conditonList.Add("・<color=#ff3c00>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                    }
                }

                // For the previous-floor check, an empty string comes back only when that floor is
                // satisfied and the hard gate did not fail; otherwise the relevant quest is added
                // green or red.
                if (dimension_data.ContainsKey(quest_data.hard_flag) && dimension_data[quest_data.hard_flag].ContainsKey(quest_data.floor - 1))
                {
                    if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && SeasonData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                    {
                        if (quest_data.unlock_floor != 0)
                        {
                            if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id].status > 0)
                            {
                                if (plevUnlock)
                                {
                                    return string.Empty;
                                }
                                // Reached only when the hard gate failed; this line is green
                                // because its own condition is met, and the red hard-mode line
                                // added earlier is the one still unmet.
                                conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.unlock_floor].name + "をクリア</color>");
                            }
                            else
                            {
                                // Red when the unlock_floor quest lacks a quarter clear; the
                                // season-cleared floor below is not listed in that case.
                                conditonList.Add("・<color=#ff3c00>" + dimension_data[quest_data.hard_flag][quest_data.unlock_floor].name + "をクリア</color>");
                            }
                        }
                        else
                        {
                            if (plevUnlock)
                            {
                                return string.Empty;
                            }
                            conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                        }
                    }
                    else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                    {
                        if (plevUnlock)
                        {
                            return string.Empty;
                        }
                        conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                    }
                    else
                    {
                        conditonList.Add("・<color=#ff3c00>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                    }
                }
            }
            else
            {
                string plev = "・<color=#ff3c00>" + CacheManager.DimensionKeyMasterData[CacheManager.DimensionCategoryMasterData[raid_id.ToString()].unlockitem_id.ToString()].name + quest_data.unlock_point.ToString() + "達成</color>";
                if (quest_data.unlock_member != 0)
                {
                    plev += "<color=#ff3c00>またはユニオンメンバー" + quest_data.unlock_member.ToString() + "人達成</color>";
                }
                if (quest_data.unlock_point != 0)
                {
                    conditonList.Add(plev);
                }


                // Without a release, the hard-gate lines are all collected and nothing returns
                // early, because the unreleased quest stays locked anyway.
                if (quest_data.hard_flag == 1 && dimension_data.ContainsKey(0) && Singleton<Config>.Instance.serverConfig.dimension_hard_release_flag)
                {
                    if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && SeasonData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                    {
                        if (dimension_data[0][quest_data.floor].unlock_floor != 0)
                        {
                            if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id) && QuarterData[raid_id][dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id].status > 0)
                            {
                                conditonList.Add("・<color=#00ff3c>" + dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].name + "をクリア</color>");
                            }
                            else
                            {
                                conditonList.Add("・<color=#ff3c00>" + dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].name + "をクリア</color>");
                            }
                        }
                        else
                        {
                            conditonList.Add("・<color=#00ff3c>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                        }
                    }
                    else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && QuarterData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                    {
                        conditonList.Add("・<color=#00ff3c>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                    }
                    else
                    {
                        conditonList.Add("・<color=#ff3c00>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                    }
                }

                // Each previous-floor condition here adds a line, green when met and red when not;
                // floor 1 without a floor-0 entry adds nothing.
                if (dimension_data.ContainsKey(quest_data.hard_flag) && dimension_data[quest_data.hard_flag].ContainsKey(quest_data.floor - 1))
                {
                    if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && SeasonData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                    {
                        if (quest_data.unlock_floor != 0)
                        {
                            if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id].status > 0)
                            {
                                conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.unlock_floor].name + "をクリア</color>");
                            }
                            else
                            {
                                conditonList.Add("・<color=#ff3c00>" + dimension_data[quest_data.hard_flag][quest_data.unlock_floor].name + "をクリア</color>");
                            }
                        }
                        else
                        {
                            conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                        }
                    }
                    else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                    {
                        conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                    }
                    else
                    {
                        conditonList.Add("・<color=#ff3c00>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                    }
                }
            }

            // Lines are joined with "\n" and no trailing newline, so ["A","B"] gives "A\nB". An
            // empty list gives an empty string, which reads the same as the unlocked result.
            string ret = string.Empty;
            for (int i = 0; i < conditonList.Count; i++)
            {
                ret += conditonList[i];
                if (i + 1 != conditonList.Count)
                {
                    ret += "\n";
                }
            }

            return ret;
        }
    }

    /// <summary>
    /// Lists every applicable condition, green when met and red when not, and never returns early
    /// on a satisfied one; it also skips the OPEN shortcut. Like RequiredConditions, an unknown
    /// raid or quest throws KeyNotFoundException.
    /// </summary>
    public string RequiredConditionsAll(int raid_id, int quest_id)
    {
        if (gameDataManager.userGuildData == null || gameDataManager.userGuildData.Data.id == 0)
        {
            return "ユニオン未加入";
        }
        List<string> conditonList = new List<string>();
        DimensionQuestDataModel quest_data = CacheManager.DimensionQuestMasterData[raid_id.ToString()][quest_id.ToString()];

        // The same hard_flag to floor index as in the other two methods, with the same rule that a
        // repeated floor within one hard_flag throws.
        Dictionary<int, Dictionary<int, DimensionQuestDataModel>> dimension_data = new Dictionary<int, Dictionary<int, DimensionQuestDataModel>>();
        foreach (KeyValuePair<string, DimensionQuestDataModel> kvp in CacheManager.DimensionQuestMasterData[raid_id.ToString()])
        {
            if (dimension_data.ContainsKey(kvp.Value.hard_flag))
            {
                dimension_data[kvp.Value.hard_flag].Add(kvp.Value.floor, kvp.Value);
            }
            else
            {
                Dictionary<int, DimensionQuestDataModel> singleData = new Dictionary<int, DimensionQuestDataModel>();
                singleData.Add(kvp.Value.floor, kvp.Value);
                dimension_data.Add(kvp.Value.hard_flag, singleData);
            }
        }

        // The release check only chooses the point line's color here (green when released); the
        // floor conditions that follow are listed either way.
        if (gameDataManager.userGuildData.Data.guild_quest_release.ContainsKey(raid_id) && gameDataManager.userGuildData.Data.guild_quest_release[raid_id].Contains(dimension_data[quest_data.hard_flag][quest_data.floor].id))
        {
            string plev = "・<color=#00ff3c>" + CacheManager.DimensionKeyMasterData[CacheManager.DimensionCategoryMasterData[raid_id.ToString()].unlockitem_id.ToString()].name + quest_data.unlock_point.ToString() + "達成</color>";
            if (quest_data.unlock_member != 0)
            {
                plev += "<color=#00ff3c>またはユニオンメンバー" + quest_data.unlock_member.ToString() + "人達成</color>";
            }
            if (quest_data.unlock_point != 0)
            {
                conditonList.Add(plev);
            }

            // Hard-gate lines are added exactly as in the unreleased branch of RequiredConditions,
            // with no early return.
            if (quest_data.hard_flag == 1 && dimension_data.ContainsKey(0) && Singleton<Config>.Instance.serverConfig.dimension_hard_release_flag)
            {
                if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && SeasonData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                {
                    if (dimension_data[0][quest_data.floor].unlock_floor != 0)
                    {
                        if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id) && QuarterData[raid_id][dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id].status > 0)
                        {
                            conditonList.Add("・<color=#00ff3c>" + dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].name + "をクリア</color>");
                        }
                        else
                        {
                            conditonList.Add("・<color=#ff3c00>" + dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].name + "をクリア</color>");
                        }
                    }
                    else
                    {
                        conditonList.Add("・<color=#00ff3c>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                    }
                }
                else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && QuarterData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                {
                    conditonList.Add("・<color=#00ff3c>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                }
                else
                {
                    conditonList.Add("・<color=#ff3c00>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                }
            }

            if (dimension_data.ContainsKey(quest_data.hard_flag) && dimension_data[quest_data.hard_flag].ContainsKey(quest_data.floor - 1))
            {
                if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && SeasonData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                {
                    // When the floor below has a season clear and unlock_floor is 0, this branch
                    // adds no line for it.
                    if (quest_data.unlock_floor != 0)
                    {
                        if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id].status > 0)
                        {
                            conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.unlock_floor].name + "をクリア</color>");
                        }
                        else
                        {
                            conditonList.Add("・<color=#ff3c00>" + dimension_data[quest_data.hard_flag][quest_data.unlock_floor].name + "をクリア</color>");
                        }
                    }
                }
                else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                {
                    conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                }
                else
                {
                    conditonList.Add("・<color=#ff3c00>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                }
            }
        }
        else
        {
            // The point line is tinted #ff3c00 for an unreleased quest and is still skipped when
            // unlock_point is 0.
            string plev = "・<color=#ff3c00>" + CacheManager.DimensionKeyMasterData[CacheManager.DimensionCategoryMasterData[raid_id.ToString()].unlockitem_id.ToString()].name + quest_data.unlock_point.ToString() + "達成</color>";
            if (quest_data.unlock_member != 0)
            {
                plev += "<color=#ff3c00>またはユニオンメンバー" + quest_data.unlock_member.ToString() + "人達成</color>";
            }
            if (quest_data.unlock_point != 0)
            {
                conditonList.Add(plev);
            }


            if (quest_data.hard_flag == 1 && dimension_data.ContainsKey(0) && Singleton<Config>.Instance.serverConfig.dimension_hard_release_flag)
            {
                if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && SeasonData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                {
                    if (dimension_data[0][quest_data.floor].unlock_floor != 0)
                    {
                        if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id) && QuarterData[raid_id][dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].id].status > 0)
                        {
                            conditonList.Add("・<color=#00ff3c>" + dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].name + "をクリア</color>");
                        }
                        else
                        {
                            conditonList.Add("・<color=#ff3c00>" + dimension_data[0][dimension_data[0][quest_data.floor].unlock_floor].name + "をクリア</color>");
                        }
                    }
                    else
                    {
                        conditonList.Add("・<color=#00ff3c>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                    }
                }
                else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[0][quest_data.floor].id) && QuarterData[raid_id][dimension_data[0][quest_data.floor].id].status > 0)
                {
                    conditonList.Add("・<color=#00ff3c>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                }
                else
                {
                    conditonList.Add("・<color=#ff3c00>" + dimension_data[0][quest_data.floor].name + "をクリア</color>");
                }
            }

            // Unlike the released branch above, a season clear of the floor below with
            // unlock_floor 0 adds a green line naming that floor.
            if (dimension_data.ContainsKey(quest_data.hard_flag) && dimension_data[quest_data.hard_flag].ContainsKey(quest_data.floor - 1))
            {
                if (SeasonData.ContainsKey(raid_id) && SeasonData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && SeasonData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                {
                    if (quest_data.unlock_floor != 0)
                    {
                        if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.unlock_floor].id].status > 0)
                        {
                            conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.unlock_floor].name + "をクリア</color>");
                        }
                        else
                        {
                            conditonList.Add("・<color=#ff3c00>" + dimension_data[quest_data.hard_flag][quest_data.unlock_floor].name + "をクリア</color>");
                        }
                    }
                    else
                    {
                        conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                    }
                }
                else if (QuarterData.ContainsKey(raid_id) && QuarterData[raid_id].ContainsKey(dimension_data[quest_data.hard_flag][quest_data.floor - 1].id) && QuarterData[raid_id][dimension_data[quest_data.hard_flag][quest_data.floor - 1].id].status > 0)
                {
                    conditonList.Add("・<color=#00ff3c>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                }
                else
                {
                    conditonList.Add("・<color=#ff3c00>" + dimension_data[quest_data.hard_flag][quest_data.floor - 1].name + "をクリア</color>");
                }
            }
        }

        // Same joining as RequiredConditions: newline-separated, no trailing newline, empty for an
        // empty list.
        string ret = string.Empty;
        for (int i = 0; i < conditonList.Count; i++)
        {
            ret += conditonList[i];
            if (i + 1 != conditonList.Count)
            {
                ret += "\n";
            }
        }

        return ret;
    }
}

/// <summary>
/// Wraps one quest's integer status; the checks above compare it against 0 and count any value
/// above 0 as a clear.
/// </summary>
public class UserGuildRaidQuestData
{
    public int status;

    public UserGuildRaidQuestData() { }

    /// <summary>
    /// Called by both setters with the status already parsed from the payload.
    /// </summary>
    public void SetJson(int param)
    {
        status = param;
    }
}
