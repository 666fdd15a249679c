/// <summary>
/// Minimal id and name record with the same shape as EventItemDataModel.
/// </summary>
public class EventLevelDataModel
{
    public int id;
    public string name;
}
