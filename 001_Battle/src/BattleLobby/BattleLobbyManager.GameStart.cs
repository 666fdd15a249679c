/*
 * Runs the host side of starting a multiplayer battle from the lobby. SceneChange first clears
 * local input, popups, queued requests and phase properties on every client, and only the master
 * client goes further. The master checks that every other player is ready and builds a four-slot
 * party from the joined players. Empty slots get the master's NPC units, or zeros in a guild raid.
 * It posts that party to a start URL chosen by quest and event type, waits up to ten seconds for
 * readiness, and broadcasts SendSceneChange. Failure paths go through StopGameStart or
 * StopGameStartRaidEnd, whose RPCs reset the room to Lobby on the master and clear the
 * battle-start flags on all clients.
 */
using Battle;
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BattleLobby
{
	public partial class BattleLobbyManager : PhotonSingleton<BattleLobbyManager>
	{
		/// <summary>
		/// Coroutine run on every client. The early steps tidy local UI and properties, and
		/// everything after the master-client check is host-only work that ends either in an abort
		/// RPC or in the SendSceneChange broadcast.
		/// </summary>
		private IEnumerator SceneChange()
		{
			// The loading window opened here is closed by DestroyLoadingWindow in both stop RPCs.
			// On the success path it is left for the scene change to deal with.
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			// Sends a pointer-up with no event data to both input handlers, so any press in
			// progress is ended before the scene changes.
			mobileInput.OnPointerUp(null);
			editorInput.OnPointerUp(null);
			// The popup is found by its instantiated clone name, and FindChild is called a second
			// time to get the object to destroy.
			if (Singleton<GameUIManager>.Instance.Canvas != null && Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)"))
			{
				UnityEngine.Object.Destroy(Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)").gameObject);
			}
			Singleton<UniJsonQueue>.Instance.CancelAll();
			if (Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup != null)
			{
				UnityEngine.Object.Destroy(Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup);
			}
			// When "P" already exists, the cached table is written directly. Only the missing-key
			// branch goes through SetCustomProperties.
			if (PhotonNetwork.player.customProperties.ContainsKey("P"))
			{
				PhotonNetwork.player.customProperties["P"] = Battle.PlayerPhase.None;
			}
			else
			{
				ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
				hashtable.Add("P", Battle.PlayerPhase.None);
				PhotonNetwork.player.SetCustomProperties(hashtable);
			}
			// "rP" is reset only if it is already present and is never added.
			if (PhotonNetwork.player.customProperties.ContainsKey("rP"))
			{
				PhotonNetwork.player.customProperties["rP"] = Battle.PlayerPhase.None;
			}
			// Non-master clients stop here, so all of the server and RPC work below is done once,
			// by the host.
			if (!PhotonNetwork.isMasterClient)
			{
				yield break;
			}
			// Set before the readiness check. Every abort path clears it again through
			// StopGameStartRPC.
			IsBattleStart = true;
			// Counts other players whose READY property prints as "1". Example: three others with
			// "1", null and "1" give cnt = 2, which is less than 3, so the start aborts.
			int cnt = 0;
			foreach (PhotonPlayer p in PhotonNetwork.otherPlayers)
			{
				if (p.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)] != null && p.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)].ToString() == "1")
				{
					cnt++;
				}
			}
			// Aborts if a player is being moved or anyone is not ready. The status written into
			// the cached room table here is also sent to the server by the master inside
			// StopGameStartRPC.
			if (isMovePlayer || cnt < PhotonNetwork.otherPlayers.Length)
			{
				PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = RoomStatus.Lobby;
				isMovePlayer = false;
				StopGameStart(true);
				yield break;
			}
			// Slot arrays are indexed in the order AddPlayerID returns, and the code writes at
			// most four entries. Unfilled entries keep their default of 0.
			long[] player = new long[4];
			int[] unitID = new int[4];
			long[] unitUniqueID = new long[4];
			List<int> playerIds = Singleton<BattleLobbyDataManager>.Instance.AddPlayerID();
			for (int j = 0; j < playerIds.Count; j++)
			{
				player[j] = lobbyStr.GetPlayerUserID(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerIds[j]).customProperties);
				unitID[j] = (int)lobbyStr.GetPlayerLeaderUnit(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerIds[j]).customProperties);
				unitUniqueID[j] = lobbyStr.GetPlayerUnitUniqueID(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerIds[j]).customProperties);
			}
			// Remain is the number of empty slots. Example: 2 joined players give Remain = 2, so
			// slots 2 and 3 receive the master's user ID with NPC_A and NPC_B. A Remain of 0, or
			// any value outside 1 to 3, matches no case.
			int Remain = 4 - playerIds.Count;
			// In a guild raid the master's NPC properties are cleared first, and the switch below
			// then zeroes the empty slots instead of filling them with NPCs.
			if ((int)PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.GuildRaid)
			{
				ResetNPCData();
			}
			switch (Remain)
			{
			case 1:
				if ((int)PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.GuildRaid)
				{
					player[3] = 0L;
					unitID[3] = 0;
					unitUniqueID[3] = 0L;
				}
				else
				{
					// Every NPC slot carries the master's own user ID. Only the unit IDs differ
					// between NPC_A, NPC_B and NPC_C.
					player[3] = lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
					unitID[3] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
					unitUniqueID[3] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
				}
				break;
			case 2:
				if ((int)PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.GuildRaid)
				{
					player[2] = 0L;
					player[3] = 0L;
					unitID[2] = 0;
					unitUniqueID[2] = 0L;
					unitID[3] = 0;
					unitUniqueID[3] = 0L;
				}
				else
				{
					player[2] = lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
					player[3] = lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
					unitID[2] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
					unitUniqueID[2] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
					unitID[3] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_B);
					unitUniqueID[3] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_B);
				}
				break;
			case 3:
				if ((int)PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.GuildRaid)
				{
					player[1] = 0L;
					player[2] = 0L;
					player[3] = 0L;
					unitID[1] = 0;
					unitUniqueID[1] = 0L;
					unitID[2] = 0;
					unitUniqueID[2] = 0L;
					unitID[3] = 0;
					unitUniqueID[3] = 0L;
				}
				else
				{
					player[1] = lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
					player[2] = lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
					player[3] = lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
					unitID[1] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
					unitUniqueID[1] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
					unitID[2] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_B);
					unitUniqueID[2] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_B);
					unitID[3] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_C);
					unitUniqueID[3] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_C);
				}
				break;
			}
			// The URL and the quest-identifying parameters depend on quest type. For a quest type
			// other than the two handled, url stays empty and no qid is added.
			Dictionary<string, string> QueryParams = new Dictionary<string, string>();
			string url = string.Empty;
			switch (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties))
			{
			case GameDataManager.QuestType.MULTIQUEST:
				url = startMultiHostUrl;
				QueryParams.Add("qid", lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString());
				break;
			case GameDataManager.QuestType.EVENTMULTIQUEST:
				switch (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))
				{
				case GameDataManager.EventType.GuildRaid:
					url = startGuildRaidHostUrl;
					QueryParams.Add("qid", lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString());
					break;
				// A raid sends the difficulty ID as qid and the quest ID as eid, while guild raid
				// and plain multi quests send the quest ID as qid.
				case GameDataManager.EventType.Raid:
					url = startRaidEventHostUrl;
					QueryParams.Add("qid", lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties).ToString());
					QueryParams.Add("eid", lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString());
					break;
				case GameDataManager.EventType.Normal:
				case GameDataManager.EventType.CollectionChange:
				case GameDataManager.EventType.CollectionAchievement:
				case GameDataManager.EventType.Challenge:
				case GameDataManager.EventType.SmallRaid:
				// Other event types use the room's quest ID, converted to int, as an index into
				// collectEventData, and send that entry's id as eid.
				default:
					url = startEventHostUrl;
					QueryParams.Add("qid", lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties).ToString());
					QueryParams.Add("eid", Singleton<GameDataManager>.Instance.eventData.collectEventData[Convert.ToInt32(lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString())].id.ToString());
					break;
				}
				break;
			}
			// All four members are always sent, so empty guild-raid slots go out as "0" for both
			// id and user_id.
			QueryParams.Add("members[0][id]", unitUniqueID[0].ToString());
			QueryParams.Add("members[0][user_id]", player[0].ToString());
			QueryParams.Add("members[1][id]", unitUniqueID[1].ToString());
			QueryParams.Add("members[1][user_id]", player[1].ToString());
			QueryParams.Add("members[2][id]", unitUniqueID[2].ToString());
			QueryParams.Add("members[2][user_id]", player[2].ToString());
			QueryParams.Add("members[3][id]", unitUniqueID[3].ToString());
			QueryParams.Add("members[3][user_id]", player[3].ToString());
			// pidx is the master client's own slot number.
			QueryParams.Add("pidx", Singleton<BattleLobbyDataManager>.Instance.GetMyPlayerNum(PhotonNetwork.masterClient.ID).ToString());
			QueryParams.Add("effect1", "0");
			QueryParams.Add("effect2", Singleton<QuestAssistItemController>.Instance.DropItemItemId.ToString());
			QueryParams.Add("effect3", Singleton<QuestAssistItemController>.Instance.SoulDropItemId.ToString());
			QueryParams.Add("solo", "0");
			QueryParams.Add("room_key", PhotonNetwork.room.name);
			QueryParams.Add("room_name", lobbyStr.GetRoomName(PhotonNetwork.room.customProperties).ToString());
			// The callback cannot yield, so it records its outcome in these locals, which are read
			// once the request coroutine has finished.
			bool isError = false;
			bool isRaidEnd = false;
			bool isWrongVersion = false;
			string title = string.Empty;
			string detail = string.Empty;
			// Yielding on the nested coroutine suspends SceneChange until LoadFromServer
			// completes. The callback below runs within that wait.
			yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer(url, QueryParams, false, delegate(NetworkManager.NetworkResponse res)
			{
				if (res.Error != null)
				{
					// Any error other than "RaidEnd" sets isError. If that error also carries
					// JsonData, the code sets isWrongVersion and the shared isServerError flag as
					// well.
					if (res.Error != "RaidEnd")
					{
						isError = true;
						if (res.JsonData != null)
						{
							isWrongVersion = true;
							isServerError = true;
						}
					}
					else
					{
						// A RaidEnd response may carry summary and message under data. Missing
						// keys leave title or detail as empty strings for the popup.
						if (res.JsonData["data"].KeyExists("summary"))
						{
							title = res.JsonData["data"]["summary"].ToString();
						}
						if (res.JsonData["data"].KeyExists("message"))
						{
							detail = res.JsonData["data"]["message"].ToString();
						}
						isRaidEnd = true;
					}
				}
			}, false));
			// On error the client disconnects first. The stop-start popup is shown only when the
			// error came without JsonData.
			if (isError)
			{
				yield return StartCoroutine(DisconnectCoroutine());
				if (!isWrongVersion)
				{
					MakeStopBattleStartPopup();
				}
				yield break;
			}
			if (isRaidEnd)
			{
				// The raid-end outcome is broadcast, so every client sees the popup with the
				// server's title and detail.
				StopGameStartRaidEnd(title, detail);
				yield break;
			}
			// Publishes the user's fever-time count as a room property through SetCustomProperties
			// before the scene change.
			ExitGames.Client.Photon.Hashtable rHash = new ExitGames.Client.Photon.Hashtable();
			rHash.Add(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME), Singleton<GameDataManager>.Instance.userMultiFeverTimeNum);
			PhotonNetwork.room.SetCustomProperties(rHash);
			// cnt still holds the count taken before the server request, so this loop runs only if
			// otherPlayers has grown since then. Players are recounted once per frame for up to 10
			// seconds of real time.
			float timelimit = 10f;
			float startTime = Time.realtimeSinceStartup;
			while (cnt < PhotonNetwork.otherPlayers.Length)
			{
				// realtimeSinceStartup is unaffected by Time.timeScale, so the timeout holds even
				// if game time is paused or scaled.
				if (Time.realtimeSinceStartup - startTime > timelimit)
				{
					PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = RoomStatus.Lobby;
					isMovePlayer = false;
					StopGameStart(true);
					yield break;
				}
				// Recounted from zero on each pass, so players who drop their ready flag are not
				// counted twice or kept.
				cnt = 0;
				foreach (PhotonPlayer p in PhotonNetwork.otherPlayers)
				{
					if (p.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)] != null && p.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)].ToString() == "1")
					{
						cnt++;
					}
				}
				// Waits one frame between readiness checks.
				yield return 0;
			}
			// Checked again because master status can move to another client during the server
			// request or the readiness wait. DestroyAll removes networked objects before the scene
			// change.
			if (PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.DestroyAll();
			}
			// The event ID sent to clients is 0 for multi quests, guild raids and raids. Other
			// event types repeat the collectEventData lookup used for the eid parameter.
			int useEventId = 0;
			switch (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties))
			{
			case GameDataManager.QuestType.MULTIQUEST:
				useEventId = 0;
				break;
			case GameDataManager.QuestType.EVENTMULTIQUEST:
				switch (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))
				{
				case GameDataManager.EventType.GuildRaid:
					useEventId = 0;
					break;
				case GameDataManager.EventType.Raid:
					useEventId = 0;
					break;
				case GameDataManager.EventType.Normal:
				case GameDataManager.EventType.CollectionChange:
				case GameDataManager.EventType.CollectionAchievement:
				case GameDataManager.EventType.Challenge:
				case GameDataManager.EventType.SmallRaid:
				default:
					useEventId = Singleton<GameDataManager>.Instance.eventData.collectEventData[Convert.ToInt32(lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString())].id;
					break;
				}
				break;
			}
			// AllViaServer delivers the RPC to the sender as well. Its arguments are the room ID,
			// time limit and shard index held by BattleConnectData, plus the master's slot number.
			GetComponent<PhotonView>().RPC("SendSceneChange", PhotonTargets.AllViaServer, Singleton<BattleConnectData>.Instance.roomId, Singleton<BattleLobbyDataManager>.Instance.GetMyPlayerNum(PhotonNetwork.player.ID), Singleton<BattleConnectData>.Instance.TimeLimit, Singleton<BattleConnectData>.Instance.Shard_Index, useEventId);
		}

		/// <summary>
		/// Clears the master's NPC slots A, B and C. It returns without doing anything unless the
		/// client is in a room whose properties include both quest type and event type. Numeric
		/// fields are set to 0 and list-like fields to empty strings. The player's own cached
		/// property table is modified and then passed whole to SetCustomProperties, so every key in
		/// it is sent.
		/// </summary>
		public void ResetNPCData()
		{
			if (!PhotonNetwork.inRoom || PhotonNetwork.room == null || PhotonNetwork.player == null || !PhotonNetwork.room.customProperties.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)) || !PhotonNetwork.room.customProperties.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)))
			{
				return;
			}
			// Removal is based on the room's maximum player count, and the lobby user display is
			// refreshed before the properties are zeroed.
			RemoveNPCUnit(PhotonNetwork.room.maxPlayers);
			battleLobbyController.SetUserInfo();
			ExitGames.Client.Photon.Hashtable hashtable = PhotonNetwork.player.customProperties;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_B)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_B)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_B)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_B)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_B)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_C)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_C)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_C)] = 0;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_C)] = string.Empty;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_C)] = string.Empty;
			PhotonNetwork.player.SetCustomProperties(hashtable);
		}

		/// <summary>
		/// Broadcasts the raid-end stop to every client, including this one, with the server's
		/// title and detail.
		/// </summary>
		private void StopGameStartRaidEnd(string title, string detail)
		{
			GetComponent<PhotonView>().RPC("StopGameStartRaidEndRPC", PhotonTargets.AllViaServer, title, detail);
		}

		/// <summary>
		/// Stops SceneChange by name on each receiving client. The master resets room status to
		/// Lobby, sends it with SetCustomProperties and releases the lobby button and unit-move
		/// locks. Every client clears both battle-start flags, shows the raid-end popup and closes
		/// the loading window.
		/// </summary>
		[PunRPC]
		private void StopGameStartRaidEndRPC(string title, string detail)
		{
			StopCoroutine("SceneChange");
			if (PhotonNetwork.isMasterClient)
			{
				ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.room.customProperties;
				customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = RoomStatus.Lobby;
				PhotonNetwork.room.SetCustomProperties(customProperties);
				isMovePlayer = false;
				Singleton<LobbyButtonManager>.Instance.isDown = false;
				notMoveUnit = false;
			}
			IsBattleStart = false;
			IsLastBattleStart = false;
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeRaidEventEndPopup(title, detail, null);
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		}

		/// <summary>
		/// Broadcasts the stop to all clients via the server, so the master's cleanup and each
		/// client's flag reset happen through the same RPC.
		/// </summary>
		public void StopGameStart(bool isBattleStop)
		{
			GetComponent<PhotonView>().RPC("StopGameStartRPC", PhotonTargets.AllViaServer, isBattleStop);
		}

		/// <summary>
		/// Like StopGameStartRaidEndRPC, but the master shows the not-ready popup only when
		/// isBattleStop is true. Both callers in this code pass true. Non-master clients only clear
		/// the flags and the loading window.
		/// </summary>
		[PunRPC]
		private void StopGameStartRPC(bool isBattleStop)
		{
			StopCoroutine("SceneChange");
			if (PhotonNetwork.isMasterClient)
			{
				ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.room.customProperties;
				customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = RoomStatus.Lobby;
				PhotonNetwork.room.SetCustomProperties(customProperties);
				isMovePlayer = false;
				if (isBattleStop)
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認", "準備完了ではないユーザーがいます。", delegate
					{
					}, false, null);
				}
				Singleton<LobbyButtonManager>.Instance.isDown = false;
				notMoveUnit = false;
			}
			IsBattleStart = false;
			IsLastBattleStart = false;
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		}
	}
}
