/// <summary>
/// モンスタースキル
/// </summary>
public class MonsterSkillDataModel
{
/// <summary>
/// Monster skill row; dmg is a double multiplier, while cd is counted in frames.
/// </summary>
public int				id;					// モンスターID
public string			name;				// 名前
public double			dmg;				// ダメージ倍率
public int				cd;					// クールダウン（フレーム）
/// <summary>
/// Range runs from min_range to max_range in pixels; unmove_flag sits between the two fields but is
/// not part of the range.
/// </summary>
public int				min_range;			// 最小射程（ピクセル）
public int				unmove_flag;		// 移動不可設定
public int				max_range;			// 最大射程（ピクセル）
public int				break_parts;		// ブレイクパーツを含んでいるかのフラグ
/// <summary>
/// change_skillid is the skill used on the first break, and change_damage is its damage factor.
/// </summary>
public int				change_skillid;		// 第一ブレイクスキル
public int				change_damage;		// 第一ブレイク時に与えるダメージ係数
/// <summary>
/// Up to four summons, each as an id and a count; the id and count of one slot belong together.
/// </summary>
public int				summon01_id;		// 召喚するIDの参照用
public int				summon01_value;		// 召喚数
public int				summon02_id;		// 召喚するIDの参照用
public int				summon02_value;		// 召喚数
public int				summon03_id;		// 召喚するIDの参照用
public int				summon03_value;		// 召喚数
public int				summon04_id;		// 召喚するIDの参照用
public int				summon04_value;		// 召喚数
}
