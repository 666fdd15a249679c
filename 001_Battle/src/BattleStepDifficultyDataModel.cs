/// <summary>
/// 討伐戦難易度
/// </summary>
public class BattleStepDifficultyDataModel
{
/// <summary>
/// Battle step difficulty row, with the same fields as ZoneDataModel minus retries, speed clear
/// rate and mission bonus.
/// </summary>
public int			id;							//ID
public int			battle_step_id;				//討伐戦IDと紐づく
public string		name;						//難易度名
public int			difficulty;					//難易度ID
public int			Recom_lv;					//推奨Lv
public int			auto_disable;				//自動周回に対応しているゾーンかどうかのフラグ
public int			required_light;				//推奨技巧
/// <summary>
/// minnimum_light keeps the spelling used in the other tables.
/// </summary>
public int			minnimum_light;				//必須技巧
public double		light_base_coefficient;		//技巧ブースト難易度係数
public double		light_curve_coefficient;	//技巧ブースト難易度係数
public int			light_atk_enchant_value;	//必須技巧ごとのATK付与率
public int			light_def_enchant_value;	//必須技巧ごとのDEF付与率
/// <summary>
/// Meeting this boost gives the listed elements a 1.5 times element bonus.
/// </summary>
public int			light_element_bonus;		//属性ボーナスを１．５倍にする必須の属性技巧
public int			bonus_element_id1;			//属性ボーナスの対象になる属性（エレメントフラグ）
public int			bonus_element_id2;			//属性ボーナスの対象になる属性（エレメントフラグ）
public int			bg_id;						//背景ID
public int			tips_id;					//Tips情報ID
public int			exp;						//獲得経験値
public int			job_exp;					//獲得職業経験値
public int			crystal;					//獲得クリスタル
public int			timelimit;					//制限時間
public int			speedclear;					//スピードクリアの制限時間
/// <summary>
/// Int multipliers per wave kind.
/// </summary>
public int			zako_hp;					//雑魚ウェーブの敵のHP倍率
public int			zako_atk;					//雑魚ウェーブの敵の攻撃力倍率
public int			mid_hp;						//中ボスウェーブの敵のHP倍率
public int			mid_atk;					//中ボスウェーブの敵の攻撃力倍率
public int			mid_break;					//中ボスウェーブの耐久値倍率
public int			boss_hp;					//ボスウェーブの敵のHP倍率
public int			boss_atk;					//ボスウェーブの敵の攻撃力倍率
public int			boss_break;					//ボスウェーブの敵の耐久値倍率
public int			stamina;					//スタミナ
/// <summary>
/// Wave slots: five zako, four mid, two boss.
/// </summary>
public int			zako01_id;					//雑魚ウェーブ
public int			zako02_id;					//雑魚ウェーブ
public int			zako03_id;					//雑魚ウェーブ
public int			zako04_id;					//雑魚ウェーブ
public int			zako05_id;					//雑魚ウェーブ
public int			mid01_id;					//中ボスウェーブ
public int			mid02_id;					//中ボスウェーブ
public int			mid03_id;					//中ボスウェーブ
public int			mid04_id;					//中ボスウェーブ
public int			boss01_id;					//ボスウェーブ
public int			boss02_id;					//ボスウェーブ
public int			rareenemy_id;				//レア敵出現設定
public int			battle_bgm_id;				//通常バトル時のBGM
public int			boss_bgm_id;				//ボスウェーブ時のBGM
}
