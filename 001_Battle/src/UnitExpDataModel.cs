/// <summary>
/// Record of lv and exp together with an add_light_lv value.
/// </summary>
public class UnitExpDataModel
{
    public int id;
    public int lv;
    public int exp;
    public int add_light_lv;
}
