/// <summary>
/// クエストで使用するミッション
/// </summary>
public class QuestMissionDataModel
{
/// <summary>
/// Quest mission keyed by quest and difficulty.
/// </summary>
public int			id;				//ミッションのID.
public int			difficulty;		//難易度ID.
public int			quest_id;		//クエストID.
public string		summery;		//ミッション概要文.
public int			type;			//ミッションタイプ.
public int			value;			//ミッション値.
}
