/*
 * Moves NPC unit entries between the three NPC slots (A, B, C) of a Photon Hashtable of player
 * properties, and blanks the slot that is vacated or dropped. Each slot is a fixed group of keys
 * obtained from lobbyStr.GetPlayerPropaty, covering identity, level, experience, commands, two
 * accessory groups, main and sub weapons, skin, awakening and several list-like strings. The
 * BattleLobby.PartyType value and playerCount decide the rewrite: a later slot's values may first
 * be copied into an earlier one, then a slot is reset, with 0 for numeric keys and string.Empty
 * for the command, command index list, command ranks and skin list keys. Every read and write goes
 * through the same table, so the copy and clear steps depend on running in the order written. The
 * table passed in is modified in place and the same reference is returned.
 */
using System.Collections;
using Photon;
using UnityEngine;
using ExitGames.Client.Photon;

// マルチプレイ用のマネージャー
public partial class MultiPropertyManager : Singleton<MultiPropertyManager>
{
    // NPC情報の更新
    public ExitGames.Client.Photon.Hashtable UpdateFitUnitHash(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type, int playerCount = 1)
    {
        // The switch picks one of three rewrites by party type; any other PartyType value falls
        // through with no change, and hash comes back exactly as given. playerCount defaults to 1,
        // and only the NPC_A and NPC_B branches read it. No local snapshot of the slots is taken,
        // so each line sees what earlier lines already stored, which is why the copy blocks must
        // precede the clear blocks that follow them.
        switch (type)
        {
            // For NPC_A the outcome depends on playerCount. Take slots holding A=x, B=y, C=z:
            // count 1 gives A=y, B=z, C blank; count 2 gives A=y, B blank, C=z; count 3 gives A
            // blank, B=y, C=z. Any other count, such as 0 or 4, matches none of the three tests
            // below and leaves all three slots as they were.
            case BattleLobby.PartyType.NPC_A:
                {
                    // CPU1人
                    if (playerCount == 1)
                    {
                        // NPCをB,Cから引っ張ってきて一人目を埋める
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)];
                        // Each line in this run reads one B key and stores its value under the
                        // matching A key, with no conversion or check, so whatever B held,
                        // including 0 or an empty string from an earlier clear, becomes A's value.
                        // All of these B-to-A copies must run before the C-to-B copies further
                        // down, because those overwrite the very B keys read here.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)];
                        // The command value is moved like the numeric fields; in the clearing
                        // blocks its key is one of the few that receive string.Empty rather than
                        // 0.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)];

                        // Accessory data comes as two parallel groups of unique id, id and rank,
                        // the second marked by the _2 suffix; both groups are copied so A receives
                        // both of B's accessory entries together.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)];

                        // Main and sub weapon each carry four keys, id, level, awakening and exp,
                        // copied in the same order for both weapons and followed by the skin id.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)];

                        // The unit's own awakening key is separate from the two weapon awakening
                        // keys above and is copied on its own.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)];

                        // These four keys close the slot. When a slot is cleared elsewhere in this
                        // method, the command index list, command ranks and skin list become
                        // string.Empty while the exp light level becomes 0.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)];
                        // Second phase: C's values now move into B. Running this before the B-to-A
                        // block would lose B's original unit, since A would then receive C's
                        // values. With the order as written, slots x, y, z become y, z, z at the
                        // end of this phase, and the clearing below removes the leftover copy in
                        // C.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)];

                        // Both C accessory groups move to B along with the unit, keeping the
                        // unique id, id and rank of each group together in one slot.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)];

                        // C's weapon keys move to B in the same id, level, awakening, exp order
                        // used for the A copies above.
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

                        // The last four C keys move to B here; after this line B holds every key C
                        // held, and C itself is still unchanged until the next block.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)];

                        // 三人目のユニットは無しにする
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = 0;
                        // C is blanked only after its values were copied into B, so nothing is
                        // lost. The pattern used in every clear block of this method is 0 for
                        // numeric keys and string.Empty for the command, command index list,
                        // command ranks and skin list keys.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = string.Empty;

                        // Both C accessory groups are set to 0 in unique id, id and rank, so no
                        // accessory entry of the shifted unit stays behind in C.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = 0;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = 0;

                        // C's weapon and skin keys are zeroed here, in the same order in which
                        // they were copied into B.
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

                        // The list-type keys take string.Empty rather than 0, matching the type
                        // they carry in the other clear blocks.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = string.Empty;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = string.Empty;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = string.Empty;
                    }

                    // CPU2人
                    else if (playerCount == 2)
                    {
                        // NPCをBから引っ張ってきて一人目を埋める
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)];
                        // With playerCount 2 only B moves into A; C's keys are neither read nor
                        // written in this branch, so a unit in C stays where it is. Example: slots
                        // x, y, z end as y, blank, z.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)];

