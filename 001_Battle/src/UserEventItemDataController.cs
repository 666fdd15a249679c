/*
 * Groups event item counts into a two-level dictionary: the outer key is the event id, the inner
 * key is the item id, and the value holds the item id and its count. SetData reads a JSON array of
 * rows and parses each one twice: UserEventItemData supplies the keys, and UserEventItemsData is
 * what gets stored. For example, a row with event_id 5, item_id 9 and num 3 ends up as Data[5][9]
 * with num 3.
 */
using System;
using System.Collections.Generic;

public class UserEventItemDataController : SuperDataController {
	public Dictionary<long, Dictionary<long, UserEventItemsData>> Data { get; private set; }

	// 初期化
	void Awake() {
		Data = new Dictionary<long, Dictionary<long, UserEventItemsData>>();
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
					UserEventItemData tmp = new UserEventItemData();
					tmp.Set(json[i]);
					UserEventItemsData tmp2 = new UserEventItemsData();
					tmp2.Set (json [i]);

					// The first row for an event creates its inner dictionary, and later rows add
					// to it; a repeated item id within one event makes Add throw.
					if (!Data.ContainsKey (tmp.eventId)) {
						Dictionary<long, UserEventItemsData> subTmp = new Dictionary<long, UserEventItemsData> ();
						subTmp.Add (tmp.itemId, tmp2);
						Data.Add (tmp.eventId, subTmp);
					} else {
						Data[tmp.eventId].Add (tmp.itemId, tmp2);
					}
				}
			}
		}
	}
}

public class UserEventItemData:BaseGameData {
	public long			eventId				{get; private set;}
	public long			itemId				{get; private set;}
	public long			num					{get; private set;}

	public void Set(LitJson.JsonData json) {
		eventId					= Convert.ToInt64(json["event_id"].ToString());
		itemId					= Convert.ToInt64(json["item_id"].ToString());
		num						= Convert.ToInt64(json["num"].ToString());
	}
}

public class UserEventItemsData {
	public long			itemId				{get; private set;}
	public long			num					{get; private set;}

	public void Set(LitJson.JsonData json) {
		itemId					= Convert.ToInt64(json["item_id"].ToString());
		num						= Convert.ToInt64(json["num"].ToString());
	}
}
