/// <summary>
/// スキルの大枠の情報
/// </summary>
public class SkillBaseDataModel
{
/// <summary>
/// Core skill numbers; dmg and break_ are doubles, while cd and casttime are in frames.
/// </summary>
public int			id;				//キーID
public string		name;			//名称
public double		dmg;			//ダメージ倍率
public int			cd;				//クールダウン（フレーム）
public double		break_;			//ブレイク（break）
public int			hate;			//ヘイト（aggro）
public int			unique_eff_flag;//固有エフエクトフラグ
public int			cast_eff_id;	//キャスト中エフェクトID
public int			casttime;		//キャスト自硬直（フレーム）
public int			cast_anim_id;	//キャストアニメID
public int			job;			//職業
public int			skill_type;		//技タイプ
public int			skill_branch;	//メイン、サブ分岐フラグ
/// <summary>
/// Range in pixels from min_range to max_range.
/// </summary>
public int			min_range;		//最小射程（ピクセル）
public int			max_range;		//最大射程（ピクセル）
public int			subrole;		//サブロールフラグ
}
