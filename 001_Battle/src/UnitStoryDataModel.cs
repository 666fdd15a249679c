/// <summary>
/// ユニットストーリー
/// </summary>
public class UnitStoryDataModel
{
/// <summary>
/// Story text row; index orders the lines within one id.
/// </summary>
public int			id;				//ID
public int			index;			//IDの参照用
public string		story;			//文章
}
