/// <summary>
/// 敵パラメーター
/// </summary>
public class MonsterDataModel
{
/// <summary>
/// Per-monster stat row; base_id links to MonsterBaseDataModel and monster_ai_id to
/// MonsterAIDataModel.
/// </summary>
public int				id;				// モンスターID
public int				base_id;		// DataModel.MonsterBaseのIｄに紐づく
public int				gravity;		// 重力
public int				mass;			// ノックバックから算出される体重
public int				hk_resist;		// ひるみ耐性
public int				absorb_resist;	// 吸引耐性
/// <summary>
/// barrier, floating and through are flags that switch on a hit effect when set.
/// </summary>
public int				barrier;		// バリア所持していると攻撃を受けた時にバリアエフェクトが発生する
public int				floating;		// 浮遊 浮遊していると攻撃時浮遊エフェクトが発生する
public int				through;		// 貫通 貫通していると風エフェクトが発生する
public int				collision_flag;	// 押し戻し判定 身体重なり無効や壁判定
public int				monster_ai_id;	// DataModel.MonsterAIのIdに紐づく
public int				hp;				// HP
public int				poison;			// 毒スタック発生量
public int				atk;			// 攻撃力
public int				agi;			// 素早さ
public int				break_gauge;	// ブレイク耐久
/// <summary>
/// Element and debuff pairs are split into ones the monster uses and ones it is weak to; each pair
/// holds two slots.
/// </summary>
public int				use_element1;	// 使用属性1
public int				use_element2;	// 使用属性2
public int				use_debuff1;	// 使用デバフ1
public int				use_debuff2;	// 使用デバフ2
public int				weak_element1;	// 弱点属性1
public int				weak_element2;	// 弱点属性2
public int				weak_debuff1;	// 有効デバフ1
public int				weak_debuff2;	// 有効デバフ2
}
