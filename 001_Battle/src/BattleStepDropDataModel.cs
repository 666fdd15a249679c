/// <summary>
/// 討伐戦ドロップ情報
/// </summary>
public class BattleStepDropDataModel
{
/// <summary>
/// Drop row keyed by BattleStepDifficulty id, with one fixed drop per tier.
/// </summary>
public int			battle_step_difficulty_id;			//masterdata.BattleStepDifficultyのID
public int			zako_dropitem1_type;				//雑魚比で確定ドロップするもの１
public int			zako_dropitem1_id;					//雑魚比で確定ドロップするもの１ ID
public int			mid_dropitem1_type;					//中ボス比で確定ドロップするもの１
public int			mid_dropitem1_id;					//中ボス比で確定ドロップするもの１ ID
public int			bossdropitem1_type;					//ボス比で確定ドロップするもの１
public int			bossdropitem1_id;					//ボス比で確定ドロップするもの１ ID
public int			zako_drop1;							//雑魚のそれ以外のドロップ率レート
public int			mid_drop1;							//中ボスのそれ以外のドロップ率レート
public int			boss_drop1;							//ボスのそれ以外のドロップ率レート
/// <summary>
/// Three recommend slots, shown with stars from rarity 2 up.
/// </summary>
public int			recommend_drop_type1;				//おすすめ表示を行うアイテム１
public int			recommend_drop_id1;					//おすすめ表示を行うアイテム１ ID
public int			recommend_drop_rare1;				//おすすめレア度１（２つ以上＊で表示）
public int			recommend_drop_type2;				//おすすめ表示を行うアイテム２
public int			recommend_drop_id2;					//おすすめ表示を行うアイテム２ ID
public int			recommend_drop_rare2;				//おすすめレア度２（２つ以上＊で表示）
public int			recommend_drop_type3;				//おすすめ表示を行うアイテム３
public int			recommend_drop_id3;					//おすすめ表示を行うアイテム３ ID
public int			recommend_drop_rare3;				//おすすめレア度３（２つ以上＊で表示）
}
