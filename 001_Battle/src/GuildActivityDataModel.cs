/// <summary>
/// Record of a name with r, g and b integer components.
/// </summary>
public class GuildActivityDataModel
{
    public int id;
    public string name;
    public int r;
    public int g;
    public int b;
}
