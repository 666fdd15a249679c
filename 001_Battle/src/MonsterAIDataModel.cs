/// <summary>
/// モンスターの行動パターン
/// </summary>
public class MonsterAIDataModel
{
/// <summary>
/// Monster behaviour row; target and hate_vector hold ids of other tables.
/// </summary>
public int				id;				//ID
public int				target;			//ターゲットタイプ DataModel.MonsterAITarget.id
public int				hate_vector;	//ヘイトベクトル	DataModel.HateVector.id
public int				hate_rate;		//ヘイトランダム補正
/// <summary>
/// Attack interval is given in frames as a range from min_atkflame to max_atkflame, so min should
/// not exceed max.
/// </summary>
public int				min_atkflame;	//攻撃間隔最少（フレーム）
public int				max_atkflame;	//攻撃間隔最大（フレーム）
}
