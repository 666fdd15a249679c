/// <summary>
/// Plain record holding one mission's display texts, type code, status, progress strings and
/// ordering values.
/// </summary>
public class MissionUIData
{
	public int id;

	public int MissionType;

	public string missionName;

	public string missionDescription;

	public int status;

	public int displayOrder;

	public float dairyRate;

	public int AchievementType;

	public string num;

	public string maxNum;

	public string schemeStr;

	public int index;
}
