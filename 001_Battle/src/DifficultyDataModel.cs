/// <summary>
/// 難易度
/// </summary>
public class DifficultyDataModel
{
/// <summary>
/// One row per stage and difficulty pair; stage_id plus difficult together pick the row.
/// </summary>
public int				stage_id;								//ステージID
public int				difficult;								//ID
public string			name;									//クエストで使用する難易度名
public string			comment;								//クエストで使用する難易度説明文
/// <summary>
/// The three scales are doubles, so 1.0 leaves HP, BREAK and attack unchanged and 1.5 raises a 1000
/// HP enemy to 1500.
/// </summary>
public double			hp_scale;								//HPに対する倍率
public double			break_scale;							//BREAKに対する倍率
public double			atk_scale;								//攻撃力に対する倍率
}
