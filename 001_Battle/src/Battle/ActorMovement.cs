/*
 * Moves a networked battle actor's 2D rigidbody in response to hits, running, attraction pulls and
 * several airborne launch sequences. Hit picks a reaction and broadcasts it to all clients as a
 * Photon RPC stamped with the actor's BurstNum. Each receiving RPC drops stale stamps, adjusts
 * mass and gravity, and enqueues a Force. FixedUpdate dequeues one Force per physics step and
 * applies it, then moves the body for running and attraction. The queue, IsSpecialAerial and
 * attractHitParams are shared between these paths. Stop ends every coroutine on the component, so
 * calling it aborts any launch sequence in progress.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// Needs SetActor to be called before any other member, because every method and FixedUpdate
    /// dereference the actor field without a null check.
    /// </summary>
    public class ActorMovement : Photon.MonoBehaviour
    {

        private Actor actor;
	    /// <summary>
	    /// Scratch vector reused for the direct position writes done by running and attraction in
	    /// FixedUpdate.
	    /// </summary>
	    private Vector2 calcVec2 = Vector2.zero;
	    private float runSpeed;
	    private float attractDistance;
	    private Transform attractCenterTrans;
	    private float attractSpeed;
	    private HitParams attractHitParams;
	    /// <summary>
	    /// Pending impulses filled by the RPC handlers and drained one per FixedUpdate step; Raise
	    /// and ClearForces empty it, which discards hits not yet applied.
	    /// </summary>
	    private Queue<Force> forces = new Queue<Force>();
		/// <summary>
		/// Shared by GroundBoundRPC and UltGroundBound: holds the downward slam force and then the
		/// upward bounce force between their steps.
		/// </summary>
		private Vector2 force;

        /// <summary>
        /// One queued impulse plus flags that decide in FixedUpdate whether it may be applied.
        /// </summary>
        private struct Force
        {
	        /// <summary>
	        /// Raw impulse handed to Rigidbody2D.AddForce; it is applied after velocity is zeroed.
	        /// </summary>
	        public Vector2 force;
	        /// <summary>
	        /// Lets this force through even while IsSpecialAerial is true.
	        /// </summary>
	        public bool IsSpecialAerial;
	        /// <summary>
	        /// Marks a super-armor knockback, which FixedUpdate drops while the actor is in
	        /// Condition.Break.
	        /// </summary>
	        public bool IsForceKnockback;
	        /// <summary>
	        /// Skips the hidden position sync for upward forces and resets gravityScale to 1 when
	        /// the force is applied.
	        /// </summary>
	        public bool IsUltAerial;
	    }

	    private bool isRunning;
	    /// <summary>
	    /// Last force taken from the queue; it is overwritten on every FixedUpdate step that
	    /// dequeues.
	    /// </summary>
	    private Force currentForce;
	    protected bool isRunLeft;
	    private bool isRunLeftTutorial;
	    private Vector3 oldVelocity;

        /// <summary>
        /// True during a launch trajectory; while set, queued forces without their own
        /// IsSpecialAerial flag are ignored, SetGravity keeps gravityScale at 1, and
        /// StopAllCoroutinesOnDamage does nothing.
        /// </summary>
        public bool IsSpecialAerial { get; private set; }
	    public bool IsAttracting { get; private set; }

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

	    /// <summary>
	    /// Only non-ally actors take their mass from Status.Mass; an ally's rigidbody mass is left
	    /// as it is.
	    /// </summary>
	    public void SetMass()
	    {
		    if (actor.Status.ActorType != ActorType.Ally)
                actor.MyRigidBody2D.mass = (int) actor.Status.Mass;
	    }

        /// <summary>
        /// Hits arriving while BattleManager reports a reconnect are discarded rather than queued,
        /// so they never move the body.
        /// </summary>
        private void AddForce(Force force)
        {
            if (PhotonSingleton<BattleManager>.Instance.IsReconnecting) 
			{
				return;
			}
            // The enqueue runs under a lock on the queue itself.
            lock (forces)
            {
                forces.Enqueue(force);
            }
        }

        /// <summary>
        /// Generic hit push, broadcast by Hit and GradeUpFeather.
        /// </summary>
        [PunRPC]
        private void AddForceRPC(int mergedPowers, int BurstNum)
        {
            // An RPC stamped with a BurstNum lower than the receiver's current one was sent before
            // the count rose and is dropped; the same guard opens every BurstNum-taking RPC here.
            if (BurstNum < actor.Status.BurstNum)
                return;
            // The single int packed by BattleTools.MergeParams is read back with x at index 0 and
            // y at index 1.
            int[] powers = BattleTools.SeparateParams(mergedPowers);
            var force = new Vector2(powers[0], powers[1]);

		    // Mass is forced to 1 so the pushed body gets the same velocity change from a given
		    // force whatever its Status.Mass.
		    actor.MyRigidBody2D.mass = 1;
		    SetGravity();

            Force addForce;
            addForce = new Force();
            addForce.force = force;
            addForce.IsSpecialAerial = false;
            AddForce(addForce);
        }

        /// <summary>
        /// The force is purely horizontal, already scaled by GetKnockbackForceX on the sender.
        /// Unlike AddForceRPC, mass and gravity are left untouched.
        /// </summary>
        [PunRPC]
        private void KnockbackForceRPC(int x, int BurstNum)
        {
            if (BurstNum < actor.Status.BurstNum)
                return;
            var force = new Vector2(x, 0);

            // Flagged as a knockback so FixedUpdate can drop it while Condition is Break.
            AddForce(new Force
            {
                force = force,
                IsForceKnockback = true,
            });
        }

	    /// <summary>
	    /// Launch that keeps current velocity and uses normal gravity for the flight, restoring
	    /// status gravity only after landing.
	    /// </summary>
	    [PunRPC]
        private IEnumerator IgnoreGravityAddForceRPC(int mergedPowers, int BurstNum)
        {
            if (BurstNum < actor.Status.BurstNum)
                yield break;
            // Starts the apex watch first so IsSpecialAerial is already true when the flagged
            // force is dequeued.
            SpecialAerial();
            int[] powers = BattleTools.SeparateParams(mergedPowers);
            var force = new Vector2(powers[0], powers[1]);

            //velocity 0クリアしない
		    actor.MyRigidBody2D.mass = 1;
		    actor.MyRigidBody2D.gravityScale = 1;
            AddForce(new Force
            {
                force = force,
                IsSpecialAerial = true,
            });
            //しばらく待つことによって、IsGroundedがfalseになる
            yield return new WaitForSeconds(0.1f);

            // The 0.1 s wait before this loop lets the body leave the ground, otherwise IsGrounded
            // would still be true and gravity would be restored at once.
            while (!actor.IsGrounded)
                yield return Waits.Wait;
            SetGravity();
        }

        /// <summary>
        /// Ult variant of the ignore-gravity launch: same steps, with no BurstNum guard, and the
        /// force marked IsUltAerial.
        /// </summary>
        private IEnumerator UltIgnoreGravityAddForce(int mergedPowers)
        {
            SpecialAerial();
            int[] powers = BattleTools.SeparateParams(mergedPowers);
            var force = new Vector2(powers[0], powers[1]);

            //velocity 0クリアしない
            actor.MyRigidBody2D.mass = 1;
            actor.MyRigidBody2D.gravityScale = 1;
            AddForce(new Force
            {
                force = force,
                IsSpecialAerial = true,
                IsUltAerial = true
            });
            //しばらく待つことによって、IsGroundedがfalseになる
            yield return new WaitForSeconds(0.1f);

            while (!actor.IsGrounded)
                yield return Waits.Wait;
            SetGravity();
        }

        /// <summary>
        /// Receiving end of an ult hit; atkType comes from Hit, where 1 is bound, 2 Kirimomi, 3
        /// Daisharin and 0 a plain launch.
        /// </summary>
        [PunRPC]
        private void UltHitRPC(int mergedPowers, short atkType, int BurstNum)
        {
            if (BurstNum < actor.Status.BurstNum)
                return;
            switch (atkType)
            {
                case 1:
                    StartCoroutine(UltGroundBound());
                    break;
                case 2:
                    StartCoroutine(UltKirimomi(mergedPowers));
                    break;
                case 3:
                    StartCoroutine(UltDaisharin(mergedPowers));
                    break;
                // Covers atkType 0 and any other value, both of which get the plain ignore-gravity
                // launch.
                default:
                    StartCoroutine(UltIgnoreGravityAddForce(mergedPowers));
                    break;
            }
        }

	    /// <summary>
	    /// 直立停止中状態
	    /// 全アニメーションにおいて、ここへ最初に飛ぶ
	    /// 巻き込みによるaddForce等による位置飛びを防止する
	    /// </summary>
	    public void Idle()
	    {
            // Entry point used when standing still: Stop cancels running, coroutines and velocity,
            // and InitializeMass then restores status mass.
            Stop();
		    InitializeMass();
	    }

	    public void RunBegin(bool isRunLeft)
	    {
		    isRunning = true;
		    this.isRunLeft = isRunLeft;
	    }

	    /// <summary>
	    /// Only acts inside a tutorial battle; the tutorial flag then lets FixedUpdate move the
	    /// actor even when actor.CanMove() is false.
	    /// </summary>
	    public void RunBeginTutorial(bool isRunLeft)
        {
            if (!Singleton<BattleTutorialManager>.Instance.IsTutorialBattle())
            {
                return;
            }
		    isRunLeftTutorial = true;
		    this.isRunLeft = isRunLeft;
	    }

	    /// <summary>
	    /// Step and Backstep only stop current motion here; no displacement is applied by this
	    /// component.
	    /// </summary>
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
            InitializeMass();
	    }

	    /// <summary>
	    /// Only records the hit; the pull itself is done in FixedUpdate, which clears these fields
	    /// after moving once.
	    /// </summary>
	    public void Attract(HitParams hitParams)
	    {
		    IsAttracting = true;
            attractHitParams = hitParams;
	    }

        public void StopAttract()
	    {
            IsAttracting = false;
            attractHitParams = null;
	    }

	    /// <summary>
	    /// Checks run in a fixed order and the first match returns. Ult hits during an ult pause
	    /// and hits on a Haritsuke actor are deferred, super armor allows only forced knockback,
	    /// then come skill 10001, ult hits, bound, Kirimomi and Daisharin; anything left becomes a
	    /// plain push unless a special aerial is in progress.
	    /// </summary>
	    public void Hit(HitParams hitParams)
	    {
		    // StopCoroutine by name before StartCoroutine keeps only the newest deferred ult hit;
		    // it is replayed through Hit once InUlt clears.
		    if (hitParams.IsUltSkill && PhotonSingleton<BattleManager>.Instance.InUlt)
		    {
			    StopCoroutine("WaitForUltHit");
			    StartCoroutine("WaitForUltHit", hitParams);
			    return;
		    }

	        // The hit is replayed after release, and then only if BurstNum has not changed
	        // meanwhile.
	        if (actor.IsHaritsuke)
	        {
	            StopCoroutine("WaitForHaritsuke");
	            StartCoroutine("WaitForHaritsuke", hitParams);
	            return;
	        }

	        BattleSkillDetail detail = hitParams.Detail;
	        bool isAttackerFacingLeft = hitParams.SkillParams.Attacker.IsFacingLeft();
            // スーパーアーマーの判定をここで終了する
            if (actor.Status.Condition == Condition.SuperArmor)
            {
                // With super armor only a positive ForceKnockbackPower moves the actor. Example:
                // power 200, attacker facing left, mass 2, resist 50 gives -200 * 2 * 50 * 0.01 =
                // -200, assuming GetPushPower leaves 200 unchanged.
                if (0 < detail.ForceKnockbackPower)
                {
                    photonView.RPC("KnockbackForceRPC", PhotonTargets.All, GetKnockbackForceX(actor.MonsterAbilityClass.GetPushPower(detail.ForceKnockbackPower), isAttackerFacingLeft), actor.Status.BurstNum);
                }
                return;
            }

		    int attackerViewID = hitParams.SkillParams.Attacker.photonView.viewID;

            // 特殊吹っ飛び(カミカゼのスキル)
		    if (detail.SkillID == 10001)
		    {
                // PowerY is increased by the attacker's Kiriage trait before packing, while x goes
                // through GetX for direction.
                int y = detail.PowerY;
                // カミカゼカラス進化でKiriage効果が追加されたのでバフを追加する
                y += hitParams.SkillParams.Attacker.Traits.Kiriage(detail.PowerY);
                var powers = BattleTools.MergeParams(GetX(detail.PowerX, hitParams), y);
				photonView.RPC("IgnoreGravityAddForceRPC", PhotonTargets.All, powers, actor.Status.BurstNum);
			    return;
		    }

	        if (hitParams.IsUltSkill)
	        {
                // Stays 0 when the detail has none of the three flags, which routes the hit to the
                // plain ult launch in UltHitRPC.
                short atkType = 0;

                if (detail.IsBoundAtk)
                {
                    atkType = 1;
                }
                else if (detail.IsKirimomiAtk)
                {
                    atkType = 2;
                }
                else if (detail.IsDaisharinAtk)
                {
                    atkType = 3;
                }

                var powers = BattleTools.MergeParams(GetX(detail.PowerX, hitParams), detail.PowerY);
                photonView.RPC("UltHitRPC", PhotonTargets.All, powers, atkType, actor.Status.BurstNum);
                return;
	        }

            if (detail.IsBoundAtk)
            {
                // Skill IDs above WeaponSkillID are checked against the weapon list, others
                // against the normal list. If the attacker's view ID is already listed, the bound
                // is skipped and the hit falls through to the later checks.
                if (hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillID ? !actor.WeaponGroundBoundAttackerIDs.Contains(attackerViewID) : !actor.GroundBoundAttackerIDs.Contains(attackerViewID))
                {
                    photonView.RPC("GroundBoundRPC", PhotonTargets.All, actor.Status.BurstNum);
                    return;
                }
		    }

            if (detail.IsKirimomiAtk)
            {
                // Kirimomi and Daisharin share the same spin-attacker lists, so one listed
                // attacker blocks both reactions.
                if (hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillID ? !actor.WeaponSpinAttackerIDs.Contains(attackerViewID) : !actor.SpinAttackerIDs.Contains(attackerViewID))
                {
                    var powers = BattleTools.MergeParams(GetX(detail.PowerX, hitParams), detail.PowerY);
                    photonView.RPC("KirimomiRPC", PhotonTargets.All, powers, actor.Status.BurstNum);
                    return;
                }
            }

            if (detail.IsDaisharinAtk)
            {
                if (hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillID ? !actor.WeaponSpinAttackerIDs.Contains(attackerViewID) : !actor.SpinAttackerIDs.Contains(attackerViewID))
                {
                    var powers = BattleTools.MergeParams(GetX(detail.PowerX, hitParams), detail.PowerY);
                    photonView.RPC("DaisharinRPC", PhotonTargets.All, powers, actor.Status.BurstNum);
                    return;
                }
            }

            
            // During a special aerial no plain push is sent at all, so the launch trajectory is
            // not disturbed.
            if (!IsSpecialAerial)
		    {
                int powers;
                // power(0)重複もここに集約する
                if (IsAirAttack(detail) || IsDownAtk(detail))
                {
					// Air or down hits use both PowerX and PowerY; a grounded hit below uses
					// KnockbackPower horizontally with y = 0.
					powers = BattleTools.MergeParams(GetX(detail.PowerX, hitParams), detail.PowerY);
                }
                else
                {
                    powers = BattleTools.MergeParams(GetX(detail.KnockbackPower, hitParams), 0);
                }
				photonView.RPC("AddForceRPC", PhotonTargets.All, powers, actor.Status.BurstNum);
		    }
	    }

        /// <summary>
        /// Fixed upward push of 500 through the normal AddForceRPC path, so it is also subject to
        /// the BurstNum and Down-animation filters.
        /// </summary>
        public void GradeUpFeather()
        {
            var powers = BattleTools.MergeParams(0, 500);
            photonView.RPC("AddForceRPC", PhotonTargets.All, powers, actor.Status.BurstNum);
        }
        /// <summary>
        /// 空中ヒットの飛んでいる時に、押し出し212になる
        /// ヒット終了時に通常ヒットで0クリアしていたら、押し戻される
        /// </summary>
	    public void Raise(bool isBurst = false)
	    {
		    // Raise restores status mass for non-allies and, unless bursting, the initial gravity,
		    // then drops every queued force so pushes sent during an air hit are not applied
		    // afterwards.
		    if (actor.Status.ActorType != ActorType.Ally)
                actor.MyRigidBody2D.mass = (int) actor.Status.Mass;
		    if (!isBurst)
                SetInitialGravity();

		    // Clearing here also discards forces from RPCs that already passed their BurstNum
		    // check.
		    forces.Clear();
	    }

	    private void Stop()
        {
            // Unity's overloaded equality reports a destroyed component as null, so the call is
            // ignored after destruction.
            if (this == null)
            {
                return;
            }
		    // Velocity is saved before zeroing so an ongoing attraction keeps its momentum.
		    oldVelocity = actor.MyRigidBody2D.velocity;
		    // This cancels every coroutine on the component, including launch sequences and the
		    // apex watch, which is why IsSpecialAerial is reset by hand below.
		    StopAllCoroutines();
		    actor.AnimationEventController.Stop();
		    isRunning = false;
		    isRunLeftTutorial = false;
            IsSpecialAerial = false;
		    actor.MyRigidBody2D.velocity = Vector2.zero;
            // When attraction parameters are pending, the saved velocity is put back instead of
            // leaving the body stopped.
            if (attractHitParams != null)
                actor.MyRigidBody2D.velocity = oldVelocity;
	    }

	    public void StopAllCoroutinesOnDamage()
        {
            // Damage does not interrupt a special aerial; its launch coroutines and gravity are
            // left running.
            if(IsSpecialAerial)
            {
                return;
            }
            StopAllCoroutines();
            actor.AnimationEventController.StopAir();
            actor.MyRigidBody2D.drag = 0f;
            actor.MyRigidBody2D.gravityScale = 1f;
            Stop();
	    }

        public void StopSpecialAerial()
        {
            // Broadcast so IsSpecialAerial is cleared on every client, not only the local one.
            photonView.RPC("StopSpecialAerialRPC", PhotonTargets.All);
        }

        [PunRPC]
        private void StopSpecialAerialRPC()
        {
            IsSpecialAerial = false;
        }

        private IEnumerator WaitForUltHit(HitParams hitParams)
	    {
		    // Polls every wait until the ult pause ends, then runs the full Hit decision again
		    // with the same parameters.
		    while (PhotonSingleton<BattleManager>.Instance.InUlt)
			    yield return Waits.Wait;

		    Hit(hitParams);
	    }

	    private IEnumerator WaitForHaritsuke(HitParams hitParams)
	    {
            // Velocity and gravity are zeroed and the position captured at the start is written
            // back each wait, pinning the actor for as long as IsHaritsuke is true.
            actor.MyRigidBody2D.velocity = Vector2.zero;
	        actor.MyRigidBody2D.gravityScale = 0f;
	        var position = transform.position;
	        int BurstNum = actor.Status.BurstNum;
	        while (actor.IsHaritsuke)
	        {
	            transform.position = position;
	            yield return Waits.Wait;
	        }
            // BurstNum is captured before waiting; if it rose during the pin, the deferred hit is
            // dropped.
            if (BurstNum == actor.Status.BurstNum)
	            Hit(hitParams);
	    }

        /// <summary>
        /// Called from FixedUpdate on every step while IsHaritsuke is true; the stop-then-start by
        /// name keeps a single waiting instance.
        /// </summary>
        private void WaitForHaritsukeOtherPlayer()
        {
            StopCoroutine("WaitForHaritsukeOtherPlayerCoroutine");
            StartCoroutine("WaitForHaritsukeOtherPlayerCoroutine");
        }

        /// <summary>
        /// Restores status gravity once the actor is released, undoing the zero gravityScale that
        /// FixedUpdate set.
        /// </summary>
        private IEnumerator WaitForHaritsukeOtherPlayerCoroutine()
        {
            while (actor.IsHaritsuke)
                yield return Waits.Wait;
            SetGravity();
        }

        /// <summary>
        /// Bound sequence: an airborne actor is first slammed down with -700 and waits to land,
        /// then velocity is zeroed, the bound effect plays, and after one wait an upward 140 force
        /// is queued under a fresh apex watch.
        /// </summary>
        [PunRPC]
        private IEnumerator GroundBoundRPC(int BurstNum)
        {
            if (BurstNum < actor.Status.BurstNum)
                yield break;
            IsSpecialAerial = true;
            // A grounded actor skips the slam and goes straight to the bounce.
            if (!actor.IsGrounded)
            {
                force = new Vector2(0, -700);
                AddForce(new Force
                {
                    force = force,
                    IsSpecialAerial = true,
                });
                do
                {
                    yield return Waits.Wait;
                } while (!actor.IsGrounded);
            }

		    // Zeroing on landing makes the bounce height independent of the fall speed.
		    actor.MyRigidBody2D.velocity = Vector2.zero;
            force = new Vector2(0, 140);
            Singleton<BattleEffectManager>.Instance.PlayBoundEffect(transform.position, actor.IsFacingLeft());
		    yield return Waits.Wait;

            //しばらく待つことによって、IsGroundedがfalseになる
            SpecialAerial();
		    actor.MyRigidBody2D.mass = 1;
		    actor.MyRigidBody2D.gravityScale = 1;
            AddForce(new Force
            {
                force = force,
                IsSpecialAerial = true,
            });

		    // Status gravity is restored only after the Bound animation ends, not when the body
		    // lands.
		    while (actor.GetCurrentAnimName() == UnitAnimName.Bound)
			    yield return Waits.Wait;

            SetGravity();
        }

        /// <summary>
        /// Ult form of GroundBoundRPC without the BurstNum guard or the bound effect; both forces
        /// carry IsUltAerial.
        /// </summary>
        private IEnumerator UltGroundBound()
        {
            IsSpecialAerial = true;
            if (!actor.IsGrounded)
            {
                force = new Vector2(0, -700);
                AddForce(new Force
                {
                    force = force,
                    IsSpecialAerial = true,
                    IsUltAerial = true
                });
                do
                {
                    yield return Waits.Wait;
                } while (!actor.IsGrounded);
            }

            actor.MyRigidBody2D.velocity = Vector2.zero;
            force = new Vector2(0, 140);
            yield return Waits.Wait;

            //しばらく待つことによって、IsGroundedがfalseになる
            SpecialAerial();
            actor.MyRigidBody2D.mass = 1;
            actor.MyRigidBody2D.gravityScale = 1;
            AddForce(new Force
            {
                force = force,
                IsSpecialAerial = true,
                IsUltAerial = true
            });

            while (actor.GetCurrentAnimName() == UnitAnimName.Bound)
                yield return Waits.Wait;

            SetGravity();
        }

        /// <summary>
        /// Launch whose special aerial state lasts while the Kirimomi animation plays; gravity and
        /// mass are set to 1 before queueing so the force acts on a light, normally falling body.
        /// </summary>
        [PunRPC]
        protected IEnumerator KirimomiRPC(int mergedPowers, int BurstNum)
        {
            if (BurstNum < actor.Status.BurstNum)
                yield break;
            SpecialAerial();
            int[] powers = BattleTools.SeparateParams(mergedPowers);
            float x = powers[0];
            float y = powers[1];
            actor.MyRigidBody2D.gravityScale = 1f;
            actor.MyRigidBody2D.mass = 1;
            var force = new Vector2(x, y);
            AddForce(new Force
            {
                force = force,
                IsSpecialAerial = true,
            });

            while (actor.GetCurrentAnimName() == UnitAnimName.Kirimomi)
                yield return Waits.Wait;
            SetGravity();
        }

        /// <summary>
        /// Ult form of KirimomiRPC: same steps, no BurstNum guard, force marked IsUltAerial.
        /// </summary>
        protected IEnumerator UltKirimomi(int mergedPowers)
        {
            SpecialAerial();
            int[] powers = BattleTools.SeparateParams(mergedPowers);
            float x = powers[0];
            float y = powers[1];
            actor.MyRigidBody2D.gravityScale = 1f;
            actor.MyRigidBody2D.mass = 1;
            var force = new Vector2(x, y);
            AddForce(new Force
            {
                force = force,
                IsSpecialAerial = true,
                IsUltAerial = true
            });

            while (actor.GetCurrentAnimName() == UnitAnimName.Kirimomi)
                yield return Waits.Wait;
            SetGravity();
        }

        /// <summary>
        /// Same sequence as KirimomiRPC, but it waits on the Daisharin animation before restoring
        /// gravity.
        /// </summary>
        [PunRPC]
        protected IEnumerator DaisharinRPC(int mergedPowers, int BurstNum)
        {
            if (BurstNum < actor.Status.BurstNum)
                yield break;
            SpecialAerial();
            int[] powers = BattleTools.SeparateParams(mergedPowers);
            float x = powers[0];
            float y = powers[1];
            actor.MyRigidBody2D.gravityScale = 1f;
            actor.MyRigidBody2D.mass = 1;
            var force = new Vector2(x, y);
            AddForce(new Force
            {
                force = force,
                IsSpecialAerial = true,
            });

            while (actor.GetCurrentAnimName() == UnitAnimName.Daisharin)
                yield return Waits.Wait;
            SetGravity();
        }

        /// <summary>
        /// Ult form of DaisharinRPC with IsUltAerial set and no BurstNum guard.
        /// </summary>
        protected IEnumerator UltDaisharin(int mergedPowers)
        {
            SpecialAerial();
            int[] powers = BattleTools.SeparateParams(mergedPowers);
            float x = powers[0];
            float y = powers[1];
            actor.MyRigidBody2D.gravityScale = 1f;
            actor.MyRigidBody2D.mass = 1;
            var force = new Vector2(x, y);
            AddForce(new Force
            {
                force = force,
                IsSpecialAerial = true,
                IsUltAerial = true
            });

            while (actor.GetCurrentAnimName() == UnitAnimName.Daisharin)
                yield return Waits.Wait;
            SetGravity();
        }

        /// <summary>
        /// Restarting by name discards the previous apex watch, so a new launch always gets the
        /// full 0.1 s delay.
        /// </summary>
        void SpecialAerial()
        {
            StopCoroutine("SpecialAerialCoroutine");
            StartCoroutine("SpecialAerialCoroutine");
        }

        IEnumerator SpecialAerialCoroutine()
        {
            IsSpecialAerial = true;
            //最初は、+yに飛ぶため
            yield return new WaitForSeconds(0.1f);

            // Starting from float.MinValue guarantees at least one pass through the loop.
            float prevY = float.MinValue;

            // Polls each wait until height stops rising. Example: y 1.0, 1.4, 1.6, 1.6 ends on the
            // repeat, so the flag clears at the apex.
            while (prevY < transform.position.y)
            {
                prevY = transform.position.y;
                yield return Waits.Wait;
            }

            IsSpecialAerial = false;
        }

        /// <summary>
        /// Per physics step, in order: Haritsuke pinning, which skips everything else, then one
        /// queued force, then running, then attraction.
        /// </summary>
        void FixedUpdate()
        {
            // While pinned, the gravity waiter is kept alive so gravity returns on release even on
            // clients where Hit did not run.
            if (actor.IsHaritsuke)
            {
                actor.MyRigidBody2D.velocity = Vector2.zero;
                actor.MyRigidBody2D.gravityScale = 0f;
                WaitForHaritsukeOtherPlayer();
                return;
            }

            if (0 < forces.Count)
            {
                // A single force is dequeued per step; extra queued forces wait for later steps
                // rather than being summed.
                currentForce = forces.Dequeue();
                // A force dequeued during the Down animation is consumed but never applied.
                if (actor.GetCurrentAnimName() != UnitAnimName.Down)
                {
                    //authの場合は押し出しKnockBackでも空中にいる場合はaddForceで飛ばされる
                    //超スーパースーパースーパーアーマーの場合は常時起動立ちに戻るが、KnockBackでは飛ばされない。
                    //通常のスーパースーパースーパーアーマーでは飛ばされる
                    if (!currentForce.IsForceKnockback || actor.Status.Condition != Condition.Break)
                    {
                        //上に飛ぶ場合
                        if (!currentForce.IsUltAerial && 0f < currentForce.force.y && actor.Status.ActorType != ActorType.Ally)
                        {
                            //IsGround でfalseだった場合
                            //senderで上にとんで、その際に慣性を打ち消したいが、Prediciteでも補間されないため
                            //絶対同期する
                            actor.Synchronizer.HiddenSyncPosition();
                        }

                        //空中必殺の途中はaddForceしない。一方、IsSpecialAerial=true, IsUltAerial = true の時は反映させる。
                        if (!IsSpecialAerial || currentForce.IsSpecialAerial)
                        {
                            //必殺技は大ダメージが入るようにする
                            actor.MyRigidBody2D.velocity = Vector2.zero;
                            // Ult forces also reset gravityScale to 1 before the push.
                            if (currentForce.IsUltAerial)
                            {
                                actor.MyRigidBody2D.gravityScale = 1f;
                            }
                            // Velocity was zeroed just above, so the result depends only on this
                            // force, not on earlier motion.
                            actor.MyRigidBody2D.AddForce(currentForce.force);
                        }
                    }
                }
            }

		    // The tutorial flag moves the actor even when CanMove() is false.
		    if ((isRunning && actor.CanMove()) || isRunLeftTutorial)
		    {
                //移動速度
                runSpeed = (int) actor.Status.Agi * BattleModulus.AgiToSpeedModulus;
			    // runSpeed is (int)Agi times AgiToSpeedModulus, negated for leftward runs.
			    if (isRunLeft)
				    runSpeed *= -1;
                // The position is written directly instead of via velocity. Example: runSpeed 5
                // with a 0.02 s step moves 0.1 units.
                calcVec2.Set(actor.MyRigidBody2D.position.x + runSpeed * Time.fixedDeltaTime, actor.MyRigidBody2D.position.y);
                actor.MyRigidBody2D.position = calcVec2;
		    }
            
		    // Attraction moves the body at most once per Attract call: after a move, both fields
		    // are cleared.
		    if (IsAttracting && attractHitParams != null)
		    {
				// The pull centre is the attacker when the detail faces the attacker, otherwise
				// the hit collider.
				if (attractHitParams.Detail.IsFaceAttacker)
                {
                    attractCenterTrans = attractHitParams.SkillParams.Attacker.transform;
				}
				else
				{
					// A missing collider ends the step and leaves the attraction pending for the
					// next step.
					if (attractHitParams.Collider2D == null)
						return;
                    attractCenterTrans = attractHitParams.Collider2D.transform;
				}

			    // Only horizontal distance is measured.
			    attractDistance = Math.Abs(transform.position.x - attractCenterTrans.position.x);
			    // Allies are pulled at any distance; others only when farther than 2 units, so a
			    // non-ally within 2 units keeps the attraction pending without moving.
			    if (actor.Status.ActorType == ActorType.Ally || (actor.Status.ActorType != ActorType.Ally && 2f < attractDistance))
			    {
                    //敵側の場合、skillが発射したが、進行方向が当たりと反対方向の場合、非表示になってから、2m以内にいないとImpulseが作用しないため、
                    //失敗することがある。失敗したら、もう二度と失敗することがないように設計する。

                    if (attractHitParams.Collider2D == null || (attractHitParams.Collider2D != null && !attractHitParams.Collider2D.gameObject.activeSelf))
                    {
                        attractHitParams = null;
                        IsAttracting = false;
                        return;
                    }

                    // Attraction is cancelled once the collider is gone or inactive, so the speed
                    // is only computed for a live collider.
                    attractSpeed = attractHitParams.Detail.PowerX;
                    if (attractHitParams.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                    {
                        attractSpeed += attractHitParams.SkillParams.Attacker.Traits.Tornado((int)attractSpeed);
                    }

					// Non-allies scale by 0.01 and AbsorbResist as a percentage. Example: PowerX
					// 500, AbsorbResist 80 gives 500 * 0.01 * 80 * 0.01 = 4 before GetPushPower.
					if (actor.Status.ActorType != ActorType.Ally)
						attractSpeed *= 0.01f * (int)actor.Status.AbsorbResist * 0.01f;
					else
						attractSpeed *= 0.01f;

                    // Sign is then chosen by side: a centre to the left, or at the same x, gives a
                    // negative step. Slider.GetLeft or GetRight reporting true on the pulled side
                    // sets the step to 0.
                    attractSpeed = actor.MonsterAbilityClass.GetPushPower(attractSpeed);
                    if (attractCenterTrans.position.x <= transform.position.x)
				    {
					    if (!actor.Slider.GetLeft())
						    attractSpeed *= -1;
					    else
						    attractSpeed = 0f;
				    }
				    else
				    {
					    if (actor.Slider.GetRight())
						    attractSpeed = 0f;
				    }

                    // One fixed step of movement is applied, e.g. speed 4 with a 0.02 s step
                    // shifts 0.08 units.
                    calcVec2.Set(actor.MyRigidBody2D.position.x + attractSpeed * Time.fixedDeltaTime, actor.MyRigidBody2D.position.y);
                    actor.MyRigidBody2D.position = calcVec2;
                    IsAttracting = false;
                    attractHitParams = null;
                }
            }
        }

		/// <summary>
		/// Floating units get drag 1 and keep their gravityScale; all others get gravityScale 1 and
		/// keep their drag.
		/// </summary>
		public void SetInitialGravity()
		{
			if (actor.Status.IsFloatingUnit)
                actor.MyRigidBody2D.drag = 1;
			else
                actor.MyRigidBody2D.gravityScale = 1;
		}

	    /// <summary>
	    /// Recomputes gravityScale from status. During a special aerial it is held at plain 1 so
	    /// the launch arc is not steepened.
	    /// </summary>
	    public void SetGravity()
	    {
		    // 特殊空中状態であれば、重力は加算しない
            if (IsSpecialAerial)
            {
                actor.MyRigidBody2D.gravityScale = 1;
                return;
            }

            // The added term grows with the square of GravityStack, divided by GravityModulus and
            // scaled by the Gravity status as a percentage, on top of DefaultGravity.
            actor.MyRigidBody2D.gravityScale = actor.MonsterAbilityClass.DefaultGravity() + (actor.GravityStack * actor.GravityStack / BattleModulus.GravityModulus * (int)actor.Status.Gravity / 100f);
			// Allies with Feather or GradeUpFeather then have the whole scale halved.
			if (actor.Status.ActorType == ActorType.Ally)
			{
                if (actor.Status.HasStatusAilment(StatusAilment.Feather) || actor.Status.HasStatusAilment(StatusAilment.GradeUpFeather))//落下速度半減
                    actor.MyRigidBody2D.gravityScale = actor.MyRigidBody2D.gravityScale * 0.5f;
            }
	    }

	    /// <summary>
	    /// Like SetMass, but in Condition.Break the current mass is kept.
	    /// </summary>
	    private void InitializeMass()
	    {
        	if (actor.Status.ActorType != ActorType.Ally && actor.Status.Condition != Condition.Break)
                actor.MyRigidBody2D.mass = (int) actor.Status.Mass;
	    }

        
	    /// <summary>
	    /// Signs a horizontal power. Facing-attacker hits follow the attacker's facing; others push
	    /// away from SkillCenterPosition. Example: x 300, actor at 2, centre at 5 gives -300.
	    /// </summary>
	    private int GetX(int x, HitParams hitParams)
	    {
		    if (hitParams.Detail.IsFaceAttacker)
		    {
			    if (hitParams.SkillParams.Attacker.IsFacingLeft())
				    x *= -1;
		    }
		    else
		    {
                float centerX = hitParams.SkillCenterPosition;
                if (transform.position.x < centerX)
				    x *= -1;
		    }

		    return x;
	    }

        /// <summary>
        /// Direction follows the attacker's facing, and magnitude is scaled by current rigidbody
        /// mass and ForceKnockbackResist as a percentage; the result is truncated to int.
        /// </summary>
        private int GetKnockbackForceX(int x, bool isAttackerFacingLeft)
        {
            if (isAttackerFacingLeft)
                x *= -1;
            return (int)(x * actor.MyRigidBody2D.mass * (int) actor.Status.ForceKnockbackResist * 0.01f);
        }

	    /// <summary>
	    /// Treats the hit as airborne if the detail says so, the actor is off the ground, lying in
	    /// Down, or its previous animation was Fall.
	    /// </summary>
	    private bool IsAirAttack(BattleSkillDetail detail)
	    {
            return detail.IsAirAtk || !actor.IsGrounded || actor.GetCurrentAnimName() == UnitAnimName.Down || actor.GetOldCurrentAnimName() == UnitAnimName.Fall;
	    }

	    /// <summary>
	    /// Requires both the detail's down flag and the actor being in Down or one of the three
	    /// AirDamage animations.
	    /// </summary>
	    private bool IsDownAtk(BattleSkillDetail detail)
	    {
            return detail.IsDownAtk && (actor.GetCurrentAnimName() == UnitAnimName.Down || actor.GetCurrentAnimName() == UnitAnimName.AirDamageIn || actor.GetCurrentAnimName() == UnitAnimName.AirDamageJoint ||  actor.GetCurrentAnimName() == UnitAnimName.AirDamageOut);
	    }

	    /// <summary>
	    /// Drops all pending forces without touching gravity or mass, unlike Raise.
	    /// </summary>
	    public void ClearForces()
	    {
		    forces.Clear();
	    }
    }
}
