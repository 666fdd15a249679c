/// <summary>
/// モンスターのスキルコマンド
/// </summary>
public class MonsterCommandDataModel
{
/// <summary>
/// One command row per monster skill slot; unit_id and index together place the skill in that
/// monster's list.
/// </summary>
public int				id;				//ID
public int				active;			//稼働フラグ
public int				unit_id;		//モンスターのID
public int				index;			//インデックス
public int				skill_id;		//スキルIDの参照用 DataModel.Skill.idに紐づく
/// <summary>
/// rage_flag, hprate_flag and burst_flag each gate when the command may fire.
/// </summary>
public int				rage_flag;		//発動条件 怒り
public int				hprate_flag;	//発動条件 HP
public int				burst_flag;		//発動条件 ブレイク位置で瀕死
}
