/// <summary>
/// ランクカテゴリ情報
/// </summary>
public class MultiRankCategoryDataModel
{
/// <summary>
/// Rank category with a level cap.
/// </summary>
public int			id;			//ID
public string		name;		//カテゴリ名
public int			limit_lv;	//上限Lv
}
