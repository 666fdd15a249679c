/*
 * Holds event master data received as JSON, with one dictionary or object per event kind, plus the
 * data classes that fill their properties from JSON entries. Awake creates the containers. Each
 * setter returns early on null input and otherwise rebuilds its container under a lock on that
 * container. Array-based setters keep their old contents when the input is not an array.
 * SetIndicateData clears on bad input, and the two single-object setters set their field to null
 * on bad input.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// エベントのマスタデータを管理する<see cref="MonoBehaviourCustom"/>のクラスです。
/// </summary>
public class EventDataController : MonoBehaviourCustom {

	/// <summary>
	/// Keyed by RaidEventData.id.
	/// </summary>
	public Dictionary<int, RaidEventData>								raidEventData {get; private set;}
	/// <summary>
	/// Keyed by event_id rather than the entry's own id.
	/// </summary>
	public Dictionary<int, CollectEventData>							collectEventData {get; private set;}
	/// <summary>
	/// Keyed by quest_id, so each quest has at most one rare-monster entry.
	/// </summary>
	public Dictionary<int, RareMonsterData>								rareMonsterData {get; private set;}
	public Dictionary<int, IndicateData>								indicateData {get; private set;}
	public Dictionary<int, CollectEventData>							collectSoloEventData {get; private set;}
	public RareMonsterEventData											rareMonsterEventData {get; private set;}
	public ExperienceData												experienceData {get; private set;}
	public Dictionary<int, TowerData>									towerData {get; private set;}

	private void Awake() {
		raidEventData = new Dictionary<int, RaidEventData>();
		collectEventData = new Dictionary<int, CollectEventData>();
		rareMonsterData = new Dictionary<int, RareMonsterData>();
		indicateData = new Dictionary<int, IndicateData>();
		collectSoloEventData = new Dictionary<int, CollectEventData>();
		rareMonsterEventData = new RareMonsterEventData();
		experienceData = new ExperienceData();
	}


//		===== Date セッター =====
	public void SetRaidEventData(JsonData json) {
		
		if (json == null) {
			return;
		}
		// The array check runs after taking the lock and before clearing, so input that is not an
		// array leaves the previous entries in place.
		lock (raidEventData) {
			if (!(json.IsArray)) {
				return;
			}
			raidEventData.Clear();
			for (int i = 0; i < json.Count; i++) {
				RaidEventData redd = new RaidEventData();
				redd.Set(json[i]);
				// Dictionary.Add throws if two entries share an id; entries added before the
				// duplicate remain in the dictionary.
				raidEventData.Add(redd.id,redd);
			}
		}
	}
	public void SetCollectEventData(JsonData json) {
		
		if (json == null) {
			return;
		}
		lock (collectEventData) {
			if (!(json.IsArray)) {
				return;
			}
			collectEventData.Clear();
			for (int i = 0; i < json.Count; i++) {
				CollectEventData ced = new CollectEventData();
				ced.Set(json[i]);
				collectEventData.Add(ced.event_id,ced);
			}
		}
	}
	public void SetRareMonsterEventData(JsonData json) {

		if (json == null) {
			return;
		}
		// The field gets a new object before the lock, so the lock is taken on that new instance
		// and not on the object earlier readers may hold.
		rareMonsterEventData = new RareMonsterEventData();
		lock (rareMonsterEventData) {
			if (!(json.IsObject)) {
				// Input that is not an object sets the field to null, so readers have to check for
				// null.
				rareMonsterEventData = null;
				return;
			}
			// Uses SetData, which reads the same keys as Set.
			rareMonsterEventData.SetData(json);
		}
	}

    
	public void SetRareMonsterData(JsonData json) {
		
		
		if (json == null) {
			return;
		}
		lock (rareMonsterData) {
			// As with the raid data, input that is not an array leaves the old entries untouched.
			if (!(json.IsArray)) {
				return;
			}
			rareMonsterData.Clear();
			for (int i = 0; i < json.Count; i++) {
				RareMonsterData rmd = new RareMonsterData();
				rmd.Set(json[i]);
				rareMonsterData.Add(rmd.quest_id,rmd);
			}
		}
	}
	
	public void SetIndicateData(JsonData json) {
		
		if (json == null) {
			return;
		}
		lock (indicateData) {
			// Unlike the array setters, input that is not an object clears the existing entries.
			if (!(json.IsObject)) {
				indicateData.Clear();
				return;
			}
			indicateData.Clear();
			// Expects an object with keys "0", "1", … plus one "twitter_url" key, which is why the
			// loop stops at Count - 1. For example, keys "0", "1" and "twitter_url" give Count 3,
			// so i runs over 0 and 1. Every entry receives the same URL.
			for (int i = 0; i < json.Count - 1; i++) {
				IndicateData id = new IndicateData();
				id.SetData(json[i.ToString()], json["twitter_url"].ToString());
				// Keyed by event_id; a repeated event_id makes Add throw.
				indicateData.Add(id.event_id,id);
			}
		}
	}
	
	public void SetCollectSoloEventData(JsonData json) {
		
		if (json == null) {
			return;
		}
		lock (collectSoloEventData) {
			if (!(json.IsArray)) {
				return;
			}
			// Uses the same entry format as SetCollectEventData but fills a separate dictionary
			// for solo events.
			collectSoloEventData.Clear();
			for (int i = 0; i < json.Count; i++) {
				CollectEventData ced = new CollectEventData();
				ced.Set(json[i]);
				collectSoloEventData.Add(ced.event_id,ced);
			}
		}
	}

	public void SetCollectExperienceData(JsonData json) {
		
		if (json == null) {
			return;
		}
		// Follows the same replace-then-null pattern as SetRareMonsterEventData.
		experienceData = new ExperienceData();
		lock (experienceData) {
			if (!(json.IsObject)) {
				experienceData = null;
				return;
			}
			experienceData.SetData(json);
		}
	}
	
	public void ClearExperienceData() {
		// After this call experienceData is null until SetCollectExperienceData succeeds again.
		experienceData = null;
	}

}

/// <summary>
/// 踏破レイドのリザルト画面に渡す用のデータ。
/// 本体は、サーバから来るのでレイドとは別のデータを見る
/// </summary>
public class RaidResultData {
	// 挑戦成否
	public bool isSuccess;

	// レイドのID
	public int id;
	
	// 今回参加したユーザー数（チャレンジ人数）
	public long joinNum;  
	
	// 獲得したポイント
	public long point;
}

// ----------------------
// EventData
// ----------------------

	/// <summary>
	/// レイドバトルイベントマスターデータ
	/// </summary>
	public class RaidEventData : BaseGameData {
		
		public int id {get; private set;}
		public string name {get; private set;}
		public string file {get; private set;}
		public long boss_hp {get; private set;}
		public int kill_bonus {get; private set;}
		public int time_limit {get; private set;}	// 残り時間
		public float position {get; private set;}
		public int schedule_type {get; private set;}
		public int schedule_value01 {get; private set;}
		public int schedule_value02 {get; private set;}
		public int schedule_value03 {get; private set;}
		/// <summary>
		/// Keeps the raw JSON node so the raid instance can be read later without a separate type.
		/// </summary>
		public LitJson.JsonData raid_instance {get; private set;}   // RaidInstanceを書き出し
		public string url {get; private set;}

		/// <summary>
		/// Every key is read without a KeyExists check, unlike the optional keys in
		/// CollectEventData.Set.
		/// </summary>
		public void Set(LitJson.JsonData json) {
			
			this.id = json["id"].ToInt32();
			this.name = json["name"].ToString();
			this.file = json["file"].ToString();
			this.boss_hp = json["boss_hp"].ToInt64();
			this.kill_bonus = json["kill_bonus"].ToInt32();
			this.time_limit = json["time_limit"].ToInt32();
			this.position = json["position"].ToSingle();
			this.schedule_type = json["schedule_type"].ToInt32();
			this.schedule_value01 = json["schedule_value01"].ToInt32();
			this.schedule_value02 = json["schedule_value02"].ToInt32();
			this.schedule_value03 = json["schedule_value03"].ToInt32();		
			this.raid_instance = json["raid_instance"];
			this.url = json["url"].ToString ();
		}
	}
	
	/// <summary>
	/// コラボイベントマスターデータ
	/// </summary>
	public class CollectEventData : BaseGameData {
		
		public int id {get; private set;}
		public int event_id {get; private set;}
		public int priority {get; private set;}
		public string name {get; private set;}
		public string file {get; private set;}
		public int event_type {get; private set;}
		public int schedule_type {get; private set;}
		public int schedule_value01 {get; private set;}
		public int schedule_value02 {get; private set;}
		public int schedule_value03 {get; private set;}
		public int schedule_value04 {get; private set;}
		public int schedule_value05 {get; private set;}
		public string url {get; private set;}
        public string tower_url { get; private set; }
        public int treasurebattle_flag { get; private set; }    /// お宝敵
        public int hint_group_id { get; private set; }
        public int multi_flag { get; private set; }
		public int ranking_flag {get; private set;}             /// ソロ用イベントランキング表示
		/// <summary>
		/// The list is created once per object and Set only appends to it, so calling Set twice on
		/// the same object repeats the tower IDs.
		/// </summary>
		public List<int>	TowerData = new List<int>();
		public TreasureBattleData treasure_battle_data {get; private set;}   // TreasureBattleを書き出し
		
		public void Set(LitJson.JsonData json) {
			
			this.id = json["id"].ToInt32();
			this.event_id = json["event_id"].ToInt32();
			this.priority = json["priority"].ToInt32();
			this.name = json["name"].ToString();
			this.file = json["file"].ToString();
			this.event_type = json["event_type"].ToInt32();
			
			this.schedule_type = json["schedule_type"].ToInt32();
			this.schedule_value01 = json["schedule_value01"].ToInt32();
			this.schedule_value02 = json["schedule_value02"].ToInt32();
			this.schedule_value03 = json["schedule_value03"].ToInt32();
			this.schedule_value04 = json["schedule_value04"].ToInt32();
			this.schedule_value05 = json["schedule_value05"].ToInt32();
			this.url = json["url"].ToString();

            // Optional keys: when absent, the properties keep their defaults (null for tower_url,
            // 0 for the flags and hint_group_id).
            if(json.KeyExists("tower_url")) {
                this.tower_url = json["tower_url"].ToString();
            }

            if(json.KeyExists("treasurebattle_flag")) {
                treasurebattle_flag = json["treasurebattle_flag"].ToInt32();
			}

            if(json.KeyExists("hint_group_id")) {
                hint_group_id = json["hint_group_id"].ToInt32();
			}

            if(json.KeyExists("multi_flag")) {
                multi_flag = json["multi_flag"].ToInt32();
			}

            if (json.KeyExists("ranking_flag")) {
                ranking_flag = json["ranking_flag"].ToInt32();
            }

			// TreasureBattleData作成
			if (json.KeyExists("treasure_battle")){
				// treasure_battle_data is created only when the value is a JSON object; otherwise
				// it stays null.
				if(json["treasure_battle"].IsObject){
					treasure_battle_data = new TreasureBattleData();
					
					treasure_battle_data.Set (json["treasure_battle"]);
				}	
			}
			
			if(json.KeyExists("tower_data")) {
				// Each element of tower_data is converted to an int and added in array order.
				for(int i = 0; i < json["tower_data"].Count; i++) {
					TowerData.Add(json["tower_data"][i].ToInt32());
				}
			}
		}
	}
	
	
	/// <summary>
	/// 激レアモンスター召喚イベントマスターデータ
	/// </summary>
	public class RareMonsterData : BaseGameData {
		
		public int id {get; private set;}
		public int quest_id {get; private set;}
		public int raremonster_rate {get; private set;}
		
		public void Set(LitJson.JsonData json) {
			
			this.id = json["id"].ToInt32();
			this.quest_id = json["quest_id"].ToInt32();
			this.raremonster_rate = json["raremonster_rate"].ToInt32();
		}
	}
	
	/// <summary>
	/// チラ見せイベントマスターデータ
	/// </summary>
	public class IndicateData : BaseGameData {
		
		public int id {get; private set;}
		public int event_id {get; private set;}
		public int raid_flag {get; private set;}
		public int day_index {get; private set;}
		public int status {get; private set;}
		public int time_index  {get; private set;}
		public int time_start {get; private set;}
		public int time_end {get; private set;}
		public string twitterURL {get; private set;}
		
		/// <summary>
		/// Empty on purpose in effect: IndicateData is filled only by SetData, because the shared
		/// twitter URL sits outside the entry's own JSON.
		/// </summary>
		public void Set(LitJson.JsonData json) {
		}
		
		public void SetData(LitJson.JsonData json, string _twitterURL) {
			this.id = json["id"].ToInt32();
			this.event_id = json["event_id"].ToInt32();
			this.raid_flag = json["raid_flag"].ToInt32();
			this.day_index = json["day_index"].ToInt32();
			this.status = json["status"].ToInt32();
			this.time_index = json["time_index"].ToInt32();
			this.time_start = json["time_start"].ToInt32();
			this.time_end = json["time_end"].ToInt32();
			this.twitterURL =  _twitterURL;
		}
	}
	
	/// <summary>
	/// 体験イベントマスターデータ
	/// </summary>
	public class ExperienceData : BaseGameData {
		
		public int release_type {get; private set;}
		public int remaining {get; private set;}
		public int start_time {get; private set;}
		public int end_time {get; private set;}
		
		/// <summary>
		/// Empty; EventDataController fills this type only through SetData.
		/// </summary>
		public void Set(LitJson.JsonData json) {
			
		}
		
		public void SetData(LitJson.JsonData json) {
			
			this.release_type = json["release_type"].ToInt32();
			this.remaining = json["remaining"].ToInt32();
			this.start_time = json["start_time"].ToInt32();
			this.end_time = json["end_time"].ToInt32();
		}
	}
	
	/// <summary>
	/// 激レアモンスター召喚モンスターマスターデータ
	/// </summary>
	public class RareMonsterEventData : BaseGameData {
		
		public int id {get; private set;}
		public int multibonus_flag {get; private set;}
		public int fever_rate {get; private set;}
		public int raremonster_rate {get; private set;}
		public int schedule_type {get; private set;}
		public int value01 {get; private set;}
		public int value02 {get; private set;}
		
		public void Set(LitJson.JsonData json) {
			
			this.id = json["id"].ToInt32();
			this.multibonus_flag = json["multibonus_flag"].ToInt32();
			this.fever_rate = json["fever_rate"].ToInt32();
			this.raremonster_rate = json["raremonster_rate"].ToInt32();
			this.value01 = json["value01"].ToInt32();
			this.value02 = json["value02"].ToInt32();

		}
		
		/// <summary>
		/// Reads exactly the same keys as Set, so either method gives the same result.
		/// </summary>
		public void SetData(LitJson.JsonData json) {
			
			this.id = json["id"].ToInt32();
			this.multibonus_flag = json["multibonus_flag"].ToInt32();
			this.fever_rate = json["fever_rate"].ToInt32();
			this.raremonster_rate = json["raremonster_rate"].ToInt32();
			this.value01 = json["value01"].ToInt32();
			this.value02 = json["value02"].ToInt32();
			
		}
	}
	
	/// <summary>
	/// 塔イベントマスターデータ
	/// </summary>
	public class TowerData : BaseGameData {
		
		public int id {get; private set;}
		public int event_id {get; private set;}
		public int priority {get; private set;}
		public string name {get; private set;}
		public string file {get; private set;}
		public int event_type {get; private set;}	
		
		/// <summary>
		/// Every key is required here in the same way as in RaidEventData.Set.
		/// </summary>
		public void Set(LitJson.JsonData json) {
			
			this.id = json["id"].ToInt32();
			this.event_id = json["event_id"].ToInt32();
			this.priority = json["priority"].ToInt32();
			this.name = json["name"].ToString();
			this.file = json["file"].ToString();
			this.event_type = json["event_type"].ToInt32();
		}
	}
