/*
 * Drives an actor's Rigidbody2D in the lobby. RunBegin only records direction flags, and
 * FixedUpdate then sets the velocity every physics step from the Agi stat and the lobby manager's
 * speed factors. FixedUpdate also snaps z to a slot chosen from y. Stop, reached through Idle,
 * Step, Backstep, Action and StopAllCoroutinesOnDamage, clears the running flag, ends coroutines
 * and zeroes velocity. Two RPCs apply forces unpacked from one int, and AddForceRPC updates
 * gravityScale before pushing.
 */
using Battle;
using UnityEngine;

namespace BattleLobby
{
    public class ActorMovement : Photon.MonoBehaviour
    {
        /// <summary>
        /// FixedUpdate skips the z update while this is null, but the running branch, SetGravity
        /// and RunCoroutine dereference it.
        /// </summary>
        private Actor actor;
        private Vector2 force;
        private bool isRunning;
        protected bool isRunLeft;
        protected bool isRunUp;
        protected bool isRunY;

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        [PunRPC]
        private void AddForceRPC(int mergedPowers)
        {
            // The merged int is split by BattleTools; index 0 becomes the X force and index 1 the
            // Y force.
            int[] powers = BattleTools.SeparateParams(mergedPowers);
            Vector2 force = new Vector2(powers[0], powers[1]);


            //重力加算
            SetGravity();

            // Gravity scale is updated just before the push, so the current GravityStack affects
            // the arc this force produces.
            this.GetComponent<Rigidbody2D>().AddForce(force);
        }
        [PunRPC]
        private void KnockbackForceRPC(int mergedPowers)
        {
            int[] powers = BattleTools.SeparateParams(mergedPowers);
            Vector2 force = new Vector2(powers[0], powers[1]);
            // Knockback applies the unpacked force without touching gravityScale.
            this.GetComponent<Rigidbody2D>().AddForce(force);
        }

        public void Idle()
        {
            Stop();
        }
        /// <summary>
        /// Nothing moves here; FixedUpdate reads these flags. isRunY false gives zero vertical
        /// speed, and isRunUp false makes vertical speed point down.
        /// </summary>
        public void RunBegin(bool isRunLeft, bool isRunUp, bool isRunY)
        {
            isRunning = true;
            this.isRunLeft = isRunLeft;
            this.isRunUp = isRunUp;
            this.isRunY = isRunY;
        }

        private void FixedUpdate()
        {
            //描画順をY軸位置に依存させる
            if (actor != null)
            {
                // Every physics step, running or not, z is copied from the lobby's unitPosition
                // slot picked from y, so draw order follows height.
                int myPosz = Singleton<BattleLobbyDataManager>.Instance.GetMyPosZ(transform.position.y,actor);
                transform.position = new Vector3(transform.position.x, transform.position.y, PhotonSingleton<BattleLobbyManager>.Instance.unitPosition[myPosz].z);
            }
            if (isRunning)
            {
                // When CanMove is false, velocity is left as it was, not zeroed.
                if (this.actor.CanMove())
                {
                    // For example, Agi 10 × modulus 0.5 × moveSpeedX 2 gives speedX 10, which
                    // becomes -10 when running left.
                    float speedX = this.actor.Status.Agi * BattleLobbyManager.AgiToSpeedModulusX * PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedX;
                    float speedY = this.actor.Status.Agi * BattleLobbyManager.AgiToSpeedModulusY * PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedY;

                    if (!isRunY)
                    {
                        speedY = 0;
                    }
                    if (isRunLeft)
                    {
                        speedX *= -1;
                    }
                    if (!isRunUp)
                    {
                        speedY *= -1;
                    }

                    Vector2 vector = new Vector2(speedX, speedY);
                    GetComponent<Rigidbody2D>().velocity = vector;
                }
            }
        }
        private void RunStop()
        {
            isRunning = false;
        }


        private System.Collections.IEnumerator RunCoroutine(bool isRunLeft, bool isRunUp, bool isRunY)
        {
            //描画順をY軸位置に依存させる
            while (isRunning)
            {
                float speedX = this.actor.Status.Agi * BattleLobbyManager.AgiToSpeedModulusX * PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedX;
                float speedY = this.actor.Status.Agi * BattleLobbyManager.AgiToSpeedModulusY * PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedY;

                if (!isRunY)
                {
                    speedY = 0;
                }
                if (isRunLeft)
                {
                    speedX *= -1;
                }
                if (!isRunUp)
                {
                    speedY *= -1;
                }

                //初期位置からのずれを推測
                float posZ = 0;

                float diff = this.transform.localPosition.y - -5.98957f;
                posZ = -60f + diff;

                this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, posZ);

                Vector2 move = new Vector2(speedX, speedY);
                this.GetComponent<Rigidbody2D>().velocity = move;

                yield return new WaitForFixedUpdate();
            }
        }

        public void Step()
        {
            Stop();
        }
        public void Backstep()
        {
            Stop();
        }
        public void Action()
        {
            Stop();
        }
        private void Stop()
        {
            // All coroutines on this component end, the run flag is cleared so FixedUpdate stops
            // writing velocity, and velocity is zeroed at once.
            StopAllCoroutines();
            RunStop();
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
        public void StopAllCoroutinesOnDamage()
        {
            //述被弾中の移動停止する
            StopAllCoroutines();
            Stop();
        }
        /// <summary>
        /// 重力を加算
        /// </summary>
        private void SetGravity()
        {
            // With no stack, the scale is 1. For example, GravityStack 2, GravityModulus 4 and
            // Gravity 50 give 1 + 4 / 4 × 50 / 100 = 1.5.
            GetComponent<Rigidbody2D>().gravityScale = 1 + this.actor.GravityStack * this.actor.GravityStack / BattleLobbyManager.GravityModulus * this.actor.Status.Gravity / 100.0f;
        }

        private int GetX(int x, bool isAttackerFacingLeft)
        {
            if (isAttackerFacingLeft)
            {
                x *= -1;
            }

            return x;
        }
    }
}
