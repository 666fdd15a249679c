/*
 * Copies one owned unit's full battle loadout from the GameDataManager caches into a Photon
 * Hashtable that the caller passes in. UpdateUnitHash looks the unit up once by its unique ID. The
 * party slot given by type then picks which family of property keys receives the values: the
 * leader keys, or the NPC keys suffixed A, B or C. All four branches write the same fields in the
 * same order. Numbers are stored as they are, while commands, command indexes, command ranks,
 * weapons and owned skins are flattened into delimited strings. The table is changed in place and
 * the same instance is returned.
 */
using System;

using PhotonDictionary = ExitGames.Client.Photon.Hashtable;

public partial class MultiPropertyManager : Singleton<MultiPropertyManager>
{
    /// <summary>
    /// プレイヤープロパティに使うHashtableへユニット情報を設定
    /// </summary>
    public PhotonDictionary UpdateUnitHash( PhotonDictionary hash, BattleLobby.PartyType type, Int64 uniqueID )
    {
        // The unit is read by direct index with no presence check, so uniqueID must already be in
        // userUnitData before this is called. Every branch reads its scalar fields from this
        // record. The command loops index Data[uniqueID] again on each pass and so read the same
        // entry.
        UserUnitData userUnit = Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID];
        // These accumulators are declared outside the switch and start empty on every call. Only
        // one case runs per call, so each is filled at most once. A list with no entries still
        // produces a key, holding an empty string.
        string commandList = string.Empty;
        // Holds userUnit.commandIndexList joined with commas. It is kept separate from
        // commandList, which is built from the unit's commandList.
        string commandIndexList = string.Empty;
        // Holds userUnit.commandRanks joined with colons rather than commas, so its format differs
        // from the other list strings.
        string commandRankList = string.Empty;

        // Stays empty when the unit's unit_id has no entry in userSkinData, and that empty string
        // is then stored as the skin list.
        string skinList = string.Empty;

