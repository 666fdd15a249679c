/// <summary>
/// Record of name, comment and image strings with a type and a value.
/// </summary>
public class StaminaRecoverItemDataModel
{
    public int id;
    public string name;
    public string comment;
    public string image;
    public int type;
    public int value;
}
