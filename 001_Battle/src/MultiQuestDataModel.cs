/// <summary>
/// 協力クエスト情報
/// </summary>
public class MultiQuestDataModel
{
/// <summary>
/// Co-op quest row; mrcate_id links it to a multi room category.
/// </summary>
public int				id;						//ID
public int				mrcate_id;				//マルチルームのカテゴリーに紐づける値
public int				level;					//対象レベル
public string			name;					//クエスト名
public int				auto_disable;			//自動周回に対応しているゾーンかどうかのフラグ
/// <summary>
/// unlock_quest and required_lv gate entry.
/// </summary>
public int				unlock_quest;			//必要なクエストID
public int				required_lv;			//必要なLv
public int				Recom_lv;				//推奨Lv
public int				required_light;			//推奨技巧
public int				minnimum_light;			//必須技巧
public double			light_base_coefficient;	//技巧ブースト難易度係数
public double			light_curve_coefficient;//技巧ブースト難易度係数
public int				light_atk_enchant_value;//必須技巧ごとのATK付与率
public int				light_def_enchant_value;//必須技巧ごとのDEF付与率
public int				light_element_bonus;	//属性ボーナスを１．５倍にする必須の属性技巧
public int				bonus_element_id1;		//属性ボーナスの対象になる属性（エレメントフラグ）
public int				bonus_element_id2;		//属性ボーナスの対象になる属性（エレメントフラグ）
/// <summary>
/// Here continue_limit is the crystal cost of a retry, not a retry count as in ZoneDataModel.
/// </summary>
public int				continue_limit;			//リトライで使用するクリスタル数
/// <summary>
/// heart_limit is the number of hearts needed.
/// </summary>
public int				heart_limit;			//必要ハート数
public int				bg_id;					//背景ID
public int				exp;					//獲得経験値
/// <summary>
/// multi_exp is the experience for joining a co-op game.
/// </summary>
public int				multi_exp;				//マルチ参加獲得経験値
public int				first_clear_bonus;		//初クリ報酬クリスタル
public int				job_exp;				//獲得職業経験値
public int				crystal;				//獲得クリスタル
public int				timelimit;				//制限時間
public int				speedclear;				//スピードクリアの制限時間
public int				speedclear_rare;		//スピードクリアの追加報酬条件出現率
/// <summary>
/// Int multipliers per wave kind.
/// </summary>
public int				zako_hp;				//雑魚ウェーブの敵のHP倍率
public int				zako_atk;				//雑魚ウェーブの敵の攻撃力倍率
public int				mid_hp;					//中ボスウェーブの敵のHP倍率
public int				mid_atk;				//中ボスウェーブの敵の攻撃力倍率
public int				mid_break;				//中ボスウェーブの耐久値倍率
public int				boss_hp;				//ボスウェーブの敵のHP倍率
public int				boss_atk;				//ボスウェーブの敵の攻撃力倍率
public int				boss_break;				//ボスウェーブの敵の耐久値倍率
public int				stamina;				//スタミナ
/// <summary>
/// Wave slots: five zako, four mid, two boss.
/// </summary>
public int				zako01_id;				//雑魚ウェーブ
public int				zako02_id;				//雑魚ウェーブ
public int				zako03_id;				//雑魚ウェーブ
public int				zako04_id;				//雑魚ウェーブ
public int				zako05_id;				//雑魚ウェーブ
public int				mid01_id;				//中ボスウェーブ
public int				mid02_id;				//中ボスウェーブ
public int				mid03_id;				//中ボスウェーブ
public int				mid04_id;				//中ボスウェーブ
public int				boss01_id;				//ボスウェーブ
public int				boss02_id;				//ボスウェーブ
public int				rareenemy_id;			//レア敵出現設定
/// <summary>
/// Bonus type, id and value, read together.
/// </summary>
public int				mission_bonus_type;		//ボーナスタイプ
public int				mission_bonus_id;		//アイテムの場合やElementの場合はこっちにID
public int				mission_bonus_value;	//アイテム数、クリスタル数、獲得観察者数、ガチャチケ枚数、魂石確率増加率
public int				battle_bgm_id;			//通常バトル時のBGM
public int				boss_bgm_id;			//ボスウェーブ時のBGM
}
