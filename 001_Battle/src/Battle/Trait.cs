/*
 * Wraps one enchant master row as a trait. The row's id becomes EnchantID, while enchant_id,
 * requirement_id and enchant_target_id are cast to the type, trigger and target enums.
 */
namespace Battle
{
	//特性のロジック関係


	/// <summary>
	/// 特性データ
	/// </summary>
	public class Trait
	{
		public int EnchantID;

		public TraitType Type;

		public TraitTrigger Trigger;

		public TraitTarget Target;

		public int TriggerValue1;

		public int TriggerValue2;

		public int Value1;

		public int Value2;

		public int Value3;

		/// <summary>
		/// The constructor does not set this, so every new trait starts with IsActivating false.
		/// </summary>
		public bool IsActivating;

		public Trait(EnchantMasterDataModel dm)
		{
			this.EnchantID = dm.id;
			this.Type = (TraitType)dm.enchant_id;
			this.Trigger = (TraitTrigger)dm.requirement_id;
			this.Target = (TraitTarget)dm.enchant_target_id;
			this.TriggerValue1 = dm.requirement_value1;
			this.TriggerValue2 = dm.requirement_value2;
			this.Value1 = dm.enchant_value1;
			this.Value2 = dm.enchant_value2;
			this.Value3 = dm.enchant_value3;
		}
	}

}
