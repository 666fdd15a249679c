/*
 * For guild raid missions, rebuilds a map from each key of a JSON object to the list of integers
 * in its array value, and GetData finds a list by numeric id. UserGuildRaidMissionData parses a
 * single row with user, mission and status fields. A null payload keeps the old map; a non-object
 * payload empties it.
 */
using System;
using System.Collections.Generic;

public class UserGuildRaidMissionDataController : SuperDataController {
	public Dictionary<string, List<int>> missionData { get; private set; }

	// 初期化
	void Awake() {
		missionData = new Dictionary<string, List<int>>();
	}

	// サーバーからのJSONからデータ作成
	public override void SetData(LitJson.JsonData json) {
		if (json == null)
			return;

		// 一旦リストを空にする
		missionData.Clear();

		lock(missionData) {
			if (json.IsObject) 
			{
				foreach (var i in json.GetDictionary ()) 
				{
					List<int> missionList = new List<int>();
					missionData.Add (i.Key, missionList);

					for (int j = 0; j < i.Value.Count; j++)
					{
						missionData [i.Key].Add (ZalviNixExtensions.ToInt32 (i.Value [j]));
					}
				}
			}
		}
	}

	// 指定IDの記録を返す
	public List<int> GetData(long id) {
		foreach (var data in missionData) {
			// The id is compared as text, so 12 matches the key "12" but not "012".
			if(data.Key == id.ToString()) return data.Value;
		}
		return null;
	}
}

public class UserGuildRaidMissionData:BaseGameData {
	public long			userId				{get; private set;}
	public long			missionId				{get; private set;}
	public int			status				{get; private set;}

	public void Set(LitJson.JsonData json) {
		userId					= Convert.ToInt64(json["user_id"].ToString());
		missionId				= Convert.ToInt64(json["mission_id"].ToString());
		status					= Convert.ToInt32(json["status"].ToString());
	}
}
