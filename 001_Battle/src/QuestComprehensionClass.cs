using System.Collections.Generic;

/// <summary>
/// 制覇報酬 データ保持クラス
/// </summary>
public class QuestComprehensionClass
{
	//ボーナス値 属性ボーナス、武器値ボーナス用
	public int bonus_value;
	// ユニット要素ID
	public List<int> element_ids;
	// 条件光値
	public int required_light;
	// 成功判定光値
	public int minnimum_light;
	// 条件に対する光値伸び係数
	public double light_curve_coefficient;
	// 条件を超えた光値に対する伸び係数
	public double light_base_coefficient;
	/// <summary>
	/// Enchant effect values applied when the conquest condition is met.
	/// </summary>
	public int light_atk_enchant_value;  // 条件に対する攻撃エンチャントの効果値
	public int light_def_enchant_value;  // 条件に対する防御エンチャントの効果値
	public int enchant_value_2;  // 条件での追加エンチャントボーナス
	public int enchant_value_3;  // 条件での追加エンチャントボーナス

	public GameDataManager.QuestType quest_type;
	public GameDataManager.EventType event_type;
}
