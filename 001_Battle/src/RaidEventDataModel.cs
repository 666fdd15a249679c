/// <summary>
/// Record of a raid event where boss_hp alone is a long, so it can exceed int range.
/// </summary>
public class RaidEventDataModel
{
    public int id;
    public string name;
    public string file;
    public long boss_hp;
    public int kill_bonus;
    public int time_limit;
    public int position;
    public int event_mission_flag;
}
