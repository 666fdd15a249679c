/// <summary>
/// Record keyed by login_count rather than id, pairing it with an asset type, id and count.
/// </summary>
public class BeginnerLoginBonusDataModel
{
    public int login_count;
    public int asset_type_id;
    public int asset_id;
    public int asset_count;
}
