/// <summary>
/// 出現モンスター構成
/// </summary>
public class BattleStepWaveDataModel
{
/// <summary>
/// Wave row for one battle step difficulty and wave number.
/// </summary>
public int			id;						//IDの参照用
public int			battle_step_difficulty_id;		//討伐戦難易度ID
public int			wave;					//ウェーブ数
/// <summary>
/// Up to ten zako, three mid boss and two boss slots.
/// </summary>
public int			zako1;					//該当ウェーブに存在する雑魚１
public int			zako2;					//該当ウェーブに存在する雑魚２
public int			zako3;					//該当ウェーブに存在する雑魚３
public int			zako4;					//該当ウェーブに存在する雑魚４
public int			zako5;					//該当ウェーブに存在する雑魚５
public int			zako6;					//該当ウェーブに存在する雑魚６
public int			zako7;					//該当ウェーブに存在する雑魚７
public int			zako8;					//該当ウェーブに存在する雑魚８
public int			zako9;					//該当ウェーブに存在する雑魚９
public int			zako10;					//該当ウェーブに存在する雑魚10
public int			midboss1;				//該当ウェーブに存在する中ボス１
public int			midboss2;				//該当ウェーブに存在する中ボス２
public int			midboss3;				//該当ウェーブに存在する中ボス３
public int			boss1;					//該当ウェーブに存在するボス１
public int			boss2;					//該当ウェーブに存在するボス２
/// <summary>
/// World X positions from -2400 to 2400.
/// </summary>
public int			zako1_pos;				//雑魚１ワールド座標(-2400<->2400)
public int			zako2_pos;				//雑魚２ワールド座標(-2400<->2400)
public int			zako3_pos;				//雑魚３ワールド座標(-2400<->2400)
public int			zako4_pos;				//雑魚４ワールド座標(-2400<->2400)
public int			zako5_pos;				//雑魚５ワールド座標(-2400<->2400)
public int			zako6_pos;				//雑魚６ワールド座標(-2400<->2400)
public int			zako7_pos;				//雑魚７ワールド座標(-2400<->2400)
public int			zako8_pos;				//雑魚８ワールド座標(-2400<->2400)
public int			zako9_pos;				//雑魚９ワールド座標(-2400<->2400)
public int			zako10_pos;				//雑魚10ワールド座標(-2400<->2400)
public int			midboss1_pos;			//中ボス１ワールド座標(-2400<->2400)
public int			midboss2_pos;			//中ボス２ワールド座標(-2400<->2400)
public int			midboss3_pos;			//中ボス３ワールド座標(-2400<->2400)
public int			boss1_pos;				//ボス１ワールド座標(-2400<->2400)
public int			boss2_pos;				//ボス２ワールド座標(-2400<->2400)
}
