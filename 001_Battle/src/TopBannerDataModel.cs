/// <summary>
/// Record of priority, type and number with banner_file and info_url strings.
/// </summary>
public class TopBannerDataModel
{
    public int id;
    public int priority;
    public int type;
    public int number;
    public string banner_file;
    public string info_url;
}
