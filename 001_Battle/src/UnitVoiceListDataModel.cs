/// <summary>
/// Record of a voice entry for a chara_id with active, unlock_type, voice_index and cuesheet_name
/// and cue_name strings.
/// </summary>
public class UnitVoiceListDataModel
{
    public int id;
    public int active;
    public int chara_id;
    public int unlock_type;
    public int voice_index;
    public string cuesheet_name;
    public string cue_name;
}
