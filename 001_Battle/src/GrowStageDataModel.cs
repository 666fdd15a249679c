/// <summary>
/// Record of a min_lv to max_lv range with a double grow_rate.
/// </summary>
public class GrowStageDataModel
{
    public int id;
    public int min_lv;
    public int max_lv;
    public double grow_rate;
}
