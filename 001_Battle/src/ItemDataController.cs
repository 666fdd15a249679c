/*
 * Keeps item master data in a dictionary keyed by item id. SetItemData empties it and adds one
 * ItemData per element of the input, which may be an array or an object.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ItemDataController : MonoBehaviourCustom
{
    /// <summary>
    /// アイテム
    /// </summary>
    /// <value>The item data.</value>
    public Dictionary<int, ItemData> itemData { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // The dictionary is created here, so SetItemData must run after Awake.
        itemData = new Dictionary<int, ItemData>();
    }

    /// <summary>
    /// 設定
    /// </summary>
    /// <param name="json">Json.</param>
    public void SetItemData(JsonData json)
    {
#region INIT
        if (json == null)
        {
            return;
        }
#endregion
        lock (itemData)
        {
#region INIT
            // For an object input, json[i] walks its values by position, so the object's keys are
            // ignored and each value's own id field is used.
            if (!json.IsObject && !json.IsArray)
            {
                return;
            }
#endregion
            itemData.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                var data = new ItemData();
                data.Set(json[i]);
                // Add throws on a repeated id, leaving the items read before it in the dictionary.
                itemData.Add(data.id, data);
            }
        }
    }
}
