/*
 * Stores per-event point totals, built from a JSON array of objects with event_id and point and
 * keyed by the string form of the event id. A null payload leaves the previous data in place; a
 * non-array payload leaves it empty.
 */
using System;
using System.Collections.Generic;

public class UserEventDataController : SuperDataController {
	public Dictionary<string, UserEventData> Data { get; private set; }

	// 初期化
	void Awake() {
		Data = new Dictionary<string, UserEventData>();
	}

	// サーバーからのJSONからデータ作成
	public override void SetData(LitJson.JsonData json) {
		if (json == null)
			return;

		// 一旦リストを空にする
		Data.Clear();

		lock(Data) {
		
			// JSON配列ならデータをセットへ
			if (json.IsArray) {
				for (int i = 0; i < json.Count; i++) {
					UserEventData tmp = new UserEventData();
					tmp.Set(json[i]);
					// Add throws if two elements share an event_id.
					Data.Add(tmp.eventId.ToString(), tmp);
				}
			}
		}
	}

	// 指定IDの記録を返す
	public UserEventData GetData(long id) {
		// Scans the values and compares eventId, so callers pass the number rather than the key
		// string.
		foreach (var data in Data) {
			if(data.Value.eventId == id) return data.Value;
		}
		return null;
	}
}

public class UserEventData:BaseGameData {
	public long			eventId				{get; private set;}
	public long			point				{get; private set;}

	public void Set(LitJson.JsonData json) {
		eventId					= Convert.ToInt64(json["event_id"].ToString());
		point					= Convert.ToInt64(json["point"].ToString());
	}
}
