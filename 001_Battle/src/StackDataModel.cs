/// <summary>
/// Minimal record holding an id and a stack_name string.
/// </summary>
public class StackDataModel
{
    public int id;
    public string stack_name;
}
