/// <summary>
/// ドロップ情報
/// </summary>
public class EventQuestDropDataModel
{
/// <summary>
/// Event drop row; the b, c and d fields add extra fixed drop slots.
/// </summary>
public int			id;							//ID
public int			event_id;					//イベントID.
public int			zako_dropitem1_type;		//雑魚比で確定ドロップするもの１.
public int			zako_dropitem1_id;			//雑魚比で確定ドロップするもの１ ID.
public int			zako_dropitem2_type;		//雑魚比で確定ドロップするもの２.
public int			zako_dropitem2_id;			//雑魚比で確定ドロップするもの２ ID.
/// <summary>
/// Zako drops are numbered 1 to 4 in the order 1, 2, 1b, 2b.
/// </summary>
public int			zako_dropitem1b_type;		//雑魚比で確定ドロップするもの３.
public int			zako_dropitem1b_id;			//雑魚比で確定ドロップするもの３ ID.
public int			zako_dropitem2b_type;		//雑魚比で確定ドロップするもの４.
public int			zako_dropitem2b_id;			//雑魚比で確定ドロップするもの４ ID.
public int			mid_dropitem1_type;			//中ボス比で確定ドロップするもの１.
public int			mid_dropitem1_id;			//中ボス比で確定ドロップするもの１ ID.
public int			mid_dropitem2_type;			//中ボス比で確定ドロップするもの２.
public int			mid_dropitem2_id;			//中ボス比で確定ドロップするもの２ ID.
public int			bossdropitem1_type;			//ボス比で確定ドロップするもの１.
public int			bossdropitem1_id;			//ボス比で確定ドロップするもの１ ID.
public int			bossdropitem2_type;			//ボス比で確定ドロップするもの２.
public int			bossdropitem2_id;			//ボス比で確定ドロップするもの２ ID.
public int			bossdropitem3_type;			//ボス比で確定ドロップするもの３.
public int			bossdropitem3_id;			//ボス比で確定ドロップするもの３ ID.
/// <summary>
/// Boss drops 4 to 9 run 2b, 3b, 2c, 3c, 2d, 3d.
/// </summary>
public int			bossdropitem2b_type;		//ボス比で確定ドロップするもの４.
public int			bossdropitem2b_id;			//ボス比で確定ドロップするもの４ ID.
public int			bossdropitem3b_type;		//ボス比で確定ドロップするもの５.
public int			bossdropitem3b_id;			//ボス比で確定ドロップするもの５ ID.
public int			bossdropitem2c_type;		//ボス比で確定ドロップするもの６.
public int			bossdropitem2c_id;			//ボス比で確定ドロップするもの６ ID.
public int			bossdropitem3c_type;		//ボス比で確定ドロップするもの７.
public int			bossdropitem3c_id;			//ボス比で確定ドロップするもの７ ID.
public int			bossdropitem2d_type;		//ボス比で確定ドロップするもの８.
public int			bossdropitem2d_id;			//ボス比で確定ドロップするもの８ ID.
public int			bossdropitem3d_type;		//ボス比で確定ドロップするもの９.
public int			bossdropitem3d_id;			//ボス比で確定ドロップするもの９ ID.
/// <summary>
/// Each tier has one overall drop rate plus rate weights for the other drops.
/// </summary>
public int			zako_drop_rate;				//雑魚のドロップ確率.
public int			zako_drop1;					//雑魚のそれ以外のドロップ率レート.
public int			zako_drop2;					//雑魚のそれ以外のドロップ率レート.
public int			mid_drop_rate;				//中ボスのドロップ確率.
public int			mid_drop1;					//中ボスのそれ以外のドロップ率レート.
public int			mid_drop2;					//中ボスのそれ以外のドロップ率レート.
public int			boss_drop_rate;				//ボスのドロップ確率.
public int			boss_drop1;					//ボスのそれ以外のドロップ率レート.
public int			boss_drop2;					//ボスのそれ以外のドロップ率レート.
public int			boss_drop3;					//ボスのそれ以外のドロップ率レート.
/// <summary>
/// Three recommend slots, shown with stars from rarity 2 up.
/// </summary>
public int			recommend_drop_type1;		//おすすめ表示を行うアイテム１.
public int			recommend_drop_id1;			//おすすめ表示を行うアイテム１ ID.
public int			recommend_drop_rare1;		//おすすめレア度１（２つ以上＊で表示）.
public int			recommend_drop_type2;		//おすすめ表示を行うアイテム２.
public int			recommend_drop_id2;			//おすすめ表示を行うアイテム２ ID.
public int			recommend_drop_rare2;		//おすすめレア度２（２つ以上＊で表示）.
public int			recommend_drop_type3;		//おすすめ表示を行うアイテム３.
public int			recommend_drop_id3;			//おすすめ表示を行うアイテム３ ID.
public int			recommend_drop_rare3;		//おすすめレア度３（２つ以上＊で表示）.
/// <summary>
/// Speed clear and no-continue rewards come as three type and id slots each.
/// </summary>
public int			speed_clear_type1;			//スピードクリアボーナス報酬1 タイプ.
public int			speed_clear_bonus1;			//スピードクリアボーナス報酬1 ID.
public int			speed_clear_type2;			//スピードクリアボーナス報酬2 タイプ.
public int			speed_clear_bonus2;			//スピードクリアボーナス報酬2 ID.
public int			speed_clear_type3;			//スピードクリアボーナス報酬3 タイプ.
public int			speed_clear_bonus3;			//スピードクリアボーナス報酬3 ID.
public int			nocon_clear_type1;			//ノーコンティニュー報酬1 タイプ.
public int			nocon_clear_bonus1;			//ノーコンティニュー報酬1 ID.
public int			nocon_clear_type2;			//ノーコンティニュー報酬2 タイプ.
public int			nocon_clear_bonus2;			//ノーコンティニュー報酬2 ID.
public int			nocon_clear_type3;			//ノーコンティニュー報酬3 タイプ.
public int			nocon_clear_bonus3;			//ノーコンティニュー報酬3 ID.
/// <summary>
/// The rate slots are filled only when the bonus rate is 100 or less.
/// </summary>
public int			speed_clear_rate1;			//ZoneDataの速攻ボーナス発生率が100以下だった場合に記入する割合１.
public int			speed_clear_rate2;			//ZoneDataの速攻ボーナス発生率が100以下だった場合に記入する割合２.
public int			speed_clear_rate3;			//ZoneDataの速攻ボーナス発生率が100以下だった場合に記入する割合３.
public int			nocon_clear_rate1;			//ZoneDataの記録更新ボーナス発生率が100以下だった場合に記入する割合１.
public int			nocon_clear_rate2;			//ZoneDataの記録更新ボーナス発生率が100以下だった場合に記入する割合２.
public int			nocon_clear_rate3;			//ZoneDataの記録更新ボーナス発生率が100以下だった場合に記入する割合３.
}
