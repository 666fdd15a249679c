/*
 * Reacts to the Photon callbacks of the battle lobby, which Photon delivers by method name to this
 * MonoBehaviour, and keeps the shared BattleLobbyManager and BattleLobbyDataManager singletons in
 * step with room membership, master-client switches and custom property changes. Most handlers
 * first return when the lobby was entered from game chat, then update the UI, the NPC units and
 * the change flags. MasterClientSaveHash is how the master copies its own player data into room
 * properties, which in turn raises the room-property handler on the clients in the room. After a
 * lost connection, OnConnectionFail sets IsDisconnect, OnJoinedLobby later starts WaitJoinRoom to
 * look for the previous room, and OnJoinedRoom reinitialises the lobby only while that flag is
 * set.
 */
namespace BattleLobby{
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class BattleLobbyPhotonManager : MonoBehaviour
{
    /// <summary>
    /// Set by OnReceivedRoomListUpdate and polled by WaitJoinRoom. Nothing in this class clears it,
    /// so once a list has arrived, later waits pass at once.
    /// </summary>
    private bool IsReceivedRoomListUpdate;

    /// <summary>
    /// Supplies the property key strings and the typed readers for room and player hashtables used
    /// throughout this class.
    /// </summary>
    LobbyString lobbyStr = new LobbyString();

	//マスタークライアントが切り替わった時
	private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		//待機時間サーバ管理を止める
		Singleton<MultiPropertyManager>.Instance.StopUpdateCroutine();

		//ゲームチャットから入室した時は処理を止める
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			// StopUpdateCroutine above has already run, so a chat join still halts the wait-time
			// coroutine, but none of the lobby updates below happen.
			return;
		}

		// The loading window is closed before the leave/room check, so it goes away even when the
		// rest of the handler is skipped.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		//オブジェクト全員がいなくなったらここのメソッド入らない
		if (PhotonSingleton<BattleLobbyManager>.Instance.IsLeave || !(PhotonSingleton<BattleLobbyManager>.Instance.InRoom))
		{
			return;
		}

		//戦闘チャットから入室した時は新リーダーに戦闘に入りたい要求を送る
		if (PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType == SendInfomationType.AppointmentLeader)
		{
			// While the pending information type is AppointmentLeader, the request is addressed to
			// the new master client passed into this callback.
			PhotonSingleton<BattleLobbyManager>.Instance.SendInfomation(newMasterClient);
		}

		// Only the client that has just become master takes over the host steps: its ready state,
		// room properties from its own data, NPC spawning for the current player count, and
		// cancelling any game-start coroutine.
		if (PhotonNetwork.isMasterClient)
		{
			//クエスト開始ボタン制御
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetPlayerReady();
			// Rewrites the room's leader fields with this client's job, unit and name, because the
			// room properties still hold what the previous master wrote.
			MasterClientSaveHash();
			PhotonSingleton<BattleLobbyManager>.Instance.SpawnNPCUnit(PhotonNetwork.room.playerCount);
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.LeaderBtnInit();
			PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit = false;
			PhotonSingleton<BattleLobbyManager>.Instance.IsReady = false;

			//クエストの開始コルーチンを止める
			PhotonSingleton<BattleLobbyManager>.Instance.StopGameStart(false);

			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.LeaderBtnInit();
		}
		else
		{
			// Clients that did not become master switch to the non-leader button set.
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherPlayerBtnInit();
		}

		//リーダー交代したらリーダーアイコンを非表示にする
		PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<Actor>().UpdateUI(0);

