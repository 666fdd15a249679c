/// <summary>
/// 職業ルーン情報
/// </summary>
public class JobRuneDataModel
{
/// <summary>
/// Job rune row; job_id links to the job table.
/// </summary>
public int			id;				//ルーンID
public string		name;			//ルーン名
public string		image;			//画像名
public int			rarity;			//レアリティ
public int			type;			//種類
public int			job_id;			//JOBのマスタ参照ID
public string		comment;		//説明文
public string		tips;			//Tips表示
}
