/*
 * Maps enum members to the short string keys used in Photon room and player custom-property
 * hashtables, and reads typed values back out of those hashtables. GetRoomPropaty and
 * GetPlayerPropaty index a string array by the enum's integer value, so each enum and its array
 * form one table that must stay in the same order. Every reader builds its key through one of
 * them. It then converts the stored object with ToString plus System.Convert, with a direct cast,
 * or returns it as text. The NPC readers choose among three parallel key sets by
 * BattleLobby.PartyType, and CheckPlayerReady combines the ready-flag reader with PhotonNetwork
 * state.
 */
using System.Collections.Generic;

/// <summary>
/// Declares no instance fields, so every instance returns the same results and callers can create
/// or share one freely. Every lookup table is rebuilt inside its method on each call rather than
/// stored.
/// </summary>
public class LobbyString
{
    /// <ボタンに表示する文字列の一覧>

    /// <RankKind(Lobby,Room)から取得する情報>
    public enum RankKind
    {
        /// <summary>
        /// The values 0 to 3 double as array indices in GetStringRankKind and GetIntRankKind, so a
        /// new member needs an entry at the matching index in both arrays.
        /// </summary>
        EASY = 0,
        NORMAL = 1,
        HARD = 2,
        SUPERCLASS = 3
    }

    private static Dictionary<string, int> hip;

    /// <summary>
    /// Builds a four-element array on each call and indexes it by the enum value, so HARD (2) gives
    /// "20～29". A RankKind cast from an integer outside 0–3 throws IndexOutOfRangeException instead
    /// of returning a default.
    /// </summary>
    public string GetStringRankKind(RankKind type)
    {
        string[] stringRankKind = new string[4] { "1～9", "10～19", "20～29", "30～39" };

        return stringRankKind[(int)type];
    }

    /// <summary>
    /// Uses the same positional lookup, which works out to the enum value plus one: EASY (0) gives
    /// 1 and SUPERCLASS (3) gives 4. Values outside 0–3 throw IndexOutOfRangeException, as in
    /// GetStringRankKind.
    /// </summary>
    public int GetIntRankKind(RankKind type)
    {
        int[] intRankKind = new int[4] { 1, 2, 3, 4 };

        return intRankKind[(int)type];
    }
    /// <summary>
    /// ルームプロパティ
    /// </summary>
    public enum ROOM_PROPATY
    {
        /// <summary>
        /// STATUS = 0 anchors the numbering and the rest count up by one, so each member's position
        /// is its index into the key arrays in GetRoomPropaty and GetAllRoomPropaty. There are 24
        /// members and each array has 24 keys. Inserting or reordering a member shifts every later
        /// key unless the same change is made in both arrays.
        /// </summary>
        STATUS = 0,
        QUEST_ID,
        LIMIT_RANK,
        ROOM_NAME,
        PASSWORD,
        JOB,
        JOBS,
        USER_NAME,
        QUEST_TYPE,
        DIFFICULTY_ID,
        LEADER_UNIT,
        EXP_UP,
        DROP_UP,
        SEOULCRYSTAL_UP,
        QUEST_COUNT,
        LIMIT_RANK_SWITCH,
        PARTY_INFOMATION,
        EVENT_TYPE,
        FEVER_TIME,
        USER_IDS,
        USER_ICON_ID,
        CREATE_TIME,
        LEADER_UNIT_SKIN_ID,
        LEADER_UNIT_AWAKENING
    };

