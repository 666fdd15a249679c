/// <summary>
/// Base record of a main weapon skill; here dmg and break_ are doubles, while dmg in
/// WeaponMainSkillAtkDataModel is an int.
/// </summary>
public class WeaponMainSkillBaseDataModel
{
    public int id;
    public string name;
    public double dmg;
    public int cd;
    public double break_; // NOTE: 親クラスで break が予約語でスクリプトが作成されないため、変数名を変更しています
    public int hate;
    public int unique_eff_flag;
    public int cast_eff_id;
    public int casttime;
    public int cast_anim_id;
    public int job;
    public int skill_type;
    public int random_flag;
    public int skill_branch;
    public int min_range;
    public int max_range;
    public int subrole;
}
