/// <summary>
/// Record keyed by level rather than id, pairing it with an exp value.
/// </summary>
public class JobCategoryLevelDataModel
{
    public int level;
    public int exp;
}
