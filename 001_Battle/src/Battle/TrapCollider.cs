/*
 * Gives a falling trap object a trigger that fires a callback the first time it touches a floor,
 * and stops its sideways motion on walls. SetTrigger enables it, moves it to the Trailer layer and
 * stores the rigidbody and callback. After the floor touch, all later contacts are ignored.
 */
using System;
using UnityEngine;

namespace Battle
{
    public class TrapCollider : MonoBehaviour
    {
        /// <summary>
        /// 当たり判定を制御する用フラグ
        /// trueだったら機能する
        /// </summary>
        public bool IsEnable = false;
        public LayerType Trigger;
        private bool isTouched = false;
        private Rigidbody2D myRigidbody;
        private Action action;
        private bool isEnemy = false;
        private Vector2 newvelocity;
        /// <summary>
        /// 作成
        /// </summary>
        public void SetTrigger(bool isAlly, Rigidbody2D rigidbody, System.Action action)
        {
            if (isAlly)
            {
                Trigger = LayerType.Friend;
            }
            else
            {
                Trigger = LayerType.Enemy;
            }
            // Enabling happens only here, so no contact counts before SetTrigger. The rigidbody
            // must be passed in as well, because wall contacts read it.
            IsEnable = true;
            gameObject.layer = (int)LayerType.Trailer;
            myRigidbody = rigidbody;
            this.action = action;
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
            // The callback may be null. isTouched is set either way, which ends all further
            // handling, wall contacts included.
            if (col.gameObject.layer == (int)LayerType.Floor)
            {
                if (action != null)
                {
                    action();
                }
                isTouched = true;
            }
            // Keeps the vertical speed and zeroes the horizontal one: a velocity of (3, -5)
            // becomes (0, -5), so the trap stops moving sideways but keeps falling.
            if (col.gameObject.layer == (int)LayerType.Wall)
            {
                newvelocity = Vector2.zero;
                newvelocity.y = myRigidbody.velocity.y;
                myRigidbody.velocity = newvelocity;
            }
        }
    }
}
