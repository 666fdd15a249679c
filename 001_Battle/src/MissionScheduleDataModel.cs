/// <summary>
/// Record of type and schedule_type with one asset type, id and value.
/// </summary>
public class MissionScheduleDataModel
{
    public int id;
    public int type;
    public int schedule_type;
    public int asset_type;
    public int asset_id;
    public int asset_value;
}
