/*
 * Holds a user's map position for one area and difficulty, parsed from JSON with user, area and
 * map ids as 64-bit values.
 */
using LitJson;
using System;

public class UserMapPosition : BaseGameData
{
    public long userId { get; private set; }
    public long areaId { get; private set; }
    public int difficulty { get; private set; }
    public long mapId { get; private set; }
    /// <summary>
    /// Set never assigns key, so it keeps whatever value other code gives it.
    /// </summary>
    public string key;

    /// <summary>
    /// セット
    /// </summary>
    /// <param name="json">jsonデータ</param>
    public void Set(JsonData json)
    {
        userId     = Convert.ToInt64(json["user_id"].ToString());
        areaId     = Convert.ToInt64(json["area_id"].ToString());
        difficulty = Convert.ToInt32(json["difficulty"].ToString());
        mapId      = Convert.ToInt64(json["map_id"].ToString());
    }
}
