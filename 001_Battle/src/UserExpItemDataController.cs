/*
 * Keeps the user's experience items as a list in server order, each with its exp_item_id and
 * count, rebuilt from a JSON array by SetData. A null payload keeps the previous list.
 */
using System;
using System.Collections.Generic;

public class UserExpItemDataController : SuperDataController {
	public List<UserExpItemData> Data { get; private set; }

	// 初期化
	void Awake() {
		Data = new List<UserExpItemData>();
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
					UserExpItemData tmp = new UserExpItemData();
					tmp.Set(json[i]);

					// There is no duplicate check, so repeated ids are all kept.
					Data.Add(tmp);
				}
			}
		}
	}

	// 指定IDの記録を返す
	public UserExpItemData GetData(long id) {
		// Returns the first item whose id matches, or null.
		for (int i = 0; i < Data.Count; i++)
		{
			if (Data [i].id == id) return Data [i];
		}
		return null;
	}

}

public class UserExpItemData:BaseGameData {
	public long			id				{get; private set;}
	public int			num				{get; private set;}

	public void Set(LitJson.JsonData json) {
		id						= Convert.ToInt64(json["exp_item_id"].ToString());
		num						= Convert.ToInt32(json["num"].ToString());
	}
}
