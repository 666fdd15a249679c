/*
 * Builds Photon custom-property hashtables that describe the local player to other players, and
 * small helpers that write single player or room keys. Three builders read the same profile values
 * from UserDataController, GameDataManager and CacheManager and produce nearly the same key set.
 * They differ in how the leader and the three NPC unit slots are filled, in the dimension flag,
 * and in an extra reconnect phase key. Every key name except the literal "P" and "rP" comes from
 * lobbyStr. The builders create lobbyStr when it is null, but the single-key setters read it as it
 * is, so it must already be set before they are called.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public partial class MultiPropertyManager : Singleton<MultiPropertyManager>
{
	#region SetPlayerProperties

	// Set Player Hash
	public ExitGames.Client.Photon.Hashtable SetSelectLeaderUnitPlayerHash(UserUnitData uuData) {

		// Builds the full player hash for a normal lobby entry with uuData as leader. The
		// remaining members of the current party fill the NPC A/B/C slots in party order, and a
		// slot is null when the party has no member for it. The hash is returned to the caller
		// without being sent.
		ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();

		// Every key below is looked up through lobbyStr, so it must exist before the first Add.
		if (lobbyStr == null) {
			lobbyStr = new LobbyString ();
		}

		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID), 
			Singleton<UserDataController>.Instance.Id
		);

		// The result, ready and kick flags all start as the string "0" in a freshly built hash.
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.RESULT_END), 
			"0"
		);

		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK), 
			Singleton<UserDataController>.Instance.MultiRankId
		);

		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.STAMINA), 
			Singleton<UserDataController>.Instance.Stamina
		);

		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY), 
			"0"
		);

		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.KICK), 
			"0"
		);

		// Joins the user's multi-quest records as questId:status pairs, for example records
		// (101,1) and (102,0) give "101:1,102:0". No records give an empty string. The order is
		// whatever the dictionary enumerates.
		string user_multi_quest = string.Empty;
		foreach(var uq in Singleton<GameDataManager>.Instance.userMultiQuestData.Data)
		{
			if(user_multi_quest.Length < 1)
				user_multi_quest = uq.Value.questId + ":" + uq.Value.status;
			else
				user_multi_quest = user_multi_quest + "," + uq.Value.questId + ":" + uq.Value.status;
		}
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_MULTI_QUEST), 
			user_multi_quest
		);

		string user_event_quest = string.Empty;
		foreach(var uq in Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data)
		{
			if(user_event_quest.Length < 1)
				user_event_quest = uq.Value.questId + ":" + uq.Value.status;
			else
				user_event_quest = user_event_quest + "," + uq.Value.questId + ":" + uq.Value.status;
		}
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_EVENT_QUEST), 
			user_event_quest
		);

		// The phase uses the literal key "P" rather than a lobbyStr name and starts at
		// PlayerPhase.None.
		hash.Add (
			"P", 
			Battle.PlayerPhase.None
		);

		//HashにUnit情報をセット
		PartyData party = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId);
		// units maps a 0-based position to a key into userUnitData.Data. The party leader goes in
		// position 0 even if its id is 0, and the other three slots follow in slot order with 0
		// ids skipped. Example: leaderIndex B with unit02=50, unit01=10, unit03=0, unit04=40 gives
		// {0:50, 1:10, 2:40}.
		Dictionary<int,long> units = new Dictionary<int, long>();
		int index = 0;
		// If leaderIndex matches none of A–D, units stays empty and all three NPC slots below
		// receive null.
		switch(party.leaderIndex)
		{
		case (int)PartyData.LEADER_UNIT.A:
			units.Add(index,party.unit01_id);
			index++;
			if(party.unit02_id != 0)
			{
				units.Add(index,party.unit02_id);
				index++;
			}
			if(party.unit03_id != 0)
			{
				units.Add(index,party.unit03_id);
				index++;
			}
			if(party.unit04_id != 0)
			{
				units.Add(index,party.unit04_id);
				index++;
			}
			break;

		case (int)PartyData.LEADER_UNIT.B:
			units.Add(index,party.unit02_id);
			index++;
			if(party.unit01_id != 0)
			{
				units.Add(index,party.unit01_id);
				index++;
			}
			if(party.unit03_id != 0)
			{
				units.Add(index,party.unit03_id);
				index++;
			}
			if(party.unit04_id != 0)
			{
				units.Add(index,party.unit04_id);
				index++;
			}
			break;

		case (int)PartyData.LEADER_UNIT.C:
			units.Add(index,party.unit03_id);
			index++;
			if(party.unit01_id != 0)
			{
				units.Add(index,party.unit01_id);
				index++;
			}
			if(party.unit02_id != 0)
			{
				units.Add(index,party.unit02_id);
				index++;
			}
			if(party.unit04_id != 0)
			{
				units.Add(index,party.unit04_id);
				index++;
			}
			break;

		case (int)PartyData.LEADER_UNIT.D:
			units.Add(index,party.unit04_id);
			index++;
			if(party.unit01_id != 0)
			{
				units.Add(index,party.unit01_id);
				index++;
			}
			if(party.unit02_id != 0)
			{
				units.Add(index,party.unit02_id);
				index++;
			}
			if(party.unit03_id != 0)
			{
				units.Add(index,party.unit03_id);
				index++;
			}
			break;
		}

		AddHashLeaderUnit (hash, uuData);

		// Position n fills NPC slot n. If the unit there is the same unit as uuData, the party
		// leader at position 0 is used instead, so the chosen leader does not also appear as an
		// NPC. With {0:50, 1:10} and uuData being unit 10, NPC A gets unit 50.
		if(units.ContainsKey(1))
		{
			if(Singleton<GameDataManager>.Instance.userUnitData.Data[units[1]].id != uuData.id)
			{
				AddHashNPCA(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[units[1]]);
			}
			else
			{
				AddHashNPCA(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[units[0]]);
			}
		}
		else
		{
			AddHashNPCA(hash, null);
		}
		
		if(units.ContainsKey(2))
		{
			if(Singleton<GameDataManager>.Instance.userUnitData.Data[units[2]].id != uuData.id)
			{
				AddHashNPCB(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[units[2]]);
			}
			else
			{
				AddHashNPCB(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[units[0]]);
			}
		}
		else
		{
			AddHashNPCB(hash, null);
		}
		
		if(units.ContainsKey(3))
		{
			if(Singleton<GameDataManager>.Instance.userUnitData.Data[units[3]].id != uuData.id)
			{
				AddHashNPCC(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[units[3]]);
			}
			else
			{
				AddHashNPCC(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[units[0]]);
			}
		}
		else
		{
			AddHashNPCC(hash, null);
		}

		//解放クエスト情報
		string quest_status = string.Empty;
		// Walks every category and every quest in the master data and joins the ids that
		// CheckReleaseQuest accepts with commas, for example "1,2,5". The category key is passed
		// as the quest's mrcate_id, matching how CheckReleaseQuest indexes the cache.
		foreach(var mqo in CacheManager.MultiQuestMasterData)
		{
			foreach(var mq in mqo.Value)
			{
				if(CheckReleaseQuest(mq.Value.id,mq.Value.mrcate_id))
				{
					//解放
					if(quest_status == string.Empty)
					{
						quest_status += mq.Value.id;
					}
					else
					{
						quest_status = quest_status +","+mq.Value.id;	
					}
				}
			}
		}
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.QUEST_CLEAR_STATUS), 
			quest_status
		);

		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_ICON_ID), 
			Singleton<UserDataController>.Instance.IconId
		);

		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK_POINT), 
			Singleton<UserDataController>.Instance.Multi_rank_point
		);

		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.WARNING), 
			Singleton<UserDataController>.Instance.Warning
		);

		// Stored as a string, with "0" when the user's guild id is 0.
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.GUILD_ID), 
			(Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0 ? Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString() : "0")
		);

		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.DIMENSION_FLAG), 
			"0"
		);

		// Guild raid participation is always written as true by this builder.
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.GUILD_RAID_JOIN), 
			true
		);

		return hash;
	}


	// Set Dimension Hash
	public ExitGames.Client.Photon.Hashtable SetDimensionPlayerHash(UserUnitData uuData) {
		
		// Builds the hash for dimension play. It has the same keys and values as
		// SetSelectLeaderUnitPlayerHash except that only uuData is placed as a unit and
		// DIMENSION_FLAG is "1".
		ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
		
		if (lobbyStr == null) {
			lobbyStr = new LobbyString ();
		}
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID), 
			Singleton<UserDataController>.Instance.Id
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.RESULT_END), 
			"0"
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK), 
			Singleton<UserDataController>.Instance.MultiRankId
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.STAMINA), 
			Singleton<UserDataController>.Instance.Stamina
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY), 
			"0"
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.KICK), 
			"0"
			);
		
		string user_multi_quest = string.Empty;
		foreach(var uq in Singleton<GameDataManager>.Instance.userMultiQuestData.Data)
		{
			if(user_multi_quest.Length < 1)
				user_multi_quest = uq.Value.questId + ":" + uq.Value.status;
			else
				user_multi_quest = user_multi_quest + "," + uq.Value.questId + ":" + uq.Value.status;
		}
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_MULTI_QUEST), 
			user_multi_quest
			);
		
		string user_event_quest = string.Empty;
		foreach(var uq in Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data)
		{
			if(user_event_quest.Length < 1)
				user_event_quest = uq.Value.questId + ":" + uq.Value.status;
			else
				user_event_quest = user_event_quest + "," + uq.Value.questId + ":" + uq.Value.status;
		}
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_EVENT_QUEST), 
			user_event_quest
			);
		
		hash.Add (
			"P", 
			Battle.PlayerPhase.None
			);
		
		//HashにUnit情報をセット
		AddHashLeaderUnit (hash, uuData);
		
		// No party members are attached, so each NPC slot gets null.
		AddHashNPCA(hash, null);
		AddHashNPCB(hash, null);
		AddHashNPCC(hash, null);
		
		//解放クエスト情報
		string quest_status = string.Empty;
		foreach(var mqo in CacheManager.MultiQuestMasterData)
		{
			foreach(var mq in mqo.Value)
			{
				if(CheckReleaseQuest(mq.Value.id,mq.Value.mrcate_id))
				{
					//解放
					if(quest_status == string.Empty)
					{
						quest_status += mq.Value.id;
					}
					else
					{
						quest_status = quest_status +","+mq.Value.id;	
					}
				}
			}
		}
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.QUEST_CLEAR_STATUS), 
			quest_status
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_ICON_ID), 
			Singleton<UserDataController>.Instance.IconId
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK_POINT), 
			Singleton<UserDataController>.Instance.Multi_rank_point
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.WARNING), 
			Singleton<UserDataController>.Instance.Warning
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.GUILD_ID), 
			(Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0 ? Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString() : "0")
			);
		
		// This is the only builder here that writes "1" for the dimension flag.
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.DIMENSION_FLAG), 
			"1"
			);
		
		hash.Add (
			lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.GUILD_RAID_JOIN), 
			true
			);
		
		return hash;
	}


    /// <summary>
    /// Rebuilds the player hash when returning to a battle from explicit unit ids. unitUniqueIDs
    /// needs at least four entries: index 0 is the leader and 1–3 are NPC slots A–C. Each nonzero
    /// value must be a key in userUnitData.Data, and 0 marks an empty slot.
    /// </summary>
    public ExitGames.Client.Photon.Hashtable ReturnBattleSetPlayerHash(long[] unitUniqueIDs)
    {
        // The player's Photon name is set from the user name as a side effect, before the hash is
        // built.
        PhotonNetwork.player.name = Singleton<UserDataController>.Instance.UserName;

        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();

        if (lobbyStr == null)
        {
            lobbyStr = new LobbyString();
        }

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID),
            Singleton<UserDataController>.Instance.Id
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.RESULT_END),
            "0"
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK),
            Singleton<UserDataController>.Instance.MultiRankId
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.STAMINA),
            Singleton<UserDataController>.Instance.Stamina
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY),
            "0"
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.KICK),
            "0"
        );

        string user_multi_quest = string.Empty;
        foreach (var uq in Singleton<GameDataManager>.Instance.userMultiQuestData.Data)
        {
            if (user_multi_quest.Length < 1)
                user_multi_quest = uq.Value.questId + ":" + uq.Value.status;
            else
                user_multi_quest = user_multi_quest + "," + uq.Value.questId + ":" + uq.Value.status;
        }
        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_MULTI_QUEST),
            user_multi_quest
        );

        string user_event_quest = string.Empty;
        foreach (var uq in Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data)
        {
            if (user_event_quest.Length < 1)
                user_event_quest = uq.Value.questId + ":" + uq.Value.status;
            else
                user_event_quest = user_event_quest + "," + uq.Value.questId + ":" + uq.Value.status;
        }
        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_EVENT_QUEST),
            user_event_quest
        );

        hash.Add(
            "P",
            Battle.PlayerPhase.None
        );

        // Alongside "P" = None, this hash carries "rP" = Reconnect, which the other builders do
        // not add.
        hash.Add(
            "rP",
            Battle.PlayerPhase.Reconnect
        );

        //HashにUnit情報をセット
        if (unitUniqueIDs[0] != 0) { 
            // Reached only when the leader id is nonzero. With 0 the hash gets no leader entry at
            // all, whereas the NPC slots below still receive null.
            AddHashLeaderUnit(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[unitUniqueIDs[0]]);
        }

        if (unitUniqueIDs[1] != 0)
        {
            AddHashNPCA(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[unitUniqueIDs[1]]);
        }
        else
        {
            AddHashNPCA(hash, null);
        }

        if (unitUniqueIDs[2] != 0)
        {
            AddHashNPCB(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[unitUniqueIDs[2]]);
        }
        else
        {
            AddHashNPCB(hash, null);
        }

        if (unitUniqueIDs[3] != 0)
        {
            AddHashNPCC(hash, Singleton<GameDataManager>.Instance.userUnitData.Data[unitUniqueIDs[3]]);
        }
        else
        {
            AddHashNPCC(hash, null);
        }

        //解放クエスト情報
        string quest_status = string.Empty;
        foreach (var mqo in CacheManager.MultiQuestMasterData)
        {
            foreach (var mq in mqo.Value)
            {
                if (CheckReleaseQuest(mq.Value.id, mq.Value.mrcate_id))
                {
                    //解放
                    if (quest_status == string.Empty)
                    {
                        quest_status += mq.Value.id;
                    }
                    else
                    {
                        quest_status = quest_status + "," + mq.Value.id;
                    }
                }
            }
        }
        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.QUEST_CLEAR_STATUS),
            quest_status
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_ICON_ID),
            Singleton<UserDataController>.Instance.IconId
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK_POINT),
            Singleton<UserDataController>.Instance.Multi_rank_point
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.WARNING),
            Singleton<UserDataController>.Instance.Warning
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.GUILD_ID),
            (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0 ? Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString() : "0")
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.DIMENSION_FLAG),
            "0"
        );

        hash.Add(
            lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.GUILD_RAID_JOIN),
            true
        );

        return hash;
    }

    /// <summary>
    /// Decides whether quest id in category difficulty counts as unlocked, by reading the quest's
    /// unlock_quest from the master cache. A value of 0 means a plain rank check. A value of -1
    /// means a top-rank quest. Any other value names a prerequisite quest id. Both the category and
    /// the quest must exist in MultiQuestMasterData.
    /// </summary>
    bool CheckReleaseQuest(int id , int difficulty)
	{
		//解除クエストなしか？
		if(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == 0)
		{
			//レベルが足りないかどうか
			if(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv <= Singleton<UserDataController>.Instance.MultiRankId)
			{
				// unlock_quest 0: unlocked once MultiRankId is at least required_lv, for example
				// required_lv 5 passes at rank 5 or above.
				return true;
			}
			else
			{
				return false;
			}
		}
		//-1の場合はトップランクのクエストかを判定する
		else if(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == -1)
		{
			//このクエストをクリアしているか
			if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
			{
				// unlock_quest -1: any existing record for this quest unlocks it, whatever its
				// status.
				return true;
			}
			else
			{
				//トップランクの場合は、トップランク到達しているか
				if(Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv
				   && Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv.ToString()].point)
				{
					// Without a record, the user must sit exactly at the category's limit_lv with
					// Multi_rank_point equal to that rank's master point value.
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		//ユニーククエストの場合
		else
		{
			//このクエストをクリアしているか
			if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
			{
				// Other values: again, any record for this quest itself is enough.
				return true;
			}
			else
			{
				//解除クエストが表示されているかどうか
				if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()))
				{
					// Otherwise the prerequisite quest's record must exist with status 1 or more.
					// For example, unlock_quest 12 with record "12" at status 0 gives false, and
					// at status 1 gives true.
					if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].status >= 1)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
		}
	}

    /// <summary>
    /// Sends only the icon key, so other custom properties stay as they are. When Photon is not
    /// connected and ready, nothing is sent.
    /// </summary>
    public void SetUserIconID()
	{		
		if(!PhotonNetwork.connectedAndReady)
			return ;

		ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
		
		hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.USER_ICON_ID)] = 
			Singleton<UserDataController>.Instance.IconId;
		
		PhotonNetwork.player.SetCustomProperties(hash);
		
	}

	/// <summary>
	/// These setters overwrite one key in the caller's hash with the current user value and return
	/// the same hash object, so calls can be chained before the hash is sent.
	/// </summary>
	public ExitGames.Client.Photon.Hashtable SetStamina(ExitGames.Client.Photon.Hashtable hash)
	{
		hash [lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.STAMINA)] = 
			Singleton<UserDataController>.Instance.Stamina;
		return hash;
	}
	
	public ExitGames.Client.Photon.Hashtable SetMultiRank(ExitGames.Client.Photon.Hashtable hash)
	{
		hash [lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK)] = 
			Singleton<UserDataController>.Instance.MultiRankId;
		return hash;
	}
	
	public ExitGames.Client.Photon.Hashtable SetMultiRankPoint(ExitGames.Client.Photon.Hashtable hash)
	{
		hash [lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.MULTI_RANK_POINT)] = 
			Singleton<UserDataController>.Instance.Multi_rank_point;
		return hash;
	}
	
	/// <summary>
	/// Replaces QUEST_CLEAR_STATUS with the ids of the user's own quest records whose status is 1
	/// or more. This is a different set from the unlocked master ids the builders write under the
	/// same key. For example, records 101:1, 102:0 and 103:2 give "101,103".
	/// </summary>
	public ExitGames.Client.Photon.Hashtable SetQuestClearStatus(ExitGames.Client.Photon.Hashtable hash)
	{
		string quest_status = string.Empty;
		foreach(var mq in Singleton<GameDataManager>.Instance.userMultiQuestData.Data)
		{
			//クリアではない場合
			if(mq.Value.status < 1){
				continue;
			}
			//クリアの場合
			else{
				if(quest_status == string.Empty)
				{
					quest_status += mq.Value.questId;
				}
				else
				{
					quest_status = quest_status +","+mq.Value.questId;	
				}
			}
		}
		hash [lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.QUEST_CLEAR_STATUS)] = 
			quest_status;
		return hash;
	}

    /// <summary>
    /// Sends only the guild key, with the given guildID as its value, straight to the Photon player
    /// properties.
    /// </summary>
    public void SetPlayerGuildID(long guildID)
    {
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();

        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.GUILD_ID)] = guildID;

        PhotonNetwork.player.SetCustomProperties(hash);
    }

    /// <summary>
    /// Sends only the dimension flag as the given int, unlike the builders, which store it as a
    /// string.
    /// </summary>
    public void SetPlayerDimensionFlag(int flag)
    {
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();

        hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.DIMENSION_FLAG)] = flag;

        PhotonNetwork.player.SetCustomProperties(hash);
    }

    /// <summary>
    /// The room setters write one room key into the caller's hash and return that same hash.
    /// Nothing is sent to Photon from here.
    /// </summary>
    public ExitGames.Client.Photon.Hashtable SetRoomJob(ExitGames.Client.Photon.Hashtable hash, int job)
    {
        hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOB)] = job;

        return hash;
    }

    public ExitGames.Client.Photon.Hashtable SetRoomJobs(ExitGames.Client.Photon.Hashtable hash, string job)
    {
        hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOBS)] = job;

        return hash;
    }
	
	public ExitGames.Client.Photon.Hashtable SetRoomLimitRankSwitch(ExitGames.Client.Photon.Hashtable hash, bool s)
	{
		hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] = s;
		
		return hash;
	}
	
	public ExitGames.Client.Photon.Hashtable SetRoomQuestCount(ExitGames.Client.Photon.Hashtable hash, int cnt)
	{
		hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_COUNT)] = cnt;
		
		return hash;
	}
	
	public ExitGames.Client.Photon.Hashtable SetRoomPartyInfomation(ExitGames.Client.Photon.Hashtable hash, string str)
	{
		hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PARTY_INFOMATION)] = str;
		
		return hash;
	}
	
	public ExitGames.Client.Photon.Hashtable SetRoomPlayerHp(ExitGames.Client.Photon.Hashtable hash, string hp)
	{
		hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_COUNT)] = hp;
		
		return hash;
	}
	
	public ExitGames.Client.Photon.Hashtable SetRoomLeaderUnit(ExitGames.Client.Photon.Hashtable hash, int leaderUnit)
	{
		hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT)] = leaderUnit;
		
		return hash;
	}
	
	public ExitGames.Client.Photon.Hashtable SetRoomUserName(ExitGames.Client.Photon.Hashtable hash, string userName)
	{
		hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME)] = userName;
		
		return hash;
	}
	
	/// <summary>
	/// QUEST_COUNT must already be in hash. Its value is read back through its string form,
	/// incremented, and stored again as a string, for example a stored 3 becomes "4".
	/// </summary>
	public ExitGames.Client.Photon.Hashtable SetQuestCount(ExitGames.Client.Photon.Hashtable hash)
	{
		int cnt =  hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_COUNT)].ToString().ToInt32();
		cnt++;
		hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_COUNT)] = cnt.ToString();
		return hash;
	}
	
	//end set properties
	#endregion
}
