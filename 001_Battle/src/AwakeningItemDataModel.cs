/// <summary>
/// Record of an id with name and comment strings and no behavior.
/// </summary>
public class AwakeningItemDataModel
{
    public int id;
    public string name;
    public string comment;
}
