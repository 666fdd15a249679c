/// <summary>
/// 協力クエスト情報
/// </summary>
public class EventMultiQuestDataModel
{
/// <summary>
/// Event co-op quest row; event_id links to the event and priority orders it within a tier.
/// </summary>
public int				id;						//ID
public int				priority;				//階層用の優先度
public int				event_id;				//DataModel.Eventの参照用ID
public int				level;					//対象レベル
public string			name;					//クエスト名
public int				auto_disable;			//自動周回に対応しているゾーンかどうかのフラグ
public int				unlock_quest_id;		//解除を行うクエストID
/// <summary>
/// required_lv is the team level needed.
/// </summary>
public int				required_lv;			//必要な戦団Lv
public int				required_light;			//推奨技巧
public int				minnimum_light;			//必須技巧
/// <summary>
/// The two boost coefficients are doubles.
/// </summary>
public double			light_base_coefficient;	//技巧ブースト難易度係数
public double			light_curve_coefficient;//技巧ブースト難易度係数
public int				light_atk_enchant_value;//必須技巧ごとのATK付与率
public int				light_def_enchant_value;//必須技巧ごとのDEF付与率
/// <summary>
/// Meeting this boost gives a 1.5 times element bonus.
/// </summary>
public int				light_element_bonus;	//属性ボーナスを１．５倍にする必須の属性技巧
public int				bonus_element_id1;		//属性ボーナスの対象になる属性（エレメントフラグ）
public int				bonus_element_id2;		//属性ボーナスの対象になる属性（エレメントフラグ）
/// <summary>
/// continue_limit is the crystal cost of a retry.
/// </summary>
public int				continue_limit;			//リトライで使用するクリスタル数
public int				heart_limit;			//必要ハート数
public int				bg_id;					//背景ID
public int				exp;					//獲得経験値
public int				multi_exp;				//獲得経験値
public int				job_exp;				//獲得職業経験値
/// <summary>
/// raid_point is the raid event points earned.
/// </summary>
public int				raid_point;				//獲得レイドイベントpt
public int				crystal;				//獲得クリスタル数
/// <summary>
/// time_limit is spelled with an underscore here, unlike timelimit elsewhere.
/// </summary>
public int				time_limit;				//制限時間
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
/// <summary>
/// Advantage job, element and debuff for this quest.
/// </summary>
public int				advantage_job;			//有利が付く職業
public int				advantage_element;		//有利がつく属性
public int				advantage_debuff;		//有利がつくデバフ
}
