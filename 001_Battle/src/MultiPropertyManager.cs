/*
 * Builds and maintains the Photon room and player custom-property tables for multiplayer rooms.
 * While the client is online in a room, Update starts the CheckPartyInfomation coroutine, which
 * rebuilds the room's comma-separated party order with the master client first. That order drops
 * departed players and appends newcomers, and the derived user-ID and job lists are pushed to the
 * room together. IsCheck is raised when a check starts and cleared only on an early exit or by
 * SetUpdate, so after a full pass no new check begins until SetUpdate is called. SetRoomHash and
 * ReturnBattleSetRoomHash build whole room tables, and SetPlayerHash builds the local player's
 * table with the party leader's unit first.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using BattleLobby;

/// <summary>
/// マルチルームの作成、変更の管理を行う
/// </summary>
public partial class MultiPropertyManager : Singleton<MultiPropertyManager> {

	/// <summary>
	/// Provides the room and player property keys and parses property values; Awake recreates it,
	/// and each hash builder recreates it if it is null.
	/// </summary>
	private LobbyString lobbyStr = new LobbyString();

	/// <summary>
	/// Awake
	/// </summary>
	void Awake () {
		this.lobbyStr = new LobbyString();
	}
	
	/// <summary>
	/// チェック中フラグ
	/// </summary>
	/// <value><c>true</c> if this instance is check; otherwise, <c>false</c>.</value>
	private bool IsCheck {
		// True from the start of CheckPartyInfomation until one of its early exits or a SetUpdate
		// call; while true, Update starts no new check.
		get;
		set;
	}
	
	void Update () 
	{
		
		// Leaving the room stops a running check but does not change IsCheck.
		if( !PhotonNetwork.inRoom )
		{
			this.StopUpdateCroutine();
		}
		// No checks start while the battle is being joined from chat.
		if( Singleton<GameChatManager>.Instance.IsBattleJoinFromChat ) return;
		
		// Starting the coroutine by name lets StopUpdateCroutine stop it with the same string.
		if( !this.IsCheck && PhotonNetwork.connected && !PhotonNetwork.offlineMode && PhotonNetwork.inRoom ) {
			this.StartCoroutine( "CheckPartyInfomation" );
		}
		
	}
	
	
	
	//CheckPartyInfomation起動
	public void StartUpdateCroutine()
	{
		// Unlike Update, this skips the IsCheck and connection tests and always starts a new run.
		this.StartCoroutine( "CheckPartyInfomation" );
	}
	
	//CheckPartyInfomation停止
	public void StopUpdateCroutine()
	{
		this.StopCoroutine( "CheckPartyInfomation" );
	}
	
	/// <summary>
	///	パーティー情報チェック
	/// </summary>
	public System.Collections.IEnumerator CheckPartyInfomation()
	{

		// The body never yields a value, so the whole check runs inside the StartCoroutine call;
		// raising the flag first still keeps Update from starting another one.
		this.IsCheck = true;
		if( PhotonNetwork.room == null )
		{
			this.IsCheck = false;
			yield break;
		}
		// The stored value is a comma-separated list of Photon player IDs whose first entry is
		// expected to be the current master client.
		string pi = this.lobbyStr.GetRoomPartyInfomation( PhotonNetwork.room.customProperties );
		if( pi == null ) {
			this.IsCheck = false;
			yield break;
		}
		string newPi = string.Empty;
		bool isChange = false;
		// Example: stored "1,3,5", master 1, players 1 and 3 give newPi "1,3" with isChange set
		// because 5 left. If the first entry is not the master, the whole list is replaced by
		// SetNewPlayerInfomation and the loop ends.
		for( int i = 0; i < pi.Split(',').Length; i++ )
		{
			if( i == 0 ) {
				if( pi.Split(',')[i] == PhotonNetwork.masterClient.ID.ToString() ) {
					bool isThere = false;
					foreach( PhotonPlayer p in PhotonNetwork.playerList )
					{
						if( pi.Split(',')[i] == p.ID.ToString() ) {
							isThere = true;
						}
					}
					// A master ID that is no longer among the room's players is dropped and marks
					// the list as changed.
					if( !isThere ) {
						isChange = true;
					} else {
						if( newPi.Length < 1 ) {
							newPi = pi.Split(',')[i];
						} else {
							newPi = newPi + "," + pi.Split(',')[i];
						}
					}
				} else {
					isChange = true;
					// Reorders the stored list around the new master; the break skips the
					// remaining entries because that call already handles them.
					newPi = this.SetNewPlayerInfomation( PhotonNetwork.masterClient.ID );
					break;
				}
			} else {
				// Later entries are kept only while their player is still in the room.
				bool isThere = false;
				foreach( PhotonPlayer p in PhotonNetwork.playerList )
				{
					if( pi.Split(',')[i] == p.ID.ToString() ) {
						isThere = true;
					}
				}
				if( !isThere ) {
					isChange = true;
				} else {
					if( newPi.Length < 1 ) {
						newPi = pi.Split(',')[i];
					} else {
						newPi = newPi + "," + pi.Split(',')[i];
					}
				}
			}
		}
		
		//リストにいないユーザーを入れる
		foreach( PhotonPlayer p in PhotonNetwork.playerList )
		{
			// Any room player missing from the list is appended. If newPi is empty here, the
			// result starts with a comma, e.g. ",2"; the parsing below skips that empty entry.
			bool isIn = false;
			for( int i = 0; i < newPi.Split(',').Length; i++ ) {
				if( newPi.Split(',')[i] == p.ID.ToString() ) {
					isIn = true;
					break;
				}
			}
			if( !isIn ) {
				newPi = newPi + "," + p.ID;
				isChange = true;
			}
		}
		
		// Room properties are written only when something changed, and the party order, user IDs
		// and jobs are sent in one SetCustomProperties call.
		if( isChange ) {
			
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
			hash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.PARTY_INFOMATION ), newPi );
			
			//IDからユーザーIDを割り出し、ユーザーIDリストを作成
			var intList = new List<int>();
			string roomInUserIDs = string.Empty;
			for( int i = 0; i < newPi.Split(',').Length; i++ )
			{
				// Skips the empty entries left by a leading or doubled comma.
				if( newPi.Split(',')[i] == string.Empty || newPi.Split(',')[i] == null ) continue;
				intList.Add( ZalviNixExtensions.ToInt32( newPi.Split(',')[i] ) );
			}
			
			// IDs with no matching player are skipped. The comma is chosen by index, so if entry 0
			// is skipped the next value is written with a leading comma, e.g. ",42".
			for( int i = 0; i < intList.Count; i++ ) {
				if( BattleLobbyDataManager.Instance.GetPhotonPlayer( intList[i] ) == null ) continue;
				if( i == 0 ) {
					roomInUserIDs = this.lobbyStr.GetPlayerUserID( BattleLobbyDataManager.Instance.GetPhotonPlayer( intList[i] ).customProperties ).ToString();
				} else {
					roomInUserIDs = roomInUserIDs + "," + this.lobbyStr.GetPlayerUserID( BattleLobbyDataManager.Instance.GetPhotonPlayer( intList[i] ).customProperties ).ToString();
				}
			}
			hash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_IDS ), roomInUserIDs );
			
			//リーダーユニットの属性を入れる
			string job = string.Empty;
			// Each listed player's leader unit ID is looked up in UnitMasterData, so the job list
			// follows the same order as the party list, with the same skip rule.
			for( int i = 0; i < intList.Count; i++ )
			{
				if( BattleLobbyDataManager.Instance.GetPhotonPlayer( intList[i] ) == null ) continue;
				if( i == 0 ) {
					int unitID = (int)this.lobbyStr.GetPlayerLeaderUnit( BattleLobbyDataManager.Instance.GetPhotonPlayer( intList[i] ).customProperties );
					job = CacheManager.UnitMasterData[ unitID.ToString() ].job_id.ToString();
				} else {
					int unitID = (int)this.lobbyStr.GetPlayerLeaderUnit( BattleLobbyDataManager.Instance.GetPhotonPlayer( intList[i] ).customProperties );
					job = job + "," + CacheManager.UnitMasterData[ unitID.ToString() ].job_id.ToString();
				}
			}
			hash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.JOBS ), job );
			
			// Photon applies the changed keys to the room and sends them to the other clients.
			PhotonNetwork.room.SetCustomProperties( hash );
		}
		
	}
	
	/// <summary>
	///	チェック中フラグOFF
	/// </summary>
	public void SetUpdate()
	{
		// Lets Update start the next check, because a completed check leaves IsCheck set.
		this.IsCheck = false;
	}
	
	
	/// <summary>
	///	移送したパーティ詳細セット
	/// </summary>
	/// <param name="newMasterID">New master identifier.</param>
	public string SetNewPlayerInfomation( int newMasterID )
	{
		// Builds a new party order with newMasterID first. Example: stored "1,3,5", new master 3,
		// old master 1 still present gives "3,1,5"; if 1 has left, the result is "3,5".
		string nowRoomInfomation = this.lobbyStr.GetRoomPartyInfomation( PhotonNetwork.room.customProperties );
		string setString = newMasterID.ToString();
		string pmID = string.Empty;
		bool isIn = false;
		for( int i = 0; i < nowRoomInfomation.Split(',').Length; i++ )
		{
			if( i == 0 ) {
				// The first stored entry is taken as the previous master and is only re-added when
				// the new master's entry is reached.
				pmID = nowRoomInfomation.Split(',')[i];
			} else {
				if( nowRoomInfomation.Split(',')[i] == newMasterID.ToString() ) {
					bool isThere = false;
					foreach( PhotonPlayer p in PhotonNetwork.playerList )
					{
						// The previous master is placed right after the new master, and only if
						// still in the room and not already listed.
						if( p.ID == ZalviNixExtensions.ToInt32( pmID ) ) {
							isIn = false;
							for( int j = 0; j < setString.Split(',').Length; j++ ) {
								if( setString.Split(',')[j] == pmID ) {
									isIn = true;
									break;
								}
							}
							if( !isIn ) {
								setString = setString + "," +pmID.ToString();
							}
							isThere = true;
							break;
						}
					}
					if( isThere ) continue;
				}
				
				// Every other entry, including the new master when the previous master has left,
				// is appended unless it is already in setString.
				isIn = false;
				for( int j = 0; j < setString.Split(',').Length; j++ ) {
					if( setString.Split(',')[j] == nowRoomInfomation.Split(',')[i] ) {
						isIn = true;
						break;
					}
				}
				if( !isIn ) {
					if( setString.Length < 1 ) {
						setString += nowRoomInfomation.Split(',')[i];
					} else {
						setString = setString + "," + nowRoomInfomation.Split(',')[i];
					}
				}
			}
		}
		
		//重複IDを削除----------
		string distinctSetString = string.Empty;
		// Removes repeats while keeping the first occurrence, e.g. "3,1,3" becomes "3,1".
		// Splitting the empty start string gives one empty entry, so empty entries are dropped
		// here too.
		for( int i = 0; i < setString.Split(',').Length; i++ ) {
			bool isSame = false;
			for( int j = 0; j < distinctSetString.Split(',').Length; j++ ) {
				if( setString.Split(',')[i] == distinctSetString.Split(',')[j] ) {
					isSame = true;
				}
			}
			if( !isSame ) {
				if( distinctSetString.Length < 1 ) {
					distinctSetString += setString.Split(',')[i];
				} else {
					distinctSetString = distinctSetString + "," + setString.Split(',')[i];
				}
			}
		}
		//--------------------
		
		
		//リストにいないユーザーを入れる
		string outPiStr = string.Empty;
		bool isPartyChk = false;
		// Collects room players that are not yet in the list, in playerList order.
		foreach( PhotonPlayer p in PhotonNetwork.playerList )
		{
			isPartyChk = false;
			for( int i = 0; i < distinctSetString.Split(',').Length; i++ ) {
				if( distinctSetString.Split(',')[i] == string.Empty ) continue;
				if( p.ID == ZalviNixExtensions.ToInt32( distinctSetString.Split(',')[i] ) ) {
					isPartyChk = true;
				}
			}
			if( !isPartyChk ) {
				if( outPiStr.Length < 1 ) {
					outPiStr += p.ID.ToString();
				} else {
					outPiStr = outPiStr + "," + p.ID.ToString();
				}
			}
		}
		
		// When outPiStr is empty this leaves a trailing comma, which the final pass removes.
		if( distinctSetString.Length < 1 ) {
			distinctSetString += outPiStr;
		} else {
			distinctSetString = distinctSetString + "," + outPiStr;
		}
		
		
		
		//文字列からint型へ変換し整形
		string retStr = string.Empty;
		// The final pass drops empty entries and rewrites each one through
		// ZalviNixExtensions.ToInt32 before joining with commas.
		for( int i = 0; i < distinctSetString.Split(',').Length; i++ ) {
			if( distinctSetString.Split(',')[i] == string.Empty ) continue;
			if( retStr.Length < 1 ) {
				retStr += ZalviNixExtensions.ToInt32( distinctSetString.Split(',')[i] );
			} else {
				retStr = retStr + "," + ZalviNixExtensions.ToInt32( distinctSetString.Split(',')[i] );
			}
		}
		
		return retStr;
	}
	
	/// <summary>
	/// Sets room hash
	/// </summary>
	/// <returns>The room hash.</returns>
	/// <param name="pass">Pass.</param>
	/// <param name="questID">Quest I.</param>
	/// <param name="difficultyID">Difficulty I.</param>
	/// <param name="limitRank">Limit rank.</param>
	/// <param name="limitRankSwitch">If set to <c>true</c> limit rank switch.</param>
	/// <param name="leaderUnit">Leader Unit.</param>
	/// <param name="job">リーダーユニットの属性.</param>
	/// <param name="jobs">パーティユニットの属性.</param>
	/// <param name="roonName">Roon name.</param>
	/// <param name="userName">User name.</param>
	/// <param name="questType">Quest type.</param>
	/// <param name="eventType">Event type.</param>
	public ExitGames.Client.Photon.Hashtable SetRoomHash( string pass, int questID, int difficultyID, int limitRank, bool limitRankSwitch, int leaderUnit, int job, string jobs, string roonName, string userName, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int fever_time, string userID, string userIconID, int userSkinID, int userAwakeID) {
		// Builds the table for a new lobby room: status Lobby, party list "1", quest count 0, and
		// the creation time as a Unix-time string. questType is stored as an int, but eventType is
		// stored as the enum value.
		ExitGames.Client.Photon.Hashtable roomHash = new ExitGames.Client.Photon.Hashtable();
		// Recreates the property-key helper if it is missing.
		if( this.lobbyStr == null ) this.lobbyStr = new LobbyString(); 
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.STATUS ), RoomStatus.Lobby );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.QUEST_ID ), questID );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.DIFFICULTY_ID ), difficultyID );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.ROOM_NAME ), roonName );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.PARTY_INFOMATION ), "1" );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH ), limitRankSwitch );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LIMIT_RANK ), limitRank );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.PASSWORD ), pass );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.JOBS ), jobs );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.JOB ), job );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LEADER_UNIT ), leaderUnit );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_NAME ), userName );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.QUEST_TYPE ), (int)questType );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.QUEST_COUNT ), 0 );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.EVENT_TYPE ), eventType );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.FEVER_TIME ), fever_time );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_IDS ), userID );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_ICON_ID ), userIconID );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.CREATE_TIME ), GameDataManager.Instance.GetCurrentUnixTime().ToString() );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LEADER_UNIT_SKIN_ID ), userSkinID );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LEADER_UNIT_AWAKENING ), userAwakeID );
		return roomHash;
	}
	
	
	/// <summary>
	/// Builds a room table with status Battle from the current quest data in GameDataManager. The
	/// leader's unit, job, skin and awakening come from userUnitData, keyed by leaderUnitUniqueID.
	/// </summary>
	public ExitGames.Client.Photon.Hashtable ReturnBattleSetRoomHash( string roonName, string pass, int limitRank, bool limitRankSwitch, long leaderUnitUniqueID, int questCount ) {
		ExitGames.Client.Photon.Hashtable roomHash = new ExitGames.Client.Photon.Hashtable();
		if( this.lobbyStr == null ) this.lobbyStr = new LobbyString(); 
		GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.STATUS ), RoomStatus.Battle );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.QUEST_ID ), questData.questId );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.DIFFICULTY_ID ), questData.difficulty );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.ROOM_NAME ), roonName );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.PARTY_INFOMATION ), "1" );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH ), limitRankSwitch );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LIMIT_RANK ), limitRank );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.PASSWORD ), pass );
		// JOBS holds the leader's job ID as a string, while JOB below holds the raw job_id value.
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.JOBS ), CacheManager.UnitMasterData[ Singleton<GameDataManager>.Instance.userUnitData.Data[leaderUnitUniqueID].unit_id.ToString() ].job_id.ToString() );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.JOB ), CacheManager.UnitMasterData[ Singleton<GameDataManager>.Instance.userUnitData.Data[leaderUnitUniqueID].unit_id.ToString() ].job_id );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LEADER_UNIT ), Singleton<GameDataManager>.Instance.userUnitData.Data[leaderUnitUniqueID].unit_id );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_NAME ), Singleton<UserDataController>.Instance.UserName );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.QUEST_TYPE ), questData.questType );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.QUEST_COUNT ), questCount );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.EVENT_TYPE ), questData.eventType );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.FEVER_TIME ), GameDataManager.Instance.userMultiFeverTimeNum );
		// Unlike SetRoomHash, USER_IDS is set to "1" here rather than to a caller-supplied user
		// ID.
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_IDS ), "1" );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_ICON_ID ), Singleton<UserDataController>.Instance.IconId );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.CREATE_TIME ), GameDataManager.Instance.GetCurrentUnixTime().ToString() );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LEADER_UNIT_SKIN_ID ), Singleton<GameDataManager>.Instance.userUnitData.Data[leaderUnitUniqueID].skin_id );
		roomHash.Add( this.lobbyStr.GetRoomPropaty( LobbyString.ROOM_PROPATY.LEADER_UNIT_AWAKENING ), Singleton<GameDataManager>.Instance.userUnitData.Data[leaderUnitUniqueID].awake );
		return roomHash;
	}
	
	
	/// <summary>
	/// Sets the room string.
	/// </summary>
	/// <returns>The room string.</returns>
	public string[] SetRoomString() {
		// Returns whatever list of room property keys the helper provides.
		return this.lobbyStr.GetAllRoomPropaty();
	}
	
	/// <summary>
	/// Sets player hash
	/// </summary>
	/// <returns>The player hash.</returns>
	public ExitGames.Client.Photon.Hashtable SetPlayerHash() {
		// Builds the local player's property table. READY, KICK and RESULT_END start as "0".
		ExitGames.Client.Photon.Hashtable playerHashtable = new ExitGames.Client.Photon.Hashtable();
		if( this.lobbyStr == null ) this.lobbyStr = new LobbyString(); 
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.ID ), Singleton<UserDataController>.Instance.Id );
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.RESULT_END ), "0" );
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.MULTI_RANK ), Singleton<UserDataController>.Instance.MultiRankId );
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.STAMINA ), Singleton<UserDataController>.Instance.Stamina );
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.READY ), "0" );
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.KICK ), "0" );
		string userMultiQuestStatus = string.Empty;
		// Serialises each quest as "questId:status" joined by commas, e.g. "101:2,102:1"; an empty
		// collection gives an empty string.
		foreach( var umq in GameDataManager.Instance.userMultiQuestData.Data ) {
			if( userMultiQuestStatus.Length < 1 ) {
				userMultiQuestStatus += umq.Value.questId + ":" +umq.Value.status;
			} else {
				userMultiQuestStatus = userMultiQuestStatus + "," + umq.Value.questId.ToString() + ":" +umq.Value.status.ToString();
			}
		}
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.USER_MULTI_QUEST ), userMultiQuestStatus );
		
		string userEventMultiQuestStatus = string.Empty;
		// Event multi-quest progress uses the same "questId:status" format.
		foreach( var umq in GameDataManager.Instance.userEventMultiQuestData.Data ) {
			if( userEventMultiQuestStatus.Length < 1 ) {
				userEventMultiQuestStatus += umq.Value.questId + ":" +umq.Value.status;
			} else {
				userEventMultiQuestStatus = userEventMultiQuestStatus + "," + umq.Value.questId.ToString() + ":" +umq.Value.status.ToString();
			}
		}
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.USER_EVENT_QUEST ), userEventMultiQuestStatus );
		
		// This entry uses the literal key "P" instead of a key from the helper.
		playerHashtable.Add( "P", Battle.PlayerPhase.None );
		
		
		//Unit情報全Hash
		PartyData party = GameDataManager.Instance.partyData.GetData( Singleton<UserDataController>.Instance.CurrentPartyId );
		// Maps slots 0 to 3 to unit IDs: the leader first, then the other non-zero units in slot
		// order. Example: leaderIndex 3 with units 11, 0, 33, 44 gives {0:33, 1:11, 2:44}. The
		// leader's ID is added even when it is 0.
		var partyMemberIndex = new Dictionary<int, long>();
		int addIndex = 0;
		// A leaderIndex outside 1 to 4 leaves the map empty, so no leader entry is written and all
		// three NPC helpers receive null.
		switch( party.leaderIndex ) {
		case 1:
			partyMemberIndex.Add( addIndex, party.unit01_id );
			addIndex++;
			if( party.unit02_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit02_id );
				addIndex++;
			}
			if( party.unit03_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit03_id );
				addIndex++;
			}
			if( party.unit04_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit04_id );
				addIndex++;
			}
			break;
		case 2:
			partyMemberIndex.Add( addIndex, party.unit02_id );
			addIndex++;
			if( party.unit01_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit01_id );
				addIndex++;
			}
			if( party.unit03_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit03_id );
				addIndex++;
			}
			if( party.unit04_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit04_id );
				addIndex++;
			}
			break;
		case 3:
			partyMemberIndex.Add( addIndex, party.unit03_id );
			addIndex++;
			if( party.unit01_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit01_id );
				addIndex++;
			}
			if( party.unit02_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit02_id );
				addIndex++;
			}
			if( party.unit04_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit04_id );
				addIndex++;
			}
			break;
		case 4:
			partyMemberIndex.Add( addIndex, party.unit04_id );
			addIndex++;
			if( party.unit01_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit01_id );
				addIndex++;
			}
			if( party.unit02_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit02_id );
				addIndex++;
			}
			if( party.unit03_id != 0 ) {
				partyMemberIndex.Add( addIndex, party.unit03_id );
				addIndex++;
			}
			break;
		}
		// Slot 0 becomes the leader-unit entries and slots 1 to 3 become NPC A to C; empty slots
		// pass null.
		if( partyMemberIndex.ContainsKey( 0 ) ) {
			this.AddHashLeaderUnit( playerHashtable, GameDataManager.Instance.userUnitData.Data[ partyMemberIndex[ 0 ] ] );
		}
		if( partyMemberIndex.ContainsKey( 1 ) ) {
			this.AddHashNPCA( playerHashtable, GameDataManager.Instance.userUnitData.Data[ partyMemberIndex[ 1 ] ] );
		} else {
			this.AddHashNPCA( playerHashtable, null );
		}
		if( partyMemberIndex.ContainsKey( 2 ) ) {
			this.AddHashNPCB( playerHashtable, GameDataManager.Instance.userUnitData.Data[ partyMemberIndex[ 2 ] ] );
		} else {
			this.AddHashNPCB( playerHashtable, null );
		}
		if( partyMemberIndex.ContainsKey( 3 ) ) {
			this.AddHashNPCC( playerHashtable, GameDataManager.Instance.userUnitData.Data[ partyMemberIndex[ 3 ] ] );
		} else {
			this.AddHashNPCC( playerHashtable, null );
		}
		//マルチクエストクリア状況取得
		var clearIdString = string.Empty;
		// Collects the IDs of every multi-quest master entry for which CheckReleaseQuest returns
		// true, as a comma-separated list.
		foreach( var questTypeKey in CacheManager.MultiQuestMasterData ) {
			foreach( var quest in questTypeKey.Value ) {
				if( this.CheckReleaseQuest( quest.Value.id, quest.Value.mrcate_id ) ) {
					if( clearIdString == string.Empty ) {
						clearIdString += quest.Value.id.ToString();
					} else {
						clearIdString = clearIdString + "," + quest.Value.id.ToString();
					}
				}
			}
		}
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.QUEST_CLEAR_STATUS ), clearIdString );
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.USER_ICON_ID ), Singleton<UserDataController>.Instance.IconId );
		
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.MULTI_RANK_POINT ), Singleton<UserDataController>.Instance.Multi_rank_point );
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.WARNING ), Singleton<UserDataController>.Instance.Warning );
		// A guild ID of 0 is written as the string "0", and any other ID as its decimal string.
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.GUILD_ID ), Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0 ? Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString() : "0" );
		// DIMENSION_FLAG starts as "0" and GUILD_RAID_JOIN as true for every player table built
		// here.
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.DIMENSION_FLAG ), "0" );
		playerHashtable.Add( this.lobbyStr.GetPlayerPropaty( LobbyString.PLAYER_PROPATY.GUILD_RAID_JOIN ), true );
		
		return playerHashtable;
	}
}
