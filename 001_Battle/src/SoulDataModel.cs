/// <summary>
/// Record holding an id, a name and an integer value.
/// </summary>
public class SoulDataModel
{
    public int id;
    public string name;
    public int value;
}
