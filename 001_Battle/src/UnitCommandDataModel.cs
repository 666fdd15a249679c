/// <summary>
/// スキルコマンド
/// </summary>
public class UnitCommandDataModel
{
/// <summary>
/// Character skill command; unit_id and index give its place in that character's skill list.
/// </summary>
public int			id;				//要素のキー
public int			unit_id;		//ユニットのID
public int			index;			//ユニット毎のスキル番号
public string		command;		//コマンド表示名
public int			skill_id;		//スキルIDの参照用
}
