/// <summary>
/// Record naming normal, dying and rage AI ids plus four rage value and time pairs for the dying,
/// parts, duration and break cases.
/// </summary>
public class MonsterAiBaseDataModel
{
    public int id;
    public int normal_ai_id;
    public int dying_ai_id;
    public int rage_ai_id;
    public int dying_rage_value;
    public int dying_rage_time;
    public int parts_rage_value;
    public int parts_rage_time;
    public int duration_rage_value;
    public int duration_rage_time;
    public int break_rage_value;
    public int break_rage_time;
}
