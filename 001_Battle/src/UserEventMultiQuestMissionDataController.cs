/*
 * Maps each key of a JSON object to the list of integers in its array value, for the user's event
 * multi-quest missions. SetData rebuilds missionData from the object, and GetData looks up a list
 * by a numeric id. The UserEventMultiQuestMissionData type parses a single row with user, mission
 * and status fields.
 */
using System;
using System.Collections.Generic;

public class UserEventMultiQuestMissionDataController : SuperDataController {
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
			// Matching is on exact text: id 12 finds the key "12" but not "012".
			if(data.Key == id.ToString()) return data.Value;
		}
		return null;
	}
}

public class UserEventMultiQuestMissionData:BaseGameData {
	public long			userId				{get; private set;}
	public long			missionId				{get; private set;}
	public int			status				{get; private set;}

	public void Set(LitJson.JsonData json) {
		userId					= Convert.ToInt64(json["user_id"].ToString());
		missionId				= Convert.ToInt64(json["mission_id"].ToString());
		status					= Convert.ToInt32(json["status"].ToString());
	}
}
