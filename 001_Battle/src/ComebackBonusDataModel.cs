/// <summary>
/// Record pairing a past_day value with an asset type, id and count.
/// </summary>
public class ComebackBonusDataModel
{
    public int id;
    public int past_day;
    public int asset_type_id;
    public int asset_id;
    public int asset_count;
}
