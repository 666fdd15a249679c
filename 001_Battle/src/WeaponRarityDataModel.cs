/// <summary>
/// Record of a rarity's name, maxlv, sale_soul, next_exp and material_exp.
/// </summary>
public class WeaponRarityDataModel
{
    public int id;
    public int rarity;
    public string name;
    public int maxlv;
    public int sale_soul;
    public int next_exp;
    public int material_exp;
}
