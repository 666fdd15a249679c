/// <summary>
/// 敵が持つ耐性情報
/// </summary>
public class MonsterResistDataModel
{
/// <summary>
/// Monster resistance row keyed by id; break_flag marks whether the monster can be broken.
/// </summary>
public int			id;					//ID
public int			break_flag;			//ブレイク可能かどうか
public int			slash_resist;		//物理
public int			smash_resist;		//物理
public int			shot_resist;		//物理
public int			sorcery_resist;		//魔法
public int			fire_resist;		//炎属性
public int			water_resist;		//水属性
public int			earth_resist;		//地属性
public int			light_resist;		//光属性
public int			dark_resist;		//闇属性
public int			poison_resist;		//毒属性
public int			paralysis_resist;	//麻痺属性
public int			rust_resist;		//錆属性
}
