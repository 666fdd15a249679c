/*
 * Builds and tears down the unit detail screen opened from the multiplayer battle lobby, and
 * handles leaving the room or dropping the Photon connection. MakeUnitDetail clones the detail
 * prefab and loads the shared UnitDetailDataV2 singleton with a party rebuilt from the local
 * player's Photon custom properties. It then either calls UnitDetailControllerV2.Init for the
 * local leader directly or hands off to a helper. For remote units the helpers rebuild unit,
 * accessory and weapon data from property strings. The isUnitDetailInstance flag is raised on open
 * and cleared by the remove callback, both detail coroutines and BackButtonOff. The leave and
 * disconnect paths destroy the networked unit, wait until Photon no longer reports Connected, and
 * then change scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace BattleLobby
{
public partial class BattleLobbyManager : PhotonSingleton<BattleLobbyManager>
{
	//ユニット詳細
	public GameObject MakeUnitDetail(PhotonPlayer player, PartyType type)
	{
		//前作業
		isUnitDetailInstance = true;
		// The flag raised just above stays true until a close path resets it. The clone's scale
		// and position are then reset to one and zero.
		GameObject detail = Instantiate(NewDetailPre);
		detail.transform.localScale = Vector3.one;
		detail.transform.localPosition = Vector3.zero;

		// UnitDataUpdateAction is registered with the detail controller before any Init call
		// further down.
		Singleton<UnitDetailControllerV2>.Instance.SetMaltiDetail(UnitDataUpdateAction);

		//パーティーデータ
		PartyData partydata = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<GameDataManager>.Instance.userData.CurrentPartyId);;
		partydata = partydata.SetPhotonPartyData(partydata.id,
		                                         partydata.partyName, 1,
		                                         lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties),
		                                         lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A),
		                                         lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B),
		                                         lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C));

		//詳細のデータ
		UnitDetailDataV2.Request request = new UnitDetailDataV2.Request(Singleton<GameDataManager>.Instance.userUnitData.Data, partydata);
		// The PartyType value is cast straight to the edit index, so this depends on PartyType's
		// numeric values lining up with the detail screen's slot indexes.
		request.CurrentEditUnitIndex = (int)type;
		// The remove path republishes the party into the local player's properties from
		// BattleLobbyDataManager and hides the header image and back button. It also drops the NPC
		// unit for this slot, restores the in-room header name and clears the detail flag.
		request.RemoveCallback = (UnitDetailDataV2.Response respones) =>
		{
			Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties, PartyType.LeaderUnit, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.LeaderUnit));
			// The leader is always republished, but an NPC slot is written only when its unique ID
			// is non-zero. Zero marks an empty slot, so nothing is sent for it.
			if (Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_A) != 0)
				Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties, PartyType.NPC_A, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_A));
			if (Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_B) != 0)
				Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties, PartyType.NPC_B, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_B));
			if (Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_C) != 0)
				Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties, PartyType.NPC_C, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_C));

			if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
				SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
			// This matches the cancel step in RemoveDetailCoroutine except that the fourth
			// argument here is true and there it is false.
			BattleLobbyManager.Instance.RemoveDesignationNPCUnit(type, PhotonNetwork.room.playerCount, false, true);
			Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
			isUnitDetailInstance = false;
		};
		// Only reopens the unit list for the same slot. Unlike ChangeDetailCoroutine it plays no
		// exit animation, destroys no canvas and leaves the flag set.
		request.ChangeCallback = (UnitDetailDataV2.Response response) =>
		{
			MakeUnitList(type, false);
		};

		// The party, request, multi-change flag and synthesis data all go on the shared singleton.
		// They are assigned before the branch below reaches any Init call.
		Singleton<UnitDetailDataV2>.Instance.CurrentPartyData = partydata;
		Singleton<UnitDetailDataV2>.Instance.request = request;
		Singleton<UnitDetailDataV2>.Instance.isMultiChange = true;
		Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData = Singleton<BattleLobbyDataManager>.Instance.GetSynthesisData();

		// The new detail object is recorded on BattleLobbyObject so lobby code can reach it after
		// this method returns.
		Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitDetailObj = detail;

		// There are four routes. A local leader is initialised here, and a remote leader goes to
		// OtherLeaderUnitDetail. An NPC slot goes to MyNPCDetail for the local player and to
		// OtherNPCDetail otherwise.
		if (type == PartyType.LeaderUnit)
		{
			if (player.isLocal)
			{
				// userUnitData.Data is indexed by the leader's unique ID from
				// BattleLobbyDataManager. No accessory or weapon arrays are passed, and accessory
				// changes go to UpdateAccessorry for this slot.
				Singleton<UnitDetailControllerV2>.Instance.Init(Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.LeaderUnit)],
					BackButtonOff, null, (accessoryUniqueID) => { UpdateAccessorry(type, accessoryUniqueID, null); }, null, null);
			}
			else OtherLeaderUnitDetail(detail, player);
		}
		else
		{
			if (player != null && player.isLocal)
				MyNPCDetail(detail, player, type);
			else OtherNPCDetail(detail, player, type);
		}

		// The header image and back button are switched on after Init, the opposite of what every
		// close path does.
		if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
			SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(true);
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);

		return detail;
	}

	/// <summary>
	/// Runs in three phases split by two 0.15 s waits, about 0.3 s in all. First it blocks input
	/// and starts the exit animation, then it republishes the party and removes the slot's NPC, and
	/// last it destroys the canvas and restores input.
	/// </summary>
	IEnumerator RemoveDetailCoroutine(PartyType partyType)
	{
		// A collider is created and the back button disabled here. Both are undone only in the
		// final phase, after the canvas has been destroyed.
		Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		// The animator integer is set before the first wait, so the animation has 0.15 s before
		// the party is republished.
		Singleton<UnitDetailMainControllerV2>.Instance.SceneAnim.GetComponent<Animator>().SetInteger("UnitDetailMainV2", 2);

		yield return new WaitForSeconds(0.15f);

		//キャンセル系処理
		Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties, PartyType.LeaderUnit, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.LeaderUnit));
		// This is the same rule as in the remove callback: the leader is always written, and each
		// NPC slot only when BattleLobbyDataManager holds a non-zero unique ID for it.
		if (Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_A) != 0)
			Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties, PartyType.NPC_A, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_A));
		if (Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_B) != 0)
			Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties, PartyType.NPC_B, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_B));
		if (Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_C) != 0)
			Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties, PartyType.NPC_C, Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_C));

		if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
			SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
		// The room's current player count is passed with false/false, unlike the true used by the
		// remove callback.
		BattleLobbyManager.Instance.RemoveDesignationNPCUnit(partyType, PhotonNetwork.room.playerCount, false, false);
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);

		yield return new WaitForSeconds(0.15f);

		// What gets destroyed is the canvas held by UnitDetailObjectV2, not the GameObject that
		// MakeUnitDetail returned.
		GameObject.Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas);
		Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();

		Singleton<BackButtonManager>.Instance.SetEneble(true);
		isUnitDetailInstance = false;
	}
	/// <summary>
	/// Uses the same input block, animation value and 0.15 s timing as RemoveDetailCoroutine. The
	/// middle step reopens the unit list for the slot instead of republishing properties.
	/// </summary>
	IEnumerator ChangeDetailCoroutine(PartyType partyType)
	{
		Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitDetailMainControllerV2>.Instance.SceneAnim.GetComponent<Animator>().SetInteger("UnitDetailMainV2", 2);

		yield return new WaitForSeconds(0.15f);

		MakeUnitList(partyType, false);

		yield return new WaitForSeconds(0.15f);

		GameObject.Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas);
		Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();

		Singleton<BackButtonManager>.Instance.SetEneble(true);
		isUnitDetailInstance = false;
	}
	/// <summary>
	/// Rebuilds a remote player's leader entirely from that player's custom property strings, since
	/// that unit does not exist in the local userUnitData.
	/// </summary>
	void OtherLeaderUnitDetail(GameObject detail, PhotonPlayer player)
	{
		string[] commands = lobbyStr.GetPlayerUnitCommand(player.customProperties).Split(','); List<int> commands_list = new List<int>();
		foreach (string command in commands) commands_list.Add(ZalviNixExtensions.ToInt32(command));
		// Command indexes are comma-separated and each entry is converted to an int, so a string
		// "2,7" becomes the list [2, 7].
		string[] cIndex = lobbyStr.GetPlayerUnitCommandIndexList(player.customProperties).Split(','); List<int> cIndex_list = new List<int>();
		foreach (string ci in cIndex) cIndex_list.Add(ZalviNixExtensions.ToInt32(ci));
		// Ranks use ':' as the separator, not ',', and stay strings. A value "x:y" yields ["x",
		// "y"].
		string[] cRanks = lobbyStr.GetPlayerUnitCommandRanks(player.customProperties).Split(':'); List<string> cRank_list = new List<string>();
		foreach (string cr in cRanks) cRank_list.Add(cr);
		string[] skin = lobbyStr.GetPlayerUnitSkinList(player.customProperties).Split(','); List<string> skin_list = new List<string>();
		foreach (string s in skin) skin_list.Add(s);


		// The skin list goes on the shared singleton before the Init call at the end of this
		// method.
		Singleton<UnitDetailDataV2>.Instance.UnitSkinList = skin_list;

		// SetNotUserUnit builds a standalone unit record from the remote level, limit-over count,
		// exp, command lists, awakening and skin ID.
		UserUnitData userUnit = UserUnitData.SetNotUserUnit(lobbyStr.GetPlayerLeaderUnit(player.customProperties),
		                                                    lobbyStr.GetPlayerUnitLevel(player.customProperties),
		                                                    lobbyStr.GetPlayerUnitLimitOverNum(player.customProperties),
		                                                    lobbyStr.GetPlayerUnitExp(player.customProperties),
		                                                    cIndex_list,
		                                                    cRank_list,
		                                                    lobbyStr.GetPlayerUnitExpLightLv(player.customProperties),
		                                                    lobbyStr.GetPlayerUnitAwakening(player.customProperties),
		                                                    lobbyStr.GetPlayerUnitSkinID(player.customProperties));

		// There are two accessory slots. Each is filled only when its unique ID property is
		// non-zero; otherwise it stays null.
		UserAccessoryData[] userAccessory = new UserAccessoryData[2];
		if (lobbyStr.GetPlayerAcceUniqueID(player.customProperties) != 0)
			userAccessory[0] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(lobbyStr.GetPlayerAcceID(player.customProperties), 
			                                                                                            lobbyStr.GetPlayerAcceRank(player.customProperties));
		if (lobbyStr.GetPlayerAcceUniqueID_2(player.customProperties) != 0)
			userAccessory[1] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(lobbyStr.GetPlayerAcceID_2(player.customProperties), 
			                                                                                            lobbyStr.GetPlayerAcceRank_2(player.customProperties));

		// The main hand holds one weapon and the sub hand two. Weapon IDs, levels and awakenings
		// are parallel comma lists, read at the same index.
		UserWeaponData[] mWeaponData = new UserWeaponData[1];
		UserWeaponData[] sWeaponData = new UserWeaponData[2];
		//武器：右手
		for (int i = 0; i < lobbyStr.GetPlayerUnitMainWeaponID(player.customProperties).Split(',').Length; i++)
		{
			// An entry is used only if its ID is non-zero and its index fits the array. For
			// example, "12,34" fills only slot 0, because index 1 fails i < 1.
			if (ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerUnitMainWeaponID(player.customProperties).Split(',')[i]) != 0 && i < mWeaponData.Length)
			{
				mWeaponData[i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData(ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerUnitMainWeaponID(player.customProperties).Split(',')[i]),
				                                                                                    ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerUnitMainWeaponLevel(player.customProperties).Split(',')[i]), 
				                                                                                    ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerUnitMainWeaponAwakening(player.customProperties).Split(',')[i]));
			}
		}

		//武器：左手
		for (int i = 0; i < lobbyStr.GetPlayerUnitSubWeaponID(player.customProperties).Split(',').Length; i++)
		{
			// With two sub slots, "0,55" leaves slot 0 null and builds slot 1 from 55 together
			// with the level and awakening at index 1.
			if (ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerUnitSubWeaponID(player.customProperties).Split(',')[i]) != 0 && i < sWeaponData.Length)
			{
				sWeaponData[i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData(ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerUnitSubWeaponID(player.customProperties).Split(',')[i]),
				                                                                                    ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerUnitSubWeaponLevel(player.customProperties).Split(',')[i]), 
				                                                                                    ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerUnitSubWeaponAwakening(player.customProperties).Split(',')[i]));
			}
		}

		// unitUniqueId comes from the remote player's property, not from any local unit.
		Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitUniqueId = lobbyStr.GetPlayerUnitUniqueID(player.customProperties);
		// Only in the BattleLobby scene are the four lobby cameras appended to OtherCameraList. In
		// any other scene none are added.
		switch (Singleton<GameSceneManager>.Instance.nowSceneName)
		{
			case SCENE_NAME.BattleLobby:
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.UnitCamera);
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.UnitUICamera);
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.HeaderCamera);
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.OtherCamera);
				break;
		}

		// The rebuilt unit, accessories and weapons are passed with a null accessory callback,
		// unlike the local paths, which pass UpdateAccessorry.
		Singleton<UnitDetailControllerV2>.Instance.Init(userUnit, BackButtonOff, userAccessory, null, mWeaponData, sWeaponData);
	}
	/// <summary>
	/// Shows one of the local player's own NPC units, straight from userUnitData, after registering
	/// the lobby cameras.
	/// </summary>
	void MyNPCDetail(GameObject detail, PhotonPlayer player, PartyType type)
	{
		switch (Singleton<GameSceneManager>.Instance.nowSceneName)
		{
			case SCENE_NAME.BattleLobby:
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.UnitCamera);
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.UnitUICamera);
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.HeaderCamera);
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.OtherCamera);
				break;
		}


		// Each case looks up the unit by the slot's unique ID and stores that unit's id as
		// unitUniqueId. A type other than NPC_A, NPC_B or NPC_C matches no case and skips Init.
		switch (type)
		{
		case PartyType.NPC_A:
			Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitUniqueId = Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_A)].id;
			Singleton<UnitDetailControllerV2>.Instance.Init(Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_A)],
				BackButtonOff, null, (accessoryUniqueID) => { UpdateAccessorry(type, accessoryUniqueID, null); }, null, null);
			break;

        case PartyType.NPC_B:
			Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitUniqueId = Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_B)].id;
			Singleton<UnitDetailControllerV2>.Instance.Init(Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_B)],
				BackButtonOff, null, (accessoryUniqueID) => { UpdateAccessorry(type, accessoryUniqueID, null); }, null, null);
			break;

        case PartyType.NPC_C:
			Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitUniqueId = Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_C)].id;
			Singleton<UnitDetailControllerV2>.Instance.Init(Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_C)],
				BackButtonOff, null, (accessoryUniqueID) => { UpdateAccessorry(type, accessoryUniqueID, null); }, null, null);
			break;
		}
	}
	/// <summary>
	/// Mirrors OtherLeaderUnitDetail, but every property read is keyed by the NPC slot type. The
	/// cameras are registered after the weapons are built rather than before.
	/// </summary>
	void OtherNPCDetail(GameObject detail, PhotonPlayer player, PartyType type)
	{
		//スキル
		string[] commands = lobbyStr.GetPlayerNPCUnitCommand(player.customProperties, type).Split(','); List<int> commands_list = new List<int>();
		foreach (string command in commands) commands_list.Add(ZalviNixExtensions.ToInt32(command));
		string[] cIndex = lobbyStr.GetPlayerNPCCommandIndexList(player.customProperties, type).Split(','); List<int> cIndex_list = new List<int>();
		foreach (string ci in cIndex) cIndex_list.Add(ZalviNixExtensions.ToInt32(ci));
		// As with the leader, ranks split on ':' while the other lists split on ','.
		string[] cRanks = lobbyStr.GetPlayerNPCCommandRanks(player.customProperties, type).Split(':'); List<string> cRank_list = new List<string>();
		foreach (string cr in cRanks) cRank_list.Add(cr);

		//スキン
		string[] skin = lobbyStr.GetPlayerNPCSkinList(player.customProperties, type).Split(','); List<string> skin_list = new List<string>();
		foreach (string s in skin) skin_list.Add(s);
		Singleton<UnitDetailDataV2>.Instance.UnitSkinList = skin_list;

		UserUnitData userUnit = UserUnitData.SetNotUserUnit(lobbyStr.GetPlayerNPCUnitID(player.customProperties, type),
		                                                    lobbyStr.GetPlayerNPCUnitLevel(player.customProperties, type),
		                                                    lobbyStr.GetPlayerNPCUnitLimitOverNum(player.customProperties, type),
		                                                    lobbyStr.GetPlayerNPCUnitExp(player.customProperties, type),
		                                                    cIndex_list,
		                                                    cRank_list,
		                                                    lobbyStr.GetPlayerNPCExpLightLv(player.customProperties, type),
		                                                    lobbyStr.GetPlayerNPCAwakening(player.customProperties, type),
		                                                    lobbyStr.GetPlayerNPCSkinID(player.customProperties, type));
		// unitUniqueId is the NPC's unique ID as published in the remote player's properties.
		Singleton<BattleLobbyObject>.Instance.unitDetailObjectClass.unitUniqueId = lobbyStr.GetPlayerNPCUnitUniqueID(player.customProperties, type);

		UserAccessoryData[] userAccessory = new UserAccessoryData[2];
		if (lobbyStr.GetPlayerNPCAcceUniqueID(player.customProperties, type) != 0)
			userAccessory[0] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(lobbyStr.GetPlayerNPCAcceID(player.customProperties, type), 
			                                                                                            lobbyStr.GetPlayerNPCAcceRank(player.customProperties, type));

		if (lobbyStr.GetPlayerNPCAcceUniqueID_2(player.customProperties, type) != 0)
			userAccessory[1] = Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(lobbyStr.GetPlayerNPCAcceID_2(player.customProperties, type), 
			                                                                                            lobbyStr.GetPlayerNPCAcceRank_2(player.customProperties, type));

		// The one-main, two-sub weapon arrays follow the same rule as for the leader: non-zero IDs
		// only, within array bounds, with parallel level and awakening lists.
		UserWeaponData[] mWeaponData = new UserWeaponData[1];
		UserWeaponData[] sWeaponData = new UserWeaponData[2];
		//武器：右手
		for (int i = 0; i < lobbyStr.GetPlayerNPCMainWeaponID(player.customProperties, type).Split(',').Length; i++)
		{
			// For example, "12,34" fills only the single main slot, from entry 0.
			if (ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerNPCMainWeaponID(player.customProperties, type).Split(',')[i]) != 0 && i < mWeaponData.Length)
			{
				mWeaponData[i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData(ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerNPCMainWeaponID(player.customProperties, type).Split(',')[i]),
				                                                                                    ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerNPCMainWeaponLevel(player.customProperties, type).Split(',')[i]), 
				                                                                                    ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerNPCMainWeaponAwakening(player.customProperties, type).Split(',')[i]));
			}
		}

		//武器：左手
		for (int i = 0; i < lobbyStr.GetPlayerNPCSubWeaponID(player.customProperties, type).Split(',').Length; i++)
		{
			// A zero entry leaves that sub slot null, and indexes past 1 are ignored.
			if (ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerNPCSubWeaponID(player.customProperties, type).Split(',')[i]) != 0 && i < sWeaponData.Length)
			{
				sWeaponData[i] = Singleton<GameDataManager>.Instance.userWeaponData.CreateOtherData(ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerNPCSubWeaponID(player.customProperties, type).Split(',')[i]),
				                                                                                    ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerNPCSubWeaponLevel(player.customProperties, type).Split(',')[i]), 
				                                                                                    ZalviNixExtensions.ToInt32(lobbyStr.GetPlayerNPCSubWeaponAwakening(player.customProperties, type).Split(',')[i]));
			}
		}

		switch (Singleton<GameSceneManager>.Instance.nowSceneName)
		{
			case SCENE_NAME.BattleLobby:
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.UnitCamera);
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.UnitUICamera);
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.HeaderCamera);
				Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Add(Singleton<BattleLobbyObject>.Instance.OtherCamera);
				break;
		}

		// As for a remote leader, no accessory-change callback is given.
		Singleton<UnitDetailControllerV2>.Instance.Init(userUnit, BackButtonOff, userAccessory, null, mWeaponData, sWeaponData);
	}

	/// <summary>
	/// Passed as the back callback to every Init in this file. It hides the header and back button,
	/// rewrites the party into the local properties and clears both the detail and unit list flags.
	/// </summary>
	void BackButtonOff()
	{
		if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
			SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);

		// Unlike the other cancel paths, the IDs written back here come from the player's own
		// custom properties, not from BattleLobbyDataManager.
		ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.player.customProperties;
		//キャンセル系処理
		Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(customProperties, PartyType.LeaderUnit, lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties));
		// An NPC slot whose published unique ID is zero is treated as empty and skipped.
		if (lobbyStr.GetPlayerNPCUnitUniqueID(customProperties, PartyType.NPC_A) != 0)
            Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(customProperties, PartyType.NPC_A, lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A));
		if (lobbyStr.GetPlayerNPCUnitUniqueID(customProperties, PartyType.NPC_B) != 0)
			Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(customProperties, PartyType.NPC_B, lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B));
		if (lobbyStr.GetPlayerNPCUnitUniqueID(customProperties, PartyType.NPC_C) != 0)
			Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(customProperties, PartyType.NPC_C, lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C));

		// isUnitListInstance is also reset here, which the remove callback and the coroutines do
		// not do.
		isUnitDetailInstance = false;	isUnitListInstance = false;
	}

	//ルーム一時退出
	public void LeaveRoom()
	{
		// IsLeave goes up first. AndroidApplicationBackGround returns early while it is true, so a
		// background event during the leave starts no second disconnect.
		IsLeave = true;
		// This loading window is destroyed in LeaveCoroutine just before the scene change.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

		// The unit's UI is removed before PhotonNetwork.Destroy removes the networked object.
		if (MyUnit != null)
		{
			MyUnit.GetComponent<Actor>().DeleteUI();
			PhotonNetwork.Destroy(MyUnit);
		}

		// Only the master client removes every NPC unit; other clients leave them.
		if (PhotonNetwork.isMasterClient)
			RemoveAllNPCUnit();

		StartCoroutine(LeaveCoroutine());
	}
	/// <summary>
	/// Disconnects if connected and yields one frame at a time until the state leaves Connected. It
	/// then clears the canvas scene objects, closes the loading window and returns to
	/// lobby_prev_scene_name.
	/// </summary>
	IEnumerator LeaveCoroutine()
	{
		if (PhotonNetwork.connectionState == ConnectionState.Connected)
			PhotonNetwork.Disconnect();
		while (PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;

		Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		Singleton<GameSceneManager>.Instance.ChangeScene(Singleton<GameDataManager>.Instance.lobby_prev_scene_name);
	}

	/// <summary>
	/// 部屋に無効を送信
	/// </summary>
	public void InvalidDestroy()
	{
		// Performs the same unit and NPC cleanup as LeaveRoom, but sets no IsLeave flag, shows no
		// loading window, and neither disconnects nor changes scene.
		if (MyUnit != null)
		{
			MyUnit.GetComponent<Actor>().DeleteUI();
			PhotonNetwork.Destroy(MyUnit);
		}

		if (PhotonNetwork.isMasterClient)
			RemoveAllNPCUnit();
	}

	void AndroidApplicationBackGround()
	{
		// Does nothing while leaving, after a kick, or when IsRecorded is set.
		if (IsLeave || IsKick || Singleton<GameSceneManager>.Instance.IsRecorded) return;
		if (!IsLastBattleStart)
		{
			// StopAllCoroutines halts every coroutine on this behaviour, including any leave or
			// detail coroutine in progress. Disconnect(false) then ends in MakeForcedBackMypage.
			StopAllCoroutines();
			StartCoroutine("Disconnect", false);
		}
		else StartCoroutine("DisconnectCoroutine");
	}

	/// <summary>
	/// 切断
	/// </summary>
	public IEnumerator Disconnect(bool isMyPage)
	{
		while (GMSingleton<GameManager>.Instance.isRunningCharge) yield return 0; //汎用課金処理が動いていたら終了しない

		// The existing wait on isRunningCharge comes first. DisconnectCoroutine then runs to
		// completion before any object cleanup.
		yield return StartCoroutine(DisconnectCoroutine());

		// GetComponentsInChildren also returns PlayerObj's own Transform. Only transforms named
		// "Player" are skipped, and their children are still destroyed.
		Transform[] pChild = Singleton<BattleLobbyObject>.Instance.PlayerObj.GetComponentsInChildren<Transform>();
		foreach (Transform pc in pChild)
		{
			if (pc.name == "Player") continue;
			GameObject.Destroy(pc.gameObject);
		}

		// The same sweep runs under UICanvas, sparing only transforms named "UserUnitUICanvas".
		Transform[] uChild = Singleton<BattleLobbyObject>.Instance.UICanvas.GetComponentsInChildren<Transform>();
		foreach (Transform uc in uChild)
		{
			if (uc.name == "UserUnitUICanvas") continue;
			GameObject.Destroy(uc.gameObject);
		}

		// With true the game goes straight to Mypage; with false MakeForcedBackMypage is called.
		if (isMyPage) Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
		else MakeForcedBackMypage();
	}

	/// <summary>
	/// Follows Disconnect without the charge wait and finishes with GameSceneManager's GoBackLogo
	/// coroutine.
	/// </summary>
	public IEnumerator DisconnectGoBackLogo()
	{
		yield return StartCoroutine(DisconnectCoroutine());

		Transform[] pChild = Singleton<BattleLobbyObject>.Instance.PlayerObj.GetComponentsInChildren<Transform>();
		foreach (Transform pc in pChild)
		{
			if (pc.name == "Player") continue;
			GameObject.Destroy(pc.gameObject);
		}

		Transform[] uChild = Singleton<BattleLobbyObject>.Instance.UICanvas.GetComponentsInChildren<Transform>();
		foreach (Transform uc in uChild)
		{
			if (uc.name == "UserUnitUICanvas") continue;
			GameObject.Destroy(uc.gameObject);
		}

		StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
	}
	IEnumerator DisconnectCoroutine()
	{
		// Photon stops dispatching incoming messages while isMessageQueueRunning is false, so
		// nothing from the room is processed during this teardown.
		PhotonNetwork.isMessageQueueRunning = false;
		IsDisconnect = true;
		if (MyUnit != null)
		{
			// The view ID is read and the unit's UI removed before PhotonNetwork.Destroy takes the
			// object away.
			Singleton<BattleLobbyDataManager>.Instance.DestroyUserUnitUI(MyUnit.GetComponent<PhotonView>().viewID);
			PhotonNetwork.Destroy(MyUnit);
		}
		// The master client also destroys every networked object with DestroyAll.
		if (PhotonNetwork.player.isMasterClient)
			PhotonNetwork.DestroyAll();

		// The prefab cache is emptied and then replaced with a new dictionary before the
		// connection is dropped.
		PhotonNetwork.PrefabCache.Clear();
		PhotonNetwork.PrefabCache = new Dictionary<string, GameObject>();
		if (PhotonNetwork.connectionState == ConnectionState.Connected) PhotonNetwork.Disconnect();
		while (PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
	}

	/// <summary>
	/// This Unity quit callback starts the same Disconnect(false) path used when the app goes to
	/// the background before the last battle.
	/// </summary>
	void OnApplicationQuit()
	{
		StartCoroutine(Disconnect(false));
	}
}
}
