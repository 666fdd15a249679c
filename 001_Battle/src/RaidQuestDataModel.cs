/// <summary>
/// Record of one raid quest under event_id: priority, rank bounds, limits, exp and crystal amounts,
/// raidboss_id with atk and break rates, stamina and bgm ids. Every field except name is an int.
/// </summary>
public class RaidQuestDataModel
{
    public int id;
    public int priority;
    public int event_id;
    public string name;
    public int auto_disable;
    public int level;
    public int required_minrank;
    public int required_maxrank;
    public int raid_point_rate;
    public int continue_limit;
    public int heart_limit;
    public int bg_id;
    public int exp;
    public int multi_exp;
    public int job_exp;
    public int crystal;
    public int raidboss_id;
    public int atk_rate;
    public int break_rate;
    public int stamina;
    public int battle_bgm_id;
    public int boss_bgm_id;
}
