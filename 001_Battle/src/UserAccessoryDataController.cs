/*
 * Keeps the player's owned accessories keyed by owned id, replacing the whole set from a JSON
 * array on each SetData.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class UserAccessoryDataController : SuperDataController
{
    public Dictionary<long,UserAccessoryData> Data { get; private set; }

    void Awake()
    {
        // Data exists only after Awake; calling SetData before Awake makes lock throw on null.
        this.Data = new Dictionary<long, UserAccessoryData>();
    }

    public override void SetData(JsonData json)
    {
        if (json == null)
        {
            return;
        }

        lock (this.Data)
        {
            // Non-array JSON returns early and keeps the previous contents.
            if (!json.IsArray)
            {
                return;
            }

            // Full replacement; a duplicate id makes Dictionary.Add throw, leaving only the rows
            // added before it.
            Data.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                var userAccessoryData = new UserAccessoryData();
                userAccessoryData.Set(json[i]);
                Data.Add(userAccessoryData.id, userAccessoryData);
            }
        }
    }

    /// <summary>
    /// Builds a placeholder for a type and rank not owned by the player; it is not added to Data.
    /// </summary>
    public UserAccessoryData SetNoUserAccessory(int id, int rank)
    {
        var userAccessoryData = new UserAccessoryData();
        userAccessoryData.SetNoUserAccessory(id, rank);
        return userAccessoryData;
    }
}
