/*
 * Bundles one hit's collider, skill parameters, BattleSkillDetail, targeted part and hit flags
 * into a mutable field holder with no logic.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// ヒット計算用クラス
	/// </summary>
	public class HitParams
	{
		public SkillColliderParams sc;
		public SkillParams SkillParams;
		public BattleSkillDetail Detail;
		public int ColliderID;
		public Collider2D Collider2D;
		public int PartsID;
		public float SkillCenterPosition;
		public bool IsFireball;
		public bool IsUltSkill;
		public int HitNum;
		public bool IsHitHealDamage;
        public bool Isback;
    }
}
