/// <summary>
/// 最終試練情報
/// </summary>
public class TreasureStepDataModel
{
/// <summary>
/// Bonus row keyed by treasure_step_id and difficulty.
/// </summary>
public int			treasure_step_id;		//最終試練ID
public int			difficulty;				//難易度ID
public int			mission_bonus_type;		//ボーナスタイプ
public int			mission_bonus_id;		//アイテムの場合やElementの場合はこっちにID
public int			mission_bonus_value;	//アイテム数、クリスタル数、獲得観察者数、ガチャチケ枚数、魂石確率増加率
}
