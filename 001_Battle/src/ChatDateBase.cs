/*
 * Fills three UI Text labels with the month number, the day number and a one-character weekday
 * label taken from a DateTime, so a chat list can show a date header.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChatDateBase : MonoBehaviourCustom
{

	[SerializeField]
	Text monthText;

	[SerializeField]
	Text dateText;

	[SerializeField]
	Text weeklyText;

	//==================================================

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(System.DateTime time)
	{
		// Numbers are written without zero padding, so month 3 shows as "3".
		monthText.text = time.Month.ToString();
		dateText.text = time.Day.ToString();
		SetWeekStr(time.DayOfWeek);
	}

	void SetWeekStr(System.DayOfWeek week)
	{
		string str = string.Empty;
		switch(week.ToString())
		{
		case "Sunday":
			// Weekend labels are wrapped in rich-text color tags so they stand out from the plain
			// weekday characters.
			str = "<color=magenta>日</color>";
			break;
		case "Monday":
			str = "月";
			break;
		case "Tuesday":
			str = "火";
			break;
		case "Wednesday":
			str = "水";
			break;
		case "Thursday":
			str = "木";
			break;
		case "Friday":
			str = "金";
			break;
		case "Saturday":
			str = "<color=cyan>土</color>";
			break;
		}
		weeklyText.text = str;
	}


}
