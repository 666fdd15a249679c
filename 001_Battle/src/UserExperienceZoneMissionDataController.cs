/*
 * For experience zone missions, rebuilds a map from each key of a JSON object to the integers in
 * its array value, and GetData returns a list by exact key. SetData clears both Data and
 * missionData but fills only missionData. UserExperienceZoneMissionData parses a single row with
 * user, mission and status fields.
 */
using System;
using System.Collections.Generic;

public class UserExperienceZoneMissionDataController : SuperDataController {
	public Dictionary<string, UserExperienceZoneMissionData> Data { get; private set; }
	public Dictionary<string, List<int>> missionData { get; private set; }

	// 初期化
	void Awake() {
		Data = new Dictionary<string, UserExperienceZoneMissionData>();
		missionData = new Dictionary<string, List<int>>();
	}

	// サーバーからのJSONからデータ作成
	public override void SetData(LitJson.JsonData json) {
		if (json == null)
			return;

		// 一旦リストを空にする
		Data.Clear();
		missionData.Clear();

		lock(missionData) {
			if (json.IsObject) 
			{
				foreach (var i in json.GetDictionary ()) 
				{
					List<int> missionList = new List<int>();
					missionData.Add (i.Key, missionList);

					// Each array element becomes one integer, in order, so {"4": [1, 2]} gives
					// missionData["4"] = [1, 2].
					for (int j = 0; j < i.Value.Count; j++)
					{
						missionData [i.Key].Add (ZalviNixExtensions.ToInt32 (i.Value [j]));
					}
				}

			}
		}
	}

	// 指定IDの記録を返す
	public List<int> GetData(string id) {
		if (missionData.ContainsKey (id))
			return missionData [id];
		
		return null;
	}
}

public class UserExperienceZoneMissionData:BaseGameData {
	public long			userId				{get; private set;}
	public long			missionId				{get; private set;}
	public int			status				{get; private set;}

	public void Set(LitJson.JsonData json) {
		userId					= Convert.ToInt64(json["user_id"].ToString());
		missionId				= Convert.ToInt64(json["mission_id"].ToString());
		status					= Convert.ToInt32(json["status"].ToString());
	}
}
