/// <summary>
/// イベント
/// </summary>
public class EventDataModel
{
/// <summary>
/// Event row; event_type picks the kind and raid_id is used for raid events.
/// </summary>
public int			id;						// ID
public int			priority;				// 表示優先度
public string		name;					// クエスト内に表示する名前
public string		file;					// クエスト内に表示する画像
public int			event_type;				// イベントの種類。
public int			raid_id;				// レイドイベントの参照ID
/// <summary>
/// The three flags mark mission handling, co-op unlock and ranking unlock.
/// </summary>
public int			event_mission_flag;		// クリアした時にイベントミッション処理が必要なイベントかどうか。
public int			multi_flag;				// 協力クエスの解放条件になるか。
public int			ranking_flag;			// 主にバトル、トーナメント系の個人ランクの解放条件になるか。
}
