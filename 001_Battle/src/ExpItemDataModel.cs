/// <summary>
/// 経験値素材
/// </summary>
public class ExpItemDataModel
{
/// <summary>
/// Experience material row; exp is the amount one item grants.
/// </summary>
public int	id;			//ID
public string	name;		//名前
public int	rarity;		//レア度
public int	exp;		//獲得経験値
}
