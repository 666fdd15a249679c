/*
 * Holds event adventure statuses from a JSON object whose keys are ids and whose values are
 * statuses. SetListData separately fills the shared GameDataManager.EventAdventureIds list from a
 * JSON array. SetData empties Data before its null check, so a null payload leaves it empty, and
 * duplicate ids keep the first entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserEventAdventureController : SuperDataController {
	public Dictionary<int, UserEventADventure> Data { get; private set; }

	// 初期化
	void Awake() {
		Data = new Dictionary<int, UserEventADventure>();
	}

	// サーバーからのJSONからデータ作成
	public override void SetData(LitJson.JsonData json) {
		Data.Clear();

		if (json == null)
			return;

		lock(Data) {
			if (json.IsObject) {
				foreach (var i in json.GetDictionary ()) {
					UserEventADventure tmp = new UserEventADventure();
					tmp.SetJson(i.Key, i.Value.ToString());
					if(!Data.ContainsKey(tmp.id)) Data.Add(tmp.id, tmp);
				}
			}
		}
	}

	public void SetListData(LitJson.JsonData json) 
	{
		// The shared list is emptied even when json is null; each array element is converted from
		// its text, so [3, 7] appends 3 then 7.
		Singleton<GameDataManager>.Instance.EventAdventureIds.Clear();

		if (json == null)
			return;
		
		lock(Singleton<GameDataManager>.Instance.EventAdventureIds) 
		{
			for (int i = 0; i < json.Count; i++) {
				Singleton<GameDataManager>.Instance.EventAdventureIds.Add(Convert.ToInt32(json[i].ToString()));
			}
		}
	}

	public class UserEventADventure:BaseGameData {
		public int			id				{get; private set;}
		public int			status			{get; private set;}

		public void Set(LitJson.JsonData json) {
			id					= Convert.ToInt32(json.ToString());
			status				= Convert.ToInt32(json.ToString());
		}
		public void SetJson(string idStr, string statusStr) {
			id					= ZalviNixExtensions.ToInt32(idStr);
			status				= ZalviNixExtensions.ToInt32(statusStr);
		}
	}
}
