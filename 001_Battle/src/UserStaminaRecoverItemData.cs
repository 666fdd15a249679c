/*
 * Keeps the user's stamina recovery item counts as a list in JSON array order, each entry holding
 * an item id and a count. GetData finds an item by its id.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserStaminaRecoverItemController : SuperDataController
{
    public List<UserStaminaRecoverItemData> Data { get; private set; }

    private void Awake()
    {
        Data = new List<UserStaminaRecoverItemData>();
    }

    public override void SetData(JsonData json)
    {
        // A null payload keeps the previous list, while a non-array payload leaves it empty.
        if (json == null) return;
        Data.Clear();

        lock (Data)
        {
            if (!json.IsArray)
                return;

            for (int i = 0; i < json.Count; i++)
            {
                var data = new UserStaminaRecoverItemData();
                data.Set(json[i]);
                Data.Add(data);
            }
        }
    }

    /// <summary>
    /// Returns the first entry with a matching itemId, so if the array repeats an id, the later
    /// entries are never returned.
    /// </summary>
    public UserStaminaRecoverItemData GetData(long id)
    {
        for(int i = 0;i < Data.Count;i++)
        {
            if(Data[i].itemId == id)
            {
                return Data[i];
            }
        }
        return null;
    }
}

public class UserStaminaRecoverItemData : BaseGameData
{
    public long itemId { get; private set; }
    public int num { get; private set; }

    public void Set(JsonData json)
    {
        itemId = Convert.ToInt64(json["stamina_recover_item_id"].ToString());
        num = Convert.ToInt32(json["num"].ToString());
    }
}
