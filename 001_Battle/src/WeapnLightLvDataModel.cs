/// <summary>
/// Record mapping rarity, event_flag, awaking and lv to a light_lv.
/// </summary>
public class WeapnLightLvDataModel
{
    public int id;
    public int rarity;
    public int event_flag;
    public int awaking;
    public int lv;
    public int light_lv;
}
