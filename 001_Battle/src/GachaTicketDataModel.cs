/// <summary>
/// Record linking a gacha_id to a confirm_type and a string confirm_value.
/// </summary>
public class GachaTicketDataModel
{
    public int id;
    public string name;
    public string comment;
    public int gacha_id;
    public int confirm_type;
    public string confirm_value;
}
