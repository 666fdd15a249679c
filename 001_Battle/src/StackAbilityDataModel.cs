/// <summary>
/// Record of a stack count with its ability name and three ability ids.
/// </summary>
public class StackAbilityDataModel
{
    public int id;
    public int stack;
    public string stack_ability_name;
    public int ability1;
    public int ability2;
    public int ability3;
}
