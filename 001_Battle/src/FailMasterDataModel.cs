/// <summary>
/// Record holding an id and a multi_limit integer.
/// </summary>
public class FailMasterDataModel
{
    public int id;
    public int multi_limit;
}
