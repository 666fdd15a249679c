/// <summary>
/// 敵スキル攻撃判定情報
/// </summary>
public class MonsterSkillAtkDataModel
{
/// <summary>
/// Hit data for a monster skill; skill_id links to MonsterSkillDataModel.id, and one skill may have
/// several rows.
/// </summary>
public int				skill_id;				// モンスタースキルのID
public int				hit_num;				// 攻撃HIT数
public int				skill_type;				// 攻撃判定種類
public int				hit_type;				// HIT時の効果タイプ
public int				dmg;					// ダメージ
public int				recovery_debuff_id;	// 霧払いによって解除されるスキル効果
public int				buff;					// バフ種類
public int				buff_value;				// バフ効果値
/// <summary>
/// buff_time is in frames.
/// </summary>
public int				buff_time;				// バフ時間（フレーム）
public int				debuff;					// デバフ種類
public int				debuff_value;			// デバフ効果値
public int				debuff_time;			// デバフ時間
public int				atk_type;				// 攻撃属性
public int				element;				// 属性種類
public int				centerflag;				//モンスター中心
public int				gravity;				//重力無効
public int				hate;					//ヘイト
/// <summary>
/// break_ has a trailing underscore because break is a C# keyword.
/// </summary>
public int				break_;					// ブレイク
public int				hitstop;				//モンスター側スキルのヒットストップ
public int				hit_v;					//敵の吹き飛ばし方向
/// <summary>
/// Knockback is split into an X and a Y value.
/// </summary>
public int				power_x;				// ノックバック値X
public int				power_y;				// ノックバック値Y
/// <summary>
/// air, down_atk and kirimomi each stop the hit from landing in that state; daisharin instead
/// limits the attack to that state.
/// </summary>
public int				air;					// キャラが空中にいると当たらない
public int				down_atk;				// キャラがダウン状態だと当たらない
public int				g_bound;				// 攻撃がヒットすると落下速度0になる
public int				kirimomi;				// 霧揉みがついている時に当たらない
public int				daisharin;				// 大車輪がついている時のみでの攻撃
public int				haritsuke;				// 当たるとはりつけ状態になる
public int				knockback;				// ノックバック有り
public int				huge_knockback;			// 転倒状態を出すための大きいノックバック

}
