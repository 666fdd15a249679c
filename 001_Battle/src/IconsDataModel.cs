/// <summary>
/// Record of an id, a priority, a name and a comment.
/// </summary>
public class IconsDataModel
{
    public int id;
    public int priority;
    public string name;
    public string comment;
}
