/*
 * Groups three data holders: raised unit stats, a unit's main and sub weapon setup, and a quest's
 * light requirement settings. Only QuestComprehensiveInfo has logic. Each of its table
 * constructors copies the light_ columns, packs the two bonus element IDs into an array and
 * precomputes powValue.
 */
namespace Battle
{
	/// <summary>
	/// ユニット育成ステータス
	/// </summary>
	public class RaiseParameters
	{
		public float hp;
		public float atk;
		public float agi;
		public float breakPer;
		public float cooldown;
	}

	/// <summary>
	/// ユニットの武器情報
	/// </summary>
	public class UnitWeaponData
	{
		public int MainWeaponID;
		public int MainWeaponAwakening;
		public int MainWeaponLevel;
		public int MainSkillAvailableNum;
		public int[] SubWeaponIDs;
		public int[] SubWeaponAwakenings;
		public int[] SubWeaponLevels;
	}

	public class QuestComprehensiveInfo
	{
		public int NeedPoint;
		public int NeedMinPoint;
		public double BaseCoefficient;
		public double CurveCoefficient;
		public int AtkEnchantValue;
		public int DefEnchantValue;
		public int ElementBonusPoint;
		public int[] BonusElementIDs;
		public double powValue;

		public QuestComprehensiveInfo()
		{
			NeedPoint = 0;
			NeedMinPoint = 0;
			BaseCoefficient = 0;
			CurveCoefficient = 0;
			AtkEnchantValue = 0;
			DefEnchantValue = 0;
			ElementBonusPoint = 0;
			// The parameterless form leaves BonusElementIDs null, while every table constructor
			// creates a two-element array. Code that indexes it has to handle both cases.
			BonusElementIDs = null;
			powValue = 0;
		}

		/// <summary>
		/// ZoneDataModel, BattleStepDifficultyDataModel, MultiQuestDataModel,
		/// EventMultiQuestDataModel and DimensionQuestDataModel share these column names, so the
		/// five table constructors fill the same fields the same way.
		/// </summary>
		public QuestComprehensiveInfo(ZoneDataModel dm)
		{
			NeedPoint = dm.required_light;
			NeedMinPoint = dm.minnimum_light;
			BaseCoefficient = dm.light_base_coefficient;
			CurveCoefficient = dm.light_curve_coefficient;
			AtkEnchantValue = dm.light_atk_enchant_value;
			DefEnchantValue = dm.light_def_enchant_value;
			ElementBonusPoint = dm.light_element_bonus;
			// Always holds exactly two entries in column order. A slot is kept even when its
			// column holds no meaningful ID.
			BonusElementIDs = new int[2] { dm.bonus_element_id1, dm.bonus_element_id2 };
			// powValue is computed once from CurveCoefficient and NeedMinPoint through the Pow
			// extension. Changing either field afterwards does not update it.
			powValue = CurveCoefficient.Pow(NeedMinPoint);
		}

		public QuestComprehensiveInfo(BattleStepDifficultyDataModel dm)
		{
			NeedPoint = dm.required_light;
			NeedMinPoint = dm.minnimum_light;
			BaseCoefficient = dm.light_base_coefficient;
			CurveCoefficient = dm.light_curve_coefficient;
			AtkEnchantValue = dm.light_atk_enchant_value;
			DefEnchantValue = dm.light_def_enchant_value;
			ElementBonusPoint = dm.light_element_bonus;
			BonusElementIDs = new int[2] { dm.bonus_element_id1, dm.bonus_element_id2 };
			powValue = CurveCoefficient.Pow(NeedMinPoint);
		}
		
		public QuestComprehensiveInfo(MultiQuestDataModel dm)
		{
			NeedPoint = dm.required_light;
			NeedMinPoint = dm.minnimum_light;
			BaseCoefficient = dm.light_base_coefficient;
			CurveCoefficient = dm.light_curve_coefficient;
			AtkEnchantValue = dm.light_atk_enchant_value;
			DefEnchantValue = dm.light_def_enchant_value;
			ElementBonusPoint = dm.light_element_bonus;
			BonusElementIDs = new int[2] { dm.bonus_element_id1, dm.bonus_element_id2 };
			powValue = CurveCoefficient.Pow(NeedMinPoint);
		}

		public QuestComprehensiveInfo(EventMultiQuestDataModel dm)
		{
			NeedPoint = dm.required_light;
			NeedMinPoint = dm.minnimum_light;
			BaseCoefficient = dm.light_base_coefficient;
			CurveCoefficient = dm.light_curve_coefficient;
			AtkEnchantValue = dm.light_atk_enchant_value;
			DefEnchantValue = dm.light_def_enchant_value;
			ElementBonusPoint = dm.light_element_bonus;
			BonusElementIDs = new int[2] { dm.bonus_element_id1, dm.bonus_element_id2 };
			powValue = CurveCoefficient.Pow(NeedMinPoint);
		}

        public QuestComprehensiveInfo(DimensionQuestDataModel dm)
        {
            NeedPoint = dm.required_light;
            NeedMinPoint = dm.minnimum_light;
            BaseCoefficient = dm.light_base_coefficient;
            CurveCoefficient = dm.light_curve_coefficient;
            AtkEnchantValue = dm.light_atk_enchant_value;
            DefEnchantValue = dm.light_def_enchant_value;
            ElementBonusPoint = dm.light_element_bonus;
            BonusElementIDs = new int[2] { dm.bonus_element_id1, dm.bonus_element_id2 };
            powValue = CurveCoefficient.Pow(NeedMinPoint);
        }
    }
}
