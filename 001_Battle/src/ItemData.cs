/*
 * One item master record read from a JSON object: id, active value, category, name, comment and
 * two integers, value1 and value2.
 */
using LitJson;

public class ItemData : BaseGameData
{
    public int id;
    public int active;
    public int category_id;
    public string name;
    public string comment;
    public int value1;
    public int value2;

    public void Set(JsonData json)
    {
        id = json["id"].ToInt32();
        active = json["active"].ToInt32();
        category_id = json["category_id"].ToInt32();
        name = json["name"].ToString();
        comment = json["comment"].ToString();
        value1 = json["value1"].ToInt32();
        value2 = json["value2"].ToInt32();
    }
}
