/*
 * Turns one attack-hit row from SkillAtkDataModel, MonsterSkillAtkDataModel, OugiAtkDataModel,
 * WeaponMainSkillAtkDataModel or TrapSkillAtkDataModel into a single per-hit record, and can also
 * copy an existing record. Each data constructor copies columns one to one, casts numeric columns
 * into enums and turns flag columns into booleans. It also adds a BattleModulus offset to weapon
 * and trap skill IDs. Fields that a table has no column for stay at their defaults. Every
 * constructor except the parameterless one ends by rewriting SkillType 5 into SkillType 0 with
 * IsKnockbackAtk set, so a record built through them never holds SkillType 5.
 */
namespace Battle
{
	[System.Serializable]
	public class BattleSkillDetail
	{
		/// <summary>
		/// スキルID
		/// </summary>
		public int SkillID;

		/// <summary>
		/// 何ヒット目の攻撃か
		/// </summary>
		public int HitIndex;

		/// <summary>
		/// 範囲タイプ
		/// </summary>
		public int SkillType;

		/// <summary>
		/// ヒットタイプ
		/// </summary>
		public int HitType;

		/// <summary>
		/// ダメージ値
		/// </summary>
		public int DamageValue;

		/// <summary>
		/// 回復デバフID
		/// </summary>
		public int RecoveryDebuffID;

		/// <summary>
		/// ステータス変化
		/// </summary>
		public StatusChanges StatusChange;

		/// <summary>
		/// バフの比率
		/// </summary>
		public int BuffValue;

		/// <summary>
		/// バフの効果時間
		/// </summary>
		public int BuffTime;

		/// <summary>
		/// 状態異常
		/// </summary>
		public StatusAilment StatusAilment;

		/// <summary>
		/// 重複デバフ可能値
		/// </summary>
		public int DebuffStack;

		/// <summary>
		/// デバフの効果時間
		/// </summary>
		public int DebuffTime;


		/// <summary>
		/// 攻撃属性
		/// </summary>
		public AtkElement AtkElement;

		/// <summary>
		/// 属性
		/// </summary>
		public Element Element;

		/// <summary>
		/// ボスが正面を向いているかどうか
		/// </summary>
		public bool IsFaceAttacker;

		/// <summary>
		/// 重力補正
		/// </summary>
		public int GravityStack;

		/// <summary>
		/// ヘイト上昇値
		/// </summary>
		public int HateValue;

		/// <summary>
		/// ブレイク時間
		/// </summary>
		public int BreakValue;

		/// <summary>
		/// Every data constructor copies this straight from the hitstop column, with no scaling.
		/// </summary>
		public int HitstopTime;

		/// <summary>
		/// 貫通攻撃か
		/// </summary>
		public bool IsPenetrative;

		/// <summary>
		/// ベクトル（横）
		/// </summary>
		public int PowerX;

		/// <summary>
		/// ベクトル（縦）
		/// </summary>
		public int PowerY;

		/// <summary>
		/// 対空攻撃か
		/// </summary>
		public bool IsAirAtk;

		/// <summary>
		/// ダウン攻撃か
		/// </summary>
		public bool IsDownAtk;

		/// <summary>
		/// 着弾と強制バウンドを行うか
		/// </summary>
		public bool IsBoundAtk;

		/// <summary>
		/// 切り揉みか
		/// </summary>
		public bool IsKirimomiAtk;

		/// <summary>
		/// 大車輪
		/// </summary>
		public bool IsDaisharinAtk;

		/// <summary>
		/// 貼り付き攻撃
		/// </summary>
		public bool IsHaritsukeAtk;

		/// <summary>
		/// ノックバック値
		/// </summary>
		public int KnockbackPower;

		/// <summary>
		/// 強制ノックバック値
		/// </summary>
		public int ForceKnockbackPower;

		/// <summary>
		/// 移動不可
		/// </summary>
		public int HoldType1;

		/// <summary>
		/// 移動不可(値)
		/// </summary>
		public int HoldValue1;

		/// <summary>
		/// 硬直
		/// </summary>
		public int HoldType2;

		/// <summary>
		/// 硬直(値)
		/// </summary>
		public int HoldValue2;

		/// <summary>
		/// 動けからつながらない
		/// </summary>
		public int HoldType3;

		/// <summary>
		/// 動けからつながらない(値)
		/// </summary>
		public int HoldValue3;

		/// <summary>
		/// 兵職
		/// </summary>
		public Job Job;

		/// <summary>
		/// No data column feeds this flag. Among the constructors it becomes true only when
		/// SkillType 5 is met, or when the copy constructor copies a true value. Otherwise it stays
		/// false.
		/// </summary>
		public bool IsKnockbackAtk;

