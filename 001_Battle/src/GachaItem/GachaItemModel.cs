/*
 * Holds the data for one gacha item battle, parsed from the server's JSON. The constructor handles
 * two shapes: when "event_id" is present it reads event point data and takes the five enemy IDs
 * from the cached event data for that event; otherwise it reads contribute point data, box info,
 * remaining counts and enemy IDs from the JSON itself. Both shapes fill the per-wave battle data,
 * draw assets and add assets, hand DrawAssets to the UI controller, and set simple mode when there
 * is exactly one battle entry. UpdateData later refreshes only the box info and remaining counts.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Battle;
using Guild;

namespace GachaItem
{
	public class GachaItemModel
	{
		/// <summary>
		/// BattleSceneが処理に使用するフラグ
		/// トレジャー等ではシンプルなモードで演出の変更を判別
		/// </summary>
		public bool IsSimpleGacha;
		
		// レアガ表示用のアセット群
		public bool IsAssetsLoaded;

		public int EventID;
		public int EventItemID;
		public int EventItemCount;

		public int MainUnitID;
		public int BackgroundID;

		/// <summary>
		/// Enemy unit IDs checked in order by the actor's hit scoring; a unit matching none of
		/// Enemy01ID to Enemy04ID gets the top score.
		/// </summary>
		public int Enemy01ID;
		public int Enemy02ID;
		public int Enemy03ID;
		public int Enemy04ID;
		public int Enemy05ID;
		
		public long event_before_point;
		public long event_after_point;

		public UnitBundle MainUnitBundle;
		public Texture2D EventIconTex;
		/// <summary>
		/// One entry per wave, read at index CurrentWave - 1 for the drop point check.
		/// </summary>
		public List<BattleData> BattleDataList = new List<BattleData>();
		/// <summary>
		/// Also read per wave at CurrentWave - 1 for the reward box type, and handed to the UI
		/// controller as item box data.
		/// </summary>
		public List<DrawAssets> DrawAssets = new List<DrawAssets>();
		public List<AddAssets> AddAssets = new List<AddAssets>();
		/// <summary>
		/// Keyed by enemy unit ID; each enemy actor builds its model from the entry for its own ID.
		/// </summary>
		public Dictionary<int, UnitBundle> EnemyUnitBundles = new Dictionary<int, UnitBundle>();
		/// <summary>
		/// Keyed by skill ID; the actor skill component looks skills up here.
		/// </summary>
		public Dictionary<int, Skill> Skills = new Dictionary<int, Skill>();
		public Object BackgroundAsset;
		public GameObject AllyBaseAnimation;

		/// <summary>
		/// Holds the JSON key "over_flag" and stays 0 when the key is absent.
		/// </summary>
		public int over_falg;
		public OverMessage over_message = new OverMessage();
		/// <summary>
		/// Filled only by the non-event shape; all of these except schedule_id are refreshed by
		/// UpdateData.
		/// </summary>
		public int max_remaining_count;
		public int remaining_count;
		public int schedule_id;
		public List<BoxInfoData> box_infos = new List<BoxInfoData>();
		public int gold_remaining_flag;
		public int use_event_item_id;
		
		/// <summary>
		/// The presence of "event_id" chooses the shape; inside each shape the required keys are
		/// read directly, while the optional over_flag and over_message keep their defaults when
		/// missing.
		/// </summary>
		public GachaItemModel(JsonData gachaJson)
		{
			if(gachaJson.KeyExists("event_id")) {
				//通常ル−チン
				if(gachaJson != null) {
					MainUnitID  = gachaJson["main_unit_id"].ToInt32();
					BackgroundID  = gachaJson["bg_id"].ToInt32();
					EventItemID = gachaJson["add_event_point"]["event_item_id"].ToInt32();
					EventItemCount = gachaJson["add_event_point"]["count"].ToInt32();
					EventID = gachaJson["event_id"].ToInt32();
					event_before_point = gachaJson["event_point_data"]["before_point"].ToInt64();
					event_after_point = gachaJson["event_point_data"]["after_point"].ToInt64();

					use_event_item_id = gachaJson["use_event_item_id"].ToInt32();

					// over_flag and over_message are optional.
					if (gachaJson.KeyExists("over_flag")) over_falg = gachaJson["over_flag"].ToInt32();
					if (gachaJson.KeyExists("over_message"))
					{
						over_message.Set(gachaJson["over_message"]);
					}

					// Battle entries keep the JSON array order, so entry 0 belongs to wave 1.
					for(int i = 0; i < gachaJson["treasure_battle_data"].Count; i++) {
						BattleDataList.Add(new BattleData {
							SkillID = gachaJson["treasure_battle_data"][i]["skillid"].ToInt32(),
							Hit 	= gachaJson["treasure_battle_data"][i]["hit"].ToInt32(),
							EnemyID = gachaJson["treasure_battle_data"][i]["enemy_id"].ToInt32(),
							EventItemID = gachaJson["treasure_battle_data"][i]["event_item_id"].ToInt32(),
							DropPoint = gachaJson["treasure_battle_data"][i]["drop_point"].ToInt32(),
						});
					}
					for(int i = 0; i < gachaJson["draw_assets"].Count; i++) {
						this.DrawAssets.Add(new DrawAssets {
							TypeID = gachaJson["draw_assets"][i]["asset_type_id"].ToInt32(),
							ID 	   = gachaJson["draw_assets"][i]["asset_id"].ToInt32(),
							Count  = gachaJson["draw_assets"][i]["asset_count"].ToInt32(),
							BoxType = gachaJson["draw_assets"][i]["box_type"].ToInt32(),
						});
					}
					for(int i = 0; i < gachaJson["add_assets"].Count; i++) {
						this.AddAssets.Add(new AddAssets {
							TypeID = gachaJson["add_assets"][i]["asset_type_id"].ToInt32(),
							ID 	   = gachaJson["add_assets"][i]["asset_id"].ToInt32(),
							Count  = gachaJson["add_assets"][i]["asset_count"].ToInt32(),
							BoxType = gachaJson["add_assets"][i]["box_type"].ToInt32(),
						});
					}
					// Runs once DrawAssets is complete, so the UI controller gets the full list.
					Singleton<GachaItemUIController>.Instance.SetItemBoxData(DrawAssets);
				}
				// Exactly one battle entry means simple mode; zero or more than one does not.
				if(BattleDataList.Count == 1) {
					IsSimpleGacha = true;
				} else {
					IsSimpleGacha = false;
				}
				// Enemy IDs come from the cached event data keyed by EventID, which must already
				// hold this event.
				Enemy01ID = Singleton<GameDataManager>.Instance.eventData.collectEventData[EventID].treasure_battle_data.enemy01_id;
				Enemy02ID = Singleton<GameDataManager>.Instance.eventData.collectEventData[EventID].treasure_battle_data.enemy02_id;
				Enemy03ID = Singleton<GameDataManager>.Instance.eventData.collectEventData[EventID].treasure_battle_data.enemy03_id;
				Enemy04ID = Singleton<GameDataManager>.Instance.eventData.collectEventData[EventID].treasure_battle_data.enemy04_id;
				Enemy05ID = Singleton<GameDataManager>.Instance.eventData.collectEventData[EventID].treasure_battle_data.enemy05_id;
			} else {
				//通常ル−チン
				if(gachaJson != null) {
					MainUnitID  = gachaJson["main_unit_id"].ToInt32();
					BackgroundID  = gachaJson["bg_id"].ToInt32();
					// Contribute shape: the point count is a plain number under
					// add_contribute_point, and the used item comes from item_id instead of
					// use_event_item_id.
					EventItemCount = gachaJson["add_contribute_point"].ToInt32();
					event_before_point = gachaJson["contribute_point_data"]["before_point"].ToInt64();
					event_after_point = gachaJson["contribute_point_data"]["after_point"].ToInt64();

					use_event_item_id = gachaJson["item_id"].ToInt32();

					if (gachaJson.KeyExists("over_flag")) over_falg = gachaJson["over_flag"].ToInt32();
					if (gachaJson.KeyExists("over_message"))
					{
						over_message.Set(gachaJson["over_message"]);
					}

					for(int i = 0; i < gachaJson["treasure_battle_data"].Count; i++) {
						// No event_item_id is read per battle entry in this shape, so it is left
						// unset.
						BattleDataList.Add(new BattleData {
							SkillID = gachaJson["treasure_battle_data"][i]["skillid"].ToInt32(),
							Hit 	= gachaJson["treasure_battle_data"][i]["hit"].ToInt32(),
							EnemyID = gachaJson["treasure_battle_data"][i]["enemy_id"].ToInt32(),
							DropPoint = gachaJson["treasure_battle_data"][i]["drop_point"].ToInt32(),
						});
					}
					for(int i = 0; i < gachaJson["draw_assets"].Count; i++) {
						this.DrawAssets.Add(new DrawAssets {
							TypeID = gachaJson["draw_assets"][i]["asset_type_id"].ToInt32(),
							ID 	   = gachaJson["draw_assets"][i]["asset_id"].ToInt32(),
							Count  = gachaJson["draw_assets"][i]["asset_count"].ToInt32(),
							BoxType = gachaJson["draw_assets"][i]["box_type"].ToInt32(),
						});
					}
					for(int i = 0; i < gachaJson["add_assets"].Count; i++) {
						this.AddAssets.Add(new AddAssets {
							TypeID = gachaJson["add_assets"][i]["asset_type_id"].ToInt32(),
							ID 	   = gachaJson["add_assets"][i]["asset_id"].ToInt32(),
							Count  = gachaJson["add_assets"][i]["asset_count"].ToInt32(),
							BoxType = gachaJson["add_assets"][i]["box_type"].ToInt32(),
						});
					}
					Singleton<GachaItemUIController>.Instance.SetItemBoxData(DrawAssets);
				}
				if(BattleDataList.Count == 1) {
					IsSimpleGacha = true;
				} else {
					IsSimpleGacha = false;
				}
				// Box info, remaining counts, schedule and the gold flag are read only in this
				// shape.
				for(int i = 0; i < gachaJson["box_info"].Count; i++) {
					Guild.BoxInfoData boxinfo = new Guild.BoxInfoData();
					boxinfo.Set(gachaJson["box_info"][i]);
					this.box_infos.Add(boxinfo);
				}
				remaining_count = gachaJson["remaining_count"].ToInt32();
				max_remaining_count = gachaJson["max_remaining_count"].ToInt32();
				schedule_id = gachaJson["schedule_id"].ToInt32();
				gold_remaining_flag = gachaJson["gold_remaining_flag"].ToInt32();

				// Enemy IDs come from the response's treasure_battle object rather than from
				// cached event data.
				Enemy01ID = gachaJson["treasure_battle"]["enemy01_id"].ToInt32();
				Enemy02ID = gachaJson["treasure_battle"]["enemy02_id"].ToInt32();
				Enemy03ID = gachaJson["treasure_battle"]["enemy03_id"].ToInt32();
				Enemy04ID = gachaJson["treasure_battle"]["enemy04_id"].ToInt32();
				Enemy05ID = gachaJson["treasure_battle"]["enemy05_id"].ToInt32();
			}
		}

		/// <summary>
		/// Refreshes after a later draw: box info is rebuilt from scratch rather than appended, the
		/// remaining counts and gold flag are overwritten, and schedule_id and every other field
		/// are kept.
		/// </summary>
		public void UpdateData(JsonData json)
		{
			if(box_infos == null) {
				box_infos = new List<BoxInfoData> ();
			}
			box_infos.Clear();
			//アイテム箱の情報も取得するように
			for(int i = 0; i < json["box_info"].Count; i++) {
				Guild.BoxInfoData boxinfo = new Guild.BoxInfoData();
				boxinfo.Set(json["box_info"][i]);
				this.box_infos.Add(boxinfo);
			}
			
			//ゴールドガシャかどうかと、ガシャの残り回数も取得
			remaining_count = json["remaining_count"].ToInt32();
			max_remaining_count = json["max_remaining_count"].ToInt32();
			gold_remaining_flag = json["gold_remaining_flag"].ToInt32();
		}
	}
}
