/*
 * Stores experience quest statuses from a JSON object that maps quest id to status, using the raw
 * JSON key as the dictionary key. Each pair goes through UserExperienceQuestData.SetJson, and
 * GetData finds an entry by its parsed questId. A null payload keeps what was there; a non-object
 * payload leaves the dictionary empty.
 */
using System;
using System.Collections.Generic;

public class UserExperienceQuestDataController : SuperDataController {
	public Dictionary<string, UserExperienceQuestData> Data { get; private set; }

	// 初期化
	void Awake() {
		Data = new Dictionary<string, UserExperienceQuestData>();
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
					UserExperienceQuestData tmp = new UserExperienceQuestData();
					tmp.SetJson(i.Key, i.Value.ToString());
					Data.Add(i.Key, tmp);
				}
			}
		}
	}

	// 指定IDの記録を返す
	public UserExperienceQuestData GetData(long id) {
		// Linear scan in which the first value with a matching questId wins; otherwise it returns
		// null.
		foreach (var data in Data) {
			if(data.Value.questId == id) return data.Value;
		}
		return null;
	}
}

public class UserExperienceQuestData:BaseGameData {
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
