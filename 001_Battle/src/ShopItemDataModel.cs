/// <summary>
/// Record of an asset type, id and count with a price.
/// </summary>
public class ShopItemDataModel
{
    public int id;
    public string name;
    public int asset_type_id;
    public int asset_id;
    public int asset_count;
    public int price;
}
