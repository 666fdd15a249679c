/*
 * Keeps the battle lobby's shared state and answers questions about the current Photon room for
 * the rest of the lobby: whether a quest can be entered and what its unlock text says, who sits in
 * which party position and slot, and whether selected boost items may stay in use. Nearly every
 * query reads the room's or a player's custom properties through the LobbyString helper created in
 * Awake, then looks the quest up in CacheManager master tables keyed by quest and difficulty IDs.
 * Party order lives in a comma-separated room property whose first entry is the leader;
 * AddPlayerID parses it into a shared list that the position, player and colour lookups build on.
 * Per-unit lobby UI objects are tracked by PhotonView ID in a dictionary that the create, destroy
 * and refresh methods maintain together. Methods that don't test PhotonNetwork.room first expect
 * the client to be inside a room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace BattleLobby
{
    /// <summary>
    /// Singleton that holds the lobby's shared collections and the room queries; the dictionaries
    /// and lists are public fields, so code outside this class can change them as well as the
    /// methods below.
    /// </summary>
    public class BattleLobbyDataManager : Singleton<BattleLobbyDataManager>
    {
        public Dictionary<int, PhotonPlayer> UserPhotonPlayerDic = new Dictionary<int, PhotonPlayer>();

        /// <summary>
        /// UI entries keyed by the owning PhotonView's viewID. SetUserUnitUIDictionary fills it,
        /// the Destroy methods empty it, and GetUserUnitUIComponent and ChangeUpdateAllUserUnitUI
        /// read it.
        /// </summary>
        public Dictionary<int, UserUnitUI> UserUnitUIDictionary = new Dictionary<int, UserUnitUI>();

        /// <summary>
        /// NPC units searched by GetNPCNum, which matches each value's photonView.viewID rather
        /// than the dictionary key.
        /// </summary>
        public Dictionary<int, NPCUnit> NPCDic = new Dictionary<int, NPCUnit>();

        /// <summary>
        /// Reused buffer: AddPlayerID clears and refills this same list and returns it, so a list
        /// obtained from an earlier call changes contents on the next call.
        /// </summary>
        List<int> PlayerIDList = new List<int>();

        public List<GameObject> TelopList = new List<GameObject>();

        public GameObject StepEffect;

        /// <summary>
        /// Last room name stored by SetRoomName; it keeps its old value when SetRoomName runs
        /// outside a room.
        /// </summary>
        public string roomName = string.Empty;

        /// <summary>
        /// Reader for room and player custom properties. Every query below goes through it, so
        /// those methods need Awake to have run first or they hit a null reference.
        /// </summary>
        LobbyString lobbyStr;

        public List<int> QuestBreakGimmickIdList = new List<int>();

        void Awake()
        {
            lobbyStr = new LobbyString();
        }

        /// <summary>
        /// 部屋名を保存
        /// </summary>
        public void SetRoomName()
        {
            if (PhotonNetwork.room != null)
                roomName = PhotonNetwork.room.name;
        }

        /// <summary>
        /// クエストが解放されているか
        /// プレイヤー１人分
        /// </summary>
        /// <returns><c>true</c>, if release quest was checked, <c>false</c> otherwise.</returns>
        public bool CheckReleaseQuest()
        {
            // Decides from the local user's own data whether this user may enter the room's quest.
            // Event rooms are judged by event type and every event branch returns inside the
            // switch, so only regular multi quests reach the checks after it. PhotonNetwork.room
            // must be set, since its customProperties are read without a null test.
            ExitGames.Client.Photon.Hashtable roomHash;

            roomHash = PhotonNetwork.room.customProperties;

            //イベントクエストの場合
            if(lobbyStr.GetRoomQuestType(roomHash) == GameDataManager.QuestType.EVENTMULTIQUEST)
            {
                switch(lobbyStr.GetRoomEventType(roomHash))
                {
                // Normal and any unknown event type share one rule set, checked in order: a multi
                // rank below required_lv refuses, a quest with no unlock quest then passes, a
                // quest already present in the user's event quest data passes, and otherwise the
                // unlock quest must be recorded with status 1 or higher and the rank must still
                // reach required_lv.
                case GameDataManager.EventType.Normal:
                default:
                    //解放条件ランクに達していなければ入室不可
                    if(GetEventMultiQuestDataModel().required_lv > Singleton<UserDataController>.Instance.MultiRankId)
                        return false;
                    else if(GetEventMultiQuestDataModel().unlock_quest_id == 0 && GetEventMultiQuestDataModel().required_lv <= Singleton<UserDataController>.Instance.MultiRankId)
                    {
                        return true;
                    }
                    else if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(GetEventMultiQuestDataModel().id.ToString()))
                    {
                        return true;
                    }
                    else if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(GetEventMultiQuestDataModel().unlock_quest_id.ToString()) && Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[GetEventMultiQuestDataModel().unlock_quest_id.ToString()].status >= 1 && Singleton<UserDataController>.Instance.MultiRankId >= GetEventMultiQuestDataModel().required_lv)
                    {
                        return true;
                    }
                    else
                        return false;
                // Raid rooms use a rank window where 0 means no bound on that side. Example:
                // minrank 10 with maxrank 0 lets rank 12 in and refuses rank 8; minrank 0 with
                // maxrank 20 refuses rank 21; both 0 lets anyone in.
                case GameDataManager.EventType.Raid:
                    //解放条件ランクに達していなければ入室不可
                    if(GetRaidMultiQuestDataModel().required_minrank == 0 && GetRaidMultiQuestDataModel().required_maxrank == 0)
                    return true;
                    else if(GetRaidMultiQuestDataModel().required_minrank == 0)
                    {
                        if(GetRaidMultiQuestDataModel().required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            return false;
                        else
                        return true;
                    }
                    else if(GetRaidMultiQuestDataModel().required_maxrank == 0)
                    {
                        if(GetRaidMultiQuestDataModel().required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
                            return false;
                        else
                        return true;
                    }
                    else
                    {
                        // Both bounds set: the rank must lie in the closed range, so with 10 and
                        // 20 ranks 10 and 20 both pass while 9 and 21 fail.
                        if(GetRaidMultiQuestDataModel().required_minrank > Singleton<UserDataController>.Instance.MultiRankId || GetRaidMultiQuestDataModel().required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
                            return false;
                        else
                        return true;
                    }
                case GameDataManager.EventType.GuildRaid:
                    // Guild raids defer to the user's guild raid data: any non-empty condition
                    // text from RequiredConditions for this difficulty and quest means the quest
                    // is still locked.
                    if(Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(lobbyStr.GetRoomDifficultID(roomHash),lobbyStr.GetRoomQuestID(roomHash)) != string.Empty)
                        return false;
                    else
                        return true;
                }
            }

            // A regular multi quest with unlock_quest 0 opens on rank alone. If the rank is too
            // low this branch is skipped and the final else branch runs, where the quest can pass
            // only through the recorded-quest checks.
            if(GetMultiQuestDataModel().unlock_quest == 0 && GetMultiQuestDataModel().required_lv <= Singleton<UserDataController>.Instance.MultiRankId)
            {
                return true;
            }
            //最高難度を解放するのに最高難度になっていなければ入室不可
            else if(GetMultiQuestDataModel().unlock_quest == -1)
            {
                // An unlock_quest of -1 marks a quest opened by reaching the difficulty's cap; a
                // user who already has the room's quest recorded in userMultiQuestData passes at
                // once.
                if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(lobbyStr.GetRoomQuestID(roomHash).ToString()))
                {
                    return true;
                }
                // Otherwise both the multi rank and the rank points must equal the cap exactly:
                // the rank must be the difficulty's limit_lv from MultiRankCateoryMasterData, and
                // Multi_rank_point must equal that rank's point in MultiRankMasterData. Example:
                // limit_lv 30 whose entry has point 5000 passes only at rank 30 with 5000 points;
                // 4999 points fails.
                if(Singleton<UserDataController>.Instance.MultiRankId != CacheManager.MultiRankCateoryMasterData[lobbyStr.GetRoomDifficultID(roomHash).ToString()].limit_lv)
                {
                    return false;
                }
                //最高難度のクエストの場合、最大のポイントを所持しているか
                if(Singleton<UserDataController>.Instance.Multi_rank_point != CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[lobbyStr.GetRoomDifficultID(roomHash).ToString()].limit_lv.ToString()].point)
                {
                    return false;
                }
                return true;
            }
            else
            {
                //解放条件統一
                if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(lobbyStr.GetRoomQuestID(roomHash).ToString()))
                {
                    return true;
                }
                // After the room's own quest check, the quest opens through its unlock quest: that
                // quest must be recorded with status 1 or higher and the rank must reach
                // required_lv. An unlock quest missing from the user's data refuses.
                if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(GetMultiQuestDataModel().unlock_quest.ToString()))
                {
                    if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data[GetMultiQuestDataModel().unlock_quest.ToString()].status >= 1 && Singleton<UserDataController>.Instance.MultiRankId >= GetMultiQuestDataModel().required_lv)
                    {
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// クエストを開放する為の解放条件
        /// </summary>
        /// <returns>テキストクエストを開放する為の解放条件</returns>
        public string GetQuestReleaseConditions()
        {
            // Builds the text shown for the unlock rule of the room's quest, following the same
            // branches as CheckReleaseQuest: event type first, then the regular multi quest rule.
            // Each event branch returns inside the switch, and like the other room queries it
            // needs PhotonNetwork.room set.
            ExitGames.Client.Photon.Hashtable roomHash;
            string text;

            roomHash = PhotonNetwork.room.customProperties;

            //イベントクエストの場合
            if(lobbyStr.GetRoomQuestType(roomHash) == GameDataManager.QuestType.EVENTMULTIQUEST)
            {
                switch(lobbyStr.GetRoomEventType(roomHash))
                {
                case GameDataManager.EventType.Normal:
                default:
                    // The rank line comes first and ends in a newline; the unlock quest's name is
                    // appended only when unlock_quest_id is positive, looked up in
                    // EventMultiQuestMasterData by the quest's event_id and then that ID.
                    text = "解放条件 : MR" + GetEventMultiQuestDataModel().required_lv + "以上\n";
                    if(GetEventMultiQuestDataModel().unlock_quest_id > 0)
                    {

                        text += CacheManager.EventMultiQuestMasterData[GetEventMultiQuestDataModel().event_id.ToString()][GetEventMultiQuestDataModel().unlock_quest_id.ToString()].name + "をクリア";
                    }
                    return text;
                case GameDataManager.EventType.Raid:
                    // Raid text mirrors the rank window used by CheckReleaseQuest: both bounds 0
                    // gives the no-condition text, a single non-zero bound prints just that rank,
                    // and two bounds print min and max joined by a range mark. Unlike the normal
                    // event branch, no newline is added.
                    if(GetRaidMultiQuestDataModel().required_minrank == 0 && GetRaidMultiQuestDataModel().required_maxrank == 0)
                    text = "解放条件無し";
                    else if(GetRaidMultiQuestDataModel().required_minrank == 0)
                    text = "解放条件 : MR" + GetRaidMultiQuestDataModel().required_maxrank;
                    else if(GetRaidMultiQuestDataModel().required_maxrank == 0)
                    text = "解放条件 : MR" + GetRaidMultiQuestDataModel().required_minrank;
                    else
                    text = "解放条件 : MR" + GetRaidMultiQuestDataModel().required_minrank + "～" + GetRaidMultiQuestDataModel().required_maxrank;
                    return text;
                case GameDataManager.EventType.GuildRaid:
                    // Guild raid text is built from up to three parts: a point requirement named
                    // after the difficulty's unlock item, an optional member-count alternative,
                    // and one or two floors to clear.
                    text = "解放条件 : ";
                    if(GetDimensionQuestDataModel().unlock_point != 0)
                    {
                        // The unlock item's name takes two lookups: the difficulty's
                        // DimensionCategoryMasterData entry gives unlockitem_id, which then keys
                        // DimensionKeyMasterData.
                        text += CacheManager.DimensionKeyMasterData[CacheManager.DimensionCategoryMasterData[lobbyStr.GetRoomDifficultID(roomHash).ToString()].unlockitem_id.ToString()].name + GetDimensionQuestDataModel().unlock_point.ToString() + "達成";
                    }
                    // The newline goes after whichever of the point or member parts ends the first
                    // line; with both 0 nothing is added and the floor text follows straight after
                    // the label.
                    if(GetDimensionQuestDataModel().unlock_member != 0)
                    {
                        text += "またはユニオンメンバー" + GetDimensionQuestDataModel().unlock_member.ToString() + "人達成\n";
                    }
                    else if(GetDimensionQuestDataModel().unlock_point != 0)
                    {
                        text += "\n";
                    }
				    // For hard_flag 1 the same floor of group 0 must be cleared, and if group 1
				    // also has the floor below this one, that floor is added on a second line.
				    // Example: hard_flag 1 on floor 4 names floor 4 of group 0, then floor 3 of
				    // group 1 when it exists.
				    if(GetDimensionQuestDataModel().hard_flag == 1 && GetDimensionHardQuestData ().ContainsKey (0))
                    {
                        text += GetDimensionHardQuestData () [0][GetDimensionQuestDataModel ().floor].name+"をクリア";
                        if(GetDimensionHardQuestData ().ContainsKey(GetDimensionQuestDataModel().hard_flag) && GetDimensionHardQuestData ()[GetDimensionQuestDataModel().hard_flag].ContainsKey(GetDimensionQuestDataModel().floor-1))
                        {
					   text+="\n";
					   text+=GetDimensionHardQuestData()[GetDimensionQuestDataModel().hard_flag][GetDimensionQuestDataModel().floor-1].name+"をクリア";
                        }    
                    }
                    else if(GetDimensionQuestDataModel().floor == 1)
                    {
					   // Floor 1 outside the hard_flag 1 case returns empty text, dropping any
					   // point or member text built above.
					   return string.Empty;
				    }
				    else if(GetDimensionHardQuestData().ContainsKey(GetDimensionQuestDataModel().hard_flag))
                    { 
					   // Other floors name the entry at unlock_floor inside the quest's own
					   // hard_flag group; when that group is missing, the text ends after the
					   // point and member parts.
					   text += GetDimensionHardQuestData()[GetDimensionQuestDataModel().hard_flag][GetDimensionQuestDataModel().unlock_floor].name + "をクリア";
				    }
				    return text;
                }
            }
            // Regular multi quests: the rank line is always present on this path, and a positive
            // unlock_quest adds the name of the quest to clear.
            text = "解放条件 : MR" + GetMultiQuestDataModel().required_lv + "以上\n";
            //別クエストのクリアが解放条件だった場合
            if(GetMultiQuestDataModel().unlock_quest > 0)
            {
                // The unlock quest is looked for first in the quest's own category and then in the
                // previous one. Example: mrcate_id 3 and unlock_quest 105 not found under "3" is
                // looked up under "2".
                if(CacheManager.MultiQuestMasterData[GetMultiQuestDataModel().mrcate_id.ToString()].ContainsKey(GetMultiQuestDataModel().unlock_quest.ToString()))
                {

                    text += CacheManager.MultiQuestMasterData[GetMultiQuestDataModel().mrcate_id.ToString()][GetMultiQuestDataModel().unlock_quest.ToString()].name + "をクリア";
                }
                else if(CacheManager.MultiQuestMasterData.ContainsKey((GetMultiQuestDataModel().mrcate_id - 1).ToString()) && CacheManager.MultiQuestMasterData[(GetMultiQuestDataModel().mrcate_id - 1).ToString()].ContainsKey(GetMultiQuestDataModel().unlock_quest.ToString()))
                {

                    text += CacheManager.MultiQuestMasterData[(GetMultiQuestDataModel().mrcate_id - 1).ToString()][GetMultiQuestDataModel().unlock_quest.ToString()].name + "をクリア";
                }
                else
                {
                    // Found in neither category, nothing is appended and only the rank line with
                    // its trailing newline is returned.
                    text += string.Empty;
                }
            }



            return text;
        }

        /// <summary>
        /// One parsed entry of a player's quest status property: the quest ID and its status
        /// number, which CheckReleaseQuestOther compares against 1.
        /// </summary>
        class QuestData
        {
            public int id;
            public int status;
        }

        /// <summary>
        /// クエストが開放されているか
        /// プレイヤー複数分
        /// </summary>
        /// <returns><c>true</c>, if release quest was checked, <c>false</c> otherwise.</returns>
        public bool CheckReleaseQuestOther(ExitGames.Client.Photon.Hashtable pHash)
        {
            // Same entry rules as CheckReleaseQuest, but judged for another player from their
            // custom properties pHash: the rank comes from GetPlayerMultiRank and recorded quests
            // come from a status string parsed into questData instead of the local user's data.
            ExitGames.Client.Photon.Hashtable roomHash;
            // questData is filled only for normal event quests and regular multi quests; the raid
            // and guild raid branches never read it.
            Dictionary<string,QuestData> questData = new Dictionary<string, QuestData>();

            roomHash = PhotonNetwork.room.customProperties;


            //イベントクエストの場合
            if(lobbyStr.GetRoomQuestType(roomHash) == GameDataManager.QuestType.EVENTMULTIQUEST)
            {
                switch(lobbyStr.GetRoomEventType(roomHash))
                {
                case GameDataManager.EventType.Normal:
                default:
                    // The event quest status string is a comma-separated list of id:status pairs.
                    // Example: "101:1,102:0" gives entries 101 with status 1 and 102 with status
                    // 0. A pair without a colon throws IndexOutOfRangeException, and a repeated ID
                    // makes Dictionary.Add throw ArgumentException.
                    if(lobbyStr.GetPlayerEventQuestStatus(pHash).ToString() != string.Empty && lobbyStr.GetPlayerEventQuestStatus(pHash).ToString().Length > 0)
                    {
                        string[] ss = lobbyStr.GetPlayerEventQuestStatus(pHash).ToString().Split(',');
                        for(int i = 0;i < ss.Length;i++)
                        {
                            QuestData qd = new QuestData();
                            qd.id = ss[i].Split(':')[0].ToInt32();
                            qd.status = ss[i].Split(':')[1].ToInt32();
                            // Keys are the IDs as strings, matching the ToString lookups in the
                            // checks below.
                            questData.Add(qd.id.ToString(),qd);
                        }
                    }
                    //解放条件ランクに達していなければ入室不可
                    if(GetEventMultiQuestDataModel().required_lv > lobbyStr.GetPlayerMultiRank(pHash))
                        return false;
                    else if(GetEventMultiQuestDataModel().unlock_quest_id == 0 && GetEventMultiQuestDataModel().required_lv <= lobbyStr.GetPlayerMultiRank(pHash))
                    {
                        return true;
                    }
                    else if(questData.ContainsKey(GetEventMultiQuestDataModel().id.ToString()))
                    {
                        return true;
                    }
                    else if(questData.ContainsKey(GetEventMultiQuestDataModel().unlock_quest_id.ToString()) && questData[GetEventMultiQuestDataModel().unlock_quest_id.ToString()].status >= 1 && GetEventMultiQuestDataModel().required_lv <= lobbyStr.GetPlayerMultiRank(pHash))
                    {
                        return true;
                    }
                    else
                        return false;
                // Same zero-means-unbounded rank window as the local check, applied to the other
                // player's rank.
                case GameDataManager.EventType.Raid:
                    //解放条件ランクに達していなければ入室不可
                    if(GetRaidMultiQuestDataModel().required_minrank == 0 && GetRaidMultiQuestDataModel().required_maxrank == 0)
                    return true;
                    else if(GetRaidMultiQuestDataModel().required_minrank == 0)
                    {
                        if(GetRaidMultiQuestDataModel().required_maxrank < lobbyStr.GetPlayerMultiRank(pHash))
                            return false;
                        else
                        return true;
                    }
                    else if(GetRaidMultiQuestDataModel().required_maxrank == 0)
                    {
                        if(GetRaidMultiQuestDataModel().required_minrank > lobbyStr.GetPlayerMultiRank(pHash))
                            return false;
                        else
                        return true;
                    }
                    else
                    {
                        if(GetRaidMultiQuestDataModel().required_minrank > lobbyStr.GetPlayerMultiRank(pHash) || GetRaidMultiQuestDataModel().required_maxrank < lobbyStr.GetPlayerMultiRank(pHash))
                            return false;
                        else
                        return true;
                    }
                case GameDataManager.EventType.GuildRaid:
                    // For another player the guild raid test is only guild membership: a guild ID
                    // of 0 refuses, anything else passes, with no per-difficulty conditions.
                    if(lobbyStr.GetPlayerGuildID(pHash) == 0)
                        return false;
                    else
                        return true;
                }
            }
            else
            {
                // Regular multi quests parse the player's multi quest status string in the same
                // id:status format; after this else block, control falls through to the shared
                // multi quest rules below.
                if(lobbyStr.GetPlayerMultiQuestStatus(pHash).ToString() != string.Empty && lobbyStr.GetPlayerMultiQuestStatus(pHash).ToString().Length > 0)
                {
                    string[] ss = lobbyStr.GetPlayerMultiQuestStatus(pHash).ToString().Split(',');
                    for(int i = 0;i < ss.Length;i++)
                    {
                        QuestData qd = new QuestData();
                        qd.id = ss[i].Split(':')[0].ToInt32();
                        qd.status = ss[i].Split(':')[1].ToInt32();
                        questData.Add(qd.id.ToString(),qd);
                    }
                }
            }

            //解放条件なしで解放条件ランクに達していれば入室可能
            if(GetMultiQuestDataModel().unlock_quest == 0 && GetMultiQuestDataModel().required_lv <= lobbyStr.GetPlayerMultiRank(pHash))
            {
                return true;
            }
            //最高難度を解放するのに最高難度になっていなければ入室不可
            else if(GetMultiQuestDataModel().unlock_quest == -1)
            {
                // As in the local check, -1 passes when the room's quest is in the parsed data, or
                // when the player's rank equals the difficulty's limit_lv and their rank points
                // equal that rank's point value exactly.
                if(questData.ContainsKey(lobbyStr.GetRoomQuestID(roomHash).ToString()))
                {
                    return true;
                }
                if(lobbyStr.GetPlayerMultiRank(pHash) != CacheManager.MultiRankCateoryMasterData[lobbyStr.GetRoomDifficultID(roomHash).ToString()].limit_lv)
                {
                    return false;
                }
                //最高難度のクエストの場合、最大のポイントを所持しているか
                if(lobbyStr.GetPlayerMultiRankPoint(pHash) != CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[lobbyStr.GetRoomDifficultID(roomHash).ToString()].limit_lv.ToString()].point)
                {
                    return false;
                }
                return true;
            }
            else
            {
                //解放条件統一
                if(questData.ContainsKey(lobbyStr.GetRoomQuestID(roomHash).ToString()))
                {
                    return true;
                }
                // Otherwise the unlock quest must appear in the parsed data with status 1 or
                // higher and the player must reach required_lv. A player with an empty status
                // string has no entries, so they can pass only through the unlock_quest 0 rule or
                // the -1 cap rule.
                if(questData.ContainsKey(GetMultiQuestDataModel().unlock_quest.ToString()))
                {
                    if(questData[GetMultiQuestDataModel().unlock_quest.ToString()].status >= 1 && GetMultiQuestDataModel().required_lv <= lobbyStr.GetPlayerMultiRank(pHash))
                    {
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Registers or refreshes the lobby UI for a networked unit, keyed by photonView.viewID.
        /// BattleLobbyManager builds a new UI object from model on each call.
        /// </summary>
        public void SetUserUnitUIDictionary(int playerID, PhotonView photonView, GameObject model)
        {
            if(UserUnitUIDictionary.ContainsKey(photonView.viewID))
            {
                // An existing entry keeps its photonView and playerID; only uiModel is replaced
                // with the newly made object.
                UserUnitUIDictionary[photonView.viewID].uiModel = PhotonSingleton<BattleLobbyManager>.Instance.MakeUserUnitUI(model);
            }
            else
            {
                UserUnitUI uiData = new UserUnitUI();
                uiData.uiModel = PhotonSingleton<BattleLobbyManager>.Instance.MakeUserUnitUI(model);
                uiData.photonView = photonView;
                uiData.playerID = playerID;
                UserUnitUIDictionary.Add(photonView.viewID, uiData);
            }
        }

        /// <summary>
        /// Returns the controller on the stored UI object, or null when no entry exists for viewID;
        /// GetComponent also gives null if the object lacks the controller.
        /// </summary>
        public BattleLobbyUserUnitUIController GetUserUnitUIComponent(int viewID)
        {
            if(UserUnitUIDictionary.ContainsKey(viewID))
            {
                return UserUnitUIDictionary[viewID].uiModel.GetComponent<BattleLobbyUserUnitUIController>();
            }
            else
            {
                return null;
            }
        }

        public void DestroyUserUnitUI(int viewID)
        {

            // Destroys the UI object and drops the entry; an unknown viewID is ignored.
            if(UserUnitUIDictionary.ContainsKey(viewID))
            {
                Destroy(UserUnitUIDictionary[viewID].uiModel);
                UserUnitUIDictionary.Remove(viewID);
            }
        }

        /// <summary>
        /// Destroys each stored UI object that is still set, then empties the dictionary, so later
        /// lookups return null until SetUserUnitUIDictionary runs again.
        /// </summary>
        public void DestroyAllUserUnitUI()
        {
            foreach(var data in UserUnitUIDictionary)
            {
                if(data.Value.uiModel != null)
                    Destroy(data.Value.uiModel);
            }
            UserUnitUIDictionary.Clear();
        }

        /// <summary>
        /// Removes every UI entry belonging to playerID, destroying their objects, while keeping
        /// other players' entries under their original keys.
        /// </summary>
        public void DestroyUserUnitUIApplicationQuest(int playerID)
        {
            // Entries to keep are copied aside and the dictionary is rebuilt afterwards, because
            // removing from a Dictionary while enumerating it with foreach throws
            // InvalidOperationException.
            Dictionary<int, UserUnitUI> tmpDelete = new Dictionary<int, UserUnitUI>();

            foreach(var data in UserUnitUIDictionary)
            {
                if(data.Value.playerID == playerID)
                {
                    if(data.Value.uiModel != null)
                        Destroy(data.Value.uiModel);
                }
                else
                {
                    tmpDelete.Add(data.Key,data.Value);
                }
            }
            UserUnitUIDictionary.Clear();
            foreach(var data in tmpDelete)
            {
                UserUnitUIDictionary.Add(data.Key,data.Value);
            }
        }


        /// <summary>
        /// Marks every UI entry for refresh: the controller's updateFlag, its MyActor's updateFlag,
        /// and the actor's circle child through SetUpdate, each only when present. Entries without
        /// a uiModel or controller are skipped.
        /// </summary>
        public void ChangeUpdateAllUserUnitUI()
        {
            foreach(var data in UserUnitUIDictionary)
            {
                if(data.Value.uiModel != null && data.Value.uiModel.GetComponent<BattleLobbyUserUnitUIController>() != null)
                {
                    data.Value.uiModel.GetComponent<BattleLobbyUserUnitUIController>().updateFlag = true;
                    if(data.Value.uiModel.GetComponent<BattleLobbyUserUnitUIController>().MyActor != null)
                    {
                        data.Value.uiModel.GetComponent<BattleLobbyUserUnitUIController>().MyActor.updateFlag = true;
                        if(data.Value.uiModel.GetComponent<BattleLobbyUserUnitUIController>().MyActor.GetComponentInChildren<BattleLobbyUserCircleController>() != null)
                        {
                            data.Value.uiModel.GetComponent<BattleLobbyUserUnitUIController>().MyActor.GetComponentInChildren<BattleLobbyUserCircleController>().SetUpdate();
                        }
                    }
                }
            }
            // The property manager is told to update once, after the loop, even when the
            // dictionary is empty.
            Singleton<MultiPropertyManager>.Instance.SetUpdate();
        }

        /// <summary>
        /// 入室時にプレイヤー並び変更
        /// 退室してもプレイヤー並び保存
        /// </summary>
        public string SetNewPlayerInfomation(int newMasterID)
        {
            //現在の並び
            string tmpRoomSetzNo = lobbyStr.GetRoomPartyInfomation(PhotonNetwork.room.customProperties);

            //新規を並び順に追加
            string tmpSetzNo = "" + newMasterID;

            //リーダーを確保
            string tmpLeaderID = string.Empty;

            //リーダーの確認
            bool tmpFlag = false;

            // Builds the new party order string when newMasterID becomes leader: newMasterID goes
            // first, the old leader takes newMasterID's old position if still in the room, and the
            // remaining IDs follow in their old order without duplicates. Example: "5,2,7" with 2
            // gives "2,5,7"; if player 5 has left, "2,7". If newMasterID is not in the list the
            // old leader is dropped: "5,7" with 9 gives "9,7".
            for (int i = 0; i < tmpRoomSetzNo.Split(',').Length; i++)
            {
                //リーダーを確保
                if (i == 0)
                {
                    // Index 0 is the current leader; it is held back here and only re-inserted
                    // when the loop reaches newMasterID's old position.
                    tmpLeaderID = tmpRoomSetzNo.Split(',')[i];
                    continue;
                }
                //並びのリーダーから退室チェック
                if (tmpRoomSetzNo.Split(',')[i] == newMasterID.ToString())
                {
                    bool flag = false;

                    // The old leader is re-added only when still found in
                    // PhotonNetwork.playerList; if not, control falls through and newMasterID's
                    // own entry is skipped as a duplicate below.
                    foreach (PhotonPlayer player in PhotonNetwork.playerList)
                    {
                        if (player.ID == tmpLeaderID.ToInt32())
                        {
                            tmpFlag = false;
                            for (int j = 0; j < tmpSetzNo.Split(',').Length; j++)
                            {
                                if (tmpSetzNo.Split(',')[j] == tmpLeaderID)
                                {
                                    tmpFlag = true;
                                    break;
                                }
                            }
                            if (!tmpFlag)
                                tmpSetzNo += "," + tmpLeaderID.ToString();

                            flag = true;
                            break;
                        }
                    }
                    if (flag)
                        continue;
                }

				// Every other entry is appended only if not already present, which also removes
				// duplicates carried in the old string.
				tmpFlag = false;
				for(int j = 0;j < tmpSetzNo.Split(',').Length;j++)
				{
					if(tmpSetzNo.Split(',')[j] == tmpRoomSetzNo.Split(',')[i])
					{
						tmpFlag = true;
						break;
					}
				}
				if(!tmpFlag)
					tmpSetzNo += "," + tmpRoomSetzNo.Split(',')[i];
            }
            
            return tmpSetzNo;
        }

        //同時に入室防止
        public List<int> AddPlayerID()
        {
            // Parses the room's party order string into player IDs, in order. Outside a room the
            // cleared list is returned empty.
            PlayerIDList.Clear();

            if (PhotonNetwork.room == null)
                return PlayerIDList;

            string PlayerInfomationString = lobbyStr.GetRoomPartyInfomation(PhotonNetwork.room.customProperties);
            
            for (int i = 0; i < PlayerInfomationString.Split(',').Length; i++)
            {
                // Empty pieces, such as from an empty property or a trailing comma, are skipped.
                // Example: "5,2," yields 5 and 2.
                if (PlayerInfomationString.Split(',')[i] != string.Empty && PlayerInfomationString.Split(',')[i] != null)
                    PlayerIDList.Add(PlayerInfomationString.Split(',')[i].ToInt32());
            }

            return PlayerIDList;
        }

        /// <summary>
        /// Maps the party order to PhotonPlayer objects in the same order; IDs with no matching
        /// player in PhotonNetwork.playerList are left out, so indexes here can differ from those
        /// in AddPlayerID.
        /// </summary>
        public List<PhotonPlayer> AddPlayer()
        {
            List<int> tmpPlayerIDList = AddPlayerID();
            List<PhotonPlayer> tmpPlayerList = new List<PhotonPlayer>();

            for (int i = 0; i < tmpPlayerIDList.Count; i++)
            {
                foreach (PhotonPlayer player in PhotonNetwork.playerList)
                {
                    if (tmpPlayerIDList[i] == player.ID)
                    {
                        tmpPlayerList.Add(player);
                        break;
                    }
                }
            }

            return tmpPlayerList;
        }

        /// <summary>
        /// Returns the player at party position num, or null when num is past the end or that ID is
        /// no longer in the room. PlayerIDList is the very list AddPlayerID just refilled, so it
        /// matches tmpPlayerIDList.
        /// </summary>
        public PhotonPlayer GetPhotonPlayerNum(int num)
        {
            var tmpPlayerIDList = AddPlayerID();

            if (num >= tmpPlayerIDList.Count) return null;

            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                if (PlayerIDList[num] == player.ID) return player;
            }

            return null;
        }

        /// <summary>
        /// Linear search of the room's players by Photon actor ID; null when absent.
        /// </summary>
        public PhotonPlayer GetPhotonPlayer(int id)
        {
            foreach (var player in PhotonNetwork.playerList)
            {
                if (id == player.ID) return player;
            }

            return null;
        }

        /// <summary>
        /// Finds a player by the user ID stored in their custom properties rather than by Photon
        /// ID; null when no player carries uId.
        /// </summary>
        public PhotonPlayer GetPhotonPlayer_UserId(long uId)
        {
            foreach(var player in PhotonNetwork.playerList)
            {
                if(uId == lobbyStr.GetPlayerUserID(player.customProperties))
                {
                    return player;
                }
            }
            return null;
        }

        /// <summary>
        /// Party position of player id in the room order. An ID not in the order also returns 0,
        /// the leader's position, so callers can't tell the two apart.
        /// </summary>
        public int GetMyPlayerNum(int id)
        {
            // This local hides the field of the same name but holds the same list instance that
            // AddPlayerID returns.
            var PlayerIDList = AddPlayerID();

            for (int roop = 0; roop < PlayerIDList.Count; roop++)
            {
                if (id == PlayerIDList[roop]) return roop;
            }

            return 0;
        }

        /// <summary>
        /// First tries the position of id in the room's order string; if absent, falls back to its
        /// index among all room players sorted by Photon ID, and returns 0 if it is in neither.
        /// Example: order "5,2" and id 9 with players 2, 5 and 9 gives 2. The room property is read
        /// without a null check, so a room is required.
        /// </summary>
        public int GetMyFirstPosition(int id)
        {
            string tmpPlayerInfomationString = lobbyStr.GetRoomPartyInfomation(PhotonNetwork.room.customProperties);

            for(int num = 0; num < tmpPlayerInfomationString.Split(',').Length; num++)
            {
                if(id == tmpPlayerInfomationString.Split(',')[num].ToInt32()) 
                    return num;
            }

            List<int> PlayerIDList = new List<int>();
            foreach (var player in PhotonNetwork.playerList)
            {
                PlayerIDList.Add(player.ID);
            }
            // Sorting by Photon ID gives the same fallback order for the same set of players
            // regardless of playerList order.
            PlayerIDList.Sort();

            for (int roop = 0; roop < PlayerIDList.Count; roop++)
            {          
                if (id == PlayerIDList[roop]) return roop;
            }

            return 0;
        }

        /// <summary>
        /// Returns nowPosition of the NPC whose PhotonView has viewID, or 0 when none matches.
        /// </summary>
        public int GetNPCNum(int viewID)
        {
            foreach(var data in NPCDic)
            {
                if(data.Value.photonView.viewID == viewID)
                {
                    return data.Value.nowPosition;
                }
            }
            return 0;
        }
        /// <summary>
        /// HP表示時に後のプレイヤーほど大きく表示する為の描画順を取得
        /// </summary>
        public int GetMyPosZ(float posY, Actor actor)
        {
            // Counts how many lobby actors should draw behind this one, capped at 3. Each actor
            // lower than posY adds one; on equal y, a higher PartyType or else a larger viewID
            // adds one. An entry with the same y, PartyType and viewID adds nothing, so actor does
            // not count itself when posY is its own y. Example: posY above two actors and tied
            // with one of lower PartyType gives 3.
            int tmpZNo = 0;

            Actor[] tmpObj = Singleton<BattleLobbyObject>.Instance.PlayerObj.GetComponentsInChildren<Actor>();
            foreach (Actor child in tmpObj)
            {
                // World y grows upward in Unity, so a smaller child y means that child sits lower
                // on screen.
                if (posY > child.transform.position.y)
                {
                    tmpZNo++;
				}
                else if (posY >= child.transform.position.y)
                {
                    // On a y tie a higher PartyType adds one; when it doesn't, a larger viewID
                    // still adds one, even if this actor's PartyType is the lower.
                    if (actor.Status.PartyType > child.Status.PartyType)
                    {
                        tmpZNo++;
                    }
                    else if (actor.photonView.viewID > child.photonView.viewID)
                    {
                        tmpZNo++;
                    }
                }
            }

            if (tmpZNo > 3)
                tmpZNo = 3;
            return tmpZNo;
        }

        /// <summary>
        /// Maps party position to a sibling index counted from the end of the UserUnitUI children:
        /// position 0 gets the last index and each later position one less. Example: with 4
        /// children, 0 gives 3 and 3 gives 0; with 2 children, 3 gives -2. Other positions get the
        /// last index, and a missing UserUnitUI child returns 0.
        /// </summary>
        public int GetReveaceMyPosZ(int myNum)
        {
            if (!Singleton<BattleLobbyObject>.Instance.UICanvas.transform.FindChild("UserUnitUI"))
                return 0;

            switch (myNum)
            {
                case 0: return Singleton<BattleLobbyObject>.Instance.UICanvas.transform.FindChild("UserUnitUI").childCount - 1;
                case 1: return Singleton<BattleLobbyObject>.Instance.UICanvas.transform.FindChild("UserUnitUI").childCount - 2;
                case 2: return Singleton<BattleLobbyObject>.Instance.UICanvas.transform.FindChild("UserUnitUI").childCount - 3;
                case 3: return Singleton<BattleLobbyObject>.Instance.UICanvas.transform.FindChild("UserUnitUI").childCount - 4;
            }

            return Singleton<BattleLobbyObject>.Instance.UICanvas.transform.FindChild("UserUnitUI").childCount - 1;
        }


        /// <summary>
        /// Reads the local player's unit ID for a party slot from their custom properties; any type
        /// other than the leader and the three NPC slots returns -1.
        /// </summary>
        public long GetUserPartyUnitID(PartyType type)
        {
            switch (type)
            {
                case PartyType.LeaderUnit:
                    return lobbyStr.GetPlayerLeaderUnit(PhotonNetwork.player.customProperties);
                case PartyType.NPC_A:
                    return lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.player.customProperties, type);
                case PartyType.NPC_B:
                    return lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.player.customProperties, type);
                case PartyType.NPC_C:
                    return lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.player.customProperties, type);
            }
            return -1;
        }
        /// <summary>
        /// Same slot mapping as GetUserPartyUnitID but for the unit's unique ID; -1 for other
        /// types.
        /// </summary>
        public long GetUserPartyUniqueID(PartyType type)
        {
            switch (type)
            {
                case PartyType.LeaderUnit:
                    return lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties);
                case PartyType.NPC_A:
                    return lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, type);
                case PartyType.NPC_B:
                    return lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, type);
                case PartyType.NPC_C:
                    return lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, type);
            }
            return -1;
        }

        /// <summary>
        /// First NPC slot whose unique ID is 0, in order A, B, C; None when all three are filled.
        /// The leader slot is not considered, unlike GetSpacePartyType.
        /// </summary>
        public PartyType GetEmptyPartyType()
        {
            if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A) == 0)
            {
                return PartyType.NPC_A;
            }
            else if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B) == 0)
            {
                return PartyType.NPC_B;
            }
            else if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C) == 0)
            {
                return PartyType.NPC_C;
            }
            return PartyType.None;
        }

        /// <summary>
        /// Index 0 is the leader and indexes 1 to 3 are NPC_A, NPC_B and NPC_C when set. Unset
        /// entries stay 0.
        /// </summary>
        public long[] GetPartyUniqueIDs()
        {
            long[] unitID = new long[4];

            unitID[0] = lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties);

            if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A) != 0)
                unitID[1] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A);

            if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B) != 0)
                unitID[2] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B);

            if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C) != 0)
                unitID[3] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C);

            return unitID;
        }

        /// <summary>
        /// Counts filled NPC slots, from 0 to 3; the leader slot is not counted.
        /// </summary>
        public int CheckUserParty()
        {
            int tmpNum = 0;
            if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A) != 0)
            {
                tmpNum++;
            }
            if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B) != 0)
            {
                tmpNum++;
            }
            if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C) != 0)
            {
                tmpNum++;
            }

            return tmpNum;
        }

        /// <summary>
        /// First empty slot including the leader, checked in order leader, A, B, C; None when all
        /// four hold a unit.
        /// </summary>
        public PartyType GetSpacePartyType()
        {
            if (lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties) == 0)
            {
                 return PartyType.LeaderUnit;
            }
            else if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A) == 0)
            {
                return PartyType.NPC_A;
            }
            else if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B) == 0)
            {
                return PartyType.NPC_B;
            }
            else if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C) == 0)
            {
                return PartyType.NPC_C;
            }
            return PartyType.None;

        }

        /// <summary>
        /// Finds which slot holds unitUniqueID, checking the leader first. Passing 0 matches the
        /// first empty slot, since empty slots read 0.
        /// </summary>
        public PartyType GetSetPartyType(long unitUniqueID)
        {
            if (lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties) == unitUniqueID)
            {
                return PartyType.LeaderUnit;
            }
            else if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A) == unitUniqueID)
            {
                return PartyType.NPC_A;
            }
            else if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B) == unitUniqueID)
            {
                return PartyType.NPC_B;
            }
            else if (lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C) == unitUniqueID)
            {
                return PartyType.NPC_C;
            }
            return PartyType.None;
        }

        public int GetUserPartyUnitSkinID(PartyType type)
        {
            switch (type)
            {
                case PartyType.LeaderUnit:
                    return lobbyStr.GetPlayerUnitSkinID(PhotonNetwork.player.customProperties);
                case PartyType.NPC_A:
                    return lobbyStr.GetPlayerNPCSkinID(PhotonNetwork.player.customProperties, type);
                case PartyType.NPC_B:
                    return lobbyStr.GetPlayerNPCSkinID(PhotonNetwork.player.customProperties, type);
                case PartyType.NPC_C:
                    return lobbyStr.GetPlayerNPCSkinID(PhotonNetwork.player.customProperties, type);
            }
            return -1;
        }

        /// <summary>
        /// パーティにユニットが含まれているか
        /// </summary>
        /// <returns><c>true</c>, if party was checked, <c>false</c> otherwise.</returns>
        public bool CheckParty(long unitUniqueID)
        {     
            // A unique ID of 0 also returns true whenever any slot is empty, as empty slots read
            // 0.
            if(lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties) == unitUniqueID)
            {
                return true;
            } 
            else if(lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A) == unitUniqueID)
            {
                return true;
            } 
            else if(lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B) == unitUniqueID)
            {
                return true;
            } 
            else if(lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C) == unitUniqueID)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the user owns at least one unit outside the current party, by walking
        /// userUnitData until a key matches none of the four slots. No owned units, or all of them
        /// in the party, gives false.
        /// </summary>
        public bool CheckUserUnit()
        {
            bool retData = false;

            foreach (KeyValuePair<long, UserUnitData> user in Singleton<GameDataManager>.Instance.userUnitData.Data)
            {
                if (lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties) == user.Key
                    || lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A) == user.Key
                    || lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B) == user.Key
                    || lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C) == user.Key)  
                    continue;
                else
                {
                    retData = true;
                    break;     
                }
            }
            return retData;
        }

        /// <summary>
        /// Chat colour by party position from GetMyPlayerNum: positions 0 to 3 each get a fixed
        /// colour and any higher position black. An ID not in the order gets position 0's colour.
        /// </summary>
        public Color32 GetChatLogColor(int id)
        {
            switch (GetMyPlayerNum(id))
            {
                case 0: return new Color32(240, 25, 25, 255);
                case 1: return new Color32(0, 115, 230, 255);
                case 2: return new Color32(0, 220, 0, 255);
                case 3: return new Color32(230, 195, 0, 255);
            }
            return new Color32(0, 0, 0, 255);
        }


        /// <summary>
        /// True only for an event quest not yet present in the user's event quest data that has an
        /// adventure entry with bef_aft 0.
        /// </summary>
        public bool CheckEventScenario(int event_quest_id)
        {
            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(event_quest_id.ToString()))
                return false;


            if (CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
            {
                foreach (KeyValuePair<string, EventAdventureDataModel> event_adventure in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
                {
                    if (event_adventure.Value.bef_aft == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the id of the first adventure entry with bef_aft 0, or 0 if none. The outer key
        /// is not tested first, so this belongs after CheckEventScenario has returned true for the
        /// same ID.
        /// </summary>
        public int GetEventScenarioID(int event_quest_id)
        {
            foreach (KeyValuePair<string, EventAdventureDataModel> event_adventure in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
            {
                if (event_adventure.Value.bef_aft == 0)
                {
                    return event_adventure.Value.id;
                }
            }
            return 0;
        }


        /// <summary>
        /// 掲示板か
        /// </summary>
        /// <returns>掲示板の場合はtrue</returns>
        /// <param name="message">チャット内容</param>
        public bool IsBBS(string message)
        {
            // A chat message counts as a board post when HasString finds the "bbs@" marker in it.
            if (message.HasString("bbs@"))
            {
               return true;
            }
            return false;
        }

        /// <summary>
        /// ギルド募集ブロードキャスト
        /// </summary>
        /// <returns><c>true</c>, if solicitation was guilded, <c>false</c> otherwise.</returns>
        /// <param name="message">Message.</param>
        public bool IsSolicitationGuild(string message)
        {
            // A chat message counts as a guild recruitment broadcast when HasString finds the
            // "union@" marker in it.
            if (message.HasString("union@"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// クエストのデータを返す
        /// ※プレイヤーが入室しているルームのプロパティを使う
        /// </summary>
        /// <returns>クエストデータ</returns>
        public MultiQuestDataModel GetMultiQuestDataModel()
        {
            // Master tables differ in key order: multi and dimension quests are indexed by
            // difficulty then quest ID, event and raid quests by quest ID then difficulty. All
            // four getters read the current room's properties on every call.
            ExitGames.Client.Photon.Hashtable roomHash;
            roomHash = PhotonNetwork.room.customProperties;
            return CacheManager.MultiQuestMasterData[lobbyStr.GetRoomDifficultID(roomHash).ToString()][lobbyStr.GetRoomQuestID(roomHash).ToString()];
        }

        /// <summary>
        /// イベントクエストのデータを返す
        /// ※プレイヤーが入室しているルームのプロパティを使う
        /// </summary>
        /// <returns>クエストデータ</returns>
        public EventMultiQuestDataModel GetEventMultiQuestDataModel()
        {
            ExitGames.Client.Photon.Hashtable roomHash;
            roomHash = PhotonNetwork.room.customProperties;
            // Quest ID is the outer key here, the reverse of GetMultiQuestDataModel.
            return CacheManager.EventMultiQuestMasterData[lobbyStr.GetRoomQuestID(roomHash).ToString()][lobbyStr.GetRoomDifficultID(roomHash).ToString()];
        }
        /// <summary>
        /// レイドのデータを返す
        /// ※プレイヤーが入室しているルームのプロパティを使う
        /// </summary>
        /// <returns>クエストデータ</returns>
        public RaidQuestDataModel GetRaidMultiQuestDataModel()
        {
            ExitGames.Client.Photon.Hashtable roomHash;
            roomHash = PhotonNetwork.room.customProperties;
            // Also keyed by quest ID first, like the event table.
            return CacheManager.RaidQuestMasterData[lobbyStr.GetRoomQuestID(roomHash).ToString()][lobbyStr.GetRoomDifficultID(roomHash).ToString()];
        }

        /// <summary>
        /// 次元のクエストのデータを返す
        /// ※プレイヤーが入室しているルームのプロパティを使う
        /// </summary>
        /// <returns>クエストデータ</returns>
        public DimensionQuestDataModel GetDimensionQuestDataModel()
        {
            ExitGames.Client.Photon.Hashtable roomHash;
            roomHash = PhotonNetwork.room.customProperties;
            // Keyed by difficulty first, like the multi quest table.
            return CacheManager.DimensionQuestMasterData[lobbyStr.GetRoomDifficultID(roomHash).ToString()][lobbyStr.GetRoomQuestID(roomHash).ToString()];
        }

        /// <summary>
        /// 次元のクエストのデータを返す
        /// ※プレイヤーが入室しているルームのプロパティを使う
        /// </summary>
        /// <returns>クエストデータ</returns>
        public Dictionary<int, Dictionary<int, DimensionQuestDataModel>> GetDimensionHardQuestData()
        {
            // Regroups every dimension quest of the room's difficulty into hard_flag, then floor,
            // then quest, rebuilding the whole map on each call; GetQuestReleaseConditions calls
            // it several times per text. Two quests with the same hard_flag and floor make
            // Dictionary.Add throw ArgumentException.
            Dictionary<int, Dictionary<int, DimensionQuestDataModel>> retData = new Dictionary<int, Dictionary<int, DimensionQuestDataModel>>();

            ExitGames.Client.Photon.Hashtable roomHash;
            roomHash = PhotonNetwork.room.customProperties;
            DimensionQuestDataModel tmpData;
            // Only the room's difficulty ID selects which quests are grouped; the quest ID is not
            // used.
            foreach (var data in CacheManager.DimensionQuestMasterData[lobbyStr.GetRoomDifficultID(roomHash).ToString()])
            {
                tmpData = data.Value;
                if (retData.ContainsKey(tmpData.hard_flag))
                {
                    retData[tmpData.hard_flag].Add(tmpData.floor, tmpData);
                }
                else
                {
                    Dictionary<int, DimensionQuestDataModel> tmpFloorData = new Dictionary<int, DimensionQuestDataModel>();
                    tmpFloorData.Add(tmpData.floor, tmpData);
                    retData.Add(tmpData.hard_flag, tmpFloorData);
                }
            }
            return retData;
        }
        /// <summary>
        /// ターゲット位置を取得
        /// </summary>
        /// <returns>変更後の位置</returns>
        /// <param name="parentObj">Parent object.</param>
        /// <param name="screenPositino">Screen positino.</param>
        /// <param name="drawCamera">Draw camera.</param>
        public Vector2 GetObjectlocalPosition(RectTransform parentObj, Vector2 screenPositino, Camera drawCamera)
        {
            // Converts a screen point into parentObj's local rectangle space as seen through
            // drawCamera; the out value is what is returned.
            Vector2 stockVec2 = Vector2.zero;

            //ターゲットの位置をUIローカル座標に変更
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentObj, screenPositino, drawCamera, out stockVec2);
            return stockVec2;
        }
        /// <summary>
        /// 倍率アイテムを使用するか
        /// </summary>
        /// <returns><c>true</c>, if use bonus item was checked, <c>false</c> otherwise.</returns>
        public bool CheckUseBonusItem()
        {
            // Decides whether the selected boost items may stay in use for the room's quest;
            // outside a room it returns true. Lock tables map quest id to a flag: 1 refuses a drop
            // item whose value1 is not 200, 2 refuses any drop item, 3 and 4 do the same for the
            // soul item, and 5 refuses either. A null table, an unlisted quest or an unset item ID
            // of 0 allows use.
            if (PhotonNetwork.room == null)
                return false;

            ExitGames.Client.Photon.Hashtable roomHash;

            roomHash = PhotonNetwork.room.customProperties;

            switch (lobbyStr.GetRoomQuestType(roomHash))
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData == null) return true;
                    if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData.ContainsKey(GetMultiQuestDataModel().id))
                    {
                        switch (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData[GetMultiQuestDataModel().id])
                        {
                            case 1:
                                if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                {
                                    // itemData is indexed by the selected item ID without a key
                                    // check, so the item must exist there.
                                    if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.DropItemItemId].value1 != 200)
                                        return false;
                                    else return true;
                                }
                                else return true;
                            case 2:
                                if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                    return false;
                                else return true;
                            case 3:
                                if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                {
                                    if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.SoulDropItemId].value1 != 200)
                                        return false;
                                    else return true;
                                }
                                else return true;
                            case 4:
                                if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                    return false;
                                else return true;
                            case 5:
                                if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0 || Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                    return false;
                                else return true;
                        }
                    }
                    else return true;
                    // Flags outside 1 to 5 leave the inner switch and end at the final return
                    // true.
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (lobbyStr.GetRoomEventType(roomHash))
                    {
                        // Raid rooms use lockItemFlagRaidData keyed by the raid quest's id, with
                        // the same flag rules.
                        case GameDataManager.EventType.Raid:
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData == null) return true;
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData.ContainsKey(GetRaidMultiQuestDataModel().id))
                            {
                                switch (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData[GetRaidMultiQuestDataModel().id])
                                {
                                    case 1:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                        {
                                            if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.DropItemItemId].value1 != 200)
                                                return false;
                                            else return true;
                                        }
                                        else return true;
                                    case 2:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                            return false;
                                        else return true;
                                    case 3:
                                        if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                        {
                                            if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.SoulDropItemId].value1 != 200)
                                                return false;
                                            else return true;
                                        }
                                        else return true;
                                    case 4:
                                        if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                            return false;
                                        else return true;
                                    case 5:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0 || Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                            return false;
                                        else return true;
                                }
                            }
                            else return true;
                            break;
                        // Guild raids are judged without a lock table. Any drop item or soul item
                        // refuses use here.
                        case GameDataManager.EventType.GuildRaid:
                            if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0 || Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                return false;
                            else return true;
                        // Normal and any other event type use lockItemFlagEventData keyed by the
                        // event quest's id, with the same flag rules.
                        default:
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData == null) return true;
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData.ContainsKey(GetEventMultiQuestDataModel().id))
                            {
                                switch (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData[GetEventMultiQuestDataModel().id])
                                {
                                    case 1:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                        {
                                            if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.DropItemItemId].value1 != 200)
                                                return false;
                                            else return true;
                                        }
                                        else return true;
                                    case 2:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                            return false;
                                        else return true;
                                    case 3:
                                        if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                        {
                                            if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.SoulDropItemId].value1 != 200)
                                                return false;
                                            else return true;
                                        }
                                        else return true;
                                    case 4:
                                        if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                            return false;
                                        else return true;
                                    case 5:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0 || Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                            return false;
                                        else return true;
                                }
                            }
                            else return true;
                            break;
                    }
                    break;
            }
            // Reached for quest types other than the two handled and for flags outside 1 to 5.
            return true;
        }

        /// <summary>
        /// 倍率アイテムのロック取得
        /// バトルロビーでの判定用
        /// </summary>
        /// <returns>倍率アイテムのロック数値</returns>
        public int GetBonusItemLockFlag()
        {
            // Returns the raw lock flag that CheckUseBonusItem applies: 0 outside a room, for a
            // null table or an unlisted quest, and a fixed 5 for guild raids, the flag whose rule
            // refuses both item kinds, matching that method's guild raid branch.
            if (PhotonNetwork.room == null)
                return 0;

            ExitGames.Client.Photon.Hashtable roomHash;

            roomHash = PhotonNetwork.room.customProperties;

            switch (lobbyStr.GetRoomQuestType(roomHash))
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData == null) return 0;
                    if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData.ContainsKey(GetMultiQuestDataModel().id))
                        return Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData[GetMultiQuestDataModel().id];
                    else return 0;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (lobbyStr.GetRoomEventType(roomHash))
                    {
                        case GameDataManager.EventType.Raid:
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData == null) return 0;
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData.ContainsKey(GetRaidMultiQuestDataModel().id))
                                return Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData[GetRaidMultiQuestDataModel().id];
                            else return 0;
                        case GameDataManager.EventType.GuildRaid:
                            return 5;
                        default:
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData == null) return 0;
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData.ContainsKey(GetEventMultiQuestDataModel().id))
                                return Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData[GetEventMultiQuestDataModel().id];
                            else return 0;
                    }
            }
            // Quest types other than the two handled return 0.
            return 0;
        }

        /// <summary>
        /// 倍率アイテムの使用不可時の説明文取得
        /// バトルロビーでの判定用
        /// </summary>
        /// <returns>倍率アイテムの使用不可時の説明文</returns>
        public string GetBonusItemCancelString()
        {
            // Returns the cancellation message matching the lock flag and the selected items, or
            // empty text when nothing is cancelled. For lock tables a message appears in the same
            // cases where CheckUseBonusItem returns false; for guild raids the message is returned
            // whatever items are selected.
            if (PhotonNetwork.room == null)
                return string.Empty;

            ExitGames.Client.Photon.Hashtable roomHash;

            roomHash = PhotonNetwork.room.customProperties;


            switch (lobbyStr.GetRoomQuestType(roomHash))
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData == null) return string.Empty;
                    if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData.ContainsKey(GetMultiQuestDataModel().id))
                    {
                        switch (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData[GetMultiQuestDataModel().id])
                        {
                            case 1:
                                if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                {
                                    if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.DropItemItemId].value1 != 200)
                                        return "変更後のクエストに、\nドロップ増加アイテム【2倍以外】を使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                    else return string.Empty;
                                }
                                else return string.Empty;
                            case 2:
                                if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                    return "変更後のクエストに、\nドロップ増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                else return string.Empty;
                            case 3:
                                if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                {
                                    if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.SoulDropItemId].value1 != 200)
                                        return "変更後のクエストに、\n経験値増加アイテム【2倍以外】を使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                    else return string.Empty;
                                }
                                else return string.Empty;
                            case 4:
                                if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                    return "変更後のクエストに、\n経験値増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                else return string.Empty;
                            case 5:
                                if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0 || Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                    return "変更後のクエストに、\nドロップ、経験値増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                else return string.Empty;
                            // Flags outside 1 to 5 give empty text, in line with CheckUseBonusItem
                            // allowing use for them.
                            default: return string.Empty;
                        }
                    }
                    else return string.Empty;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (lobbyStr.GetRoomEventType(roomHash))
                    {
                        case GameDataManager.EventType.Raid:
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData == null) return string.Empty;
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData.ContainsKey(GetRaidMultiQuestDataModel().id))
                            {
                                switch (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData[GetRaidMultiQuestDataModel().id])
                                {
                                    case 1:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                        {
                                            if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.DropItemItemId].value1 != 200)
                                                return "変更後のクエストに、\nドロップ増加アイテム【2倍以外】を使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                            else return string.Empty;
                                        }
                                        else return string.Empty;
                                    case 2:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                            return "変更後のクエストに、\nドロップ増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                        else return string.Empty;
                                    case 3:
                                        if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                        {
                                            if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.SoulDropItemId].value1 != 200)
                                                return "変更後のクエストに、\n経験値増加アイテム【2倍以外】を使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                            else return string.Empty;
                                        }
                                        else return string.Empty;
                                    case 4:
                                        if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                            return "変更後のクエストに、\n経験値増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                        else return string.Empty;
                                    case 5:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0 || Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                            return "変更後のクエストに、\nドロップ、経験値増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                        else return string.Empty;
                                    default: return string.Empty;
                                }
                            }
                            else return string.Empty;
                        case GameDataManager.EventType.GuildRaid:
                            return "変更後のクエストに、\nドロップ、経験値増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                        default:
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData == null) return string.Empty;
                            if (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData.ContainsKey(GetEventMultiQuestDataModel().id))
                            {
                                switch (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData[GetEventMultiQuestDataModel().id])
                                {
                                    case 1:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                        {
                                            if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.DropItemItemId].value1 != 200)
                                                return "変更後のクエストに、\nドロップ増加アイテム【2倍以外】を使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                            else return string.Empty;
                                        }
                                        else return string.Empty;
                                    case 2:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0)
                                            return "変更後のクエストに、\nドロップ増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                        else return string.Empty;
                                    case 3:
                                        if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                        {
                                            if (Singleton<GameDataManager>.Instance.itemData.itemData[Singleton<QuestAssistItemController>.Instance.SoulDropItemId].value1 != 200)
                                                return "変更後のクエストに、\n経験値増加アイテム【2倍以外】を使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                            else return string.Empty;
                                        }
                                        else return string.Empty;
                                    case 4:
                                        if (Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                            return "変更後のクエストに、\n経験値増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                        else return string.Empty;
                                    case 5:
                                        if (Singleton<QuestAssistItemController>.Instance.DropItemItemId != 0 || Singleton<QuestAssistItemController>.Instance.SoulDropItemId != 0)
                                            return "変更後のクエストに、\nドロップ、経験値増加アイテムを使用できないため\nブーストアイテムの使用がキャンセルされました。";
                                        else return string.Empty;
                                    default: return string.Empty;
                                }
                            }
                            else return string.Empty;
                    }
            }
            // Quest types other than the two handled return empty text.
            return string.Empty;
        }

        /// <summary>
        /// Lists gimmick id and level pairs for a quest. It returns an empty list unless the client
        /// is in a room whose properties hold both the quest type and event type keys. The table is
        /// chosen by the questType and eventType arguments, not the room's, and setQuestID 0 means
        /// use the room's IDs.
        /// </summary>
        public List<QuestGimmickClass> GetGimmickData(GameDataManager.QuestType questType, GameDataManager.EventType eventType, int setQuestID = 0)
        {
            List<QuestGimmickClass> retList = new List<QuestGimmickClass>();
            if (!PhotonNetwork.inRoom || PhotonNetwork.room == null || !PhotonNetwork.room.customProperties.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE))
                || !PhotonNetwork.room.customProperties.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)))
                return retList;

            int tmpQuestID = setQuestID;
            switch (questType)
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    // Multi quest gimmicks are keyed by quest ID; an unknown key yields an empty
                    // list.
                    string mqDataComparison = (tmpQuestID == 0) ? lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString() : tmpQuestID.ToString();
                    if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(mqDataComparison))
                    {
                        foreach (KeyValuePair<string, MultiQuestGimmickDataModel> mqqData in CacheManager.MultiQuestGimmickMasterData[mqDataComparison])
                        {
                            QuestGimmickClass tmpData = new QuestGimmickClass();
                            tmpData.id = mqqData.Value.gimmick_id;
                            tmpData.level = mqqData.Value.gimmick_lv;
                            retList.Add(tmpData);
                        }
                    }
                    break;

                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (eventType)
                    {
                        // Raids have no gimmick table here and return an empty list.
                        case GameDataManager.EventType.Raid:
                            break;
                        case GameDataManager.EventType.GuildRaid:
                            string dRaidCasheIndex;
                            // Guild raid gimmicks come from DimensionGimmickMasterData, keyed by
                            // the room's quest ID when setQuestID is 0.
                            if (tmpQuestID == 0) dRaidCasheIndex = lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString();
                            else dRaidCasheIndex = tmpQuestID.ToString();
                            if (CacheManager.DimensionGimmickMasterData.ContainsKey(dRaidCasheIndex))
                            {
                                foreach (KeyValuePair<string, DimensionGimmickDataModel> eqData in CacheManager.DimensionGimmickMasterData[dRaidCasheIndex])
                                {
                                    QuestGimmickClass tmpData = new QuestGimmickClass();
                                    tmpData.id = eqData.Value.gimmick_id;
                                    tmpData.level = eqData.Value.gimmick_lv;
                                    retList.Add(tmpData);
                                }
                            }
                            break;
                        default:
                            // For normal event quests the room fallback is the difficulty ID, not
                            // the quest ID, while a non-zero setQuestID is used as given.
                            string tmpEvID = (tmpQuestID == 0) ? lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties).ToString() : tmpQuestID.ToString();
                            if (CacheManager.EventQuestGimmickMasterData.ContainsKey(tmpEvID))
                            {
                                foreach (KeyValuePair<string, EventQuestGimmickDataModel> eqData in CacheManager.EventQuestGimmickMasterData[tmpEvID])
                                {
                                    QuestGimmickClass tmpData = new QuestGimmickClass();
                                    tmpData.id = eqData.Value.gimmick_id;
                                    tmpData.level = eqData.Value.gimmick_lv;
                                    retList.Add(tmpData);
                                }
                            }
                            break;
                    }
                    break;
            }

            return retList;
        }

        /// <summary>
        /// Copies a quest's light and element settings into a QuestComprehensionClass. It returns a
        /// default object outside a room, when the room lacks the quest type or event type key, and
        /// for raids.
        /// </summary>
        public QuestComprehensionClass GetSynthesisData()
        {
            QuestComprehensionClass retData = new QuestComprehensionClass();
            if (!PhotonNetwork.inRoom || PhotonNetwork.room == null || !PhotonNetwork.room.customProperties.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE))
                || !PhotonNetwork.room.customProperties.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)))
                return retData;

            GameDataManager.QuestType tmpQuestType = lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties);
            GameDataManager.EventType tmpEventType = lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties);
            int tmpQuestID = lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties);
            int tmpDifficultID = lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties);

            switch (tmpQuestType)
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    MultiQuestDataModel tmpMQData = CacheManager.MultiQuestMasterData[tmpDifficultID.ToString()][tmpQuestID.ToString()];
                    if (tmpMQData != null)
                    {
                        // element_ids and bonus_value are filled only when light_element_bonus is
                        // non-zero; otherwise they keep whatever a new QuestComprehensionClass
                        // holds.
                        if (tmpMQData.light_element_bonus != 0)
                        {
                            retData.element_ids = new List<int>();
                            retData.element_ids.Add(tmpMQData.bonus_element_id1);
                            retData.element_ids.Add(tmpMQData.bonus_element_id2);
                            retData.bonus_value = tmpMQData.light_element_bonus;
                        }
                        retData.required_light = tmpMQData.required_light;
                        retData.minnimum_light = tmpMQData.minnimum_light;
                        retData.light_curve_coefficient = tmpMQData.light_curve_coefficient;
                        retData.light_base_coefficient = tmpMQData.light_base_coefficient;
                        retData.light_atk_enchant_value = tmpMQData.light_atk_enchant_value;
                        retData.light_def_enchant_value = tmpMQData.light_def_enchant_value;
                        // For multi and dimension quests enchant_value_2 gets the difficulty ID
                        // and enchant_value_3 the quest ID; the normal event branch below swaps
                        // them.
                        retData.enchant_value_2 = tmpDifficultID;
                        retData.enchant_value_3 = tmpQuestID;
                        retData.quest_type = tmpQuestType;
                        retData.event_type = tmpEventType;
                    }
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (tmpEventType)
                    {
                        case GameDataManager.EventType.Raid:
                            // Raids leave retData at its defaults.
                            break;
                        case GameDataManager.EventType.GuildRaid:
                            DimensionQuestDataModel tmpDimensionRaidData = CacheManager.DimensionQuestMasterData[tmpDifficultID.ToString()][tmpQuestID.ToString()];
                            if (tmpDimensionRaidData != null)
                            {
                                if (tmpDimensionRaidData.light_element_bonus != 0)
                                {
                                    retData.element_ids = new List<int>();
                                    retData.element_ids.Add(tmpDimensionRaidData.bonus_element_id1);
                                    retData.element_ids.Add(tmpDimensionRaidData.bonus_element_id2);
                                    retData.bonus_value = tmpDimensionRaidData.light_element_bonus;
                                }
                                retData.required_light = tmpDimensionRaidData.required_light;
                                retData.minnimum_light = tmpDimensionRaidData.minnimum_light;
                                retData.light_curve_coefficient = tmpDimensionRaidData.light_curve_coefficient;
                                retData.light_base_coefficient = tmpDimensionRaidData.light_base_coefficient;
                                retData.light_atk_enchant_value = tmpDimensionRaidData.light_atk_enchant_value;
                                retData.light_def_enchant_value = tmpDimensionRaidData.light_def_enchant_value;
                                retData.enchant_value_2 = tmpDifficultID;
                                retData.enchant_value_3 = tmpQuestID;
                                retData.quest_type = tmpQuestType;
                                retData.event_type = tmpEventType;
                            }
                            break;
                        default:
                            // Event quests use the quest-first key order of
                            // EventMultiQuestMasterData.
                            EventMultiQuestDataModel tmpMultiData = CacheManager.EventMultiQuestMasterData[tmpQuestID.ToString()][tmpDifficultID.ToString()];
                            if (tmpMultiData != null)
                            {
                                if (tmpMultiData.light_element_bonus != 0)
                                {
                                    retData.element_ids = new List<int>();
                                    retData.element_ids.Add(tmpMultiData.bonus_element_id1);
                                    retData.element_ids.Add(tmpMultiData.bonus_element_id2);
                                    retData.bonus_value = tmpMultiData.light_element_bonus;
                                }
                                retData.required_light = tmpMultiData.required_light;
                                retData.minnimum_light = tmpMultiData.minnimum_light;
                                retData.light_curve_coefficient = tmpMultiData.light_curve_coefficient;
                                retData.light_base_coefficient = tmpMultiData.light_base_coefficient;
                                retData.light_atk_enchant_value = tmpMultiData.light_atk_enchant_value;
                                retData.light_def_enchant_value = tmpMultiData.light_def_enchant_value;
                                // Swapped relative to the other branches: the quest ID goes into
                                // enchant_value_2 and the difficulty ID into enchant_value_3.
                                retData.enchant_value_2 = tmpQuestID;
                                retData.enchant_value_3 = tmpDifficultID;
                                retData.quest_type = tmpQuestType;
                                retData.event_type = tmpEventType;
                            }
                            break;
                    }
                    break;
            }

            return retData;
        }
    }
}
