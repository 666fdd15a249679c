/// <summary>
/// Record of category and index with a commnet string.
/// </summary>
public class ElementInfoDataModel
{
    public int id;
    public int category;
    public int index;
    public string commnet;
}
