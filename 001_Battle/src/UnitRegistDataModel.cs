/// <summary>
/// ユニットが持つ耐性情報
/// </summary>
public class UnitRegistDataModel
{
/// <summary>
/// Unit resistance row keyed by the unit id; each field is one resistance value.
/// </summary>
public int			id;						//ユニットのID
public int			slash_resist;			//物理
public int			smash_resist;			//物理
public int			shot_resist;			//物理
public int			sorcery_resist;			//魔法
public int			fire_resist;			//炎属性
public int			water_resist;			//水属性
public int			earth_resist;			//地属性
public int			light_resist;			//光属性
public int			dark_resist;			//闇属性
public int			poison_resist;			//毒属性
public int			paralysis_resist;		//麻痺属性
public int			freeze_resist;			//氷属性
public int			burn_resist;			//魔導属性
public int			feather_resist;			//羽属性
public int			curse_resist;			//呪属性
public int			silence_resist;			//沈黙属性
public int			darkness_resist;		//暗闇属性
public int			death_resist;			//死亡属性
public int			confusion_resist;		//混乱属性
public int			charm_resist;			//魅了属性
}
