/*
 * Handles the battle lobby's room-side state: it starts a disconnect when the app is paused,
 * checks stamina against the room's quest type, publishes the player's leader and NPC units as
 * Photon custom properties, and closes the unit list view. The gimmick check walks every player in
 * the room, plus the master client's NPC slots. For each unit it rebuilds the unit with its
 * accessories and weapons, from owned data for the local player or from the player's Photon
 * properties otherwise. It then marks each quest gimmick icon whose break condition the unit's
 * traits meet and records the gimmick ids in the lobby data manager. The union invitation popup
 * and its error popup share the LobbyButtonManager isDown flag and the BackButtonManager state,
 * and release both once their close animation finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using ExitGames.Client.Photon;

namespace BattleLobby
{
	public partial class BattleLobbyManager : PhotonSingleton<BattleLobbyManager>
	{
		/// <summary>
		/// ロビー画面から他の画面へ遷移したかどうかのフラグ
		/// </summary>
		public bool IsLeave = false;

		/// <summary>
		/// 切断したかどうかのフラグ
		/// </summary>
		public bool IsDisconnect = false;

		/// <summary>
		/// ホストに強制退室されたかどうかのフラグ
		/// </summary>
		public bool IsKick = false;

		/// <summary>
		/// 最後のバトルが開始されたかどうかのフラグ
		/// </summary>
		public bool IsLastBattleStart = false;

		/// <summary>
		/// バトルロビー内で使う固有のHashTableのクラス
		/// </summary>
		private LobbyString lobbyStr;

		/// <summary>
		/// ユニットリスト写真表示中フラグ
		/// </summary>
		public bool isUnitListInstance = false;

		/// <summary>
		/// WindowUI
		/// </summary>
		private GameObject UnitListCanvas;

		/// <summary>
		/// 表示専用カメラ
		/// </summary>
		public GameObject UnitListCamera;

		/// <summary>
		/// UIカメラの背景
		/// </summary>
		private GameObject UnitListBgCanvas;

		/// <summary>
		/// ギミック解除条件を達成したときの表示の種類
		/// </summary>
		public enum CheckGimmickStatus : int
		{
			NONE,
			LOBBY,
			DETAIL
		}

		/// <summary>
		/// アプリがフォーカス（アクティブ）になったかどうかを判定する
		/// </summary>
		/// <param name="pauseStatus"><c>true</c>で一時停止に入った、<c>false</c>でアプリを開く</param>
		private void OnApplicationPause(bool pauseStatus)
		{
			// 停止画面に遷移
			if(!IsLeave
				&& !Singleton<GameSceneManager>.Instance.IsRecorded
				&& !GMSingleton<GameManager>.Instance.isRunningCharge
				&& !IsKick
				&& !IsDisconnect)
			{
				// Unity passes true when the app goes to the background. The resume call (false)
				// reaches the empty branch and does nothing. Any of the five flags above
				// suppresses the disconnect entirely, so a player who is kicked or already
				// disconnected is not disconnected again.
				if(pauseStatus)
				{
					// 最後のバトルが始まっていない場合
					if(!IsLastBattleStart)
					{
						// Every coroutine running on this component is stopped before the
						// disconnect starts, so nothing in progress in the lobby runs alongside
						// it. Because the coroutine is started by name, the target must be a
						// coroutine method on this component.
						StopAllCoroutines();
						// バトルを初めて始めるとき 途中でやめるとき
						StartCoroutine("Disconnect", false);
					}
					// 最後のバトルが始まっていた場合
					else
					{
						// Once the last battle has started, running coroutines are left alone and
						// a different disconnect coroutine is started instead.
						StartCoroutine("DisconnectCoroutine");
					}
				}
				else
				{
				}
			}
		}

		/// <summary>
		/// スタミナが足りない時 true
		/// </summary>
		/// <returns><c>true</c>, if empty was staminaed, <c>false</c> otherwise.</returns>
		public bool StaminaEmpty()
		{
			// Cost stays 0 for any quest type other than the two handled below, so in that case
			// the method returns true only if stamina is below zero.
			int cost = 0;
			switch (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties))
			{
				case GameDataManager.QuestType.MULTIQUEST:
					cost = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().stamina;
					break;
				case GameDataManager.QuestType.EVENTMULTIQUEST:
					// Event multi quests pick the data model by the room's event type: the raid
					// model, the dimension quest model for guild raids, or the generic event model
					// for any other type.
					switch (lobbyStr.GetRoomEventType (PhotonNetwork.room.customProperties)) {
					case GameDataManager.EventType.Raid:
						cost = Singleton<BattleLobbyDataManager> .Instance.GetRaidMultiQuestDataModel ().stamina;
						break;
					case GameDataManager.EventType.GuildRaid:
						cost = Singleton<BattleLobbyDataManager> .Instance.GetDimensionQuestDataModel ().stamina;
						break;
					default:
						cost = Singleton<BattleLobbyDataManager> .Instance.GetEventMultiQuestDataModel ().stamina;
						break;
					}
					break;
			}
			// The check is strictly less than: with stamina 10, a cost of 15 gives true and a cost
			// of exactly 10 gives false.
			if (Singleton<UserDataController>.Instance.Stamina < cost)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 初回のインスタンス後に行う初期化処理
		/// </summary>
		/// <param name="id">Leader Unit Id</param>
		public void InitPlayer(long id, GameDataManager.EventType eventType)
		{
			// The player name is set before the id check, so it applies even on the id 0 path.
			PhotonNetwork.playerName = Singleton<UserDataController>.Instance.UserName;
			// An id of 0 means no leader unit is given. A room that is not connected is made
			// instead, and the method returns without setting player properties or closing the
			// loading window.
			if(id == 0)
			{
				MakeNotConnectedRoom();
				return;
			}

			// 参加部屋情報を初期化
			if(eventType == GameDataManager.EventType.GuildRaid) {
				// Guild raid rooms publish the dimension-specific hash for the leader unit. Every
				// other event type publishes the select-leader hash. Both look up the unit by id
				// in the owned unit data.
				PhotonNetwork.SetPlayerCustomProperties( Singleton<MultiPropertyManager>.Instance.SetDimensionPlayerHash( Singleton<GameDataManager>.Instance.userUnitData.Data[id] ) );
			}
			else {
				PhotonNetwork.SetPlayerCustomProperties( Singleton<MultiPropertyManager>.Instance.SetSelectLeaderUnitPlayerHash( Singleton<GameDataManager>.Instance.userUnitData.Data[id] ) );
			}

			// The loading window is closed only after the properties were set, so this method
			// leaves it open on the id 0 path.
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		}

		public void UnitDataUpdateAction()
		{
			// Each UpdateUnitHash call builds on the previous hash, so every slot's change is
			// sent together. NPC slots with a unique ID of 0 are empty and are not updated.
			var hash = Singleton<MultiPropertyManager>.Instance.UpdateUnitHash( PhotonNetwork.player.customProperties, PartyType.LeaderUnit, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.LeaderUnit ) );
			if( Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_A ) != 0 )
				hash = Singleton<MultiPropertyManager>.Instance.UpdateUnitHash( hash, PartyType.NPC_A, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_A ) );
			if( Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_B ) != 0 )
				hash = Singleton<MultiPropertyManager>.Instance.UpdateUnitHash( hash, PartyType.NPC_B, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_B ) );
			if( Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_C ) != 0 )
				hash = Singleton<MultiPropertyManager>.Instance.UpdateUnitHash( hash, PartyType.NPC_C, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_C ) );

			// A single SetCustomProperties call sends the accumulated hash, so other clients
			// receive the leader and NPC changes together.
			PhotonNetwork.player.SetCustomProperties( hash );
		}

		private void UnitListBackEvent()
		{
			// Started by name, so the coroutine can be stopped with StopCoroutine using the same
			// string.
			StartCoroutine ("UnitListBackEventCoroutine");
		}

		private IEnumerator UnitListBackEventCoroutine()
		{
			//UnitCameraのオンにする
			Singleton<BattleLobbyObject>.Instance.UnitCamera.enabled = true;
			// The four lobby cameras are re-enabled, and the unit colliders are rebuilt, before
			// the list objects are torn down.
			Singleton<BattleLobbyObject>.Instance.UnitUICamera.enabled = true;
			Singleton<BattleLobbyObject>.Instance.HeaderCamera.enabled = true;
			Singleton<BattleLobbyObject>.Instance.OtherCamera.enabled = true;

			Singleton<UnitListInstanceV2>.Instance.InstanceUnitCollider();

			//Arrow表示
			Singleton<UnitListControllerV2>.Instance.gameObject.GetComponent<Animator>().SetBool("SceneAnimFlag",false);

			// The property update, the header changes and the destruction of the list objects all
			// run 0.3 seconds after the animator flag is cleared.
			yield return new WaitForSeconds(0.3f);

			// The leader slot is always refreshed, while each NPC slot is refreshed only when its
			// unique ID is nonzero.
			var hash = Singleton<MultiPropertyManager>.Instance.UpdateUnitHash( PhotonNetwork.player.customProperties, PartyType.LeaderUnit, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.LeaderUnit ) );
			if( Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_A ) != 0 )
				hash = Singleton<MultiPropertyManager>.Instance.UpdateUnitHash( PhotonNetwork.player.customProperties, PartyType.NPC_A, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_A ) );
			if( Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_B ) != 0 )
				hash = Singleton<MultiPropertyManager>.Instance.UpdateUnitHash( PhotonNetwork.player.customProperties, PartyType.NPC_B, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_B ) );
			if( Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_C ) != 0 )
				hash = Singleton<MultiPropertyManager>.Instance.UpdateUnitHash( PhotonNetwork.player.customProperties, PartyType.NPC_C, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID( PartyType.NPC_C ) );

			PhotonNetwork.player.SetCustomProperties( hash );

			// ヘッダー
			if(SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
				SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);

			// 戻るボタン
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);

			// ヘッダー
			Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);

			// The unit list canvas, its camera and its background canvas are destroyed only after
			// the header and back button are set for the in-room view. isUnitListInstance is
			// cleared last, so key input stays blocked until these objects are gone.
			Singleton<UnitListInstanceV2>.Instance.DestroyUnitCollider();
			UnityEngine.Object.Destroy (UnitListCanvas);
			UnityEngine.Object.Destroy (UnitListCamera);
			UnityEngine.Object.Destroy (UnitListBgCanvas);
			//キー操作出来るようにする
			isUnitListInstance = false;
		}


		/// <summary>
		/// ギミック解除条件を達成しているかチェック
		/// </summary>
		public void CheckGimmickBreak(List<GimmickIconController> GimmickObjs, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int QuestID = 0)
		{
            // Each check replaces the list with a new one, so the ids reflect only the current
            // room state. An id can appear more than once when several units break the same
            // gimmick.
            Singleton<BattleLobbyDataManager>.Instance.QuestBreakGimmickIdList = new List<int>();

			foreach (PhotonPlayer player in PhotonNetwork.playerList)
			{
				// Each player's own unit is checked, whether that player is local or remote.
				CommonCheckPlayerGimmickBreak (player, GimmickObjs, questType, eventType, QuestID);

				// ホストのみ
				if (player.isMasterClient) {
					// NPCの加算
					int NumNPC = 4 - PhotonNetwork.playerList.Length;
					// NPCs are read only from the master client's properties, and the NPC count is
					// 4 minus the number of players. With 2 players, i runs 0 and 1, checking
					// party slots (PartyType)1 and (PartyType)2. With 4 players, no NPC slot is
					// checked.
					for (int i = 0; i < NumNPC; i++) {
						// A slot whose NPC unique ID is 0 is empty and is skipped.
						if (lobbyStr.GetPlayerNPCUnitUniqueID (player.customProperties, (PartyType)(1 + i)) != 0) {
							CommonCheckNPCGimmickBreak (player, (PartyType)(1 + i), GimmickObjs, questType , eventType, QuestID);
						}
					}
				}
			}
		}

		public void CommonCheckPlayerGimmickBreak(PhotonPlayer player, List<GimmickIconController> GimmickObjs, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int QuestID = 0)
		{
			// Command indices are split on commas and converted to ints, while skill ranks are
			// split on ':' and kept as strings. The index and rank lists feed the rebuilt remote
			// unit.
			var disCommand = lobbyStr.GetPlayerUnitCommand (player.customProperties).Split (',');
			var command = new List<int>();
			foreach (string _dis in disCommand)
			{
				command.Add (_dis.ToInt32());
			}
			var disCommandSkillIndex = lobbyStr.GetPlayerUnitCommandIndexList (player.customProperties).Split (',');
			var commandSkillIndex = new List<int>();
			foreach (string _dis in disCommandSkillIndex)
			{
				commandSkillIndex.Add (_dis.ToInt32());
			}
			var disCommandSkillRank = lobbyStr.GetPlayerUnitCommandRanks (player.customProperties).Split (':');
			var commandSkillRank = new List<string>();
			foreach (string _dis in disCommandSkillRank)
			{
				commandSkillRank.Add (_dis);
			}

			UserUnitData unitData;
			// The slot counts are fixed at two accessories, one main weapon and two sub weapons.
			// Unfilled slots stay null and are passed on as null.
			UserAccessoryData[] accessory = new UserAccessoryData[2];
			UserWeaponData[] MainWeapon = new UserWeaponData[1];
			UserWeaponData[] SubWeapon = new UserWeaponData[2];

			// A remote player's unit is not in local data, so it is rebuilt from the values that
			// player published in its custom properties.
			if (!player.isLocal) {
				//MultiBattleで相手のUnitの取り方をしている所で使っているものは一緒
				unitData = UserUnitData.SetNotUserUnit (
					lobbyStr.GetPlayerLeaderUnit (player.customProperties),
					lobbyStr.GetPlayerUnitLevel (player.customProperties),
					lobbyStr.GetPlayerUnitLimitOverNum(player.customProperties),
					lobbyStr.GetPlayerUnitExp(player.customProperties),
					commandSkillIndex,
					commandSkillRank,
					lobbyStr.GetPlayerUnitExpLightLv(player.customProperties),
					lobbyStr.GetPlayerUnitAwakening(player.customProperties),
					0
				);


				// An accessory is built only when its unique ID in the properties is nonzero;
				// otherwise the slot stays null.
				if (lobbyStr.GetPlayerAcceUniqueID (player.customProperties) != 0) {
					accessory [0] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory (
						lobbyStr.GetPlayerAcceID (player.customProperties),
						lobbyStr.GetPlayerAcceRank (player.customProperties)
					);
				}

				if (lobbyStr.GetPlayerAcceUniqueID_2 (player.customProperties) != 0) {
					accessory [1] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory (
						lobbyStr.GetPlayerAcceID_2 (player.customProperties),
						lobbyStr.GetPlayerAcceRank_2 (player.customProperties)
					);
				}

				// The weapon ID, level and awakening strings are each split on commas and read at
				// the same index, so all three must hold the same number of entries. An ID of 0
				// leaves the slot null, and entries past the array length are skipped. For
				// example, with IDs "7,9" only index 0 fills the single main weapon slot.
				for (int i = 0; i < lobbyStr.GetPlayerUnitMainWeaponID (player.customProperties).Split (',').Length; i++) {
					if (lobbyStr.GetPlayerUnitMainWeaponID (player.customProperties).Split (',') [i].ToInt32 () != 0 && i < MainWeapon.Length) {
						MainWeapon [i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData (
							lobbyStr.GetPlayerUnitMainWeaponID (player.customProperties).Split (',') [i].ToInt32 (),
							lobbyStr.GetPlayerUnitMainWeaponLevel (player.customProperties).Split (',') [i].ToInt32 (),
							lobbyStr.GetPlayerUnitMainWeaponAwakening (player.customProperties).Split (',') [i].ToInt32 ()
						);
					}
				}
				for (int i = 0; i < lobbyStr.GetPlayerUnitSubWeaponID (player.customProperties).Split (',').Length; i++) {
					if (lobbyStr.GetPlayerUnitSubWeaponID (player.customProperties).Split (',') [i].ToInt32 () != 0 && i < SubWeapon.Length) {
						SubWeapon [i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData (
							lobbyStr.GetPlayerUnitSubWeaponID (player.customProperties).Split (',') [i].ToInt32 (),
							lobbyStr.GetPlayerUnitSubWeaponLevel (player.customProperties).Split (',') [i].ToInt32 (),
							lobbyStr.GetPlayerUnitSubWeaponAwakening (player.customProperties).Split (',') [i].ToInt32 ()
						);
					}
				}
			} else {
				// The local player's unit is read from owned data by the unique ID the player
				// published. An accessory or weapon is taken only when its id is set and present
				// in the owned data; otherwise the slot stays null.
				unitData = Singleton<GameDataManager>.Instance.userUnitData.Data [lobbyStr.GetPlayerUnitUniqueID (player.customProperties)];
				if (unitData.accessories_id != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey (unitData.accessories_id)) {
					accessory [0] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [unitData.accessories_id];
				}
				if (unitData.accessories_id_2 != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey (unitData.accessories_id_2)) {
					accessory [1] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [unitData.accessories_id_2];
				}
				for (int i = 0; i < unitData.main_weapon_ids.Length; i++) {
					if (unitData.main_weapon_ids [i] > 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey (unitData.main_weapon_ids [i])) {
						MainWeapon [i] = Singleton<GameDataManager>.Instance.userWeaponData.Data [unitData.main_weapon_ids [i]];
					}
				}
				for (int i = 0; i < unitData.sub_weapon_ids.Length; i++) {
					if (unitData.sub_weapon_ids [i] > 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey (unitData.sub_weapon_ids [i])) {
						SubWeapon [i] = Singleton<GameDataManager>.Instance.userWeaponData.Data [unitData.sub_weapon_ids [i]];
					}
				}
			}

			// Both branches end with the same five equipment slots, which are passed together with
			// the unit to the shared trait check.
			GetGimmickBreak (unitData, accessory, MainWeapon, SubWeapon, GimmickObjs, questType, eventType, QuestID);
		}

		public void CommonCheckNPCGimmickBreak(PhotonPlayer player, PartyType type, List<GimmickIconController> GimmickObjs, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int QuestID = 0)
		{
			// This follows the same steps as the player check, but every property is read for the
			// given NPC party slot from the master client's properties.
			var disCommand = lobbyStr.GetPlayerNPCUnitCommand (player.customProperties, type).Split (',');
			var command = new List<int>();
			foreach (string _dis in disCommand)
			{
				command.Add (_dis.ToInt32());
			}
			var disCommandSkillIndex = lobbyStr.GetPlayerNPCCommandIndexList (player.customProperties, type).Split (',');
			var commandSkillIndex = new List<int>();
			foreach (string _dis in disCommandSkillIndex)
			{
				commandSkillIndex.Add (_dis.ToInt32());
			}
			var disCommandSkillRank = lobbyStr.GetPlayerNPCCommandRanks (player.customProperties, type).Split (':');
			var commandSkillRank = new List<string>();
			foreach (string _dis in disCommandSkillRank)
			{
				commandSkillRank.Add (_dis);
			}

			UserUnitData unitData;
			UserAccessoryData[] accessory = new UserAccessoryData[2];
			UserWeaponData[] MainWeapon = new UserWeaponData[1];
			UserWeaponData[] SubWeapon = new UserWeaponData[2];

			if (!player.isLocal) {
				//MultiBattleで相手のUnitの取り方をしている所で使っているものは一緒
				unitData = UserUnitData.SetNotUserUnit (
					lobbyStr.GetPlayerNPCUnitID (player.customProperties, type),
					lobbyStr.GetPlayerNPCUnitLevel (player.customProperties, type),
					lobbyStr.GetPlayerNPCUnitLimitOverNum(player.customProperties, type),
					lobbyStr.GetPlayerNPCUnitExp(player.customProperties, type),
					commandSkillIndex,
					commandSkillRank,
					lobbyStr.GetPlayerNPCExpLightLv(player.customProperties, type),
					lobbyStr.GetPlayerNPCAwakening(player.customProperties, type),
					0
				);


				if (lobbyStr.GetPlayerNPCAcceUniqueID (player.customProperties, type) != 0) {
					accessory [0] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory (
						lobbyStr.GetPlayerNPCAcceID (player.customProperties, type),
						lobbyStr.GetPlayerNPCAcceRank (player.customProperties, type)
					);
				}

				if (lobbyStr.GetPlayerNPCAcceUniqueID_2 (player.customProperties, type) != 0) {
					accessory [1] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory (
						lobbyStr.GetPlayerNPCAcceID_2 (player.customProperties, type),
						lobbyStr.GetPlayerNPCAcceRank_2 (player.customProperties, type)
					);
				}

				for (int i = 0; i < lobbyStr.GetPlayerNPCMainWeaponID (player.customProperties, type).Split (',').Length; i++) {
					if (lobbyStr.GetPlayerNPCMainWeaponID (player.customProperties, type).Split (',') [i].ToInt32 () != 0 && i < MainWeapon.Length) {
						MainWeapon [i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData (
							lobbyStr.GetPlayerNPCMainWeaponID (player.customProperties, type).Split (',') [i].ToInt32 (),
							lobbyStr.GetPlayerNPCMainWeaponLevel (player.customProperties, type).Split (',') [i].ToInt32 (),
							lobbyStr.GetPlayerNPCMainWeaponAwakening (player.customProperties, type).Split (',') [i].ToInt32 ()
						);
					}
				}
				for (int i = 0; i < lobbyStr.GetPlayerNPCSubWeaponID (player.customProperties, type).Split (',').Length; i++) {
					if (lobbyStr.GetPlayerNPCSubWeaponID (player.customProperties, type).Split (',') [i].ToInt32 () != 0 && i < SubWeapon.Length) {
						SubWeapon [i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData (
							lobbyStr.GetPlayerNPCSubWeaponID (player.customProperties, type).Split (',') [i].ToInt32 (),
							lobbyStr.GetPlayerNPCSubWeaponLevel (player.customProperties, type).Split (',') [i].ToInt32 (),
							lobbyStr.GetPlayerNPCSubWeaponAwakening (player.customProperties, type).Split (',') [i].ToInt32 ()
						);
					}
				}
			} else {
				// For the local master client, the NPC comes from owned units, using the unique ID
				// that the lobby data manager stores for that party slot, not from the published
				// properties.
				unitData = Singleton<GameDataManager>.Instance.userUnitData.Data [Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID (type)];
				if (unitData.accessories_id != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey (unitData.accessories_id)) {
					accessory [0] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [unitData.accessories_id];
				}
				if (unitData.accessories_id_2 != 0 && Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey (unitData.accessories_id_2)) {
					accessory [1] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [unitData.accessories_id_2];
				}
				for (int i = 0; i < unitData.main_weapon_ids.Length; i++) {
					if (unitData.main_weapon_ids [i] > 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey (unitData.main_weapon_ids [i])) {
						MainWeapon [i] = Singleton<GameDataManager>.Instance.userWeaponData.Data [unitData.main_weapon_ids [i]];
					}
				}
				for (int i = 0; i < unitData.sub_weapon_ids.Length; i++) {
					if (unitData.sub_weapon_ids [i] > 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey (unitData.sub_weapon_ids [i])) {
						SubWeapon [i] = Singleton<GameDataManager>.Instance.userWeaponData.Data [unitData.sub_weapon_ids [i]];
					}
				}
			}

			GetGimmickBreak (unitData, accessory, MainWeapon, SubWeapon, GimmickObjs, questType, eventType, QuestID);
		}


		public void GetGimmickBreak(UserUnitData unitData, UserAccessoryData[] accessoryData, UserWeaponData[] mainWeaponData, UserWeaponData[] subWeaponData, List<GimmickIconController> GimmickObjs, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int QuestID = 0)
		{
			// Traits are grouped by the key compared with gimmick_category_id, then by the key
			// compared with gimmick_value1. Each entry holds the enchant data whose enchant_value3
			// serves as the break level.
			var traits = ComboExtensions.GetGimmickBreakTraits (unitData, accessoryData, mainWeaponData, subWeaponData);
			CheckGimmickBreakProcess (traits, GimmickObjs, questType, eventType, QuestID);
		}

		/// <summary>
		/// Each trait is tested against every gimmick of the quest. A gimmick breaks when its
		/// category and value1 match the trait's two keys and the enchant's enchant_value3 is at
		/// least the gimmick's level.
		/// </summary>
		public void CheckGimmickBreakProcess(Dictionary<int, Dictionary<int, EnchantMasterDataModel>> traits, List<GimmickIconController> GimmickObjs, GameDataManager.QuestType questType, GameDataManager.EventType eventType, int QuestID = 0)
		{
			foreach (KeyValuePair<int, Dictionary<int,EnchantMasterDataModel>> kvp in traits)
			{
				foreach(KeyValuePair<int, EnchantMasterDataModel> i in kvp.Value)
				{
					// roopCount is the gimmick's position in the quest's gimmick list, so
					// GimmickObjs must hold the icons in that same order. It advances on both
					// branches.
					int roopCount = 0;
					foreach(QuestGimmickClass p in Singleton<BattleLobbyDataManager>.Instance.GetGimmickData(questType, eventType, QuestID))
					{
						// For example, a gimmick of level 3 that matches on category and value1
						// breaks with an enchant_value3 of 3 or 4, but not with 2.
						if(CacheManager.GimmickMasterData[p.id.ToString()].gimmick_category_id != kvp.Key ||
							CacheManager.GimmickMasterData[p.id.ToString()].gimmick_value1 != i.Key ||
							i.Value.enchant_value3 < p.level)
						{
							roopCount += 1;
						}
						else
						{
							// The same icon can be broken again, and its id added again, when
							// another trait or another unit also matches.
							GimmickObjs[roopCount].GimmickBreak ();
							Singleton<BattleLobbyDataManager> .Instance.QuestBreakGimmickIdList .Add (p.id);
							roopCount += 1;
						}
					}
				}
			}
		}


		// ギルド勧誘機能
		/// <summary>
		/// ギルド勧誘表示
		/// </summary>
		/// <returns>The popup with two button.</returns>
		public GameObject MakeGuildSolicitation()
		{
			// No popup is made and null is returned when CheckPlayerReady is true, so callers must
			// handle a null result.
			if (lobbyStr.CheckPlayerReady ())	return null;

			var pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid02, Singleton<GameUIManager>.Instance.Canvas.transform);
			var com = pop.GetComponent<PopupObjects>();
			// The title combines the guild exchange name from the server config with a fixed
			// confirmation suffix.
			com.titleText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "勧誘確認";
			com.detailText.text =  "ルーム内のログに\nユニオンへの勧誘リンクを送信します ";
			// Clicks are ignored while another lobby button holds isDown, while more than one
			// touch is active, or while Escape is held. The subscription ends when the popup
			// component or this manager is destroyed, and AddTo ties it to the popup's lifetime.
			com.positiveBtn.OnClickAsObservable().TakeUntilDestroy(com).TakeUntilDestroy(this)
				.Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					// isDown is set at once, so no other filtered lobby button reacts while this
					// popup closes.
					Singleton<LobbyButtonManager>.Instance.isDown = true;

					// The last registered back event is removed, and the back button stays
					// disabled until the close animation ends.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(false);

					// The guild checks run only after the close animation sets PopupFlag to false,
					// so they use the guild data current at that moment. Missing guild data or a
					// guild id of 0 shows the left-union error. A member role of 0 shows the
					// permission notice. Otherwise the invitation is sent.
					com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, new UnityEngine.Events.UnityAction(() => {
						// ユニオンに参加していない
						if( Singleton<GameDataManager>.Instance.userGuildData.Data == null || ( Singleton<GameDataManager>.Instance.userGuildData.Data != null && Singleton<GameDataManager>.Instance.userGuildData.Data.id == 0 ) ) {
							// ポップアップオンリー
							MakeGuildErrorPopup( "エラー", "ユニオンから脱退させられているため、\nルーム内のログにユニオンへの勧誘を\n送信できませんでした。", null );
						}
						// 勧誘する権限がない
						else if( Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role == 0 ) {
							// ポップアップオンリー
							MakeGuildErrorPopup( "確認", "ユニオンへの勧誘は、\nユニオンマスターまたは、サブマスターのみ\n行うことができます。", null );
						}
						else {
							// The invitation is posted as a chat message of the form
							// union@uId=<user id>&gId=<guild id>, passing true and this manager's
							// view id.
							SendChat( 
								"union@uId=" + Singleton<GameDataManager>.Instance.userData.Id.ToString() 
								+ "&gId=" + Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString(), true,
								photonView.viewID);
						}


						// The back button and isDown are restored on every outcome, including both
						// error popups, and then the popup is destroyed.
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						GameObject.Destroy(pop);
					} ) );
				} ).AddTo(pop);

			// The cancel button uses the same filters and locking, but it only closes the popup.
			com.negativeBtn.OnClickAsObservable().TakeUntilDestroy(com).TakeUntilDestroy(this)
				.Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					Singleton<LobbyButtonManager>.Instance.isDown = true;

					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(false);

					com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, new UnityEngine.Events.UnityAction(() => {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						GameObject.Destroy(pop);
					} ) );
				} ).AddTo(pop);

			//Androidの戻るボタンの登録//
			Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
				// The back handler registered here closes the popup like cancel, locking input and
				// the back button until the close animation ends.
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);

				com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, new UnityEngine.Events.UnityAction(() => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<LobbyButtonManager>.Instance.isDown = false;
					GameObject.Destroy(pop);
				} ) );
			}, ()=>{});

			return pop;
		}

		/// <summary>
		/// ギルド勧誘用のエラーポップアップを作る
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="detail">Detail.</param>
		public void MakeGuildErrorPopup( string title, string detail, Action action )
		{
			// The error popup uses the single-button layout. First() lets only the first click
			// through, and no isDown filter is applied.
			var pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid01, Singleton<GameUIManager>.Instance.Canvas.transform);
			var com = pop.GetComponent<PopupObjects>();
			com.titleText.text = title;
			com.detailText.text =  detail;
			com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this)
				.Subscribe(_ => {
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, new UnityEngine.Events.UnityAction(() => {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						// action is optional. When given, it runs after the close animation and
						// before the popup is destroyed.
						if( action != null )
							action();
						GameObject.Destroy(pop);
					} ));
				}).AddTo(pop);

			//Androidの戻るボタンの登録//
			Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
				// Pressing the back button closes the error popup the same way as OK, including
				// running the action.
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);

				com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, new UnityEngine.Events.UnityAction(() => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<LobbyButtonManager>.Instance.isDown = false;
					if( action != null )
						action();
					GameObject.Destroy(pop);
				} ) );
			}, SE_NAME.OK_SMALL, null);
		}
	}
}
