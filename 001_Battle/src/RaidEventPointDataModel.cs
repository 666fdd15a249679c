/// <summary>
/// Record of points per event_id with one item type, id and value.
/// </summary>
public class RaidEventPointDataModel
{
    public int id;
    public int event_id;
    public int points;
    public int item_type;
    public int item_id;
    public int item_value;
}
