/// <summary>
/// Record for one day_index of an event_id, holding six time slots, each a timeNN_start and
/// timeNN_end integer pair.
/// </summary>
public class RaidScheduleDataModel
{
    public int id;
    public int event_id;
    public int day_index;
    public int time01_start;
    public int time01_end;
    public int time02_start;
    public int time02_end;
    public int time03_start;
    public int time03_end;
    public int time04_start;
    public int time04_end;
    public int time05_start;
    public int time05_end;
    public int time06_start;
    public int time06_end;
}
