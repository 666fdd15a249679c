/*
 * Holds a unit's stats, copied from UserUnitData by the second constructor, and lets weapon
 * attack, HP and agility be added to it with the + operator.
 */
using UnityEngine;

/// <summary>
/// 使役獣のステータスを管理するクラスです。
/// 使役獣の攻撃力とHP、素早さを統合しています。(その他のデータは武器側で合算値が記録されています。)
/// </summary>
public class UnitParameter {
	public int UnitID;
	public int Level;
	public int Awake;
	public int Atk;
	public int HP;
	public int Agi;
	public int KnockbackRegist;

	public UnitParameter () {}

	public UnitParameter (UserUnitData unitData) {
		UnitID = unitData.unitDM.id;
		Level = unitData.level;
		Awake = unitData.awake;
		Atk = unitData.atk;
		HP = unitData.hp;
		Agi = unitData.agi;

        KnockbackRegist = unitData.knock_back_regist;
	}

	/// <summary>
	/// Because UnitParameter is a class, u + w changes u itself and returns the same object. For
	/// example, Atk 100 plus a weapon's Atk 40 leaves u.Atk at 140, while Level, Awake and
	/// KnockbackRegist are unchanged.
	/// </summary>
	public static UnitParameter operator +(UnitParameter unitParam, WeaponParameter weapParam) {
		unitParam.Atk += weapParam.Atk;
		unitParam.HP += weapParam.HP;
		unitParam.Agi += weapParam.Agi;
		return unitParam;
	}
}