		/// <summary>
		/// Leaves every field at its default (zero, false, or the enum value 0) and skips the
		/// SkillType 5 rewrite. An instance filled in afterwards can therefore still carry
		/// SkillType 5 until it is passed through the copy constructor.
		/// </summary>
		public BattleSkillDetail() { }

		/// <summary>
		/// Copies field by field. If the source already went through a constructor, its type 5 has
		/// already been rewritten to 0, so its IsKnockbackAtk and Job are copied along with the
		/// rest.
		/// </summary>
		public BattleSkillDetail(BattleSkillDetail detail)
		{
			this.SkillID = detail.SkillID;
			this.HitIndex = detail.HitIndex;
			this.SkillType = detail.SkillType;
			this.HitType = detail.HitType;
			this.DamageValue = detail.DamageValue;
			this.RecoveryDebuffID = detail.RecoveryDebuffID;
			this.StatusChange = detail.StatusChange;
			this.BuffValue = detail.BuffValue;
			this.BuffTime = detail.BuffTime;
			this.StatusAilment = detail.StatusAilment;
			this.DebuffStack = detail.DebuffStack;
			this.DebuffTime = detail.DebuffTime;
			this.AtkElement = detail.AtkElement;
			this.Element = detail.Element;
			this.IsFaceAttacker = detail.IsFaceAttacker;
			this.GravityStack = detail.GravityStack;
			this.HateValue = detail.HateValue;
			this.BreakValue = detail.BreakValue;
			this.HitstopTime = detail.HitstopTime;
			this.IsPenetrative = detail.IsPenetrative;
			this.PowerX = detail.PowerX;
			this.PowerY = detail.PowerY;
			this.IsAirAtk = detail.IsAirAtk;
			this.IsDownAtk = detail.IsDownAtk;
			this.IsBoundAtk = detail.IsBoundAtk;
			this.IsKirimomiAtk = detail.IsKirimomiAtk;
			this.IsDaisharinAtk = detail.IsDaisharinAtk;
			this.IsHaritsukeAtk = detail.IsHaritsukeAtk;
			this.KnockbackPower = 	detail.KnockbackPower;
			this.ForceKnockbackPower = detail.ForceKnockbackPower;
			this.HoldType1 		= detail.HoldType1;
			this.HoldValue1 	= detail.HoldValue1;
			this.HoldType2 		= detail.HoldType2;
			this.HoldValue2 	= detail.HoldValue2;
			this.HoldType3 		= detail.HoldType3;
			this.HoldValue3 	= detail.HoldValue3;
			// Job is copied here, but none of the data constructors sets it. It carries a value
			// only if one was assigned to the source after construction.
			this.Job = detail.Job;
			this.IsKnockbackAtk = detail.IsKnockbackAtk;
			// Applied again so that a source filled without a data constructor comes out
			// normalised. For example, SkillType 5 with IsKnockbackAtk false becomes SkillType 0
			// with IsKnockbackAtk true.
			if(this.SkillType == 5){
				this.SkillType = 0;
				this.IsKnockbackAtk = true;
			}
		}

		/// <summary>
		/// Fills every field from the row except Job and IsKnockbackAtk.
		/// </summary>
		public BattleSkillDetail(SkillAtkDataModel dm)
		{
			this.SkillID = dm.skill_id;
			this.HitIndex = dm.hit_num;
			this.SkillType = dm.skill_type;
			this.HitType = dm.hit_type;
			this.DamageValue = dm.dmg;
			this.RecoveryDebuffID = dm.recovery_debuff_id;
			// Enum casts do not validate. A buff value that matches no StatusChanges member is
			// stored as that raw number.
			this.StatusChange = (StatusChanges)dm.buff;
			this.BuffValue = dm.buff_value;
			this.BuffTime = dm.buff_time;
			this.StatusAilment = (StatusAilment)dm.debuff;
			this.DebuffStack = dm.debuff_value;
			this.DebuffTime = dm.debuff_time;
			this.AtkElement = (AtkElement)dm.atk_type;
			this.Element = (Element)dm.element;
			// This flag is inverted. A centerflag of 0 gives true, and any other value, not only
			// 1, gives false.
			this.IsFaceAttacker = dm.centerflag == 0;
			this.GravityStack = dm.gravity;
			this.HateValue = dm.hate;
			this.BreakValue = dm.break_;
			this.HitstopTime = dm.hitstop;
			// Also inverted: hit_v 0 means penetrative. For example, hit_v 1 or 2 gives false.
			this.IsPenetrative = dm.hit_v == 0;
			this.PowerX = dm.power_x;
			this.PowerY = dm.power_y;
			// From here on, each flag needs a column value of exactly 1. A value of 2 or -1 yields
			// false, unlike the == 0 tests above.
			this.IsAirAtk = dm.air == 1;
			this.IsDownAtk = dm.down_atk == 1;
			this.IsBoundAtk = dm.g_bound == 1;
			this.IsKirimomiAtk = dm.kirimomi == 1;
			this.IsDaisharinAtk = dm.daisharin == 1;
			this.IsHaritsukeAtk = dm.haritsuke == 1;
			this.KnockbackPower = dm.knockback;
            this.ForceKnockbackPower = dm.huge_knockback;
            this.HoldType1 		= dm.hold_type1;
			this.HoldValue1 	= dm.hold_value1;
			this.HoldType2 		= dm.hold_type2;
			this.HoldValue2 	= dm.hold_value2;
			this.HoldType3 		= dm.hold_type3;
			this.HoldValue3 	= dm.hold_value3;
			// Example: skill_type 5 stores SkillType 0 and IsKnockbackAtk true. skill_type 3 stays
			// 3, and IsKnockbackAtk keeps its default of false.
			if(this.SkillType == 5){
				this.SkillType = 0;
				this.IsKnockbackAtk = true;
			}
		}

