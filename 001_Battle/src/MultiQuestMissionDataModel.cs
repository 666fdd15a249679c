/// <summary>
/// 協力クエストで使用するミッション
/// </summary>
public class MultiQuestMissionDataModel
{
/// <summary>
/// Co-op quest mission; type picks the condition and value is its parameter.
/// </summary>
public int			id;				// ミッションのID
public int			quest_id;		// クエストID
public string		summery;		// ミッション概要文
public int			type;			// ミッションタイプ
public int			value;			// ミッション値
}
