/*
 * Saves battle progress to local storage so that an interrupted battle can be resumed later, and
 * restores it from there. StartBattle clears all three saved records and writes a fresh setup
 * record; it adds room and party details only when a Photon room is active and the quest is none
 * of the listed solo kinds. StartSoloBattle sets the solo flag and starts a coroutine. While the
 * Battle scene is active and a battle is in progress, that coroutine writes per-slot HP, death
 * flags, time and counters about once a second. The Get methods reload each record, and JoinRoom
 * rebuilds a hidden, closed room from a saved setup record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public partial class ReturnSoloBattleManager : Singleton<ReturnSoloBattleManager>
	{
		/// <summary>
		/// Storage keys for the three records: setup at battle start, the per-second snapshot, and
		/// wave-start data. RemoveReturnBattleData resets all three.
		/// </summary>
		private const string returnSoloBattleData = "ReturnSoloBattleData";

		private const string returnSoloBattleEverySecondData = "ReturnSoloBattleEverySecondData";

		private const string returnSoloBattleWaveStartData = "ReturnSoloBattleWaveStartData";

		/// <summary>
		/// Gates WaveClear. Only StartSoloBattle sets it to true, and StartBattle sets it back to
		/// false.
		/// </summary>
		private bool isSoloBattle;

		/// <summary>
		/// Cached snapshot that is updated in place and saved whole on each tick. StartSoloBattle
		/// replaces it with a new object, and SaveBattleDataEverySec recreates it if it is null.
		/// </summary>
		private ReturnSoloBattleManager.ReturnSoloBattleEverySecondData everySecData;

		private ReturnSoloBattleManager.ReturnSoloBattleWaveStartData waveStartData;

		public void StartBattle(bool isReturnBattle = false)
		{
			// Resetting first stops any running save coroutine, so a stale snapshot or wave record
			// from an earlier battle is never paired with the new setup record.
			this.RemoveReturnBattleData();
			this.isSoloBattle = false;
			ReturnSoloBattleManager.ReturnSoloBattleData battleData = this.GetInitReturnSoloBattleDataClass();
			battleData.IsReturnBattle = isReturnBattle;
			// All five conditions must hold for the record to count as multiplayer. Otherwise it
			// keeps its defaults: IsMultiQuest false, empty room strings and zero unit IDs.
			if (Singleton<GameDataManager>.Instance.GetQuestData().questType != (int)GameDataManager.QuestType.QUEST && Singleton<GameDataManager>.Instance.GetQuestData().questType != (int)GameDataManager.QuestType.BATTLESTEP && Singleton<GameDataManager>.Instance.GetQuestData().questType != (int)GameDataManager.QuestType.SOLOEXPERIENCEQUEST && Singleton<GameDataManager>.Instance.GetQuestData().eventType != (int)GameDataManager.EventType.SoloEvent && PhotonNetwork.room != null)
			{
				battleData.IsMultiQuest = true;
				LobbyString lobbyString = new LobbyString();
				battleData.RoomName = lobbyString.GetRoomName(PhotonNetwork.room.customProperties);
				battleData.RoomPassward = lobbyString.GetRoomPassward(PhotonNetwork.room.customProperties);
				battleData.LimitRank = lobbyString.GetRoomLimitRank(PhotonNetwork.room.customProperties);
				battleData.LimitRankSwitch = lobbyString.GetRoomLimitRankSwitch(PhotonNetwork.room.customProperties);
				// Both the leader ID and UnitUniqueID1 read the same player property, so they hold
				// the same unit.
				battleData.LeaderUnitUniqueID = lobbyString.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties);
				battleData.QuestCount = lobbyString.GetQuestCount(PhotonNetwork.room.customProperties);
				battleData.UnitUniqueID1 = lobbyString.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties);
				battleData.UnitUniqueID2 = lobbyString.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_A);
				battleData.UnitUniqueID3 = lobbyString.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_B);
				battleData.UnitUniqueID4 = lobbyString.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_C);
				// Counts only the other players. A room of three players stores 2.
				battleData.PlayerNum = PhotonNetwork.otherPlayers.Length;
			}
			// Written in both branches, so a non-multiplayer start still overwrites the previous
			// setup record.
			Storage.Save(battleData, returnSoloBattleData);
		}

		public void WaveClear()
		{
			// Does nothing unless StartSoloBattle ran after the last StartBattle.
			if (!this.isSoloBattle)
			{
				return;
			}
			this.SaveBattleWaveStartData();
		}

		public void BattleClear()
		{
			this.RemoveReturnBattleData();
		}

		public void StopBattle()
		{
			// Unity's string overload of StopCoroutine stops only coroutines that were started by
			// name, which StartSoloBattle does.
			base.StopCoroutine("SaveEverySecond");
		}

		public void RemoveReturnBattleData()
		{
			base.StopCoroutine("SaveEverySecond");
			ReturnSoloBattleManager.ReturnSoloBattleData battleData = this.GetInitReturnSoloBattleDataClass();
			Storage.Save(battleData, returnSoloBattleData);
			ReturnSoloBattleManager.ReturnSoloBattleWaveStartData waveData = this.GetInitWaveDataClass();
			Storage.Save(waveData, returnSoloBattleWaveStartData);
			ReturnSoloBattleManager.ReturnSoloBattleEverySecondData everySecondData = this.GetInitEveryData();
			Storage.Save(everySecondData, returnSoloBattleEverySecondData);
		}

		public bool IsReturnBattle()
		{
			// Reads from storage on every call instead of using cached fields, so the result
			// survives a scene change or restart.
			ReturnSoloBattleManager.ReturnSoloBattleData battleData = new ReturnSoloBattleManager.ReturnSoloBattleData();
			Storage.Load(battleData, returnSoloBattleData);
			return battleData.IsReturnBattle;
		}

		public ReturnSoloBattleManager.ReturnSoloBattleData GetReturnSoloBattleData()
		{
			ReturnSoloBattleManager.ReturnSoloBattleData battleData = new ReturnSoloBattleManager.ReturnSoloBattleData();
			Storage.Load(battleData, returnSoloBattleData);
			return battleData;
		}

		public void ReturnSoloBattle()
		{
			// Only switches scene. Loading the saved records is left to whoever reads them through
			// the Get methods.
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Battle);
		}

		public ReturnSoloBattleManager.ReturnSoloBattleEverySecondData GetReturnSoloBattleEverySecondData()
		{
			ReturnSoloBattleManager.ReturnSoloBattleEverySecondData everySecondData = new ReturnSoloBattleManager.ReturnSoloBattleEverySecondData();
			Storage.Load(everySecondData, returnSoloBattleEverySecondData);
			return everySecondData;
		}

		public ReturnSoloBattleManager.ReturnSoloBattleWaveStartData GetReturnSoloBattleWaveStartData()
		{
			ReturnSoloBattleManager.ReturnSoloBattleWaveStartData waveData = new ReturnSoloBattleManager.ReturnSoloBattleWaveStartData();
			Storage.Load(waveData, returnSoloBattleWaveStartData);
			return waveData;
		}

		public void StartSoloBattle()
		{
			this.isSoloBattle = true;
			// The fresh objects drop values from any earlier battle. Nothing is stored until the
			// coroutine's first save.
			this.everySecData = new ReturnSoloBattleManager.ReturnSoloBattleEverySecondData();
			this.waveStartData = new ReturnSoloBattleManager.ReturnSoloBattleWaveStartData();
			base.StartCoroutine("SaveEverySecond");
		}

		private IEnumerator SaveEverySecond()
		{
			// The coroutine ends on its own once the active scene is no longer named "Battle".
			while (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Battle")
			{
				// Polls every frame until the battle manager reports InBattle, or until the scene
				// changes.
				while (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Battle" && !PhotonSingleton<BattleManager>.Instance.InBattle)
				{
					yield return 0;
				}
				// The inner wait can end because the scene changed, so the scene is checked again
				// before saving.
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Battle")
				{
					this.SaveBattleDataEverySec();
					// One save, then a one-second wait, plus the extra frame yielded below, so
					// ticks are slightly more than a second apart.
					yield return new UnityEngine.WaitForSeconds(1f);
				}
				yield return 0;
			}
			yield break;
		}

		public void SaveSoloBattleData()
		{
			// Lets callers write a snapshot immediately instead of waiting for the next tick.
			this.SaveBattleDataEverySec();
		}

		public IEnumerator JoinRoom(ReturnSoloBattleManager.ReturnSoloBattleData data)
		{
			// Connects and then polls each frame until the client is in the lobby. This loop has
			// no time limit.
			PhotonSingleton<PhotonManager>.Instance.Connect();
			while (!PhotonNetwork.insideLobby)
			{
				yield return 0;
			}
			// The slot order matches the saved record, so slot 1 is the player's own unit.
			long[] uniqueIDs = new long[]
			{
				data.UnitUniqueID1,
				data.UnitUniqueID2,
				data.UnitUniqueID3,
				data.UnitUniqueID4
			};
			PhotonNetwork.player.SetCustomProperties(Singleton<MultiPropertyManager>.Instance.ReturnBattleSetPlayerHash(uniqueIDs), null, false);
			RoomOptions roomOptions = new RoomOptions();
			// Hidden and closed, with four seats, so lobby listings do not show the rebuilt room
			// and others cannot join it.
			roomOptions.isVisible = false;
			roomOptions.isOpen = false;
			roomOptions.maxPlayers = 4;
			roomOptions.customRoomProperties = Singleton<MultiPropertyManager>.Instance.ReturnBattleSetRoomHash(data.RoomName, data.RoomPassward, data.LimitRank, data.LimitRankSwitch, data.LeaderUnitUniqueID, data.QuestCount);
			roomOptions.customRoomPropertiesForLobby = Singleton<MultiPropertyManager>.Instance.SetRoomString();
			long currentUnixTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();
			// The room name is the user Id joined with the Unix time as text. Id 42 at time 5000
			// gives "425000".
			PhotonNetwork.CreateRoom(Singleton<UserDataController>.Instance.Id.ToString() + currentUnixTime, roomOptions, TypedLobby.Default);
			// The coroutine finishes only once the client is in a room. If creation never
			// succeeds, it keeps yielding.
			while (!PhotonNetwork.inRoom)
			{
				yield return 0;
			}
			yield break;
		}

		/// <summary>
		/// Default setup record used both for resets and as the starting point in StartBattle.
		/// </summary>
		private ReturnSoloBattleManager.ReturnSoloBattleData GetInitReturnSoloBattleDataClass()
		{
			return new ReturnSoloBattleManager.ReturnSoloBattleData
			{
				IsReturnBattle = false,
				IsMultiQuest = false,
				RoomName = string.Empty,
				RoomPassward = string.Empty,
				LimitRank = 0,
				LimitRankSwitch = false,
				LeaderUnitUniqueID = 0L,
				QuestCount = 0,
				UnitUniqueID1 = 0L,
				UnitUniqueID2 = 0L,
				UnitUniqueID3 = 0L,
				UnitUniqueID4 = 0L,
				PlayerNum = 0
			};
		}

		/// <summary>
		/// Default snapshot. IsBattleStarted stays false here, while SaveBattleDataEverySec always
		/// sets it true, so a reset record can be told apart from one written during battle.
		/// </summary>
		private ReturnSoloBattleManager.ReturnSoloBattleEverySecondData GetInitEveryData()
		{
			return new ReturnSoloBattleManager.ReturnSoloBattleEverySecondData
			{
				IsBattleStarted = false,
				Player1HP = 0,
				Player2HP = 0,
				Player3HP = 0,
				Player4HP = 0,
				ElapsedTime = 0f,
				IsPlayer1Dead = false,
				IsPlayer2Dead = false,
				IsPlayer3Dead = false,
				IsPlayer4Dead = false,
				DeathCount = 0,
				TotalDeathCount = 0,
				Player1DeathCount = 0,
				Player2DeathCount = 0,
				Player3DeathCount = 0,
				Player4DeathCount = 0,
				IsRareEnemy = false,
				TotalContinueCount = 0
			};
		}

		private void SaveBattleDataEverySec()
		{
			if (this.everySecData == null)
			{
				this.everySecData = new ReturnSoloBattleManager.ReturnSoloBattleEverySecondData();
			}
			this.everySecData.IsBattleStarted = true;
			Actor actor = null;
			// PlayerNumbers maps an actor key to a slot number. Values 1 to 3 fill the matching
			// slot, and any other value goes to slot 4. Slots absent from the map keep whatever
			// the cached snapshot last held.
			foreach (KeyValuePair<int, int> keyValuePair in PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers)
			{
				if (keyValuePair.Value == 1)
				{
					actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(keyValuePair.Key);
					if (actor != null)
					{
						// A reviving actor is saved with full HP and as not dead. Otherwise
						// RemainHP is saved and dead means not alive. Remaining HP 0 while not
						// reviving gives HP 0 and dead true.
						this.everySecData.Player1HP = (int)((!actor.isRevive) ? actor.Status.RemainHP : actor.Status.HP);
						this.everySecData.IsPlayer1Dead = ((!actor.isRevive) ? (!actor.Status.IsAlive) : false);
					}
					else
					{
						// A key with no ally actor is recorded as 0 HP and dead.
						this.everySecData.Player1HP = 0;
						this.everySecData.IsPlayer1Dead = true;
					}
				}
				else if (keyValuePair.Value == 2)
				{
					actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(keyValuePair.Key);
					if (actor != null)
					{
						this.everySecData.Player2HP = (int)((!actor.isRevive) ? actor.Status.RemainHP : actor.Status.HP);
						this.everySecData.IsPlayer2Dead = ((!actor.isRevive) ? (!actor.Status.IsAlive) : false);
					}
					else
					{
						this.everySecData.Player2HP = 0;
						this.everySecData.IsPlayer2Dead = true;
					}
				}
				else if (keyValuePair.Value == 3)
				{
					actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(keyValuePair.Key);
					if (actor != null)
					{
						this.everySecData.Player3HP = (int)((!actor.isRevive) ? actor.Status.RemainHP : actor.Status.HP);
						this.everySecData.IsPlayer3Dead = ((!actor.isRevive) ? (!actor.Status.IsAlive) : false);
					}
					else
					{
						this.everySecData.Player3HP = 0;
						this.everySecData.IsPlayer3Dead = true;
					}
				}
				else
				{
					// Catch-all slot, reached for value 4 and for any value outside 1 to 3.
					actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(keyValuePair.Key);
					if (actor != null)
					{
						this.everySecData.Player4HP = (int)((!actor.isRevive) ? actor.Status.RemainHP : actor.Status.HP);
						this.everySecData.IsPlayer4Dead = ((!actor.isRevive) ? (!actor.Status.IsAlive) : false);
					}
					else
					{
						this.everySecData.Player4HP = 0;
						this.everySecData.IsPlayer4Dead = true;
					}
				}
			}
			// Elapsed time comes from the battle UI's counter, not from a timer kept here.
			this.everySecData.ElapsedTime = Singleton<BattleUIController>.Instance.GetCountTime();
			this.everySecData.DeathCount = PhotonSingleton<BattleManager>.Instance.DeathCount;
			this.everySecData.TotalDeathCount = PhotonSingleton<BattleManager>.Instance.TotalDeathCount;
			// Death counts are read for slots 1 to 4 directly, whether or not those slots appear
			// in PlayerNumbers.
			this.everySecData.Player1DeathCount = PhotonSingleton<BattleManager>.Instance.GetUnitDeathCount(1);
			this.everySecData.Player2DeathCount = PhotonSingleton<BattleManager>.Instance.GetUnitDeathCount(2);
			this.everySecData.Player3DeathCount = PhotonSingleton<BattleManager>.Instance.GetUnitDeathCount(3);
			this.everySecData.Player4DeathCount = PhotonSingleton<BattleManager>.Instance.GetUnitDeathCount(4);
			this.everySecData.IsRareEnemy = PhotonSingleton<BattleManager>.Instance.IsRareEnemyKilled;
			this.everySecData.TotalContinueCount = PhotonSingleton<BattleManager>.Instance.TotalContinueCount;
			// Each save overwrites the whole snapshot record under a single key.
			Storage.Save(this.everySecData, returnSoloBattleEverySecondData);
		}
	}
}
