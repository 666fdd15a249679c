namespace Battle
{
	/// <summary>
	/// スキルエフェクトのパラメタ
	/// </summary>
	public class SkillEffectParams
	{
		/// <summary>
		/// エフェクト名
		/// </summary>
		public string effectName;

		/// <summary>
		/// 生み出されるポジション
		/// </summary>
		public int place;

		/// <summary>
		/// チャージ中に止まるか
		/// </summary>
		public int isStopWhenCharging;

		/// <summary>
		/// モーション終了後に残るか
		/// </summary>
		public int isRemain;

		/// <summary>
		/// 生み出す位置にする名前
		/// </summary>
		public string parentName;
		/// <summary>
		/// Selects how the remaining spawn fields are read for this effect.
		/// </summary>
		public SkillEffectType skillType;

		public int effectNum;

		/// <summary>
		/// Random offset range on the X axis. The _y pair below is the same for the Y axis.
		/// </summary>
		public float randomMin;
		public float randomMax;
		public float randomMin_y;
		public float randomMax_y;

		public int interval;

		/// <summary>
		/// 連続して出すオーラの個数
		/// </summary>
		public int auraCount;

		/// <summary>
		/// コライダーの場所に使う名前
		/// </summary>
		public string colliderName;

		public float randomGround;
	}
	/// <summary>
	/// 誘発エフェクトパラメタ
	/// </summary>
	public class DeriveEffect
	{
		/// <summary>
		/// エフェクト名
		/// </summary>
		public string effectName;

		/// <summary>
		/// ヒット時点か攻撃時点か
		/// </summary>
		public int HitTriggerNum;

		/// <summary>
		/// 範囲攻撃か単体攻撃か
		/// </summary>
		public bool IsEntire;

		/// <summary>
		/// ヒットしたときに発動するか
		/// </summary>
		public bool IsHit;
		
		/// <summary>
		/// View IDs of the actors this derived effect has already hit. The list starts empty for
		/// every instance.
		/// </summary>
		public System.Collections.Generic.List<int> hitActorViewIDs = new System.Collections.Generic.List<int>();
	}

	/// <summary>
	/// 誘発アニメーションパラメタ
	/// </summary>
	public class BranchAnim
	{
		/// <summary>
		/// ヒット時点か攻撃時点か
		/// </summary>
		public int HitTriggerNum;

		/// <summary>
		/// ブランチCGのID
		/// </summary>
		public int BranchID;

		/// <summary>
		/// ヒットしたときに発動するか
		/// </summary>
		public bool IsHit;

		/// <summary>
		/// ブランチが割り込みか
		/// </summary>
		public bool IsSuddenBranch;
	}

	/// <summary>
	/// 弾のタイプ別パラメタ
	/// </summary>
	public class FireballParams
	{
		/// <summary>
		/// 弾のエフェクト名
		/// </summary>
		public string effectName;

		/// <summary>
		/// 弾のスピード（倍率）
		/// </summary>
		public float speed;

		/// <summary>
		/// 曲がる角度
		/// </summary>
		public float angleModulus;

		/// <summary>
		/// 重力補正
		/// </summary>
		public int gravityScale;

		/// <summary>
		/// ターゲットの方を向くかどうか
		/// </summary>
		public int faceTarget;

		/// <summary>
		/// いつから攻撃判定がでるか
		/// </summary>
		public int startAt;

		/// <summary>
		/// いつ攻撃判定が消えるか
		/// </summary>
		public int endAt;

		/// <summary>
		/// 攻撃判定から消えるまで時間
		/// </summary>
		public int time;

		/// <summary>
		/// 角度補正が入るか
		/// </summary>
		public int turnRate;

		/// <summary>
		/// 弾が弾き返されるか
		/// </summary>
		public int canRepel;

		/// <summary>
		/// 敵の攻撃が弾に当たった際に攻撃を残すか
		/// </summary>
		public int isRemain;

		/// <summary>
		/// 貫通するかどうか
		/// </summary>
		public int isPenetrative;

		public int hitNum;

		public int groundHit;	//何フレーム地面でバウンドしたら取り除くか

		public string clusterName;			//散弾パターン
		public int clusterTiming;			//何フレーム目で生成するか
		public int clusterPoint;			//生成する場所
		public int clusterHitNum;			//散弾にHitだけ追加するか(ホーミング、プロミネンスの成長段階に使う)

		public float xPosOffset;
		public float yPosOffset;

		/// <summary>
		/// A non-zero value means a branch or derived effect is attached at this timing.
		/// </summary>
		public int BranchNum; // このタイミングで誘発等が入っていれば

		public bool IsSimpleTarget;

		/// <summary>
		/// Defaults to 0, which means no actor has been hit yet.
		/// </summary>
		public int HitActorViewID = 0;

		public bool IsTsuiju;

		public bool IsHoming; //ホーミング

		public bool IsTurret;
	}

	/// <summary>
	/// 弾速変化パラメタ
	/// </summary>
	public class BulletSpeedParams
	{
		/// <summary>
		/// 弾のエフェクト名
		/// </summary>
		public string effectName;

		/// <summary>
		/// 弾のスピード（倍率)
		/// </summary>
		public float speed;

		/// <summary>
		/// 攻撃判定からいつスピードが変化するか
		/// </summary>
		public int startAt;

		/// <summary>
		/// スピードが変化し続ける時間
		/// </summary>
		public int time;
	}

	/// <summary>
	/// 射出パラメタ
	/// </summary>
	public class ShashutsuEventParams
	{
		public string effectName;

		public int time;

		/// <summary>
		/// 弾の射出位置(0,1,2,.....,n)
		/// </summary>
		public int place;

		public bool IsTsuiju;
	}
}
