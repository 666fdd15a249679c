/// <summary>
/// Record of event_quest_id, raid_flag, bef_aft and a name.
/// </summary>
public class EventAdventureDataModel
{
    public int id;
    public int raid_flag;
    public int event_quest_id;
    public int bef_aft;
    public string name;
}
