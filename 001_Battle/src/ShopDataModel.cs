/// <summary>
/// Record of a purchasable bundle: mr bounds, start and end times, price, purchase_limit and five
/// itemN_id/itemN_value pairs that, unlike TearsExchangeDataModel, carry no item type.
/// </summary>
public class ShopDataModel
{
    public int id;
    public int mr_lower_limit;
    public int mr_upper_limit;
    public int start_time;
    public int end_time;
    public int price;
    public int purchase_limit;
    public int item1_id;
    public int item1_value;
    public int item2_id;
    public int item2_value;
    public int item3_id;
    public int item3_value;
    public int item4_id;
    public int item4_value;
    public int item5_id;
    public int item5_value;
}
