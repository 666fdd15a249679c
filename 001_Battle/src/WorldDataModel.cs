/// <summary>
/// ワールド情報
/// </summary>
public class WorldDataModel
{
/// <summary>
/// World row; unlock_storyid names the story that opens it.
/// </summary>
public int			id;				// ワールドID
public int			unlock_storyid;	// 解禁ストーリーID
public string		name;			// ワールド名
}
