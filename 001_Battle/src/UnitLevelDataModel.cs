/// <summary>
/// ユニットレベル情報
/// </summary>
public class UnitLevelDataModel
{
/// <summary>
/// Level table row; exp is the amount needed to reach this level.
/// </summary>
public int			level;		//ユニットレベル
public int			exp;		//必要経験値
}
