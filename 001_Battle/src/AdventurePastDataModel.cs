/// <summary>
/// Record pairing a category and story_id with a story_name string.
/// </summary>
public class AdventurePastDataModel
{
    public int id;
    public int category;
    public int story_id;
    public string story_name;
}
