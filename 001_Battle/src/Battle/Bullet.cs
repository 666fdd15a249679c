/*
 * Handles trigger contacts for a projectile and hands its removal to FireballMovement. Contacts
 * are ignored until IsEnable is set, and after the first removal starts. With IsGroundHit,
 * touching the ground layer removes the projectile. With CanRepel, a weapon collider from the
 * opposing side removes it, when that weapon's skill detail is type 0 or cannot be found.
 */
using UnityEngine;

namespace Battle
{

    /// <summary>
    /// 遠隔武器の弾丸の衝突を処理するクラス。
    /// 弾丸オブジェクトにアタッチ。
    /// </summary>
    public class Bullet : MonoBehaviour
    {
        public FireballMovement fireballMovement;
        /// <summary>弾かれたか</summary>
        private bool isDestroying = false;
        /// <summary>判定が有効か</summary>
        public bool IsEnable = false;
        /// <summary>地面に着弾判定を行うか</summary>
        public bool IsGroundHit = false;
        /// <summary>武器判定と干渉可能か</summary>
        public bool CanRepel = false;
        /// <summary>対象が味方キャラかどうか。CanRepelがtrueの場合に有効。</summary>
        public bool IsAllySkill = false;
        /// <summary>衝突判定</summary>
        private SkillColliderParams sc;

        // コライダーに入った際に呼ばれるイベント関数
        void OnTriggerEnter2D(Collider2D col)
        {
            if (!IsEnable || isDestroying)
            {
                return;
            }

            // 地形衝突
            if (IsGroundHit && col.gameObject.layer == (int)LayerType.Ground)
            {
                // Set before the removal call so that contacts later in the same step are ignored.
                isDestroying = true;
                fireballMovement.DestroyEffectOnHitGround();
                return;
            }
            else if (CanRepel && col.gameObject.layer == (int)LayerType.SkillCollider) // 武器判定
            {
                sc = col.transform.parent.GetComponent<SkillColliderParams>();
                if (sc == null || sc.SkillParams == null || sc.SkillParams.Attacker == null)
                {
                    return;
                }
                // Weapons with a non-zero skill type do not repel. When no detail is found for the
                // collider, the check falls through.
                if (sc.SkillParams.GetSkillDetail(col) != null && sc.SkillParams.GetSkillDetail(col).SkillType != 0)
                {
                    return;
                }
                // Only the opposing side repels. Example: for an ally skill, an enemy weapon
                // removes the projectile and an ally weapon does not.
                if (IsAllySkill && sc.SkillParams.Attacker.Status.ActorType != ActorType.Ally
                    || !IsAllySkill && sc.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                {
                    isDestroying = true;
                    fireballMovement.DestroyEffectOnHitGround();
                }
            }
        }


    }
}
