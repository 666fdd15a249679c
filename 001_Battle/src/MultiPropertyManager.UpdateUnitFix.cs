/*
 * Shifts NPC unit data between the lettered slot groups A, B and C inside a Photon player-property
 * Hashtable, so that a filled slot moves toward A, and returns that same Hashtable after editing
 * it in place. A slot counts as empty when the value under its NPC_UNIQUE_ID key prints as "0".
 * Every key comes from lobbyStr.GetPlayerPropaty with a LobbyString.PLAYER_PROPATY member, and a
 * move is always two blocks: 26 field-by-field copies into the target slot, then 26 resets of the
 * source slot. PhotonNetwork.room.playerCount picks the move: with one player, a filled C goes to
 * A or else to B; with two, a filled B goes to A.
 */
using System.Collections;
using UnityEngine;

using ExitGames.Client.Photon;

public partial class MultiPropertyManager : Singleton<MultiPropertyManager>
{
    //スロットをずらして入室した時に呼び出すメソッド
    public ExitGames.Client.Photon.Hashtable UpdateUnitFix(ExitGames.Client.Photon.Hashtable hash)
    {
        // The player count picks the branch, and any count other than 1 or 2 reaches the final
        // return with the table untouched. PhotonNetwork.room is read with no null check, so this
        // assumes the client is already in a room. In the one-player branch C is the only slot
        // that is moved; A and B are only tested for emptiness, in that order.
        if (PhotonNetwork.room.playerCount == 1 )
        {
            // Emptiness is judged by comparing ToString() with "0", so an integer 0 and the string
            // "0" both read as empty. The value under each tested key must be non-null, because
            // ToString is called on it directly.
            if (hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)].ToString() == "0" )
            {
                // Returning here matters: without it, an empty C with an empty A would still run
                // the copy block below and overwrite every A field with C's reset values.
                return hash;
            }
            else if (hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)].ToString() == "0" )
            {
                //ユニット情報を上に詰める
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)];
                // A is tested before B, so when both are empty the unit lands in A and B stays
                // empty. Example: A id 0, B id 0, C id 57 ends as A 57, B 0, C 0. The copies run
                // before the C reset further down; swapping the two blocks would copy the reset
                // values into A instead of the unit.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)];
                // This field is one of four (with the command index list, command ranks and skin
                // list) that the reset block sets to string.Empty rather than 0; here it is copied
                // as-is like the numeric fields, so A receives whatever type C held.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)];
                // The _2 keys form a second accessory set with the same three fields as the first
                // set above, and both sets are moved.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)];
                // The main weapon and then the sub weapon each move as four fields: id, level,
                // awakening and exp.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)];
                // This is the last of the 26 copied fields. A field added to a slot needs a
                // matching line in each of the three copy blocks and each of the three reset
                // blocks of this method, or its value stays behind in the source slot.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)];

                //新しくあけたC枠を見えないようにする
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = 0;
                // Numeric fields go back to the integer 0. The unique id reset on the line before
                // is what the "0" test reads, so it is what makes C count as empty on a later
                // call; the remaining zeros only clear the leftover details.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = 0;
                // The command is reset to string.Empty, not 0, matching the other three fields
                // that get string.Empty below.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = string.Empty;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)] = 0;
                // Reset to string.Empty like the command above, not to 0.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = string.Empty;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = string.Empty;
                // After this line C holds only zeros and empty strings, and A holds the unit that
                // was in C.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = string.Empty;
            }
            else if (hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)].ToString() == "0" )
            {
                //ユニット情報を上に詰める
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)];
                // Reached only when C is filled and A is filled but B is empty, so C moves into B
                // with the same 26 fields as the A branch, written to the B keys. Example: A id
                // 12, B id 0, C id 57 ends as A 12, B 57, C 0.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)];
                // One of the four fields reset to string.Empty instead of 0 in the block below;
                // copied here unchanged.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)];
                // Second accessory set, moved in the same way as the first.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)];
                // Main and sub weapon fields follow, four each, as in the A branch.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)];
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)];
                // Last of the 26 copies. When A, B and C are all filled, none of the one-player
                // branches runs and the table comes back as it was passed in.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)];

                //新しくあけたC枠を見えないようにする
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = 0;
                // Same reset as in the A branch, done after the copies so B keeps C's values.
                // Numeric fields get 0, and the four command and list fields get string.Empty.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = 0;
                // string.Empty rather than 0, as for the command in the A branch.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = string.Empty;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)] = 0;
                // Reset to string.Empty, not 0, like the other list fields.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = string.Empty;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = 0;
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = string.Empty;
                // C's unique id was zeroed at the start of this block, so a second call now takes
                // the early return.
                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = string.Empty;
            }
        }
        else if (PhotonNetwork.room.playerCount == 2 && hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)].ToString() != "0" &&
                                                hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)].ToString() == "0" )
        {
            //B枠にユニットが配置されていてもA枠にいない場合は入れ替える
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)];
            // Taken only when playerCount is 2, B's id is not "0" and A's id is "0". The && stops
            // at the B test when B is empty, so A's key is read only when B is filled. C is
            // neither read nor changed on this path. Example: A id 0, B id 31, C id 57 ends as A
            // 31, B 0, C 57.
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)];
            // One of the four fields the B reset below sets to string.Empty; copied here
            // unchanged.
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)];
            // Second accessory set, moved like the first.
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)];
            // Main weapon, then sub weapon, four fields each.
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)];
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)];
            // Last of the 26 copies; the B reset has to come after this line so A keeps B's
            // values.
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)];

            //B枠は誰もいないようにする
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = 0;
            // Numeric B fields are set to 0; B's unique id, zeroed just before, is what makes B
            // read as empty afterwards.
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = 0;
            // string.Empty rather than 0, the same as in the C resets.
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = string.Empty;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = string.Empty;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = 0;
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = string.Empty;
            // After this line, B holds only zeros and empty strings, and A holds the unit that was
            // in B.
            hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = string.Empty;

        }

        // Every path returns the same Hashtable instance it was given, edited in place, so a
        // caller that still holds the argument also sees the changes.
        return hash;
    }
}
