/// <summary>
/// Minimal record holding an id and a name string.
/// </summary>
public class EventItemDataModel
{
    public int id;
    public string name;
}
