/*
 * Holds event reward counts keyed by reward_id, built from a JSON array of objects with reward_id
 * and count. A null payload keeps the old data; a non-array payload empties it.
 */
using System;
using System.Collections.Generic;

public class UserEventRewardDataController : SuperDataController {
	public Dictionary<long, UserEventRewardData> Data { get; private set; }

	// 初期化
	void Awake() {
		Data = new Dictionary<long, UserEventRewardData>();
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
					UserEventRewardData tmp = new UserEventRewardData();
					tmp.Set(json[i]);
					// Add throws if two elements share a reward_id.
					Data.Add(tmp.reward_id, tmp);
				}
			}
		}
	}

	// 指定IDの記録を返す
	public UserEventRewardData GetData(int id) {
		// Scans the values instead of indexing by key; the int id is widened to long for the
		// comparison.
		foreach (var data in Data) {
			if(data.Value.reward_id == id) return data.Value;
		}
		return null;
	}
}

public class UserEventRewardData:BaseGameData {
	public long			reward_id				{get; private set;}
	public int			count				{get; private set;}

	public void Set(LitJson.JsonData json) {
		reward_id					= Convert.ToInt64(json["reward_id"].ToString());
		count						= Convert.ToInt32(json["count"].ToString());
	}
}
