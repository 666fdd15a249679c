/// <summary>
/// アビリティ情報
/// </summary>
public class AbilityDataModel
{
/// <summary>
/// Ability row with up to three stat change effects.
/// </summary>
public int			id;			//ID
public string		name;		//アビリティ名
public string		comment;	//アビリティ説明文
public int			ability1;	//ステータス増減の効果1
public int			ability2;	//ステータス増減の効果2
public int			ability3;	//ステータス増減の効果3
}
