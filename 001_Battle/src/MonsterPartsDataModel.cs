/// <summary>
/// ブレイクパーツ情報
/// </summary>
public class MonsterPartsDataModel
{
/// <summary>
/// Breakable part of a monster; monster_id and parts_id together pick the part.
/// </summary>
public int			id;					//ID
public int			monster_id;			//モンスターID
public int			parts_id;			//ブレイクパーツのパーツID
public int			hitpoint;			//パーツHP
public int			weakness;			//弱点値
public int			damage;				//ダメージ
public int			break_;				//ブレイク
}