		/// <summary>
		/// Same mapping as the SkillAtkDataModel constructor, except that the three
		/// HoldType/HoldValue pairs are not read and stay 0 for these rows.
		/// </summary>
		public BattleSkillDetail(MonsterSkillAtkDataModel dm)
		{
			this.SkillID = dm.skill_id;
			this.HitIndex = dm.hit_num;
			this.SkillType = dm.skill_type;
			this.HitType = dm.hit_type;
			this.DamageValue = dm.dmg;
			this.RecoveryDebuffID = dm.recovery_debuff_id;
			this.StatusChange = (StatusChanges)dm.buff;
			this.BuffValue = dm.buff_value;
			this.BuffTime = dm.buff_time;
			this.StatusAilment = (StatusAilment)dm.debuff;
			this.DebuffStack = dm.debuff_value;
			this.DebuffTime = dm.debuff_time;
			this.AtkElement = (AtkElement)dm.atk_type;
			this.Element = (Element)dm.element;
			this.IsFaceAttacker = dm.centerflag == 0;
			this.GravityStack = dm.gravity;
			this.HateValue = dm.hate;
			this.BreakValue = dm.break_;
			this.HitstopTime = dm.hitstop;
			this.IsPenetrative = dm.hit_v == 0;
			this.PowerX = dm.power_x;
			this.PowerY = dm.power_y;
			this.IsAirAtk = dm.air == 1;
			this.IsDownAtk = dm.down_atk == 1;
			this.IsBoundAtk = dm.g_bound == 1;
			this.IsKirimomiAtk = dm.kirimomi == 1;
			this.IsDaisharinAtk = dm.daisharin == 1;
			this.IsHaritsukeAtk = dm.haritsuke == 1;
			this.KnockbackPower = dm.knockback;
			this.ForceKnockbackPower = dm.huge_knockback;
			if(this.SkillType == 5){
				this.SkillType = 0;
				this.IsKnockbackAtk = true;
			}
		}

		/// <summary>
		/// OugiAtkDataModel rows fill fewer fields. HitType, KnockbackPower, ForceKnockbackPower
		/// and all Hold pairs stay 0.
		/// </summary>
		public BattleSkillDetail(OugiAtkDataModel dm)
		{
			this.SkillID = dm.skill_id;
			this.HitIndex = dm.hit_num;
			this.SkillType = dm.skill_type;
			this.DamageValue = dm.dmg;
			this.RecoveryDebuffID = dm.recovery_debuff_id;
			this.StatusChange = (StatusChanges)dm.buff;
			this.BuffValue = dm.buff_value;
			this.BuffTime = dm.buff_time;
			this.StatusAilment = (StatusAilment)dm.debuff;
			this.DebuffStack = dm.debuff_value;
			this.DebuffTime = dm.debuff_time;
			this.AtkElement = (AtkElement)dm.atk_type;
			this.Element = (Element)dm.element;
			// Fixed to true regardless of the row, where the other data constructors derive it
			// from centerflag.
			this.IsFaceAttacker = true;
			this.GravityStack = dm.gravity;
			this.HateValue = dm.hate;
			this.BreakValue = dm.break_;
			this.HitstopTime = dm.hitstop;
			this.IsPenetrative = dm.hit_v == 0;
			this.PowerX = dm.power_x;
			this.PowerY = dm.power_y;
			this.IsAirAtk = dm.air == 1;
			this.IsDownAtk = dm.down_atk == 1;
			this.IsBoundAtk = dm.g_bound == 1;
			this.IsKirimomiAtk = dm.kirimomi == 1;
			this.IsDaisharinAtk = dm.daisharin == 1;
			this.IsHaritsukeAtk = dm.haritsuke == 1;
			if(this.SkillType == 5){
				this.SkillType = 0;
				this.IsKnockbackAtk = true;
			}
		}

