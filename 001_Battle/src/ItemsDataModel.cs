/// <summary>
/// Record of category_id, name and comment with two integer values.
/// </summary>
public class ItemsDataModel
{
    public int id;
    public int category_id;
    public string name;
    public string comment;
    public int value1;
    public int value2;
}
