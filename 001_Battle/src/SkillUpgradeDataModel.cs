/// <summary>
/// スキル強化情報
/// </summary>
public class SkillUpgradeDataModel
{
/// <summary>
/// Upgrade row per skill and rank; base_id and rank together pick the row.
/// </summary>
public int		base_id;					//スキルID
public int		rank;						//ランク
public int		skill_evolve;				//スキルLvです
/// <summary>
/// Three upgrade slots, each a type and a value.
/// </summary>
public int		upgrade_type1;				//強化種類1
public int		upgrade_value1;				//強化値1
public int		upgrade_type2;				//強化種類2
public int		upgrade_value2;				//強化値2
public int		upgrade_type3;				//強化種類3
public int		upgrade_value3;				//強化値3
/// <summary>
/// Three rune slots, each a rune and its effect level.
/// </summary>
public int		upgrade_rune1;				//強化ルーン1
public int		upgrade_rune_value1;		//強化ルーン効果レベル1
public int		upgrade_rune2;				//強化ルーン2
public int		upgrade_rune_value2;		//強化ルーン効果レベル2
public int		upgrade_rune3;				//強化ルーン3
public int		upgrade_rune_value3;		//強化ルーン効果レベル3
/// <summary>
/// light_lv is the skill boost level given to the unit skill.
/// </summary>
public int		light_lv;					//ユニットスキルに付与する技巧ブーストのLvです。
}
