/// <summary>
/// Record of a priority with job_limit and multi_limit integers.
/// </summary>
public class TipsMasterDataModel
{
    public int id;
    public int priority;
    public int job_limit;
    public int multi_limit;
}
