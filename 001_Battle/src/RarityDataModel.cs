/// <summary>
/// Record of a rarity with its max_lv and limit_break_value.
/// </summary>
public class RarityDataModel
{
    public int id;
    public int rarity;
    public int max_lv;
    public int limit_break_value;
}
