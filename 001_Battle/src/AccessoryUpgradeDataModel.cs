/// <summary>
/// Record tying an accessory_id and rank to three upgrade_rune/upgrade_rune_value pairs, with name
/// and flavor strings that stay null when unset.
/// </summary>
public class AccessoryUpgradeDataModel
{
    public int id;
    public int accessory_id;
    public int rank;
    public int break_soul;
    public string name;
    public int upgrade_rune1;
    public int upgrade_rune_value1;
    public int upgrade_rune2;
    public int upgrade_rune_value2;
    public int upgrade_rune3;
    public int upgrade_rune_value3;
    public string flavor;
}
