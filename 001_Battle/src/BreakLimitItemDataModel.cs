/// <summary>
/// 限界突破素材
/// </summary>
public class BreakLimitItemDataModel
{
/// <summary>
/// Limit-break material row; monster_id ties the material to one monster by id.
/// </summary>
public int				id;			//ID
public string			name;		//素材の名前
public int				rarity;		//レア度
public int				monster_id;	//モンスターID
}
