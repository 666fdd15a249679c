/*
 * Indexes map positions from a JSON array by difficulty and then area id, both stored as decimal
 * strings. GetData looks up a position by those two strings.
 */
using LitJson;
using System.Collections.Generic;

public class UserMapPositionController : SuperDataController
{
    public Dictionary<string, Dictionary<string, UserMapPosition>> Data { get; private set; } // <難易度, マップ進行位置>

    void Awake()
    {
        Data = new Dictionary<string, Dictionary<string, UserMapPosition>>();
    }

    public override void SetData(JsonData json)
    {
        if (json == null)
        {
            return;
        }

        // Null input keeps the old data. Clear runs before the array check, so non-array input
        // leaves Data empty.
        Data.Clear();

        lock (Data)
        {
            if (!json.IsArray)
            {
                return;
            }

            for (int i = 0; i < json.Count; i++)
            {
                var data = new UserMapPosition();
                data.Set(json[i]);

                // A later entry for the same difficulty and area is ignored, and the first one is
                // kept.
                if (Data.ContainsKey(data.difficulty.ToString()))
                {
                    if (Data[data.difficulty.ToString()].ContainsKey(data.areaId.ToString()))
                    {

                    }
                    else
                    {
                        Data[data.difficulty.ToString()].Add(data.areaId.ToString(), data);
                    }
                }
                else
                {
                    Dictionary<string, UserMapPosition> add_data = new Dictionary<string, UserMapPosition>();
                    add_data.Add(data.areaId.ToString(), data);

                    Data.Add(data.difficulty.ToString(), add_data);
                }
            }
        }
    }

    /// <summary>
    /// 取得
    /// </summary>
    /// <param name="AreaId">エリアID</param>
    /// <param name="Difficulty">難易度</param>
    /// <returns>マップポジションデータ</returns>
    public UserMapPosition GetData(string AreaId, string Difficulty)
    {
        // Lookup goes difficulty first, although the parameters list the area first. The keys are
        // matched as strings, so callers must pass the same decimal text SetData produced, such as
        // "2" rather than "02"; a missing level at either step returns null.
        if (!Data.ContainsKey(Difficulty))
        {
            return null;
        }
        if (!Data[Difficulty].ContainsKey(AreaId))
        {
            return null;
        }

        return Data[Difficulty][AreaId];
    }
}
