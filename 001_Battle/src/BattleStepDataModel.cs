/// <summary>
/// 討伐戦情報
/// </summary>
public class BattleStepDataModel
{
/// <summary>
/// Battle step row with difficulty, rewards and int multipliers.
/// </summary>
public int				id;					//ID
public int				difficulty;			//難易度ID
public int				exp;				//獲得経験値
public int				crystal;			//獲得クリスタル
public int				zako_hp;			//雑魚ウェーブの敵のHP倍率
public int				zako_atk;			//雑魚ウェーブの敵の攻撃力倍率
public int				mid_hp;				//中ボスウェーブの敵のHP倍率
public int				mid_atk;			//中ボスウェーブの敵の攻撃力倍率
public int				mid_break;			//中ボスウェーブの耐久値倍率
public int				boss_hp;			//ボスウェーブの敵のHP倍率
public int				boss_atk;			//ボスウェーブの敵の攻撃力倍率
public int				boss_break;			//ボスウェーブの敵の耐久値倍率
public int				stamina;			//スタミナ
/// <summary>
/// Wave slots: five zako, four mid, two boss.
/// </summary>
public int				zako01_id;			//雑魚ウェーブ
public int				zako02_id;			//雑魚ウェーブ
public int				zako03_id;			//雑魚ウェーブ
public int				zako04_id;			//雑魚ウェーブ
public int				zako05_id;			//雑魚ウェーブ
public int				mid01_id;			//中ボスウェーブ
public int				mid02_id;			//中ボスウェーブ
public int				mid03_id;			//中ボスウェーブ
public int				mid04_id;			//中ボスウェーブ
public int				boss01_id;			//ボスウェーブ
public int				boss02_id;			//ボスウェーブ
public int				rareenemy_id;		//レア敵出現設定
}
