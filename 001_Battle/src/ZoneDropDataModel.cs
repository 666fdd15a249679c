/// <summary>
/// ドロップ情報
/// </summary>
public class ZoneDropDataModel
{
/// <summary>
/// Drop row keyed by Zone id; each fixed drop is a type and id pair.
/// </summary>
public int			zone_id;					//マスターデータ「Zone」のID.
public int			zako_dropitem1_type;		//雑魚比で確定ドロップするもの１.
public int			zako_dropitem1_id;			//雑魚比で確定ドロップするもの１ ID.
public int			zako_dropitem2_type;		//雑魚比で確定ドロップするもの２.
public int			zako_dropitem2_id;			//雑魚比で確定ドロップするもの２ ID.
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
/// Three recommend slots, each a type, an id and a rarity, shown with stars from rarity 2 up.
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
/// The rate slots are filled only when the bonus rate in ZoneData is 100 or less.
/// </summary>
public int			speed_clear_rate1;			//ZoneDataの速攻ボーナス発生率が100以下だった場合に記入する割合１.
public int			speed_clear_rate2;			//ZoneDataの速攻ボーナス発生率が100以下だった場合に記入する割合２.
public int			speed_clear_rate3;			//ZoneDataの速攻ボーナス発生率が100以下だった場合に記入する割合３.
public int			nocon_clear_rate1;			//ZoneDataの記録更新ボーナス発生率が100以下だった場合に記入する割合１.
public int			nocon_clear_rate2;			//ZoneDataの記録更新ボーナス発生率が100以下だった場合に記入する割合２.
public int			nocon_clear_rate3;			//ZoneDataの記録更新ボーナス発生率が100以下だった場合に記入する割合３.
}
