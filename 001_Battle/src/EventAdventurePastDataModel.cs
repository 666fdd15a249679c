/// <summary>
/// Record pairing event and story ids with their base_ counterparts and an mr_limit.
/// </summary>
public class EventAdventurePastDataModel
{
    public int id;
    public int mr_limit;
    public int raid_flag;
    public int event_id;
    public int base_event_id;
    public int story_id;
    public int base_story_id;
}
