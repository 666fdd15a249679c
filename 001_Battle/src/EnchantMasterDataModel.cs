/// <summary>
/// Record linking a requirement id and two requirement values to an enchant target, an enchant id
/// and three values.
/// </summary>
public class EnchantMasterDataModel
{
    public int id;
    public string enchant_comment;
    public int requirement_id;
    public int requirement_value1;
    public int requirement_value2;
    public int enchant_target_id;
    public int enchant_id;
    public int enchant_value1;
    public int enchant_value2;
    public int enchant_value3;
}
