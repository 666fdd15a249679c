/*
 * One notice entry with an id, a name and a count, each read from a JSON object, with the two
 * numbers parsed from their text.
 */
using LitJson;

public class Infomation : BaseGameData
{
    public int id { get; private set; }
    public string name { get; private set; }
    public int num { get; private set; }

    public void Set(JsonData json)
    {
        id = System.Convert.ToInt32(json["id"].ToString());
        name = json["name"].ToString();
        num = System.Convert.ToInt32(json["num"].ToString());
    }
}
