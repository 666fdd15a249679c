/*
 * Exchanges every unit property between two slots held in one Photon Hashtable of player
 * properties. The four slots are the leader slot, whose keys are the UNIT_* names plus
 * LEADER_UNIT, and the NPC slots A, B and C. ChangeUnitHash works in three ordered phases. It
 * first reads the 26 values of the slot named by newType into typed locals, then overwrites that
 * slot with the stored values of the slot named by oldType, and finally writes the locals into the
 * oldType slot. Every key is fetched from lobbyStr.GetPlayerPropaty on each access, and the table
 * is changed in place and returned.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public partial class MultiPropertyManager : Singleton<MultiPropertyManager>
{
    /// <summary>
    /// Swaps two slots inside hash and returns that same instance, not a copy, so any caller
    /// already holding the table sees the change. The argument order only decides which side is
    /// retyped. The oldType slot ends up holding long, int and string values built by Convert and
    /// ToString, while the newType slot gets the oldType objects exactly as they were stored. hash
    /// must not be null, because the first indexer access would throw. Equal types, or a newType
    /// that matches none of the four cases, produce no writes at all.
    /// </summary>
    public Hashtable ChangeUnitHash(Hashtable hash, BattleLobby.PartyType newType, BattleLobby.PartyType oldType)
    {
        // Working copies of the values captured from the newType slot. Despite the leader prefix,
        // they hold whichever slot is read first: the leader, NPC A, NPC B or NPC C. Every outer
        // case assigns all 26 locals before its inner switch runs, so these initial zero and empty
        // values never reach the hash. The uid and unit go through Convert.ToInt64, and the level,
        // limit and exp go through Convert.ToInt32. A stored null therefore becomes 0, and a
        // numeric string such as "15" is parsed to 15.
        long wk_leader_uid = 0;
        long wk_leader_unit = 0;
        int wk_leader_lv = 0;
        int wk_leader_limit = 0;
        int wk_leader_exp = 0;
        string wk_leader_command = string.Empty;

        // First accessory group, filled from the ACCE_UNIQUEID, ACCE_ID and ACCE_RANK keys of the
        // slot being read. The unique id and id are converted to long and the rank to int. A rank
        // stored as a long above int.MaxValue makes Convert.ToInt32 throw OverflowException during
        // the read phase, before any key has been written.
        long wk_acce_uid = 0;
        long wk_acce_unit = 0;
        int wk_acce_rank = 0;

        // Second accessory group, read from and written to the keys ending in _2. It is kept apart
        // from the first group so that each accessory's unique id, id and rank travel together. If
        // one of these locals were paired with the wrong key in a write block, one accessory's
        // rank would land on the other accessory in the receiving slot.
        long wk_acce_uid_2 = 0;
        long wk_acce_unit_2 = 0;
        int wk_acce_rank_2 = 0;

        // Main weapon fields are held as strings, not numbers, because each one is read with
        // ToString. A level stored as the int 12 therefore reaches the oldType slot as the string
        // "12". The value moving in the other direction is copied as a plain object and keeps
        // whatever type it had.
        string wk_main_weapon_id = string.Empty;
        string wk_main_lv = string.Empty;
        string wk_main_awake = string.Empty;
        string wk_main_exp = string.Empty;

        // Sub weapon fields follow the same string-only path as the main weapon, field for field.
        // Adding a new unit property means extending these locals, all four read blocks, and both
        // write blocks in each of the twelve inner cases. A key left out of any one of these
        // places would leave that property unswapped for that slot pair.
        string wk_sub_weapon_id = string.Empty;
        string wk_sub_lv = string.Empty;
        string wk_sub_awake = string.Empty;
        string wk_sub_exp = string.Empty;

        // Remaining per-unit values. The skin id, the awakening value and the EXP_LIGHT_LV value
        // are parsed to int through a ToString round trip. The command index list, command ranks
        // and skin list stay as text. Because the int values are parsed from text, a stored int 3
        // and a stored string "3" both give 3, while text such as "3.5" makes Convert.ToInt32
        // throw FormatException.
        int wk_skin_id = 0;
        int wk_awake = 0;
        string wk_comlist = string.Empty;
        int wk_explv = 0;
        string wk_comrank = string.Empty;
        string wk_skinlist = string.Empty;


        // The outer switch picks the slot whose values are captured first. Capturing the newType
        // slot is what lets its values survive being overwritten by the copy phase in the matching
        // inner case. There is no default branch, so a newType outside these four cases skips
        // every block and the hash is returned untouched.
        switch (newType)
        {
            // Leader as the newType slot. All leader values are captured here, and the leader is
            // then exchanged with NPC A, NPC B or NPC C, as chosen by oldType.
            case BattleLobby.PartyType.LeaderUnit:
                // UNIT_UNIQUE_ID pairs with NPC_UNIQUE_ID_x in every exchange, and LEADER_UNIT
                // pairs with NPC_ID_x. The leader's unit id therefore moves under LEADER_UNIT, not
                // under a key with the UNIT_ prefix.
                wk_leader_uid = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)]);
                wk_leader_unit = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)]);
                // Level, limit-over count and exp are read as int. A level stored as the long 80
                // becomes the int 80 here. A stored null becomes 0 rather than failing, so an
                // empty leader level arrives in the NPC slot as 0.
                wk_leader_lv = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)]);
                wk_leader_limit = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)]);
                wk_leader_exp = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)]);
                // The command is read with ToString, unlike the numeric reads above, which go
                // through Convert on the object. A null stored under this key therefore throws
                // NullReferenceException instead of defaulting. The same holds for every ToString
                // read in the four read blocks, including the int values that are parsed from
                // their text.
                wk_leader_command = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)].ToString();

                // The accessory unique id and id are converted directly from the stored object
                // with ToInt64. A boxed int, a boxed long or a numeric string all convert, and
                // only the rank is narrowed to int.
                wk_acce_uid = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)]);
                wk_acce_unit = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)]);
                wk_acce_rank = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)]);

                // The _2 accessory keys are read in the same order as the first group. The inner
                // cases write them back under the matching _2 keys of the other slot, so the two
                // accessories never change places with each other.
                wk_acce_uid_2 = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)]);
                wk_acce_unit_2 = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)]);
                wk_acce_rank_2 = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)]);

                wk_main_weapon_id = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)].ToString().ToString();
                // The main weapon level, awakening and exp are carried as text. Nothing here
                // checks that they hold numbers, so whatever text ToString produces for them is
                // moved across unchanged.
                wk_main_lv = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)].ToString();
                wk_main_awake = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)].ToString();
                wk_main_exp = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)].ToString();

                // Sub weapon id, level, awakening and exp are read as text exactly like the main
                // weapon. After the exchange, the oldType slot holds these as strings even if the
                // leader stored numbers.
                wk_sub_weapon_id = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)].ToString();
                wk_sub_lv = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)].ToString();
                wk_sub_awake = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)].ToString();
                wk_sub_exp = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)].ToString();

                // Convert.ToInt32 receives the ToString text rather than the object, so a number
                // of any width is first printed and then parsed. A skin id stored as the long 1024
                // becomes the int 1024. A value beyond int range throws OverflowException here,
                // before anything has been written.
                wk_skin_id = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)].ToString());
                wk_awake = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)].ToString());
                // The command index list is kept in its ToString form. After the exchange, the
                // oldType slot holds this string under its COMMAND_INDEX_LIST key whatever object
                // the leader held before.
                wk_comlist = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)].ToString();
                // EXP_LIGHT_LV is parsed from its text like the skin id and awakening values. It
                // is written back to the other slot as an int.
                wk_explv = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)].ToString());
                wk_comrank = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)].ToString();
                // This is the last read of the leader block. From here on all 26 leader values
                // live in locals, so the leader keys can be overwritten by the copy phase without
                // losing anything.
                wk_skinlist = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)].ToString();

                // The inner switch names the slot the leader trades with. It has cases only for
                // NPC_A, NPC_B and NPC_C. oldType LeaderUnit, meaning the leader swapping with
                // itself, matches nothing, and the reads above are the only work done.
                switch ( oldType )
                {
                    // Leader exchanged with NPC A. Phase two copies each NPC A value into its
                    // leader key, and phase three writes the saved leader locals into the NPC A
                    // keys. Example: with UNIT_LV 50 and NPC_LV_A 20, wk_leader_lv becomes 50.
                    // UNIT_LV then takes 20 from NPC_LV_A, and finally NPC_LV_A is set to 50.
                    case BattleLobby.PartyType.NPC_A:
                        // These copies move the stored objects as they are, with no Convert or
                        // ToString, so the leader keys take on whatever types NPC A used. Doing
                        // these copies before the NPC A keys are rewritten is what keeps the A
                        // values from being lost. In the opposite order, NPC A would first receive
                        // the leader's values, and copying it back would give the leader its own
                        // values.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)];

                        // Accessory keys move the same way. UNIT_ACCE_UNIQUEID, UNIT_ACCE_ID and
                        // UNIT_ACCE_RANK pair with their NPC_ACCE_*_A counterparts. The
                        // UNIT_ACCE_*_2 keys pair with NPC_ACCE_*_A_2 in the next group.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)];

                        // Weapon values move onto the leader as stored objects. The reverse
                        // direction, further down, writes the string locals. A main weapon level
                        // kept as an int on NPC A therefore stays an int on the leader, while the
                        // leader's level arrives on NPC A as a string.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)];

                        // Skin id, awakening, command index list, EXP_LIGHT_LV, command ranks and
                        // skin list complete the 26 copied keys. If a key were missing from this
                        // block, the leader would keep its own value while NPC A received a copy
                        // of it. Both slots would then hold the same value for that property.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)];


                        // Phase three writes the captured leader values into NPC A. Each value is
                        // now a boxed long, int or string created in the read phase.
                        // NPC_UNIQUE_ID_A therefore holds a long and NPC_LV_A an int, however the
                        // leader stored them.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = wk_leader_exp;
                        // wk_leader_command came from ToString, so NPC_COMMAND_A holds a string
                        // after this exchange even if the leader's command was stored as some
                        // other type.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = wk_leader_command;

                        // The first accessory of the leader moves into NPC A as long, long and
                        // int. A rank the leader stored as text, such as "4", is now stored on NPC
                        // A as the int 4.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = wk_acce_rank_2;

                        // The main weapon strings land on NPC A. Together with the copy phase
                        // above, only this side of the pair is normalized to text.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = wk_sub_exp;

                        // Skin id and awakening are written to NPC A as ints. EXP_LIGHT_LV follows
                        // as an int in the next group, while the list fields stay strings.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = wk_awake;

                        // These four keys close the NPC A write block. At this point all 26
                        // NPC_*_A keys hold the leader's former values and all 26 leader keys hold
                        // NPC A's former values.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = wk_skinlist;

                        // Ends the leader–NPC A exchange. The outer break that follows keeps the
                        // other read blocks from running, so each call changes at most one pair of
                        // slots.
                        break;
                    // Leader exchanged with NPC B, key for key like the NPC A case but using the
                    // _B keys. Example: with LEADER_UNIT 1001 and NPC_ID_B 2002, LEADER_UNIT ends
                    // as the stored 2002 object, and NPC_ID_B ends as the long 1001.
                    case BattleLobby.PartyType.NPC_B:
                        // The leader keys are again filled from NPC B first. If this block and the
                        // locals block below were swapped, NPC B would first take the leader's
                        // values. The leader would then copy those back and keep its own values,
                        // and NPC B's values would be lost.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)];



                        // The saved leader values are written into NPC B as long, int or string.
                        // After this, NPC B's previous values exist only in the leader keys.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)] = wk_awake;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = wk_skinlist;

                        // Ends the leader–NPC B exchange. NPC A and NPC C are not read or written
                        // on this path.
                        break;
                    // Leader exchanged with NPC C. The _C keys, including the _C_2 accessory keys,
                    // play the same part the A and B keys played in the cases above.
                    case BattleLobby.PartyType.NPC_C:
                        // No conversion runs in this direction. NPC C values are copied to the
                        // leader even if they would not parse as numbers, and only the read phase
                        // can throw.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)];



                        // The leader locals are written into NPC C. A caller that needs the
                        // previous C values must take its own copy before calling, because the
                        // method returns the modified table and nothing else.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)] = wk_awake;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = wk_skinlist;

                        // Ends the leader–NPC C exchange.
                        break;
                }

                // Leaves the leader case. hash is returned below with the leader and the chosen
                // NPC slot exchanged.
                break;

            // NPC A as the newType slot. A's values are captured first, then exchanged with the
            // leader, NPC B or NPC C as oldType selects.
            case BattleLobby.PartyType.NPC_A:
                // The same conversions as the leader read block, applied to the NPC_*_A keys.
                // NPC_ID_A feeds wk_leader_unit, because the shared locals hold whichever slot is
                // captured.
                wk_leader_uid = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)]);
                wk_leader_unit = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)]);
                wk_leader_lv = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)]);
                wk_leader_limit = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)]);
                wk_leader_exp = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)]);
                wk_leader_command = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)].ToString();

                // NPC A's accessory ids are read as long and its rank as int. A null id stored on
                // A becomes 0 here, and it will be written to the other slot as the long 0.
                wk_acce_uid = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)]);
                wk_acce_unit = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)]);
                wk_acce_rank = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)]);

                wk_acce_uid_2 = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)]);
                wk_acce_unit_2 = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)]);
                wk_acce_rank_2 = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)]);

                // NPC A's weapon values become strings here. If A stored them as numbers, the slot
                // that receives them after the exchange holds text instead.
                wk_main_weapon_id = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)].ToString();
                wk_main_lv = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)].ToString();
                wk_main_awake = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)].ToString();
                wk_main_exp = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)].ToString();

                wk_sub_weapon_id = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)].ToString();
                wk_sub_lv = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)].ToString();
                wk_sub_awake = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)].ToString();
                wk_sub_exp = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)].ToString();

                // The skin id is parsed from its text. A skin id on NPC A stored as the string "7"
                // and one stored as the int 7 both give 7.
                wk_skin_id = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)].ToString());
                wk_awake = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)].ToString());
                wk_comlist = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)].ToString();
                wk_explv = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)].ToString());
                wk_comrank = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)].ToString();
                wk_skinlist = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)].ToString();

                // Inner switch for NPC A, with cases LeaderUnit, NPC_B and NPC_C. oldType NPC_A
                // matches none of them, so the table is left as it was.
                switch ( oldType )
                {
                    // NPC A exchanged with the leader. This swaps the same pair as newType
                    // LeaderUnit with oldType NPC_A, but in the other direction: NPC A takes the
                    // leader's stored objects and the leader takes typed locals. Example: with
                    // UNIT_EXP 3000 and NPC_EXP_A 120, wk_leader_exp is 120. NPC_EXP_A then takes
                    // 3000, and UNIT_EXP becomes the int 120.
                    case BattleLobby.PartyType.LeaderUnit:
                        // NPC A is overwritten with the leader's stored objects before the leader
                        // keys are reset from the locals. This is the reverse of the copy phase in
                        // the leader case.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)];


                        // The captured NPC A values go into the leader keys, LEADER_UNIT included,
                        // as longs, ints and strings.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)] = wk_leader_command;

                        // NPC A's first accessory moves onto the leader's UNIT_ACCE keys. The _2
                        // group follows with the same long, long and int types.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)] = wk_acce_rank_2;

                        // NPC A's weapon strings become the leader's weapon values, so the
                        // leader's weapon keys hold text after this exchange.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)] = wk_sub_exp;

                        // Skin id and awakening land on the leader as ints, EXP_LIGHT_LV as an
                        // int, and the three list-like fields as strings.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)] = wk_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)] = wk_skinlist;
                        break;
                    // NPC A exchanged with NPC B. Example: with NPC_ACCE_RANK_A 2 and
                    // NPC_ACCE_RANK_B 5, wk_acce_rank is 2. NPC_ACCE_RANK_A then takes 5 from B,
                    // and NPC_ACCE_RANK_B is set to the int 2.
                    case BattleLobby.PartyType.NPC_B:
                        // Copies B into A as stored objects. A's old values survive only because
                        // the read phase has already captured them.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)];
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
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)];



                        // The saved A values are written into B. NPC_UNIQUE_ID_B and NPC_ID_B
                        // receive A's unique id and id as longs.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)] = wk_awake;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = wk_skinlist;

                        // Ends the A–B exchange. The leader and NPC C keys are untouched on this
                        // path.
                        break;
                    // NPC A exchanged with NPC C, built like the A–B case but using the _C keys.
                    case BattleLobby.PartyType.NPC_C:
                        // The copy sources are the NPC_*_C keys. This includes NPC_ACCE_*_C_2, so
                        // C's second accessory moves into A's _A_2 keys, not into A's first
                        // accessory.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)];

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
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)];



                        // A's saved values go into C. Together with the copies above, A and C have
                        // now traded all 26 keys.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)] = wk_awake;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = wk_skinlist;
                        break;
                }

                // Leaves the NPC A case. Only the pair named by newType and oldType has changed.
                break;

            // NPC B as the newType slot, exchanged with the leader, NPC A or NPC C.
            case BattleLobby.PartyType.NPC_B:
                // B's values are read into the same locals every case uses, with the same
                // conversions. A B key holding non-numeric text for a numeric field stops the call
                // with FormatException before anything changes.
                wk_leader_uid = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)]);
                wk_leader_unit = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)]);
                wk_leader_lv = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)]);
                wk_leader_limit = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)]);
                wk_leader_exp = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)]);
                wk_leader_command = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)].ToString();

                wk_acce_uid = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)]);
                wk_acce_unit = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)]);
                wk_acce_rank = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)]);

                wk_acce_uid_2 = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)]);
                wk_acce_unit_2 = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)]);
                wk_acce_rank_2 = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)]);

                // B's weapon fields are captured as strings, so whichever slot receives them
                // stores text.
                wk_main_weapon_id = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)].ToString();
                wk_main_lv = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)].ToString();
                wk_main_awake = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)].ToString();
                wk_main_exp = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)].ToString();

                wk_sub_weapon_id = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)].ToString();
                wk_sub_lv = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)].ToString();
                wk_sub_awake = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)].ToString();
                wk_sub_exp = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)].ToString();

                // B's skin id and awakening are parsed through their text, like the other read
                // blocks. A fractional or non-numeric value here throws before the exchange
                // starts.
                wk_skin_id = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)].ToString());
                wk_awake = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)].ToString());
                wk_comlist = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)].ToString();
                wk_explv = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)].ToString());
                wk_comrank = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)].ToString();
                wk_skinlist = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)].ToString();

                // Inner switch for B. oldType NPC_B has no case, so B exchanged with itself is a
                // no-op.
                switch ( oldType )
                {
                    // NPC B exchanged with the leader. Passing (NPC_B, LeaderUnit) or (LeaderUnit,
                    // NPC_B) exchanges the same pair of slots. The only difference is which side
                    // receives the retyped values.
                    case BattleLobby.PartyType.LeaderUnit:
                        // NPC B takes the leader's stored objects. UNIT_UNIQUE_ID goes to
                        // NPC_UNIQUE_ID_B and LEADER_UNIT goes to NPC_ID_B.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)];


                        // B's saved values fill the leader keys. Example: NPC_SKIN_ID_B stored as
                        // "12" was parsed to 12, so UNIT_SKIN_ID ends as the int 12.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)] = wk_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)] = wk_skinlist;
                        break;
                    // NPC B exchanged with NPC A. This is the same pair the NPC A case handles
                    // with oldType NPC_B, run from the other side.
                    case BattleLobby.PartyType.NPC_A:
                        // A's objects are copied into B before B's captured values are written
                        // into A.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)];



                        // B's saved values are written into A. NPC_COMMAND_A and the three list
                        // fields end up as strings.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = wk_awake;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = wk_skinlist;
                        break;
                    // NPC B exchanged with NPC C.
                    case BattleLobby.PartyType.NPC_C:
                        // C is copied into B first. Writing the locals into C before this block
                        // would make B receive its own values back.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)];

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
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)];



                        // B's captured values go into C. NPC_LV_C and NPC_EXP_C are now ints
                        // whatever type B had used.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)] = wk_awake;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = wk_skinlist;
                        break;
                }

                // Leaves the NPC B case. Each outer case ends with a break, so no case falls
                // through into the next read block.
                break;


            // NPC C as the newType slot, exchanged with the leader, NPC A or NPC B.
            case BattleLobby.PartyType.NPC_C:
                // Reads use the NPC_*_C keys. Each read block covers the same 26 fields, so the
                // inner cases can write every local back.
                wk_leader_uid = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)]);
                wk_leader_unit = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)]);
                wk_leader_lv = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)]);
                wk_leader_limit = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)]);
                wk_leader_exp = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)]);
                wk_leader_command = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)].ToString();

                wk_acce_uid = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)]);
                wk_acce_unit = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)]);
                wk_acce_rank = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)]);

                wk_acce_uid_2 = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)]);
                wk_acce_unit_2 = System.Convert.ToInt64(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)]);
                wk_acce_rank_2 = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)]);

                // C's weapon id, level, awakening and exp are captured as text for the receiving
                // slot.
                wk_main_weapon_id = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)].ToString();
                wk_main_lv = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)].ToString();
                wk_main_awake = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)].ToString();
                wk_main_exp = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)].ToString();

                wk_sub_weapon_id = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)].ToString();
                wk_sub_lv = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)].ToString();
                wk_sub_awake = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)].ToString();
                wk_sub_exp = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)].ToString();

                // C's skin id is parsed. Whatever type C stored, the slot that receives it ends up
                // with a plain int.
                wk_skin_id = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)].ToString());
                wk_awake = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)].ToString());
                wk_comlist = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)].ToString();
                wk_explv = System.Convert.ToInt32(hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)].ToString());
                wk_comrank = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)].ToString();
                wk_skinlist = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)].ToString();

                // Inner switch for C. oldType NPC_C leaves the table as it was.
                switch ( oldType )
                {
                    // NPC C exchanged with the leader. Example: with UNIT_MAIN_WEAPON_LEVEL the
                    // int 10 and NPC_MAIN_WEAPON_LEVEL_C the int 4, wk_main_lv is "4".
                    // NPC_MAIN_WEAPON_LEVEL_C then takes the int 10, and the leader key ends as
                    // the string "4".
                    case BattleLobby.PartyType.LeaderUnit:
                        // The leader's stored objects are copied into C before C's captured values
                        // overwrite the leader keys.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)];


                        // C's saved values go into the leader keys, with LEADER_UNIT taking C's
                        // NPC id as a long.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING)] = wk_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST)] = wk_skinlist;
                        break;
                    // NPC C exchanged with NPC A. This is the mirror of the A–C exchange in the
                    // NPC A case.
                    case BattleLobby.PartyType.NPC_A:
                        // A's objects are copied into C. C's previous values are held only in the
                        // locals until the write below.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)];



                        // C's saved values are written into A. A's unique id and id become longs.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = wk_awake;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = wk_skinlist;
                        break;
                    // NPC C exchanged with NPC B. Example: with NPC_LIMIT_OVER_NUM_C 1 and
                    // NPC_LIMIT_OVER_NUM_B 3, wk_leader_limit is 1. C then takes 3, and
                    // NPC_LIMIT_OVER_NUM_B is set to the int 1.
                    case BattleLobby.PartyType.NPC_B:
                        // B's objects are copied into C.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)];

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)];
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)];



                        // C's saved values are written into B, completing the 26-key exchange
                        // between B and C.
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = wk_leader_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = wk_leader_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = wk_leader_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = wk_leader_limit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = wk_leader_exp;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = wk_leader_command;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = wk_acce_uid;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = wk_acce_unit;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = wk_acce_rank;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = wk_acce_uid_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = wk_acce_unit_2;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = wk_acce_rank_2;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)] = wk_main_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)] = wk_main_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)] = wk_main_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)] = wk_main_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)] = wk_sub_weapon_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)] = wk_sub_lv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)] = wk_sub_awake;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)] = wk_sub_exp;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)] = wk_skin_id;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)] = wk_awake;

                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = wk_comlist;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = wk_explv;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = wk_comrank;
                        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = wk_skinlist;
                        break;
                }

                // Leaves the NPC C case.
                break;
        }

        // Returns the same table that was passed in. Each exchange writes both slots in full, so a
        // second call with the same two types restores the original values. After the second call,
        // both slots hold those values in their long, int or string forms.
        return hash;
    }
}
