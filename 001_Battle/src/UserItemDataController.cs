/*
 * Keeps the user's items in one list per ItemCategory, plus a separate awake-item table keyed by
 * item id. Both setters accept only a JSON array: on null or non-array input they leave the
 * existing data untouched, and they clear only once the array is confirmed. GetUserItemData then
 * searches the grouped lists.
 */
using LitJson;
using System.Collections.Generic;

public class UserItemDataController : MonoBehaviourCustom
{
    public Dictionary<ItemCategory, List<UserItemData>> Data { get; private set; }

    public Dictionary<int, UserAwakeItemData> AwakeItemData { get; private set; }

    void Awake()
    {
        Data = new Dictionary<ItemCategory, List<UserItemData>>();
        AwakeItemData = new Dictionary<int, UserAwakeItemData>();
    }

    public void SetData(JsonData json)
    {
        if (json == null)
        {
            return;
        }

        lock (Data)
        {
            if (!json.IsArray)
            {
                return;
            }

            Data.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                var data = new UserItemData();
                data.Set(json[i]);

                // The raw category number is cast to ItemCategory without a range check, so an
                // unknown number still gets its own list.
                if (!Data.ContainsKey((ItemCategory)data.category))
                {
                    List<UserItemData> list = new List<UserItemData>();
                    list.Add(data);
                    Data.Add((ItemCategory)data.category, list);
                }
                else
                {
                    Data[(ItemCategory)data.category].Add(data);
                }
            }
        }
    }

    // その道具が持っている数を取得
    public UserItemData GetUserItemData(ItemCategory category, int itemId)
    {
        // Searches only the list for the given category and returns the first item whose itemId
        // matches; it returns null when either the category or the item is absent.
        if (Data.ContainsKey(category))
        {
            foreach (var itemData in Data[category])
            {
                if (itemData.itemId == itemId)
                {
                    return itemData;
                }
            }
        }

        return null;
    }

    public void SetAwakeItemData(JsonData json)
    {
        if (json == null)
        {
            return;
        }

        lock (AwakeItemData)
        {
            if (!json.IsArray)
            {
                return;
            }

            AwakeItemData.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                var data = new UserAwakeItemData();
                data.Set(json[i]);

                // A repeated itemId in the array makes Add throw.
                AwakeItemData.Add(data.itemId, data);
            }
        }
    }
}
