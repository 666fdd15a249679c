/*
 * JobcraftData holds one gift index parsed from a JSON value's text, and JobCraftCategorized sums
 * five stat bonuses.
 */
using LitJson;

public class JobcraftData : BaseGameData
{
    public int id { get; private set; }

    public void Set(JsonData json)
    {
        id = System.Convert.ToInt32(json.ToString());
    }
}
public class JobCraftCategorized
{
    public int HP;
    public int Atk;
    public int Agi;
    public int Cooldown;
    public int Break;
};
