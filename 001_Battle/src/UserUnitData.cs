/*
 * Holds one owned unit's state, parsed from server JSON, and derives its battle stats from master
 * tables cached in CacheManager. Setting unit_id loads the unit master model. Setting level runs
 * UpdateUnit, which resets the stats to base, adds growth per level stage, then adds awakening
 * bonuses, so unit_id must be set before level. The loaders call UpdateUnit once more at the end,
 * after awake is known. Each of the seven command slots is kept as a comma-separated rank string
 * plus a chosen index, and commandList holds the number picked from each pair.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserUnitData : BaseGameData
{
	private long _unit_id;
	private int _level;
	private int _awake;
	private UnitAwakeningDataModel _AwakeDM;
	// ユーザのユニットデータ
	public long id { get; private set; }
	public long unit_id
	{
		get{
			return this._unit_id; 
		}
		// Assigning an id also replaces unitDM with the master model stored under the id's string
		// form, and every stat calculation reads that model.
		set{ 
			this._unit_id = value; 
			this.unitDM = CacheManager.UnitMasterData[value.ToString()];
		}
	}

	/// <summary>
	/// The private setter recomputes all stats, so unitDM must already be loaded when a level is
	/// assigned.
	/// </summary>
	public int level
	{
		get{
			return this._level; 
		}
		private set{ 
			this._level = value; 
			UpdateUnit ();
		}
	}

	/// <summary>
	/// Falls back to 999 when rarity data or unitDM is missing; otherwise each limit break adds 5
	/// to the rarity cap, e.g. 2 breaks with a cap of 50 give 60.
	/// </summary>
	public int max_lv
	{
		get
		{
			if(CacheManager.RarityMasterData == null || this.unitDM == null){
				return 999;	
			}else{
				return (this.limit_over_num * 5) + CacheManager.RarityMasterData [this.unitDM.rarity.ToString()].max_lv;
			}
		}
	}

	public int exp  { get; private set; }
	public int limit_over_num  { get; private set; }	// 限界突破回数
	public int hp  { get; private set; }		//HP
	public int atk  { get; private set; }		//攻撃力
	public int agi  { get; private set; }		//デバフ耐性(敏捷度)
	public int knock_back_regist  { get; private set; }
	public string created_time  { get; private set; }	//作成した時刻
	public string updated_time  { get; private set; }	//アップデートした時刻
	public int skill_id  { get; private set; }
	public int ability_id  { get; private set; }	// ユーザーエンチャントID.もしくはファンクション何かしらのエンチャントID
	// アクセサリ
	public long accessories_id  { get; private set; }

	// アクセサリ２
	public long accessories_id_2  { get; private set; }
	// マスターデータ
	public UnitDataModel unitDM  { get; private set; }

	/// <summary>
	/// One entry per command slot, produced by GetCommandLv from the slot's rank string and chosen
	/// index, e.g. rank "1,3,5" with index 2 gives 5.
	/// </summary>
	public List<int> commandList  { get; private set; }

	/// <summary>
	/// Chosen position within each slot's rank string; 0 also selects the base command skill in
	/// GetCurrentSkillId.
	/// </summary>
	public List<int> commandIndexList  { get; private set; }

	/// <summary>
	/// Raw comma-separated rank strings, one per slot, in the same order as commandIndexList.
	/// </summary>
	public List<string> commandRanks  { get; private set; }

	// 装備した武器ID
	public long main_weapon_id  { get; private set; } 
	public long sub_weapon_id  { get; private set; } 

	/// <summary>
	/// Fixed sizes, one main slot and two sub slots, allocated by SetUnitWeaponData and
	/// SetNotUserUnit.
	/// </summary>
	public long[] main_weapon_ids { get; private set; }
	public long[] sub_weapon_ids { get; private set; }

	/// <summary>
	/// A positive value loads the awakening model for that awake level when the unit has awakening
	/// entries; 0 or a missing entry leaves the previous model in place, and the setter itself does
	/// not touch the stats.
	/// </summary>
	public int awake {
		get{
			return this._awake;
		}
		private set{
			this._awake = value; 
			if(this._awake > 0 && CacheManager.UnitAwakeningMasterData.ContainsKey(unitDM.id.ToString())){
				AwakeDM = CacheManager.UnitAwakeningMasterData [unitDM.id.ToString()] [awake.ToString ()];
			}
		}
	}

	public int skin_id { get; private set; }

	/// <summary>
	/// With nothing cached, the getter looks up the model for the current awake level and, if one
	/// is found, adds its bonuses to the stats through AddAwakeParameter before returning it.
	/// </summary>
	public UnitAwakeningDataModel AwakeDM {
		get{
			if(this._AwakeDM != null){
				return this._AwakeDM;
			}else{
				if(this._awake > 0 && CacheManager.UnitAwakeningMasterData.ContainsKey(unitDM.id.ToString())){
					this._AwakeDM = CacheManager.UnitAwakeningMasterData [unitDM.id.ToString()] [awake.ToString ()];
					AddAwakeParameter ();
				}
				return this._AwakeDM;
			}
		}
		private set{
			this._AwakeDM = value;
		}
	}

	public int exp_light_lv { get; private set; }

	/// <summary>
	/// Full load of an owned unit. unit_id comes before level so that the level setter finds
	/// unitDM, and awake is only known after the first stat pass, which the final UpdateUnit
	/// covers.
	/// </summary>
	public void Set( LitJson.JsonData json )
	{
		this.id = System.Convert.ToInt64(json["id"].ToString());
		this.unit_id = System.Convert.ToInt64(json["unit_id"].ToString());
		this.level = System.Convert.ToInt32(json["level"].ToString());
		this.limit_over_num = System.Convert.ToInt32(json["break_limit"].ToString());
		this.exp = System.Convert.ToInt32(json["exp"].ToString());
		this.created_time = json["created_time"].ToString();
		this.updated_time = json["updated_time"].ToString();
		this.accessories_id = System.Convert.ToInt64(json["accessory01_id"].ToString());
		this.accessories_id_2 = System.Convert.ToInt64(json["accessory02_id"].ToString());
		this.main_weapon_id = System.Convert.ToInt64(json["weapon_main_id"].ToString());
		this.sub_weapon_id = System.Convert.ToInt64(json["weapon_sub_id"].ToString());

		this.awake = System.Convert.ToInt32(json["awakening"].ToString());

		SetUnitWeaponData(json);

		this.commandIndexList = new List<int>();
		this.commandIndexList.Add(System.Convert.ToInt32(json["select_command01"].ToString()));
		this.commandIndexList.Add(System.Convert.ToInt32(json["select_command02"].ToString()));
		this.commandIndexList.Add(System.Convert.ToInt32(json["select_command03"].ToString()));
		this.commandIndexList.Add(System.Convert.ToInt32(json["select_command04"].ToString()));
		this.commandIndexList.Add(System.Convert.ToInt32(json["select_command05"].ToString()));
		this.commandIndexList.Add(System.Convert.ToInt32(json["select_command06"].ToString()));
		this.commandIndexList.Add(System.Convert.ToInt32(json["select_command07"].ToString()));

		this.commandRanks = new List<string>();
		this.commandRanks.Add(json["command01"].ToString());
		this.commandRanks.Add(json["command02"].ToString());
		this.commandRanks.Add(json["command03"].ToString());
		this.commandRanks.Add(json["command04"].ToString());
		this.commandRanks.Add(json["command05"].ToString());
		this.commandRanks.Add(json["command06"].ToString());
		this.commandRanks.Add(json["command07"].ToString());

		this.exp_light_lv = System.Convert.ToInt32 (json ["exp_light_lv"].ToString ());

		this.skin_id = System.Convert.ToInt32(json["skin_id"].ToString());

		////////////////////////////////////////////////////////////////////////////////////
		this.commandList = new List<int>();
		// Pairs each rank string with the index at the same position, so commandIndexList needs at
		// least as many entries as commandRanks.
		for (int i=0; i<commandRanks.Count; i++)
		{
			this.commandList.Add(GetCommandLv(commandRanks[i],commandIndexList[i]));
		}

		// Recomputes the stats now that awake is set, because the level setter ran while awake was
		// still unset.
		UpdateUnit();
	}

	// Just for Stage Data
	public void SetNoCommand( LitJson.JsonData json ){
		// Same load as Set but without command slots or skin, so those keep whatever they held
		// before, which is null on a new instance.
		this.id = System.Convert.ToInt64(json["id"].ToString());
		this.unit_id = System.Convert.ToInt64(json["unit_id"].ToString());
		this.level = System.Convert.ToInt32(json["level"].ToString());
		this.limit_over_num = System.Convert.ToInt32(json["break_limit"].ToString());
		this.exp = System.Convert.ToInt32(json["exp"].ToString());
		this.created_time = json["created_time"].ToString();
		this.updated_time = json["updated_time"].ToString();
		this.accessories_id = System.Convert.ToInt64(json["accessory01_id"].ToString());
		this.accessories_id_2 = System.Convert.ToInt64(json["accessory02_id"].ToString());
		this.main_weapon_id = System.Convert.ToInt64(json["weapon_main_id"].ToString());
		this.sub_weapon_id = System.Convert.ToInt64(json["weapon_sub_id"].ToString());

		SetUnitWeaponData(json);

		this.awake = System.Convert.ToInt32(json["awakening"].ToString());

		this.exp_light_lv = System.Convert.ToInt32 (json ["exp_light_lv"].ToString ());

		UpdateUnit();
	}


	/// <summary>
	/// Fills main_weapon_ids and sub_weapon_ids from the JSON arrays when the keys exist, and with
	/// zeros otherwise; the arrays must not hold more entries than these slots.
	/// </summary>
	private void SetUnitWeaponData(LitJson.JsonData json){
		this.main_weapon_ids = new long[1];
		this.sub_weapon_ids = new long[2];
		if(json != null && json.KeyExists("weapon_main_ids")){
			for(int i = 0; i < json["weapon_main_ids"].Count; i++){
				this.main_weapon_ids[i] = System.Convert.ToInt64(json["weapon_main_ids"][i].ToString());
			}
		}else{
			for(int i = 0; i < this.main_weapon_ids.Length; i++){
				this.main_weapon_ids [i] = 0;
			}
		}
		if(json != null && json.KeyExists("weapon_sub_ids")){
			for(int i = 0; i < json["weapon_sub_ids"].Count; i++){
				this.sub_weapon_ids[i] = System.Convert.ToInt64(json["weapon_sub_ids"][i].ToString());
			}
		}else{
			for(int i = 0; i < this.sub_weapon_ids.Length; i++){
				this.sub_weapon_ids [i] = 0;
			}
		}
	}

	// Just for Stage Data
	public UserUnitData SetNoUnit()
	{
		// Gives an empty placeholder whose unitDM has id 0 and an empty name, so code that reads
		// unitDM still finds a model.
		this.id = 0;
		this.unitDM = new UnitDataModel();
		this.unitDM.name = string.Empty;
		this.unitDM.id = 0;
		return this;
	}

	// basically for copy data.
	public UserUnitData Clone(){

		// Assigning unit_id and level here recomputes stats, which the following lines then
		// overwrite with the source's values. The command lists are copied element by element, so
		// the copy can change them independently.
		UserUnitData OutData = new UserUnitData ();
		OutData.id = this.id;
		OutData.unit_id = this.unit_id;
		OutData.level = this.level;
		OutData.hp = this.hp;
		OutData.atk = this.atk;
		OutData.agi = this.agi;
		OutData.knock_back_regist = this.knock_back_regist;
		OutData.created_time = this.created_time;
		OutData.updated_time = this.updated_time;
		OutData.accessories_id = this.accessories_id;
		OutData.accessories_id_2 = this.accessories_id_2;
		OutData.limit_over_num = this.limit_over_num;
		OutData.exp = this.exp;

		OutData.commandList = new List<int>();
		for (int i=0;i<this.commandList.Count;i++) {
			OutData.commandList.Add(this.commandList[i]);
		}
		OutData.commandIndexList = new List<int>();
		for (int i=0;i<this.commandIndexList.Count;i++) {
			OutData.commandIndexList.Add(this.commandIndexList[i]);
		}
		OutData.commandRanks = new List<string>();
		for (int i=0;i<this.commandRanks.Count;i++) {
			OutData.commandRanks.Add(this.commandRanks[i]);
		}

		OutData.main_weapon_id = this.main_weapon_id;
		OutData.sub_weapon_id = this.sub_weapon_id;

		// The weapon id arrays are not copied; clone and source refer to the same arrays.
		OutData.main_weapon_ids = this.main_weapon_ids;
		OutData.sub_weapon_ids = this.sub_weapon_ids;

		OutData.awake = this.awake;

		OutData.exp_light_lv = this.exp_light_lv;

		OutData.skin_id = this.skin_id;

		return OutData;
	}


	/// <summary>
	/// Unlike Clone, the command lists and weapon arrays are shared with origin by reference, so a
	/// change through either object shows in both.
	/// </summary>
	public void Copy(UserUnitData origin){
		this.id = origin.id;
		this.unit_id = origin.unit_id;
		this.level = origin.level;
		this.hp = origin.hp;
		this.atk = origin.atk;
		this.agi = origin.agi;
		this.knock_back_regist = origin.knock_back_regist;
		this.created_time = origin.created_time;
		this.updated_time = origin.updated_time;
		this.accessories_id = origin.accessories_id;
		this.accessories_id_2 = origin.accessories_id_2;
		this.limit_over_num = origin.limit_over_num;
		this.exp = origin.exp;

		this.commandList = origin.commandList;
		this.commandRanks = origin.commandRanks;
		this.commandIndexList = origin.commandIndexList;

		this.main_weapon_id = origin.main_weapon_id;
		this.sub_weapon_id = origin.sub_weapon_id;

		this.main_weapon_ids = origin.main_weapon_ids;
		this.sub_weapon_ids = origin.sub_weapon_ids;

		this.awake = origin.awake;

		this.exp_light_lv = origin.exp_light_lv;

		this.skin_id = origin.skin_id;
	}

	public void AddExp( int Exp )
	{
		this.exp += Exp;
	}

	/// <summary>
	/// Goes through the level setter, so stats are recomputed; no limit to max_lv is applied here.
	/// </summary>
	public void AddLevel( int Up )
	{
		this.level += Up;
	}

	/// <summary>
	/// The order matters: SetLevelParameter resets the stats to base values, so awakening bonuses
	/// must be added after it.
	/// </summary>
	private void UpdateUnit()
	{
		SetLevelParameter();
		AddAwakeParameter();
	}

	/// <summary>
	/// agi stays at its base value here; only hp, atk and knock_back_regist grow with level.
	/// </summary>
	public void SetLevelParameter()
	{
		this.hp = this.unitDM.hp;
		this.atk = this.unitDM.atk;
		this.agi = this.unitDM.agi;
		this.knock_back_regist = this.unitDM.knock_back_regist;

		// The break assumes stages arrive in ascending min_lv order. A stage that lies wholly
		// below the level adds its full width, and the stage containing the level adds level minus
		// min_lv. E.g. stages 1-10 at rate 1.0 and 11-20 at rate 1.5 with hp_grow 10 at level 15
		// give 10*10 + 4*15 = 160 extra hp.
		foreach(GrowStageDataModel i in CacheManager.GrowStageMasterData.Values)
		{
			if(this.level < i.min_lv) break;

			int UpLevel;
			
			// MaxLvが今のLv未満だったら
			if(i.max_lv < this.level)
			{
				// このマスタデータのレベル幅に合わせて計算
				UpLevel = i.max_lv - (i.min_lv - 1);
			}
			else
			{
				// 現在のレンジ以下だったら自身のLv傾斜で計算
				UpLevel = this.level - i.min_lv;
			}
			
			
			// The growth for each level is truncated to an int before multiplying, so fractional
			// growth per level is lost.
			this.hp += (UpLevel * (int)(i.grow_rate * this.unitDM.hp_grow));
			this.atk += (UpLevel * (int)(i.grow_rate * this.unitDM.atk_grow));
			this.knock_back_regist += (UpLevel * (int)(i.grow_rate * this.unitDM.knock_back_grow));
		}
	}

	public void AddAwakeParameter()
	{
		// Adds on top of the current stats, so each call without a prior reset adds the bonus
		// again.
		if(this.awake <= 0 || this.AwakeDM == null) return;

		this.hp += this.AwakeDM.hp;
		this.atk += this.AwakeDM.atk;
		this.agi += this.AwakeDM.agi;
		this.knock_back_regist += this.AwakeDM.knock_back_regist;
	}

	// ユーザーユニットでないユニットセットを取得数　敵とかbingoなどのテスト用
	public UserUnitData SetNotUserUnit(long unitID, int lv, int limitOverNum, int unitExp, List<int> commandList)
	{
		// Builds and returns a new object; this instance is left unchanged. The passed commandList
		// is stored as is, not copied.
		UserUnitData data = new UserUnitData();
		data.id = 0;
		data.unit_id = unitID;
		data.level = lv;
		data.limit_over_num = limitOverNum;
		data.exp = unitExp;
		data.accessories_id = 0;
		data.accessories_id_2
			= 0;
		data.commandList = commandList;
		data.main_weapon_id = 0;
		data.sub_weapon_id = 0;

		data.main_weapon_ids = new long[1];
		data.sub_weapon_ids = new long[2];
		for(int i = 0; i < data.main_weapon_ids.Length; i++){
			data.main_weapon_ids [i] = 0;
		}
		for(int i = 0; i < data.sub_weapon_ids.Length; i++){
			data.sub_weapon_ids [i] = 0;
		}

		return data;
	}
	/// ユーザーユニットでないユニットセットを取得数　敵とかbingoなどのテスト用 << Newバージョン
	/// 
	/// <summary>
	/// Sets the not user unit.
	/// </summary>
	/// <returns>The not user unit.</returns>
	/// <param name="unitID">unit id</param>
	/// <param name="lv">Level</param>
	/// <param name="limitOverNum">Limited break number</param>
	/// <param name="unitExp">Unit experience</param>
	/// <param name="commandIndexList">Command index list</param>
	/// <param name="commandRanks">Command ranks</param>
	/// <param name="exp_light_lv">Bonus Experience</param>
	/// <param name="awake">Awake.</param>
	/// <param name="skin_id">Skin id.</param>
	public static UserUnitData SetNotUserUnit(long unitID, int lv, int limitOverNum, int unitExp, List<int> commandIndexList,List<string> commandRanks, int exp_light_lv = 0, int awake = 0, int skin_id = 0)
	{
		// Reuses the instance overload for the base fields, passing null for commandList, then
		// rebuilds commandList from commandRanks and commandIndexList the same way Set does.
		UserUnitData data = new UserUnitData();
		data = data.SetNotUserUnit(unitID, lv, limitOverNum, unitExp, null);

		data.awake = awake;
		data.exp_light_lv = exp_light_lv;
		data.commandIndexList = commandIndexList;
		data.commandRanks = commandRanks;
		data.commandList = new List<int>();
		for(int i = 0; i < commandRanks.Count; i++){
			data.commandList.Add(data.GetCommandLv(commandRanks[i],commandIndexList[i]));
		}
		data.skin_id = skin_id;

		// Recomputes stats so the awakening bonus for the given awake level is included.
		data.UpdateUnit ();

		return data;
	}

	// レアリティにあった解放条件を取得
	public UnitUnlockDataModel GetUnitUnlock()
	{
		// Steps down from the current level to the nearest level that has an unlock entry for this
		// rarity, e.g. level 23 with entries at 10, 20 and 30 yields the entry for 20. Some entry
		// at or below the level must exist.
		int lv = this.level;
		while (!CacheManager.UnitUnlockMasterData [this.unitDM.rarity.ToString ()].ContainsKey (lv.ToString ())) {
			lv--;
		}
		return CacheManager.UnitUnlockMasterData [this.unitDM.rarity.ToString()][lv.ToString()];
	}

	// レアリティにあった解放条件を取得
	public UnitUnlockDataModel GetAbilityUnlock(int abilityIndex)
	{
		// Returns the first entry, in table enumeration order, whose flag for the requested
		// ability is 1. Any index other than 1 to 4, or no match, gives null.
		var unlocks = new List<UnitUnlockDataModel>(CacheManager.UnitUnlockMasterData[this.unitDM.rarity.ToString()].Values);

		if(abilityIndex == 1)
		{
			return unlocks.Find(x => x.ability01 == 1);
		}
		else if(abilityIndex == 2)
		{
			return unlocks.Find(x => x.ability02 == 1);
		}
		else if(abilityIndex == 3)
		{
			return unlocks.Find(x => x.ability03 == 1);
		}
		else if(abilityIndex == 4)
		{
			return unlocks.Find(x => x.ability04 == 1);
		}
		return null;
	}

	// アビリティからエンチャントの特徴だけ取得
	public List<int> GetAbilityTrait( int abilityId )
	{
		// Checks the ability's three enchant references in order and keeps the id of each one
		// found in the enchant table with a nonzero id; an unknown ability gives an empty list.
		List<int> retList = new List<int>();

		var enchantsList = CacheManager.EnchantMasterData;
		if(CacheManager.AbilityMasterData.ContainsKey(abilityId.ToString()))
		{
			AbilityDataModel data = CacheManager.AbilityMasterData [abilityId.ToString()];
			if(data != null)
			{
				// IDをセットする
				int id = enchantsList.ContainsKey(data.ability1.ToString()) ? enchantsList[data.ability1.ToString()].id : 0;
				if( id != 0 )
				{
					retList.Add( id );
				}

				id = enchantsList.ContainsKey(data.ability2.ToString()) ? enchantsList[data.ability2.ToString()].id : 0;
				if( id != 0 )
				{
					retList.Add( id );
				}

				id = enchantsList.ContainsKey(data.ability3.ToString()) ? enchantsList[data.ability3.ToString()].id : 0;
				if( id != 0 )
				{
					retList.Add( id );
				}
			}
		}
		return retList;
	}
		
	// Newバージョン追加以後
	#region UniqueCommand
	public int GetCommandLv( string command_list , int idx)
	{
		//抽出用string
		string strValue = string.Empty;
		//現在取得した数列インデックス
		int index = 0;
		// Walks the string and collects characters until the comma that ends field idx, counting
		// fields from 0. E.g. for "3,5,2", idx 1 returns 5, and idx 2 is returned at the last
		// character.
		for (int i=0;i<command_list.Length;i++) {
			//if the last index
			if(i == command_list.Length - 1 && index == idx){
				strValue += command_list [i];
				return System.Convert.ToInt32 (strValue);
			}
			if (command_list [i] == ',') {
				//取得したインデックスが今取得したいインデックスならそのまま返す
				if(index == idx){
					return System.Convert.ToInt32(strValue);
				}
				index += 1;
				//抽出用文字列初期化
				strValue = string.Empty;
			}else{
				strValue += command_list [i];
			}
		}
		// Reached when idx is past the last field or the string is empty.
		return 0;
	}
	#endregion

	#region OldVersion
	/// リストで返します Stringで取得した数列を,ごとに切り分けしてリストに格納
	/// 
	/// <summary>
	/// Gets the command lvs.
	/// </summary>
	/// <returns>The command lvs.</returns>
	/// <param name="command_list">Command list.</param>
	public List<int> GetCommandLvs( string command_list )
	{
		//抽出用string
		string strValue = string.Empty;
		// Splits on commas and converts each field, adding the text after the last comma if any,
		// so "3,5,2" gives [3,5,2] and an empty string gives an empty list.
		List<int> commandList = new List<int>();
		
		for (int i=0;i<command_list.Length;i++) {
			if(command_list[i] == ','){
				commandList.Add(System.Convert.ToInt32(strValue));
				//抽出用文字列初期化
				strValue = string.Empty;
			}else{
				strValue += command_list[i];
			}
		}

		//最後の数を格納
		if(strValue != string.Empty){
			commandList.Add(System.Convert.ToInt32(strValue));
		}
		return commandList;
	}
	#endregion

	/// <summary>
	/// Index 0 returns the base command's skill for the slot. Otherwise it collects the distinct
	/// nonzero values of that slot across the unit's awakening entries in enumeration order and
	/// returns entry skill_index - 1. E.g. slot values 0, 501, 501, 602 give [501, 602], and
	/// skill_index 2 returns 602.
	/// </summary>
	public int GetSkillId( int command_index, int skill_index, UnitDataModel data )
	{
		// もともとあるコマンドに着いてるスキルはそのまま返却します
		if( skill_index == 0 )
		{
			return CacheManager.UnitCommandMasterData[data.id.ToString()][command_index.ToString()].skill_id;
		}
		List<int> commands = new List<int>();
		foreach(KeyValuePair<string,UnitAwakeningDataModel> k in CacheManager.UnitAwakeningMasterData[ data.id.ToString() ] )
		{
			switch( command_index )
			{
			case 0: if (k.Value.command01 != 0 && !commands.Contains(k.Value.command01))commands.Add(k.Value.command01); break;
			case 1: if (k.Value.command02 != 0 && !commands.Contains(k.Value.command02))commands.Add(k.Value.command02); break;
			case 2: if (k.Value.command03 != 0 && !commands.Contains(k.Value.command03))commands.Add(k.Value.command03); break;			
			case 3: if (k.Value.command04 != 0 && !commands.Contains(k.Value.command04))commands.Add(k.Value.command04); break;
			case 4: if (k.Value.command05 != 0 && !commands.Contains(k.Value.command05))commands.Add(k.Value.command05); break;
			case 5: if (k.Value.command06 != 0 && !commands.Contains(k.Value.command06))commands.Add(k.Value.command06); break;
			case 6: if (k.Value.command07 != 0 && !commands.Contains(k.Value.command07))commands.Add(k.Value.command07); break;
			}
		}
		// An index past the collected list, including any slot number above 6 where nothing is
		// collected, throws ArgumentOutOfRangeException.
		return commands[ skill_index - 1 ];

	}


	////////////////////// Current Command Setting ////////////////////////////
	public int GetCurrentSkillId( int idx, UnitDataModel data )
	{
		// Same lookup as GetSkillId, but it takes the chosen index from this unit's
		// commandIndexList for slot idx.
		string perkind = this.commandRanks[idx];
		int index = this.commandIndexList[idx];
		// もともとあるコマンドに着いてるスキルはそのまま返却します
		if( index == 0 )
		{
			return CacheManager.UnitCommandMasterData[data.id.ToString()][idx.ToString()].skill_id;
		}
		List<int> commands = new List<int>();
		foreach(KeyValuePair<string,UnitAwakeningDataModel> k in CacheManager.UnitAwakeningMasterData[ data.id.ToString() ] )
		{
			switch( idx )
			{
			case 0: if (k.Value.command01 != 0 && !commands.Contains(k.Value.command01))commands.Add(k.Value.command01); break;
			case 1: if (k.Value.command02 != 0 && !commands.Contains(k.Value.command02))commands.Add(k.Value.command02); break;
			case 2: if (k.Value.command03 != 0 && !commands.Contains(k.Value.command03))commands.Add(k.Value.command03); break;			
			case 3: if (k.Value.command04 != 0 && !commands.Contains(k.Value.command04))commands.Add(k.Value.command04); break;
			case 4: if (k.Value.command05 != 0 && !commands.Contains(k.Value.command05))commands.Add(k.Value.command05); break;
			case 5: if (k.Value.command06 != 0 && !commands.Contains(k.Value.command06))commands.Add(k.Value.command06); break;
			case 6: if (k.Value.command07 != 0 && !commands.Contains(k.Value.command07))commands.Add(k.Value.command07); break;
			}
		}
		 
		return commands[ index - 1 ];
	}
	////////////////////// Current Command Setting ////////////////////////////

	// Only the skin's own bonus: type 0 adds a flat value, any other type a percent of this unit's stat.
	public UnitParameter GetSkinUpParameter( int skinId )
	{
		SkinDataModel skin;
		// An unknown skin id returns null instead of a parameter object.
		if( !CacheManager.SkinMasterData.TryGetValue( skinId.ToString(), out skin ) ) return null;
		UnitParameter param = new UnitParameter();
		param.UnitID = this.unitDM.id;
		// The percent case uses the current stats, which already include level and awakening, e.g.
		// hp 1200 with a skin value of 5 gives 60.
		param.HP = skin.hp_type == 0 ? skin.hp : (int)( this.hp * skin.hp * 0.01f );
		param.Atk = skin.atk_type == 0 ? skin.atk : (int)( this.atk * skin.atk * 0.01f );
		param.Agi = skin.agi_type == 0 ? skin.agi : (int)( this.agi * skin.agi * 0.01f );
		return param;
	}
}
