/// <summary>
/// 職業カテゴリ
/// </summary>
public class JobCategoryDataModel
{
/// <summary>
/// Job category row; JobDataModel.job_category_id holds this id.
/// </summary>
public int			id;			//職業カテゴリID
public string		name;		//職業カテゴリ名
}
