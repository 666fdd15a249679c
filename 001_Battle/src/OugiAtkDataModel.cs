/// <summary>
/// 奥義攻撃判定情報
/// </summary>
public class OugiAtkDataModel
{
/// <summary>
/// Hit data for a special move, with the same field meanings as SkillAtkDataModel but no centerflag
/// or knockback flags.
/// </summary>
public int				skill_id;			// 奥義スキルのID.
public int				hit_num;			// 攻撃HIT数.
public int				skill_type;			// 攻撃判定種類.
public int				dmg;				// ダメージ.
public int				recovery_debuff_id;	// 霧払いによって解除されるスキル効果のIDが入っています.
public int				buff;				// バフ種類.
public int				buff_value;			// バフ効果値.
public int				buff_time;			// バフ時間（フレーム）.
public int				debuff;				// 妨害種類.
public int				debuff_value;		// 妨害効果値.
public int				debuff_time;		// 妨害時間.
public int				atk_type;			// 攻撃属性.
/// <summary>
/// Any non-zero element deals elemental damage.
/// </summary>
public int				element;			// 属性種類（０以外のものなら属性攻撃ダメージ）.
public int				gravity;			// 重力無効.
public int				hate;				// ヘイト（aggro）.
public int				break_;				// ブレイク（break）.
public int				hitstop;			// プレイヤー側スキルのヒットストップ.
/// <summary>
/// hit_v: 1 up, 2 down, 3 up at a slant, 4 down at a slant.
/// </summary>
public int				hit_v;				// 敵の吹き飛ばし方向（1：上側、2：下側、3：斜め上、4：斜め下）.
public int				power_x;			// X軸ノックバック値.
public int				power_y;			// Y軸ノックバック値.
public int				air;				// 対空機能の有無.
public int				down_atk;			// ダウン対象の有無.
public int				g_bound;			// 地上キャラにヒット時に打ち上がる.
public int				kirimomi;			// 霧揉み機能の有無.
public int				daisharin;			// 大竜巻フラグ.
public int				haritsuke;			// 貼り付け機能の有無.
}
