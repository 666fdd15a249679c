/// <summary>
/// Record of points per event_id with one item reward, an exchange_limit and a request_item_id.
/// </summary>
public class EventPointDataModel
{
    public int id;
    public int event_id;
    public int points;
    public int item_type;
    public int item_id;
    public int item_value;
    public int exchange_limit;
    public int request_item_id;
}
