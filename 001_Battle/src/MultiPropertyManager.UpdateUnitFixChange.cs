/*
 * Shifts NPC party-slot data inside a Photon Hashtable of player properties after a slot is
 * dissolved. When the B slot goes, each B field is written over the matching A field and B is
 * reset. When the C slot goes, C's fields fill A if A's unique id reads "0" and fill B otherwise,
 * and then C is reset. Every key is built by lobbyStr.GetPlayerPropaty from a PLAYER_PROPATY
 * value, so the A, B and C keys differ only in their enum member. The hash is changed in place and
 * the same instance is returned, and any other remove_type returns it untouched.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class MultiPropertyManager : Singleton<MultiPropertyManager>
{

     /// <summary>
     /// 解散した場合にNPCを元に戻します
     /// </summary>
     /// <param name="hash"> 変更するhash </param>
     /// <param name="remove_type">解散したパーティタイプ</param>
     public Hashtable UpdateUnitFixChange(Hashtable hash , BattleLobby.PartyType remove_type)
     {

          // Only NPC_B and NPC_C are handled here; for any other PartyType neither branch runs and
          // no key is written.
          if (remove_type == BattleLobby.PartyType.NPC_B)
          {
               // All 26 copies in this block run before any B key is reset below. In the reverse
               // order A would receive the reset zeros and empty strings instead of B's data.
               // Whatever A held before is overwritten without being kept anywhere.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)];
               // No line here checks that the B key exists before reading it; each line simply
               // reads the B key through the indexer and assigns the result to the A key.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)];
               // Level, limit-over count and exp are carried over as they are, with nothing
               // recomputed or compared against A's old values, so A ends up equal to B for each
               // listed key.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)];
               // The accessory group has three keys per slot (unique id, id, rank), and the _2
               // keys repeat the same three; both groups are moved here so that the pairing on the
               // A side is the same as it was on B.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)];
			   hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)];
               // Main and sub weapon each contribute four keys (id, level, awakening, exp), and
               // both are copied in the same order.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)];
               // Skin id and skin list are separate keys; the id is moved here and the list, a
               // text-valued key, is moved at the end of the block.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)];
               // EXP_LIGHT_LV sits among the text-valued keys in this list but is numeric on the
               // reset side; it is set back to 0, not string.Empty.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)];
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)];
               // A key added to the slot layout has to be added by hand to this copy list, the B
               // reset list, both C copy branches and the C reset list, since no loop walks the
               // fields.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)];


               // B is reset only after its values have reached A. Numeric keys take int 0, whose
               // ToString() is "0", which matches the test the NPC_C branch uses to treat a unique
               // id as an empty slot.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = 0;
               // Four keys per slot are reset to string.Empty instead of 0: this one,
               // COMMAND_INDEX_LIST, COMMAND_RANKS and SKIN_LIST.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = string.Empty;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = 0;
               // The second accessory set is reset with the same int 0 as the first.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = 0;
               // All eight weapon keys, four for main and four for sub, are reset to 0.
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
               // After this line B holds no NPC data and A holds what B had. No C key is read or
               // written in this branch.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = string.Empty;

          }
          else if (remove_type == BattleLobby.PartyType.NPC_C)
          {
               // Picks the target slot for C's data from A's unique id. The value goes through
               // ToString(), so an int 0 and a string "0" both count as an empty A. For example, A
               // id 0 gives "0", so C moves to A; A id 1234 gives "1234", so C moves to B. The A
               // key has to be present, because ToString() is called on the value read from it.
               if (hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)].ToString() == "0")
               {
                    // A is empty here, so all 26 C fields go to A and B is left as it is.
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)];
					// The _2 accessory keys are taken from C's _2 keys, keeping the second set
					// matched with the first.
					hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)];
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
                    // B is neither read nor written in this branch, so a B slot that was empty
                    // stays empty.
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)];


               }
               else
               {
                    // A is occupied, so C's fields go to B instead. B's current values are written
                    // over without being checked first, and A is left as it was.
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)];
					// As in the A branch, the _2 accessory keys follow their base keys.
					hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)];
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)];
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
                    // This is the last key moved to B; the C reset below runs after either branch
                    // finishes.
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)];
               }

               // Runs for both targets, and only after the copy, so C's values reach A or B before
               // C is set back to 0. Afterwards C's unique id reads "0" like that of any reset
               // slot.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = 0;
               // Same split as the B reset: COMMAND, COMMAND_INDEX_LIST, COMMAND_RANKS and
               // SKIN_LIST get string.Empty, and every other C key gets int 0.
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
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = string.Empty;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = 0;
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = string.Empty;
               // After this line C is empty and exactly one of A or B holds C's former data.
               hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = string.Empty;


          }
          // The returned object is the same hash that was passed in, already changed, so a caller
          // holding its own reference sees the changes even without using the return value.
          return hash;
     }

}
