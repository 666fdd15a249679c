/*
 * Plain data rows with no logic: assist characters, monster placement within a wave, and per-stage
 * difficulty scales.
 */
namespace Battle
{
	#region 補助キャラのデータモデル
	public class AssistDataModel
	{
		public int id = 0;						//id
		public int monster_id = 0;				//モンスターID
		public int skill_id = 0;				//スキルID
		public int cd = 0;						//リキャストタイム
		public int rarity = 0;					//レア度
		public string file;						//アイコンのファイル名
		public int place_x = 0;					//キャラクターフレームでの位置
		public int place_y = 0;					//キャラクターフレームでの位置
	}
	#endregion

	#region 波データクラス
	public class WaveMonsterDataModel
	{
		public int monsterId = 0;				//モンスターのモンスターID
		public int position_x = 0;				//モンスターを表示する位置
		public int isMidBoss = 0;				//中ボスとしてみなすかどうか
		public int isBoss = 0;					//ボスとしてみなすかどうか
	}
	#endregion

	#region 共通クエストの難易度データクラス
	public class DifficultyDataModel
	{
		public int stage_id = 0;				//ステージID
		public int difficulty = 0;				//難易度
		/// <summary>
		/// Unlike DifficultyModulus, these scales default to 0f. A row left unfilled therefore
		/// yields zero if used as a multiplier.
		/// </summary>
		public float hp_scale = 0f;				//HPの倍率
		public float break_scale = 0f;			//ブレイク時間補正
		public float atk_scale = 0f;			//攻撃力補正
	}
	#endregion
}
