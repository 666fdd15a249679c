/// <summary>
/// Record of an upgrade level with name and comment strings and three ability ids.
/// </summary>
public class WeaponSubSkillDataModel
{
    public int id;
    public int upgrade;
    public string name;
    public string comment;
    public int ability1;
    public int ability2;
    public int ability3;
}
