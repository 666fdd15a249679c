/// <summary>
/// Record linking a quest_id, chapter and story_id with bef_aft and a name.
/// </summary>
public class AdventureDataModel
{
    public int id;
    public int quest_id;
    public int chapter;
    public int story_id;
    public int bef_aft;
    public string name;
}
