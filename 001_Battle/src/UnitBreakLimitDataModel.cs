/// <summary>
/// ユニット限界突破情報
/// </summary>
public class UnitBreakLimitDataModel
{
/// <summary>
/// Row keyed by rarity and current limit break count; num is the number of materials needed.
/// </summary>
public int			rarity;		//レアリティ
public int			count;		//現在の限界突破回数
public int			num;		//必要数
}
