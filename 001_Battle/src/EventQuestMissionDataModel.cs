/// <summary>
/// クエストで使用するミッション
/// </summary>
public class EventQuestMissionDataModel
{
/// <summary>
/// Event quest mission; type picks the condition and value is its parameter.
/// </summary>
public int			id;				//ミッションのID
public int			quest_id;		//クエストのID.
public int			event_id;		//イベントのID.
public string		summery;		//ミッション概要文.
public int			type;			//ミッションタイプ.
public int			value;			//ミッション値.
}
