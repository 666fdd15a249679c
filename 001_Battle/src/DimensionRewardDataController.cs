/*
 * Turns a JSON object into reward lists keyed by integer. The object's keys are numeric strings
 * and each value is an array of reward entries. SetData empties Data and refills it, and each
 * entry is filled by DimensionRewardData.Set from asset_id and asset_type_id.
 */
using System;
using System.Collections.Generic;
using LitJson;

	
//----- 次元の歪み関連 -----
	
/// <summary>
/// <see cref="DimensionRewardDataController"/>のコンポーネントのクラスです
/// 次元の歪みバトルの報酬に使う
/// </summary>
public class DimensionRewardDataController : SuperDataController
{
	public Dictionary<int, List<DimensionRewardData>> Data = new Dictionary<int, List<DimensionRewardData>>();

	private void Awake()
	{
		Data = new Dictionary<int, List<DimensionRewardData>>();
	}

	//		===== Date セッター =====

	public override void SetData(JsonData json)
	{
		if (json == null)
		{
			return;
		}
		// Data is cleared before the lock and before the IsObject check, so any non-null input
		// that is not an object leaves Data empty.
		Data.Clear();
		lock (Data)
		{
			if (json.IsObject)
			{
				foreach (KeyValuePair<string, JsonData> obj in json.GetDictionary())
				{
					List<DimensionRewardData> tmpList = new List<DimensionRewardData>();
					// For example, {"3":[{…},{…}]} produces Data[3] as a list with two rewards.
					for (int j = 0; j < obj.Value.Count; j++)
					{
						DimensionRewardData dimensionRewardData = new DimensionRewardData();
						dimensionRewardData.Set(obj.Value[j]);
						tmpList.Add(dimensionRewardData);
					}
					// If two keys convert to the same number, the list from the later key replaces
					// the earlier one instead of throwing.
					if (Data.ContainsKey(obj.Key.ToInt32()))
					{
						Data[obj.Key.ToInt32()] = tmpList;
					}
					else
					{
						Data.Add(obj.Key.ToInt32(), tmpList);
					}
				}
			}
		}
	}
}
	
/// <summary>
/// <see cref="DimensionRewardData"/>のクラス。
/// バトル終了時の次元の歪みバトルの報酬に使う
/// </summary>
public class DimensionRewardData : BaseGameData
{
	//MARK: 自動実装プロパティ


	/// <summary>ID</summary>
	public int asset_id { get; private set; }
	/// <summary>報酬種別</summary>
	public int asset_type_id { get; private set; }

	//MARK: メソッド

	public void Set(JsonData json)
	{
		// Converting through ToString accepts the value whether it is stored as a JSON number or
		// as a numeric string; a non-numeric string makes Convert.ToInt32 throw.
		this.asset_id = Convert.ToInt32(json["asset_id"].ToString());
		this.asset_type_id = Convert.ToInt32(json["asset_type_id"].ToString());
	}

}
