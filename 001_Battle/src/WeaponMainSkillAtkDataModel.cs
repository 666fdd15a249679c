/// <summary>
/// Record of one attack of a main weapon skill, keyed by skill_id rather than id: hit count and
/// types, an int dmg, buff and debuff settings, attack type, element, many single-value integers
/// and three hold type/value pairs.
/// </summary>
public class WeaponMainSkillAtkDataModel
{
    public int skill_id;
    public int hit_num;
    public int skill_type;
    public int hit_type;
    public int dmg;
    public int recovery_debuff_id;
    public int buff;
    public int buff_value;
    public int buff_time;
    /// <summary>
    /// The debuff uses the same id, value and time order as the buff above.
    /// </summary>
    public int debuff;
    public int debuff_value;
    public int debuff_time;
    public int atk_type;
    public int element;
    public int centerflag;
    public int gravity;
    public int hate;
    public int break_; // NOTE: 親クラスで break が予約語でスクリプトが作成されないため、変数名を変更しています
    public int hitstop;
    public int hit_v;
    public int power_x;
    public int power_y;
    public int air;
    public int down_atk;
    public int g_bound;
    public int kirimomi;
    public int daisharin;
    public int haritsuke;
    public int knockback;
    public int huge_knockback;
    public int hold_type1;
    public int hold_value1;
    public int hold_type2;
    public int hold_value2;
    public int hold_type3;
    public int hold_value3;
}
