/// <summary>
/// Plain integer record: id, category, rarity, job, two specific_ fields and five numbered magic
/// slots, with no behavior.
/// </summary>
public class AccessoryDataModel
{
    public int id;
    public int category;
    public int rarity;
    public int job;
    public int specific_unit_id;
    public int specific_magic_number;
    public int magic1;
    public int magic2;
    public int magic3;
    public int magic4;
    public int magic5;
}
