/*
 * WeaponParameter is a value type of weapon stats, and sub_parameters returns a copy whose attack,
 * HP and agility are halved and rounded up by the * operator. WeaponAllData groups those stats
 * with skills, element and ailment data, and special-attack flags, whose sum decides
 * IsSpecialEffects.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 武器のステータスを管理する構造体です。
/// </summary>
	public struct WeaponParameter
	{
	    private const float sub_weapon_rate = 0.5f;

	// 武器IDを書き出し
	    public int WeaponID;

	//レベル
	    public int Level;
	    
		//武器覚醒
	    public int Awakening;
		
		// ランク
		public int Rank;

		//攻撃力
	    public int Atk;

		//HP
	    public int HP;

		//素早さ
	    public int Agi;
		
		//主動作回数
		public int MainSkillAvailableNum;

		public WeaponParameter sub_parameters {
			// Computed on each read from the current values, at the fixed 0.5 rate.
			get { return this * sub_weapon_rate; }
		}

		/// <summary>
		/// weapParam is a struct copy, so the caller's value is not changed. Only Atk, HP and Agi
		/// are scaled, with CeilToInt rounding up; for example, Atk 15 × 0.5 = 7.5 becomes 8.
		/// </summary>
		public static WeaponParameter operator *(WeaponParameter weapParam, float rate) {
            weapParam.Atk = Mathf.CeilToInt(weapParam.Atk * rate);
			weapParam.HP = Mathf.CeilToInt(weapParam.HP * rate);
			weapParam.Agi = Mathf.CeilToInt(weapParam.Agi * rate);
			return weapParam;
		}
	}

/// <summary>
/// 武器のステータスと感応石の付与情報を管理するクラスです。
/// </summary>
	public class WeaponAllData
	{
		//ステータス
		public int WeaponID;
		public string WeaponName;
		public WeaponParameter parameters;
        /// <summary>
        /// A stored field, separate from the computed WeaponParameter.sub_parameters, so it holds
        /// whatever value was last assigned.
        /// </summary>
        public WeaponParameter sub_parameters;
		public Battle.Skill MainSkill;
		public WeaponSubSkillDataModel SubSkill;
		public int Comprehensive;

		//感応力
		public ComboExtensions.StackAbility ActiveStackAbility;
		public List<int> ActiveStackEnchantIDs;
		public List<ComboExtensions.StackAbility.StackAbillityLevelData> StackAbillityLevelData;

		public string MainSkillName;
		public int MainSkillDamage;

		public AtkElement AtkType;
		public Element ElementType;
		public StatusAilment Debuff;
		public StatusChanges Buff;

		public int IsAirAtk;
		public int IsDownAtk;
		public int IsBoundAtk;
		public int IsDaisharinAtk;   // 大車輪確定フラグ
		public int IsKirimomiAtk;  // きりもみ確定フラグ
		public int IsHaritsukeAtk;   // 張り付き確定フラグ
		
		
		public int HugeKnockback;
		public bool IsSpecialEffects {
			// The flags are added together rather than checked one by one, so IsAirAtk = 1 with
			// the rest 0 gives true.
			get { return IsAirAtk + IsDownAtk + IsBoundAtk + IsDaisharinAtk + IsKirimomiAtk + IsHaritsukeAtk > 0; }
		}
	}
