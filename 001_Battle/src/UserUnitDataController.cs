/*
 * Holds the user's units in two collections: Data keyed by the unit record id, and ListData with
 * one UnitSortV2.Result per unit in JSON array order. SetData and SetDataNoCommand rebuild both
 * together and differ only in the UserUnitData setter they call.
 */
using System.Collections.Generic;
using LitJson;

public class UserUnitDataController : SuperDataController
{
	public Dictionary<long,UserUnitData> Data{ get; private set;}

	public List<UnitSortV2.Result> ListData = new List<UnitSortV2.Result>();

	private void Awake()
	{
		Data = new Dictionary<long, UserUnitData>();
	}

	public override void SetData(JsonData json)
	{
		if (json == null) return;
		Data.Clear();
        // Both collections are cleared before the array check, so a non-array payload leaves both
        // of them empty.
        ListData.Clear();
		lock (Data)
		{
			if (!json.IsArray)
				return;
			for (int i = 0; i < json.Count; i++)
			{
				var data = new UserUnitData();
				data.Set(json[i]);
				// A repeated id makes Add throw before ListData gains that unit, so both
				// collections stop at the same count.
				Data.Add(data.id,data);
                this.ListData.Add(new UnitSortV2.Result(data));
			}
		}
	}

    public void SetDataNoCommand(JsonData json)
    {
        if(json == null)
            return;
        Data.Clear();
        ListData.Clear();
        lock(Data)
        {
            if(!json.IsArray)
                return;
            for (int i = 0; i < json.Count; i++)
            {
                var data = new UserUnitData();
                data.SetNoCommand(json[i]);
                Data.Add(data.id, data);
                this.ListData.Add(new UnitSortV2.Result(data));
            }
        }
    }

	/// <summary>
	/// Looks up by unit_id rather than by record id, scanning all units and returning the first
	/// match, or null.
	/// </summary>
	public UserUnitData GetUnitData(int masterId)
	{
		foreach(var data in Data.Values)
		{
			if(data.unit_id == masterId)
			{
				return data;
			}
		}
		return null;
	}

    public UserUnitData GetData(long id)
    {
        if (Data.ContainsKey(id))
        {
            return Data[id];
        }
        return null;
    }

	/// <summary>
	/// Builds a unit record from the given values without adding it to Data or ListData.
	/// </summary>
	public UserUnitData SetNotUserUnitData(long unitID, int lv, int limitOverNum, int unitExp, List<int> commandList)
    {
		UserUnitData data = new UserUnitData();
        return data.SetNotUserUnit(unitID, lv, limitOverNum, unitExp, commandList);
    }
}
