/// <summary>
/// 最終試練難易度
/// </summary>
public class TreasureStepDifficultyDataModel
{
/// <summary>
/// Bonus row per treasure step and difficulty.
/// </summary>
public int			id;						// ID
public int			treasure_step_id;		// マスターデータ「TreasureStep」のIDと紐づきます
public int			difficulty;				// 難易度ID
public int			mission_bonus_type;		// ボーナスタイプ
public int			mission_bonus_id;		// アイテムの場合やElementの場合はこっちにID
public int			mission_bonus_value;	// アイテム数、クリスタル数、獲得観察者数、ガチャチケ枚数、魂石確率増加率
}
