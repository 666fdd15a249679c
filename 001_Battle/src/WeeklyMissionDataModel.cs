/// <summary>
/// ウィークリーミッション情報
/// </summary>
public class WeeklyMissionDataModel
{
/// <summary>
/// Weekly mission; type picks the condition, read with value and value2.
/// </summary>
public int			id;			// ミッションID
public string		title;		// ミッション名
public string		comment;	// ミッション詳細
public int			type;		// ミッション達成条件Enum
public int			value;		// ミッションパラメーター
public int			value2;		// ミッションパラメーター
}
