/// <summary>
/// ランク経験値データ
/// </summary>
public class MultiRankExpDataModel
{
/// <summary>
/// Rank level table; exp is the amount needed for the level.
/// </summary>
public int			level;	//ランク
public int			exp;	//獲得経験値
}
