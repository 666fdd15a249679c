/// <summary>
/// Record of an id with a min and a max integer bound.
/// </summary>
public class MultiFilterDataModel
{
    public int id;
    public int min;
    public int max;
}
