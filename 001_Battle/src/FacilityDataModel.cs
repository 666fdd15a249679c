/// <summary>
/// 施設
/// </summary>
public class FacilityDataModel
{
/// <summary>
/// Facility row in an area; dungeon_flag marks a dungeon.
/// </summary>
public int			id;				// ID
public int			area_id;		// エリアID
public int			dungeon_flag;	// ダンジョンフラグ
public string		name;			// 施設名
}