    /// <summary>
    /// イベントタイプ
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Numbering starts at 1, so WeekEvent is 2 and GuerrillaEvent is 3. Zero, the default
        /// value of an uninitialized field of this type, names no member. The room reader
        /// GetRoomEventType casts to GameDataManager.EventType, not to this nested enum.
        /// </summary>
        LimitTimeEvent = 1,
        WeekEvent,
        GuerrillaEvent,
    }

    /// <summary>
    /// Finds the key by position: QUEST_TYPE has value 8, and index 8 of the array is "QK". The
    /// array is built on every call, and the same 24 strings appear again in GetAllRoomPropaty.
    /// Both copies must change together so that the readers and any user of the full list agree.
    /// </summary>
    public string GetRoomPropaty(ROOM_PROPATY type)
    {
        string[] roomPropaty = new string[24] { "RS", "QID", "LR", "RN", "PW", "JOB", "JOBS", "UN", "QK", "DID", "LU", "EUP", "DUP", "SUP", "QC", "LRS", "PI", "ET", "FT", "UIDS", "UIID", "CT", "LUSID", "LUA" };

        return roomPropaty[(int)type];
    }

    /// <summary>
    /// Allocates a new array on each call, so a caller may modify or keep it without affecting
    /// later calls or the keys GetRoomPropaty returns. Element i is the key for the ROOM_PROPATY
    /// member whose value is i.
    /// </summary>
    public string[] GetAllRoomPropaty()
    {
        string[] roomPropaty = new string[24] { "RS", "QID", "LR", "RN", "PW", "JOB", "JOBS", "UN", "QK", "DID", "LU", "EUP", "DUP", "SUP", "QC", "LRS", "PI", "ET", "FT", "UIDS", "UIID", "CT", "LUSID", "LUA" };

        return roomPropaty;
    }

    /// <summary>
    /// プレイヤープロパティ
    /// </summary>
    public enum PLAYER_PROPATY
    {
        /// <summary>
        /// The 123 members number from 0 with no explicit values, and each position indexes the
        /// 123-string array in GetPlayerPropaty. Members appended at the end leave earlier keys
        /// unchanged. A member inserted in the middle needs its string inserted at the same
        /// position. The NPC fields repeat as A, B and C groups, so each NPC reader picks one of
        /// three members per field.
        /// </summary>
        JOB,
        MULTI_RANK,
        STAMINA,
        READY,
        RESULT_END,
        ID,
        LEADER_UNIT,
        KICK,
        UNIT_UNIQUE_ID,
        UNIT_LV,
        UNIT_LIMIT_OVER_NUM,
        UNIT_EXP,
        UNIT_COMMAND,
        UNIT_ACCE_UNIQUEID,
        UNIT_ACCE_ID,
        UNIT_ACCE_RANK,
        NPC_ID_A,
        NPC_UNIQUE_ID_A,
        NPC_JOB_ID_A,
        NPC_LV_A,
        NPC_LIMIT_OVER_NUM_A,
        NPC_EXP_A,
        NPC_COMMAND_A,
        NPC_ACCE_UNIQUEID_A,
        NPC_ACCE_ID_A,
        NPC_ACCE_RANK_A,
        NPC_ID_B,
        NPC_UNIQUE_ID_B,
        NPC_JOB_ID_B,
        NPC_LV_B,
        NPC_LIMIT_OVER_NUM_B,
        NPC_EXP_B,
        NPC_COMMAND_B,
        NPC_ACCE_UNIQUEID_B,
        NPC_ACCE_ID_B,
        NPC_ACCE_RANK_B,
        NPC_ID_C,
        NPC_UNIQUE_ID_C,
        NPC_JOB_ID_C,
        NPC_LV_C,
        NPC_LIMIT_OVER_NUM_C,
        NPC_EXP_C,
        NPC_COMMAND_C,
        NPC_ACCE_UNIQUEID_C,
        NPC_ACCE_ID_C,
        NPC_ACCE_RANK_C,
        QUEST_CLEAR_STATUS,
        MULTI_RANK_POINT,
        UNIT_ACCE_UNIQUEID_2,
        UNIT_ACCE_ID_2,
        UNIT_ACCE_RANK_2,
        NPC_ACCE_UNIQUEID_A_2,
        NPC_ACCE_ID_A_2,
        NPC_ACCE_RANK_A_2,
        NPC_ACCE_UNIQUEID_B_2,
        NPC_ACCE_ID_B_2,
        NPC_ACCE_RANK_B_2,
        NPC_ACCE_UNIQUEID_C_2,
        NPC_ACCE_ID_C_2,
        NPC_ACCE_RANK_C_2,
        USER_ICON_ID,
        USER_MULTI_QUEST,
        USER_EVENT_QUEST,
        UNIT_MAIN_WEAPON_ID,
        UNIT_MAIN_WEAPON_LEVEL,
        UNIT_MAIN_WEAPON_AWAKENING,
        UNIT_MAIN_WEAPON_EXP,
        UNIT_SUB_WEAPON_ID,
        UNIT_SUB_WEAPON_LEVEL,
        UNIT_SUB_WEAPON_AWAKENING,
        UNIT_SUB_WEAPON_EXP,
        NPC_MAIN_WEAPON_ID_A,
        NPC_MAIN_WEAPON_LEVEL_A,
        NPC_MAIN_WEAPON_AWAKENING_A,
        NPC_MAIN_WEAPON_EXP_A,
        NPC_SUB_WEAPON_ID_A,
        NPC_SUB_WEAPON_LEVEL_A,
        NPC_SUB_WEAPON_AWAKENING_A,
        NPC_SUB_WEAPON_EXP_A,
        NPC_MAIN_WEAPON_ID_B,
        NPC_MAIN_WEAPON_LEVEL_B,
        NPC_MAIN_WEAPON_AWAKENING_B,
        NPC_MAIN_WEAPON_EXP_B,
        NPC_SUB_WEAPON_ID_B,
        NPC_SUB_WEAPON_LEVEL_B,
        NPC_SUB_WEAPON_AWAKENING_B,
        NPC_SUB_WEAPON_EXP_B,
        NPC_MAIN_WEAPON_ID_C,
        NPC_MAIN_WEAPON_LEVEL_C,
        NPC_MAIN_WEAPON_AWAKENING_C,
        NPC_MAIN_WEAPON_EXP_C,
        NPC_SUB_WEAPON_ID_C,
        NPC_SUB_WEAPON_LEVEL_C,
        NPC_SUB_WEAPON_AWAKENING_C,
        NPC_SUB_WEAPON_EXP_C,
        WARNING,
        UNIT_SKIN_ID,
        NPC_SKIN_ID_A,
        NPC_SKIN_ID_B,
        NPC_SKIN_ID_C,
        UNIT_AWAKENING,
        NPC_AWAKENING_A,
        NPC_AWAKENING_B,
        NPC_AWAKENING_C,
        UNIT_COMMAND_INDEX_LIST,
        NPC_COMMAND_INDEX_LIST_A,
        NPC_COMMAND_INDEX_LIST_B,
        NPC_COMMAND_INDEX_LIST_C,
        GUILD_ID,
        DIMENSION_FLAG,
        UNIT_EXP_LIGHT_LV,
        NPC_EXP_LIGHT_LV_A,
        NPC_EXP_LIGHT_LV_B,
        NPC_EXP_LIGHT_LV_C,
        UNIT_COMMAND_RANKS,
        NPC_COMMAND_RANKS_A,
        NPC_COMMAND_RANKS_B,
        NPC_COMMAND_RANKS_C,
        UNIT_SKIN_LIST,
        NPC_SKIN_LIST_A,
        NPC_SKIN_LIST_B,
        NPC_SKIN_LIST_C,
        GUILD_RAID_JOIN
    };

    /// <summary>
    /// Maps by position, like GetRoomPropaty: READY (3) yields "RDY" and UNIT_COMMAND (12) yields
    /// "UCA". The initializer gives no explicit size, so a missing or extra string still compiles.
    /// It then shifts every later key, or makes the last members throw IndexOutOfRangeException.
    /// </summary>
    public string GetPlayerPropaty(PLAYER_PROPATY type)
    {
        string[] playerPropaty =
        {
            "JOB", "RANK", "STAM", "RDY", "REND", "ID", "LU", "KI",
            "UUID", "ULV" , "ULON" , "UE" , "UCA", "AUID", "AID",
            "AR", "NIDA" , "NUIDA", "NJIDA", "NLVA", "NLONA", "NEA", "NCA", "NAUIA", "NAIA", "NARA",
            "NIDB" , "NUIDB", "NJIDB", "NLVB", "NLONB", "NEB", "NCB", "NAUIB", "NAIB", "NARB",
            "NIDC" ,"NUIDC", "NJIDC", "NLVC", "NLONC", "NEC", "NCC", "NAUIC", "NAIC", "NARC",
            "QCS", "MRP",
            "AUID2", "AID2", "AR2",
            "NAUIA2", "NAIA2", "NARA2",
            "NAUIB2", "NAIB2", "NARB2",
            "NAUIC2", "NAIC2", "NARC2",
            "UII","UMQ","UEQ",
            "UMWI", "UMWL", "UMWA", "UMWE", "USWI", "USWL", "USWA", "USWE",
            "NMWIA", "NMWLA", "NMWAA", "NMWEA", "NSWIA", "NSWLA", "NSWAA", "NSWEA",
            "NMWIB", "NMWLB", "NMWAB", "NMWEB", "NSWIB", "NSWLB", "NSWAB", "NSWEB",
            "NMWIC", "NMWLC", "NMWAC", "NMWEC", "NSWIC", "NSWLC", "NSWAC", "NSWEC",
            "W", // WarningPoint
            "USI", // UnitSkinId
            "NSIA", // NPCSkinIdA
            "NSIB", // NPCSkinIdB
            "NSIC", // NPCSkinIdC
            "UA", // UnitAwakening
            "NAA", // NPCAwakeningA
            "NAB", // NPCAwakeningB
            "NAC", // NPCAwakeningC
            "UCIL", // UnitCommandIndexList
            "NCILA", // NPCCommandIndexListA
            "NCILB", // NPCCommandIndexListB
            "NCILC", // NPCCommandIndexListC
            "GI", // GuildId
            "DF", // DimensionFlag
            "UELV", // UnitExpLightLv
            "NELVA", // NpcExpLightLvA
            "NELVB", // NpcExpLightLvB
            "NELVC", // NpcExpLightLvC
            "UCR", // UnitCommandRanks
            "NCRA", // NPCCommandRanksA
            "NCRB", // NPCCommandRanksB
            "NCRC", // NPCCommandRanksC
            "USL", // UnitSkinList
            "NSLA", // NPCSkinListA
            "NSLB", // NPCSkinListB
            "NSLC", // NPCSkinListC
            "GRJ" // GuildRaidJoin
        };

        // The array is rebuilt on every call. Each player reader calls this once per lookup, and
        // the ContainsKey-guarded readers call it twice.
        return playerPropaty[(int)type];
    }


    /// <summary>
    /// Matches the exact, case-sensitive English names that System.DayOfWeek.ToString() produces,
    /// numbering Monday 1 through Sunday 7. System.DayOfWeek itself has Sunday as 0. For example,
    /// "Sunday" gives 7, while "sunday" or a null string falls to the default.
    /// </summary>
    public int GetDayofWeek(string dayOfWeek)
    {
        switch (dayOfWeek)
        {
            case "Monday":
                return 1;
            case "Tuesday":
                return 2;
            case "Wednesday":
                return 3;
            case "Thursday":
                return 4;
            case "Friday":
                return 5;
            case "Saturday":
                return 6;
            case "Sunday":
                return 7;
            default:
                // -1 marks a name that did not match, so callers must check for it before using
                // the result as a day number in the 1–7 range.
                return -1;
        }
    }

    /// <ルームステータスバー>
    /// <取得する情報>
    /// クエストID
    /// クエスト内容
    /// クエスト難易度
    /// ルーム名
    /// クエスト制限ランク
    /// ルームのパスワード
    /// ルーム作成時に選択した職業
    /// ルーム作成時に選択したクエストの種類
    /// クエストの難易度ID
    /// ルーム作成ユーザーのリーダーユニットID
    /// ルーム作成時の経験値UPスイッチの状態
    /// ルーム作成時のドロップUPスイッチの状態
    /// ルーム作成時のソウルクリスタルUPスイッチの状態
    public int GetRoomQuestID(ExitGames.Client.Photon.Hashtable hash)
    {
        // Converts through ToString and then Convert.ToInt32(string), so the stored object may be
        // any type whose text is an integer: a boxed long 42 becomes "42" and then 42. A value
        // beyond the int range throws OverflowException, and text such as "1.5" throws
        // FormatException. Most integer readers below follow this same text path.
        return System.Convert.ToInt32(hash[GetRoomPropaty(ROOM_PROPATY.QUEST_ID)].ToString());
    }

    public GameDataManager.QuestType GetRoomQuestType(ExitGames.Client.Photon.Hashtable hash)
    {
        // Unlike the numeric readers, this unboxes with a direct cast. The stored object must be
        // the enum itself or a boxed value of its exact underlying type; a string or a boxed value
        // of another numeric type throws InvalidCastException.
        return (GameDataManager.QuestType)hash[GetRoomPropaty(ROOM_PROPATY.QUEST_TYPE)];
    }

    public int GetRoomDifficultID(ExitGames.Client.Photon.Hashtable hash)
    {
        // Same text-then-Convert.ToInt32 path as GetRoomQuestID, applied to the DIFFICULTY_ID
        // entry.
        return System.Convert.ToInt32(hash[GetRoomPropaty(ROOM_PROPATY.DIFFICULTY_ID)].ToString());
    }

    public string GetRoomName(ExitGames.Client.Photon.Hashtable hash)
    {
        // Returns the stored object's text without conversion; a non-string value gives whatever
        // its ToString yields, so a boxed int 5 comes back as "5".
        return hash[GetRoomPropaty(ROOM_PROPATY.ROOM_NAME)].ToString();
    }

    public int GetRoomLimitRank(ExitGames.Client.Photon.Hashtable hash)
    {
        // The limit rank is parsed to int here. Whether the limit applies is read separately, as a
        // bool, by GetRoomLimitRankSwitch.
        return System.Convert.ToInt32(hash[GetRoomPropaty(ROOM_PROPATY.LIMIT_RANK)].ToString());
    }

    public string GetRoomPassward(ExitGames.Client.Photon.Hashtable hash)
    {
        // The PASSWORD entry is returned as stored text; any comparison with user input is done by
        // the caller.
        return hash[GetRoomPropaty(ROOM_PROPATY.PASSWORD)].ToString();
    }

    public int GetRoomJob(ExitGames.Client.Photon.Hashtable hash)
    {
        // JOB is parsed to a single int, while the JOBS entry read below is returned as raw text.
        return System.Convert.ToInt32(hash[GetRoomPropaty(ROOM_PROPATY.JOB)].ToString());
    }

    public string GetRoomJobs(ExitGames.Client.Photon.Hashtable hash)
    {
        // Any splitting or parsing of the JOBS text is left to the caller.
        return hash[GetRoomPropaty(ROOM_PROPATY.JOBS)].ToString();
    }

    public int GetRoomLeaderUnit(ExitGames.Client.Photon.Hashtable hash)
    {
        // Parsed as int, whereas the player-side leader unit reader GetPlayerLeaderUnit uses
        // Convert.ToInt64.
        return System.Convert.ToInt32(hash[GetRoomPropaty(ROOM_PROPATY.LEADER_UNIT)].ToString());
    }

    public string GetCreateRoomUserName(ExitGames.Client.Photon.Hashtable hash)
    {
        return hash[GetRoomPropaty(ROOM_PROPATY.USER_NAME)].ToString();
    }

    public RoomStatus GetRoomStatus(ExitGames.Client.Photon.Hashtable hash)
    {
        // Same direct-cast rule as GetRoomQuestType: whoever writes the STATUS entry must store a
        // RoomStatus or its exact underlying integer type, not text.
        return (RoomStatus)hash[GetRoomPropaty(ROOM_PROPATY.STATUS)];
    }

    public int GetQuestCount(ExitGames.Client.Photon.Hashtable hash)
    {
        return System.Convert.ToInt32(hash[GetRoomPropaty(ROOM_PROPATY.QUEST_COUNT)].ToString());
    }

    public bool GetRoomLimitRankSwitch(ExitGames.Client.Photon.Hashtable hash)
    {
        // A direct cast to bool, so the value must be a boxed bool; a stored "true" string or an
        // integer 1 throws InvalidCastException.
        return (bool)hash[GetRoomPropaty(ROOM_PROPATY.LIMIT_RANK_SWITCH)];
    }

    public string GetRoomPartyInfomation(ExitGames.Client.Photon.Hashtable hash)
    {
        // The ContainsKey check makes an absent PARTY_INFOMATION entry return null instead of
        // reaching the indexer. Callers must treat null as "no party information set" before using
        // the text.
        if (!hash.ContainsKey(GetRoomPropaty(ROOM_PROPATY.PARTY_INFOMATION)))
        {
            return null;
        }
        return hash[GetRoomPropaty(ROOM_PROPATY.PARTY_INFOMATION)].ToString();
    }

    public GameDataManager.EventType GetRoomEventType(ExitGames.Client.Photon.Hashtable hash)
    {
        // Casts to GameDataManager.EventType, not to the nested EventType above, and follows the
        // same unboxing rule as GetRoomQuestType.
        return (GameDataManager.EventType)hash[GetRoomPropaty(ROOM_PROPATY.EVENT_TYPE)];
    }

    public int GetRoomFeverTime(ExitGames.Client.Photon.Hashtable hash)
    {
        // FEVER_TIME is read as an int through the same text parse as GetRoomQuestID.
        return System.Convert.ToInt32(hash[GetRoomPropaty(ROOM_PROPATY.FEVER_TIME)].ToString());
    }

    public string GetRoomUserIds(ExitGames.Client.Photon.Hashtable hash)
    {
        // Same absent-key rule as GetRoomPartyInfomation: a room without USER_IDS yields null, not
        // an empty string.
        if (!hash.ContainsKey(GetRoomPropaty(ROOM_PROPATY.USER_IDS)))
        {
            return null;
        }
        return hash[GetRoomPropaty(ROOM_PROPATY.USER_IDS)].ToString();
    }

    public string GetRoomUserIconId(ExitGames.Client.Photon.Hashtable hash)
    {
        // The room icon key "UIID" is returned as text, whereas the player icon reader
        // GetPlayerIconID parses key "UII" to an int.
        return hash[GetRoomPropaty(ROOM_PROPATY.USER_ICON_ID)].ToString();
    }

    public string GetRoomCreateTime(ExitGames.Client.Photon.Hashtable hash)
    {
        // CREATE_TIME is returned as text and is not parsed into a date; interpreting it is left
        // to the caller.
        return hash[GetRoomPropaty(ROOM_PROPATY.CREATE_TIME)].ToString();
    }

    public int GetRoomLeaderUnitSkinID(ExitGames.Client.Photon.Hashtable hash)
    {
        // Passes the stored object straight to Convert.ToInt32(object), with no ToString. A boxed
        // integer converts directly, a numeric string is parsed, and null gives 0. A boxed double
        // 2.5 is rounded to even, giving 2, where the text path used elsewhere would reject "2.5".
        return System.Convert.ToInt32(hash[GetRoomPropaty(ROOM_PROPATY.LEADER_UNIT_SKIN_ID)]);
    }

    public int GetRoomLeaderUnitAwakwning(ExitGames.Client.Photon.Hashtable hash)
    {
        // Uses the same object-based conversion as GetRoomLeaderUnitSkinID, so null gives 0 and
        // boxed floating values are rounded.
        return System.Convert.ToInt32(hash[GetRoomPropaty(ROOM_PROPATY.LEADER_UNIT_AWAKENING)]);
    }

    /// <プレイヤーの準備完了状態と受け取ったアクションを実行するメソッド>
    /// <取得する情報>
    /// プレイヤーの準備完了状態
    public bool CheckPlayerReady(System.Action buttonAction = null)
    {
        // Returns true only for a connected, non-master client whose own READY flag reads "1". The
        // master client and a client that is not connected and ready always get false, so this
        // guard never blocks the master. A true result tells the caller to skip the requested
        // action.
        if (PhotonNetwork.connectedAndReady)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                // GetPlayerReady returns "0" when the flag is absent, so a player who never set it
                // counts as not ready. The comparison is on text: a stored int 1 gives "1" and
                // matches, but a stored bool true gives "True" and does not.
                if (GetPlayerReady(PhotonNetwork.player.customProperties) == "1")
                {
                    // During a scene change the popup is not shown but true is still returned, so
                    // the action stays blocked. In that case buttonAction is not used at all.
                    if (!Singleton<GameSceneManager>.Instance.isChanging)
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認", "準備完了状態では\nその機能を使用することはできません", buttonAction);
                    return true;
                }

                // A non-master client that is not ready reaches here, so the caller may go ahead
                // with its action.
                return false;
            }
        }

        return false;
    }

    public int GetPlayerJob(ExitGames.Client.Photon.Hashtable hash)
    {
        // Player readers take a player's custom-property hashtable, such as the
        // PhotonNetwork.player.customProperties passed in CheckPlayerReady. "JOB" is also a room
        // key, but room and player entries live in different hashtables, so the same string does
        // not clash.
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.JOB)].ToString());
    }

    public int GetPlayerMultiRank(ExitGames.Client.Photon.Hashtable hash)
    {
        // The multi rank is stored under "RANK"; the separate rank-point value is read by
        // GetPlayerMultiRankPoint.
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.MULTI_RANK)].ToString());
    }

    public int GetPlayerStamina(ExitGames.Client.Photon.Hashtable hash)
    {
        // Stamina goes through the text-then-Convert.ToInt32 path, so a stored value above
        // int.MaxValue throws OverflowException.
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.STAMINA)].ToString());
    }

    public string GetPlayerReady(ExitGames.Client.Photon.Hashtable hash)
    {
        if (!hash.ContainsKey(GetPlayerPropaty(PLAYER_PROPATY.READY)))
        {
            // This default "0" matches the not-ready text that CheckPlayerReady compares against
            // "1".
            return "0";
        }
        return hash[GetPlayerPropaty(PLAYER_PROPATY.READY)].ToString();
    }

    public string GetPlayerResultEnd(ExitGames.Client.Photon.Hashtable hash)
    {
        // Unlike GetPlayerReady, this has no ContainsKey fallback, so the RESULT_END entry has to
        // be present when it is read.
        return hash[GetPlayerPropaty(PLAYER_PROPATY.RESULT_END)].ToString();
    }

    public long GetPlayerUserID(ExitGames.Client.Photon.Hashtable hash)
    {
        // IDs go through Convert.ToInt64, so a value beyond the int range such as 3000000000 still
        // parses; the same value through an int reader would throw OverflowException.
        return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.ID)].ToString());
    }
    public long GetPlayerLeaderUnit(ExitGames.Client.Photon.Hashtable hash)
    {
        // The leader unit is read as long here, while the room copy of the leader unit is read as
        // int by GetRoomLeaderUnit.
        return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.LEADER_UNIT)].ToString());
    }

    public int GetPlayerKick(ExitGames.Client.Photon.Hashtable hash)
    {
        if (!hash.ContainsKey(GetPlayerPropaty(PLAYER_PROPATY.KICK)))
        {
            // An absent KICK entry reads as 0, the same as an explicit 0, so callers cannot tell
            // the two apart.
            return 0;
        }
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.KICK)].ToString());
    }

    public long GetPlayerUnitUniqueID(ExitGames.Client.Photon.Hashtable hash)
    {
        // The unit's unique ID is a long, unlike its level, limit-over count and EXP, which are
        // read as int.
        return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_UNIQUE_ID)].ToString());
    }

    public int GetPlayerUnitLevel(ExitGames.Client.Photon.Hashtable hash)
    {
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_LV)].ToString());
    }

    public int GetPlayerUnitLimitOverNum(ExitGames.Client.Photon.Hashtable hash)
    {
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM)].ToString());
    }

    public int GetPlayerUnitExp(ExitGames.Client.Photon.Hashtable hash)
    {
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_EXP)].ToString());
    }

    public string GetPlayerUnitCommand(ExitGames.Client.Photon.Hashtable hash)
    {
        // The unit command is returned as raw text without splitting; its format is decided by the
        // code that writes it.
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_COMMAND)].ToString();
    }

    public long GetPlayerAcceUniqueID(ExitGames.Client.Photon.Hashtable hash)
    {
        // First accessory slot; the unique ID is read as long, and the accessory ID and rank below
        // as int.
        return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)].ToString());
    }

    public int GetPlayerAcceID(ExitGames.Client.Photon.Hashtable hash)
    {
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_ACCE_ID)].ToString());
    }

    public int GetPlayerAcceRank(ExitGames.Client.Photon.Hashtable hash)
    {
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_ACCE_RANK)].ToString());
    }

    public long GetPlayerAcceUniqueID_2(ExitGames.Client.Photon.Hashtable hash)
    {
        // The _2 readers repeat the first-slot readers for the second accessory keys "AUID2",
        // "AID2" and "AR2".
        return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)].ToString());
    }

    public int GetPlayerAcceID_2(ExitGames.Client.Photon.Hashtable hash)
    {
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_ACCE_ID_2)].ToString());
    }

    public int GetPlayerAcceRank_2(ExitGames.Client.Photon.Hashtable hash)
    {
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_ACCE_RANK_2)].ToString());
    }

    public string GetPlayerUnitMainWeaponID(ExitGames.Client.Photon.Hashtable hash)
    {
        // Weapon ID, level and awakening come back as raw text rather than numbers; callers parse
        // them if needed.
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID)].ToString();
    }

    public string GetPlayerUnitMainWeaponLevel(ExitGames.Client.Photon.Hashtable hash)
    {
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL)].ToString();
    }

    public string GetPlayerUnitMainWeaponAwakening(ExitGames.Client.Photon.Hashtable hash)
    {
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING)].ToString();
    }

    public string GetPlayerUnitSubWeaponID(ExitGames.Client.Photon.Hashtable hash)
    {
        // The sub-weapon readers repeat the main-weapon readers on the USW keys and also return
        // text.
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_SUB_WEAPON_ID)].ToString();
    }

    public string GetPlayerUnitSubWeaponLevel(ExitGames.Client.Photon.Hashtable hash)
    {
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL)].ToString();
    }

    public string GetPlayerUnitSubWeaponAwakening(ExitGames.Client.Photon.Hashtable hash)
    {
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING)].ToString();
    }

    public int GetPlayerUnitSkinID(ExitGames.Client.Photon.Hashtable hash)
    {
        // Skin ID and awakening are parsed to int through text, unlike the room leader versions,
        // which convert the raw object.
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_SKIN_ID)].ToString());
    }

    public int GetPlayerUnitAwakening(ExitGames.Client.Photon.Hashtable hash)
    {
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_AWAKENING)].ToString());
    }

    public string GetPlayerUnitCommandIndexList(ExitGames.Client.Photon.Hashtable hash)
    {
        // Returned as raw text; splitting the index list is left to the caller.
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST)].ToString();
    }

    public long GetPlayerGuildID(ExitGames.Client.Photon.Hashtable hash)
    {
        // The guild ID is read as long via its text, so a very large ID still parses.
        return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.GUILD_ID)].ToString());
    }

    public bool GetPlayerDimensionFlag(ExitGames.Client.Photon.Hashtable hash)
    {
        // Parses to int and compares with 1: "1" gives true, "0" or "2" gives false, and
        // non-numeric text throws FormatException before the comparison.
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.DIMENSION_FLAG)].ToString()) == 1 ? true : false;
    }

    public int GetPlayerUnitExpLightLv(ExitGames.Client.Photon.Hashtable hash)
    {
        // EXP light level is parsed through text here, while the NPC version converts the raw
        // object.
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_EXP_LIGHT_LV)].ToString());
    }

    public string GetPlayerUnitCommandRanks(ExitGames.Client.Photon.Hashtable hash)
    {
        // The command ranks and skin list are returned as text without splitting.
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_COMMAND_RANKS)].ToString();
    }

    public string GetPlayerUnitSkinList(ExitGames.Client.Photon.Hashtable hash)
    {
        return hash[GetPlayerPropaty(PLAYER_PROPATY.UNIT_SKIN_LIST)].ToString();
    }

    public bool GetPlayerGuildRaidJoin(ExitGames.Client.Photon.Hashtable hash)
    {
        // A direct cast to bool, like GetRoomLimitRankSwitch: the stored value must be a boxed
        // bool, not 0/1 or text.
        return (bool)hash[GetPlayerPropaty(PLAYER_PROPATY.GUILD_RAID_JOIN)];
    }

    /// <summary>
    /// Chooses among the A, B and C key sets by party type, and any other PartyType value returns 0
    /// without reading the hashtable. This 0 sentinel differs from the -1 used by the other numeric
    /// NPC readers, so a result of 0 may also be a stored ID of 0.
    /// </summary>
    public long GetPlayerNPCUnitID(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ID_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ID_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ID_C)].ToString());
                }
            default:
                {
                    return 0;
                }
        }
    }

    /// <summary>
    /// For non-NPC party types this returns -1, as the other numeric NPC readers below do. The
    /// string NPC readers return string.Empty instead, except GetPlayerNPCUnitCommand, which
    /// returns null.
    /// </summary>
    public long GetPlayerNPCUnitUniqueID(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_UNIQUE_ID_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_UNIQUE_ID_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_UNIQUE_ID_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }
    /// <summary>
    /// Job ID, level, limit-over count and EXP for each NPC slot are parsed to int through text,
    /// with -1 for non-NPC types.
    /// </summary>
    public int GetPlayerNPCUnitJobID(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_JOB_ID_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_JOB_ID_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_JOB_ID_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    public int GetPlayerNPCUnitLevel(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_LV_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_LV_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_LV_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    public int GetPlayerNPCUnitLimitOverNum(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    public int GetPlayerNPCUnitExp(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_EXP_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_EXP_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_EXP_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    /// <summary>
    /// The default here is null, not string.Empty as in the weapon, command-index, command-rank and
    /// skin-list readers, so callers testing for string.Empty will not catch it.
    /// </summary>
    public string GetPlayerNPCUnitCommand(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_COMMAND_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_COMMAND_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_COMMAND_C)].ToString();
                }
            default:
                {
                    return null;
                }
        }
    }

    /// <summary>
    /// First accessory slot per NPC; the unique ID is long, and the ID and rank that follow are
    /// int.
    /// </summary>
    public long GetPlayerNPCAcceUniqueID(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    public int GetPlayerNPCAcceID(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_ID_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_ID_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_ID_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    public int GetPlayerNPCAcceRank(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_RANK_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_RANK_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_RANK_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    /// <summary>
    /// Second accessory slot per NPC, reading the _2 members for A, B and C, with the same -1
    /// default.
    /// </summary>
    public long GetPlayerNPCAcceUniqueID_2(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt64(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    public int GetPlayerNPCAcceID_2(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_ID_A_2)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_ID_B_2)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_ID_C_2)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    public int GetPlayerNPCAcceRank_2(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_RANK_A_2)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_RANK_B_2)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_ACCE_RANK_C_2)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    /// <summary>
    /// Each NPC weapon ID, level and awakening is returned as text, and non-NPC party types give
    /// string.Empty.
    /// </summary>
    public string GetPlayerNPCMainWeaponID(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)].ToString();
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    public string GetPlayerNPCMainWeaponLevel(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)].ToString();
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    public string GetPlayerNPCMainWeaponAwakening(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)].ToString();
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    public string GetPlayerNPCSubWeaponID(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)].ToString();
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    public string GetPlayerNPCSubWeaponLevel(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)].ToString();
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    public string GetPlayerNPCSubWeaponAwakening(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)].ToString();
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    /// <summary>
    /// NPC weapon EXP is parsed to int, while the NPC weapon ID, level and awakening stay text.
    /// </summary>
    public int GetPlayerNPCMainWeaponEXP(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    public int GetPlayerNPCSubWeaponEXP(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    /// <summary>
    /// NPC skin ID and awakening are parsed through text, with -1 for non-NPC types.
    /// </summary>
    public int GetPlayerNPCSkinID(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SKIN_ID_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SKIN_ID_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SKIN_ID_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    public int GetPlayerNPCAwakening(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_AWAKENING_A)].ToString());
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_AWAKENING_B)].ToString());
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_AWAKENING_C)].ToString());
                }
            default:
                {
                    return -1;
                }
        }
    }

    /// <summary>
    /// Returns the command index list text for the chosen NPC slot, and string.Empty for other
    /// party types.
    /// </summary>
    public string GetPlayerNPCCommandIndexList(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)].ToString();
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    public int GetPlayerNPCExpLightLv(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    // Here ToString is applied to the key, which is already a string, and the
                    // stored object goes straight to Convert.ToInt32(object). Results therefore
                    // follow GetRoomLeaderUnitSkinID's rules: null gives 0 and boxed doubles are
                    // rounded, unlike the text parse in the other NPC readers.
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A).ToString()]);
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B).ToString()]);
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C).ToString()]);
                }
            default:
                {
                    return -1;
                }
        }
    }

    /// <summary>
    /// Command ranks and skin lists per NPC slot come back as raw text, with string.Empty for
    /// non-NPC types.
    /// </summary>
    public string GetPlayerNPCCommandRanks(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_COMMAND_RANKS_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_COMMAND_RANKS_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_COMMAND_RANKS_C)].ToString();
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    public string GetPlayerNPCSkinList(ExitGames.Client.Photon.Hashtable hash, BattleLobby.PartyType type)
    {
        switch (type)
        {
            case BattleLobby.PartyType.NPC_A:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SKIN_LIST_A)].ToString();
                }
            case BattleLobby.PartyType.NPC_B:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SKIN_LIST_B)].ToString();
                }
            case BattleLobby.PartyType.NPC_C:
                {
                    return hash[GetPlayerPropaty(PLAYER_PROPATY.NPC_SKIN_LIST_C)].ToString();
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    public int GetPlayerWarning(ExitGames.Client.Photon.Hashtable hash)
    {
        // The warning value, stored under key "W", is parsed through text to an int.
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.WARNING)].ToString());
    }

    public string GetPlayerQuestClearStatus(ExitGames.Client.Photon.Hashtable hash)
    {
        // Quest clear status and the multi and event quest statuses are returned as raw text for
        // the caller to parse.
        return hash[GetPlayerPropaty(PLAYER_PROPATY.QUEST_CLEAR_STATUS)].ToString();
    }

    public string GetPlayerMultiQuestStatus(ExitGames.Client.Photon.Hashtable hash)
    {
        return hash[GetPlayerPropaty(PLAYER_PROPATY.USER_MULTI_QUEST)].ToString();
    }

    public string GetPlayerEventQuestStatus(ExitGames.Client.Photon.Hashtable hash)
    {
        return hash[GetPlayerPropaty(PLAYER_PROPATY.USER_EVENT_QUEST)].ToString();
    }

    public int GetPlayerMultiRankPoint(ExitGames.Client.Photon.Hashtable hash)
    {
        // The rank point is kept apart from the MULTI_RANK entry and read as int through text.
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.MULTI_RANK_POINT)].ToString());
    }

    public int GetPlayerIconID(ExitGames.Client.Photon.Hashtable hash)
    {
        // USER_ICON_ID is parsed to int for players, while the room's icon entry is returned as
        // text by GetRoomUserIconId.
        return System.Convert.ToInt32(hash[GetPlayerPropaty(PLAYER_PROPATY.USER_ICON_ID)].ToString());
    }
}
