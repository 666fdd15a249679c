/// <summary>
/// Record holding an id, lv and exp as three integers.
/// </summary>
public class JobLvDataModel
{
    public int id;
    public int lv;
    public int exp;
}