		//リーダーユニットから敵へのゲージ表示を更新
		PhotonSingleton<BattleLobbyManager>.Instance.isPlayerPropertiesChanged = true;
		// The flag is set before ChangeUpdateAllUserUnitUI, so the refresh of every user unit UI
		// runs with the change already recorded.
		Singleton<BattleLobbyDataManager>.Instance.ChangeUpdateAllUserUnitUI();
	}

	//入室者が加わった時
	private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{

		//待機時間サーバ管理を止める
		Singleton<MultiPropertyManager>.Instance.StopUpdateCroutine();

		//ゲームチャットから入室した時は処理を止める
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}

		// The join sound plays before the leave/room check, so it is heard even when the rest of
		// the handler is skipped.
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiMemberIn);

		//オブジェクト全員がいなくなったらここのメソッド入らない
		if (PhotonSingleton<BattleLobbyManager>.Instance.IsLeave || !(PhotonSingleton<BattleLobbyManager>.Instance.InRoom))
		{
			return;
		}

		// Only the master restarts the wait-time coroutine that was stopped at the top of this
		// handler.
		if (PhotonNetwork.isMasterClient)
		{
			//待機時間サーバ管理を開始する
			Singleton<MultiPropertyManager>.Instance.StartUpdateCroutine();
		}

		//テロップ制御
		if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController != null)
		{
			string message = newPlayer.name + "が入室しました。";
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.MakeTelopBase(message, false);
			// heartController can be absent even when the controller exists, hence the separate
			// null check.
			if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.heartController != null)
			{
				PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.heartController.HeartUpdate();
			}
		}

		//名前登録
		if (!Singleton<BattleLobbyDataManager>.Instance.UserPhotonPlayerDic.ContainsKey(Convert.ToInt32(newPlayer.customProperties[this.lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)])))
		{
			// The key is the ID player property passed through Convert.ToInt32, which turns a
			// missing (null) value into 0. Because of the ContainsKey guard, a repeated ID keeps
			// its first PhotonPlayer instead of making Add throw.
			Singleton<BattleLobbyDataManager>.Instance.UserPhotonPlayerDic.Add(Convert.ToInt32(newPlayer.customProperties[this.lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)]), newPlayer);
		}

		if (PhotonNetwork.isMasterClient)
		{
			MasterClientSaveHash();

			// RemoveNPCUnit receives a player count that already includes the newcomer.
			PhotonSingleton<BattleLobbyManager>.Instance.RemoveNPCUnit(PhotonNetwork.room.playerCount);
		}

		// Both property kinds are flagged, since a join changes the room's member data as well as
		// the set of players.
		PhotonSingleton<BattleLobbyManager>.Instance.isRoomPropertiesChanged = true;
		PhotonSingleton<BattleLobbyManager>.Instance.isPlayerPropertiesChanged = true;
		Singleton<BattleLobbyDataManager>.Instance.ChangeUpdateAllUserUnitUI();
	}

	//退出者が出た時
	private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		//待機時間サーバ管理を止める
		Singleton<MultiPropertyManager>.Instance.StopUpdateCroutine();

		//ゲームチャットから入室した時は処理を止める
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}

		// The leave sound also plays before the leave/room check.
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiMemberOut);

		//オブジェクト全員がいなくなったらここのメソッド入らない
		if (PhotonSingleton<BattleLobbyManager>.Instance.IsLeave || !(PhotonSingleton<BattleLobbyManager>.Instance.InRoom))
		{
			return;
		}

		if (PhotonNetwork.isMasterClient)
		{
			//待機時間サーバ管理を開始する
			Singleton<MultiPropertyManager>.Instance.StartUpdateCroutine();
		}

		//テロップ制御
		if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController != null)
		{
			string message = otherPlayer.name + "が退出しました。";
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.MakeTelopBase(message, false);
			if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.heartController != null)
			{
                PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.heartController.HeartUpdate();
			}
		}

		//名前削除
		if (Singleton<BattleLobbyDataManager>.Instance.UserPhotonPlayerDic.ContainsKey(Convert.ToInt32(otherPlayer.customProperties[this.lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)])))
		{
			// Removal derives the int key the same way as the join handler, so an entry stored
			// under 0 for a player without an ID is removed the same way.
			Singleton<BattleLobbyDataManager>.Instance.UserPhotonPlayerDic.Remove(Convert.ToInt32(otherPlayer.customProperties[this.lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)]));
		}

		//フォロワー削除
		Singleton<BattleLobbyDataManager>.Instance.DestroyUserUnitUIApplicationQuest(otherPlayer.ID);

		//リーダーユニットから敵へのゲージ表示を更新
		PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<Actor>().UpdateUI(0);

		if (PhotonNetwork.isMasterClient)
		{
			// The master flags unit movement, republishes its room data and passes AddMoveNPCUnit
			// a player count that no longer includes the leaver. DestroyPlayerObjects then
			// follows, because OnJoinedLobby turns off autoCleanUpPlayerObjects, so Photon does
			// not remove a leaver's networked objects by itself.
			PhotonSingleton<BattleLobbyManager>.Instance.isMovePlayer = true;
			MasterClientSaveHash();

			PhotonSingleton<BattleLobbyManager>.Instance.AddMoveNPCUnit(PhotonNetwork.room.playerCount);

			//退出者のPlayer Objectを削除
			PhotonNetwork.DestroyPlayerObjects(otherPlayer);
		}
		else
		{
			// A non-master whose own ready property is the string "1" moves its unit to the
			// position for its player number, recomputed after the departure. Clients that are not
			// ready leave their unit where it is.
			if (this.lobbyStr.GetPlayerReady(PhotonNetwork.player.customProperties) == "1")
			{
				StartCoroutine(PhotonSingleton<BattleLobbyManager>.Instance.MoveUnitPosition(Singleton<BattleLobbyDataManager>.Instance.GetMyPlayerNum(PhotonNetwork.player.ID), PhotonSingleton<BattleLobbyManager>.Instance.MyUnit));
			}
		}

		// As in the join handler, both change flags are raised before the unit UI refresh.
		PhotonSingleton<BattleLobbyManager>.Instance.isRoomPropertiesChanged = true;
		PhotonSingleton<BattleLobbyManager>.Instance.isPlayerPropertiesChanged = true;
		Singleton<BattleLobbyDataManager>.Instance.ChangeUpdateAllUserUnitUI();
	}

	//roomPropertiesが変更された時
	private void OnPhotonCustomRoomPropertiesChanged()
	{
		//初めからゲームチャットに行った時は処理を止める
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}

		//準備が整った時点でクエスト変更したら人を送る
		if (PhotonNetwork.isMasterClient || !(PhotonSingleton<BattleLobbyManager>.Instance.InRoom))
		{
			// The ChangeQuest request is sent by the master, or by a client whose InRoom flag is
			// false. Every other client skips it.
			if (PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType == SendInfomationType.ChangeQuest)
			{
				PhotonSingleton<BattleLobbyManager>.Instance.SendInfomation(null);
			}
		}

		//ロビー情報に送ったことを伝える
		if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController != null)
		{
			// User, room and quest info are redrawn on each room-property change, but only while
			// the lobby controller exists.
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetUserInfo();
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetRoomInfo();
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetQuestInfo();
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.CheckCollectionQuest();

			//ギミックアイコンを設定する
			if (PhotonNetwork.inRoom && PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)) && PhotonNetwork.room.customProperties.ContainsKey(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)))
			{
				// Gimmick icons are only computed once both QUEST_TYPE and EVENT_TYPE keys exist,
				// since their readers feed CheckGimmickBreak. checkGimmickStatus is set to LOBBY
				// just before that call.
				PhotonSingleton<BattleLobbyManager>.Instance.checkGimmickStatus = BattleLobbyManager.CheckGimmickStatus.LOBBY;
				PhotonSingleton<BattleLobbyManager>.Instance.CheckGimmickBreak(PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetGimmickIcon(), this.lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties), this.lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties));

				if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.heartController != null)
				{
					PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.heartController.HeartUpdate();
				}
			}

			if (PhotonNetwork.isMasterClient)
			{
				// On the master only, the NPC button in the user info is disabled for GuildRaid
				// rooms and enabled for any other event type.
				if (this.lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid)
				{
					PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetUserInfoNpcButtonInteractable(false);
				}
				else
				{
					PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetUserInfoNpcButtonInteractable(true);
				}
			}
		}

		//ギルドレイドで参加条件を満たしていない時はプレイヤーのギルドレイドステータスを不参加にする
		//ギルドレイド以外で不参加の時
		if (PhotonNetwork.inRoom && PhotonNetwork.room != null && PhotonNetwork.player != null && PhotonNetwork.room.customProperties.ContainsKey(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)) && PhotonNetwork.room.customProperties.ContainsKey(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)))
		{
			// The join flag is corrected in both directions. In a GuildRaid room where
			// RequiredConditions returns non-empty text (an unmet condition, per the comment
			// above), a true flag is cleared. A false flag is restored when that text is empty, or
			// when the room is not a GuildRaid. For example, a player at false who is in a normal
			// quest room is set back to true. Each branch writes only when the flag would change,
			// so the property events this causes do not keep rewriting it.
			if (this.lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid && Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(this.lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties), this.lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties)) != string.Empty && this.lobbyStr.GetPlayerGuildRaidJoin(PhotonNetwork.player.customProperties))
			{
				// The player's own customProperties table is edited and passed back whole to
				// SetCustomProperties to publish the change.
				var PlayerCustomProperties = PhotonNetwork.player.customProperties;
				PlayerCustomProperties[this.lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.GUILD_RAID_JOIN)] = false;
				PhotonNetwork.player.SetCustomProperties(PlayerCustomProperties);
			}
			else if (this.lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid && Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(this.lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties), this.lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties)) == string.Empty && this.lobbyStr.GetPlayerGuildRaidJoin(PhotonNetwork.player.customProperties) == false || this.lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) != GameDataManager.EventType.GuildRaid && this.lobbyStr.GetPlayerGuildRaidJoin(PhotonNetwork.player.customProperties) == false)
			{
				var PlayerCustomProperties = PhotonNetwork.player.customProperties;
				PlayerCustomProperties[this.lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.GUILD_RAID_JOIN)] = true;
				PhotonNetwork.player.SetCustomProperties(PlayerCustomProperties);
			}
		}

		// Only the room flag is raised here; player-property changes raise their own flag in the
		// next handler.
		PhotonSingleton<BattleLobbyManager>.Instance.isRoomPropertiesChanged = true;
		Singleton<BattleLobbyDataManager>.Instance.ChangeUpdateAllUserUnitUI();
	}

	//PlayerPropertiesが変更された時
	private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		//ゲームチャットに行く時に停止する
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}

		//入室していない時は処理を止める
		if (!(PhotonSingleton<BattleLobbyManager>.Instance.InRoom))
		{
			return;
		}

		// Any player-property change seen by the master republishes room properties through
		// MasterClientSaveHash, which then raises the room-property handler.
		if (PhotonNetwork.isMasterClient)
		{
			//入室者のマスターにRoomProertiesの変更を反映
			MasterClientSaveHash();
		}

		//PlayerPropertiesに変更がかかったキャラの情報を取得
		PhotonPlayer changePlayer = playerAndUpdatedProps[0] as PhotonPlayer;

		//自分の装備変更を送る
		if (changePlayer.ID == PhotonNetwork.player.ID)
		{
			// Index 0 of the callback argument is the changed player. Only when that player is
			// this client are pending ChangeUnit or ChangeAccessory requests sent and this
			// client's leader icon refreshed.
			if (PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType == SendInfomationType.ChangeUnit || PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType == SendInfomationType.ChangeAccessory)
			{
				PhotonSingleton<BattleLobbyManager>.Instance.SendInfomation(null);
			}

			//リーダーユニットのアイコンを更新
			if (PhotonSingleton<BattleLobbyManager>.Instance.MyUnit != null)
			{
				PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<Actor>().UpdateUI(0);
			}
		}

		//ロビー情報をセットする
		if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController != null)
		{
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetUserInfo();
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.CheckCollectionQuest();

			//ギミックアイコンを設定する
			if (PhotonNetwork.inRoom && PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)) && PhotonNetwork.room.customProperties.ContainsKey(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)))
			{
				PhotonSingleton<BattleLobbyManager>.Instance.checkGimmickStatus = BattleLobbyManager.CheckGimmickStatus.LOBBY;
				// Same gimmick check as in the room-property handler, without the heart refresh.
				PhotonSingleton<BattleLobbyManager>.Instance.CheckGimmickBreak(PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetGimmickIcon(), this.lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties), this.lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties));
			}
		}

		//ユーザー情報に変更が来たら現在装備しているユニットを保存してユニットを更新する
		if (PhotonNetwork.inRoom && PhotonNetwork.room != null && PhotonNetwork.player != null && PhotonNetwork.player.customProperties.ContainsKey(this.lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID)))
		{
			// storageLeaderUnit is set to this client's own UNIT_UNIQUE_ID whichever player
			// changed. WaitJoinRoom later passes it to InitPlayer when rejoining.
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.storageLeaderUnit = this.lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties);
		}

		PhotonSingleton<BattleLobbyManager>.Instance.isPlayerPropertiesChanged = true;
		Singleton<BattleLobbyDataManager>.Instance.ChangeUpdateAllUserUnitUI();
	}
	
	//マスタークライアントに自分のデータを保存
	public void MasterClientSaveHash()
	{
		// A fresh Hashtable holds only the keys written here. Photon's SetCustomProperties merges
		// them into the room's existing properties, so other room keys keep their values.
		var roomCustomProperties = new ExitGames.Client.Photon.Hashtable();
		roomCustomProperties.Add(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOB), this.lobbyStr.GetPlayerJob(PhotonNetwork.player.customProperties));
		// LEADER_UNIT is stored as an int cast of the player's leader unit value.
		roomCustomProperties.Add(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT), (int)this.lobbyStr.GetPlayerLeaderUnit(PhotonNetwork.player.customProperties));
		roomCustomProperties.Add(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME), PhotonNetwork.player.name);
		roomCustomProperties.Add(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME), Singleton<GameDataManager>.Instance.userMultiFeverTimeNum);

		//覚醒時取るプレイヤーIDのリストを作る
		List<int> playerIDList = Singleton<BattleLobbyDataManager>.Instance.AddPlayerID();

		//味方＋NPCのメインリーダーのジョブIDを「，」でつなげたやつおくる
		string jobs = string.Empty;
		// JOBS is a comma-joined list of job_id values, looked up in CacheManager.UnitMasterData
		// from each listed player's leader unit. For example, three players whose leader units
		// have job ids 2, 7 and 2 give "2,7,2". IDs for which GetPhotonPlayer returns null add
		// nothing.
		for (int i = 0; i < playerIDList.Count; i++)
		{
            if (Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerIDList[i]) == null)
            {
                continue;
            }

			// Index 0 starts the string and each later index appends a comma and its job id.
			if (i == 0)
			{
				var uniqueID = (int)this.lobbyStr.GetPlayerLeaderUnit(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerIDList[i]).customProperties);
				jobs = CacheManager.UnitMasterData[uniqueID.ToString()].job_id.ToString();
			}
			else
			{
				var uniqueID = (int)this.lobbyStr.GetPlayerLeaderUnit(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerIDList[i]).customProperties);
				jobs = jobs + "," + CacheManager.UnitMasterData[uniqueID.ToString()].job_id.ToString();
			}
		}
		roomCustomProperties.Add(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOBS), jobs);

		//プレイヤーのアイコンMasterIDとユニットスキンID、覚醒レベルを送る
		roomCustomProperties.Add(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_ICON_ID), Singleton<UserDataController>.Instance.IconId);
		roomCustomProperties.Add(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT_SKIN_ID), this.lobbyStr.GetPlayerUnitSkinID(PhotonNetwork.player.customProperties));
		roomCustomProperties.Add(this.lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT_AWAKENING), this.lobbyStr.GetPlayerUnitAwakening(PhotonNetwork.player.customProperties));
		
		// After this update, Photon raises OnPhotonCustomRoomPropertiesChanged on the clients in
		// the room.
		PhotonNetwork.room.SetCustomProperties(roomCustomProperties);

		//HideNotPrepareObjである程度決まったら隠れたリングやアイコンを見えるようにする
		if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController != null)
		{
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetRoomInUserIds();
		}
	}

	//接続に失敗した時
	void OnConnectionFail(DisconnectCause cause)
	{
		//ゲームチャットから入室した時は処理を止める
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}

		// No recovery runs once the battle has started or the lobby is already leaving, kicked,
		// returning to the logo or in a server error.
		if (PhotonSingleton<BattleLobbyManager>.Instance.IsBattleStart || PhotonSingleton<BattleLobbyManager>.Instance.IsLeave || PhotonSingleton<BattleLobbyManager>.Instance.IsKick || PhotonSingleton<BattleLobbyManager>.Instance.isGoBackLogo || PhotonSingleton<BattleLobbyManager>.Instance.isServerError)
		{
			return;
		}

		// IsDisconnect marks the recovery path. OnLeftRoom does not treat the following room exit
		// as a kick, and OnJoinedRoom reinitialises the lobby only while the flag is set.
		PhotonSingleton<BattleLobbyManager>.Instance.IsDisconnect = true;
		Singleton<BattleLobbyDataManager>.Instance.DestroyAllUserUnitUI();

		//ユニットを全部消す
		Transform[] unitObj = Singleton<BattleLobbyObject>.Instance.PlayerObj.GetComponentsInChildren<Transform>();
		// GetComponentsInChildren also returns PlayerObj's own Transform. The name test spares any
		// object called "Player", and every other transform under it is destroyed.
		foreach (Transform Player in unitObj)
		{
			if(Player.name == "Player")
			{
				continue;
			}
			Destroy(Player.gameObject);
		}

		// The same failed-lobby coroutine ends both connection-failure handlers.
		StartCoroutine(PhotonSingleton<BattleLobbyManager>.Instance.FailedConnectLobbyCoroutine());
	}
	
	//接続に失敗した時
	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		//ゲームチャットから入室した時は処理を止める
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}

		if (PhotonSingleton<BattleLobbyManager>.Instance.IsBattleStart || PhotonSingleton<BattleLobbyManager>.Instance.IsLeave || PhotonSingleton<BattleLobbyManager>.Instance.IsKick || PhotonSingleton<BattleLobbyManager>.Instance.isGoBackLogo || PhotonSingleton<BattleLobbyManager>.Instance.isServerError)
		{
			return;
		}

		// Unlike OnConnectionFail, this path leaves IsDisconnect unchanged. It removes only this
		// client's unit, plus all NPC units when it is master.
		Singleton<BattleLobbyDataManager>.Instance.DestroyAllUserUnitUI();
		
		Destroy(PhotonSingleton<BattleLobbyManager>.Instance.MyUnit);

		if (PhotonNetwork.isMasterClient)
		{
			PhotonSingleton<BattleLobbyManager>.Instance.RemoveAllNPCUnit();
		}

		StartCoroutine(PhotonSingleton<BattleLobbyManager>.Instance.FailedConnectLobbyCoroutine());
	}
	
	//ルーム参加失敗
	public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();


		// Null or empty arguments get the not-room popup.
		if(codeAndMsg == null || codeAndMsg.Length == 0)
		{
			PhotonSingleton<BattleLobbyManager>.Instance.MakeNotRoomPopup();
		}
		else
		{
			// The first element is compared as a string. Only "32765" shows MakeRoomMaxPopup;
			// every other value, listed or not, shows the not-room popup.
			switch (codeAndMsg[0].ToString())
			{
				case "32760":
					PhotonSingleton<BattleLobbyManager>.Instance.MakeNotRoomPopup();
					break;
				case "32765":
					PhotonSingleton<BattleLobbyManager>.Instance.MakeRoomMaxPopup();
					break;
				case "32758":
					PhotonSingleton<BattleLobbyManager>.Instance.MakeNotRoomPopup();
					break;
				case "32764":
					PhotonSingleton<BattleLobbyManager>.Instance.MakeNotRoomPopup();
					break;
				default:
					PhotonSingleton<BattleLobbyManager>.Instance.MakeNotRoomPopup();
					break;
			}
		}
	}

	//ルーム退室成功
	private void OnLeftRoom()
	{
		//ゲームチャットに行く時
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat || PhotonSingleton<BattleLobbyManager>.Instance.isGoBackLogo || PhotonSingleton<BattleLobbyManager>.Instance.isServerError)
		{
			return;
		}

		// A room exit with none of IsNotConnected, IsDisconnect or IsLeave set is handled as a
		// kick.
		if (!PhotonSingleton<BattleLobbyManager>.Instance.IsNotConnected && !PhotonSingleton<BattleLobbyManager>.Instance.IsDisconnect && !PhotonSingleton<BattleLobbyManager>.Instance.IsLeave)
		{
			StartCoroutine(Kick());
			return;
		}

		// Reaching this point means at least one of those flags is set. A missing connection, or
		// an InRoom of false, starts NotConnectedRoomCoroutine.
		if (PhotonSingleton<BattleLobbyManager>.Instance.IsNotConnected || !PhotonSingleton<BattleLobbyManager>.Instance.InRoom)
		{
			//部屋に帰れない時
			StartCoroutine(PhotonSingleton<BattleLobbyManager>.Instance.NotConnectedRoomCoroutine());
			return;
		}

		if (!PhotonSingleton<BattleLobbyManager>.Instance.IsLeave)
		{
			return;
		}
	}

	//******************キック要素******************
	//キック処理
	IEnumerator Kick()
	{
		// IsKick is set before anything else, so OnJoinedLobby and both connection-failure
		// handlers ignore later events even if this coroutine stops early.
		PhotonSingleton<BattleLobbyManager>.Instance.IsKick = true;

		//ゲームを止める   
		if (Singleton<GameSceneManager>.Instance.IsGoBackLogo)
		{
			yield break;
		}

		// Waits frame by frame until no charge is running and GameDataManager reports no
		// connection in progress, and only then tears down the scene.
		while (GMSingleton<GameManager>.Instance.isRunningCharge || Singleton<GameDataManager>.Instance.isConnect)
		{
			yield return 0;
		}

		//開いてるWindowを消す
		if (Singleton<BattleLobbyObject>.Instance.NowPopup != null)
		{
			Destroy(Singleton<BattleLobbyObject>.Instance.NowPopup);
		}

		//タッチ解除
		PhotonSingleton<BattleLobbyManager>.Instance.mobileInput.OnPointerUp(null);
		// Both input paths get a pointer-up with null, so no touch or drag stays held once the
		// kick popup appears.
		PhotonSingleton<BattleLobbyManager>.Instance.editorInput.OnPointerUp(null);

		Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeKickPopup();
	}

	//******************ロビー再入室要素******************
	//ロビーへ入った時
	private void OnJoinedLobby()
	{
		//ゲームチャットに行く時
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat || PhotonSingleton<BattleLobbyManager>.Instance.isGoBackLogo)
		{
			return;
		}

		// A kicked client stays out of the lobby rejoin.
		if (PhotonSingleton<BattleLobbyManager>.Instance.IsKick)
		{
			return;
		}

		// The message queue is resumed, and Photon's automatic cleanup of a leaver's objects and
		// its scene syncing are turned off before any rejoin. The master's DestroyPlayerObjects
		// call in the disconnect handler depends on this cleanup being manual.
		PhotonNetwork.isMessageQueueRunning = true;
		PhotonNetwork.autoCleanUpPlayerObjects = false;
		PhotonNetwork.automaticallySyncScene = false;

		//ネットワークに接続されていない時は戻る
		if (PhotonSingleton<BattleLobbyManager>.Instance.IsNotConnected)
		{
			// Without a network, no rejoin is attempted.
			return;
		}

		//部屋に入る
		StartCoroutine(WaitJoinRoom());
	}

	//ルーム一覧取得
	private void OnReceivedRoomListUpdate()
	{
		// Only raises the flag; WaitJoinRoom reads the list itself with GetRoomList.
		IsReceivedRoomListUpdate = true;
	}

	//ルーム参加
	IEnumerator WaitJoinRoom()
	{
		//シーン遷移かかってたら止める
		if (Singleton<GameSceneManager>.Instance.isChanging)
		{
			yield break;
		}

		//ロード画面表示
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		// After a fixed 5 second wait behind the small loading window, InitPlayer is called with
		// the leader unit and event type stored on the controller.
		yield return new WaitForSeconds(5f);

		//自分の存在をユーザーリストに送り判定してもらう
		PhotonSingleton<BattleLobbyManager>.Instance.InitPlayer(PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.storageLeaderUnit,PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.storageEventType);

		//シーン遷移かかってたら止める
		if (Singleton<GameSceneManager>.Instance.isChanging)
		{
			yield break;
		}

		// isChanging is checked before and after every wait, so a scene change at any point ends
		// the coroutine without joining.
		while (!IsReceivedRoomListUpdate)
		{
            //シーン遷移かかってたら止める
			if (Singleton<GameSceneManager>.Instance.isChanging)
			{
				yield break;
			}
			yield return 0;
		}

        //シーン遷移かかってたら止める
		if (Singleton<GameSceneManager>.Instance.isChanging)
		{
			yield break;
		}

		//ルーム一覧の取得
		RoomInfo[] roomInfo = PhotonNetwork.GetRoomList();

		//ルーム一覧から自分の部屋が存在するかどうか
		foreach (RoomInfo room in roomInfo)
		{
            //入っていた部屋がなかった時
			if (Singleton<BattleLobbyDataManager>.Instance.roomName == string.Empty || Singleton<BattleLobbyDataManager>.Instance.roomName == null)
			{
                // An empty or null stored roomName ends the search at the first room examined.
                // With an empty room list the loop never runs, and the dissolved-room popup below
                // shows instead.
                PhotonSingleton<BattleLobbyManager>.Instance.MakeNotConnectedRoom();
				yield break;
			}
			
			// Only the room whose name matches roomName counts. Its status must be 0 for a rejoin,
			// and a GuildRaid room resets NPC data before JoinRoom.
			if (room.name == Singleton<BattleLobbyDataManager>.Instance.roomName)
			{
				//自分が入っていた部屋は空いていなかった時部屋に入れない
				if ((int)this.lobbyStr.GetRoomStatus(room.customProperties) != 0)
				{
					PhotonSingleton<BattleLobbyManager>.Instance.MakeNotConnectedRoom();
					yield break;
				}

				//ギルドレイドのカウントを初期化する
				if (this.lobbyStr.GetRoomEventType(room.customProperties) == GameDataManager.EventType.GuildRaid)
				{
					PhotonSingleton<BattleLobbyManager>.Instance.ResetNPCData();
				}
				
				PhotonNetwork.JoinRoom(room.name);

				// The coroutine ends after JoinRoom; a successful join continues in OnJoinedRoom
				// and a failure in OnPhotonJoinRoomFailed.
				yield break;
			}
		}
		
		//部屋が解散していたら
		PhotonSingleton<BattleLobbyManager>.Instance.MakeNotRoomPopup();
	}

	//ルーム入室
	private void OnJoinedRoom()
	{
		//ゲームチャットから入った時は何もしない
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}

		//ロビー情報メソッドではない時は止める
		if (!PhotonSingleton<BattleLobbyManager>.Instance.IsDisconnect)
		{
			// Only a rejoin after OnConnectionFail, where IsDisconnect was set, reinitialises
			// here.
			return;
		}

		// The flag is cleared first so a later join does not rerun this. Then the manager's flags
		// are reset and it is reinitialised, and finally the button set is chosen by whether this
		// client is now master.
		PhotonSingleton<BattleLobbyManager>.Instance.IsDisconnect = false;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		PhotonSingleton<BattleLobbyManager>.Instance.ResetFlag();
		PhotonSingleton<BattleLobbyManager>.Instance.Init();

		if (PhotonNetwork.isMasterClient)
		{
            PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.LeaderBtnInit();
		}
		else
		{
            PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherPlayerBtnInit();
		}
	}
}
}
