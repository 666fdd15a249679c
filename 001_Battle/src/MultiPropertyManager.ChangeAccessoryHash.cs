/*
 * Writes the accessory entries of the local player's own unit and of the NPC units A, B and C into
 * a Photon Hashtable. Unit unique ids are read from PhotonNetwork.player.customProperties and
 * looked up in GameDataManager user data. ChangeAccessoryHash covers the first accessory slot
 * (accessories_id); ChangeAccessoryHash_2 repeats the same steps for the second slot
 * (accessories_id_2) with the _2 keys. Both change the given table in place and return that same
 * instance.
 */
using System.Net.NetworkInformation;


using ExitGames.Client.Photon;
using Photon;

public partial class MultiPropertyManager : Singleton<MultiPropertyManager> {
	/// <summary>
	/// アクセサリのカスタムプロパティの変更処理
	/// </summary>
	/// <param name="hash">hash.</param>
	public Hashtable ChangeAccessoryHash(Hashtable hash){
		// Reused for every unit. A value of 0 means the unit has no accessory in this slot.
		long accessory_id = 0;

		//自身のキャラのアクセサリ変更
		accessory_id = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties)].accessories_id;
		// The own unit is always written, so its unique id key is set even when it holds 0.
		hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID)] = accessory_id;
		// A nonzero unique id is looked up in userAccessoryData to get the accessory's master id
		// and rank. With no accessory, both keys are set to 0 so that no earlier value remains.
		if (accessory_id != 0) {
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].accessory_id;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].rank;
		} else {
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID)] = 0;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK)] = 0;
		}

		// An NPC slot whose unit unique id is 0 is skipped entirely, and its keys keep whatever
		// the incoming hash already held.
		if (lobbyStr.GetPlayerNPCUnitUniqueID (PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_A) != 0) {
			// The NPC's unique id comes from the player's custom properties and is used as the key
			// into userUnitData to find that unit's first accessory.
			accessory_id = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_A)].accessories_id;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A)] = accessory_id;
			if (accessory_id != 0) {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].accessory_id;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].rank;
			} else {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A)] = 0;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A)] = 0;
			}
		}

		// NPC B follows the same steps as NPC A, using the _B keys.
		if (lobbyStr.GetPlayerNPCUnitUniqueID (PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_B) != 0) {
			accessory_id = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_B)].accessories_id;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B)] = accessory_id;
			if (accessory_id != 0) {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].accessory_id;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].rank;
			} else {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B)] = 0;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B)] = 0;
			}
		}

		// NPC C follows the same steps, using the _C keys. After this, every present unit has
		// three accessory entries.
		if (lobbyStr.GetPlayerNPCUnitUniqueID (PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_C) != 0) {
			accessory_id = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_C)].accessories_id;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C)] = accessory_id;
			if (accessory_id != 0) {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].accessory_id;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].rank;
			} else {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C)] = 0;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C)] = 0;
			}
		}

		// This is the same table that was passed in, now with the first-slot accessory keys added
		// or overwritten.
		return hash;
	}

	/// <summary>
	/// アクセサリ2のカスタムプロパティの変更処理
	/// </summary>
	/// <returns>The accessory_2 hash.</returns>
	/// <param name="hash">Hash.</param>
	public Hashtable ChangeAccessoryHash_2(Hashtable hash){
		// As in the first-slot method, this holds the current unit's second accessory unique id,
		// with 0 meaning none.
		long accessory_id = 0;

		//自身のキャラのアクセサリ変更
		accessory_id = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties)].accessories_id_2;
		// The own unit's second-slot keys are always written; zeros are used when nothing is
		// equipped.
		hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2)] = accessory_id;
		if (accessory_id != 0) {
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].accessory_id;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].rank;
		} else {
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2)] = 0;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2)] = 0;
		}

		// NPC A's second slot is written only when the player's properties hold a nonzero unique
		// id for NPC A.
		if (lobbyStr.GetPlayerNPCUnitUniqueID (PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_A) != 0) {
			accessory_id = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_A)].accessories_id_2;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2)] = accessory_id;
			if (accessory_id != 0) {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].accessory_id;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].rank;
			} else {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2)] = 0;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2)] = 0;
			}
		}

		// NPC B's second slot follows the same rule and uses the _B_2 keys.
		if (lobbyStr.GetPlayerNPCUnitUniqueID (PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_B) != 0) {
			accessory_id = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_B)].accessories_id_2;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_B_2)] = accessory_id;
			if (accessory_id != 0) {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].accessory_id;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].rank;
			} else {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_B_2)] = 0;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_B_2)] = 0;
			}
		}

		// NPC C's second slot follows the same rule and uses the _C_2 keys.
		if (lobbyStr.GetPlayerNPCUnitUniqueID (PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_C) != 0) {
			accessory_id = Singleton<GameDataManager>.Instance.userUnitData.Data[lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_C)].accessories_id_2;
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_C_2)] = accessory_id;
			if (accessory_id != 0) {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].accessory_id;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = Singleton<GameDataManager>.Instance.userAccessoryData.Data [accessory_id].rank;
			} else {
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_C_2)] = 0;
				hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_C_2)] = 0;
			}
		}

		// This is the same table that was passed in, now with the second-slot keys added or
		// overwritten.
		return hash;
	}
}
