/// <summary>
/// ステージ
/// </summary>
public class StageDataModel
{
/// <summary>
/// Stage row; Comment is capitalised, unlike the name fields of other tables.
/// </summary>
public int			id;			//ID
public string		name;		//クエストで使用するステージ名
public string		Comment;	//ステージ説明文
}
