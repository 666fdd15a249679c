/// <summary>
/// Base record of seven integer fields, inherited unchanged by the empty gimmick subclasses.
/// </summary>
public class BaseQuestGimmickDataModel
{
    public int id;
    public int index;
    public int boss_id;
    public int burst_flag;
    public int gimmick_id;
    public int gimmick_lv;
    public int value;
}
