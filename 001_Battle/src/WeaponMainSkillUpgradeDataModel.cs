/// <summary>
/// Record of one rank for a base_id with skill_tips and three upgrade type/value pairs.
/// </summary>
public class WeaponMainSkillUpgradeDataModel
{
    public int id;
    public int base_id;
    public string skill_tips;
    public int rank;
    public int upgrade_type1;
    public int upgrade_value1;
    public int upgrade_type2;
    public int upgrade_value2;
    public int upgrade_type3;
    public int upgrade_value3;
}
