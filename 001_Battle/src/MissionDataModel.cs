/// <summary>
/// ミッション情報
/// </summary>
public class MissionDataModel
{
/// <summary>
/// Mission row; type picks the condition, and value to value3 are strings read according to that
/// type.
/// </summary>
public int			id;						//ミッションID.
public string		title;					//ミッション名.
public string		comment;				//ミッション詳細.
public int			type;					//ミッション達成条件Enum.
public string		value;					//ミッションパラメーター.
public string		value2;					//ミッションパラメーター.
public string		value3;					//ミッションパラメーター.
public int			visible_flag;			//表示フラグ.
/// <summary>
/// display_order sets the order in the mission list.
/// </summary>
public int			display_order;			//ミッションズリストで表示する順番.
/// <summary>
/// The reward is given as a type, an id and an amount, read together.
/// </summary>
public int			asset_type;				//ミッション達成時の報酬.
public int			asset_id;				//ミッション達成時の報酬
public int			asset_value;			//ミッション達成時の報酬
public string		google_achievement;		//対応するGoogle実績
}
