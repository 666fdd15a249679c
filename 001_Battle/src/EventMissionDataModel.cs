/// <summary>
/// Record of one mission within event_id: index, title, comment, a type with three string values,
/// visible_flag and a single asset type, id and value.
/// </summary>
public class EventMissionDataModel
{
    public int id;
    public int raid_flag;
    public int event_id;
    public int index;
    public string title;
    public string comment;
    public int type;
    public string value;
    public string value2;
    public string value3;
    public int visible_flag;
    public int asset_type;
    public int asset_id;
    public int asset_value;
}
