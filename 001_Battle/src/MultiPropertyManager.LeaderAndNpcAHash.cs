// クラスの概略：Photonで使用するPropertyキーやInt、string型の値の変換の一元管理。
using System;
using System.Collections;

public partial class MultiPropertyManager : Singleton<MultiPropertyManager> {

	//リーダーユニットのプロパティを追加
	public void AddHashLeaderUnit(ExitGames.Client.Photon.Hashtable hash,UserUnitData uuData)
	{

		// str first collects the comma-joined command IDs and is later cleared and reused for the
		// command index list, so each result is added to the hash before str is reset.
		string str = string.Empty;

		// uuData is used here without a null check, and job_id is read through uuData.unitDM, so
		// both must be set before calling; the six scalar values are stored as their own types,
		// not as strings.
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID),uuData.id);//ユーザーユニットデータのID（サーバーのユーザーユニットパラメータのIDと対応する）

		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.JOB),uuData.unitDM.job_id);		  //職業

		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT),uuData.unit_id);	  //ユニットID

		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LV),uuData.level); 			  //LV

		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_LIMIT_OVER_NUM),uuData.limit_over_num);	//限界突破

		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP),uuData.exp);								//EXP

		//コマンドID
		//------------------------------------------------
		for (int i=0; i < uuData.commandList.Count; i++)
		{
			// The first element is written without a separator and every later one with a leading
			// comma, so commandList [5, 12, 7] becomes "5,12,7"; an empty list gives an empty
			// string, which is still added under UNIT_COMMAND.
			if (i == 0) {
				str += uuData.commandList[i];
			} else {
				str += "," + uuData.commandList[i];			
			}
		}
		//------------------------------------------------
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND),str);

		//防具
		//-------------------------
		if(uuData.accessories_id!=0)
		{	
			// A nonzero accessories_id is looked up in userAccessoryData.Data by indexer with no
			// ContainsKey guard, unlike the weapon loops below, so that ID has to be present in
			// the data; the unique ID, accessory_id and rank go out as three separate keys.
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID),uuData.accessories_id);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID),Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id].accessory_id);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK),Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id].rank);
		}
		else
		{	
			// With no accessory the same three keys are still added with 0, so the hash carries
			// all accessory keys whatever is equipped and a reader can fetch them without checking
			// for presence.
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK),0);
		}	

		// The second accessory slot repeats the first slot's rule against its own _2 keys, reading
		// accessories_id_2 from the same accessory data.
		if(uuData.accessories_id_2!=0)
		{	
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2),uuData.accessories_id_2);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2),Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id_2].accessory_id);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2),Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id_2].rank);
		}
		else
		{	
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_UNIQUEID_2),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_ID_2),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_ACCE_RANK_2),0);
		}	
		//-------------------------

		//武器
		//-------------------------
		string weaponId = string.Empty;
		// The four strings are filled in one loop so that position n in each refers to the same
		// main weapon slot; splitting them on commas gives four lists of equal length.
		string weaponlevel = string.Empty;
		string awakening = string.Empty;
		string exp = string.Empty;

		for(int i = 0;i < uuData.main_weapon_ids.Length;i++)
		{
			// Each pass appends either a value or "0", so weaponId is non-empty from the second
			// pass on and this check places one comma before every element except the first.
			if(weaponId != string.Empty)
			{
				weaponId += ",";
				weaponlevel += ",";
				awakening += ",";
				exp += ",";
			}	
			// A slot ID of 0, or one with no entry in userWeaponData.Data, contributes "0" to all
			// four strings, which keeps positions aligned; for example main_weapon_ids [101, 0],
			// with weapon 101 holding weapon_id 3 and level 10, yields weaponId "3,0" and
			// weaponlevel "10,0".
			weaponId += uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.main_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].weapon_id.ToString() : "0";
			weaponlevel += uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.main_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].level.ToString() : "0";
			awakening += uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.main_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].awakening.ToString() : "0";
			exp += uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.main_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].exp.ToString() : "0";
		}

		// The four strings are added even when main_weapon_ids is empty, in which case each is an
		// empty string.
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_ID),weaponId);
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_LEVEL),weaponlevel);
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_AWAKENING),awakening);
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_MAIN_WEAPON_EXP),exp);
		//-------------------------

		//-------------------------
		string subWeaponId = string.Empty;
		string subWeaponlevel = string.Empty;
		string subAwakening = string.Empty;
		string subExp = string.Empty;

		// Sub weapons use their own four strings built the same way from sub_weapon_ids, so the
		// main and sub lists can differ in length.
		for(int i = 0;i < uuData.sub_weapon_ids.Length;i++)
		{
			if(subWeaponId != string.Empty)
			{
				subWeaponId += ",";
				subWeaponlevel += ",";
				subAwakening += ",";
				subExp += ",";
			}	
			subWeaponId += uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.sub_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].weapon_id.ToString() : "0";
			subWeaponlevel += uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.sub_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].level.ToString() : "0";
			subAwakening += uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.sub_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].awakening.ToString() : "0";
			subExp += uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.sub_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].exp.ToString() : "0";
		}

		// Entry n of each of these four sub weapon values belongs to sub_weapon_ids[n], following
		// the same alignment rule as the main weapons.
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_ID),subWeaponId);
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_LEVEL),subWeaponlevel);
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_AWAKENING),subAwakening);
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SUB_WEAPON_EXP),subExp);

		//-------------------------
		//スキンID
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_ID),uuData.skin_id);							
		//覚醒レベル
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_AWAKENING),uuData.awake);
		//コマンドリスト
		str = string.Empty;
		// str was cleared just above, so this joins only commandIndexList, giving for example
		// "0,2,1" for [0, 2, 1] and an empty string for an empty list.
		for (int i=0; i < uuData.commandIndexList.Count; i++)
		{
			if (i == 0) {
				str += uuData.commandIndexList[i];
			} else {
				str += "," + uuData.commandIndexList[i];			
			}
		}
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_INDEX_LIST),str);

		//闘気レベル
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_EXP_LIGHT_LV),uuData.exp_light_lv);

		//コマンドランク
		string rankStr = string.Empty;
		// Command ranks are joined with a colon rather than a comma, so [1, 3, 2] becomes "1:3:2",
		// and a reader must split this one value on ':'.
		for (int i=0; i < uuData.commandRanks.Count; i++)
		{
			if (i == 0) {
				rankStr += uuData.commandRanks[i];
			} else {
				rankStr += ":" + uuData.commandRanks[i];			
			}
		}
		hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_COMMAND_RANKS),rankStr);
		//解放済スキン
		string skinList = string.Empty;
		// unit_id is passed through Convert.ToInt32 to key userSkinData.Data; a value that is not
		// a valid Int32 makes Convert.ToInt32 throw, and a unit with no entry leaves skinList
		// empty.
		if (Singleton<GameDataManager>.Instance.userSkinData.Data.ContainsKey(System.Convert.ToInt32(uuData.unit_id))) {
			// The unlocked skin entries for the unit are joined with commas in their stored order,
			// with the key converted and looked up again on each pass.
			for (int i = 0; i < Singleton<GameDataManager>.Instance.userSkinData.Data[System.Convert.ToInt32(uuData.unit_id)].Count; ++i) {
				if (i == 0) {
					skinList += Singleton<GameDataManager>.Instance.userSkinData.Data[System.Convert.ToInt32(uuData.unit_id)][i];
				} else {
					skinList += "," + Singleton<GameDataManager>.Instance.userSkinData.Data[System.Convert.ToInt32(uuData.unit_id)][i];			
				}
			}
		}
		// UNIT_SKIN_LIST is always added, as an empty string when no skins are recorded for the
		// unit.
		hash.Add (lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.UNIT_SKIN_LIST), skinList);
	}
	/// <summary>
	/// NPCAユニットを追加
	/// </summary>
	/// <param name="hash">Hash.</param>
	/// <param name="uuData">User unit data.</param>
	public void AddHashNPCA(ExitGames.Client.Photon.Hashtable hash,UserUnitData uuData)
	{
		// Unlike AddHashLeaderUnit, a null uuData is accepted; both branches add the same set of
		// keys, so the hash has an identical key set whether or not the NPC slot is filled.
		if(uuData != null)
		{
			string str = string.Empty;

			// A filled slot writes the same fields as the leader path but under the NPC_..._A
			// keys, and also needs uuData.unitDM to be set for the job ID.
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A),uuData.id);//ユーザーユニットデータのID（サーバーのユーザーユニットパラメータのIDと対応する）

			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A),uuData.unit_id);	  //ユニットID

			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_JOB_ID_A),uuData.unitDM.job_id);		  //職業

			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A),uuData.level); 			  //LV

			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A),uuData.limit_over_num);	//限界突破

			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A),uuData.exp);								//EXP

			//コマンドID
			//------------------------------------------------
			for (int i=0; i < uuData.commandList.Count; i++)
			{
				// Same comma join as the leader's command list: [5, 12, 7] becomes "5,12,7", and
				// an empty list gives an empty string.
				if (i == 0) {
					str += uuData.commandList[i];
				} else {
					str += "," + uuData.commandList[i];			
				}
			}
			//------------------------------------------------
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A),str);

			//防具
			//-------------------------
			if(uuData.accessories_id!=0)
			{	
				// Same accessory rule as the leader: a nonzero ID is looked up with no ContainsKey
				// guard, while zero sends 0 for all three keys.
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A),uuData.accessories_id);
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A),Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id].accessory_id);
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A),Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id].rank);
			}
			else
			{	
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A),0);
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A),0);
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A),0);
			}	

			if(uuData.accessories_id_2!=0)
			{	
				// The second NPC accessory slot follows the same rule with the _A_2 keys.
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2),uuData.accessories_id_2);
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2),Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id_2].accessory_id);
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2),Singleton<GameDataManager>.Instance.userAccessoryData.Data[uuData.accessories_id_2].rank);
			}
			else
			{	
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2),0);
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2),0);
				hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2),0);
			}	
			//-------------------------

			//武器
			//-------------------------
			string weaponId = string.Empty;
			string weaponlevel = string.Empty;
			string awakening = string.Empty;
			string exp = string.Empty;

			for(int i = 0;i < uuData.main_weapon_ids.Length;i++)
			{
				// As in the leader path, every pass appends something, so this puts a comma before
				// every element except the first.
				if(weaponId != string.Empty)
				{
					weaponId += ",";
					weaponlevel += ",";
					awakening += ",";
					exp += ",";
				}	
				// Zero or unknown main weapon IDs become "0" in all four strings, keeping entry n
				// of each tied to main_weapon_ids[n].
				weaponId += uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.main_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].weapon_id.ToString() : "0";
				weaponlevel += uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.main_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].level.ToString() : "0";
				awakening += uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.main_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].awakening.ToString() : "0";
				exp += uuData.main_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.main_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.main_weapon_ids[i]].exp.ToString() : "0";
			}

			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A),weaponId);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A),weaponlevel);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A),awakening);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A),exp);
			//-------------------------

			//-------------------------
			string subWeaponId = string.Empty;
			string subWeaponlevel = string.Empty;
			string subAwakening = string.Empty;
			string subExp = string.Empty;

			for(int i = 0;i < uuData.sub_weapon_ids.Length;i++)
			{
				if(subWeaponId != string.Empty)
				{
					subWeaponId += ",";
					subWeaponlevel += ",";
					subAwakening += ",";
					subExp += ",";
				}	
				// Sub weapon values are aligned the same way, one entry per element of
				// sub_weapon_ids.
				subWeaponId += uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.sub_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].weapon_id.ToString() : "0";
				subWeaponlevel += uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.sub_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].level.ToString() : "0";
				subAwakening += uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.sub_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].awakening.ToString() : "0";
				subExp += uuData.sub_weapon_ids[i] != 0 && Singleton<GameDataManager>.Instance.userWeaponData.Data.ContainsKey(uuData.sub_weapon_ids[i]) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[uuData.sub_weapon_ids[i]].exp.ToString() : "0";
			}

			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A),subWeaponId);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A),subWeaponlevel);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A),subAwakening);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A),subExp);
			//-------------------------
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A),uuData.skin_id);							
			//覚醒レベル
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A),uuData.awake);


			// str is cleared only after the command list has been added under NPC_COMMAND_A, then
			// reused for the command index list.
			str = string.Empty;
			for (int i=0; i < uuData.commandIndexList.Count; i++)
			{
				if (i == 0) {
					str += uuData.commandIndexList[i];
				} else {
					str += "," + uuData.commandIndexList[i];			
				}
			}
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A),str);

			//闘気レベル
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A),uuData.exp_light_lv);

			//コマンドランク
			string rankStr = string.Empty;
			// Colon separator again, as for the leader's ranks, so a reader splits
			// NPC_COMMAND_RANKS_A on ':'.
			for (int i=0; i < uuData.commandRanks.Count; i++)
			{
				if (i == 0) {
					rankStr += uuData.commandRanks[i];
				} else {
					rankStr += ":" + uuData.commandRanks[i];			
				}
			}
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A),rankStr);
			//解放済スキン
			string skinList = string.Empty;
			// Same Convert.ToInt32 lookup into userSkinData.Data as the leader path; a unit with
			// no entry sends an empty string.
			if (Singleton<GameDataManager>.Instance.userSkinData.Data.ContainsKey(System.Convert.ToInt32(uuData.unit_id))) {
				for (int i = 0; i < Singleton<GameDataManager>.Instance.userSkinData.Data[System.Convert.ToInt32(uuData.unit_id)].Count; ++i) {
					if (i == 0) {
						skinList += Singleton<GameDataManager>.Instance.userSkinData.Data[System.Convert.ToInt32(uuData.unit_id)][i];
					} else {
						skinList += "," + Singleton<GameDataManager>.Instance.userSkinData.Data[System.Convert.ToInt32(uuData.unit_id)][i];			
					}
				}
			}
			hash.Add (lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A), skinList);
		}
		else
		{
			// For an empty slot, numeric fields get 0 and the command, command index, rank and
			// skin list fields get string.Empty.
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A),0);    
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ID_A),0);	          
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LV_A),0);	          
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_JOB_ID_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_LIMIT_OVER_NUM_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_A),string.Empty);

			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A),0);	
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A),0);		
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A),0);		
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_UNIQUEID_A_2),0);	
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_ID_A_2),0);		
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_ACCE_RANK_A_2),0);		

			// The weapon fields here are the integer 0, not a string such as the "0" the filled
			// branch builds, so a reader of these keys has to accept either type.
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_ID_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_LEVEL_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_AWAKENING_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_MAIN_WEAPON_EXP_A),0);

			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_ID_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_LEVEL_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_AWAKENING_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SUB_WEAPON_EXP_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_ID_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_AWAKENING_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_INDEX_LIST_A),string.Empty);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_EXP_LIGHT_LV_A),0);
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_COMMAND_RANKS_A),string.Empty);
			// This is the last of the keys the filled branch writes, so both branches finish with
			// the same key set.
			hash.Add(lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.NPC_SKIN_LIST_A),string.Empty);
		}

	}
}
