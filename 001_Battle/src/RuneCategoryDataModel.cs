/// <summary>
/// Minimal record holding an id and a name string.
/// </summary>
public class RuneCategoryDataModel
{
    public int id;
    public string name;
}
