/// <summary>
/// マップ情報
/// </summary>
public class MapDataModel
{
/// <summary>
/// Map node; type tells whether type_id is a stage or quest id.
/// </summary>
public int			id;						// ID
public int			area_id;				// エリアID
public int			type;					// タイプ
public int			type_id;				// タイプID（ステージ、クエストのどっちかのID）
public int			root_id;				// ルートID
/// <summary>
/// root_no orders nodes within the same route.
/// </summary>
public int			root_no;				// 同一種類内での順序
public int			unlock_quest_id;		// 解禁に必要なクエストID
public int			root_start_id;			// マップルート開始場所
}
