/*
 * Keeps event multi-quest statuses, built from a JSON object that maps quest id to status and
 * keyed by the raw JSON key string. SetData sends each pair through
 * UserEventMultiQuestData.SetJson, and GetData scans for a matching parsed questId. A null payload
 * keeps the old entries, and a non-object payload leaves the dictionary empty.
 */
using System;
using System.Collections.Generic;

public class UserEventMultiQuestDataController : SuperDataController {
	public Dictionary<string, UserEventMultiQuestData> Data { get; private set; }

	// 初期化
	void Awake() {
		Data = new Dictionary<string, UserEventMultiQuestData>();
	}

	// サーバーからのJSONからデータ作成
	public override void SetData(LitJson.JsonData json) {
		if (json == null)
			return;

		// 一旦リストを空にする
		Data.Clear();

		lock(Data) {
			if (json.IsObject) {
				foreach (var i in json.GetDictionary ()) {
					UserEventMultiQuestData tmp = new UserEventMultiQuestData();
					tmp.SetJson(i.Key, i.Value.ToString());
					// Keys come straight from the JSON object, so each one is unique within a
					// single payload.
					Data.Add(i.Key, tmp);
				}
			}
		}
	}

	// 指定IDの記録を返す
	public UserEventMultiQuestData GetData(long id) {
		foreach (var data in Data) {
			if(data.Value.questId == id) return data.Value;
		}
		return null;
	}
}

public class UserEventMultiQuestData:BaseGameData {
	public long			questId				{get; private set;}
	public int			status				{get; private set;}

	public void Set(LitJson.JsonData json) {
		questId					= Convert.ToInt64(json["quest_id"].ToString());
		status					= Convert.ToInt32(json["status"].ToString());
	}
	public void SetJson(string questIdStr, string statusStr) {
		questId					= ZalviNixExtensions.ToInt32(questIdStr);
		status					= ZalviNixExtensions.ToInt32(statusStr);
	}
}
