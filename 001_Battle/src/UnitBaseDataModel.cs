/// <summary>
/// Record of an id, a name and a partner_id integer.
/// </summary>
public class UnitBaseDataModel
{
    public int id;
    public string name;
    public int partner_id;
}