        // type chooses the key set: LeaderUnit writes UNIT_* keys, and NPC_A, NPC_B and NPC_C
        // write NPC_*_A, _B and _C keys. There is no default branch, so any other PartyType
        // returns hash unchanged. The unit lookup above still runs first and can still throw.
        switch (type)
        {
            // Leader slot. Each assignment goes through the Hashtable indexer, so a value already
            // stored under the same key, for example from an earlier call for another unit, is
            // overwritten rather than duplicated.
            case BattleLobby.PartyType.LeaderUnit:
                // The caller's Int64 uniqueID is stored as is, next to the catalogue unit_id on
                // the following line, so both the owned instance and its unit type are available
                // from the table.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID )] = uniqueID;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.LEADER_UNIT )] = userUnit.unit_id;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_LV )] = userUnit.level;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM )] = userUnit.limit_over_num;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_EXP )] = userUnit.exp;
                // Command entries are joined with commas. The first one is appended with no
                // separator, and each later one gets a leading comma. So a list of 10, 20, 30
                // becomes "10,20,30", and an empty list stays "".
                for (int i = 0; i < Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList.Count; ++i)
                {
                    if (i == 0) { commandList += Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList[i]; }
                    else { commandList = commandList + "," + Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList[i]; }
                }
                // Stored even when empty. Readers should treat "" as no commands rather than as a
                // list with one blank entry.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_COMMAND )] = commandList;
                // The accessory's unique ID is written whether or not it resolves. Only the
                // accessory ID and rank written next depend on the lookup.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID )] = userUnit.accessories_id;
                // Both tests must pass before userAccessoryData is indexed: 0 marks an empty slot,
                // and ContainsKey keeps a stale unique ID from causing a missing-key read. In
                // every other case, ID and rank are both written as 0, so the two keys are always
                // present.
                if (userUnit.accessories_id != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey(userUnit.accessories_id) == true){
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id].accessory_id;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id].rank;
                } else {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID )] = 0;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK )] = 0;
                }
                // The second accessory slot follows the same rule under the _2 keys, independently
                // of the first slot. For example, an empty first slot and a filled second one give
                // 0, 0 then the real ID and rank.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2 )] = userUnit.accessories_id_2;
                if (userUnit.accessories_id_2 != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey( userUnit.accessories_id_2 ) == true)
                {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2 )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id_2].accessory_id;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2 )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id_2].rank;
                } else {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2 )] = 0;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2 )] = 0;
                }
                // Four parallel strings, each with one comma-separated field per entry of
                // main_weapon_ids. Field i in every string describes the same weapon slot.
                string mainWeaponList = string.Empty;
                string mainWeaponLevels = string.Empty;
                string mainWeaponAwakenings = string.Empty;
                string mainWeaponExps = string.Empty;
                // The loop length comes from the array, so the field count equals
                // main_weapon_ids.Length, including empty slots. An empty array leaves all four
                // strings as "".
                for (int i = 0; i < userUnit.main_weapon_ids.Length; ++i)
                {
                    // Only the ID string is tested, and the comma is added to all four strings
                    // together. Each pass appends either a converted weapon_id or "0", so the four
                    // strings keep the same number of fields as long as the converted IDs are
                    // never empty.
                    if (mainWeaponList != string.Empty)
                    {
                        mainWeaponList += ",";
                        mainWeaponLevels += ",";
                        mainWeaponAwakenings += ",";
                        mainWeaponExps += ",";
                    }
                    // A slot whose ID is 0 or is not found in userWeaponData adds "0" to all four
                    // strings instead of being skipped, which keeps positions aligned. For
                    // example, IDs {7, 0}, where 7 resolves to weapon_id 300 at level 12, give IDs
                    // "300,0" and levels "12,0".
                    mainWeaponList += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].weapon_id.ToString() : "0";
                    // The same test is repeated for each property, so the level, awakening and exp
                    // fields fall back to "0" in exactly the same slots as the ID string.
                    mainWeaponLevels += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].level.ToString() : "0";
                    mainWeaponAwakenings += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].awakening.ToString() : "0";
                    mainWeaponExps += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].exp.ToString() : "0";
                }
                // The four strings are published under separate keys. A reader has to split each
                // one on commas and pair fields by position to rebuild one weapon.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID )] = mainWeaponList;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL )] = mainWeaponLevels;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING )] = mainWeaponAwakenings;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP )] = mainWeaponExps;
                // Sub weapons are encoded in their own four strings, built the same way from
                // sub_weapon_ids. Their field count follows that array's length, which does not
                // have to match the number of main weapons.
                string subWeaponList = string.Empty;
                string subWeaponLevels = string.Empty;
                string subWeaponAwakenings = string.Empty;
                string subWeaponExps = string.Empty;
                // Indexes sub_weapon_ids only, so a slot here never reads main weapon data.
                for (int i = 0; i < userUnit.sub_weapon_ids.Length; ++i)
                {
                    // The comma decision again depends only on the ID string and is applied to all
                    // four sub weapon strings at once.
                    if (subWeaponList != string.Empty)
                    {
                        subWeaponList += ",";
                        subWeaponLevels += ",";
                        subWeaponAwakenings += ",";
                        subWeaponExps += ",";
                    }
                    // An empty or unknown sub weapon slot becomes "0" in every string, for the
                    // same alignment reason as the main weapons.
                    subWeaponList += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].weapon_id.ToString() : "0";
                    subWeaponLevels += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].level.ToString() : "0";
                    subWeaponAwakenings += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].awakening.ToString() : "0";
                    subWeaponExps += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].exp.ToString() : "0";
                }
                // Written even when sub_weapon_ids is empty, so all four sub weapon keys always
                // exist after a leader update.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID )] = subWeaponList;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL )] = subWeaponLevels;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING )] = subWeaponAwakenings;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP )] = subWeaponExps;

                // The equipped skin and awakening value are copied directly with no lookup or
                // fallback.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID )] = userUnit.skin_id;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_AWAKENING )] = userUnit.awake;
                // Built from userUnit.commandIndexList with the same first-without-comma rule, so
                // three indexes 0, 2, 5 become "0,2,5".
                for (int i = 0; i < userUnit.commandIndexList.Count; ++i)
                {
                    if (i == 0) { commandIndexList += userUnit.commandIndexList[i]; }
                    else { commandIndexList = (commandIndexList + "," + userUnit.commandIndexList[i]); }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST )] = commandIndexList;
                // Copied as is. It is the only value written between the index list and the rank
                // list.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV )] = userUnit.exp_light_lv;
                // Ranks are joined with colons, so ranks 1, 3, 2 become "1:3:2". A reader that
                // splits this value on commas would get a single field.
                for (int i = 0; i < userUnit.commandRanks.Count; ++i)
                {
                    if (i == 0) { commandRankList += userUnit.commandRanks[i]; }
                    else { commandRankList = (commandRankList + ":" + userUnit.commandRanks[i]); }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS )] = commandRankList;
                // Owned skins are keyed by unit_id converted to Int32, not by uniqueID, so every
                // owned copy of the same unit type publishes the same list. Convert.ToInt32 throws
                // if unit_id cannot be represented as an Int32.
                if (Singleton<GameDataManager>.Instance.userSkinData.Data.ContainsKey( Convert.ToInt32( userUnit.unit_id ) ))
                {
                    // The dictionary is indexed again on every pass, and the entries are
                    // comma-joined in the stored order. A present key with an empty list leaves
                    // skinList as "".
                    for (int i = 0; i < Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )].Count; ++i)
                    {
                        if (i == 0) { skinList += Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )][i]; }
                        else { skinList = skinList + "," + Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )][i]; }
                    }
                }
                // Written in every case, so a unit with no skin entry still gets an empty skin
                // list key.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST )] = skinList;
                // Ends the leader branch. Only the UNIT_* keys have been touched, and NPC keys
                // already in hash are left as they were.
                break;
            // The NPC A slot matches the leader branch field for field but writes NPC_*_A keys.
            // Its weapon locals carry an A suffix because all switch sections share one C#
            // declaration space, so reusing the leader branch's local names would not compile.
            case BattleLobby.PartyType.NPC_A:
                // Same scalar fields as the leader slot, in the same order: unique ID, unit id,
                // level, limit-over count and exp.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A )] = uniqueID;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ID_A )] = userUnit.unit_id;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LV_A )] = userUnit.level;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A )] = userUnit.limit_over_num;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_A )] = userUnit.exp;
                // Reads commandList through the manager rather than through userUnit, and joins it
                // with commas exactly as the leader branch does.
                for (int i = 0; i < Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList.Count; ++i)
                {
                    if (i == 0) { commandList += Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList[i]; }
                    else { commandList = commandList + "," + Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList[i]; }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_A )] = commandList;
                // The unique ID is stored unconditionally, and the ID and rank fall back to 0 when
                // the slot is empty or cannot be resolved.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A )] = userUnit.accessories_id;
                if (userUnit.accessories_id != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey(userUnit.accessories_id) == true)
                {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id].accessory_id;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id].rank;
                } else {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A )] = 0;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A )] = 0;
                }
                // The second accessory slot for NPC A uses the A_2 keys and the same 0 fallback.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2 )] = userUnit.accessories_id_2;
                if (userUnit.accessories_id_2 != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey( userUnit.accessories_id_2 ) == true)
                {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2 )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id_2].accessory_id;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2 )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id_2].rank;
                } else {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2 )] = 0;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2 )] = 0;
                }
                // The A-suffixed weapon strings hold one comma-separated field per slot, as in the
                // leader branch.
                string mainWeaponListA = string.Empty;
                string mainWeaponLevelsA = string.Empty;
                string mainWeaponAwakeningsA = string.Empty;
                string mainWeaponExpsA = string.Empty;
                for (int i = 0; i < userUnit.main_weapon_ids.Length; ++i)
                {
                    // The comma is added to all four strings whenever the ID string already has
                    // content, which keeps field counts equal.
                    if (mainWeaponListA != string.Empty)
                    {
                        mainWeaponListA += ",";
                        mainWeaponLevelsA += ",";
                        mainWeaponAwakeningsA += ",";
                        mainWeaponExpsA += ",";
                    }
                    // Unresolved slots contribute "0", so a reader can pair fields by index across
                    // the four NPC A weapon keys.
                    mainWeaponListA += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].weapon_id.ToString() : "0";
                    mainWeaponLevelsA += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].level.ToString() : "0";
                    mainWeaponAwakeningsA += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].awakening.ToString() : "0";
                    mainWeaponExpsA += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].exp.ToString() : "0";
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A )] = mainWeaponListA;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A )] = mainWeaponLevelsA;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A )] = mainWeaponAwakeningsA;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A )] = mainWeaponExpsA;
                string subWeaponListA = string.Empty;
                string subWeaponLevelsA = string.Empty;
                string subWeaponAwakeningsA = string.Empty;
                string subWeaponExpsA = string.Empty;
                // Sub weapons for NPC A follow sub_weapon_ids length, independently of the main
                // weapons.
                for (int i = 0; i < userUnit.sub_weapon_ids.Length; ++i)
                {
                    if (subWeaponListA != string.Empty)
                    {
                        subWeaponListA += ",";
                        subWeaponLevelsA += ",";
                        subWeaponAwakeningsA += ",";
                        subWeaponExpsA += ",";
                    }
                    subWeaponListA += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].weapon_id.ToString() : "0";
                    subWeaponLevelsA += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].level.ToString() : "0";
                    subWeaponAwakeningsA += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].awakening.ToString() : "0";
                    subWeaponExpsA += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].exp.ToString() : "0";
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A )] = subWeaponListA;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A )] = subWeaponLevelsA;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A )] = subWeaponAwakeningsA;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A )] = subWeaponExpsA;
                // Skin and awakening are copied directly, as for the leader.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A )] = userUnit.skin_id;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A )] = userUnit.awake;
                // Comma-joined indexes for NPC A, starting from the empty string declared before
                // the switch.
                for (int i = 0; i < userUnit.commandIndexList.Count; ++i)
                {
                    if (i == 0) { commandIndexList += userUnit.commandIndexList[i]; }
                    else { commandIndexList = (commandIndexList + "," + userUnit.commandIndexList[i]); }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A )] = commandIndexList;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A )] = userUnit.exp_light_lv;
                // Colon-joined, so this value keeps the same format as the leader's rank string.
                for (int i = 0; i < userUnit.commandRanks.Count; ++i)
                {
                    if (i == 0) { commandRankList += userUnit.commandRanks[i]; }
                    else { commandRankList = (commandRankList + ":" + userUnit.commandRanks[i]); }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A )] = commandRankList;
                // The skin list is again keyed by unit_id converted to Int32, and stays empty when
                // there is no entry.
                if (Singleton<GameDataManager>.Instance.userSkinData.Data.ContainsKey( Convert.ToInt32( userUnit.unit_id ) ))
                {
                    for (int i = 0; i < Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )].Count; ++i)
                    {
                        if (i == 0) { skinList += Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )][i]; }
                        else { skinList = (skinList + "," + Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )][i]); }
                    }
                }
                // Written even when empty.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A )] = skinList;
    
                // Ends the NPC A branch. Leader and other NPC keys already in hash are not
                // changed.
                break;
            // The NPC B slot uses NPC_*_B keys and B-suffixed weapon locals, for the same
            // shared-scope reason as NPC A. A field added to one branch has to be added to all
            // four, or the slots will carry different key sets.
            case BattleLobby.PartyType.NPC_B:
                // Scalar fields in the usual order, under the B keys.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B )] = uniqueID;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ID_B )] = userUnit.unit_id;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LV_B )] = userUnit.level;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B )] = userUnit.limit_over_num;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_B )] = userUnit.exp;
                // Comma-joined command list for NPC B. Commands 4 and 9 would give "4,9".
                for (int i = 0; i < Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList.Count; ++i)
                {
                    if (i == 0) { commandList += Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList[i]; }
                    else { commandList = commandList + "," + Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList[i]; }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_B )] = commandList;
                // The first accessory for NPC B. The unique ID is always written, and ID and rank
                // are 0 unless the accessory resolves.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B )] = userUnit.accessories_id;
                if (userUnit.accessories_id != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey(userUnit.accessories_id) == true)
                {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id].accessory_id;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id].rank;
                } else {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B )] = 0;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B )] = 0;
                }
                // The second accessory for NPC B, with the same check repeated on
                // accessories_id_2.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2 )] = userUnit.accessories_id_2;
                if (userUnit.accessories_id_2 != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey( userUnit.accessories_id_2 ) == true)
                {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2 )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id_2].accessory_id;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2 )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id_2].rank;
                } else {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2 )] = 0;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2 )] = 0;
                }
                // Parallel weapon strings for NPC B, one field per main weapon slot.
                string mainWeaponListB = string.Empty;
                string mainWeaponLevelsB = string.Empty;
                string mainWeaponAwakeningsB = string.Empty;
                string mainWeaponExpsB = string.Empty;
                for (int i = 0; i < userUnit.main_weapon_ids.Length; ++i)
                {
                    // Commas go into all four strings together, driven by the ID string.
                    if (mainWeaponListB != string.Empty)
                    {
                        mainWeaponListB += ",";
                        mainWeaponLevelsB += ",";
                        mainWeaponAwakeningsB += ",";
                        mainWeaponExpsB += ",";
                    }
                    // Empty or unknown slots become "0" in every string, so indexes stay paired.
                    mainWeaponListB += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].weapon_id.ToString() : "0";
                    mainWeaponLevelsB += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].level.ToString() : "0";
                    mainWeaponAwakeningsB += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].awakening.ToString() : "0";
                    mainWeaponExpsB += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].exp.ToString() : "0";
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B )] = mainWeaponListB;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B )] = mainWeaponLevelsB;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B )] = mainWeaponAwakeningsB;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B )] = mainWeaponExpsB;
                string subWeaponListB = string.Empty;
                string subWeaponLevelsB = string.Empty;
                string subWeaponAwakeningsB = string.Empty;
                string subWeaponExpsB = string.Empty;
                // Sub weapon fields for NPC B, counted from sub_weapon_ids.
                for (int i = 0; i < userUnit.sub_weapon_ids.Length; ++i)
                {
                    if (subWeaponListB != string.Empty)
                    {
                        subWeaponListB += ",";
                        subWeaponLevelsB += ",";
                        subWeaponAwakeningsB += ",";
                        subWeaponExpsB += ",";
                    }
                    subWeaponListB += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].weapon_id.ToString() : "0";
                    subWeaponLevelsB += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].level.ToString() : "0";
                    subWeaponAwakeningsB += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].awakening.ToString() : "0";
                    subWeaponExpsB += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].exp.ToString() : "0";
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B )] = subWeaponListB;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B )] = subWeaponLevelsB;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B )] = subWeaponAwakeningsB;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B )] = subWeaponExpsB;
                // Direct copies of the equipped skin and awakening value.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B )] = userUnit.skin_id;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B )] = userUnit.awake;
                // Comma-joined command indexes for NPC B.
                for (int i = 0; i < userUnit.commandIndexList.Count; ++i)
                {
                    if (i == 0) { commandIndexList += userUnit.commandIndexList[i]; }
                    else { commandIndexList = (commandIndexList + "," + userUnit.commandIndexList[i]); }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B )] = commandIndexList;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B )] = userUnit.exp_light_lv;
                // Colon-joined command ranks for NPC B.
                for (int i = 0; i < userUnit.commandRanks.Count; ++i)
                {
                    if (i == 0) { commandRankList += userUnit.commandRanks[i]; }
                    else { commandRankList = (commandRankList + ":" + userUnit.commandRanks[i]); }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B )] = commandRankList;
                // The skin list comes from the unit_id lookup, and is empty when there is no
                // entry.
                if (Singleton<GameDataManager>.Instance.userSkinData.Data.ContainsKey( Convert.ToInt32( userUnit.unit_id ) ))
                {
                    for (int i = 0; i < Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )].Count; ++i)
                    {
                        if (i == 0) { skinList += Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )][i]; }
                        else { skinList = (skinList + "," + Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )][i]); }
                    }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B )] = skinList;
    
                // Ends the NPC B branch.
                break;
            // The NPC C slot uses NPC_*_C keys and C-suffixed weapon locals. Otherwise it is
            // identical in order and encoding to the other three branches.
            case BattleLobby.PartyType.NPC_C:
                // Scalar fields for NPC C, stored without conversion.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C )] = uniqueID;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ID_C )] = userUnit.unit_id;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LV_C )] = userUnit.level;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C )] = userUnit.limit_over_num;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_C )] = userUnit.exp;
                // Comma-joined command list for NPC C, read through the manager's unit dictionary.
                for (int i = 0; i < Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList.Count; ++i)
                {
                    if (i == 0) { commandList += Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList[i]; }
                    else { commandList = commandList + "," + Singleton<GameDataManager>.Instance.userUnitData.Data[uniqueID].commandList[i]; }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_C )] = commandList;
                // The first accessory for NPC C, with the 0 fallback for ID and rank.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C )] = userUnit.accessories_id;
                if (userUnit.accessories_id != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey(userUnit.accessories_id) == true)
                {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id].accessory_id;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id].rank;
                } else {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C )] = 0;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C )] = 0;
                }
                // The second accessory for NPC C under the C_2 keys.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2 )] = userUnit.accessories_id_2;
                if (userUnit.accessories_id_2 != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey( userUnit.accessories_id_2 ) == true)
                {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2 )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id_2].accessory_id;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2 )] = Singleton<GameDataManager>.Instance.userAccessoryData.Data[userUnit.accessories_id_2].rank;
                } else {
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2 )] = 0;
                    hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2 )] = 0;
                }
                // Parallel weapon strings for NPC C, one field per main weapon slot.
                string mainWeaponListC = string.Empty;
                string mainWeaponLevelsC = string.Empty;
                string mainWeaponAwakeningsC = string.Empty;
                string mainWeaponExpsC = string.Empty;
                for (int i = 0; i < userUnit.main_weapon_ids.Length; ++i)
                {
                    // A shared comma step keeps all four NPC C main weapon strings the same length
                    // in fields.
                    if (mainWeaponListC != string.Empty)
                    {
                        mainWeaponListC += ",";
                        mainWeaponLevelsC += ",";
                        mainWeaponAwakeningsC += ",";
                        mainWeaponExpsC += ",";
                    }
                    // "0" stands in for each empty or unknown slot, so positions line up across
                    // the four keys.
                    mainWeaponListC += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].weapon_id.ToString() : "0";
                    mainWeaponLevelsC += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].level.ToString() : "0";
                    mainWeaponAwakeningsC += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].awakening.ToString() : "0";
                    mainWeaponExpsC += (userUnit.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.main_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.main_weapon_ids[i]].exp.ToString() : "0";
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C )] = mainWeaponListC;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C )] = mainWeaponLevelsC;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C )] = mainWeaponAwakeningsC;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C )] = mainWeaponExpsC;
                string subWeaponListC = string.Empty;
                string subWeaponLevelsC = string.Empty;
                string subWeaponAwakeningsC = string.Empty;
                string subWeaponExpsC = string.Empty;
                // Sub weapon fields for NPC C, counted from sub_weapon_ids.
                for (int i = 0; i < userUnit.sub_weapon_ids.Length; ++i)
                {
                    if (subWeaponListC != string.Empty)
                    {
                        subWeaponListC += ",";
                        subWeaponLevelsC += ",";
                        subWeaponAwakeningsC += ",";
                        subWeaponExpsC += ",";
                    }
                    subWeaponListC += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].weapon_id.ToString() : "0";
                    subWeaponLevelsC += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].level.ToString() : "0";
                    subWeaponAwakeningsC += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].awakening.ToString() : "0";
                    subWeaponExpsC += (userUnit.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(userUnit.sub_weapon_ids[i]) == true) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[userUnit.sub_weapon_ids[i]].exp.ToString() : "0";
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C )] = subWeaponListC;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C )] = subWeaponLevelsC;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C )] = subWeaponAwakeningsC;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C )] = subWeaponExpsC;
                // Direct copies of skin and awakening for NPC C.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C )] = userUnit.skin_id;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C )] = userUnit.awake;
                // Comma-joined command indexes for NPC C.
                for (int i = 0; i < userUnit.commandIndexList.Count; ++i)
                {
                    if (i == 0) { commandIndexList += userUnit.commandIndexList[i]; }
                    else { commandIndexList = (commandIndexList + "," + userUnit.commandIndexList[i]); }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C )] = commandIndexList;
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C )] = userUnit.exp_light_lv;
                // Colon-joined ranks for NPC C, matching the other slots' format.
                for (int i = 0; i < userUnit.commandRanks.Count; ++i)
                {
                    if (i == 0) { commandRankList += userUnit.commandRanks[i]; }
                    else { commandRankList = (commandRankList + ":" + userUnit.commandRanks[i]); }
                }
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C )] = commandRankList;
                // Skin list for NPC C from the unit_id lookup. Convert.ToInt32 can throw here just
                // as in the leader branch.
                if (Singleton<GameDataManager>.Instance.userSkinData.Data.ContainsKey( Convert.ToInt32( userUnit.unit_id ) ))
                {
                    for (int i = 0; i < Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )].Count; ++i)
                    {
                        if (i == 0) { skinList += Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )][i]; }
                        else { skinList = (skinList + "," + Singleton<GameDataManager>.Instance.userSkinData.Data[Convert.ToInt32( userUnit.unit_id )][i]); }
                    }
                }
                // Always written, even when empty.
                hash[this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C )] = skinList;
    
                break;
        }
        // Returns the same instance that was passed in, now holding the selected slot's keys.
        // Other keys in the table are left as they were.
        return hash;
    }
}
