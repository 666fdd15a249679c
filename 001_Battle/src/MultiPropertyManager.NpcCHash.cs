using UnityEngine;
using System.Collections;
using PN = PhotonNetwork;                           //  PNに PhotonNetwork を入れた
using ExitGames.Client.Photon;
using System;


public partial class MultiPropertyManager : Singleton<MultiPropertyManager>{

    /// <summary>
    /// Writes every companion entry into the given player property table. Each key goes in with
    /// Hashtable.Add, so the table must not already hold any of these keys, or the add throws. A
    /// null companion fills every entry with zero or an empty string.
    /// </summary>
    public void AddHashNPCC( ExitGames.Client.Photon.Hashtable hash, UserUnitData uuData ) {
        if ( uuData != null ) {
            string strList = string.Empty;
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C ), uuData.id );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ID_C ), uuData.unit_id );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_JOB_ID_C ), uuData.unitDM.job_id );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LV_C ), uuData.level );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C ), uuData.limit_over_num );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_C ), uuData.exp );
            // Commands are joined with commas and no trailing separator, so {4, 9, 2} gives
            // "4,9,2". An empty list gives an empty string.
            for ( int ii = 0 ; ii < uuData.commandList.Count ; ii++ ) {
                if ( ii == 0 ) {
                    strList += uuData.commandList[ii];
                }
                else {
                    strList = strList + "," + uuData.commandList[ii];
                }
            }
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_C ), strList );
            // A nonzero accessory unique id is used directly as a key into userAccessoryData. It
            // must be present there, because no ContainsKey check guards this lookup.
            if ( uuData.accessories_id != 0 ) {
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C ), uuData.accessories_id );
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C ), GameDataManager.Instance.userAccessoryData.Data[uuData.accessories_id].accessory_id );
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C ), GameDataManager.Instance.userAccessoryData.Data[uuData.accessories_id].rank );
            }
            else {
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C ), 0 );
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C ), 0 );
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C ), 0 );
            }
            // The second accessory slot follows the same rule as the first: a nonzero id must
            // exist in userAccessoryData, and zero writes three zeros.
            if ( uuData.accessories_id_2 != 0 ) {
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2 ), uuData.accessories_id_2 );
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2 ), GameDataManager.Instance.userAccessoryData.Data[uuData.accessories_id_2].accessory_id );
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2 ), GameDataManager.Instance.userAccessoryData.Data[uuData.accessories_id_2].rank );
            }
            else {
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2 ), 0 );
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2 ), 0 );
                hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2 ), 0 );
            }
            // These four strings are built in step, one entry per main weapon slot.
            string strMainWeaponIdList = string.Empty;
            string strMainWeaponLevelList = string.Empty;
            string strMainWeaponAwakeningList = string.Empty;
            string strMainWeaponExpList = string.Empty;
            for ( int ii = 0 ; ii < uuData.main_weapon_ids.Length ; ii++ ) {
                // The comma test looks only at the id list, but each pass appends at least "0" to
                // all four lists. So after the first slot every list gets a comma, and the lists
                // stay aligned by slot index.
                if ( strMainWeaponIdList != string.Empty ) {
                    strMainWeaponIdList += ",";
                    strMainWeaponLevelList += ",";
                    strMainWeaponAwakeningList += ",";
                    strMainWeaponExpList += ",";
                }

                // A slot that is 0, or whose unique id is not in userWeaponData, writes "0" into
                // all four lists, so later slots keep their positions. For example, ids {12, 0,
                // 77}, with 12 owned as weapon 501 and 77 not owned, give "501,0,0".
                strMainWeaponIdList += ( uuData.main_weapon_ids[ii] != 0 && GameDataManager.Instance.userWeaponData.Data.ContainsKey( uuData.main_weapon_ids[ii] ) ) ? GameDataManager.Instance.userWeaponData.Data[uuData.main_weapon_ids[ii]].weapon_id.ToString() : "0";
                strMainWeaponLevelList +=    ( uuData.main_weapon_ids[ii] != 0 && GameDataManager.Instance.userWeaponData.Data.ContainsKey( uuData.main_weapon_ids[ii] ) ) ? GameDataManager.Instance.userWeaponData.Data[uuData.main_weapon_ids[ii]].level.ToString() : "0";
                strMainWeaponAwakeningList += ( uuData.main_weapon_ids[ii] != 0 && GameDataManager.Instance.userWeaponData.Data.ContainsKey( uuData.main_weapon_ids[ii] ) ) ? GameDataManager.Instance.userWeaponData.Data[uuData.main_weapon_ids[ii]].awakening.ToString() : "0";
                strMainWeaponExpList += ( uuData.main_weapon_ids[ii] != 0 && GameDataManager.Instance.userWeaponData.Data.ContainsKey( uuData.main_weapon_ids[ii] ) ) ? GameDataManager.Instance.userWeaponData.Data[uuData.main_weapon_ids[ii]].exp.ToString() : "0";
            }
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C ), strMainWeaponIdList );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C ), strMainWeaponLevelList );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C ), strMainWeaponAwakeningList );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C ), strMainWeaponExpList );

            // These four strings are built in step, one entry per sub weapon slot.
            string strSubWeaponIdList = string.Empty;
            string strSubWeaponLevelList = string.Empty;
            string strSubWeaponAwakeningList = string.Empty;
            string strSubWeaponExpList = string.Empty;
            for ( int ii = 0 ; ii < uuData.sub_weapon_ids.Length ; ii++ ) {
                // Same alignment rule as the main weapon lists: the id list always grows by at
                // least "0", so the four sub lists keep one entry per slot.
                if ( strSubWeaponIdList != string.Empty ) {
                    strSubWeaponIdList += ",";
                    strSubWeaponLevelList += ",";
                    strSubWeaponAwakeningList += ",";
                    strSubWeaponExpList += ",";
                }

                // Empty, zero or unowned slots fall back to "0" in every list, as for main
                // weapons.
                strSubWeaponIdList += ( uuData.sub_weapon_ids[ii] != 0 && GameDataManager.Instance.userWeaponData.Data.ContainsKey( uuData.sub_weapon_ids[ii] ) ) ? GameDataManager.Instance.userWeaponData.Data[uuData.sub_weapon_ids[ii]].weapon_id.ToString() : "0";
                strSubWeaponLevelList += ( uuData.sub_weapon_ids[ii] != 0 && GameDataManager.Instance.userWeaponData.Data.ContainsKey( uuData.sub_weapon_ids[ii] ) ) ? GameDataManager.Instance.userWeaponData.Data[uuData.sub_weapon_ids[ii]].level.ToString() : "0";
                strSubWeaponAwakeningList += ( uuData.sub_weapon_ids[ii] != 0 && GameDataManager.Instance.userWeaponData.Data.ContainsKey( uuData.sub_weapon_ids[ii] ) ) ? GameDataManager.Instance.userWeaponData.Data[uuData.sub_weapon_ids[ii]].awakening.ToString() : "0";
                strSubWeaponExpList += ( uuData.sub_weapon_ids[ii] != 0 && GameDataManager.Instance.userWeaponData.Data.ContainsKey( uuData.sub_weapon_ids[ii] ) ) ? GameDataManager.Instance.userWeaponData.Data[uuData.sub_weapon_ids[ii]].exp.ToString() : "0";
            }
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C ), strSubWeaponIdList );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C ), strSubWeaponLevelList );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C ), strSubWeaponAwakeningList );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C ), strSubWeaponExpList );

            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C ), uuData.skin_id );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C ), uuData.awake );

            string strList2 = string.Empty;
            // The command index list uses the same comma joining as the command list. An empty
            // list gives an empty string.
            for ( int ii = 0 ; ii < uuData.commandIndexList.Count ; ii++ ) {
                if ( ii == 0 ) {
                    strList2 += uuData.commandIndexList[ii];
                }
                else {
                    strList2 = strList2 + "," + uuData.commandIndexList[ii];
                }
            }

            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C ), strList2 );

            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C ), uuData.exp_light_lv );

            string strList3 = string.Empty;
            for ( int ii = 0 ; ii < uuData.commandRanks.Count ; ii++ ) {
                if ( ii == 0 ) {
                    strList3 += uuData.commandRanks[ii];
                }
                else {
                    // Command ranks are joined with ':' rather than ',', unlike the other lists
                    // here, so a reader of this entry must split on ':'. Ranks {3, 1, 2} give
                    // "3:1:2".
                    strList3 = strList3 + ":" + uuData.commandRanks[ii];
                }
            }

            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C ), strList3 );

            string strSkinList = string.Empty;
            // Owned skins are looked up by unit_id converted to int. A unit with no entry gets an
            // empty skin list instead of a missing key.
            if ( GameDataManager.Instance.userSkinData.Data.ContainsKey( Convert.ToInt32( uuData.unit_id) ) ) {
                for ( int ii = 0 ; ii < GameDataManager.Instance.userSkinData.Data[Convert.ToInt32( uuData.unit_id)].Count ; ii++ ) {
                    if ( ii == 0 ) {
                        strSkinList += GameDataManager.Instance.userSkinData.Data[Convert.ToInt32( uuData.unit_id)][ii];
                    }
                    else {
                        strSkinList = strSkinList + "," + GameDataManager.Instance.userSkinData.Data[Convert.ToInt32( uuData.unit_id)][ii];
                    }
                }
            }
            // This entry is added even when the list is empty, so the key is always present.
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C ), strSkinList );
        }
        else {
            // With no companion set, these entries carry zero, and the list style entries carry
            // empty strings.
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ID_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_JOB_ID_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LV_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_C ), string.Empty );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C ), 0 );  
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C ), 0 ); 
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2 ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2 ), 0 );  
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2 ), 0 ); 
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C ), 0 ); 
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C ), string.Empty);
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C ), 0 );
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C ), string.Empty);
            hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C ), string.Empty);
        }
    }
}
