using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// 敵パーツのステータス
	/// </summary>
	public class EnemyParts
	{
		/// <summary>
		/// ダメージ係数
		/// </summary>
		public float DamageCoefficient;

		/// <summary>
		/// 物理属性の耐性
		/// </summary>
		public IDictionary<AtkElement, float> AtkElementResists = new Dictionary<AtkElement, float>();

		/// <summary>
		/// 通常属性の耐性
		/// </summary>
		public IDictionary<Element, float> ElementResists = new Dictionary<Element, float>();

		/// <summary>
		/// 状態異常の耐性
		/// </summary>
		public IDictionary<StatusAilment, int> StatusAilmentResists = new Dictionary<StatusAilment, int>();

		/// <summary>
		/// 重複値
		/// </summary>
		public int DamageStack;

		/// <summary>
		/// パーツ耐久
		/// </summary>
		public int PartsDurability;

		/// <summary>
		/// A long version of the part durability, used for raid parts.
		/// </summary>
		public long RaidPartsDurability;

		public bool IsWeakpoint;

		/// <summary>
		/// 破壊可能属性
		/// </summary>
		public int BreakableAtkElement;

		/// <summary>
		/// When true, the part only reacts to hits from behind.
		/// </summary>
		public bool IsOnlyBackAttack;

		public bool IsAlreadyBroken;

		/// <summary>
		/// ブレイク時間補正値
		/// </summary>
		public float BreakCoefficient;
	}
}
