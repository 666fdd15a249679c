/*
 * Runs the Photon RPCs that a battle lobby room exchanges, chiefly the switch from lobby to battle
 * and the lobby's chat and change notices. When the scene-change RPC arrives, each client resets
 * its own player properties and builds quest data from the room properties and the quest data
 * models. It fills four party slots with the room's players and the master client's NPC units and
 * stores everything through GameDataManager.SetQuestData. It then starts a coroutine in which
 * non-master clients call a battle-start API, and every client that gets past that call changes to
 * the Battle scene with the Photon message queue paused. SendInfomation sends whichever change is
 * pending as an AllViaServer RPC, and each receiving handler shows a notice and closes any open
 * detail view of the changed unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Photon;

using BattleLobby;
using ExitGames.Client.Photon;

namespace BattleLobby
{
	public partial class BattleLobbyManager : PhotonSingleton<BattleLobbyManager>
	{
		/// <summary>
		/// Runs on every client that receives the RPC and does nothing if not InRoom; the arguments
		/// come from the sender, while quest details are read from the shared room properties.
		/// </summary>
		[PunRPC]
		private void SendSceneChange(int roomId, int hostIndex, int timeLimit, int shardIndex, int eId)
		{
			if (!InRoom)
				return;

			// Once either flag is set, SendChat drops all further messages, so chat stops as soon
			// as the battle begins.
			IsBattleStart = true;
			IsLastBattleStart = true;

			// Writes back the local player's current stamina and resets RESULT_END to "0"; only
			// non-master clients also reset READY, so the master's READY value is left unchanged.
			ExitGames.Client.Photon.Hashtable hashtable = PhotonNetwork.player.customProperties;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.STAMINA)] = Singleton<GameDataManager>.Instance.userData.Stamina;
			hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.RESULT_END)] = "0";

			if (!PhotonNetwork.isMasterClient)
				hashtable[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)] = "0";

			PhotonNetwork.player.SetCustomProperties(hashtable);

			// Saves the room's quest count as a string in PlayerPrefs, under a key made of the
			// login id followed by "QC".
			string timeKey = Singleton<GameDataManager>.Instance.GetLoginId() + "QC";
			PlayerPrefs.SetString(timeKey, String.Concat(lobbyStr.GetQuestCount(PhotonNetwork.room.customProperties)));

			// Room property values are turned into strings and then parsed, so the values only
			// need to print as integers, whatever type they are stored as.
			int questId = Convert.ToInt32(PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString());
			int difficultyId = Convert.ToInt32(PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString());
			int questType = Convert.ToInt32(PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)].ToString());

			string questName = string.Empty;
			// Every branch below overwrites time and bgId, so these starting values do not reach
			// SetQuestData.
			int time = GravityStackModulus;
			int bgId = 1;

			int quarterIndex = 0;
			int seasonIndex = 0;

			GameDataManager.EventType eventType = lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties);
			int inGameNoticeFlag = 0;

			// For MULTIQUEST, inGameNoticeFlag is 0 when the model's auto_disable is 1 and 1 for
			// any other value; the Raid and default event branches use the same rule.
			if (questType == (int)GameDataManager.QuestType.MULTIQUEST)
			{
				questName		= Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().name;
				time			= Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().timelimit;
				bgId			= Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().bg_id;

				inGameNoticeFlag = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().auto_disable == 1 ? 0 : 1;
			}
			else
			{
				switch (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))
				{
					// GuildRaid always sets the notice flag to 0 and takes quarter and season from
					// dimensionData indexed by difficultyId, so that entry must exist for the
					// room's difficulty.
					case GameDataManager.EventType.GuildRaid:
						questName	= Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().name;
						time		= Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().time_limit;
						bgId		= Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().bg_id;
						inGameNoticeFlag = 0;

						quarterIndex = Singleton<GameDataManager>.Instance.guildRaidData.dimensionData[difficultyId].quarter_index;
						seasonIndex = Singleton<GameDataManager>.Instance.guildRaidData.dimensionData[difficultyId].season_index;
						break;
					// Only the Raid branch takes its time limit from the RPC's timeLimit argument
					// instead of from a data model.
					case GameDataManager.EventType.Raid: 
						questName	= Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().name;
						time		= timeLimit;
						bgId		= Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().bg_id;

						inGameNoticeFlag = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().auto_disable == 1 ? 0 : 1;
						break;
					default:
						questName	= Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().name;
						time		= Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().time_limit;
						bgId		= Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().bg_id;

						inGameNoticeFlag = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().auto_disable == 1 ? 0 : 1;
						break;
				}
			}

			// The four slots are indexed by party position; slots that no player fills stay 0 or
			// empty until the NPC step below.
			long[] userId = new long[4];
			int[] leaderId = new int[4];
			long[] leaderUniqueId = new long[4];
			long[] npcUserid = new long[4];
			string[] playerName = { string.Empty, string.Empty, string.Empty, string.Empty };

			List<int> playerList = Singleton<BattleLobbyDataManager>.Instance.AddPlayerID();
			// Fills one slot per player, in the order AddPlayerID returns them, which assumes at
			// most four entries; npcUserid starts as a copy of userId and slots 1 to 3 are
			// recomputed below.
			for (int j = 0; j < playerList.Count; j++)
			{
				npcUserid[j] = lobbyStr.GetPlayerUserID(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerList[j]).customProperties);
				userId[j] = lobbyStr.GetPlayerUserID(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerList[j]).customProperties);
				leaderId[j] = (int)lobbyStr.GetPlayerLeaderUnit(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerList[j]).customProperties);
				leaderUniqueId[j] = lobbyStr.GetPlayerUnitUniqueID(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerList[j]).customProperties);
				playerName[j] = Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerList[j]).name.ToString();
			}
			// For Challenge events the NPC data is reset, and the switch below leaves the free
			// slots with leader 0 instead of NPC units.
			if ((int)PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.Challenge)
			{
				ResetNPCData();
			}
			// nop counts the free slots, which are always the trailing ones; for example, 2
			// players give nop = 2, so slot 2 gets the master's NPC_A and slot 3 gets NPC_B. With
			// 4 players nop is 0, no case matches and no slot changes.
			int nop = 4 - playerList.Count;
			switch (nop)
			{
				case 1:
					if ((int)PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.Challenge)
					{
						leaderId[3] = 0;
						leaderUniqueId[3] = 0;
					}
					else
					{
						leaderId[3] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
						leaderUniqueId[3] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
					}
					break;
				case 2:
					if ((int)PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.Challenge)
					{
						leaderId[2] = 0;
						leaderUniqueId[2] = 0;
						leaderId[3] = 0;
						leaderUniqueId[3] = 0;
					}
					else
					{
						leaderId[2] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
						leaderUniqueId[2] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);

						leaderId[3] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_B);
						leaderUniqueId[3] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_B);
					}
					break;
				case 3:
					if ((int)PhotonNetwork.room.customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == (int)GameDataManager.EventType.Challenge)
					{
						leaderId[1] = 0;
						leaderUniqueId[1] = 0;
						leaderId[2] = 0;
						leaderUniqueId[2] = 0;
						leaderId[3] = 0;
						leaderUniqueId[3] = 0;
					}
					else
					{
						leaderId[1] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);
						leaderUniqueId[1] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_A);

						leaderId[2] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_B);
						leaderUniqueId[2] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_B);

						leaderId[3] = (int)lobbyStr.GetPlayerNPCUnitID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_C);
						leaderUniqueId[3] = lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.masterClient.customProperties, PartyType.NPC_C);
					}
					break;
			}

			// For each of slots 1 to 3, a slot with a leader but no user id is an NPC and is
			// credited to the master client's user id, a player slot keeps that player's id, and
			// an empty slot gets 0. For example, 2 players outside Challenge give slots 2 and 3
			// the master's id, while in Challenge they get 0. Slot 0 keeps the value set in the
			// player loop.
			if (leaderId[1] != 0 && userId[1] == 0)
			{
				npcUserid[1] = lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
			}
			else if (userId[1] != 0)
			{
				npcUserid[1] = userId[1];
			}
			else
			{
				npcUserid[1] = 0;
			}
			if (leaderId[2] != 0 && userId[2] == 0)
			{
				npcUserid[2] = lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
			}
			else if (userId[2] != 0)
			{
				npcUserid[2] = userId[2];
			}
			else
			{
				npcUserid[2] = 0;
			}
			if (leaderId[3] != 0 && userId[3] == 0)
			{
				npcUserid[3] = lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
			}
			else if (userId[3] != 0)
			{
				npcUserid[3] = userId[3];
			}
			else
			{
				npcUserid[3] = 0;
			}

			// Each of the three flags is 1 when userEffectData has an entry keyed "1", "2" or "3"
			// respectively, and 0 otherwise.
			var effectTypeList = new int[3];
			for (var i = 0; i < 3; ++i)
			{
				effectTypeList[i] = Singleton<GameDataManager>.Instance.userEffectData.GetData((i + 1).ToString()) != null ? 1 : 0;
			}
		
			// The local player number is passed one-based by adding 1 to GetMyPlayerNum.
			Singleton<GameDataManager>.Instance.SetQuestData(0, questId, difficultyId, questType, bgId, questName,
				userId, leaderId, leaderUniqueId, hostIndex, roomId,
				Singleton<BattleLobbyDataManager>.Instance.GetMyPlayerNum(PhotonNetwork.player.ID) + 1, npcUserid, time, eventType,
				effectTypeList, string.Empty, 0, shardIndex, playerName, inGameNoticeFlag, 0, 0, 0, 0,
				quarterIndex, seasonIndex );

			// Everything from the API call to the scene change happens in the coroutine, across
			// later frames.
			StartCoroutine(_SendSceneChange(roomId, shardIndex, eId));
		}

		/// <summary>
		/// Only non-master clients call the battle-start API and can stop on its errors; the master
		/// client instead switches the room's chat group type. Both paths then play the transition
		/// sound and voice and load the Battle scene.
		/// </summary>
		private IEnumerator _SendSceneChange(int roomId, int shardIndex, int eId)
		{
			if (!PhotonNetwork.isMasterClient)
			{
				Dictionary<string, string> QueryParams = new Dictionary<string, string>();
				var url = string.Empty;
				// Call battle start api.
				switch (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties))
				{
					// The endpoint is chosen by quest type and, for event quests, by event type.
					// GuildRaid sends the quest id as qid; Raid sends the difficulty id as qid and
					// the quest id as eid; other events send the difficulty id as qid and the
					// RPC's eId as eid.
					case GameDataManager.QuestType.MULTIQUEST:
						url = startMultiGuestUrl;
						break;
					case GameDataManager.QuestType.EVENTMULTIQUEST:
						switch (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))
						{
							case GameDataManager.EventType.GuildRaid:
								url = startGuildRaidGuestUrl;
								QueryParams.Add("qid", lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString());
								break;
							case GameDataManager.EventType.Raid:
								url = startRaidEventGuestUrl;
								QueryParams.Add("qid", lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties).ToString());
								QueryParams.Add("eid", lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString());
								break;
							default:
								url = startEventGuestUrl;
								QueryParams.Add("qid", lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties).ToString());
								QueryParams.Add("eid", eId.ToString());
								break;
						}
						break;
				}
				// These parameters are common to every endpoint: shard and room from the RPC, the
				// drop and soul-drop assist item ids, the Photon room name as room_key, and the
				// display name from the room properties.
				QueryParams.Add("sid", shardIndex.ToString());
				QueryParams.Add("rid", roomId.ToString());
				QueryParams.Add("effect1", "0");
				QueryParams.Add("effect2", Singleton<QuestAssistItemController>.Instance.DropItemItemId.ToString());
				QueryParams.Add("effect3", Singleton<QuestAssistItemController>.Instance.SoulDropItemId.ToString()); 
				QueryParams.Add("solo", "0");
				QueryParams.Add("room_key", PhotonNetwork.room.name);
				QueryParams.Add("room_name", lobbyStr.GetRoomName(PhotonNetwork.room.customProperties).ToString());

				// The callback cannot yield, so it records its result in these captured locals,
				// and the yield waits until LoadFromServer has finished before they are read.
				var isError = false;
				var isRaidEnd = false;
				var isWrongVersion = false;
				var title = string.Empty;
				var detail = string.Empty;
				yield return StartCoroutine(
					Singleton<BattleConnectData>.Instance.LoadFromServer(url, QueryParams, false,
					(NetworkManager.NetworkResponse res) =>
					{
						// An error text of "RaidEnd" means the raid has closed, and its summary
						// and message are kept for the popup. Any other error is fatal; when it
						// also carries JSON data it is treated as a wrong-version response and the
						// shared isServerError flag is set.
						if (null != res.Error)
						{
							if ("RaidEnd" != res.Error)
							{
								isError = true;
								if (null != res.JsonData)
								{
									isWrongVersion = true;
									isServerError = true;
								}
							}
							else
							{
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

				// On a fatal error the client disconnects and leaves without changing scene; the
				// stop-battle popup is skipped for a wrong-version response.
				if (isError)
				{
					yield return StartCoroutine(DisconnectCoroutine());
					if (!isWrongVersion)
					{
						MakeStopBattleStartPopup();
					}
					yield break;
				}
				// When the raid has ended, the client disconnects and shows the server's title and
				// detail, with GoBackMyPage as the popup's callback.
				if (isRaidEnd)
				{
					yield return StartCoroutine(DisconnectCoroutine());
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeRaidEventEndPopup(title, detail, GoBackMyPage);
					yield break;
				}
			}
			else
			{
				Singleton<ChatDataBase>.Instance.GroupMessageChangeType(PhotonNetwork.room.name);
			}

			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0014");
			// The transition voice uses the master's leader unit if the local user owns a unit
			// with that id; otherwise it uses the local player's own leader unit.
			long roomMasterUnitId = lobbyStr.GetPlayerLeaderUnit(PhotonNetwork.masterClient.customProperties);

			List<UserUnitData> userUnitList = new List<UserUnitData>(Singleton<GameDataManager>.Instance.userUnitData.Data.Values);
			UserUnitData hasUnit = userUnitList.Find(x => x.unitDM.id == roomMasterUnitId);

			int myUnitId = lobbyStr.GetRoomLeaderUnit(PhotonNetwork.player.customProperties);
			int unitId = (hasUnit != null) ? (int)roomMasterUnitId : myUnitId;
			Singleton<CriSoundInstaller>.Instance.PlayBattleTransitionVoice(unitId);

			// Waits one fixed update before starting the battle managers.
			yield return new WaitForFixedUpdate();

			Singleton<Battle.ReturnSoloBattleManager>.Instance.StartBattle(true);
			PhotonSingleton<ReturnMultiBattleManager>.Instance.RegisterRoomName();
			Singleton<GameDataManager>.Instance.SetRoomName();
			PhotonSingleton<ReturnMultiBattleManager>.Instance.SetUnitUniqueID(PhotonNetwork.player);

			// Pausing the message queue keeps incoming Photon RPCs and events queued rather than
			// dispatched while the scene is being changed.
			PhotonNetwork.isMessageQueueRunning = false;

			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Battle);
		}

		/// <summary>
		/// Sends at most one pending notice per call. The type is set back to None before sending,
		/// so a second call does not send it twice. The player argument is used only for
		/// AppointmentLeader, which stays pending when player is null, so a later call with a
		/// player can still send it.
		/// </summary>
		public void SendInfomation(PhotonPlayer player = null)
		{
			if (nowInfometionType == SendInfomationType.None)
				return;

			switch (nowInfometionType)
			{
				case SendInfomationType.ChangeRoomSetting:
					nowInfometionType = SendInfomationType.None;
					SendChangeRoomSetting();
					break;
				// Besides sending the quest change, this hides the header base image (when the
				// menu controller exists) and the UI back button.
				case SendInfomationType.ChangeQuest:
					nowInfometionType = SendInfomationType.None;
					SendChangeQuest();

					if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
					{
						SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
					}

					Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
					break;
				case SendInfomationType.ChangeUnit:
					nowInfometionType = SendInfomationType.None;
					SendChangeUnit();
					break;
				case SendInfomationType.ChangeAccessory:
					nowInfometionType = SendInfomationType.None;
					SendChangeAccessory();
					break;
				case SendInfomationType.AppointmentLeader:
					if (player == null)
						break;
					nowInfometionType = SendInfomationType.None;
					SendAppointmentLeader(player);
					break;
				case SendInfomationType.ChangeWeapon:
					nowInfometionType = SendInfomationType.None;
					SendChangeWeapon();
					break;
			}
		}

		/// <summary>
		/// AllViaServer means the sender also receives its own message back through the server, so
		/// every client handles the chat in the same order.
		/// </summary>
		public void SendChat(string message, bool isSystem, int viewId)
		{
			if (IsBattleStart || IsLastBattleStart)
				return;

			photonView.RPC("Chat", PhotonTargets.AllViaServer, new object[] { message.Trim(), isSystem, viewId});
		}

		/// <summary>
		/// Ignored when the lobby controller is gone, for example after the lobby UI has been torn
		/// down.
		/// </summary>
		[PunRPC]
		private void Chat(string newMessage, bool isSystem, int viewId, PhotonMessageInfo mi)
		{
			if(PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController == null)
				return;
			StartCoroutine(ChatCoroutine(newMessage, isSystem, viewId, mi));
		}

		/// <summary>
		/// Waits one frame, then appends the message to the history lists and scrolls the view. A
		/// message that IsBBS recognises is shown in the sender's bubble as a link label built from
		/// the BBS quest type and quest name, with no colon for free battles and the not-found name
		/// when the quest is unknown. Bubbles appear only when viewId is in UserUnitUIDictionary.
		/// </summary>
		private IEnumerator ChatCoroutine(string newMessage, bool isSystem, int viewId, PhotonMessageInfo mi)
		{
			yield return 0;
			messageList.Add(newMessage);
			messageObjectList.Add(PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.MakeMessageObject(newMessage, isSystem, mi));
			if(PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController != null)
				StartCoroutine(PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.ScrollbarZero());

			if (Singleton<BattleLobbyDataManager>.Instance.IsBBS(newMessage))
			{
				var url = ChatString.GetBBSUrl(newMessage);

				// A BBS message with no extractable url is shown as the raw text instead of a link
				// label.
				if (string.IsNullOrEmpty(url))
				{
					if (Singleton<BattleLobbyDataManager>.Instance.UserUnitUIDictionary.ContainsKey(viewId))
					{
						Singleton<BattleLobbyDataManager>.Instance.UserUnitUIDictionary[viewId].uiModel.GetComponent<BattleLobbyUserUnitUIController>().MakeChatUI(newMessage, mi);
					}
					yield break;
				}

				var bbsData = Singleton<BBSInstance>.Instance.GetBBSQuestData(url);
				var message = "BBSリンク＠" + ChatString.GetBBSQuestType(bbsData) + (bbsData.isFreeBattle ? string.Empty : ":") + bbsData.questName;

				if (bbsData.questName == BBSLinkQuestInfo.NotFoundName)
				{
					message = "BBSリンク＠" + BBSLinkQuestInfo.NotFoundName;
				}

				if (Singleton<BattleLobbyDataManager>.Instance.UserUnitUIDictionary.ContainsKey(viewId))
				{
					Singleton<BattleLobbyDataManager>.Instance.UserUnitUIDictionary[viewId].uiModel.GetComponent<BattleLobbyUserUnitUIController>().MakeChatUI(message, mi);
				}
			}
			else if (Singleton<BattleLobbyDataManager>.Instance.UserUnitUIDictionary.ContainsKey(viewId))
			{
				Singleton<BattleLobbyDataManager>.Instance.UserUnitUIDictionary[viewId].uiModel.GetComponent<BattleLobbyUserUnitUIController>().MakeChatUI(newMessage, mi);
			}
		}

		public void SendChangeRoomSetting()
		{
			photonView.RPC("SendChangeRoomSettingRPC", PhotonTargets.AllViaServer, new object[] { });
		}

		[PunRPC]
		private void SendChangeRoomSettingRPC(PhotonMessageInfo mi)
		{
			if (!InRoom)
				return;
			// Both the stop and the start use the method name, so a repeated RPC replaces the
			// pending notice instead of stacking a second one.
			StopCoroutine("SendChangeRoomSettingRPCCoroutine");
			StartCoroutine("SendChangeRoomSettingRPCCoroutine", mi);
		}

		/// <summary>
		/// Waits a frame and then shows the fixed room-settings-changed notice.
		/// </summary>
		private IEnumerator SendChangeRoomSettingRPCCoroutine(PhotonMessageInfo mi)
		{
			yield return 0;

			string telop = "部屋の設定が変更されました。";
			battleLobbyController.MakeTelopBase(telop, false);
		}

		/// <summary>
		/// Sends the changeUnitUniqueId field, so that field must hold the new unit's id before
		/// this is called; SendChangeAccessory and SendChangeWeapon send the same field.
		/// </summary>
		public void SendChangeUnit()
		{
			photonView.RPC("SendChangeUnitRPC", PhotonTargets.AllViaServer, new object[] { changeUnitUniqueId });
		}

		[PunRPC]
		private void SendChangeUnitRPC(long unitUniqueId, PhotonMessageInfo mi)
		{
			if (!InRoom)
				return;
			StopCoroutine("SendChangeUnitRPCCoroutine");
			var tmpCoroutine = SendChangeUnitRPCCoroutine(unitUniqueId, mi);
			StartCoroutine(tmpCoroutine);
		}

		/// <summary>
		/// Runs on all clients, including the sender, and clears waitStart on each. Only on other
		/// clients does it close a local unit detail view showing this unit: it removes
		/// BackButtonCount back-button events, re-enables the four lobby cameras, restores the
		/// in-room header, removes the loading window and destroys the detail object. It then hides
		/// the other-user detail panel if that panel shows the same unit.
		/// </summary>
		private IEnumerator SendChangeUnitRPCCoroutine(long unitUniqueId, PhotonMessageInfo mi)
		{
			yield return 0;

			PhotonSingleton<BattleLobbyManager>.Instance.waitStart = false;
			string telop = mi.sender.name + "さんのユニットが変更されました。";
			battleLobbyController.MakeTelopBase(telop, false);

			if (mi.sender.ID != PhotonNetwork.player.ID)
			{
				if (Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitDetailObj != null
					&& Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitUniqueId == unitUniqueId)
				{
					for (var i = 0; i < Singleton<UnitDetailDataV2>.Instance.BackButtonCount; ++i)
					{
						Singleton<BackButtonManager>.Instance.DeleteFirstEvent();
					}
					BackButtonOff();
					Singleton<BattleLobbyObject>.Instance.UnitCamera.enabled = true;
					Singleton<BattleLobbyObject>.Instance.UnitUICamera.enabled = true;
					Singleton<BattleLobbyObject>.Instance.HeaderCamera.enabled = true;
					Singleton<BattleLobbyObject>.Instance.OtherCamera.enabled = true;
					Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
					Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
					Destroy(Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitDetailObj);
					isUnitDetailInstance = false;
				}

				// Stops here if the lobby controller or its OtherUserDetail panel no longer
				// exists.
				if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController == null || PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail == null)
					yield break;

				if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail.activeSelf
					&& PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail.GetComponent<BattleLobbyOtherUserDetailController>().unitUniqueId == unitUniqueId)
				{
					PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail.SetActive(false);
				}
			}
		}

		public void SendChangeAccessory()
		{
			photonView.RPC("SendChangeAccessoryRPC", PhotonTargets.AllViaServer, new object[] { changeUnitUniqueId });
		}

		[PunRPC]
		private void SendChangeAccessoryRPC(long unitUniqueId, PhotonMessageInfo mi)
		{
			if (!InRoom)
				return;
			StopCoroutine("SendChangeAccessoryRPCCoroutine");
			var tmpCoroutine = SendChangeAccessoryRPCCoroutine(unitUniqueId, mi);
			StartCoroutine(tmpCoroutine);
		}

		/// <summary>
		/// Works like the unit-change coroutine, except that it clears the whole back-button list,
		/// leaves waitStart, the header and the loading window untouched, and shows the
		/// artifact-changed notice.
		/// </summary>
		private IEnumerator SendChangeAccessoryRPCCoroutine(long unitUniqueId, PhotonMessageInfo mi)
		{
			yield return 0;

			string telop = mi.sender.name + "さんのアーティファクトが変更されました。";   
			battleLobbyController.MakeTelopBase(telop, false);

			if (mi.sender.ID != PhotonNetwork.player.ID)
			{
				if (Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitDetailObj != null
					&& Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitUniqueId == unitUniqueId)
				{
					Singleton<BackButtonManager>.Instance.ButtonListClear();
					BackButtonOff();
					Singleton<BattleLobbyObject>.Instance.UnitCamera.enabled = true;
					Singleton<BattleLobbyObject>.Instance.UnitUICamera.enabled = true;
					Singleton<BattleLobbyObject>.Instance.HeaderCamera.enabled = true;
					Singleton<BattleLobbyObject>.Instance.OtherCamera.enabled = true;
					Destroy(Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitDetailObj);
					isUnitDetailInstance = false;
				}

				if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController == null || PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail == null)
					yield break;

				if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail.activeSelf
					&& PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail.GetComponent<BattleLobbyOtherUserDetailController>().unitUniqueId == unitUniqueId)
				{
					PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail.SetActive(false);
				}
			}
		}

		public void SendChangeWeapon()
		{
			photonView.RPC("SendChangeWeaponRPC", PhotonTargets.AllViaServer, new object[] { changeUnitUniqueId });
		}

		[PunRPC]
		private void SendChangeWeaponRPC(long unitUniqueId, PhotonMessageInfo mi)
		{
			if (!InRoom)
				return;
			StopCoroutine("SendChangeWeaponRPCCoroutine");
			var tmpCoroutine = SendChangeWeaponRPCCoroutine(unitUniqueId, mi);
			StartCoroutine(tmpCoroutine);
		}

		/// <summary>
		/// Follows the same steps as the accessory coroutine, with the weapon-changed notice.
		/// </summary>
		private IEnumerator SendChangeWeaponRPCCoroutine(long unitUniqueId, PhotonMessageInfo mi)
		{
			yield return 0;

			string telop = mi.sender.name + "さんの武器が変更されました。";
			
			battleLobbyController.MakeTelopBase(telop, false);

			if (mi.sender.ID != PhotonNetwork.player.ID)
			{
				if (Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitDetailObj != null
					&& Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitUniqueId == unitUniqueId)
				{
					Singleton<BackButtonManager>.Instance.ButtonListClear();
					BackButtonOff();
					Singleton<BattleLobbyObject>.Instance.UnitCamera.enabled = true;
					Singleton<BattleLobbyObject>.Instance.UnitUICamera.enabled = true;
					Singleton<BattleLobbyObject>.Instance.HeaderCamera.enabled = true;
					Singleton<BattleLobbyObject>.Instance.OtherCamera.enabled = true;
					Destroy(Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitDetailObj);
					isUnitDetailInstance = false;
				}

				if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController == null || PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail == null)
					yield break;

				if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail.activeSelf
					&& PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail.GetComponent<BattleLobbyOtherUserDetailController>().unitUniqueId == unitUniqueId)
				{
					PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherUserDetail.SetActive(false);
				}
			}
		}

		/// <summary>
		/// The RPC is sent only to the given player, unlike the other notices, which go to all
		/// clients.
		/// </summary>
		public void SendAppointmentLeader(PhotonPlayer player)
		{
			photonView.RPC("SendAppointmentLeaderRPC", player, new object[] { });
		}

		/// <summary>
		/// Runs only on the appointed player's client and, unlike the other handlers here, does not
		/// check InRoom first.
		/// </summary>
		[PunRPC]
		private void SendAppointmentLeaderRPC()
		{
			StartCoroutine(SendAppointmentLeaderRPCCroutine());
		}
	}
}
