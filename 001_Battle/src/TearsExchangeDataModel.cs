/// <summary>
/// Record of a price with five itemN_type/itemN_id/itemN_value triples; here purchase_limit is held
/// as a string, unlike the int purchase_limit in ShopDataModel.
/// </summary>
public class TearsExchangeDataModel
{
    public int id;
    public int price;
    public string purchase_limit;
    public int item1_type;
    public int item1_id;
    public int item1_value;
    public int item2_type;
    public int item2_id;
    public int item2_value;
    public int item3_type;
    public int item3_id;
    public int item3_value;
    public int item4_type;
    public int item4_id;
    public int item4_value;
    public int item5_type;
    public int item5_id;
    public int item5_value;
}
