/// <summary>
/// スキル攻撃判定情報
/// </summary>
public class SkillAtkDataModel
{
/// <summary>
/// Hit data for a player skill; several rows may share one skill_id.
/// </summary>
public int			skill_id;			//masterdata.SkillのID
public int			hit_num;			//攻撃HIT数
public int			skill_type;			//攻撃判定種類
/// <summary>
/// hit_type 0 or unset means a normal hit.
/// </summary>
public int			hit_type;			//HIT時の効果タイプ(0や指定なしは通常)
public int			dmg;				//ダメージ
public int			recovery_debuff_id;	//霧払いによって解除されるスキル効果のIDが入っています
public int			buff;				//バフ種類
public int			buff_value;			//バフ効果値
/// <summary>
/// buff_time is in frames, except that 0 makes a one-shot trigger buff, for example cutting the
/// damage of the next hit by a tenth.
/// </summary>
public int			buff_time;			//バフ時間(妨害以外フレーム)。0を指定すると「次に受ける攻撃の被ダメージ1割減」のようなトリガー型になる。
public int			debuff;				//妨害種類
public int			debuff_value;		//妨害効果値
public int			debuff_time;		//妨害時間
public int			atk_type;			//攻撃属性
/// <summary>
/// Any non-zero element makes the hit deal elemental damage.
/// </summary>
public int			element;			//属性種類０以外のものなら属性攻撃ダメージ
public int			centerflag;			//攻撃判定位置がプレイヤー中央
public int			gravity;			//重力無効
public int			hate;				//ヘイト（aggro）
/// <summary>
/// break_ has a trailing underscore because break is a C# keyword.
/// </summary>
public int			break_;				//ブレイク（break）
public int			hitstop;			//プレイヤー側スキルのヒットストップ
/// <summary>
/// hit_v directions: 1 up, 2 down, 3 up at a slant, 4 down at a slant.
/// </summary>
public int			hit_v;				//敵の吹き飛ばし方向（1：上側、2：下側、3：斜め上、4：斜め下）
public int			power_x;			//X軸ノックバック値
public int			power_y;			//Y軸ノックバック値
public int			air;				//対空機能の有無
public int			down_atk;			//ダウン対象の有無
public int			g_bound;			//地上キャラにヒット時に打ち上がる
public int			kirimomi;			//霧揉み機能の有無
public int			daisharin;			//大竜巻フラグ
public int			haritsuke;			//貼り付け機能の有無
public int			knockback;			//ノックバック有り
public int			huge_knockback;		//転倒状態を出すための大きいノックバック
/// <summary>
/// Three hold slots, each a stack target and its stack value.
/// </summary>
public int			hold_type1;			//ホールド時のスタック対象
public int			hold_value1;		//ホールド時のスタック値
public int			hold_type2;			//ホールド時のスタック対象
public int			hold_value2;		//ホールド時のスタック値
public int			hold_type3;			//ホールド時のスタック対象
public int			hold_value3;		//ホールド時のスタック値
}
