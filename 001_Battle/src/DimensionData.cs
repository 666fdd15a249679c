/*
 * Holds one dimension's period data, read from a JSON object by Set: the dimension id, season and
 * quarter indices, their end values, a list of integer quest production entries and a
 * hard-production flag.
 */
using System.Collections.Generic;
using LitJson;

public class DimensionData : BaseGameData
{
    public int dimension_id { get; private set; }
    public int season_index { get; private set; }
    public int quarter_index { get; private set; }
    public long quarter_end { get; private set; }
    public long season_end { get; private set; }
    public List<int> quest_production_list { get; private set; }
    public bool dimension_quest_hard_production_flag { get; private set; }
    public void Set(JsonData json)
    {
        dimension_id = json["dimension_id"].ToInt32();
        season_index = json["season_index"].ToInt32();
        quarter_index = json["quarter_index"].ToInt32();
        quarter_end = json["quarter_end"].ToInt64();
        season_end = json["season_end"].ToInt64();

        quest_production_list = new List<int>();
        // The production list is always a new list, so it stays empty rather than null when the
        // key is absent or its value is not an array.
        if (json.KeyExists("dimension_quest_production") && json["dimension_quest_production"].IsArray)
        {
            foreach (JsonData dimension_quest in json["dimension_quest_production"].GetList())
            {
                // Each entry is converted through its text form, so both numeric and
                // numeric-string JSON values give an int.
                quest_production_list.Add(System.Convert.ToInt32(dimension_quest.ToString()));
            }
        }

        // Only the exact text "0" gives false; any other text, for example "1" or "2", gives true.
        dimension_quest_hard_production_flag = json["dimension_quest_hard_production_flag"].ToString() == "0" ? false : true;
    }
}
