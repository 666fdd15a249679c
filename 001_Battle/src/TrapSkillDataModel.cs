/// <summary>
/// Record of a trap skill whose dmg and break_ are doubles, while cd, type, branch and the range
/// bounds are integers.
/// </summary>
public class TrapSkillDataModel
{
    public int id;
    public string name;
    public string tips;
    public double dmg;
    public int cd;
    public double break_; // NOTE: 親クラスで break が予約語でスクリプトが作成されないため、変数名を変更しています
    public int skill_type;
    public int random_flag;
    public int skill_branch;
    public int min_range;
    public int max_range;
    public int subrole;
}
