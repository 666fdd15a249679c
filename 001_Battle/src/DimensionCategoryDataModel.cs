/// <summary>
/// Record with name and unlockitem_id, whose reward_bar_range is held as a string.
/// </summary>
public class DimensionCategoryDataModel
{
    public int id;
    public string name;
    public int unlockitem_id;
    public string reward_bar_range;
}
