/// <summary>
/// 奥義情報
/// </summary>
public class OugiDataModel
{
/// <summary>
/// Special move row; dmg and break_ are doubles, unlike the int fields in the hit rows.
/// </summary>
public int			id;							//奥義ID
public string		name;						//奥義名
/// <summary>
/// target is 1 for a single target and 0 otherwise.
/// </summary>
public int			target;						//対象が単体なら1奥義なら0
public double		dmg;						//ダメージ
public double		break_;						//ブレイク
public int			cd;							//クールダウン
public int			job;						//職業
public string		ougi_tips;					//奥義ヘルプ
}
