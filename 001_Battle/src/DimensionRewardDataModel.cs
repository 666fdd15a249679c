/// <summary>
/// Record of an index with a single numbered item type, id and value.
/// </summary>
public class DimensionRewardDataModel
{
    public int id;
    public int index;
    public int item_type_1;
    public int item_id_1;
    public int item_value_1;
}
