/// <summary>
/// Record of a category_id with name and tips strings.
/// </summary>
public class RuneDataModel
{
    public int id;
    public int category_id;
    public string name;
    public string tips;
}
