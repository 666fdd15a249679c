/// <summary>
/// Record per boss_id and index holding burst_health and three buff slots, each an id, value and
/// time triple.
/// </summary>
public class DimensionBurstDataModel
{
    public int id;
    public int index;
    public int boss_id;
    public int burst_health;
    public int burst_buff1_id;
    public int burst_buff1_value;
    public int burst_buff1_time;
    public int burst_buff2_id;
    public int burst_buff2_value;
    public int burst_buff2_time;
    public int burst_buff3_id;
    public int burst_buff3_value;
    public int burst_buff3_time;
}
