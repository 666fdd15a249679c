/// <summary>
/// Record of an id with name and comment strings.
/// </summary>
public class DimensionKeyDataModel
{
    public int id;
    public string name;
    public string comment;
}
