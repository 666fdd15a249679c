/// <summary>
/// Record of zone_id, summery and type with two string values.
/// </summary>
public class ExperienceZoneMissionDataModel
{
    public int id;
    public int zone_id;
    public string summery;
    public int type;
    public string value;
    public string value2;
}