                        // The weapon group moves to A as a whole; copying only part of it would
                        // leave A mixing B's weapon id with a level or exp from A's previous unit.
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

                        // The trailing four keys of B go to A, completing the copy before B is
                        // cleared below.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)];

                        // 二人目のユニットは無しにする
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = 0;
                        // B is cleared only after its values reach A, using the same 0 and
                        // string.Empty pattern as the other clear blocks; clearing first would
                        // hand A nothing but blanks.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = string.Empty;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = 0;

                        // B's weapon and skin keys are zeroed; C's matching keys are left alone in
                        // this branch.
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
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = string.Empty;
                    }

                    // CPU3人
                    else if (playerCount == 3)
                    {
                        // 一人目のユニットは無しにする
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = 0;
                        // With playerCount 3 nothing is moved: A is blanked in place while B and C
                        // keep their values, so slots x, y, z become blank, y, z.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = string.Empty;

                        // Both accessory groups of A are zeroed, the _2 group included, so no
                        // accessory entry from A's previous unit remains.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = 0;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = 0;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = 0;

                        // As in the other clear blocks, A's command index list, command ranks and
                        // skin list become string.Empty, while the exp light level becomes 0.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = string.Empty;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = string.Empty;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = string.Empty;
                    }
                }
                // Reached after any NPC_A branch, and also when playerCount lies outside 1 to 3,
                // in which case the table leaves this case unchanged.
                break;

            // For NPC_B slot A is never touched. playerCount 1 shifts C into B and blanks C; every
            // other count, including 0 and 3, takes the else branch and only blanks B. Example
            // with x, y, z: count 1 gives x, z, blank; count 2 gives x, blank, z.
            case BattleLobby.PartyType.NPC_B:
                {
                    // CPU1人
                    if (playerCount == 1)
                    {
                        // NPCをCから引っ張ってきて二人目を埋める
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)];
                        // Only C-to-B copies run here, so no other copy phase competes for the B
                        // keys, but all of them must finish before C is blanked below.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)];

                        // B receives both of C's accessory groups in the same order used for the
                        // other copy runs.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)];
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

                        // The last four C keys move to B; after this B holds all of C's entries.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)];

                        // 三人目のユニットは無しにする
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = 0;
                        // C is blanked after the copy, so its unit now lives only in B.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = string.Empty;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = 0;

                        // C's weapon and skin keys are zeroed only after B took their values a few
                        // lines above.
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
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = string.Empty;
                    }

                    // CPU2人
                    else
                    {
                        // 二人目のユニットは無しにする
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = 0;
                        // This else has no condition, so any playerCount other than 1 ends here; C
                        // keeps its values and only B is reset.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = string.Empty;

                        // Both accessory groups of B are zeroed together with the unit's own keys.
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

                        // B's command index list, command ranks and skin list are reset to
                        // string.Empty, and its exp light level to 0.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = string.Empty;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = 0;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = string.Empty;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = string.Empty;
                    }
                }
                break;

            case BattleLobby.PartyType.NPC_C:
                {
                    // 三人目のユニットは無しにする
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = 0;
                    // For NPC_C playerCount is ignored: C is blanked in place while A and B keep
                    // their values, so slots x, y, z become x, y, blank.
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = 0;
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = 0;
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = 0;
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = 0;
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = string.Empty;

                    // Both accessory groups of C are zeroed, unique id, id and rank alike.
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

                    // C's command index list, command ranks and skin list become string.Empty; the
                    // exp light level goes to 0 like the other numeric keys.
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = string.Empty;
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = 0;
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = string.Empty;
                    hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = string.Empty;
                }
                // After this break control reaches the return with only C's keys changed.
                break;
        }

        // The same table object that came in is returned, already modified; a caller holding the
        // original reference sees the changes whether or not it uses the return value.
        return hash;
    }
}
