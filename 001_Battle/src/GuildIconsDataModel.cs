/// <summary>
/// Record of priority and unlock with name, comment and unlock_comment strings.
/// </summary>
public class GuildIconsDataModel
{
    public int id;
    public int priority;
    public int unlock;
    public string name;
    public string comment;
    public string unlock_comment;
}