		/// <summary>
		/// Same field set as the SkillAtkDataModel constructor; only the skill ID is computed
		/// differently.
		/// </summary>
		public BattleSkillDetail(WeaponMainSkillAtkDataModel dm)
		{
			// The ID is shifted by BattleModulus.WeaponSkillID, so a row with skill_id 12 is
			// stored as 12 + WeaponSkillID. Comparing SkillID with the raw table skill_id only
			// matches after removing this offset.
			this.SkillID = dm.skill_id + BattleModulus.WeaponSkillID;
			this.HitIndex = dm.hit_num;
			this.SkillType = dm.skill_type;
			this.HitType = dm.hit_type;
			this.DamageValue = dm.dmg;
			this.RecoveryDebuffID = dm.recovery_debuff_id;
			this.StatusChange = (StatusChanges)dm.buff;
			this.BuffValue = dm.buff_value;
			this.BuffTime = dm.buff_time;
			this.StatusAilment = (StatusAilment)dm.debuff;
			this.DebuffStack = dm.debuff_value;
			this.DebuffTime = dm.debuff_time;
			this.AtkElement = (AtkElement)dm.atk_type;
			this.Element = (Element)dm.element;
			this.IsFaceAttacker = dm.centerflag == 0;
			this.GravityStack = dm.gravity;
			this.HateValue = dm.hate;
			this.BreakValue = dm.break_;
			this.HitstopTime = dm.hitstop;
			this.IsPenetrative = dm.hit_v == 0;
			this.PowerX = dm.power_x;
			this.PowerY = dm.power_y;
			this.IsAirAtk = dm.air == 1;
			this.IsDownAtk = dm.down_atk == 1;
			this.IsBoundAtk = dm.g_bound == 1;
			this.IsKirimomiAtk = dm.kirimomi == 1;
			this.IsDaisharinAtk = dm.daisharin == 1;
			this.IsHaritsukeAtk = dm.haritsuke == 1;
			this.KnockbackPower = 		dm.knockback;
			this.ForceKnockbackPower = 	dm.huge_knockback;
			this.HoldType1 		= 		dm.hold_type1;
			this.HoldValue1 	= 		dm.hold_value1;
			this.HoldType2 		= 		dm.hold_type2;
			this.HoldValue2 	= 		dm.hold_value2;
			this.HoldType3 		= 		dm.hold_type3;
			this.HoldValue3 	= 		dm.hold_value3;
			if(this.SkillType == 5){
				this.SkillType = 0;
				this.IsKnockbackAtk = true;
			}
		}

		public BattleSkillDetail(TrapSkillAtkDataModel dm)
		{
			// Trap IDs are shifted by BattleModulus.TrapSkillID instead. For example, skill_id 7
			// becomes 7 + TrapSkillID. A weapon row and a trap row with the same raw ID therefore
			// end up with different SkillID values whenever the two offsets differ.
			this.SkillID = dm.skill_id + BattleModulus.TrapSkillID;
			this.HitIndex = dm.hit_num;
			this.SkillType = dm.skill_type;
			this.HitType = dm.hit_type;
			this.DamageValue = dm.dmg;
			this.RecoveryDebuffID = dm.recovery_debuff_id;
			this.StatusChange = (StatusChanges)dm.buff;
			this.BuffValue = dm.buff_value;
			this.BuffTime = dm.buff_time;
			this.StatusAilment = (StatusAilment)dm.debuff;
			this.DebuffStack = dm.debuff_value;
			this.DebuffTime = dm.debuff_time;
			this.AtkElement = (AtkElement)dm.atk_type;
			this.Element = (Element)dm.element;
			this.IsFaceAttacker = dm.centerflag == 0;
			this.GravityStack = dm.gravity;
			this.HateValue = dm.hate;
			this.BreakValue = dm.break_;
			this.HitstopTime = dm.hitstop;
			this.IsPenetrative = dm.hit_v == 0;
			this.PowerX = dm.power_x;
			this.PowerY = dm.power_y;
			this.IsAirAtk = dm.air == 1;
			this.IsDownAtk = dm.down_atk == 1;
			this.IsBoundAtk = dm.g_bound == 1;
			this.IsKirimomiAtk = dm.kirimomi == 1;
			this.IsDaisharinAtk = dm.daisharin == 1;
			this.IsHaritsukeAtk = dm.haritsuke == 1;
			this.KnockbackPower = dm.knockback;
			this.ForceKnockbackPower = dm.huge_knockback;
			this.HoldType1 		= dm.hold_type1;
			this.HoldValue1 	= dm.hold_value1;
			this.HoldType2 		= dm.hold_type2;
			this.HoldValue2 	= dm.hold_value2;
			this.HoldType3 		= dm.hold_type3;
			this.HoldValue3 	= dm.hold_value3;
			if(this.SkillType == 5){
				this.SkillType = 0;
				this.IsKnockbackAtk = true;
			}
		}
	}
}
