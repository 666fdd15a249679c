/// <summary>
/// Record keyed to quest_id and event_id, whose value and value2 are strings.
/// </summary>
public class DimensionMissionDataModel
{
    public int id;
    public int quest_id;
    public int event_id;
    public string summery;
    public int type;
    public string value;
    public string value2;
}
