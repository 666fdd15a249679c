/// <summary>
/// ドロップ情報
/// </summary>
public class QuestDropDataModel
{
/// <summary>
/// Drop row keyed by quest_id and difficulty together.
/// </summary>
public int			quest_id;					//クエストID.
public int			difficulty;					//難易度ID.
/// <summary>
/// Each fixed drop is a type and id pair.
/// </summary>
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
}
