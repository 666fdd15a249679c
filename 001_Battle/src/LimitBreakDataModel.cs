/// <summary>
/// Record of rarety and index with a tears amount.
/// </summary>
public class LimitBreakDataModel
{
    public int id;
    public int rarety;
    public int index;
    public int tears;
}
