/// <summary>
/// Record of group, index and rate with one item type, id and value.
/// </summary>
public class DimensionTreasureDataModel
{
    public int id;
    public int group;
    public int index;
    public int rate;
    public int item_type_1;
    public int item_id_1;
    public int item_value_1;
}
