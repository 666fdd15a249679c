/*
 * Fills a caller-supplied Photon Hashtable with one fixed set of NPC properties, using key names
 * from lobbyStr.GetPlayerPropaty for the _B members of LobbyString.PLAYER_PROPATY. Scalar values
 * come straight from the UserUnitData. Accessory, weapon and skin details are looked up in the
 * GameDataManager singleton's user tables. List-valued data is flattened into delimited strings.
 * The method only adds entries; the caller owns the hashtable and decides when to send it.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine.UI;

/// <summary>
/// マルチプロパティマネージャー.
/// </summary>
public partial class MultiPropertyManager : Singleton<MultiPropertyManager>
{

	#region MultiRoom

	/// <summary>
	/// NPC情報をマスタークライアントへ送信（B）.
	/// </summary>
	/// buddyNPCData.
	public void AddHashNPCB ( ExitGames.Client.Photon.Hashtable hash, UserUnitData uuData )
	{
		// Every key below is added in both branches, so a reader always finds the same set of
		// property names whether or not a helper is present. The null branch writes 0 or an empty
		// string per key.
		if( uuData != null )
		{
			// The command list is joined with commas and no trailing separator, so [3, 7, 12]
			// becomes "3,7,12". An empty list leaves the string empty, and the key is still added.
			string strCommand = string.Empty;

			// Hashtable.Add rejects a key that is already present. Calling this method twice on
			// the same hashtable, or on one that already holds any of these B keys, fails at the
			// first duplicate.
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B ), uuData.id );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ID_B ), uuData.unit_id );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_JOB_ID_B ), uuData.unitDM.job_id );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LV_B ), uuData.level );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B ), uuData.limit_over_num );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_B ), uuData.exp );
			for( int i = 0; i < uuData.commandList.Count; i++ )
			{
				if( i == 0 )
				{
					strCommand += uuData.commandList[i];
				}
				else
				{
					strCommand += "," + uuData.commandList[i];
				}
			}
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_B ), strCommand );

			// An accessories_id of 0 means no accessory is fitted, and all three accessory keys
			// become 0. Otherwise the id must be a key of userAccessoryData.Data, because the
			// lookups below index it directly without a ContainsKey check.
			if( uuData.accessories_id != 0 )
			{
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B ), uuData.accessories_id );
				// The unique id is sent as is, while the accessory's master id and rank are read
				// from the player's own accessory table for that unique id.
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B ), Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id].accessory_id );
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B ), Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id].rank );
			}
			else
			{
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B ), 0 );
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B ), 0 );
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B ), 0 );
			}

			// The second accessory slot follows the same rule as the first. An id of 0 zeroes all
			// three _B_2 keys.
			if( uuData.accessories_id_2 != 0 )
			{
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2 ), uuData.accessories_id_2 );
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2 ), Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id_2].accessory_id );
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2 ), Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id_2].rank );
			}
			else
			{
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2 ), 0 );
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2 ), 0 );
				hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2 ), 0 );
			}

			// The four strings are built in lockstep, one entry per slot of main_weapon_ids. Index
			// i in each string therefore refers to the same weapon.
			string strMainWeaponID = string.Empty;
			string strMainWeaponLevel = string.Empty;
			string strMainWeaponAwakening = string.Empty;
			string strMainWeaponExp = string.Empty;
			for( int i = 0; i < uuData.main_weapon_ids.Length; i++ )
			{
				// Every pass appends at least "0" to strMainWeaponID, so after the first slot this
				// test is always true. This places exactly one comma between slots in all four
				// strings, with none at the start.
				if( strMainWeaponID != string.Empty )
				{
					strMainWeaponID += ",";
					strMainWeaponLevel += ",";
					strMainWeaponAwakening += ",";
					strMainWeaponExp += ",";
				}

				// A slot holding 0, or an id missing from userWeaponData.Data, contributes "0" to
				// every string so positions stay aligned. For example, ids [501, 0], where 501 has
				// weapon_id 20 and level 5, give "20,0" and "5,0". An empty array leaves all four
				// strings empty.
				strMainWeaponID			+= uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey( uuData.main_weapon_ids[i] ) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].weapon_id.ToString() : "0";
				strMainWeaponLevel		+= uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey( uuData.main_weapon_ids[i] ) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].level.ToString() : "0";
				strMainWeaponAwakening	+= uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey( uuData.main_weapon_ids[i] ) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].awakening.ToString() : "0";
				strMainWeaponExp		+= uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey( uuData.main_weapon_ids[i] ) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].exp.ToString() : "0";
			}

			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B ), strMainWeaponID );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B ), strMainWeaponLevel );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B ), strMainWeaponAwakening );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B ), strMainWeaponExp );

			// Sub weapons use the same lockstep, comma-per-slot scheme as the main weapons, driven
			// by sub_weapon_ids.
			string strSubWeaponID = string.Empty;
			string strSubWeaponLevel = string.Empty;
			string strSubWeaponAwakening = string.Empty;
			string strSubWeaponExp = string.Empty;
			for( int i = 0; i < uuData.sub_weapon_ids.Length; i++ )
			{
				if( strSubWeaponID != string.Empty )
				{
					strSubWeaponID += ",";
					strSubWeaponLevel += ",";
					strSubWeaponAwakening += ",";
					strSubWeaponExp += ",";
				}

				// As with main weapons, an empty or unknown slot writes "0" into all four strings,
				// keeping the per-slot positions matched.
				strSubWeaponID			+= uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey( uuData.sub_weapon_ids[i] ) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].weapon_id.ToString() : "0";
				strSubWeaponLevel		+= uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey( uuData.sub_weapon_ids[i] ) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].level.ToString() : "0";
				strSubWeaponAwakening	+= uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey( uuData.sub_weapon_ids[i] ) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].awakening.ToString() : "0";
				strSubWeaponExp			+= uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey( uuData.sub_weapon_ids[i] ) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].exp.ToString() : "0";
			}

			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B ), strSubWeaponID );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B ), strSubWeaponLevel );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B ), strSubWeaponAwakening );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B ), strSubWeaponExp );

			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B ), uuData.skin_id );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B ), uuData.awake );
			string strCommandIndex = string.Empty;
			// The command indices are comma-joined like the command list, so [0, 2] becomes "0,2".
			for( int i = 0; i < uuData.commandIndexList.Count; i++ )
			{
				if( i == 0 )
				{
					strCommandIndex += uuData.commandIndexList[i];
				}
				else
				{
					strCommandIndex += "," + uuData.commandIndexList[i];
				}
			}
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B ), strCommandIndex );

			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B ), uuData.exp_light_lv );

			// Command ranks are joined with ':' instead of ','. For example, [1, 3, 2] becomes
			// "1:3:2".
			string strCommandRanks = string.Empty;
			for( int i = 0; i < uuData.commandRanks.Count; i++ )
			{
				if( i == 0 )
				{
					strCommandRanks += uuData.commandRanks[i];
				}
				else
				{
					strCommandRanks += ":" + uuData.commandRanks[i];
				}
			}
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B ), strCommandRanks );

			// The skin table is keyed by unit_id converted to int. If the unit has no entry,
			// NPC_SKIN_LIST_B is sent as an empty string.
			string strSkinList = string.Empty;
			if( Singleton<GameDataManager>.Instance.userSkinData.Data.ContainsKey( System.Convert.ToInt32( uuData.unit_id ) ) )
			{
				// The owned skins for the unit are comma-joined in table order. For example, [10,
				// 11] becomes "10,11".
				for( int si = 0; si < Singleton<GameDataManager>.Instance.userSkinData.Data[System.Convert.ToInt32( uuData.unit_id )].Count; si++ )
				{
					if( si == 0 )
					{
						strSkinList += Singleton<GameDataManager>.Instance.userSkinData.Data[System.Convert.ToInt32( uuData.unit_id )][si];
					}
					else
					{
						strSkinList += ( "," + Singleton<GameDataManager>.Instance.userSkinData.Data[System.Convert.ToInt32( uuData.unit_id )][si] );
					}
				}
			}
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B ), strSkinList );
		}
		else
		{
			// NPC がフレンド以外の場合（リソースNPCとかだったり）
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B ), 0 );
			// The scalar keys get integer 0 and the list keys COMMAND, COMMAND_INDEX_LIST,
			// COMMAND_RANKS and SKIN_LIST get empty strings, matching what the other branch sends
			// for empty data.
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ID_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LV_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_JOB_ID_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_B ), string.Empty );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2 ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2 ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2 ), 0 );

			// The weapon keys here hold integer 0, whereas the other branch always stores strings
			// for them. The value type of these eight keys therefore depends on which branch ran.
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B ), 0 );

			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B ), 0 );

			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B ), 0 );

			// These three list keys use string.Empty, the same value the other branch produces
			// when the corresponding list is empty.
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B ), string.Empty );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B ), 0 );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B ), string.Empty );
			hash.Add( lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B ), string.Empty );
		}
	}
		#endregion // マルチルーム
}
