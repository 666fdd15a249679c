/*
 * Makes a skill projectile's trigger collider report hits to its FireballMovement. SetTrigger
 * picks the target layer and stores the owner. While IsEnable is true, enter and stay contacts on
 * that layer call HitAnim. After the first hit, further contacts are ignored unless the owner's
 * isPenetrative is 2.
 */
using UnityEngine;

namespace Battle
{
    public class TouchSkillEffect : MonoBehaviour
    {
        /// <summary>
        /// SetTrigger does not set this, so it must be turned on separately before any contact
        /// counts.
        /// </summary>
        public bool IsEnable = false;
        public LayerType Trigger;
        private FireballMovement fm;
        private bool isTouched = false;
        public void SetTrigger(bool isAlly, FireballMovement fm)
        {
            if (isAlly)
            {
                Trigger = LayerType.Friend;
            }
            else
            {
                Trigger = LayerType.Enemy;
            }
            this.fm = fm;
        }
        void OnTriggerEnter2D(Collider2D col)
        {
            if (!IsEnable)
            {
                return;
            }
            if (!isTouched)
            {
                Touch(col);
            }
        }
        void OnTriggerStay2D(Collider2D col)
        {
            if (!IsEnable)
            {
                return;
            }
            if (!isTouched)
            {
                Touch(col);
            }
        }
        void Touch(Collider2D col)
        {
            // An Enemy trigger also accepts objects on the Trigger layer; a Friend trigger accepts
            // only its own layer.
            if (Trigger == LayerType.Enemy)
            {
                // 地上戦で味方が攻撃可
                if ((col.gameObject.layer == (int)Trigger)
                    || (col.gameObject.layer == (int)LayerType.Trigger))
                {
                    // With isPenetrative at 2 the flag stays false, so every enter and stay event
                    // on a matching collider calls HitAnim again.
                    if (fm.isPenetrative != 2)
                    {
                        isTouched = true;
                    }
                    // Passes this component as the last argument, along with whatever Actor the
                    // touched object carries, which may be null.
                    fm.HitAnim(null, null, col.gameObject.GetComponent<Actor>(), this);
                }
            }
            else
            {
                if (col.gameObject.layer == (int)Trigger)
                {
                    if (fm.isPenetrative != 2)
                    {
                        isTouched = true;
                    }
                    fm.HitAnim(null, null, col.gameObject.GetComponent<Actor>(), this);
                }
            }
        }
        /// <summary>
        /// Lets the owner stop further hits without any contact taking place.
        /// </summary>
        public void ActiveTouchFlag()
        {
            isTouched = true;
        }
    }
}
