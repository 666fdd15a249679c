/*
 * Decides whether a Photon lobby room should appear in the search results. It reads the room's
 * custom properties (quest type, event type, quest ID, difficulty ID) and looks up the matching
 * quest entry in CacheManager's master tables. CheckSearchRoomOption filters by the IsEvent and
 * IsMulti category flags and the ClassMin..ClassMax rank window. CheckSearchRoomOption2 instead
 * requires the room's event ID and level to appear in the refine lists. Both methods replace
 * lobbyStr at the start of each call, so nothing carries over between checks, and the public
 * fields are the only inputs a caller sets beforehand.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections.Generic;

public class SearchRoomFunction : MonoBehaviour
{
    /// <summary>
    /// Property-name helper; each check replaces it with a new instance, so its earlier value is
    /// never reused.
    /// </summary>
    LobbyString lobbyStr;

    /// <summary>
    /// Category switches read by CheckSearchRoomOption. Both on keeps free battles and event
    /// quests, only IsEvent keeps event rooms except ONEMORE, only IsMulti keeps non-raid rooms,
    /// and both off rejects every room.
    /// </summary>
    public bool IsEvent = true;
    public bool IsMulti = true;
    /// <summary>
    /// Inclusive rank window compared with a quest's required level or rank in
    /// CheckSearchRoomOption; the defaults 1..9 apply until a caller assigns other values.
    /// </summary>
    public int ClassMax = 9;
    public int ClassMin = 1;
    /// <summary>
    /// Whitelists read only by CheckSearchRoomOption2. An empty list makes every branch that loops
    /// over it end without a match. LevelIDRefineList is compared with the quest's level in all
    /// three branches.
    /// </summary>
    public List<int> EventIDRefineList = new List<int>();
    public List<int> RaidIDRefineList = new List<int>();
    public List<int> LevelIDRefineList = new List<int>();

    /// <summary>
    /// Has no body, so calling it before a search leaves every field as it was.
    /// </summary>
    public void Init()
    {

    }

    /// <summary>
    /// Returns true when the room passes the category flags and the rank window. A room whose quest
    /// type matches no case, or that fails no check, falls through to the final true.
    /// </summary>
    public bool CheckSearchRoomOption(RoomInfo info)
    {
        // photonの情報を取得
        lobbyStr = new LobbyString();
        // Every lookup below reads from this table, and the master-data keys are these property
        // values converted with ToString.
        Hashtable customProperty = info.customProperties;

        // With both categories on, the quest type chooses the master table and the rank rule.
        // Quest types other than MULTIQUEST and EVENTMULTIQUEST match no case and are accepted
        // without a check.
        if (IsEvent && IsMulti)
        {
            switch ((GameDataManager.QuestType)customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)])
            {
                // フリーバトルの際
                case GameDataManager.QuestType.MULTIQUEST:
                    // MultiQuestMasterData is indexed by difficulty first, then quest ID, the
                    // reverse of the raid and event tables. When unlock_quest is -1 the lower
                    // bound gets one level of slack: required_lv 4 with ClassMin 5 passes, because
                    // 4 + 1 is not below 5.
                    if (CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].unlock_quest == -1)
                    {
                        if ((CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].required_lv + 1) < ClassMin ||
                        CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].required_lv > ClassMax)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Otherwise required_lv must lie inside ClassMin..ClassMax, so the same
                        // required_lv 4 with ClassMin 5 is rejected here.
                        if (CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].required_lv < ClassMin ||
                           CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].required_lv > ClassMax)
                        {
                            return false;
                        }
                    }
                    break;

                case GameDataManager.QuestType.EVENTMULTIQUEST:

                    // Event rooms split by event type: Raid uses the rank bounds from
                    // RaidQuestMasterData, and every other event type uses required_lv from
                    // EventMultiQuestMasterData.
                    switch ((GameDataManager.EventType)customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                    {
                        case GameDataManager.EventType.Raid:

                            // Raid rank rules treat a required_minrank or required_maxrank of 0 as
                            // an open bound. When both are 0 the room is accepted immediately and
                            // the window is never consulted.
                            if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_minrank == 0 &&
                            CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_maxrank == 0)
                            {
                                return true;
                            }
                            else if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_minrank == 0)
                            {
                                // Only an upper rank is set, so the room is rejected when it lies
                                // wholly below the window, e.g. required_maxrank 3 with ClassMin
                                // 5.
                                if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_maxrank < ClassMin)
                                {
                                    return false;
                                }
                            }
                            else if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_maxrank == 0)
                            {
                                // Only a lower rank is set, so the room is rejected when it starts
                                // above the window, e.g. required_minrank 10 with ClassMax 9.
                                if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_minrank > ClassMax)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // Both ranks are set, so the room's range must sit inside the
                                // window: minrank 2 to maxrank 6 passes for a window of 1..9 but
                                // fails for 3..9.
                                if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_minrank < ClassMin ||
                           CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_maxrank > ClassMax)
                                {
                                    return false;
                                }
                            }
                            break;


                        default:
                            // Non-raid event quests are keyed quest ID first and must have
                            // required_lv within ClassMin..ClassMax; e.g. required_lv 7 fails a
                            // window of 1..6.
                            if (CacheManager.EventMultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_lv < ClassMin ||
                                    CacheManager.EventMultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_lv > ClassMax)
                            {
                                return false;
                            }
                            break;
                    }

                    break;
            }
        }
        else if (IsEvent)
        {
            //イベントフリーバトルに絞り込む
            if ((int)customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.ONEMORE)
            {
                //ひとりでもう一戦はのぞく
                return false;
            }

            // With only IsEvent on, ONEMORE rooms have already been rejected. The event type then
            // selects the same raid and event-quest rules as in the combined branch.
            switch ((GameDataManager.EventType)customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
            {
                case GameDataManager.EventType.Raid:

                    // Same open-bound rules as the combined branch: a 0 rank is an open bound, and
                    // both 0 accepts the room immediately.
                    if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_minrank == 0 &&
                    CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_maxrank == 0)
                    {
                        return true;
                    }
                    else if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_minrank == 0)
                    {
                        if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_maxrank < ClassMin)
                        {
                            return false;
                        }
                    }
                    else if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_maxrank == 0)
                    {
                        if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_minrank > ClassMax)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_minrank < ClassMin ||
                       CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_maxrank > ClassMax)
                        {
                            return false;
                        }
                    }
                    break;

                default:
                    // Same required_lv window check against EventMultiQuestMasterData as the
                    // combined branch.
                    if (CacheManager.EventMultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_lv < ClassMin ||
                CacheManager.EventMultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].required_lv > ClassMax)
                    {
                        return false;
                    }
                    break;
            }
        }
        else if (IsMulti)
        {
            //フリーバトルに絞り込む
            if ((int)customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == (int)GameDataManager.QuestType.RAID)
            {
                //レイドはのぞく
                return false;
            }

            // With only IsMulti on, raid-type rooms were rejected above. Every remaining room is
            // checked in MultiQuestMasterData with the same unlock_quest slack rule as the
            // MULTIQUEST case.
            if (CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].unlock_quest == -1)
            {
                if ((CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].required_lv + 1) < ClassMin ||
                CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].required_lv > ClassMax)
                {
                    return false;
                }
            }
            else
            {
                if (CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].required_lv < ClassMin ||
                   CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].required_lv > ClassMax)
                {
                    return false;
                }
            }
        }
        else
        {
            // Neither category is selected, so no room can match.
            return false;
        }
        // Reached only when no check above rejected the room.
        return true;
    }

    /// <summary>
    /// Whitelist filter that returns true only when the room's event ID and quest level both appear
    /// in the refine lists. Every other path, including unlisted quest types, guild raids and empty
    /// lists, ends in false.
    /// </summary>
    public bool CheckSearchRoomOption2(RoomInfo info)
    {
        // photonの情報を取得
        lobbyStr = new LobbyString();
        Hashtable customProperty = info.customProperties;

        switch ((GameDataManager.QuestType)customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)])
        {
            // フリーバトルの際
            case GameDataManager.QuestType.MULTIQUEST:

                //イベントIDをマスターから定義
                for (int i = 0; i < EventIDRefineList.Count; i++)
                {
                    // A free-battle room can match only if at least one selected event is an
                    // Intrusion event; its quest level is then searched for in LevelIDRefineList.
                    // That level check does not depend on which event matched, so it gives the
                    // same answer for every Intrusion event in the list.
                    if (CacheManager.EventMasterData[EventIDRefineList[i].ToString()].event_type == (int)GameDataManager.EventType.Intrusion)
                    {
                        //もしidがひとつでも同じなら
                        for (int j = 0; j < LevelIDRefineList.Count; j++)
                        {
                            if(LevelIDRefineList[j] == CacheManager.MultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].level)
                            {
                                return true;
                            }
                        }
                    }
                }
                break;

            case GameDataManager.QuestType.EVENTMULTIQUEST:

                switch ((GameDataManager.EventType)customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
                {
                    //いつかくるかもしれないのでギルドレイドは拡張性あるように
                    case GameDataManager.EventType.GuildRaid:
                        // Guild raid rooms are always excluded by this filter.
                        return false;

                    case GameDataManager.EventType.Raid:

                        for (int i = 0; i < RaidIDRefineList.Count; i++)
                        {
                            // Raid rooms need their event_id in RaidIDRefineList and their level
                            // in LevelIDRefineList. For example, RaidIDRefineList {12} with
                            // LevelIDRefineList {2, 3} accepts event 12 at level 3 but not at
                            // level 4.
                            if (RaidIDRefineList[i] == CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].event_id)
                            {
                                for (int j = 0; j < LevelIDRefineList.Count; j++)
                                {
                                    if (LevelIDRefineList[j] == CacheManager.RaidQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].level)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }

                        break;


                    default:

                        for (int i = 0; i < EventIDRefineList.Count; i++)
                        {
                            // Other event rooms use the same event-then-level match, with
                            // EventIDRefineList and EventMultiQuestMasterData keyed quest ID
                            // first.
                            if (EventIDRefineList[i] == CacheManager.EventMultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].event_id)
                            {
                                for (int j = 0; j < LevelIDRefineList.Count; j++)
                                {
                                    if (LevelIDRefineList[j] == CacheManager.EventMultiQuestMasterData[customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()][customProperty[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()].level)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }

                        break;
                }
                break;

        }
        // Any room not matched above is excluded.
        return false;
    }
}
