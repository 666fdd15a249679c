/*
 * Keeps the user's effect records from the server, keyed by the string form of each type number,
 * for lookup by that string. SetData rebuilds the dictionary from a JSON array, parsing each
 * element through UserEffectData.Set, and GetData reads it back. Awake must run first, since it
 * creates the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserEffectDataController : MonoBehaviour {
	public Dictionary<string, UserEffectData> Data { get; private set; }


	// 初期化
	void Awake() {
		Data = new Dictionary<string, UserEffectData>();
	}


	// サーバーからのJSONからデータ作成
	public void SetData(LitJson.JsonData json) {
		if (json == null)
			return;

		// 一旦リストを空にする
		Data.Clear();

		lock(Data) {
		
			// JSON配列ならデータをセットへ
			if (json.IsArray) {
				for (int i = 0; i < json.Count; i++) {
					UserEffectData tmp = new UserEffectData();
					tmp.Set(json[i]);
					// When two elements share a type, the first one stays and the later ones are
					// dropped.
					if(!Data.ContainsKey(tmp.type.ToString())) Data.Add(tmp.type.ToString(), tmp);
				}
			}
		}
	}


	// 指定IDの記録を返す
	public UserEffectData GetData(string type) {
		if(Data.ContainsKey(type)) return Data[type];
		return null;
	}

}




public class UserEffectData:BaseGameData {
	public long			user_id				{get; private set;}
	public int			type				{get; private set;}
	public string		effect_time			{get; private set;}

	public void Set(LitJson.JsonData json) {
		user_id					= Convert.ToInt64(json["user_id"].ToString());
		type					= Convert.ToInt32(json["type"].ToString());
		effect_time				= json["effective_time"].ToString();
	}
}
