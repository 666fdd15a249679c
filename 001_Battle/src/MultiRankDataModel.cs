/// <summary>
/// ランク情報
/// </summary>
public class MultiRankDataModel
{
/// <summary>
/// Rank row; point is the points for this rank.
/// </summary>
public int			id;		//ランクID
public string		name;
public int			point;	//ポイント数
}
